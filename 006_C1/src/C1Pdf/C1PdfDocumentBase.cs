using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using C1.C1Zip;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace C1.C1Pdf
{
	/// <summary>
	/// Holds the parts of a PDF document (pages, fonts, images, fields, bookmarks, links) and
	/// writes them as numbered objects with a cross-reference table and a trailer.
	/// </summary>
	/// <remarks>
	/// Save writes the document twice. Objects refer to objects written after them (a page to
	/// its fields, a field to its page), so the first pass only numbers the objects and the
	/// second pass writes the file with the numbers the first pass gave.
	/// </remarks>
	internal class C1PdfDocumentBase
	{
		// the 14 standard fonts, in the slot order of PdfFont.GetBuiltInIndex
		internal static readonly string[] _builtInFonts = new string[]
		{
			"/Courier", "/Courier-Bold", "/Courier-BoldOblique", "/Courier-Oblique",
			"/Helvetica", "/Helvetica-Bold", "/Helvetica-BoldOblique", "/Helvetica-Oblique",
			"/Times-Roman", "/Times-Bold", "/Times-BoldItalic", "/Times-Italic",
			"/Symbol", "/ZapfDingbats",
		};
		internal const int ZapfDingbatsIndex = 13;

		// output state
		Stream _stream;
		long _position;
		ArrayList _offsets;
		internal int _currentObj;
		internal CurrentPass _pass;

		// document parts
		internal PdfPageCollection _pages;
		internal ArrayList _fonts;
		internal PdfImageCollection _images;
		internal PdfAcrofieldCollection _acrofields;
		internal PdfBookmarkCollection _bookmarks;
		internal PdfAnnotationCollection _annotations;
		internal PdfDocumentInfo _documentInfo;
		internal PdfSecurity _security;
		internal PdfViewerPreferences _viewerPreferences;
		internal int _currentFont;
		internal int _currentPage;
		internal SizeF _pageSize;

		CompressionEnum _compression;
		ImageQualityEnum _imageQuality;
		FontTypeEnum _fontType;
		bool _saveAllImagesAsJpeg;

		// objects written once per pass outside the collections
		int _pagesObjID;

		internal C1PdfDocumentBase()
		{
			_fonts = new ArrayList();
			foreach (string name in _builtInFonts)
				_fonts.Add(new PdfFont(name));
			_pages = new PdfPageCollection(this);
			_images = new PdfImageCollection(this);
			_acrofields = new PdfAcrofieldCollection(this);
			_bookmarks = new PdfBookmarkCollection(this);
			_annotations = new PdfAnnotationCollection(this);
			_documentInfo = new PdfDocumentInfo();
			_security = new PdfSecurity();
			_viewerPreferences = new PdfViewerPreferences();
			_compression = CompressionEnum.Default;
			_imageQuality = ImageQualityEnum.Default;
			_fontType = FontTypeEnum.TrueType;
			// letter size in points
			_pageSize = new SizeF(612, 792);
			_currentFont = 4;
			_pages.Add(new PdfPage(this, _pageSize));
			_currentPage = 0;
		}

		#region ** properties

		internal PdfPageCollection Pages
		{
			get { return _pages; }
		}
		internal CompressionEnum Compression
		{
			get { return _compression; }
			set { _compression = value; }
		}
		internal ImageQualityEnum ImageQuality
		{
			get { return _imageQuality; }
			set { _imageQuality = value; }
		}
		internal FontTypeEnum FontType
		{
			get { return _fontType; }
			set { _fontType = value; }
		}
		internal bool EmbedTrueTypeFonts
		{
			get { return _fontType == FontTypeEnum.Embedded; }
		}
		internal bool SaveAllImagesAsJpeg
		{
			get { return _saveAllImagesAsJpeg; }
			set { _saveAllImagesAsJpeg = value; }
		}
		internal PdfDocumentInfo DocumentInfo
		{
			get { return _documentInfo; }
		}
		internal PdfSecurity Security
		{
			get { return _security; }
		}
		internal PdfViewerPreferences ViewerPreferences
		{
			get { return _viewerPreferences; }
		}
		internal PdfBookmarkCollection Bookmarks
		{
			get { return _bookmarks; }
		}

		#endregion

		#region ** fonts and images

		/// <summary>
		/// Makes the font current, adding it to the document's fonts when no open font matches.
		/// Standard fonts map to one of the 14 built-in slots. TrueType fonts need GDI font data;
		/// off Windows, and for fonts GDI has no outline metrics for, they map to the built-in
		/// slots as well.
		/// </summary>
		internal void SetFont(Font font)
		{
			if (_fontType != FontTypeEnum.Standard)
			{
				for (int i = _builtInFonts.Length; i < _fonts.Count; i++)
				{
					if (((PdfFont)_fonts[i]).Matches(font))
					{
						_currentFont = i;
						return;
					}
				}
			}
			// font metrics and data come from gdi32, which only Windows has
			PdfFont pf = Environment.OSVersion.Platform == PlatformID.Win32NT ? new PdfFont(font) : null;
			if (pf == null || pf._charWidths == null)
			{
				_currentFont = GetStandardFontIndex(font);
			}
			else if (_fontType == FontTypeEnum.Standard)
			{
				_currentFont = pf.GetBuiltInIndex();
			}
			else
			{
				pf.IsEmbedded = EmbedTrueTypeFonts;
				_fonts.Add(pf);
				_currentFont = _fonts.Count - 1;
			}
		}

		/// <summary>
		/// Picks a built-in slot from the family name and style when no font metrics are at
		/// hand: 0 fixed pitch, 4 sans serif, 8 serif, 12 symbol, 13 dingbats, plus 1 bold, 2 bold
		/// italic, 3 italic, as GetBuiltInIndex does.
		/// </summary>
		internal static int GetStandardFontIndex(Font font)
		{
			string name = font.Name.ToLowerInvariant();
			if (name == "symbol")
				return 12;
			if (name.IndexOf("dingbat") >= 0 || name.StartsWith("wingding"))
				return ZapfDingbatsIndex;
			int i = 4;
			if (name.IndexOf("courier") >= 0 || name.IndexOf("mono") >= 0 || name.IndexOf("console") >= 0 || name == "consolas")
				i = 0;
			else if (name.IndexOf("times") >= 0 || name.IndexOf("serif") >= 0 && name.IndexOf("sans") < 0 || name.IndexOf("roman") >= 0 || name == "georgia" || name.IndexOf("garamond") >= 0)
				i = 8;
			if (font.Bold)
				i += font.Italic ? 2 : 1;
			else if (font.Italic)
				i += 3;
			return i;
		}

		/// <summary>
		/// Splits text into runs that one font can show. Each block is { text, kerns, start,
		/// font index }. A character the current font's subset has no glyph for goes to the
		/// first other open font that has one; without subset data the current font keeps it.
		/// </summary>
		internal ArrayList GetFontBlocks(string text, int[] kerns)
		{
			ArrayList blocks = new ArrayList();
			if (string.IsNullOrEmpty(text))
				return blocks;
			int baseFont = _currentFont;
			int start = 0;
			int blockFont = FontForChar(text[0], baseFont);
			for (int i = 1; i <= text.Length; i++)
			{
				int f = i < text.Length ? FontForChar(text[i], baseFont) : -1;
				if (f != blockFont)
				{
					int[] k = null;
					if (kerns != null)
					{
						k = new int[i - start];
						Array.Copy(kerns, start, k, 0, Math.Min(k.Length, Math.Max(0, kerns.Length - start)));
					}
					blocks.Add(new object[] { text.Substring(start, i - start), k, start, blockFont });
					start = i;
					blockFont = f;
				}
			}
			return blocks;
		}

		int FontForChar(char ch, int baseFont)
		{
			PdfFont font = (PdfFont)_fonts[baseFont];
			if (font._fss == null || font._fss.GetCountMetrics(ch.ToString()) > 0)
				return baseFont;
			for (int i = _builtInFonts.Length; i < _fonts.Count; i++)
			{
				PdfFont other = (PdfFont)_fonts[i];
				if (i != baseFont && !other._closed && other._fss != null && other._fss.GetCountMetrics(ch.ToString()) > 0)
					return i;
			}
			return baseFont;
		}

		/// <summary>
		/// Adds an image unless an equal one is there, and returns its index (the /I{index}
		/// resource name).
		/// </summary>
		internal int AddImage(PdfImage image)
		{
			int index = _images.IndexOf(image);
			if (index < 0)
				index = _images.Add(image);
			return index;
		}

		#endregion

		#region ** text measuring

		static Bitmap _measureBitmap = new Bitmap(1, 1);

		/// <summary>
		/// Size of a single line of text in points, measured by GDI+.
		/// </summary>
		internal static SizeF MeasureString(string text, Font font)
		{
			lock (_measureBitmap)
			{
				using (Graphics g = Graphics.FromImage(_measureBitmap))
				using (StringFormat sf = new StringFormat(StringFormat.GenericTypographic))
				{
					g.PageUnit = GraphicsUnit.Point;
					sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
					SizeF sz = g.MeasureString(text, font, PointF.Empty, sf);
					return new SizeF(sz.Width, Math.Max(sz.Height, GetLineSpacing(font)));
				}
			}
		}

		// breaks a paragraph into lines no wider than width, at spaces where it can
		internal static void WrapLine(string text, Font font, float width, ArrayList lines)
		{
			string rest = text;
			while (rest.Length > 0 && MeasureString(rest, font).Width > width)
			{
				int fit = 1;
				while (fit < rest.Length && MeasureString(rest.Substring(0, fit + 1), font).Width <= width)
					fit++;
				int brk = rest.LastIndexOf(' ', Math.Min(fit, rest.Length - 1));
				if (brk > 0)
					fit = brk + 1;
				lines.Add(rest.Substring(0, fit).TrimEnd());
				rest = rest.Substring(fit).TrimStart(' ');
			}
			if (rest.Length > 0 || lines.Count == 0)
				lines.Add(rest);
		}

		/// <summary>
		/// Distance from the top of a line to its baseline, in points.
		/// </summary>
		internal static float GetAscent(Font font)
		{
			FontFamily ff = font.FontFamily;
			return font.SizeInPoints * ff.GetCellAscent(font.Style) / ff.GetEmHeight(font.Style);
		}

		internal static float GetLineSpacing(Font font)
		{
			FontFamily ff = font.FontFamily;
			return font.SizeInPoints * ff.GetLineSpacing(font.Style) / ff.GetEmHeight(font.Style);
		}

		/// <summary>
		/// Text shown with a font, as a hex string: built-in fonts take the ANSI code page,
		/// TrueType fonts their own encoding or glyph ids.
		/// </summary>
		internal string FmtTextBytes(PdfFont font, string text)
		{
			byte[] bytes = font._font == null
				? CurrentEncoding.Encoding.GetBytes(text)
				: font.GetBytes(text, null, EmbedTrueTypeFonts);
			return FmtHex(bytes);
		}

		#endregion

		#region ** low level output

		internal int NextObjID
		{
			get { return _offsets.Count + 1; }
		}
		internal int BeginObj(string description)
		{
			int id = _offsets.Count + 1;
			_offsets.Add(_position);
			_currentObj = id;
			Write("{0} 0 obj\r\n", id);
			return id;
		}
		internal void EndObj()
		{
			Write("endobj\r\n");
		}
		internal void BeginDict()
		{
			Write("<<\r\n");
		}
		internal void EndDict()
		{
			Write(">>\r\n");
		}
		internal void AddDictEntry(string name, string value)
		{
			// entries without a value are left out (an image without a mask, a font without widths)
			if (value == null)
				return;
			Write("/{0} {1}\r\n", name, value);
		}
		/// <summary>
		/// With text set, the value is a text string: escaped, and encrypted when the document
		/// is secured.
		/// </summary>
		internal void AddDictEntry(string name, string value, bool text)
		{
			if (value == null)
				return;
			AddDictEntry(name, text ? FmtText(value) : value);
		}
		internal void AddDictEntry(string name, int value)
		{
			AddDictEntry(name, value.ToString(CultureInfo.InvariantCulture));
		}
		internal void AddDictEntry(string name, long value)
		{
			AddDictEntry(name, value.ToString(CultureInfo.InvariantCulture));
		}
		internal void AddDictEntry(string name, double value)
		{
			AddDictEntry(name, FmtDouble(value));
		}
		internal string FmtReference(int objID)
		{
			return string.Format("{0} 0 R", objID);
		}
		internal string FmtDouble(double value)
		{
			return FormatNumber(value);
		}
		internal static string FormatNumber(double value)
		{
			string s = Math.Round(value, 3).ToString("0.###", CultureInfo.InvariantCulture);
			return s == "-0" ? "0" : s;
		}
		/// <summary>
		/// A rectangle given from the page's top left corner, as a PDF rectangle from the bottom
		/// left corner.
		/// </summary>
		internal static string FmtRect(PdfPage page, RectangleF rc)
		{
			float h = page._size.Height;
			return string.Format("[{0} {1} {2} {3}]", FormatNumber(rc.Left), FormatNumber(h - rc.Bottom), FormatNumber(rc.Right), FormatNumber(h - rc.Top));
		}
		internal static string FormatColor(Color color)
		{
			return string.Format("{0} {1} {2}", FormatNumber(color.R / 255.0), FormatNumber(color.G / 255.0), FormatNumber(color.B / 255.0));
		}

		/// <summary>
		/// Formats a text string of the current object. Plain ASCII goes as a literal string,
		/// other text as UTF-16BE with a byte order mark; secured documents get the encrypted
		/// bytes in hex.
		/// </summary>
		internal string FmtText(string text)
		{
			bool ascii = true;
			foreach (char ch in text)
			{
				if (ch > 126)
				{
					ascii = false;
					break;
				}
			}
			byte[] bytes;
			if (ascii)
			{
				bytes = Encoding.ASCII.GetBytes(text);
			}
			else
			{
				byte[] utf = Encoding.BigEndianUnicode.GetBytes(text);
				bytes = new byte[utf.Length + 2];
				bytes[0] = 0xFE;
				bytes[1] = 0xFF;
				Array.Copy(utf, 0, bytes, 2, utf.Length);
			}
			if (_security.IsEncrypted)
			{
				bytes = _security.Encrypt(bytes, _currentObj);
				return FmtHex(bytes);
			}
			if (!ascii)
				return FmtHex(bytes);
			StringBuilder sb = new StringBuilder("(");
			foreach (char ch in text)
			{
				if (ch == '(' || ch == ')' || ch == '\\')
					sb.Append('\\');
				if (ch < 32)
					sb.AppendFormat("\\{0}", Convert.ToString(ch, 8).PadLeft(3, '0'));
				else
					sb.Append(ch);
			}
			sb.Append(")");
			return sb.ToString();
		}
		internal static string FmtHex(byte[] bytes)
		{
			StringBuilder sb = new StringBuilder(bytes.Length * 2 + 2);
			sb.Append('<');
			foreach (byte b in bytes)
				sb.Append(b.ToString("X2"));
			sb.Append('>');
			return sb.ToString();
		}

		internal void Write(string text)
		{
			WriteBytes(Encoding.ASCII.GetBytes(text));
		}
		internal void Write(string format, params object[] args)
		{
			Write(string.Format(CultureInfo.InvariantCulture, format, args));
		}
		void WriteBytes(byte[] bytes)
		{
			_stream.Write(bytes, 0, bytes.Length);
			_position += bytes.Length;
		}

		/// <summary>
		/// Writes the stream part of an object whose dictionary (with its Length) is written.
		/// Secured documents get the data encrypted with the object's key (same length).
		/// </summary>
		internal void WriteStream(int objID, byte[] data)
		{
			if (_security.IsEncrypted)
				data = _security.Encrypt(data, objID);
			Write("stream\r\n");
			WriteBytes(data);
			Write("\r\nendstream\r\n");
		}

		/// <summary>
		/// Writes a complete stream object: compressed with zlib unless compression is off.
		/// Returns its object number.
		/// </summary>
		internal int WriteStreamObj(string description, byte[] data, string extraEntries)
		{
			// an empty stream is left as it is
			bool compress = _compression != CompressionEnum.None && data.Length > 0;
			if (compress)
				data = Compress(data, _compression);
			int id = BeginObj(description);
			BeginDict();
			if (extraEntries != null)
				Write(extraEntries);
			if (compress)
				AddDictEntry("Filter", "/FlateDecode");
			AddDictEntry("Length", data.Length);
			EndDict();
			WriteStream(id, data);
			EndObj();
			return id;
		}

		internal static byte[] Compress(byte[] data, CompressionEnum level)
		{
			MemoryStream ms = new MemoryStream();
			C1ZStreamWriter zw = new C1ZStreamWriter(ms, (CompressionLevelEnum)level);
			zw.Write(data, 0, data.Length);
			zw.Close();
			return ms.ToArray();
		}

		#endregion

		#region ** save

		internal void Save(string fileName)
		{
			using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				Save(fs);
		}

		internal void Save(Stream stream)
		{
			// settle names, fonts, page indices and the bookmark tree once, before numbering
			_acrofields.Resolve();
			_annotations.Resolve();
			_bookmarks.Resolve();
			_security.Prepare(_documentInfo);

			long length = 0;
			for (int pass = 0; pass < 2; pass++)
			{
				_pass = new CurrentPass(pass, length);
				_stream = _pass.PassCount == 0 ? (Stream)new MemoryStream() : stream;
				_position = 0;
				_offsets = new ArrayList();
				WriteDocument();
				length = _position;
			}
			stream.Flush();
			_stream = null;
		}

		void WriteDocument()
		{
			// header, with a comment of high bytes so transfer programs treat the file as binary
			Write("%PDF-1.4\r\n");
			WriteBytes(new byte[] { (byte)'%', 0xE2, 0xE3, 0xCF, 0xD3, 13, 10 });

			// fonts and images the pages and fields refer to
			foreach (PdfFont font in _fonts)
				font.Write(this);
			foreach (PdfImage image in _images)
				image.Write(this);

			// page contents, links, outlines
			foreach (PdfPage page in _pages)
				page.WriteContent();
			foreach (PdfAnnotation a in _annotations)
			{
				PdfLink link = a as PdfLink;
				if (link != null && link._pageIndex >= 0)
					link.Write(this);
			}
			_bookmarks.Write();

			// fields, the AcroForm, then the page tree: push button actions that go to a page
			// count on the pages following the AcroForm and the page tree root
			_acrofields.Write();
			_pagesObjID = BeginObj("Pages");
			BeginDict();
			AddDictEntry("Type", "/Pages");
			StringBuilder kids = new StringBuilder();
			for (int i = 0; i < _pages.Count; i++)
			{
				if (i > 0)
					kids.Append(" ");
				kids.Append(FmtReference(_pages[i]._objID));
			}
			AddDictEntry("Kids", "[" + kids.ToString() + "]");
			AddDictEntry("Count", _pages.Count);
			EndDict();
			EndObj();
			foreach (PdfPage page in _pages)
				page.Write(_pagesObjID);

			// document level objects
			_viewerPreferences.WriteDictionary(this);
			int infoID = _documentInfo.Write(this);
			int encryptID = _security.IsEncrypted ? _security.Write(this) : -1;
			int rootID = BeginObj("Catalog");
			BeginDict();
			AddDictEntry("Type", "/Catalog");
			AddDictEntry("Pages", FmtReference(_pagesObjID));
			if (_bookmarks._valid.Count > 0)
				AddDictEntry("Outlines", FmtReference(_bookmarks._objID));
			if (_acrofields.Count > 0)
				AddDictEntry("AcroForm", FmtReference(_acrofields._objID));
			_viewerPreferences.WriteRootEntries(this);
			EndDict();
			EndObj();

			// cross-reference table: 20 bytes an entry
			long xref = _position;
			Write("xref\r\n0 {0}\r\n", _offsets.Count + 1);
			Write("0000000000 65535 f\r\n");
			foreach (long offset in _offsets)
				Write("{0:D10} 00000 n\r\n", offset);
			Write("trailer\r\n");
			BeginDict();
			AddDictEntry("Size", _offsets.Count + 1);
			AddDictEntry("Root", FmtReference(rootID));
			AddDictEntry("Info", FmtReference(infoID));
			if (encryptID > 0)
				AddDictEntry("Encrypt", FmtReference(encryptID));
			AddDictEntry("ID", string.Format("[{0}{0}]", FmtHex(_security._fileID)));
			EndDict();
			Write("startxref\r\n{0}\r\n%%EOF\r\n", xref);
		}

		/// <summary>
		/// The /Font resource entries of every font written, for page and form resources.
		/// </summary>
		internal string GetFontResources()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < _fonts.Count; i++)
			{
				PdfFont font = (PdfFont)_fonts[i];
				if (font._used)
					sb.AppendFormat(" /F{0} {1}", i, FmtReference(font._objID));
			}
			return sb.Length > 0 ? "<<" + sb.ToString() + " >>" : null;
		}

		#endregion
	}

	internal class PdfAnnotationCollection : ArrayList
	{
		internal C1PdfDocumentBase _doc;

		internal PdfAnnotationCollection(C1PdfDocumentBase doc)
		{
			_doc = doc;
		}

		internal void Resolve()
		{
			foreach (PdfAnnotation a in this)
			{
				// annotations whose page is not in the document get -1.
				if (_doc.Pages.Contains(a._page))
				{
					a._pageIndex = _doc.Pages.IndexOf(a._page);
				}
				else
				{
					a._pageIndex = -1;
				}
			}
		}
	}

	// represents a bookmark entry in the bookmarks tree
	internal class PdfBookmark : IComparable
	{
		internal int _objID;
		internal string _text;
		internal int _level;
		internal int _order;
		internal PdfPage _page;
		internal float _y;
		static int _ctr;

		internal PdfBookmark(string text, int level, PdfPage page, float y)
		{
			_text = text;
			_level = level;
			_page = page;
			_y = y;
			// the counter is static, so the order is shared by all bookmarks in the process and
			// breaks ties by creation order.
			_order = _ctr; _ctr++;
		}

		// **** properties
	
		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}
		public int Level
		{
			get { return _level; }
			set { _level = value; }
		}
		public PdfPage Page
		{
			get { return _page; }
			set { _page = value; }
		}
		public int PageIndex
		{
			get 
			{ 
				if (_page != null && _page._doc != null)
					return _page._doc.Pages.IndexOf(_page);
				return -1;
			}
		}
		public float Y
		{
			get { return _y; }
			set { _y = value; }
		}

		// **** implementation

		int IComparable.CompareTo(object obj)
		{
			PdfBookmark b = (PdfBookmark)obj;
			// bookmarks whose page is not in a document get index -1, so they sort ahead of every
			// page.
			int dif = this.PageIndex - b.PageIndex;
			// Higher Y sorts first. The Y gap is scaled by 1000 and truncated, so gaps under 0.001
			// count as equal and fall through to insertion order; for example, 500.0 against
			// 499.9995 gives (int)0.5 = 0.
			if (dif == 0) dif = (int)(1000.0f * (b._y - this._y));
			if (dif == 0) dif = this._order - b._order;
			if (dif == 0) dif = this._level - b._level;
			return dif;
		}

		internal void Write(C1PdfDocumentBase doc)
		{
			// create object and dictionary
			_objID = doc.BeginObj("Bookmark");
			doc.BeginDict();

			// write title
			doc.AddDictEntry("Title", _text, true);

			// write page destination
			int pageIndex = this._page._objID;
			doc.Write("/Dest [ {0} /XYZ null {1} null ]\r\n", 
				doc.FmtReference(pageIndex), doc.FmtDouble(_y));

			// write info
			this.WriteInfo(doc, "Parent", BookmarkInfoEnum.Parent);
			this.WriteInfo(doc, "First", BookmarkInfoEnum.FirstChild);
			this.WriteInfo(doc, "Prev", BookmarkInfoEnum.Previous);
			this.WriteInfo(doc, "Next", BookmarkInfoEnum.Next);
			this.WriteInfo(doc, "Last", BookmarkInfoEnum.LastChild);
			this.WriteInfo(doc, "Count", BookmarkInfoEnum.ChildCount);

			// close dictionary / object
			doc.EndDict();
			doc.EndObj();
		}
		internal void WriteInfo(C1PdfDocumentBase doc, string name, BookmarkInfoEnum info)
		{
			// get reference or count
			int index = this.GetInfo(doc, info);
			if (index < 0) return;

			if (info == BookmarkInfoEnum.ChildCount)
			{
				// zero is left out, so leaf entries carry no Count.
				if (index > 0) 
					doc.AddDictEntry("Count", (long)index);
			}
			else
			{
				// convert index to total object index
				int thisIndex = index + doc._bookmarks._objID + 1;
				doc.AddDictEntry(name, doc.FmtReference(thisIndex));
			}
		}

		// gets info about this bookmark: parent, child, next, prev...
		internal int GetInfo(C1PdfDocumentBase doc, BookmarkInfoEnum info)
		{
			// tree links come from position in this list, so it must already be sorted.
			PdfBookmarkCollection all = doc._bookmarks._valid;
			int index = all.IndexOf(this);
			switch (info)
			{
				case BookmarkInfoEnum.Parent: // parent at lower level
					for (int i = index - 1; i >= 0; i--)
					{
						if (all[i]._level < _level) return i;
					}
					break;

				case BookmarkInfoEnum.FirstChild: // deeper level is child
					if (index < all.Count - 1 && all[index + 1]._level > _level) 
						return index + 1;
					break;

				case BookmarkInfoEnum.LastChild: // last child
					{
						int i;
						for (i = index + 1; i < all.Count; i++) // go until deeper level
						{
							if (all[i]._level <= _level) break;
						}
						if (i - 1 > index) return i - 1; // valid child
					}break;

				case BookmarkInfoEnum.Next:
					for (int i = index + 1; i < all.Count; i++)
					{
						if (all[i]._level == _level) return i;
						if (all[i]._level < _level) return -1; // no more at this level
					}
					break;

				case BookmarkInfoEnum.Previous:
					for (int i = index - 1; i >= 0; i--)
					{
						if (all[i]._level == _level) return i;
						if (all[i]._level < _level) return -1; // no more at this level
					}
					break;

				// counts every deeper entry that follows, not only direct children; for levels
				// 0,1,2,1,0, entry 0 gives 3.
				case BookmarkInfoEnum.ChildCount: // count of items below, 0 if none
					for (int i = index + 1; i < all.Count; i++)
					{
						if (all[i]._level <= _level) 
							return i - index - 1;
					}
					return all.Count - index - 1;
			}
			return -1;
		}
	}
}
