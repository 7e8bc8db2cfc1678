using System.Drawing;
using System.Windows.Forms;

namespace OraPrompt;

partial class FrmMain
{
    /// <summary>
    ///  Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    ///  Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    ///  Required method for Designer support - do not modify
    ///  the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
        label1 = new Label();
        SuspendLayout();
        // 
        // label1
        // 
        label1.Dock = DockStyle.Fill;
        label1.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
        label1.Location = new Point(0, 0);
        label1.Name = "label1";
        label1.Size = new Size(282, 98);
        label1.TabIndex = 0;
        label1.Text = "Please respond to prompt.";
        label1.TextAlign = ContentAlignment.MiddleCenter;
        // 
        // FrmMain
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(282, 98);
        ControlBox = false;
        Controls.Add(label1);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Icon = (Icon)resources.GetObject("$this.Icon");
        Location = new Point(50, 50);
        Name = "FrmMain";
        StartPosition = FormStartPosition.Manual;
        Text = "OraPrompt";
        Activated += Form_Activated;
        Shown += FrmMainShown;
        ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Label label1;
}
