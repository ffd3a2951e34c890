using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace C1.TalleRen
{
	/// <summary>
	/// Filter that generates a multi-page TIFF image, one frame per report page.
	/// </summary>
	/// <remarks>
	/// The pages are drawn from the report's page metafiles into bitmaps at 150 dots per inch.
	/// </remarks>
	public class TiffFilter : ExportFilter
	{
		TalleRen _ownerReport;
		string _fileName;
		Stream _stream;
		// resolution of the pages, in dots per inch
		const int _dpi = 150;

		/// <summary>
		/// Create a TiffFilter given a file name.
		/// </summary>
		/// <param name="fileName">File to save the TIFF image to.</param>
		public TiffFilter(string fileName)
		{
			_fileName = fileName;
		}

		/// <summary>
		/// Create a TiffFilter given a stream.
		/// </summary>
		/// <param name="stream">Stream to save the TIFF image to.</param>
		public TiffFilter(Stream stream)
		{
			_stream = stream;
		}

		public override void StartReport(TalleRen report)
		{
			_ownerReport = report;
		}

		public override void EndReport()
		{
			if (_ownerReport == null)
				return;
			System.Collections.ArrayList pages = _ownerReport.PageImages;
			_ownerReport = null;
			if (pages == null || pages.Count == 0)
				return;

			ImageCodecInfo codec = null;
			foreach (ImageCodecInfo ici in ImageCodecInfo.GetImageEncoders())
			{
				if (ici.FormatID == ImageFormat.Tiff.Guid)
					codec = ici;
			}

			Stream stream = _stream != null ? _stream : new FileStream(_fileName, FileMode.Create);
			Bitmap first = null;
			try
			{
				for (int i = 0; i < pages.Count; i++)
				{
					Bitmap bmp = RenderPage((Image)pages[i]);
					if (first == null)
					{
						first = bmp;
						EncoderParameters eps = new EncoderParameters(2);
						eps.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
						eps.Param[1] = new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionLZW);
						first.Save(stream, codec, eps);
					}
					else
					{
						EncoderParameters eps = new EncoderParameters(2);
						eps.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
						eps.Param[1] = new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionLZW);
						first.SaveAdd(bmp, eps);
						bmp.Dispose();
					}
				}
				EncoderParameters flush = new EncoderParameters(1);
				flush.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.Flush);
				first.SaveAdd(flush);
			}
			finally
			{
				if (first != null)
					first.Dispose();
				if (_stream == null)
					stream.Close();
			}
		}

		// draw one page metafile into a white bitmap at the filter's resolution
		Bitmap RenderPage(Image page)
		{
			int w = Math.Max(1, (int)Math.Round(page.Width * _dpi / page.HorizontalResolution));
			int h = Math.Max(1, (int)Math.Round(page.Height * _dpi / page.VerticalResolution));
			Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
			bmp.SetResolution(_dpi, _dpi);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.White);
				g.DrawImage(page, new Rectangle(0, 0, w, h));
			}
			return bmp;
		}

		public override void Dispose()
		{
			EndReport();
		}
	}
}
