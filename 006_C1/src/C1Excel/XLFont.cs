/*
 * Holds one workbook font. It reads the fields of a FONT record from a BiffReader and turns them
 * into a System.Drawing.Font, falling back to other styles and then to Arial if creation fails.
 * Save rebuilds the record fields from the Font and writes them out with the stored color index.
 */
using System.Drawing;

namespace C1.C1Excel
{
    internal class XLFont
    {
        /// <summary>
        /// Height in twentieths of a point. Save writes Size * 20, and the reader divides by 20.
        /// </summary>
        internal short _dyHeight;
        internal short _grbit;
        internal short _icv;
        internal short _bls;
        internal short _sss;
        internal byte _uls;
        internal byte _bFamily;
        internal byte _bCharSet;
        internal byte _bReserved;
        internal string _name;

        internal Font _font;

        /// <summary>
        /// Styles that are tried in this order when the family rejects the requested combination.
        /// </summary>
        private static FontStyle[] _tryFontStyles = new FontStyle[] {FontStyle.Regular, FontStyle.Bold, FontStyle.Italic, FontStyle.Bold | FontStyle.Italic};

        internal XLFont(BiffReader br)
        {
            _dyHeight = br.ReadInt16();
            _grbit = br.ReadInt16();
            _icv = br.ReadInt16();
            _bls = br.ReadInt16();
            _sss = br.ReadInt16();
            _uls = br.ReadByte();
            _bFamily = br.ReadByte();
            _bCharSet = br.ReadByte();
            _bReserved = br.ReadByte();

            _name = br.ReadString(true);

            // create font
            FontStyle style = FontStyle.Regular;
            // The low four bits of the flags map to bold, italic, underline and strikeout. A
            // weight of 700 or more also adds bold, and any nonzero underline kind adds underline.
            if ((_grbit & 0x01) != 0)
            {
                style |= FontStyle.Bold;
            }
            if ((_grbit & 0x02) != 0)
            {
                style |= FontStyle.Italic;
            }
            if ((_grbit & 0x04) != 0)
            {
                style |= FontStyle.Underline;
            }
            if ((_grbit & 0x08) != 0)
            {
                style |= FontStyle.Strikeout;
            }
            if (_bls >= 700)
            {
                style |= FontStyle.Bold;
            }
            if (_uls != 0)
            {
                style |= FontStyle.Underline;
            }
            // For example, a stored height of 240 gives 12 points. A zero or negative height
            // becomes 0.1 because Font rejects sizes that are not positive.
            float size = ((float)_dyHeight) / 20f;
            if (size <= 0f)
            {
                size = 0.1f;
            }

            // The fallback order is the exact style, then each entry of _tryFontStyles, then Arial
            // with the original style.
            try
            {
                _font = new Font(_name, size, style, GraphicsUnit.Point, _bCharSet);
            }
            catch
            {
                foreach (FontStyle fs in _tryFontStyles)
                {
                    try
                    {
                        _font = new Font(_name, size, fs, GraphicsUnit.Point, _bCharSet);
                        break;
                    }
                    catch
                    {
                    }
                }
            }
            if (_font == null)
            {
                _font = new Font("Arial", size, style, GraphicsUnit.Point, _bCharSet);
            }
        }

        /// <summary>
        /// All record fields except the color index stay zero until Save derives them from the
        /// font.
        /// </summary>
        internal XLFont(Font font, Color color)
        {
            _font = font;
            _icv = XLStyle.IndexFromColor(color);
        }

        internal void Save(BiffWriter bw)
        {
            // Save overwrites every loaded field except _icv, _sss and _bReserved. For example,
            // 10.5 points becomes a height of 210.
            _dyHeight = (short)(_font.Size * 20);

            int style = 0;
            if (_font.Bold)
            {
                style |= 0x01;
            }
            if (_font.Italic)
            {
                style |= 0x02;
            }
            if (_font.Underline)
            {
                style |= 0x04;
            }
            if (_font.Strikeout)
            {
                style |= 0x08;
            }

            _grbit = (short)style;
            _bls = (short)(_font.Bold ? 700 : 400);
            _uls = (byte)(_font.Underline ? 1 : 0);
            _bFamily = 0;
            _bCharSet = _font.GdiCharSet;
            _name = _font.Name;

            bw.Open(BiffCode.FONT);

            bw.Write(_dyHeight);
            bw.Write(_grbit);
            bw.Write(_icv);
            bw.Write(_bls);
            bw.Write(_sss);
            bw.Write(_uls);
            bw.Write(_bFamily);
            bw.Write(_bCharSet);
            bw.Write(_bReserved);
            // Vertical fonts are written with '@' in front of the family name.
            if (_font.GdiVerticalFont)
            {
                bw.WriteShortString("@" + _name);
            }
            else
            {
                bw.WriteShortString(_name);
            }

            bw.Close();
        }

        internal Font Font
        {
            get { return _font; }
        }

        internal int ColorIndex
        {
            get { return (int)_icv; }
        }
    }
}
