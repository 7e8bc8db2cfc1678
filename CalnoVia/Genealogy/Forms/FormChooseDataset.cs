/*
 * Lets the user pick one dataset from a drop-down and exposes the choice as an ID and a display
 * name. The caller calls InitializeForm to localize the texts and SetChoices to fill the list.
 * SetChoices preselects the first entry. The selection handler copies the chosen entry into
 * DatasetID and DatasetName, and the OK button closes the dialog with DialogResult.OK. The form
 * applies the FlatCake window mode and reapplies it whenever the global options change; the
 * designer's Dispose removes that subscription.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FlatCake;
using FlatCake.Colors.FlatPaint;
using CalnoVia.PropertyControls;
using CalnoVia.TMG;
using CalnoVia.Utility;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Forms;

public partial class FormChooseDataset : Form
{
    /// <summary>
    /// Only the selection handler sets this. It stays 0, and DatasetName stays null, until an entry
    /// whose Tag is an int is selected.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int DatasetID { get; private set; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string DatasetName { get; private set; }

    public FormChooseDataset()
    {
        InitializeComponent();
        if (ApplicationInformation.FormIcon is Icon icon)
        {
            Icon = icon;
        }

        FlatOptions.Options.Changed += FlatCake_Changed;
        UpdateFontsAndColors();
    }

    private void FlatCake_Changed(object sender, EventArgs e)
    {
        UpdateFontsAndColors();
    }

    private void UpdateFontsAndColors()
    {
        FlatOptions.Options.SetWindowMode(this);
    }

    public void InitializeForm(PropertiesContext propertiesContext)
    {
        okButton.Text = propertiesContext.GetName("ui.button-ok");
        Text= propertiesContext.GetName("ui.dataset-form-title");
        labelPrompt.Text = propertiesContext.GetName("ui.dataset-form-prompt");
    }

    [Browsable(false)]
    public override Color BackColor => FormColor.BackColor(FlatOptions.Options.Mode);

    private void OkButton_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
    }

    public void SetChoices(IIndexById<TmgDatasetsRow> datasets)
    {
        datasetList.Items.Clear();
        foreach (var dataset in datasets)
        {
            // The display text is the name followed by the ID, e.g. "Main (#3)" for ID 3. The bare
            // ID goes in Tag so the selection handler can read it back without parsing the text.
            var di = new ListDataItem($"{dataset.Name} (#{dataset.ID})")
            {
                Tag = dataset.ID
            };
            datasetList.Items.Add(di);
        }

        // Starting on the first entry means a choice is already made if the user just presses OK.
        datasetList.SelectedIndex = 0;
    }

    private void DatasetList_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (datasetList.SelectedItem is ListDataItem di)
        {
            if (di.Tag is int id)
            {
                DatasetID   = id;
                // DatasetName is the full display text, "(#ID)" suffix included, not just the
                // row's name.
                DatasetName = di.Text;
            }
        }
    }
}
