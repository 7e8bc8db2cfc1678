/*
 * Shows a message dialog with an icon, up to three caller-labelled buttons and an optional help
 * button, and reports which button closed it through DialogResult. The caller sets the public
 * properties before the form loads, because FormMessage_Load reads them once to fill the controls,
 * pick the icon and size the layout. The form subscribes to the shared FlatOptions change event in
 * its constructor and unsubscribes in Dispose. Each change reapplies the theme colours and the
 * icon.
 */
using CalnoVia.Text;
using CalnoVia.Utility;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FlatCake.Controls;
using FlatCake;
using CalnoVia.Properties;
using FlatCake.Drawing;

namespace CalnoVia.PropertyControls
{
    public class FormMessage : Form
    {
        /// <summary>
        /// Shown in lblMessage at load, cut to 1024 characters. It must not be null by then,
        /// because GetMessageSubstring reads its Length.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Message { get; set; } = string.Empty;

        public FormMessage()
        {
            InitializeComponent();

            var icon = ApplicationInformation.FormIcon as Icon;
            if (icon is not null) {
                Icon = icon;
            }

            // Paired with the unsubscribe in Dispose.
            FlatOptions.Options.Changed += FlatCake_Changed!;
            UpdateFontsAndColors();
        }

        private void FlatCake_Changed(object sender, EventArgs e)
        {
            UpdateFontsAndColors();
            // SetIcon runs again here so the icon symbol is reapplied after a theme change. The
            // Info resizing does not grow on repeated calls (see SetIcon).
            SetIcon();
        }

        private void UpdateFontsAndColors()
        {
            FlatOptions.Options.SetWindowMode(this);
            BackColor = FlatCake.Colors.FlatPaint.FormColor.BackColor(FlatOptions.Options.Mode);
        }


        /// <summary>
        /// Each text and result pair drives one button. Null or empty text hides that button, and a
        /// click makes the paired result the form's DialogResult.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Button1Text { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DialogResult Button1Result { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Button2Text { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DialogResult Button2Result { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Button3Text { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DialogResult Button3Result { get; set; }

        /// <summary>
        /// The help button shows only when both the text and the key are non-empty.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ButtonHelpText { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ButtonHelpKey { get; set; }

        /// <summary>
        /// Error, Question and Exclamation get their own symbols. Every other value, including the
        /// default None, falls back to Info.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public MessageBoxIcon MessageIcon { get; set; }

        private void FormMessage_Load(object sender, EventArgs e)
        {
            InitializeButton(button1, Button1Text);
            InitializeButton(button2, Button2Text);
            InitializeButton(button3, Button3Text);
            InitializeHelp();
            lblMessage.Text = GetMessageSubstring(Message);

            SetIcon();

            // Gives button1 the initial focus, since the form sets no AcceptButton.
            button1.Select();

            // Runs last so the width is computed from the label after its text has been set.
            SetSizeAndLocation();
        }

        private void SetIcon()
        {
            var iconSymbol = MessageIcon switch {
                MessageBoxIcon.Error => FlatIconSymbol.Error,
                MessageBoxIcon.Question => FlatIconSymbol.Question,
                MessageBoxIcon.Exclamation => FlatIconSymbol.Exclamation,
                _ => FlatIconSymbol.Info
            };

            // For Info the circle shape is dropped and the padding is folded into the symbol size.
            // With the designer values (size 32, padding 8, so 16 vertically) the size becomes 48.
            // A later call sees padding 0 and keeps 48.
            if (iconSymbol == FlatIconSymbol.Info)
            {
                var oldIconSize = icon.IconSize;
                var oldPadding = icon.Padding.Vertical;
                icon.Padding = new Padding(0);
                icon.IconSize = oldIconSize + oldPadding;
                icon.Shape = FlatIconShape.None;
            }

            icon.Symbol = iconSymbol;
        }

        private void SetSizeAndLocation()
        {
            // The width is the label width plus the fixed first column plus 120. For example, a
            // 350-wide label and the 103 column give 573.
            tableLayoutPanel1.MaximumSize = new Size(lblMessage.Width + (int)tableLayoutPanel1.ColumnStyles[0].Width + 120, 0);
            tableLayoutPanel1.Width = tableLayoutPanel1.MaximumSize.Width;

            // Without an owner, the Location the form already has is kept, because StartPosition
            // is Manual.
            if (Owner is not null) {
                Location = new Point(Owner.Left, Owner.Top + 60);
            }
        }

        private static string GetMessageSubstring(string message)
        {
            // A 1500-character message becomes its first 1024 characters plus "...", which is 1027
            // characters.
            return message.Length <= 1024 ? message : $"{message.Substring(0, Math.Min(message.Length, 1024))}...";
        }

        private void InitializeHelp()
        {
            // Passing empty text to InitializeButton hides the help button when either value is
            // missing.
            if (!string.IsNullOrEmpty(ButtonHelpText) && !string.IsNullOrEmpty(ButtonHelpKey)) {
                InitializeButton(buttonHelp, ButtonHelpText);
            }
            else {
                InitializeButton(buttonHelp, string.Empty);
            }
        }

        private static void InitializeButton(Button button, string text)
        {
            button.Visible = !string.IsNullOrEmpty(text);
            // Null text is stored as empty. Visibility was already decided from the original
            // value.
            button.Text = text ?? string.Empty;
            button.AutoSize = true;
        }

        private void Button1_Click(object sender, EventArgs e)
        {
            DialogResult = Button1Result;
            Close();
        }

        private void Button2_Click(object sender, EventArgs e)
        {
            DialogResult = Button2Result;
            Close();
        }

        private void Button3_Click(object sender, EventArgs e)
        {
            DialogResult = Button3Result;
            Close();
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            // Clicking help never closes the dialog; it only forwards the key.
            if (!ButtonHelpKey.IsNullOrEmpty()) {
                PropertyHelpHandler.DoPropertyHelpRequested(sender, ButtonHelpKey);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components is not null)) {
                components.Dispose();
            }

            if (disposing) {
                // Without this, the shared options object would keep referencing the disposed form
                // through the handler and keep calling it.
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
            buttonHelp = new FlatCake.Controls.FlatButton();
            button3 = new FlatCake.Controls.FlatButton();
            button2 = new FlatCake.Controls.FlatButton();
            button1 = new FlatCake.Controls.FlatButton();
            icon = new FlatCake.Controls.FlatIcon();
            tableLayoutPanel1 = new TableLayoutPanel();
            flowLayoutPanel2 = new FlowLayoutPanel();
            lblMessage = new FlatCake.Controls.FlatLabel();
            tableLayoutPanel1.SuspendLayout();
            flowLayoutPanel2.SuspendLayout();
            SuspendLayout();
            // 
            // buttonHelp
            // 
            buttonHelp.AutoSize = true;
            buttonHelp.Highlight = false;
            buttonHelp.Location = new Point(14, 65);
            buttonHelp.Margin = new Padding(14, 0, 14, 14);
            buttonHelp.Name = "buttonHelp";
            buttonHelp.Padding = new Padding(5);
            buttonHelp.Size = new Size(64, 34);
            buttonHelp.TabIndex = 3;
            buttonHelp.Text = "Help...";
            buttonHelp.Click += ButtonHelp_Click;
            // 
            // button3
            // 
            button3.Highlight = false;
            button3.Location = new Point(242, 0);
            button3.Margin = new Padding(0, 0, 14, 14);
            button3.MinimumSize = new Size(70, 28);
            button3.Name = "button3";
            button3.Padding = new Padding(5);
            button3.Size = new Size(107, 37);
            button3.TabIndex = 2;
            button3.Text = "button3";
            button3.Click += Button3_Click;
            // 
            // button2
            // 
            button2.Highlight = false;
            button2.Location = new Point(121, 0);
            button2.Margin = new Padding(0, 0, 14, 14);
            button2.MinimumSize = new Size(70, 28);
            button2.Name = "button2";
            button2.Padding = new Padding(5);
            button2.Size = new Size(107, 37);
            button2.TabIndex = 1;
            button2.Text = "button2";
            button2.Click += Button2_Click;
            // 
            // button1
            // 
            button1.Highlight = false;
            button1.Location = new Point(0, 0);
            button1.Margin = new Padding(0, 0, 14, 14);
            button1.MinimumSize = new Size(70, 28);
            button1.Name = "button1";
            button1.Padding = new Padding(5);
            button1.Size = new Size(107, 37);
            button1.TabIndex = 0;
            button1.Text = "button1";
            button1.Click += Button1_Click;
            // 
            // icon
            // 
            icon.Location = new Point(14, 14);
            icon.IconSize = 32;
            icon.Margin = new Padding(14);
            icon.Name = "icon";
            icon.Padding = new Padding(8);
            icon.Shape = FlatIconShape.Circle;
            icon.Symbol = FlatIconSymbol.None;
            icon.TabIndex = 1;
            icon.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 103F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.Controls.Add(icon, 0, 0);
            tableLayoutPanel1.Controls.Add(flowLayoutPanel2, 1, 1);
            tableLayoutPanel1.Controls.Add(buttonHelp, 0, 1);
            tableLayoutPanel1.Controls.Add(lblMessage, 1, 0);
            tableLayoutPanel1.Location = new Point(0, 15);
            tableLayoutPanel1.Margin = new Padding(0, 0, 15, 15);
            tableLayoutPanel1.MaximumSize = new Size(680, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.Size = new Size(466, 116);
            tableLayoutPanel1.TabIndex = 2;
            // 
            // flowLayoutPanel2
            // 
            flowLayoutPanel2.AutoSize = true;
            flowLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            flowLayoutPanel2.Controls.Add(button3);
            flowLayoutPanel2.Controls.Add(button2);
            flowLayoutPanel2.Controls.Add(button1);
            flowLayoutPanel2.Dock = DockStyle.Fill;
            flowLayoutPanel2.FlowDirection = FlowDirection.RightToLeft;
            flowLayoutPanel2.Location = new Point(103, 65);
            flowLayoutPanel2.Margin = new Padding(0);
            flowLayoutPanel2.Name = "flowLayoutPanel2";
            flowLayoutPanel2.Size = new Size(363, 51);
            flowLayoutPanel2.TabIndex = 4;
            // 
            // lblMessage
            // 
            lblMessage.AutoSize = true;
            lblMessage.Dock = DockStyle.Fill;
            lblMessage.FontCustom = null;
            lblMessage.Location = new Point(107, 0);
            lblMessage.Margin = new Padding(4, 0, 4, 0);
            lblMessage.MaximumSize = new Size(700, 0);
            lblMessage.MinimumSize = new Size(350, 65);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new Size(350, 65);
            lblMessage.TabIndex = 5;
            lblMessage.Text = "message";
            lblMessage.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // FormMessage
            // 
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ClientSize = new Size(467, 144);
            ControlBox = false;
            Controls.Add(tableLayoutPanel1);
            Margin = new Padding(4, 3, 4, 3);
            MaximumSize = new Size(1000, 600);
            MinimumSize = new Size(480, 160);
            Name = "FormMessage";
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.Manual;
            Text = "formMessage";
            Load += FormMessage_Load;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            flowLayoutPanel2.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private IContainer components;
        private FlatIcon icon;
        private TableLayoutPanel tableLayoutPanel1;
        private FlowLayoutPanel flowLayoutPanel2;
        private FlatButton buttonHelp;
        private FlatButton button3;
        private FlatButton button2;
        /// <summary>
        /// button3 is added first to the right-to-left flow panel, so it sits rightmost and button1
        /// sits leftmost.
        /// </summary>
        private FlatButton button1;
        private FlatLabel lblMessage;

    }
}
