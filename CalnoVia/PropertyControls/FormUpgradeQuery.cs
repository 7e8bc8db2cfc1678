/*
 * A fixed dialog asks the user to pick an upgrade-query period from the choices in the enum
 * definition of that preference. Call InitializeForm after construction to localize the texts and
 * fill the list; when the dialog returns OK, Period holds the key of the chosen entry. Colors
 * follow the FlatCake options and are refreshed whenever those options change, and Dispose
 * detaches that handler.
 */
using FlatCake.Controls;
using FlatCake.FlatOptions;
using CalnoVia.Properties;
using CalnoVia.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace CalnoVia.PropertyControls
{
    public class FormUpgradeQuery : Form
    {
        /// <summary>
        /// The same key supplies the label text and the enum definition whose values fill the list.
        /// </summary>
        private const string kPeriodPropertyKey = "preferences.upgrade-query-period";

        private IContainer components;
        private FlatButton buttonCancel;
        private FlatButton buttonOk;
        private FlatLabel labelPeriod;
        private FlatDropDown dropDownPeriod;
        private FlatLabel labelMessage;

        /// <summary>
        /// Stays "never" unless OK is clicked while the selected item carries a string Tag; Cancel
        /// leaves it unchanged.
        /// </summary>
        public string Period { get; private set; } = "never";

        public FormUpgradeQuery()
        {
            InitializeComponent();

            if (ApplicationInformation.FormIcon is System.Drawing.Icon icon)
            {
                Icon = icon;
            }

            // Dispose removes this handler, so the Options event no longer refers to a disposed
            // form.
            Options.Changed += this.FlatCake_Changed;
            UpdateFontsAndColors();
        }

        private void FlatCake_Changed(object? sender, EventArgs e)
        {
            UpdateFontsAndColors();
        }

        private void UpdateFontsAndColors()
        {
            Options.SetWindowMode(this);
            BackColor = FlatCake.Colors.FlatPaint.FormColor.BackColor(Options.Mode);
        }

        public void InitializeForm(PropertiesContext propertiesContext, string periodIndex)
        {
            Text = propertiesContext.GetName("ui.upgrade-query-form-title");

            labelPeriod.Text = propertiesContext.GetName(kPeriodPropertyKey) + ":";
            labelMessage.Text = propertiesContext.GetName("ui.upgrade-query-form-message");

            buttonOk.Text = propertiesContext.GetName("ui.button-ok");
            buttonCancel.Text = propertiesContext.GetName("ui.button-cancel");

            InitializePeriodList(propertiesContext);
        }

        private void InitializePeriodList(PropertiesContext propertiesContext)
        {
            // The cast throws InvalidCastException if the definition under this key is not an enum
            // definition.
            PropertyDefinitionEnum pe = (PropertyDefinitionEnum)propertiesContext.Definitions.GetProperty(kPeriodPropertyKey);
            DictionaryMemberOrdered<string, PropertyDefinitionEnumValue> enums = pe.GetEnums();

            var data = new List<ListDataItem>();
            // Each item shows the localized name and carries the enum key in Tag, in the
            // dictionary's order.
            foreach (KeyValuePair<string, PropertyDefinitionEnumValue> p in enums)
            {
                var item = new ListDataItem(p.Value.Name) { Tag = p.Key };
                data.Add(item);
            }

            dropDownPeriod.DataSource = data;

            // The first entry is preselected, so OK without a change returns the first key.
            dropDownPeriod.SelectedIndex = 0;
        }

        private void ButtonOk_Click(object? sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;

            if (dropDownPeriod.SelectedItem is ListDataItem item && item.Tag is string value)
            {
                Period = value;
            }

            Close();
        }

        private void ButtonCancel_Click(object? sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                Options.Changed -= this.FlatCake_Changed;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The control box is hidden, so the dialog closes through OK, which Enter also triggers as
        /// the accept button, or through Cancel, whose DialogResult setting closes a modal dialog
        /// when clicked.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonCancel = new FlatCake.Controls.FlatButton();
            this.buttonOk = new FlatCake.Controls.FlatButton();
            this.labelPeriod = new FlatCake.Controls.FlatLabel();
            this.dropDownPeriod = new FlatCake.Controls.FlatDropDown();
            this.labelMessage = new FlatCake.Controls.FlatLabel();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Highlight = false;
            this.buttonCancel.Location = new System.Drawing.Point(198, 252);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(128, 28);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Cancel";
            // 
            // buttonOk
            // 
            this.buttonOk.Highlight = false;
            this.buttonOk.Location = new System.Drawing.Point(63, 252);
            this.buttonOk.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(128, 28);
            this.buttonOk.TabIndex = 10;
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new System.EventHandler(this.ButtonOk_Click);
            // 
            // labelPeriod
            // 
            this.labelPeriod.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPeriod.Location = new System.Drawing.Point(14, 187);
            this.labelPeriod.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelPeriod.Name = "labelPeriod";
            this.labelPeriod.Size = new System.Drawing.Size(313, 21);
            this.labelPeriod.TabIndex = 12;
            this.labelPeriod.Text = "Check for upgrades:";
            // 
            // dropDownPeriod
            // 
            this.dropDownPeriod.ItemHeight = 24;
            this.dropDownPeriod.Location = new System.Drawing.Point(14, 215);
            this.dropDownPeriod.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dropDownPeriod.MaximumImageSize = new System.Drawing.Size(0, 0);
            this.dropDownPeriod.Name = "dropDownPeriod";
            this.dropDownPeriod.Size = new System.Drawing.Size(312, 30);
            this.dropDownPeriod.TabIndex = 13;
            // 
            // labelMessage
            // 
            this.labelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelMessage.Location = new System.Drawing.Point(14, 14);
            this.labelMessage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(313, 166);
            this.labelMessage.TabIndex = 14;
            this.labelMessage.Text = "labelMessage";
            // 
            // FormUpgradeQuery
            // 
            this.AcceptButton = this.buttonOk;
            this.ClientSize = new System.Drawing.Size(341, 295);
            this.ControlBox = false;
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.dropDownPeriod);
            this.Controls.Add(this.labelPeriod);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUpgradeQuery";
            this.Text = "FormUpgradeQuery";
            this.ResumeLayout(false);
        }
    }
}
