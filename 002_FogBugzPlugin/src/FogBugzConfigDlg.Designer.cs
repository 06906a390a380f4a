using System.Windows.Forms;

namespace FogBugzPlugin {
    partial class FogBugzConfigDlg {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing ) {
            if ( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
			this._server = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this._userId = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this._password = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this._sessionString = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this._logOnOffBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _server
			// 
			this._server.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this._server.Enabled = false;
			this._server.Location = new System.Drawing.Point(92, 6);
			this._server.Name = "_server";
			this._server.Size = new System.Drawing.Size(355, 20);
			this._server.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(38, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "&Server";
			// 
			// _userId
			// 
			this._userId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this._userId.Enabled = false;
			this._userId.Location = new System.Drawing.Point(92, 32);
			this._userId.Name = "_userId";
			this._userId.Size = new System.Drawing.Size(355, 20);
			this._userId.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 35);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(57, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "&User Email";
			// 
			// _password
			// 
			this._password.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this._password.Enabled = false;
			this._password.Location = new System.Drawing.Point(92, 58);
			this._password.Name = "_password";
			this._password.Size = new System.Drawing.Size(355, 20);
			this._password.TabIndex = 5;
			this._password.UseSystemPasswordChar = true;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 61);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(53, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "&Password";
			// 
			// _sessionString
			// 
			this._sessionString.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this._sessionString.Enabled = false;
			this._sessionString.Location = new System.Drawing.Point(92, 84);
			this._sessionString.Name = "_sessionString";
			this._sessionString.Size = new System.Drawing.Size(355, 20);
			this._sessionString.TabIndex = 7;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 87);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(74, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "Sessio&n String";
			// 
			// _logOnOffBtn
			// 
			this._logOnOffBtn.Location = new System.Drawing.Point(92, 116);
			this._logOnOffBtn.Name = "_logOnOffBtn";
			this._logOnOffBtn.Size = new System.Drawing.Size(75, 23);
			this._logOnOffBtn.TabIndex = 8;
			this._logOnOffBtn.Text = "&Login";
			this._logOnOffBtn.UseVisualStyleBackColor = true;
			this._logOnOffBtn.Click += new System.EventHandler(this.LogOnOffBtnClick );
			// 
			// FogBugzConfigDlg
			// 
			this.AcceptButton = this._logOnOffBtn;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(459, 151);
			this.Controls.Add(this._logOnOffBtn);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._sessionString);
			this.Controls.Add(this._password);
			this.Controls.Add(this._userId);
			this.Controls.Add(this._server);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FogBugzConfigDlg";
			this.Text = "FogBugz Plugin Configuration";
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion

        private TextBox _server;
        private Label label1;
        private TextBox _userId;
        private Label label2;
        private TextBox _password;
        private Label label3;
        private TextBox _sessionString;
        private Label label4;
        private Button _logOnOffBtn;
    }
}
