using System.ComponentModel;
using System.Reflection;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Options form of the image export formats (BMP, GIF, JPEG, PNG, TIFF): the form of the
	/// formats without settings, with the pages to export shown (each page goes to its own image
	/// file).
	/// </summary>
	[Localization.EndUserLocalizeOptions]
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class ImagesOptionsForm : DefaultExportOptionsForm
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ImagesOptionsForm()
		{
			this.m_btnOutputRange.Visible = true;
			this.Name = "ImagesOptionsForm";
		}
	}
}
