/*
 * Creates a topmost, otherwise empty form titled "OraHost" and returns it unshown.
 */
using System.Windows.Forms;

namespace OraHost;
internal class HostForm
{
    public static Form OpenForm()
    {
        var form = new Form();
        form.Text = "OraHost";
        form.TopMost = true;
        return form;
    }
}
