/*
 * Holds the border, shading pattern and fill colors of an RTF object drawn with a frame, and
 * converts them to and from RTF control words. Reading is done piece by piece. ReadBorder consumes
 * a border word and the elements that follow it. ReadFilling and ReadPattern each test the current
 * element and return true only when they took it. Write emits the four sides in top, left, bottom,
 * right order, then the pattern, then the fill colors. Colors are written as one-based indexes
 * from the document's color table, and BeforeWrite calls GetColorIndex for the colors in use ahead
 * of writing.
 */
namespace C1.C1Rtf.Object
{
	using System;
	using System.Drawing;

	/// <summary>
	/// RTF上的框，从左到右，由上到下 的文字框
	/// </summary>
	internal abstract class RtfBorderObject : RtfObject
	{
		#region fields

		/// <summary>
		/// Border widths per side. ReadBorder stores the brdrw number divided by 20, and
		/// WriteBorder writes a side only when its width is above zero.
		/// </summary>
		float _topBorderWidth;
		float _leftBorderWidth;
		float _rightBorderWidth;
		float _bottomBorderWidth;
		/// <summary>
		/// Border colors per side; Reset sets them to Black, which is also ReadBorder's color when
		/// no brdrcf follows.
		/// </summary>
		Color _topBorderColor;
		Color _leftBorderColor;
		Color _rightBorderColor;
		Color _bottomBorderColor;
		/// <summary>
		/// Border styles per side; Reset and ReadBorder both default them to Single.
		/// </summary>
		RtfBorderStyleEnum _topBorderStyle;
		RtfBorderStyleEnum _leftBorderStyle;
		RtfBorderStyleEnum _rightBorderStyle;
		RtfBorderStyleEnum _bottomBorderStyle;
		/// <summary>
		/// Shading or hatch pattern. Automatic means no pattern, so HasFilling and WritePattern
		/// treat it as unset.
		/// </summary>
		RtfPatternTypeEnum _pattern;
		/// <summary>
		/// Fill colors. Transparent means unset: BeforeWrite skips them and WriteFilling lets an
		/// argument stand in.
		/// </summary>
		Color _foreFilling, _backFilling;

		#endregion

		#region ** constructor

		internal RtfBorderObject(RtfObject owner) : base(owner)
		{
		}

		internal RtfBorderObject()
		{
		}

		#endregion

		#region Object Model


		#region ** property


		public float TopBorderWidth
		{
			get { return _topBorderWidth; }
			set { _topBorderWidth = value; }
		}

		public float LeftBorderWidth
		{
			get { return _leftBorderWidth; }
			set { _leftBorderWidth = value; }
		}

		public float RightBorderWidth
		{
			get { return _rightBorderWidth; }
			set { _rightBorderWidth = value; }
		}

		public float BottomBorderWidth
		{
			get { return _bottomBorderWidth; }
			set { _bottomBorderWidth = value; }
		}

		public Color TopBorderColor
		{
			get { return _topBorderColor; }
			set { _topBorderColor = value; }
		}

		public Color LeftBorderColor
		{
			get { return _leftBorderColor; }
			set { _leftBorderColor = value; }
		}

		public Color RightBorderColor
		{
			get { return _rightBorderColor; }
			set { _rightBorderColor = value; }
		}

		public Color BottomBorderColor
		{
			get { return _bottomBorderColor; }
			set { _bottomBorderColor = value; }
		}

		public RtfBorderStyleEnum TopBorderStyle
		{
			get { return _topBorderStyle; }
			set { _topBorderStyle = value; }
		}

		public RtfBorderStyleEnum LeftBorderStyle
		{
			get { return _leftBorderStyle; }
			set { _leftBorderStyle = value; }
		}

		public RtfBorderStyleEnum RightBorderStyle
		{
			get { return _rightBorderStyle; }
			set { _rightBorderStyle = value; }
		}

		public RtfBorderStyleEnum BottomBorderStyle
		{
			get { return _bottomBorderStyle; }
			set { _bottomBorderStyle = value; }
		}

		/// <summary>
		/// Virtual so subclasses can supply another value. The two-argument WriteFilling reads
		/// these properties, while the four-argument overload still prefers the backing fields.
		/// </summary>
		public virtual Color ForeFilling
		{
			get { return _foreFilling; }
			set { _foreFilling = value; }
		}

		public virtual Color BackFilling
		{
			get { return _backFilling; }
			set { _backFilling = value; }
		}

		public virtual RtfPatternTypeEnum Pattern
		{
			get { return _pattern; }
			set { _pattern = value; }
		}

		/// <summary>
		/// False right after Reset, since both fills are then Transparent and the pattern is
		/// Automatic. Any one fill color or a non-Automatic pattern makes it true.
		/// </summary>
		internal bool HasFilling
		{
			get { return (_backFilling != Color.Transparent || _foreFilling != Color.Transparent || _pattern != RtfPatternTypeEnum.Automatic); }
		}

		#endregion

		#region ** core method


		/// <summary>
		/// Reads brdrw, brdrcf and style words after a border word until some other element
		/// appears, then stores them on the side chosen by the last two letters of name. Sides left
		/// out keep their values. With no following words the side gets width 0, Black and Single.
		/// A suffix outside the six cases discards what was read. name needs at least two
		/// characters, or Substring throws.
		/// </summary>
		internal void ReadBorder(RtfReader reader, string name)
		{
            float width = 0f;
            Color clr = Color.Black;
            RtfBorderStyleEnum style = RtfBorderStyleEnum.Single;
			// The loop also stops when the reader has no more elements, and the values collected
			// so far are kept.
			while (reader.Read())
			{
				RtfBorderStyleEnum newStyle;
                if (reader.Name == "brdrw")
				{
					C1RtfDocument.RtfTest(reader.ElementType == RtfElementType.NumberAttribute);
					// Example: brdrw15 gives a width of 0.75.
					width = ((RtfNumberElement)reader.Element).Number / 20f;
				}
				else if (reader.Name == "brdrcf")
				{
					C1RtfDocument.RtfTest(reader.ElementType == RtfElementType.NumberAttribute);
					// brdrcf is one-based here and the lookup index is one lower: brdrcf3 looks up
					// index 2. WriteBorder adds 1 back when writing.
					clr = Document.GetColorByIndex(((RtfNumberElement)reader.Element).Number - 1);
				}
                else if (reader.ElementType == RtfElementType.NameAttribute &&
                    (newStyle = C1RtfDocument.GetBorderStyle(reader.Name)) != RtfBorderStyleEnum.Undefined)
                {
                    C1RtfDocument.RtfTest(reader.ElementType == RtfElementType.NameAttribute);
                    // When several style words appear, the last one wins.
                    style = newStyle;
                }
                else
                {
                    // The element that ended the border description is handed back through Repeat
                    // before leaving, so the caller can process it.
                    reader.Repeat();
                    break;
                }
			}
            // Example: "brdrt" gives "rt" and sets the top side. "brdrl", "brdrr" and "brdrb" set
            // left, right and bottom.
            switch (name.Substring(name.Length - 2))
            {
                case "rt":
                    _topBorderColor = clr;
                    _topBorderWidth = width;
                    _topBorderStyle = style;
                    break;
                case "rl":
                    _leftBorderColor = clr;
                    _leftBorderWidth = width;
                    _leftBorderStyle = style;
                    break;
                case "rr":
                    _rightBorderColor = clr;
                    _rightBorderWidth = width;
                    _rightBorderStyle = style;
                    break;
                case "rb":
                    _bottomBorderColor = clr;
                    _bottomBorderWidth = width;
                    _bottomBorderStyle = style;
                    break;
                // "rh" sets top and bottom together, and "rv" below sets left and right.
                case "rh":
                    _topBorderColor = _bottomBorderColor = clr;
                    _topBorderWidth = _bottomBorderWidth = width;
                    _topBorderStyle = _bottomBorderStyle = style;
                    break;
                case "rv":
                    _leftBorderColor = _rightBorderColor = clr;
                    _leftBorderWidth = _rightBorderWidth = width;
                    _leftBorderStyle = _rightBorderStyle = style;
                    break;
            }
		}

		/// <summary>
		/// Picks one side's values by the same two-letter suffix ReadBorder uses, then writes name,
		/// the style word, brdrw and brdrcf. Nothing is written for a side with zero width unless
		/// name begins with "ts". An unknown suffix leaves width at 0.
		/// </summary>
		internal void WriteBorder(RtfWriter writer, string name)
		{
            float width = 0f;
            Color clr = Color.Black;
            RtfBorderStyleEnum style = RtfBorderStyleEnum.Single;
            switch (name.Substring(name.Length - 2))
            {
                case "rt":
                    clr = _topBorderColor;
                    width = _topBorderWidth;
                    style = _topBorderStyle;
                    break;
                case "rl":
                    clr = _leftBorderColor;
                    width = _leftBorderWidth;
                    style = _leftBorderStyle;
                    break;
                case "rr":
                    clr = _rightBorderColor;
                    width = _rightBorderWidth;
                    style = _rightBorderStyle;
                    break;
                case "rb":
                    clr = _bottomBorderColor;
                    width = _bottomBorderWidth;
                    style = _bottomBorderStyle;
                    break;
                // For "rh" only the bottom side is written, and for "rv" only the right side,
                // although ReadBorder sets both sides of each pair.
                case "rh":
                    clr = _bottomBorderColor;
                    width = _bottomBorderWidth;
                    style = _bottomBorderStyle;
                    break;
                case "rv":
                    clr = _rightBorderColor;
                    width = _rightBorderWidth;
                    style = _rightBorderStyle;
                    break;
            }

			// Zero or negative widths count as no border, so the style and color are not written.
			if (width > 0)
			{
				writer.WriteName(name);
				writer.WriteName(C1RtfDocument.GetBorderStyleText(style));
				// The stored width is written as it is, with no scaling back.
				writer.WriteNumber("brdrw", width);
				// The color index is shifted to one-based. Example: the first table entry (index
				// 0) is written as brdrcf1.
				writer.WriteNumber("brdrcf", 1 + Document.GetColorIndex(clr));
			}
			else if (name.StartsWith("ts"))
			{
				// A "ts"-prefixed word is written bare even when the side has no width; any other
				// zero-width side is left out entirely.
				writer.WriteName(name);
			}
		}

		/// <summary>
		/// Takes only number elements named name plus cfpat or cbpat, with or without a "raw"
		/// ending. It sets the fore or back fill and returns true. Example: with name "cl",
		/// clcbpat4 sets the back fill to color index 3. Anything else returns false and changes
		/// nothing.
		/// </summary>
		internal bool ReadFilling(RtfReader reader, string name)
		{
			RtfNumberElement et = reader.Element as RtfNumberElement;
            if (et != null)
            {
                if (reader.Name == name + "cfpat"
                        || reader.Name == name + "cfpatraw")
                {
                    _foreFilling = this.Document.GetColorByIndex(et.Number - 1);
                    return true;
                }
                else if (reader.Name == name + "cbpat"
                      || reader.Name == name + "cbpatraw")
                {
                    _backFilling = this.Document.GetColorByIndex(et.Number - 1);
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Passes the possibly overridden property values as the fallback colors.
		/// </summary>
		internal void WriteFilling(RtfWriter writer, string name)
		{
			this.WriteFilling(writer, name, this.ForeFilling, this.BackFilling);
		}

		/// <summary>
		/// Writes nothing unless at least one argument is non-Transparent. For each side of the
		/// fill, the object's own field overrides the argument and is written without "raw". An
		/// argument used as a fallback gets the "raw" suffix. Example: _foreFilling Transparent and
		/// foreFilling Red write name+"cfpatraw" with Red's index plus one.
		/// </summary>
		internal void WriteFilling(RtfWriter writer, string name, Color foreFilling, Color backFilling)
		{
			if (foreFilling != Color.Transparent || backFilling != Color.Transparent)
			{
                string raw = "raw";
				if (this._foreFilling != Color.Transparent)
				{
					foreFilling = this._foreFilling;
                    raw = string.Empty;
				}

				if (foreFilling != Color.Transparent)
				{
                    writer.WriteNumber(name + "cfpat" + raw, 1 + Document.GetColorIndex(foreFilling));
				}

                // raw is reset because the back fill decides its own suffix, independent of the
                // fore fill.
                raw = "raw";
				if (this._backFilling != Color.Transparent)
				{
					backFilling = this._backFilling;
                    raw = string.Empty;
				}

				if (backFilling != Color.Transparent)
				{
                    writer.WriteNumber(name + "cbpat" + raw, 1 + Document.GetColorIndex(backFilling));
				}
			}
		}

        /// <summary>
        /// 读取背景图案
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="name"></param>
        /// <returns></returns>
		internal bool ReadPattern(RtfReader reader, string name)
		{
            // 数值
			RtfNumberElement nt = reader.Element as RtfNumberElement;
			// Number elements carry shading percentages; name elements carry hatch pattern words.
			if (nt != null)
			{
                // "shading" is accepted whatever name is, while the shdng forms need the prefix.
                if (reader.Name == "shading"
                    || reader.Name == name + "shdng"
                    || reader.Name == name + "shdngraw")
				{
					// Rounds to the nearest 250, that is 2.5 percent. Example: 1234 / 250 = 4.936,
					// which rounds to 5, giving 1250 and Percent12_5. A result of 0 or above 10000
					// matches no case, so _pattern is left unchanged but true is still returned.
					int rate = (int)Math.Round(nt.Number / 250.0) * 250;
					switch (rate)
					{
						case 10000:
							_pattern = RtfPatternTypeEnum.Solid;
							break;
						case 250:
							_pattern = RtfPatternTypeEnum.Percent2_5;
							break;
						case 500:
							_pattern = RtfPatternTypeEnum.Percent5;
							break;
						case 750:
							_pattern = RtfPatternTypeEnum.Percent7_5;
							break;
						case 1000:
							_pattern = RtfPatternTypeEnum.Percent10;
							break;
						case 1250:
							_pattern = RtfPatternTypeEnum.Percent12_5;
							break;
						case 1500:
							_pattern = RtfPatternTypeEnum.Percent15;
							break;
						case 1750:
							_pattern = RtfPatternTypeEnum.Percent17_5;
							break;
						case 2000:
							_pattern = RtfPatternTypeEnum.Percent20;
							break;
						case 2250:
							_pattern = RtfPatternTypeEnum.Percent22_5;
							break;
						case 2500:
							_pattern = RtfPatternTypeEnum.Percent25;
							break;
						case 2750:
							_pattern = RtfPatternTypeEnum.Percent27_5;
							break;
						case 3000:
							_pattern = RtfPatternTypeEnum.Percent30;
							break;
						case 3250:
							_pattern = RtfPatternTypeEnum.Percent32_5;
							break;
						case 3500:
							_pattern = RtfPatternTypeEnum.Percent35;
							break;
						case 3750:
							_pattern = RtfPatternTypeEnum.Percent37_5;
							break;
						case 4000:
							_pattern = RtfPatternTypeEnum.Percent40;
							break;
						case 4250:
							_pattern = RtfPatternTypeEnum.Percent42_5;
							break;
						case 4500:
							_pattern = RtfPatternTypeEnum.Percent45;
							break;
						case 4750:
							_pattern = RtfPatternTypeEnum.Percent47_5;
							break;
						case 5000:
							_pattern = RtfPatternTypeEnum.Percent50;
							break;
						case 5250:
							_pattern = RtfPatternTypeEnum.Percent52_5;
							break;
						case 5500:
							_pattern = RtfPatternTypeEnum.Percent55;
							break;
						case 5750:
							_pattern = RtfPatternTypeEnum.Percent57_5;
							break;
						case 6000:
							_pattern = RtfPatternTypeEnum.Percent60;
							break;
						case 6250:
							_pattern = RtfPatternTypeEnum.Percent62_5;
							break;
						case 6500:
							_pattern = RtfPatternTypeEnum.Percent65;
							break;
						case 6750:
							_pattern = RtfPatternTypeEnum.Percent67_5;
							break;
						case 7000:
							_pattern = RtfPatternTypeEnum.Percent70;
							break;
						case 7250:
							_pattern = RtfPatternTypeEnum.Percent72_5;
							break;
						case 7500:
							_pattern = RtfPatternTypeEnum.Percent75;
							break;
						case 7750:
							_pattern = RtfPatternTypeEnum.Percent77_5;
							break;
						case 8000:
							_pattern = RtfPatternTypeEnum.Percent80;
							break;
						case 8250:
							_pattern = RtfPatternTypeEnum.Percent82_5;
							break;
						case 8500:
							_pattern = RtfPatternTypeEnum.Percent85;
							break;
						case 8750:
							_pattern = RtfPatternTypeEnum.Percent87_5;
							break;
						case 9000:
							_pattern = RtfPatternTypeEnum.Percent90;
							break;
						case 9250:
							_pattern = RtfPatternTypeEnum.Percent92_5;
							break;
						case 9500:
							_pattern = RtfPatternTypeEnum.Percent95;
							break;
						case 9750:
							_pattern = RtfPatternTypeEnum.Percent97_5;
							break;
					}
					return true;
				}
			}
            // 图案
            else if (reader.Element is RtfNameElement)
			{
                // Each hatch word is accepted with or without the "raw" suffix, and both map to
                // the same pattern.
                if (reader.Name == name + "bgdkhoriz"
                    || reader.Name == name + "bgdkhorizraw")
                {
                    _pattern = RtfPatternTypeEnum.DarkHorizontal;
                    return true;
                }
                else if (reader.Name == name + "bgdkvert"
                      || reader.Name == name + "bgdkvertraw")
                {
                    _pattern = RtfPatternTypeEnum.DarkVertical;
                    return true;
                }
                else if (reader.Name == name + "bgdkfdiag"
                      || reader.Name == name + "bgdkfdiagraw")
                {
                    _pattern = RtfPatternTypeEnum.DarkForwardDiagonal;
                    return true;
                }
                else if (reader.Name == name + "bgdkbdiag"
                      || reader.Name == name + "bgdkbdiagraw")
                {
                    _pattern = RtfPatternTypeEnum.DarkBackwardDiagonal;
                    return true;
                }
                else if (reader.Name == name + "bgdkcross"
                      || reader.Name == name + "bgdkcrossraw")
                {
                    _pattern = RtfPatternTypeEnum.DarkCross;
                    return true;
                }
                else if (reader.Name == name + "bgdkdcross"
                      || reader.Name == name + "bgdkdcrossraw")
                {
                    _pattern = RtfPatternTypeEnum.DarkDiagonalCross;
                    return true;
                }
                else if (reader.Name == name + "bghoriz"
                      || reader.Name == name + "bghorizraw")
                {
                    _pattern = RtfPatternTypeEnum.Horizontal;
                    return true;
                }
                else if (reader.Name == name + "bgvert"
                      || reader.Name == name + "bgvertraw")
                {
                    _pattern = RtfPatternTypeEnum.Vertical;
                    return true;
                }
                else if (reader.Name == name + "bgfdiag"
                        || reader.Name == name + "bgfdiagraw")
                {
                    _pattern = RtfPatternTypeEnum.ForwardDiagonal;
                    return true;
                }
                else if (reader.Name == name + "bgbdiag"
                      || reader.Name == name + "bgbdiagraw")
                {
                    _pattern = RtfPatternTypeEnum.BackwardDiagonal;
                    return true;
                }
                else if (reader.Name == name + "bgcross"
                      || reader.Name == name + "bgcrossraw")
                {
                    _pattern = RtfPatternTypeEnum.Cross;
                    return true;
                }
                else if (reader.Name == name + "bgdcross"
                      || reader.Name == name + "bgdcrossraw")
                {
                    _pattern = RtfPatternTypeEnum.DiagonalCross;
                    return true;
                }
			}
			// Returned for unrecognized names and for elements that are neither numbers nor names.
			return false;
		}

		internal void WritePattern(RtfWriter writer, string name)
		{
			// Passes the stored pattern. The overload below then finds it set and writes it
			// without "raw".
			this.WritePattern(writer, name, this._pattern);
		}

		/// <summary>
		/// Writes nothing when the argument is Automatic. A non-Automatic _pattern overrides the
		/// argument and is written without "raw"; a fallback argument gets "raw". Patterns outside
		/// the switch write nothing.
		/// </summary>
		internal void WritePattern(RtfWriter writer, string name, RtfPatternTypeEnum pattern)
		{
			if (pattern != RtfPatternTypeEnum.Automatic)
			{
				string raw = "raw";
				if (this._pattern != RtfPatternTypeEnum.Automatic)
				{
					pattern = this._pattern;
                    raw = string.Empty;
				}
				// An empty name always yields the plain "shading" word, so raw is dropped in that
				// case.
				string wordShaded = name.Length > 0 ?  name + "shdng" + raw : "shading";

                float percent;
				string percentStr;
				switch (pattern)
				{
					case RtfPatternTypeEnum.Solid:
						writer.WriteNumber(wordShaded, 10000);
						break;
					case RtfPatternTypeEnum.Percent5:
					case RtfPatternTypeEnum.Percent10:
					case RtfPatternTypeEnum.Percent20:
					case RtfPatternTypeEnum.Percent25:
					case RtfPatternTypeEnum.Percent30:
					case RtfPatternTypeEnum.Percent40:
					case RtfPatternTypeEnum.Percent50:
					case RtfPatternTypeEnum.Percent60:
					case RtfPatternTypeEnum.Percent70:
					case RtfPatternTypeEnum.Percent75:
					case RtfPatternTypeEnum.Percent80:
					case RtfPatternTypeEnum.Percent90:
					case RtfPatternTypeEnum.Percent2_5:
					case RtfPatternTypeEnum.Percent7_5:
					case RtfPatternTypeEnum.Percent12_5:
					case RtfPatternTypeEnum.Percent15:
					case RtfPatternTypeEnum.Percent17_5:
					case RtfPatternTypeEnum.Percent22_5:
					case RtfPatternTypeEnum.Percent27_5:
					case RtfPatternTypeEnum.Percent32_5:
					case RtfPatternTypeEnum.Percent35:
					case RtfPatternTypeEnum.Percent37_5:
					case RtfPatternTypeEnum.Percent42_5:
					case RtfPatternTypeEnum.Percent45:
					case RtfPatternTypeEnum.Percent47_5:
					case RtfPatternTypeEnum.Percent52_5:
					case RtfPatternTypeEnum.Percent55:
					case RtfPatternTypeEnum.Percent57_5:
					case RtfPatternTypeEnum.Percent62_5:
					case RtfPatternTypeEnum.Percent65:
					case RtfPatternTypeEnum.Percent67_5:
					case RtfPatternTypeEnum.Percent72_5:
					case RtfPatternTypeEnum.Percent77_5:
					case RtfPatternTypeEnum.Percent82_5:
					case RtfPatternTypeEnum.Percent85:
					case RtfPatternTypeEnum.Percent87_5:
					case RtfPatternTypeEnum.Percent92_5:
					case RtfPatternTypeEnum.Percent95:
					case RtfPatternTypeEnum.Percent97_5:
						// Drops the 7-letter "Percent" prefix and turns '_' into '.'. Example:
						// Percent12_5 becomes "12.5", parsed as 12.5 and written as 1250. The
						// invariant culture keeps '.' as the decimal point in any locale.
						percentStr = pattern.ToString().Substring(7).Replace('_', '.');
                        percent = Convert.ToSingle(percentStr, System.Globalization.CultureInfo.InvariantCulture);
                        writer.WriteNumber(wordShaded, (int)Math.Round(percent * 100));
						break;
					case RtfPatternTypeEnum.DarkHorizontal:
                        writer.WriteName(name + "bgdkhoriz" + raw);
						break;
					case RtfPatternTypeEnum.DarkVertical:
                        writer.WriteName(name + "bgdkvert" + raw);
						break;
					case RtfPatternTypeEnum.DarkForwardDiagonal:
                        writer.WriteName(name + "bgdkfdiag" + raw);
						break;
					case RtfPatternTypeEnum.DarkBackwardDiagonal:
                        writer.WriteName(name + "bgdkbdiag" + raw);
						break;
					case RtfPatternTypeEnum.DarkCross:
                        writer.WriteName(name + "bgdkcross" + raw);
						break;
					case RtfPatternTypeEnum.DarkDiagonalCross:
                        writer.WriteName(name + "bgdkdcross" + raw);
						break;
					case RtfPatternTypeEnum.Horizontal:
                        writer.WriteName(name + "bghoriz" + raw);
						break;
					case RtfPatternTypeEnum.Vertical:
                        writer.WriteName(name + "bgvert" + raw);
						break;
					case RtfPatternTypeEnum.ForwardDiagonal:
                        writer.WriteName(name + "bgfdiag" + raw);
						break;
					case RtfPatternTypeEnum.BackwardDiagonal:
                        writer.WriteName(name + "bgbdiag" + raw);
						break;
					case RtfPatternTypeEnum.Cross:
                        writer.WriteName(name + "bgcross" + raw);
						break;
					case RtfPatternTypeEnum.DiagonalCross:
                        writer.WriteName(name + "bgdcross" + raw);
						break;
				}
			}
		}

		#endregion

		#endregion

		#region ** overrided methods

		internal override void Read(RtfReader reader)
		{

		}

		/// <summary>
		/// With an empty name, the pattern goes out as "shading" and the fills as bare cfpat and
		/// cbpat.
		/// </summary>
		internal override void Write(RtfWriter writer)
		{
			this.WriteBorder(writer, "brdrt");
			this.WriteBorder(writer, "brdrl");
			this.WriteBorder(writer, "brdrb");
			this.WriteBorder(writer, "brdrr");
			this.WritePattern(writer, string.Empty);
			this.WriteFilling(writer, string.Empty);
		}

		internal override void Read(System.Xml.XmlReader reader)
		{
		}

		internal override void Write(System.Xml.XmlWriter writer)
		{
		}

		/// <summary>
		/// After Reset, WriteBorder emits no border words, since all widths are 0. HasFilling is
		/// false, and WritePattern and WriteFilling write nothing until values are set.
		/// </summary>
		internal override void Reset()
		{
			base.Reset();
			this._topBorderWidth = 0;
			this._leftBorderWidth = 0;
			this._rightBorderWidth = 0;
			this._bottomBorderWidth = 0;
			this._topBorderColor = Color.Black;
			this._leftBorderColor = Color.Black;
			this._rightBorderColor = Color.Black;
			this._bottomBorderColor = Color.Black;
			this._topBorderStyle = RtfBorderStyleEnum.Single;
			this._leftBorderStyle = RtfBorderStyleEnum.Single;
			this._rightBorderStyle = RtfBorderStyleEnum.Single;
			this._bottomBorderStyle = RtfBorderStyleEnum.Single;
			this._pattern = RtfPatternTypeEnum.Automatic;
			this._foreFilling = Color.Transparent;
			this._backFilling = Color.Transparent;
		}

		#endregion

		#region ** newly added methods

		/// <summary>
		/// Looks up all four border colors even for sides with zero width. The fills are looked up
		/// only when they are not Transparent, before the base class runs its own step.
		/// </summary>
		internal override void BeforeWrite(C1RtfDocument document)
		{
			document.GetColorIndex(this._topBorderColor);
			document.GetColorIndex(this._leftBorderColor);
			document.GetColorIndex(this._bottomBorderColor);
			document.GetColorIndex(this._rightBorderColor);
			if (this._foreFilling != Color.Transparent)
			{
				document.GetColorIndex(this._foreFilling);
			}
			if (this._backFilling != Color.Transparent)
			{
				document.GetColorIndex(this._backFilling);
			}
			base.BeforeWrite(document);
		}

		#region ** helper functions

		private void RtfReadBorder(RtfReader reader, out Color clr, out float width, out RtfBorderStyleEnum style)
		{
			width = 0f;
			clr = Color.Black;
			style = RtfBorderStyleEnum.Single;
		}

		#endregion

		#endregion
	}
}
