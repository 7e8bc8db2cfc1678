using System.Drawing;
using System.Windows.Forms;
using FlatCake;
using FlatCake.Controls;

namespace CalnoVia.Genealogy.Forms;

partial class FormPicklist
{
    private System.ComponentModel.IContainer components;
    private Panel        panelTop;
    private FlatTextBox  textBoxName;
    private FlatLabel    labelName;
    private ListView     listName;
    private Panel        panelOkCloseButtons;
    private FlatButton   buttonCancel;
    private FlatButton   buttonOk;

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
        panelTop            = new Panel();
        textBoxName         = new FlatTextBox();
        labelName           = new FlatLabel();
        listName            = new ListView();
        panelOkCloseButtons = new Panel();
        buttonCancel        = new FlatButton();
        buttonOk            = new FlatButton();
        panelTop.SuspendLayout();
        panelOkCloseButtons.SuspendLayout();
        SuspendLayout();
        //
        // panelTop
        //
        panelTop.AutoSize     = true;
        panelTop.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        panelTop.Controls.Add(textBoxName);
        panelTop.Controls.Add(labelName);
        panelTop.Dock         = DockStyle.Top;
        panelTop.Location     = new Point(0, 0);
        panelTop.Margin       = new Padding(4, 3, 4, 3);
        panelTop.Name         = "panelTop";
        panelTop.Padding      = new Padding(0, 0, 0, 4);
        panelTop.Size         = new Size(740, 37);
        panelTop.TabIndex     = 0;
        //
        // textBoxName
        //
        textBoxName.Anchor       = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        textBoxName.AutoSize     = false;
        textBoxName.Location     = new Point(138, 3);
        textBoxName.Margin       = new Padding(4, 3, 4, 3);
        textBoxName.Name         = "textBoxName";
        textBoxName.Size         = new Size(599, 29);
        textBoxName.TabIndex     = 0;
        textBoxName.TextChanged += TextBoxName_TextChanged;
        //
        // labelName
        //
        labelName.Location  = new Point(14, 3);
        labelName.Margin    = new Padding(4, 0, 4, 0);
        labelName.Name      = "labelName";
        labelName.Size      = new Size(117, 21);
        labelName.TabIndex  = 0;
        labelName.Text      = "Name:";
        labelName.TextAlign = ContentAlignment.MiddleRight;
        //
        // listName
        //
        listName.Dock                             = DockStyle.Fill;
        listName.Location                         = new Point(0, 37);
        listName.Margin                           = new Padding(4, 3, 4, 3);
        listName.MultiSelect                      = false;
        listName.Name                             = "listName";
        listName.Size                             = new Size(740, 367);
        listName.TabIndex                         = 1;
        listName.UseCompatibleStateImageBehavior  = false;
        listName.MouseDoubleClick                += ListName_MouseDoubleClick;
        listName.Resize                          += ListName_Resize;
        //
        // panelOkCloseButtons
        //
        panelOkCloseButtons.AutoSize     = true;
        panelOkCloseButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        panelOkCloseButtons.Controls.Add(buttonCancel);
        panelOkCloseButtons.Controls.Add(buttonOk);
        panelOkCloseButtons.Dock         = DockStyle.Bottom;
        panelOkCloseButtons.Location     = new Point(0, 367);
        panelOkCloseButtons.Margin       = new Padding(4, 3, 4, 3);
        panelOkCloseButtons.Name         = "panelOkCloseButtons";
        panelOkCloseButtons.Padding      = new Padding(0, 4, 0, 0);
        panelOkCloseButtons.Size         = new Size(740, 37);
        panelOkCloseButtons.TabIndex     = 2;
        //
        // buttonCancel
        //
        buttonCancel.Anchor       = AnchorStyles.Top | AnchorStyles.Right;
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.Highlight    = false;
        buttonCancel.Location     = new Point(611, 7);
        buttonCancel.Margin       = new Padding(4, 3, 4, 3);
        buttonCancel.Name         = "buttonCancel";
        buttonCancel.Size         = new Size(125, 27);
        buttonCancel.TabIndex     = 1;
        buttonCancel.Text         = "Cancel";
        //
        // buttonOk
        //
        buttonOk.Anchor    = AnchorStyles.Top | AnchorStyles.Right;
        buttonOk.Highlight = false;
        buttonOk.Location  = new Point(478, 7);
        buttonOk.Margin    = new Padding(4, 3, 4, 3);
        buttonOk.Name      = "buttonOk";
        buttonOk.Size      = new Size(125, 27);
        buttonOk.TabIndex  = 0;
        buttonOk.Text      = "OK";
        buttonOk.Click    += ButtonOk_Click;
        //
        // FormPicklist
        //
        AcceptButton  = buttonOk;
        CancelButton  = buttonCancel;
        ClientSize    = new Size(740, 404);
        Controls.Add(panelOkCloseButtons);
        Controls.Add(listName);
        Controls.Add(panelTop);
        Margin        = new Padding(4, 3, 4, 3);
        Name          = "FormPicklist";
        SizeGripStyle = SizeGripStyle.Show;
        Text          = "GedSite Picklist";
        panelTop.ResumeLayout(false);
        panelOkCloseButtons.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }
}
