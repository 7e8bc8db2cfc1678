/*
 * Edits a numeric property in a text box beside a label. For decimal definitions the value is
 * stored in invariant culture and shown in the current culture; other values pass through as
 * typed. Edits are cancelled when the definition's IsValidValue rejects the new text. Setting a
 * value that fails IsValidValue leaves the box unchanged.
 */
using System.ComponentModel;
using System.Windows.Forms;
using CalnoVia.Properties;

namespace CalnoVia.PropertyControls
{
    public class PropertyControlNumber : PropertyControl
    {
        private readonly PropertyDefinitionNumber _pdNumber;
        private IContainer components;
        private FlatCake.Controls.FlatTextBox textBox;
        private FlatCake.Controls.FlatLabel label;

        public PropertyControlNumber(PropertiesContext pc, PropertyDefinitionNumber pd) : base(pc, pd)
        {
            InitializeComponent();
            CanRestoreDefault = true;
            // The handler object is not kept in a field; it is only given this control and the
            // text box.
            new TextBoxPropertyEventHandlers(this, textBox);
            _pdNumber = pd;
            SetLabelText(label, _pd.Name);
        }

        public override string PropertyValue
        {
            get { return GetFileValueFromDisplayValue(); }
            set { SetDisplayValueFromFileValue(value); }
        }

        public override void RefreshUserInterface()
        {
            SetLabelText(label, _pd.Name);
        }

        private void TextBox_TextChanged(object sender, System.EventArgs e)
        {
            DoPropertyValueChanged();
        }

        private string GetFileValueFromDisplayValue()
        {
            // Non-decimal properties and empty text are returned exactly as displayed.
            if (!_pdNumber.IsDecimal || string.IsNullOrEmpty(textBox.Text))
            {
                return textBox.Text;
            }

            decimal value;
            // In a culture with a comma decimal separator, "1.234,5" parses to 1234.5 and is
            // returned as "1234.5".
            if (decimal.TryParse(textBox.Text, System.Globalization.NumberStyles.Number,
                System.Globalization.CultureInfo.CurrentCulture, out value))
            {
                return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            // Decimal text that does not parse is returned as empty rather than as the raw text.
            return string.Empty;
        }

        private void SetDisplayValueFromFileValue(string text)
        {
            decimal value;
            // The reverse conversion: a stored "1234.5" is displayed as "1234,5" in a
            // comma-decimal culture.
            if (_pdNumber.IsDecimal && decimal.TryParse(text, System.Globalization.NumberStyles.Number,
                System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                text = value.ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
            // Validity is checked on the display form of the value.
            if (_pd.IsValidValue(text))
            {
                textBox.Text = text;
            }
        }

        private void ResetHeight()
        {
            // Height is the taller of the label and the text box bottom, plus top and bottom
            // padding.
            int newHeight = System.Math.Max(label.Height, textBox.Top + textBox.Height) + Padding.Top +
                Padding.Bottom;

            if (Height != newHeight)
            {
                Height = newHeight;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // Fixes the label to exactly LabelWidth wide while leaving its height free.
            label.MaximumSize = new System.Drawing.Size(LabelWidth, 0);
            label.MinimumSize = label.MaximumSize;

            textBox.Location = new System.Drawing.Point(LabelWidth, 0);
            ResetHeight();
            base.OnLayout(e);
        }

        private void TextBox_TextValidating(object sender, FlatCake.Controls.TextValidationEventArgs e)
        {
            // Cancelling blocks any edit that would produce text the definition rejects.
            e.Cancel = !_pd.IsValidValue(e.NewValue);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            textBox = new FlatCake.Controls.FlatTextBox();
            label = new FlatCake.Controls.FlatLabel();
            SuspendLayout();
            //
            // textBox
            //
            textBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            textBox.Location = new System.Drawing.Point(150, 0);
            textBox.Margin = new Padding(0);
            textBox.MinimumSize = new System.Drawing.Size(100, 0);
            textBox.Name = "textBox";
            textBox.Size = new System.Drawing.Size(100, 29);
            textBox.TabIndex = 1;
            textBox.TextChanged += TextBox_TextChanged;
            textBox.TextValidating += TextBox_TextValidating;
            //
            // label
            //
            label.AutoSize = true;
            label.Location = new System.Drawing.Point(0, 0);
            label.Margin = new Padding(0);
            label.MaximumSize = new System.Drawing.Size(150, 0);
            label.MinimumSize = new System.Drawing.Size(150, 21);
            label.Name = "label";
            label.Size = new System.Drawing.Size(150, 21);
            label.TabIndex = 2;
            label.Text = "";
            label.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            // PropertyControlNumber
            //
            AutoScaleMode = AutoScaleMode.None;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(label);
            Controls.Add(textBox);
            Margin = new Padding(0);
            Name = "PropertyControlNumber";
            Size = new System.Drawing.Size(230, 29);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
