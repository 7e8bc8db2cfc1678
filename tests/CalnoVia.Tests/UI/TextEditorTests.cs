/*
 * Drives the property editor window end to end: it loads the settings group, focuses the body
 * row's text box and opens the long-text editor from the Edit menu. Inside that modal editor it
 * runs Find and Find Again, then writes new text back through OK.
 */
using System.Windows.Forms;
using CalnoVia.PropertyControls;
using FlatCake.Controls;
using Xunit;

namespace CalnoVia.Tests.UI;

[Collection("UI")]
public class TextEditorTests
{
    /// <summary>
    /// Looks only one level deep, among the drop-down items of the top-level menus; First throws
    /// when no item has exactly that text.
    /// </summary>
    private static ToolStripMenuItem MenuItem(Form form, string text)
        => form.MainMenuStrip!.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).First(i => i.Text == text);

    /// <summary>
    /// Open Editor (F7) on an HTML text row: where no embedded browser runs (Mono), the plain
    /// long-text editor opens; Find and Find Again select the matches; OK writes the text back.
    /// </summary>
    [Fact]
    public void OpenEditor_EditsTheRowsText_WithFind()
    {
        var pc = Ui.LoadContext("settings");
        using var form = new FormPropertyEditor();
        form.Initialize(pc);
        form.Show();
        Ui.Pump();
        var body = Ui.Find<FlatTextBox>(Ui.Find<PropertyControl>(form).Single(r => r.PropertyKey == "settings.body")).Single();
        body.TextBox.Focus();
        // Refreshes the edit-menu state for the newly focused row before the menu item is clicked.
        form.EditMenuManager.UpdateState();

        (int Start, int Length) found = default, foundAgain = default;
        // Registered before the menu click below, because that click opens the editor modally and
        // returns only after this callback presses OK; both tuples are filled while the click is
        // still blocked.
        Ui.OnNextDialog(editor =>
        {
            Assert.IsType<FormPropertyEditorText>(editor);
            var text = Ui.Named<FlatTextBox>(editor, "textBox1");
            Assert.Equal("alpha beta gamma beta", text.Text);
            Ui.OnNextDialog(prompt =>
            {
                Ui.Find<FlatTextBox>(prompt).Single().Text = "BETA";
                Ui.Click(prompt, "buttonOK");
            });
            MenuItem(editor, "Find...").PerformClick();
            found = (text.SelectionStart, text.SelectionLength);
            MenuItem(editor, "Find Again").PerformClick();
            foundAgain = (text.SelectionStart, text.SelectionLength);
            text.Text = "alpha";
            Ui.Click(editor, "buttonOk");
        });
        form.MenuManager.FindItem("ui.menu-edit-open-editor")!.PerformClick();

        // In "alpha beta gamma beta" the first "beta" starts at 6 and the second at 17, each 4
        // long, so searching for "BETA" ignores case.
        Assert.Equal((6, 4), found);
        Assert.Equal((17, 4), foundAgain);
        Assert.Equal("alpha", body.Text);
        Assert.Equal("alpha", pc.File!.GetValueString(pc.File.DocumentElement!, "settings.body"));
        Ui.Click(form, "buttonOk");
    }
}
