using System.Drawing;
using System.Windows.Forms;
using FlatCake;
using FlatCake.Controls;

namespace CalnoVia.Genealogy.Forms;

partial class FormChooseDataset
{
    private System.ComponentModel.IContainer components;
    private FlatButton   okButton;
    private FlatLabel    labelPrompt;
    private FlatDropDown datasetList;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        if (disposing)
        {
            FlatOptions.Options.Changed -= FlatCake_Changed;
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        okButton    = new FlatButton();
        labelPrompt = new FlatLabel();
        datasetList = new FlatDropDown();
        SuspendLayout();
        //
        // okButton
        //
        okButton.Anchor    = AnchorStyles.Top | AnchorStyles.Right;
        okButton.Highlight = false;
        okButton.Location  = new Point(432, 74);
        okButton.Margin    = new Padding(4, 3, 4, 3);
        okButton.Name      = "okButton";
        okButton.Size      = new Size(128, 28);
        okButton.TabIndex  = 0;
        okButton.Text      = "OK";
        okButton.Click    += OkButton_Click;
        //
        // labelPrompt
        //
        labelPrompt.Anchor   = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        labelPrompt.Location = new Point(14, 2);
        labelPrompt.Margin   = new Padding(4, 0, 4, 0);
        labelPrompt.Name     = "labelPrompt";
        labelPrompt.Size     = new Size(546, 27);
        labelPrompt.TabIndex = 1;
        labelPrompt.Text     = "prompt";
        //
        // datasetList
        //
        datasetList.ItemHeight            = 24;
        datasetList.Location              = new Point(14, 36);
        datasetList.Margin                = new Padding(4, 3, 4, 3);
        datasetList.MaximumImageSize      = new Size(0, 0);
        datasetList.Name                  = "datasetList";
        datasetList.Size                  = new Size(545, 30);
        datasetList.TabIndex              = 2;
        datasetList.SelectedIndexChanged += DatasetList_SelectedIndexChanged;
        //
        // FormChooseDataset
        //
        AcceptButton        = okButton;
        AutoScaleDimensions = new SizeF(7F, 15F);
        ClientSize          = new Size(574, 115);
        Controls.Add(datasetList);
        Controls.Add(labelPrompt);
        Controls.Add(okButton);
        FormBorderStyle     = FormBorderStyle.FixedDialog;
        Margin              = new Padding(4, 3, 4, 3);
        MaximizeBox         = false;
        MinimizeBox         = false;
        Name                = "FormChooseDataset";
        Padding             = new Padding(10);
        ShowIcon            = false;
        ShowInTaskbar       = false;
        StartPosition       = FormStartPosition.CenterParent;
        Text                = "TMG Dataset";
        ResumeLayout(false);
    }
}
