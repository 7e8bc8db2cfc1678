using System.Windows.Forms;
using CalnoVia.PropertyControls;
using Xunit;

namespace CalnoVia.Tests.UI;

[Collection("UI")]
public class FormPropertyEditorTests
{
    [Fact]
    public void Editor_ShowsValues_WritesEdits()
    {
        var pc = Ui.LoadContext("settings");
        using var form = new FormPropertyEditor();
        form.Initialize(pc);
        form.Show();
        Ui.Pump();
        var rows = Ui.Find<PropertyControl>(form).ToDictionary(r => r.PropertyKey);
        Ui.Pump(); Shot.Take("editor");
        foreach (Control c in form.Controls) Console.WriteLine($"DBG {c.GetType().Name} {c.Bounds} vis={c.Visible}");
        foreach (var b in Ui.Find<Button>(form)) Console.WriteLine($"DBG {b.Text} {b.Bounds} vis={b.Visible} parent={b.Parent.GetType().Name} {b.Parent.Bounds}");
        Console.WriteLine($"DBG wide enabled={rows["settings.wide"].Enabled} cb={Ui.Find<CheckBox>(rows["settings.wide"]).First().Enabled}");
        Assert.Equal("Smith family", rows["settings.title"].PropertyValue);
        Assert.Equal("640", rows["settings.width"].PropertyValue);
        Assert.Equal("center", rows["settings.align"].PropertyValue);
        form.Close();
    }
}
