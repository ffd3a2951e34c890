/*
 * Lays out and paints rich text with GDI+. CreateTextItem and CreateObjectItem build items, whose
 * Prepare reads font metrics or object sizes. InternalMeasure then picks the line stacking
 * direction and the alignment size, splits the text into lines, measures each line's ranges and
 * places every line centre for the rotation and line alignment. Tab stops and justification work
 * by turning chosen spaces into tab characters and giving each range a StringFormat with its own
 * stops, so measuring and drawing use the same TabStops. Measuring uses m_DocumentCreationGraphics
 * and painting a caller's Graphics, each inside a GraphicsContext. Drawing and queries read
 * widths, heights and centres that InternalMeasure stores, so it must run first.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using C1.Util.Win;
using C1.FenleVel.Util;
using System.Collections.Generic;
using Utils = C1.FenleVel.Utils;
using C1.WPF.TalleRen;

namespace C1.FenleVel.Util
{
	/// <summary>
	/// GDI+ text layout with double coordinates. Layout values are kept in GraphicsUnit.Document
	/// units; ConvertFromDocument and ConvertToDocument convert to and from the resolved external
	/// unit at the edges.
	/// </summary>
	internal class C1GdiPlusText : C1TextBase<double>
	{
		#region ** constants, enums, interfaces and types

		/// <summary>
		/// String format flags with MeasureTrailingSpaces flag.
		/// </summary>
		internal const StringFormatFlags c_FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

		#endregion

		#region ** fields

		/// <summary>
		/// Shared comparer created with 0.02 in the static constructor. Most length comparisons in
		/// this class go through it rather than through raw operators.
		/// </summary>
		private static Utils.FC s_FC;
		/// <summary>
		/// Shared typographic formats: s_SF for horizontal text, and s_VerticalSF, which adds
		/// DirectionVertical. SF picks one of them. Callers copy it before setting tab stops and
		/// dispose only such copies, so these instances are never changed or freed.
		/// </summary>
		private static StringFormat s_SF, s_VerticalSF;
		/// <summary>
		/// Indent converted from m_TextIndent into Document units at the start of InternalMeasure.
		/// A positive value indents paragraph first lines; a non-positive value hangs the other
		/// lines by its magnitude (see GetLineTextIndent).
		/// </summary>
		private double _textIndent;

		#endregion

		#region ** ctor

		//not private because some sealed successors need in it
		public C1GdiPlusText()
			: base()
		{
		}

		/// <summary>
		/// Both formats start from GenericTypographic, so measurements carry no default padding.
		/// NoWrap keeps each measurement on one line, MeasureTrailingSpaces counts the trailing
		/// spaces that tab and justify math depend on, and NoClip lets glyphs pass the layout
		/// rectangle.
		/// </summary>
		static C1GdiPlusText()
		{
			s_FC = new Utils.FC(0.02);
			s_SF = new StringFormat(StringFormat.GenericTypographic);
			s_VerticalSF = new StringFormat(StringFormat.GenericTypographic);
			s_SF.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
			s_VerticalSF.FormatFlags =
				StringFormatFlags.DirectionVertical | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
		}

		#endregion

		#region ** types

		/// <summary>
		/// Scoped switch of a Graphics to Document page units and anti-aliased text. The
		/// constructor saves the previous values and Dispose restores them, so the measure and draw
		/// paths wrap their work in a using block.
		/// </summary>
		private struct GraphicsContext : IDisposable
		{
			public Graphics Graphics;
			public GraphicsUnit PageUnit;
			public TextRenderingHint TextRenderingHint;

			public GraphicsContext(Graphics graphics)
			{
				Graphics = graphics;

				PageUnit = graphics.PageUnit;
				TextRenderingHint = graphics.TextRenderingHint;

				// Document units make MeasureString and Font.GetHeight return values in the same
				// unit as the layout fields.
				Graphics.PageUnit = GraphicsUnit.Document;
				Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			}

			/// <summary>
			/// Explicit implementation, reached through the using statement. Clearing Graphics
			/// makes a second call do nothing.
			/// </summary>
			void IDisposable.Dispose()
			{
				if (Graphics != null)
				{
					Graphics.PageUnit = PageUnit;
					Graphics.TextRenderingHint = TextRenderingHint;
					Graphics = null;
				}
			}
		}

		//size for text item GDI+
		public class TextItem : C1TextBase<double>.TextItem
		{
			/// <summary>
			/// Base font of the item: either the style's font itself or a new font with another
			/// face. _disposeFont records whether this item owns it and must dispose it.
			/// </summary>
			private Font _font;
			private bool _disposeFont;
			/// <summary>
			/// Smaller font created only for subscript or superscript items. When present, it is
			/// always disposed by this item.
			/// </summary>
			private Font _scriptFont;

			/// <summary>
			/// With an empty fontName the style's font is used as is, and ownership follows
			/// createdByStyle. Otherwise a font with that face is created at the same size, style
			/// and unit, and the style's font is disposed if it was created for this call. A
			/// fontGdiCharSet of int.MinValue is passed on as charset 1.
			/// </summary>
			public TextItem(C1GdiPlusText c1Text, Style style, int from, int length, string fontName, int fontGdiCharSet, C1Hyperlink hyperlink)
				: base(c1Text, style, from, length, hyperlink)
			{
				bool createdByStyle;
				Font font = style.GetFont(c1Text.Context, out createdByStyle);
				if (string.IsNullOrEmpty(fontName))
				{
					_font = font;
					_disposeFont = createdByStyle;
				}
				else
				{
					_font = new Font(fontName, font.Size, font.Style, font.Unit,
						fontGdiCharSet == int.MinValue ? (byte)1 : (byte)fontGdiCharSet, font.GdiVerticalFont);
					if (createdByStyle)
						font.Dispose();
					_disposeFont = true;
				}

				// Both script positions divide the size by 1.5, e.g. 12 pt becomes 8 pt. Normal
				// text leaves _scriptFont null, so RealFont falls back to _font.
				switch (TextPosition)
				{
					case TextPositionEnum.Subscript:
						_scriptFont = new Font(_font.FontFamily, _font.Size / 1.5f, _font.Style, _font.Unit,
							_font.GdiCharSet, _font.GdiVerticalFont);
						break;
					case TextPositionEnum.Superscript:
						_scriptFont = new Font(_font.FontFamily, _font.Size / 1.5f, _font.Style, _font.Unit,
							_font.GdiCharSet, _font.GdiVerticalFont);
						break;
				}
			}

			/// <summary>
			/// Fills the height, ascent and gap fields that range positioning reads. Heights come
			/// from GDI+ Font.GetHeight on the measuring Graphics. The ascent ratio and the line
			/// gap come from GDI TEXTMETRIC data read on the Graphics' HDC, scaled by FontHeight /
			/// tmHeight into the same unit as FontHeight.
			/// </summary>
			private void CalculateFontParams(Graphics measurementGraphics)
			{
				FontHeight = _font.GetHeight(measurementGraphics);

				// seems this works better for Neuzeit
				FontHeight += 1;

				if (_scriptFont == null)
				{
					ScriptFontHeight = FontHeight;
				}
				else
				{
					ScriptFontHeight = _scriptFont.GetHeight(measurementGraphics);
				}

				// Both LOGFONTs are filled before GetHdc, so nothing between GetHdc and ReleaseHdc
				// has to use the Graphics object itself.
				Win32.LOGFONT logFont = new Win32.LOGFONT();
				Win32.TEXTMETRIC tm = new Win32.TEXTMETRIC();
				GraphicsUtils.ToLogFont(_font, logFont);
				Win32.LOGFONT logScriptFont = new Win32.LOGFONT();
				if (TextPosition != TextPositionEnum.Normal)
				{
					GraphicsUtils.ToLogFont(_scriptFont, logScriptFont);
				}

				// While the HDC is held, the Graphics is locked. The finally releases it even when
				// a metric call throws.
				IntPtr hdc = measurementGraphics.GetHdc();
				try
				{
					// Each font handle is selected only long enough to read metrics. The previous
					// object is then reselected and the handle deleted, so no GDI font is left
					// behind.
					IntPtr hFont = Win32.CreateFontIndirect(logFont);
					IntPtr hOld = Win32.SelectObject(hdc, hFont);
					Win32.GetTextMetrics(hdc, ref tm);
					Win32.SelectObject(hdc, hOld);
					Win32.DeleteObject(hFont);

					// Scales GDI's ascent ratio onto the GDI+ height. For example, FontHeight 40,
					// tmAscent 16 and tmHeight 20 give an ascent of 32.
					FontAscent = FontHeight * tm.tmAscent / tm.tmHeight;

					if (TextPosition != TextPositionEnum.Normal)
					{
						// Only TrueType fonts, which the TMPF_TRUETYPE bit marks, have outline
						// metrics to read a line gap from; other fonts get 0. MeasureTop uses
						// LineGap to raise superscript ranges above the line top.
						if ((tm.tmPitchAndFamily & Win32.TMPF_TRUETYPE) != 0)
						{
							Win32.OUTLINETEXTMETRIC otm = new Win32.OUTLINETEXTMETRIC();
							Win32.GetOutlineTextMetrics(hdc, ref otm);
							LineGap = FontHeight * otm.otmLineGap / tm.tmHeight;
						}
						else
							LineGap = 0f;

						// tm is overwritten with the script font's metrics, so ScriptFontAscent
						// uses the smaller font's own ascent ratio.
						hFont = Win32.CreateFontIndirect(logScriptFont);
						hOld = Win32.SelectObject(hdc, hFont);
						Win32.GetTextMetrics(hdc, ref tm);
						Win32.SelectObject(hdc, hOld);
						Win32.DeleteObject(hFont);

						ScriptFontAscent = ScriptFontHeight * tm.tmAscent / tm.tmHeight;
					}
					else
					{
						// Normal items copy the base metrics into the script fields, so range code
						// can always read the script values.
						ScriptFontAscent = FontAscent;
						LineGap = 0f;
					}
				}
				finally
				{
					measurementGraphics.ReleaseHdc(hdc);
				}
			}

			/// <summary>
			/// Disposes the base font only when owned, and the script font whenever it exists. Both
			/// fields are cleared, so later calls skip them.
			/// </summary>
			public override void Dispose()
			{
				base.Dispose();

				if (_font != null && _disposeFont)
				{
					_font.Dispose();
					_font = null;
				}

				if (_scriptFont != null)
				{
					_scriptFont.Dispose();
					_scriptFont = null;
				}
			}

			/// <summary>
			/// InternalMeasure calls this inside a GraphicsContext on DocumentCreationGraphics, so
			/// the metrics computed here come out in Document units.
			/// </summary>
			public override void Prepare(C1TextBase c1Text)
			{
				base.Prepare(c1Text);

				CalculateFontParams(c1Text.DocumentCreationGraphics);
			}

			/// <summary>
			/// Exposes the base font, not the script font, even for subscript and superscript
			/// items.
			/// </summary>
			public override Style.FontRef GetFont()
			{
				return new Style.FontRef(_font, false);
			}

			public Font Font
			{
				get
				{
					return _font;
				}
			}

			public Font ScriptFont
			{
				get
				{
					return _scriptFont;
				}
			}

			/// <summary>
			/// The font actually used to measure and draw: the script font for subscript and
			/// superscript items, otherwise the base font.
			/// </summary>
			public Font RealFont
			{
				get
				{
					if (_scriptFont != null)
						return _scriptFont;
					return _font;
				}
			}

			/// <summary>
			/// Face and style come from the base font; the script font is built with the same
			/// family and style, so both agree.
			/// </summary>
			public override string FontFamilyName
			{
				get
				{
					return _font.Name;
				}
			}

			public override FontStyle FontStyle
			{
				get
				{
					return _font.Style;
				}
			}
		}

		//size for object item GDI+
		public class ObjectItem : C1TextBase<double>.ObjectItem
		{
			public ObjectItem(C1GdiPlusText c1Text, Style style, IC1TextInlineObject obj, int from, C1Hyperlink hyperlink)
				: base(c1Text, style, obj, from, hyperlink)
			{
			}

			/// <summary>
			/// Object items take their width and height straight from the object's GetSize; no font
			/// metrics are involved.
			/// </summary>
			public override void Prepare(C1TextBase c1Text)
			{
				base.Prepare(c1Text);

				SizeD size = Object.GetSize();
				Width = size.Width;
				Height = size.Height;
			}
		}

		//line for GDI+
		public class Line : C1TextBase<double>.Line
		{
			public Line(int from, int lengthNoCrLf, int length, int lengthNoSpaces, bool crLf)
				: base(from, lengthNoCrLf, length, lengthNoSpaces, crLf)
			{
			}

			/// <summary>
			/// Chooses the range class by item type. GDI+ text items get a LineTextRange; any other
			/// item is treated as an object range, which takes only its start index.
			/// </summary>
			protected override LineRangeBase CreateRange(ItemBase item, int from, int length)
			{
				if (item is C1GdiPlusText.TextItem)
					return new LineTextRange(item, from, length);

				return new LineObjectRange(item, from);
			}
		}

		//store data for tab stops: filled char, char indexes for affecting on and fraction's width
		public class TabStops : ICloneable
		{
			/// <summary>
			/// Parallel arrays with one entry per stop, in the order added. CharIndexes are indexes
			/// inside the range text where a space or tab acts as a tab. Positions are distances
			/// from the previous stop. FillChars holds the leader characters. HasFilledTabStops
			/// turns true once any leader is not empty.
			/// </summary>
			public bool HasFilledTabStops;
			public int[] CharIndexes;
			public float[] Positions;
			public char[] FillChars;

			/// <summary>
			/// Grows every array by one and turns the absolute offset into an increment by
			/// subtracting all earlier entries. StringFormat.SetTabStops reads each value after the
			/// first as the distance from the previous stop. For example, absolute offsets 100, 250
			/// and 400 are stored as 100, 150 and 150.
			/// </summary>
			public void AddTabStop(int charIndex, double positionFromStartOfRange, char fillChar)
			{
				Array.Resize<int>(ref CharIndexes, (CharIndexes == null) ? 1 : CharIndexes.Length + 1);
				Array.Resize<float>(ref Positions, (Positions == null) ? 1 : Positions.Length + 1);
				Array.Resize<char>(ref FillChars, (FillChars == null) ? 1 : FillChars.Length + 1);

				for (int i = 0; i < Positions.Length - 1; i++)
					positionFromStartOfRange -= (float)Positions[i];

				CharIndexes[CharIndexes.Length - 1] = charIndex;
				Positions[Positions.Length - 1] = (float)positionFromStartOfRange;
				FillChars[FillChars.Length - 1] = fillChar;

				HasFilledTabStops = HasFilledTabStops || !IsEmptyFillChar(fillChar);
			}

			/// <summary>
			/// Deep copy of each array, so a clone can take more stops without changing the source.
			/// </summary>
			public TabStops Clone()
			{
				return new TabStops()
				{
					HasFilledTabStops = HasFilledTabStops,
					CharIndexes = (CharIndexes != null) ? (int[])CharIndexes.Clone() : null,
					Positions = (Positions != null) ? (float[])Positions.Clone() : null,
					FillChars = (FillChars != null) ? (char[])FillChars.Clone() : null
				};
			}

			object ICloneable.Clone()
			{
				return Clone();
			}
		}

		//range for text item GDI+
		public class LineTextRange : C1TextBase<double>.LineTextRange
		{
			/// <summary>
			/// Width of the range on the line in Document units, set by CalculateLineWidth and
			/// including tab and justify spacing. The fill-char loops in GetInfo and Draw compare
			/// measured text against it.
			/// </summary>
			private double _width;
			/// <summary>
			/// Created on the first AddTabStop. While it is null, the range text is measured and
			/// drawn as plain text with the shared format.
			/// </summary>
			private TabStops _tabStops;

			public LineTextRange(ItemBase item, int from, int length)
				: base(item, from, length)
			{
			}

			/// <summary>
			/// positionFromStartOfRange is measured from this range's start. It is narrowed to
			/// float because StringFormat takes float stops.
			/// </summary>
			public void AddTabStop(int charIndex, double positionFromStartOfRange, char fillChar)
			{
				if (_tabStops == null)
					_tabStops = new TabStops();

				_tabStops.AddTabStop(charIndex, (float)positionFromStartOfRange, fillChar);
			}

			/// <summary>
			/// Does nothing; MeasureLines reads the range's Height and Ascent as they already are.
			/// </summary>
			public override void MeasureHeight(C1TextBase<double>.Line line, C1TextBase<double> c1Text)
			{
			}

			/// <summary>
			/// Places the range vertically. Normal text lines its ascent up with the line ascent:
			/// line ascent 30 and range ascent 24 give a top of 6. Superscript starts LineGap above
			/// the line top, and subscript ends at the line bottom. minRangeTop and maxRangeBottom
			/// widen to cover the result, and MeasureLines later uses them to shift ranges and grow
			/// the line.
			/// </summary>
			public override void MeasureTop(C1TextBase<double>.Line line, ref double minRangeTop, ref double maxRangeBottom)
			{
				switch (Item.TextPosition)
				{
					case TextPositionEnum.Normal:
						TopInLine = line.Ascent - Ascent;
						break;
					case TextPositionEnum.Superscript:
						TopInLine = -Item.LineGap;
						break;
					case TextPositionEnum.Subscript:
						TopInLine = line.Height - ScriptHeight;
						break;
				}

				if (s_FC.L(TopInLine, minRangeTop))
					minRangeTop = TopInLine;

				if (s_FC.G(TopInLine + ScriptHeight, maxRangeBottom))
					maxRangeBottom = TopInLine + ScriptHeight;
			}

			/// <summary>
			/// Measures the first length characters of the range. Spaces in [replaceStartIndex,
			/// replaceStartIndex + replaceLength) become tabs, and the stops gathered so far are
			/// applied. The result is where text already laid out with justify stops ends.
			/// CalculateLineWidth uses it to place each next space stop and to set the range's
			/// final width.
			/// </summary>
			public double GetWidthForJustify(C1GdiPlusText c1Text, Line line, int length, int replaceStartIndex, int replaceLength)
			{
				StringBuilder sb = new StringBuilder(c1Text.Substring(line.From + From, length));
				sb.Replace(' ', '\t', replaceStartIndex, replaceLength);

				StringFormat sf = c1Text.SF;
				if (_tabStops != null)
				{
					// Stops go on a copy of the shared format; the finally disposes only such a
					// copy.
					sf = new StringFormat(c1Text.SF);
					sf.SetTabStops(0f, _tabStops.Positions);
				}

				try
				{
					return c1Text.MeasureStringWidth(c1Text.m_DocumentCreationGraphics, sb.ToString(), Item.RealFont, sf);
				}
				finally
				{
					if (sf != c1Text.SF)
						sf.Dispose();
				}
			}

			/// <summary>
			/// Finds one character by measuring its character range in the range text, laid out
			/// from (0, 0) with no size limit and with the range's tab stops. The result is
			/// relative to the range start. An empty rectangle comes back when GDI+ does not give
			/// exactly one region.
			/// </summary>
			public RectangleD GetCharRect(C1GdiPlusText c1Text, Line line, int charIndex)
			{
				using (StringFormat sf = new StringFormat(c1Text.SF))
				{
					if (_tabStops != null && _tabStops.Positions.Length > 0)
					{
						sf.SetTabStops(0f, _tabStops.Positions);
					}
					sf.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(charIndex, 1) });

					string text = c1Text.Substring(line.From + From, Length);
					Region[] r = c1Text.m_DocumentCreationGraphics.MeasureCharacterRanges(text,
						Item.RealFont, new RectangleF(0f, 0f, float.MaxValue, float.MaxValue), sf);
					try
					{
						if (r == null || r.Length != 1)
							return RectangleD.Empty;

						return r[0].GetBounds(c1Text.m_DocumentCreationGraphics);
					}
					finally
					{
						// Every returned region is disposed, including when the empty rectangle is
						// returned.
						for (int i = 0; i < r.Length; i++)
							r[i].Dispose();
					}
				}
			}

			/// <summary>
			/// Returns the range text and, when tab stops exist, one entry per character of extra
			/// advance in ConvertToEm100 units. Ordinary characters get NaN. Each tab gets its stop
			/// increment minus the width of the text since the previous tab. Leader characters are
			/// inserted exactly as in Draw, each with its own NaN entry, so the array stays aligned
			/// with the returned text. Without stops, charWidth is null.
			/// </summary>
			public void GetInfo(C1GdiPlusText c1Text, Line line, Graphics graphics, out string text, out double[] charWidth)
			{
				text = c1Text.Substring(From + line.From, Length);
				if (_tabStops == null || _tabStops.Positions.Length <= 0)
				{
					charWidth = null;
					return;
				}

				Font f = Item.RealFont;
				StringFormat sf = c1Text.SF;
				if (_tabStops != null && _tabStops.Positions.Length > 0)
				{
					sf = new StringFormat(c1Text.SF);
					sf.SetTabStops(0f, _tabStops.Positions);
				}

				try
				{
					StringBuilder sb = new StringBuilder(c1Text.Substring(From + line.From, Length));
					for (int i = 0; i < _tabStops.CharIndexes.Length; i++)
					{
						// Only spaces become tabs; a slot that already holds a tab is left as it
						// is.
						if (sb[_tabStops.CharIndexes[i]] == ' ')
							sb[_tabStops.CharIndexes[i]] = '\t';
					}
					text = sb.ToString();
					List<double> data = new List<double>(text.Length);
					for (int i = 0; i < text.Length; i++)
						data.Add(double.NaN);
					int dfCharIndex = 0, prevTab = 0;
					for (int i = 0; i < _tabStops.FillChars.Length; i++)
					{
						char fillChar = _tabStops.FillChars[i];
						int charIndex = _tabStops.CharIndexes[i];

						if (!C1TextBase.IsEmptyFillChar(fillChar))
						{
							string newText;

							// Adds one leader character before the tab at a time, for as long as
							// the measured width stays equal to _width under s_FC. The first
							// insertion that changes the width is dropped. dfCharIndex counts
							// every inserted character, so later stop indexes are shifted by that
							// amount.
							for (; ; )
							{
								newText = text.Insert(charIndex + dfCharIndex, new string(fillChar, 1));
								float nw = c1Text.MeasureStringWidth(graphics, newText, f, sf);
								if (!s_FC.EQ(nw, _width))
									break;
								text = newText;
								data.Insert(charIndex + dfCharIndex, double.NaN);
								dfCharIndex++;
							}
						}

						// The text since the previous tab, starting with that tab character, is
						// measured with the shared format and no stops.
						string textBeforeTab = text.Substring(prevTab, charIndex + dfCharIndex - prevTab);
						float tbtw = c1Text.MeasureStringWidth(graphics, textBeforeTab, f, c1Text.SF);
						// Worked example: a gap of 300 with a 12 pt font gives 300 * 72 / 3 / 12 =
						// 600.
						data[charIndex + dfCharIndex] = c1Text.ConvertToEm100(_tabStops.Positions[i] - tbtw, f.SizeInPoints);
						prevTab = charIndex + dfCharIndex;
					}
					charWidth = data.ToArray();
				}
				finally
				{
					if (sf != c1Text.SF)
						sf.Dispose();
				}
			}

			/// <summary>
			/// Paints the range at the top-left of bounds. It uses RealFont, or an underlined copy
			/// when forceUnderline asks for one, and a copy of the shared format carrying this
			/// range's stops. Spaces at stop indexes become tabs, and leader characters are added
			/// as in GetInfo, so the painted text matches the widths computed during layout.
			/// </summary>
			public void Draw(C1GdiPlusText c1Text, Line line, Graphics graphics, RectangleD bounds, Color foreColor, bool forceUnderline)
			{
				Font f = Item.RealFont;
				if (forceUnderline && !f.Underline)
					f = new Font(f, f.Style | FontStyle.Underline);
				StringFormat sf = c1Text.SF;
				if (_tabStops != null && _tabStops.Positions.Length > 0)
				{
					sf = new StringFormat(c1Text.SF);
					sf.SetTabStops(0f, _tabStops.Positions);
				}

				try
				{
					string text;
					if (_tabStops == null)
					{
						text = c1Text.Substring(From + line.From, Length);
					}
					else
					{
						StringBuilder sb = new StringBuilder(c1Text.Substring(From + line.From, Length));
						for (int i = 0; i < _tabStops.CharIndexes.Length; i++)
						{
							if (sb[_tabStops.CharIndexes[i]] == ' ')
								sb[_tabStops.CharIndexes[i]] = '\t';
						}
						text = sb.ToString();
					}

					if (_tabStops != null && _tabStops.HasFilledTabStops)
					{
						int dfCharIndex = 0;
						for (int i = 0; i < _tabStops.FillChars.Length; i++)
						{
							char fillChar = _tabStops.FillChars[i];
							int charIndex = _tabStops.CharIndexes[i];

							if (!C1TextBase.IsEmptyFillChar(fillChar))
							{
								string newText;

								for (; ; )
								{
									newText = text.Insert(charIndex + dfCharIndex, new string(fillChar, 1));
									float nw = c1Text.MeasureStringWidth(graphics, newText, f, sf);
									if (!s_FC.EQ(nw, _width))
										break;
									text = newText;
									dfCharIndex++;
								}
							}
						}
						using (SolidBrush brush = new SolidBrush(foreColor))
							graphics.DrawString(text, f, brush, (float)bounds.X, (float)bounds.Y, sf);
					}
					else
					{
						using (SolidBrush brush = new SolidBrush(foreColor))
							graphics.DrawString(text, f, brush, (float)bounds.X, (float)bounds.Y, sf);
					}
				}
				finally
				{
					// Only the copies made in this method are disposed; RealFont and the shared
					// formats belong elsewhere.
					if (f != Item.RealFont)
						f.Dispose();
					if (sf != c1Text.SF)
						sf.Dispose();
				}
			}
			/// <summary>
			/// Narrows the base item to the GDI+ TextItem. The cast throws if a text range was
			/// built on any other item type.
			/// </summary>
			public new TextItem Item
			{
				get
				{
					return (TextItem)base.Item;
				}
			}

			public double Width
			{
				get
				{
					return _width;
				}
				set
				{
					_width = value;
				}
			}
			/// <summary>
			/// The height and ascent of the font actually used, taken from the item's metrics. They
			/// drive MeasureTop and the range rectangles.
			/// </summary>
			public override double ScriptHeight
			{
				get
				{
					return Item.ScriptFontHeight;
				}
			}

			public override double ScriptAscent
			{
				get
				{
					return Item.ScriptFontAscent;
				}
			}
		}

		//range for object item GDI+
		public class LineObjectRange : C1TextBase<double>.LineObjectRange
		{
			public LineObjectRange(ItemBase item, int from)
				: base(item, from)
			{
			}

			/// <summary>
			/// Object ranges need no extra height work; Height and Ascent are used as they are.
			/// </summary>
			public override void MeasureHeight(C1TextBase<double>.Line line, C1TextBase<double> c1Text)
			{
			}

			/// <summary>
			/// Objects sit on the baseline: their top is the line ascent minus their own ascent,
			/// and their full Height widens maxRangeBottom.
			/// </summary>
			public override void MeasureTop(C1TextBase<double>.Line line, ref double minRangeTop, ref double maxRangeBottom)
			{
				TopInLine = line.Ascent - Ascent;

				if (s_FC.L(TopInLine, minRangeTop))
					minRangeTop = TopInLine;

				if (s_FC.G(TopInLine + Height, maxRangeBottom))
					maxRangeBottom = TopInLine + Height;
			}

			/// <summary>
			/// Narrows the clip to the range bounds while the object paints into the four corners,
			/// then restores the saved clip. Graphics.Clip returns a copy, so that copy is disposed
			/// after being put back.
			/// </summary>
			public void Draw(C1GdiPlusText c1Text, Line line, Graphics graphics, RectangleD bounds)
			{
				Region clip = graphics.Clip;
				try
				{
					graphics.SetClip(bounds.ToRectangleF(), CombineMode.Intersect);
					this.Item.Object.Draw(graphics, bounds.TopLeft, bounds.TopRight, bounds.BottomRight, bounds.BottomLeft);
				}
				finally
				{
					graphics.Clip = clip;
					clip.Dispose();
				}
			}

			/// <summary>
			/// An object fragment reports its text and a single advance: the item width converted
			/// with ConvertToEm100 against the point size of the style's font.
			/// </summary>
			public void GetInfo(C1GdiPlusText c1Text, Line line, Graphics graphics, out string text, out double[] charWidth)
			{
				text = c1Text.Substring(line.From + From, Length);
				charWidth = new double[] { c1Text.ConvertToEm100(Item.Width, Item.Style.GetFont(c1Text.Context).Font.SizeInPoints) };
			}

			public double Width
			{
				get
				{
					return Item.Width;
				}
			}
		}

		#endregion

		#region ** methods

		/// <summary>
		/// Converts a value from m_DocumentResolvedUnit into UnitTypeEnum.Document, the unit layout
		/// runs in, using m_DocumentCreationDpi for the source side. ConvertToDocument does the
		/// reverse.
		/// </summary>
		private double ConvertFromDocument(double value)
		{
			return Utils.ConvertUnits(value, m_DocumentResolvedUnit, UnitTypeEnum.Document, m_DocumentCreationDpi, 0f);
		}

		/// <summary>
		/// Multiplies by 72 / 3 and divides by the font size in points. For example, 150 at 12 pt
		/// gives 150 * 24 / 12 = 300.
		/// </summary>
		private double ConvertToEm100(double v, float fontSizeInPoints)
		{
			double r = v * 72 / 3;
			return r / fontSizeInPoints;
		}

		private double ConvertToDocument(double value)
		{
			return Utils.ConvertUnits(value, UnitTypeEnum.Document, m_DocumentResolvedUnit, 0f, m_DocumentCreationDpi);
		}

		/// <summary>
		/// Point form of ConvertToDocument, used for rotated corner points.
		/// </summary>
		private PointD ConvertToDocument(PointD value)
		{
			return Utils.ConvertUnits(value, UnitTypeEnum.Document, m_DocumentResolvedUnit, 0f, 0f, m_DocumentCreationDpi, m_DocumentCreationDpi);
		}

		/// <summary>
		/// Resolves how lines stack. It sets m_HorzDirection and m_VertDirection to -1, 0 or 1 from
		/// the sign of sin or cos. It also maps autoWidth and autoHeight onto AutoTextSize (along
		/// the text) and AutoLinesSize (across the lines).
		/// </summary>
		private void CalculateDirections(double maxWidth, double maxHeight, bool autoWidth, bool autoHeight)
		{
			//=== horzDirection = 1 && vertDirection = 0 : text direction is "to the right"
			//=== horzDirection = -1 && vertDirection = 0 : text direction is "to the left"
			//=== horzDirection = 0 && vertDirection = 1 : text direction is "to the bottom"
			//=== horzDirection = 0 && vertDirection = -1 : text direction is "to the top"

			LinesDirectionEnum linesDirection = LinesDirection;
			// For Auto, angles of 0 or 180 stack lines vertically and 90 or 270 horizontally.
			// Other angles prefer the axis that auto-sizes. When both sizes are fixed, the shorter
			// projected span wins: width 1000 at cos 0.5 gives 2000, height 600 at sin 0.8 gives
			// 750, so Vertical is chosen.
			if (linesDirection == LinesDirectionEnum.Auto)
			{
				if (s_AngleFC.EQ(m_NormalAngle, 0) || s_AngleFC.EQ(m_NormalAngle, 180f))
					linesDirection = LinesDirectionEnum.Vertical;
				else if (s_AngleFC.EQ(m_NormalAngle, 90f) || s_AngleFC.EQ(m_NormalAngle, 270f))
					linesDirection = LinesDirectionEnum.Horizontal;
				else if (autoWidth && autoHeight)
					linesDirection = (Math.Abs(m_Cos) > Math.Abs(m_Sin)) ? LinesDirectionEnum.Horizontal : LinesDirectionEnum.Vertical;
				else if (autoWidth && !autoHeight)
					linesDirection = LinesDirectionEnum.Horizontal;
				else if (!autoWidth && autoHeight)
					linesDirection = LinesDirectionEnum.Vertical;
				else
					linesDirection = (Math.Abs(maxWidth / m_Cos) < Math.Abs(maxHeight / m_Sin)) ? LinesDirectionEnum.Horizontal : LinesDirectionEnum.Vertical;
			}

			// Vertical stacking runs text along x, so autoWidth sizes the text; horizontal
			// stacking swaps the roles.
			if (linesDirection == LinesDirectionEnum.Vertical)
			{
				m_VertDirection = Math.Sign(m_Cos);
				m_HorzDirection = 0;
				AutoTextSize = autoWidth;
				AutoLinesSize = autoHeight;
			}
			else
			{
				m_HorzDirection = Math.Sign(m_Sin);
				m_VertDirection = 0;
				AutoLinesSize = autoWidth;
				AutoTextSize = autoHeight;
			}
		}

		/// <summary>
		/// Counts the lines that fit in space along the stacking axis, adding each line's spaced
		/// height, and reports the fitted size in the resolved unit. With space 100, height 30 and
		/// spaced height 36, two lines reach 72. The third line's 108 and 102 both exceed 100, so
		/// the size becomes 72 - (36 - 30) = 66 with 2 lines. With space 105, the plain 102 fits,
		/// giving 102 with 3 lines.
		/// </summary>
		private void CheckFittedLines(double space, out double fittedSize, out int fittedCount)
		{
			fittedSize = 0;
			fittedCount = 0;

			double prevSpacing = 0f;
			double prevHeight = 0f;
			fittedCount = 0;
			while (fittedCount < m_Lines.Count)
			{
				Line line = (Line)m_Lines[fittedCount];

				double spacingHeight = GetLineSpacingRotatedHeight(line);
				double height = line.RotatedHeight;
				if (s_FC.G(fittedSize + spacingHeight, space) || s_FC.G(fittedSize + height, space))
				{
					if (s_FC.G(fittedSize + height, space))
						fittedSize -= prevSpacing - prevHeight;
					else
					{
						fittedSize += height;
						fittedCount++;
					}
					fittedSize = ConvertToDocument(fittedSize);
					return;
				}
				fittedSize += spacingHeight;
				prevSpacing = spacingHeight;
				prevHeight = height;
				fittedCount++;
			}
			// When every line fits, the last line's trailing spacing is replaced by its plain
			// height.
			if (fittedCount >= m_Lines.Count)
			{
				fittedCount = m_Lines.Count;
				fittedSize = ConvertToDocument(fittedSize - prevSpacing + prevHeight);
			}
		}

		private double GetLineTextIndent(int lineIndex)
		{
			if ((lineIndex == 0 && IsNewParagraph) || (lineIndex > 0 && m_Lines[lineIndex - 1].CrLf))
			{
				if (!s_FC.LEQ(_textIndent, 0))
					return _textIndent;
				else
					return 0;
			}
			else
			{
				if (!s_FC.LEQ(_textIndent, 0))
					return 0;
				else
					return Math.Abs(_textIndent);
			}
		}

		/// <summary>
		/// Distance from one line's start to the next: RotatedHeight times LineSpacing, e.g. 40 *
		/// 1.5 = 60.
		/// </summary>
		private double GetLineSpacingRotatedHeight(Line line)
		{
			return line.RotatedHeight * LineSpacing;
		}

		/// <summary>
		/// Shared format for the current orientation. Callers copy it before adding stops and
		/// dispose only their copies.
		/// </summary>
		internal StringFormat SF
		{
			get
			{
				if (!VerticalText)
					return s_SF;
				else
					return s_VerticalSF;
			}
		}

		/// <summary>
		/// Returns the advance along the text direction: the width for horizontal text, the height
		/// for vertical text. Int32.MaxValue as the layout width, together with NoWrap, keeps the
		/// text on one line.
		/// </summary>
		private float MeasureStringWidth(Graphics g, string s, Font font, StringFormat sf)
		{
			SizeF size = g.MeasureString(s, font, Int32.MaxValue, sf);
			if (!VerticalText)
				return size.Width;
			else
				return size.Height;
		}

		/// <summary>
		/// from is an absolute index into m_Text. Object items return their stored width whatever
		/// from and length are.
		/// </summary>
		private double GetTextRangeWidth(ItemBase item, int from, int length)
		{
			if (item is ObjectItem)
			{
				return ((ObjectItem)item).Width;
			}
			else
			{
				string itemTextRange = Substring(from, length);
				return MeasureStringWidth(m_DocumentCreationGraphics, itemTextRange, ((TextItem)item).RealFont, SF);
			}
		}

		/// <summary>
		/// An object range reports its whole size at the origin; a text range measures the single
		/// character through GDI+ character ranges.
		/// </summary>
		private RectangleD GetCharRect(Line line, LineRange range, int charIndex)
		{
			if (range is LineObjectRange)
			{
				LineObjectRange objRange = (LineObjectRange)range;
				return new RectangleD(0, 0, objRange.Width, objRange.Height);
			}
			else
			{
				LineTextRange textRange = (LineTextRange)range;
				return textRange.GetCharRect(this, line, charIndex);
			}
		}

		/// <summary>
		/// Sums widths over [from, from + length), splitting at item boundaries because each item
		/// may use its own font; a length of -1 runs to the end of the last item. A span covering
		/// the last 3 chars of item 0, all of item 1 and 2 chars of item 2 is measured as three
		/// pieces.
		/// </summary>
		private double GetTextWidth(int from, int length)
		{
			int startItemIndex, startCharIndexInItem;
			GetItemByCharIndex(from, out startItemIndex, out startCharIndexInItem);

			int endItemIndex, endCharIndexInItem;
			if (length == -1)
			{
				endItemIndex = m_Items.Count - 1;
				endCharIndexInItem = m_Items[endItemIndex].Length - 1;
			}
			else
				GetItemByCharIndex(from + length - 1, out endItemIndex, out endCharIndexInItem);

			double width;
			if (startItemIndex == endItemIndex)
				width = GetTextRangeWidth(m_Items[startItemIndex], from, length);
			else
			{
				width = GetTextRangeWidth(m_Items[startItemIndex], m_Items[startItemIndex].From + startCharIndexInItem,
					m_Items[startItemIndex].Length - startCharIndexInItem);
				for (int i = startItemIndex + 1; i < endItemIndex; i++)
					width += GetTextRangeWidth(m_Items[i], m_Items[i].From, m_Items[i].Length);
				width += GetTextRangeWidth(m_Items[endItemIndex], m_Items[endItemIndex].From, endCharIndexInItem + 1);
			}
			return width;
		}

		/// <summary>
		/// Greedy wrapping. Each line grows one character at a time while lineRight, which starts
		/// at the indent, follows tab stops with left, center and right alignment. The line ends at
		/// CR/LF, at a tab whose stop lies beyond m_TextAlignSize, or when a character pushes
		/// lineRight past that size. The break is then moved by FindLineBreak, or forced one
		/// character forward when nothing fit. Trailing spaces are excluded from lengthNoSpaces.
		/// </summary>
		private void BuildLinesWrap()
		{
			int pos = 0;
			while (pos < m_Text.Length)
			{
				int lineStart = pos;
				int segmentStart = lineStart;
				TabAlignmentEnum tabAlignment = TabAlignmentEnum.Left;
				double textIndent = GetLineTextIndent(m_Lines.Count);
				double prevTabEnd = textIndent;
				double tabPosition = textIndent;
				double lineRight = textIndent;

				while (pos < m_Text.Length && m_Text[pos] != '\r' && m_Text[pos] != '\n')
				{
					if (m_Text[pos] == '\t')
					{
						int tabIndex = 0;
						// Takes the first stop strictly right of the current end. When there is
						// none, a default tab of four font heights past the current end is used.
						while (tabIndex < m_TabPositions.Count && s_FC.LEQ(GetTabPosition(tabIndex), lineRight))
							tabIndex++;

						if (tabIndex < m_TabPositions.Count)
						{
							// A tab whose stop lies beyond the alignment size ends the line, and
							// the tab stays on that line.
							if (s_FC.G(GetTabPosition(tabIndex), m_TextAlignSize))
							{
								pos++;
								break;
							}
							prevTabEnd = lineRight;
							tabPosition = GetTabPosition(tabIndex);
							tabAlignment = m_TabPositions[tabIndex].Alignment;
						}
						else
						{
							int itemIndex, charIndexInItem;
							GetItemByCharIndex(pos, out itemIndex, out charIndexInItem);
							TextItem item = m_Items[itemIndex] as TextItem;
							double defaultTabWidth = item.RealFont.GetHeight(m_DocumentCreationGraphics) * 4f;
							if (s_FC.G(lineRight + defaultTabWidth, m_TextAlignSize))
							{
								pos++;
								break;
							}
							prevTabEnd = lineRight;
							tabPosition = lineRight + defaultTabWidth;
							tabAlignment = TabAlignmentEnum.Left;
						}
						lineRight = tabPosition;
						pos++;
						segmentStart = pos;
					}
					else
					{
						// The whole segment since the last tab is remeasured on every character
						// instead of summing per-character widths. Center tabs centre the segment
						// on the stop and right tabs end it there, unless that would overlap
						// prevTabEnd, in which case the segment simply follows prevTabEnd. With
						// stop 500, segment 80 and prevTabEnd 300, center gives 540 and right
						// gives 500.
						double segmentWidth = GetTextWidth(segmentStart, pos - segmentStart + 1);
						switch (tabAlignment)
						{
							case TabAlignmentEnum.Center:
								if (s_FC.GEQ(tabPosition - segmentWidth / 2, prevTabEnd))
									lineRight = tabPosition + segmentWidth / 2;
								else
									lineRight = prevTabEnd + segmentWidth;
								break;
							case TabAlignmentEnum.Right:
								if (s_FC.GEQ(tabPosition - segmentWidth, prevTabEnd))
									lineRight = tabPosition;
								else
									lineRight = prevTabEnd + segmentWidth;
								break;
							default:
								lineRight = tabPosition + segmentWidth;
								break;
						}

						// The overflowing character is not consumed; the break search starts from
						// it.
						if (s_FC.G(lineRight, m_TextAlignSize))
							break;
						pos++;
					}
				}

				bool crLf = pos < m_Text.Length && (m_Text[pos] == '\r' || m_Text[pos] == '\n');
				if (pos < m_Text.Length && m_Text[pos] != '\r' && m_Text[pos] != '\n')
				{
					// Even when the first character alone overflows, the line takes that one
					// character, so pos always advances.
					if (pos == lineStart)
						pos++;
					else
						FindLineBreak(lineStart, ref pos);
				}

				// lineEnd excludes the terminator. FindEndOfLineBreak then advances pos, and the
				// gap between lineEnd and pos is the part of length beyond lengthNoCrLf.
				int lineEnd = pos;
				FindEndOfLineBreak(m_Text, ref pos);

				int lineEndNoSpaces = lineEnd;
				while (lineEndNoSpaces > lineStart && m_Text[lineEndNoSpaces - 1] == ' ')
					lineEndNoSpaces--;

				m_Lines.Add(CreateLine(lineStart, lineEnd - lineStart, pos - lineStart, lineEndNoSpaces - lineStart, crLf));
			}
		}

		/// <summary>
		/// Advances one character. When it leaves a range, it skips any following empty ranges,
		/// resets the in-range index to 0 and returns true, so callers can close the finished
		/// range. rangeIndex can end equal to line.Count after the last range.
		/// </summary>
		private bool NextCharInLine(Line line, ref int charIndex, ref int rangeIndex, ref int charIndexInRange)
		{
			charIndex++;
			charIndexInRange++;
			if (charIndexInRange < line[rangeIndex].Length)
				return false;

			do
			{
				rangeIndex++;
			}
			while (rangeIndex < line.Count && line[rangeIndex].Length == 0);

			charIndexInRange = 0;
			return true;
		}

		/// <summary>
		/// Tab positions are stored in the resolved unit and converted on every read.
		/// </summary>
		private double GetTabPosition(int tabIndex)
		{
			return ConvertFromDocument(m_TabPositions[tabIndex].Position);
		}

		/// <summary>
		/// Sets line.Width and every text range's Width, and records tab stops on ranges so Draw
		/// reproduces the layout. A line without tabs sums measured range widths. A line with tabs
		/// replays BuildLinesWrap's tab logic range by range. A justified line then spreads the
		/// spare width over the spaces after its last tab, each becoming a tab stop.
		/// </summary>
		private void CalculateLineWidth(int lineIndex)
		{
			Line line = (Line)m_Lines[lineIndex];
			int lineEnd = line.From + GetLineTextLength(line);
			int startCharIndex = -1;
			int startRangeIndex = -1;
			int startCharIndexInRange = -1;
			int spaceCount = 0;

			bool hasTabs = false;
			for (int i = line.From; i < lineEnd && !hasTabs; i++)
			{
				if (m_Text[i] == '\t')
					hasTabs = true;
			}

			if (!hasTabs)
			{
				line.Width = 0;
				foreach (LineRangeBase rangeBase in line)
				{
					LineTextRange textRange = rangeBase as LineTextRange;
					if (textRange != null)
					{
						string text = Substring(line.From + textRange.From, textRange.Length);
						textRange.Width = MeasureStringWidth(m_DocumentCreationGraphics, text, textRange.Item.RealFont, SF);
						line.Width += textRange.Width;
					}
					else
						line.Width += ((LineObjectRange)rangeBase).Width;
				}

				// Without tabs, justification starts just before the line's first character (range
				// 0, index -1) and counts every space in the line.
				startCharIndex = line.From - 1;
				startRangeIndex = 0;
				startCharIndexInRange = -1;
				for (int i = line.From; i < lineEnd; i++)
				{
					if (m_Text[i] == ' ')
						spaceCount++;
				}
			}
			else
			{
				// tabRangeStart is where the range holding the current tab starts, and prevTabEnd
				// is where the text before that tab ends. lineRight is the running right edge.
				// segmentWidth is the text since the tab across ranges: prevRangesWidth plus the
				// part in the current range. tabRangeCorrection adjusts the width of the range
				// that holds the tab.
				double textIndent = GetLineTextIndent(lineIndex);
				double tabRangeStart = textIndent;
				double tabRangeCorrection = 0;
				double rangeStart = textIndent;
				int rangeIndex = 0;
				int segmentStart = 0;
				int charIndexInRange = 0;
				double tabPosition = textIndent;
				TabAlignmentEnum tabAlignment = TabAlignmentEnum.Left;
				char fillChar = ' ';
				double prevTabEnd = textIndent;
				double lineRight = textIndent;
				double segmentWidth = 0;
				double prevRangesWidth = 0;
				double rangeSegmentWidth = 0;
				int charIndex = line.From;
				bool overflow = false;

				while (charIndex < lineEnd)
				{
					if (m_Text[charIndex] == '\t')
					{
						// At each new tab, the previous tab gets its stop, now that its segment is
						// known. The stop sits where that segment starts, measured from the start
						// of the range that holds the tab. That range's width is corrected for any
						// alignment shift.
						if (startRangeIndex >= 0)
						{
							LineTextRange tabRange = line[startRangeIndex] as LineTextRange;
							tabRange.AddTabStop(startCharIndexInRange, lineRight - segmentWidth - tabRangeStart, fillChar);
							tabRange.Width -= tabRangeCorrection - (lineRight - prevTabEnd - segmentWidth);
						}

						int tabIndex = 0;
						while (tabIndex < m_TabPositions.Count && s_FC.LEQ(GetTabPosition(tabIndex), lineRight))
							tabIndex++;

						if (tabIndex < m_TabPositions.Count)
						{
							tabPosition = GetTabPosition(tabIndex);
							tabAlignment = m_TabPositions[tabIndex].Alignment;
							fillChar = m_TabPositions[tabIndex].FillChar;
						}
						else
						{
							// The default tab width comes from the font of the range that contains
							// the tab.
							LineTextRange range = line[rangeIndex] as LineTextRange;
							double defaultTabWidth = range.Item.RealFont.GetHeight(m_DocumentCreationGraphics) * 4f;
							tabPosition = lineRight + defaultTabWidth;
							tabAlignment = TabAlignmentEnum.Left;
							fillChar = ' ';
						}

						// The tab just found becomes the current one. spaceCount restarts here, so
						// justification only stretches spaces after the last tab.
						overflow = false;
						startCharIndex = charIndex;
						startRangeIndex = rangeIndex;
						startCharIndexInRange = charIndexInRange;
						tabRangeStart = rangeStart;
						prevTabEnd = lineRight;
						lineRight = tabPosition;
						segmentWidth = 0;
						prevRangesWidth = 0;
						segmentStart = charIndexInRange + 1;
						spaceCount = 0;
					}
					else
					{
						if (m_Text[charIndex] == ' ')
							spaceCount++;

						// Width of the segment's part inside the current range, remeasured from
						// segmentStart. Adding prevRangesWidth gives the full segment width across
						// ranges.
						rangeSegmentWidth = GetTextRangeWidth(line[rangeIndex].Item, line.From + line[rangeIndex].From + segmentStart,
							charIndexInRange - segmentStart + 1);
						segmentWidth = prevRangesWidth + rangeSegmentWidth;

						switch (tabAlignment)
						{
							case TabAlignmentEnum.Center:
								if (s_FC.GEQ(tabPosition - segmentWidth / 2, prevTabEnd))
									lineRight = tabPosition + segmentWidth / 2;
								else
								{
									lineRight = prevTabEnd + segmentWidth;
									// overflow marks a centred or right-aligned segment that no
									// longer fits before its stop. The last stop is then moved one
									// unit further.
									overflow = true;
								}
								// When the segment spans ranges, the current range starts where
								// its own part begins after the alignment shift.
								if (startRangeIndex != rangeIndex && startRangeIndex >= 0)
									rangeStart = lineRight - rangeSegmentWidth;
								break;
							case TabAlignmentEnum.Right:
								if (s_FC.GEQ(tabPosition - segmentWidth, prevTabEnd))
									lineRight = tabPosition;
								else
								{
									lineRight = prevTabEnd + segmentWidth;
									overflow = true;
								}
								if (startRangeIndex != rangeIndex && startRangeIndex >= 0)
									rangeStart = lineRight - rangeSegmentWidth;
								break;
							default:
								lineRight = tabPosition + segmentWidth;
								break;
						}
					}

					// On leaving a range, its width becomes its span on the line. If it holds the
					// current tab, tabRangeCorrection keeps the alignment shift so it can be
					// undone when the stop is set later.
					int prevRangeIndex = rangeIndex;
					if (NextCharInLine(line, ref charIndex, ref rangeIndex, ref charIndexInRange))
					{
						LineTextRange prevRange = line[prevRangeIndex] as LineTextRange;
						if (prevRange != null)
						{
							prevRange.Width = lineRight - rangeStart;
							if (prevRangeIndex == startRangeIndex)
								tabRangeCorrection = lineRight - prevTabEnd - segmentWidth;
						}
						rangeStart = lineRight;
						prevRangesWidth += rangeSegmentWidth;
						segmentStart = charIndexInRange;
					}
				}

				// The last tab's stop is set after the loop with the same formula.
				if (startRangeIndex >= 0)
				{
					LineTextRange lastTabRange = line[startRangeIndex] as LineTextRange;
					double lastTabPosition = lineRight - segmentWidth - tabRangeStart;
					if (overflow)
						lastTabPosition++;
					lastTabRange.AddTabStop(startCharIndexInRange, lastTabPosition, fillChar);
					lastTabRange.Width -= tabRangeCorrection - (lineRight - prevTabEnd - segmentWidth);
				}

				// line.Width excludes the indent; alignment and MeasureLines add it back
				// separately.
				line.Width = lineRight - textIndent;
			}

			// Under Justify, a line with no spaces after its last tab is left as measured.
			if (spaceCount <= 0 && m_TextAlign == AlignmentEnum.Justify)
				return;

			bool justify = m_TextAlign == AlignmentEnum.Justify || m_TextAlign == AlignmentEnum.JustifyChars;
			if (justify)
			{
				// The last line stretches only when JustifyLastLine or ForceJustifyOfLastLine is
				// set; a line ended by CR/LF stretches only when JustifyEndOfLines is set.
				if (lineIndex == m_Lines.Count - 1)
					justify = JustifyLastLine || ForceJustifyOfLastLine;
				else if (line.CrLf)
					justify = JustifyEndOfLines;
			}
			if (!justify)
				return;

			// Spare width is shared equally by the spaces. Align size 1000, width 880, indent 20
			// and 4 spaces give 25 per space.
			double spaceIncrement = (m_TextAlignSize - line.Width - GetLineTextIndent(lineIndex)) / spaceCount;
			// Steps from the last tab, or from just before the first character, to the first
			// character to examine.
			NextCharInLine(line, ref startCharIndex, ref startRangeIndex, ref startCharIndexInRange);
			int replaceStart = startCharIndexInRange;
			bool spacesReplaced = false;
			while (startCharIndex < lineEnd)
			{
				// Each space becomes a stop. It sits at the width of the text up to and including
				// the space, plus spaceIncrement. Earlier spaces in this range, from replaceStart
				// on, are measured as tabs with their stops.
				if (m_Text[startCharIndex] == ' ')
				{
					LineTextRange spaceRange = line[startRangeIndex] as LineTextRange;
					double widthBeforeSpace = spaceRange.GetWidthForJustify(this, line, startCharIndexInRange + 1, replaceStart,
						startCharIndexInRange - replaceStart);
					spaceRange.AddTabStop(startCharIndexInRange, widthBeforeSpace + spaceIncrement, ' ');
					spacesReplaced = true;
				}

				int prevRangeIndex = startRangeIndex;
				// On leaving a range that received justify stops, its Width is remeasured with all
				// its replaced spaces, so DrawLine advances by the stretched width.
				if (NextCharInLine(line, ref startCharIndex, ref startRangeIndex, ref startCharIndexInRange))
				{
					if (spacesReplaced)
					{
						LineTextRange prevRange = (LineTextRange)line[prevRangeIndex];
						prevRange.Width = prevRange.GetWidthForJustify(this, line, prevRange.Length, replaceStart, prevRange.Length - replaceStart);
					}
					spacesReplaced = false;
					replaceStart = startCharIndexInRange;
				}
			}
		}

		/// <summary>
		/// Builds every line's ranges. For each line it then takes the largest range height and
		/// ascent, computes widths and tab stops, places ranges vertically and updates the maxima.
		/// m_SummaryHeight adds spaced heights for every line except the last, which adds only its
		/// rotated height.
		/// </summary>
		private void MeasureLines()
		{
			BuildLinesRanges();
			m_MaxRightBound = 0;
			m_MaxLineWidth = 0;
			m_MaxLineHeight = 0;
			m_SummaryHeight = 0;

			for (int i = 0; i < m_Lines.Count; i++)
			{
				Line line = (Line)m_Lines[i];
				line.Height = 0;
				line.Width = 0;
				line.Ascent = 0;

				for (int j = 0; j < line.Count; j++)
				{
					LineRange range = (LineRange)line[j];
					range.MeasureHeight(line, this);
					if (range.Height > line.Height)
						line.Height = range.Height;
					if (range.Ascent > line.Ascent)
						line.Ascent = range.Ascent;
				}

				CalculateLineWidth(i);

				double minRangeTop = double.MaxValue;
				double maxRangeBottom = double.MinValue;
				foreach (LineRange range in line)
					range.MeasureTop(line, ref minRangeTop, ref maxRangeBottom);

				// A positive minimum top is ignored. A negative one, such as a superscript at -5,
				// shifts every range down by 5, so none starts above the line.
				if (s_FC.GEQ(minRangeTop, 0))
					minRangeTop = 0;
				if (s_FC.L(minRangeTop, 0))
				{
					foreach (LineRange range in line)
						range.TopInLine -= minRangeTop;
				}

				// Line height grows to reach the lowest range bottom measured from the shifted
				// top.
				if (s_FC.GEQ(line.Height, maxRangeBottom))
					maxRangeBottom = line.Height;
				if (s_FC.L(line.Height, maxRangeBottom - minRangeTop))
					line.Height = maxRangeBottom - minRangeTop;

				// RotatedHeight is the line's span along the stacking axis for the angle, e.g.
				// height 40 at cos 0.8 gives 50.
				if (m_HorzDirection == 0)
					line.RotatedHeight = Math.Abs(line.Height / m_Cos);
				else
					line.RotatedHeight = Math.Abs(line.Height / m_Sin);

				if (s_FC.L(m_MaxLineWidth, line.Width))
					m_MaxLineWidth = line.Width;
				if (s_FC.L(m_MaxLineHeight, line.Height))
					m_MaxLineHeight = line.Height;

				// m_MaxRightBound includes the indent, while m_MaxLineWidth does not.
				double textIndent = GetLineTextIndent(i);
				if (s_FC.L(m_MaxRightBound, line.Width + textIndent))
					m_MaxRightBound = line.Width + textIndent;

				if (i == m_Lines.Count - 1)
					m_SummaryHeight += line.RotatedHeight;
				else
					m_SummaryHeight += GetLineSpacingRotatedHeight(line);
			}
		}

		/// <summary>
		/// Resets the layout values this class adds, so queries on empty text read zeros.
		/// </summary>
		protected override void ClearCalcValuesWhenNoText()
		{
			base.ClearCalcValuesWhenNoText();
			m_TextAlignSize = 0f;
			m_MaxRightBound = 0f;
			m_MaxLineWidth = 0f;
			m_MaxLineHeight = 0f;
			m_SummaryHeight = 0f;
			m_RotateOffset = 0f;
			m_LinesAlignSize = 0f;
		}

		/// <summary>
		/// The base class builds items and lines through these factories, so they are the GDI+
		/// types this class casts to.
		/// </summary>
		protected override C1TextBase.TextItemBase CreateTextItem(Style style, int from, int length, string fontName, int fontGdiCharSet, C1Hyperlink hyperlink)
		{
			return new TextItem(this, style, from, length, fontName, fontGdiCharSet, hyperlink);
		}

		protected override C1TextBase.ObjectItemBase CreateObjectItem(Style style, IC1TextInlineObject obj, int from, C1Hyperlink hyperlink)
		{
			return new ObjectItem(this, style, obj, from, hyperlink);
		}

		protected override C1TextBase.LineBase CreateLine(int from, int lengthNoCrLf, int length, int lengthNoSpaces, bool crLF)
		{
			return new Line(from, lengthNoCrLf, length, lengthNoSpaces, crLF);
		}

		/// <summary>
		/// Full layout pass in Document units. It converts the limits and the indent, prepares
		/// items, picks directions and the alignment size, and builds and measures lines. It then
		/// computes the rotation offset, line alignment and line centres, and finally the fitted
		/// size, line and char counts and clipping flags in the resolved unit. Directions need
		/// prepared items, the alignment size needs directions, and centres need measured heights.
		/// </summary>
		protected override void InternalMeasure(double maxWidth, double maxHeight, bool autoWidth, bool autoHeight)
		{
			_textIndent = ConvertFromDocument(m_TextIndent);

			double width = ConvertFromDocument(maxWidth);
			double height = ConvertFromDocument(maxHeight);

			using (GraphicsContext g = new GraphicsContext(m_DocumentCreationGraphics))
			{
				//prepare text/object items
				foreach (ItemBase item in m_Items)
					item.Prepare(this);

				//calc directions must be after prepared items
				CalculateDirections(width, height, autoWidth, autoHeight);

				//calc alignments
				CalculateAlignments();

				// At right angles the alignment size is the plain width or height. Otherwise the
				// room is reduced by the tallest item's projection and divided by cos or sin:
				// width 1000, item height 40, sin 0.6 and cos 0.8 give (1000 - 24) / 0.8 = 1220.
				if (s_AngleFC.EQ(m_NormalAngle, 0) || s_AngleFC.EQ(m_NormalAngle, 180f))
					m_TextAlignSize = width;
				else if (s_AngleFC.EQ(m_NormalAngle, 90f) || s_AngleFC.EQ(m_NormalAngle, 270f))
					m_TextAlignSize = height;
				else
				{
					//calc real alignment sizes
					double maxItemHeight = 0f;
					foreach (ItemBase item in m_Items)
					{
						// Empty items do not count toward the tallest item.
						if (item.Length > 0)
						{
							double itemHeight;
							if (item is TextItem)
								itemHeight = ((TextItem)item).Height;
							else
								itemHeight = ((ObjectItem)item).Height;

							if (s_FC.G(itemHeight, maxItemHeight))
								maxItemHeight = itemHeight;
						}
					}

					if (m_HorzDirection == 0)
						m_TextAlignSize = Math.Abs((width - Math.Abs(maxItemHeight * m_Sin)) / m_Cos);
					else
						m_TextAlignSize = Math.Abs((height - Math.Abs(maxItemHeight * m_Cos)) / m_Sin);
				}

				//build lines
				if (AutoTextSize || !m_Style.GetWordWrap(Context))
					this.BuildLinesWithoutWrap();
				else
					this.BuildLinesWrap();

				//measure lines

				MeasureLines();
				// With auto text size, the widest line, indent included, becomes the alignment
				// size once lines are measured.
				if (AutoTextSize)
					m_TextAlignSize = m_MaxRightBound;

				//calc rotate rect offset
				if (s_AngleFC.EQ(m_NormalAngle % 90, 0))
					m_RotateOffset = 0;
				else
				{
					// For angles that are not right angles, m_RotateOffset is how far the rotated
					// ends of a line band reach past the band's own rotated half height. It is
					// found by rotating the band's two end points about its centre and is kept
					// clear on both sides of the stack.
					double horzSize;
					if (AutoTextSize)
						horzSize = m_MaxRightBound;
					else
						horzSize = m_TextAlignSize;

					PointD p0 = PointD.Empty;
					PointD p1 = PointD.Empty;
					p0.X = -horzSize / 2;
					p0.Y = m_MaxLineHeight / 2;
					p1.X = horzSize + p0.X;
					p1.Y = p0.Y;

					p0 = RotatePoint(p0);
					p1 = RotatePoint(p1);

					if (m_HorzDirection == 0)
					{
						double vertMaxSize = Math.Max(Math.Abs(p0.Y), Math.Abs(p1.Y));
						m_RotateOffset = Math.Abs(vertMaxSize - Math.Abs(m_MaxLineHeight / m_Cos / 2));
					}
					else
					{
						double horzMaxSize = Math.Max(Math.Abs(p0.X), Math.Abs(p1.X));
						m_RotateOffset = Math.Abs(horzMaxSize - Math.Abs(m_MaxLineHeight / m_Sin / 2));
					}
				}

				//calcs lines alignment
				double[] lineSpacingHeights = new double[m_Lines.Count];
				// Stacking step per line: the spaced height, except for the last line.
				for (int i = 0; i < m_Lines.Count; i++)
				{
					Line line = (Line)m_Lines[i];
					if (i == m_Lines.Count - 1)
						lineSpacingHeights[i] = line.RotatedHeight;
					else
						lineSpacingHeights[i] = GetLineSpacingRotatedHeight(line);
				}

				if (m_HorzDirection == 0)
					m_LinesAlignSize = height - m_RotateOffset * 2;
				else
					m_LinesAlignSize = width - m_RotateOffset * 2;
				// When the stacked lines don't fit the available span, line alignment falls back
				// to Min.
				if (s_FC.GEQ(m_SummaryHeight, m_LinesAlignSize))
					m_LinesAlign = AlignmentEnum.Min;

				int linesVertDirection;
				double linesMaxAlignSize;
				if (m_HorzDirection == 0)
				{
					linesVertDirection = m_VertDirection;
					linesMaxAlignSize = height;
				}
				else
				{
					linesVertDirection = m_HorzDirection;
					linesMaxAlignSize = width;
				}

				// Start of the stack along the stacking axis. Direction -1 stacks toward smaller
				// coordinates, so it starts at the far end. Center with span 1000, no offset and
				// summary 600 starts at 200 going down, or 800 going up.
				double summaryCenter;
				switch (m_LinesAlign)
				{
					case AlignmentEnum.Max:
						if (linesVertDirection == 1)
							summaryCenter = linesMaxAlignSize - m_SummaryHeight - m_RotateOffset;
						else
							summaryCenter = linesMaxAlignSize - m_RotateOffset;
						break;
					case AlignmentEnum.Center:
						double tmp = (linesMaxAlignSize - m_RotateOffset * 2 - m_SummaryHeight) / 2;
						if (linesVertDirection == 1)
							summaryCenter = tmp + m_RotateOffset;
						else
							summaryCenter = tmp + m_SummaryHeight + m_RotateOffset;
						break;
					case AlignmentEnum.Justify:
						// Justify spreads the leftover span over the gaps between lines: align
						// span 900, summary 600 and 4 lines give 100 extra per gap.
						double inc = (m_LinesAlignSize - m_SummaryHeight - m_RotateOffset * 2) / (m_Lines.Count - 1);
						for (int i = 0; i < m_Lines.Count - 1; i++)
							lineSpacingHeights[i] += inc;
						if (linesVertDirection == 1)
							summaryCenter = m_RotateOffset;
						else
							summaryCenter = linesMaxAlignSize - m_RotateOffset;
						break;
					default:
						if (linesVertDirection == 1)
							summaryCenter = m_RotateOffset;
						else
							summaryCenter = m_SummaryHeight + m_RotateOffset;
						break;
				}

				//calc summary rect and measure lines in each items
				PointD summaryTopLeft;
				double summaryWidth, summaryHeight;
				// The cross-axis size is the full limit or, when auto, the rotated bounding extent
				// of the widest line and the tallest line. Half of it is the line centre
				// coordinate.
				if (m_HorzDirection == 0)
				{
					if (autoWidth)
					{
						summaryWidth = Math.Abs(m_MaxRightBound * m_Cos) + Math.Abs(m_MaxLineHeight * m_Sin);
						m_FittedWidth = ConvertToDocument(summaryWidth);
					}
					else
					{
						summaryWidth = width;
						m_FittedWidth = maxWidth;
					}
					//summary center round coordinate begin from left (up)
					summaryTopLeft = new PointD(summaryWidth / 2, summaryCenter);
				}
				else
				{
					if (autoHeight)
					{
						summaryHeight = Math.Abs(m_MaxRightBound * m_Sin) + Math.Abs(m_MaxLineHeight * m_Cos);
						m_FittedHeight = ConvertToDocument(summaryHeight);
					}
					else
					{
						summaryHeight = height;
						m_FittedHeight = maxHeight;
					}
					//summary center round coordinate begin from left (up)
					summaryTopLeft = new PointD(summaryCenter, summaryHeight / 2);
				}
				// Each line's centre lies half its rotated height past the running position, which
				// then advances by that line's step.
				for (int i = 0; i < m_Lines.Count; i++)
				{
					Line line = (Line)m_Lines[i];

					line.CenterX = summaryTopLeft.X + m_HorzDirection * line.RotatedHeight / 2;
					line.CenterY = summaryTopLeft.Y + m_VertDirection * line.RotatedHeight / 2;

					summaryTopLeft.X += m_HorzDirection * lineSpacingHeights[i];
					summaryTopLeft.Y += m_VertDirection * lineSpacingHeights[i];
				}

				//calc AllCharsFitted fields
				if (m_HorzDirection == 0)
				{
					// Everything fits when auto-sizing or when the stack fits. At exactly 0
					// degrees partial fits are counted line by line. Other angles report -1 fitted
					// lines and require clipping.
					if (autoHeight || s_FC.GEQ(m_LinesAlignSize, m_SummaryHeight))
					{
						m_FittedHeight = ConvertToDocument(m_SummaryHeight + m_RotateOffset * 2);
						m_FittedLineCount = m_Lines.Count;
						AllCharsFitted = true;
						ClippingNeeded = !autoWidth && s_FC.L(width, m_MaxLineWidth);
					}
					else if (s_AngleFC.EQ(m_NormalAngle, 0))
					{
						CheckFittedLines(height, out m_FittedHeight, out m_FittedLineCount);
						AllCharsFitted = (m_FittedLineCount >= m_Lines.Count);
						ClippingNeeded = !AllCharsFitted || s_FC.GEQ(width, m_MaxLineWidth);
					}
					else
					{
						m_FittedHeight = maxHeight;
						m_FittedLineCount = -1;
						AllCharsFitted = false;
						ClippingNeeded = true;
					}
				}
				else
				{
					// Same rules for horizontal stacking, with 90 degrees as the angle that counts
					// partial fits.
					if (autoWidth || s_FC.GEQ(m_LinesAlignSize, m_SummaryHeight))
					{
						m_FittedWidth = ConvertToDocument(m_SummaryHeight + m_RotateOffset * 2);
						m_FittedLineCount = m_Lines.Count;
						AllCharsFitted = true;
						ClippingNeeded = !autoHeight && s_FC.L(height, m_MaxLineWidth);
					}
					else if (s_FC.EQ(m_NormalAngle, 90))
					{
						CheckFittedLines(width, out m_FittedWidth, out m_FittedLineCount);
						AllCharsFitted = (m_FittedLineCount >= m_Lines.Count);
						ClippingNeeded = !AllCharsFitted || s_FC.GEQ(height, m_MaxLineWidth);
					}
					else
					{
						m_FittedWidth = maxWidth;
						m_FittedLineCount = -1;
						AllCharsFitted = false;
						ClippingNeeded = true;
					}
				}

				//calc char count fields
				if (m_FittedLineCount <= 0)
				{
					m_FittedCharCount = 0;
				}
				else
				{
					// Sums full line lengths, terminators included, over the fitted lines before
					// CalculateFittedCharCount runs.
					m_FittedCharCount = 0;
					for (int i = 0; i < m_FittedLineCount; i++)
						m_FittedCharCount += m_Lines[i].Length;
				}

				CalculateFittedCharCount();
			}
		}

		/// <summary>
		/// Draws one line. It finds the line start from the text alignment, rotates about the line
		/// centre and returns early when the rotated bounds miss clip. Then it paints each
		/// non-empty range left to right with hyperlink colours, background and text, advancing by
		/// the range's stored width. priorHyperlink carries the open hyperlink across ranges and
		/// lines, so metafile begin and end markers pair up.
		/// </summary>
		protected void DrawLine(Graphics graphics, int lineIndex, double X, double Y, RectangleD clip, ref C1Hyperlink priorHyperlink)
		{
			Line line = (Line)m_Lines[lineIndex];

			double textIndent = GetLineTextIndent(lineIndex);

			double ptfStartAlign;

			switch (m_TextAlign)
			{
				case AlignmentEnum.Center:
					// Align 1000, indent 20 and width 580 give a start of 20 + 200 = 220.
					ptfStartAlign = textIndent + (m_TextAlignSize - textIndent - line.Width) / 2;
					break;
				case AlignmentEnum.Max:
					ptfStartAlign = m_TextAlignSize - line.Width;
					break;
				default:
					ptfStartAlign = textIndent;
					break;
			}
			using (Matrix m = new Matrix())
			{
				m.RotateAt((float)-m_NormalAngle, new PointF((float)(X + line.CenterX), (float)(Y + line.CenterY)));
				// At 0 degrees a plain rectangle test suffices; other angles transform the four
				// corners and test the polygon region against the clip.
				if (s_AngleFC.EQ(m_NormalAngle, 0))
				{
					RectangleD lineBounds = new RectangleD(X + ptfStartAlign, Y + line.CenterY - line.Height / 2, line.Width, line.Height);
					if (!lineBounds.IntersectsWith(s_FC, clip))
						return;
				}
				else
				{
					PointF[] lineBoundsArr = new PointF[4];
					lineBoundsArr[0].X = (float)(X + ptfStartAlign + line.CenterX - m_TextAlignSize / 2);
					lineBoundsArr[0].Y = (float)(Y + line.CenterY - line.Height / 2);
					lineBoundsArr[1].X = lineBoundsArr[0].X + (float)line.Width;
					lineBoundsArr[1].Y = lineBoundsArr[0].Y;
					lineBoundsArr[2].X = lineBoundsArr[1].X;
					lineBoundsArr[2].Y = lineBoundsArr[1].Y + (float)line.Height;
					lineBoundsArr[3].X = lineBoundsArr[0].X;
					lineBoundsArr[3].Y = lineBoundsArr[2].Y;

					m.TransformPoints(lineBoundsArr);

					using (GraphicsPath gp = new GraphicsPath(lineBoundsArr, s_rangePointsTypes))
					using (Region r = new Region(gp))
					{
						if (!r.IsVisible(clip.ToRectangleF()))
							return;
					}
				}

				// Vertical text is drawn with the vertical format, so the matrix is rebuilt with
				// the angle reduced by 270 degrees, matching the swapped axes in GetRangeRect.
				if (VerticalText)
				{
					m.Reset();
					m.RotateAt((float)-(m_NormalAngle - 270), new PointF((float)(X + line.CenterX), (float)(Y + line.CenterY)));
				}

				// Graphics.Transform returns a copy, which is disposed after it is put back.
				Matrix oldTransform = graphics.Transform;
				graphics.Transform = m;

				try
				{
					for (int i = 0; i < line.Count; i++)
					{
						LineRange range = (LineRange)line[i];

						if (range.Length != 0)
						{
							double rangeWidth = GetLineRangeWidth(range);

							Color foreColor = Color.Empty;
							Color bkColor = Color.Empty;
							bool forceUnderline = false;
							if (range.Item.Hyperlink != null)
							{
								C1HyperlinkTextAttrs attrs = GetHyperlinkAttrs(this, range.Item) as C1HyperlinkTextAttrs;
								if (attrs != null)
								{
									foreColor = Utils.FromWpfColor(attrs.ForeColor);
									bkColor = Utils.FromWpfColor(attrs.BackColor);
									forceUnderline = attrs.Underline;
								}
							}

							if (GraphicsUtils.IsColorEmpty(foreColor))
								foreColor = Utils.FromWpfColor(range.Item.Style.GetTextColor(Context));


							// A change of hyperlink between ranges closes the previous metafile
							// hyperlink and opens the new one.
							if ((object)range.Item.Hyperlink != (object)priorHyperlink)
							{
								if (priorHyperlink != null)
									HyperlinksHelper.EndWriteHyperlinkToMetafile(graphics);
								if (range.Item.Hyperlink != null)
									HyperlinksHelper.BeginWriteHyperlinkToMetafile(graphics, range.Item.Hyperlink, System.Drawing.Rectangle.Empty);
								priorHyperlink = range.Item.Hyperlink;
							}

							RectangleD rangeBounds = GetRangeRect(line, range, ptfStartAlign, rangeWidth, range.ScriptHeight);
							rangeBounds.Offset(X, Y);

							// An explicit hyperlink back colour takes precedence. Otherwise, a
							// range whose style differs from the text's own style is filled with
							// that style's background.
							if (!GraphicsUtils.IsColorEmpty(bkColor))
							{
								using (SolidBrush sb = new SolidBrush(bkColor))
									graphics.FillRectangle(sb, (float)rangeBounds.X, (float)rangeBounds.Y, (float)rangeBounds.Width, (float)rangeBounds.Height);
							}
							else 
								if (range.Item.Style != Style)
							{
								GraphicsUtils.FillRect(graphics, range.Item.Style, Context, (float)rangeBounds.X, (float)rangeBounds.Y, (float)rangeBounds.Width, (float)rangeBounds.Height);
							}

							if (range is LineTextRange)
							{
								((LineTextRange)range).Draw(this, line, graphics, rangeBounds, foreColor, forceUnderline);
							}
							else
							{
								((LineObjectRange)range).Draw(this, line, graphics, rangeBounds);
							}

							ptfStartAlign += rangeWidth;
						}
					}
				}
				finally
				{
					graphics.Transform = oldTransform;
					oldTransform.Dispose();
				}
			}
		}

		protected override void InternalDraw(Graphics graphics, int X, int Y, System.Drawing.Rectangle clip)
		{
			// Converts the pixel clip and origin to Document units, rounding the origin, and draws
			// every line inside one GraphicsContext. A hyperlink still open after the last line is
			// closed.
			RectangleD clipDoc = Utils.ConvertUnits((RectangleD)clip,
				UnitTypeEnum.Pixel, UnitTypeEnum.Document, graphics.DpiX, graphics.DpiY, 0, 0);

			double docX = Utils.Round(Utils.ConvertUnits(X, UnitTypeEnum.Pixel, UnitTypeEnum.Document, graphics.DpiX));
			double docY = Utils.Round(Utils.ConvertUnits(Y, UnitTypeEnum.Pixel, UnitTypeEnum.Document, graphics.DpiY));

			using (GraphicsContext g = new GraphicsContext(graphics))
			{
				C1Hyperlink priorHyperlink = null;
				for (int li = 0; li < m_Lines.Count; li++)
					DrawLine(graphics, li, docX, docY, clipDoc, ref priorHyperlink);

				if (priorHyperlink != null)
					HyperlinksHelper.EndWriteHyperlinkToMetafile(graphics);
			}
		}

		protected override void InternalDraw(GraphicsUtils.GdiDc dc, int X, int Y, System.Drawing.Rectangle clip)
		{
			//not implemented
		}

		/// <summary>
		/// Returns stored widths from CalculateLineWidth, so tab and justify spacing are included.
		/// </summary>
		protected double GetLineRangeWidth(LineRangeBase range)
		{
			LineTextRange tr = (range as LineTextRange);
			if (tr == null)
				return ((LineObjectRange)range).Width;
			else
				return tr.Width;
		}

		/// <summary>
		/// Returns the four corners of one character in resolved units. The alignment start plus
		/// the widths of earlier ranges gives the range start, the character rectangle is offset
		/// inside it, and the corners are rotated about the line centre. For vertical text, width
		/// and height are swapped first.
		/// </summary>
		protected override PointD[] InternalGetCharPoints(int charIndex, int lineIndexOfChar, int rangeIndex, int charIndexInLine, int charIndexInRange)
		{
			using (GraphicsContext g = new GraphicsContext(m_DocumentCreationGraphics))
			{
				Line line = (Line)m_Lines[lineIndexOfChar];
				LineRange lineRange = (LineRange)line[rangeIndex];

				//calc start align offset
				double textIndent = GetLineTextIndent(lineIndexOfChar);

				double ptfStartAlign;
				switch (m_TextAlign)
				{
					case AlignmentEnum.Center:
						ptfStartAlign = textIndent + (m_TextAlignSize - textIndent - line.Width) / 2;
						break;
					case AlignmentEnum.Max:
						ptfStartAlign = m_TextAlignSize - line.Width;
						break;
					default:
						ptfStartAlign = textIndent;
						break;
				}

				for (int i = 0; i < rangeIndex; i++)
					ptfStartAlign += GetLineRangeWidth(line[i]);

				RectangleD charRect = GetCharRect(line, lineRange, charIndexInRange);

				using (Matrix matr = new Matrix())
				{
					if (VerticalText)
					{
						matr.RotateAt((float)-(m_NormalAngle - 270), new PointF((float)line.CenterX, (float)line.CenterY));
						double t = charRect.Height; charRect.Height = charRect.Width; charRect.Width = t;
					}
					else
						matr.RotateAt((float)-m_NormalAngle, new PointF((float)line.CenterX, (float)line.CenterY));

					RectangleD charBound = GetRangeRect(line, lineRange, ptfStartAlign, charRect.Width, charRect.Height);
					charBound.Offset(charRect.X, charRect.Y);

					PointF[] charPoints = new PointF[4];
					charPoints[0].X = (float)(charBound.Left);
					charPoints[0].Y = (float)(charBound.Top);
					charPoints[1].X = (float)(charBound.Right);
					charPoints[1].Y = (float)(charBound.Top);
					charPoints[2].X = (float)(charBound.Right);
					charPoints[2].Y = (float)(charBound.Bottom);
					charPoints[3].X = (float)(charBound.Left);
					charPoints[3].Y = (float)(charBound.Bottom);

					matr.TransformPoints(charPoints);

					return new PointD[] { ConvertToDocument(charPoints[0]), ConvertToDocument(charPoints[1]), ConvertToDocument(charPoints[2]), ConvertToDocument(charPoints[3]) };
				}
			}
		}

		/// <summary>
		/// Rotation by the normal angle; with cos 0 and sin 1, (10, 0) becomes (0, 10).
		/// </summary>
		PointD RotatePoint(PointD point)
		{
			return new PointD(point.X * m_Cos - point.Y * m_Sin, point.X * m_Sin + point.Y * m_Cos);
		}

		/// <summary>
		/// Builds corners with y pointing up (bottom = top - height) and rotates them. It then
		/// flips y back by subtracting from the line centre's Y and adds the offsets.
		/// </summary>
		void RotateLineRect(double lineCenterX, double lineCenterY, double rectOffsetX, double rectOffsetY,
			double left, double top, double width, double height, out PointD topLeft, out PointD topRight, out PointD bottomRight, out PointD bottomLeft)
		{
			topLeft = PointD.Empty;
			topRight = PointD.Empty;
			bottomRight = PointD.Empty;
			bottomLeft = PointD.Empty;

			topLeft.X = left;
			topLeft.Y = top;
			bottomRight.X = left + width;
			bottomRight.Y = top - height;
			topRight.X = bottomRight.X;
			topRight.Y = topLeft.Y;
			bottomLeft.X = topLeft.X;
			bottomLeft.Y = bottomRight.Y;

			topLeft = RotatePoint(topLeft);
			topLeft.X += lineCenterX;
			topLeft.Y = lineCenterY - topLeft.Y;
			topLeft.X += rectOffsetX; topLeft.Y += rectOffsetY;

			topRight = RotatePoint(topRight);
			topRight.X += lineCenterX;
			topRight.Y = lineCenterY - topRight.Y;
			topRight.X += rectOffsetX; topRight.Y += rectOffsetY;

			bottomRight = RotatePoint(bottomRight);
			bottomRight.X += lineCenterX;
			bottomRight.Y = lineCenterY - bottomRight.Y;
			bottomRight.X += rectOffsetX; bottomRight.Y += rectOffsetY;

			bottomLeft = RotatePoint(bottomLeft);
			bottomLeft.X += lineCenterX;
			bottomLeft.Y = lineCenterY - bottomLeft.Y;
			bottomLeft.X += rectOffsetX; bottomLeft.Y += rectOffsetY;
		}

		/// <summary>
		/// Unrotated line box. Auto text size forces Min alignment, and justified lines span the
		/// full width after the indent.
		/// </summary>
		private RectangleD GetLineRect(int lineIndex)
		{
			RectangleD lineBounds = new RectangleD();
			double textIndent = GetLineTextIndent(lineIndex);
			Line line = (Line)m_Lines[lineIndex];

			switch (AutoTextSize ? AlignmentEnum.Min : m_TextAlign)
			{
				case AlignmentEnum.Max:
					lineBounds.X = m_TextAlignSize - line.Width;
					lineBounds.Width = line.Width;
					break;
				case AlignmentEnum.Center:
					lineBounds.X = textIndent + (m_TextAlignSize - textIndent - line.Width) / 2;
					lineBounds.Width = line.Width;
					break;
				case AlignmentEnum.Justify:
				case AlignmentEnum.JustifyChars:
					lineBounds.X = textIndent;
					lineBounds.Width = m_TextAlignSize - textIndent;
					break;
				default:
					lineBounds.X = textIndent;
					lineBounds.Width = line.Width;
					break;
			}

			lineBounds.Y = line.CenterY - line.Height / 2;
			lineBounds.Height = line.Height;

			return lineBounds;
		}

		/// <summary>
		/// Range rectangle in unrotated layout coordinates. Horizontally, it starts rangeStartPos
		/// from the left of a box m_TextAlignSize wide centred on the line centre, and TopInLine
		/// below the line top; for vertical text the axes swap.
		/// </summary>
		private RectangleD GetRangeRect(Line line, LineRange range, double rangeStartPos, double width, double height)
		{
			if (VerticalText)
			{
				return new RectangleD(line.CenterX + line.Height / 2 - range.TopInLine - range.ScriptHeight,
					line.CenterY - m_TextAlignSize / 2 + rangeStartPos, height, width);
			}
			else
			{
				return new RectangleD(line.CenterX - m_TextAlignSize / 2 + rangeStartPos,
					line.CenterY - line.Height / 2 + range.TopInLine, width, height);
			}
		}

		#endregion

		#region ** public externals
		/// <summary>
		/// Dispatches to the text or object range's GetInfo, measuring in Document units.
		/// </summary>
		public override void GetLineFragmentInfo(int lineIndex, int fragmentIndex, out string fragmentText, out double[] charWidth)
		{
			using (GraphicsContext g = new GraphicsContext(m_DocumentCreationGraphics))
			{
				Line line = (Line)Lines[lineIndex];
				LineRange range = (LineRange)line[fragmentIndex];
				LineTextRange tr = range as LineTextRange;
				if (tr == null)
					((LineObjectRange)range).GetInfo(this, line, m_DocumentCreationGraphics, out fragmentText, out charWidth);
				else
					tr.GetInfo(this, line, m_DocumentCreationGraphics, out fragmentText, out charWidth);
			}
		}

		/// <summary>
		/// Finds the fragment start as DrawLine does but returns only the rotated top-left corner,
		/// with width and height converted to the resolved unit.
		/// </summary>
		public override void GetLineFragmentPos(int lineIndex, int fragmentIndex, out PointD topLeft, out double width, out double height)
		{
			using (GraphicsContext g = new GraphicsContext(m_DocumentCreationGraphics))
			{
				Line line = (Line)Lines[lineIndex];
				LineRange lineRange = (LineRange)line[fragmentIndex];

				//calc start align offset
				double textIndent = GetLineTextIndent(lineIndex);

				double ptfStartAlign;
				switch (m_TextAlign)
				{
					case AlignmentEnum.Center:
						ptfStartAlign = textIndent + (m_TextAlignSize - textIndent - line.Width) / 2;
						break;
					case AlignmentEnum.Max:
						ptfStartAlign = m_TextAlignSize - line.Width;
						break;
					default:
						ptfStartAlign = textIndent;
						break;
				}

				for (int i = 0; i < fragmentIndex; i++)
				{
					LineRange range = (LineRange)line[i];
					double rangeWidth = 0;

					rangeWidth = GetLineRangeWidth(range);

					ptfStartAlign += rangeWidth;
				}

				using (Matrix matr = new Matrix())
				{
					double fw, fh;
					if (VerticalText)
					{
						matr.RotateAt((float)-(m_NormalAngle - 270), new PointF((float)line.CenterX, (float)line.CenterY));
						fh = lineRange.ScriptHeight;
						fw = GetLineRangeWidth(lineRange);
					}
					else
					{
						matr.RotateAt((float)-m_NormalAngle, new PointF((float)line.CenterX, (float)line.CenterY));
						fw = GetLineRangeWidth(lineRange);
						fh = lineRange.ScriptHeight;
					}

					RectangleD charBound = GetRangeRect(line, lineRange, ptfStartAlign, fw, fh);

					PointF[] charPoints = new PointF[1];
					charPoints[0].X = (float)(charBound.X);
					charPoints[0].Y = (float)(charBound.Y);

					matr.TransformPoints(charPoints);

					topLeft = ConvertToDocument(charPoints[0]);
					width = ConvertToDocument(fw);
					height = ConvertToDocument(fh);
				}
			}
		}

		/// <summary>
		/// Draws one fragment alone at a pixel origin, with its style's text colour and no
		/// hyperlink markers. The fragment's rotated box gives a bounding rectangle, and the matrix
		/// is reworked so the rotated fragment is centred inside that rectangle placed at the
		/// origin.
		/// </summary>
		public override void DrawLineFragment(Graphics graphics, double X, double Y, int lineIndex, int fragmentIndex)
		{
			Line line = (Line)m_Lines[lineIndex];
			LineRange range = (LineRange)line[fragmentIndex];
			if (range.Length <= 0)
				return;

			double docX = Utils.Round(Utils.ConvertUnits(X, UnitTypeEnum.Pixel, UnitTypeEnum.Document, graphics.DpiX));
			double docY = Utils.Round(Utils.ConvertUnits(Y, UnitTypeEnum.Pixel, UnitTypeEnum.Document, graphics.DpiY));

			using (GraphicsContext g = new GraphicsContext(graphics))
			{
				using (Matrix m = new Matrix())
				{
					double rangeWidth = GetLineRangeWidth(range);
					m.RotateAt((float)-m_NormalAngle,
						new PointF((float)(docX + rangeWidth / 2),
							(float)(docY + range.ScriptHeight / 2)));

					PointF[] pt =
					{
						new PointF((float)docX,(float)docY), 
						new PointF((float)(docX+rangeWidth),(float)docY), 
						new PointF((float)(docX+rangeWidth),(float)(docY+range.ScriptHeight)), 
						new PointF((float)docX,(float)(docY+range.ScriptHeight))
					};
					m.TransformPoints(pt);

					float minX = Single.MaxValue;
					float minY = Single.MaxValue;
					float maxX = Single.MinValue;
					float maxY = Single.MinValue;
					for (int i = 0; i < pt.Length; i++)
					{
						minX = Math.Min(minX, pt[i].X);
						minY = Math.Min(minY, pt[i].Y);
						maxX = Math.Max(maxX, pt[i].X);
						maxY = Math.Max(maxY, pt[i].Y);
					}

					System.Drawing.RectangleF pathBounds = new RectangleF(minX, minY, maxX - minX, maxY - minY);

					// Cancels the first rotation, then rotates instead about the centre of the
					// bounding box placed at the origin.
					m.RotateAt((float)m_NormalAngle,
						new PointF((float)(docX + rangeWidth / 2),
							(float)(docY + range.ScriptHeight / 2)));

					m.RotateAt((float)-m_NormalAngle,
						new PointF((float)(docX + pathBounds.Width / 2),
							(float)(docY + pathBounds.Height / 2)));

					Matrix oldTransform = graphics.Transform;
					graphics.Transform = m;
					try
					{
						RectangleD rangeBounds = new RectangleD(docX + pathBounds.Width / 2 - rangeWidth / 2,
							docY + pathBounds.Height / 2 - range.ScriptHeight / 2,
							rangeWidth, range.ScriptHeight);
						if (range is LineTextRange)
							((LineTextRange)range).Draw(this, line, graphics, rangeBounds,
							Utils.FromWpfColor(range.Item.Style.GetTextColor(Context)), false);
						else
							((LineObjectRange)range).Draw(this, line, graphics, rangeBounds);
					}
					finally
					{
						graphics.Transform = oldTransform;
						oldTransform.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Shifts the line rectangle so x is relative to the line centre and y follows
		/// RotateLineRect's upward axis: height 40 gives a top of 20 and a bottom of -20. The
		/// corners are then rotated and converted.
		/// </summary>
		public override void GetLineCorners(int lineIndex, out PointD topLeft, out PointD topRight, out PointD bottomRight, out PointD bottomLeft)
		{
			Line line = (Line)m_Lines[lineIndex];

			RectangleD lineBounds = GetLineRect(lineIndex);
			lineBounds.Offset(-m_TextAlignSize / 2, -line.CenterY + line.Height);

			RotateLineRect(line.CenterX, line.CenterY, 0f, 0f, lineBounds.Left, lineBounds.Top,
				lineBounds.Width, lineBounds.Height, out topLeft, out topRight, out bottomRight, out bottomLeft);

			topLeft = ConvertToDocument(topLeft);
			topRight = ConvertToDocument(topRight);
			bottomRight = ConvertToDocument(bottomRight);
			bottomLeft = ConvertToDocument(bottomLeft);
		}

		/// <summary>
		/// The cast expects a GDI+ range. Returns the ascent of the font actually used, in resolved
		/// units.
		/// </summary>
		public override double GetLineRangeAscent(LineRangeBase lineRange)
		{
			LineRange r = (lineRange as LineRange);
			return ConvertToDocument(r.ScriptAscent);
		}

		public override double GetMaxLineHeight()
		{
			return ConvertToDocument(m_MaxLineHeight);
		}
		#endregion
	}
}
