/*
 * Edits a folder path. A button opens a folder browser, a read-only text box shows the chosen
 * path, an optional reset button clears it, and a third button opens the folder in the shell. The
 * text box holds the value, and setting it also moves the browser's starting folder and updates
 * which buttons are enabled.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using FlatCake.Controls;
using CalnoVia.Controls;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.PropertyControls;

public partial class PropertyControlFolderPath : PropertyControl
{
    /// <summary>
    /// Starting folder for the next browse. It follows the current value and falls back to
    /// Documents when the value is empty.
    /// </summary>
    private string lastDirectoryPath;

    public PropertyControlFolderPath(PropertiesContext pc, PropertyDefinitionFolderPath pd) : base(pc, pd)
    {
        InitializeComponent();
        lastDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        this.button2.Visible = pd.AllowReset;
        SetButtonLabels();
    }

    public override string PropertyValue 
    { 
        get
        {
            return textBox1.Text;
        }
        set 
        {
            textBox1.Text = value; 
            lastDirectoryPath = value.IsNullOrEmpty()
                ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
                : value;
            // Reset is enabled only when it is shown and there is a path to clear. Explore is
            // enabled only when the path names an existing folder.
            this.button2.Enabled = this.button2.Visible && !value.IsNullOrEmpty();
            this.button3.Enabled = !value.IsNullOrEmpty() && Directory.Exists(textBox1.Text);
        } 
    }

    public override void RefreshUserInterface()
    {
        SetButtonLabels();
    }

    private void SetButtonLabels()
    {
        button1.Text = _pd.Name + "...";
        this.button2.Text = _pc.GetName("ui.reset-button-label");
    }

    void OpenFileDialogButton_Click(object? sender, EventArgs e)
    {
        var folderDialog = new FolderBrowserDialog();
        folderDialog.InitialDirectory = lastDirectoryPath;
        if (folderDialog.ShowDialog() == DialogResult.OK)
        {
            // Assigning through the property updates the text box, the start folder and the
            // buttons before the change is raised.
            this.PropertyValue = folderDialog.SelectedPath;
            DoPropertyValueChanged();
        }

    }
    protected override void OnLayout(LayoutEventArgs e)
    {
        button1.Left = LabelWidth;
        button2.Left = button1.Left + button1.Width;
        textBox1.Location = new System.Drawing.Point(LabelWidth, button1.Top + button1.Height);

        // The base layout runs first, then reset is placed beside the browse button and explore
        // beside reset. The explore button depends on reset's new position.
        base.OnLayout(e);

        this.SetResetButtonLocation();
        this.SetExploreButtonLocation();
    }
    private void OpenFileDialogButton_Resize(object? sender, EventArgs e)
    {
        // The browse button's width follows its text, so reset is moved again whenever that width
        // changes.
        if (button2.Visible) // only bother if we are visible...
        {
            this.SetResetButtonLocation();
        }
    }

    private void SetResetButtonLocation()
    {
        this.MoveToRightOfControl(button1, button2, true);
    }

    private void SetExploreButtonLocation()
    {
        this.MoveToRightOfControl(button2, button3, true);
    }

    private void ResetButton_Click(object? sender, EventArgs e)
    {
        PropertyValue = string.Empty;
        DoPropertyValueChanged();
    }

    private void Explore_Click(object? sender, EventArgs e)
    {
        if (!PropertyValue.IsNullOrEmpty() && Directory.Exists(PropertyValue))
        {
            // Shell execution opens the folder with the system's default handler rather than
            // starting it as a program.
            Process.Start(new ProcessStartInfo(PropertyValue) { UseShellExecute = true });
        }
    }
}
