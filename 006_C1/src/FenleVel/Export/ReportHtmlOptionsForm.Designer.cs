namespace C1.FenleVel.Export
{
	partial class ReportHtmlOptionsForm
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.m_rbtnHtmlDrillDown = new System.Windows.Forms.RadioButton();
			this.m_rbtnHtmlPaged = new System.Windows.Forms.RadioButton();
			this.m_rbtnHtmlFlat = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_btnOk
			// 
			this.m_btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.m_btnOk.Location = new System.Drawing.Point(124, 145);
			this.m_btnOk.TabIndex = 3;
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.m_btnCancel.Location = new System.Drawing.Point(205, 145);
			this.m_btnCancel.TabIndex = 4;
			// 
			// m_btnDocumentInfo
			// 
			this.m_btnDocumentInfo.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.m_btnDocumentInfo.Location = new System.Drawing.Point(12, 145);
			this.m_btnDocumentInfo.Visible = false;
			// 
			// m_chkPreview
			// 
			this.m_chkPreview.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.m_chkPreview.Location = new System.Drawing.Point(12, 122);
			this.m_chkPreview.TabIndex = 1;
			// 
			// m_btnOutputRange
			// 
			this.m_btnOutputRange.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.m_btnOutputRange.Location = new System.Drawing.Point(12, 145);
			this.m_btnOutputRange.Visible = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.m_rbtnHtmlDrillDown);
			this.groupBox1.Controls.Add(this.m_rbtnHtmlPaged);
			this.groupBox1.Controls.Add(this.m_rbtnHtmlFlat);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(268, 95);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "HTML document layout";
			// 
			// m_rbtnHtmlDrillDown
			// 
			this.m_rbtnHtmlDrillDown.AutoSize = true;
			this.m_rbtnHtmlDrillDown.Location = new System.Drawing.Point(6, 65);
			this.m_rbtnHtmlDrillDown.Name = "m_rbtnHtmlDrillDown";
			this.m_rbtnHtmlDrillDown.Size = new System.Drawing.Size(103, 17);
			this.m_rbtnHtmlDrillDown.TabIndex = 2;
			this.m_rbtnHtmlDrillDown.TabStop = true;
			this.m_rbtnHtmlDrillDown.Text = "DrillDown HTML";
			this.m_rbtnHtmlDrillDown.UseVisualStyleBackColor = true;
			// 
			// m_rbtnHtmlPaged
			// 
			this.m_rbtnHtmlPaged.AutoSize = true;
			this.m_rbtnHtmlPaged.Location = new System.Drawing.Point(6, 42);
			this.m_rbtnHtmlPaged.Name = "m_rbtnHtmlPaged";
			this.m_rbtnHtmlPaged.Size = new System.Drawing.Size(89, 17);
			this.m_rbtnHtmlPaged.TabIndex = 1;
			this.m_rbtnHtmlPaged.TabStop = true;
			this.m_rbtnHtmlPaged.Text = "Paged HTML";
			this.m_rbtnHtmlPaged.UseVisualStyleBackColor = true;
			// 
			// m_rbtnHtmlFlat
			// 
			this.m_rbtnHtmlFlat.AutoSize = true;
			this.m_rbtnHtmlFlat.Location = new System.Drawing.Point(6, 19);
			this.m_rbtnHtmlFlat.Name = "m_rbtnHtmlFlat";
			this.m_rbtnHtmlFlat.Size = new System.Drawing.Size(75, 17);
			this.m_rbtnHtmlFlat.TabIndex = 0;
			this.m_rbtnHtmlFlat.TabStop = true;
			this.m_rbtnHtmlFlat.Text = "Flat HTML";
			this.m_rbtnHtmlFlat.UseVisualStyleBackColor = true;
			// 
			// ReportHtmlOptionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(292, 180);
			this.Controls.Add(this.groupBox1);
			this.Name = "ReportHtmlOptionsForm";
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.m_btnOutputRange, 0);
			this.Controls.SetChildIndex(this.m_btnDocumentInfo, 0);
			this.Controls.SetChildIndex(this.m_btnOk, 0);
			this.Controls.SetChildIndex(this.m_btnCancel, 0);
			this.Controls.SetChildIndex(this.m_chkPreview, 0);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton m_rbtnHtmlFlat;
		private System.Windows.Forms.RadioButton m_rbtnHtmlDrillDown;
		private System.Windows.Forms.RadioButton m_rbtnHtmlPaged;
}
}
