namespace CalnoVia.PropertyControls {
    partial class PropertyControlBoundList {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.panel2 = new System.Windows.Forms.Panel();
            this.listBox = new FlatCake.Controls.FlatListBox();
            this.panel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.label = new FlatCake.Controls.FlatLabel();
            this.buttonAll = new FlatCake.Controls.FlatButton();
            this.buttonNone = new FlatCake.Controls.FlatButton();
            this.buttonUser = new FlatCake.Controls.FlatButton();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.Controls.Add(this.listBox);
            this.panel2.Location = new System.Drawing.Point(150, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panel2.MaximumSize = new System.Drawing.Size(0, 200);
            this.panel2.MinimumSize = new System.Drawing.Size(150, 200);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(150, 200);
            this.panel2.TabIndex = 1;
            // 
            // listBox
            // 
            this.listBox.CheckBoxes = true;
            this.listBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.listBox.FormatInfo = null;
            this.listBox.FormatString = "";
            this.listBox.Location = new System.Drawing.Point(0, 0);
            this.listBox.Margin = new System.Windows.Forms.Padding(0);
            this.listBox.Name = "listBox";
            this.listBox.Padding = new System.Windows.Forms.Padding(1);
            this.listBox.SelectedIndex = -1;
            this.listBox.SelectedItem = null;
            this.listBox.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.listBox.Size = new System.Drawing.Size(150, 200);
            this.listBox.TabIndex = 1;
            this.listBox.ValueMember = "";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label);
            this.panel1.Controls.Add(this.buttonAll);
            this.panel1.Controls.Add(this.buttonNone);
            this.panel1.Controls.Add(this.buttonUser);
            this.panel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panel1.MaximumSize = new System.Drawing.Size(0, 200);
            this.panel1.MinimumSize = new System.Drawing.Size(150, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(150, 200);
            this.panel1.TabIndex = 2;
            // 
            // label
            // 
            this.label.AutoSize = true;
            this.label.Location = new System.Drawing.Point(0, 0);
            this.label.Margin = new System.Windows.Forms.Padding(0);
            this.label.MaximumSize = new System.Drawing.Size(150, 0);
            this.label.MinimumSize = new System.Drawing.Size(150, 21);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(150, 21);
            this.label.TabIndex = 0;
            this.label.Text = "";
            this.label.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // buttonAll
            // 
            this.buttonAll.AutoSize = true;
            this.panel1.SetFlowBreak(this.buttonAll, true);
            this.buttonAll.Highlight = false;
            this.buttonAll.Location = new System.Drawing.Point(106, 24);
            this.buttonAll.Name = "buttonAll";
            this.buttonAll.Padding = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.buttonAll.Size = new System.Drawing.Size(41, 24);
            this.buttonAll.TabIndex = 1;
            this.buttonAll.Text = "All";
            this.buttonAll.Click += new System.EventHandler(this.ButtonAll_Click);
            // 
            // buttonNone
            // 
            this.buttonNone.AutoSize = true;
            this.panel1.SetFlowBreak(this.buttonNone, true);
            this.buttonNone.Highlight = false;
            this.buttonNone.Location = new System.Drawing.Point(88, 54);
            this.buttonNone.Name = "buttonNone";
            this.buttonNone.Padding = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.buttonNone.Size = new System.Drawing.Size(59, 24);
            this.buttonNone.TabIndex = 2;
            this.buttonNone.Text = "None";
            this.buttonNone.Click += new System.EventHandler(this.ButtonNone_Click);
            // 
            // buttonUser
            // 
            this.buttonUser.AutoSize = true;
            this.buttonUser.Highlight = false;
            this.buttonUser.Location = new System.Drawing.Point(95, 84);
            this.buttonUser.Name = "buttonUser";
            this.buttonUser.Padding = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.buttonUser.Size = new System.Drawing.Size(52, 24);
            this.buttonUser.TabIndex = 3;
            this.buttonUser.Text = "User";
            this.buttonUser.Visible = false;
            // 
            // PropertyControlBoundList
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MaximumSize = new System.Drawing.Size(0, 600);
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "PropertyControlBoundList";
            this.Size = new System.Drawing.Size(300, 203);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel2;
        private FlatCake.Controls.FlatListBox listBox;
        private System.Windows.Forms.FlowLayoutPanel panel1;
        private FlatCake.Controls.FlatButton buttonAll;
        private FlatCake.Controls.FlatButton buttonNone;
        private FlatCake.Controls.FlatLabel label;
        private FlatCake.Controls.FlatButton buttonUser;
    }
}
