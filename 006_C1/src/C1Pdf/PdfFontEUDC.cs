/*
 * Measures a font through the same GDI steps as PdfFont, but reads the font bytes from a file path
 * instead of GDI and marks the subset as embedded.
 */
namespace C1.C1Pdf
{
    using System;
    using System.Drawing;
    using System.Text;

    internal class PdfFontEUDC : PdfFont
    {
        /// <summary>
        /// The base constructor runs only for its field setup. _font is then set here, and _szBase
        /// is derived through the override below.
        /// </summary>
        internal PdfFontEUDC(Font font, string flnm)
            : base(string.Empty)
        {
            _font = font;
            _szBase = GetBaseFontName();

            _tm.otmSize = OTMSIZE;
            using (Graphics g = Graphics.FromHwnd(System.IntPtr.Zero))
            {
                // Create the font in fUnits resolution.
                float fUnitsPerInch = 72f * 1000f;
                float fUnitsPerEm = fUnitsPerInch / g.DpiX;
                Font font2 = new Font(font.Name, fUnitsPerEm, font.Style, GraphicsUnit.Point, font.GdiCharSet, font.GdiVerticalFont);
                if (font.Name != font2.Name)
                {
                    font2.Dispose();
                    font2 = font;
                }

                IntPtr hDC = g.GetHdc();
                IntPtr newFont = font2.ToHfont();
                IntPtr prevFont = SelectObject(hDC, newFont);

                if (GetOutlineTextMetrics(hDC, OTMSIZE, ref _tm) != 0)
                {
                    TEXTMETRIC tm = _tm.otmTextMetrics;
                    _charWidths = new int[tm.tmLaschar - tm.tmFirschar + 1];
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

                bool allowed = _tm.otmfsType != 2 && (_tm.otmfsType & 0x200) == 0;

                if (allowed)
                {
                    // The whole file is read into _fontData. Unlike the GDI path, there is no
                    // table-presence check before the subset is created.
                    System.IO.FileStream fs = new System.IO.FileStream(flnm, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                    _fontData = new byte[fs.Length];
                    fs.Read(_fontData, 0, _fontData.Length);
                    fs.Close();

                    _fss = new FontSubSet(this);
                    // The embedded flag and _eudc are set before the validity test, and an invalid
                    // or non-embeddable subset is still dropped.
                    _fss._embedded = true;
                    _fss._eudc = true;
                    if (_fss._invalid || !_fss.CanEmbed)
                    {
                        _fss = null;
                    }
                }

                SelectObject(hDC, prevFont);
                g.ReleaseHdc(hDC);
                if (font2 != font)
                    font2.Dispose();
                DeleteObject(newFont);
            }
        }

        /// <summary>
        /// Puts "-EUDC" after the escaped face name, so the name differs from the regular font of
        /// that face; for example, "/MS#20Mincho-EUDC,Bold".
        /// </summary>
        internal override string GetBaseFontName()
        {
            StringBuilder sb = new StringBuilder("/");
            sb.Append(EncodeDBCS(_font.Name));
            sb.Append("-EUDC");
            if (_font.Bold && _font.Italic)
                sb.Append(",BoldItalic");
            else if (_font.Bold)
                sb.Append(",Bold");
            else if (_font.Italic)
                sb.Append(",Italic");
            return sb.ToString();
        }
    }
}
