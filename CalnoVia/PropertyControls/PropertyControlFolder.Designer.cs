using System.Drawing;
using System.Windows.Forms;
using FlatCake.Controls;

namespace CalnoVia.PropertyControls;

public partial class PropertyControlFolder
{
    private System.ComponentModel.IContainer? components;
    private FlatDropDown dropbox;
    private PictureBox picture;
    private FlatLabel label;

    private void InitializeComponent()
    {
        label = new FlatLabel();
        dropbox = new FlatDropDown();
        picture = new PictureBox();
        ((System.ComponentModel.ISupportInitialize)picture).BeginInit();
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
        // dropbox
        // 
        dropbox.ItemHeight = 24;
        dropbox.Location = new Point(150, 0);
        dropbox.Margin = new Padding(0);
        dropbox.MaximumImageSize = new Size(0, 0);
        dropbox.MaximumSize = new Size(400, 0);
        dropbox.MinimumSize = new Size(200, 0);
        dropbox.Name = "dropbox";
        dropbox.Size = new Size(200, 30);
        dropbox.TabIndex = 2;
        dropbox.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
        // 
        // picture
        // 
        picture.Location = new Point(150, 28);
        picture.Margin = new Padding(0);
        picture.MaximumSize = new Size(400, 400);
        picture.MinimumSize = new Size(32, 32);
        picture.Name = "picture";
        picture.Size = new Size(200, 200);
        picture.SizeMode = PictureBoxSizeMode.AutoSize;
        picture.TabIndex = 3;
        picture.TabStop = false;
        // 
        // PropertyControlFolder
        // 
        AutoScaleMode = AutoScaleMode.None;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Controls.Add(label);
        Controls.Add(picture);
        Controls.Add(dropbox);
        Margin = new Padding(0);
        Name = "PropertyControlFolder";
        Size = new Size(350, 228);
        ((System.ComponentModel.ISupportInitialize)picture).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
