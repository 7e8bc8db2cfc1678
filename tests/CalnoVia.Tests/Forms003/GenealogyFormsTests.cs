using System.Windows.Forms;
using CalnoVia.GEDCOM;
using CalnoVia.Genealogy;
using CalnoVia.Genealogy.Forms;
using CalnoVia.PropertyControls;
using CalnoVia.Tests.GEDCOM;
using CalnoVia.Tests.TMG;
using CalnoVia.TMG;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;
using FlatCake.Controls;
using CalnoVia.Tests.Genealogy;
using CalnoVia.Tests.UI;
using Xunit;
using static CalnoVia.Tests.Forms003.Forms;

namespace CalnoVia.Tests.Forms003;

/// <summary>
/// Tests in the same xUnit collection never run in parallel. These share the static Database and
/// open real forms.
/// </summary>
[Collection("UI")]
public class GenealogyFormsTests
{
    private static void People()
    {
        var tree = new Tree();
        tree.Person(1, 'M', "William", "Brown", "1820", "1890");
        tree.Person(2, 'F', "Sarah", "Green", "1825");
        tree.Person(6, 'F', "Rose", "Hill", "2001");
        tree.Person(7, 'F', "Emma", "Hill");
        tree.Finish();
        // Clears the picklist so it is not one left from an earlier test's people.
        Database.Picklist = null!;
    }

    private static string[] Rows(ListView list)
        => Enumerable.Range(0, list.VirtualListSize).Select(i => list.Items[i].Text).ToArray();

    [Fact]
    public void PersonButtons_OpenThePicklist_TypingFilters_ChoiceReturnsTheId()
    {
        People();
        var pc = Context("picker");
        using FormPropertyEditor form = Open(pc);
        string[]? shown = null;
        // The handler is set before the click because the picklist is modal. PerformClick returns
        // only after the dialog closes, so shown is set by then.
        Ui.OnNextDialog(dialog =>
        {
            var list = Ui.Named<ListView>(dialog, "listName");
            // Read before any typing: the unfiltered list, sorted by surname.
            shown = Rows(list);
            // The second text comes after the first pass's filtering but before its result shows.
            var box = Ui.Named<FlatTextBox>(dialog, "textBoxName");
            box.Text = "g";
            Thread.Sleep(200);
            box.Text = "hil";
            // Filtering finishes after the text changes, so this waits for the two Hills to show.
            WaitFor(() => list.VirtualListSize == 2);
            Assert.Equal(["Hill, Emma", "Hill, Rose"], Rows(list));
            Ui.Click(dialog, "buttonOk");
        });
        Ui.Find<Button>(Row(form, "picker.choose")).Single().PerformClick();
        Assert.Equal(["Brown, William", "Green, Sarah", "Hill, Emma", "Hill, Rose"], shown);
        Assert.Equal("7", Value(form, "picker.id"));
        Assert.Equal("Emma Hill", Value(form, "picker.name"));
        Assert.Equal("7", Stored(pc, "picker.id"));

        // The subject button writes only its target; Cancel leaves it alone.
        Ui.OnNextDialog(dialog =>
        {
            // The second row is "Green, Sarah", ID 2.
            Ui.Named<ListView>(dialog, "listName").Items[1].Selected = true;
            Ui.Click(dialog, "buttonOk");
        });
        Ui.Find<Button>(Row(form, "picker.choose-subject")).Single().PerformClick();
        Assert.Equal("2", Value(form, "picker.subject"));
        Ui.OnNextDialog(dialog => Ui.Click(dialog, "buttonCancel"));
        Ui.Find<Button>(Row(form, "picker.choose-subject")).Single().PerformClick();
        // After Cancel, the subject still holds the earlier choice.
        Assert.Equal("2", Value(form, "picker.subject"));
        Ui.Click(form, "buttonOk");
    }

    [Fact]
    public void RecordBrowser_ShowsThePeopleOfAGedcomDatabase_ByIdOrPicklist()
    {
        GedDocument doc = GedcomTests.Load(GedcomTests.WriteFile(GedcomTests.Sample));
        var pc = Context("picker");
        new ConvertFromGedcom(doc, pc).ConvertRecords(new RuntimeConfigurationPath(AppDomain.CurrentDomain.BaseDirectory), new Parser(),
            new CalnoVia.RootsMagic.SourceDispatcher(null!));
        // Cleared after the conversion so the picklist is taken from the GEDCOM people.
        Database.Picklist = null!;
        using var form = new FormRecordBrowser();
        form.Initialize(pc, Database.People, Database.Picklist);
        form.Show();
        Ui.Pump();
        FlatTextBox id = Ui.Named<FlatTextBox>(form, "textBoxId"), display = Ui.Named<FlatTextBox>(form, "textBoxDisplay");

        id.Text = "1";
        Assert.StartsWith("John Smith", display.Text);
        // View › Show Citations toggles the citations out of the shown record.
        Assert.Contains("C#1: Church of England, Parish register, p. 4", display.Text);
        ((ToolStripMenuItem)((ToolStripMenuItem)form.MainMenuStrip!.Items[2]).DropDownItems[1]).PerformClick();
        Assert.DoesNotContain("Parish register", display.Text);
        id.Text = "3";
        Assert.Equal("", display.Text);

        Ui.OnNextDialog(dialog =>
        {
            Ui.Named<FlatTextBox>(dialog, "textBoxName").Text = "jones";
            var list = Ui.Named<ListView>(dialog, "listName");
            // "jones" leaves one match, Mary Jones, whose ID is 2.
            WaitFor(() => list.VirtualListSize == 1);
            Ui.Click(dialog, "buttonOk");
        });
        Ui.Click(form, "buttonPicklist");
        Assert.Equal("2", id.Text);
        Assert.StartsWith("Mary Jones", display.Text);
        form.Close();
    }

    [Fact]
    public void ChooseDataset_ListsTheProjectsDatasets_ReturnsTheChosenOne()
    {
        string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tmg-" + Guid.NewGuid().ToString("N"))).FullName;
        try
        {
            var writer = new TmgProjectWriter(dir);
            // The record marked DbfWriter.Deleted must not appear among the choices, so only #1
            // and #3 are listed.
            writer.Write(new() { ["D"] = [[1, "Main", "", "", 1, 2], [DbfWriter.Deleted, 2, "Gone", "", "", 1, 2], [3, "Second", "", "", 1, 2]] });
            using var form = new FormChooseDataset();
            form.InitializeForm(Context("picker"));
            form.SetChoices(Project.GetDatasets(writer.PjcPath));
            form.Show();
            Ui.Pump();
            var list = Ui.Find<FlatDropDown>(form).Single();
            Assert.Equal(["Main (#1)", "Second (#3)"], list.Items.Cast<object>().Select(list.GetItemText));
            // The first dataset is chosen before any selection.
            Assert.Equal(1, form.DatasetID);

            list.SelectedIndex = 1;
            Ui.Find<Button>(form).Single().PerformClick();
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal((3, "Second (#3)"), (form.DatasetID, form.DatasetName));
        }
        finally
        {
            // Runs even when an assertion fails, so the temporary project folder is always
            // removed.
            Directory.Delete(dir, true);
        }
    }
}
