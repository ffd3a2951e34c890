/*
 * Writes an export as one HTML page plus a side folder of PNG images. InternalExport sets up the
 * output folder and a body buffer. It then either writes a print document's flowing content or
 * enumerates pages, and ProcessPage renders each page it is given to a PNG. ProcessPage appends
 * that PNG to the body, with an image map of the page's hyperlinks built by BuildAreas. The head,
 * the styles and the collected body are then joined and saved in a single write.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Exports a document to HTML: one .htm file. Paginated, it shows each page as an image (kept in a
	/// folder named after the file, with the suffix "_files"), with an anchor per page and, for a
	/// <see cref="C1PrintDocument"/>, an image map over the page's hyperlinks. A C1PrintDocument that
	/// is not paginated is written from its render objects (see HtmlExporter.Flow.cs).
	/// </summary>
	public partial class HtmlExporter : ComplexExporter
	{
		#region ** fields
		/// <summary>
		/// The images of "report.htm" go to a "report_files" folder beside it.
		/// </summary>
		private const string c_ImagesFolderSuffix = "_files";
		private StringBuilder _body;
		private string _outputDir;
		private string _imagesFolder;
		/// <summary>
		/// Counts the pages processed in this export. It numbers image files and maps from 1 and,
		/// for an inverted all-pages range, gives the position counted from the end.
		/// </summary>
		private int _pageCount;
		#endregion

		#region ** object model

		public override ExportProvider ExportProvider
		{
			get { return ExportProviders.HtmlExportProvider; }
		}

		#endregion

		#region ** implementation

		internal override UnitTypeEnum UnitType
		{
			get { return UnitTypeEnum.Pixel; }
		}

		protected override void InternalExport()
		{
			// The full path is taken first, so a bare file name still yields a directory to hold
			// the image folder.
			_outputDir = Path.GetDirectoryName(Path.GetFullPath(OutputFileName));
			_imagesFolder = Path.GetFileNameWithoutExtension(OutputFileName) + c_ImagesFolderSuffix;
			// The folder is created before either path runs, even when the flowing output ends up
			// with no images. CreateDirectory does nothing if the folder already exists.
			Directory.CreateDirectory(Path.Combine(_outputDir, _imagesFolder));
			_body = new StringBuilder();
			// Reset so that image names restart at page1.png on each export.
			_pageCount = 0;
			try
			{
				C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
				// Only an unpaginated C1PrintDocument flows; any other document, or paginated
				// output, goes page by page.
				if (!Paginated && doc != null)
					WriteDocument(doc);
				else
					EnumeratePages();

				// The title falls back to the file name when it is missing or empty.
				string title = DocumentInfo != null ? DocumentInfo.Title : null;
				if (string.IsNullOrEmpty(title))
					title = Path.GetFileNameWithoutExtension(OutputFileName);

				StringBuilder html = new StringBuilder();
				html.AppendLine("<!DOCTYPE html>");
				html.AppendLine("<html>");
				html.AppendLine("<head>");
				html.AppendLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
				html.AppendFormat("<title>{0}</title>", WebUtility.HtmlEncode(title)).AppendLine();
				if (DocumentInfo != null)
				{
					AppendMeta(html, "author", DocumentInfo.Author);
					AppendMeta(html, "description", DocumentInfo.Subject);
					AppendMeta(html, "generator", DocumentInfo.Creator);
				}
				html.AppendLine("<style type=\"text/css\">");
				html.AppendLine("body { background-color: #808080; margin: 0; padding: 8px; }");
				html.AppendLine("div.page { margin: 0 auto 8px auto; background-color: #ffffff; }");
				html.AppendLine("div.page > img { display: block; border: 0; }");
				// Paginated output keeps the document's pages when printed.
				if (Paginated)
					html.AppendLine("@media print { body { background-color: #ffffff; padding: 0; } div.page { margin: 0; page-break-after: always; } }");
				else if (doc != null && FixedPositioning)
				{
					// Relative pages give absolutely positioned content a box to place itself in,
					// and hidden overflow keeps that content inside the page.
					html.AppendLine("div.page { position: relative; overflow: hidden; }");
					html.AppendLine("@media print { body { background-color: #ffffff; padding: 0; } div.page { margin: 0; page-break-after: always; } }");
				}
				else if (doc != null)
					html.AppendLine("body { background-color: #ffffff; }");
				else
					html.AppendLine("@media print { body { background-color: #ffffff; padding: 0; } div.page { margin: 0; } }");
				if (doc != null && !Paginated)
					html.Append(FlowCss);
				html.AppendLine("</style>");
				html.AppendLine("</head>");
				html.AppendLine("<body>");
				html.Append(_body.ToString());
				html.AppendLine("</body>");
				html.AppendLine("</html>");

				// Encoding.UTF8 writes a byte order mark, which agrees with the charset declared
				// in the meta tag.
				File.WriteAllText(OutputFileName, html.ToString(), Encoding.UTF8);
				// The page file comes first: it is the one previewed.
				OutputFiles.Insert(0, OutputFileName);
			}
			finally
			{
				// Clearing the builders in finally drops them even when writing fails, so the next
				// export starts from nothing.
				_body = null;
				_css = null;
				_cssClasses = null;
				_images = null;
				_anchors = null;
			}
		}

		private static void AppendMeta(StringBuilder html, string name, string content)
		{
			if (!string.IsNullOrEmpty(content))
				html.AppendFormat("<meta name=\"{0}\" content=\"{1}\">", name, WebUtility.HtmlEncode(content)).AppendLine();
		}

		protected override void ProcessPage(Metafile pageImage, C1MetafileInfo metafileInfo, int pageNo, bool firstPage)
		{
			// Index of the page in a C1PrintDocument: pages of "all pages" come in order (or in
			// reverse), otherwise pageNo is the 1-based page position.
			C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
			int pageIdx;
			// Example: exporting all of a 10-page document inverted, the third call has _pageCount
			// 2 and gets index 10 - 1 - 2 = 7.
			if (doc != null && Range.Type == OutputRangeTypeEnum.All)
				pageIdx = Range.Inverted ? doc.Pages.Count - 1 - _pageCount : _pageCount;
			else
				pageIdx = pageNo - 1;
			// Set before the count is bumped, so it holds this page's index.
			PageIndex = pageIdx;
			_pageCount++;

			// The page is drawn at screen resolution.
			int width = Math.Max(1, (int)Math.Round(pageImage.Width * c_Dpi / pageImage.HorizontalResolution));
			int height = Math.Max(1, (int)Math.Round(pageImage.Height * c_Dpi / pageImage.VerticalResolution));
			string imageName = string.Format(CultureInfo.InvariantCulture, "page{0}.png", _pageCount);
			string imagePath = Path.Combine(Path.Combine(_outputDir, _imagesFolder), imageName);
			using (Bitmap bmp = new Bitmap(width, height))
			{
				bmp.SetResolution(c_Dpi, c_Dpi);
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.PageUnit = GraphicsUnit.Pixel;
					// A new bitmap starts transparent, so the white fill gives the PNG an opaque
					// page behind the drawing.
					g.FillRectangle(Brushes.White, 0, 0, width, height);
					g.DrawImage(pageImage, 0, 0, width, height);
				}
				bmp.Save(imagePath, ImageFormat.Png);
			}
			OutputFiles.Add(imagePath);

			string bookmark = GetNewPageBookmark(pageNo, pageIdx);
			// Map names follow the output order, like the image names, so each stays unique within
			// the file.
			string mapName = "map" + _pageCount.ToString(CultureInfo.InvariantCulture);
			// Areas are built only for a print document and an index inside its page list; other
			// documents get the image without a map.
			string areas = doc != null && pageIdx >= 0 && pageIdx < doc.Pages.Count ? BuildAreas(doc.Pages[pageIdx], pageIdx) : string.Empty;

			_body.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"page\" style=\"width: {0}px;\">", width).AppendLine();
			_body.AppendFormat("<a id=\"{0}\" name=\"{0}\"></a>", bookmark).AppendLine();
			_body.AppendFormat(CultureInfo.InvariantCulture, "<img src=\"{0}/{1}\" width=\"{2}\" height=\"{3}\" alt=\"{4}\"{5}>",
				Uri.EscapeUriString(_imagesFolder), imageName, width, height, pageNo, areas.Length > 0 ? " usemap=\"#" + mapName + "\"" : string.Empty).AppendLine();
			if (areas.Length > 0)
			{
				_body.AppendFormat("<map id=\"{0}\" name=\"{0}\">", mapName).AppendLine();
				_body.Append(areas);
				_body.AppendLine("</map>");
			}
			_body.AppendLine("</div>");
		}

		/// <summary>
		/// Builds the image map areas of the hyperlinks on a page, in pixels of the page image.
		/// </summary>
		private string BuildAreas(C1Page page, int pageIdx)
		{
			C1HyperlinkInfoCollection hyperlinks = page.GetHyperlinks();
			if (hyperlinks == null)
				return string.Empty;

			StringBuilder sb = new StringBuilder();
			// Region.GetBounds needs a Graphics, and a 1×1 bitmap supplies one without drawing
			// anything.
			using (Bitmap bmp = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				foreach (C1HyperlinkInfo info in hyperlinks)
				{
					string url = BuildLinkURL(info.Hyperlink);
					// A link that gives no URL produces no area.
					if (string.IsNullOrEmpty(url))
						continue;
					foreach (C1HyperlinkInfo.Area area in info.Areas)
					{
						// One link can cover several pages, so only its areas on this page that
						// have a region are mapped.
						if (area.PageIndex != pageIdx || area.Region == null)
							continue;
						RectangleF rc = area.Region.GetBounds(g);
						int left = (int)Math.Round(GetUnitValue(rc.Left));
						int top = (int)Math.Round(GetUnitValue(rc.Top));
						int right = (int)Math.Round(GetUnitValue(rc.Right));
						int bottom = (int)Math.Round(GetUnitValue(rc.Bottom));
						// The rect coords are left, top, right, bottom. The URL is HTML-encoded,
						// so an ampersand becomes &amp; inside the attribute.
						sb.AppendFormat(CultureInfo.InvariantCulture, "<area shape=\"rect\" coords=\"{0},{1},{2},{3}\" href=\"{4}\" alt=\"\">",
							left, top, right, bottom, WebUtility.HtmlEncode(url)).AppendLine();
					}
				}
			}
			return sb.ToString();
		}

		#endregion
	}
}
