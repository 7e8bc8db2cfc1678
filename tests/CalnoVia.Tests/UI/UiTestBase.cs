using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CalnoVia.Properties;
using Xunit;

namespace CalnoVia.Tests.UI;

/// <summary>Windows share one display connection: the UI tests run one at a time.</summary>
[CollectionDefinition("UI", DisableParallelization = true)]
public sealed class UiCollection
{
}

internal static class Ui
{
    public static string DataPath(string name, [CallerFilePath] string source = "")
        => Path.Combine(Path.GetDirectoryName(source)!, "Data", name);

    /// <summary>A context on a fresh copy of the test definitions and values, for the group.</summary>
    public static PropertiesContext LoadContext(string groupKey)
    {
        var definitions = new PropertyDefinitions();
        definitions.Load(DataPath("definitions.xml"));
        PropertyFile file = PropertyFile.Load(DataPath("values.xml"), definitions);
        return new PropertiesContext(definitions, file)
        {
            DefinitionsGroupKey = groupKey,
            ParentElement = file.DocumentElement,
        };
    }

    /// <summary>The control named name under parent.</summary>
    public static T Named<T>(Control parent, string name) where T : Control
        => Find<T>(parent).First(c => c.Name == name);

    /// <summary>Clicks the button named name in form.</summary>
    public static void Click(Control form, string name) => Named<Button>(form, name).PerformClick();

    public static void Pump()
    {
        for (int i = 0; i < 5; i++)
            Application.DoEvents();
    }

    /// <summary>All controls of type T under parent, depth first.</summary>
    public static IEnumerable<T> Find<T>(Control parent) where T : Control
    {
        foreach (Control child in parent.Controls)
        {
            if (child is T match)
                yield return match;
            foreach (T inner in Find<T>(child))
                yield return inner;
        }
    }

    /// <summary>
    /// Runs act on the next modal window that opens (found by polling the open forms), then
    /// leaves closing it to act. Disposing the result stops waiting.
    /// </summary>
    public static IDisposable OnNextDialog(Action<Form> act)
    {
        var known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            Form? dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !known.Contains(f) && f.Visible);
            if (dialog == null)
                return;
            timer.Stop();
            timer.Dispose();
            Pump();
            act(dialog);
        };
        timer.Start();
        return timer;
    }
}
