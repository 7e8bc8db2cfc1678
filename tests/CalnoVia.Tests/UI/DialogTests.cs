/*
 * Opens the library's dialogs and forms from code and answers them, checking what each shows and
 * returns: the message box, the text prompt, the About and licence forms, the upgrade-period query
 * and the help page's missing-page notice. For a modal dialog, the answering lambda is registered
 * before the call that opens it and clicks the button whose result the test then expects.
 */
using System.Windows.Forms;
using CalnoVia.HtmlEditor;
using CalnoVia.Properties;
using CalnoVia.PropertyControls;
using CalnoVia.Utility;
using FlatCake.Controls;
using Xunit;

namespace CalnoVia.Tests.UI;

[Collection("UI")]
public class DialogTests
{
    /// <summary>
    /// Picks by exact text the first visible button; in these tests the button texts are keys such
    /// as ui.button-no.
    /// </summary>
    private static Button ButtonWithText(Form form, string text)
        => Ui.Find<Button>(form).First(b => b.Visible && b.Text == text);

    [Fact]
    public void Messenger_ShowsTheMessage_ReturnsTheButtonClicked()
    {
        PropertiesContext pc = Ui.LoadContext("settings");
        using var owner = new Form();
        owner.Show();
        // Messenger is set up with this owner and context before ShowMsg; the help-page test does
        // the same before its notice appears.
        Messenger.CreateInstance(owner, pc);
        string? shown = null;
        Ui.OnNextDialog(dialog =>
        {
            shown = Ui.Named<Label>(dialog, "lblMessage").Text;
            // Three visible buttons match MessageBoxButtons.YesNoCancel; clicking No is what makes
            // ShowMsg return DialogResult.No.
            Assert.Equal(3, Ui.Find<Button>(dialog).Count(b => b.Visible));
            ButtonWithText(dialog, "ui.button-no").PerformClick();
        });
        Assert.Equal(DialogResult.No, Messenger.ShowMsg(owner, MessageBoxIcon.Question, "Save now?", MessageBoxButtons.YesNoCancel));
        Assert.Equal("Save now?", shown);
    }

    [Fact]
    public void Prompt_ReturnsTheText_OrEmptyOnCancel()
    {
        PropertiesContext pc = Ui.LoadContext("settings");
        using var owner = new Form();
        owner.Show();
        Ui.OnNextDialog(dialog =>
        {
            Assert.Equal("Name?", Ui.Named<Label>(dialog, "labelPrompt").Text);
            Ui.Find<FlatTextBox>(dialog).Single().Text = "Ann";
            Ui.Click(dialog, "buttonOK");
        });
        // OK returns the typed text rather than the default passed in; Cancel returns an empty
        // string, also not the default.
        Assert.Equal("Ann", Prompt.Show(owner, pc, "Find", "Name?", "Bob"));
        Ui.OnNextDialog(dialog => Ui.Click(dialog, "buttonCancel"));
        Assert.Equal("", Prompt.Show(owner, pc, "Find", "Name?", "Bob"));
    }

    [Fact]
    public void About_ShowsVersionAndComponents()
    {
        // This component text must appear in the form's components box.
        ApplicationInformation.ComponentDetails = "Component A 1.0";
        using var form = new FormAbout();
        // The form describes the program's entry assembly; the test runner's domain has none.
        typeof(FormAbout).GetField("assembly", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .SetValue(form, typeof(FormAbout).Assembly);
        form.Initialize(Ui.LoadContext("settings"));
        form.Show();
        Ui.Pump();
        Assert.Contains("Component A 1.0", Ui.Named<FlatTextBox>(form, "textBoxComponents").Text);
        Assert.Contains("Version 1.00", Ui.Named<Label>(form, "labelProgramDetails").Text);
        form.Close();
    }

    [Fact]
    public void License_SavesTheEntries_WhichTheCheckStillRejects()
    {
        // A random application name keeps the saved licence data in its own ApplicationData
        // folder, which the finally block deletes.
        string application = "CalnoViaUiTest" + Guid.NewGuid().ToString("N");
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), application);
        try
        {
            var contact = new ContactInformation(application, "TEST");
            using var form = new FormLicense();
            form.InitializeForm(Ui.LoadContext("settings"), contact);
            form.Show();
            Ui.Pump();
            // The spaces around the first name are trimmed before it is joined to the last name,
            // as the saved Name shows.
            Ui.Named<FlatTextBox>(form, "textBoxFirstName").Text = " Ann ";
            Ui.Named<FlatTextBox>(form, "textBoxLastName").Text = "Lee";
            Ui.Named<FlatTextBox>(form, "textBoxEmailAddress").Text = "ann@example.org";
            Ui.Named<FlatTextBox>(form, "textBoxSerialNumber").Text = "0000-0000";
            Ui.Click(form, "ButtonOk");

            // A new ContactInformation for the same application reads back what OK saved.
            var saved = new ContactInformation(application, "TEST");
            Assert.Equal("Ann Lee", saved.Name);
            Assert.Equal("ann@example.org", saved.EmailAddress);
            // The entries are saved even though this serial number fails IsValid.
            Assert.False(saved.IsValid());
        }
        finally
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void UpgradeQuery_ReturnsTheChosenPeriod()
    {
        using var form = new FormUpgradeQuery();
        // Initialized with "0" as the current period; the drop-down lists Never, Weekly and
        // Monthly, and index 2 comes back as the lower-case key monthly.
        form.InitializeForm(Ui.LoadContext("settings"), "0");
        form.Show();
        Ui.Pump();
        var periods = Ui.Find<FlatDropDown>(form).Single();
        Assert.Equal(["Never", "Weekly", "Monthly"], periods.Items.Cast<ListDataItem>().Select(i => i.Text));
        periods.SelectedIndex = 2;
        Ui.Click(form, "buttonOk");
        Assert.Equal("monthly", form.Period);
    }

    [Fact]
    public void HelpPage_WithoutAPage_SaysSo()
    {
        PropertiesContext pc = Ui.LoadContext("settings");
        using var owner = new Form();
        owner.Show();
        Messenger.CreateInstance(owner, pc);
        // With this format and folder there is no page for "settings", so OpenHelpPage shows a
        // message dialog instead, which the lambda closes with OK.
        var help = new HelpPage { BaseUrlFormat = "https://help.invalid/{0}{1}/{2}", BaseDirectoryPath = Path.GetTempPath() };
        string? shown = null;
        Ui.OnNextDialog(dialog =>
        {
            shown = Ui.Named<Label>(dialog, "lblMessage").Text;
            ButtonWithText(dialog, "ui.button-ok").PerformClick();
        });
        help.OpenHelpPage(pc, "settings");
        Assert.Equal("No help for settings", shown);
    }
}
