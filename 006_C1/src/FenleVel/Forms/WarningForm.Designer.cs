namespace C1.FenleVel.Forms
{
	partial class WarningForm
	{
		private System.ComponentModel.IContainer components = null;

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
			this.m_chkDisableWarning = new System.Windows.Forms.CheckBox();
			this.m_btnOk = new System.Windows.Forms.Button();
			this.m_lblWarningText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_chkDisableWarning
			// 
			this.m_chkDisableWarning.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_chkDisableWarning.AutoSize = true;
			this.m_chkDisableWarning.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_chkDisableWarning.Location = new System.Drawing.Point(12, 131);
			this.m_chkDisableWarning.Name = "m_chkDisableWarning";
			this.m_chkDisableWarning.Size = new System.Drawing.Size(178, 18);
			this.m_chkDisableWarning.TabIndex = 0;
			this.m_chkDisableWarning.Text = "Don't show this message again";
			// 
			// m_btnOk
			// 
			this.m_btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnOk.Location = new System.Drawing.Point(303, 128);
			this.m_btnOk.Name = "m_btnOk";
			this.m_btnOk.Size = new System.Drawing.Size(75, 23);
			this.m_btnOk.TabIndex = 1;
			this.m_btnOk.Text = "OK";
			// 
			// m_lblWarningText
			// 
			this.m_lblWarningText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_lblWarningText.Location = new System.Drawing.Point(13, 13);
			this.m_lblWarningText.Name = "m_lblWarningText";
			this.m_lblWarningText.Size = new System.Drawing.Size(365, 100);
			this.m_lblWarningText.TabIndex = 2;
			this.m_lblWarningText.Text = "lblWarningText";
			// 
			// WarningForm
			// 
			this.AcceptButton = this.m_btnOk;
			this.CancelButton = this.m_btnOk;
			this.ClientSize = new System.Drawing.Size(390, 163);
			this.Controls.Add(this.m_lblWarningText);
			this.Controls.Add(this.m_btnOk);
			this.Controls.Add(this.m_chkDisableWarning);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WarningForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Warning";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		protected System.Windows.Forms.CheckBox m_chkDisableWarning;
		protected System.Windows.Forms.Button m_btnOk;
		protected System.Windows.Forms.Label m_lblWarningText;
	}
}
