namespace CalnoVia.PropertyControls {
    partial class PropertyControlBoolean {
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
            this.checkBox1 = new FlatCake.Controls.FlatCheckBox();
            this.SuspendLayout();
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(150, 0);
            this.checkBox1.Margin = new System.Windows.Forms.Padding(0);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(80, 17);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "checkBox1";
            this.checkBox1.CheckStateChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // PropertyControlBoolean
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.Controls.Add(this.checkBox1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "PropertyControlBoolean";
            this.Size = new System.Drawing.Size(400, 18);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private FlatCake.Controls.FlatCheckBox checkBox1;
    }
}
