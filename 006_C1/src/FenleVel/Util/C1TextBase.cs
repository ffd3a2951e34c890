using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using C1.FenleVel.Scripting;

namespace C1.FenleVel.Util
{
	/// <summary>
	/// Base of the text layout engines: holds the text and its items (runs of one style, inline
	/// objects), splits it into lines and line ranges, and works out the alignments and the
	/// fitted sizes. The engines (<see cref="C1Text"/>, GDI with int device pixels, and
	/// <see cref="C1GdiPlusText"/>, GDI+ with double document units) measure and draw through
	/// the abstract hooks.
	/// </summary>
	internal abstract class C1TextBase : IDisposable
	{
		#region ** nested types

		/// <summary>
		/// Alignment along an axis of the layout: Min is the start of the axis, Max its end.
		/// </summary>
		public enum AlignmentEnum
		{
			Min,
			Center,
			Max,
			/// <summary>Extra room is spread over the spaces.</summary>
			Justify,
			/// <summary>Extra room is spread over all characters.</summary>
			JustifyChars,
		}

		/// <summary>
		/// How lines are stacked. Vertical stacks lines downwards (text runs along the lines
		/// horizontally), Horizontal stacks them sideways; NotSpecified lets the engine decide
		/// from the text angle and the auto-size flags.
		/// </summary>
		public enum LinesDirectionEnum
		{
			NotSpecified = 0,
			Auto = NotSpecified,
			Vertical = 1,
			LinesVert = Vertical,
			Horizontal = 2,
			LinesHorz = Horizontal,
		}

		/// <summary>
		/// A tab stop: position in document units from the start of the line, alignment of the text
		/// at the stop, and the leader character that fills the gap (space for none).
		/// </summary>
		public class TabPosition
		{
			private double _position;
			private TabAlignmentEnum _alignment;
			private char _fillChar;

			public TabPosition(double position, TabAlignmentEnum alignment, char fillChar)
			{
				_position = position;
				_alignment = alignment;
				_fillChar = fillChar;
			}

			public double Position
			{
				get { return _position; }
			}

			public TabAlignmentEnum Alignment
			{
				get { return _alignment; }
			}

			public char FillChar
			{
				get { return _fillChar; }
			}
		}

		/// <summary>
		/// A run of the text with one style and hyperlink: text of one font, or an inline object.
		/// </summary>
		public abstract class ItemBase : IDisposable
		{
			private C1TextBase _owner;
			private Style _style;
			private C1Hyperlink _hyperlink;
			private int _from;
			private int _length;
			private TextPositionEnum _textPosition;

			protected ItemBase(C1TextBase c1Text, Style style, int from, int length, C1Hyperlink hyperlink)
			{
				_owner = c1Text;
				_style = style;
				_from = from;
				_length = length;
				_hyperlink = hyperlink;
				_textPosition = style.GetTextPosition(c1Text.Context);
			}

			/// <summary>
			/// Called before the text is measured; the style values are read again with the
			/// engine's current script context, so changes made after the item was added count.
			/// </summary>
			public virtual void Prepare(C1TextBase c1Text)
			{
				_owner = c1Text;
				_textPosition = _style.GetTextPosition(c1Text.Context);
			}

			/// <summary>
			/// Detaches the item from its text, style and hyperlink.
			/// </summary>
			public virtual void Dispose()
			{
				_owner = null;
				_hyperlink = null;
			}

			public C1TextBase Owner
			{
				get { return _owner; }
			}

			public Style Style
			{
				get { return _style; }
			}

			public C1Hyperlink Hyperlink
			{
				get { return _hyperlink; }
			}

			/// <summary>Index of the item's first character in the whole text.</summary>
			public int From
			{
				get { return _from; }
			}

			public int Length
			{
				get { return _length; }
			}

			public TextPositionEnum TextPosition
			{
				get { return _textPosition; }
			}
		}

		/// <summary>
		/// A run of text drawn in one font.
		/// </summary>
		public abstract class TextItemBase : ItemBase
		{
			private float _charWidth;

			protected TextItemBase(C1TextBase c1Text, Style style, int from, int length, C1Hyperlink hyperlink)
				: base(c1Text, style, from, length, hyperlink)
			{
				_charWidth = (float)style.GetPropValue(Style.c_propCharWidth, c1Text.Context);
			}

			public override void Prepare(C1TextBase c1Text)
			{
				base.Prepare(c1Text);
				_charWidth = (float)Style.GetPropValue(Style.c_propCharWidth, c1Text.Context);
			}

			/// <summary>Width of the characters in percent of normal (100).</summary>
			public float CharWidth
			{
				get { return _charWidth; }
			}

			public abstract Style.FontRef GetFont();

			public abstract string FontFamilyName { get; }

			public abstract FontStyle FontStyle { get; }
		}

		/// <summary>
		/// An inline object (an image in a paragraph): one character of the text.
		/// </summary>
		public abstract class ObjectItemBase : ItemBase
		{
			private IC1TextInlineObject _object;

			protected ObjectItemBase(C1TextBase c1Text, Style style, IC1TextInlineObject obj, int from, C1Hyperlink hyperlink)
				: base(c1Text, style, from, 1, hyperlink)
			{
				_object = obj;
			}

			public IC1TextInlineObject Object
			{
				get { return _object; }
			}
		}

		/// <summary>
		/// The part of a line that lies in one item. From is relative to the line start.
		/// </summary>
		public abstract class LineRangeBase
		{
			private ItemBase _item;
			private int _from;
			private int _length;

			protected LineRangeBase(ItemBase item, int from, int length)
			{
				_item = item;
				_from = from;
				_length = length;
			}

			public ItemBase Item
			{
				get { return _item; }
			}

			public int From
			{
				get { return _from; }
			}

			public int Length
			{
				get { return _length; }
			}
		}

		/// <summary>
		/// One line of the laid out text: its place in the text and its ranges, one per item it
		/// crosses. Length includes the line break, LengthNoCrLf does not, and LengthNoSpaces also
		/// leaves out the trailing spaces.
		/// </summary>
		public abstract class LineBase : IEnumerable<LineRangeBase>
		{
			private int _from;
			private int _lengthNoCrLf;
			private int _length;
			private int _lengthNoSpaces;
			private bool _crLf;
			private List<LineRangeBase> _ranges = new List<LineRangeBase>();

			protected LineBase(int from, int lengthNoCrLf, int length, int lengthNoSpaces, bool crLf)
			{
				_from = from;
				_lengthNoCrLf = lengthNoCrLf;
				_length = length;
				_lengthNoSpaces = lengthNoSpaces;
				_crLf = crLf;
			}

			protected abstract LineRangeBase CreateRange(ItemBase item, int from, int length);

			internal void ClearRanges()
			{
				_ranges.Clear();
			}

			internal void AddRange(ItemBase item, int from, int length)
			{
				_ranges.Add(CreateRange(item, from, length));
			}

			public int From
			{
				get { return _from; }
			}

			public int Length
			{
				get { return _length; }
			}

			public int LengthNoCrLf
			{
				get { return _lengthNoCrLf; }
			}

			public int LengthNoSpaces
			{
				get { return _lengthNoSpaces; }
			}

			/// <summary>The line ends with a hard line break (CR, LF or CR LF).</summary>
			public bool CrLf
			{
				get { return _crLf; }
			}

			public int Count
			{
				get { return _ranges.Count; }
			}

			public LineRangeBase this[int index]
			{
				get { return _ranges[index]; }
			}

			public IEnumerator<LineRangeBase> GetEnumerator()
			{
				return _ranges.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return _ranges.GetEnumerator();
			}
		}

		#endregion

		#region ** constants and static fields

		/// <summary>The character standing for an inline object in the text.</summary>
		internal const char c_ObjectChar = '\uFFFC';

		/// <summary>Angles (degrees) closer than this are equal.</summary>
		protected static readonly Utils.FC s_AngleFC = new Utils.FC(0.001);

		/// <summary>Point types of a closed four-point polygon, for the line and range outlines.</summary>
		protected static readonly byte[] s_rangePointsTypes =
		{
			(byte)PathPointType.Start,
			(byte)PathPointType.Line,
			(byte)PathPointType.Line,
			(byte)(PathPointType.Line | PathPointType.CloseSubpath),
		};

		// a clip rectangle that no line lies outside of: Left + Width stays in the int range
		private static readonly Rectangle s_NoClip = new Rectangle(int.MinValue / 2, int.MinValue / 2, int.MaxValue, int.MaxValue);

		#endregion

		#region ** fields

		protected internal StringBuilder m_Text = new StringBuilder();
		protected internal string m_TextAsString = string.Empty;
		protected internal List<ItemBase> m_Items = new List<ItemBase>();
		protected internal List<LineBase> m_Lines = new List<LineBase>();
		protected internal List<TabPosition> m_TabPositions = new List<TabPosition>();

		protected internal Style m_Style;
		private IScriptContext _context;

		// document the text is measured for
		protected internal Graphics m_DocumentCreationGraphics;
		protected internal float m_DocumentCreationDpi;
		protected internal UnitTypeEnum m_DocumentResolvedUnit;
		protected internal UnitTypeEnum m_DocumentDefaultUnit;

		// layout parameters
		private bool _verticalText;
		private AlignHorzEnum _horzAlign = AlignHorzEnum.Left;
		private AlignVertEnum _vertAlign = AlignVertEnum.Top;
		private LinesDirectionEnum _linesDirection = LinesDirectionEnum.NotSpecified;
		private bool _isNewParagraph;
		private bool _forceJustifyOfLastLine;
		private bool _justifyLastLine;
		private bool _justifyEndOfLines;
		private bool _measureTrailingSpaces;
		protected internal double m_TextIndent;
		protected internal double m_LineSpacing = 1;

		// values worked out by Measure
		protected internal double m_NormalAngle;
		protected internal double m_Sin;
		protected internal double m_Cos = 1;
		protected internal int m_HorzDirection;
		protected internal int m_VertDirection = 1;
		protected internal AlignmentEnum m_TextAlign;
		protected internal AlignmentEnum m_LinesAlign;
		private bool _autoTextSize;
		private bool _autoLinesSize;

		// measure results
		protected internal double m_FittedWidth;
		protected internal double m_FittedHeight;
		protected internal int m_FittedLineCount;
		protected internal int m_FittedCharCount;
		private bool _allCharsFitted;
		private bool _clippingNeeded;

		// arguments of the last Measure, for the no-text results
		private double _maxWidth;
		private double _maxHeight;
		private bool _autoWidth;
		private bool _autoHeight;

		#endregion

		#region ** ctor

		protected C1TextBase()
		{
		}

		#endregion

		#region ** static methods

		public static Utils.FC AngleFC
		{
			get { return s_AngleFC; }
		}

		/// <summary>
		/// The angle the text is laid out at, in [0, 360): vertical text runs downwards, so it is
		/// turned a further 270 degrees.
		/// </summary>
		public static float GetRealTextAngle(float textAngle, bool verticalText)
		{
			double angle = textAngle;
			if (verticalText)
				angle += 270;
			angle %= 360;
			if (angle < 0)
				angle += 360;
			if (s_AngleFC.EQ(angle, 360))
				angle = 0;
			return (float)angle;
		}

		public static bool IsAngle_0(double angle)
		{
			angle %= 360;
			return s_AngleFC.EQ(angle, 0) || s_AngleFC.EQ(angle, 360) || s_AngleFC.EQ(angle, -360);
		}

		public static bool IsAngle_90(double angle)
		{
			angle %= 360;
			if (angle < 0)
				angle += 360;
			return s_AngleFC.EQ(angle, 90);
		}

		/// <summary>
		/// A leader character that draws nothing: no fill.
		/// </summary>
		public static bool IsEmptyFillChar(char fillChar)
		{
			return fillChar == '\0' || char.IsWhiteSpace(fillChar);
		}

		/// <summary>
		/// The hyperlink attributes (colours, underline) for the item's link in its current state.
		/// </summary>
		public static object GetHyperlinkAttrs(C1TextBase c1Text, ItemBase item)
		{
			if (item.Hyperlink == null)
				return null;
			IScriptContext context = c1Text.Context;
			switch (item.Hyperlink.State)
			{
				case C1HyperlinkStateEnum.Visited:
					return item.Style.GetVisitedHyperlinkAttrs(context);
				case C1HyperlinkStateEnum.Hover:
					return item.Style.GetHoverHyperlinkAttrs(context);
				case C1HyperlinkStateEnum.Active:
					return item.Style.GetActiveHyperlinkAttrs(context);
				default:
					return item.Style.GetHyperlinkAttrs(context);
			}
		}

		/// <summary>
		/// Spreads targetSize - calculatedSize over the entries of sizes, so that they add up to
		/// targetSize; the remainder of the division goes to the last entries. With text (one
		/// character per entry) and bySpaces, only the entries of the spaces after the last tab
		/// take the difference; when there are none, all entries take it unless spacesOnly, in
		/// which case nothing changes.
		/// </summary>
		public static void JustifyCharsArray(ref int[] sizes, int targetSize, int calculatedSize, string text, bool bySpaces, bool spacesOnly)
		{
			int diff = targetSize - calculatedSize;
			if (diff == 0 || sizes == null || sizes.Length == 0)
				return;

			List<int> entries = new List<int>(sizes.Length);
			if (text != null && bySpaces)
			{
				int start = text.LastIndexOf('\t') + 1;
				for (int i = start; i < sizes.Length && i < text.Length; i++)
				{
					if (text[i] == ' ')
						entries.Add(i);
				}
			}
			if (entries.Count == 0)
			{
				if (text != null && bySpaces && spacesOnly)
					return;
				for (int i = 0; i < sizes.Length; i++)
					entries.Add(i);
			}

			long n = entries.Count;
			for (int k = 0; k < entries.Count; k++)
				sizes[entries[k]] += (int)(diff * (k + 1) / n - diff * k / n);
		}

		/// <summary>
		/// Moves pos past one line break (CR LF, LF or CR) if it stands at one.
		/// </summary>
		protected static void FindEndOfLineBreak(StringBuilder text, ref int pos)
		{
			if (pos >= text.Length)
				return;
			if (text[pos] == '\r')
			{
				pos++;
				if (pos < text.Length && text[pos] == '\n')
					pos++;
			}
			else if (text[pos] == '\n')
				pos++;
		}

		#endregion

		#region ** properties

		public Style Style
		{
			get { return m_Style; }
			set { m_Style = value; }
		}

		/// <summary>The script context in which the style values are read; may be null.</summary>
		public IScriptContext Context
		{
			get { return _context; }
			set { _context = value; }
		}

		public bool VerticalText
		{
			get { return _verticalText; }
			set { _verticalText = value; }
		}

		public AlignHorzEnum HorzAlign
		{
			get { return _horzAlign; }
			set { _horzAlign = value; }
		}

		public AlignVertEnum VertAlign
		{
			get { return _vertAlign; }
			set { _vertAlign = value; }
		}

		public LinesDirectionEnum LinesDirection
		{
			get { return _linesDirection; }
			set { _linesDirection = value; }
		}

		/// <summary>The first line starts a paragraph (gets the first-line indent).</summary>
		public bool IsNewParagraph
		{
			get { return _isNewParagraph; }
			set { _isNewParagraph = value; }
		}

		/// <summary>
		/// Indent in document units: positive for the first line of each paragraph, negative for
		/// a hanging indent of the other lines.
		/// </summary>
		public double TextIndent
		{
			get { return m_TextIndent; }
			set { m_TextIndent = value; }
		}

		/// <summary>The last line is justified like the inner ones (the text continues elsewhere).</summary>
		public bool ForceJustifyOfLastLine
		{
			get { return _forceJustifyOfLastLine; }
			set { _forceJustifyOfLastLine = value; }
		}

		/// <summary>The style asks to justify the last line of a paragraph too.</summary>
		public bool JustifyLastLine
		{
			get { return _justifyLastLine; }
		}

		/// <summary>The style asks to justify lines that end with a hard line break too.</summary>
		public bool JustifyEndOfLines
		{
			get { return _justifyEndOfLines; }
		}

		/// <summary>Line spacing as a factor of the line height (1 is single spacing).</summary>
		public double LineSpacing
		{
			get { return m_LineSpacing; }
		}

		public List<TabPosition> TabPositions
		{
			get { return m_TabPositions; }
		}

		public List<ItemBase> Items
		{
			get { return m_Items; }
		}

		public List<LineBase> Lines
		{
			get { return m_Lines; }
		}

		public string Text
		{
			get { return m_Text.ToString(); }
		}

		/// <summary>The text angle in degrees, counterclockwise, in [0, 360).</summary>
		public double NormalAngle
		{
			get { return m_NormalAngle; }
		}

		/// <summary>The alignment of the text along its lines, worked out by <see cref="CalculateAlignments"/>.</summary>
		public AlignmentEnum TextAlign
		{
			get { return m_TextAlign; }
		}

		public Graphics DocumentCreationGraphics
		{
			get { return m_DocumentCreationGraphics; }
		}

		public float DocumentCreationDpi
		{
			get { return m_DocumentCreationDpi; }
		}

		/// <summary>The length of the lines follows the text (the size along the lines is automatic).</summary>
		public bool AutoTextSize
		{
			get { return _autoTextSize; }
			protected set { _autoTextSize = value; }
		}

		/// <summary>The size across the lines is automatic.</summary>
		public bool AutoLinesSize
		{
			get { return _autoLinesSize; }
			protected set { _autoLinesSize = value; }
		}

		public double FittedWidth
		{
			get { return m_FittedWidth; }
			protected set { m_FittedWidth = value; }
		}

		public double FittedHeight
		{
			get { return m_FittedHeight; }
			protected set { m_FittedHeight = value; }
		}

		/// <summary>The number of lines that fit; -1 when it cannot be told (skewed text that does not fit).</summary>
		public int FittedLineCount
		{
			get { return m_FittedLineCount; }
			protected set { m_FittedLineCount = value; }
		}

		public int FittedCharCount
		{
			get { return m_FittedCharCount; }
			protected set { m_FittedCharCount = value; }
		}

		public bool AllCharsFitted
		{
			get { return _allCharsFitted; }
			protected set { _allCharsFitted = value; }
		}

		/// <summary>Some of the text lies outside the measured area, so drawing it must be clipped.</summary>
		public bool ClippingNeeded
		{
			get { return _clippingNeeded; }
			protected set { _clippingNeeded = value; }
		}

		#endregion

		#region ** adding text

		public void AddText(C1PrintDocument doc, string text, Style style, bool drawing)
		{
			AddText(doc, text, style, null, int.MinValue, null, drawing);
		}

		public void AddText(C1PrintDocument doc, string text, Style style, string fontName, bool drawing)
		{
			AddText(doc, text, style, fontName, int.MinValue, null, drawing);
		}

		/// <summary>
		/// Appends a run of text. Without a font name and with the document collecting fonts, the
		/// document splits the text by the glyphs of the style's font: parts the font lacks become
		/// items in a substitute font. fontGdiCharSet int.MinValue means no character set given.
		/// When drawing, the fonts found are added to the document's fonts.
		/// </summary>
		public void AddText(C1PrintDocument doc, string text, Style style, string fontName, int fontGdiCharSet, C1Hyperlink hyperlink, bool drawing)
		{
			if (text == null)
				text = string.Empty;
			int from = m_Text.Length;
			m_Text.Append(text);
			m_TextAsString = m_Text.ToString();

			if (string.IsNullOrEmpty(fontName) && doc != null && text.Length > 0 && doc.FontHandling != FontHandling.None)
			{
				C1PrintDocument.FontGlyphRange[] ranges;
				string styleFontName;
				using (Style.FontRef fontRef = style.GetFont(Context))
				{
					styleFontName = fontRef.Font.Name;
					ranges = doc.FindFonts(text, styleFontName, fontRef.Font.Bold, fontRef.Font.Italic, drawing);
				}
				foreach (C1PrintDocument.FontGlyphRange range in ranges)
				{
					string rangeFontName = string.Equals(range.FontFamilyName, styleFontName, StringComparison.OrdinalIgnoreCase) ? null : range.FontFamilyName;
					m_Items.Add(CreateTextItem(style, from, range.Length, rangeFontName, int.MinValue, hyperlink));
					from += range.Length;
				}
			}
			else
				m_Items.Add(CreateTextItem(style, from, text.Length, fontName, fontGdiCharSet, hyperlink));
		}

		/// <summary>
		/// Appends an inline object; it takes one character of the text.
		/// </summary>
		public void AddInlineObject(C1PrintDocument doc, Style style, IC1TextInlineObject obj, C1Hyperlink hyperlink)
		{
			int from = m_Text.Length;
			m_Text.Append(c_ObjectChar);
			m_TextAsString = m_Text.ToString();
			m_Items.Add(CreateObjectItem(style, obj, from, hyperlink));
		}

		#endregion

		#region ** measuring and drawing

		/// <summary>
		/// Lays out the text in an area of the given size (document units). With autoWidth or
		/// autoHeight that size follows the text and is returned in FittedWidth/FittedHeight.
		/// </summary>
		public void Measure(C1PrintDocument doc, double maxWidth, double maxHeight, bool autoWidth, bool autoHeight)
		{
			Measure(doc.CreationGraphics, doc.CreationDpi, doc.ResolvedUnit, doc.DefaultUnit, maxWidth, maxHeight, autoWidth, autoHeight);
		}

		/// <summary>
		/// Lays out the text without a document: graphics and dpi stand for the document's
		/// creation graphics, sizes are in resolvedUnit, and lengths in the default unit of the
		/// styles are read as defaultUnit.
		/// </summary>
		public void Measure(Graphics graphics, float dpi, UnitTypeEnum resolvedUnit, UnitTypeEnum defaultUnit,
			double maxWidth, double maxHeight, bool autoWidth, bool autoHeight)
		{
			m_DocumentCreationGraphics = graphics;
			m_DocumentCreationDpi = dpi;
			m_DocumentResolvedUnit = resolvedUnit;
			m_DocumentDefaultUnit = defaultUnit;

			_maxWidth = maxWidth;
			_maxHeight = maxHeight;
			_autoWidth = autoWidth;
			_autoHeight = autoHeight;

			m_NormalAngle = GetRealTextAngle(m_Style.GetTextAngle(Context), VerticalText);
			if (s_AngleFC.EQ(m_NormalAngle, 0))
			{
				m_Sin = 0; m_Cos = 1;
			}
			else if (s_AngleFC.EQ(m_NormalAngle, 90))
			{
				m_Sin = 1; m_Cos = 0;
			}
			else if (s_AngleFC.EQ(m_NormalAngle, 180))
			{
				m_Sin = 0; m_Cos = -1;
			}
			else if (s_AngleFC.EQ(m_NormalAngle, 270))
			{
				m_Sin = -1; m_Cos = 0;
			}
			else
			{
				double rad = m_NormalAngle * Math.PI / 180;
				m_Sin = Math.Sin(rad);
				m_Cos = Math.Cos(rad);
			}

			m_LineSpacing = m_Style.GetLineSpacing(Context) / 100.0;
			_measureTrailingSpaces = m_Style.GetMeasureTrailingSpaces(Context);
			_justifyLastLine = (bool)m_Style.GetPropValue(Style.c_propTreatLastLineNotEndOfParagraph, Context);
			_justifyEndOfLines = !(bool)m_Style.GetPropValue(Style.c_propEolIsEndOfParagraph, Context);

			m_Lines.Clear();
			m_TextAlign = AlignmentEnum.Min;
			m_LinesAlign = AlignmentEnum.Min;
			m_HorzDirection = 0;
			m_VertDirection = 1;
			_autoTextSize = false;
			_autoLinesSize = false;
			m_FittedWidth = 0;
			m_FittedHeight = 0;
			m_FittedLineCount = 0;
			m_FittedCharCount = 0;
			_allCharsFitted = false;
			_clippingNeeded = false;

			m_TextAsString = m_Text.ToString();
			if (m_TextAsString.Length == 0 || m_Items.Count == 0)
				ClearCalcValuesWhenNoText();
			else
				InternalMeasure(maxWidth, maxHeight, autoWidth, autoHeight);
		}

		/// <summary>
		/// Draws the measured text with its origin at X, Y (device pixels). With clip, lines outside
		/// clipRect are skipped; without, every line is drawn.
		/// </summary>
		public void Draw(Graphics graphics, int X, int Y, bool clip, Rectangle clipRect)
		{
			if (m_Lines.Count == 0)
				return;
			InternalDraw(graphics, X, Y, clip ? clipRect : s_NoClip);
		}

		public void Draw(GraphicsUtils.GdiDc dc, int X, int Y, bool clip, Rectangle clipRect)
		{
			if (m_Lines.Count == 0)
				return;
			InternalDraw(dc, X, Y, clip ? clipRect : s_NoClip);
		}

		/// <summary>
		/// Results for a text with no characters: no lines, everything fitted, automatic sizes 0.
		/// </summary>
		protected virtual void ClearCalcValuesWhenNoText()
		{
			m_Lines.Clear();
			m_FittedWidth = _autoWidth ? 0 : _maxWidth;
			m_FittedHeight = _autoHeight ? 0 : _maxHeight;
			m_FittedLineCount = 0;
			m_FittedCharCount = 0;
			_allCharsFitted = true;
			_clippingNeeded = false;
		}

		/// <summary>
		/// Breaks the text into lines at the hard line breaks only.
		/// </summary>
		protected void BuildLinesWithoutWrap()
		{
			int pos = 0;
			int length = m_Text.Length;
			while (pos < length)
			{
				int lineStart = pos;
				while (pos < length && m_Text[pos] != '\r' && m_Text[pos] != '\n')
					pos++;
				bool crLf = pos < length;
				int lineEnd = pos;
				FindEndOfLineBreak(m_Text, ref pos);

				int lineEndNoSpaces = lineEnd;
				while (lineEndNoSpaces > lineStart && m_Text[lineEndNoSpaces - 1] == ' ')
					lineEndNoSpaces--;

				m_Lines.Add(CreateLine(lineStart, lineEnd - lineStart, pos - lineStart, lineEndNoSpaces - lineStart, crLf));
			}
		}

		/// <summary>
		/// Splits every line into ranges, one per item the line's drawn text crosses. An empty
		/// line gets one empty range of the item at its start, which gives it its height.
		/// </summary>
		protected void BuildLinesRanges()
		{
			foreach (LineBase line in m_Lines)
			{
				line.ClearRanges();
				int length = GetLineTextLength(line);
				if (length == 0)
				{
					int itemIndex, charIndexInItem;
					GetItemByCharIndex(Math.Min(line.From, m_Text.Length - 1), out itemIndex, out charIndexInItem);
					if (itemIndex >= 0)
						line.AddRange(m_Items[itemIndex], 0, 0);
					continue;
				}

				int lineEnd = line.From + length;
				foreach (ItemBase item in m_Items)
				{
					int start = Math.Max(item.From, line.From);
					int end = Math.Min(item.From + item.Length, lineEnd);
					if (end > start)
						line.AddRange(item, start - line.From, end - start);
				}
			}
		}

		/// <summary>
		/// The number of characters of the line that are laid out and drawn: without the line
		/// break, and without the trailing spaces unless the style measures them.
		/// </summary>
		protected int GetLineTextLength(LineBase line)
		{
			return _measureTrailingSpaces ? line.LengthNoCrLf : line.LengthNoSpaces;
		}

		protected internal string Substring(int from, int length)
		{
			return m_TextAsString.Substring(from, length);
		}

		/// <summary>
		/// Finds the item holding a character (items of no length hold none). A character past the
		/// end belongs to the last item; -1 when there are no items.
		/// </summary>
		protected void GetItemByCharIndex(int charIndex, out int itemIndex, out int charIndexInItem)
		{
			int lo = 0, hi = m_Items.Count - 1;
			itemIndex = -1;
			charIndexInItem = -1;
			while (lo <= hi)
			{
				int mid = (lo + hi) / 2;
				ItemBase item = m_Items[mid];
				if (charIndex < item.From)
					hi = mid - 1;
				else if (charIndex >= item.From + item.Length)
					lo = mid + 1;
				else
				{
					itemIndex = mid;
					charIndexInItem = charIndex - item.From;
					return;
				}
			}
			// past the end: the last item with characters
			for (int i = m_Items.Count - 1; i >= 0; i--)
			{
				if (m_Items[i].Length > 0 && charIndex >= m_Items[i].From)
				{
					itemIndex = i;
					charIndexInItem = charIndex - m_Items[i].From;
					return;
				}
			}
		}

		/// <summary>
		/// The character at pos does not fit on the line that starts at lineStart; moves pos to
		/// where the line is broken. Spaces at pos stay on the line (they are trailing spaces).
		/// Otherwise pos goes back to the last break opportunity on the line, preferring a direct
		/// one (after a space or hyphen, around ideographs and inline objects) to an indirect one
		/// (after a slash, before an opening bracket). With none, the word is broken at pos,
		/// though never inside a surrogate pair.
		/// </summary>
		protected void FindLineBreak(int lineStart, ref int pos)
		{
			string text = m_TextAsString;
			if (text[pos] == ' ')
			{
				while (pos < text.Length && text[pos] == ' ')
					pos++;
				return;
			}

			int indirect = -1;
			for (int i = pos; i > lineStart; i--)
			{
				C1BreakOpportunityEnum bo = GetBreakOpportunity(text, i);
				if (bo == C1BreakOpportunityEnum.Direct)
				{
					pos = i;
					return;
				}
				if (bo == C1BreakOpportunityEnum.Indirect && indirect < 0)
					indirect = i;
			}
			if (indirect > 0)
			{
				pos = indirect;
				return;
			}
			if (GetSurrogateType(text[pos]) == C1SurrogateTypeEnum.Low && pos - 1 > lineStart)
				pos--;
		}

		private static C1SurrogateTypeEnum GetSurrogateType(char ch)
		{
			if (char.IsHighSurrogate(ch))
				return C1SurrogateTypeEnum.High;
			if (char.IsLowSurrogate(ch))
				return C1SurrogateTypeEnum.Low;
			return C1SurrogateTypeEnum.None;
		}

		private static bool IsIdeographic(char ch)
		{
			return (ch >= 0x2E80 && ch <= 0x9FFF) || (ch >= 0xF900 && ch <= 0xFAFF) || (ch >= 0xAC00 && ch <= 0xD7AF) ||
				(ch >= 0xFF00 && ch <= 0xFFEF) || char.IsHighSurrogate(ch);
		}

		private static bool IsClosingPunctuation(char ch)
		{
			return ")]}>,.;:!?%\u3001\u3002\uFF0C\uFF0E\uFF09\u300D\u300F".IndexOf(ch) >= 0;
		}

		private static bool IsOpeningPunctuation(char ch)
		{
			return "([{<\u300C\u300E\uFF08".IndexOf(ch) >= 0;
		}

		/// <summary>
		/// The break opportunity between text[index - 1] and text[index].
		/// </summary>
		private static C1BreakOpportunityEnum GetBreakOpportunity(string text, int index)
		{
			char prev = text[index - 1];
			char cur = text[index];
			if (GetSurrogateType(cur) == C1SurrogateTypeEnum.Low || cur == ' ' || cur == '\u00A0' || prev == '\u00A0' || IsClosingPunctuation(cur))
				return C1BreakOpportunityEnum.Prohibited;
			if (prev == ' ' || prev == '\t' || prev == '\u200B')
				return C1BreakOpportunityEnum.Direct;
			if (prev == c_ObjectChar || cur == c_ObjectChar)
				return C1BreakOpportunityEnum.Direct;
			if ((prev == '-' || prev == '\u2010' || prev == '\u2013' || prev == '\u2014') && char.IsLetterOrDigit(cur) &&
				index >= 2 && char.IsLetterOrDigit(text[index - 2]))
				return C1BreakOpportunityEnum.Direct;
			if ((IsIdeographic(prev) || IsIdeographic(cur)) && !IsOpeningPunctuation(prev))
				return C1BreakOpportunityEnum.Direct;
			if (prev == '/' || prev == '\\' || (IsOpeningPunctuation(cur) && char.IsLetterOrDigit(prev)))
				return C1BreakOpportunityEnum.Indirect;
			return C1BreakOpportunityEnum.Prohibited;
		}

		/// <summary>
		/// Works out the alignment along the lines (m_TextAlign) and of the lines as a block
		/// (m_LinesAlign) from the horizontal and vertical alignment, once the directions are known.
		/// Min is always the left/top side of the block of lines. Along a line, Min is where the
		/// text starts, so it is the right side for upside-down text and the bottom for text
		/// running upwards.
		/// </summary>
		protected void CalculateAlignments()
		{
			if (m_HorzDirection == 0)
			{
				m_LinesAlign = FromVertAlign(VertAlign, false);
				m_TextAlign = FromHorzAlign(HorzAlign, m_VertDirection < 0);
			}
			else
			{
				m_LinesAlign = FromHorzAlign(HorzAlign, false);
				m_TextAlign = FromVertAlign(VertAlign, m_HorzDirection > 0);
			}
		}

		private static AlignmentEnum FromHorzAlign(AlignHorzEnum align, bool reversed)
		{
			switch (align)
			{
				case AlignHorzEnum.Center:
					return AlignmentEnum.Center;
				case AlignHorzEnum.Right:
					return reversed ? AlignmentEnum.Min : AlignmentEnum.Max;
				case AlignHorzEnum.Justify:
					return AlignmentEnum.Justify;
				default:
					return reversed ? AlignmentEnum.Max : AlignmentEnum.Min;
			}
		}

		private static AlignmentEnum FromVertAlign(AlignVertEnum align, bool reversed)
		{
			switch (align)
			{
				case AlignVertEnum.Center:
					return AlignmentEnum.Center;
				case AlignVertEnum.Bottom:
					return reversed ? AlignmentEnum.Min : AlignmentEnum.Max;
				case AlignVertEnum.Justify:
					return AlignmentEnum.Justify;
				default:
					return reversed ? AlignmentEnum.Max : AlignmentEnum.Min;
			}
		}

		/// <summary>
		/// The characters of the fitted lines, at most the whole text; when every line fits, the
		/// whole text.
		/// </summary>
		protected void CalculateFittedCharCount()
		{
			int count = 0;
			int lines = Math.Min(m_FittedLineCount, m_Lines.Count);
			for (int i = 0; i < lines; i++)
				count += m_Lines[i].Length;
			if (m_FittedLineCount >= m_Lines.Count && m_Lines.Count > 0)
				count = m_Text.Length;
			m_FittedCharCount = Math.Min(count, m_Text.Length);
		}

		#endregion

		#region ** character positions

		/// <summary>
		/// The four corners (document units, relative to the text origin) of the character's cell,
		/// or null when the character is not laid out (a line break or a trailing space).
		/// foundIndex is the character found, or -1.
		/// </summary>
		public PointD[] GetCharPoints(int charIndex, out int foundIndex)
		{
			foundIndex = -1;
			int lineIndex, rangeIndex, charIndexInLine, charIndexInRange;
			if (!FindChar(charIndex, out lineIndex, out rangeIndex, out charIndexInLine, out charIndexInRange))
				return null;
			foundIndex = charIndex;
			return InternalGetCharPoints(charIndex, lineIndex, rangeIndex, charIndexInLine, charIndexInRange);
		}

		/// <summary>
		/// The bounding rectangle of the character's cell; empty when it is not laid out.
		/// </summary>
		public RectangleD GetCharRect(int charIndex, out int foundIndex)
		{
			PointD[] points = GetCharPoints(charIndex, out foundIndex);
			if (points == null)
				return RectangleD.Empty;
			return GetBounds(points);
		}

		/// <summary>
		/// The bounding rectangles of the range of characters, one for each line it lies on; null
		/// when none of its characters is laid out.
		/// </summary>
		public RectangleD[] GetCharRangeRects(int startCharIndex, int length)
		{
			List<PointD[]> quads = GetCharRangeQuads(startCharIndex, length);
			if (quads.Count == 0)
				return null;
			RectangleD[] result = new RectangleD[quads.Count];
			for (int i = 0; i < quads.Count; i++)
				result[i] = GetBounds(quads[i]);
			return result;
		}

		/// <summary>
		/// The region covered by the range of characters; null when none of them is laid out.
		/// The caller disposes the region.
		/// </summary>
		public Region GetCharsRegion(int startCharIndex, int length)
		{
			List<PointD[]> quads = GetCharRangeQuads(startCharIndex, length);
			if (quads.Count == 0)
				return null;
			using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
			{
				foreach (PointD[] quad in quads)
				{
					PointF[] pts = new PointF[quad.Length];
					for (int i = 0; i < quad.Length; i++)
						pts[i] = quad[i].ToPointF();
					path.AddPolygon(pts);
				}
				return new Region(path);
			}
		}

		/// <summary>
		/// The bounding rectangle (document units) of a line fragment as drawn at its angle; a
		/// fragment drawn with <see cref="DrawLineFragment"/> at the rectangle's top left fills it.
		/// </summary>
		public RectangleD GetLineFragmentRectangle(int lineIndex, int fragmentIndex)
		{
			PointD topLeft;
			double width, height;
			GetLineFragmentPos(lineIndex, fragmentIndex, out topLeft, out width, out height);
			// the text is turned counterclockwise: along the text x grows by cos and y falls by
			// sin, across it (downwards in the text) x grows by sin and y by cos
			PointD topRight = new PointD(topLeft.X + width * m_Cos, topLeft.Y - width * m_Sin);
			PointD bottomLeft = new PointD(topLeft.X + height * m_Sin, topLeft.Y + height * m_Cos);
			PointD bottomRight = new PointD(topRight.X + height * m_Sin, topRight.Y + height * m_Cos);
			return GetBounds(new PointD[] { topLeft, topRight, bottomRight, bottomLeft });
		}

		private bool FindChar(int charIndex, out int lineIndex, out int rangeIndex, out int charIndexInLine, out int charIndexInRange)
		{
			for (lineIndex = 0; lineIndex < m_Lines.Count; lineIndex++)
			{
				LineBase line = m_Lines[lineIndex];
				if (charIndex < line.From || charIndex >= line.From + GetLineTextLength(line))
					continue;
				charIndexInLine = charIndex - line.From;
				for (rangeIndex = 0; rangeIndex < line.Count; rangeIndex++)
				{
					LineRangeBase range = line[rangeIndex];
					if (charIndexInLine >= range.From && charIndexInLine < range.From + range.Length)
					{
						charIndexInRange = charIndexInLine - range.From;
						return true;
					}
				}
			}
			lineIndex = rangeIndex = charIndexInLine = charIndexInRange = -1;
			return false;
		}

		/// <summary>
		/// For each line the range crosses, the quadrangle from the first to the last of its
		/// characters on that line.
		/// </summary>
		private List<PointD[]> GetCharRangeQuads(int startCharIndex, int length)
		{
			List<PointD[]> result = new List<PointD[]>();
			int end = startCharIndex + length;
			foreach (LineBase line in m_Lines)
			{
				int first = Math.Max(startCharIndex, line.From);
				int last = Math.Min(end, line.From + GetLineTextLength(line)) - 1;
				if (last < first)
					continue;
				int found;
				PointD[] p0 = GetCharPoints(first, out found);
				PointD[] p1 = (last == first) ? p0 : GetCharPoints(last, out found);
				if (p0 == null || p1 == null)
					continue;
				result.Add(new PointD[] { p0[0], p1[1], p1[2], p0[3] });
			}
			return result;
		}

		private static RectangleD GetBounds(PointD[] points)
		{
			double left = double.MaxValue, top = double.MaxValue, right = double.MinValue, bottom = double.MinValue;
			foreach (PointD p in points)
			{
				left = Math.Min(left, p.X);
				top = Math.Min(top, p.Y);
				right = Math.Max(right, p.X);
				bottom = Math.Max(bottom, p.Y);
			}
			return RectangleD.FromLTRB(left, top, right, bottom);
		}

		#endregion

		#region ** abstract hooks

		protected abstract TextItemBase CreateTextItem(Style style, int from, int length, string fontName, int fontGdiCharSet, C1Hyperlink hyperlink);

		protected abstract ObjectItemBase CreateObjectItem(Style style, IC1TextInlineObject obj, int from, C1Hyperlink hyperlink);

		protected abstract LineBase CreateLine(int from, int lengthNoCrLf, int length, int lengthNoSpaces, bool crLF);

		/// <summary>
		/// Lays out the text: prepares the items, sets the directions and alignments, builds and
		/// measures the lines, places them and sets the fitted values.
		/// </summary>
		protected abstract void InternalMeasure(double maxWidth, double maxHeight, bool autoWidth, bool autoHeight);

		protected abstract void InternalDraw(Graphics graphics, int X, int Y, Rectangle clip);

		protected abstract void InternalDraw(GraphicsUtils.GdiDc dc, int X, int Y, Rectangle clip);

		protected abstract PointD[] InternalGetCharPoints(int charIndex, int lineIndexOfChar, int rangeIndex, int charIndexInLine, int charIndexInRange);

		/// <summary>The text of a line fragment and the advance of each of its characters in 1/100 em.</summary>
		public abstract void GetLineFragmentInfo(int lineIndex, int fragmentIndex, out string fragmentText, out double[] charWidth);

		public abstract void GetLineFragmentPos(int lineIndex, int fragmentIndex, out PointD topLeft, out double width, out double height);

		public abstract void DrawLineFragment(Graphics graphics, double X, double Y, int lineIndex, int fragmentIndex);

		public abstract void GetLineCorners(int lineIndex, out PointD topLeft, out PointD topRight, out PointD bottomRight, out PointD bottomLeft);

		public abstract double GetLineRangeAscent(LineRangeBase lineRange);

		public abstract double GetMaxLineHeight();

		#endregion

		#region ** IDisposable

		public void Dispose()
		{
			foreach (ItemBase item in m_Items)
				item.Dispose();
			m_Items.Clear();
			m_Lines.Clear();
		}

		#endregion
	}

	/// <summary>
	/// The text layout engine base for one coordinate type: int device pixels (GDI) or double
	/// document units (GDI+). Holds the line, range and item types with sizes of that type.
	/// </summary>
	internal abstract class C1TextBase<T> : C1TextBase
	{
		#region ** nested types

		/// <summary>
		/// Text item with the font metrics the engine reads in Prepare: line metrics (FontHeight,
		/// FontAscent, LineGap) of the font at normal size, script metrics of the font drawn
		/// (smaller for sub- and superscripts).
		/// </summary>
		public abstract class TextItem : TextItemBase
		{
			private T _fontHeight;
			private T _fontAscent;
			private T _scriptFontHeight;
			private T _scriptFontAscent;
			private T _lineGap;
			private T _charSpacing;

			protected TextItem(C1TextBase c1Text, Style style, int from, int length, C1Hyperlink hyperlink)
				: base(c1Text, style, from, length, hyperlink)
			{
			}

			public T FontHeight
			{
				get { return _fontHeight; }
				set { _fontHeight = value; }
			}

			public T FontAscent
			{
				get { return _fontAscent; }
				set { _fontAscent = value; }
			}

			public T ScriptFontHeight
			{
				get { return _scriptFontHeight; }
				set { _scriptFontHeight = value; }
			}

			public T ScriptFontAscent
			{
				get { return _scriptFontAscent; }
				set { _scriptFontAscent = value; }
			}

			/// <summary>The font's line gap; a superscript rises by it.</summary>
			public T LineGap
			{
				get { return _lineGap; }
				set { _lineGap = value; }
			}

			/// <summary>Extra space after each character.</summary>
			public T CharSpacing
			{
				get { return _charSpacing; }
				set { _charSpacing = value; }
			}

			/// <summary>The height the item takes in a line.</summary>
			public T Height
			{
				get { return _fontHeight; }
			}
		}

		/// <summary>
		/// Inline object item with its size, set by the engine in Prepare.
		/// </summary>
		public abstract class ObjectItem : ObjectItemBase
		{
			private T _width;
			private T _height;

			protected ObjectItem(C1TextBase c1Text, Style style, IC1TextInlineObject obj, int from, C1Hyperlink hyperlink)
				: base(c1Text, style, obj, from, hyperlink)
			{
			}

			public T Width
			{
				get { return _width; }
				set { _width = value; }
			}

			public T Height
			{
				get { return _height; }
				set { _height = value; }
			}
		}

		/// <summary>
		/// A line with its measured size and the position of its centre.
		/// </summary>
		public abstract class Line : LineBase
		{
			private T _width;
			private T _height;
			private T _ascent;
			private T _centerX;
			private T _centerY;
			private T _rotatedHeight;

			protected Line(int from, int lengthNoCrLf, int length, int lengthNoSpaces, bool crLf)
				: base(from, lengthNoCrLf, length, lengthNoSpaces, crLf)
			{
			}

			public T Width
			{
				get { return _width; }
				set { _width = value; }
			}

			public T Height
			{
				get { return _height; }
				set { _height = value; }
			}

			/// <summary>The distance from the line top to its baseline.</summary>
			public T Ascent
			{
				get { return _ascent; }
				set { _ascent = value; }
			}

			public T CenterX
			{
				get { return _centerX; }
				set { _centerX = value; }
			}

			public T CenterY
			{
				get { return _centerY; }
				set { _centerY = value; }
			}

			/// <summary>The line height along the axis the lines are stacked on.</summary>
			public T RotatedHeight
			{
				get { return _rotatedHeight; }
				set { _rotatedHeight = value; }
			}
		}

		/// <summary>
		/// A line range with its place in the line: TopInLine is its top below the line top.
		/// </summary>
		public abstract class LineRange : LineRangeBase
		{
			private T _topInLine;

			protected LineRange(ItemBase item, int from, int length)
				: base(item, from, length)
			{
			}

			public T TopInLine
			{
				get { return _topInLine; }
				set { _topInLine = value; }
			}

			/// <summary>The height the range gives the line.</summary>
			public abstract T Height { get; }

			/// <summary>The ascent the range gives the line (its baseline below its top).</summary>
			public abstract T Ascent { get; }

			/// <summary>The height of what is drawn.</summary>
			public abstract T ScriptHeight { get; }

			public abstract T ScriptAscent { get; }

			public abstract void MeasureHeight(Line line, C1TextBase<T> c1Text);

			/// <summary>
			/// Places the range in the line (sets TopInLine) and widens minRangeTop/maxRangeBottom
			/// to take it in.
			/// </summary>
			public abstract void MeasureTop(Line line, ref T minRangeTop, ref T maxRangeBottom);
		}

		public abstract class LineTextRange : LineRange
		{
			protected LineTextRange(ItemBase item, int from, int length)
				: base(item, from, length)
			{
			}

			public new TextItem Item
			{
				get { return (TextItem)base.Item; }
			}

			public override T Height
			{
				get { return Item.FontHeight; }
			}

			public override T Ascent
			{
				get { return Item.FontAscent; }
			}

			public override T ScriptHeight
			{
				get { return Item.ScriptFontHeight; }
			}

			public override T ScriptAscent
			{
				get { return Item.ScriptFontAscent; }
			}
		}

		/// <summary>
		/// The range of an inline object: one character; the object stands on the baseline.
		/// </summary>
		public abstract class LineObjectRange : LineRange
		{
			protected LineObjectRange(ItemBase item, int from)
				: base(item, from, 1)
			{
			}

			public new ObjectItem Item
			{
				get { return (ObjectItem)base.Item; }
			}

			public override T Height
			{
				get { return Item.Height; }
			}

			public override T Ascent
			{
				get { return Item.Height; }
			}

			public override T ScriptHeight
			{
				get { return Item.Height; }
			}

			public override T ScriptAscent
			{
				get { return Item.Height; }
			}
		}

		#endregion

		#region ** fields

		// layout sizes in the engine's coordinates
		protected internal T m_TextAlignSize;
		protected internal T m_LinesAlignSize;
		protected internal T m_RotateOffset;
		protected internal T m_SummaryHeight;
		protected internal T m_MaxLineHeight;
		protected internal T m_MaxLineWidth;
		protected internal T m_MaxRightBound;

		#endregion

		protected C1TextBase()
			: base()
		{
		}
	}
}
