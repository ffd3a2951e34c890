using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using C1.Util;

namespace C1.C1Pdf
{
	/// <summary>
	/// Drawing metafiles as vector graphics: each record becomes PDF drawing on the page.
	/// </summary>
	internal partial class C1PdfDocument
	{
		/// <summary>
		/// Sees each metafile record before it is drawn (links, form fields and font matching of
		/// the exporters).
		/// </summary>
		internal delegate bool MetafileCallback(C1PdfDocument doc, PdfMetafileConverter meta, EmfPlusRecordType recordType, int flags, BinaryReader br);

		internal MetafileCallback _customCallback;
		internal ReferenceDC _refDC;

		/// <summary>
		/// Draws a metafile stretched over a rectangle of the current page.
		/// </summary>
		internal void DrawImage(Metafile metafile, RectangleF rc)
		{
			SizeF size = MetafileConverterBase.GetImageSizeInPoints(metafile);
			if (size.Width <= 0 || size.Height <= 0 || rc.Width <= 0 || rc.Height <= 0)
				return;
			PushTransform(rc.X, rc.Y);
			PushClip(new RectangleF(PointF.Empty, rc.Size));
			using (PdfMetafileConverter converter = new PdfMetafileConverter(this, rc.Location, rc.Width / size.Width, rc.Height / size.Height))
				converter.Render(metafile);
			PopClip();
			PopTransform();
		}
	}
}
