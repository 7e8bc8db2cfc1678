/*
 * Asks the user for one line of text in a modal-style dialog and exposes the result through
 * InputText. The constructor fills the title, prompt and starting text, and takes the OK and
 * Cancel captions from PropertiesContext by key. Theme changes from FlatOptions reapply the window
 * mode. The background colour comes from a BackColor override that is evaluated on every read. The
 * handler subscription is removed in Dispose.
 */
using FlatCake;
using FlatCake.Controls;
using CalnoVia.Properties;
using CalnoVia.Utility;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoVia.PropertyControls
{
    public class FormPrompt : Form
    {
        /// <summary>
        /// Reads the text box live, so it starts as the constructor's text and reflects any edits.
        /// </summary>
        public string InputText => textBoxInput.Text;

        public FormPrompt(PropertiesContext propertiesContext, string windowTitle, string prompt, string text)
        {
            InitializeComponent();

            var icon = ApplicationInformation.FormIcon as Icon;
            if (icon is not null) {
                Icon = icon;
            }

            Text = windowTitle;
            labelPrompt.Text = prompt;
            textBoxInput.Text = text;
            buttonOK.Text = propertiesContext.GetName("ui.button-ok");
            buttonCancel.Text = propertiesContext.GetName("ui.button-cancel");

            FlatOptions.Options.Changed += FlatCake_Changed!;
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

        /// <summary>
        /// Computed from the current mode on each read, so a theme change needs no explicit colour
        /// update. Hidden from the designer's property grid.
        /// </summary>
        [Browsable(false)]
        public override Color BackColor => FlatCake.Colors.FlatPaint.FormColor.BackColor(FlatOptions.Options.Mode);

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // When the form is shown with ShowDialog, setting DialogResult closes it. Enter
            // reaches this button through AcceptButton.
            DialogResult = DialogResult.OK;
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            // Escape also lands here, through CancelButton.
            DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components is not null)) {
                components.Dispose();
            }

            if (disposing) {
                // Removes the handler from the shared options event so the disposed form is no
                // longer updated.
                FlatOptions.Options.Changed -= FlatCake_Changed!;
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            labelPrompt = new FlatLabel();
            buttonOK = new FlatButton();
            buttonCancel = new FlatButton();
            textBoxInput = new FlatTextBox();
            SuspendLayout();
            // 
            // labelPrompt
            // 
            labelPrompt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelPrompt.Location = new Point(13, 0);
            labelPrompt.Margin = new Padding(4, 0, 4, 0);
            labelPrompt.Name = "labelPrompt";
            labelPrompt.Size = new Size(488, 27);
            labelPrompt.TabIndex = 0;
            labelPrompt.Text = "prompt";
            labelPrompt.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // buttonOK
            // 
            buttonOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonOK.Highlight = false;
            buttonOK.Location = new Point(237, 69);
            buttonOK.Margin = new Padding(4, 3, 4, 3);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(128, 28);
            buttonOK.TabIndex = 2;
            buttonOK.Text = "OK";
            buttonOK.Click += ButtonOK_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Highlight = false;
            buttonCancel.Location = new Point(373, 69);
            buttonCancel.Margin = new Padding(4, 3, 4, 3);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(128, 28);
            buttonCancel.TabIndex = 3;
            buttonCancel.Text = "Cancel";
            buttonCancel.Click += ButtonCancel_Click;
            // 
            // textBoxInput
            // 
            textBoxInput.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxInput.AutoSize = false;
            textBoxInput.Location = new Point(13, 32);
            textBoxInput.Margin = new Padding(4, 3, 4, 3);
            textBoxInput.Name = "textBoxInput";
            textBoxInput.Size = new Size(488, 31);
            textBoxInput.TabIndex = 1;
            // 
            // FormPrompt
            // 
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(514, 102);
            ControlBox = false;
            Controls.Add(textBoxInput);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            Controls.Add(labelPrompt);
            Margin = new Padding(4, 3, 4, 3);
            Name = "FormPrompt";
            StartPosition = FormStartPosition.CenterParent;
            Text = "FormPrompt";
            ResumeLayout(false);
        }

        #endregion

        private IContainer components;
        private FlatLabel labelPrompt;
        private FlatButton buttonOK;
        private FlatButton buttonCancel;
        private FlatTextBox textBoxInput;
    }
}
