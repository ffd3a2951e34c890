using System;
using System.Text;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Xml;
using System.Diagnostics;

namespace C1.C1Rtf.Object
{
	internal class RtfSection : RtfBorderObject, IRtfContent
	{
		/// <summary>
		/// Although the comment says twips, values read from the paperw and paperh words are
		/// divided by 20 before they are stored here.
		/// </summary>
		private SizeF _pageSize;	// page width and height in twips (1/20 of a point).
		private float _marginLeft;
		private float _marginRight;
		private float _marginTop;
		private float _marginBottom;
		private float _colsX;		// \colsx
		private float _headerY;
		private float _footerY;
		private RtfHeader _header;
		private RtfFooter _footer;
		// The first page's header and footer (written with titlepg) and the left pages' (written
		// with facingp, the header and footer then being the right pages').
		private RtfHeader _headerFirst;
		private RtfFooter _footerFirst;
		private RtfHeader _headerLeft;
		private RtfFooter _footerLeft;
		private bool _titlePage;
		private bool _facingPages;
		private int _scale;			// zoom factor for the document - percentage.
		private int _sectionId;		// \sectrsid
		private RtfSectionBreakEnum _break;
		private bool _autoNewPage;
		private RtfInnerContent _content;
		private RtfColumnCollection _columns;

		public RtfSection()
		{
		}
		internal RtfSection(RtfObject owner)	:
			base(owner)
		{
		}
		/// <summary>
		/// Get last content in section.
		/// </summary>
		public RtfObject Current
		{
			get	{	return _content.Current;	}
		}
		/// <summary>
		/// Get content count in section.
		/// </summary>
		public int Count
		{
			get	{	return _content.Count;	}
		}
		/// <summary>
		/// Get the columns in section.
		/// </summary>
		public RtfColumnCollection Columns
		{
			get	{	return _columns;	}
		}
		/// <summary>
		/// Get the page rectangle without margins.
		/// </summary>
		public RectangleF ClientRectangle
		{
			get
			{
				// A margin larger than the page gives a negative width or height; nothing here
				// clamps it.
				float width = _pageSize.Width - _marginLeft - _marginRight;
				float height = _pageSize.Height - _marginTop - _marginBottom;
				return new RectangleF(_marginLeft, _marginTop, width, height);
			}
		}
		/// <summary>
		/// Get or set the page width and height in twips (1/20 of a point).
		/// </summary>
		public SizeF PageSize
		{
			get
			{
				// An empty size means paperw and paperh were never read and the field was never
				// assigned, so the getter falls back to A4 rather than returning zero.
				if (!_pageSize.IsEmpty)
					return _pageSize;
				return RtfPageSize.A4;
			}
			set
			{	_pageSize = value;	}
		}
		public float LeftMargin
		{
			get	{	return _marginLeft;	}
			set	{	_marginLeft = value;	}
		}
		public float RightMargin
		{
			get	{	return _marginRight;	}
			set	{	_marginRight = value;	}
		}
		public float TopMargin
		{
			get	{	return _marginTop;	}
			set	{	_marginTop = value;	}
		}
		public float BottomMargin
		{
			get	{	return _marginBottom;	}
			set	{	_marginBottom = value;	}
		}
		/// <summary>
		/// Get or set whether automatic create new page.
		/// </summary>
		public bool AutoNewPage
		{
			get	{	return _autoNewPage;	}
			set	{	_autoNewPage = value;	}
		}
		/// <summary>
		/// Get or set the section break type.
		/// </summary>
		public RtfSectionBreakEnum SectionBreak
		{
			get	{	return _break;	}
			set	{	_break = value;	}
		}
		/// <summary>
		/// Get the inner contents.
		/// </summary>
		internal RtfInnerContent Content
		{
			get	{	return _content;	}
		}
		/// <summary>
		/// Get the section header.
		/// </summary>
		internal RtfHeader Header
		{
			get	{	return _header;	}
		}
		/// <summary>
		/// Get the section footer.
		/// </summary>
		internal RtfFooter Footer
		{
			get	{	return _footer;	}
		}
		/// <summary>
		/// Get the header and footer of the first page, used when <see cref="TitlePage"/> is set.
		/// </summary>
		internal RtfHeader HeaderFirst
		{
			get	{	return _headerFirst;	}
		}
		internal RtfFooter FooterFirst
		{
			get	{	return _footerFirst;	}
		}
		/// <summary>
		/// Get the header and footer of the left (even) pages, used when <see cref="FacingPages"/> is set.
		/// </summary>
		internal RtfHeader HeaderLeft
		{
			get	{	return _headerLeft;	}
		}
		internal RtfFooter FooterLeft
		{
			get	{	return _footerLeft;	}
		}
		/// <summary>
		/// Get or set whether the first page has its own header and footer (\titlepg).
		/// </summary>
		internal bool TitlePage
		{
			get	{	return _titlePage;	}
			set	{	_titlePage = value;	}
		}
		/// <summary>
		/// Get or set whether left and right pages have their own headers and footers (\facingp,
		/// a document word written by the inner document).
		/// </summary>
		internal bool FacingPages
		{
			get	{	return _facingPages;	}
			set	{	_facingPages = value;	}
		}
		/// <summary>
		/// Specify the space between columns in twips. 
		/// </summary>
		internal float ColumnsX
		{
			get	{	return _colsX;	}
			set	{	_colsX = value;	}
		}
		/// <summary>
		/// Specify the distance from the top of the page to the top of the header text in twips.
		/// </summary>
		internal float HeaderY
		{
			get	{	return _headerY;	}
			set	{	_headerY = value;	}
		}
		/// <summary>
		/// Specify the distance from the bottom of the page to the bottom of the footer text in twips.
		/// </summary>
		internal float FooterY
		{
			get	{	return _footerY;	}
			set	{	_footerY = value;	}
		}
		/// <summary>
		/// Get the main section. (Always RtfInnerDocument object.)
		/// </summary>
		internal RtfInnerDocument MainSection
		{
			get
			{
				RtfInnerDocument innerDoc = this as RtfInnerDocument;
				if (innerDoc == null)
					innerDoc = Owner as RtfInnerDocument;
				return innerDoc;
			}
		}
		/// <summary>
		/// Removes all content from the section.
		/// </summary>
		public virtual void Clear()
		{
			_content.Clear();
		}
		/// <summary>
		/// Add new content.
		/// </summary>
		/// <param name="obj"></param>
		public virtual void Add(RtfObject obj)
		{
			C1RtfDocument doc = Document;
			// The owner check keeps the inner document, which has no owner, from inserting its own
			// page break here; a pending new page is only turned into a page break inside a nested
			// section.
			if ((Owner != null) && doc.NewPage)
			{
				_content.Add(new RtfPageBreak());
				doc.OnRtfPageAdded(new RtfPageAddedArgs(_content));
				// A table or drawing canvas must not follow the page break directly, so an empty
				// paragraph is put between them.
				if ((_content.Count > 0) && 
					((obj is RtfTable) || (obj is RtfDrawingCanvas)))
					_content.Add(new RtfParagraph());
				// Each pending flag is cleared as soon as its break is added, so one request
				// yields exactly one break even when Add is called again.
				doc.NewPage = false;
			}
			// The column break is added before the line break, and both come after any page break,
			// so the content order stays page, column, line, object.
			if (doc.NewColumn)
			{
				_content.Add(new RtfColumnBreak(this));
				doc.NewColumn = false;
			}
			if (doc.NewLine)
			{
				_content.Add(new RtfLineBreak(this));
				doc.NewLine = false;
			}
			_content.Add(obj);
		}
		/// <summary>
		/// Test content is within section.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns>Return true if within.</returns>
		public bool Contains(RtfObject obj)
		{
			return _content.Contains(obj);
		}
		/// <summary>
		/// Get content enumerator.
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return _content.GetEnumerator();
		}
		/// <summary>
		/// Read section format attributes.
		/// </summary>
		/// <param name="reader"></param>
		/// <returns>true if succeed.</returns>
		internal virtual bool ReadAttribute(RtfReader reader)
		{
			// Returns false for any control word it does not recognise so the caller can try its
			// own handling or trace it; words in the first groups are read and ignored on purpose.
			switch (reader.ElementType)
			{
				case RtfElementType.NameAttribute:
					RtfNameElement na = (RtfNameElement)reader.Element;
					switch (reader.Name)
					{
						case "sectd":
						case "viewkind":
						case "sectdefaultcl":
						case "sftnbj":
						case "lndscpsxn":
						case "widowctrl":
						case "ftnbj":
						case "aenddoc":
						case "noxlattoyen":
						case "expshrtn":
						case "noultrlspc":
						case "dntblnsbdb":
						case "nospaceforul":
						case "horzdoc":
						case "jcompress":
						case "jexpand":
						case "pgbrdrhead":
						case "pgbrdrfoot":
						case "splytwnine":
						case "ftnlytwnine":
						case "htmautsp":
						case "nolnhtadjtbl":
						case "useltbaln":
						case "alntblind":
						case "lytcalctblwd":
						case "lyttblrtgr":
						case "lnbrkrule":
						case "wrppunct":
						case "asianbrkrule":
						case "newtblstyruls":
						case "nogrowautofit":
						case "endnhere":
							break;
						case "titlepg":
							_titlePage = true;
							break;
						case "facingp":
							_facingPages = true;
							break;
						case "pgbrdrt":
						case "pgbrdrl":
						case "pgbrdrb":
						case "pgbrdrr":
							ReadBorder(reader, reader.Name);
							break;
						default:
							return false;
					}
					break;
				case RtfElementType.NumberAttribute:
					RtfNumberElement nu = (RtfNumberElement)reader.Element;
					switch (reader.Name)
					{
						case "stshfdbch":
						case "stshfloch":
						case "stshfhich":
						case "stshfbi":
						case "dghspace":
						case "dgvspace":
						case "dghorigin":
						case "dgvorigin":
						case "dghshow":
						case "dgvshow":
						case "hyphcaps":
						case "viewkind":
						case "viewnobound":
						case "viewzk":
						case "fet":
						case "psz":
						case "linex":
						case "sectlinegrid":

							break;
						case "paperw":
							// RTF gives paper and margin sizes in twips; dividing by 20 stores
							// points, so 11906 twips becomes 595 points. The division is integer,
							// so any remainder below 20 twips is lost.
							_pageSize.Width = nu.Number/20;
							break;
						case "paperh":
							_pageSize.Height = nu.Number/20;
							break;
						case "margl":
							// Margins, header and footer distances and column spacing are all kept
							// in points, using the same integer division by 20 as the page size.
							_marginLeft = nu.Number/20;
							break;
						case "margr":
							_marginRight = nu.Number/20;
							break;
						case "margt":
							_marginTop = nu.Number/20;
							break;
						case "margb":
							_marginBottom = nu.Number/20;
							break;
						case "headery":
							_headerY = nu.Number/20;
							break;
						case "footery":
							_footerY = nu.Number/20;
							break;
						case "colsx":
							_colsX = nu.Number/20;
							break;
						case "viewscale":
							_scale = nu.Number;
							break;
						case "sectrsid":
							_sectionId = nu.Number;
							break;
						default:
							return false;
					}
					break;
			}
			return true;
		}
		/// <summary>
		/// Read section document.
		/// </summary>
		/// <param name="reader"></param>
		internal override void Read(RtfReader reader)
		{
			// The starting depth marks where this section's group opened; reading stops once a
			// closed group brings the reader back above that depth.
			int depth = reader.Depth;
			RtfParagraphContent para = null;
			while (reader.Read())
			{
				// Shared content such as paragraphs and tables is handled first; only what that
				// reader leaves unhandled reaches the section switch below.
				if (RtfContent.Read(reader, this, ref para))
					continue;
				switch (reader.ElementType)
				{
					case RtfElementType.NewLine:
					case RtfElementType.TextAttribute:
						break;
					case RtfElementType.NameAttribute:
						RtfNameElement na = (RtfNameElement)reader.Element;
						switch (reader.Name)
						{
							// A nested sect word starts a new section that reads the rest of the
							// stream itself and is then added as content of this one.
							case "sect":
								RtfSection section = new RtfSection(this);
								section.Read(reader);
								Add(section);
								break;
							case "header":
							case "headerr":
							case "headerf":
							case "headerl":
								string headerName = reader.Name;
								RtfHeader header = new RtfHeader(this, headerName == "headerr" ? "header" : headerName);
								header.Read(reader);
								// A later header or footer group replaces any earlier one; only
								// the last one read is kept. The right pages' are the section's own.
								if (headerName == "headerf")
									_headerFirst = header;
								else if (headerName == "headerl")
									_headerLeft = header;
								else
									_header = header;
								break;
							case "footer":
							case "footerr":
							case "footerf":
							case "footerl":
								string footerName = reader.Name;
								RtfFooter footer = new RtfFooter(this, footerName == "footerr" ? "footer" : footerName);
								footer.Read(reader);
								if (footerName == "footerf")
									_footerFirst = footer;
								else if (footerName == "footerl")
									_footerLeft = footer;
								else
									_footer = footer;
								break;
							case "sbkodd":
								_break = RtfSectionBreakEnum.Odd;
								break;
							case "sbkeven":
								_break = RtfSectionBreakEnum.Even;
								break;
							case "sbknone":
								_break = RtfSectionBreakEnum.None;
								break;
							// Footnote separator groups are skipped whole so their content does
							// not end up in the section body.
							case "ftnsep":
							case "ftnsepc":
							case "aftnsep":
							case "aftnsepc":
								RtfContent.GroupIgnore(reader);
								break;
							default:
								if (ReadAttribute(reader))
									break;
								// Unrecognised words are only traced, not stored, so reading
								// carries on past formatting this class does not handle.
								RtfInnerDocument.RtfFormat(reader);
								break;
						}
						break;
					case RtfElementType.NumberAttribute:
						RtfNumberElement nu = (RtfNumberElement)reader.Element;
						switch (reader.Name)
						{
							case "pnseclvl":
								RtfContent.GroupIgnore(reader);
								break;
							case "cols":
								_columns.Read(reader);
								break;
							default:
								if (ReadAttribute(reader))
									break;
								RtfInnerDocument.RtfFormat(reader);
								break;
						}
						break;
					case RtfElementType.OrdinaryGroup:
					case RtfElementType.SpecificGroup:
						RtfGroupElement gr = (RtfGroupElement)reader.Element;
						// The section ends only on a closed group that leaves its starting depth;
						// any other group must still be at or below it, which RtfTest checks.
						if ((depth > reader.Depth) && gr.Closed)
							return;
						C1RtfDocument.RtfTest(depth <= reader.Depth);
						break;
					default:
						RtfInnerDocument.RtfFormat(reader);
						break;
				}
			}
		}
		/// <summary>
		/// Write section.
		/// </summary>
		/// <param name="writer"></param>
		internal override void Write(RtfWriter writer)
		{
			// The inner document writes the document-level fet word, while nested sections open
			// with sect; both then reset section formatting with sectd.
			bool inner = this is RtfInnerDocument;
			if (inner && _facingPages)
				writer.WriteName("facingp");
			if (inner)
				writer.WriteNumber("fet", 0);
			else
			{
				writer.WriteName("sect");
				writer.WriteSpace();
			}
			writer.WriteName("sectd");
			writer.WriteSpace();
			// Auto is the default break and writes no word; the other three each have their own
			// control word.
			if (_break != RtfSectionBreakEnum.Auto)
			{
				switch (_break)
				{
					case RtfSectionBreakEnum.Odd:
						writer.WriteName("sbkodd");
						break;
					case RtfSectionBreakEnum.Even:
						writer.WriteName("sbkeven");
						break;
					case RtfSectionBreakEnum.None:
						writer.WriteName("sbknone");
						break;
				}
			}
			// Per-section page size and margins are only written for nested sections; the inner
			// document writes paperw, margl and the like at document level before calling this.
			if (!inner)
			{
				writer.WriteNumber("pgwsxn", this.PageSize.Width);
				writer.WriteNumber("pghsxn", this.PageSize.Height);
				writer.WriteNumber("marglsxn", this.LeftMargin);
				writer.WriteNumber("margrsxn", this.RightMargin);
				writer.WriteNumber("margtsxn", this.TopMargin);
				writer.WriteNumber("margbsxn", this.BottomMargin);
			}
			WriteBorder(writer, "pgbrdrt");
			WriteBorder(writer, "pgbrdrl");
			WriteBorder(writer, "pgbrdrb");
			WriteBorder(writer, "pgbrdrr");
			SizeF pageSize = PageSize;
			// Landscape is taken from the page shape alone: a page wider than it is tall gets
			// lndscpsxn.
			bool landScape = (pageSize.Width > PageSize.Height);
			bool containsHF = (_header.Content.Count > 0) || (_footer.Content.Count > 0) || _titlePage || _facingPages;
			// The inner document writes the page property block only when it has columns,
			// landscape or a header or footer; nested sections always write it.
			if (!inner || (_columns.Count > 0) || landScape || containsHF)
			{
				// write page properties.
				if (landScape)
					writer.WriteName("lndscpsxn");
				if (_titlePage)
					writer.WriteName("titlepg");
				writer.WriteNumber("linex", 0);
				// With columns, the column collection writes its own layout and the header, footer
				// and spacing words are left out.
				if (_columns.Count > 0)
					_columns.Write(writer);
				else
				{
					if (containsHF)
					{
						writer.WriteNumber("headery", _headerY);
						writer.WriteNumber("footery", _footerY);
						writer.WriteNumber("colsx", _colsX);
					}
					writer.WriteName("endnhere");
					writer.WriteNumber("sectlinegrid", 360);
				}
				writer.WriteName("sectdefaultcl");
				writer.WriteNumber("sectrsid", _sectionId);
				writer.WriteName("sftnbj");
			}
			// write  document.
			if (inner && containsHF)
			{
				// With facing pages the header and footer are the right pages'.
				_header.Name = _facingPages ? "headerr" : "header";
				_footer.Name = _facingPages ? "footerr" : "footer";
				foreach (RtfHeaderFooter hf in new RtfHeaderFooter[] { _header, _footer,
					_titlePage ? _headerFirst : null, _titlePage ? _footerFirst : null,
					_facingPages ? _headerLeft : null, _facingPages ? _footerLeft : null })
				{
					// An empty first-page or left-page one is written too: it blanks those pages.
					if (hf != null && (hf.Content.Count > 0 || (hf != _header && hf != _footer)))
						hf.Write(writer);
				}
			}
			_content.Write(writer);
		}
		/// <summary>
		/// Read section documnt from XML reader.
		/// </summary>
		/// <param name="reader"></param>
		internal override void Read(XmlReader reader)
		{
		}
		/// <summary>
		/// Write Sesction to XML writer.
		/// </summary>
		/// <param name="writer"></param>
		internal override void Write(XmlWriter writer)
		{
			const string wordMLnamespace = "http://schemas.microsoft.com/office/word/2003/wordml";
			writer.WriteStartElement("wx", "sect", wordMLnamespace);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Test content is empty.
		/// </summary>
		public override bool IsEmpty
		{
			get	{	return false;	}
		}
		/// <summary>
		/// Reset to default format properties.
		/// </summary>
		internal override void Reset()
		{
			// Reset creates new header, footer, column and content objects; everything added
			// before is dropped and the defaults below apply again.
			base.Reset();
			_header = new RtfHeader(this);
			_footer = new RtfFooter(this);
			_headerFirst = new RtfHeader(this, "headerf");
			_footerFirst = new RtfFooter(this, "footerf");
			_headerLeft = new RtfHeader(this, "headerl");
			_footerLeft = new RtfFooter(this, "footerl");
			_titlePage = _facingPages = false;
			_columns = new RtfColumnCollection(this);
			_content = new RtfInnerContent(this);
			_pageSize = RtfPageSize.A4;
			// Default margins are in points, the same unit the reader stores: 85.05 points is 1701
			// twips, and 56.7 points is 1134 twips.
			_marginLeft = 85.05f;	//	left hand margin, measured from edge of page to text
			_marginRight = 42.55f;	// right hand margin
			_marginTop = 56.7f;	//	top margin
			_marginBottom = 56.7f;	//	bottom margin
			// Header and footer distances default to 35.45 points, which is 709 twips.
			_headerY = 35.45f;					// 上余白
			_footerY = 35.45f;					// 下余白
			_colsX = 35.4f;
			_scale = 100;
		}
		/// <summary>
		/// This method is called before documenet writes.
		/// </summary>
		internal override void BeforeWrite(C1RtfDocument document)
		{
			base.BeforeWrite(document);
			if (_header != null)
				_header.BeforeWrite(document);
			// BeforeWrite runs in document order: headers, then body, then footers, then columns.
			if (_headerFirst != null)
				_headerFirst.BeforeWrite(document);
			if (_headerLeft != null)
				_headerLeft.BeforeWrite(document);
			_content.BeforeWrite(document);
			if (_footer != null)
				_footer.BeforeWrite(document);
			if (_footerFirst != null)
				_footerFirst.BeforeWrite(document);
			if (_footerLeft != null)
				_footerLeft.BeforeWrite(document);
			_columns.BeforeWrite(document);
		}
	}

	internal class RtfInnerDocument : RtfSection
	{
		private const string GeneratorName = "VelteNor RTF 1.0";

		private RtfInfo _info;
		private string _generator;
		private RtfFontCollection _fonts;
		private RtfColorCollection _colors;
		private RtfStyleCollection _styles;
		private int _stiMax;
		private bool _lockedDef;
		private ArrayList _tableIds;
		private int _rootId;
		// Application defines.
		internal RtfBookmarkCollection _bookmarks;
		private int _langId;
		private int _codePage;
		private System.Globalization.CultureInfo _culture;
		private int _pageIndex;
		private C1RtfDocument _document;

		internal RtfInnerDocument(C1RtfDocument document)
		{
			_document = document;
		}
		/// <summary>
		/// Get or set current page index.
		/// </summary>
		public int CurrentPageIndex
		{
			get	{	return _pageIndex;	}
			set	{	_pageIndex = value;	}
		}
		/// <summary>
		/// Get the document version; only version 1 is supported.
		/// </summary>
		public int Version
		{
			// Only version 1 is accepted; larger values throw, while smaller ones are ignored and
			// the getter still returns 1.
			get	{	return 1;	}
			set
			{
				if (value > 1)
					throw new ArgumentOutOfRangeException("Not support version.");
			}
		}
		/// <summary>
		/// Get or set code page.
		/// </summary>
		public int CodePage
		{
			get	{	return _codePage;	}
			set	{	_codePage = value;	}
		}
		/// <summary>
		/// Get the table of fonts.
		/// </summary>
		internal RtfFontCollection Fonts
		{
			get	{	return _fonts;	}
		}
		/// <summary>
		/// Get the table of colors.
		/// </summary>
		internal RtfColorCollection Colors
		{
			get	{	return _colors;	}
		}
		/// <summary>
		/// Get the table of styles.
		/// </summary>
		internal RtfStyleCollection Styles
		{
			get	{	return _styles;	}
		}
		/// <summary>
		/// Get the table of bookmarks.
		/// </summary>
		internal RtfBookmarkCollection Bookmarks
		{
			get	{	return _bookmarks;	}
		}
		/// <summary>
		/// Get the information.
		/// </summary>
		internal RtfInfo Info
		{
			get	{	return _info;	}
		}
		/// <summary>
		/// Get or set the document generator.
		/// </summary>
		internal string Generator
		{
			get	{	return _generator;	}
			set	{	_generator = value;	}
		}
		/// <summary>
		/// Get or set the culture.
		/// </summary>
		internal System.Globalization.CultureInfo Culture
		{
			get
			{
				if (_culture == null)
					return System.Globalization.CultureInfo.CurrentUICulture;
				return _culture;
			}
			set	{	_culture = value;	}
		}
		/// <summary>
		/// Get or set the app tables identifier.
		/// </summary>
		internal int[] TableIds
		{
			// Returns a copy, so changing the array does not change the stored ids; setting it
			// clears the list first, and null leaves it empty.
			get	{	return (int[])_tableIds.ToArray(typeof(int));	}
			set
			{
				_tableIds.Clear();
				if (value != null)
					_tableIds.AddRange(value);
			}
		}
		/// <summary>
		/// Get or set the maximum number of the defined styles.
		/// </summary>
		internal int StiMax
		{
			get	{	return _stiMax;	}
			set	{	_stiMax = value;	}
		}
		/// <summary>
		/// Set True if uses the lock definition defaults (by application).
		/// </summary>
		internal bool LockedDefines
		{
			get	{	return _lockedDef;	}
			set	{	_lockedDef = value;	}
		}
		/// <summary>
		/// Add object.
		/// </summary>
		/// <param name="obj"></param>
		public override void Add(RtfObject obj)
		{
			// The page index goes up only when a page break is pending, before the base class adds
			// the break and clears the flag.
			if (Document.NewPage)
				_pageIndex++;
			base.Add(obj);
		}
		/// <summary>
		/// Read document attributes.
		/// </summary>
		/// <param name="reader"></param>
		/// <returns>true if success.</returns>
		internal override bool ReadAttribute(RtfReader reader)
		{
			// Section-level words are tried first; only words the section rejects are checked as
			// document-level words here.
			if (base.ReadAttribute(reader))
				return true;
			switch (reader.ElementType)
			{
				case RtfElementType.NameAttribute:
					RtfNameElement na = (RtfNameElement)reader.Element;
					switch (reader.Name)
					{
						case "ansi":
							break;
						case "fonttbl":
							_fonts = new RtfFontCollection(this);
							_fonts.Read(reader);
							break;
						case "colortbl":
							_colors = new RtfColorCollection(this);
							_colors.Read(reader);
							break;
						case "stylesheet":
							_styles = new RtfStyleCollection(this);
							_styles.Read(reader);
							break;
						case "listtable":
							RtfListTable lt = new RtfListTable(this);
							lt.Read(reader);
							break;
						case "latentstyles":
							// Reading goes on until a word that is neither a latent style setting
							// nor a space, and that element is not processed again afterwards.
							while (reader.Read())
							{
								if (reader.Name == "latentstyles")
									continue;
								if (reader.Name == "lsdstimax")
									_stiMax = ((RtfNumberElement)reader.Element).Number;
								else if (reader.Name == "lsdlockeddef")
									_lockedDef = (((RtfNumberElement)reader.Element).Number == 0 ? false : true);
								else if (!reader.IsSpace)
									break;
							}
							break;
						case "rsidtbl":
							// Each rsid in the table is added to the list in the order read;
							// duplicates are kept.
							while (reader.Read())
							{
								if (reader.Name == "rsidtbl")
									continue;
								if (reader.Name == "rsid")
									_tableIds.Add(((RtfNumberElement)reader.Element).Number);
								else if (!reader.IsSpace)
									break;
							}
							break;
						case "info":
							_info = new RtfInfo(this);
							_info.Read(reader);
							break;
						case "generator":
							// The generator group must hold a text element followed by one more
							// element; RtfTest checks that both reads succeed.
							C1RtfDocument.RtfTest(reader.Read());
							_generator = reader.Value;
							C1RtfDocument.RtfTest(reader.Read());
							break;
						default:
							return false;
					}
					break;
				case RtfElementType.NumberAttribute:
					RtfNumberElement nu = (RtfNumberElement)reader.Element;
					switch (reader.Name)
					{
						case "rtf":
						case "uc":
						case "deff":
						case "deflangfe":
							break;
						case "ansicpg":
							_codePage = nu.Number;
							break;
						case "deflang":
							_langId = nu.Number;
							// A zero or negative language id leaves the culture unset, so the
							// culture getter falls back to the current UI culture.
							if (_langId > 0)
								_culture = new System.Globalization.CultureInfo(_langId);
							break;
						case "rsidroot":
							_rootId = nu.Number;
							break;
						default:
							return false;
					}
					break;
			}
			return true;
		}
		/// <summary>
		/// Write documnet.
		/// </summary>
		/// <param name="writer"></param>
		internal override void Write(RtfWriter writer)
		{
			writer.WriteStartGroup();
			writer.WriteNumber("rtf", 1);
			writer.WriteName("ansi");
			// The code page written comes from the current culture, not from the value read with
			// ansicpg.
			writer.WriteNumber("ansicpg", System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
			writer.WriteNumber("deff", 0);
			// write font table.
			_fonts.Write(writer);
			_colors.Write(writer);
			// write style sheet.
			_styles.Write(writer);
			// write latent styles.
			if (_stiMax > 0)
			{
				writer.WriteStartSpecificGroup();
				writer.WriteName("latentstyles");
				writer.WriteNumber("lsdstimax", _stiMax);
				writer.WriteNumber("lsdlockeddef", _lockedDef ? 1 : 0);
				writer.WriteEndGroup();
			}
			// write rsid table.
			if (_tableIds.Count > 0)
			{
				writer.WriteStartSpecificGroup();
				writer.WriteName("rsidtbl");
				writer.WriteSpace();
				foreach (int id in _tableIds)
					writer.WriteNumber("rsid", id);
				writer.WriteEndGroup();
			}
			// write generator.
			writer.WriteStartSpecificGroup();
			writer.WriteName("generator");
			writer.WriteText(_generator);
			writer.WriteSemicolon();
			writer.WriteEndGroup();
			// write info properties.
			_info.Write(writer);
			// write page and margine.
			writer.WriteNumber("paperw", PageSize.Width);
			writer.WriteNumber("paperh", PageSize.Height);
			writer.WriteNumber("margl", LeftMargin);	//	left hand margin, measured from edge of page to text
			writer.WriteNumber("margr", RightMargin);	// right hand margin
			writer.WriteNumber("margt", TopMargin);	//	top margin
			writer.WriteNumber("margb", BottomMargin);	//	bottom margin
			writer.WriteSpace();
			base.Write(writer);
			writer.WriteEndGroup();
		}

		internal override void Read(XmlReader reader)
		{
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						// Every XML node and attribute is traced only; no content is built from
						// the XML.
						XmlFormat(reader);
						while (reader.MoveToNextAttribute())
							XmlFormat(reader);
						break;
					default:
						XmlFormat(reader);
						break;
				}
			}
		}

		internal override void Write(XmlWriter writer)
		{
			string nl = System.Environment.NewLine;
			// The processing instruction makes Word open the file as a Word document rather than
			// as plain XML.
			writer.WriteStartDocument(true);
			writer.WriteWhitespace(nl);
			writer.WriteProcessingInstruction("mso-application", "progid=\"Word.Document\"");
			writer.WriteWhitespace(nl);
			const string wordMLnamespace = "http://schemas.microsoft.com/office/word/2003/wordml";
			writer.WriteStartElement("w", "wordDocument", wordMLnamespace);
			const string xmlnsNamespace = "http://www.w3.org/2000/xmlns/";
			const string wordMLauxHintnamespace = "http://schemas.microsoft.com/office/word/2003/auxHint";
			writer.WriteAttributeString("xmlns", "w", xmlnsNamespace, "http://schemas.microsoft.com/office/word/2003/wordml");
			writer.WriteAttributeString("xmlns", "v", xmlnsNamespace, "urn:schemas-microsoft-com:vml");
			writer.WriteAttributeString("xmlns", "w10", xmlnsNamespace, "urn:schemas-microsoft-com:office:word");
			writer.WriteAttributeString("xmlns", "s1", xmlnsNamespace, "http://schemas.microsoft.com/schemaLibrary/2003/core");
			writer.WriteAttributeString("xmlns", "aml", xmlnsNamespace, "http://schemas.microsoft.com/aml/2001/core");
			writer.WriteAttributeString("xmlns", "wx", xmlnsNamespace, wordMLauxHintnamespace);
			writer.WriteAttributeString("xmlns", "o", xmlnsNamespace, "urn:schemas-microsoft-com:office:office");
			writer.WriteAttributeString("xmlns", "dt", xmlnsNamespace, "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882");
			writer.WriteAttributeString("w", "macrosPresent", wordMLnamespace, "no");
			writer.WriteAttributeString("w", "embeddedObjPresent", wordMLnamespace, "no");
			writer.WriteAttributeString("w", "ocxPresent", wordMLnamespace, "no");
			writer.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
			// write info properties.
			_info.Write(writer);
			// write font table.
			_fonts.Write(writer);
			writer.WriteStartElement("w", "body", wordMLnamespace);
			writer.WriteStartElement("wx", "sect", wordMLauxHintnamespace);
			// write  document.
			base.Write(writer);
			// The four end calls close sectPr, the sect element, body and wordDocument, in that
			// order.
			writer.WriteStartElement("w", "sectPr", wordMLnamespace);
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndDocument();
		}
		/// <summary>
		/// Removes all objects from document.
		/// </summary>
		public override void Clear()
		{
			// Clear also resets the document tables and defaults, not just the content.
			base.Clear();
			Reset();
		}
		/// <summary>
		/// Get document object.
		/// </summary>
		internal override C1RtfDocument Document
		{
			get	{	return _document;	}
		}

		public void Read(BinaryReader br)
		{
		}
		/// <summary>
		/// Reset to default formats.
		/// </summary>
		internal override void Reset()
		{
			base.Reset();
			_tableIds = new ArrayList();
			_info = new RtfInfo(this);
			_generator = RtfInnerDocument.GeneratorName;
			_fonts = new RtfFontCollection(this);
			_colors = new RtfColorCollection(this);
			_styles = new RtfStyleCollection(this);
			_bookmarks = new RtfBookmarkCollection();
			_langId = 1033;		// English
			_pageIndex = 1;
		}
		/// <summary>
		/// This method is called before RTF writes.
		/// </summary>
		internal override void BeforeWrite(C1RtfDocument document)
		{
			base.BeforeWrite(document);
			// A document with no fonts gets a default font before writing so the font table is
			// never empty.
			if (_fonts.Count == 0)
			{
				Font font = new Font("Times New Roman", 12f, FontStyle.Regular);
				document.SetFont(font);
			}
		}
		// Trace
		internal static void RtfFormat(RtfReader reader)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < reader.Depth; i++)
				sb.Append("-- ");
			sb.Append(reader.ElementType.ToString());
			sb.Append('|').Append(reader.Name);
			sb.Append('|').Append(reader.Value);
			Trace.WriteLine(sb.ToString());
		}

		internal static void XmlFormat(XmlReader reader)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < reader.Depth; i++)
				sb.Append("-- ");
			sb.Append(reader.NodeType.ToString());
			sb.Append('|').Append(reader.Name);
			sb.Append('|').Append(reader.Prefix).Append('|');
			string ns = reader.NamespaceURI;
			// The common WordML namespace is left out of the trace to keep lines short; other
			// namespaces are printed.
			if (!ns.Equals(@"http://schemas.microsoft.com/office/word/2003/wordml"))
				sb.Append(ns);
			sb.Append('|').Append(reader.Value);
			Trace.WriteLine(sb.ToString());
		}
	}

	internal class RtfListTable : RtfCollection
	{	// future use
		internal RtfListTable(RtfInnerDocument owner)	:
			base(owner)
		{
		}
		internal override void Read(RtfReader reader)
		{
			// The list table is read only to skip it: elements are consumed until the group that
			// opened it closes.
			int depth = reader.Depth;
			while (reader.Read())
			{
				if ((reader.ElementType == RtfElementType.OrdinaryGroup) ||
					(reader.ElementType == RtfElementType.SpecificGroup))
				{
					RtfGroupElement gr = (RtfGroupElement)reader.Element;
					if ((depth > reader.Depth) && (gr.Closed))
						return;
				}
			}
		}
		internal override void Write(RtfWriter writer)
		{
		}
		internal override void Read(XmlReader reader)
		{
		}
		internal override void Write(XmlWriter writer)
		{
		}
		public IRtfList this[int index]
		{
			get	{	return (IRtfList)base[index];	}
			set	{	base[index] = (RtfObject)value;	}
		}
		/// <summary>
		/// Cloning is not supported for this collection and returns null.
		/// </summary>
		internal override RtfCollection Clone(RtfObject owner)
		{
			return null;
		}

		internal override bool OnValidate(RtfObject value)
		{
			if (!(value is IRtfList))
				throw new ArgumentException("Collection for only RtfFont objects.");
			return base.OnValidate(value);
		}

	}

	internal class RtfListTemplate : RtfCollection, IRtfList
	{
		private int _lsid;
		private int _tplc;
		private byte[] _rgistd;
		private bool _simpleList;

		internal RtfListTemplate(RtfListTable owner)	:
			base(owner)
		{
		}
		public int Id
		{
			get	{	return _lsid;	}
		}
		internal override void Read(RtfReader reader)
		{
		}
		internal override void Write(RtfWriter writer)
		{
			writer.WriteStartGroup();
			writer.WriteName("list");
			writer.WriteNumber("listtemplateid", _lsid);
			writer.WriteName("listhybrid");
			if (!_simpleList)
				writer.WriteNumber("???", _tplc);
			foreach (RtfListLevel level in this)
				level.Write(writer);
			writer.WriteEndGroup();
		}
		internal override void Read(XmlReader reader)
		{
		}
		internal override void Write(XmlWriter writer)
		{
		}
		public RtfListLevel this[int index]
		{
			get	{	return (RtfListLevel)base[index];	}
			set	{	base[index] = value;	}
		}
		internal override RtfCollection Clone(RtfObject owner)
		{
			return null;
		}
		internal override bool OnValidate(RtfObject value)
		{
			if (!(value is RtfListLevel))
				throw new ArgumentException("Collection for only RtfFont objects.");
			return base.OnValidate(value);
		}

		internal override void Reset()
		{
			base.Reset();
			_rgistd = new byte[18];
			_simpleList = true;
			_lsid = _tplc = 0;
		}
	}

	internal class RtfListLevel : RtfObject
	{
		private int _startAt;
		private byte _nfc;
		private byte _jc;
		private bool _legal;
		private bool _noRestart;
		private bool _prev;
		private bool _prevSpace;
		private bool _word6;
		private byte[] _rgbxchNums;
		private byte _ixchFollow;
		private byte[] _chpx;
		private byte[] _papx;
		private char[] _xst;
		private short _istd;

		internal RtfListLevel(RtfListTemplate owner)	:
			base(owner)
		{
		}
		internal override void Read(RtfReader reader)
		{
		}
		internal override void Write(RtfWriter writer)
		{
			writer.WriteStartGroup();
			writer.WriteName("listlevel");
			writer.WriteNumber("levelnfc", _nfc);
			writer.WriteNumber("levelnfcn", 0);
			writer.WriteNumber("leveljc", _jc);
			writer.WriteNumber("leveljcn", 0);
			writer.WriteNumber("levelfollow", _ixchFollow);
			writer.WriteNumber("levelstartat", _startAt);
			writer.WriteNumber("levelspace", 360);
			writer.WriteNumber("levelindent", 0);
			writer.WriteStartGroup();
			writer.WriteNumber("leveltext", 0);
			writer.WriteNumber("leveltemplateid", 68747279);
			writer.WriteText("\x0002\0");
			writer.WriteSemicolon();
			writer.WriteEndGroup();
			writer.WriteStartGroup();
			writer.WriteName("levelnumbers");
			writer.WriteText("\x0001");
			writer.WriteSemicolon();
			writer.WriteEndGroup();
			writer.WriteNumber("fi", -360);
			writer.WriteNumber("li", 720);
			writer.WriteName("jclisttab");
			writer.WriteNumber("tx", 720);
			writer.WriteNumber("lin", 720);
			writer.WriteEndGroup();
			if (_legal && _noRestart && _prev && _prevSpace && _word6)
				writer.WriteNumber("???", _istd);
		}
		internal override void Read(XmlReader reader)
		{
		}
		internal override void Write(XmlWriter writer)
		{
			const string wordMLnamespace = "http://schemas.microsoft.com/office/word/2003/wordml";
			writer.WriteStartElement("aml", "annotation", wordMLnamespace);
			writer.WriteEndElement();
		}

		internal override void Reset()
		{
			base.Reset();
			_startAt = 0;
			_nfc = 0;
			_jc = 0;
			_legal = false;
			_noRestart = false;
			_prev = false;
			_prevSpace = false;
			_word6 = false;
			_rgbxchNums = new byte[9];
			_ixchFollow = 0;
			_chpx = new byte[0];
			_papx = new byte[0];
			_xst = new char[0];
			_istd = 0;
		}
	}
    internal class RtfListOverrideTable : RtfCollection, IRtfList
    {	// Future.
        private int _lsid;		// listid
        private int _clfolvl;

        internal RtfListOverrideTable(RtfListTable owner)
            :
            base(owner)
        {
		}
        public int Id
        {
            get { return _lsid; }
        }
        internal override void Read(RtfReader reader)
        {
        }
        internal override void Write(RtfWriter writer)
        {
            writer.WriteStartSpecificGroup();
            writer.WriteName("listoverridetable");
            writer.WriteNumber("???", _lsid);
            writer.WriteNumber("???", _clfolvl);
            foreach (RtfListOverride lo in this)
                lo.Write(writer);
            writer.WriteEndGroup();
        }
        internal override void Read(XmlReader reader)
        {
        }
        internal override void Write(XmlWriter writer)
        {
        }
        public RtfListOverride this[int index]
        {
            get { return (RtfListOverride)base[index]; }
            set { base[index] = value; }
        }
        internal override RtfCollection Clone(RtfObject owner)
        {
            return null;
        }
        internal override bool OnValidate(RtfObject value)
        {
            if (!(value is RtfListOverride))
                throw new ArgumentException("Collection for only RtfFont objects.");
            return base.OnValidate(value);
        }
        internal override void Reset()
        {
            base.Reset();
            _lsid = _clfolvl = 0;
        }
    }
}
