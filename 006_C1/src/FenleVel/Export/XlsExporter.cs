using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using C1.FenleVel.Export.Xls;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Exports a document to a Microsoft Excel workbook (.xls, or .xlsx when
	/// <see cref="ComplexExporter.OpenXmlDocument"/> is set). A <see cref="C1PrintDocument"/> that is
	/// not exported paginated goes to one sheet from its render object tree
	/// (<see cref="XlsRenderTreeWriter"/>); otherwise each page image is replayed into an
	/// <see cref="XlsMetaBook"/>, which turns its text and lines into cells, styles and borders.
	/// </summary>
	public class XlsExporter : ComplexExporter
	{
		#region ** fields
		private XlsBookContentEnum _bookContent = XlsBookContentEnum.Auto;
		private float _fontScaling = -1;
		private int _tolerance = 4;
		private bool _pagePerSheet = true;
		private XlsMetaBook _book;
		#endregion

		#region ** object model

		/// <summary>
		/// Gets or sets how the page content is laid out in the sheet: as text, as a table, or
		/// chosen from the content.
		/// </summary>
		public XlsBookContentEnum BookContent
		{
			get { return _bookContent; }
			set { _bookContent = value; }
		}

		/// <summary>
		/// Gets or sets the font size offset, in points (-3.5 to 2.5), applied to cell fonts.
		/// </summary>
		public float FontScaling
		{
			get { return _fontScaling; }
			set { _fontScaling = value; }
		}

		/// <summary>
		/// Gets or sets the distance, in points, within which edges of text and lines are taken as
		/// one column or row edge.
		/// </summary>
		public int Tolerance
		{
			get { return _tolerance; }
			set { _tolerance = value; }
		}

		/// <summary>
		/// Gets or sets whether each page goes to its own sheet; meaningful for paginated output
		/// only, otherwise all pages are placed one below another on one sheet.
		/// </summary>
		public bool PagePerSheet
		{
			get { return Paginated && _pagePerSheet; }
			set { _pagePerSheet = value; }
		}

		public override ExportProvider ExportProvider
		{
			get { return OpenXmlDocument ? (ExportProvider)ExportProviders.XlsxExportProvider : ExportProviders.XlsExportProvider; }
		}

		#endregion

		#region ** implementation

		internal override UnitTypeEnum UnitType
		{
			get { return UnitTypeEnum.Point; }
		}

		protected override void CopyPropertiesToOptionsForm(ExportOptionsFormBase f)
		{
			base.CopyPropertiesToOptionsForm(f);
			XlsOptionsForm xf = (XlsOptionsForm)f;
			xf.BookContent = BookContent;
			xf.FontScaling = FontScaling;
			xf.Tolerance = Tolerance;
			xf.PagePerSheet = PagePerSheet;
		}

		protected override void CopyPropertiesFromOptionsForm(ExportOptionsFormBase f)
		{
			base.CopyPropertiesFromOptionsForm(f);
			XlsOptionsForm xf = (XlsOptionsForm)f;
			BookContent = xf.BookContent;
			FontScaling = xf.FontScaling;
			Tolerance = xf.Tolerance;
			PagePerSheet = xf.PagePerSheet;
		}

		protected override void InternalExport()
		{
			C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
			if (!Paginated && doc != null)
			{
				ExportRenderTree(doc);
				return;
			}

			_book = new XlsMetaBook();
			try
			{
				_book.BookContent = BookContent;
				_book.FontScale = FontScaling;
				_book.Tolerance = Tolerance;
				_book.OnePagePerSheet = PagePerSheet;
				_book.DetectDataType = true;
				// The page images already hold the page margins.
				_book.UseMargins = false;
				if (DocumentInfo != null && !string.IsNullOrEmpty(DocumentInfo.Author))
					_book.Author = DocumentInfo.Author;

				PageIndex = 0;
				EnumeratePages();
				_book.Create();

				if (OutputStream != null)
				{
					_book.Save(OutputStream, OpenXmlDocument);
				}
				else
				{
					_book.Save(OutputFileName);
					OutputFiles.Add(OutputFileName);
				}
			}
			finally
			{
				_book = null;
			}
		}

		/// <summary>
		/// Writes the document body to one sheet from the render object tree.
		/// </summary>
		private void ExportRenderTree(C1PrintDocument doc)
		{
			// The fragments give the objects' pages, bounds and pictures.
			EnsureGeneratedDocument();
			C1.C1Excel.C1XLBook book = new C1.C1Excel.C1XLBook();
			if (DocumentInfo != null && !string.IsNullOrEmpty(DocumentInfo.Author))
				book.Author = DocumentInfo.Author;
			PageIndex = 0;
			XlsRenderTreeWriter writer = new XlsRenderTreeWriter(this, doc, book.Sheets[0]);
			try
			{
				writer.Write();
				if (OutputStream != null)
				{
					book.Save(OutputStream, OpenXmlDocument ? C1.C1Excel.FileFormat.OpenXml : C1.C1Excel.FileFormat.Biff8);
				}
				else
				{
					book.Save(OutputFileName);
					OutputFiles.Add(OutputFileName);
				}
			}
			finally
			{
				// the cell fonts and drawn pictures are held by the book until it is saved
				writer.Dispose();
			}
		}

		/// <summary>
		/// The bookmark of a page, for the first row of the page on the sheet.
		/// </summary>
		internal string NewPageBookmark(int pageNo, int pageIdx)
		{
			return GetNewPageBookmark(pageNo, pageIdx);
		}

		protected override void ProcessPage(Metafile pageImage, C1MetafileInfo metafileInfo, int pageNo, bool firstPage)
		{
			if (!firstPage)
			{
				// A sheet is built from its own page before PageBreak clears the collected
				// fields; on a single sheet everything is built once at the end.
				if (_book.OnePagePerSheet)
					_book.Create();
				_book.PageBreak();
			}

			// The page size, in hundredths of an inch, comes from the page image itself.
			MetafileHeader mh = pageImage.GetMetafileHeader();
			int width = (int)Math.Round(mh.Bounds.Width * 100f / mh.DpiX);
			int height = (int)Math.Round(mh.Bounds.Height * 100f / mh.DpiY);
			PageSettings ps = new PageSettings();
			ps.PaperSize = new PaperSize("Custom", width, height);
			ps.Margins = new Margins(0, 0, 0, 0);
			_book.SetPageSettings(ps);

			_book.DrawMetafile(pageImage);
			PageIndex++;
		}

		/// <summary>
		/// Brings a cell text to the invariant form that <see cref="XlsMetaBook"/> reads: numbers
		/// with "." as decimal separator, "-" and "%" signs and no group separators; dates as
		/// M/d/yyyy (with H:m:s when there is a time part). A text whose separators do not stand
		/// between groups of three digits is no number, and one in none of the culture's date
		/// patterns no date: it comes back empty, so it is not read in the invariant form. Other
		/// text is returned trimmed.
		/// </summary>
		internal static string ToText(string text, Type type)
		{
			if (text == null)
				return string.Empty;
			text = text.Trim();
			if (text.Length == 0)
				return text;

			NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;
			if (type == typeof(double))
			{
				string plain = nfi.CurrencySymbol.Length > 0 ? text.Replace(nfi.CurrencySymbol, string.Empty) : text;
				if (!IsGrouped(plain.Replace(nfi.PercentSymbol, string.Empty).Trim(), nfi))
					return string.Empty;
				StringBuilder sb = new StringBuilder(text);
				if (nfi.NumberGroupSeparator.Trim().Length > 0)
					sb.Replace(nfi.NumberGroupSeparator, string.Empty);
				if (nfi.CurrencyGroupSeparator.Trim().Length > 0 && nfi.CurrencyGroupSeparator != nfi.NumberGroupSeparator)
					sb.Replace(nfi.CurrencyGroupSeparator, string.Empty);
				sb.Replace("\u00A0", string.Empty).Replace(" ", string.Empty);
				if (nfi.NumberDecimalSeparator != NumberFormatInfo.InvariantInfo.NumberDecimalSeparator)
					sb.Replace(nfi.NumberDecimalSeparator, NumberFormatInfo.InvariantInfo.NumberDecimalSeparator);
				if (nfi.NegativeSign != "-")
					sb.Replace(nfi.NegativeSign, "-");
				if (nfi.PercentSymbol != "%")
					sb.Replace(nfi.PercentSymbol, "%");
				return sb.ToString();
			}
			if (type == typeof(DateTime))
			{
				// Only a date (or date and time) in one of the culture's own patterns is a date: a
				// free parse would take numbers such as "2.25" for dates.
				DateTimeFormatInfo dtfi = DateTimeFormatInfo.CurrentInfo;
				List<string> patterns = new List<string>(dtfi.GetAllDateTimePatterns('d'));
				patterns.AddRange(dtfi.GetAllDateTimePatterns('g'));
				patterns.AddRange(dtfi.GetAllDateTimePatterns('G'));
				DateTime dt;
				if (DateTime.TryParseExact(text, patterns.ToArray(), dtfi, DateTimeStyles.AllowWhiteSpaces, out dt))
				{
					string fmt = dt.TimeOfDay == TimeSpan.Zero ? "M/d/yyyy" : "M/d/yyyy H:m:s";
					return dt.ToString(fmt, CultureInfo.InvariantCulture);
				}
				return string.Empty;
			}
			return text;
		}

		/// <summary>
		/// Whether the group separators (or spaces) of a number in the culture's form stand only
		/// between groups of three digits before the decimal separator: "1,5" or "1.234,50" in an
		/// English culture is no number.
		/// </summary>
		private static bool IsGrouped(string text, NumberFormatInfo nfi)
		{
			string[] separators = { nfi.NumberGroupSeparator, nfi.CurrencyGroupSeparator, " ", "\u00A0" };
			int point = text.IndexOf(nfi.NumberDecimalSeparator, StringComparison.Ordinal);
			if (point >= 0 && text.Substring(point + 1).Split(separators, StringSplitOptions.None).Length > 1)
				return false;
			string[] groups = (point >= 0 ? text.Substring(0, point) : text).Split(separators, StringSplitOptions.None);
			if (groups.Length > 1 && groups[0].TrimStart('-', '+').Length > 3)
				return false;
			for (int i = 1; i < groups.Length; i++)
			{
				if (groups[i].Length != 3)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Builds the Excel number format for currency values of the given culture, with the
		/// culture's symbol placement and digits, and negative amounts in red, e.g.
		/// <c>"$"#,##0.00;[Red]-"$"#,##0.00</c>.
		/// </summary>
		internal static string GetCurrencyFormat(NumberFormatInfo nfi)
		{
			string number = "#,##0";
			if (nfi.CurrencyDecimalDigits > 0)
				number += "." + new string('0', nfi.CurrencyDecimalDigits);
			string symbol = "\"" + nfi.CurrencySymbol.Replace("\"", "\"\"") + "\"";
			string positive;
			switch (nfi.CurrencyPositivePattern)
			{
				case 1:
					positive = number + symbol;
					break;
				case 2:
					positive = symbol + " " + number;
					break;
				case 3:
					positive = number + " " + symbol;
					break;
				default:
					positive = symbol + number;
					break;
			}
			return positive + ";[Red]-" + positive;
		}

		#endregion
	}
}
