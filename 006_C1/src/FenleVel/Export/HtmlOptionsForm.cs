using System.ComponentModel;
using System.Reflection;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Options form of the HTML export: the paginated and positioning options of
	/// <see cref="ComplexExporterOptionsForm"/>; the Open XML option does not apply to HTML and is
	/// hidden.
	/// </summary>
	[Localization.EndUserLocalizeOptions]
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class HtmlOptionsForm : ComplexExporterOptionsForm
	{
		private System.ComponentModel.IContainer components;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public HtmlOptionsForm()
		{
			InitializeComponent();
			Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(HtmlOptionsForm));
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
			// m_chkOpenXmlDocument
			// 
			this.m_chkOpenXmlDocument.Checked = false;
			this.m_chkOpenXmlDocument.Visible = false;
			// 
			// HtmlOptionsForm
			// 
			this.Name = "HtmlOptionsForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
