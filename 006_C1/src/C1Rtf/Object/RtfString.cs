/*
 * Models one run of text and its character formatting in an RTF document tree, and moves it
 * between RTF control words, an RtfWriter and an XML run element. Read first calls Reset, then
 * seeds the run from the document's CurrentFont and CurrentCulture. It then takes elements from
 * the RtfReader through ReadAttribute until text, a structural word or the end of its group closes
 * the run. SetReadFont pushes the resulting font back into the document so later runs inherit it.
 * BeforeWrite should run before Write, so the document has seen this run's font and colours when
 * Write asks for table indices.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Globalization;

namespace C1.C1Rtf.Object
{
	internal class RtfString : RtfObject, IParagraphContent, IContent
	{
		public RtfString( string text )
			: this( null, text, null, RtfUnderlineEnum.None )
		{}
		public RtfString( string text, Font font )
			:this( null, text, font, RtfUnderlineEnum.None )
		{}
		public RtfString( string text, Font font, RtfUnderlineEnum underline )
			: this( null, text, font, underline )
		{}
		internal RtfString( RtfObject owner )
			: this( owner, "", null, RtfUnderlineEnum.None )
		{}

		/// <summary>
		/// When no font is given, an owned string inherits the document's current font. An
		/// underlined font with no explicit underline style becomes Single, so a font whose
		/// Underline is true gives Single here.
		/// </summary>
		private RtfString( RtfObject owner, string text, Font font, RtfUnderlineEnum underline )
			: base( owner )
		{
			_text = text;
			_font = font ?? ( owner != null ? owner.Document.CurrentFont : null );
			_underline = underline;
			if ( _font != null && _underline == RtfUnderlineEnum.None && _font.Underline )
				_underline = RtfUnderlineEnum.Single;
		}

		public string Text
		{
			get { return _text ?? ""; }
			set { _text = value; }
		}

		public Font Font
		{
			// A null _font is resolved on each get: a paragraph owner supplies its font, and any
			// other owner defers to the document's current font.
			get { return _font == null ? ( Owner is RtfParagraph ? ( (RtfParagraph)Owner ).Font : Document.CurrentFont ) : _font; }
			set { _font = value; }
		}
		public System.Globalization.CultureInfo Culture
		{
			// With no culture of its own, the run follows the document's current culture at the
			// time of the call.
			get { return _culture == null ? Document.CurrentCulture : _culture; }
			set { _culture = value; }
		}
		public RtfUnderlineEnum Underline
		{
			get { return _underline; }
			set { _underline = value; }
		}
		public bool IsOutline
		{
			get { return _outline; }
			set { _outline = value; }
		}
		/// <summary>
		/// Hidden shares the _underline field with the underline styles. Setting this to false
		/// gives None, not the style that was there before.
		/// </summary>
		public bool IsInvisible
		{
			get { return _underline == RtfUnderlineEnum.Hidden; }
			set
			{
				if ( value )
					_underline = RtfUnderlineEnum.Hidden;
				else
					_underline = RtfUnderlineEnum.None;
			}
		}
		public float Expand
		{
			get { return _expand; }
			set { _expand = value; }
		}
		public bool Superscript
		{
			get { return _superscript; }
			set { _superscript = value; }
		}
		public bool Subscript
		{
			get { return _subscript; }
			set { _subscript = value; }
		}
		public Color ForeColor
		{
			get { return _foreColor; }
			set { _foreColor = value; }
		}
		public Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}
		public float BorderWidth
		{
			get { return _borderWidth; }
			set { _borderWidth = value; }
		}
		public Color BorderColor
		{
			get { return _borderColor; }
			set { _borderColor = value; }
		}
		public RtfBorderStyleEnum BorderStyle
		{
			get { return _borderStyle; }
			set { _borderStyle = value; }
		}
		/// <summary>
		/// Compares the stored fields rather than the inherited getters, so a run with a null _font
		/// differs from one whose font is set explicitly, even when both would render alike.
		/// Culture and text are not compared, apart from the right-to-left rule at the end.
		/// </summary>
		public bool IsEqualAttributes( RtfString other )
		{
			if ( _font != other._font )
				return false;
			if ( _underline != other._underline )
				return false;
			if ( _foreColor != other._foreColor )
				return false;
			if ( _backColor != other._backColor )
				return false;
			if ( _superscript != other._superscript )
				return false;
			if ( _subscript != other._subscript )
				return false;
			if ( _outline != other._outline )
				return false;
			if ( _expand != other._expand )
				return false;
			if ( _borderWidth != other._borderWidth )
				return false;
			if ( _borderColor != other._borderColor )
				return false;
			if ( _borderStyle != other._borderStyle )
				return false;
			// A right-to-left run matches only another run for which both IsRightToLeft and
			// IsPunctuation report true, and the rule is checked from each side.
			bool isRtl0 = IsRightToLeft( _text ), is_p0 = IsPunctuation( _text );
			bool isRtl1 = IsRightToLeft( other._text ), is_p1 = IsPunctuation( other._text );
			if ( isRtl0 && ( isRtl1 == false || is_p1 == false ) )
				return false;
			if ( isRtl1 && ( isRtl0 == false || is_p0 == false ) )
				return false;
			return true;
		}
		internal void SetHtmlText( string html )
		{
		}
		/// <summary>
		/// Commits the formatting collected during Read as a Font. An explicit \f number replaces
		/// the inherited font. A new Font is built when the read size or style differs, so size 12
		/// and Bold over a regular 10-point font give new Font(name, 12, Bold). The document and
		/// its saved attributes change only when the result differs from the current font.
		/// </summary>
		internal void SetReadFont( RtfReader reader, Font font, int depth )
		{
			if ( _fontNumber != -1 )
			{
				font = (Font)reader.Document.MainSection.Fonts.GetFontByNumber( _fontNumber );
			}

			if ( _fontSize > 0 )
			{
				if ( font.Size != _fontSize || font.Style != _fontStyle )
				{
					font = new Font( font.Name, (float)_fontSize, _fontStyle );
				}
			}

			if ( font != reader.Document.CurrentFont )
			{
				reader.Document.SetFont( font );
				reader.SaveAttributes( depth );
				_font = font;
			}
		}
		/// <summary>
		/// Applies one character control word to this run. It returns true when the word was
		/// consumed, and false so the caller can hand the element to RtfFormat.
		/// </summary>
		internal bool ReadAttribute( RtfReader reader )
		{
			if ( reader.Element is RtfNumberElement )
			{
				RtfNumberElement elem = (RtfNumberElement)reader.Element;

				switch ( reader.Name )
				{
					case "f":
						_fontNumber = elem.Number;
						break;
					case "fs":
						// \fs counts half-points, so \fs24 gives 12.
						_fontSize = (float)elem.Number / 2.0f;
						break;
					case "b":
						// A parameter of 0 turns the style off and any other value turns it on, so
						// \b0 clears bold and \b1 sets it.
						if ( elem.Number == 0 )
							_fontStyle &= ~FontStyle.Bold;
						else
							_fontStyle |= FontStyle.Bold;
						break;
					case "i":
						if ( elem.Number == 0 )
							_fontStyle &= ~FontStyle.Italic;
						else
							_fontStyle |= FontStyle.Italic;
						break;
					case "strike":
						if ( elem.Number == 0 )
							_fontStyle &= ~FontStyle.Strikeout;
						else
							_fontStyle |= FontStyle.Strikeout;
						break;
					case "up":
						_superscript = ( elem.Number == 0 ) ? false : true;
						break;
					case "dn":
						_subscript = ( elem.Number == 0 ) ? false : true;
						break;
					case "lang":
						CultureInfo culture = C1RtfDocument.GetCultureInfo( elem.Number );
						// The language is stored on the run and on the document at once, and the
						// attributes are saved, so later runs start from this culture.
						reader.Document.CurrentCulture = _culture = culture;
						reader.SaveAttributes();
						break;
					case "langfe":
						break;
					case "langnp":
						break;
					case "langfenp":
						break;
					case "cf":
						// Colour indices in the file are 1-based and 0 is skipped, so \cf3 reads
						// entry 2 of the document's colour list. Write adds the 1 back.
						if ( elem.Number > 0 )
							ForeColor = Document.GetColorByIndex( elem.Number - 1 );
						break;
					case "highlight":
						if ( elem.Number > 0 )
							BackColor = Document.GetColorByIndex( elem.Number - 1 );
						break;
					case "expnd":
						break;
					case "expndtw":
						// \expndtw is divided by 20, so \expndtw40 gives an expansion of 2.
						_expand = (float)( elem.Number ) / 20.0f;
						break;
					case "insrsid":
						break;
					default:
						return false;
				}

				return true;
			}
			else if ( reader.Element is RtfNameElement )
			{
				switch ( reader.Name )
				{
					case "b":
						// A bare control word without a number always switches the style on.
						_fontStyle |= FontStyle.Bold;
						return true;
					case "i":
						_fontStyle |= FontStyle.Italic;
						return true;
					case "strike":
						_fontStyle |= FontStyle.Strikeout;
						return true;
					case "ul":
						_underline = RtfUnderlineEnum.Single;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "ulw":
						_underline = RtfUnderlineEnum.ByWord;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "v":
						// Hidden text is kept as an underline kind and also sets the Underline
						// style flag, as every underline variant here does.
						_underline = RtfUnderlineEnum.Hidden;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "ulth":
						_underline = RtfUnderlineEnum.Thick;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "uld":
						_underline = RtfUnderlineEnum.Dotted;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "ulthd":
						_underline = RtfUnderlineEnum.DottedHeavy;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "uldb":
						_underline = RtfUnderlineEnum.Double;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "uldash":
						_underline = RtfUnderlineEnum.Dash;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "ulthdash":
						_underline = RtfUnderlineEnum.DashedHeavy;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "ulldash":
						_underline = RtfUnderlineEnum.DashLong;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "ulthldash":
						_underline = RtfUnderlineEnum.DashLongHeavy;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "uldashd":
						_underline = RtfUnderlineEnum.DotDash;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "ulthdashd":
						_underline = RtfUnderlineEnum.DotDashHeavy;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "uldashdd":
						_underline = RtfUnderlineEnum.DotDotDash;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "ulthdashdd":
						_underline = RtfUnderlineEnum.DotDotDashHeavy;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "ulwave":
						_underline = RtfUnderlineEnum.Wave;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "ulhwave":
						_underline = RtfUnderlineEnum.WavyHeavy;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "ululdbwave":
						_underline = RtfUnderlineEnum.WavyDouble;
						_fontStyle |= FontStyle.Underline;
						return true;
					case "ulnone":
						_underline = RtfUnderlineEnum.None;
						_fontStyle &= ~FontStyle.Underline;
						return true;
					case "outl":
						_outline = true;
						return true;
					case "super":
						_superscript = true;
						return true;
					case "sub":
						_subscript = true;
						return true;
					case "cgrid":
						return true;
					case "hich":
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Consumes reader elements until the run's text is read, a structural word appears, or a
		/// group closes below the starting depth.
		/// </summary>
		internal override void Read( RtfReader reader )
		{
			int depth = reader.Depth;
			// Reset clears any earlier formatting before the inherited values are copied in.
			// _fontNumber = -1 then keeps the inherited font unless a \f word arrives.
			Reset();
			_culture = Document.CurrentCulture;
			_font = Font;
			_fontStyle = _font.Style;
			_fontSize = _font.Size;
			_fontNumber = -1;
			try
			{
				do
				{
					switch ( reader.ElementType )
					{
						case RtfElementType.TextAttribute:
							// Text ends the run. A semicolon right after it was split off as its
							// own element and is appended back; any other element is pushed back
							// with Repeat for the owner to read.
							_text = reader.Value;
							if ( _text.Length > 0 )
							{
								if ( reader.Read() )
								{
									if ( reader.ElementType == RtfElementType.Semicolon )
										_text += ';';
									else
										reader.Repeat();
								}
								return;
							}
							break;
						case RtfElementType.NameAttribute:
							switch ( reader.Name )
							{
								// \chbrdr is followed by a border-style word, which is read at
								// once and mapped to the style.
								case "chbrdr":
									C1RtfDocument.RtfTest( reader.Read() );
									_borderStyle = C1RtfDocument.GetBorderStyle( reader.Name );
									break;
								case "bkmkstart":
								case "bkmkend":
								case "cell":
								case "page":
								case "field":
								case "pict":
								case "shppict":
								case "column":
								case "line":
								// Paragraph, cell, page, field, picture, bookmark, column and line
								// words belong to the owner, so they are pushed back and the run
								// ends without text.
								case "par":
									reader.Repeat();
									return;
								default:
									if ( ReadAttribute( reader ) == false )
										RtfInnerDocument.RtfFormat( reader );
									break;
							}
							break;
						case RtfElementType.NumberAttribute:
							RtfNumberElement numElement = (RtfNumberElement)reader.Element;
							switch ( reader.Name )
							{
								case "brdrw":
									// Border width is divided by 20, so \brdrw30 gives 1.5.
									_borderWidth = ( numElement.Number / 20.0f );
									break;
								case "brdrcf":
									_borderColor = Document.GetColorByIndex( numElement.Number - 1 );
									break;
								default:
									if ( ReadAttribute( reader ) == false )
										RtfInnerDocument.RtfFormat( reader );
									break;
							}
							break;
						case RtfElementType.NewLine:
						case RtfElementType.Semicolon:
							RtfInnerDocument.RtfFormat( reader );
							break;
						case RtfElementType.OrdinaryGroup:
						case RtfElementType.SpecificGroup:
							RtfGroupElement groupElement = (RtfGroupElement)reader.Element;
							// A closed group below the starting depth means the run's own group
							// has ended.
							if ( depth > reader.Depth && groupElement.Closed )
								return;
							// Before a nested group opens, the formatting gathered so far is
							// committed at the enclosing depth, so the group's changes start from
							// it.
							if (groupElement.Closed == false)
								SetReadFont( reader, _font, reader.Depth-1 );
							C1RtfDocument.RtfTest( depth <= reader.Depth );
							break;
						default:
							RtfInnerDocument.RtfFormat( reader );
							break;
					}
				}
				while ( reader.Read() );
			}
			finally
			{
				// Runs on every exit, including the early returns, so the document's current font
				// always reflects what this run read.
				SetReadFont( reader, _font, reader.Depth );
			}
		}
		/// <summary>
		/// Writes the run as one braced group: formatting words first, then the text, or \par when
		/// the text is empty.
		/// </summary>
		internal override void Write( RtfWriter writer )
		{
			RtfParagraph parent = ParagraphOwner;
			writer.WriteStartGroup();
			WriteFont( writer );
			if ( _outline )
				writer.WriteName( "outl" );
			if ( IsRightToLeft( _text ) )
				writer.WriteName( "rtlch" );
			if ( _superscript )
				writer.WriteName( "super" );
			if ( _subscript )
				writer.WriteName( "sub" );
			// Default, empty and transparent foreground colours write no \cf. Transparent instead
			// writes \v.
			if ( _foreColor != Color.Transparent && _foreColor != Color.Empty &&
				_foreColor != Document.DefaultForeColor )
				writer.WriteNumber( "cf", 1 + Document.GetColorIndex( _foreColor ) );
			else if ( _foreColor == Color.Transparent )
				writer.WriteName( "v" );
			// The highlight is written only when there is no parent paragraph or when the run's
			// background differs from the paragraph's fill.
			if ( parent == null || ( parent.BackFilling != _backColor ) )
			{
				if ( _backColor != Color.Transparent && _backColor != Color.Empty &&
					_backColor != Document.DefaultBackColor )
					writer.WriteNumber( "highlight", 1 + Document.GetColorIndex( _backColor ) );
			}
			if ( _expand != 0 )
			{
				// The value is four times the expansion, clamped to the range -7 to 56. An
				// expansion of 2 writes 8, and 20 writes 56.
				writer.WriteNumber( "expnd", Math.Max( Math.Min( (int)( 4 * _expand ), 56 ), -7 ) );
				writer.WriteNumber( "expndtw", _expand );
			}
			WriteLanguage( writer );
			if ( _borderWidth > 0 )
			{
				writer.WriteName( "chbrdr" );
				writer.WriteName( C1RtfDocument.GetBorderStyleText( _borderStyle ) );
				writer.WriteNumber( "brdrw", _borderWidth );
				// Black is the default that Reset gives, so \brdrcf is left out for it.
				if ( _borderColor != Color.Black )
					writer.WriteNumber( "brdrcf", 1 + Document.GetColorIndex( _borderColor ) );
			}
			if ( Text.Length > 0 )
				writer.WriteText( _text );
			else
				writer.WriteName( "par" );
			writer.WriteEndGroup();
		}
		/// <summary>
		/// Bold, italic and strikeout come from the effective Font, not from the style flags
		/// gathered while reading. The underline kind comes from _underline, and None writes
		/// nothing.
		/// </summary>
		internal void WriteFont( RtfWriter writer )
		{
			Font font = Font;
			if ( font.Bold )
				writer.WriteName( "b" );
			if ( font.Italic )
				writer.WriteName( "i" );
			if ( font.Strikeout )
				writer.WriteName( "strike" );

			switch ( _underline )
			{
				case RtfUnderlineEnum.Single:
					writer.WriteName( "ul" );
					break;
				case RtfUnderlineEnum.ByWord:
					writer.WriteName( "ulw" );
					break;
				case RtfUnderlineEnum.Hidden:
					writer.WriteName( "v" );
					break;
				case RtfUnderlineEnum.Thick:
					writer.WriteName( "ulth" );
					break;
				case RtfUnderlineEnum.Dotted:
					writer.WriteName( "uld" );
					break;
				case RtfUnderlineEnum.DottedHeavy:
					writer.WriteName( "ulthd" );
					break;
				case RtfUnderlineEnum.Double:
					writer.WriteName( "uldb" );
					break;
				case RtfUnderlineEnum.Dash:
					writer.WriteName( "uldash" );
					break;
				case RtfUnderlineEnum.DashedHeavy:
					writer.WriteName( "ulthdash" );
					break;
				case RtfUnderlineEnum.DashLong:
					writer.WriteName( "ulldash" );
					break;
				case RtfUnderlineEnum.DashLongHeavy:
					writer.WriteName( "ulthldash" );
					break;
				case RtfUnderlineEnum.DotDash:
					writer.WriteName( "uldashd" );
					break;
				case RtfUnderlineEnum.DotDashHeavy:
					writer.WriteName( "ulthdashd" );
					break;
				case RtfUnderlineEnum.DotDotDash:
					writer.WriteName( "uldashdd" );
					break;
				case RtfUnderlineEnum.DotDotDashHeavy:
					writer.WriteName( "ulthdashdd" );
					break;
				case RtfUnderlineEnum.Wave:
					writer.WriteName( "ulwave" );
					break;
				case RtfUnderlineEnum.WavyHeavy:
					writer.WriteName( "ulhwave" );
					break;
				case RtfUnderlineEnum.WavyDouble:
					writer.WriteName( "ululdbwave" );
					break;
			}
			writer.WriteNumber( "f", Document.MainSection.Fonts.GetNumberByFont( font ) );
			// Size is written in half-points and truncated, so 10.5 writes 21 and 10.3 writes 20.
			writer.WriteNumber( "fs", (int)( font.Size * 2.0f ) );
		}
		internal void WriteLanguage( RtfWriter writer )
		{
			// The same culture identifier is written for both language words.
			writer.WriteNumber( "lang", Culture.TextInfo.LCID );
			writer.WriteNumber( "langfe", Culture.TextInfo.LCID );
		}
		internal override void Read( XmlReader reader )
		{
		}
		internal override void Write( XmlWriter writer )
		{
			const string url = "http://schemas.microsoft.com/office/word/2003/wordml";
			writer.WriteStartElement( "w", "r", url );
			// The property element is built for an array holding just this run.
			XmlProperty( writer, Document, new RtfString[] { this } );
			writer.WriteStartElement( "w", "t", url);
			writer.WriteString( Text );
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes one run-property element shared by all strings in strs. Each property is written
		/// only when every string agrees on it. strs must hold at least one string, since the first
		/// one is the reference.
		/// </summary>
		internal static void XmlProperty( XmlWriter writer, C1RtfDocument doc, RtfString[] strs )
		{
			const string url = "http://schemas.microsoft.com/office/word/2003/wordml";
			writer.WriteStartElement( "w", "rPr", url );

			Font font = strs[0].Font;
			foreach ( RtfString str in strs )
			{
				if ( str.Font.Name.Equals( font.Name ) == false )
				{
					font = null;
					break;
				}
			}
			// The size element below also depends on this check, and it uses the first string's
			// size even when later strings with the same font name differ in size.
			if ( font != null )
			{
				writer.WriteStartElement( "w", "rFonts", url );
				writer.WriteAttributeString( "w", "ascii", url, font.Name );
				writer.WriteAttributeString( "w", "h-ansi", url, font.Name );
				writer.WriteEndElement();

				const string urlWxHint = "http://schemas.microsoft.com/office/word/2003/auxHint";
				writer.WriteStartElement( "wx", "font", urlWxHint );
				writer.WriteAttributeString( "wx", "val", urlWxHint, font.Name );
				writer.WriteEndElement();
			}

			{
				bool value = true;
				foreach ( RtfString str in strs )
				{
					if ( str.Font.Bold == false )
					{
						value = false;
						break;
					}
				}
				if ( value == true )
				{
					writer.WriteStartElement( "w", "b", url );
					writer.WriteEndElement();
				}
			}
			{
				bool value = true;
				foreach ( RtfString str in strs )
				{
					if ( str.Font.Italic == false )
					{
						value = false;
						break;
					}
				}

				if ( value == true )
				{
					writer.WriteStartElement( "w", "i", url );
					writer.WriteEndElement();
				}
			}
			{
				bool value = true;
				foreach ( RtfString str in strs )
				{
					if ( str.Font.Strikeout == false )
					{
						value = false;
						break;
					}
				}
				if ( value == true )
				{
					writer.WriteStartElement( "w", "strike", url );
					writer.WriteEndElement();
				}
			}
			{
				RtfUnderlineEnum underline = strs[0].Underline;
				foreach ( RtfString str in strs )
				{
					// An underline counts only when the font itself is underlined and all strings
					// share the same kind. Only Single, ByWord, Hidden, Dotted and Double produce
					// an element.
					if ( ( str.Font.Underline == false ) ||
						( str.Underline != underline ) )
					{
						underline = RtfUnderlineEnum.None;
						break;
					}
				}
				switch ( underline )
				{
					case RtfUnderlineEnum.Single:
						writer.WriteStartElement( "w", "single", url );
						writer.WriteEndElement();
						break;
					case RtfUnderlineEnum.ByWord:
						writer.WriteStartElement( "w", "byword", url );
						writer.WriteEndElement();
						break;
					case RtfUnderlineEnum.Hidden:
						writer.WriteStartElement( "w", "hidden", url );
						writer.WriteEndElement();
						break;
					case RtfUnderlineEnum.Dotted:
						writer.WriteStartElement( "w", "dotted", url );
						writer.WriteEndElement();
						break;
					case RtfUnderlineEnum.Double:
						writer.WriteStartElement( "w", "double", url );
						writer.WriteEndElement();
						break;
				}
			}
			{
				Color foreColor = strs[0].ForeColor;
				foreach ( RtfString str in strs )
				{
					// A shared colour equal to the document default writes nothing.
					if ( foreColor != str.ForeColor || foreColor == doc.DefaultForeColor )
					{
						foreColor = Color.Empty;
						break;
					}
				}
				if ( foreColor != Color.Empty )
				{
					string color;
					if ( foreColor.IsNamedColor )
						color = foreColor.ToArgb().ToString( "X8" ).Substring( 2, 6 );
					else
					{
						int value = foreColor.ToArgb();
						color = value.ToString( "X8" ).Substring( 2, 6 );
					}
					writer.WriteStartElement( "w", "color", url );
					writer.WriteAttributeString( "w", "val", url, color );
					writer.WriteEndElement();
				}
			}
			{
				Color backColor = strs[0].BackColor;
				foreach ( RtfString str in strs )
				{
					if ( backColor != str.BackColor || backColor == doc.DefaultBackColor )
					{
						backColor = Color.Empty;
						break;
					}
				}
				if ( backColor != Color.Empty )
				{
					string color;
					if ( backColor.IsNamedColor )
						color = backColor.Name.ToLower();
					else
					{
						int value = backColor.ToArgb();
						color = value.ToString( "X8" ).Substring( 2, 6 );
					}
					writer.WriteStartElement( "w", "highlight", url );
					writer.WriteAttributeString( "w", "val", url, color );
					writer.WriteEndElement();
				}
			}
			if ( font != null )
			{
				string size = ( (int)( font.Size * 2.0f ) ).ToString();
				writer.WriteStartElement( "w", "sz", url );
				writer.WriteAttributeString( "w", "val", url, size );
				writer.WriteEndElement();
				writer.WriteStartElement( "w", "sz-cs", url );
				writer.WriteAttributeString( "w", "val", url, size );
				writer.WriteEndElement();
			}
			{
				CultureInfo culture = strs[0].Culture;
				foreach ( RtfString str in strs )
				{
					if ( culture != str.Culture )
					{
						culture = null;
						break;
					}
				}
				if ( culture != null )
				{
					writer.WriteStartElement( "w", "lang", url );
					// The culture name is written in upper case, so "en-US" becomes "EN-US".
					writer.WriteAttributeString( "w", "val", url, culture.Name.ToUpper() );
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Restores the run's defaults: black text, a transparent background, no border width and a
		/// 12-point read size.
		/// </summary>
		internal override void Reset()
		{
			base.Reset();
			_borderStyle = RtfBorderStyleEnum.Single;
			_underline = RtfUnderlineEnum.None;
			_fontStyle = FontStyle.Regular;
			_backColor = Color.Transparent;
			_borderColor = Color.Black;
			_foreColor = Color.Black;
			_borderWidth = 0;
			_fontNumber = -1;
			_fontSize = 12.0f;
		}
		internal override void BeforeWrite( C1RtfDocument document )
		{
			// The colour lookups here discard their results. Write later asks for indices of the
			// same colours through GetColorIndex.
			if ( _font != null )
				document.SetFont( _font );
			if ( _foreColor != Color.Transparent )
				document.GetColorIndex( _foreColor );
			if ( _backColor != Color.Transparent )
				document.GetColorIndex( _backColor );
			document.GetColorIndex( _borderColor );
		}
		#region static
		/// <summary>
		/// Reports whether any character is above 255.
		/// </summary>
		public static bool IsUnicode( string text )
		{
			for ( int i = 0; i < text.Length; i++ )
				if ( text[i] > 255 )
					return true;
			return false;
		}
		/// <summary>
		/// Reports true at the first character inside any of the three numeric ranges.
		/// </summary>
		public static bool IsCJK( string text )
		{
			for ( int i = 0; i < text.Length; i++ )
			{
				char ch = text[i];
				if ( ch >= 11904 && ch <= 40959 )
					return true;
				else if ( ch >= 63744 && ch <= 64255 )
					return true;
				else if ( ch >= 65072 && ch <= 65103 )
					return true;
			}
			return false;
		}
		/// <summary>
		/// Two characters from the same range group make it true, as long as only characters from
		/// either group come between them. Any other character resets both counts, so "x y" (two
		/// group characters split by a space) is false, while two adjacent ones are true.
		/// </summary>
		public static bool IsRightToLeft( string text )
		{
			if ( text == null || text.Length == 0 )
				return false;

			int count0 = 0, count1 = 0;
			foreach ( char ch in text )
			{
				if ( ch >= 0x0590 && ch <= 0x05ff )
				{
					if ( ++count1 <= 1 )
						continue;
					return true;
				}
				else if ( ( ch >= 0x0600 && ch <= 0x06ff ) ||
					( ch >= 0xfb50 && ch <= 0xfdff ) ||
					( ch >= 0xfe70 && ch <= 0xfefe ) )
				{
					if ( ++count0 <= 1 )
						continue;
					return true;
				}
				else count0 = count1 = 0;
			}
			return false;
		}
		public static bool IsPunctuation( string text )
		{
			for ( int i = 0; i < text.Length; i++ )
			{
				if ( Char.IsPunctuation( text, i ) == false && Char.IsWhiteSpace(text,i) == false )
					return false;
			}
			return false;
		}
		/// <summary>
		/// Returns the raw field, so unlike Text it can give null.
		/// </summary>
		public static implicit operator string( RtfString str )
		{
			return str._text ;
		}
		#endregion
		#region field
		private string				_text;
		private Font				_font;
		private CultureInfo			_culture;
		private bool				_outline;
		private bool				_subscript;
		private bool				_superscript;
		/// <summary>
		/// Stores the underline kind and also the hidden flag that IsInvisible reads.
		/// </summary>
		private RtfUnderlineEnum	_underline;
		private float				_expand;
		private Color				_foreColor;
		private Color				_backColor;
		private float				_borderWidth;
		private Color				_borderColor;

		/// <summary>
		/// Read-time state for SetReadFont: a font table number, with -1 for none, plus the size
		/// and style collected from control words.
		/// </summary>
		private int					_fontNumber;
		private float				_fontSize;
		private FontStyle			_fontStyle;
		private RtfBorderStyleEnum	_borderStyle;
		#endregion
	}
}
