/*
 * Shows one FlatButton for a button property definition, placed after the label area. The
 * constructor builds the layout, applies the definition's name and optional icon, looks up the
 * click handler by name and sets the caption. A click is passed to that handler, either awaited on
 * a thread-pool task or called directly on the UI thread.
 */
using FlatCake.Controls;
using CalnoVia.Properties;
using CalnoVia.Utility;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CalnoVia.PropertyControls
{
    public class PropertyControlButton : PropertyControl
    {
        private readonly IPropertyButtonHandler? buttonHandler;
        private readonly bool _iconOnly;
        private readonly bool _isAsync;
        private IContainer? components;
        private FlatButton button = null!;

        public PropertyControlButton(PropertiesContext pc, PropertyDefinitionButton pd) : base(pc, pd)
        {
            this.SuspendLayout();
            this.InitializeComponent();

            this.button.Name = pd.Name;

            if(!string.IsNullOrEmpty(pd.IconText))
            {
                button.IconPadding = new Padding(0, 4, 4, 4);
                button.IconSize = 20;
                button.IconText = pd.IconText;
            }

            // Icon-only applies only when an icon is given, so a button without IconText keeps its
            // text.
            _iconOnly = pd.IconOnly && !string.IsNullOrEmpty(pd.IconText);
            buttonHandler = HandlerLoader<IPropertyButtonHandler>.GetHandler(pd.ButtonHandlerName, pc, pd);
            _isAsync = pd.IsAsync;
            
            SetNameFromProperty();

            this.ResumeLayout();
            this.PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // Moves the button to the right of the label column, replacing the designer's fixed x
            // of 149.
            this.button.Location = new Point(LabelWidth, 0);
            base.OnLayout(e);
        }

        public override void RefreshUserInterface()
        {
            // Update the user interface with the properties value.
            SetNameFromProperty();
        }

        private void SetNameFromProperty()
        {
            ArgumentNullException.ThrowIfNull(_pd, nameof(_pd));
            if (_iconOnly)
            {
                this.button.Text = string.Empty;
                return;
            }
            // A non-async definition named Export gets the caption Export..., while an async one
            // shows just Export.
            this.button.Text = this._pd.Name + (_isAsync ? string.Empty : "...");
        }

        private async void Button_Click(object? sender, EventArgs e)
        {
            if(_isAsync)
            {
                // Runs ClickAsync off the UI thread and awaits it, so the form stays responsive
                // while it works.
                await Task.Run(() => buttonHandler!.ClickAsync(sender));
            }else
            {
                buttonHandler!.Click(sender);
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
            this.button = new FlatButton();
            this.SuspendLayout();
            // 
            // button
            // 
            this.button.AutoSize = true;
            this.button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.button.Highlight = false;
            this.button.Location = new Point(149, 0);
            this.button.Margin = new Padding(0);
            this.button.MaximumSize = new Size(200, 0);
            this.button.MinimumSize = new Size(30, 0);
            this.button.Name = "button";
            this.button.Size = new Size(57, 24);
            this.button.TabIndex = 1;
            this.button.Text = "Button";
            this.button.Click += new EventHandler(this.Button_Click);
            // 
            // PropertyControlButton
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.button);
            this.Margin = new Padding(0);
            this.MinimumSize = new Size(350, 22);
            this.Name = "PropertyControlButton";
            this.Size = new Size(350, 24);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
