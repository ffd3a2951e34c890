using System.ComponentModel;
using System.Reflection;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Options form of the image export formats (BMP, GIF, JPEG, PNG, TIFF): the pages to export
	/// (each page goes to its own image file) and whether to open the result.
	/// </summary>
	[Localization.EndUserLocalizeOptions]
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class ImagesOptionsForm : ExportOptionsFormBase
	{
		private System.ComponentModel.IContainer components;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ImagesOptionsForm()
		{
			InitializeComponent();
			Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(ImagesOptionsForm));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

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
			this.m_btnDocumentInfo.Location = new System.Drawing.Point(12, 64);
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
			// 
			// ImagesOptionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(292, 70);
			this.Name = "ImagesOptionsForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
