namespace C1.FenleVel.Export
{
	partial class ReportRtfOptionsForm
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

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.m_chkAbsolute = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_btnOk
			// 
			this.m_btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.m_btnOk.Location = new System.Drawing.Point(124, 59);
			this.m_btnOk.TabIndex = 3;
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.m_btnCancel.Location = new System.Drawing.Point(205, 59);
			this.m_btnCancel.TabIndex = 4;
			// 
			// m_btnDocumentInfo
			// 
			this.m_btnDocumentInfo.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.m_btnDocumentInfo.Location = new System.Drawing.Point(12, 59);
			this.m_btnDocumentInfo.Visible = false;
			// 
			// m_chkPreview
			// 
			this.m_chkPreview.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.m_chkPreview.Location = new System.Drawing.Point(12, 36);
			this.m_chkPreview.TabIndex = 1;
			// 
			// m_btnOutputRange
			// 
			this.m_btnOutputRange.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.m_btnOutputRange.Location = new System.Drawing.Point(12, 59);
			this.m_btnOutputRange.TabIndex = 2;
			this.m_btnOutputRange.Visible = false;
			// 
			// m_chkAbsolute
			// 
			this.m_chkAbsolute.AutoSize = true;
			this.m_chkAbsolute.Location = new System.Drawing.Point(12, 12);
			this.m_chkAbsolute.Name = "m_chkAbsolute";
			this.m_chkAbsolute.Size = new System.Drawing.Size(244, 17);
			this.m_chkAbsolute.TabIndex = 0;
			this.m_chkAbsolute.Text = "Generate RTF with absolutely-positioned fields";
			this.m_chkAbsolute.UseVisualStyleBackColor = true;
			// 
			// ReportRtfOptionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(292, 94);
			this.Controls.Add(this.m_chkAbsolute);
			this.Name = "ReportRtfOptionsForm";
			this.Controls.SetChildIndex(this.m_chkAbsolute, 0);
			this.Controls.SetChildIndex(this.m_btnOk, 0);
			this.Controls.SetChildIndex(this.m_btnCancel, 0);
			this.Controls.SetChildIndex(this.m_btnDocumentInfo, 0);
			this.Controls.SetChildIndex(this.m_chkPreview, 0);
			this.Controls.SetChildIndex(this.m_btnOutputRange, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.CheckBox m_chkAbsolute;
	}
}
