using System;
using System.IO;
using System.Collections;
using System.Drawing.Printing;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Globalization;
using C1.C1Excel;

namespace C1.FenleVel.Export.Xls
{
	#region XlsMetaBook

	/// <summary>
	/// Class to work with Excel files.
	/// </summary>
	internal class XlsMetaBook
	{
		internal const int PointToTwips = 20; // 1 point = 20 twips
		internal const float PageFactor = 0.7f; // XL2007 page size in Excel is 70%

		private C1.C1Excel.C1XLBook _book;
		private C1.C1Excel.XLSheet _sheet;
		private PageSettings _ps;
		private SizeF _pageSize;
		internal int _marginLeft, _marginTop, _marginRight, _marginBottom;		// page margins
		private Hashtable _styles; // temporary stylesheet
		private float _xFactor, _yFactor; // scale factors

		private XlsFieldCollection _fields; // fields collection
		private XlsLineCollection _lines;	// lines collection

		private Pen _pen;
		private Font _font;
		private Brush _brush;
		private bool _detectDataType; // true if need to detect field data type, auto-align and number formatting

		private bool _useMargins;	// true if margins are used
		private float _fontScale;	// font scale
		private bool _pagePerSheet; // true if need to create 1 page in 1 sheet mode
		private float _downPosition; // down position for multi-page in 1 sheet mode

		private int _tolerance;		// tolerance in points
		internal string _bookmark;	// bookmark in progress
		private SortedList _bookmarks;	// bookmarks
		private ArrayList _hyperlinks;	// hyperlinks

		private XlsBookContentEnum _bookContent;// book content type

		/// <summary>
		/// Custom event to read EMF elements.
		/// If return value is true, then base handler of <see cref="XlsMetaBook"/> 
		/// class is not process current element.
		/// </summary>
		internal MetafileCallback _customCallback;

		private string _hyperlink;	// hyperlink in progress


		/// <summary>
		/// Construct new instance of <see cref="XlsMetaBook"/> class.
		/// </summary>
		internal XlsMetaBook()
		{
			// create objects
			_ps = new System.Drawing.Printing.PageSettings(); // default XlsMetaBook class should work with default page settings
			_pageSize = new SizeF(595.35f, 842f); // 72 pt/inch * 8.27 inch (21 cm) = 595.35 pt, 72 pt/inch * 11.69 inch (29.7 cm) = 841.97 pt
			_xFactor = 1.0f;
			_yFactor = 1.0f;
			_bookContent = XlsBookContentEnum.Auto;
			_detectDataType = false;
			_fontScale = -1;	// default font in MS Excel is smaller then screen
			_useMargins = true;	// need to use margins
			_tolerance = 4;	// 4 pt tolerance
			_pagePerSheet = true; // each page - individual sheet
			_customCallback = null;	// empty initially


			// measure in pt (exclude 30% page reduce in Excel)
			_marginLeft = (int)(_ps.Margins.Left * PageFactor);
			_marginTop = (int)(_ps.Margins.Top * PageFactor);
			_marginRight = (int)(_ps.Margins.Right * PageFactor);
			_marginBottom = (int)(_ps.Margins.Bottom * PageFactor);

			// initialize the pal
			_font = new Font("Arial", 10);
			_brush = Brushes.Black;
			_pen = Pens.Black;

			_styles = new Hashtable();
			_fields = new XlsFieldCollection(this);
			_lines = new XlsLineCollection(this);
			_hyperlinks = new ArrayList();
			_bookmarks = new SortedList();

			// create book, initialize the book
			_book = new C1.C1Excel.C1XLBook();
			_sheet = _book.Sheets[0];
		}

		internal void Create()
		{
			// The order matters. Arrange merges and cleans fields, Calculate builds the grid from
			// them, Fill writes values into that grid, and SetBorders draws borders last.
			Arrange();
			Calculate();
			Fill();
			SetBorders();
		}

		#region Internal props

		internal Pen Pen
		{
			get { return _pen; }
		}

		internal Font Font
		{
			get { return _font; }
		}

		internal Brush Brush
		{
			get { return _brush; }
		}

		/// <summary>
		/// Line collection.
		/// </summary>
		internal XlsLineCollection Lines
		{
			get { return _lines; }
		}

		/// <summary>
		/// Field collection.
		/// </summary>
		internal XlsFieldCollection Fields
		{
			get { return _fields; }
		}

		/// <summary>
		/// Horizontal metafile rendering factor.
		/// </summary>
		internal float XFactor
		{
			get { return _xFactor; }
		}


		/// <summary>
		/// Vertical metafile rendering factor.
		/// </summary>
		internal float YFactor
		{
			get { return _yFactor; }
		}

		/// <summary>
		/// True if document is table, false if document is usual document.
		/// </summary>
		internal bool IsTable
		{
			get
			{
				switch (_bookContent)
				{
					case XlsBookContentEnum.Auto:
						// "is table" formula:
						// - (lines.Count / fields.Count) > 0.3 && (vertical lines.Count/horizontal lines.Count) > 0.3

						int horzCount = 1;
						int vertCount = 1;
						foreach (XlsLine line in _lines)
						{
							if (line.IsHorizontal) horzCount++;
							if (line.IsVertical) vertCount++;
						}
						// at least 30% lines
						bool value = (_lines.Count / (float)_fields.Count > 0.3f)
							// at least 30% vertical lines
							&& (vertCount / (float)horzCount > 0.3f);

						// The decision is cached in _bookContent, so later calls return the same
						// answer even if more lines are added.
						_bookContent = value ? XlsBookContentEnum.Table : XlsBookContentEnum.Text;
						return value;

					case XlsBookContentEnum.Table:
						return true;

					case XlsBookContentEnum.Text: default:
						return false;
				}
			}
		}

		/// <summary>
		/// Hyperlink.
		/// </summary>
		internal string Hyperlink
		{
			// An unset hyperlink is returned as an empty string, never null.
			get { return (_hyperlink != null) ? _hyperlink : ""; }
			set { _hyperlink = value; }
		}

		/// <summary>
		/// Get or set detect data type mode.
		/// </summary>
		internal bool DetectDataType
		{
			get { return _detectDataType; }
			set { _detectDataType = value; }
		}

		/// <summary>
		/// Get or set author of new book.
		/// </summary>
		internal string Author
		{
			get { return _book._author; }
			set { _book._author = value; }
		}

		/// <summary>
		/// Get or set margins usage for current document.
		/// </summary>
		internal bool UseMargins
		{
			get { return _useMargins; }
			set { _useMargins = value; }
		}

		/// <summary>
		/// Top margin size.
		/// </summary>
		internal int MarginTop
		{
			get { return (_useMargins) ? _marginTop : 0; }
		}

		/// <summary>
		/// Left margin size.
		/// </summary>
		internal int MarginLeft
		{
			get { return (_useMargins) ? _marginLeft : 0; }
		}

		/// <summary>
		/// Right margin size.
		/// </summary>
		internal int MarginRight
		{
			get { return (_useMargins) ? _marginRight : 0; }
		}

		/// <summary>
		/// Bottom margin size.
		/// </summary>
		internal int MarginBottom
		{
			get { return (_useMargins) ? _marginBottom : 0; }
		}

		/// <summary>
		/// Font scale.
		/// </summary>
		internal float FontScale
		{
			get { return _fontScale; }
			set
			{
				// The font scale is an offset in points, limited to -3.5 through 2.5.
				if (value < -3.5f || value > 2.5f)
					throw new ArgumentOutOfRangeException();

				_fontScale = value; // -3.5pt ... 2.5pt
			}
		}

		/// <summary>
		/// Document content type.
		/// </summary>
		internal XlsBookContentEnum BookContent
		{
			get { return _bookContent; }
			set { _bookContent = value; }
		}

		/// <summary>
		/// New book grid tolerance (in points) from 0 to 10.
		/// </summary>
		internal int Tolerance
		{
			get { return _tolerance; }
			set
			{
				if (value < 0 || value > 10) throw new ArgumentOutOfRangeException();
				_tolerance = value;
			}
		}

		/// <summary>
		/// One page per sheet (read as book) or multiple pages
		/// per sheet (read as sheet).
		/// </summary>
		internal bool OnePagePerSheet
		{
			get { return _pagePerSheet; }
			set { _pagePerSheet = value; }
		}

		/// <summary>
		/// Down position for multi-page in 1 sheet mode.
		/// </summary>
		internal float DownPosition
		{
			get { return _downPosition; }
			set { _downPosition = value; }
		}

		#endregion

		#region Public props

		internal SizeF PageSize
		{
			get { return _pageSize; }
			set { _pageSize = value; }
		}

		internal RectangleF ClientRectangle
		{
			get
			{
				float width = _pageSize.Width - _marginLeft - _marginRight;
				float height = _pageSize.Height - _marginTop - _marginBottom;
				return new RectangleF(_marginLeft, _marginTop, width, height);
			}
		}

		#endregion

		#region State functions

		internal void SetPen(Pen pen)
		{
			if (pen != null) _pen = pen;
		}

		internal void SetFont(Font font)
		{
			if (font != null) _font = font;
		}

		internal void SetBrush(Brush brush)
		{
			if (brush != null) _brush = brush;
		}

		#endregion

		/// <summary>
		/// Save book.
		/// </summary>
		/// <param name="path">Path to new file. (Extension entry is not required.)</param>
		public void Save(string path)
		{
			Save(path, null, false);
		}

		/// <summary>
		/// Save book to a stream, as .xlsx when <paramref name="openXml"/> is set, else as .xls.
		/// </summary>
		internal void Save(Stream stream, bool openXml)
		{
			Save(null, stream, openXml);
		}

		private void Save(string path, Stream stream, bool openXml)
		{
			if (_book == null) return;	// book was closed

			// apply hyperlinks to created book
			string local, globalRef;
			object[] bookmark;
			// Hyperlinks are applied only here, after every page is filled, so that bookmarks on
			// later sheets can be resolved.
			foreach (object[] link in _hyperlinks)
			{
				local = link[0].ToString();
				// A link starting with "#" points to a bookmark. It is rewritten to that
				// bookmark's sheet and cell. If no field recorded the bookmark, the link is
				// dropped.
				if (local.StartsWith("#"))
				{
					if (_bookmarks.Contains(local.Substring(1)))
					{
						bookmark = (object[])_bookmarks[local.Substring(1)];
						// Builds an Excel-style reference such as "#Sheet1!B3". The stored row is
						// zero-based, so one is added because Excel rows start at 1.
						globalRef = '#' + bookmark[0].ToString() + '!' + ColumnToString((int)bookmark[2]) + (1 + (int)bookmark[1]);
						local = globalRef;
					}
					else
						continue;
				}

				int row = (int)link[2];
				int col = (int)link[3];
				XLSheet sheet = _book.Sheets[link[1].ToString()];
				sheet[row, col].Hyperlink = local;
			}

			if (stream != null)
				_book.Save(stream, openXml ? C1.C1Excel.FileFormat.OpenXml : C1.C1Excel.FileFormat.Biff8);
			else
				_book.Save(path);

			// release cached objects
			_book = null;
			_sheet = null;
			_styles = null;
		}

		/// <summary>
		/// Translate all coordinates to excel table form.
		/// </summary>
		private void Arrange()
		{
			XlsField field, previous, previous2;
			Color backColor = Color.White;
			XlsBackStyleEnum backStyle = XlsBackStyleEnum.Opaque;
			RectangleF opaqueRect = RectangleF.Empty;

			bool isTable = IsTable;

			previous = null;
			previous2 = null;
			for (int i = 0; i < _fields.Count; i++)
			{
				field = _fields[i];

				// check lines with background
				if (field.Value == null && field.BackColor != Color.Transparent)
				{
					previous2 = previous;
					previous = null;

					if (field.Height < _tolerance)
					{
						// horz
						float y = field.Top + field.Height / 2;
						_lines.Add(new PointF(field.Left, y), new PointF(field.Right, y), field.Height, field.BackColor);
						field.SetEmpty();
						continue;
					}
					else if (field.Width < _tolerance)
					{
						// vert
						float x = field.Left + field.Width / 2;
						_lines.Add(new PointF(x, field.Top), new PointF(x, field.Bottom), field.Width, field.BackColor);
						field.SetEmpty();
						continue;
					}
				}

				// Table mode keeps fields as they are. Joining and background detection apply only
				// to text documents.
				if (isTable)
					continue;

				if (field.Value == null || field.Value is Image)
				{
					previous2 = previous;
					previous = null;

					// detect background of text
					backColor = field.BackColor;
					backStyle = field.BackStyle;
					if (backColor != Color.White || backStyle != XlsBackStyleEnum.Opaque)
					{
						// The background rectangle is grown by the tolerance on each side, so text
						// drawn slightly outside the fill still takes its colour.
						opaqueRect = new RectangleF(field.Left - _tolerance, field.Top - _tolerance, field.Width + 2 * _tolerance, field.Height + 2 * _tolerance);
					}
					else
						opaqueRect = RectangleF.Empty;

					continue;
				}

				// apply back color of cell to text
				var rc = new RectangleF(field.Left, field.Top, field.Width, field.Height);
				if (!opaqueRect.IsEmpty && opaqueRect.Contains(rc))
				{
					field.BackColor = backColor;
					field.BackStyle = backStyle;
				}

				// join two fields
				if (previous != null
					&& Math.Abs(previous.Top - field.Top) < _tolerance
					&& Math.Abs(previous.Bottom - field.Bottom) < _tolerance
					&& Math.Abs(previous.Right - field.Left) < 3*_tolerance
					&& previous.Text.Length > 0 && field.Text.Length > 0
					&& previous.StyleEqual(field))
				{
					string text = previous.Text + field.Text;
					previous.Width = (field.Right - previous.Left); // expand

					// Middle-aligned joined text becomes justified, so it spreads over the widened
					// field.
					if (previous.Align == XlsFieldAlignEnum.LeftMiddle
						|| previous.Align == XlsFieldAlignEnum.CenterMiddle
						|| previous.Align == XlsFieldAlignEnum.RightMiddle)
					{
						previous.Align = XlsFieldAlignEnum.JustMiddle;
					}
					previous.Value = text;
					field.SetEmpty();
					continue;
				}

				// move first text to second line if row is middle
				if (previous != null && previous2 != null && field.Top >= previous.Bottom
					&& Math.Abs(previous.Top - previous2.Bottom) < _tolerance
					&& Math.Abs(previous2.Left - previous.Left) < _tolerance)
				{
					// Widens the middle line of a three-line stack to the width of the line above
					// it, unless it is already at least 1.2 times that wide.
					if (i + 1 == _fields.Count || Math.Abs(previous.Left - _fields[i + 1].Left) < _tolerance)
					{
						if (previous.Width < 1.2f * previous2.Width)
							previous.Width = previous2.Width;
					}
				}

				previous2 = previous;
				previous = field;
			}

			// remove empty fields
			int n = 0;
			// Emptied fields are removed only after the loop, so the indices used above stay valid
			// during it.
			while (n < _fields.Count)
			{
				if (_fields[n].IsEmpty)
					_fields.Remove(n);
				else
					n++;
			}
		}

		/// <summary>
		/// Return formatted XLStyle for pessed cell.
		/// </summary>
		private C1.C1Excel.XLStyle GetStyle(int row, int col)
		{
			// The existing cell style is cloned before it is changed, so other cells sharing that
			// style are unaffected.
			var style = _sheet[row, col].Style;

			// get cell stylesheet
			if (style != null) style = (C1.C1Excel.XLStyle)style.Clone();
			else style = new C1.C1Excel.XLStyle(_book);

			_sheet[row, col].Style = style;

			return style;
		}

		/// <summary>
		/// Convert pen width to line style.
		/// </summary>
		private C1.C1Excel.XLLineStyleEnum GetLineStyle(float width)
		{
			// convert width to line style
			if (width > 2)
				return C1.C1Excel.XLLineStyleEnum.Thick;
			else if (width > 1)
				return C1.C1Excel.XLLineStyleEnum.Medium;
			else
				return C1.C1Excel.XLLineStyleEnum.Thin;
		}

		/// <summary>
		/// Convert field to XLStyle.
		/// </summary>
		private C1.C1Excel.XLStyle GetStyle(XlsField field, C1.C1Excel.XLStyle style1)
		{
			// get cached style
			if (_styles.Contains(field))
				return (C1.C1Excel.XLStyle)_styles[field];

			// create stylesheet of cell
			bool existStyle = (style1 != null);
			if (existStyle) style1 = (C1.C1Excel.XLStyle)style1.Clone();
			else style1 = new C1.C1Excel.XLStyle(_book);

			// measure in pt, transform from mm, round and scale PT and apply font
			if (existStyle == false || field.Text.Length > 0)
			{
				var font = field.Font;
				// FontScale is added to the point size and the result truncated, with a minimum of
				// 1. A 10 pt font with the default -1 gives 9.
				int size = (int)(font.Size + _fontScale);
				var newFont = new Font(font.FontFamily, Math.Max(size, 1), font.Style);
				style1.Font = newFont;
			}

			// apply forecolor
			if (field.ForeColor != Color.Transparent || field.Text.Length > 0)
				style1.ForeColor = field.ForeColor;

			// apply backcolor
			if (field.BackStyle == XlsBackStyleEnum.Opaque && field.BackColor != Color.Transparent)
				style1.BackColor = field.BackColor;

			// apply align for Excel
			if (field.AlignHorz == XLAlignHorzEnum.Undefined && field.AlignVert == XLAlignVertEnum.Undefined)
			{
				switch (field.Align)
				{
					case XlsFieldAlignEnum.LeftTop:
						style1.AlignHorz = XLAlignHorzEnum.Left; style1.AlignVert = XLAlignVertEnum.Top;
						break;
					case XlsFieldAlignEnum.LeftMiddle:
						style1.AlignHorz = XLAlignHorzEnum.Left; style1.AlignVert = XLAlignVertEnum.Center;
						break;
					case XlsFieldAlignEnum.LeftBottom:
						style1.AlignHorz = XLAlignHorzEnum.Left; style1.AlignVert = XLAlignVertEnum.Bottom;
						break;

					case XlsFieldAlignEnum.RightTop:
						style1.AlignHorz = XLAlignHorzEnum.Right; style1.AlignVert = XLAlignVertEnum.Top;
						break;
					case XlsFieldAlignEnum.RightMiddle:
						style1.AlignHorz = XLAlignHorzEnum.Right; style1.AlignVert = XLAlignVertEnum.Center;
						break;
					case XlsFieldAlignEnum.RightBottom:
						style1.AlignHorz = XLAlignHorzEnum.Right; style1.AlignVert = XLAlignVertEnum.Bottom;
						break;

					case XlsFieldAlignEnum.CenterTop:
						style1.AlignHorz = XLAlignHorzEnum.Center; style1.AlignVert = XLAlignVertEnum.Top;
						break;
					case XlsFieldAlignEnum.CenterMiddle:
						style1.AlignHorz = XLAlignHorzEnum.Center; style1.AlignVert = XLAlignVertEnum.Center;
						break;
					case XlsFieldAlignEnum.CenterBottom:
						style1.AlignHorz = XLAlignHorzEnum.Center; style1.AlignVert = XLAlignVertEnum.Bottom;
						break;

					case XlsFieldAlignEnum.JustTop:
						style1.AlignHorz = (XLAlignHorzEnum)7; style1.AlignVert = XLAlignVertEnum.Top;
						break;
					case XlsFieldAlignEnum.JustMiddle:
						style1.AlignHorz = (XLAlignHorzEnum)7; style1.AlignVert = XLAlignVertEnum.Center;
						break;
					case XlsFieldAlignEnum.JustBottom:
						style1.AlignHorz = (XLAlignHorzEnum)7; style1.AlignVert = XLAlignVertEnum.Bottom;
						break;

					case XlsFieldAlignEnum.General:
						style1.AlignHorz = XLAlignHorzEnum.General; style1.AlignVert = XLAlignVertEnum.Top;
						break;
				}
			}
			else if (field.AlignHorz != XLAlignHorzEnum.Undefined || field.AlignVert != XLAlignVertEnum.Undefined)
			{
				if (field.AlignHorz != XLAlignHorzEnum.Undefined)
					style1.AlignHorz = field.AlignHorz;

				if (field.AlignVert != XLAlignVertEnum.Undefined)
					style1.AlignVert = field.AlignVert;
			}

			// wordwrap
			style1.WordWrap = field.WordWrap;

			// apply angle
			if (field.Value == null || field.Angle == 0)
			{
				style1.Rotation = 0;
			}
			else
			{
				int angle = (int)Math.Round(field.Angle);
				if (IsTable)
				{
					// In table mode a text angle is snapped to 90, 180 or 0. Any angle near 270
					// maps to 180.
					if (Math.Abs(angle - 90) < 45)
						angle = 90;
					else if (Math.Abs(angle - 270) < 45)
						angle = 180; // excel 90
					else
						angle = 0;
				}
				else
				{
					// Other angles map into the 0 to 180 range: 300 becomes 150, and -30 becomes
					// 120.
					if (angle >= 270 && angle < 360) angle = 450 - angle;	// 271..360 to 90..180
					else if (angle < 0 && angle >= -90) angle = 90 - angle;	// -1..-90 to 90..180
					else if (angle > 0 && angle <= 90) angle = angle;	// 1..90
					else angle = 0;
				}

				style1.Rotation = angle;
			}


			// numeric, currency, percent and datetime formats

			// apply format to field
			string format = TranslateFormat(field, DetectDataType);
			if (format != null && format.Length > 0)
				style1.Format = format;

			// cache style
			_styles.Add(field, style1);

			return style1;
		}


		/// <summary>
		/// Detect, apply format and return value of float type: a number in the culture's form (its
		/// separators, signs, currency symbol or a trailing percent sign), its format showing the
		/// decimals and group separators of the text. Numbers with a leading zero stay text.
		/// </summary>
		/// <param name="field"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		private static bool GetNumberValue(XlsField field, out double value)
		{
			value = 0;

			NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;
			bool currency = nfi.CurrencySymbol.Length > 0 && field.Text.IndexOf(nfi.CurrencySymbol, StringComparison.Ordinal) >= 0;
			string text = XlsExporter.ToText(currency ? field.Text.Replace(nfi.CurrencySymbol, string.Empty) : field.Text, typeof(double));
			bool percent = !currency && text.EndsWith("%");
			if (percent)
				text = text.Substring(0, text.Length - 1);
			string digits = text.TrimStart('-');
			if (digits.Length == 0 || (digits.Length > 1 && digits[0] == '0' && digits[1] != '.')
				|| !double.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value))
				return false;

			if (currency)
			{
				field.Format = "currency";
				return true;
			}
			int point = text.IndexOf('.');
			string format = (field.Text.IndexOf(nfi.NumberGroupSeparator, StringComparison.Ordinal) >= 0 && nfi.NumberGroupSeparator.Trim().Length > 0) ? "#,##0" : "0";
			if (point >= 0 && point < text.Length - 1)
				format += "." + new string('0', text.Length - point - 1);
			if (percent)
			{
				format += "%";
				value /= 100;
			}
			field.Format = format;
			return true;
		}

		/// <summary>
		/// Detect, apply format and set value of datetime type: a date, or a date and time, in one of
		/// the culture's patterns.
		/// </summary>
		/// <param name="field"></param>
		/// <returns></returns>
		private static bool GetDateTimeFormat(XlsField field)
		{
			DateTime date;
			if (!DateTime.TryParseExact(XlsExporter.ToText(field.Text, typeof(DateTime)), new string[] { "M/d/yyyy", "M/d/yyyy H:m:s" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return false;
			field.Value = date;
			// Excel: a date, or a date and time in m/d/y h:mm
			field.Format = date.TimeOfDay == TimeSpan.Zero ? "date" : "M/D/YY H:mm";
			return true;
		}

		/// <summary>
		/// Detect format of field; with detectDataType a text that reads as a number, currency,
		/// percentage or date gets its typed value.
		/// </summary>
		/// <param name="field"></param>
		/// <param name="detectDataType"></param>
		internal static string TranslateFormat(XlsField field, bool detectDataType)
		{
			string format = field.Format; // set of format attribute in code

			// try to detect type via detection functions
			if (format.Length == 0 && detectDataType && field.Text.Length > 0)
			{
				// detect datetime format
				if (GetDateTimeFormat(field))
				{
					format = field.Format;
				}
				else
				{
					double value;
					// detect number and currency format
					if (GetNumberValue(field, out value))
					{
						format = field.Format;
						field.Value = value;
					}
				}
			}

			if (format != null && format.Length > 0)
			{
				// Format keywords are matched case-insensitively and in this order. A format that
				// contains both "long date" and "date" takes the long pattern.
				string format1 = format.ToLower();
				if (format1.IndexOf("currency") > -1)
				{
					// Excel: #,##0.00"р.";[Red]-#,##0.00"р."
					return XlsExporter.GetCurrencyFormat(NumberFormatInfo.CurrentInfo);
				}
				else if (format1.IndexOf("percent") > -1)
				{
					return "0.00" + NumberFormatInfo.CurrentInfo.PercentSymbol;
				}
				else if (format1.IndexOf("long date") > -1)
				{
					return C1.C1Excel.XLStyle.FormatDotNetToXL(System.Globalization.DateTimeFormatInfo.CurrentInfo.LongDatePattern, typeof(DateTime));
				}
				else if (format1.IndexOf("date") > -1)
				{
					return C1.C1Excel.XLStyle.FormatDotNetToXL(System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern, typeof(DateTime));
				}
				else if (format1.IndexOf("#") > -1)
				{
					return format; // leave number format transparent
				}
				else if (format1.IndexOf("0") > -1)
				{
					return format; // leave date and number format transparent
				}
				else if (format1.IndexOf("mm") > -1)
				{
					return format; // leave date and number format transparent
				}
			}

			return null;
		}



		/// <summary>
		/// Sort position array for AutoGrid.
		/// </summary>
		/// <param name="al">Position array.</param>
		/// <param name="position">New position.</param>
		void Add(ArrayList al, double position)
		{
			if (position < 0)
				return;

			// check for toleranced position
			foreach (double val in al)
			{
				// A position closer than Tolerance to one already stored is treated as the same
				// edge. With a tolerance of 4, edges at 100 and 103 give one row boundary. The
				// list is re-sorted after every insert, so neighbouring pairs are always
				// consecutive edges.
				if (Math.Abs(val - position) < Tolerance)
					return;
			}

			al.Add(position);
			al.Sort();
		}

		/// <summary>
		/// Calculate row/col grid, then fill rows and columns of book.
		/// </summary>
		private void Calculate()
		{
			var beh = new ArrayList();
			// The zero seed makes the first row and column start at the client origin. Add ignores
			// negative positions, so content above or left of the margin never moves the origin.
			beh.Add(0d); // страховка

			var bev = new ArrayList();
			bev.Add(0d); // страховка

			// fill horizontal edges
			foreach (XlsLine line in _lines)
			{
				if (line.IsHorizontal)
				{
					double top = line.BeginPoint.Y - MarginTop;
					Add(beh, top);
				}
				else if (line.IsVertical)
				{
					double left = line.BeginPoint.X - MarginLeft;
					// left
					Add(bev, left);
				}
			}

			bool isTable = this.IsTable;

			// fill edges
			foreach (XlsField field in _fields)
			{
				double top = field.Top - MarginTop;
				double left = field.Left - MarginLeft;

				// In table mode, a value field lying strictly inside the span of the line grid
				// adds no edges, so the ruled lines alone define the rows and columns. Empty
				// fields and fields outside that span still add their edges.
				if (!isTable || field.Value == null || !(top > (double)beh[0] && top < (double)beh[beh.Count-1] && left > (double)bev[0] && left < (double)bev[bev.Count-1]))
				{
					// top
					Add(beh, top);
					// bottom
					Add(beh, top + field.Height);

					// left
					Add(bev, left);
					// right
					Add(bev, left + field.Width);
				}
			}

			// align rows
			for (int i = 0; i < Math.Min(beh.Count - 1, 65535); i++)
			{
				double hgt = (double)beh[i+1] - (double)beh[i];
				var row = _sheet.Rows[i];
				// Edge gaps are in points and row heights are in twips. A 12.5 pt gap gives a
				// height of 250.
				row.Height = (int)Math.Round(hgt * PointToTwips);
			}
			// align columns
			for (int i = 0; i < Math.Min(bev.Count - 1, 255); i++)
			{
				double wid = (double)bev[i+1] - (double)bev[i];
				var col = _sheet.Columns[i];
				col.Width = (int)Math.Round(wid * PointToTwips);
			}

			// set outer row/col variables
			// толерантность в твипсах (1/20 point)
			int tolerance1 = PointToTwips * _tolerance;

			// search nearest cell for each field, set alignment and merge
			foreach (XlsField fld in _fields)
			{
				// round to twips (as XL does internally)
				int fl = (int)Math.Round(fld.Left * PointToTwips);
				int ft = (int)Math.Round(fld.Top * PointToTwips);
				int fw = (int)Math.Round(fld.Width * PointToTwips);
				int fh = (int)Math.Round(fld.Height * PointToTwips);

				// measure in pt, transform from mm, round and scale PT
				fl -= MarginLeft * PointToTwips;
				ft -= MarginTop * PointToTwips;

				// The field rectangle is grown by one twip on each side, so a line lying exactly
				// on its border still counts as inside it for the Contains tests below.
				Rectangle fr = new Rectangle(fl - 1, ft - 1, fw + 2, fh + 2);

				// get nearest indices
				C1.C1Excel.XLAlignVertEnum va;
				C1.C1Excel.XLAlignHorzEnum ha;
				int rowNear = GetNearestRow(fld, ft, out va);
				int colNear = GetNearestColumn(fld, fl, out ha);

				fld.AlignHorz = ha;
				fld.AlignVert = va;
				fld.Column = colNear;
				fld.Row = rowNear;

				int rowCount = 0;
				int colCount = 0;
				// This counter holds the field height still to be covered, in twips. It shrinks by
				// each row's height as rows are consumed.
				int colspan = fh;

				// extra styles
				var style = (fld.Value == null) ? GetStyle(fld, null) : null;

				// check height
				for (int r = rowNear; r < _sheet.Rows.Count; r++)
				{
					// Stops before taking a row when less than a third of the tolerance is left
					// uncovered. With 80 twips tolerance, that is under 26 twips.
					if (colspan < (tolerance1 / 3))
						break;

					rowCount++;

					// same width as up row
					if (colCount > 0)
					{
						if (style != null)
						{
							for (int i = 0; i < colCount; i++)
							{
								_sheet[r, colNear + i].Style = style;
							}
						}
					}
					else
					{
						// check width
						int rowspan = fw;

						for (int c = colNear; c < _sheet.Columns.Count; c++)
						{
							if (rowspan < (tolerance1 / 3))
								break;

							colCount++;

							// extra style
							if (style != null)
								_sheet[r, c].Style = style;

							rowspan -= _sheet.Columns[c].Width;
							// Stops taking columns once the remaining width is under twice the
							// tolerance. A field 1000 twips wide over 900-twip columns spans one
							// column, because only 100 twips would be left, which is below 160.
							if (rowspan < 2 * tolerance1)
								break;
						}
					}

					// break; if extra interval at last column
					colspan -= _sheet.Rows[r].Height;
					// Stops adding rows once the uncovered height is within the tolerance.
					if (colspan <= tolerance1)
						break;
				}

				// if only one cell covered
				if (rowCount <= 1 && colCount <= 1)
					continue;

				// merge cell only for text data (for TABLE style)
				if (!isTable && fld.Text.Length == 0)
					continue;

				// compute angle of intersected lines
				foreach (XlsLine line in _lines)
				{
					if (rowCount <= 1 && colCount <= 1)
						break;

					int bl = (int)Math.Round((line.BeginPoint.X - MarginLeft) * PointToTwips);
					int bt = (int)Math.Round((line.BeginPoint.Y - MarginTop) * PointToTwips);
					int el = (int)Math.Round((line.EndPoint.X - MarginLeft) * PointToTwips);
					int et = (int)Math.Round((line.EndPoint.Y - MarginTop) * PointToTwips);

					if (line.IsHorizontal)
					{
						// horz
						if (fl > Math.Min(bl, el) - tolerance1
							&& fl + fw < Math.Max(bl, el) + tolerance1)
						{
							// x is within
							if (rowCount > 1 && bt > ft + tolerance1 && bt < ft + fh - tolerance1)
							{
								// y is within
								rowCount = 1; // no merge in y axis
							}
							continue;
						}
						else if (rowCount > 1 && fr.Contains(bl, bt) && fr.Contains(el, bt))
						{
							// no vert intersection
							rowCount = 1; // no merge in y axis
							continue;
						}
					}
					else if (line.IsVertical)
					{
						// vert
						if (ft > Math.Min(bt, et) - tolerance1
							&& ft + fh < Math.Max(bt, et) + tolerance1)
						{
							// y is within
							if (colCount > 1 && bl > fl + tolerance1 && bl < fl + fw - tolerance1)
							{
								// x is within
								colCount = 1; // no merge in x axis
							}
						}
						else if (colCount > 1 && fr.Contains(bl, bt) && fr.Contains(bl, et))
						{
							// no vert intersection
							colCount = 1; // no merge in x axis
							continue;
						}
					}
				}

				// check for already merged intersected cells
				if (rowCount > 1 || colCount > 1)
				{
					foreach (C1.C1Excel.XLCellRange range in _sheet.MergedCells)
					{
						var cr = new C1.C1Excel.XLCellRange(rowNear, rowNear + rowCount - 1, colNear, colNear + colCount - 1);
						if (range.Intersects(cr)) // if merged range
						{
							// trim merged and current range
							if (range.RowCount > range.ColumnCount)
							{
								// vert. field
								range.RowTo--;
							}
							else if (range.ColumnCount > range.RowCount)
							{
								// horz. field
								range.ColumnTo--;
							}
							else
							{
								// trim 1x1 cell
								range.RowTo--;
								range.ColumnTo--;
							}

							if (range.RowCount <= 1 && range.ColumnCount <= 1 || range.Intersects(cr))
							{
								_sheet.MergedCells.Remove(range);
								break;
							}
						}
					}

					// merge current cells
					_sheet.MergedCells.Add(rowNear, colNear, rowCount, colCount);
				}
			}
		}

		/// <summary>
		/// Fill the book.
		/// </summary>
		private void Fill()
		{
			// fields
			XlsField prev = null;
			foreach (XlsField fld in _fields)
			{
				if (fld.Value != null)
				{
					int r = fld.Row;
					int c = fld.Column;

					var align = fld.AlignHorz;
					var valign = fld.AlignVert;

					// The column width accumulated here is used below to judge whether text fits
					// the cell.
					float width = _sheet.Columns[c].Width; // of first cell

					bool isSingle = true;
					// check for multi-cell cell
					for (int i = 0; i < _sheet.MergedCells.Count; i++)
					{
						var range = _sheet.MergedCells[i];
						// The field starts a merged range, so its width is the sum of the range's
						// columns.
						if (r == range.RowFrom && c == range.ColumnFrom)
						{
							for (int i2 = c + 1; i2 <= range.ColumnTo; i2++)
								width += _sheet.Columns[i2].Width;

							break;
						}
						else if (range.Contains(null, r, c)) // no sheet context
						{
							isSingle = false;
							// adjust align
							if (c != range.ColumnFrom)
							{
								// A field inside a merged range but not at its first column is
								// aligned by its position relative to the range's midpoint. For
								// columns 2 to 5 the midpoint is (2+5+1)/2 = 4: column 4 becomes
								// centred and column 5 becomes right aligned.
								if (c == (range.ColumnFrom + range.ColumnTo + 1) / 2)
									align = XLAlignHorzEnum.Center;
								else if (c > (range.ColumnFrom + range.ColumnTo + 1) / 2)
									align = XLAlignHorzEnum.Right;
							}
							if (r != range.RowFrom)
							{
								if (r == (range.RowFrom + range.RowTo + 1) / 2)
									valign = XLAlignVertEnum.Center;
								else if (r > (range.RowFrom + range.RowTo + 1) / 2)
									valign = XLAlignVertEnum.Bottom;
							}

							// Excel keeps a merged range's value and style only in its top-left
							// cell, so writing is redirected there.
							r = range.RowFrom; // edit first column
							c = range.ColumnFrom; // edit first column

							// get merged width
							width = 0;
							for (int i2 = c; i2 <= range.ColumnTo; i2++)
								width += _sheet.Columns[i2].Width;
							break;
						}
					}

					// get cell
					var value = _sheet[r, c].Value;
					var st = GetStyle(fld, _sheet[r, c].Style);

					// переопределение выравнивания заголовка относительно верхней ячейки (при условии, что на этой ячейке ()не выравнено выравнивнание
					// Upper cell has a align
					if (r > 0 && align == XLAlignHorzEnum.Undefined)
					{
						// A cell without its own horizontal alignment inherits the one of the cell
						// above, so stacked headers line up.
						var upperStyle = _sheet[r - 1, c].Style;
						if (upperStyle != null && upperStyle.AlignHorz != XLAlignHorzEnum.Undefined && (int)upperStyle.AlignHorz != 0)
							align = upperStyle.AlignHorz;
					}

					if (value == null)
					{
						if (!isSingle && st != null)
						{
							if (align != XLAlignHorzEnum.Undefined)
								st.AlignHorz = align;
							if (valign != XLAlignVertEnum.Undefined)
								st.AlignVert = valign;
						}

						// image here
						if (fld.Value is Image)
						{
							// The picture offset is the field position minus the width of the
							// anchor column or row. It is clamped at 0 so it never goes negative.
							int x = (int) Math.Max(0, Math.Round((fld.Left - MarginLeft) * PointToTwips) - _sheet.GetColumnWidth(c));
							int y = (int) Math.Max(0, Math.Round((fld.Top - MarginTop) * PointToTwips) - _sheet.GetRowHeight(r));
							int w = (int) Math.Round(fld.Width * PointToTwips);
							int h = (int) Math.Round(fld.Height * PointToTwips);

							value = new C1.C1Excel.XLPictureShape(fld.Value as Image, x, y, w, h)
							{
								Hyperlink = fld.Hyperlink,
								LeftClip = (int) Math.Round(fld.MarginLeft * PointToTwips),
								TopClip = (int) Math.Round(fld.MarginTop * PointToTwips),
								RightClip = (int) Math.Round(fld.MarginRight * PointToTwips),
								BottomClip = (int) Math.Round(fld.MarginBottom * PointToTwips),
							};

							prev = null;
						}
						else
						{
							// prepare for prefix
							value = fld.Value;
							prev = fld;
						}
					}
					else // concatenate fields (down in up if square is middle)
					{
						// Clear Position
						align = XLAlignHorzEnum.Undefined;
						valign = XLAlignVertEnum.Undefined;

						if (fld.Format.Length > 0)
							fld.Format = "";

						// get upper cell
						XLStyle upperStyle = null;
						if (r > 0)
							upperStyle = _sheet[r - 1, c].Style;

						// upper cell has a position
						if (upperStyle != null)
						{
							align = upperStyle.AlignHorz;
							valign = upperStyle.AlignVert;
						}

						string text = value as string;

						// image with URL?
						if (text == null && value is C1.C1Excel.XLPictureShape)
						{
							var shape = value as C1.C1Excel.XLPictureShape;
							shape.Rectangle = new Rectangle(0, 0, Math.Abs(shape.EndPoint.X - shape.StartPoint.X), Math.Abs(shape.EndPoint.Y - shape.StartPoint.Y));
							shape._col = c;
							shape._row = r;
							shape.Hyperlink = fld.Hyperlink;

							value = fld.Value;
							prev = fld;

							_sheet.Shapes.Add(shape);
						}

						// prefix only for not stringified fields
						if (text == null && st.Format.Length > 0)
						{
							text = value.ToString();
							var f = _fields.GetFieldWithFormat(r, c);
							if (f != null)
							{
								f.Format = null;
								text = f.Text; // dereference from field
							}
						}

						if (text != null && fld.Text.Length > 0)
						{
							// prefix field to current field
							if (prev != null && st.Rotation == 0 && Math.Abs(fld.Top - prev.Top) < _tolerance)
								value = text + fld.Text; // same line
							else
								value = text + "\n" + fld.Text; // new line

							st.WordWrap = true;
							st.Format = "";

							prev = fld;
						}
					}

					if (isSingle)
					{
						if (align != XLAlignHorzEnum.Undefined)
							st.AlignHorz = align;
						if (valign != XLAlignVertEnum.Undefined)
							st.AlignVert = valign;

						_sheet[r, c].Style = st;
					}
					else if (value is string)
					{
						// apply style params to merged cell
						var style = _sheet[r, c].Style;
						if (style != null)
						{
							if (_sheet[r, c].Value == null)
							{
								// no value, no changes
								if (align != XLAlignHorzEnum.Undefined)
									style.AlignHorz = align;
								if (valign != XLAlignVertEnum.Undefined)
									style.AlignVert = valign;

								if (fld.Font != null)
									style.Font = new Font(fld.Font.FontFamily, (int)(fld.Font.Size + _fontScale), fld.Font.Style);
							}

							if (style.ForeColor == Color.Transparent && fld.ForeColor != Color.Transparent)
								style.ForeColor = fld.ForeColor;
							if (style.BackColor == Color.Transparent && fld.BackColor != Color.Transparent)
								style.BackColor = fld.BackColor;
						}
					}

					// set value
					_sheet[r, c].Value = value;


					// detect left align and cancel wordwrap
					if (_sheet[r, c].Style != null)
					{
						if (_sheet[r, c].Style.AlignHorz == XLAlignHorzEnum.Left)
						{
							if (!IsTable && value is string)
							{
								string text = value as string;

								SizeF textSize = MeasureString(text, _font);
								// The ratio of the text width to the cell width, both in twips. At
								// or below PageFactor (0.7), the text fits with room to spare, so
								// wrapping is turned off.
								var w = textSize.Width * PointToTwips / width;

								// detect small text
								if (w <= PageFactor)
								{
									_sheet[r, c].Style.WordWrap = false; // cancel wordwrap
								}
							}
						}
						else if (_sheet[r, c].Style.AlignHorz == (XLAlignHorzEnum)7)
						{
							_sheet[r, c].Style.AlignHorz = XLAlignHorzEnum.General; // first show general

							if (!IsTable && value is string)
							{
								string text = value as string;
								var textSize = MeasureString(text, _font);
								var w = textSize.Width * PointToTwips / width;

								// short justified text
								if (w > PageFactor && w <= 1)
								{
									_sheet[r, c].Style.AlignHorz = (XLAlignHorzEnum)7; // just
									_sheet[r, c].Style.WordWrap = false; // cancel wordwrap
								}
								else if (w <= PageFactor)
								{
									_sheet[r, c].Style.AlignHorz = XLAlignHorzEnum.Left; // just
									_sheet[r, c].Style.WordWrap = false; // cancel wordwrap
								}
							}
						}
					}

					if (value is DateTime)
					{
						if (st.Format == null || st.Format.Length == 0)
							st.Format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
					}

					// bookmark
					if (fld.Bookmark != null && fld.Bookmark.Length > 0 && _bookmarks.Contains(fld.Bookmark) == false)
						_bookmarks.Add(fld.Bookmark, new object[] { _sheet.Name, r, c });
					// hyperlink
					if (fld.Hyperlink != null && fld.Hyperlink.Length > 0)
					{
						object[] link = new object[] { fld.Hyperlink, _sheet.Name, r, c };
						_hyperlinks.Add(link);
					}
				}
			}
		}

		/// <summary>
		/// Set borders for table style.
		/// </summary>
		private void SetBorders()
		{
			// толерантность в твипсах (1/20 point)
			int tol = PointToTwips * _tolerance;

			foreach (XlsLine line in _lines)
			{
				bool isSet = false;

				// convert coordinates to excel coordinates
				// round to twips (as XL does internally)
				// measure in pt, transform from mm, round and scale PT
				int bl = (int)Math.Round((line.BeginPoint.X - MarginLeft) * PointToTwips);
				int bt = (int)Math.Round((line.BeginPoint.Y - MarginTop) * PointToTwips);
				int el = (int)Math.Round((line.EndPoint.X - MarginLeft) * PointToTwips);
				int et = (int)Math.Round((line.EndPoint.Y - MarginTop) * PointToTwips);

				int top = 0;
				for (int row = 0; row < _sheet.Rows.Count; row++)
				{
					int left = 0;

					int height = _sheet.Rows[row].Height;

					for (int col = 0; col < _sheet.Columns.Count; col++)
					{
						int width = _sheet.Columns[col].Width;

						if (line.IsHorizontal)
						{
							// horz
							if (left > Math.Min(bl, el) - tol
								&& left + width < Math.Max(bl, el) + tol)
							{
								// x is within
								float self = top - bt;
								// The line is at or above the row's top edge, so it becomes a top
								// border. A line below the top edge becomes a bottom border only
								// when it lies within half the tolerance of the row's bottom.
								if (Math.Abs(self) < tol || self > 0)
								{
									// upper
									var style = this.GetStyle(row, col);
									style.BorderTop = GetLineStyle(line.Width);
									style.BorderColorTop = line.Color;
									isSet = true;
								}
								else
								{
									bool last = (Math.Abs(top + height - bt) < tol / 2);
									if (!last)
										break;
									// lower
									var style = this.GetStyle(row, col);
									style.BorderBottom = GetLineStyle(line.Width);
									style.BorderColorBottom = line.Color;
									isSet = true;
								}
							}
						}
						else if (line.IsVertical)
						{
							// A vertical line applies only to rows lying inside its vertical span.
							if (!(top > Math.Min(bt, et) - tol && top + height < Math.Max(bt, et) + tol))
								break; // vert lines doesn't have same height

							// vert
							float self = left - bl;
							if (Math.Abs(self) < tol || self > 0)
							{
								// left
								var style = this.GetStyle(row, col);
								style.BorderLeft = GetLineStyle(line.Width);
								style.BorderColorLeft = line.Color;
								break; // cell climed
							}
							else
							{
								bool last = (Math.Abs(left + width - bl) < tol / 2);
								if (last)
								{
									// right
									var style = this.GetStyle(row, col);
									style.BorderRight = GetLineStyle(line.Width);
									style.BorderColorRight = line.Color;
									break; // cell climed
								}
							}
						}

						left += width;

						// Scanning stops once past the line's far end plus twice the tolerance, to
						// limit per-cell work on large sheets.
						if (left > Math.Max(bl, el) + 2 * tol)
							break;	// excel too slow
					}

					top += height;
					// A horizontal line is set on the first row it matches, and then scanning of
					// rows stops.
					if (isSet || top > Math.Max(bt, et) + 2 * tol)
						break;		// excel too slow
				}
			}
		}

		/// <summary>
		/// Search nearest row.
		/// </summary>
		/// <returns>Index of nearest row.</returns>
		int GetNearestRow(XlsField f, int y, out XLAlignVertEnum va)
		{
			// (!) don't check for visibility (all cells visible)
			// (!) don't check for row height

			double length;
			int rowTop = 0;
			int rowIndex = 0;
			double minLength = Double.MaxValue;
			va = XLAlignVertEnum.Undefined;

			// f.Height in excel notation
			int fh = (int)Math.Round(f.Height * PointToTwips);
			// tolerance in points
			int tol = PointToTwips * _tolerance;

			bool alignTop = true;
			switch (f.Align)
			{
				case XlsFieldAlignEnum.LeftBottom:
				case XlsFieldAlignEnum.CenterBottom:
				case XlsFieldAlignEnum.RightBottom:
				case XlsFieldAlignEnum.JustBottom:
					alignTop = false;
					break;
			}

			// find nearest row
			for (int r = 0; r < _sheet.Rows.Count; r++)
			{
				// enum rows
				int height = _sheet.Rows[r].Height;

				// внутри текущей строки
				if (rowTop <= y + tol && rowTop + height >= y + fh - tol)
				{
					// (!) values are negotiable for rows
					// y between top and center (tol)
					if (y - rowTop > tol)
					{
						// not around top
						if (Math.Abs(y - rowTop - rowTop - height + y + fh) < tol)
						{
							va = XLAlignVertEnum.Center;
						}
						else if (y - rowTop > (rowTop + height) - y - fh)
						{
							va = XLAlignVertEnum.Bottom;
						}
					}

					return r;
				}

				// внешняя строка
				// For bottom-aligned fields the match point is the field's bottom edge, so the row
				// whose bottom is nearest wins.
				if (alignTop)
					length = Math.Abs(rowTop - y);
				else
					length = Math.Abs(rowTop + height - y - fh);

				if (length < minLength)
				{
					minLength = length;
					rowIndex = r;
				}
				else if (rowTop - tol > (y + fh))
				{
					// printed too long
					break;
				}

				// The row top is advanced only after both checks, because each of them uses the
				// current row's top.
				rowTop += height; // (!) add row height only in this location
			}

			// no current row
			return (rowIndex);
		}

		/// <summary>
		/// Search nearest column.
		/// </summary>
		/// <returns>Index of nearest column.</returns>
		int GetNearestColumn(XlsField f, int x, out XLAlignHorzEnum ha)
		{
			// (!) don't check for visibility (all cells visible)
			// (!) don't check for row height

			double length;
			int colLeft = 0;
			int colIndex = 0;
			double minLength = Double.MaxValue;
			ha = XLAlignHorzEnum.Undefined;

			// f.Width in excel notation
			int fw = (int)Math.Round(f.Width * PointToTwips);
			// tolerance in points
			int tol = PointToTwips * _tolerance;


			bool alignLeft = true;
			switch (f.Align)
			{
				case XlsFieldAlignEnum.RightTop:
				case XlsFieldAlignEnum.RightMiddle:
				case XlsFieldAlignEnum.RightBottom:
					alignLeft = false;
					break;
			}

			// find nearest column
			for (int c = 0; c < _sheet.Columns.Count ; c++)
			{
				// enum columns
				int width = _sheet.Columns[c].Width;

				// внутри текущего столбца
				if (colLeft <= x + tol && colLeft + width >= x + fw - tol)
				{
					float pixLeft = (x - colLeft);
					float pixRight = (colLeft + width - x - fw);
					bool ah = pixLeft > 0 && pixRight > 0;
					if (ah)
					{
						// (!) values are negotiable for columns
						// try align center
						if (Math.Abs(pixLeft - pixRight) < tol/2 && pixRight > tol/2 && pixLeft > tol/2)
						{
							ha = XLAlignHorzEnum.Center;
						}
						// try align right
						else if (pixRight < tol && pixLeft / pixRight > 3 && pixLeft > tol)
						{
							ha = XLAlignHorzEnum.Right;
						}
						// try align left
						else if (pixLeft < tol && pixRight / pixLeft > 3 && pixRight > tol)
						{
							ha = XLAlignHorzEnum.Left;
						}
					}

					return c;
				}

				// внешний столбец
				// For right-aligned fields the match point is the right edge.
				if (alignLeft)
					length = Math.Abs(colLeft - x);
				else
					length = Math.Abs(colLeft + width - x - fw);

				if (length < minLength)
				{
					minLength = length;
					colIndex = c;
				}
				else if (colLeft - tol > x + fw)
				{
					break; // printed too long
				}

				colLeft += width; // (!) add column width only in this location
			}

			return colIndex;
		}

		#region EMF processing

		/// <summary>
		/// Return size of image in points.
		/// </summary>
		/// <param name="img"></param>
		/// <returns></returns>
		internal static SizeF GetImageSizeInPoints(System.Drawing.Image img)
		{
			float xres, yres;

			xres = img.HorizontalResolution;
			yres = img.VerticalResolution;

			if (xres == 0f)
				xres = 96f;

			if (yres == 0f)
				yres = 96f;

			// evaludate width and height in points
			float width = (float)Math.Round((img.Width * 72f / xres), 4);
			float height = (float)Math.Round((img.Height * 72f / yres), 4);

			return new SizeF(width, height);
		}

		internal void BeginPath(Pen pen, Brush brush)
		{
			SetPen(pen);
			SetBrush(brush);
		}

		internal void EndPath()
		{
		}

		/// <summary>
		/// Next page.
		/// </summary>
		internal void PageBreak()
		{
			if (!OnePagePerSheet)
			{
				// In single-sheet mode each page is placed below the previous one, one page height
				// further down.
				_downPosition += _pageSize.Height;
			}
			else
			{
				// In one-page-per-sheet mode the collected lines and fields are cleared, so each
				// sheet is built only from its own page.
				_lines.Clear();
				_fields.Clear();

				_sheet = new C1.C1Excel.XLSheet(_book);
				_book.Sheets.Add(_sheet);
			}
		}


		internal void FillStroke(bool close, bool fill, bool stroke)
		{
		}

		#endregion


		#region Overriden members

		public void DrawLine(Pen pen, PointF pt1, PointF pt2)
		{
			DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt2.Y);
		}

		public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			// check
			if (pen == null || pen.Color.Equals(Color.Transparent))
				return;

			SetPen(pen);
			_lines.Add(new PointF(x1, y1), new PointF(x2, y2), pen.Width, pen.Color);
		}

		public void DrawPolyline(Pen pen, PointF[] points)
		{
			// check
			if (pen == null || pen.Color.Equals(Color.Transparent))
				return;

			SetPen(pen);
			for (int i = 0; i < points.Length - 1; i++)
			{
				_lines.Add(points[i], points[i + 1], pen.Width, pen.Color);
			}
		}

		public void DrawPolygon(Pen pen, PointF[] points)
		{
			// check
			if (pen == null || pen.Color.Equals(Color.Transparent))
				return;

			SetPen(pen);
			for (int i = 0; i < points.Length; i++)
			{
				PointF pt2;
				if (i == points.Length - 1)
					pt2 = points[0];
				else
					pt2 = points[i + 1];

				_lines.Add(points[i], pt2, pen.Width, pen.Color);
			}
		}

		public void FillPolygon(Brush brush, PointF[] points)
		{
			// check
			if (brush as SolidBrush == null || (brush as SolidBrush).Color.Equals(Color.Transparent))
				return;

			SetBrush(brush);

			// check for rectangle
			RectangleF rc;
			if (IsRectangle(points, out rc))
			{
				var field = _fields.Add(null, rc); // add field for editing pane
				field.BackColor = (brush as SolidBrush).Color;
			}

			var pen = new Pen(brush, _pen.Width);
			for (int i = 0; i < points.Length; i++)
			{
				PointF pt2;
				if (i == points.Length - 1)
					pt2 = points[0];
				else
					pt2 = points[i + 1];

				_lines.Add(points[i], pt2, pen.Width, pen.Color);
			}
		}

		/// <summary>
		/// Return true if array of points is rectangle.
		/// </summary>
		/// <param name="pts">Array of points.</param>
		/// <param name="rc">Rectangle.</param>
		private bool IsRectangle(PointF[] pts, out RectangleF rc)
		{
			rc = RectangleF.Empty;

			if (pts.Length != 4)
				return false;

			// Four points form an axis-aligned rectangle when the bounding boxes of both diagonals
			// are equal and not empty.
			var rc1 = new RectangleF(Math.Min(pts[0].X, pts[2].X), Math.Min(pts[0].Y, pts[2].Y), Math.Abs(pts[0].X - pts[2].X), Math.Abs(pts[0].Y - pts[2].Y));
			var rc2 = new RectangleF(Math.Min(pts[1].X, pts[3].X), Math.Min(pts[1].Y, pts[3].Y), Math.Abs(pts[1].X - pts[3].X), Math.Abs(pts[1].Y - pts[3].Y));

			if (rc1.IsEmpty || !rc1.Equals(rc2))
				return false;

			rc = rc1;
			return true;
		}

		public void DrawBeziers(Pen pen, PointF[] points)
		{
			// A Bezier path needs 3n+1 points: a start point plus three points per segment.
			if (points.Length < 4 || (points.Length - 1) % 3 != 0)
				throw new InvalidOperationException("DrawBeziers requires a vector with 3n+1 points (n>=1).");

			// check
			if (pen == null || pen.Color.Equals(Color.Transparent))
				return;

			SetPen(pen);
		}

		public void FillBeziers(Brush brush, PointF[] points)
		{
			if (points.Length < 4 || (points.Length - 1) % 3 != 0)
				throw new InvalidOperationException("DrawBeziers requires a vector with 3n+1 points (n>=1).");

			if (points[0].X == points[points.Length - 1].X && points[0].Y == points[points.Length - 1].Y)
			{
				// check
				if (brush as SolidBrush == null || (brush as SolidBrush).Color.Equals(Color.Transparent))
					return;
				SetBrush(brush);
			}
		}

		public void DrawRectangle(Pen pen, float x, float y, float width, float height)
		{
			DrawRectangle(pen, new RectangleF(x, y, width, height));
		}

		public void DrawRectangle(Pen pen, RectangleF rc)
		{
			// check
			if (pen == null || pen.Color.Equals(Color.Transparent))
				return;

			SetPen(pen);


			_lines.Add(new PointF(rc.Left, rc.Top), new PointF(rc.Right, rc.Top), pen.Width, pen.Color);
			_lines.Add(new PointF(rc.Right, rc.Top), new PointF(rc.Right, rc.Bottom), pen.Width, pen.Color);
			_lines.Add(new PointF(rc.Right, rc.Bottom), new PointF(rc.Left, rc.Bottom), pen.Width, pen.Color);
			_lines.Add(new PointF(rc.Left, rc.Bottom), new PointF(rc.Left, rc.Top), pen.Width, pen.Color);
		}

		public void FillRectangle(Brush brush, float x, float y, float width, float height)
		{
			FillRectangle(brush, new RectangleF(x, y, width, height));
		}

		public void FillRectangle(Brush brush, RectangleF rc)
		{
			// check
			var solidBrush = brush as SolidBrush;
			if (solidBrush == null || solidBrush.Color.Equals(Color.Transparent))
				return;

			SetBrush(solidBrush);

			var field = _fields.Add(null, rc); // outer back rect for editing pane
			field.BackColor = solidBrush.Color;
		}

		public void DrawRectangle(Pen pen, RectangleF rc, SizeF corners)
		{
			// check
			if (pen == null || pen.Color.Equals(Color.Transparent))
				return;

			SetPen(pen);
		}

		public void FillRectangle(Brush brush, RectangleF rc, SizeF corners)
		{
			// check
			if (brush as SolidBrush == null || (brush as SolidBrush).Color.Equals(Color.Transparent))
				return;
			SetBrush(brush);
		}

		public void DrawEllipse(Pen pen, float x, float y, float width, float height)
		{
			DrawEllipse(pen, new RectangleF(x, y, width, height));
		}

		public void DrawEllipse(Pen pen, RectangleF rc)
		{
			// check
			if (pen == null || pen.Color.Equals(Color.Transparent))
				return;

			SetPen(pen);
		}

		public void FillEllipse(Brush brush, float x, float y, float width, float height)
		{
			FillEllipse(brush, new RectangleF(x, y, width, height));
		}

		public void FillEllipse(Brush brush, RectangleF rc)
		{
			// check
			if (brush as SolidBrush == null || (brush as SolidBrush).Color.Equals(Color.Transparent))
				return;

			SetBrush(brush);
		}

		public void DrawPie(Pen pen, RectangleF rc, float startAngle, float sweepAngle)
		{
			// check
			if (pen == null || pen.Color.Equals(Color.Transparent))
				return;

			SetPen(pen);
		}

		public void FillPie(Brush brush, RectangleF rc, float startAngle, float sweepAngle)
		{
			// check
			if (brush as SolidBrush == null || (brush as SolidBrush).Color.Equals(Color.Transparent))
				return;

			SetBrush(brush);
		}

		public void DrawArc(Pen pen, RectangleF rc, float startAngle, float sweepAngle)
		{
			// check
			if (pen == null || pen.Color.Equals(Color.Transparent))
				return;

			SetPen(pen);
		}

		public void FillArc(Brush brush, RectangleF rc, float startAngle, float sweepAngle)
		{
			// check
			if (brush as SolidBrush == null || (brush as SolidBrush).Color.Equals(Color.Transparent))
				return;

			SetBrush(brush);
		}

		#endregion

		// break chars
		private static string _breakChars = " -\t\n\r";/*\v\f - не работают*/

		#region Replace Windows GDI functions

		/// <summary>
		/// Один из главных методов, совершенно по-другому реализован,
		/// переносит слова в требуемое определенным параметром приёмо-
		/// сдаточного пункта место.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="font"></param>
		/// <param name="rc"></param>
		/// <returns></returns>
		private static Point[] BreakLines(string text, Font font, RectangleF rc, StringFormat sf)
		{
			ArrayList result = new ArrayList();

			int lastBreak = -1;
			int lineBeginIndex = 0;
			int textLength = text.Length;
			bool isWidthExceeded = false;
			bool isWordWrap = (sf.FormatFlags & StringFormatFlags.NoWrap) == 0;

			for (int currentIndex = 0; currentIndex < textLength; currentIndex++)
			{
				char currentChar = text[currentIndex];

				// Является ли текущий символ символом переноса как новой строки так и
				// базового слова
				if (_breakChars.IndexOf(currentChar) >= 0)
				{
					if (isWordWrap)
					{
						// Измеряем длину текущей строки
						string currentLine = text.Substring(lineBeginIndex, currentIndex - lineBeginIndex + 1);
						SizeF sizeCurrentLine = MeasureText(currentLine, font);
						float currentWidth = sizeCurrentLine.Width;
						isWidthExceeded = currentWidth > rc.Width;
					}

					// Если длина не будет превышать размерность контрола знак переноса 
					// будет стоять в обрезанной строке
					if (!isWidthExceeded)
					{
						lastBreak = currentIndex;
					}

					// Если текущий символ является символом новой строки
					if (currentChar == '\r' || currentChar == '\n')
					{
						if (isWidthExceeded && lastBreak > -1)
						{
							result.Add(new Point(lineBeginIndex, lastBreak - lineBeginIndex + 1));
							lineBeginIndex = lastBreak + 1;
						}

						result.Add(new Point(lineBeginIndex, currentIndex - lineBeginIndex));

						// Поддержка \n\r\t\f
						if (currentChar == '\r' && (currentIndex + 1 < textLength && text[currentIndex + 1] == '\n'))
						{
							currentIndex++;
						}

						lineBeginIndex = currentIndex + 1;
						isWidthExceeded = false; // function MeasureString don't work with \n\r
						lastBreak = -1;
					}
					else if (isWidthExceeded)
					{
						if (lastBreak < 0)
						{
							lastBreak = currentIndex;
						}

						result.Add(new Point(lineBeginIndex, lastBreak - lineBeginIndex + 1));
						currentIndex = lineBeginIndex = lastBreak + 1;

						isWidthExceeded = false;
						lastBreak = -1;
					}
				}
			}
			if (lineBeginIndex < textLength)
			{
				// Проверка последнего слова
				if (isWordWrap && !isWidthExceeded)
				{
					string finishLine = text.Substring(lineBeginIndex, textLength - lineBeginIndex);
					float widthFinishLine = MeasureText(finishLine, font).Width;
					isWidthExceeded = widthFinishLine > rc.Width;
				}
				if (isWidthExceeded && lastBreak > -1)
				{
					result.Add(new Point(lineBeginIndex, lastBreak - lineBeginIndex + 1));
					lineBeginIndex = lastBreak + 1;
				}

				result.Add(new Point(lineBeginIndex, textLength - lineBeginIndex));
			}

			return (Point[])result.ToArray(typeof(Point));
		}

		private SizeF MeasureText(string text)
		{
			return MeasureText(text, _font);
		}

		/// <summary>
		/// Эта функция подсчитывает количество точек для строки с требуемыми
		/// стилями и размерами.  
		/// </summary>
		/// <param name="text"></param>
		/// <param name="font"></param>
		/// <returns></returns>
		private static SizeF MeasureText(string text, Font font)
		{
			SizeF szf = SizeF.Empty;

			// Провести измерения строки
			if (font != null)
			{
				using (Bitmap bmp = new Bitmap(1, 1))
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.PageUnit = GraphicsUnit.Point;
					szf = g.MeasureString(text, font);
				}
			}
			return szf;
		}

		public static SizeF MeasureString(string text, Font font, float width, StringFormat sf)
		{
			// A negative width means no wrapping, so only a single-line measure is taken.
			if (width < 0)
			{
				return MeasureText(text, font);
			}

			// Sorry, but function MeasureString don't work with '\n'

			// 'size in points of a single line' = 
			// 'font size in points' * 'file-specified line height' / 'file-specified em height'

			FontFamily fontfamily = font.FontFamily;
			int lineSpacing = fontfamily.GetLineSpacing(font.Style);
			int emHeight = fontfamily.GetEmHeight(font.Style);
			// Line height in points is the font size times the family's line spacing over its em
			// height. For example, 10 × 2355 / 2048 ≈ 11.5 pt.
			float lineSpacingInPoints = (font.Size * lineSpacing) / emHeight;
			lineSpacingInPoints = (font.Size * font.FontFamily.GetLineSpacing(font.Style)) / font.FontFamily.GetEmHeight(font.Style);

			RectangleF boundRect = new RectangleF(0, 0, width, Int32.MaxValue);

			Point[] bp = BreakLines(text, font, boundRect, sf);
			// The height is the number of broken lines times the line height, plus half a point.
			float height = bp.Length * lineSpacingInPoints + 0.5f;

			return new SizeF(width, height);
		}

		public static SizeF MeasureString(string text, Font font, float width)
		{
			return MeasureString(text, font, width, StringFormat.GenericDefault);
		}

		public static SizeF MeasureString(string text, Font font)
		{
			return MeasureString(text, font, -1, StringFormat.GenericDefault);
		}

		/// <summary>
		/// Draw a text with specified attributes.
		/// </summary>
		/// <param name="text">Text.</param>
		/// <param name="font">Text font.</param>
		/// <param name="brush">Text foreroup color.</param>
		/// <param name="rc">Outer rectangle of text.</param>
		/// <param name="sf">Text format.</param>
		public XlsField DrawString(string text, RectangleF rc)
		{
			return DrawString(text, _font, _brush, rc);
		}

		public XlsField DrawString(string text, Font font, Brush brush, RectangleF rc)
		{
			StringFormat sf = new StringFormat();

			return DrawString(text, font, brush, rc, sf);
		}

		public XlsField DrawString(string text, Font font, Brush brush, RectangleF rc, StringFormat sf)
		{
			if (text == null || text.Length == 0)
				return null;

			SetFont(font);
			SetBrush(brush);

			StringFormatFlags flags = sf.FormatFlags;

			bool wordWrap = ((sf.FormatFlags & StringFormatFlags.NoWrap) == 0);
			bool vertical = ((sf.FormatFlags & StringFormatFlags.DirectionVertical) != 0);

			// no word wraps in new mode 
			var field = _fields.Add(text, rc);
			// Vertical text is stored as 180, which GetStyle maps to a vertical Excel rotation.
			field.Angle = vertical ? 180f : 0f;
			field.WordWrap = wordWrap;
			field.ForeColor = (_brush as SolidBrush).Color;
			field.Font = _font;

			return field;
		}

		public XlsField DrawImage(Image image, RectangleF rc)
		{
			return DrawImage(image, rc, RectangleF.Empty);
		}

		public XlsField DrawImage(Image image, RectangleF rcImage, RectangleF rcClip)
		{
			// check parameters
			if (image == null || rcImage == RectangleF.Empty)
				return null;

			var field = _fields.Add(image, rcImage, rcClip);
			field.Hyperlink = Hyperlink;

			return field;
		}

		public void DrawMetafile(Metafile image)
		{
			RectangleF clRc = ClientRectangle;

			float x = (float)clRc.Left;
			float y = (float)clRc.Top;
			SizeF sz = GetImageSizeInPoints(image);
			float w = sz.Width;
			float h = sz.Height;
			float maxW = (float)clRc.Width;
			float maxH = (float)clRc.Height;

			// scale image
			if (w > maxW && h > maxH)
			{
				// The image is shrunk to fit the client area, keeping its aspect ratio. An 800×600
				// image in a 400×500 area scales by width to 400×300.
				if (w / maxW > h / maxH)
				{
					// more scale x
					h = maxW / w * h;
					w = maxW;
				}
				else
				{
					// more scale y
					w = maxH / h * w;
					h = maxH;
				}
			}
			else if (w > maxW)
			{
				h = maxW / w * h;
				w = maxW;
			}
			else if (h > maxH)
			{
				w = maxH / h * w;
				h = maxH;
			}

			DrawMetafile(image, new RectangleF(x, y, w, h));
		}

		public void DrawMetafile(Metafile image, RectangleF rc)
		{
			if (image == null || rc == RectangleF.Empty)
				return;

			SizeF sz = GetImageSizeInPoints(image);

			// calculate scale factor
			_xFactor = (rc.Width + _marginLeft + _marginRight) / sz.Width;
			_yFactor = (rc.Height + _marginTop + _marginBottom) / sz.Height;

			// draw metafile
			XlsMetafileConverter meta = new XlsMetafileConverter(this);
			meta.Render(image);
		}

		#endregion

		#region Internals

		internal void SetPageSettings(PageSettings ps)
		{
			// calculate new sizes
			SizeF pageSize = new SizeF(ps.PaperSize.Width * PageFactor, ps.PaperSize.Height * PageFactor + _tolerance);
			int marginLeft = (int)(ps.Margins.Left * PageFactor);
			int marginTop = (int)(ps.Margins.Top * PageFactor);
			int marginRight = (int)(ps.Margins.Right * PageFactor);
			int marginBottom = (int)(ps.Margins.Bottom * PageFactor);

			// cache new settings
			_ps = ps;

			// apply new settings
			if (pageSize != _pageSize || marginLeft != _marginLeft || marginTop != _marginTop || marginRight != _marginRight || marginBottom != _marginBottom)
			{
				_pageSize = pageSize;
				_marginLeft = marginLeft;
				_marginTop = marginTop;
				_marginRight = marginRight;
				_marginBottom = marginBottom;
			}
		}

		#endregion

		internal delegate bool MetafileCallback(XlsMetaBook book, XlsMetafileConverter meta, EmfPlusRecordType recordType, int flags, BinaryReader br);


		/// <summary>
		/// Get column abc index from number.
		/// </summary>
		internal static string ColumnToString(int col)
		{
			// Gives two-letter names at most: 0 is A, 25 is Z, 26 is AA, 27 is AB.
			char c = (char)(col % 26 + 65); // 0 to 25 + 65 ('A' to 'Z')
			int pref = col / 26;			// zero or one
			if (pref == 0)
				return c.ToString();		// 0 to 25

			return ((char)(pref + 64)).ToString() + c.ToString();
		}

		/// <summary>
		/// Get column number from abc-index.
		/// </summary>
		internal static int ColumnToInteger(string colRef)
		{
			int length = colRef.Length;
			int result = 0;
			int k = 0;
			// Reads letters from the right: "AB" gives B=2, plus A=1*26, which is 28. Subtracting
			// one gives the zero-based 27.
			for (int i = length - 1; i > -1; i--)
			{
				int val = System.Convert.ToInt32(colRef[i]);
				if (k == 0)
				{
					result += val - 64;
				}
				else
				{
					result += (val - 64) * k * 26;
				}
				k++;
			}
			return result - 1;
		}
	}

	#endregion
}
