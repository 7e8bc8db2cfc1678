using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CalnoVia.Properties;
using CalnoVia.PropertyControls;
using CalnoVia.Tests.UI;
using FlatCake.Controls;

namespace CalnoVia.Tests.Forms003;

/// <summary>Opens the property editor on a group of the genealogy forms' test definitions.</summary>
internal static class Forms
{
    /// <summary>
    /// CallerFilePath is filled in at compile time, so Data is found beside this source file rather
    /// than the build output. The source tree must be present when the tests run.
    /// </summary>
    private static string DataPath(string name, [CallerFilePath] string source = "")
        => Path.Combine(Path.GetDirectoryName(source)!, "Data", name);

    public static PropertiesContext Context(string groupKey)
    {
        var definitions = new PropertyDefinitions();
        definitions.Load(DataPath("definitions.xml"));
        var file = new PropertyFile(definitions);
        return new PropertiesContext(definitions, file)
        {
            DefinitionsGroupKey = groupKey,
            ParentElement = file.DocumentElement,
        };
    }

    /// <summary>
    /// The editor for the group, with the dialog handler its definition names, as the tree opens
    /// an item.
    /// </summary>
    public static FormPropertyEditor Open(PropertiesContext pc)
    {
        var form = new FormPropertyEditor();
        string handler = pc.Definitions.GetGroup(pc.DefinitionsGroupKey).DialogHandlerName;
        // An empty handler name means the group has none, and the editor runs without a dialog
        // handler.
        if (handler.Length > 0)
            form.DialogHandler = HandlerLoader<IGroupDialogHandler>.GetHandler(handler, pc, pc.DefinitionsGroupKey, true);
        form.Initialize(pc);
        form.Show();
        Ui.Pump();
        return form;
    }

    public static PropertyControl Row(Control form, string key)
        => Ui.Find<PropertyControl>(form).Single(r => r.PropertyKey == key);

    public static void Type(Control form, string key, string text)
        => Ui.Find<FlatTextBox>(Row(form, key)).Single().Text = text;

    public static void Choose(Control form, string key, string name)
    {
        ComboBox box = Ui.Find<ComboBox>(Row(form, key)).Single();
        // Single throws unless exactly one item has that text, so a renamed or duplicated item
        // fails here.
        box.SelectedIndex = Enumerable.Range(0, box.Items.Count).Single(i => box.GetItemText(box.Items[i]) == name);
    }

    public static string Value(Control form, string key) => Row(form, key).PropertyValue;

    public static string Stored(PropertiesContext pc, string key)
        => pc.File!.GetValueString(pc.File.DocumentElement!, key);

    /// <summary>Pumps messages until done holds, for at most five seconds.</summary>
    public static void WaitFor(Func<bool> done)
    {
        // At the timeout this returns without failing; the caller's next assertion reports it.
        var until = DateTime.UtcNow.AddSeconds(5);
        while (!done() && DateTime.UtcNow < until)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }
}
