/*
 * Tokenizes an RTF stream into element objects: control words with or without a numeric parameter,
 * runs of text, group openings and closings, semicolons and line breaks. ReadElement scans one
 * token, rewinds the stream to where the next token starts and pushes the element on the inherited
 * stack, which holds the open groups plus the latest leaf. Read wraps ReadElement and skips line
 * breaks; Repeat makes the next read return the current element again, and SetPosition seeks and
 * reads afresh. A table keyed by nesting depth stores culture and font, so popping a closed group
 * lets LoadAttributes restore the formatting outside it.
 */
using System;
using System.Text;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Diagnostics;

namespace C1.C1Rtf
{
	/// <summary>
	/// Rtf 的读取器
	/// </summary>
	internal class RtfReader : RtfElementFormater
	{
		/// <summary>
		/// Set by Repeat; the next ReadElement returns the current element without reading and
		/// clears it.
		/// </summary>
		private bool _repeat;
		/// <summary>
		/// Maps nesting depth to a two-slot array, culture in slot 0 and font in slot 1; lookups
		/// walk down to the nearest lower depth that has an entry.
		/// </summary>
		private Hashtable _dic;
		private System.IO.BinaryReader _br;

		public RtfReader(C1RtfDocument document, System.IO.Stream stream)
			: base(document)
		{
			// ASCII is single-byte, so each ReadChar moves the position by one, which the one-step
			// rewinds in this class rely on.
			_br = new System.IO.BinaryReader(stream, System.Text.Encoding.ASCII);
			_dic = new Hashtable();
			// Stores the starting culture and font at the initial depth, giving later lookups an
			// entry to fall back to.
			SaveAttributes();
		}

		public override void Dispose()
		{
			if (_br != null)
			{
				_br.Close();
				_br = null;
			}
		}

		/// <summary>
		/// True for a non-empty text run and for character-formatting control words such as b, i,
		/// ul or fs, with or without a parameter; other control words and element types give false.
		/// </summary>
		public bool IsTextContent
		{
			get
			{
				switch (ElementType)
				{
					case RtfElementType.TextAttribute:
						if (Value != "")
							return true;
						break;
					case RtfElementType.NameAttribute:
                        switch (Name)
                        {
                            case "b":
                            case "i":
                            case "strike":
                            case "ul":
                            case "ulw":
                            case "v":
                            case "uld":
                            case "uldb":
                            case "ulnone":
                            case "outl":
							case "chbrdr":
                            case "super":
                            case "sub":
								return true;
                        }
						break;
					case RtfElementType.NumberAttribute:
                        switch (Name)
                        {
                            case "b":
                            case "i":
                            case "strike":
                            case "f":
                            case "fs":
							case "up":
							case "dn":
							case "lang":
							case "cf":
							case "highlight":
							case "expnd":
							case "expndtw":
							case "chbrdr":
							return true;
                        }
						break;
				}
				return false;
			}
		}
		public bool IsSpace
		{
			get
			{
				// A space that ends a control word and has no text after it is read as an empty
				// text element: "\b \i" yields b, an empty text, then i.
				if (ElementType == RtfElementType.TextAttribute && Value == "")
					return true;
				if (ElementType == RtfElementType.NewLine)
					return true;
				return false;
			}
		}
		public bool IsGroupOrSpace
		{
			get
			{
				if (ElementType == RtfElementType.OrdinaryGroup || ElementType == RtfElementType.SpecificGroup)
					return true;
				return IsSpace;
			}
		}
		public bool IsClosedGroup
		{
			get
			{
				if (ElementType == RtfElementType.OrdinaryGroup || ElementType == RtfElementType.SpecificGroup)
				{
					RtfGroupElement element = (RtfGroupElement)Element;
					if (element.Closed)
						return true;
				}
				return false;
			}
		}

		internal int Position
		{
			get { return (int)_br.BaseStream.Position; }
		}

		internal void SetPosition(int position)
		{
			// Clearing the repeat flag makes the following Read scan from the new offset instead
			// of returning the cached element.
			_br.BaseStream.Position = position;
			_repeat = false;
			this.Read();
		}

		internal void SaveAttributes()
		{
			this.SaveAttributes(Depth);
		}

		/// <summary>
		/// Creates the entry for depth if missing, then overwrites every entry at that depth or
		/// deeper; with entries 0, 1 and 3, a call for depth 1 updates 1 and 3 but not 0.
		/// </summary>
		internal void SaveAttributes(int depth)
		{
			if (!_dic.ContainsKey(depth))
				_dic.Add(depth, new object[2]);
			object[] values;
			foreach (int i in _dic.Keys)
			{
				if (i >= depth)
				{
					values = (object[])_dic[i];
					values[0] = _document.CurrentCulture;
					values[1] = _document.CurrentFont;
				}
			}
		}

		internal void LoadAttributes()
		{
			this.LoadAttributes(Depth);
		}

		internal void LoadAttributes(int depth)
		{
			// Needs an entry at or below depth, which the constructor supplies.
			while (!_dic.ContainsKey(depth))
				--depth;
			object[] values = (object[])_dic[depth];
			_document.CurrentCulture = (CultureInfo)values[0];
			_document.SetFont((Font)values[1]);
			// Deeper entries also take the restored values, so an inner group that just closed
			// does not pass its settings on to the next group at that depth.
			SaveAttributes(depth + 1);
		}

		internal CultureInfo GetCulture(int depth)
		{
			while (!_dic.ContainsKey(depth))
				--depth;
			object[] values = (object[])_dic[depth];
			return (CultureInfo)values[0];
		}

		internal Font GetFont(int depth)
		{
			while (!_dic.ContainsKey(depth))
				--depth;
			object[] values = (object[])_dic[depth];
			return (Font)values[1];
		}

		public void Repeat()
		{
			_repeat = true;
		}

		/// <summary>
		/// Returns false when ReadElement yields nothing (end of input, a NUL character or no
		/// token); line-break elements are read past.
		/// </summary>
		public bool Read()
		{
			RtfElement element;
			while (true)
			{
				element = this.ReadElement();
				if (element == null)
					return false;
				if (element.Type != RtfElementType.NewLine)
					break;
			}
			return true;
		}

		/// <summary>
		/// Reads a plain value up to a backslash or brace, decoding escapes, and leaves the stream
		/// on the terminator: "Arial;}" returns "Arial" with the stream at the brace.
		/// </summary>
		public string ReadString()
		{
			StringBuilder builder = new StringBuilder();
			while (true)
			{
				char ch = this.ReadChar();
				if (ch == ' ' && builder.Length == 0)
					continue;
				long position = _br.BaseStream.Position;
				if (ch == '\\' && this.ReadEscape(builder))
					continue;
				// Undoes whatever a failed escape consumed, back to just after the backslash; for
				// other characters the position is unchanged.
				_br.BaseStream.Position = position;
				if (ch == '\\' || ch == '{' || ch == '}')
					break;
				// A semicolon is never appended; if a backslash or brace follows it, reading stops
				// there.
				if (ch == ';')
				{
					ch = this.ReadChar();
					if (ch == '\\' || ch == '{' || ch == '}')
						break;
				}
				builder.Append(ch);
			}
			_br.BaseStream.Position -= 1L;
			return builder.ToString();
		}

		private char ReadChar()
		{
			C1RtfDocument.RtfTest(_br.BaseStream.Position < _br.BaseStream.Length);
			return _br.ReadChar();
		}

		/// <summary>
		/// Compares text starting from the character just read. On a mismatch the position is
		/// restored; on a match it ends after the text and the space that may delimit it.
		/// </summary>
		private bool ReadTest(string text)
		{
			long position = _br.BaseStream.Position;
			_br.BaseStream.Position -= 1L;
			for (int i = 0; i < text.Length; i++)
			{
				char ch = this.ReadChar();
				if (ch != text[i])
				{
					_br.BaseStream.Position = position;
					return false;
				}
			}
			// A space after the word is its delimiter, not text.
			if (_br.BaseStream.Position < _br.BaseStream.Length && _br.ReadChar() != ' ')
				_br.BaseStream.Position -= 1L;
			return true;
		}

		/// <summary>
		/// Decodes one escape whose backslash is already consumed and appends the character; false
		/// means it is no character escape and the caller handles it.
		/// </summary>
		private bool ReadEscape(StringBuilder text)
		{
			char ch = this.ReadChar();
			if (ch == '\\' || ch == '{' || ch == '}')
				text.Append(ch);
			else if (this.ReadTest("tab"))
				text.Append('\t');
			else if (this.ReadTest("emdash"))
				text.Append('\u2014');
			else if (this.ReadTest("endash"))
				text.Append('\u2013');
			else if (this.ReadTest("bullet"))
				text.Append('\u2022');
			else if (this.ReadTest("lquote"))
				text.Append('\u2018');
			else if (this.ReadTest("rquote"))
				text.Append('\u2019');
			else if (ch == '\'')
			{
				StringBuilder builder = new StringBuilder();
				builder.Append(this.ReadChar()).Append(this.ReadChar());
				// Two hex digits form one byte, decoded with the ANSI code page of the inherited
				// Culture.
				byte[] bytes = new byte[] { Convert.ToByte(builder.ToString(), 16) };
				char[] chars = Encoding.GetEncoding(Culture.TextInfo.ANSICodePage).GetChars(bytes);

				text.Append(chars[0]);
			}
			else if (ch == 'u')
			{
				StringBuilder builder = new StringBuilder();
				while (_br.BaseStream.Position < _br.BaseStream.Length)
				{
					ch = this.ReadChar();
					if (ch == '-' || char.IsDigit(ch))
						builder.Append(ch);
					else if (builder.Length > 0)
						break;
					else
						return false;
				}
				// A space after the number is its delimiter; the fallback that follows is skipped.
				if (ch != ' ')
				{
					_br.BaseStream.Position--;
				}
				this.SkipFallback();
				int num = Convert.ToInt16(builder.ToString(), 10);
				text.Append((char)num);
			}
			else
				return false;
			return true;
		}

		/// <summary>
		/// Skips the single fallback character of a Unicode escape, either one character or a
		/// hex escape. A brace or another control word is left in place.
		/// </summary>
		private void SkipFallback()
		{
			if (_br.BaseStream.Position >= _br.BaseStream.Length)
				return;
			long position = _br.BaseStream.Position;
			char ch = this.ReadChar();
			if (ch == '\\')
			{
				// Only a \'hh escape counts as the fallback; any other backslash is rewound so
				// that control word is read normally.
				if (_br.BaseStream.Position < _br.BaseStream.Length && this.ReadChar() == '\'')
				{
					this.ReadChar();
					this.ReadChar();
					return;
				}
				_br.BaseStream.Position = position;
			}
			else if (ch == '{' || ch == '}')
				_br.BaseStream.Position = position;
		}

		/// <summary>
		/// Scans one token: ch2 is the current character and ch the previous one, builder collects
		/// a control word name, builder2 text and builder3 a numeric parameter, and unknown records
		/// the kind decided so far.
		/// </summary>
		private RtfElement ReadElement()
		{
			if (_repeat)
			{
				_repeat = false;
				return Element;
			}

			// Offset where the next read starts; set to each character's start, so ending a token
			// on a character rewinds to that character.
			long index = 0;
			bool stroke = false;

			RtfElement element = null;
			char ch;
			char ch2 = '\x0000';
			StringBuilder builder = new StringBuilder();
			StringBuilder builder2 = new StringBuilder();
			StringBuilder builder3 = new StringBuilder();
			RtfElementType unknown = RtfElementType.Unknown;
			while (_br.BaseStream.Position < _br.BaseStream.Length)
			{
				index = _br.BaseStream.Position;
				ch = ch2;
				ch2 = this.ReadChar();
				if (ch2 == '\0')
					return null;
				// Line breaks inside text are dropped and end any other token; a lone break
				// becomes a NewLine element, consuming a following LF so CR LF counts once.
				if (ch2 == '\n' || ch2 == '\r')
				{
					if (unknown == RtfElementType.TextAttribute)
						continue;
					if (unknown != RtfElementType.Unknown)
					{
						break;
					}
					unknown = RtfElementType.NewLine;
					if (_br.BaseStream.Position < _br.BaseStream.Length && this.ReadChar() == '\n')
					{
						index++;
					}
					index++;
					break;
				}
				C1RtfDocument.RtfTest(ch2 >= ' ');
				if (ch2 == '\\')
				{
					// Inside text, a character escape stays in the run; otherwise the backslash
					// ends any token under way.
					if (unknown == RtfElementType.TextAttribute && this.ReadEscape(builder2))
					{
						continue;
					}
					if (unknown != RtfElementType.Unknown || stroke)
					{
						break;
					}
					stroke = true;
					continue;
				}
				if (ch2 == '{')
				{
					if (unknown != RtfElementType.Unknown)
					{
						break;
					}
					unknown = RtfElementType.OrdinaryGroup;
					// Looks ahead for "\*"; index then skips the brace plus the marker, so
					// "{\*\fldinst" resumes at "\fldinst".
					if ((this.ReadChar() == '\\') && (this.ReadChar() == '*'))
					{
						unknown = RtfElementType.SpecificGroup;
						index += 2L;
					}
					index++;
					break;
				}
				// Pops the latest leaf and any inner group already closed, marks the enclosing
				// group closed and returns it with the brace consumed; the next call pops it and
				// restores attributes.
				if (ch2 == '}')
				{
					if (unknown != RtfElementType.Unknown)
					{
						break;
					}
					C1RtfDocument.RtfTest(Element != null);
					element = (RtfElement)_stack.Peek();
					if (!(element is RtfGroupElement))
					{
						_stack.Pop();
						element = (RtfElement)_stack.Peek();
					}

					if (element is RtfGroupElement)
					{
						if (((RtfGroupElement)element).Closed)
						{
							_stack.Pop();
							element = (RtfElement)_stack.Peek();
						}
						((RtfGroupElement)element).Closed = true;
						return element;
					}
					C1RtfDocument.RtfTest(false);
				}
				if (ch2 == ' ')
				{
					// Spaces inside text are kept; at a token start a space begins text without
					// being added, dropping the delimiter: "\b Hello\par" yields b, "Hello", par.
					if (unknown == RtfElementType.TextAttribute)
					{
						builder2.Append(ch2);
						continue;
					}
					if (unknown != RtfElementType.Unknown)
					{
						break;
					}
					unknown = RtfElementType.TextAttribute;
					continue;
				}
				if (ch2 == ';')
				{
					if (unknown != RtfElementType.Unknown)
					{
						break;
					}
					unknown = RtfElementType.Semicolon;
					index++;
					break;
				}
                // For "\'hh" the stream steps back to the backslash so it is re-read as text and
                // ReadEscape decodes the byte.
                if (ch2 == '\'' && stroke && ch == '\\')
				{
					unknown = RtfElementType.TextAttribute;
					_br.BaseStream.Position -= 2L;
					continue;
				}
                if (ch2 == '?' && builder.Length == 1 && builder[0] == 'u' && builder3.Length > 0)
                {
                    int n = Convert.ToInt32(builder3.ToString());
                    unknown = RtfElementType.TextAttribute;
                    builder3.Remove(0, builder3.Length);
                    builder.Remove(0, builder.Length);
                    builder2.Append((char)n);
                    continue;
                }
                // Digits after a name form its parameter, and a trailing minus moves into the
                // number, so "\li-720" becomes li with -720.
                if (char.IsDigit(ch2) && builder.Length > 0 && unknown != RtfElementType.TextAttribute)
				{
					if (unknown == RtfElementType.NameAttribute)
					{
						unknown = RtfElementType.NumberAttribute;
					}
					if (builder[builder.Length - 1] == '-')
					{
						builder.Remove(builder.Length - 1, 1);
						builder3.Append('-');
					}
					builder3.Append(ch2);
					continue;
				}
				if (builder3.Length != 0)
				{
					break;
				}
				if (unknown == RtfElementType.Unknown)
				{
					if (stroke)
					{
						unknown = RtfElementType.NameAttribute;
					}
					else
					{
						unknown = RtfElementType.TextAttribute;
					}
				}
				if (unknown == RtfElementType.NameAttribute)
				{
					builder.Append(ch2);
					switch (builder.ToString())
					{
						case "tab":
							builder2.Append('\t');
							break;

						case "emdash":
							builder2.Append('\u2014');
							break;

						case "endash":
							builder2.Append('\u2013');
							break;

						case "bullet":
							builder2.Append('\u2022');
							break;

						case "lquote":
							builder2.Append('\u2018');
							break;

						case "rquote":
							builder2.Append('\u2019');
							break;
					}
					// A symbol word matched, so the token continues as text starting with that
					// character.
					if (builder2.Length > 0)
					{
						unknown = RtfElementType.TextAttribute;
						// The space that delimits the symbol word is not part of the text.
						if (_br.BaseStream.Position < _br.BaseStream.Length && this.ReadChar() != ' ')
							_br.BaseStream.Position--;
					}
				}
				else
				{
					builder2.Append(ch2);
					continue;
				}
			}

			// The previous top leaves the stack before the push: a leaf is dropped, and a closed
			// group is dropped with its outer attributes restored.
			if (_stack.Count > 0)
			{
				element = (RtfElement)_stack.Peek();
				if (element is RtfGroupElement && ((RtfGroupElement)element).Closed)
				{
					_stack.Pop();
					LoadAttributes();
				}
				else if (!(element is RtfGroupElement))
				{
					_stack.Pop();
					Trace.WriteLineIf(_stack.Count <= 0, "stack empty.");
				}
			}
			switch (unknown)
			{
				case RtfElementType.NewLine:
					element = new RtfNewLineElement();
					break;

				case RtfElementType.Semicolon:
					element = new RtfSemicolonElement();
					break;

				case RtfElementType.OrdinaryGroup:
					element = new RtfGroupElement(index);
					break;

				case RtfElementType.SpecificGroup:
					element = new RtfSpecificGroupElement(index);
					break;

				case RtfElementType.NameAttribute:
					element = new RtfNameElement(builder.ToString());
					break;

				case RtfElementType.NumberAttribute:
					element = new RtfNumberElement(builder.ToString(), Convert.ToInt32(builder3.ToString(), 10));
					break;

				case RtfElementType.TextAttribute:
					element = new RtfTextElement(builder2.ToString());
					break;

				default:
					return null;
			}
			if (_br.BaseStream.Position < _br.BaseStream.Length)
			{
				_br.BaseStream.Position = index;
			}
			// Depth is the number of elements beneath it on the stack.
			element.Depth = _stack.Count;
			_stack.Push(element);
			return element;
		}
	}
}
