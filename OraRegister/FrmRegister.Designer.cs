namespace OraRegister
{
    partial class FrmRegister
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.FlowLayoutPanel panel;
        private System.Windows.Forms.Label lblSerialNumber;
        private System.Windows.Forms.Label lblFirstName;
        private System.Windows.Forms.TextBox txtFirstName;
        private System.Windows.Forms.Label lblLastName;
        private System.Windows.Forms.TextBox txtLastName;
        private System.Windows.Forms.Label lblEmailAddress;
        private System.Windows.Forms.TextBox txtEmailAddress;
        private System.Windows.Forms.Label lblValidThrough;
        private System.Windows.Forms.TextBox txtValidThrough;
        private System.Windows.Forms.TextBox txtSerialNumber;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnPaste;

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

        #region Component Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmRegister));
            panel = new System.Windows.Forms.FlowLayoutPanel();
            lblFirstName = new System.Windows.Forms.Label();
            txtFirstName = new System.Windows.Forms.TextBox();
            lblLastName = new System.Windows.Forms.Label();
            txtLastName = new System.Windows.Forms.TextBox();
            lblEmailAddress = new System.Windows.Forms.Label();
            txtEmailAddress = new System.Windows.Forms.TextBox();
            lblValidThrough = new System.Windows.Forms.Label();
            txtValidThrough = new System.Windows.Forms.TextBox();
            lblSerialNumber = new System.Windows.Forms.Label();
            txtSerialNumber = new System.Windows.Forms.TextBox();
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            btnPaste = new System.Windows.Forms.Button();
            panel.SuspendLayout();
            SuspendLayout();
            // 
            // panel
            // 
            panel.AutoSize = true;
            panel.Controls.Add(lblFirstName);
            panel.Controls.Add(txtFirstName);
            panel.Controls.Add(lblLastName);
            panel.Controls.Add(txtLastName);
            panel.Controls.Add(lblEmailAddress);
            panel.Controls.Add(txtEmailAddress);
            panel.Controls.Add(lblValidThrough);
            panel.Controls.Add(txtValidThrough);
            panel.Controls.Add(lblSerialNumber);
            panel.Controls.Add(txtSerialNumber);
            panel.Controls.Add(btnOK);
            panel.Controls.Add(btnCancel);
            panel.Controls.Add(btnPaste);
            panel.Dock = System.Windows.Forms.DockStyle.Fill;
            panel.Location = new System.Drawing.Point(0, 0);
            panel.Name = "panel";
            panel.Padding = new System.Windows.Forms.Padding(8, 9, 8, 9);
            panel.Size = new System.Drawing.Size(456, 422);
            panel.TabIndex = 0;
            // 
            // lblFirstName
            // 
            lblFirstName.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            lblFirstName.Location = new System.Drawing.Point(11, 9);
            lblFirstName.Name = "lblFirstName";
            lblFirstName.Size = new System.Drawing.Size(150, 26);
            lblFirstName.TabIndex = 0;
            lblFirstName.Text = "&First Name:";
            lblFirstName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txtFirstName
            // 
            panel.SetFlowBreak(txtFirstName, true);
            txtFirstName.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            txtFirstName.Location = new System.Drawing.Point(11, 38);
            txtFirstName.Margin = new System.Windows.Forms.Padding(3, 3, 3, 14);
            txtFirstName.Name = "txtFirstName";
            txtFirstName.Size = new System.Drawing.Size(433, 29);
            txtFirstName.TabIndex = 1;
            // 
            // lblLastName
            // 
            lblLastName.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            lblLastName.Location = new System.Drawing.Point(11, 81);
            lblLastName.Name = "lblLastName";
            lblLastName.Size = new System.Drawing.Size(150, 26);
            lblLastName.TabIndex = 2;
            lblLastName.Text = "&Last name:";
            lblLastName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txtLastName
            // 
            panel.SetFlowBreak(txtLastName, true);
            txtLastName.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            txtLastName.Location = new System.Drawing.Point(11, 110);
            txtLastName.Margin = new System.Windows.Forms.Padding(3, 3, 3, 14);
            txtLastName.Name = "txtLastName";
            txtLastName.Size = new System.Drawing.Size(433, 29);
            txtLastName.TabIndex = 3;
            // 
            // lblEmailAddress
            // 
            lblEmailAddress.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            lblEmailAddress.Location = new System.Drawing.Point(11, 153);
            lblEmailAddress.Name = "lblEmailAddress";
            lblEmailAddress.Size = new System.Drawing.Size(150, 26);
            lblEmailAddress.TabIndex = 4;
            lblEmailAddress.Text = "&Email Address:";
            lblEmailAddress.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txtEmailAddress
            // 
            panel.SetFlowBreak(txtEmailAddress, true);
            txtEmailAddress.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            txtEmailAddress.Location = new System.Drawing.Point(11, 182);
            txtEmailAddress.Margin = new System.Windows.Forms.Padding(3, 3, 3, 14);
            txtEmailAddress.Name = "txtEmailAddress";
            txtEmailAddress.Size = new System.Drawing.Size(433, 29);
            txtEmailAddress.TabIndex = 5;
            // 
            // lblValidThrough
            // 
            lblValidThrough.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            lblValidThrough.Location = new System.Drawing.Point(11, 225);
            lblValidThrough.Name = "lblValidThrough";
            lblValidThrough.Size = new System.Drawing.Size(150, 26);
            lblValidThrough.TabIndex = 6;
            lblValidThrough.Text = "&Valid Through:";
            lblValidThrough.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txtValidThrough
            // 
            panel.SetFlowBreak(txtValidThrough, true);
            txtValidThrough.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            txtValidThrough.Location = new System.Drawing.Point(11, 254);
            txtValidThrough.Margin = new System.Windows.Forms.Padding(3, 3, 3, 14);
            txtValidThrough.Name = "txtValidThrough";
            txtValidThrough.Size = new System.Drawing.Size(433, 29);
            txtValidThrough.TabIndex = 7;
            // 
            // lblSerialNumber
            // 
            lblSerialNumber.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            lblSerialNumber.Location = new System.Drawing.Point(11, 297);
            lblSerialNumber.Name = "lblSerialNumber";
            lblSerialNumber.Size = new System.Drawing.Size(150, 26);
            lblSerialNumber.TabIndex = 8;
            lblSerialNumber.Text = "&Serial Number:";
            lblSerialNumber.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txtSerialNumber
            // 
            panel.SetFlowBreak(txtSerialNumber, true);
            txtSerialNumber.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            txtSerialNumber.Location = new System.Drawing.Point(11, 326);
            txtSerialNumber.Margin = new System.Windows.Forms.Padding(3, 3, 3, 14);
            txtSerialNumber.Name = "txtSerialNumber";
            txtSerialNumber.Size = new System.Drawing.Size(433, 29);
            txtSerialNumber.TabIndex = 9;
            // 
            // btnOK
            // 
            btnOK.AutoSize = true;
            btnOK.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnOK.Location = new System.Drawing.Point(11, 372);
            btnOK.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            btnOK.MinimumSize = new System.Drawing.Size(90, 0);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(90, 36);
            btnOK.TabIndex = 10;
            btnOK.Text = "&OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += BtnOk_Click;
            // 
            // btnCancel
            // 
            btnCancel.AutoSize = true;
            btnCancel.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnCancel.Location = new System.Drawing.Point(119, 372);
            btnCancel.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            btnCancel.MinimumSize = new System.Drawing.Size(90, 0);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(90, 36);
            btnCancel.TabIndex = 10;
            btnCancel.Text = "&Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += BtnCancel_Click;
            // 
            // btnPaste
            // 
            btnPaste.AutoSize = true;
            btnPaste.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            btnPaste.Location = new System.Drawing.Point(227, 372);
            btnPaste.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            btnPaste.MinimumSize = new System.Drawing.Size(90, 0);
            btnPaste.Name = "btnPaste";
            btnPaste.Size = new System.Drawing.Size(90, 36);
            btnPaste.TabIndex = 10;
            btnPaste.Text = "&Paste All";
            btnPaste.UseVisualStyleBackColor = true;
            btnPaste.Click += BtnPaste_Click;
            // 
            // FrmRegister
            // 
            AcceptButton = btnOK;
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(456, 422);
            ControlBox = false;
            Controls.Add(panel);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmRegister";
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "OraRegister";
            panel.ResumeLayout(false);
            panel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
