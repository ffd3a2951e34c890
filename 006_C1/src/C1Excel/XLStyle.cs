using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using C1.Util.Localization;

namespace C1.C1Excel
{
    // Actually, saved XF records (20 bytes)
    // XF processing rules
    /*
	* Case A: all flags are set.
	*
	* Case B: fAtr* flags are clear and the rest are set.  The corresponding
	* components are equal to those in the cell's parent style XF.  For
	* example, if all fAtr* flags are clear and ifnt > 0, then this cell has
	* the same font as its parent style.  Note that this is not the same as
	* Case D.  If the fAtr* flags are clear, no other XF references this XF
	* record.
	*
	* Case C: fAtr* flags are set and the rest are clear.  The corresponding
	* components are equal to those in the default cell style XF (index 0).
	* For example, if all fAtr* flags are set and ifnt = 0, then this cell's
	* font matches that specified in the default cell style.  No other XF may
	* reference this XF record.
	*
	* Case D: all fAtr* flags are clear and all of the rest are clear.  The
	* XF is the default cell style XF.  
	*/
    /*
    * Cell diagonal border styles
    */
    internal enum XLDiagonalFlags
    {
        None,
        Cell,
        Both
    };

	/// <summary>
	/// Information about the cell style.
	/// </summary>
	internal class XLStyle : ICloneable
	{
        //Constant to represent colors which aren't in DefaultPalette
        //returns the system colors
        private const int CLR_WINDOWFRAME   = 64;
        private const int CLR_WINDOW        = 65;
        private const int CLR_WINDOWTEXT    = 32767;

        private C1XLBook _book;     // parent XLBook
        private Font _font;
        private Color _foreColor;
        private Color _backColor;
        private Color _patternColor;
        private string _format;
        private XLAlignHorzEnum _alignHorz;
        private XLAlignVertEnum _alignVert;
        private bool _wrap;
        internal bool _isDateFormat;

        // RAW attributes ()
        internal short _ifnt;       // Index to FONT record
        internal short _ifmt;       // Index to FORMAT record
        internal short _flocked; 	// Bit 0, mask 0x0001, locked
        //   Bit 2, mask 0x0004, xf attribute, 0-cell, 1-style(XL4)
        //   Bit 3, mask 0x0008, xf not used, 0-used, 1-not used (see default below)
		//   Bit 4, mask 0x0010, 1-type is master (XL5)

        internal byte _alc;     // Align flags:
                                // Bit 0..2, mask 0x07, horz align
                                // Bit 3, mask 0x08, wrap text
                                // Bit 4..5, mask 0x30, vert align
        internal byte _rot;     // font orientation
        internal byte _indent;  // indent
		//  Bit 0..3, mask 0x0F, indent level
		//  Bit 4, mask 0x10, 1-shrink to fit 
		//	Bit 6..7, mask 0xC0, text direction - reserved except for
		//  value 1, indicating text is Right-to-Left.
        internal byte _used;    // attribute flags in use

        // 32bits ICV
        internal int _icvLeft;  // ICV of left, right, and diagonal border attributes
        // Bit 0..3,   mask 0x0000000F, left border line style
        // Bit 4..7,   mask 0x000000F0, right border line style
        // Bit 8..11,  mask 0x00000F00, top border line style
        // Bit 12..15, mask 0x0000F000, bottom border line style
        // Bit 16..22, mask 0x007F0000, left border color
        // Bit 23..29, mask 0x3F800000, right border color
        // Bit 30..31, mask 0xC0000000, diag flags

        // 32 bits ICV
        internal int _icvTop;   // ICV of top and bottom border attributes
        // Bit 0..6,   mask 0x0000007F, top border color index
        // Bit 7..13,  mask 0x00003F80, bottom border color index
        // Bit 14..20, mask 0x001FC000, diagonal border color index
        // Bit 21..24, mask 0x01E00000, diagonal border line style
        // Bit 25..31, mask 0xFE000000, cell pattern description index

        // 16 bits ICV - web-background and foreground colors
        internal short _icvFore;  // ICV of cell pattern - background color: Bit 0..6 mask 0x007F

        #region ** statics

        // ICV color palette
        static int[] _palette = new int[]
		{
			0x000000, 0xFFFFFF, 0x0000FF, 0x00FF00, 0xFF0000, 0x00FFFF, 0xFF00FF, 0xFFFF00,
			0x000000, 0xFFFFFF, 0x0000FF, 0x00FF00, 0xFF0000, 0x00FFFF, 0xFF00FF, 0xFFFF00,
			0x000084, 0x008600, 0x840000, 0x008684, 0x840084, 0x848600, 0xC6C7C6, 0x848684,
			0xFF9E9C, 0x63289C, 0xCEFFFF, 0xFFFFCE, 0x630063, 0x8486FF, 0xCE6100, 0xFFCFCE,
			0x840000, 0xFF00FF, 0x00FFFF, 0xFFFF00, 0x840084, 0x000084, 0x848600, 0xFF0000,
			0xFFCF00, 0xFFFFCE, 0xCEFFCE, 0x9CFFFF, 0xFFCF9C, 0xCE9EFF, 0xFF9ECE, 0x9CCFFF,
			0xFF6131, 0xCECF31, 0x00CF9C, 0x00CFFF, 0x009EFF, 0x0061FF, 0x9C6163, 0x949694,
			0x632800, 0x639E31, 0x002800, 0x002831, 0x01289C, 0x63289C, 0x9C2831, 0x312831,
			0xFFFFFF, 0xFFFFFF, 0x000000, 0xDEEDEF, 0x000000, 0xFFFFFF, 0x99A8AC, 0xC56A31,
			0x000000, 0xC8D0D4, 0x000000, 0xFFFFFF, 0x000000, 0x000000, 0xFFFFFF, 0x000000,
		};

		/// <summary>
		/// Converts XLColor enum to .NET Color structure.
		/// </summary>
        internal static Color ColorFromIndex(int index)
		{
			// system colors
			if (index == CLR_WINDOW)
				return SystemColors.Window;
			if (index == CLR_WINDOWFRAME)
				return SystemColors.WindowFrame;
			if (index == CLR_WINDOWTEXT)
				return SystemColors.WindowText;

			// specific colors
			if (index == 0)
                return Color.Transparent;
			// Indices past the palette map to black; index 0 is treated as transparent even though
			// the palette holds black there.
			if (index > _palette.Length - 1)
				return Color.Black;
			int h = _palette[index];
			// Palette entries are stored as 0xBBGGRR, so the low byte is red; 0x0000FF yields pure
			// red.
			return Color.FromArgb(h & 0xff, (h & 0xff00) >> 8, (h & 0xff0000) >> 16);
		}

		/// <summary>
		/// Converts .NET Color structure to XlColor enum.
		/// </summary>
        internal static short IndexFromColor(Color color)
		{
			// system colors
			if (color == SystemColors.Window)
				return CLR_WINDOW;
			if (color == SystemColors.WindowFrame)
				return CLR_WINDOWFRAME;
			if (color == SystemColors.WindowText)
				return CLR_WINDOWTEXT;

			// specific colors (ignore transaparent)
            if (IsTransparent(color))
                return CLR_WINDOW;

			// special case: return the nearest color
			int idxClosest = 0;
			int colorDistance = int.MaxValue; 
			int firstSpecial = CLR_WINDOWFRAME;
			// The scan starts at 8 so the first eight palette entries are never chosen, and stops
			// before 64 because 64 and above are system-colour codes; it also stops early on an
			// exact match.
			int startsFrom = 8;	// skip the first eight fixed colors
			for (int i = startsFrom; i < firstSpecial && colorDistance > 0; i++)			
			{
				Color rgb = ColorFromIndex(i);

				int dr = color.R - rgb.R;
				int dg = color.G - rgb.G;
				int db = color.B - rgb.B;
				// Squared RGB distance; for example, colour (250,0,0) against palette red
				// (255,0,0) gives 25.
				int dist = dr * dr + dg * dg + db * db;

				if (dist < colorDistance)
				{
					colorDistance = dist;
					idxClosest = i;
				}
			}
			// idxClosest stays 0 only if no entry was closer than int.MaxValue, which cannot
			// happen because the distance is at most 3*255*255.
			return (short)idxClosest;
		}
        #endregion

        #region ** ctors

        /// <summary>
        /// The book is required because the font and format lists are looked up in it when the
        /// style is read or saved.
        /// </summary>
        public XLStyle(C1XLBook book)
		{
			if (book == null)
			{
				const string msg = "Invalid parameter in XLStyle ctor ('book' must be non-null).";
                throw new ArgumentException(C1Localizer.GetString(msg));
			}

			_book = book;

			// New styles start locked with no fill and undefined alignment, so only properties set
			// later mark their attributes as used.
			Locked = true;
            BackColor = Color.Transparent;
			PatternColor = Color.Transparent;
			AlignVert = XLAlignVertEnum.Undefined;
			AlignHorz = XLAlignHorzEnum.Undefined;
		}

		/// <summary>
		/// Reads fields in record order: three 16-bit words, four bytes, two 32-bit border words
		/// and the 16-bit colour word, then derives the GDI properties from them.
		/// </summary>
		internal XLStyle(C1XLBook book, BiffReader rc)
		{
			_book= book;

			_ifnt= rc.ReadInt16();
			_ifmt= rc.ReadInt16();
			_flocked= rc.ReadInt16();
			_alc= rc.ReadByte();
			_rot= rc.ReadByte();
			_indent = rc.ReadByte();
			_used= rc.ReadByte();

			_icvLeft= rc.ReadInt32();
			_icvTop= rc.ReadInt32();
			_icvFore= rc.ReadInt16();

			UpdateGDI(); 
		}

        /// <summary>
        /// Creates a record with default alignment 0x20 (vertical bottom, general horizontal) and
        /// background/pattern indices 64/65.
        /// </summary>
        internal XLStyle(C1XLBook book, int ifnt, int ifmt, int flocked, int used)
        {
            _book = book;

            _ifnt = (short)ifnt;
            _ifmt = (short)ifmt;
            _flocked = (short)flocked;
            // 0x20 puts 2 in the vertical-alignment bits 4..5, i.e. bottom alignment with general
            // horizontal alignment and no wrapping.
            _alc = 0x20;
            _rot = 0;
            _indent = 0;
            _used = (byte)used;

            _icvLeft = 0;
            _icvTop = 0;
            // 0x20C0 encodes background index 64 and pattern index 65: 64 | (65 << 7).
            _icvFore = 0x20C0;
            
            UpdateGDI();
        }

        #endregion
        
        #region ** internals

        /// <summary>
        /// Returns true if this style is actually a style XF record.
        /// </summary>
		internal bool IsStyleXF
		{
			get 
			{ 
				return (_flocked & 0x04) != 0; 
			}
		}

		/// <summary>
		/// Sets or unsets a particular attribute.
		/// </summary>
		internal void SetAttribute(AttributeFlags att, bool value)
		{
            if (value)
                _used |= (byte)att;
            else
                _used &= (byte)~att;
		}

		/// <summary>
		/// Returns true if a particular attribute is set.
		/// </summary>
		internal bool IsDefined(AttributeFlags att)
		{
			return (_used & (byte)att) != 0;
		}

		/// <summary>
		/// Saves style data to BIFF stream.
		/// </summary>
		internal void Save(BiffWriter bw)
		{
			// save XF
			bw.Open(BiffCode.XF);
			bw.Write(_ifnt);
			bw.Write(_ifmt);
			bw.Write(_flocked);
			bw.Write(_alc);
            // clear rotation if fill is used
            bw.Write(AlignHorz != XLAlignHorzEnum.Fill && AlignHorz != XLAlignHorzEnum.Selection ? _rot : (byte)0);
            bw.Write(_indent);
            bw.Write(_used);
            bw.Write(_icvLeft);
            bw.Write(_icvTop);
            bw.Write(_icvFore);
			bw.Close();
		}

		#endregion

        /// <summary>
        /// Updates the GDI style information.
        /// </summary>
		private void UpdateGDI()
		{
            // _icvFore packs two 7-bit palette indices: bits 0..6 give the background colour and
            // bits 7..13 the pattern colour, e.g. 0x20C0 gives background 64 and pattern 65.
            _backColor = ColorFromIndex(_icvFore & 0x7f);
            _patternColor = ColorFromIndex((_icvFore & 0x3f80) >> 7);

			_alignHorz = (XLAlignHorzEnum)(_alc & 0x07);
			_alignVert = (XLAlignVertEnum)((_alc & 0x30) >> 4);
			_wrap = (_alc & 0x08) >> 3 != 0;

			// get font information from the _book
			XLFont font = _book._fonts[_ifnt] as XLFont;
			if (font != null)
			{
				_font = font.Font;
				_foreColor = ColorFromIndex(font.ColorIndex);
			}

			_format = _book._formats[_ifmt] as string;
            // A format counts as a date only when it has no unquoted '0' or '#' but does have an
            // unquoted date or time letter; "0.00" and "#,##0" are numeric, "dd/mm/yy" is a date,
            // and "\"d\"0" is numeric because the quoted d is ignored.
            _isDateFormat = (IndexOfAnyUnquoted(_format, XLStyle._numberChars) < 0 && IndexOfAnyUnquoted(_format, XLStyle._dateTimeChars) > -1);

            // Style XFs, and cell XFs with no used bits at all, store the attribute bits inverted,
            // so they are flipped here; after this, _used always means "attribute set" for every
            // XF.
            if (IsStyleXF || _used == 0)    // also case _used==0
                // invert attributes
                _used = (byte)~_used;		// Excel stores NOT IF USED
            // The two low bits are not attribute flags and are cleared so IsDefined and the merge
            // and compare logic never see them.
            _used &= 0xFC;        // remove stray bits

			// apply attributes, clear properties if not used
			if ((!this.IsDefined(AttributeFlags.Background) || (short)BackPattern == 0))
			{
                BackColor = Color.Transparent;
				PatternColor = Color.Transparent;
			}
			if (!this.IsDefined(AttributeFlags.Font))
			{
				Font = null;
                ForeColor = Color.Transparent;
			}
			if (!this.IsDefined(AttributeFlags.Align))
			{
				AlignHorz = XLAlignHorzEnum.Undefined;
				AlignVert = XLAlignVertEnum.Undefined;
			}
        }

        /// <summary>
        /// Updates _ifnt, _ifmt, _flocked, _alc and other BIFF attributes.
        /// </summary>
        internal void UpdateBiff(C1XLBook book)
        {
            // get locked
            SetAttribute(AttributeFlags.Protection, true);

            // get number format
            _ifmt = -1;
            SetAttribute(AttributeFlags.Format, false);
            if (Format != null && Format.Length > 0)
            {
                // built-in formats are only reused for the American culture
                bool doCheckInvariantAmerican = CultureInfo.CurrentUICulture.Name.Equals("en-us");

                SetAttribute(AttributeFlags.Format, true);
                string fmt = this.Format;
                short ifmtLastNumFmt = 0;
                int ifmtReal;
                foreach (short ifmt in book._formats.Keys)
                {
					// track the highest format index in use
					ifmtLastNumFmt = Math.Max(ifmtLastNumFmt, ifmt);
					// Indices below 176 are reused only under the American culture; 176 and above
					// are custom formats and are always compared.
					if (ifmt >= C1XLBook.FIRSTUSERFORMAT || doCheckInvariantAmerican)
					{
						string sfmt = (string)book._formats[ifmt];
						if (sfmt.Equals(fmt))
						{
							_ifmt = ifmt;
							break;
						}
					}
                }

                // add to _book._formats, if needed
                if (_ifmt < 0)
                {
					// New custom formats get one more than the highest index seen but never less
					// than 176; with indices up to 180 in use, the new format gets 181.
					ifmtReal = Math.Max(C1XLBook.FIRSTUSERFORMAT, ifmtLastNumFmt + 1);
					_ifmt = (short)ifmtReal;
                    book._formats[_ifmt] = fmt;
                }
			}
			if (_ifmt < 0)
                _ifmt = 0;

			// get font index, see if is required
			_ifnt = -1;
			SetAttribute(AttributeFlags.Font, false);
			if (Font != null || ForeColor != Color.Transparent)
			{
				SetAttribute(AttributeFlags.Font, true);
				Font f = Font;
				Color c = ForeColor;
				if (f == null)
					f = book.DefaultFont;
				if (c == Color.Transparent)
					c = SystemColors.WindowText;
				int i = IndexFromColor(c);
				for (_ifnt = 0; _ifnt < book._fonts.Count; _ifnt++)
				{
					XLFont tmp = (XLFont)book._fonts[_ifnt];
					if (tmp.Font.Equals(f) && tmp.ColorIndex == i)
						break;
				}
				// When no existing font matches, a new XLFont is appended, so the book's font list
				// grows as new combinations are saved.
				if (_ifnt >= book._fonts.Count)
				{
					XLFont tmp = new XLFont(f, c);
					book._fonts.Add(tmp);
					_ifnt = (short)(book._fonts.Count - 1);
				}
			}
			if (_ifnt < 0)
				_ifnt = 0; // default font

			// get alignment and line wrapping
			_alc = 0x20; // default alignment
			SetAttribute(AttributeFlags.Align, false);
			if (AlignHorz != XLAlignHorzEnum.Undefined ||
				AlignVert != XLAlignVertEnum.Undefined ||
				WordWrap)
			{
				SetAttribute(AttributeFlags.Align, true);
				// The alignment byte is rebuilt from the properties: bit 3 is wrap, bits 0..2 are
				// horizontal (General if undefined), bits 4..5 are vertical (Bottom if undefined).
				_alc = (byte)(WordWrap ? 8 : 0);

				XLAlignHorzEnum halign = AlignHorz != XLAlignHorzEnum.Undefined
					? AlignHorz
					: XLAlignHorzEnum.General;
				_alc |= (byte)((int)halign & 7);

				XLAlignVertEnum valign = AlignVert != XLAlignVertEnum.Undefined
					? AlignVert
					: XLAlignVertEnum.Bottom;
				_alc |= (byte)(((int)valign << 4) & 0x30);
			}

			// background & pattern
            _icvFore = 0x20C0;
			SetAttribute(AttributeFlags.Background, false);
            if (BackColor != Color.Transparent)
            {
                SetAttribute(AttributeFlags.Background, true);
                int back = IndexFromColor(BackColor);
                int pattern = IndexFromColor(PatternColor);
                // The pattern index is shifted into bits 7..13; with back 10 and pattern 64 this
                // gives 10 | 8192 = 8202.
                _icvFore = (short)((back & 0x7f) | ((pattern << 7) & 0x3f80));
            }

            // borders without a color are drawn in black
			if (BorderTop != XLLineStyleEnum.None && (IsTransparent(BorderColorTop)))
				BorderColorTop = Color.Black;
            if (BorderBottom != XLLineStyleEnum.None && IsTransparent(BorderColorBottom))
                BorderColorBottom = Color.Black;
            if (BorderLeft != XLLineStyleEnum.None && IsTransparent(BorderColorLeft))
                BorderColorLeft = Color.Black;
            if (BorderRight != XLLineStyleEnum.None && IsTransparent(BorderColorRight))
                BorderColorRight = Color.Black;
            if (Diagonal != XLDiagonalFlags.None && DiagonalStyle != XLLineStyleEnum.None && IsTransparent(DiagonalColor))
                DiagonalColor = Color.Black;
        }

        #region ** ICloneable interface
        public object Clone()
		{
			// MemberwiseClone shares the Font instance and the parent book with the original.
			return this.MemberwiseClone();
		}
        #endregion

        #region ** public interface
		/// <summary>
		/// Gets or sets the <see cref="Font"/> used to display text in the cell.
		/// </summary>
		public Font Font
		{
			get { return _font; }
			set { _font = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="Color"/> of text in the cell..
		/// </summary>
        public Color ForeColor
        {
            // An unset colour (Color.Empty) reads as the window text colour, so the getter never
            // returns Empty.
            get { return (_foreColor == Color.Empty) ? SystemColors.WindowText : _foreColor; }
            set { _foreColor = (IsTransparent(value)) ? Color.Transparent : value; }
        }

		/// <summary>
		/// Gets or sets the <see cref="Color"/> of the cell's background.
		/// </summary>
        public Color BackColor
		{
			get { return _backColor; }
			set 
			{
                // The window colour is treated as no fill, which matches IndexFromColor mapping
                // transparent to the window index.
                if ((IsTransparent(value)) || (value == SystemColors.Window))
				{
					_backColor = Color.Transparent;
					BackPattern = XLPatternEnum.None;
				}
				else
				{
					_backColor = value;
					BackPattern = XLPatternEnum.Solid;

				}
			}
		}
		/// <summary>
		/// Gets or sets the cell background pattern.
		/// </summary>
		public XLPatternEnum BackPattern
		{
			get 
			{
				// The pattern lives in the top 6 bits of _icvTop; the shift is arithmetic, so a
				// value with bit 31 set reads back negative.
				return (XLPatternEnum)(_icvTop >> 26);
			}
			set 
			{
				int tmp = _icvTop & 0x3ffffff;
				// Writing is done through a short, so patterns are limited to the 6 bits above bit
				// 25; larger values lose their high bits after the shift.
				_icvTop = tmp | ((short)value << 26);
			}
		}
		
		/// <summary>
		/// Gets or sets the <see cref="Color"/> of the cell's foreground pattern.
		/// </summary>
        public Color PatternColor
        {
            get { return _patternColor; }
            set { _patternColor = (IsTransparent(value)) ? Color.Transparent : value; }
        }
		
		/// <summary>
		/// Gets or sets the data format used to display cell values.
		/// </summary>
		public string Format
		{
			get { return _format != null ? _format : string.Empty; }
            set
            {
                _format = value;
                _isDateFormat = (IndexOfAnyUnquoted(_format, XLStyle._numberChars) < 0 && IndexOfAnyUnquoted(_format, XLStyle._dateTimeChars) > -1);
            }
		}

		/// <summary>
		/// Gets or sets the horizontal alignment of cell content.
		/// </summary>
		public XLAlignHorzEnum AlignHorz
		{
			get { return _alignHorz; }
			set 
			{
				_alignHorz = value;
				SetAttribute(AttributeFlags.Align, value != XLAlignHorzEnum.Undefined);
			}
		}
		/// <summary>
		/// Gets or sets the vertical alignment of cell content.
		/// </summary>
		public XLAlignVertEnum AlignVert
		{
			get { return _alignVert; }
			set 
			{
				_alignVert = value;
				SetAttribute(AttributeFlags.Align, value != XLAlignVertEnum.Undefined);
			}
		}
		/// <summary>
		/// Gets or sets a value that determines whether cell content is wrapped.
		/// </summary>
		public bool WordWrap
		{
			get { return _wrap; }
			set 
			{
				_wrap = value;
				// Setting WordWrap marks alignment as used even when the value is false, so the
				// alignment attribute is written.
				SetAttribute(AttributeFlags.Align, true);
			}
		}
		/// <summary>
		/// Gets or sets the cell content orientation (integer from 0 to 180).
		/// </summary>
		public int Rotation
		{
			get { return _rot; }
            set
            {
                // Values 0..180 and 255 are stored; anything else, including negative values,
                // becomes 0.
                if (value < 0 || (value > 180 && value != 255))
                {
                    value = 0;
                }
                _rot = (byte)value;
				SetAttribute(AttributeFlags.Align, true);
			}
		}
		/// <summary>
		/// Gets or sets a value that determines whether cell is locked.
		/// </summary>
        public bool Locked
        {
            get { return (_flocked & 0x01) != 0; }
            set
            {
                int tmp = _flocked & ~0x01;
                if (value) tmp |= 0x01;
                _flocked = (short)tmp;
            }
        }

        /// <summary>
        /// Sets all four border styles to the specified values.
        /// </summary>
        public void SetBorderStyle(XLLineStyleEnum style)
        {
            BorderLeft = style;
            BorderTop = style;  
            BorderRight = style;  
            BorderBottom = style;  
        }
        /// <summary>
        /// Sets all four border colors to the specified values.
        /// </summary>
        public void SetBorderColor(Color color)
        {
            BorderColorLeft = color;  
            BorderColorTop = color;  
            BorderColorRight = color;  
            BorderColorBottom = color;  
        }

		/// <summary>
		/// Gets or sets the left border line style.
		/// </summary>
        public XLLineStyleEnum BorderLeft
        {
            get { return (XLLineStyleEnum)(_icvLeft & 0xf); }
            set 
			{
				// Bit 0..3, mask 0x0000000F, left border line style
				_icvLeft &= ~0x0f;
				// The enum value is cast to byte and not masked, so a value above 15 would
				// overwrite the next field.
				_icvLeft |= (byte)value;

				SetBorderAttribute();
			}
        }
		/// <summary>
		/// Gets or sets the right border line style.
		/// </summary>
        public XLLineStyleEnum BorderRight
        {
            get { return (XLLineStyleEnum)((_icvLeft & 0xf0) >> 4); }
            set 
			{
				// Bit 4..7, mask 0x000000F0, right border line style
				_icvLeft &= ~0xf0;
				_icvLeft |= ((byte)value) << 4;

				SetBorderAttribute();
			}
        }
		/// <summary>
		/// Gets or sets the top border line style.
		/// </summary>
        public XLLineStyleEnum BorderTop
        {
            get { return (XLLineStyleEnum)((_icvLeft & 0xf00) >> 8); }
            set 
			{
				// Bit 8..11,  mask 0x00000F00, top border line style
				_icvLeft &= ~0xf00;
				_icvLeft |= ((byte)value) << 8;

				SetBorderAttribute();
			}
        }
		/// <summary>
		/// Gets or sets the bottom border line style.
		/// </summary>
        public XLLineStyleEnum BorderBottom
        {
            get { return (XLLineStyleEnum)((_icvLeft & 0xf000) >> 12); }
            set 
			{
				// Bit 12..15, mask 0x0000F000, bottom border line style
				_icvLeft &= ~0xf000;
				_icvLeft |= ((byte)value) << 12;

				SetBorderAttribute();
			}
        }
		// update BorderSet attribute based on border lines
		private void SetBorderAttribute()
		{
			// attribute is set if any border is defined
			bool set = true;
			// The Border attribute is on whenever any of the four sides has a line; diagonal
			// borders do not affect it.
			if (BorderLeft == XLLineStyleEnum.None 
				&& BorderRight == XLLineStyleEnum.None
				&& BorderTop == XLLineStyleEnum.None
				&& BorderBottom == XLLineStyleEnum.None)
			{
				set = false;
			}

			SetAttribute(AttributeFlags.Border, set);
		}

		/// <summary>
		/// Gets or sets the left border color.
		/// </summary>
        public Color BorderColorLeft
        {
            get { return ColorFromIndex((_icvLeft & 0x7f0000) >> 16); }
            set 
			{
				// Bit 16..22, mask 0x007F0000, left border color
				_icvLeft &= ~0x7f0000;
                // A transparent colour leaves index 0, which ColorFromIndex reads back as
                // transparent.
                if (!IsTransparent(value))
				    _icvLeft |= (IndexFromColor(value) & 0x7f) << 16;
			}
        }
		/// <summary>
		/// Gets or sets the right border color.
		/// </summary>
        public Color BorderColorRight
        {
            get { return ColorFromIndex((_icvLeft & 0x3f800000) >> 23); }
            set 
			{
				// Bit 23..29, mask 0x3F800000, right border color
				_icvLeft &= ~0x3f800000;
                if (!IsTransparent(value))
				    _icvLeft |= (IndexFromColor(value) & 0x7f) << 23;
			}
        }
		/// <summary>
		/// Gets or sets the top border color.
		/// </summary>
        public Color BorderColorTop
        {
            get { return ColorFromIndex(_icvTop & 0x7f); }
            set 
			{
				// Bit 0..6,   mask 0x0000007F, top border color index
				_icvTop &= ~0x7f;
                if (!IsTransparent(value))
				    _icvTop |= (ushort)IndexFromColor(value) & 0x7f;
			}
        }
		/// <summary>
		/// Gets or sets the bottom border color.
		/// </summary>
        public Color BorderColorBottom
        {
            get { return ColorFromIndex((_icvTop & 0x3f80) >> 7); }
            set 
			{
				// Bit 7..13,  mask 0x00003F80, bottom border color index
				_icvTop &= ~0x3f80;
                if (!IsTransparent(value))
				    _icvTop |= (IndexFromColor(value) & 0x7f) << 7;
			}
        }

		/// <summary>
		/// Gets orsets the diagonal border flags.
		/// </summary>
        public XLDiagonalFlags Diagonal
        {
            // The long mask keeps the sign bit from affecting the shift, so the result is always
            // 0..3.
            get { return (XLDiagonalFlags)((_icvLeft & 0xc0000000L) >> 30); }
            set 
			{
				// Bit 30..31, mask 0xC0000000, diag flags
				_icvLeft &= 0x3fffffff;
				_icvLeft |= ((byte)value) << 30;
			}
        }
		/// <summary>
		/// Gets or sets the diagonal border line style.
		/// </summary>
        public XLLineStyleEnum DiagonalStyle
        {
            get { return (XLLineStyleEnum)((_icvTop & 0x1e00000) >> 21); }
            set 
			{
				// Bit 21..24, mask 0x01E00000, diagonal border line style
				_icvTop &= ~0x1e00000;
				_icvTop |= ((byte)value) << 21;
			}
        }
		/// <summary>
		/// Gets or sets the diagonal border color.
		/// </summary>
        public Color DiagonalColor
        {
            get { return ColorFromIndex((_icvTop & 0x1fc000) >> 14); }
            set 
			{
				// Bit 14..20, mask 0x001FC000, diagonal border color index
				_icvTop &= ~0x1fc000;
                if (!IsTransparent(value))
				    _icvTop |= (IndexFromColor(value) & 0x7f) << 14;
            }
        }

        #endregion

        #region ** format conversion

        /// <summary>
        /// Converts from .NET format specifier (or full format string) to Excel format.
        /// </summary>
		public static string FormatDotNetToXL(string fmt, Type dataType)
		{
            // convert format based on data type
            fmt = FormatDotNetToXLInternal(fmt, dataType);

            // make sure we have a language marker for dates
            // for non-English Excel versions to show dates correctly
            if (dataType == typeof(DateTime) && fmt.IndexOf("$-") < 0)
            {
                if (XLStyle._lcid < 0)
                {
                    try { XLStyle._lcid = Application.CurrentCulture.LCID; }
                    catch { XLStyle._lcid = 0; }
                }
                if (XLStyle._lcid == 1041)  // is Japanese?
                    fmt = "[$-411]" + fmt;
            }
            return fmt;
        }

        /// <summary>
        /// Converts from .NET format specifier (or full format string) to Excel format.
        /// </summary>
        public static string FormatDotNetToXL(string fmt)
		{
			return FormatDotNetToXLInternal(fmt, null);
		}

        /// <summary>
        /// Converts from Excel format to .NET format specifier.
        /// </summary>
		public static string FormatXLToDotNet(string fmt)
		{
			return FormatXLToDotNetInternal(fmt);
		}

        /// <summary>
        /// Converts from .NET to Excel number/date format.
        /// </summary>
        private static string FormatDotNetToXLInternal(string fmt, Type dataType)
		{
            // empty means using default format
			if (fmt == null || fmt.Length == 0)
            {
                if (dataType != typeof(DateTime))
                    return string.Empty;
                return "d";
            }

            // clean up format is applied to object, because it's used in formatting dates as well as numbers
            bool cleanUp = dataType == null || dataType == typeof(object) || dataType == typeof(DateTime);

            // get formatting info
            NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
            DateTimeFormatInfo dti = CultureInfo.CurrentCulture.DateTimeFormat;
            int digits = nfi.NumberDecimalDigits;
            bool hasPrecision = false;

            // currency uses its own number of decimal digits
            if (fmt.StartsWith("c") || fmt.StartsWith("C"))
			{
                digits = nfi.CurrencyDecimalDigits;
			}
            // A letter followed by digits such as "N2" or "D5" is a numeric specifier with a
            // precision, so date handling is turned off and the digit count replaces the culture
            // default.
            if (_rxCharDigits.Match(fmt).Success && int.TryParse(fmt.Substring(1), out digits)) 
            {
                fmt = fmt.Substring(0, 1);
                cleanUp = false;
                hasPrecision = true;
            }

            // format the decimal places
            string strDigits = string.Empty;
            if (digits > 0) strDigits = '.' + new string('0', digits);

            switch (fmt)
            {
                // currency format
                case "c":
                case "C":
                    return GetCurrencyFormat(nfi, strDigits);

                // fixed format
                case "n":
                case "N":
                    return string.Format("#,##0{0}", strDigits);

                // percentage
                case "p":
                case "P":
                    return string.Format("0{0}%", strDigits);

                // exponential
                case "e":
                case "E":
                    // E with no precision gives "000000E+000"; "E2" gives "0.00E+000".
                    if (strDigits.Length <= 0) return "000000E+000"; // this is "default"
                    return string.Format("0{0}E+000", strDigits);

                case "x": // hex is not supported
                case "X":
                    return string.Empty; //hex
            }

            // number formats that share their letters with date formats
            if (!cleanUp)
            {
                switch (fmt)
                {
                    case "d":
                    case "D":
                        // D is an integer with at least as many digits as the precision: "D5"
                        // gives "00000", "D" gives at least "0".
                        return new string('0', hasPrecision ? Math.Max(1, digits) : 1);

                    case "f":
                    case "F":
                        return string.Format("0{0}", strDigits);

                    case "g":
                    case "G":
                        return string.Empty;
                }
            }

            // convert date/time formats (built-in depend on current culture)
            if (cleanUp)
            {
                switch (fmt)
                {
                    case "D": fmt = dti.LongDatePattern; break;
                    case "d": fmt = dti.ShortDatePattern; break;
                    case "t": fmt = dti.ShortTimePattern; break;
                    case "T": fmt = dti.LongTimePattern; break;
                    case "f": fmt = string.Format("{0} {1}", dti.LongDatePattern, dti.ShortTimePattern); break;
                    case "F": fmt = string.Format("{0} {1}", dti.LongDatePattern, dti.LongTimePattern); break;
                    case "g": fmt = string.Format("{0} {1}", dti.ShortDatePattern, dti.ShortTimePattern); break;
                    case "G": fmt = string.Format("{0} {1}", dti.ShortDatePattern, dti.LongTimePattern); break;
                    case "m":
                    case "M": fmt = dti.MonthDayPattern; break;
                    case "r":
                    case "R": fmt = dti.RFC1123Pattern; break;
                    case "s": fmt = dti.SortableDateTimePattern; break;
                    case "u": fmt = dti.UniversalSortableDateTimePattern; break;
                    case "U": fmt = dti.FullDateTimePattern; break;
                    case "y":
                    case "Y": fmt = dti.YearMonthPattern; break;
                }
            }
			
            // apply clean-up rules to the .NET formatting string
            if (cleanUp)
            {
                // hack these typos 
                string f = fmt.ToLower();

                // hack time/date typos in time portion
                if (IndexOfAnyUnquoted(f, XLStyle._timeChars) > -1)
                {
                    // Replacement order matters: ".ff" must be replaced before ".f", or ".ff"
                    // would become ".0f".
                    fmt = ReplaceUnquoted(fmt, ".ff", ".00");
                    fmt = ReplaceUnquoted(fmt, ".f", ".0");
                    // When an AM/PM marker is present, 'h' becomes 'H' here so the later 12-hour
                    // handling has a consistent letter.
                    if (fmt.IndexOf('t') > -1)  // a, AM, A/P
	                    fmt = ReplaceUnquoted(fmt, "h", "H");
                }

                // hack time/date typos in date portion
                if (IndexOfAnyUnquoted(f, XLStyle._dateChars) > -1)
                {
                    fmt = ReplaceUnquoted(fmt, "M", "m");
                    fmt = ReplaceUnquoted(fmt, "d", "D");
                    fmt = ReplaceUnquoted(fmt, "y", "Y");
                }

				// "tt" is replaced before a single "t"; the other order would turn "tt" into
				// "A/PA/P".
				if (fmt.IndexOf("tt") > -1)
                    fmt = ReplaceUnquoted(fmt, "tt", "AM/PM");	//be careful with order!!
				if (fmt.IndexOf("t") > -1)
                    fmt = ReplaceUnquoted(fmt, "t", "A/P");		//be careful with order!!

                // if we use date format, must have a language marker, because this is only marker for date/time
                if (System.Globalization.CultureInfo.CurrentCulture.LCID == 1041)  // is Japanese?
                    fmt = "[$-411]" + fmt;
            }
            // The spreadsheet format uses double quotes for literals, while .NET accepts single
            // quotes, so all single quotes become double quotes.
            fmt = fmt.Replace("'", "\"");
            return fmt;
		}

        /// <summary>
        /// Returns a currency format for the specified culture.
        /// </summary>
        /// <param name="nfi">NumberFormatInfo with culture information.</param>
        /// <param name="strDigits">Decimal digits.</param>
        private static string GetCurrencyFormat(NumberFormatInfo nfi, string strDigits)
        {
            string strFormat = string.Empty;
            // Thousands grouping is used only when the culture defines a positive first group
            // size.
            string pos = (nfi.CurrencyGroupSizes.Length > 0 && nfi.CurrencyGroupSizes[0] > 0) ? "#,##0" : "0";
            pos = pos + strDigits;

            // <format for positive numbers>;
            switch (nfi.CurrencyPositivePattern)
            {
                case 1:         //     EN-us: 321.99$
                    strFormat = pos + "$;"; break;
                case 2:         //     EN-us: $ 321.99
                    strFormat = "$ " + pos + ";"; break;
                case 3:         //     EN-us: 321.99 $
                    strFormat = pos + " $;"; break;
                default:        //     EN-us: $321.99
                    strFormat = "$" + pos + ";"; break;
            }

            // <format for negative numbers>;
            switch (nfi.CurrencyNegativePattern)
            {
                case 1:         //    EN-us: -$1,234.99
                    strFormat = strFormat + "-$" + pos; break;
                case 2:         //    EN-us: $-1,234.99
                    strFormat = strFormat + "$-" + pos; break;
                case 3:         //    EN-us: $1,234.99-
                    strFormat = strFormat + "$" + pos + "-"; break;
                case 4:         //    EN-us: (1,234.99$)
                    strFormat = strFormat + "(" + pos + "$)"; break;
                case 5:         //    EN-us: -1,234.99$
                    strFormat = strFormat + "-" + pos + "$"; break;
                case 6:         //    EN-us: 1,234.99-$
                    strFormat = strFormat + pos + "-$"; break;
                case 7:       //    EN-us: 1,234.99$-
                    strFormat = strFormat + pos + "$-"; break;
                case 8:         //    EN-us: -1,234.99 $
                    strFormat = strFormat + "-" + pos + " $"; break;
                case 9:         //    EN-us: -$ 1,234.99
                    strFormat = strFormat + "-$ " + pos; break;
                case 10:         //    EN-us: 1,234.99 $-
                    strFormat = strFormat + pos + " $-"; break;
                case 11:       //    EN-us: $ 1,234.99-
                    strFormat = strFormat + "$ " + pos + "-"; break;
                case 12:      //    EN-us: $ -1,234.99
                    strFormat = strFormat + "$ -" + pos; break;
                case 13:        //    EN-us: 1,234.99- $
                    strFormat = strFormat + pos + "- $"; break;
                case 14:     //    EN-us: ($ 1,234.99)
                    strFormat = strFormat + "($ " + pos + ")"; break;
                case 15:    //    EN-us: (1,234.99 $)
                    strFormat = strFormat + "(" + pos + " $)"; break;
                default:        //    EN-us: ($1,234.99)
                    strFormat = strFormat + "($" + pos + ")"; break;
            }

            // use the culture's currency symbol
            if (nfi.CurrencySymbol != "$")
                strFormat = strFormat.Replace("$", "\"" + nfi.CurrencySymbol + "\"");

            return strFormat;
        }

        /// <summary>
        /// Converts from Excel to .NET number/date format.
        /// </summary>
		private static string FormatXLToDotNetInternal(string fmt)
		{
			// do nothing with empty strings
			if (fmt == null || fmt.Length == 0)
				return fmt;

			// get rid of some useless formatting stuff
            fmt = _rxCurrency.Replace(fmt, "'$1'");
            fmt = _rxBrackets.Replace(fmt, string.Empty);
            // A trailing fraction such as " ?/?" becomes four optional decimals, since .NET has no
            // fraction format.
            fmt = _rxFraction.Replace(fmt, ".####");

            fmt = ReplaceUnquoted(fmt, "*", string.Empty);
            fmt = ReplaceUnquoted(fmt, "\\", string.Empty);
            fmt = ReplaceUnquoted(fmt, "_(", string.Empty);
            fmt = ReplaceUnquoted(fmt, "_)", string.Empty);
            fmt = ReplaceUnquoted(fmt, "_-", string.Empty);
            // The paired "_(" , "_)" and "_-" forms are removed first so the general "_" rule does
            // not leave the bracket or dash behind.
            fmt = ReplaceUnquoted(fmt, "_", string.Empty);
            fmt = ReplaceUnquoted(fmt, "@", string.Empty);

			// fix up time/date formats
			string f = fmt.ToLower();

			// hack time/date oddities in the time portion
			if (IndexOfAnyUnquoted(f, XLStyle._timeChars) > -1)
			{
				// replace XL time formatting symbols with .NET ones

				// hour
				fmt = ReplaceUnquoted(fmt, "h", "H");	// 12 & 13 are valid!!
				// seconds
				fmt = ReplaceUnquoted(fmt, "S", "s");	//'s' is valid only in .NET format, in XL 'S' is accepted
                // fractions of a second
                fmt = ReplaceUnquoted(fmt, ".00", ".ff");
                fmt = ReplaceUnquoted(fmt, ".0", ".f");

                // differentiate minutes, months
                if (IndexOfAnyUnquoted(f, XLStyle._dateChars) > -1)
                {
                    fmt = ReplaceUnquoted(fmt, ":MM", ":mm");
                    fmt = ReplaceUnquoted(fmt, ":M", ":m");
                }
				else
					fmt = ReplaceUnquoted(fmt, "M", "m");	// by default allways minutes!

				// am/pm, a/p
                fmt = ReplaceUnquoted(fmt, "am/pm", "tt", true);
                fmt = ReplaceUnquoted(fmt, "a/p", "t", true);
			
				// 12-hour clock when am/pm is used
				if (fmt.IndexOf('t') > -1) 
					fmt = ReplaceUnquoted(fmt, "H", "h");

				// .NET does not have 3 part cell formating [positive];[negative];[blank]
				int posFmtEnd = fmt.IndexOf(';');
				if (posFmtEnd > -1) 
					fmt = fmt.Substring(0, posFmtEnd);
			}

			// hack time/date oddities in the date portion
			if (IndexOfAnyUnquoted(f, XLStyle._dateChars) > -1)
			{
				// In a date format every unquoted 'm' becomes the .NET month 'M', then minutes
				// after ':' are restored below.
				fmt = ReplaceUnquoted(fmt, "m", "M");	//2.m in english are 2.months!
				fmt = ReplaceUnquoted(fmt, "D", "d");
				fmt = ReplaceUnquoted(fmt, "Y", "y");

                // differentiate minutes, months
                if (IndexOfAnyUnquoted(f, XLStyle._timeChars) > -1)
                {
                    fmt = ReplaceUnquoted(fmt, ":MM", ":mm");
                    fmt = ReplaceUnquoted(fmt, ":M", ":m");
                }

                // .NET does not have 3 part cell formatting [positive];[negative];[blank]
                int posFmtEnd = fmt.IndexOf(';');
                if (posFmtEnd > -1) fmt = fmt.Substring(0, posFmtEnd);
            }

            // convert single and double quotes
            fmt = fmt.Replace("\"", "'");

            return fmt;
		}

		// string.Replace that ignores stuff inside quotes
        internal static string ReplaceUnquoted(string s, string find, string replace)
        {
            return ReplaceUnquoted(s, find, replace, false);
        }
        internal static string ReplaceUnquoted(string s, string find, string replace, bool ignoreCase)
        {
            // quick exit
            if (!ignoreCase && s.IndexOf(find) < 0) return s;

			bool dq = false;	// doublequote
			bool sq = false;	// singlequote
            bool esc = false;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                // Quote and escape state are computed from the characters before i, so the opening
                // quote itself is still considered unquoted and can be matched.
                bool unquoted = !dq && !sq && !esc; // quote status depends on previous chars
                int len = find.Length;
                // Matching is only tried outside quotes and after a non-escaped character, so a
                // quoted literal such as "h" in a format is left alone; a match consumes len
                // characters, so quote state is not updated for the replaced text.
                if (unquoted && string.Compare(s, i, find, 0, len, ignoreCase) == 0)
                {
                    i += len - 1;
                    sb.Append(replace);
                }
                else
                {
                    sb.Append(ch);

					// escape char check
                    esc = !esc && ch == '\\';

					// single quote check
                    if (ch == '\'' && !dq)
                        sq = !sq;

					// double quote check
                    if (ch == '"' && !sq)
                        dq = !dq;
				}
			}
			return sb.ToString();
		}

        // IndexOfAny that ignores symbols inside quotes
        internal static int IndexOfAnyUnquoted(string s, params char[] chars)
        {
            if (s == null)
                return -1;

            bool dq = false;    // doublequote
            bool sq = false;    // singlequote
            bool esc = false;

            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                bool unquoted = !dq && !sq && !esc; // quote status depends on previous chars
                if (unquoted)
                {
                    foreach (char c in chars)
                        if (ch == c)
                        {
                            return i;
                        }
                }

                // escape char check
                esc = !esc && ch == '\\';

                // single quote check
                if (ch == '\'' && !dq)
                    sq = !sq;

                // double quote check
                if (ch == '"' && !sq)
                    dq = !dq;
            }
            return -1;
        }

        private static bool IsTransparent(Color clr)
        {
            return (clr.A == 0);
        }
        #endregion

        #region ** format chars, members
		/// <summary>
		/// Letters that make a format a date format when no unquoted '0' or '#' is present.
		/// </summary>
		static char[] _dateTimeChars = new char[] { 'd', 'm', 'y', 's', 'D', 'M', 'Y', 'S' };
		static char[] _numberChars = { '0', '#' };
        static int _lcid = -1;

        /// <summary>
        /// Any unquoted one of these marks a time part; 'a' covers AM/PM and A/P markers.
        /// </summary>
        static char[] _timeChars = new char[] { 's', 'a', ':' }; // time separator ':'
        static char[] _dateChars = new char[] { 'd', 'y', '/' }; // date separator '/'

        static Regex _rxCurrency = new Regex(@"\[\$([^\-\]]+)[^\]]*\]", RegexOptions.Compiled);
        static Regex _rxCharDigits = new Regex("^[A-Za-z][0-9]+$", RegexOptions.Compiled);
        static Regex _rxBrackets = new Regex(@"\[[^\]]*\]", RegexOptions.Compiled);
        static Regex _rxFraction = new Regex(@" \?+/[0-9\?]+$", RegexOptions.Compiled);
        #endregion

        #region ** merge styles
        // merge this style over another
        // only changes if this is defined or other is not defined
        internal XLStyle Merge(XLStyle style)
		{
			return Merge( style, true );
		}

		// merge this style over another
		// only changes if this is defined or other is not defined
		// full determines if non-transparent attributes are merged or not
		internal XLStyle Merge(XLStyle style, bool full)
		{
			// merge null style
			if (style == null)
			{
				return this;
			}
			
			// merge and return NEW style
			XLStyle ret = (XLStyle)style.Clone();
           
		    //merge font
			if (ret.Font == null && this.Font != null)
				ret.Font = this.Font;

			// merge attributes
			if (full && ret.ForeColor == Color.Transparent && ret.ForeColor != this.ForeColor)
				ret.ForeColor = ForeColor;
			if (full && ret.BackColor == Color.Transparent && ret.BackColor != this.BackColor)
				ret.BackColor = BackColor;
			if (full && ret.Format == string.Empty && ret.Format != this.Format)
				ret.Format = Format;
			if (full && ret.AlignHorz == XLAlignHorzEnum.Undefined && ret.AlignHorz != this.AlignHorz)
				ret.AlignHorz = AlignHorz;
			if (full && ret.AlignVert == XLAlignVertEnum.Undefined && ret.AlignVert != this.AlignVert)
				ret.AlignVert = AlignVert;
			// WordWrap, Locked and Rotation treat false or 0 as unset, so a style can never switch
			// them off through merging.
			if (full && ret.WordWrap == false && ret.WordWrap != this.WordWrap)
				ret.WordWrap = true;
			if (full && ret.Rotation == 0 && ret.Rotation != this.Rotation)
				ret.Rotation = Rotation;

			// merge borders
			if (ret.BorderLeft == XLLineStyleEnum.None && ret.BorderLeft != this.BorderLeft)
				ret.BorderLeft = BorderLeft;
			if (ret.BorderTop == XLLineStyleEnum.None && ret.BorderTop != this.BorderTop)
				ret.BorderTop = BorderTop;
			if (ret.BorderRight == XLLineStyleEnum.None && ret.BorderRight != this.BorderRight)
				ret.BorderRight = BorderRight;
			if (ret.BorderBottom == XLLineStyleEnum.None && ret.BorderBottom != this.BorderBottom)
				ret.BorderBottom = BorderBottom;

			// merge border colors
			if (ret.BorderColorLeft == Color.Transparent && ret.BorderColorLeft != this.BorderColorLeft)
				ret.BorderColorLeft = BorderColorLeft;
			if (ret.BorderColorTop == Color.Transparent && ret.BorderColorTop != this.BorderColorTop)
				ret.BorderColorTop = BorderColorTop;
			if (ret.BorderColorRight == Color.Transparent && ret.BorderColorRight != this.BorderColorRight)
				ret.BorderColorRight = BorderColorRight;
			if (ret.BorderColorBottom == Color.Transparent && ret.BorderColorBottom != this.BorderColorBottom)
				ret.BorderColorBottom = BorderColorBottom;

			// merge diagonal border flags
			if (full && ret.Diagonal == XLDiagonalFlags.None && ret.Diagonal != this.Diagonal)
				ret.Diagonal = Diagonal;
			if (full && ret.DiagonalStyle == XLLineStyleEnum.None && ret.DiagonalStyle != this.DiagonalStyle)
				ret.DiagonalStyle = DiagonalStyle;
			if (full && ret.DiagonalColor == Color.Transparent && ret.DiagonalColor != this.DiagonalColor)
				ret.DiagonalColor = DiagonalColor;

			// merge background attributes
			if (full && ret.BackPattern == XLPatternEnum.None && ret.BackPattern != this.BackPattern)
				ret.BackPattern = BackPattern;
			if (full && ret.PatternColor == Color.Transparent && ret.PatternColor != this.PatternColor)
				ret.PatternColor = PatternColor;

			// merge protection
			if (full && !ret.Locked && ret.Locked != this.Locked)
				ret.Locked = true;

			return ret;
		}

		// performance is important here, this function has to be fast
		public override bool Equals(object obj)
		{
			XLStyle o = obj as XLStyle;
			if (o == null) return false;
			// Fonts compare by value and styles compare by their visible properties; the raw index
			// fields such as _ifnt and _ifmt are not compared.
			if (o.Font == null && this.Font != null) return false;
			if (o.Font != null && this.Font == null) return false;
			if (o.Font != null && o.Font.Equals(this.Font) == false) return false;
			if (o.ForeColor != this.ForeColor) return false;
			if (o.BackColor != this.BackColor) return false;
			if (o.Format != this.Format) return false;
			if (o.AlignHorz != this.AlignHorz) return false;
			if (o.AlignVert != this.AlignVert) return false;
			if (o.WordWrap != this.WordWrap) return false;
			if (o.Rotation != this.Rotation) return false;
			if (o.BorderLeft != this.BorderLeft) return false;
			if (o.BorderTop != this.BorderTop) return false;
			if (o.BorderRight != this.BorderRight) return false;
			if (o.BorderBottom != this.BorderBottom) return false;
			if (o.BorderColorLeft != this.BorderColorLeft) return false;
			if (o.BorderColorTop != this.BorderColorTop) return false;
			if (o.BorderColorRight != this.BorderColorRight) return false;
			if (o.BorderColorBottom != this.BorderColorBottom) return false;
			if (o.Diagonal != this.Diagonal) return false;
			if (o.DiagonalStyle != this.DiagonalStyle) return false;
			if (o.DiagonalColor != this.DiagonalColor) return false;
			if (o.BackPattern != this.BackPattern) return false;
			if (o.PatternColor != this.PatternColor) return false;
			if (o.Locked != this.Locked) return false;
			return true;
		}
		// hashcode
		public override int GetHashCode()
		{
			// The hash is the reference hash, so equal styles usually hash differently; use
			// Equals, not hashing containers, to find matching styles.
			return base.GetHashCode ();
		}
		#endregion
    }
}
