/*
 * Implements the group dialog handler contract with no behavior of its own: CanSave always returns
 * true, and the open, property-change and close hooks do nothing, so the handler only keeps the
 * properties context it was given.
 */
using System.Diagnostics.CodeAnalysis;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Forms;

public class AccentItemDialogHandler : IGroupDialogHandler
{
    private readonly PropertiesContext _pc;

    [SuppressMessage("Style", "IDE0060", Justification = "Left for expansion")]
    public AccentItemDialogHandler(
        PropertiesContext  propertiesContext,
        string             key,
        bool               newItem
    )
    {
        _pc = propertiesContext;
    }

    public bool CanSave()
    {
        return true;
    }

    public void DialogOpen()
    {
    }

    public void PropertyValueChanged(
        object                      sender,
        PropertyValueChangedEventArgs e
    )
    {
    }

    public void DialogClose(bool saving)
    {
    }
}
