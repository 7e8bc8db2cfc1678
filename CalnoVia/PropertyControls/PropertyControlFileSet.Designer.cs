using System.Drawing;
using System.Windows.Forms;
using FlatCake.Controls;

namespace CalnoVia.PropertyControls;

public partial class PropertyControlFileSet
{
    private System.ComponentModel.IContainer? components;
    private FlatLabel label;
    private FlatDropDown dropdown;

    private void InitializeComponent()
    {
        label = new FlatLabel();
        dropdown = new FlatDropDown();
        SuspendLayout();
        // 
        // label
        // 
        label.AutoSize = true;
        label.Location = new Point(0, 0);
        label.Margin = new Padding(0);
        label.MaximumSize = new Size(150, 0);
        label.MinimumSize = new Size(150, 21);
        label.Name = "label";
        label.Size = new Size(150, 21);
        label.TabIndex = 1;
        label.Text = "";
        label.TextAlign = ContentAlignment.TopRight;
        // 
        // dropdown
        // 
        dropdown.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        dropdown.ItemHeight = 24;
        dropdown.Location = new Point(150, 0);
        dropdown.Margin = new Padding(0);
        dropdown.MaximumImageSize = new Size(0, 0);
        dropdown.MaximumSize = new Size(400, 0);
        dropdown.MinimumSize = new Size(200, 0);
        dropdown.Name = "dropdown";
        dropdown.Size = new Size(200, 30);
        dropdown.TabIndex = 2;
        dropdown.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
        // 
        // PropertyControlFileSet
        // 
        AutoScaleMode = AutoScaleMode.None;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Controls.Add(label);
        Controls.Add(dropdown);
        Margin = new Padding(0);
        MinimumSize = new Size(300, 0);
        Name = "PropertyControlFileSet";
        Size = new Size(350, 30);
        ResumeLayout(false);
    }
}
