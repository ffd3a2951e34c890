/*
 * Represents one font table entry. It pairs the entry's RTF number, name and character set with a
 * System.Drawing Font whose GDI outline metrics supply the family keyword, the pitch and the
 * PANOSE bytes. An entry is built either from a Font object or by reading an RTF font group; both
 * paths end in SetFontMetrics, which fills the metrics and then takes the character set and name
 * from the Font. Write emits the entry into an RTF font table or as a WordprocessingML font
 * element, and the collection matches entries to Font objects through Matches.
 */
using System;
using System.Text;
using System.Drawing;

namespace C1.C1Rtf.Object
{
	/// <summary>
	/// Object of RtfFontCollection.
	/// </summary>
	internal class RtfFont : RtfObject
	{

		#region fields
		
		/// <summary>
		/// One shared 1x1 bitmap supplies the device context for every metrics query.
		/// SetFontMetrics locks it, so queries from different threads run one at a time.
		/// </summary>
		private static Bitmap s_bmp = new Bitmap(1, 1);
		private Font _font;
		/// <summary>
		/// A value of -1 means no number was read or assigned. In that case
		/// RtfFontCollection.GetNumberByFont assigns the list index.
		/// </summary>
		private int _number = -1;
		private string _fontName;
		private byte _charSet;
        private string _panose;
        private string _falt;
        /// <summary>
        /// Filled by SetFontMetrics. RtfFamily, IsFixedPitch and RtfPanose all read from it, so
        /// they reflect the last Font measured.
        /// </summary>
        private Win32.OUTLINETEXTMETRIC   _tm; // used for font name and text metrics

		#endregion
        
        #region ctor

		public RtfFont(Font font)
		{
			_font = font;
			SetFontMetrics();
		}

        internal RtfFont() { }

        #endregion

        #region props

        /// <summary>
        /// Gets the number for the Font object that represents this RtfFont object.
        /// </summary>
        public int Number
        {
            get { return _number; }
        }

        /// <summary>
        /// Gets the character set for the Font object that represents this RtfFont object.
        /// </summary>
        /// <returns>The character set.</returns>
		public int CharSet
		{
			get { return _charSet; }
		}
		
        /// <summary>
        /// Sets the number for the Font object that represents this RtfFont object.
        /// </summary>
		internal int NumberInternal
		{
			set { _number = value; }
		}

        /// <summary>
        /// Gets the Font object.
        /// </summary>
		internal Font Font
		{
			get { return _font; }
		}

		#endregion

		#region interface

		public Font GetApproximateFont(float fontSize, FontStyle style)
		{
			// Builds a new Font of the requested size and style from the stored name and character
			// set. The new Font replaces the current one and is measured again.
			_font = new Font(_fontName, fontSize, style, GraphicsUnit.Point, _charSet);
			SetFontMetrics();
			return _font;
		}

		internal bool Matches(Font font)
		{
			// A null current Font never matches. Otherwise both the face name and the family name
			// must be equal.
			return _font != null && font.Name == _font.Name && font.FontFamily.Name == _font.FontFamily.Name;
		}

		internal void SetFont(Font font)
		{
			if (!Matches(font)) throw new ArgumentException();
			_font = font;
			SetFontMetrics();
		}
		#endregion

		#region RTF

		internal override void Read(RtfReader reader)
		{
			_fontName = "";
			// depth is the level inside the font's own group. Control words at that level are
			// skipped, while panose, falt and fname inside nested groups take the value of the
			// element that follows them.
			int depth = reader.Depth + 1;
			while (reader.Read())
			{
                switch (reader.ElementType)
				{
					case RtfElementType.NameAttribute:
						RtfNameElement name = (RtfNameElement)reader.Element;
						if (depth == reader.Depth)
						{
							continue;
						}
						switch (name.Name)
						{
							case "panose":
								if (!reader.Read()) return;
								_panose = reader.Value;
								continue;
							case "falt":
								if (!reader.Read()) return;
								_falt = reader.Value;
								continue;
							case "fname":
								if (!reader.Read()) return;
								_fontName = reader.Value;
								continue;
                        }
						continue;
					case RtfElementType.TextAttribute:
                        RtfTextElement text = (RtfTextElement)reader.Element;
                        if (depth != reader.Depth) continue;
                        // Plain text at the group's own level becomes the name only if no fname
                        // group has set it first.
                        if (_fontName != "") continue;
                        _fontName = text.Text;
                        continue;
					case RtfElementType.NumberAttribute:
						RtfNumberElement number = (RtfNumberElement)reader.Element;
						switch (reader.Name)
						{
							case "fprq":
								continue;
							case "f":
								_number = (int)number.Number;
								continue;
							case "fcharset":
								_charSet = (byte)number.Number;
								continue;
						}
						continue;
					case RtfElementType.OrdinaryGroup:
						RtfGroupElement group = (RtfGroupElement)reader.Element;
						// Closing the font's group builds a 12-point regular Font from the read
						// name and character set, then measures it. A group closing at any other
						// level must not lie deeper than depth.
						if (depth - 1 == reader.Depth && group.Closed)
						{
							_font = new Font(_fontName, 12.0f, FontStyle.Regular, GraphicsUnit.Point, _charSet);
							SetFontMetrics();
							return;
						}
						C1RtfDocument.RtfTest(depth >= reader.Depth);
						continue;
					case RtfElementType.SpecificGroup:
						continue;
					case RtfElementType.NewLine:
						continue;
					case RtfElementType.Semicolon:
						continue;
					default:
						RtfInnerDocument.RtfFormat(reader);
						continue;
				}
			}
		}
		
		/// <summary>
		/// Writes a group such as {\f1\fswiss\fcharset0{\*\panose ...}Name{\*\falt ...}}, taking
		/// the family keyword from the measured metrics.
		/// </summary>
		internal override void Write(RtfWriter writer)
		{
			writer.WriteStartGroup();
			writer.WriteNumber("f", _number);
			writer.WriteName("f" + RtfFamily);
			writer.WriteNumber("fcharset", _charSet);
			// A read panose string only decides whether the group is written. The hex digits
			// written come from the measured metrics.
			if (_panose != null)
			{
				writer.WriteStartSpecificGroup();
				writer.WriteName("panose");
				writer.WriteText(RtfPanose);
				writer.WriteEndGroup();
			}
			writer.WriteText(_fontName);
			if (_falt != null)
			{
				writer.WriteStartSpecificGroup();
				writer.WriteName("falt");
				writer.WriteText(_falt);
				writer.WriteEndGroup();
			}
			writer.WriteEndGroup();
		}

        internal override void Read(System.Xml.XmlReader reader)
        {
        }

        internal override void Write(System.Xml.XmlWriter writer)
        {
            string wrm = "http://schemas.microsoft.com/office/word/2003/wordml";
            writer.WriteStartElement("w", "font", wrm);
            writer.WriteAttributeString("w", "name", wrm, _font.Name);
            // Family name 0 is the language-neutral name. altNames is written only when it differs
            // from the face name.
            string family = _font.FontFamily.GetName(0);
            if (!family.Equals(_font.Name))
            {
                writer.WriteStartElement("w", "altNames", wrm);
                writer.WriteAttributeString("w", "val", wrm, family);
                writer.WriteEndElement();
            }
            writer.WriteStartElement("w", "panose-1", wrm);
            writer.WriteAttributeString("w", "val", wrm, RtfPanose);
            writer.WriteEndElement();
            writer.WriteStartElement("w", "charset", wrm);
            writer.WriteAttributeString("w", "val", wrm, _font.GdiCharSet.ToString("X2"));
            writer.WriteEndElement();
            writer.WriteStartElement("w", "family", wrm);
            writer.WriteAttributeString("w", "val", wrm, "Auto");
            writer.WriteEndElement();
            writer.WriteStartElement("w", "pitch", wrm);
            writer.WriteAttributeString("w", "val", wrm, "variable");
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        #endregion
        
        #region helper

        void SetFontMetrics()
        {
            _tm.otmSize = 212;
            lock (s_bmp)
            {
                using (Graphics g = Graphics.FromImage(s_bmp))
                {
                    // The font is made 72000/DpiX points high, so its em is 1000 pixels at any
                    // DPI. At 96 DPI that is 750 points, and 750 × 96 / 72 = 1000.
                    using (Font f = new Font(_font.Name, 72000 / g.DpiX, _font.Style, GraphicsUnit.Point))
                    {
                        IntPtr hdc = g.GetHdc();
                        IntPtr hfont = f.ToHfont();
                        // The new font is selected into the device context for the query. The
                        // finally block puts back the old font, deletes the GDI font handle and
                        // releases the context, even if the query throws.
                        IntPtr old = Win32.SelectObject(hdc, hfont);
                        try
                        {
                            Win32.GetOutlineTextMetrics(hdc, 212, ref _tm);
                        }
                        finally
                        {
                            Win32.SelectObject(hdc, old);
                            Win32.DeleteObject(hfont);
                            g.ReleaseHdc(hdc);
                        }
                    }
                }
            }
            // The measured character set and the Font's name replace any values read from RTF.
            _charSet = _tm.otmTextMetrics.tmCharSet;
            _fontName = _font.Name;
        }
        
        internal bool IsFixedPitch
        {
            get 
            {
                if ((_tm.otmTextMetrics.tmPitchAndFamily & Win32.FIXED_PITCH) == Win32.FIXED_PITCH) 
                    return true;
                return false;
            }
        }

        internal string RtfFamily
        {
            get
            {  
                // The high four bits of tmPitchAndFamily hold the family, so they are masked with
                // 0xF0 before each comparison. The symbol character set is checked only when no
                // family matched.
                if ((_tm.otmTextMetrics.tmPitchAndFamily & 0xF0) == Win32.FF_ROMAN)
                    return "roman"; //Proportionally spaced, serif.
                if ((_tm.otmTextMetrics.tmPitchAndFamily & 0xF0) == Win32.FF_SWISS) 
                    return "swiss"; //Proportionally spaced, sans serif.
                if ((_tm.otmTextMetrics.tmPitchAndFamily & 0xF0) == Win32.FF_MODERN) 
                    return "modern"; //Monospaced, with or without serifs.
                if ((_tm.otmTextMetrics.tmPitchAndFamily & 0xF0) == Win32.FF_SCRIPT) 
                    return "script"; //Script (Cursive) fonts.
                if ((_tm.otmTextMetrics.tmPitchAndFamily & 0xF0) == Win32.FF_DECORATIVE) 
                    return "decor"; //Decorative (eg: "Old English")
                if (_tm.otmTextMetrics.tmCharSet == Win32.SYMBOL_CHARSET) 
                    return "tech"; // information is in font pitchAndFamily bits
                return "nil"; // non-specific typeface
            }
        }

        internal string RtfPanose
        {
            get
            {
                // Each of the ten PANOSE bytes becomes two upper-case hex digits, giving a
                // 20-character string.
                StringBuilder f = new StringBuilder();
                Win32.PANOSE p = _tm.otmPanoseNumber;
                f.Append(p.bFamilyType.ToString("X2"));
                f.Append(p.bSerifStyle.ToString("X2"));
                f.Append(p.bWeight.ToString("X2"));
                f.Append(p.bProportion.ToString("X2"));
                f.Append(p.bContrast.ToString("X2"));
                f.Append(p.bStrokeVariation.ToString("X2"));
                f.Append(p.bArmStyle.ToString("X2"));
                f.Append(p.bLetterform.ToString("X2"));
                f.Append(p.bMidline.ToString("X2"));
                f.Append(p.bXHeight.ToString("X2"));
                return f.ToString();
            }
        }

        #endregion

        #region implicit

        /// <summary>
        /// Computes the conversion from RtfFont to Font.
        /// </summary>
        /// <param name="rtfFont">The RtfFont object.</param>
        /// <returns>Font value.</returns>
        public static implicit operator Font(RtfFont rtfFont)
        {
            // Returns the current Font, which is null for an entry created with the empty
            // constructor and not yet read.
            return rtfFont._font;
        }
        #endregion
	}
}
