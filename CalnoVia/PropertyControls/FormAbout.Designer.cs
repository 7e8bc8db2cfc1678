using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoVia.PropertyControls
{
    public class FormAbout : FormBase
    {
        private readonly System.Reflection.Assembly assembly;
        private System.ComponentModel.IContainer components;
        private FlatCake.Controls.FlatButton buttonOK;
        private FlatCake.Controls.FlatLabel labelLicenseDetails;
        private FlatCake.Controls.FlatCheckBox checkBoxShowSerialNumber;
        private FlatCake.Controls.FlatLabel labelProgramDetails;
        private FlatCake.Controls.FlatTextBox textBoxComponents;

        public FormAbout()
        {
            InitializeComponent();
            if (CalnoVia.Utility.ApplicationInformation.FormIcon is System.Drawing.Icon icon)
                base.Icon = icon;
            this.assembly = System.Reflection.Assembly.GetEntryAssembly();
        }

        private string AssemblyTitle
        {
            get
            {
                object[] attributes = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    System.Reflection.AssemblyTitleAttribute titleAttribute = (System.Reflection.AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }
                return System.IO.Path.GetFileNameWithoutExtension(assembly.Location);
            }
        }

        private string AssemblyCopyright
        {
            get
            {
                object[] attributes = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((System.Reflection.AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        private string AssemblyCompany
        {
            get
            {
                object[] attributes = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((System.Reflection.AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }

        public void Initialize(CalnoVia.Properties.PropertiesContext propertiesContext)
        {
            SetPropertiesContext(propertiesContext);

            this.buttonOK.Text = _pc.GetName("ui.button-ok");
            this.checkBoxShowSerialNumber.Text = _pc.GetName("ui.about-form-show-serial");
            this.Text = String.Format(_pc.GetName("ui.about-form-title"), AssemblyTitle);

            var sb = CalnoVia.Text.StringBuilderPool.Get();
            try
            {
                sb.Append(CalnoVia.Utility.ApplicationInformation.ApplicationKey);
                if (CalnoVia.Utility.ApplicationInformation.BetaVersion) sb.Append('b');
                sb.AppendLine();

                string version = System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription;
                var v = this.assembly?.GetName().Version;
                if (v != null) sb.AppendLine(String.Format(_pc.GetName("ui.about-form-version"), $"{v.Major}.{v.Minor:00}{((v.Build > 0) ? v.Build.ToString("\\.00") : string.Empty)} ({version})"));

                sb.Append(AssemblyCopyright);
                if (AssemblyCompany.Trim().Length > 0) sb.Append(", ").Append(AssemblyCompany);
                sb.AppendLine();
                this.labelProgramDetails.Text = sb.ToString();
            }
            finally
            {
                CalnoVia.Text.StringBuilderPool.Return(sb);
            }

            ShowRegistrationInformation(this.checkBoxShowSerialNumber.Checked);
            ShowComponentInformation();
        }

        private void ShowRegistrationInformation(bool includeSerialNumber)
        {
            HavePropertiesContext();

            var sb = CalnoVia.Text.StringBuilderPool.Get();
            try
            {
                if (CalnoVia.Utility.ApplicationInformation.PropertiesLoaded)
                {
                    var ci = new CalnoVia.Utility.ContactInformation(CalnoVia.Utility.ApplicationInformation.ApplicationName, CalnoVia.Utility.ApplicationInformation.ApplicationKey);
                    sb.AppendLine(_pc.GetName("ui.about-form-registered-to"));
                    sb.AppendLine(ci.Name);
                    sb.AppendLine(ci.EmailAddress);
                    if (includeSerialNumber) sb.AppendLine(ci.FranksConstant);
                }
                else
                {
                    sb.AppendLine("Unregistered");
                }
                this.labelLicenseDetails.Text = sb.ToString();
            }
            finally
            {
                CalnoVia.Text.StringBuilderPool.Return(sb);
            }
        }

        private void ShowComponentInformation()
        {
            this.textBoxComponents.Text = CalnoVia.Utility.ApplicationInformation.ComponentDetails;
        }

        #region Event Handlers

        private void ButtonOK_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void CheckBoxShowSerialNumber_CheckedChanged(object sender, System.EventArgs e)
        {
            ShowRegistrationInformation(this.checkBoxShowSerialNumber.Checked);
        }

        private void FormAbout_Layout(object sender, LayoutEventArgs e)
        {
            this.textBoxComponents.Top = this.buttonOK.Top + this.buttonOK.Height + this.labelProgramDetails.Left;
        }

        private void FormAbout_Shown(object sender, System.EventArgs e)
        {
            this.buttonOK.Focus();
        }

        #endregion

        #region Designer Code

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
            this.buttonOK = new FlatCake.Controls.FlatButton();
            this.labelLicenseDetails = new FlatCake.Controls.FlatLabel();
            this.checkBoxShowSerialNumber = new FlatCake.Controls.FlatCheckBox();
            this.labelProgramDetails = new FlatCake.Controls.FlatLabel();
            this.textBoxComponents = new FlatCake.Controls.FlatTextBox();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonOK.IconPadding = new Padding(0);
            this.buttonOK.Location = new Point(410, 243);
            this.buttonOK.MaximumSize = new Size(120, 0);
            this.buttonOK.MinimumSize = new Size(120, 0);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(120, 24);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // labelLicenseDetails
            // 
            this.labelLicenseDetails.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.labelLicenseDetails.Location = new Point(12, 118);
            this.labelLicenseDetails.Name = "labelLicenseDetails";
            this.labelLicenseDetails.Size = new Size(518, 109);
            this.labelLicenseDetails.StaticFontSize = 11F;
            this.labelLicenseDetails.TabIndex = 2;
            this.labelLicenseDetails.Text = "License Details";
            // 
            // checkBoxShowSerialNumber
            // 
            this.checkBoxShowSerialNumber.AutoSize = true;
            this.checkBoxShowSerialNumber.Location = new Point(12, 243);
            this.checkBoxShowSerialNumber.Margin = new Padding(0);
            this.checkBoxShowSerialNumber.Name = "checkBoxShowSerialNumber";
            this.checkBoxShowSerialNumber.Size = new Size(160, 19);
            this.checkBoxShowSerialNumber.TabIndex = 3;
            this.checkBoxShowSerialNumber.Text = "&Show Serial Number";
            this.checkBoxShowSerialNumber.CheckedChanged += new System.EventHandler(this.CheckBoxShowSerialNumber_CheckedChanged);
            // 
            // labelProgramDetails
            // 
            this.labelProgramDetails.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.labelProgramDetails.Location = new Point(12, 9);
            this.labelProgramDetails.Margin = new Padding(0);
            this.labelProgramDetails.Name = "labelProgramDetails";
            this.labelProgramDetails.Size = new Size(518, 97);
            this.labelProgramDetails.StaticFontSize = 11F;
            this.labelProgramDetails.TabIndex = 1;
            this.labelProgramDetails.Text = "Program Details";
            // 
            // textBoxComponents
            // 
            this.textBoxComponents.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.textBoxComponents.AutoSize = false;
            this.textBoxComponents.Location = new Point(12, 280);
            this.textBoxComponents.Margin = new Padding(0);
            this.textBoxComponents.Multiline = true;
            this.textBoxComponents.Name = "textBoxComponents";
            this.textBoxComponents.ScrollBars = ScrollBars.Vertical;
            this.textBoxComponents.Size = new Size(521, 209);
            this.textBoxComponents.StaticFontSize = 10F;
            this.textBoxComponents.TabIndex = 5;
            this.textBoxComponents.Text = "Components";
            // 
            // FormAbout
            // 
            this.AcceptButton = this.buttonOK;
            this.ClientSize = new Size(542, 500);
            this.Controls.Add(this.textBoxComponents);
            this.Controls.Add(this.labelProgramDetails);
            this.Controls.Add(this.checkBoxShowSerialNumber);
            this.Controls.Add(this.labelLicenseDetails);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Location = new Point(0, 0);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAbout";
            this.Padding = new Padding(9);
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About ...";
            this.Shown += new System.EventHandler(this.FormAbout_Shown);
            this.Layout += new LayoutEventHandler(this.FormAbout_Layout);
            this.Controls.SetChildIndex(this.buttonOK, 0);
            this.Controls.SetChildIndex(this.labelLicenseDetails, 0);
            this.Controls.SetChildIndex(this.checkBoxShowSerialNumber, 0);
            this.Controls.SetChildIndex(this.labelProgramDetails, 0);
            this.Controls.SetChildIndex(this.textBoxComponents, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
