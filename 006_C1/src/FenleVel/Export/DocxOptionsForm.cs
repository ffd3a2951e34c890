/*
 * Options dialog for DOCX export that reuses the RTF dialog's checkboxes, drawing canvas option
 * and pagination rules unchanged. It adds no controls and sets only its own client size, name and
 * title.
 */
using System.ComponentModel;

namespace C1.FenleVel.Export
{
  [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
  [Localization.EndUserLocalizeOptions]
	public class DocxOptionsForm : RtfOptionsForm
	{
		private System.ComponentModel.IContainer components;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public DocxOptionsForm()
		{
			InitializeComponent();
			Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(DocxOptionsForm));
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// DocxOptionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(416, 176);
			this.Name = "DocxOptionsForm";
			this.Text = "Save as DOCX";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
