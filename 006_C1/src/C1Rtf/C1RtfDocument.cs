using System;
using System.Collections;
using System.Xml;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using C1.C1Rtf.Object;
using C1.C1Rtf.Canvas;

namespace C1.C1Rtf
{
	/// <summary>
	/// Represents information about RTF document.
	/// </summary>
	internal class C1RtfDocument : IRtfContent
	{
		#region [Public schema]
		/// <summary>
		/// Version of Word Xml schema, used to display RTF files when saved to XML.
		/// </summary>
		internal const string XmlNameSpace = "http://schemas.microsoft.com/office/word/2003/wordml";
		/// <summary>
		/// Additional namespace for bookmarks, used when saving RTF files to XML.
		/// </summary>
		internal const string XmlXNameSpace = "http://schemas.microsoft.com/office/word/2003/auxHint";
		#endregion

		#region [Constants]
		/// <summary>
		/// Name of default font that used specified by default.
		/// </summary>
		internal const string DefaultFontName = "Times New Roman";
		/// <summary>
		/// A number used for finding the bezier control points from the
		/// points in the circle for a given number of sections. Note, this
		/// number is calculated only for 90 degrees.
		/// </summary>
		private const double QT_PATH_KAPPA = 0.5522847498;
		#endregion

		#region [Fields]
		/// <summary>
		/// Gets or sets a user defined callback that allows you to parse the metafile records.
		/// </summary>
		internal MetafileCallback _customCallback;
		private string _hyperlink;
		private RtfInnerDocument _mainSection;
		private RtfAlignmentEnum _alignment;
		private RtfDrawingCanvas _canvas;
		private RtfSection _section;
		private Pen _pen;
		private Font _font;
		private SolidBrush _brush;
		private FillMode _fillMode;
		private bool _fullWrite;
		private bool _fullRead;
		private bool _newLine;
		private bool _newPage;
		private bool _newColumn;
		private bool _newDocument;
		private bool _sectionChanged;
		private bool _fitShapesToText;
		private bool _landscape;
		private float _xFactor;
		private float _yFactor;
		private RtfShape _shape;
		private RtfPathShape _pathShape;
		private float _indentLeft;
		private float _indentRight;
		private Color _foreColor;
		private Color _backColor;
		private static C1RtfDocument _defaultDocument;
		private static string _breakChars = " -\t\n\r";
		#endregion

		#region [C1RtfDocument]
		/// <summary>
		/// Initializes a new instance of the <see cref="C1RtfDocument"/> class.
		/// </summary>
		public C1RtfDocument()
		{
			// The order below matters. Sections need this document, and the canvas needs the
			// current section. Black and White are registered first, so they hold color indexes 0
			// and 1.
			_customCallback = null;
			_fitShapesToText = true;
			_xFactor = _yFactor = 1.0f;
			_fullRead = _fullWrite = true;
			_newDocument = _newPage = true;
			CurrentReset();
			_section = _mainSection = new RtfInnerDocument(this);
			_canvas = CreateCanvas();
			// These calls give black index 0 and white index 1 in the color table.
			GetColorIndex(Color.Black);
			GetColorIndex(Color.White);
			SetBrush(new SolidBrush(Color.Black));
			SetPen(new Pen(Color.Black, 1.0f));
			SetFont(new Font(DefaultFontName, 12, FontStyle.Regular, GraphicsUnit.Point));
		}
		#endregion

		#region [Properties]
		/// <summary>
		/// Gets or sets the size of the page.
		/// </summary>
		/// <value>
		/// Value of the <see cref="SizeF"/> type that contains page size.
		/// </value>
		public SizeF PageSize
		{
			get { return _section.PageSize; }
			// Changes smaller than half a unit on both sides only adjust the current section.
			// Larger changes start a new section that copies the current margins. If the main
			// section is still empty, it is reused instead.
			set
			{
				if (_section.PageSize != value)
				{
					if (System.Math.Abs(_section.PageSize.Width - value.Width) < 0.5f
						&& System.Math.Abs(_section.PageSize.Height - value.Height) < 0.5f)
						_section.PageSize = value;
					else
					{
						RtfSection section = _mainSection.Count > 0 ? new RtfSection(_mainSection) : _mainSection;

						section.PageSize = value;

						section.LeftMargin = _section.LeftMargin;
						section.TopMargin = _section.TopMargin;
						section.RightMargin = _section.RightMargin;
						section.BottomMargin = _section.BottomMargin;

						// Add also makes the new section current and resets the new-page flags.
						if (!object.ReferenceEquals(section, _mainSection)) Add(section);
					}
				}
			}
		}
		/// <summary>
		/// Gets or sets property that is responsible for document orientation.
		/// </summary>
		/// <value>
		/// value of the <see cref="Boolean"/> type that show
		/// how document will be rotated: <b>True</b> for <b>Landscape</b> orientation,
		/// otherwise - <b>False</b> for <b>Portrait</b>.
		/// </value>
		public bool Landscape
		{
			get { return _landscape; }
			set
			{
				// Width and height are swapped only when the current shape disagrees with the
				// requested orientation. Setting the same value twice therefore changes nothing.
				if ((value && _section.PageSize.Height > _section.PageSize.Width)
					|| (!value && _section.PageSize.Height < _section.PageSize.Width))
				{
					_section.PageSize = new SizeF(_section.PageSize.Height, _section.PageSize.Width);
				}

				_landscape = value;
			}
		}
		/// <summary>
		/// Gets the current page index. Used when reading documents.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Int32"/> type that contains the current page index.
		/// </value>
		public int CurrentPageIndex
		{
			get { return _mainSection.CurrentPageIndex; }
		}
		/// <summary>
		/// Gets or sets property that is used for defining the RTF version. 
		/// </summary>
		/// <value>
		/// Value of the <see cref="int"/> type that shows current RTF version.
		/// </value>
		public int Version
		{
			get { return _mainSection.Version; }
			set { _mainSection.Version = value; }
		}
		/// <summary>
		/// Gets the output document information.
		/// </summary>
		/// <value>
		/// Value of the <see cref="IC1RtfInfo"/> type that contains information about the document.
		/// </value>
		public IC1RtfInfo Info
		{
			get { return _mainSection.Info; }
		}
		/// <summary>
		/// Gets or sets the href to which the created RTF document links.
		/// </summary>
		/// <value>
		/// Value of the <see cref="String"/> type that contains the link target, or an empty string.
		/// </value>
		public string Hyperlink
		{
			// A null value is returned as an empty string, so shapes always receive a non-null
			// link.
			get { return _hyperlink != null ? _hyperlink : ""; }
			set { _hyperlink = value; }
		}
		/// <summary>
		/// Gets or sets the name of the application that created an RTF document.
		/// </summary>
		/// <value>
		/// Value of the <see cref="String"/> type that contains the application name.
		/// </value>
		public string Creator
		{
			get { return _mainSection.Generator; }
			set { _mainSection.Generator = value; }
		}
		/// <summary>
		/// Gets or sets a property that is responsible for settting the size of shape depending on the size of text.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Boolean"/> type that shows whether to fit size of shape to text or not.
		/// </value>
		public bool FitShapesToText
		{
			get { return _fitShapesToText; }
			set { _fitShapesToText = value; }
		}
		/// <summary>
		/// Get or sets the indentation of the left-of-right paragraphs. Should be set before calling DrawString.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Single"/> type that contains indentation size.
		/// </value>
		public float LeftIndent
		{
			get { return _indentLeft; }
			set { _indentLeft = value; }
		}
		/// <summary>
		/// Get or sets the indentation of the right-of-right paragraphs. Should be set before calling DrawString.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Single"/> type that contains indentation size.
		/// </value>
		public float RightIndent
		{
			get { return _indentRight; }
			set { _indentRight = value; }
		}
		/// <summary>
		/// Gets or sets the left margin of RTF document.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Single"/> type that contains the left margin.
		/// </value>
		public float LeftMargin
		{
			get { return _section.LeftMargin; }
			set { _section.LeftMargin = value; }
		}
		/// <summary>
		/// Gets or sets the right margin of RTF document.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Single"/> type that contains the right margin.
		/// </value>
		public float RightMargin
		{
			get { return _section.RightMargin; }
			set { _section.RightMargin = value; }
		}
		/// <summary>
		/// Gets or sets the top margin of RTF document.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Single"/> type that contains the top margin.
		/// </value>
		public float TopMargin
		{
			get { return _section.TopMargin; }
			set { _section.TopMargin = value; }
		}
		/// <summary>
		/// Gets or sets the bottom margin of RTF document.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Single"/> type that contains the bottom margin.
		/// </value>
		public float BottomMargin
		{
			get { return _section.BottomMargin; }
			set { _section.BottomMargin = value; }
		}
		/// <summary>
		/// Gets the rectangle that represents the dimensions of RTF document.
		/// </summary>
		/// <value>
		/// Value of the <see cref="RectangleF"/> type that contains a bounding rectangle.
		/// </value>
		public RectangleF ClientRectangle
		{
			get { return _section.ClientRectangle; }
		}
		/// <summary>
		/// Gets the content of an RTF document.
		/// </summary>
		/// <value>
		/// Value of the <see cref="RtfObject"/> type that contains an RTF content.
		/// </value>
		public RtfObject Current
		{
			get { return _mainSection.Current; }
		}
		/// <summary>
		/// Gets the number of the objects in the RTF content.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Int32"/> type that contains the content size.
		/// </value>
		public int Count
		{
			get { return _mainSection.Count; }
		}
        #endregion

		#region [Internal properties]
		/// <summary>
		/// Gets the main section of an RTF document.
		/// </summary>
		/// <value>
		/// Value of the <see cref="RtfInnerDocument"/> type that contains the main section of document.
		/// </value>
		internal RtfInnerDocument MainSection
		{
			get { return _mainSection; }
		}
		/// <summary>
		/// Gets the current <b>Pen</b> that used when drawing.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Pen"/> type that contains the description of pen.
		/// </value>
		internal Pen CurrentPen
		{
			get { return _pen; }
		}
		/// <summary>
		/// Gets the current <b>Brush</b> that used when drawing.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Brush"/> type that contains the description of brush.
		/// </value>
		internal Brush CurrentBrush
		{
			get { return _brush; }
		}
		/// <summary>
		/// Gets the current <b>Font</b> that used when drawing strings.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Font"/> type that contains the description of font.
		/// </value>
		internal Font CurrentFont
		{
			get { return _font; }
		}
		/// <summary>
		/// Gets the current shape created inthe document.
		/// </summary>
		/// <value>
		/// Value of the <see cref="RtfShape"/> type that contains the shape.
		/// </value>
		internal RtfShape CurrentShape
		{
			get { return _shape; }
		}
		/// <summary>
		/// Gets the current canvas created inthe document.
		/// </summary>
		/// <value>
		/// Value of the <see cref="RtfDrawingCanvas"/> type that contains the canvas.
		/// </value>
		internal RtfDrawingCanvas CurrentCanvas
		{
			get { return _canvas; }
		}
		/// <summary>
		/// Gets information about the culture used by the current document.
		/// </summary>
		/// <value>
		/// Value of the <see cref="CultureInfo"/> type that contains information about the culture used.
		/// </value>
		internal CultureInfo CurrentCulture
		{
			get { return _mainSection.Culture; }
			set { _mainSection.Culture = value; }
		}
		/// <summary>
		/// Gets or sets a default paragraph's alignment in RTF document.
		/// </summary>
		/// <value>
		/// Value of the <see cref="RtfAlignmentEnum"/> type that contains the 
		/// description of the paragraph's alignment.
		/// </value>
		internal RtfAlignmentEnum CurrentAlignment
		{
			get { return _alignment; }
			set { _alignment = value; }
		}
		/// <summary>
		/// Multiplier scaling along the X axis. Only for using when metafiles reading.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Single"/> type that contains the multiplier used
		/// while information reading from EMF-file.
		/// </value>
		internal float XFactor
		{
			get { return _xFactor; }
			set { _xFactor = value; }
		}
		/// <summary>
		/// Multiplier scaling along the Y axis. Only for using when metafiles reading.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Single"/> type that contains the multiplier used
		/// while information reading from EMF-file.
		/// </value>
		internal float YFactor
		{
			get { return _yFactor; }
			set { _yFactor = value; }
		}
		/// <summary>
		/// Property, that provides reading metafiles as text information.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Boolean"/> type that show whether the metafiles
		/// will be read as text information or not.
		/// </value>
		internal bool IsFullRead
		{
			get { return _fullRead; }
			set { _fullRead = value; }
		}
		/// <summary>
		/// Property, that provides writing metafiles as text information.
		/// </summary>
		/// <value>
		/// Value of the <see cref="Boolean"/> type that show whether the metafiles
		/// will be writen as text information or not.
		/// </value>
		internal bool IsFullWrite
		{
			get { return _fullWrite; }
			set { _fullWrite = value; }
		}
		/// <summary>
		/// Property, that define ForeColor of RtfString object by default.
		/// </summary>
		/// <value>
		/// Value of <see cref="Color"/> type that contains foreground color of RTF string.
		/// </value>
		internal Color DefaultForeColor
		{
			get { return _foreColor; }
			set { _foreColor = value; }
		}
		/// <summary>
		/// Property, that define BackColor of RtfString object by default.
		/// </summary>
		/// <value>
		/// Value of <see cref="Color"/> type that contains backgroung color of RTF string.
		/// </value>
		internal Color DefaultBackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}
		/// <summary>
		/// Property, that change the layout settings while creating new instance of RtfSection.
		/// </summary>
		/// <value>
		/// Value of <see cref="RtfSection"/> type that contains RTF section.
		/// </value>
		internal RtfSection CurrentSection
		{
			get { return _section; }
			set { _section = value; }
		}
		/// <summary>
		/// Property that responsible for changes of the layout status.
		/// </summary>
		/// <value>
		/// Value of <see cref="Boolean"/> type that show whether the layout changes or not.
		/// </value>
		internal bool SectionChanged
		{
			get { return _sectionChanged; }
			set { _sectionChanged = value; }
		}
		/// <summary>
		/// Property that responsible for defining new page in an RTF document.
		/// </summary>
		/// <value>
		/// Value of <see cref="Boolean"/> type that show whether the new page will be created or not.
		/// </value>
		internal bool NewPage
		{
			get { return _newPage; }
			set { _newPage = value; }
		}
		/// <summary>
		/// Property that responsible for defining new line in an RTF document.
		/// </summary>
		/// <value>
		/// Value of <see cref="Boolean"/> type that show whether the new line will be created or not.
		/// </value>
		internal bool NewLine
		{
			get { return _newLine; }
			set { _newLine = value; }
		}
		/// <summary>
		/// Property that responsible for defining new column in an RTF document.
		/// </summary>
		/// <value>
		/// Value of <see cref="Boolean"/> type that show whether the new column will be created or not.
		/// </value>
		internal bool NewColumn
		{
			get { return _newColumn; }
			set { _newColumn = value; }
		}
        #endregion

		#region [DefaultRtfDocument]
		/// <summary>
		/// Gets a shared instance of <see cref="C1RtfDocument"/> class.
		/// </summary>
		/// <value>
		/// Value of the <see cref="C1RtfDocument"/> type that indicates the default document.
		/// </value>
		internal static C1RtfDocument DefaultDocument
		{
			get
			{
				// The shared instance is created lazily, with no locking.
				if (_defaultDocument == null)
				{
					_defaultDocument = new C1RtfDocument();
				}

				return _defaultDocument;
			}
		}
        #endregion

		#region [Public functions]
		/// <summary>
		/// Occurs before the output of each page of document.
		/// </summary>
		public event RtfPageAddedHandler RtfPageAdded;
		/// <summary>
		/// Raises the <see cref="RtfPageAdded"/> event.
		/// </summary>
		/// <param name="e">An <see cref="RtfPageAddedArgs"/> that contains the event data.</param>
		internal virtual void OnRtfPageAdded(RtfPageAddedArgs e)
		{
			if (RtfPageAdded != null)
				RtfPageAdded(this, e);
		}
		/// <summary>
		/// Parses RTF text from specified string.
		/// </summary>
		/// <param name="text">Text that parses into RTF format.</param>
		public void ParseRtfText(String text)
		{
			// The text is converted to bytes as ASCII. Characters outside ASCII become '?', so the
			// input must already be escaped RTF.
			byte[] data = System.Text.Encoding.ASCII.GetBytes(text);
			using (MemoryStream stream = new System.IO.MemoryStream(data, false))
			{
				RtfReader reader = new RtfReader(this, stream);
				if (reader != null) _mainSection.Read(reader);
			}
		}
		/// <summary>
		/// Returns a string representation of an RTF document.
		/// </summary>
		/// <returns>
		/// A <see cref="String"/> representing text of the RTF document.
		/// </returns>
		public String ToRtfText()
		{
			BeforeWrite();
			return _mainSection.ToString();
		}
		/// <summary>
		/// Loads information from an RTF-file.
		/// </summary>
		/// <param name="fileName">Name of RTF-file.</param>
		public void Load(string fileName)
		{
			FileInfo fi = new FileInfo(fileName);
			// The format is chosen only by the file extension, ignoring case. Any extension other
			// than .docx or .xml is read as RTF.
			switch (fi.Extension.ToLower())
			{
				case ".docx":
					LoadFromOpenXml(fileName);
					break;
				case ".xml":
					using (System.IO.FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						LoadFromXml(stream);
					break;
				default:
					using (System.IO.FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						LoadFromRtf(stream);
					break;
			}
		}
		/// <summary>
		/// Loads the document from an open XML - document (*.docx).
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		public void LoadFromOpenXml(string fileName)
		{
			// Each load clears the existing content first, so loading replaces the document rather
			// than appending to it.
			_mainSection.Clear();
			OpenXmlReader reader = new OpenXmlReader(this);
			reader.Load(fileName);
		}
		/// <summary>
		/// Loads the document from a Word2003 XML - document (*.xml).
		/// </summary>
		/// <param name="stream">Stream for reading XML-file.</param>
		public void LoadFromXml(System.IO.Stream stream)
		{
			_mainSection.Clear();
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(stream);
			// The null resolver stops external entities and DTDs from being fetched while reading.
			reader.XmlResolver = null;
			if (reader != null)
				_mainSection.Read(reader);
		}
		/// <summary>
		/// Loads the document from an RTF - document (*.rtf).
		/// </summary>
		/// <param name="stream">Stream for reading RTF-file.</param>
		public void LoadFromRtf(System.IO.Stream stream)
		{
			_mainSection.Clear();
			RtfReader reader = new RtfReader(this, stream);
			if (reader != null)
				_mainSection.Read(reader);
		}
		/// <summary>
		/// Saves information to an RTF-file.
		/// </summary>
		/// <param name="fileName">Name of RTF-file.</param>
		public void Save(string fileName)
		{
			FileInfo fi = new FileInfo(fileName);
			switch (fi.Extension.ToLower())
			{
				case ".docx":
					SaveToOpenXml(fileName);
					break;
				case ".xml":
					using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
						SaveToXml(stream);
					break;
				default:
					using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
						SaveToRtf(stream, true);
					break;
			}
		}
		/// <summary>
		/// Saves current document to open XML - document (*.docx).
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		public void SaveToOpenXml(string fileName)
		{
			BeforeWrite();
			OpenXmlWriter writer = new OpenXmlWriter(this);
			writer.Save(fileName);
		}
		/// <summary>
		/// Saves current document to Word2003 XML - document (*.xml).
		/// </summary>
		/// <param name="stream">Stream for writing XML-file.</param>
		public void SaveToXml(System.IO.Stream stream)
		{
			BeforeWrite();
			System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(stream, System.Text.Encoding.UTF8);
			if (writer != null)
			{
				try
				{
					_mainSection.Write(writer);
				}
				finally
				{
					// Closing the XML writer also closes the stream that was passed in.
					writer.Flush();
					writer.Close();
				}
			}
		}
		/// <summary>
		/// Saves current document to RTF - document (*.rtf).
		/// </summary>
		/// <param name="stream">Stream for writing RTF-file.</param>
		public void SaveToRtf(System.IO.Stream stream)
		{
			SaveToRtf(stream, false);
		}
		/// <summary>
		/// With closable false, the caller's stream is left open. Save passes true for the file
		/// stream it owns.
		/// </summary>
		internal void SaveToRtf(System.IO.Stream stream, bool closable)
		{
			BeforeWrite();
			using (RtfWriter writer = new RtfWriter(this, stream, closable))
			{
				_mainSection.Write(writer);
			}
		}
		private void BeforeWrite()
		{
			// The drawing canvas is added to the content once, on the first write after shapes
			// were drawn, unless it already stands in a content (a section's or a cell's); until
			// then its owner is the section it was made for.
			if (_canvas.Shapes.Count > 0 && !(_canvas.Owner is RtfContent))
				Add(_canvas);
			_mainSection.BeforeWrite(this);
		}
        /// <summary>
        /// Deletes all the contents of the RTF file. 
        /// </summary>
        public void Clear()
		{
			_mainSection.Clear();
		}
		/// <summary>
		/// Gets enumerator.
		/// </summary>
		/// <returns>
		/// A <see cref="IEnumerator"/> that represents enumerator.
		/// </returns>
		public IEnumerator GetEnumerator()
		{
			return _mainSection.GetEnumerator();
		}
		/// <summary>
		/// Mixing of two RTF-documents.
		/// </summary>
		/// <param name="other">Document that will be the part of another one.</param>
		public void Merging(C1RtfDocument other)
		{
			Merging(other, null);
		}
		/// <summary>
		/// Mixing of two RTF-documents.
		/// </summary>
		/// <param name="other">Document that will be the part of another one.</param>
		/// <param name="content">Content of a part document.</param>
		public void Merging(C1RtfDocument other, IRtfContent content)
		{
			// Fonts and colors of the other document are registered through SetFont and
			// GetColorIndex, so duplicates map to existing entries. Styles are appended unless
			// one with the same number is already there (a stylesheet holds each number once).
			foreach (RtfFont font in other.MainSection.Fonts)
				SetFont(font.Font);
			foreach (RtfColor color in other.MainSection.Colors)
				GetColorIndex(color.Color);
			foreach (RtfStyle style in other.MainSection.Styles)
				if (_mainSection.Styles[style.Prefix + style.Id] == null)
					_mainSection.Styles.Add(style);
			foreach (RtfObject obj in other.MainSection.Content)
			{
				if (content != null) content.Add(obj);
				else Add(obj);
			}
		}
		/// <summary>
		/// Adds RtfObject to document.
		/// </summary>
		/// <param name="obj">A <see cref="RtfObject"/> contants specified object.</param>
		public void Add(C1.C1Rtf.Object.RtfObject obj)
		{
			// Adding a section makes it current. A section with a break counts as a new page and
			// raises RtfPageAdded. Any pending page request is consumed.
			if (obj is RtfSection)
			{
				_section = (RtfSection)obj;
				_mainSection.Add(_section);

				if (_section.SectionBreak != RtfSectionBreakEnum.None)
				{
					_mainSection.CurrentPageIndex++;
					OnRtfPageAdded(new RtfPageAddedArgs(_section.Content));
				}

				_sectionChanged = false;
				_newPage = false;

				return;
			}

			// The first page of a new document only raises the event. Later pages either append
			// the changed section or end the current section with a page break.
			if (_newPage)
			{
				if (_newDocument)
				{
					_sectionChanged = false;
					_newDocument = false;
					_newPage = false;

					OnRtfPageAdded(new RtfPageAddedArgs(_section.Content));
				}
				else if (_newPage)
				{
					_newPage = false;

					// A changed section is appended only after the first page. Otherwise the
					// settings change falls back to a plain page break.
					if (CurrentPageIndex > 0 && _sectionChanged)
						_mainSection.Add(_section);
					else
					{
						C1.C1Rtf.Object.RtfObject item = null;

						// Trailing bookmarks are skipped, so the check below sees the last real
						// item.
						for (int i = _section.Count; i > 0; i--)
						{
							item = _section.Content[i - 1];
							if (!(item is RtfBookmark)) break;
						}

						// An empty paragraph is inserted after a table or canvas before the page
						// break, so the break does not follow one of these directly.
						if (item is RtfTable || item is RtfDrawingCanvas)
							_section.Add(new RtfParagraph());

						_section.Add(new C1.C1Rtf.Object.RtfPageBreak());
					}
					OnRtfPageAdded(new RtfPageAddedArgs(_section.Content));
					_sectionChanged = false;
				}

				// The page index advances on every consumed page request, including the first page
				// of the document.
				_mainSection.CurrentPageIndex++;
			}

			_section.Add(obj);
		}
		/// <summary>
		/// Adds the paragraph to an RTF document.
		/// </summary>
		/// <param name="text">The text of paragraph.</param>
		public void AddParagraph(String text)
		{
			AddParagraph(text, _font, _brush, RtfAlignmentEnum.Left);
		}
		/// <summary>
		/// Adds the paragraph to an RTF document.
		/// </summary>
		/// <param name="text">The text of paragraph.</param>
		/// <param name="font">The font for contained string.</param>
		public void AddParagraph(String text, Font font)
		{
			AddParagraph(text, font, _brush, RtfAlignmentEnum.Left);
		}
		/// <summary>
		/// Adds the paragraph to an RTF document.
		/// </summary>
		/// <param name="text">The text of paragraph.</param>
		/// <param name="font">The font for contained string.</param>
		/// <param name="brush">The brush for contained string. Used to determine the Foreground of the string's.</param>
		public void AddParagraph(String text, Font font, Brush brush)
		{
			AddParagraph(text, font, brush, RtfAlignmentEnum.Left);
		}
		/// <summary>
		/// Adds the paragraph to an RTF document.
		/// </summary>
		/// <param name="text">The text of paragraph.</param>
		/// <param name="font">The font for contained string.</param>
		/// <param name="brush">The brush for contained string. Used to determine the Foreground of the string's.</param>
		/// <param name="align">The alignment.</param>
		public void AddParagraph(String text, Font font, Brush brush, RtfAlignmentEnum align)
		{
			// Null or empty text adds nothing and does not change the current font or brush.
			if (text == null || text.Length == 0) return;

			SetFont(font);
			SetBrush(brush);

			RtfParagraph par = GetParagraph(text);
			par.Alignment = align;

			Add(par);
		}
		/// <summary>
		/// Adds the picture to document.
		/// </summary>
		/// <param name="image">An <see cref="Image"/> to draw.</param>
		public void AddPicture(Image image)
		{
			AddPicture(image, RtfAlignmentEnum.Left);
		}
		/// <summary>
		/// Adds the picture to document.
		/// </summary>
		/// <param name="image">An <see cref="Image"/> to draw.</param>
		/// <param name="align">The alignment.</param>
		public void AddPicture(Image image, RtfAlignmentEnum align)
		{
			RtfPicture pic = new RtfPicture(_section, image);
			pic.Alignment = align;
			Add(pic);
		}
		/// <summary>
		/// Write the bookmark start and end codes.
		/// </summary>
		/// <param name="name">The bookmark name.</param>
		public void AddBookmark(string name)
		{
			AddBookmarkStart(name);
			AddBookmarkEnd(name);
		}
		/// <summary>
		/// Write the bookmark start code.
		/// </summary>
		/// <param name="name">The bookmark name.</param>
		public void AddBookmarkStart(string name)
		{
			Add(new RtfBookmarkStart(name));
		}
		/// <summary>
		/// Write the bookmark end code.
		/// </summary>
		/// <param name="name">The bookmark name.</param>
		public void AddBookmarkEnd(string name)
		{
			Add(new RtfBookmarkEnd(name));
		}
		/// <summary>
		/// Starts a link.
		/// </summary>
		/// <param name="target">The target, </param>
		public void AddLink(string target)
		{
			AddLink(target, (IRtfContent)null);
		}
		/// <summary>
		/// Starts a link in given content.
		/// </summary>
		/// <param name="target">The target, </param>
		/// <param name="content">The content.</param>
		public void AddLink(string target, IRtfContent content)
		{
			RtfHyperlink hl = new RtfHyperlink(target);

			if (content == null) Add(hl);
			else content.Add(hl);
		}
		/// <summary>
		/// Starts a link to specified shape.
		/// </summary>
		/// <param name="target">The target, </param>
		/// <param name="shape">The shape.</param>
		public void AddLink(string target, RtfShape shape)
		{
			shape.Hyperlink = target;
		}
		/// <summary>
		/// Apply to the shape a clockwise rotation around its center by specified angle.
		/// </summary>
		/// <param name="rotation">Clockwise angle in degrees.</param>
		public void ShapeRotation(float rotation)
		{
			// These three methods require a current shape from an earlier draw call.
			if (_shape == null) throw new ArgumentNullException("Not shape selected.");

			float ang = (float)(rotation * System.Math.PI / 180);
			// The angle is converted to radians and then scaled by 187746.8. For example, 90
			// degrees gives about 294,910.
			_shape.Rotation = 187746.8f * ang;
		}
		/// <summary>
		/// Sets the fill opacity of shape.
		/// </summary>
		/// <param name="opacity">Fill opacity in percents.</param>
		public void ShapeFillOpacity(int opacity)
		{
			if (_shape == null) throw new ArgumentNullException("Not shape selected.");
			// Integer arithmetic is used, so the result is truncated. For example, 50 gives 32768
			// and 100 gives 65536.
			_shape.FillOpacity = 65536 * opacity / 100;
		}
		/// <summary>
		/// Sets the hyperlink against the shape.
		/// </summary>
		/// <param name="source">The source of <b>Pen</b>, <b>Brush</b> or <b>Font</b> structurs output.</param>
		public void ShapeHyperlink(string source)
		{
			if (_shape == null) throw new ArgumentNullException("Not shape selected.");
			_shape.Hyperlink = source;
		}
		#endregion

		#region [Internal functions]
		internal void BeginPath(Pen pen, Brush brush)
		{
			SetPen(pen);
			SetBrush(brush);
			// Draw calls made between BeginPath and EndPath add to this path shape and do not
			// create separate shapes.
			_pathShape = new RtfPathShape(_canvas);
		}
		internal void EndPath(bool closed)
		{
			// EndPath makes the finished path the current shape, so later fill or image calls can
			// target it.
			_pathShape.ApplyPath(closed);
			_shape = _pathShape;
			_pathShape = null;
		}
		internal void FillStroke(bool close, bool fill, bool stroke)
		{
			FillStroke(close, fill, stroke, _fillMode);
		}
		//not nessesary for shapes
		internal void FillStroke(bool close, bool fill, bool stroke, FillMode mode)
		{
		}
		internal void SetFillMode(FillMode mode)
		{
			_fillMode = mode;
		}
		#endregion

		#region [Shape drawing methods]
		/// <summary>
		///	Draws a line connecting two points specified by the coordinate pairs.
		/// </summary>
		/// <param name="pen">The <see cref="Pen"/> description used for drawing.</param>
		/// <param name="pt1">The <see cref="PointF"/> that represents the first point.</param>
		/// <param name="pt2">The <see cref="PointF"/> that represents the second point.</param>
		public void DrawLine(Pen pen, PointF pt1, PointF pt2)
		{
			DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt2.Y);
		}
		/// <summary>
		///	Draws a line connecting two points specified by the coordinate pairs.
		/// </summary>
		/// <param name="pen">The <see cref="Pen"/> description used for drawing.</param>
		/// <param name="x1">The X coordinate the first point.</param>
		/// <param name="y1">The Y coordinate the first point.</param>
		/// <param name="x2">The X coordinate the second point.</param>
		/// <param name="y2">The Y coordinate the second point.</param>
		public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			// A null or transparent pen draws nothing and leaves the current pen unchanged.
			if (pen == null || pen.Color.Equals(Color.Transparent)) return;
			SetPen(pen);

			RtfShape shape;
			// While a path is open, the line is appended to the path instead of creating a shape.
			// The path then takes this pen's width and color.
			if (_pathShape != null)
			{
				_pathShape.AddPolyLine(x1, y1);
				_pathShape.AddPolyLine(x2, y2);
				shape = _pathShape;
			}
			else shape = _shape = _canvas.GetLine(x1, y1, x2, y2);

			// Pen width is scaled by 9525 and rounded. For example, a 2 unit pen gives 19050.
			shape.LineWidth = (int)System.Math.Round(9525 * pen.Width);
			shape.Hyperlink = Hyperlink;
			shape.LineColor = pen.Color;
		}
		/// <summary>
		/// Draws a series of <paramref name="points"/> connected by lines. 
		/// </summary>
		/// <param name="pen">The <see cref="Pen"/> description used for drawing.</param>
		/// <param name="points">The <see cref="PointF"/> structures represent the points to connect.</param>
		public void DrawPolyline(Pen pen, PointF[] points)
		{
			if (pen == null || pen.Color.Equals(Color.Transparent)) return;
			SetPen(pen);

			RtfShape shape;
			if (_pathShape != null)
			{
				for (int i = 0; i < points.Length; i++)
					_pathShape.AddPolyLine(points[i].X, points[i].Y);
				shape = _pathShape;
			}
			else shape = _shape = _canvas.GetPolyline(points);

			shape.LineWidth = (int)System.Math.Round(9525 * pen.Width);
			shape.Hyperlink = Hyperlink;
			shape.LineColor = pen.Color;
		}
		/// <summary>
		/// Draws a polygon defined by an array of <paramref name="points"/>.
		/// The figure is closed automatically.
		/// </summary>
		/// <param name="pen">The <see cref="Pen"/> description used for drawing.</param>
		/// <param name="points">The <see cref="PointF"/> structures represent the points to connect.</param>
		public void DrawPolygon(Pen pen, PointF[] points)
		{
			if (pen == null || pen.Color.Equals(Color.Transparent)) return;
			SetPen(pen);

			RtfShape shape;
			if (_pathShape != null)
			{
				for (int i = 0; i < points.Length; i++)
					_pathShape.AddPolyLine(points[i].X, points[i].Y);
				shape = _pathShape;
			}
			else
			{
				shape = _shape = _canvas.GetPolygon(points);
				shape.IsLine = true;
			}

			shape.LineWidth = (int)System.Math.Round(9525 * pen.Width);
			shape.Hyperlink = Hyperlink;
			shape.LineColor = pen.Color;
		}
		/// <summary>
		/// Fills a polygon.
		/// </summary>
		/// <param name="brush">The <see cref="Brush"/> description used for drawing.</param>
		/// <param name="points">The <see cref="PointF"/> structures represent the points to connect.</param>
		public void FillPolygon(Brush brush, PointF[] points)
		{
			SolidBrush sb = brush as SolidBrush;
			// Only solid, non-transparent brushes fill. Other brush types are ignored.
			if (sb == null || sb.Color.Equals(Color.Transparent)) return;

			SetBrush(brush);

			RtfShape shape;
			if (_pathShape != null)
			{
				for (int i = 0; i < points.Length; i++)
					_pathShape.AddPolyLine(points[i].X, points[i].Y);
				shape = _pathShape;
			}
			else if (_shape is RtfPathShape && ((RtfPathShape)_shape).Contains(points))
				shape = _shape;
			else
			{
				shape = _shape = _canvas.GetPolygon(points);
				shape.IsLine = false;
			}
			shape.FillColor = sb.Color;
			shape.IsFilled = true;
		}
		/// <summary>
		/// Draws a cubic Bezier curves. The start, control, and end points are described by array of
		/// <paramref name="points"/> structures. The first curve is drawn from the first point to the fourth point.
		/// The second curve is drawn from the fourth point to the seventh point, and so on.
		/// The number of points in the array should be 3n+1, where n is the number of curves to be drawn.
		/// </summary>
		/// <param name="pen">The <see cref="Pen"/> description used for drawing.</param>
		/// <param name="points">The <see cref="PointF"/> structures represent the points to connect.</param>
		public void DrawBeziers(Pen pen, PointF[] points)
		{
			// The point count must be 3n+1 with n at least 1, for example 4, 7 or 10. This check
			// runs before the pen check, so a bad count throws even with a transparent pen.
			if (points.Length < 4 || points.Length % 3 != 1)
				throw new InvalidOperationException("DrawBeziers requires a vector with 3n+1 points (n>=1).");

			if (pen == null || pen.Color.Equals(Color.Transparent)) return;
			SetPen(pen);

			RtfShape shape;
			if (_pathShape != null)
			{
				for (int i = 0; i < points.Length; i++)
					_pathShape.AddPolyCurve(points[i].X, points[i].Y);
				shape = _pathShape;
			}
			else
				shape = _shape = _canvas.GetCurve(points);

			shape.LineWidth = (int)System.Math.Round(9525 * pen.Width);
			shape.Hyperlink = Hyperlink;
			shape.LineColor = pen.Color;
			shape.IsLine = true;
			FillStroke(false, false, true);
		}
		/// <summary>
		/// Fills a cubic Bezier curve. The start, control, and end points are described by array of
		/// <paramref name="points"/> structures. The first curve is drawn from the first point to the fourth point.
		/// The second curve is drawn from the fourth point to the seventh point, and so on.
		/// The number of points in the array should be 3n+1, where n is the number of curves to be drawn.
		/// Also <paramref name="points"/> must does not have gaps, ie
		/// last point and first point have to be same.
		/// </summary>
		/// <param name="brush">The <see cref="Brush"/> description used for drawing.</param>
		/// <param name="points">The <see cref="PointF"/> structures represent the points to connect.</param>
		public void FillBeziers(Brush brush, PointF[] points)
		{
			if (points.Length < 4 || points.Length % 3 != 1)
				throw new InvalidOperationException("DrawBeziers requires a vector with 3n+1 points (n>=1).");
			// Open Bezier outlines are ignored silently. A fill needs the first and last points to
			// be equal.
			if (points[0].X != points[points.Length - 1].X || points[0].Y != points[points.Length - 1].Y) return;

			SolidBrush sb = brush as SolidBrush;
			if (sb == null || sb.Color.Equals(Color.Transparent)) return;

			SetBrush(brush);

			RtfShape shape;
			if (_pathShape != null)
			{
				for (int i = 0; i < points.Length; i++)
					_pathShape.AddPolyCurve(points[i].X, points[i].Y);
				shape = _pathShape;
			}
			else if (_shape is RtfPathShape && ((RtfPathShape)_shape).Contains(points))
				shape = _shape;
			else
			{
				shape = _shape = _canvas.GetCurve(points);
				shape.IsLine = false;
			}

			shape.FillColor = sb.Color;
			shape.IsFilled = true;
		}
		/// <summary>
		/// Draws a rectangle specified by a coordinate pair, a width, and a height.
		/// </summary>
		/// <param name="pen">The <see cref="Pen"/> description used for drawing.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangle to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangle to draw.</param>
		/// <param name="width">The width of the rectangle to draw.</param>
		/// <param name="height">The height of the rectangle to draw.</param>
		public void DrawRectangle(Pen pen, float x, float y, float width, float height)
		{
			DrawRectangle(pen, new RectangleF(x, y, width, height));
		}
		/// <summary>
		/// Draws a rectangle specified by a coordinate pair, a width, and a height.
		/// </summary>
		/// <param name="pen">The <see cref="Pen"/> description used for drawing.</param>
		/// <param name="rc">The <see cref="RectangleF"/> structure that represents the rectangle to fill.</param>
		public void DrawRectangle(Pen pen, RectangleF rc)
		{
			if (pen == null || pen.Color.Equals(Color.Transparent)) return;
			SetPen(pen);

			_shape = _canvas.GetRectangle(rc);

			_shape.LineWidth = (int)System.Math.Round(9525 * pen.Width);
			_shape.Hyperlink = Hyperlink;
			_shape.LineColor = pen.Color;
			_shape.IsLine = true;
		}
		/// <summary>
		/// Fills the interior a rectangle specified by a coordinate pair, a width, and a height.
		/// </summary>
		/// <param name="brush">The <see cref="Brush"/> description used for drawing.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="width">The width of the rectangle to fill.</param>
		/// <param name="height">The height of the rectangle to fill.</param>
		public void FillRectangle(Brush brush, float x, float y, float width, float height)
		{
			FillRectangle(brush, new RectangleF(x, y, width, height));
		}
		/// <summary>
		/// Fills the interior a rectangle specified by a coordinate pair, a width, and a height.
		/// </summary>
		/// <param name="brush">The <see cref="Brush"/> description used for drawing.</param>
		/// <param name="rc">The <see cref="RectangleF"/> structure that represents the rectangle to fill.</param>
		public void FillRectangle(Brush brush, RectangleF rc)
		{
			SolidBrush sb = brush as SolidBrush;
			if (sb == null || sb.Color.Equals(Color.Transparent)) return;
			SetBrush(sb);

			// A rectangle fill that encloses the last path shape colors that path and creates no
			// new rectangle.
			if (_shape is RtfPathShape && rc.Contains(_shape.Rectangle))
				_shape.FillColor = sb.Color;
			else
			{
				_shape = _canvas.GetRectangle(rc);
				_shape.IsLine = false;
			}

			_shape.FillColor = sb.Color;
			_shape.IsFilled = true;
		}
		/// <summary>
		/// Draws a rectangle specified by a coordinate pair, a width, and a height.
		/// </summary>
		/// <param name="pen">The <see cref="Pen"/> description used for drawing.</param>
		/// <param name="rc">The <see cref="RectangleF"/> structure that represents the rectangle to fill.</param>
		/// <param name="corners"></param>
		public void DrawRectangle(Pen pen, RectangleF rc, SizeF corners)
		{
			if (pen == null || pen.Color.Equals(Color.Transparent)) return;
			SetPen(pen);

			// The corner radius is 10 times the sum of the corner sizes. For example, 4x6 gives
			// 100.
			float radius = 10f * (corners.Width + corners.Height);
			_shape = _canvas.GetRoundRectangle(rc, radius);

			_shape.LineWidth = (int)System.Math.Round(9525 * pen.Width);
			_shape.Hyperlink = Hyperlink;
			_shape.LineColor = pen.Color;
			_shape.IsLine = true;
		}
		/// <summary>
		/// Fills the interior a rectangle specified by a coordinate pair, a width, and a height.
		/// </summary>
		/// <param name="brush">The <see cref="Brush"/> description used for drawing.</param>
		/// <param name="rc">The <see cref="RectangleF"/> structure that represents the rectangle to fill.</param>
		/// <param name="corners"></param>
		public void FillRectangle(Brush brush, RectangleF rc, SizeF corners)
		{
			SolidBrush sb = brush as SolidBrush;
			if (sb == null || sb.Color.Equals(Color.Transparent)) return;
			SetBrush(brush);

			float radius = 10f * (corners.Width + corners.Height);
			_shape = _canvas.GetRoundRectangle(rc, radius);

			_shape.FillColor = sb.Color;
			_shape.IsFilled = true;
			_shape.IsLine = false;
		}
		/// <summary>
		/// Draws an ellipse specified by a coordinate pair, a width, and a height.
		/// </summary>
		/// <param name="pen">The <see cref="Pen"/> description used for drawing.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangle to draw.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangle to draw.</param>
		/// <param name="width">The width of the ellipse to draw.</param>
		/// <param name="height">The height of the ellipse to draw.</param>
		public void DrawEllipse(Pen pen, float x, float y, float width, float height)
		{
			DrawEllipse(pen, new RectangleF(x, y, width, height));
		}
		/// <summary>
		/// Draws an ellipse specified by a coordinate pair, a width, and a height.
		/// </summary>
		/// <param name="pen">The <see cref="Pen"/> description used for drawing.</param>
		/// <param name="rc">The <see cref="RectangleF"/> structure that represents the rectangle to fill.</param>
		public void DrawEllipse(Pen pen, RectangleF rc)
		{
			if (pen == null || pen.Color.Equals(Color.Transparent)) return;
			SetPen(pen);

			_shape = _canvas.GetEllipse(rc);

			_shape.LineWidth = (int)System.Math.Round(9525 * pen.Width);
			_shape.Hyperlink = Hyperlink;
			_shape.LineColor = pen.Color;
			_shape.IsLine = true;
		}
		/// <summary>
		/// Fills the interior a rectangle specified by a coordinate pair, a width, and a height.
		/// </summary>
		/// <param name="brush">The <see cref="Brush"/> description used for drawing.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="width">The width of the ellipse to fill.</param>
		/// <param name="height">The height of the ellipse to fill.</param>
		public void FillEllipse(Brush brush, float x, float y, float width, float height)
		{
			FillEllipse(brush, new RectangleF(x, y, width, height));
		}
		/// <summary>
		/// Fills the interior a rectangle specified by a coordinate pair, a width, and a height.
		/// </summary>
		/// <param name="brush">The <see cref="Brush"/> description used for drawing.</param>
		/// <param name="rc">The <see cref="RectangleF"/> structure that represents the rectangle to fill.</param>
		public void FillEllipse(Brush brush, RectangleF rc)
		{
			SolidBrush sb = brush as SolidBrush;
			if (sb == null || sb.Color.Equals(Color.Transparent)) return;
			SetBrush(brush);

			_shape = _canvas.GetEllipse(rc);

			_shape.FillColor = sb.Color;
			_shape.IsFilled = true;
			_shape.IsLine = false;
		}
		/// <summary>
		/// Draws a pie shape defined by an ellipse specified by a coordinate pair, 
		/// a width, a height, and two radial lines.
		/// </summary>
		/// <param name="pen">The <see cref="Pen"/> description used for drawing.</param>
		/// <param name="rc">The <see cref="RectangleF"/> structure that represents the boundaries of the ellipse attached to pie shape.</param>
		/// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the first side of the pie shape.</param>
		/// <param name="sweepAngle">The angle in degrees measured clockwise from the <paramref name="startAngle"/> parameter to the second side of the pie shape.</param>
		public void DrawPie(Pen pen, RectangleF rc, float startAngle, float sweepAngle)
		{
			if (pen == null || pen.Color.Equals(Color.Transparent)) return;
			SetPen(pen);

			_shape = _canvas.GetPie(rc, startAngle, sweepAngle, true);

			_shape.LineWidth = (int)System.Math.Round(9525 * pen.Width);
			_shape.Hyperlink = Hyperlink;
			_shape.LineColor = pen.Color;
			_shape.IsLine = true;
		}
		/// <summary>
		/// Fills the interior of a pie section defined by an ellipse specified by a coordinate pair, 
		/// a width, a height, and two radial lines.
		/// </summary>
		/// <param name="brush">The <see cref="Brush"/> description used for drawing.</param>
		/// <param name="rc">The <see cref="RectangleF"/> structure that represents the boundaries of the ellipse attached to pie shape.</param>
		/// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the first side of the pie shape.</param>
		/// <param name="sweepAngle">The angle in degrees measured clockwise from the <paramref name="startAngle"/> parameter to the second side of the pie shape.</param>
		public void FillPie(Brush brush, RectangleF rc, float startAngle, float sweepAngle)
		{
			SolidBrush sb = brush as SolidBrush;
			if (sb == null || sb.Color.Equals(Color.Transparent)) return;
			SetBrush(brush);

			_shape = _canvas.GetPie(rc, startAngle, sweepAngle, true);

			_shape.FillColor = sb.Color;
			_shape.IsFilled = true;
			_shape.IsLine = false;
		}
		/// <summary>
		/// Draws an arc defined by a bounding rectangle and start and sweep angles.
		/// </summary>
		/// <param name="pen">The <see cref="Pen"/> description used for drawing.</param>
		/// <param name="rc">The <see cref="RectangleF"/> structure that represents the boundaries of arc.</param>
		/// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the first side of the arc.</param>
		/// <param name="sweepAngle">The angle in degrees measured clockwise from the <paramref name="startAngle"/> parameter to the second side of the arc.</param>
		public void DrawArc(Pen pen, RectangleF rc, float startAngle, float sweepAngle)
		{
			if (pen == null || pen.Color.Equals(Color.Transparent)) return;
			SetPen(pen);

			// Inside a path, the arc is added as Bezier points and no shape properties are set
			// here.
			if (_pathShape != null)
			{
				PointF[] points = ArcToCurves(rc, startAngle, sweepAngle);
				for (int i = 0; i < points.Length; i++)
					_pathShape.AddPolyCurve(points[i].X, points[i].Y);
				return;
			}

			_shape = _canvas.GetArc(rc, startAngle, sweepAngle, true);

			_shape.LineWidth = (int)System.Math.Round(9525 * pen.Width);
			_shape.Hyperlink = Hyperlink;
			_shape.LineColor = pen.Color;
			_shape.IsLine = true;
		}
		/// <summary>
		/// Converts an arc into cubic Bezier control points in the layout that AddPolyCurve
		/// expects: one start point, then three points (two controls and an end) per segment. An
		/// empty rectangle yields no points. A sweep outside ±360 is clamped to ±360.
		/// </summary>
		private PointF[] ArcToCurves(RectangleF rc, float startAngle, float sweepAngle)
		{
			if (rc.IsEmpty) return new PointF[0];
			List<PointF> points = new List<PointF>();
			if (sweepAngle > 360f) sweepAngle = 360f;
			else if (sweepAngle < -360f) sweepAngle = -360f;

			// A full ellipse is built from four quarter curves: 1 + 4*3 = 13 points. It starts and
			// ends at the rightmost point and runs through bottom, left and top in that order.
			if (startAngle == 0 && sweepAngle == 360)
			{
				float x = rc.X;
				float y = rc.Y;
				float width = rc.Width;
				float rcx = rc.Width / 2f;
				float cpx = (float)(rcx * QT_PATH_KAPPA);
				float height = rc.Height;
				float rcy = rc.Height / 2f;
				float cpy = (float)(rcy * QT_PATH_KAPPA);

				points.Add(new PointF(x + width, y + rcy));
				points.Add(new PointF(x + width, y + rcy + cpy));

				points.Add(new PointF(x + rcx + cpx, y + height));
				points.Add(new PointF(x + rcx, y + height));
				points.Add(new PointF(x + rcx - cpx, y + height));

				points.Add(new PointF(x, y + rcy + cpy));
				points.Add(new PointF(x, y + rcy));

				points.Add(new PointF(x, y + rcy - cpy));
				points.Add(new PointF(x + rcx - cpx, y));
				points.Add(new PointF(x + rcx, y));
				points.Add(new PointF(x + rcx + cpx, y));

				points.Add(new PointF(x + width, y + rcy - cpy));
				points.Add(new PointF(x + width, y + rcy));
			}
			else
			{
				float rcx = rc.Width / 2f;
				float rcy = rc.Height / 2f;
				// The sweep is split into segments of at most 90 degrees, so that the
				// quarter-circle kappa stays usable. For example, a 200 degree sweep gives n = 3
				// segments of about 66.7 degrees each.
				int n = (int)System.Math.Ceiling(System.Math.Abs(sweepAngle) / 90f);

				// A zero sweep gives n = 0. Without this branch, the division by n below would
				// divide by zero.
				if (n == 0)
				{
					// start and end coincide, so a single point is added
					float angle = (float)(System.Math.PI * startAngle / 180);
					points.Add(new PointF(rc.X + rcx + rcx * (float)System.Math.Cos(angle), rc.Y + rcy - rcy * (float)System.Math.Sin(angle)));
					return points.ToArray();
				}

				// This is the per-segment sweep in radians, with the sign of sweepAngle kept. With
				// n = 3 and 200 degrees it is about 1.1636 rad.
				float sweep = (float)(System.Math.PI * sweepAngle / (180 * n));
				float sina, cosa, sinb, cosb;
				PointF pta, ptb;
				float kappax, kappay, t;
				float fractionLength;
				for (int i = 0; i < n; i++)
				{
					t = (float)(System.Math.PI * startAngle / 180 + i * sweep);
					// The names are swapped relative to their values: sina holds the cosine and
					// cosa holds the sine. The point formulas below use them consistently with
					// that swap. Y is subtracted, so positive angles turn counter-clockwise on a
					// y-down page.
					sina = (float)System.Math.Cos(t);
					cosa = (float)System.Math.Sin(t);
					sinb = (float)System.Math.Cos(t + sweep);
					cosb = (float)System.Math.Sin(t + sweep);

					pta = new PointF(rc.X + rcx + rcx * sina, rc.Y + rcy - rcy * cosa);
					ptb = new PointF(rc.X + rcx + rcx * sinb, rc.Y + rcy - rcy * cosb);
					kappax = -rcx * cosa;
					kappay = -rcy * sina;
					PointF ptc = new PointF(-rcx * cosb, -rcy * sinb);

					// The control arm length is scaled from the 90 degree kappa in proportion to
					// the segment sweep. At 90 degrees (pi/2 rad) the factor is exactly
					// QT_PATH_KAPPA. At 45 degrees it is half of that.
					fractionLength = (float)(QT_PATH_KAPPA * System.Math.Abs(sweep) * 2 / System.Math.PI);
					// Only the first segment adds its start point. Each later segment starts at
					// the previous ptb, so adding it again would create a duplicate point.
					if (i == 0) points.Add(pta);

					// QT_PATH_KAPPA equals cpx = rcx * 0.5522847498; cpy = rcy * 0.5522847498;
					int sign = System.Math.Sign(sweepAngle);
					points.Add(SetLength(pta, new PointF(pta.X + sign * kappax, pta.Y + sign * kappay), fractionLength));
					points.Add(SetLength(ptb, new PointF(ptb.X - sign * ptc.X, ptb.Y - sign * ptc.Y), fractionLength));
					points.Add(ptb);
				}
			}
			return points.ToArray();
		}
		/// <summary>
		/// Returns a point on the ray from pt1 toward pt2. The first step reduces the direction to
		/// unit length. The second step scales it by kappa. Coincident points give a zero length
		/// and a division by zero, which produces NaN coordinates.
		/// </summary>
		private PointF SetLength(PointF pt1, PointF pt2, float kappa)
		{
			float x = pt2.X - pt1.X;
			float y = pt2.Y - pt1.Y;
			float length = (float)System.Math.Sqrt(x * x + y * y);
			PointF pt3 = new PointF(pt1.X + x / length, pt1.Y + y / length);
			x = pt3.X - pt1.X;
			y = pt3.Y - pt1.Y;
			length = (float)System.Math.Sqrt(x * x + y * y) * kappa;
			return new PointF(pt1.X + x * length, pt1.Y + y * length);
		}
		#endregion

		#region [Text drawing methods]
		/// <summary>
		/// Splits text into line ranges. Each Point holds X = start index and Y = character count.
		/// A line may break only at characters in _breakChars. Unless NoWrap is set, each candidate
		/// line is measured against rc.Width.
		/// </summary>
		private static Point[] BreakLines(string text, Font font, RectangleF rc, StringFormat sf)
		{
			ArrayList pts = new ArrayList();
			int breakPos = -1;
			int anchor = 0, count = text.Length;
			bool suspected = false;
			bool wrap = (sf.FormatFlags & StringFormatFlags.NoWrap) == 0;
			for (int i = 0; i < count; i++)
			{
				char ch = text[i];
				if (_breakChars.IndexOf(ch) >= 0)
				{
					if (wrap)
					{
						// The measured substring includes the break character itself. The line is
						// suspected of overflowing as soon as the text up to this break is wider
						// than the rectangle.
						string ss = text.Substring(anchor, i - anchor + 1);
						SizeF sz = MeasureText(ss, font);
						suspected = sz.Width > rc.Width;
					}

					// breakPos remembers the last break that still fitted. When a later break
					// overflows, the line is cut there instead.
					if (!suspected) breakPos = i;

					if (ch == '\r' || ch == '\n')
					{
						if (suspected)
						{
							if (breakPos > -1)
							{
								pts.Add(new Point(anchor, breakPos - anchor + 1));
								anchor = breakPos + 1;
							}
						}
						pts.Add(new Point(anchor, i - anchor));
						// A CR LF pair counts as one line end, so it does not produce an extra
						// empty line.
						if (ch == '\r' && i + 1 < count && text[i + 1] == '\n') i++;
						anchor = i + 1;
						suspected = false;
						breakPos = -1;
					}
					else if (suspected)
					{
						// If not even the first break fits, the line is cut at the current break
						// anyway. A single word wider than the rectangle still forms its own line,
						// which keeps the loop moving forward.
						if (breakPos < 0) breakPos = i;
						pts.Add(new Point(anchor, breakPos - anchor + 1));
						// The loop restarts right after the cut. Text between the last fitting
						// break and the current position is rescanned as the start of the next
						// line.
						anchor = i = breakPos + 1;
						suspected = false;
						breakPos = -1;
					}
				}
			}
			// Text after the last break character becomes the final line. If it overflows, it may
			// first be split once at the last fitting break.
			if (anchor < count)
			{
				if (wrap && !suspected)
				{
					string ss = text.Substring(anchor, count - anchor);
					SizeF sz = MeasureText(ss, font);
					suspected = sz.Width > rc.Width;
				}
				if (suspected)
				{
					if (breakPos > -1)
					{
						pts.Add(new Point(anchor, breakPos - anchor + 1));
						anchor = breakPos + 1;
					}
				}
				pts.Add(new Point(anchor, count - anchor));
			}
			return (Point[])pts.ToArray(typeof(Point));
		}
		private SizeF MeasureText(string text)
		{
			return MeasureText(text, _font);
		}
		/// <summary>
		/// Measures on a 1x1 bitmap with PageUnit set to points, so the size is in points and no
		/// device context is needed. A null font gives SizeF.Empty.
		/// </summary>
		private static SizeF MeasureText(string text, Font font)
		{
			SizeF sz = SizeF.Empty;
			if (font != null)
			{
				using (Bitmap bmp = new Bitmap(1, 1))
				{
					using (Graphics gfx = Graphics.FromImage(bmp))
					{
						gfx.PageUnit = GraphicsUnit.Point;
						sz = gfx.MeasureString(text, font);
					}
				}
			}
			return sz;
		}
		/// <summary>
		/// Measures the specified string when drawn with the specified font. 
		/// </summary>
		/// <param name="text">A <see cref="String"/> object represents the text to
		/// be measured.</param>
		/// <param name="font">A <see cref="Font"/> that defines the text format
		/// of the string.</param>
		/// <param name="width">The maximum <see cref="Single"/>
		/// of the string.</param>
		/// <param name="sf">A <see cref="StringFormat"/> that defines
		/// additional formatting information for the string.</param>
		/// <returns>This method returns a <see cref="SizeF"/> structure.</returns>
		public SizeF MeasureString(string text, Font font, float width, StringFormat sf)
		{
			// A negative width means "do not wrap". The text is then measured as a single GDI+
			// string.
			if (width < 0) return MeasureText(text, font);

			FontFamily ff = font.FontFamily;
			int lineSpacing = ff.GetLineSpacing(font.Style);
			int emHeight = ff.GetEmHeight(font.Style);
			// This is the line height in the font's units, taken from the design metrics. For
			// example, a 12 pt font with line spacing 2355 and em height 2048 gives about 13.8.
			float fontLineSpacing = font.Size * lineSpacing / emHeight;
			fontLineSpacing = font.Size * font.FontFamily.GetLineSpacing(font.Style) / font.FontFamily.GetEmHeight(font.Style);
			RectangleF rc = new RectangleF(0, 0, width, int.MaxValue);

			Point[] pts = BreakLines(text, font, rc, sf);
			// Height is the number of broken lines times the line height, plus 0.5. The returned
			// width is always the requested width, not the width of the measured text.
			float height = pts.Length * fontLineSpacing + 0.5f;
			return new SizeF(width, height);
		}
		/// <summary>
		/// Measures the specified string when drawn with the specified font. 
		/// </summary>
		/// <param name="text">A <see cref="String"/> object represents the text to
		/// be measured.</param>
		/// <param name="font">A <see cref="Font"/> that defines the text format
		/// of the string.</param>
		/// <param name="width">The maximum <see cref="Single"/>
		/// of the string.</param>
		/// <returns>This method returns a <see cref="SizeF"/> structure.</returns>
		public SizeF MeasureString(string text, Font font, float width)
		{
			return MeasureString(text, font, width, StringFormat.GenericDefault);
		}
		/// <summary>
		/// Measures the specified string when drawn with the specified font. 
		/// </summary>
		/// <param name="text">A <see cref="String"/> object represents the text to
		/// be measured.</param>
		/// <param name="font">A <see cref="Font"/> that defines the text format
		/// of the string.</param>
		/// <returns>This method returns a <see cref="SizeF"/> structure.</returns>
		public SizeF MeasureString(string text, Font font)
		{
			return MeasureString(text, font, -1, StringFormat.GenericDefault);
		}
		/// <summary>
		/// Gets the <see cref="RtfParagraph"/> that contains the specified text.
		/// </summary>
		/// <param name="text">A <see cref="String"/> object represents the text to be placed into a new paragraph.</param>
		/// <returns>This method returns a <see cref="RtfParagraph"/> object.</returns>
		public RtfParagraph GetParagraph(string text)
		{
			StringFormat sf = new StringFormat();
			return GetParagraph(text, sf, 0);
		}
		/// <summary>
		/// Gets the <see cref="RtfParagraph"/> that contains the specified text.
		/// </summary>
		/// <param name="text">A <see cref="String"/> object represents the text to be placed into a new paragraph.</param>
		/// <param name="sf">A <see cref="StringFormat"/> that defines additional formatting information for the string.</param>
		/// <returns>This method returns a <see cref="RtfParagraph"/> object.</returns>
		public RtfParagraph GetParagraph(string text, StringFormat sf)
		{
			return GetParagraph(text, sf, 0);
		}
		/// <summary>
		/// Gets the <see cref="RtfParagraph"/> that contains the specified text.
		/// </summary>
		/// <param name="text">A <see cref="String"/> object represents the text to be placed into a new paragraph.</param>
		/// <param name="sf">A <see cref="StringFormat"/> that defines additional formatting information for the string.</param>
		/// <param name="expand">The inter-character spacing in twips.</param>
		/// <returns>This method returns a <see cref="RtfParagraph"/> object.</returns>
		public RtfParagraph GetParagraph(string text, StringFormat sf, float expand)
		{
			// StringFormat flags are carried over to the paragraph. Clipping is on unless NoClip
			// is set. WordWrap is on unless NoWrap is set.
			bool clipped = (sf.FormatFlags & StringFormatFlags.NoClip) == 0;
			bool wrapped = (sf.FormatFlags & StringFormatFlags.NoWrap) == 0;
			bool vertical = (sf.FormatFlags & StringFormatFlags.DirectionVertical) != 0;

			RtfParagraph para = new RtfParagraph(_section);
			para.Clipped = clipped;
			para.WordWrap = wrapped;

			// For vertical text, LineAlignment drives the paragraph alignment in place of
			// Alignment. Near leaves the alignment the paragraph was created with.
			if (vertical)
			{
				switch (sf.LineAlignment)
				{
					case StringAlignment.Center:
						para.Alignment = RtfAlignmentEnum.Center;
						break;
					case StringAlignment.Far:
						para.Alignment = RtfAlignmentEnum.Right;
						break;
				}

				para.Vertical = true;
			}
			else
			{
				switch (sf.Alignment)
				{
					case StringAlignment.Center:
						para.Alignment = RtfAlignmentEnum.Center;
						break;
					case StringAlignment.Far:
						para.Alignment = RtfAlignmentEnum.Right;
						break;
				}
			}

			// The string takes the current font and brush, so callers must call SetFont and
			// SetBrush first, as DrawString does. A brush that is not a SolidBrush leaves the
			// previous brush in place.
			RtfString str = new RtfString(text, _font);
			str.ForeColor = _brush.Color;
			str.Expand = expand;
			para.Add(str);

			return para;
		}
		/// <summary>
		/// Draws a string according to specified arguments.
		/// </summary>
		/// <param name="text">The text string to output.</param>
		/// <param name="rc">A <see cref="RectangleF"/> that represents the dimensions of a shape in which the text should be drawn.</param>
		public void DrawString(string text, RectangleF rc)
		{
			DrawString(text, _font, _brush, rc);
		}
		/// <summary>
		/// Draws a string according to specified arguments.
		/// </summary>
		/// <param name="text">The text string to output.</param>
		/// <param name="font">A <see cref="Font"/> that defines the text format of the string.</param>
		/// <param name="brush">The <see cref="Brush"/> description used for drawing.</param>
		/// <param name="rc">A <see cref="RectangleF"/> that represents the dimensions of a shape in which the text should be drawn.</param>
		public void DrawString(string text, Font font, Brush brush, RectangleF rc)
		{
			StringFormat sf = new StringFormat();
			DrawString(text, font, brush, rc, sf);
		}
		/// <summary>
		/// Draws a string according to specified arguments.
		/// </summary>
		/// <param name="text">The text string to output.</param>
		/// <param name="font">A <see cref="Font"/> that defines the text format of the string.</param>
		/// <param name="brush">The <see cref="Brush"/> description used for drawing.</param>
		/// <param name="rc">A <see cref="RectangleF"/> that represents the dimensions of a shape in which the text should be drawn.</param>
		/// <param name="sf">A <see cref="StringFormat"/> that specifies formatting attributes such as line pitch and alignment that should be applied to the .text.</param>
		public void DrawString(string text, Font font, Brush brush, RectangleF rc, StringFormat sf)
		{
			if (text == null || text.Length == 0) return;

			SetFont(font);
			SetBrush(brush);

			RtfParagraph para = GetParagraph(text, sf);
			DrawParagraph(rc, para);
		}
		/// <summary>
		/// Draws a paragraph according to specified arguments.
		/// </summary>
		/// <param name="rc">A <see cref="RectangleF"/> that represents the dimensions of a shape in which the paragraph should be drawn.</param>
		/// <param name="paragraph">A <see cref="RtfParagraph"/> that represents the text in which formatting attributes such as line pitch and alignment are applied.</param>
		public void DrawParagraph(RectangleF rc, RtfParagraph paragraph)
		{
			if (paragraph == null) return;

			AddTextShape(rc, paragraph);

			if (paragraph.Vertical)
				_shape.TextFlow = RtfTextFlowEnum.TopToBottom;

			if (!paragraph.WordWrap) _shape.IsWrapText = false;
		}
		/// <summary>
		/// Replaces the current shape with a new text box on the canvas. Inner text margins are
		/// zeroed, so the content starts at the rectangle edge.
		/// </summary>
		internal void AddTextShape(RectangleF rc, IRtfContent content)
		{
			if (content == null) return;
			_shape = _canvas.GetText(rc);
			_shape.FillColor = _brush.Color;
			_shape.ResultContent = content;
			_shape.IsLine = false;

			_shape.TextLeft = 0f;
			_shape.TextTop = 0f;
			_shape.TextRight = 0f;
			_shape.TextBottom = 0f;
		}
		#endregion

		#region [Image drawing methods]
		/// <summary>
		/// Draws an image at the specified location.
		/// </summary>
		/// <param name="image">An <see cref="Image"/> to draw.</param>
		/// <param name="rc">A <see cref="RectangleF"/> that represents the dimensions of a shape in which the image should be drawn.</param>
		public void DrawImage(Image image, RectangleF rc)
		{
			DrawImage(image, rc, RectangleF.Empty);
		}
		/// <summary>
		/// Draws an image at the specified location with respecting the clipping rectangle.
		/// </summary>
		/// <param name="image">An <see cref="Image"/> to draw.</param>
		/// <param name="rcImage">A <see cref="RectangleF"/> that represents the dimensions of a shape in which the image should be drawn.</param>
		/// <param name="rcClip">A <see cref="RectangleF"/> that represents the dimensions of a clipping bounds for shape.</param>
		public void DrawImage(Image image, RectangleF rcImage, RectangleF rcClip)
		{
			if (image == null || rcImage == RectangleF.Empty) return;

			// When the image covers the current filled shape, the image becomes the shape's fill
			// instead of a separate picture. The tolerance n is 1 plus the line width converted
			// back from the 9525 factor, and 7 times that for curved paths. For example, LineWidth
			// 19050 gives n = 3, or 21 for a curve.
			if (_shape != null && _shape.DrawingShape is FilledShape)
			{
				RectangleF rc = rcImage;
				float n = 1f + _shape.LineWidth / 9525f;
				if (_shape is RtfPathShape && ((RtfPathShape)_shape).IsCurve) n *= 7;
				rc.Inflate(n, n);
				if (rc.Contains(_shape.Rectangle))
				{
					// The inflation is undone before the reverse check. A path shape is accepted
					// on the first test alone. Any other shape must also contain the image
					// rectangle itself.
					rc.Inflate(-n, -n);
					if (_shape is RtfPathShape || _shape.Rectangle.Contains(rc))
					{
						_shape.FillImage = image;
						return;
					}
				}
			}
			_shape = _canvas.GetImage(rcImage);
			_shape.Picture = new RtfPicture(_section, image);
			_shape.Picture.Height = rcImage.Height;
			_shape.Picture.Width = rcImage.Width;
			_shape.Hyperlink = Hyperlink;
			// Crops are set only when the clip rectangle does not already enclose the image. Each
			// crop is the distance from an image edge to the intersection. For example, an image
			// at 0..100 clipped to 20..100 gets ClipLeft = 20.
			if (!rcClip.IsEmpty && rcClip != rcImage && RectangleF.Union(rcClip, rcImage) != rcClip)
			{
				RectangleF rc = RectangleF.Intersect(rcClip, rcImage);
				if (rc.Left > rcImage.Left)
					_shape.Picture.ClipLeft = rc.Left - rcImage.Left;
				if (rc.Right < rcImage.Right)
					_shape.Picture.ClipRight = rcImage.Right - rc.Right;
				if (rc.Top > rcImage.Top)
					_shape.Picture.ClipTop = rc.Top - rcImage.Top;
				if (rc.Bottom < rcImage.Bottom)
					_shape.Picture.ClipBottom = rcImage.Bottom - rc.Bottom;
			}
		}
		/// <summary>
		/// Draws the specified <see cref="Metafile"/>.
		/// </summary>
		/// <param name="image">The Windows <see cref="Metafile"/> to draw.</param>
		public void DrawMetafile(Metafile image)
		{
			float x = this.ClientRectangle.Left;
			float y = this.ClientRectangle.Top;
			SizeF imageSize = RtfPicture.GetImageSizeInPoints(image);
			float w = imageSize.Width;
			float h = imageSize.Height;

			float cw = this.ClientRectangle.Width;
			float ch = this.ClientRectangle.Height;

			// Scales the metafile down to fit the client area while keeping its aspect ratio. It
			// is never enlarged. For example, 800x400 in a 400x600 area becomes 400x200.
			if (w > cw && h > ch)
			{
				if (w / cw > h / ch)
				{
					h = cw / w * h;
					w = cw;
				}
				else
				{
					w = ch / h * w;
					h = ch;
				}
			}
			else if (w > cw)
			{
				h = cw / w * h;
				w = cw;
			}
			else if (h > ch)
			{
				w = ch / h * w;
				h = ch;
			}

			RectangleF rc = new RectangleF(x, y, w, h);
			this.DrawMetafile(image, rc, this.PageSize, imageSize);
		}
		/// <summary>
		/// Draws the specified portion of the specified <see cref="Metafile"/> at the specified location.
		/// </summary>
		/// <param name="image">The Windows <see cref="Metafile"/> to draw.</param>
		/// <param name="rc">A <see cref="RectangleF"/> that represents the dimensions of a shape in which the image should be drawn.</param>
		public void DrawMetafile(Metafile image, RectangleF rc)
		{
			DrawMetafile(image, rc, rc.Size, RtfPicture.GetImageSizeInPoints(image));
		}
		internal void DrawMetafile(Metafile image, RectangleF rc, SizeF szImage)
		{
			DrawMetafile(image, rc, rc.Size, szImage);
		}
		internal void DrawMetafile(Metafile image, RectangleF rc, SizeF sz, SizeF szImage)
		{
			if (MetafileToCanvas(image, rc, sz, szImage))
				this.Add(_canvas);
		}
		/// <summary>
		/// Replaces _canvas with a new canvas for the metafile and sets the scale factors that the
		/// converter reads. For example, a target of 200 for a 400 point image gives XFactor 0.5.
		/// This returns false with no changes for a null image or an empty rectangle.
		/// </summary>
		internal bool MetafileToCanvas(Metafile image, RectangleF rc, SizeF sz, SizeF szImage)
		{
			if (image == null || rc == RectangleF.Empty) return false;
			_canvas = CreateCanvas(rc);
			_xFactor = sz.Width / szImage.Width;
			_yFactor = sz.Height / szImage.Height;
			RtfMetafileConverter emf = new RtfMetafileConverter(this);
			emf.Render(image);
			return true;
		}
		internal RtfDrawingCanvas CreateCanvas()
		{
			return this.CreateCanvas(new RectangleF(134.45f, 98.55f, 351, 216));
		}
		/// <summary>
		/// The canvas right and bottom edges are measured from the client area origin. The group
		/// coordinates keep the absolute rectangle. Left and top start at 0.
		/// </summary>
		internal RtfDrawingCanvas CreateCanvas(RectangleF rc)
		{
			RtfDrawingCanvas canvas = new RtfDrawingCanvas(_section);
			RectangleF clientRect = this.ClientRectangle;

			canvas.Left = 0;
			canvas.Top = 0;
			canvas.Right = rc.Right - clientRect.Left;
			canvas.Bottom = rc.Bottom - clientRect.Top;
			canvas.GroupLeft = rc.Left;
			canvas.GroupTop = rc.Top;
			canvas.GroupRight = rc.Right;
			canvas.GroupBottom = rc.Bottom;

			return canvas;
		}
		#endregion

		#region [Document insertions]
		/// <summary>
		/// Signals the printer to begin the next page.
		/// </summary>
		public void PageBreak()
		{
			_newPage = true;
		}
		/// <summary>
		/// Breaks the text.
		/// </summary>
		public void LineBreak()
		{
			_newLine = true;
		}
		/// <summary>
		/// Breaks the text at the intersection of two columns.
		/// </summary>
		public void ColumnBreak()
		{
			_newColumn = true;
		}
		#endregion

		#region [Document Settings methods]
		/// <summary>
		/// Sets settings of current page.
		/// </summary>
		/// <param name="pageSize">The size of a page.</param>
		/// <param name="margins"><see cref="Margins"/> for current page.</param>
		public void SetPageSettings(SizeF pageSize, Margins margins)
		{
			// Incoming page and margin values are scaled by 0.7 before they are stored. For
			// example, a width of 850 becomes 595.
			float coef = 0.7f;
			SizeF ps = new SizeF(pageSize.Width * coef, pageSize.Height * coef);
			float l = margins.Left * coef;
			float t = margins.Top * coef; ;
			float r = margins.Right * coef;
			float b = margins.Bottom * coef;
			// A new section is created only if some value differs. It is not added here. Add
			// inserts it at the next page break, when _sectionChanged is set.
			if (ps != _section.PageSize ||
				l != _section.LeftMargin || t != _section.TopMargin ||
				r != _section.RightMargin || b != _section.BottomMargin)
			{
				_section = new RtfSection(_mainSection);
				_section.PageSize = ps;
				_section.LeftMargin = l;
				_section.TopMargin = t;
				_section.RightMargin = r;
				_section.BottomMargin = b;
				_sectionChanged = true;
			}
		}
		#endregion

		#region [Internal methods]
		internal void CurrentReset()
		{
			_alignment = RtfAlignmentEnum.Undefined;

			// Keeps the font family and size but drops bold, italic and other styles.
			if (_font != null)
				_font = new Font(_font, FontStyle.Regular);
		}
		/// <summary>
		/// Counts are summed recursively over nested content. Pages counts page breaks only. Words
		/// are runs of characters that are not white space, counted inside each string object
		/// separately. Each paragraph also adds one line.
		/// </summary>
		internal void Statistics(IRtfContent content, out int pages, out int words, out int chars, out int spaces, out int lines, out int paragraphs)
		{
			pages = words = chars = spaces = lines = paragraphs = 0;

			if (content == null) return;

			foreach (RtfObject obj in content)
			{
				if (obj is RtfPageBreak)
				{
					pages++;
				}
				else if (obj is RtfLineBreak)
				{
					lines++;
				}
				else if (obj is RtfParagraph)
				{
					paragraphs++;
					lines++;
				}
				else if (obj is RtfString)
				{
					bool space = true;
					string s = ((RtfString)obj).Text;
					foreach (char c in s)
					{
						if (char.IsWhiteSpace(c))
						{
							space = true;
							spaces++;
						}
						else
						{
							if (space)
							{
								space = false;
								words++;
							}
							chars++;
						}
					}
				}
				if (obj is IRtfContent)
				{
					int p, w, c, s, l, g;
					Statistics(obj as IRtfContent, out p, out w, out c, out s, out l, out g);
					pages += p;
					words += w;
					chars += c;
					spaces += s;
					lines += l;
					paragraphs += g;
				}
			}
		}
		internal void Statistics(out int pages, out int words, out int chars, out int spaces, out int lines, out int paragraphs)
		{
			Statistics(_mainSection, out pages, out words, out chars, out spaces, out lines, out paragraphs);
			// Page breaks separate pages, so the page count is one more than the number of breaks.
			// An empty document counts as one page.
			pages++;
		}

		internal delegate bool MetafileCallback(C1RtfDocument document,
			RtfMetafileConverter meta, EmfPlusRecordType recordType, int flags, BinaryReader br);
        #endregion

		#region [General methods]
		internal static void RtfTest(bool condition)
		{
			if (!condition)
				throw new FormatException("Incorrect format of RTF (Word RTF) file (*.rtf).");
		}
		internal static void XmlTest(bool condition)
		{
			if (!condition)
				throw new FormatException("Incorrect format of Word XML file (*.xml).");
		}
		internal static void DocxTest(bool condition)
		{
			if (!condition)
				throw new FormatException("Incorrect format of Word Open XML file (*.docx).");
		}
		internal static bool IsWhiteSpace(char ch)
		{
			return (ch == '\0' || ch == '\t' || ch == '\n' || ch == '\f' || ch == '\r' || ch == ' ');
		}
		internal static bool IsDelimiter(char ch)
		{
			return (ch == '{' || ch == '}' || ch == ' ' || ch == '\\');
		}
		internal static bool IsStringDelimiter(char ch)
		{
			return (ch == '{' || ch == '}' || ch == '\\' || ch == ';');
		}
		internal static RtfBorderStyleEnum GetBorderStyle(string style)
		{
			switch (style)
			{
				case "brdrs": return RtfBorderStyleEnum.Single;
				case "brdrdb": return RtfBorderStyleEnum.Double;
				case "brdrth": return RtfBorderStyleEnum.DoubleThick;
				case "brdrsh": return RtfBorderStyleEnum.Shadowed;
				case "brdrdot": return RtfBorderStyleEnum.Dotted;
				case "brdrdash": return RtfBorderStyleEnum.Dashed;
				case "brdrdashsm": return RtfBorderStyleEnum.DashSmall;
				case "brdrhair": return RtfBorderStyleEnum.Hairline;
				case "brdrdashd": return RtfBorderStyleEnum.DotDash;
				case "brdrdashdd": return RtfBorderStyleEnum.DotDotDash;
				case "brdrtriple": return RtfBorderStyleEnum.Triple;
				case "brdrtnthsg": return RtfBorderStyleEnum.ThinThick;
				case "brdrthtnsg": return RtfBorderStyleEnum.ThickThin;
				case "brdrtnthtnsg": return RtfBorderStyleEnum.ThinThickThin;
				case "brdrtnthmg": return RtfBorderStyleEnum.ThinThickMedium;
				case "brdrthtnmg": return RtfBorderStyleEnum.ThickThinMedium;
				case "brdrtnthtnmg": return RtfBorderStyleEnum.ThinThickThinMedium;
				case "brdrtnthlg": return RtfBorderStyleEnum.ThinThickLarge;
				case "brdrthtnlg": return RtfBorderStyleEnum.ThickThinLarge;
				case "brdrtnthtnlg": return RtfBorderStyleEnum.ThinThickThinLarge;
				case "brdrwavy": return RtfBorderStyleEnum.Wavy;
				case "brdrwavydb": return RtfBorderStyleEnum.DoubleWavy;
				case "brdrdashdotstr": return RtfBorderStyleEnum.DashDotStroked;
				case "brdremboss": return RtfBorderStyleEnum.Emboss;
				case "brdrengrave": return RtfBorderStyleEnum.Engrave;
			}
			return RtfBorderStyleEnum.Undefined;
		}
		internal static string GetBorderStyleText(RtfBorderStyleEnum style)
		{
			switch (style)
			{
				// Undefined falls through to the same result as Single.
				case RtfBorderStyleEnum.Undefined:

				case RtfBorderStyleEnum.Single:
					return "brdrs";
				case RtfBorderStyleEnum.Double:
					return "brdrdb";
				case RtfBorderStyleEnum.DoubleThick:
					return "brdrth";
				case RtfBorderStyleEnum.Shadowed:
					return "brdrsh";
				case RtfBorderStyleEnum.Dotted:
					return "brdrdot";
				case RtfBorderStyleEnum.Dashed:
					return "brdrdash";
				case RtfBorderStyleEnum.DashSmall:
					return "brdrdashsm";
				case RtfBorderStyleEnum.Hairline:
					return "brdrhair";
				case RtfBorderStyleEnum.DotDash:
					return "brdrdashd";
				case RtfBorderStyleEnum.DotDotDash:
					return "brdrdashdd";
				case RtfBorderStyleEnum.Triple:
					return "brdrtriple";
				case RtfBorderStyleEnum.ThickThin:
					return "brdrthtnsg";
				case RtfBorderStyleEnum.ThinThick:
					return "brdrtnthsg";
				case RtfBorderStyleEnum.ThinThickThin:
					return "brdrtnthtnsg";
				case RtfBorderStyleEnum.ThickThinMedium:
					return "brdrthtnmg";
				case RtfBorderStyleEnum.ThinThickMedium:
					return "brdrtnthmg";
				case RtfBorderStyleEnum.ThinThickThinMedium:
					return "brdrtnthtnmg";
				case RtfBorderStyleEnum.ThickThinLarge:
					return "brdrthtnlg";
				case RtfBorderStyleEnum.ThinThickLarge:
					return "brdrtnthlg";
				case RtfBorderStyleEnum.ThinThickThinLarge:
					return "brdrtnthtnlg";
				case RtfBorderStyleEnum.Wavy:
					return "brdrwavy";
				case RtfBorderStyleEnum.DoubleWavy:
					return "brdrwavydb";
				case RtfBorderStyleEnum.DashDotStroked:
					return "brdrdashdotstr";
				case RtfBorderStyleEnum.Emboss:
					return "brdremboss";
				case RtfBorderStyleEnum.Engrave:
					return "brdrengrave";
			}
			return "brdrs";
		}
		/// <summary>
		/// This is a linear search over all framework cultures on each call. An unknown language id
		/// falls back to the current UI culture.
		/// </summary>
		internal static CultureInfo GetCultureInfo(int langId)
		{
			CultureInfo[] ci = CultureInfo.GetCultures(CultureTypes.FrameworkCultures);
			for (int i = 0; i < ci.Length; i++)
				if (ci[i].TextInfo.LCID == langId) return ci[i];
			return CultureInfo.CurrentUICulture;
		}
        #endregion

		#region [Private methods]
		/// <summary>
		/// Returns the index of the color, matched by ARGB, appending it if it is not found. The
		/// table only grows, so existing indexes stay valid.
		/// </summary>
		internal int GetColorIndex(Color clr)
		{
			int nCount = _mainSection.Colors.Count;
			for (int i = 0; i < nCount; i++)
			{
				RtfColor color = _mainSection.Colors[i];
				if (color.Color.ToArgb() == clr.ToArgb())
				{
					return i;
				}
			}

			_mainSection.Colors.Add(new RtfColor(clr));
			return nCount;
		}
		/// <summary>
		/// An index past the end of the table gives black.
		/// </summary>
		internal Color GetColorByIndex(int index)
		{
			if (index < _mainSection.Colors.Count)
				return _mainSection.Colors[index].Color;
			return Color.Black;
		}
		/// <summary>
		/// Fonts are shared by matching, so each font gets one number in the table. For a new
		/// entry, the number is its position in the list.
		/// </summary>
		internal void SetFont(Font font)
		{
			if (font == null) return;

			RtfFont match = null;
			int matchNumber = -1;

			// look for this font in our current font list
			foreach (RtfFont f in _mainSection.Fonts)
			{
				if (f.Matches(font))
				{
					match = f;
					matchNumber = _mainSection.Fonts.IndexOf(f);
					break;
				}
			}

			// couldn't find the font, so add it to the fonts list
			if (match == null)
			{
				// add the font to the list of fonts
				match = new RtfFont(font);

				matchNumber = _mainSection.Fonts.Count;
				_mainSection.Fonts.Add(match);
				match.NumberInternal = matchNumber;
			}
			else
			{
				// keep the style of the matched font
				match.SetFont(font);
			}

			_font = font;
		}
		internal void SetPen(Pen pen)
		{
			if (pen == null) return;
			_pen = pen;
		}
		/// <summary>
		/// A brush that is not solid keeps the previous brush.
		/// Text drawn afterwards relies on _brush.
		/// </summary>
		internal void SetBrush(Brush brush)
		{
			SolidBrush sb = brush as SolidBrush;
			if (sb == null) return;
			_brush = sb;
			GetColorIndex(_brush.Color);
		}
		#endregion
	}
}
