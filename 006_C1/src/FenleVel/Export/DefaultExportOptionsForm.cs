/*
 * Export options dialog that shows only the preview checkbox and the OK and Cancel buttons, titled
 * after the provider's format.
 */
using System.ComponentModel;

namespace C1.FenleVel.Export
{
	public class DefaultExportOptionsForm : ExportOptionsFormBase
	{
		private System.ComponentModel.IContainer components;

		public DefaultExportOptionsForm()
		{
			InitializeComponent();
			Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(DefaultExportOptionsForm));
		}

		protected override void Init()
		{
			base.Init();
			// Runs after base.Init and puts the provider's format name into the SaveAsFmt pattern.
			this.Text = string.Format(C1.FenleVel.Strings.Export.SaveAsFmt, ExportProvider.FormatName);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Hides the document info and output range buttons and anchors the remaining controls to
		/// the bottom corners.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// m_btnOk
			// 
			this.m_btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.m_btnOk.Location = new System.Drawing.Point(124, 35);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.m_btnCancel.Location = new System.Drawing.Point(205, 35);
			// 
			// m_btnDocumentInfo
			// 
			this.m_btnDocumentInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.m_btnDocumentInfo.Location = new System.Drawing.Point(12, 35);
			this.m_btnDocumentInfo.Visible = false;
			// 
			// m_chkPreview
			// 
			this.m_chkPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.m_chkPreview.Location = new System.Drawing.Point(12, 12);
			// 
			// m_btnOutputRange
			// 
			this.m_btnOutputRange.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.m_btnOutputRange.Location = new System.Drawing.Point(12, 35);
			this.m_btnOutputRange.Visible = false;
			// 
			// DefaultExportOptionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(292, 70);
			this.Name = "DefaultExportOptionsForm";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
