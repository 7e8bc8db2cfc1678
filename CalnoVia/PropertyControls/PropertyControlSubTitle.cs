/*
 * Shows a bold section heading built from the definition's name and carries no property value. An
 * optional "lines" attribute multiplies the heading's height. The control subscribes to the global
 * Options.Changed event to rebuild its font when options change, and unsubscribes in Dispose.
 */
using System.ComponentModel;
using System.Windows.Forms;
using FlatCake.FlatOptions;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.PropertyControls
{
    public class PropertyControlSubTitle : PropertyControl
    {
        private IContainer components;
        private FlatCake.Controls.FlatLabel label1;
        /// <summary>
        /// Number of text lines the heading reserves; 1 unless a larger "lines" attribute is given.
        /// </summary>
        private int _lines = 1;

        public PropertyControlSubTitle(PropertiesContext pc, PropertyDefinitionSubTitle pd) : base(pc, pd)
        {
            InitializeComponent();
            int lines = 1;
            string tempLines = pd.Attributes["lines"];
            // An empty or non-digit attribute leaves the count at 1.
            if (!string.IsNullOrEmpty(tempLines) && tempLines.IsAllDigits())
            {
                lines = int.Parse(tempLines);
            }

            // Values of 0 or 1 leave the sizes alone; lines = 3 makes the label 19→57 and the
            // control 26→78 high.
            if (lines > 1)
            {
                _lines = lines;
                label1.Height *= lines;
                Height *= lines;
            }

            SetNameFromProperty();

            // Options is a static event source, so the handler is removed in Dispose to keep it
            // from holding this control.
            Options.Changed += FlatCake_Changed;
            UpdateFontsAndColors();
        }

        private void FlatCake_Changed(object sender, System.EventArgs e)
        {
            UpdateFontsAndColors();
        }

        private void UpdateFontsAndColors()
        {
            System.Drawing.Font font = FlatCake.FlatOptions.Options.LabelFont;
            // One point larger than the label font, in bold.
            label1.FontCustom = new System.Drawing.Font(font.FontFamily, font.Size + 1,
                System.Drawing.FontStyle.Bold);
            // Recomputes the height from the new font's height times _lines, replacing the
            // multiplied designer height.
            label1.Height = label1.Font.Height * _lines;
        }

        public override string PropertyValue
        {
            // A heading has no value: the getter returns empty and the setter ignores its input.
            get { return string.Empty; }
            set { }
        }

        public override void RefreshUserInterface()
        {
            SetNameFromProperty();
        }

        private void SetNameFromProperty()
        {
            const string allowedEndingCharacters = ".;:!";
            string name = _pd.Name;
            // Names already ending in one of . ; : ! are set as they are, e.g. "Output:"; any
            // other ending goes through SetLabelText.
            if (allowedEndingCharacters.IndexOf(name[name.Length - 1]) == -1)
            {
                SetLabelText(label1, _pd.Name);
                return;
            }
            label1.Text = _pd.Name;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                Options.Changed -= FlatCake_Changed;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            label1 = new FlatCake.Controls.FlatLabel();
            SuspendLayout();
            //
            // label1
            //
            label1.AccessibleDescription = "label1";
            label1.AccessibleName = "label1";
            label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label1.Location = new System.Drawing.Point(0, 0);
            label1.Margin = new Padding(0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(300, 19);
            label1.TabIndex = 0;
            label1.Text = "";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // PropertyControlSubTitle
            //
            AutoScaleMode = AutoScaleMode.None;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(label1);
            Margin = new Padding(0);
            MinimumSize = new System.Drawing.Size(300, 26);
            Name = "PropertyControlSubTitle";
            Size = new System.Drawing.Size(300, 26);
            ResumeLayout(false);
        }
    }
}
