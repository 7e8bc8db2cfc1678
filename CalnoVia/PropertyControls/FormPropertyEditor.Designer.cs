using System.Windows.Forms;
using FlatCake.Controls;
using CalnoVia.WinForms;

namespace CalnoVia.PropertyControls
{
    partial class FormPropertyEditor
    {
        private System.ComponentModel.IContainer components = null;
        private Panel panelOkCloseButtons;
        private FlatButton buttonCancel;
        private FlatButton buttonOk;
        private FlatButton buttonPreviousGroup;
        private FlatButton buttonNextGroup;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            panelOkCloseButtons = new Panel();
            buttonPreviousGroup = new FlatButton();
            buttonNextGroup = new FlatButton();
            buttonCancel = new FlatButton();
            buttonOk = new FlatButton();
            panelOkCloseButtons.SuspendLayout();
            SuspendLayout();
            // 
            // panelOkCloseButtons
            // 
            panelOkCloseButtons.AutoSize = true;
            panelOkCloseButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panelOkCloseButtons.Controls.Add(buttonPreviousGroup);
            panelOkCloseButtons.Controls.Add(buttonNextGroup);
            panelOkCloseButtons.Controls.Add(buttonCancel);
            panelOkCloseButtons.Controls.Add(buttonOk);
            panelOkCloseButtons.Dock = DockStyle.Bottom;
            panelOkCloseButtons.Location = new System.Drawing.Point(0, 382);
            panelOkCloseButtons.Name = "panelOkCloseButtons";
            panelOkCloseButtons.Size = new System.Drawing.Size(584, 30);
            panelOkCloseButtons.TabIndex = 1000;
            // 
            // buttonPreviousGroup
            // 
            buttonPreviousGroup.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonPreviousGroup.AutoSize = true;
            buttonPreviousGroup.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonPreviousGroup.Highlight = false;
            buttonPreviousGroup.Location = new System.Drawing.Point(163, 3);
            buttonPreviousGroup.MinimumSize = new System.Drawing.Size(100, 0);
            buttonPreviousGroup.Name = "buttonPreviousGroup";
            buttonPreviousGroup.Size = new System.Drawing.Size(100, 24);
            buttonPreviousGroup.TabIndex = 1001;
            buttonPreviousGroup.Text = "< Previous";
            buttonPreviousGroup.Visible = false;
            buttonPreviousGroup.Click += ButtonPreviousGroup_Click;
            // 
            // buttonNextGroup
            // 
            buttonNextGroup.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonNextGroup.AutoSize = true;
            buttonNextGroup.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonNextGroup.Highlight = false;
            buttonNextGroup.Location = new System.Drawing.Point(269, 3);
            buttonNextGroup.MinimumSize = new System.Drawing.Size(100, 0);
            buttonNextGroup.Name = "buttonNextGroup";
            buttonNextGroup.Size = new System.Drawing.Size(100, 24);
            buttonNextGroup.TabIndex = 1002;
            buttonNextGroup.Text = "Next >";
            buttonNextGroup.Visible = false;
            buttonNextGroup.Click += ButtonNextGroup_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonCancel.AutoSize = true;
            buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonCancel.Highlight = false;
            buttonCancel.Location = new System.Drawing.Point(481, 3);
            buttonCancel.MinimumSize = new System.Drawing.Size(100, 0);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(100, 24);
            buttonCancel.TabIndex = 1004;
            buttonCancel.Text = "Cancel";
            buttonCancel.Click += ButtonCancel_Click;
            // 
            // buttonOk
            // 
            buttonOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonOk.AutoSize = true;
            buttonOk.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonOk.Highlight = false;
            buttonOk.Location = new System.Drawing.Point(375, 3);
            buttonOk.MinimumSize = new System.Drawing.Size(100, 0);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new System.Drawing.Size(100, 24);
            buttonOk.TabIndex = 1003;
            buttonOk.Text = "OK";
            buttonOk.Click += ButtonOk_Click;
            // 
            // FormPropertyEditor
            // 
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            // CancelButton gives the button DialogResult Cancel, which would close the form before DoCancel runs.
            buttonCancel.DialogResult = DialogResult.None;
            ClientSize = new System.Drawing.Size(584, 412);
            Controls.Add(panelOkCloseButtons);
            KeyPreview = true;
            Location = new System.Drawing.Point(0, 0);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormPropertyEditor";
            StartPosition = FormStartPosition.CenterParent;
            Text = "FormPropertyEditor";
            FormClosing += Form_FormClosing;
            FormClosed += Form_FormClosed;
            Controls.SetChildIndex(panelOkCloseButtons, 0);
            panelOkCloseButtons.ResumeLayout(false);
            panelOkCloseButtons.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }


    }
}
