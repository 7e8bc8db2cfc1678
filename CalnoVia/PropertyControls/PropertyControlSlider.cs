/*
 * Edits an integer property with a track bar beside a label, showing the current value as the
 * slider's tooltip. The constructor applies the definition's range and tick sizes while
 * valueChanging is set, so events from those assignments are not passed on. When the user moves
 * the slider, Slider_ValueChanged writes the value back through PropertyValue to refresh the
 * tooltip, then notifies listeners.
 */
using System.ComponentModel;
using System.Windows.Forms;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.PropertyControls
{
    public class PropertyControlSlider : PropertyControl
    {
        /// <summary>
        /// Set while code itself changes the slider, so Slider_ValueChanged ignores the events that
        /// result.
        /// </summary>
        private bool valueChanging;
        private IContainer components;
        private FlatCake.Controls.FlatTrackBar slider;
        private FlatCake.Controls.FlatLabel label1;
        private FlatCake.Components.FlatToolTip flatToolTip1;

        public PropertyControlSlider(PropertiesContext pc, PropertyDefinitionSlider pd) : base(pc, pd)
        {
            InitializeComponent();
            valueChanging = true;
            try
            {
                // The tick sizes are unsigned on the track bar, hence the casts from the
                // definition's values.
                slider.LargeChange = (uint) pd.LargeTick;
                slider.SmallChange = (uint) pd.SmallTick;
                slider.Maximum = pd.HighValue;
                slider.Minimum = pd.LowValue;
            }
            finally
            {
                valueChanging = false;
            }

            SetLabelText(label1, _pd.Name);
        }
        
        protected override void OnLayout(LayoutEventArgs e)
        {
            label1.MaximumSize = new System.Drawing.Size(LabelWidth, 0);
            label1.MinimumSize = label1.MaximumSize;

            slider.Location = new System.Drawing.Point(LabelWidth, 0);
            // The slider fills the remaining width to the right of the label column.
            slider.Width = Width - slider.Left;
            base.OnLayout(e);
        }

        public override string PropertyValue
        {
            get { return slider.Value.ToString(); }
            set
            {
                // Text that fails IsAllDigits is ignored and the slider keeps its current value.
                if (value.IsAllDigits())
                {
                    slider.Value = int.Parse(value);
                    flatToolTip1.SetToolTip(slider, value.ToString());
                }
            }
        }

        public override void RefreshUserInterface()
        {
            SetLabelText(label1, _pd.Name);
        }

        private void Slider_ValueChanged(object sender, System.EventArgs e)
        {
            if (!valueChanging)
            {
                valueChanging = true;
                // Writes the same value back to update the tooltip; the flag stops the resulting
                // ValueChanged from re-entering.
                PropertyValue = slider.Value.ToString();
                DoPropertyValueChanged();
                valueChanging = false;
            }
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
            slider = new FlatCake.Controls.FlatTrackBar();
            label1 = new FlatCake.Controls.FlatLabel();
            flatToolTip1 = new FlatCake.Components.FlatToolTip();
            SuspendLayout();
            //
            // slider
            //
            slider.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            slider.BackColor = System.Drawing.Color.Transparent;
            slider.LargeChange = 5u;
            slider.Location = new System.Drawing.Point(150, 0);
            slider.Maximum = 100;
            slider.Minimum = 0;
            slider.MouseWheelBarPartitions = 10;
            slider.Name = "slider";
            slider.Size = new System.Drawing.Size(200, 25);
            slider.SmallChange = 1u;
            slider.TabIndex = 1;
            slider.Text = "radTrackBar1";
            slider.Value = 50;
            slider.ValueChanged += Slider_ValueChanged;
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(0, 0);
            label1.Margin = new Padding(0);
            label1.MaximumSize = new System.Drawing.Size(150, 0);
            label1.MinimumSize = new System.Drawing.Size(150, 21);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(150, 21);
            label1.TabIndex = 2;
            label1.Text = "";
            label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            // flatToolTip1
            //
            flatToolTip1.ShowAlways = true;
            flatToolTip1.UseAnimation = false;
            flatToolTip1.UseFading = false;
            //
            // PropertyControlSlider
            //
            AutoScaleMode = AutoScaleMode.None;
            AutoSize = true;
            Controls.Add(label1);
            Controls.Add(slider);
            Margin = new Padding(0);
            MinimumSize = new System.Drawing.Size(350, 22);
            Name = "PropertyControlSlider";
            Size = new System.Drawing.Size(353, 28);
            ResumeLayout(false);
        }
    }
}
