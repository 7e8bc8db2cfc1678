using System.Drawing;
using System.Windows.Forms;
using FlatCake.Controls;
using FlatCake.Drawing;

namespace CalnoVia.PropertyControls;

public partial class PropertyControlFolderPath
{
    private System.ComponentModel.IContainer? components;
    private FlatButton button1;
    private FlatButton button2;
    private FlatTextBox textBox1;
    private FlatButton button3;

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
        button1 = new FlatButton();
        button2 = new FlatButton();
        textBox1 = new FlatTextBox();
        button3 = new FlatButton();
        SuspendLayout();
        // 
        // button1
        // 
        button1.AutoSize = true;
        button1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        button1.IconPadding = new Padding(0, 4, 0, 4);
        button1.IconText = "E8B7";
        button1.Location = new Point(149, 0);
        button1.Margin = new Padding(0);
        button1.MinimumSize = new Size(0, 21);
        button1.Name = "button1";
        button1.Size = new Size(85, 32);
        button1.TabIndex = 1;
        button1.Text = "button1";
        button1.Click += OpenFileDialogButton_Click;
        button1.Resize += OpenFileDialogButton_Resize;
        // 
        // button2
        // 
        button2.AutoSize = true;
        button2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        button2.IconPadding = new Padding(0, 4, 0, 4);
        button2.IconText = "E74D";
        button2.Location = new Point(234, -1);
        button2.Margin = new Padding(0);
        button2.MinimumSize = new Size(0, 21);
        button2.Name = "button2";
        button2.Size = new Size(69, 32);
        button2.TabIndex = 2;
        button2.Text = "Reset";
        button2.Click += ResetButton_Click;
        // 
        // textBox1
        // 
        textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        textBox1.AutoSize = false;
        textBox1.BorderStyle = FlatLabelBorderStyle.None;
        textBox1.Location = new Point(149, 25);
        textBox1.Margin = new Padding(0);
        textBox1.MinimumSize = new Size(200, 18);
        textBox1.Name = "textBox1";
        textBox1.ReadOnly = true;
        textBox1.Size = new Size(200, 29);
        textBox1.TabIndex = 3;
        textBox1.TabStop = false;
        // 
        // button3
        // 
        button3.AutoSize = true;
        button3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        button3.IconPadding = new Padding(0, 4, 0, 4);
        button3.IconText = "E838";
        button3.Location = new Point(287, -1);
        button3.Margin = new Padding(0);
        button3.MinimumSize = new Size(0, 21);
        button3.Name = "button3";
        button3.Padding = new Padding(0, 0, 4, 0);
        button3.Size = new Size(28, 32);
        button3.TabIndex = 4;
        button3.Click += Explore_Click;
        // 
        // PropertyControlFolderPath
        // 
        AutoScaleMode = AutoScaleMode.None;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Controls.Add(button3);
        Controls.Add(textBox1);
        Controls.Add(button2);
        Controls.Add(button1);
        Margin = new Padding(0);
        MinimumSize = new Size(350, 32);
        Name = "PropertyControlFolderPath";
        Size = new Size(352, 54);
        ResumeLayout(false);
        PerformLayout();
    }
}
