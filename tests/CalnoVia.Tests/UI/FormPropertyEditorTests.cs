/*
 * Exercises FormPropertyEditor and its row controls against property contexts loaded by name. It
 * checks values shown from the stored document or from defaults, edits written straight back, and
 * dependencies between rows. It also covers tree items, Edit and File menus, the colour, enum,
 * bound-list, image, file-path and subtitle rows, wizard groups and an external document. Open,
 * Rows and Stored form the common path: show a form, index its rows by key, and read a value back
 * from the context's file. Single rows are built alone from a definition that
 * Definitions.NewProperty makes from one XML element.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Xml;
using CalnoVia.PropertyControls;
using FlatCake.Controls;
using Xunit;

namespace CalnoVia.Tests.UI;

[Collection("UI")]
public class FormPropertyEditorTests
{
    /// <summary>
    /// Initializes the form with the context, shows it and returns it; each caller disposes it
    /// through a using declaration.
    /// </summary>
    private static FormPropertyEditor Open(PropertiesContext pc)
    {
        var form = new FormPropertyEditor();
        form.Initialize(pc);
        form.Show();
        Ui.Pump();
        return form;
    }

    /// <summary>
    /// ToDictionary throws on a repeated key, so every PropertyKey on a form must be unique.
    /// </summary>
    private static Dictionary<string, PropertyControl> Rows(Control form)
        => Ui.Find<PropertyControl>(form).ToDictionary(r => r.PropertyKey);

    /// <summary>
    /// Reads from the context's values document, so a match shows that the row wrote its edit there
    /// and not only into its control.
    /// </summary>
    private static string Stored(PropertiesContext pc, string key)
        => pc.File!.GetValueString(pc.File.DocumentElement!, key);

    [Fact]
    public void Editor_ShowsValues_WritesEdits_FollowsDependencies()
    {
        var pc = Ui.LoadContext("settings");
        using FormPropertyEditor form = Open(pc);
        var rows = Rows(form);

        // Stored values, and defaults where nothing is stored.
        Assert.Equal("Smith family", rows["settings.title"].PropertyValue);
        Assert.Equal("640", rows["settings.width"].PropertyValue);
        Assert.Equal("0", rows["settings.wide"].PropertyValue);
        Assert.Equal("center", rows["settings.align"].PropertyValue);
        Assert.Equal("#000080", rows["settings.color"].PropertyValue);
        // The tree row lists the stored people's titles in their stored order.
        Assert.Equal(["John Smith", "Mary Jones"], Ui.Find<FlatTreeView>(form).Single().Nodes.Cast<TreeNode>().Select(n => n.Text));

        // Typing writes the values document.
        Ui.Find<FlatTextBox>(rows["settings.title"]).Single().Text = "Jones family";
        // The title is stored as soon as the text changes, before OK is clicked.
        Assert.Equal("Jones family", Stored(pc, "settings.title"));
        // A number row refuses text its definition does not accept.
        var width = Ui.Find<FlatTextBox>(rows["settings.width"]).Single();
        // "6x0" is not a number, so the box returns to 640 and the stored value stays 640.
        width.Text = "6x0";
        Assert.Equal("640", width.Text);
        Assert.Equal("640", Stored(pc, "settings.width"));

        // Notes is enabled only while Wide is checked.
        Assert.False(rows["settings.notes"].Enabled);
        // Setting Checked from code is enough to store "1" and to re-evaluate the Notes
        // dependency.
        Ui.Find<CheckBox>(rows["settings.wide"]).Single().Checked = true;
        Assert.Equal("1", Stored(pc, "settings.wide"));
        Assert.True(rows["settings.notes"].Enabled);
        Ui.Find<CheckBox>(rows["settings.wide"]).Single().Checked = false;
        Assert.False(rows["settings.notes"].Enabled);
        // OK closes the form with DialogResult.OK.
        Ui.Click(form, "buttonOk");
        Assert.Equal(DialogResult.OK, form.DialogResult);
        // OK puts tree values after the plain values.
        Assert.Equal("settings.people", ((XmlElement)pc.File.DocumentElement!.LastChild!).GetAttribute("k"));
    }

    [Fact]
    public void NumberRow_ShowsAStoredDecimalInTheUsersCulture()
    {
        var pc = Ui.LoadContext("settings");
        var doc = new XmlDocument();
        // A decimal number definition built on its own; the value "1.5" is written with a full
        // stop.
        doc.LoadXml("<p k='settings.scale' name='Scale' type='number' isdecimal='1'/>");
        var pd = (PropertyDefinitionNumber)pc.Definitions.NewProperty(doc.DocumentElement!);
        var culture = Thread.CurrentThread.CurrentCulture;
        // fr-FR writes decimals with a comma, yet PropertyValue must still give back "1.5", so the
        // stored form does not follow the user's culture.
        Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
        try
        {
            using var row = new PropertyControlNumber(pc, pd) { PropertyValue = "1.5" };
            Assert.Equal("1.5", row.PropertyValue);
        }
        finally
        {
            // Restored even if the assertion fails, so the culture change does not outlive this
            // test.
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Editor_ShowsTheOtherRowTypes()
    {
        var pc = Ui.LoadContext("rows");
        // The fruit list is added before Open, so the bound-list row finds its items when the form
        // builds it.
        pc.AddDataList("fruit", [new PropertySourceListItem("apple", "Apple"), new PropertySourceListItem("pear", "Pear")]);
        using FormPropertyEditor form = Open(pc);
        var rows = Rows(form);

        Assert.Equal("Heading:", Ui.Find<Label>(rows["rows.heading"]).First().Text.Trim());
        Assert.Equal("A-17", rows["rows.id"].PropertyValue);
        Assert.Equal("2026-12-14", rows["rows.created"].PropertyValue);
        // Free text is kept beside the named choices.
        Assert.Equal("medium", rows["rows.size"].PropertyValue);
        Assert.Equal("150", rows["rows.zoom"].PropertyValue);
        Assert.Equal("/tmp/notes.txt", rows["rows.file"].PropertyValue);
        Assert.Equal("/tmp", rows["rows.folder"].PropertyValue);
        Assert.StartsWith("Pick", Ui.Find<Button>(rows["rows.pick"]).Single().Text);

        // The bound list checks the stored items; a click on a check box stores the change.
        var fruit = Ui.Find<FlatListBox>(rows["rows.fruit"]).Single();
        // The stored value checks only pear, so apple starts unchecked.
        Assert.Equal([false, true], fruit.Items.Cast<FlatCake.Binding.IBoundListItem>().Select(i => i.Enabled));
        // Checking apple stores both items, in list order, under rows.fruit.
        fruit.ToggleItem(0);
        XmlElement stored = pc.File!.GetValueElement(pc.File.DocumentElement!, "rows.fruit")!;
        Assert.Equal(["apple", "pear"], stored.GetNodeList("item").Cast<XmlElement>().Select(e => e.GetAttribute("k")));
        Ui.Click(form, "buttonOk");
    }

    [Fact]
    public void BoundListRow_CheckingTheLastItemOfAnAllByDefaultList_ReportsTheEdit()
    {
        var pc = Ui.LoadContext("rows");
        pc.AddDataList("fruit", [new PropertySourceListItem("apple", "Apple"), new PropertySourceListItem("pear", "Pear")]);
        var doc = new XmlDocument();
        doc.LoadXml("<p k='rows.fruit-all' name='Fruit' type='bound-list' source='fruit'/>");
        var pd = (PropertyDefinitionBoundList)pc.Definitions.NewProperty(doc.DocumentElement!);
        // Renames the stored rows.fruit element to the new key, so the new row starts from that
        // stored selection with only pear checked.
        pc.File!.GetValueElement(pc.File.DocumentElement!, "rows.fruit")!.SetAttribute("k", "rows.fruit-all");
        using var row = new PropertyControlBoundList(pc, pd);
        int changes = 0;
        row.PropertyValueChanged += (_, _) => changes++;
        // Checking apple, the last unchecked item, leaves every item checked; that must still
        // raise PropertyValueChanged exactly once.
        Ui.Find<FlatListBox>(row).Single().ToggleItem(0);
        Assert.Equal(1, changes);
    }

    [Fact]
    public void ColorRow_TakesPaletteAndEditorChoices()
    {
        var pc = Ui.LoadContext("settings");
        using FormPropertyEditor form = Open(pc);
        PropertyControl row = Rows(form)["settings.color"];
        // The general palette sits left of the theme palette.
        var general = Ui.Find<CalnoVia.Colors.ColorPaletteButton>(row).OrderBy(b => b.Left).First();

        // The general palette is filled when first opened; a pick becomes the value.
        general.PerformClick();
        Ui.Pump();
        Assert.Equal(Color.FromArgb(0x33, 0xCC, 0x00).ToArgb(), general.GetColor("33CC00")!.Value.ToArgb());
        // The pick is made by hex without a #, and the value is stored with a leading #.
        general.Select("33CC00");
        Assert.Equal("#33CC00", row.PropertyValue);
        Assert.Equal("#33CC00", Stored(pc, "settings.color"));

        // The editor starts from the current colour; OK gives the new one.
        Ui.OnNextDialog(dialog =>
        {
            var editor = Assert.IsType<CalnoVia.Colors.FormColorEditor>(dialog);
            // The editor receives the current value without the #.
            Assert.Equal("33CC00", editor.ColorHex);
            editor.Color = Color.FromArgb(0x12, 0x34, 0x56);
            // Setting DialogResult to OK closes the modal editor, and its new colour is stored as
            // #123456.
            editor.DialogResult = DialogResult.OK;
        });
        Ui.Find<CalnoVia.Colors.ColorEditorButton>(row).Single().PerformClick();
        Assert.Equal("#123456", row.PropertyValue);
        Ui.Click(form, "buttonOk");
    }

    [Theory]
    [InlineData("enum")]
    [InlineData("enum-text")]
    public void EnumRows_RefreshAfterTheirSourceListShrank(string type)
    {
        var pc = Ui.LoadContext("rows");
        var doc = new XmlDocument();
        // The theory data sets the type attribute, so the same steps run for both enum and
        // enum-text rows.
        doc.LoadXml($"<p k='rows.kind' name='Kind' type='{type}' source='kinds'/>");
        var pd = pc.Definitions.NewProperty(doc.DocumentElement!);
        // The definition is made before its source list exists; the list with a and b is added
        // afterwards.
        pc.AddDataList("kinds", [new PropertySourceListItem("a", "A"), new PropertySourceListItem("b", "B")]);
        using PropertyControl row = pd is PropertyDefinitionEnumText enumText
            ? new PropertyControlEnumText(pc, enumText) { PropertyValue = "b" }
            : new PropertyControlEnum(pc, (PropertyDefinitionEnum)pd) { PropertyValue = "b" };
        // Replaces kinds with a list that holds only a, while the row's value is still b.
        pc.AddDataList("kinds", [new PropertySourceListItem("a", "A")]);
        // RefreshUserInterface must rebuild the combo from the shrunken list, leaving one item.
        row.RefreshUserInterface();
        Assert.Single(Ui.Find<FlatComboBox>(row).Single().Items);
    }

    /// <summary>The user-style handler's Edit items copy the filled rules and paste them into the first free slots.</summary>
    [Fact]
    public void UserStyles_CopyAndPasteRules()
    {
        FormPropertyEditor OpenStyles(PropertiesContext pc)
        {
            // The dialog handler is set before Initialize, and it supplies the Edit menu items the
            // test clicks.
            var form = new FormPropertyEditor { DialogHandler = new UserStyleDialogHandler(pc, "user-style", false) };
            form.Initialize(pc);
            form.Show();
            Ui.Pump();
            return form;
        }
        // Finds a drop-down item by its text across every top-level menu; the texts here are menu
        // keys.
        ToolStripItem Item(Form form, string text)
            => form.MainMenuStrip!.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).First(i => i.Text == text);

        // Copy runs against one context and paste against a fresh one, so the pasted rule can only
        // come through the clipboard.
        var source = Ui.LoadContext("user-style");
        using (FormPropertyEditor form = OpenStyles(source))
        {
            // With no rule filled in, copy puts nothing on the clipboard.
            Item(form, "ui.menu-edit-copy-user-style").PerformClick();
            ((PropertiesControl)source.PropertiesControl!).SetPropertyValue("user-style.selector-2", "h1");
            ((PropertiesControl)source.PropertiesControl!).SetPropertyValue("user-style.parameters-2", "color: red");
            // Once slot 2 holds a selector and parameters, copy puts them on the clipboard.
            Item(form, "ui.menu-edit-copy-user-style").PerformClick();
            Ui.Click(form, "buttonOk");
        }
        Assert.Contains("h1", Clipboard.GetText());

        var target = Ui.LoadContext("user-style");
        using (FormPropertyEditor form = OpenStyles(target))
        {
            // The fresh context has no rules, so the rule copied from slot 2 goes into slot 1.
            Item(form, "ui.menu-edit-paste-user-style").PerformClick();
            Assert.Equal("h1", Stored(target, "user-style.selector-1"));
            Assert.Equal("color: red", Stored(target, "user-style.parameters-1"));
            Ui.Click(form, "buttonOk");
        }
    }

    /// <summary>
    /// The "p" child elements of the stored settings.people value, in stored order.
    /// </summary>
    private static XmlElement[] People(PropertiesContext pc)
        => pc.File!.GetValueElement(pc.File.DocumentElement!, "settings.people")!.GetNodeList("p").Cast<XmlElement>().ToArray();

    /// <summary>
    /// Each item's item.title, so the stored order can be compared with the tree's node order.
    /// </summary>
    private static string[] Titles(PropertiesContext pc)
        => People(pc).Select(p => pc.File!.GetValueString(p, "item.title")).ToArray();

    [Fact]
    public void Tree_AddsEditsMovesAndDeletesItems()
    {
        var pc = Ui.LoadContext("settings");
        using FormPropertyEditor form = Open(pc);
        Messenger.CreateInstance(form, pc);
        var tree = Ui.Find<PropertyControlTree>(form).Single();
        var view = Ui.Find<FlatTreeView>(tree).Single();
        string[] Nodes() => view.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        // Items show their group's glyph icon.
        Assert.Equal(PropertyFontIcons.ListIcons.Images.IndexOfKey("person"), view.Nodes[0].ImageIndex);

        // Add: the item editor opens with the initial values; OK appends the item.
        Ui.OnNextDialog(dialog =>
        {
            Ui.Find<FlatTextBox>(Ui.Find<PropertyControl>(dialog).Single(r => r.PropertyKey == "person.born")).Single().Text = "1950";
            Ui.Click(dialog, "buttonOk");
        });
        // With no node selected, the new item goes to the end.
        view.SelectedNode = null;
        tree.AddItem("person");
        // The new item's default title shows in both the tree and the stored list, together with
        // the born value typed in the dialog.
        Assert.Equal(["John Smith", "Mary Jones", "New person"], Nodes());
        Assert.Equal(["John Smith", "Mary Jones", "New person"], Titles(pc));
        Assert.Equal("1950", pc.File!.GetValueString(People(pc)[2], "person.born"));

        // Edit: OK replaces the item with the edited copy; Cancel keeps it.
        Ui.OnNextDialog(dialog =>
        {
            Ui.Find<FlatTextBox>(Ui.Find<PropertyControl>(dialog).Single(r => r.PropertyKey == "item.title")).Single().Text = "John Smyth";
            Ui.Click(dialog, "buttonOk");
        });
        view.SelectedNode = view.Nodes[0];
        tree.EditNode(view.Nodes[0]);
        Assert.Equal("John Smyth", Nodes()[0]);
        Assert.Equal("John Smyth", Titles(pc)[0]);
        // Records whether anything asked before discarding the edit; the inner lambda would answer
        // Yes.
        bool prompted = false;
        Ui.OnNextDialog(dialog =>
        {
            Ui.Find<FlatTextBox>(Ui.Find<PropertyControl>(dialog).Single(r => r.PropertyKey == "item.title")).Single().Text = "Jon Smyth";
            using (Ui.OnNextDialog(prompt => { prompted = true; prompt.DialogResult = DialogResult.Yes; }))
                Ui.Click(dialog, "buttonCancel");
        });
        tree.EditNode(view.Nodes[0]);
        // Cancel after changing the title asks nothing, and the stored title keeps the earlier
        // edit.
        Assert.False(prompted);
        Assert.Equal("John Smyth", Titles(pc)[0]);

        // Move down with the tool strip, and by dragging onto white space (to the end).
        view.SelectedNode = view.Nodes[0];
        // Moving the first item down swaps it with the second in the stored list.
        Ui.Named<ToolStrip>(tree, "toolStrip1").Items["toolStripButtonMoveDown"]!.PerformClick();
        Assert.Equal(["Mary Jones", "John Smyth", "New person"], Titles(pc));
        // A person is no container: dropping onto one is refused.
        Assert.False(view.MoveNode(view.Nodes[0], view.Nodes[1]));
        // A null target drops the item at the end of the tree.
        Assert.True(view.MoveNode(view.Nodes[0], null));
        Assert.Equal(["John Smyth", "New person", "Mary Jones"], Nodes());
        Assert.Equal(["John Smyth", "New person", "Mary Jones"], Titles(pc));

        // Delete.
        view.SelectedNode = view.Nodes[1];
        // Deletes the selected second item from both the tree and the stored list.
        Ui.Named<ToolStrip>(tree, "toolStrip1").Items["toolStripButtonDelete"]!.PerformClick();
        Assert.Equal(["John Smyth", "Mary Jones"], Nodes());
        Assert.Equal(["John Smyth", "Mary Jones"], Titles(pc));

        // Add closed with OK and no edit still appends the item, with its initial values.
        Ui.OnNextDialog(dialog => Ui.Click(dialog, "buttonOk"));
        view.SelectedNode = null;
        tree.AddItem("person");
        Assert.Equal(["John Smyth", "Mary Jones", "New person"], Titles(pc));
        Ui.Click(form, "buttonOk");
    }

    [Fact]
    public void Menus_CopyAndPasteTreeItems_SaveOrCancelFromFile()
    {
        var pc = Ui.LoadContext("settings");
        using FormPropertyEditor form = Open(pc);
        Messenger.CreateInstance(form, pc);
        var view = Ui.Find<FlatTreeView>(form).Single();
        ToolStripItem MenuItem(string key) => form.MenuManager.FindItem(key)!;
        Assert.True(MenuItem("ui.menu-file-save-and-close").Available && MenuItem("ui.menu-file-cancel-changes").Available);

        // The tree must have focus so the Edit items act on nodes; UpdateState recomputes which
        // items are enabled before each check.
        view.Focus();
        view.SelectedNode = view.Nodes[1];
        form.EditMenuManager.UpdateState();
        Assert.True(MenuItem("ui.menu-edit-copy").Enabled);
        MenuItem("ui.menu-edit-copy").PerformClick();
        Assert.Contains("Mary Jones", Clipboard.GetText());

        form.EditMenuManager.UpdateState();
        Assert.True(MenuItem("ui.menu-edit-paste").Enabled);
        // Paste appends the copied item at the end, so the second person's title now appears
        // twice.
        MenuItem("ui.menu-edit-paste").PerformClick();
        Assert.Equal(["John Smith", "Mary Jones", "Mary Jones"], view.Nodes.Cast<TreeNode>().Select(n => n.Text));
        Assert.Equal(["John Smith", "Mary Jones", "Mary Jones"], Titles(pc));

        // In a text box the same items work on its text.
        var title = Ui.Find<FlatTextBox>(Rows(form)["settings.title"]).Single();
        // Focus moves to the inner TextBox, so the same Edit items act on its text.
        title.TextBox.Focus();
        title.SelectAll();
        form.EditMenuManager.UpdateState();
        Assert.True(MenuItem("ui.menu-edit-cut").Enabled);
        MenuItem("ui.menu-edit-cut").PerformClick();
        Assert.Equal("", title.Text);
        // Cut empties the box and leaves the old title on the clipboard.
        Assert.Equal("Smith family", Clipboard.GetText());

        // File > Cancel Changes after edits closes with no save prompt; Save and Close saves.
        bool prompted = false;
        // The lambda would answer Yes to any save prompt; prompted stays false because Cancel
        // Changes asks nothing.
        using (Ui.OnNextDialog(prompt => { prompted = true; prompt.DialogResult = DialogResult.Yes; }))
            MenuItem("ui.menu-file-cancel-changes").PerformClick();
        Assert.False(prompted);
        Assert.Equal(DialogResult.Cancel, form.DialogResult);
        using FormPropertyEditor saved = Open(pc);
        // The same context opens again in a new form, where Save and Close ends with OK.
        saved.MenuManager.FindItem("ui.menu-file-save-and-close")!.PerformClick();
        Assert.Equal(DialogResult.OK, saved.DialogResult);
    }

    [Fact]
    public void SubTitleRow_IsAsTallAsItsLines()
    {
        var pc = Ui.LoadContext("rows");
        var doc = new XmlDocument();
        doc.LoadXml("<p k='rows.note' name='Note' type='subtitle' lines='2'/>");
        var pd = (PropertyDefinitionSubTitle)pc.Definitions.NewProperty(doc.DocumentElement!);
        using var row = new PropertyControlSubTitle(pc, pd);
        var label = Ui.Find<FlatLabel>(row).Single();
        // lines='2' makes the label exactly two font lines high.
        Assert.Equal(2 * label.Font.Height, label.Height);
    }

    [Fact]
    public void Wizard_StepsThroughItsGroups()
    {
        var pc = Ui.LoadContext("wizard");
        using FormPropertyEditor form = Open(pc);
        // The wizard context shows one group at a time, with next and previous buttons.
        Button next = Ui.Named<Button>(form, "buttonNextGroup"), previous = Ui.Named<Button>(form, "buttonPreviousGroup");
        var name = Ui.Find<PropertyControl>(form).Single(r => r.PropertyKey == "wizard.name");
        var age = Ui.Find<PropertyControl>(form).Single(r => r.PropertyKey == "wizard.age");
        // On the first group only next works, and only the name row is visible.
        Assert.True(next.Visible && next.Enabled);
        Assert.False(previous.Enabled);
        Assert.True(name.Visible);
        Assert.False(age.Visible);

        // Next shows the second group, which is the last, so next is disabled and OK becomes the
        // accept button.
        next.PerformClick();
        Ui.Pump();
        Assert.False(name.Visible);
        Assert.True(age.Visible);
        Assert.False(next.Enabled);
        Assert.Same(Ui.Named<Button>(form, "buttonOk"), form.AcceptButton);
        // Previous returns to the first group and shows the name row again.
        previous.PerformClick();
        Assert.True(name.Visible);
        form.Close();
    }

    [Fact]
    public void ImageRow_ShowsASmallImageWholeAfterALargeOne()
    {
        var pc = Ui.LoadContext("rows");
        var doc = new XmlDocument();
        // The image is displayed within 200 by 200.
        doc.LoadXml("<p k='rows.picture' name='Picture' type='image' display-width='200' display-height='200'/>");
        var pd = (PropertyDefinitionImage)pc.Definitions.NewProperty(doc.DocumentElement!);
        string wide = Path.GetTempFileName(), small = Path.GetTempFileName();
        try
        {
            using (var bitmap = new Bitmap(800, 100)) bitmap.Save(wide, System.Drawing.Imaging.ImageFormat.Png);
            using (var bitmap = new Bitmap(150, 150)) bitmap.Save(small, System.Drawing.Imaging.ImageFormat.Png);
            // Scaled to the 200 width, the 800 by 100 image would be 25 high. The 150 by 150 image
            // set next must show whole, so the picture box must reach at least 150 and not keep
            // the wide image's height.
            using var row = new PropertyControlImage(pc, pd) { PropertyValue = wide };
            row.PropertyValue = small;
            Assert.True(Ui.Find<PictureBox>(row).Single().Height >= 150);
        }
        finally
        {
            File.Delete(wide);
            File.Delete(small);
        }
    }

    /// <summary>
    /// An IExternalDocument kept in memory: Load parses the current XML on every call, and Save
    /// replaces it with the element's outer XML, so the test can read back what the editor saved.
    /// </summary>
    private sealed class MemoryDocument(string xml) : IExternalDocument
    {
        public string Xml { get; private set; } = xml;

        public XmlElement Load()
        {
            var doc = new XmlDocument();
            doc.LoadXml(Xml);
            return doc.DocumentElement!;
        }

        public void Save(XmlElement element) => Xml = element.OuterXml;
    }

    [Fact]
    public void ExternalEditor_SavesTheDocumentOnOk()
    {
        var pc = Ui.LoadContext("settings");
        // A person item holding only its item.title.
        var document = new MemoryDocument("<p k='person'><p k='item.title' v='Ann Lee'/></p>");
        Ui.OnNextDialog(dialog =>
        {
            var title = Ui.Find<FlatTextBox>(Ui.Find<PropertyControl>(dialog).Single(r => r.PropertyKey == "item.title")).Single();
            Assert.Equal("Ann Lee", title.Text);
            title.Text = "Ann Leigh";
            Ui.Click(dialog, "buttonOk");
        });
        // Show returns DialogResult.OK after the lambda's OK click, and the edited title must then
        // be in the document's XML.
        Assert.Equal(DialogResult.OK, new ExternalPropertyFileEditor(pc, document).Show());
        Assert.Contains("Ann Leigh", document.Xml);
        // The context's own file stays unchanged, so the edit went only to the external document.
        Assert.False(pc.File!.Changed);
    }

    [Fact]
    public void FilePathRow_WithNoFilter_OpensTheFileDialog()
    {
        var pc = Ui.LoadContext("rows");
        var doc = new XmlDocument();
        // The definition has no filter attribute.
        doc.LoadXml("<p k='rows.any-file' name='Any file' type='file-path'/>");
        var pd = (PropertyDefinitionFilePath)pc.Definitions.NewProperty(doc.DocumentElement!);
        using var row = new PropertyControlFilePath(pc, pd);
        bool opened = false;
        Ui.OnNextDialog(dialog => { opened = true; dialog.Close(); });
        // Even with no filter, clicking the row's button1 must open a dialog, which the lambda
        // closes.
        Ui.Click(row, "button1");
        Assert.True(opened);
    }
}

