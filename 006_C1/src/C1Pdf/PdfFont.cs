/*
 * Describes a Windows font for PDF output. A TrueType font's outline metrics, per-character widths
 * and, when its licence bits permit, its raw font data are read once through GDI at construction.
 * Write later turns these into PDF font objects. A font built from a face name alone has no GDI
 * data and is written as a Type1 font. Write does nothing until _used is set, so _objID is only
 * meaningful afterwards. Embedding is handled by a FontSubSet, whose presence also marks that
 * embedding is allowed.
 */
namespace C1.C1Pdf
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// The cached metrics (_tm, _charWidths) feed every property and writer. When
    /// GetOutlineTextMetrics fails, or the face-name constructor is used, _tm stays zeroed, and the
    /// properties then report a non-symbol, fixed-pitch, non-script, non-sans-serif font.
    /// </summary>
    internal class PdfFont
    {
        [DllImport("GDI32.DLL")]
        protected static extern int GetOutlineTextMetrics(IntPtr hDC, int cbData, ref OUTLINETEXTMETRIC tm);
        [DllImport("GDI32.DLL")]
        protected static extern IntPtr SelectObject(IntPtr hDC, IntPtr obj);
        [DllImport("GDI32.DLL")]
        protected static extern int DeleteObject(IntPtr obj);
        [DllImport("GDI32.DLL")]
        protected static extern int GetFontData(IntPtr hDC, int dwTable, int dwOffset, byte[] buffer, int cbData);
        [DllImport("GDI32.DLL")]
        protected static extern bool GetCharWidth32(IntPtr hDC, int firstChar, int lastChar, int[] charWidths);
        [DllImport("GDI32.DLL")]
        protected static extern bool GetTextExtentPoint32(IntPtr hDC, string lpszStr, int cchString, ref Size lpSize);

        /// <summary>
        /// Byte count passed to GetOutlineTextMetrics, and also stored in _tm.otmSize before that
        /// call.
        /// </summary>
        internal const int OTMSIZE = 212;
        internal const int FIXED_PITCH = 0x01;
        internal const int SYMBOL_CHARSET = 0x02;
        internal const int FF_SWISS = 0x20;
        internal const int FF_MODERN = 0x30;
        internal const int FF_SCRIPT = 0x40;
        internal const int SHIFTJIS_CHARSET = 128; // sjis == cp932
        
        /// <summary>
        /// Write picks one of these by jfId: 1 or 2 for fixed pitch and 3 or 4 for proportional,
        /// horizontal before vertical. Write never selects entry 0.
        /// </summary>
        private static string[] _jfFontEncoding = new string[]{
            "/WinAnsiEncoding",
            "/90ms-RKSJ-H",
            "/90ms-RKSJ-V",
            "/90msp-RKSJ-H",
            "/90msp-RKSJ-V",
        };
        
        /// <summary>
        /// Null for fonts made from a face name only; Write, Matches and the emulation properties
        /// test it to tell the two kinds apart.
        /// </summary>
        internal Font _font;
        /// <summary>
        /// Write skips any font without this flag; both constructors start it as false.
        /// </summary>
        internal bool _used;
        /// <summary>
        /// Matches never returns true for a closed font.
        /// </summary>
        internal bool _closed;
        /// <summary>
        /// Object number set by Write, and the one resources should reference: the Type1 font, the
        /// TrueType font, or the Type0 font in the CJK case.
        /// </summary>
        internal int _objID;
        internal string _szBase;
        internal float _widthCoeff;
        /// <summary>
        /// Widths in font units for codes tmFirschar..tmLaschar, with index 0 holding tmFirschar;
        /// null when outline metrics could not be read.
        /// </summary>
        internal int[] _charWidths;
        /// <summary>
        /// Bytes of the whole font file, filled before FontSubSet is constructed.
        /// </summary>
        internal byte[] _fontData;
        /// <summary>
        /// Non-null only when the subset loaded valid data and reports CanEmbed.
        /// </summary>
        internal FontSubSet _fss;
        internal OUTLINETEXTMETRIC _tm;

        /// <summary>
        /// Filled by reference from GDI, so the field order and sizes must follow the native
        /// layout.
        /// </summary>
        internal struct OUTLINETEXTMETRIC
        {
            internal int otmSize;
            internal TEXTMETRIC otmTextMetrics;
            internal byte otmFiller;
            internal PANOSE otmPanoseNumber;
            internal uint otmfsSelection;
            internal uint otmfsType;
            internal int otmsCharSlopeRise;
            internal int otmsCharSlopeRun;
            internal int otmItalicAngle;
            internal uint otmEMSquare;
            internal int otmAscent;
            internal int otmDescent;
            internal uint otmLineGap;
            internal uint otmsCapEmHeight;
            internal uint otmsXHeight;
            internal RECT otmrcFontBox;
            internal int otmMacAscent;
            internal int otmMacDescent;
            internal uint otmMacLineGap;
            internal uint otmusMinimumPPEM;
            internal Point otmptSubscriptSize;
            internal Point otmptSubscriptOffset;
            internal Point otmptSuperscriptSize;
            internal Point otmptSuperscriptOffset;
            internal uint otmsStrikeoutSize;
            internal int otmsStrikeoutPosition;
            internal int otmsUnderscoreSize;
            internal int otmsUnderscorePosition;
            internal IntPtr otmpFamilyName;
            internal IntPtr otmpFaceName;
            internal IntPtr otmpStyleName;
            internal IntPtr otmpFullName;
        };

        internal struct TEXTMETRIC
        {
            internal int tmHeight;
            internal int tmAscent;
            internal int tmDescent;
            internal int tmInternalLeading;
            internal int tmExternalLeading;
            internal int tmAveCharWidth;
            internal int tmMaxCharWidth;
            internal int tmWeight;
            internal int tmOverhang;
            internal int tmDigitizedAspectX;
            internal int tmDigitizedAspectY;
            internal byte tmFirschar;
            internal byte tmLaschar;
            internal byte tmDefaulchar;
            internal byte tmBreakChar;
            internal byte tmItalic;
            internal byte tmUnderlined;
            internal byte tmStruckOut;
            internal byte tmPitchAndFamily;
            internal byte tmCharSet;
        };

        internal struct PANOSE
        {
            internal byte bFamilyType;
            internal byte bSerifStyle;
            internal byte bWeight;
            internal byte bProportion;
            internal byte bContrast;
            internal byte bStrokeVariation;
            internal byte bArmStyle;
            internal byte bLetterform;
            internal byte bMidline;
            internal byte bXHeight;
        };

        internal struct RECT
        {
            internal int left;
            internal int top;
            internal int right;
            internal int bottom;
        }

        /// <summary>
        /// Face-name-only font: _font stays null and _tm stays zeroed, so Write emits a Type1 font
        /// object for it.
        /// </summary>
        internal PdfFont(string faceName)
        {
            _szBase = faceName;
            _used = false;
            _closed = false;
            _widthCoeff = 1.0f;
        }

        /// <summary>
        /// The base name is built first because GetBaseFontName reads _font. Metrics, widths and
        /// font bytes are then read through a screen DC.
        /// </summary>
        internal PdfFont(Font font)
        {
            _font = font;
            _used = false;
            _closed = false;
            _widthCoeff = 1.0f;
            _szBase = GetBaseFontName();

            _tm.otmSize = OTMSIZE;
            using (Graphics g = Graphics.FromHwnd(System.IntPtr.Zero))
            {
                // Create the font in fUnits resolution.
                float fUnitsPerInch = 72f * 1000f;
                // Example: at 96 DPI, 72000/96 gives 750 points, which is 750*96/72 = 1000 pixels
                // per em. GDI therefore returns metrics and widths in 1000-unit glyph space.
                float fUnitsPerEm = fUnitsPerInch / g.DpiX;
                Font font2 = new Font(font.Name, fUnitsPerEm, font.Style, GraphicsUnit.Point, font.GdiCharSet, font.GdiVerticalFont);
                // If the recreated font reports a different name, the caller's font is used
                // instead. Its metrics then come at the caller's size, not at 1000 units per em.
                if (font.Name != font2.Name)
                {
                    font2.Dispose();
                    font2 = font;
                }

                IntPtr hDC = g.GetHdc();
                IntPtr newFont = font2.ToHfont();
                // The previously selected font is kept so it can be restored before the DC is
                // released.
                IntPtr prevFont = SelectObject(hDC, newFont);

                // A nonzero result means success. When the call fails, _charWidths stays null and
                // the width writers return null.
                if (GetOutlineTextMetrics(hDC, OTMSIZE, ref _tm) != 0)
                {
                    TEXTMETRIC tm = _tm.otmTextMetrics;
                    // One slot per character code; for example, first 32 and last 255 give 224
                    // entries.
                    _charWidths = new int[tm.tmLaschar - tm.tmFirschar + 1];
                    // On NT-family platforms a single GetCharWidth32 call fills the array.
                    // Elsewhere each code is measured as a one-character string and the extent
                    // width is stored.
                    if (Environment.OSVersion.Platform >= PlatformID.Win32NT)
                    {
                        GetCharWidth32(hDC, tm.tmFirschar, tm.tmLaschar, _charWidths);
                    }
                    else
                    {
                        Size sz = Size.Empty;
                        for (int i = 0; i < _charWidths.Length; i++)
                        {
                            string s = ((char)(tm.tmFirschar + i)).ToString();
                            GetTextExtentPoint32(hDC, s, 1, ref sz);
                            _charWidths[i] = sz.Width;
                        }
                    }
                }

                // These are TrueType fsType values: exactly 2 is restricted-licence embedding, and
                // bit 0x200 is bitmap-only embedding. Either one leaves _fontData and _fss unset.
                bool allowed = _tm.otmfsType != 2 && (_tm.otmfsType & 0x200) == 0;
                // Table 0 with a null buffer asks GDI for the size of the whole font file. The
                // error result, read as an int, is negative.
                int fontLength = GetFontData(hDC, 0, 0, null, 0);
                if (fontLength > -1)
                {
                    if (allowed)
                    {
                        _fontData = new byte[fontLength];
                        GetFontData(hDC, 0, 0, _fontData, fontLength);
                        // ignore missing/invalid tables, cmap must be present
                        if (_fontData[1] != 0 || _fontData[5] != 0 || _fontData[11] != 0)
                        {
                            // The subset is built from this font's data. It is dropped if invalid
                            // or not embeddable, so _fss != null implies embedding is possible.
                            _fss = new FontSubSet(this);
                            if (_fss._invalid || !_fss.CanEmbed)
                            {
                                _fss = null;
                            }
                        }
                    }
                }

                // The old font is restored before the DC is released and the handle deleted,
                // because a GDI object should not be deleted while it is selected into a DC.
                SelectObject(hDC, prevFont);
                g.ReleaseHdc(hDC);
                // Only the temporary sized copy is disposed; the caller's font is left alone.
                if (font2 != font)
                    font2.Dispose();
                DeleteObject(newFont);
            }
        }

        /// <summary>
        /// For GDI fonts, an embedded subset is tried first. If there is no subset, or
        /// FontSubSet.Write returns false, a FontDescriptor is written, followed by either a simple
        /// TrueType font or a CIDFontType2 and Type0 pair.
        /// </summary>
        internal void Write(C1PdfDocumentBase doc)
        {
            if (!_used)
                return;

            // The list position gives the resource name; for example, the fifth font in doc._fonts
            // becomes /F4.
            int index = doc._fonts.IndexOf(this);

            // is built-in font ?
            if (_font == null)
            {
                _objID = doc.BeginObj("Font object");
                doc.BeginDict();
                doc.AddDictEntry("Type", "/Font");
                doc.AddDictEntry("Subtype", "/Type1");
                doc.AddDictEntry("Name", string.Format("/F{0}", index));
                doc.AddDictEntry("BaseFont", _szBase);
                // Positions 12 and 13 get Flags 4 and no Encoding entry; every other built-in font
                // gets WinAnsiEncoding.
                if (index == 12 || index == 13)
                    doc.AddDictEntry("Flags", "4");
                else
                    doc.AddDictEntry("Encoding", "/WinAnsiEncoding");
                doc.EndDict();
                doc.EndObj();
            }
            else
            {
                if (_fss != null)
                {
                    // Subsets marked embedded or double-byte are written by FontSubSet itself. A
                    // false result falls through to the non-embedded objects below.
                    if (_fss._embedded || _fss._dbcs)
                    {
                        // Embed font
                        if (_fss.Write(doc))
                            return;
                    }
                }

                int fontDescriptor = doc.BeginObj("FontDescriptor");
                doc.BeginDict();
                doc.AddDictEntry("Type", "/FontDescriptor");
                doc.AddDictEntry("FontName", GetBaseFontName());
                doc.AddDictEntry("Flags", GetFlags());
                doc.AddDictEntry("FontBBox", GetFontBox());
                doc.AddDictEntry("MissingWidth", _tm.otmTextMetrics.tmAveCharWidth);
                // Stem widths are not measured: 144 is used for bold and 72 otherwise.
                doc.AddDictEntry("StemV", _font.Bold ? 144 : 72);
                doc.AddDictEntry("StemH", _font.Bold ? 144 : 72);
                // GDI gives the angle in tenths of a degree, and integer division truncates; for
                // example, -125 becomes -12.
                doc.AddDictEntry("ItalicAngle", _font.Italic ? _tm.otmItalicAngle / 10 : 0);
                doc.AddDictEntry("CapHeight", (int)_tm.otmsCapEmHeight);
                doc.AddDictEntry("XHeight", (int)_tm.otmsXHeight);
                doc.AddDictEntry("Ascent", _tm.otmAscent);
                doc.AddDictEntry("Descent", _tm.otmDescent);
                doc.AddDictEntry("Leading", _tm.otmTextMetrics.tmExternalLeading);
                doc.AddDictEntry("MaxWidth", _tm.otmTextMetrics.tmMaxCharWidth);
                doc.AddDictEntry("AvgWidth", _tm.otmTextMetrics.tmAveCharWidth);

                // This parses as: Shift-JIS charset, or (not symbol and a double-byte subset).
                // Either case writes the CID font pair instead of a TrueType font.
                bool cjk = _font.GdiCharSet == SHIFTJIS_CHARSET || !this.IsSymbol && _fss != null && _fss._dbcs;
                if (cjk)
                {
                    doc.Write("/Style ");
                    doc.BeginDict();
                    // Builds 12 bytes in hex. They are the two-byte prefix, three PANOSE bytes,
                    // one byte that is 00 when bProportion is 9 and 01 otherwise, then six zero
                    // bytes.
                    StringBuilder sb = new StringBuilder("<0801");
                    sb.Append(_tm.otmPanoseNumber.bFamilyType.ToString("X2"));
                    sb.Append(_tm.otmPanoseNumber.bSerifStyle.ToString("X2"));
                    sb.Append(_tm.otmPanoseNumber.bWeight.ToString("X2"));
                    sb.Append(_tm.otmPanoseNumber.bProportion == 9 ? "00" : "01");
                    sb.Append("000000000000>");
                    doc.AddDictEntry("Panose", sb.ToString());
                    doc.EndDict();
                }
                doc.EndDict();
                doc.EndObj();

                // A fixed-pitch font collapses the range to one code, so only a single width is
                // written.
                int first = _tm.otmTextMetrics.tmFirschar, last = _tm.otmTextMetrics.tmLaschar;
                if (this.IsFixedPitch)
                    last = first;

                if (cjk)
                {
                    int fontDescendant = doc.BeginObj("Font " + _szBase);
                    doc.BeginDict();
                    doc.AddDictEntry("Type", "/Font");
                    doc.AddDictEntry("Subtype", "/CIDFontType2");
                    doc.AddDictEntry("BaseFont", _szBase);
                    doc.AddDictEntry("WinCharSet", SHIFTJIS_CHARSET);
                    doc.AddDictEntry("FontDescriptor", string.Format("{0} 0 R", fontDescriptor));
                    doc.Write("/CIDSystemInfo ");
                    doc.BeginDict();
                    doc.AddDictEntry("Registry", "(Adobe)");
                    doc.AddDictEntry("Ordering", "(Japan1)");
                    doc.AddDictEntry("Supplement", 2);
                    doc.EndDict();
                    // The default width is the font box's left plus right.
                    doc.AddDictEntry("DW", _tm.otmrcFontBox.left + _tm.otmrcFontBox.right);
                    doc.AddDictEntry("W", GetCharWidths32());
                    doc.EndDict();
                    doc.EndObj();

                    // Gives 1 for fixed-pitch horizontal, 2 for fixed-pitch vertical, 3 for
                    // proportional horizontal and 4 for proportional vertical.
                    int jfId = (IsFixedPitch ? 1 : 3) + (_font.GdiVerticalFont ? 1 : 0);
                    // Resources reference the Type0 font, so its number goes to _objID rather than
                    // the descendant's.
                    _objID = doc.BeginObj("Font " + _szBase + "_2");
                    doc.BeginDict();
                    doc.AddDictEntry("Type", "/Font");
                    doc.AddDictEntry("Subtype", "/Type0");
                    doc.AddDictEntry("BaseFont", _szBase);
                    doc.AddDictEntry("DescendantFonts", string.Format("[{0}]", doc.FmtReference(fontDescendant)));
                    doc.AddDictEntry("Encoding", _jfFontEncoding[jfId]);
                    doc.EndDict();
                    doc.EndObj();
                }
                else
                {
                    _objID = doc.BeginObj("Font " + _szBase);
                    doc.BeginDict();
                    doc.AddDictEntry("Type", "/Font");
                    doc.AddDictEntry("Subtype", "/TrueType");
                    doc.AddDictEntry("BaseFont", _szBase);
                    // Only the font named exactly "Symbol" is written without an Encoding entry.
                    if (_font.Name != "Symbol")
                        doc.AddDictEntry("Encoding", "/WinAnsiEncoding");
                    doc.AddDictEntry("FontDescriptor", doc.FmtReference(fontDescriptor));
                    doc.AddDictEntry("FirstChar", first);
                    doc.AddDictEntry("LastChar", last);
                    // Widths covers FirstChar..LastChar; when first equals last, only
                    // _charWidths[0] is written.
                    doc.AddDictEntry("Widths", GetCharWidths(first == last));
                    doc.EndDict();
                    doc.EndObj();
                }                
            }
        }

        /// <summary>
        /// Builds a PDF name body from the bytes of the system default code page. ASCII digits and
        /// letters are kept, and every other byte becomes #XX; for example, "MS Gothic" gives
        /// "MS#20Gothic".
        /// </summary>
        protected static string EncodeDBCS(string s)
        {
            StringBuilder sb = new StringBuilder();
            byte[] buffer = System.Text.Encoding.Default.GetBytes(s);
            foreach (byte b in buffer)
            {
                if (b >= 0x30 && b <= 0x39 || b >= 0x61 && b <= 0x7A || b >= 0x41 && b <= 0x5A)
                    sb.Append((char)b);
                else
                    sb.AppendFormat("#{0:X2}", (int)b);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Produces "/", the escaped face name and a style suffix; for example, bold Times New
        /// Roman gives "/Times#20New#20Roman,Bold". It requires _font to be set.
        /// </summary>
        internal virtual string GetBaseFontName()
        {
            StringBuilder sb = new StringBuilder("/");
            sb.Append(EncodeDBCS(_font.Name));
            if (_font.Bold && _font.Italic)
                sb.Append(",BoldItalic");
            else if (_font.Bold)
                sb.Append(",Bold");
            else if (_font.Italic)
                sb.Append(",Italic");
            return sb.ToString();
        }

        /// <summary>
        /// Adds PDF descriptor bits: 1 fixed pitch, 2 serif (not swiss), 4 symbolic, 8 script, 32
        /// nonsymbolic, 64 italic. Regular Arial (swiss, variable pitch, not symbol) gives 32;
        /// Times italic gives 2+32+64 = 98.
        /// </summary>
        internal int GetFlags()
        {
            int flags = 0;
            if (this.IsFixedPitch)
                flags += 0x01;
            if (!this.IsSansSerif)
                flags += 0x02;
            if (this.IsSymbol)
                flags += 0x04;
            if (this.IsScript)
                flags += 0x08;
            if (!this.IsSymbol)
                flags += 0x20;
            if (_font.Italic)
                flags += 0x40;
            return flags;
        }

        /// <summary>
        /// Orders the GDI box corners into [llx lly urx ury] whatever their signs; for example,
        /// left -100, right 1000, top 900, bottom -200 gives [-100 -200 1000 900].
        /// </summary>
        internal string GetFontBox()
        {
            int x0 = _tm.otmrcFontBox.left;
            int x1 = _tm.otmrcFontBox.right;
            int y0 = _tm.otmrcFontBox.top;
            int y1 = _tm.otmrcFontBox.bottom;
            return string.Format("[{0} {1} {2} {3}]", Math.Min(x0, x1), Math.Min(y0, y1), Math.Max(x0, x1), Math.Max(y0, y1));
        }

        /// <summary>
        /// The base is 8 for serif, 4 for sans serif, 0 for fixed pitch and 12 for symbol, with
        /// later tests winning. Non-symbol fonts then add 1 for bold, 2 for bold italic or 3 for
        /// italic. Bold italic sans serif gives 6; fixed-pitch sans serif regular gives 0.
        /// </summary>
        internal int GetBuiltInIndex()
        {
            int i = 8;
            if (this.IsSansSerif)
                i = 4;
            if (this.IsFixedPitch)
                i = 0;
            if (this.IsSymbol)
                i = 12;
            if (!this.IsSymbol)
            {
                if (_font.Bold)
                {
                    i += _font.Italic ? 2 : 1;
                }
                else
                {
                    i += _font.Italic ? 3 : 0;
                }
            }
            return i;
        }

        /// <summary>
        /// Returns the larger of the metric charset and the one the Font requests; for example,
        /// metrics 0 and Font 128 give 128.
        /// </summary>
        internal int GdiCharSet
        {
            get
            {
                int i = _tm.otmTextMetrics.tmCharSet;
                if (_font != null && _font.GdiCharSet > i)
                    i = _font.GdiCharSet;
                return i;
            }
        }
        
        internal bool IsSymbol
        {
            get
            {
                return _tm.otmTextMetrics.tmCharSet == PdfFont.SYMBOL_CHARSET;
            }
        }

        internal bool IsFixedPitch
        {
            get
            {
                // GDI sets this bit for variable-pitch fonts, so a clear bit is what marks fixed
                // pitch.
                return (_tm.otmTextMetrics.tmPitchAndFamily & FIXED_PITCH) != FIXED_PITCH;
            }
        }

        internal bool IsScript
        {
            get
            {
                // Only the 0x40 bits are compared, so any family value containing them passes.
                return (_tm.otmTextMetrics.tmPitchAndFamily & FF_SCRIPT) == FF_SCRIPT;
            }
        }

        internal bool IsSansSerif
        {
            get
            {
                // Only the 0x20 bits are compared, so FF_MODERN (0x30) also passes this test.
                return (_tm.otmTextMetrics.tmPitchAndFamily & FF_SWISS) == FF_SWISS;
            }
        }
        
        internal bool IsEmbedAllowed
        {
            get
            {
                return _fss != null;
            }
        }

        internal bool IsEmbedded
        {
            // Without a subset the assigned value is ignored, and the getter keeps returning
            // false.
            set
            {
                if (_fss != null)
                    _fss._embedded = value;
            }
            get
            {
                return _fss != null && _fss._embedded;
            }
        }

        internal bool NeedBoldEmulation
        {
            get
            {
                // True when bold was requested, the subset is embedded and the embedded face
                // itself is not bold.
                return _font != null && _font.Bold && _fss != null && _fss._embedded && !_fss.IsBold;
            }
        }

        internal bool NeedItalicEmulation
        {
            get
            {
                // True when italic was requested, the subset is embedded and the embedded face
                // itself is not italic.
                return _font != null && _font.Italic && _fss != null && _fss._embedded && !_fss.IsItalic;
            }
        }

        internal float WidthCoeff
        {
            get
            {
                return _widthCoeff;
            }
        }

        internal bool Matches(Font font)
        {
            // Only the face name, bold and italic are compared; size is not part of the key, so
            // one instance matches every size of a face and style.
            return _font != null && !_closed && font.Name == _font.Name && font.Bold == _font.Bold && font.Italic == _font.Italic;
        }

        /// <summary>
        /// Writes space-separated widths in brackets, with a line break after every 20th value; for
        /// example, 25 widths break after the twentieth. Returns null when no widths were read.
        /// </summary>
        internal string GetCharWidths(bool singleChar)
        {
            if (_charWidths == null)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            int n = singleChar ? 1 : _charWidths.Length;
            sb.Append("[");
            for (int i = 0; i < n; i++)
            {
                sb.AppendFormat("{0} ", _charWidths[i]);
                if (i % 20 == 19)
                {
                    sb.Append("\r\n\t");
                }
            }
            sb.Append("]");
            return sb.ToString();
        }
        
        /// <summary>
        /// With a subset, encoding is left to FontSubSet along with the kerns and embed arguments.
        /// Otherwise the text is encoded in the system default code page.
        /// </summary>
        internal byte[] GetBytes(string text, int[] kerns, bool embed)
        {
            return (_fss != null)
                ? _fss.GetBytes(text, kerns, embed)
                : System.Text.Encoding.Default.GetBytes(text);
        }

        /// <summary>
        /// Builds the CID W array. Fixed pitch writes a constant list. With more than 194 widths it
        /// writes two runs: 94 widths from indices 2-95 starting at CID tmFirschar-29, then 64 from
        /// indices 130-193 starting at CID 326, then a fixed trailing entry. The n &gt; 194 test
        /// keeps index 193 in range; smaller arrays are listed as they are.
        /// </summary>
        internal string GetCharWidths32()
        {
            if (_charWidths == null)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            int n = _charWidths.Length;
            sb.Append("[");

            if (this.IsFixedPitch)
            {
                sb.Append("231 389 500 631 631 500");
            }
            else if (n > 194)
            {
                sb.AppendFormat("{0} [", _tm.otmTextMetrics.tmFirschar - 29);
                for (int i = 0; i < 94; i++)
                {
                    sb.AppendFormat("{0} ", _charWidths[i + 2]);
                    if (i % 20 == 19)
                    {
                        sb.Append("\r\n\t");
                    }
                }
                sb.Append("]\r\n\t326 [");
                for (int i = 0; i < 64; i++)
                {
                    sb.AppendFormat("{0} ", _charWidths[i + 130]);
                    if (i % 20 == 19)
                    {
                        sb.Append("\r\n\t");
                    }
                }
                sb.Append("] 631 631 414");
            }
            else
            {
                for (int i = 0; i < n; i++)
                {
                    sb.AppendFormat("{0} ", _charWidths[i]);
                    if (i % 20 == 19)
                    {
                        sb.Append("\r\n\t");
                    }
                }
            }

            sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// Sums the absolute differences between this font's PANOSE bytes and panose's; a smaller
        /// sum means a closer match. For example, if only the weights differ, 5 against 7, the
        /// result is 2.
        /// </summary>
        internal int GetPanoseIndex(PANOSE panose)
        {
            int index = 0;

            index += Math.Abs(_tm.otmPanoseNumber.bFamilyType - panose.bFamilyType)  >> 8;
            index += Math.Abs(_tm.otmPanoseNumber.bArmStyle - panose.bArmStyle);
            index += Math.Abs(_tm.otmPanoseNumber.bContrast - panose.bContrast);
            index += Math.Abs(_tm.otmPanoseNumber.bLetterform - panose.bLetterform);
            index += Math.Abs(_tm.otmPanoseNumber.bMidline - panose.bMidline);
            index += Math.Abs(_tm.otmPanoseNumber.bProportion - panose.bProportion);
            index += Math.Abs(_tm.otmPanoseNumber.bSerifStyle - panose.bSerifStyle);
            index += Math.Abs(_tm.otmPanoseNumber.bStrokeVariation - panose.bStrokeVariation);
            index += Math.Abs(_tm.otmPanoseNumber.bWeight - panose.bWeight);
            index += Math.Abs(_tm.otmPanoseNumber.bXHeight - panose.bXHeight);

            return index;
        }
    }
}
