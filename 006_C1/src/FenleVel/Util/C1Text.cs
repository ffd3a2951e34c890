/*
 * Lays out, measures and draws rich text through GDI device-context calls, including text rotated
 * by any angle, tab stops with fill characters, sub- and superscripts, and inline objects.
 * InternalMeasure runs first. While it holds the document creation Graphics' HDC in
 * _measurementDc, it prepares each item's font metrics, picks the line stacking direction, builds
 * a per-character width map in document-creation-DPI pixels, then wraps and measures lines and
 * gives each line a center. Drawing and the geometry queries then rebuild one line's widths for
 * the target DPI through CalcLine, redistribute them for justification or alignment, and place
 * each range with RotateLineRect. MeasurementDc is non-zero only inside InternalMeasure and the
 * query methods that acquire the HDC themselves, so item preparation must happen within those
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using C1.Util.Win;
using Win32Defs = C1.Util.Win.Win32.Win32Defs;

namespace C1.FenleVel.Util
{
    /*
     * class C1Text
     * 
     * Implementation of C1TextBase class based on GDI Windows Unsafe API functions.
     * All they user sees as a point in C1Text methods are in an any-char coordinate
     * system where the horizontal (x) coordinate is a text direction and the vertical
     * (y) is a perpendicullar to the text direction. If text is oriented vertically
     * x coordinate is inverted.
     * Example is:
     * 
     * V - text direction
     * ^ - any-char x coordinate
     * > - any-char y coordinate
     *  
     * V         V
     *             >>>>>
     * ^^^  -->        ^
     * ^ ^             ^
     * ^^^  <--  <<<<<<<
     * 
     * The calcualtions are performed in the document creation DPI resolution (pixles) system.
     * There are a set of ToRealDc, ConvertFromDocument, ConvertToDocument methods to
     * convert a point from one coordinates system to another.
     */
    internal class C1Text : C1TextBase<int>
    {
        #region Constants and Nested types

        /// <summary>
        /// Divisor applied in LineTextRange.GetInfo to a sub- or superscript item's point size
        /// before widths are expressed in hundredths of that size; for example, a 12pt item is
        /// treated as 12 / 1.5 = 8pt.
        /// </summary>
        internal const float c_SuperSubScriptKoef = 1.5f;

        /// <summary>
        /// Disposable holder for the GDI font used in one drawing or measuring step. It either
        /// borrows a FontCacheItem, which Dispose releases, or owns a raw font handle, which
        /// Dispose deletes. Callers wrap it in a using block and reselect the previous font into
        /// the DC before the block ends, so the handle is no longer selected when it is deleted.
        /// </summary>
        internal struct GdiFont : IDisposable
        {
            /// <summary>
            /// Borrowed cache entry: no handle is owned, so Font falls through to the cache item's
            /// handle.
            /// </summary>
            public GdiFont(FontCacheItem fontItem)
            {
                _fontItem = fontItem;
                _hFont = IntPtr.Zero;
            }

            /// <summary>
            /// Owned handle, created by GetFont when a character-width scale is applied; Dispose
            /// deletes it with DeleteObject.
            /// </summary>
            public GdiFont(IntPtr hFont)
            {
                _fontItem = null;
                _hFont = hFont;
            }

            public void Dispose()
            {
                // Each field is cleared after it is freed, so calling Dispose again on the same
                // instance does nothing.
                if (_fontItem != null)
                {
                    _fontItem.Release();
                    _fontItem = null;
                }
                if (_hFont != IntPtr.Zero)
                {
                    Win32.DeleteObject(_hFont);
                    _hFont = IntPtr.Zero;
                }
            }

            public IntPtr Font
            {
                // Prefers the owned handle; when none is held, the borrowed cache entry supplies
                // the handle.
                get { return _hFont == IntPtr.Zero ? _fontItem.FontHandle : _hFont; }
            }

            private FontCacheItem _fontItem;
            private IntPtr _hFont;
        }

        /// <summary>
        /// Records that the tab character at TabIndex (an index into the line's text, not the whole
        /// text) jumps to a tab stop whose FillChar is not a space. PerformLineTabsLayout creates
        /// these when asked, and the Draw and GetInfo methods look them up to paint or report
        /// leader characters.
        /// </summary>
        internal class FilledTab
        {
            public int TabIndex;
            public char FillChar;

            public FilledTab(int tabIndex, char fillChar)
            {
                TabIndex = tabIndex;
                FillChar = fillChar;
            }
        }

        /// <summary>
        /// Line whose CreateRange factory picks the range type by item: text items get a
        /// LineTextRange, and every other item gets a single-position LineObjectRange, with the
        /// length argument ignored.
        /// </summary>
        public class Line : C1TextBase<int>.Line
        {
            public Line(int from, int lengthNoCrLf, int length, int lengthNoSpaces, bool crLf)
                : base(from, lengthNoCrLf, length, lengthNoSpaces, crLf)
            {
            }

            /// <summary>
            /// Called by the base Line when it splits into ranges; an object range is created
            /// without a length.
            /// </summary>
            protected override LineRangeBase CreateRange(ItemBase item, int from, int length)
            {
                if (item is TextItem)
                    return new LineTextRange(item, from, length);
                else
                    return new LineObjectRange(item, from);
            }
        }

        /// <summary>
        /// Run of characters inside one line that share one TextItem. From is an offset into the
        /// line's text and into the line's char map built by BuildLineCharMap.
        /// </summary>
        public class LineTextRange : C1TextBase<int>.LineTextRange
        {
            public LineTextRange(ItemBase item, int from, int length)
                : base(item, from, length)
            {
            }

            /// <summary>
            /// Left empty, so MeasureLines reads Height and Ascent as the range already holds them.
            /// </summary>
            public override void MeasureHeight(C1TextBase<int>.Line line, C1TextBase<int> c1Text)
            {
            }

            /// <summary>
            /// Sets TopInLine, the offset of the range's top from the line's top, and widens the
            /// caller's min-top and max-bottom bounds. MeasureLines uses those bounds to shift
            /// every range down and to grow the line when a range sticks out.
            /// </summary>
            public override void MeasureTop(C1TextBase<int>.Line line, ref int minRangeTop, ref int maxRangeBottom)
            {
                switch (Item.TextPosition)
                {
                    // Baselines align: with a line ascent of 20 and a range ascent of 15, the
                    // range starts 5 pixels below the line top.
                    case TextPositionEnum.Normal:
                        TopInLine = line.Ascent - Ascent;
                        break;

                    // Rises above the line top by the item's LineGap, which CalculateFontParams
                    // sets from outline metrics only for TrueType sub- or superscripts and sets to
                    // zero otherwise.
                    case TextPositionEnum.Superscript:
                        TopInLine = -Item.LineGap;
                        break;
                    // Bottom-aligned: the script font's height is placed so that it ends at the
                    // line's bottom edge.
                    case TextPositionEnum.Subscript:
                        TopInLine = line.Height - ScriptHeight;
                        break;
                }

                // Bounds are checked against ScriptHeight, the height of the font with the text
                // position applied, not the full-size font.
                if (TopInLine < minRangeTop)
                    minRangeTop = TopInLine;
                if (TopInLine + ScriptHeight > maxRangeBottom)
                    maxRangeBottom = TopInLine + ScriptHeight;
            }
            
            /// <summary>
            /// Paints this range's characters with ExtTextOut. Each glyph is advanced by its own
            /// width from charMap starting at charMapPos, so output matches the widths after tab
            /// layout and justification. Runs of non-tab characters are drawn in one call. Each tab
            /// is drawn either as a single space spanning the tab's width or as repeated fill
            /// characters, and the current x moves by each width in turn.
            /// </summary>
            unsafe internal void Draw(C1Text c1Text, string lineText, IntPtr dc, float dcDpiX, float dcDpiY,
                System.Drawing.Rectangle clip, System.Drawing.Point rangeTopLeft, System.Drawing.Point rangeTopRight, System.Drawing.Point rangeBottomRight, System.Drawing.Point rangeBottomLeft, 
                ref int[] charMap, int charMapPos, 
                System.Drawing.Color foreColor, bool forceUnderline, List<FilledTab> lineFilledTabs)
            {
                // An empty fore color draws nothing at all.
                if (GraphicsUtils.IsColorEmpty(foreColor))
                    return;

                Win32.RECT rcClip = Win32.RECT.FromRectangle(clip);

                // The font is built for the target DPI, angle and underline; the previous font and
                // text color are put back before the font is disposed.
                using (var gdiFont = GetFont(dc, Item, (float)c1Text.NormalAngle, true, forceUnderline, dcDpiX, dcDpiY, c1Text.VerticalText))
                {
                    IntPtr oldFont = Win32.SelectObject(dc, gdiFont.Font);
                    Int32 oldColor = Win32.SetTextColor(dc, ColorTranslator.ToWin32(foreColor));

                    int xClip;
                    // Applies only when the platform ID value is at or below Win32Windows and both
                    // DPI axes are at least 300. If the range starts 1 to 4 pixels before the
                    // clip's left or top edge, that coordinate is snapped onto the edge; for
                    // example, clip.Left = 100 and X = 97 gives xClip = 3, so X becomes 100.
                    if ((int)Environment.OSVersion.Platform <= (int)PlatformID.Win32Windows && dcDpiX >= 300 && dcDpiY >= 300)
                    {
                        xClip = clip.Left - rangeTopLeft.X;
                        if (xClip > 0 && xClip < 5)
                            rangeTopLeft.X = clip.Left;
                        xClip = clip.Top - rangeTopLeft.Y;
                        if (xClip > 0 && xClip < 5)
                            rangeTopLeft.Y = clip.Top;
                    }

                    // Running pen position; it gains every character's and every tab's width in
                    // charMap order.
                    int startX = rangeTopLeft.X;
                    for (int i = 0; i < Length; i++)
                    {
                        int subTextIndex = i;
                        int subTextX = startX;
                        // Consumes a run of non-tab characters, stopping with i on a tab or at
                        // Length.
                        while (i < Length && lineText[From + i] != '\t')
                            startX += charMap[charMapPos + i++];
                        if (subTextIndex < i)
                        {
                            // Pins the char map so ExtTextOut reads the run's advance widths
                            // directly from it; the count passed equals the run's length.
                            fixed (int* seg = &charMap[charMapPos + subTextIndex])
                            {
                                Win32.ExtTextOut(dc, subTextX, rangeTopLeft.Y, Win32.ETO_CLIPPED, null, lineText.Substring(From + subTextIndex, i - subTextIndex), i - subTextIndex, seg);
                            }
                        }
                        // Here i points at a tab within the range.
                        if (i < Length)
                        {
                            char fillChar = ' ';
                            // Linear search by line-relative index; From + i converts the range
                            // offset into the index the FilledTab list uses.
                            if (lineFilledTabs != null)
                                foreach (FilledTab filledTab in lineFilledTabs)
                                    if (filledTab.TabIndex == i + From)
                                    {
                                        fillChar = filledTab.FillChar;
                                        break;
                                    }
                            // A plain tab is drawn as one space whose advance is the whole tab
                            // width.
                            if (fillChar == ' ')
                            {
                                fixed (int* seg = &charMap[charMapPos + i])
                                {
                                    Win32.ExtTextOut(dc, startX, rangeTopLeft.Y, Win32.ETO_CLIPPED, null, " ", 1, seg);
                                }
                            }
                            else
                            {
                                // The tab's width is split into whole fill characters plus a
                                // remainder. For example, width 50 with a fill glyph of 7 gives
                                // tabCount 7 and remainder 1. The string becomes a leading space
                                // of width 1 followed by seven fill characters of width 7, so the
                                // leaders end exactly at the tab's far edge.
                                int tabWidth = charMap[charMapPos + i];
                                // A zero-width tab, for example one the tab layout collapsed,
                                // draws nothing.
                                if (tabWidth > 0)
                                {
                                    Size sizeInDc = Size.Empty;
                                    Win32.GetTextExtentPoint32(dc, new String(fillChar, 1), 1, ref sizeInDc);
                                    int tabCount = tabWidth / sizeInDc.Width;
                                    int lastCharWidth = tabWidth - tabCount * sizeInDc.Width;
                                    String tabsStr = new String(fillChar, tabCount);
                                    if (lastCharWidth > 0)
                                    {
                                        tabsStr = " " + tabsStr;
                                        int[] tabsWidths = new int[tabCount + 1];
                                        tabsWidths[0] = lastCharWidth;
                                        for (int j = 1; j < tabsWidths.Length; j++)
                                            tabsWidths[j] = sizeInDc.Width;
                                        fixed (int* seg = &tabsWidths[0])
                                        {
                                            Win32.ExtTextOut(dc, startX, rangeTopLeft.Y, Win32.ETO_CLIPPED, null, tabsStr, tabsStr.Length, seg);
                                        }
                                    }
                                    else
                                    {
                                        int[] tabsWidths = new int[tabCount];
                                        for (int j = 0; j < tabsWidths.Length; j++)
                                            tabsWidths[j] = sizeInDc.Width;
                                        fixed (int* seg = &tabsWidths[0])
                                        {
                                            Win32.ExtTextOut(dc, startX, rangeTopLeft.Y, Win32.ETO_CLIPPED, null, tabsStr, tabsStr.Length, seg);
                                        }
                                    }
                                }
                            }
                            // Moves past the tab; the for loop's increment then steps i beyond it.
                            startX += charMap[charMapPos + i];
                        }
                    }
                    Win32.SetTextColor(dc, oldColor);
                    Win32.SelectObject(dc, oldFont);
                }
            }

            /// <summary>
            /// Reports this range's text and per-character widths in hundredths of the item's point
            /// size. For a tab with a fill character, the tab stays in the text with the remainder
            /// width and is followed by tabCount fill characters, each with the fill glyph's width.
            /// For example, a 50-pixel tab with a 7-pixel fill glyph yields "\t" with width 1
            /// followed by seven fill characters.
            /// </summary>
            internal void GetInfo(C1Text c1Text, string lineText, IntPtr dc, float dcDpiX, float dcDpiY, ref int[] charMap, int charMapPos, List<FilledTab> lineFilledTabs,
                out string text, out double[] charWidth)
            {
                C1Text.TextItem textItem = Item as C1Text.TextItem;

                // Widths are relative to the item's font size, reduced by c_SuperSubScriptKoef for
                // sub- and superscripts to match their smaller glyphs.
                float sourceFontSize = textItem.Font.SizeInPoints;
                if (textItem.TextPosition == TextPositionEnum.Subscript ||
                    textItem.TextPosition == TextPositionEnum.Superscript)
                    sourceFontSize /= c_SuperSubScriptKoef;

                // The item is an exact range (text is not a substring of a line text).
                // It has own font and possible own color or underline.
                using (var gdiFont = GetFont(dc, textItem, (float)c1Text.NormalAngle, true, false, dcDpiX, dcDpiY, c1Text.VerticalText))
                {
                    IntPtr oldFont = Win32.SelectObject(dc, gdiFont.Font);

                    // sb starts as the range text; ind tracks the position in sb and widths, which
                    // grow past the source index i once fill characters are inserted.
                    StringBuilder sb = new StringBuilder(lineText.Substring(From, Length));
                    List<double> widths = new List<double>(Length);
                    int ind = 0;
                    
                    for (int i = 0; i < Length; i++)
                    {
                        // Ordinary characters keep their charMap width, converted by
                        // ConvertToEm100.
                        if (lineText[From + i] != '\t')
                            widths.Insert(ind++, c1Text.ConvertToEm100(charMap[charMapPos + i], sourceFontSize));
                        else
                        {
                            // calcualte ' ' width
                            char fillChar = ' ';
                            if (lineFilledTabs != null)
                                foreach (FilledTab filledTab in lineFilledTabs)
                                    if (filledTab.TabIndex == i + From)
                                    {
                                        fillChar = filledTab.FillChar;
                                        break;
                                    }
                            // A plain tab keeps one entry with its full width.
                            if (fillChar == ' ')
                                widths.Insert(ind++, c1Text.ConvertToEm100(charMap[charMapPos + i], sourceFontSize));
                            else
                            {
                                // Measures one fill glyph with the item's font, which is selected
                                // into dc at this point.
                                Size sizeInDc = Size.Empty;
                                Win32.GetTextExtentPoint32(dc, new String(fillChar, 1), 1, ref sizeInDc);
                                int tabWidth = charMap[charMapPos + i];
                                int tabCount = tabWidth / sizeInDc.Width;
                                int lastCharWidth = tabWidth - tabCount * sizeInDc.Width;
                                // The tab itself takes only the remainder left after the whole
                                // fill glyphs; it is zero when the width divides evenly.
                                widths.Insert(ind++, c1Text.ConvertToEm100(lastCharWidth, sourceFontSize));
                                double fillWidth = c1Text.ConvertToEm100(sizeInDc.Width, sourceFontSize);
                                for (int j = 0; j < tabCount; j++)
                                {
                                    // Fill characters are inserted right after the tab, and ind
                                    // advances past each one so sb and widths stay aligned.
                                    sb.Insert(ind, fillChar);
                                    widths.Insert(ind, fillWidth);
                                    ind++;
                                }
                            }
                        }
                    }

                    text = sb.ToString();
                    charWidth = widths.ToArray();
                    // Restores the DC's previous font before the temporary font is disposed.
                    Win32.SelectObject(dc, oldFont);
                }                
            }


            /// <summary>
            /// Narrows the base item to this engine's TextItem, which carries the GDI font data.
            /// </summary>
            public new C1Text.TextItem Item                         { get { return (TextItem)base.Item; } }

            /// <summary>
            /// Height and ascent of the font with sub- or superscript sizing applied, as measured
            /// by TextItem.CalculateFontParams.
            /// </summary>
            public override int ScriptHeight { get { return Item.ScriptFontHeight; } }
            public override int ScriptAscent { get { return Item.ScriptFontAscent; } }
        }


        /// <summary>
        /// One-character range holding an inline object; its width comes from ObjectItem.Prepare in
        /// document-creation-DPI pixels.
        /// </summary>
        public class LineObjectRange : C1TextBase<int>.LineObjectRange
        {
            public LineObjectRange(ItemBase item, int from)
                : base(item, from)
            {
            }

            /// <summary>
            /// Left empty, so MeasureLines uses the Height and Ascent the range already holds.
            /// </summary>
            public override void MeasureHeight(C1TextBase<int>.Line line, C1TextBase<int> c1Text)
            {
            }

            /// <summary>
            /// Aligns the object's baseline with the line's: with a line ascent of 20 and an object
            /// ascent of 30, TopInLine is -10, which MeasureLines later turns into a downward shift
            /// of every range and a taller line.
            /// </summary>
            public override void MeasureTop(C1TextBase<int>.Line line, ref int minRangeTop, ref int maxRangeBottom)
            {
                TopInLine = line.Ascent - Ascent;
                if (TopInLine < minRangeTop)
                    minRangeTop = TopInLine;
                if (TopInLine + Height > maxRangeBottom)
                    maxRangeBottom = TopInLine + Height;
            }

            /// <summary>
            /// Lets the inline object paint itself through a Graphics built on the DC, with pixel
            /// units and the given clip. The four corner points are converted from pixels to
            /// document units using the document creation DPI on both axes.
            /// </summary>
            internal void Draw(C1Text c1Text, IntPtr dc, float dcDpiX, float dcDpiY, System.Drawing.Rectangle clip,
                System.Drawing.Point rangeTopLeft, System.Drawing.Point rangeTopRight, System.Drawing.Point rangeBottomRight, System.Drawing.Point rangeBottomLeft)
            {
                using (Graphics graphics = Graphics.FromHdc(dc))
                {
                    graphics.PageUnit = GraphicsUnit.Pixel;
                    graphics.SetClip(clip, CombineMode.Replace);

                    PointD topLeft = Utils.ConvertUnits((PointD)rangeTopLeft, UnitTypeEnum.Pixel, UnitTypeEnum.Document, c1Text.DocumentCreationDpi, c1Text.DocumentCreationDpi, 0f, 0f);
                    PointD topRight = Utils.ConvertUnits((PointD)rangeTopRight, UnitTypeEnum.Pixel, UnitTypeEnum.Document, c1Text.DocumentCreationDpi, c1Text.DocumentCreationDpi, 0f, 0f);
                    PointD bottomRight = Utils.ConvertUnits((PointD)rangeBottomRight, UnitTypeEnum.Pixel, UnitTypeEnum.Document, c1Text.DocumentCreationDpi, c1Text.DocumentCreationDpi, 0f, 0f);
                    PointD bottomLeft = Utils.ConvertUnits((PointD)rangeBottomLeft, UnitTypeEnum.Pixel, UnitTypeEnum.Document, c1Text.DocumentCreationDpi, c1Text.DocumentCreationDpi, 0f, 0f);

                    Item.Object.Draw(graphics, topLeft, topRight, bottomRight, bottomLeft);
                }
            }

            /// <summary>
            /// Returns the object's single placeholder character and its width in hundredths of the
            /// style font's point size.
            /// </summary>
            internal void GetInfo(C1Text c1Text, string lineText, out string text, out double[] charWidth)
            {
                text = lineText.Substring(From, 1);
                charWidth = new double[] { c1Text.ConvertToEm100(Item.Width, Item.Style.GetFont(c1Text.Context).Font.SizeInPoints) };
            }

            public int Width                            { get { return Item.Width; } }
        }


        /// <summary>
        /// Text item holding the System.Drawing font resolved from its style, an optional
        /// overriding family name and GDI charset, and the GDI metrics gathered in Prepare. The
        /// metrics (script and normal ascent and height, line gap, TrueType and fixed-pitch flags)
        /// feed range measurement, and the font and charset feed the font cache in GetFont.
        /// </summary>
        public class TextItem : C1TextBase<int>.TextItem
        {
            public TextItem(C1Text c1Text, Style style, int from, int length, string fontName, int fontGdiCharSet, C1Hyperlink hyperlink)
                : base(c1Text, style, from, length, hyperlink)
            {
                // _disposeFont receives whether this item must dispose the font it was handed,
                // which Dispose honours.
                _font = style.GetFont(c1Text.Context, out _disposeFont);
                // An empty fontName means the style font's own name and charset are used.
                if (String.IsNullOrEmpty(fontName))
                {
                    _fontName = _font.Name;
                    _fontGdiCharSet = _font.GdiCharSet;
                }
                else
                {
                    _fontName = fontName;
                    // int.MinValue marks "no charset given" and maps to GDI's DEFAULT_CHARSET; any
                    // other value is truncated to a byte.
                    _fontGdiCharSet = fontGdiCharSet == int.MinValue ? (byte)Win32.Win32Defs.DEFAULT_CHARSET : (byte)fontGdiCharSet;
                }
            }

            /// <summary>
            /// Fills CharSpacing and the font metrics using c1Text.MeasurementDc at the document
            /// creation DPI, so it must run while that DC is held, as in InternalMeasure. The first
            /// measurement uses the sub- or superscript-sized font; the second, only for scripts,
            /// measures the normal-size font.
            /// </summary>
            private void CalculateFontParams(C1Text c1Text)
            {
                // Character spacing is read from a style property as a LengthAbs and converted to
                // document pixels; a missing or empty value gives zero, and the result is added to
                // every character width in CalcCharsWidths.
                LengthAbs charSpacingValue = Style.GetPropValue(64, c1Text.Context) as LengthAbs;
                if (charSpacingValue != null && !charSpacingValue.IsEmpty)
                    CharSpacing = c1Text.ConvertFromDocument(C1PrintDocument.GetLengthAbsValue(charSpacingValue, Style, c1Text.Context,
                        c1Text.m_DocumentDefaultUnit, c1Text.m_DocumentResolvedUnit, c1Text.m_DocumentCreationDpi));
                else
                    CharSpacing = 0;

                using (var gdiFont = C1Text.GetFont(c1Text.MeasurementDc, this, (float)c1Text.NormalAngle, true, false, c1Text.DocumentCreationDpi, c1Text.DocumentCreationDpi, c1Text.VerticalText))
                {
                    IntPtr oldFont = Win32.SelectObject(c1Text.MeasurementDc, gdiFont.Font);
                    Win32.TEXTMETRIC tm = new Win32.TEXTMETRIC();
                    Win32.GetTextMetrics(c1Text.MeasurementDc, ref tm);
                    ScriptFontAscent = tm.tmAscent;
                    ScriptFontHeight = tm.tmHeight;
                    double heightKoef;
                    // Families listed in s_HeightKoef get extra height: a measured height of 20
                    // with a coefficient of 0.155 becomes 20 + Round(3.1) = 23.
                    if (s_HeightKoef.TryGetValue(FontFamilyName, out heightKoef))
                        ScriptFontHeight = ScriptFontHeight + Utils.Round(ScriptFontHeight * heightKoef);
                    IsTrueTypeFont = ((tm.tmPitchAndFamily & Win32Defs.TMPF_TRUETYPE) != 0);
                    // GDI sets the TMPF_FIXED_PITCH bit for variable-pitch fonts, so a cleared bit
                    // means the font is fixed pitch.
                    IsFixedFont = ((tm.tmPitchAndFamily & Win32Defs.TMPF_FIXED_PITCH) == 0);
                    Win32.SelectObject(c1Text.MeasurementDc, oldFont);
                }

                // For sub- and superscripts the normal-size metrics differ from the script
                // metrics, so the font is measured again with useTextPosition false.
                if (TextPosition == TextPositionEnum.Subscript || TextPosition == TextPositionEnum.Superscript)
                    using (var gdiFont = C1Text.GetFont(c1Text.MeasurementDc, this, (float)c1Text.NormalAngle, false, false, c1Text.DocumentCreationDpi, c1Text.DocumentCreationDpi, c1Text.VerticalText))
                    {
                        IntPtr oldFont = Win32.SelectObject(c1Text.MeasurementDc, gdiFont.Font);
                        Win32.TEXTMETRIC tm = new Win32.TEXTMETRIC();
                        Win32.GetTextMetrics(c1Text.MeasurementDc, ref tm);
                        FontAscent = tm.tmAscent;
                        FontHeight = tm.tmHeight;
                        double heightKoef;
                        if (s_HeightKoef.TryGetValue(FontFamilyName, out heightKoef))
                            FontHeight = FontHeight + Utils.Round(FontHeight * heightKoef);
                        // Only TrueType fonts have outline metrics; their line gap lifts
                        // superscripts in LineTextRange.MeasureTop.
                        if ((tm.tmPitchAndFamily & Win32Defs.TMPF_TRUETYPE) != 0)
                        {
                            Win32.OUTLINETEXTMETRIC otm = new Win32.OUTLINETEXTMETRIC();
                            Win32.GetOutlineTextMetrics(c1Text.MeasurementDc, ref otm);
                            LineGap = (int)otm.otmLineGap;
                        }
                        else
                            LineGap = 0;
                        Win32.SelectObject(c1Text.MeasurementDc, oldFont);
                    }
                else
                {
                    // Normal text uses the same metrics for both sets and has no superscript lift.
                    FontAscent = ScriptFontAscent;
                    FontHeight = ScriptFontHeight;
                    LineGap = 0;
                }
            }
            /// <summary>
            /// Frees the font only when the style reported it as one this item must dispose.
            /// </summary>
            public override void Dispose()
            {
                 if (_font != null && _disposeFont)
                {
                     _font.Dispose();
                     _font = null;
                }
            }

            /// <summary>
            /// InternalMeasure calls this for every item inside its HDC block, which
            /// CalculateFontParams needs.
            /// </summary>
            public override void Prepare(C1TextBase c1Text)
            {
                base.Prepare(c1Text);
                CalculateFontParams((C1Text)c1Text);
            }

            /// <summary>
            /// Builds a new Font from the style font's size, style and unit but with this item's
            /// family name and charset, so an overridden family takes effect.
            /// </summary>
            public override Style.FontRef GetFont()
            {
                return new Style.FontRef(new Font(_fontName, _font.Size, _font.Style, _font.Unit, _fontGdiCharSet, _font.GdiVerticalFont), true);
            }

            /// <summary>
            /// Both flags share the _flags byte through the c_flg bit masks.
            /// </summary>
            public bool IsTrueTypeFont
			{
				get { return Utils.GetFlag(_flags, c_flgIsTrueTypeFont); }
				set { Utils.SetFlag(ref _flags, c_flgIsTrueTypeFont, value); }
			}

			public bool IsFixedFont
			{
				get { return Utils.GetFlag(_flags, c_flgIsFixedFont); }
				set { Utils.SetFlag(ref _flags, c_flgIsFixedFont, value); }
			}

			public System.Drawing.Font Font                         { get { return _font; } }
            public override string FontFamilyName                   { get { return _fontName; } }
            public override System.Drawing.FontStyle FontStyle      { get { return _font.Style; } }
            public byte FontGdiCharSet                              { get { return _fontGdiCharSet; } }
			
			internal const Byte c_flgIsTrueTypeFont             = 0x1;
			internal const Byte c_flgIsFixedFont                = 0x2;
			
			private Font _font;
			private bool _disposeFont;
			private string _fontName;
			private byte _fontGdiCharSet;
			private byte _flags;
        }


        /// <summary>
        /// Inline object item whose Prepare converts the object's document-unit size into whole
        /// document-creation-DPI pixels, which become its char-map width and its height for line
        /// layout.
        /// </summary>
        protected class ObjectItem : C1TextBase<int>.ObjectItem
        {
            public ObjectItem(C1Text c1Text, Style style, IC1TextInlineObject obj, int from, C1Hyperlink hyperlink)
                : base(c1Text, style, obj, from, hyperlink)
            {
            }

            public override void Prepare(C1TextBase c1Text)
            {
                base.Prepare(c1Text);
                SizeD sz = Object.GetSize();
                Width = Utils.Round(Utils.ConvertUnits(sz.Width, UnitTypeEnum.Document, UnitTypeEnum.Pixel, 0, c1Text.DocumentCreationDpi));
                Height = Utils.Round(Utils.ConvertUnits(sz.Height, UnitTypeEnum.Document, UnitTypeEnum.Pixel, 0, c1Text.DocumentCreationDpi));
            }
        }

        #endregion Constants and Nested types

        /// <summary>
        /// Maps a font family name to a fraction of the measured height added on top of it in
        /// CalculateFontParams.
        /// </summary>
        private static Dictionary<string, double> s_HeightKoef;
        /// <summary>
        /// Text indent in document-creation pixels, set at the start of InternalMeasure. A positive
        /// value indents the first line of each paragraph; a negative value indents every other
        /// line by its magnitude.
        /// </summary>
        private int _textIndent;
        /// <summary>
        /// HDC of the document creation Graphics while InternalMeasure, InternalGetCharPoints,
        /// GetLineFragmentInfo or GetLineFragmentPos hold it; zero at all other times.
        /// </summary>
        private IntPtr _measurementDc;

        static C1Text()
        {
            // The dictionary to declare { FontName, K } pairs where K-coef is used in Font size calculation
            s_HeightKoef = new Dictionary<string, double>();
            s_HeightKoef.Add("Courier New", 0.155);
        }

        #region C1Text specific conversion routines

        /// <summary>
        /// Rescales a document-creation pixel value to a device DPI: 10 pixels at 96 DPI drawn at
        /// 300 DPI gives Round(31.25) = 31.
        /// </summary>
        private int ToRealDc(Int32 value, float realDcDpi)
        {
            return Utils.Round(value * realDcDpi / DocumentCreationDpi);
        }

        /// <summary>
        /// Document units to document-creation pixels, rounded to an integer.
        /// </summary>
        private int ConvertFromDocument(double value)
        {
            return Utils.Round(Utils.ConvertUnits(value, m_DocumentResolvedUnit, UnitTypeEnum.Pixel, m_DocumentCreationDpi, m_DocumentCreationDpi));
        }

        private double ConvertToDocument(int value)
        {
            return Utils.ConvertUnits(value, UnitTypeEnum.Pixel, m_DocumentResolvedUnit, m_DocumentCreationDpi, m_DocumentCreationDpi);
        }

        /// <summary>
        /// Expresses a pixel width in hundredths of the font size: pixels to inches, inches to
        /// points (×72), then divided by the point size ×100. At 96 DPI, 16 pixels is 12pt, which
        /// for a 12pt font gives 100.
        /// </summary>
        private double ConvertToEm100(int v, float fontSizeInPoints)
        {
            double size = Utils.ConvertUnits(v, UnitTypeEnum.Pixel, UnitTypeEnum.Inch, DocumentCreationDpi, 0);
            double px = size * 72;
            return px * 100 / fontSizeInPoints;
        }

        private PointD ConvertToDocument(Point value)
        {
            return Utils.ConvertUnits((PointD)value, UnitTypeEnum.Pixel, m_DocumentResolvedUnit, m_DocumentCreationDpi, m_DocumentCreationDpi, m_DocumentCreationDpi, m_DocumentCreationDpi);
        }

        /// <summary>
        /// Rotates by the angle whose cosine and sine are m_Cos and m_Sin, counter-clockwise in
        /// y-up coordinates, rounding each result; at 90° the point (10, 0) becomes (0, 10).
        /// </summary>
        private Point RotatePoint(Point point)
        {
            Point tmp = Point.Empty;
            tmp.X = Utils.Round((double)point.X * m_Cos - point.Y * m_Sin);
            tmp.Y = Utils.Round((double)point.X * m_Sin + point.Y * m_Cos);
            return tmp;
        }

        #endregion Conversion routines

        #region CalculateAlignments()

        /// <summary>
        /// Decides whether lines stack vertically (text runs across, m_VertDirection set) or
        /// horizontally (text runs up or down, m_HorzDirection set), and which auto-size flag
        /// governs text length versus stacking. With no explicit direction, 0° or 180° stack
        /// vertically and 90° or 270° stack horizontally. Other angles follow the auto flags; with
        /// both flags off, the direction is the one whose rotated text length through the box is
        /// shorter.
        /// </summary>
        private void CalculateDirections(double maxWidth, double maxHeight, bool autoWidth, bool autoHeight)
        {
            LinesDirectionEnum linesDirection = LinesDirection;

            if(linesDirection == LinesDirectionEnum.NotSpecified)
                if(s_AngleFC.EQ(m_NormalAngle, 0) || s_AngleFC.EQ(m_NormalAngle, 180))
                    linesDirection = LinesDirectionEnum.Vertical;
                else if(s_AngleFC.EQ(m_NormalAngle, 90) || s_AngleFC.EQ(m_NormalAngle, 270))
                    linesDirection = LinesDirectionEnum.Horizontal;
                else if (autoWidth && autoHeight)
                    linesDirection = Math.Abs(m_Cos) > Math.Abs(m_Sin) ? LinesDirectionEnum.Vertical : LinesDirectionEnum.Horizontal;
                else if (autoWidth)
                    linesDirection = LinesDirectionEnum.Horizontal;
                else if (autoHeight)
                    linesDirection = LinesDirectionEnum.Vertical;
                else
                    linesDirection = Math.Abs(maxWidth / m_Cos) < Math.Abs(maxHeight / m_Sin) ? LinesDirectionEnum.Vertical : LinesDirectionEnum.Horizontal;

            if (linesDirection == LinesDirectionEnum.Vertical)
            {
                // Sign of the cosine, so 180° gives -1 and lines stack in the reverse direction.
                m_VertDirection = Math.Sign(m_Cos);     // Normal direction of line's text
                m_HorzDirection = 0;                    // Direction of lines' stacking
                AutoTextSize = autoWidth;
                AutoLinesSize = autoHeight;
            }
            else
            {
                m_HorzDirection = Math.Sign(m_Sin);     // Normal direction of line's text
                m_VertDirection = 0;                    // Direction of lines' stacking
                AutoLinesSize = autoWidth;
                AutoTextSize = autoHeight;
            }
        }

        #endregion CalculateAlignments()

        #region MeasureAndWrapLines()

        #region BuildLinesWrap() and services

        /// <summary>
        /// Splits m_TextAsString into Lines using the document char map, ending a line at CR or LF
        /// or when the running position passes m_TextAlignSize. The running position (held in y)
        /// starts at the line's indent and follows the same tab-stop rules as
        /// PerformLineTabsLayout. Lines must be added in order, because GetLineTextIndent looks at
        /// the previous line's CrLf flag.
        /// </summary>
        private void BuildLinesWrap(int[] charMap)
        {
            int i = 0, thisLineStart, y, w;
            while (i < charMap.Length)
            {
                thisLineStart = i;
                TabAlignmentEnum tabAlignment = TabAlignmentEnum.Left;
                // The indent depends on whether the previous line ended with CR or LF, so it is
                // read from Lines.Count before this line is added.
                int indent = GetLineTextIndent(Lines.Count);
                int oldX = indent;
                int newX = indent;
                y = indent;
                w = 0;
                while (i < charMap.Length && m_TextAsString[i] != '\r' && m_TextAsString[i] != '\n')
                {
                    if (m_TextAsString[i] == '\t')
                    {
                        // Find a tab to goto
                        int j = 0;
                        // Picks the first tab stop beyond the current position; a tab with no such
                        // stop falls through and is measured as an ordinary character.
                        while (j < m_TabPositions.Count && GetTabPosition(j) <= y)
                            j++;
                        // If such is found, switch x
                        if (j < m_TabPositions.Count)
                        {
                            // A stop beyond the available width ends the line right after the tab.
                            if (GetTabPosition(j) > m_TextAlignSize)
                            {
                                i++;
                                break;
                            }

                            // oldX keeps where the text was before the tab, so centered and
                            // right-aligned text never moves back over it.
                            oldX = y;
                            newX = GetTabPosition(j);
                            tabAlignment = m_TabPositions[j].Alignment;

                            y = newX;
                            w = 0;

                            i++;
                            continue;
                        }
                    }

                    w += charMap[i];

                    // For a stop at 100 with oldX 60 and w = 30: Left gives 130, Center gives 115
                    // (100 - 15 ≥ 60), and Right gives 100 (100 - 30 ≥ 60). When text would cross
                    // back over oldX, it grows from oldX instead.
                    switch (tabAlignment)
                    {
                        default /*case TabAlignmentEnum.Left*/:
                            y = newX + w;
                            break;
                        case TabAlignmentEnum.Center:
                            if (newX - w / 2 >= oldX)
                                y = newX + w / 2;
                            else
                                y = oldX + w;
                            break;
                        case TabAlignmentEnum.Right:
                            if (newX - w >= oldX)
                                y = newX;
                            else
                                y = oldX + w;
                            break;
                    }
                    // The character that overflows is not consumed; i stays on it.
                    if (y > m_TextAlignSize)
                        break;

                    i++;
                }

                // crLf marks a line that ended at an explicit line break rather than by wrapping.
                bool crLf = i < charMap.Length && (m_TextAsString[i] == '\r' || m_TextAsString[i] == '\n');

                if (i < charMap.Length && m_TextAsString[i] != '\r' && m_TextAsString[i] != '\n')  // if NOT reached end because of CR (or LF) 
                {
                    // The last word isn't over; rollback to the last word remainder
                    if (i == thisLineStart)
                        i++;
                    else
                        FindLineBreak(thisLineStart, ref i);
                }

                // Save index at this point. It's how many os chars we iterate to calculate the fixed line.
                int positionBeforeCorrection = i;
                // Process CR or LF to determine the real line range
                FindEndOfLineBreak(m_Text, ref i);

                // Calculate the trimmed length of the line.
                int byPositionBeforeCorrection = positionBeforeCorrection;
                // Trailing spaces are excluded from lengthNoSpaces but stay in the line's other
                // lengths.
                while (byPositionBeforeCorrection > thisLineStart && m_TextAsString[byPositionBeforeCorrection - 1] == ' ')
                    byPositionBeforeCorrection--;

                Lines.Add(new Line(thisLineStart, positionBeforeCorrection - thisLineStart, i - thisLineStart, byPositionBeforeCorrection - thisLineStart, crLf));
            }
        }

        #endregion BuildLinesWrap() and services

        /// <summary>
        /// Step from one line to the next: with a rotated height of 20 and line spacing 1.5, it is
        /// 30.
        /// </summary>
        private int GetLineSpacingRotatedHeight(Line line)
        {
            return Utils.Round(line.RotatedHeight * m_LineSpacing);
        }

        private int GetLineTextIndent(int lineIndex)
        {
            // First lines of a paragraph (the first line when IsNewParagraph, or any line after an
            // explicit break) get a positive indent; other lines get the magnitude of a negative
            // one. With -20, first lines start at 0 and continuation lines at 20.
            if ((lineIndex == 0 && IsNewParagraph) || (lineIndex > 0 && m_Lines[lineIndex - 1].CrLf))
                return _textIndent >= 0 ? _textIndent : 0;
            else
                return _textIndent >= 0 ? 0 : Math.Abs(_textIndent);

        }

        /// <summary>
        /// Tab stop positions are kept in document units and converted on each call.
        /// </summary>
        private int GetTabPosition(int tabIndex)
        {
            return ConvertFromDocument(m_TabPositions[tabIndex].Position);
        }

        private string GetLineText(Line line)
        {
            return m_TextAsString.Substring(line.From, GetLineTextLength(line));
        }

        #region RotateLineRect()

        /// <summary>
        /// Builds a rectangle in y-up coordinates with its top edge at top and its bottom edge at
        /// top - height, rotates each corner about the origin, then maps it to y-down device space
        /// around the line center and adds the offset. At 0° with center (50, 40), left -10, top 5,
        /// width 20 and height 10, the corners run from (40, 35) to (60, 45).
        /// </summary>
        private void RotateLineRect(int lineCenterX, int lineCenterY, int rectOffsetX, int rectOffsetY,
            int left, int top, int width, int height,
            out Point topLeft,
            out Point topRight,
            out Point bottomRight,
            out Point bottomLeft)
        {
            topLeft = Point.Empty; topRight = Point.Empty; bottomRight = Point.Empty; bottomLeft = Point.Empty;
            // the left/top/width/height rectangle in cartesian coordinates
            topLeft.X = left;
            topLeft.Y = top;
            bottomRight.X = left + width;
            bottomRight.Y = top - height;
            topRight.X = bottomRight.X;
            topRight.Y = topLeft.Y;
            bottomLeft.X = topLeft.X;
            bottomLeft.Y = bottomRight.Y;
            // rotate the rectangle around origin
            topLeft = RotatePoint(topLeft);

            topLeft.X += lineCenterX;
            // The y axis is flipped here: rotation happens in y-up space, while device Y grows
            // downward from lineCenterY.
            topLeft.Y = lineCenterY - topLeft.Y;
            topLeft.X += rectOffsetX;
            topLeft.Y += rectOffsetY;

            topRight = RotatePoint(topRight);

            topRight.X += lineCenterX;
            topRight.Y = lineCenterY - topRight.Y;
            topRight.X += rectOffsetX;
            topRight.Y += rectOffsetY;

            bottomRight = RotatePoint(bottomRight);

            bottomRight.X += lineCenterX;
            bottomRight.Y = lineCenterY - bottomRight.Y;
            bottomRight.X += rectOffsetX;
            bottomRight.Y += rectOffsetY;

            bottomLeft = RotatePoint(bottomLeft);

            bottomLeft.X += lineCenterX;
            bottomLeft.Y = lineCenterY - bottomLeft.Y;
            bottomLeft.X += rectOffsetX;
            bottomLeft.Y += rectOffsetY;
        }

        #endregion RotateLineRect()

        /// <summary>
        /// Computes a line fragment's laid-out width (from the indent to the final position) and
        /// rewrites the char-map entry of each tab that jumped to a stop with the gap it really
        /// covers. When buildLineFilledTabs is set, it also collects FilledTab entries keyed by
        /// fragment index. With no tab stops, the width is just the sum of the widths.
        /// </summary>
        private void PerformLineTabsLayout(int lineIndex, int[] charMap, int charMapFirstIndex, 
            int textFirstIndex, int length, bool buildLineFilledTabs,
            out int layoutLineWidth, out List<FilledTab> lineFilledTabs)
        {
            layoutLineWidth = 0;
            lineFilledTabs = null;

            if (m_TabPositions.Count <= 0)
            {
                // if there are no tabpositions, calculate width and return
                for (int i = 0; i < length; i++)
                    layoutLineWidth += charMap[i + charMapFirstIndex];
                return;
            }

            TabAlignmentEnum tabAlignment = TabAlignmentEnum.Left;
            int indent = GetLineTextIndent(lineIndex);
            int oldX = indent;
            int newX = indent;
            int x = indent;
            int w = 0;
            // Index of the last jumping tab whose width is still pending; a tab's width is only
            // known once the text after it has been positioned.
            int tabWidthRecordIndex = -1;

            // Process all chars of line fragment to calculate fixed tabs and the line width
            for (int i = 0; i < length; i++)
            {
                int j;
                if (m_TextAsString[i + textFirstIndex] == '\t')
                {
                    // Find a tab position to goto
                    j = 0;
                    while (j < m_TabPositions.Count && GetTabPosition(j) <= x)
                        j++;
                    // If such is found, switch x
                    if (j < m_TabPositions.Count)
                    {
                        // flush the previous tab width record
                        if (tabWidthRecordIndex >= 0)
                            charMap[tabWidthRecordIndex + charMapFirstIndex] = x - oldX - w;

                        if (buildLineFilledTabs)
                        {
                            if (lineFilledTabs == null)
                                lineFilledTabs = new List<FilledTab>();
                            lineFilledTabs.Add(new FilledTab(i, m_TabPositions[j].FillChar));
                        }

                        tabWidthRecordIndex = i;

                        oldX = x;
                        newX = GetTabPosition(j);
                        tabAlignment = m_TabPositions[j].Alignment;

                        x = newX;
                        w = 0;

                        continue;
                    }
                }

                // Same alignment rules as BuildLinesWrap, but no break is taken here, so the width
                // can exceed the available size.
                w += charMap[i + charMapFirstIndex];

                switch (tabAlignment)
                {
                    default /*case TabAlignmentEnum.Left*/:
                        x = newX + w;
                        break;
                    case TabAlignmentEnum.Center:
                        if (newX - w / 2 >= oldX)
                            x = newX + w / 2;
                        else
                            x = oldX + w;
                        break;
                    case TabAlignmentEnum.Right:
                        if (newX - w >= oldX)
                            x = newX;
                        else
                            x = oldX + w;
                        break;
                }
            }
            layoutLineWidth = x - indent;

            // flush the last tab width record
            if (tabWidthRecordIndex >= 0)
                charMap[tabWidthRecordIndex + charMapFirstIndex] = x - oldX - w;
        }

        /// <summary>
        /// Computes each line's width, height, ascent and rotated height, and the maxima and total
        /// used by InternalMeasure. The document char map is passed so tab widths inside it are
        /// rewritten by PerformLineTabsLayout. Line and range offsets equal text offsets there, so
        /// line.From serves as both indices.
        /// </summary>
        private void MeasureLines(int[] charMap)
        {
            const int c_maxInt = int.MaxValue;
            const int c_minInt = int.MinValue;

            // Splits each line into its per-item ranges before they are measured.
            BuildLinesRanges();

            m_MaxRightBound = 0;
            m_MaxLineWidth  = 0;
            m_MaxLineHeight = 0;
            m_SummaryHeight = 0;

            for (int lineIndex = 0; lineIndex < m_Lines.Count; lineIndex++)
            {
                Line line = (Line)m_Lines[lineIndex];

                line.Width = 0;
                line.Height = 0;
                line.Ascent = 0;

                for (int rangeIndex = 0; rangeIndex < line.Count; rangeIndex++)
                {
                    LineRange r = (LineRange)line[rangeIndex];

                    // Line height and ascent start as the maxima over the line's ranges.
                    r.MeasureHeight(line, this);
                    if (r.Height > line.Height)
                        line.Height = r.Height;
                    if (r.Ascent > line.Ascent)
                        line.Ascent = r.Ascent;
                    
                }

                int width;
                List<FilledTab> lineFilledTabs;
                PerformLineTabsLayout(lineIndex, charMap, line.From, line.From, GetLineTextLength(line), false, out width, out lineFilledTabs);
                line.Width = width;

                // Sentinels: with no ranges, minRangeTop clamps to 0 and maxRangeBottom to the
                // line height below.
                int minRangeTop = c_maxInt, maxRangeBottom = c_minInt;
                foreach (LineRange r in line)
                    r.MeasureTop(line, ref minRangeTop, ref maxRangeBottom);
                // If a range rose above the top, such as a superscript at -3, every range is
                // shifted down by that amount.
                minRangeTop = Math.Min(0, minRangeTop);
                if (minRangeTop < 0)
                    foreach (LineRange r in line)
                        r.TopInLine -= minRangeTop;
                maxRangeBottom = Math.Max(line.Height, maxRangeBottom);
                if (line.Height < maxRangeBottom - minRangeTop)
                    line.Height = maxRangeBottom - minRangeTop;

                // Rotated height is the line's extent along the stacking axis: 20 pixels at 60°
                // with vertical stacking (cos 0.5) takes 40.
                if (m_HorzDirection == 0)
                    line.RotatedHeight = Math.Abs(Utils.Round(line.Height / m_Cos));
                else
                    line.RotatedHeight = Math.Abs(Utils.Round(line.Height / m_Sin));

                if (m_MaxLineWidth < line.Width)
                    m_MaxLineWidth = line.Width;
                if (m_MaxLineHeight < line.Height)
                    m_MaxLineHeight = line.Height;
                int lineIndent = GetLineTextIndent(lineIndex);
                // The right bound includes the indent; AutoTextSize later adopts it as the text
                // align size.
                if (m_MaxRightBound < line.Width + lineIndent)
                    m_MaxRightBound = line.Width + lineIndent;

                // Add line summary height
                if (lineIndex == Lines.Count - 1)
                    m_SummaryHeight += line.RotatedHeight;
                else
                    // spacing is important everywhere except the last line
                    m_SummaryHeight += GetLineSpacingRotatedHeight(line);
            }
        }

        #endregion MeasureAndWrapLines()

        #region BuildCharMap() and TextItem.CalcCharsWidths()

        /// <summary>
        /// Measures each character of s with the item's font and writes its advance width plus
        /// CharSpacing into charMap starting at charMapPos. Tabs get four average character widths,
        /// which PerformLineTabsLayout may later replace.
        /// </summary>
        private unsafe static void CalcCharsWidths(IntPtr dc, string s,
            ref int[] charMap, int charMapPos, TextItem textItem, float fontAngle, bool forceUnderline,
            float dcDpiX, float dcDpiY, bool verticalText, out bool fixedFont)
        {
            // Create a font corresponding to TextItem style attributes as well as special C1Text properties
            using (var gdiFont = GetFont(dc, textItem, fontAngle, true, forceUnderline, dcDpiX, dcDpiY, verticalText))
            {
                IntPtr oldFont = Win32.SelectObject(dc, gdiFont.Font);

                Win32.TEXTMETRIC tm = new Win32.TEXTMETRIC();
                Win32.GetTextMetrics(dc, ref tm);
                // Provisional tab width: an average character width of 8 gives 32.
                int tabWidth = tm.tmAveCharWidth * 4;

                // Calculate the FixedFont property
                fixedFont = (tm.tmPitchAndFamily & Win32Defs.TMPF_FIXED_PITCH) == 0;

                // Windows API function has maximum string length limitation. 
                // So we call GetTextExtentExPoint and it's like a loop by windows limit
                // chars portions.
                int ind = 0;
                while(ind < s.Length)
                {
                    // Measures in chunks of at most 1000 characters; dx receives cumulative
                    // extents for each chunk.
                    int segLen = Math.Min(1000, s.Length - ind);
                    int Fit = 0;
                    Size size = Size.Empty;
                    int[] dx = new int[segLen];
                    string seg = s.Substring(ind, segLen);
                    fixed (int* pdx = dx)
                    {
                        // A maximum extent of int.MaxValue lets every character count as fitting,
                        // so dx is filled for the whole chunk.
                        Win32.GetTextExtentExPoint(dc, seg, segLen, int.MaxValue, &Fit, pdx, ref size);
                    }
                    // Per-character widths are differences of cumulative extents: dx = [7, 14, 18]
                    // gives 7, 7 and 4. The loop runs backward and stops before 0; the first
                    // character uses dx[0] directly.
                    for (int j = segLen - 1; j > 0; j--)
                        if (s[ind + j] == '\t')
                            charMap[charMapPos + ind + j] = tabWidth + textItem.CharSpacing;
                        else
                            charMap[charMapPos + ind + j] = dx[j] - dx[j - 1] + textItem.CharSpacing;
                    if (s[ind] == '\t')
                        charMap[charMapPos + ind] = tabWidth + textItem.CharSpacing;
                    else
                        charMap[charMapPos + ind] = dx[0] + textItem.CharSpacing;
                    ind += segLen;
                }
                
                Win32.SelectObject(dc, oldFont);
            }
        }

        /// <summary>
        /// Writes one item's widths at charMapPos and advances it by the item's length, so char-map
        /// positions match text positions only while items follow each other in text order.
        /// </summary>
        private void BuildItemCharMap(ItemBase item, ref int[] charMap, ref int charMapPos)
        {
            // Zero-length items write nothing and leave the position unchanged.
            if (item.Length == 0)
                return;

            TextItem textItem = item as TextItem;
            if (textItem != null)
            {
                bool fixedFont;
                CalcCharsWidths(MeasurementDc, m_TextAsString.Substring(textItem.From, textItem.Length), 
                    ref charMap, charMapPos, textItem, (float)NormalAngle, false, DocumentCreationDpi, DocumentCreationDpi, VerticalText, out fixedFont);
            }
            else
            {
                // An object takes one slot holding its pixel width.
                ObjectItem obItem = (ObjectItem)item;
                charMap[charMapPos] = obItem.Width;
            }
            charMapPos += item.Length;
        }

        /// <summary>
        /// Per-character widths for the whole text at the document creation DPI, used for wrapping
        /// and line measurement.
        /// </summary>
        private int[] BuildCharMap() 
        {
            int[] charMap = new int[m_TextAsString.Length];

            int lastPos = 0;
            foreach (ItemBase item in m_Items)
            {
                BuildItemCharMap(item, ref charMap, ref lastPos);
            }
            return charMap;
        }

        #endregion BuildCharMap() and TextItem.CalcCharsWidths()

        #region Drawing

        /// <summary>
        /// Re-measures one line's characters for the given DC and DPI, then runs tab layout on that
        /// line-relative map with filled tabs collected. fixedFont stays true only if every text
        /// range's font is fixed pitch; object ranges do not affect it.
        /// </summary>
        private int[] BuildLineCharMap(IntPtr dc, int lineIndex, string lineText, 
            float dcDpiX, float dcDpiY,
            out bool fixedFont, out int lineWidth, out List<FilledTab> lineFilledTabs)
        {
            Line line = (Line)m_Lines[lineIndex];
            fixedFont = true;

            int[] charMap = new int[GetLineTextLength(line)];

            int pos = 0;
            for (int i = 0; i < line.Count; i++)
            {
                LineRange range = (LineRange)line[i];
                if (range.Length == 0)
                    continue;
                if (range is LineTextRange)
                {
                    // range by range retrieve content of the text
                    LineTextRange textRange = (LineTextRange)range;

                    bool fontFixed;
                    CalcCharsWidths(dc, lineText.Substring(range.From, range.Length), 
                        ref charMap, pos, (TextItem)range.Item, (float)NormalAngle, false, dcDpiX, dcDpiY, VerticalText, out fontFixed);
                    fixedFont &= fontFixed;
                }
                else if (range is LineObjectRange)
                {
                    LineObjectRange objRange = (LineObjectRange)range;
                    // Object widths are stored at document DPI and are only rescaled here.
                    charMap[pos] = ToRealDc(objRange.Width, dcDpiX);
                }

                pos += range.Length;
            }

            // charMapFirstIndex 0 with textFirstIndex line.From: the map is line-relative while
            // the text index is absolute.
            PerformLineTabsLayout(lineIndex, charMap, 0,
                line.From, charMap.Length, true,
                out lineWidth, out lineFilledTabs);

            return charMap;
        }

        /// <summary>
        /// Shared step for drawing and geometry queries. It builds the line's target-DPI widths,
        /// scales the measured line size, decides on and applies justification, and computes where
        /// the line starts along the text axis relative to the line's center. When lines stack
        /// horizontally, text runs along device Y, so the DPI axes are swapped.
        /// </summary>
        private void CalcLine(IntPtr dc, int lineIndex, float dcDpiX, float dcDpiY,
            out string lineText, out int[] charMap, out int lineWidth,
            out Size lineSizeScaled, out Point lineCenterScaled, out int textAlignSizeScaled, out int rangeStartPosScaled, 
            out List<FilledTab> lineFilledTabs)
        {
            // ------------ justify
            Line line = (Line)m_Lines[lineIndex];

            lineText = GetLineText(line);

            bool fixedFont;
            charMap = BuildLineCharMap(dc, lineIndex, lineText, dcDpiX, dcDpiY, out fixedFont, out lineWidth, out lineFilledTabs);

            if (m_HorzDirection == 0)
            {
                lineSizeScaled = new Size(ToRealDc(line.Width, dcDpiX), ToRealDc(line.Height, dcDpiY));
                textAlignSizeScaled = ToRealDc(m_TextAlignSize, dcDpiX);
            }
            else
            {
                lineSizeScaled = new Size(ToRealDc(line.Width, dcDpiY), ToRealDc(line.Height, dcDpiX));
                textAlignSizeScaled = ToRealDc(m_TextAlignSize, dcDpiY);
            }
            lineCenterScaled = new Point(ToRealDc(line.CenterX, dcDpiX), ToRealDc(line.CenterY, dcDpiY));


            // Only a line shorter than the available size needs justifying. The last line
            // justifies only with JustifyLastLine or ForceJustifyOfLastLine, and a line ending in
            // CR or LF only with JustifyEndOfLines.
            bool justifyNeeded = (TextAlign == AlignmentEnum.Justify || TextAlign == AlignmentEnum.JustifyChars) && lineSizeScaled.Width < textAlignSizeScaled;
            if (justifyNeeded)
            {
                if (lineIndex == m_Lines.Count - 1)
                    justifyNeeded = JustifyLastLine || ForceJustifyOfLastLine;
                else if (line.CrLf)
                    justifyNeeded = JustifyEndOfLines;
            }

            int indent = GetLineTextIndent(lineIndex);

            if (justifyNeeded)
                if (TextAlign == AlignmentEnum.JustifyChars)
                    JustifyCharsArray(ref charMap, textAlignSizeScaled - indent, lineWidth, lineText, false, false);
                else
                    JustifyCharsArray(ref charMap, textAlignSizeScaled - indent, lineWidth, lineText, true, true);
            else if (lineWidth != lineSizeScaled.Width)
                // we need to distribute a size difference because AutoTextSize lines can have own width
                JustifyCharsArray(ref charMap, lineSizeScaled.Width, lineWidth, lineText, !fixedFont, false);

            // With an align size of 300, indent 20 and width 200: Center starts at 20 + (300 - 20
            // - 200) / 2 = 60, Max at 100, and Min at the indent.
            switch (TextAlign)
            {
                case AlignmentEnum.Center:
                    rangeStartPosScaled = indent + (textAlignSizeScaled - indent - lineSizeScaled.Width) / 2;
                    break;

                case AlignmentEnum.Max:
                    rangeStartPosScaled = textAlignSizeScaled - lineSizeScaled.Width;
                    break;

                default:      // AlignmentEnum.Min
                    rangeStartPosScaled = indent;
                    break;
            }
            // we must correct it because we rearrange characters around line center
            rangeStartPosScaled -= textAlignSizeScaled / 2;
        }

        /// <summary>
        /// Draws one line onto dc at offset (X, Y). It skips lines entirely outside clip, then
        /// paints each range's background, text or object in order. priorHyperlink carries the open
        /// hyperlink across ranges and lines, so metafile hyperlink markers are written only when
        /// the link changes.
        /// </summary>
        private void DrawLine(IntPtr dc, int lineIndex, float dcDpiX, float dcDpiY, int X, int Y, System.Drawing.Rectangle clip, ref C1Hyperlink priorHyperlink)
        {
            int[] charMap;
            string lineText;
            int lineWidth;
            Size lineSizeScaled;
            Point lineCenterScaled;
            int textAlignSizeScaled, rangeStartPosScaled;
            List<FilledTab> lineFilledTabs;
            CalcLine(dc, lineIndex, dcDpiX, dcDpiY,
                out lineText, out charMap, out lineWidth, out lineSizeScaled, out lineCenterScaled, out textAlignSizeScaled, out rangeStartPosScaled, out lineFilledTabs);


            // ------------ paint

            Rectangle lineScaled = new Rectangle(X + rangeStartPosScaled + textAlignSizeScaled / 2,
                Y + lineCenterScaled.Y - lineSizeScaled.Height / 2, lineSizeScaled.Width, lineSizeScaled.Height);
            // Clipping test
            if (s_AngleFC.EQ(m_NormalAngle, 0))
            {
                // At 0° an axis-aligned rectangle test suffices; other angles test the rotated
                // quadrilateral as a region.
                if (!lineScaled.IntersectsWith(clip))
                    return;
            }
            else
            {
                Point lineRectTopLeft, lineRectTopRight, lineRectBottomRight, lineRectBottomLeft;
                RotateLineRect(lineCenterScaled.X, lineCenterScaled.Y, X, Y,
                    rangeStartPosScaled, lineSizeScaled.Height / 2, lineSizeScaled.Width, lineSizeScaled.Height,
                    out lineRectTopLeft, out lineRectTopRight, out lineRectBottomRight, out lineRectBottomLeft);

                using (GraphicsPath lineRectPath = new GraphicsPath(new Point[]{lineRectTopLeft, lineRectTopRight, lineRectBottomRight, lineRectBottomLeft}, s_rangePointsTypes))
                using (Region lineRectRegion = new Region(lineRectPath))
                {
                    if (!lineRectRegion.IsVisible(clip))
                        return;
                }
            }

            // Draw the line
            int oldBkMode = Win32.SetBkMode(dc, Win32.TRANSPARENT);
            int charMapPos = 0;
            Line line = (Line)m_Lines[lineIndex];
            for (int ri = 0; ri < line.Count; ri++)
            {
                LineRange range = (LineRange)line[ri];
                if (range.Length == 0)
                    continue;

                int rangeWidth = 0;
                // Start of this range in the line's char map, needed by LineTextRange.Draw.
                int rangeCharMapLast = charMapPos;
                for (int i = 0; i < range.Length; i++)
                    rangeWidth += charMap[charMapPos + i];
                charMapPos += range.Length;
                int rangeTopLeftOffsetY, rangeScriptHeightScaled;
                // Range height and offset scale with the DPI of the axis perpendicular to the
                // text.
                if (m_HorzDirection == 0 )
                {
                    rangeTopLeftOffsetY = ToRealDc(range.TopInLine, dcDpiY);
                    rangeScriptHeightScaled = ToRealDc(range.ScriptHeight, dcDpiY);
                }
                else
                {
                    rangeTopLeftOffsetY = ToRealDc(range.TopInLine, dcDpiX);
                    rangeScriptHeightScaled = ToRealDc(range.ScriptHeight, dcDpiX);
                }
                Point rangeTopLeft, rangeTopRight, rangeBottomRight, rangeBottomLeft;
                // The rectangle's top is measured from the line center, so half the line height
                // minus TopInLine places a superscript or subscript within the line.
                RotateLineRect(lineCenterScaled.X, lineCenterScaled.Y, X, Y,
                    rangeStartPosScaled, lineSizeScaled.Height / 2 - rangeTopLeftOffsetY, rangeWidth, rangeScriptHeightScaled,
                    out rangeTopLeft, out rangeTopRight, out rangeBottomRight, out rangeBottomLeft);

                Color foreColor = Color.Empty, backColor = Color.Empty;
                bool forceUnderline = false;
                // Hyperlink text attributes take precedence; each color left empty falls back to
                // the style.
                if (range.Item.Hyperlink != null)
                {
                    C1HyperlinkTextAttrs attrs = C1TextBase.GetHyperlinkAttrs(this, range.Item) as C1HyperlinkTextAttrs;
                    if (attrs != null)
                    {
                        foreColor = Utils.FromWpfColor(attrs.ForeColor);
                        backColor = Utils.FromWpfColor(attrs.BackColor);
                        forceUnderline = attrs.Underline;
                    }
                }
                if (GraphicsUtils.IsColorEmpty(foreColor))
                    foreColor = Utils.FromWpfColor(range.Item.Style.GetTextColor(Context));
                                 
                // Ranges whose style is the text's own Style get no per-range background;
                // otherwise the background color falls back to a solid brush read from a style
                // property.
                if (GraphicsUtils.IsColorEmpty(backColor) && range.Item.Style != Style)
                {
                    backColor = Utils.FromWpfColor(range.Item.Style.GetBackColor(Context));
                    if (GraphicsUtils.IsColorEmpty(backColor))
                    {
                        System.Windows.Media.SolidColorBrush bb = range.Item.Style.GetPropValue(28, Context) as System.Windows.Media.SolidColorBrush;
                        if (bb != null)
                            backColor = Utils.FromWpfColor(bb.Color);
                    }
                }
                
                // Closing the previous link before opening the next keeps begin and end markers
                // paired; InternalDraw closes whichever link is still open after the last line.
                if (range.Item.Hyperlink != priorHyperlink)
                {
                    if (priorHyperlink != null)
                        HyperlinksHelper.EndWriteHyperlinkToMetafile(dc);
                    if (range.Item.Hyperlink != null)
                        HyperlinksHelper.BeginWriteHyperlinkToMetafile(dc, range.Item.Hyperlink, Rectangle.Empty);
                    priorHyperlink = range.Item.Hyperlink;
                }

                if (!GraphicsUtils.IsColorEmpty(backColor))
                {
                    IntPtr hbr = Win32.CreateSolidBrush(ColorTranslator.ToWin32(backColor));
                    // m_RotateOffset is zero for angles that are multiples of 90°, where the range
                    // rectangle stays axis-aligned and FillRect suffices.
                    if (m_RotateOffset == 0)
                    {
                        // simpler and prevents font merging on raised texts when we are rotated    
                        Win32.RECT rectFill = new Win32.RECT();
                        rectFill.left = rangeTopLeft.X;
                        rectFill.top = rangeTopLeft.Y;
                        rectFill.right = rangeBottomRight.X;
                        rectFill.bottom = rangeBottomRight.Y;
                        Win32.FillRect(dc, ref rectFill, hbr);
                    }
                    else
                    {
                        IntPtr hpen, hpenOld, hbrOld;
                        // A null pen makes Polygon fill the rotated quadrilateral with the brush
                        // without an outline.
                        hpen = Win32.CreatePen(Win32.PS_NULL, 1, 0);
                        hpenOld = Win32.SelectObject(dc, hpen);
                        hbrOld = Win32.SelectObject(dc, hbr);

                        Win32.POINT[] points = new Win32.POINT[4];
                        points[0].CopyFrom(rangeTopLeft);
                        points[1].CopyFrom(rangeTopRight);
                        points[2].CopyFrom(rangeBottomRight);
                        points[3].CopyFrom(rangeBottomLeft);
                        Win32.Polygon(dc, points, 4);

                        Win32.SelectObject(dc, hbrOld);
                        Win32.SelectObject(dc, hpenOld);
                        Win32.DeleteObject(hpen);
                    }
                    Win32.DeleteObject(hbr);
                }

                if (range is LineTextRange)
                    ((LineTextRange)range).Draw(
                        this,
                        lineText, dc, dcDpiX, dcDpiY, clip, 
                        rangeTopLeft, rangeTopRight, rangeBottomRight, rangeBottomLeft,
                        ref charMap, rangeCharMapLast, foreColor, forceUnderline,
                        lineFilledTabs);
                else
                    ((LineObjectRange)range).Draw(
                        this,
                        dc, dcDpiX, dcDpiY, clip,
                        rangeTopLeft, rangeTopRight, rangeBottomRight, rangeBottomLeft);

                // start processing of the next range
                rangeStartPosScaled += rangeWidth;
            }

            Win32.SetBkMode(dc, oldBkMode);
        }


        #endregion Drawing

        #region MeasureCaptions

        /// <summary>
        /// Line box in document-creation pixels along the text axis: X follows the text alignment
        /// (AutoTextSize forces Min), justified lines span from the indent to the align size, and Y
        /// and Height center on the line's CenterY.
        /// </summary>
        private Rectangle GetLineRect(int lineIndex)
        {
            Rectangle lRect = Rectangle.Empty;

            int xIndent = GetLineTextIndent(lineIndex);

            Line line = (Line)m_Lines[lineIndex];
            switch (AutoTextSize ? AlignmentEnum.Min : m_TextAlign)
            {
                case AlignmentEnum.Max:
                    lRect.X = m_TextAlignSize - line.Width;
                    lRect.Width = line.Width;
                    break;

                case AlignmentEnum.Center:
                    lRect.X = xIndent + (m_TextAlignSize - xIndent - line.Width) / 2;
                    lRect.Width = line.Width;
                    break;

                case AlignmentEnum.Justify:
                case AlignmentEnum.JustifyChars:
                    lRect.X = xIndent;
                    lRect.Width = m_TextAlignSize - xIndent;
                    break;

                default:      // AlignmentEnum.Min
                    lRect.X = xIndent;
                    lRect.Width = line.Width;
                    break;
            }
            lRect.Y = line.CenterY - line.Height / 2;
            lRect.Height = line.Height;
            return lRect;
        }

        private void CheckFittedLines(int space, out double fittedSize, out int fittedCount)
        {
            int consumedSpace = 0;
            int prevConsumedSpace = 0;
            int prevRotatedHeight = 0;
            fittedCount = 0;

            fittedCount = 0;
            for (; fittedCount < Lines.Count; fittedCount++)
            {
                Line line = (Line)m_Lines[fittedCount];
                int lineConsumedSpace = GetLineSpacingRotatedHeight(line);
                int rotatedHeight = line.RotatedHeight;
                // A line no longer fits with its spacing, but may still fit without it as the
                // final line.
                if (consumedSpace + lineConsumedSpace > space || consumedSpace + rotatedHeight > space)
                {
                    // we are out of space
                    if (consumedSpace + rotatedHeight > space)
                        consumedSpace -= prevConsumedSpace - prevRotatedHeight;
                    else
                    {
                        // The line fits without trailing spacing and becomes the last fitted line.
                        consumedSpace += rotatedHeight;
                        fittedCount++;
                    }
                    fittedSize = ConvertToDocument(consumedSpace);
                    return;
                }
                consumedSpace += lineConsumedSpace;
                prevConsumedSpace = lineConsumedSpace;
                prevRotatedHeight = rotatedHeight;
            }

            // Every line fits: the last line's spacing is swapped for its bare height.
            fittedSize = ConvertToDocument(consumedSpace - prevConsumedSpace + prevRotatedHeight);
            fittedCount = Lines.Count;
        }

        #endregion MeasureCaptions

        #region C1TextBase overridable implementation

        /// <summary>
        /// With no text, every layout metric computed by InternalMeasure is reset to zero.
        /// </summary>
        protected override void ClearCalcValuesWhenNoText()
        {
            base.ClearCalcValuesWhenNoText();

            m_TextAlignSize = 0;
            m_MaxRightBound = 0;
            m_MaxLineWidth = 0;
            m_MaxLineHeight = 0;
            m_SummaryHeight = 0;
            m_RotateOffset = 0;
            m_LinesAlignSize = 0;
        }

        protected override TextItemBase CreateTextItem(Style style, int from, int length, string fontName, int fontGdiCharSet, C1Hyperlink hyperlink)
        {
            return new TextItem(this, style, from, length, fontName, fontGdiCharSet, hyperlink);
        }
        protected override ObjectItemBase CreateObjectItem(Style style, IC1TextInlineObject obj, int from, C1Hyperlink hyperlink)
        {
            return new ObjectItem(this, style, obj, from, hyperlink);
        }
        protected override LineBase CreateLine(int from, int lengthNoCrLf, int length, int lengthNoSpaces, bool crLF)
        {
            return new Line(from, lengthNoCrLf, length, lengthNoSpaces, crLF);
        }
        /// <summary>
        /// Full layout pass in document-creation pixels. It prepares items while holding the
        /// measurement HDC, picks directions, sizes the text axis, builds and measures lines,
        /// computes the rotation margin, positions every line's center and fills in the fitted
        /// sizes, counts and clipping flags. The HDC is released and _measurementDc cleared in the
        /// finally block even if measurement throws.
        /// </summary>
        protected override void InternalMeasure(double maxWidth, double maxHeight, bool autoWidth, bool autoHeight)
        {
            // before a calculation routines set up this normalized value
            // don't remove this call
            _textIndent = ConvertFromDocument(m_TextIndent);
            int maxWidthPx = ConvertFromDocument(maxWidth);
            int maxHeightPx = ConvertFromDocument(maxHeight);

            IntPtr hdc = m_DocumentCreationGraphics.GetHdc();
            _measurementDc = hdc;
            try
            {
                // Prepare must run first: TextItem needs MeasurementDc for its metrics, and item
                // heights feed the rotated align size below.
                foreach (ItemBase item in m_Items)
                    item.Prepare(this);
                CalculateDirections(maxWidthPx, maxHeightPx, autoWidth, autoHeight);

                CalculateAlignments();

                // Find TextAlign size
                if (s_AngleFC.EQ(m_NormalAngle, 0) ||
                    s_AngleFC.EQ(m_NormalAngle, 180))
                    m_TextAlignSize = maxWidthPx;           // = clipWidth
                else if (s_AngleFC.EQ(m_NormalAngle, 90) ||
                         s_AngleFC.EQ(m_NormalAngle, 270))
                    m_TextAlignSize = maxHeightPx;          // = clipHeight
                else
                {
                    // For other angles, the tallest item's rotated height is subtracted from the
                    // box and the remainder converted to a length along the text. At 30° with a
                    // width of 200 and an item 20 high: (200 - 20 × 0.5) / 0.866 ≈ 219.
                    int maximumHeight = 0;
                    foreach (ItemBase it in m_Items)
                        if (it.Length > 0)
                            maximumHeight = Math.Max(maximumHeight, it is TextItem ? ((TextItem)it).Height : ((ObjectItem)it).Height);

                    if (m_HorzDirection == 0)
                        m_TextAlignSize = Utils.Round(Math.Abs((maxWidthPx - Math.Abs(maximumHeight * m_Sin)) / m_Cos));
                    else
                        m_TextAlignSize = Utils.Round(Math.Abs((maxHeightPx - Math.Abs(maximumHeight * m_Cos)) / m_Sin));
                }

                int[] charMap = BuildCharMap();

                // Automatic text length or a style without word wrap keeps lines unbroken except
                // at explicit breaks.
                if (AutoTextSize || !Style.GetWordWrap(Context))
                    BuildLinesWithoutWrap();
                else
                    BuildLinesWrap(charMap);
                MeasureLines(charMap);

                // Updating with actual text bounds for AutoSize properties
                if (AutoTextSize)
                    m_TextAlignSize = m_MaxRightBound;

                // Evaluate LinesAlignSize and RotateOffset.
                if (s_AngleFC.EQ(m_NormalAngle % 90, 0))
                    // no rotate offset for orthogonal angle
                    m_RotateOffset = 0;
                else
                {
                    // for non-orthogonal rotations there must be some size applied for up and bottom because of caps descender curves
                    int textAlignSize;
                    // Corners of a box as long as the text and as high as the tallest line are
                    // rotated. The rotation margin is how far they reach along the stacking axis
                    // beyond half the rotated line height. At 30° with a length of 200 and a
                    // height of 20: Round(58.66) = 59, minus Round(11.55) = 12, gives 47.
                    if (AutoTextSize)
                        textAlignSize = m_MaxRightBound;
                    else
                        textAlignSize = m_TextAlignSize;
                    Point up = Point.Empty, bottom = Point.Empty;
                    up.X = -textAlignSize / 2;
                    up.Y = m_MaxLineHeight / 2;
                    bottom.X = textAlignSize + up.X;
                    bottom.Y = up.Y;
                    up = RotatePoint(up);
                    bottom = RotatePoint(bottom);
                    if (m_HorzDirection == 0)
                    {
                        int areaSize = Math.Max(Math.Abs(up.Y), Math.Abs(bottom.Y));
                        m_RotateOffset = Math.Abs(areaSize - Utils.Round(Math.Abs((double)m_MaxLineHeight / m_Cos / 2)));
                    }
                    else
                    {
                        int areaSize = Math.Max(Math.Abs(up.X), Math.Abs(bottom.X));
                        m_RotateOffset = Math.Abs(areaSize - Utils.Round(Math.Abs((double)m_MaxLineHeight / m_Sin / 2)));
                    }
                }

                // Calculate lines intervals
                int[] spaces = new int[m_Lines.Count];
                // Distance from each line to the next; the last line contributes only its bare
                // rotated height.
                for (int i = 0; i < m_Lines.Count; i++)
                {
                    Line line = (Line)m_Lines[i];
                    if (i == m_Lines.Count - 1)
                        // we should not stack spacing after the last line
                        spaces[i] = line.RotatedHeight;
                    else
                        spaces[i] = GetLineSpacingRotatedHeight(line);
                }

                // Find LinesAlignSize
                if (m_HorzDirection == 0)
                    m_LinesAlignSize = maxHeightPx - m_RotateOffset * 2;        // = clipHeight
                else
                    m_LinesAlignSize = maxWidthPx - m_RotateOffset * 2;        // = clipWidth

                // Lines that do not fit fall back to Min alignment and start at the leading edge.
                if (m_SummaryHeight >= m_LinesAlignSize)
                    m_LinesAlign = AlignmentEnum.Min;

                // Find Line centers
                int directionMultiplier;
                int lineAlignSize;
                if (m_HorzDirection == 0)
                {
                    directionMultiplier = m_VertDirection;
                    lineAlignSize = maxHeightPx;
                }
                else
                {
                    directionMultiplier = m_HorzDirection;
                    lineAlignSize = maxWidthPx;
                }

                int alignOffset;
                switch (m_LinesAlign)
                {
                    case AlignmentEnum.Max:
                        if (directionMultiplier == 1)
                            alignOffset = lineAlignSize - m_SummaryHeight - m_RotateOffset;
                        else
                            alignOffset = lineAlignSize - m_RotateOffset;
                        break;

                    case AlignmentEnum.Center:
                        // With a stacking size of 100, no margin and 40 pixels of lines, the block
                        // starts at 30.
                        int base1 = (lineAlignSize - m_RotateOffset * 2 - m_SummaryHeight) / 2;
                        if (directionMultiplier == 1)
                            alignOffset = base1 + m_RotateOffset;
                        else
                            alignOffset = base1 + m_SummaryHeight + m_RotateOffset;
                        break;

                    case AlignmentEnum.Justify:
                        // Justified lines have their spacing entries stretched by
                        // JustifyCharsArray; the line centers below follow the adjusted spaces.
                        JustifyCharsArray(ref spaces, m_LinesAlignSize - m_RotateOffset * 2, m_SummaryHeight, null, false, false);
                        if (directionMultiplier == 1)
                            alignOffset = m_RotateOffset;
                        else
                            alignOffset = lineAlignSize - m_RotateOffset;
                        break;

                    default: // AlignmentEnum.Min
                        if (directionMultiplier == 1)
                            alignOffset = m_RotateOffset;
                        else
                            alignOffset = m_SummaryHeight + m_RotateOffset;
                        break;
                }

                // Build visible Lines.Bounds
                Point offset;
                if (m_HorzDirection == 0)
                {
                    int resultWidth;
                    if(autoWidth)
                    {
                        // Auto width is the rotated bounding width |length × cos| + |height ×
                        // sin|; at 0° it equals m_MaxRightBound.
                        resultWidth = Utils.Round(Math.Abs((double)m_MaxRightBound * m_Cos) + Math.Abs((double)m_MaxLineHeight * m_Sin));
                        FittedWidth = ConvertToDocument(resultWidth);
                    }
                    else
                    {
                        resultWidth = maxWidthPx;
                        FittedWidth = maxWidth;
                    }
                    offset = new Point(resultWidth / 2, alignOffset);
                }
                else
                {
                    int resultHeight;
                    if (autoHeight)
                    {
                        resultHeight = Utils.Round(Math.Abs((double)m_MaxRightBound * m_Sin) + Math.Abs((double)m_MaxLineHeight * m_Cos));
                        FittedHeight = ConvertToDocument(resultHeight);
                    }
                    else
                    {
                        resultHeight = maxHeightPx;
                        FittedHeight = maxHeight;
                    }
                    offset = new Point(alignOffset, resultHeight / 2);
                }

                // Each center is half a rotated height past the running offset, which then moves
                // by the line's space. With Min, a direction of 1, heights of 20 and spacing 30,
                // the centers fall at 10 and 40.
                for (int i = 0; i < m_Lines.Count; i++)
                {
                    Line line = (Line)m_Lines[i];
                    line.CenterX = offset.X + m_HorzDirection * line.RotatedHeight / 2;
                    line.CenterY = offset.Y + m_VertDirection * line.RotatedHeight / 2;
                    offset.X += m_HorzDirection * spaces[i];
                    offset.Y += m_VertDirection * spaces[i];
                }
                // Calculate lines fitted count
                if (m_HorzDirection == 0)
                {
                    // Everything fits or height is automatic: all lines count and clipping depends
                    // only on width.
                    if (autoHeight || m_LinesAlignSize >= m_SummaryHeight)
                    {
                        FittedHeight = ConvertToDocument(m_SummaryHeight + m_RotateOffset * 2);
                        FittedLineCount = m_Lines.Count;
                        AllCharsFitted = true;
                        ClippingNeeded = (!autoWidth && maxWidthPx < m_MaxLineWidth);
                    }
                    else if (s_AngleFC.EQ(m_NormalAngle, 0))
                    {
                        CheckFittedLines(maxHeightPx, out m_FittedHeight, out m_FittedLineCount);
                        AllCharsFitted = m_FittedLineCount >= m_Lines.Count;
                        ClippingNeeded = !AllCharsFitted || maxWidthPx >= m_MaxLineWidth;
                    }
                    else
                    {
                        FittedHeight = maxHeight;
                        m_FittedLineCount = -1;
                        AllCharsFitted = false;
                        ClippingNeeded = true;
                    }
                }
                else if (autoWidth || m_LinesAlignSize >= m_SummaryHeight)
                {
                    FittedWidth = ConvertToDocument(m_SummaryHeight + m_RotateOffset * 2);
                    FittedLineCount = m_Lines.Count;
                    AllCharsFitted = true;
                    ClippingNeeded = (!autoHeight && maxHeightPx < m_MaxLineWidth);
                }
                else if (s_AngleFC.EQ(m_NormalAngle, 90))
                {
                    CheckFittedLines(maxWidthPx, out m_FittedWidth, out m_FittedLineCount);
                    AllCharsFitted = m_FittedLineCount >= m_Lines.Count;
                    ClippingNeeded = !AllCharsFitted || maxHeightPx >= m_MaxLineWidth;
                }
                else
                {
                    FittedWidth = maxWidth;
                    m_FittedLineCount = -1;
                    AllCharsFitted = false;
                    ClippingNeeded = true;
                }
                // The character count includes each line's full Length; a count of -1 or 0 gives
                // zero characters.
                if (m_FittedLineCount > 0)
                {
                    m_FittedCharCount = 0;
                    for (int i = 0; i < m_FittedLineCount; i++)
                        m_FittedCharCount += m_Lines[i].Length;
                }
                else
                    m_FittedCharCount = 0;
            }
            finally
            {
                m_DocumentCreationGraphics.ReleaseHdc(hdc);
                _measurementDc = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Lines are drawn in order so hyperlink markers nest correctly; a link still open after
        /// the last line is closed here.
        /// </summary>
        protected override void InternalDraw(GraphicsUtils.GdiDc dc, int X, int Y, System.Drawing.Rectangle clip)
        {
            C1Hyperlink lastLink = null;
            for (int i = 0; i < Lines.Count; i++)
                DrawLine(dc.Dc, i, dc.DpiX, dc.DpiY, X, Y, clip, ref lastLink);
            if (lastLink != null) // in this case EndWriteHyperlinkToMetafile was not called in DrawLine
                HyperlinksHelper.EndWriteHyperlinkToMetafile(dc.Dc);
        }

        protected override void InternalDraw(Graphics graphics, int X, int Y, System.Drawing.Rectangle clip)
        {
            // GDI text is drawn on the device context of the graphics.
            using (GraphicsUtils.GdiDc dc = new GraphicsUtils.GdiDc(graphics, true))
                InternalDraw(dc, X, Y, clip);
        }

        /// <summary>
        /// Returns the four corners of one character in document units, computed at the document
        /// creation DPI with no drawing offset. An empty line yields a 1-pixel-wide box at the
        /// line's start.
        /// </summary>
        protected override PointD[] InternalGetCharPoints(int charIndex, int lineIndexOfChar, int rangeIndex, int charIndexInLine, int charIndexInRange)
        {
            IntPtr hdc = m_DocumentCreationGraphics.GetHdc();
            _measurementDc = hdc;
            try
            {
                Line line = (Line)m_Lines[lineIndexOfChar];
                LineRange lineRange = (LineRange)line[rangeIndex];

                string lineText;
                int[] charMap;
                int lineWidth;
                Size lineSizeScaled;
                Point lineCenterScaled;
                int textAlignSizeScaled, rangeStartPosScaled;
                List<FilledTab> lineFilledTabs;
                CalcLine(hdc, lineIndexOfChar, DocumentCreationDpi, DocumentCreationDpi,
                    out lineText, out charMap, out lineWidth, out lineSizeScaled, out lineCenterScaled, out textAlignSizeScaled, out rangeStartPosScaled, out lineFilledTabs);

                Point topLeft, topRight, bottomRight, bottomLeft;

                if (charMap.Length == 0)
                {
                    RotateLineRect(lineCenterScaled.X, lineCenterScaled.Y, 0, 0, rangeStartPosScaled, lineSizeScaled.Height / 2, 1, lineSizeScaled.Height,
                        out topLeft, out topRight, out bottomRight, out bottomLeft);
                }
                else
                {
                    // The character's start is the line start plus the widths of every earlier
                    // character in the line.
                    for (int j = 0; j < charIndexInLine; j++)
                        rangeStartPosScaled += charMap[j];

                    // charIndexInRange + lineRange.From is the character's line-relative index in
                    // charMap.
                    RotateLineRect(lineCenterScaled.X, lineCenterScaled.Y, 0, 0, rangeStartPosScaled, lineSizeScaled.Height / 2 - lineRange.TopInLine, charMap[charIndexInRange + lineRange.From], lineRange.ScriptHeight,
                        out topLeft, out topRight, out bottomRight, out bottomLeft);
                }
                return new PointD[] { ConvertToDocument(topLeft), ConvertToDocument(topRight), ConvertToDocument(bottomRight), ConvertToDocument(bottomLeft) };
            }
            finally
            {
                m_DocumentCreationGraphics.ReleaseHdc(hdc);
                _measurementDc = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Returns the GDI font for an item at the given DPI, angle and text position. At a
        /// CharWidth of 100 the cached font is borrowed as is. Otherwise a new font is created with
        /// its average character width scaled by CharWidth / 100; for example, an average of 8 at
        /// 150 becomes 12.
        /// </summary>
        internal static GdiFont GetFont(IntPtr dc, TextItem textItem, float fontAngle, bool useTextPosition, bool forceUnderline, float destDcDpiX, float destDcDpiY, bool verticalText)
        {
            FontCacheItem font = FontCache.GetFont(textItem.Font, textItem.FontFamilyName, textItem.FontGdiCharSet, fontAngle,
                useTextPosition ? textItem.TextPosition : TextPositionEnum.Normal, forceUnderline,
                destDcDpiX, destDcDpiY, verticalText);

            if (textItem.CharWidth == 100f)
                return new GdiFont(font);

            // The average character width is read from the cached font selected into dc; the cache
            // entry is released once the LOGFONT copy and metrics are taken.
            Win32.LOGFONT logFont = font.CreateLogFont(forceUnderline);
            IntPtr fontRef = Win32.SelectObject(dc, font.FontHandle);
            Win32.TEXTMETRIC charWidthTM = new Win32.TEXTMETRIC();
            Win32.GetTextMetrics(dc, ref charWidthTM);
            Win32.SelectObject(dc, fontRef);
            font.Release();
            logFont.lfWidth = Utils.Round(charWidthTM.tmAveCharWidth * textItem.CharWidth / 100f);
            IntPtr hFont = Win32.CreateFontIndirect(logFont);
            return new GdiFont(hFont);
        }
        #endregion

        #region IC1TextEngine implementation

        /// <summary>
        /// Zero outside the methods that acquire the document creation HDC.
        /// </summary>
        public IntPtr MeasurementDc
        {
            get { return _measurementDc; }
        }

        /// <summary>
        /// Draws a line fragment in the specified coordinates.
        /// </summary>
        /// <param name="graphics">Graphics for output.</param>
        /// <param name="X">X coordinate to draw at fragment.</param>
        /// <param name="Y">Y coordinate to draw at fragment.</param>
        /// <param name="lineIndex">Index of line.</param>
        /// <param name="fragmentIndex">Index of fragment.</param>
        public override void DrawLineFragment(Graphics graphics, double X, double Y, int lineIndex, int fragmentIndex)
        {
            Line line = (Line)m_Lines[lineIndex];
            LineRange range = (LineRange)line[fragmentIndex];
            if (range.Length <= 0)
                return;

            int x = Utils.Round(X), y = Utils.Round(Y);
            float dcDpiX = graphics.DpiX;
            float dcDpiY = graphics.DpiY;
            IntPtr dc = graphics.GetHdc();
            try
            {
                int[] charMap;
                string lineText;
                int charPosInLine;
                Size lineSizeScaled;
                Point lineCenterScaled;
                int textAlignSizeScaled, rangeStartPosScaled;
                List<FilledTab> lineFilledTabs;
                // The line width from CalcLine arrives in charPosInLine and is not used afterward.
                CalcLine(dc, lineIndex, dcDpiX, dcDpiY,
                    out lineText, out charMap, out charPosInLine, out lineSizeScaled, out lineCenterScaled, out textAlignSizeScaled, out rangeStartPosScaled, out lineFilledTabs);

                int oldBkMode = Win32.SetBkMode(dc, Win32.TRANSPARENT);

                // The range's first char-map index is the total length of the ranges before it.
                int rangeCharMapLast = 0;
                for(int i = 0; i < fragmentIndex; i++)
                    rangeCharMapLast += line[i].Length;

                // Evaluate the fragment's width
                int deadRangeWidth = 0;
                for (int i = rangeCharMapLast; i < rangeCharMapLast + range.Length; i++)
                    deadRangeWidth += charMap[i];

                // Evaluate four range dimensions and rotate them if needed
                int rangeHeight;
                Point rangeTopLeft, rangeTopRight, rangeBottomRight, rangeBottomLeft;
                if (m_HorzDirection == 0)
                    rangeHeight = ToRealDc(range.ScriptHeight, dcDpiY);
                else
                    rangeHeight = ToRealDc(range.ScriptHeight, dcDpiX);
                // First of all calculate non-rotated coords so that rotate to zero origin
                RotateLineRect(0, 0, 0, 0, -deadRangeWidth / 2, -rangeHeight / 2, deadRangeWidth, rangeHeight,
                    out rangeTopLeft, out rangeTopRight, out rangeBottomRight, out rangeBottomLeft);

                int rangeDcLeft = Math.Min(Math.Min(Math.Min(rangeTopLeft.X, rangeTopRight.X), rangeBottomRight.X), rangeBottomLeft.X);
                int rangeDcTop = Math.Min(Math.Min(Math.Min(rangeTopLeft.Y, rangeTopRight.Y), rangeBottomRight.Y), rangeBottomLeft.Y);
                int rangeDcRight = Math.Max(Math.Max(Math.Max(rangeTopLeft.X, rangeTopRight.X), rangeBottomRight.X), rangeBottomLeft.X);
                int rangeDcBottom = Math.Max(Math.Max(Math.Max(rangeTopLeft.Y, rangeTopRight.Y), rangeBottomRight.Y), rangeBottomLeft.Y);
                
                // then rotate around the center of the bounding box
                RotateLineRect((rangeDcRight - rangeDcLeft) / 2, (rangeDcBottom - rangeDcTop) / 2, x, y,
                    -deadRangeWidth / 2, rangeHeight / 2, deadRangeWidth, rangeHeight,
                    out rangeTopLeft, out rangeTopRight, out rangeBottomRight, out rangeBottomLeft);

                // A clip large enough to cover any coordinate, so nothing is clipped.
                Rectangle clip = new Rectangle(Int32.MinValue / 2, Int32.MinValue / 2, Int32.MaxValue, Int32.MaxValue);

                if (range is LineTextRange)
                    ((LineTextRange)range).Draw(this,
                        lineText, dc, dcDpiX, dcDpiY, clip, rangeTopLeft, rangeTopRight, rangeBottomRight, rangeBottomLeft,
                        ref charMap, rangeCharMapLast, Utils.FromWpfColor(range.Item.Style.GetTextColor(Context)), false,
                        lineFilledTabs);
                else
                    ((LineObjectRange)range).Draw(this,
                        dc, dcDpiX, dcDpiY, clip, rangeTopLeft, rangeTopRight, rangeBottomRight, rangeBottomLeft);

                Win32.SetBkMode(dc, oldBkMode);
            }
            finally
            {
                graphics.ReleaseHdc();
            }
        }

        /// <summary>
        /// Fragment text and widths are taken from a CalcLine pass at the document creation DPI, so
        /// they include tab layout and justification; textRange.From serves as the char-map start
        /// because the map is line-relative.
        /// </summary>
        public override void GetLineFragmentInfo(int lineIndex, int fragmentIndex, out string fragmentText, out double[] charWidth)
        {
            _measurementDc = DocumentCreationGraphics.GetHdc();
            try
            {
                Line line = (Line)Lines[lineIndex];
                LineRange range = (LineRange)line[fragmentIndex];

                string lineText;
                int[] charMap;
                int lineWidth;
                Size lineSizeScaled;
                Point lineCenterScaled;
                int textAlignSizeScaled, rangeStartPosScaled;
                List<FilledTab> lineFilledTabs;
                CalcLine(_measurementDc, lineIndex, DocumentCreationDpi, DocumentCreationDpi,
                    out lineText, out charMap, out lineWidth, out lineSizeScaled, out lineCenterScaled, out textAlignSizeScaled, out rangeStartPosScaled, out lineFilledTabs);

                LineTextRange textRange = range as LineTextRange;
                if (textRange == null)
                    ((LineObjectRange)range).GetInfo(this, lineText, out fragmentText, out charWidth);
                else
                    textRange.GetInfo(this, lineText, _measurementDc, DocumentCreationDpi, DocumentCreationDpi, ref charMap, textRange.From, lineFilledTabs, out fragmentText, out charWidth);
            }
            finally
            {
                DocumentCreationGraphics.ReleaseHdc(_measurementDc);
                _measurementDc = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Gets the position and size of line fragment in TextEngine
        /// </summary>
        /// <param name="lineIndex">The index of the line containing the fragment</param>
        /// <param name="fragmentIndex">The index of the line fragment to get the position</param>
        /// <param name="topLeft">TextEngine coordinates of the fragment's top left corner</param>
        /// <param name="width">The fragment's width in document</param>
        /// <param name="height">The fragment's height in document</param>
        public override void GetLineFragmentPos(int lineIndex, int fragmentIndex, out PointD topLeft, out double width, out double height)
        {
            _measurementDc = DocumentCreationGraphics.GetHdc();
            try
            {
                Line line = (Line)Lines[lineIndex];
                LineRange range = (LineRange)line[fragmentIndex];

                string lineText;
                int[] charMap;
                int lineWidth;
                Size lineSizeScaled;
                Point lineCenterScaled;
                int textAlignSizeScaled, rangeStartPosScaled;
                List<FilledTab> lineFilledTabs;
                CalcLine(_measurementDc, lineIndex, DocumentCreationDpi, DocumentCreationDpi,
                    out lineText, out charMap, out lineWidth, out lineSizeScaled, out lineCenterScaled, out textAlignSizeScaled, out rangeStartPosScaled, out lineFilledTabs);

                for (int i = 0; i < charMap.Length && i < range.From; i++)
                    rangeStartPosScaled += charMap[i];
                Point topLeftPx = new Point(rangeStartPosScaled, lineSizeScaled.Height / 2 - range.TopInLine);
                topLeftPx = RotatePoint(topLeftPx);
                topLeftPx.X += lineCenterScaled.X;
                topLeftPx.Y = lineCenterScaled.Y - topLeftPx.Y;
                topLeft = ConvertToDocument(topLeftPx);
                height = ConvertToDocument(range.ScriptHeight);
                int rangeWidth = 0;
                for (int i = range.From; i < charMap.Length && i < range.From + range.Length; i++)
                    rangeWidth += charMap[i];
                width = ConvertToDocument(rangeWidth);
            }
            finally
            {
                DocumentCreationGraphics.ReleaseHdc(_measurementDc);
                _measurementDc = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Gets a set of four points in the TextEngine coordinates system defining the line rect area
        /// </summary>
        /// <param name="lineIndex">The index of line to obtain the line rect</param>
        /// <param name="topLeft">Top left corner of the area</param>
        /// <param name="topRight">Top right corner of the area</param>
        /// <param name="bottomRight">Bottom right corner of the area</param>
        /// <param name="bottomLeft">Bottom left corner of the area</param>
        public override void GetLineCorners(int lineIndex, out PointD topLeft, out PointD topRight, out PointD bottomRight, out PointD bottomLeft)
        {
            // Uses the layout from InternalMeasure, not CalcLine. The line box is moved so X is
            // measured from the line's center and its top sits at Height / 2 in y-up space: with
            // CenterY 40 and Height 20, Y goes from 30 to 10.
            Line line = (Line)m_Lines[lineIndex];
            Rectangle rect = GetLineRect(lineIndex);
            rect.Offset(-m_TextAlignSize / 2, -line.CenterY + line.Height);
            Point tl, tr, br, bl;
            RotateLineRect(line.CenterX, line.CenterY, 0, 0, rect.Left, rect.Top, rect.Width, rect.Height, out tl, out tr, out br, out bl);
            topLeft = ConvertToDocument(tl);
            topRight = ConvertToDocument(tr);
            bottomRight = ConvertToDocument(br);
            bottomLeft = ConvertToDocument(bl);
        }

        /// <summary>
        /// Returns the ascent of a line range in TextEngine
        /// </summary>
        /// <param name="lineRange">one of the ranges that C1TextBase.Line.InternalLines contain</param>
        /// <returns>the vertical distance from the TextEngine's origin to the given line's range ascender</returns>
        public override double GetLineRangeAscent(LineRangeBase lineRange)
        {
            // Expects one of this engine's line ranges; the script ascent is converted from
            // document pixels.
            C1TextBase<int>.LineRange aRange = lineRange as C1TextBase<int>.LineRange;
            return ConvertToDocument(aRange.ScriptAscent);
        }

        /// <summary>
        /// Tallest line recorded by MeasureLines, in document units.
        /// </summary>
        public override double GetMaxLineHeight()
        {
            return ConvertToDocument(m_MaxLineHeight);
        }

        #endregion IC1TextEngine implementation
    }
}
