/*
 * Writes RTF tokens to a stream, tracking them on the inherited stack the way the reader does.
 * Each public method wraps its argument in an element and calls WriteElement, which pops the
 * previous leaf or closed group, pushes the new element and emits its text. Passing the innermost
 * open group again writes its closing brace instead, which is how WriteEndGroup closes a group.
 * Text is escaped on the way out, and closable decides whether disposing also closes the stream.
 */
using System;
using System.Text;
using System.IO;
namespace C1.C1Rtf
{
	/// <summary>
	/// Rtf 的写入器
	/// </summary>
	internal class RtfWriter : RtfElementFormater
	{
		private System.IO.BinaryWriter _bw;
		/// <summary>
		/// When false, Dispose drops the writer but leaves the stream open.
		/// </summary>
		private bool _closable;

		public RtfWriter(C1RtfDocument document, System.IO.Stream stream)
			: this(document, stream, true)
		{
		}

		public RtfWriter(C1RtfDocument document, System.IO.Stream stream, bool closable)
			: base(document)
		{
			// Characters go out as ASCII, so WriteElement rejects non-ASCII control text and
			// WriteRtfText escapes non-ASCII characters.
			_bw = new System.IO.BinaryWriter(stream, System.Text.Encoding.ASCII);
			_closable = closable;
		}

		public override void Dispose()
		{
			if (_bw != null)
			{
				if (_closable)
					_bw.Close();
				_bw = null;
			}
		}

		public void WriteStartGroup()
		{
			WriteElement(new RtfGroupElement(_bw.BaseStream.Position));
		}

		public void WriteStartSpecificGroup()
		{
			WriteElement(new RtfSpecificGroupElement(_bw.BaseStream.Position));
		}

		public void WriteEndGroup()
		{
			// Stack.ToArray lists the top first, so the scan finds the innermost group not yet
			// closed, skipping a leaf or closed group above it.
			object[] elements = _stack.ToArray();
			foreach (RtfElement element in elements)
			{
				if (element is RtfGroupElement && !((RtfGroupElement)element).Closed)
				{
					WriteElement(element);
					break;
				}
			}
		}

		public void WriteNewLine()
		{
			WriteElement(new RtfNewLineElement());
		}

		public void WriteSemicolon()
		{
			WriteElement(new RtfSemicolonElement());
		}

		public void WriteName(string name)
		{
			WriteElement(new RtfNameElement(name));
		}

		public void WriteNumber(string name, byte value)
		{
			WriteElement(new RtfNumberElement(name, value));
		}

		public void WriteNumber(string name, short value)
		{
			WriteElement(new RtfNumberElement(name, value));
		}

		public void WriteNumber(string name, int value)
		{
			WriteElement(new RtfNumberElement(name, value));
		}

		public void WriteNumber(string name, float value)
		{
			// Scales by 20 and rounds: 12.5 becomes 250.
			WriteElement(new RtfNumberElement(name, (int)Math.Round(20f * value)));
		}

		public void WriteSpace()
		{
			WriteText("");
		}

		public void WriteText(string value)
		{
			WriteElement(new RtfTextElement(value));
		}

		public void WriteRtfCode(byte[] buffer)
		{
			// The empty text writes only the separating space after a control word; the raw bytes
			// follow unescaped.
			WriteText("");
			_bw.Write(buffer, 0, buffer.Length);
		}

		public void WriteElement(RtfElement element)
		{
			RtfElement prev = null;

			if (_stack.Count > 0)
			{
				prev = (RtfElement)_stack.Peek();
				if (!(prev is RtfGroupElement) || ((RtfGroupElement)prev).Closed)
				{
					_stack.Pop();
				}
				// Handing back the open group now on top closes it: it is marked closed and only
				// "}" is written; the next call pops it.
				if (_stack.Count > 0 && element is RtfGroupElement && element.Equals(_stack.Peek()))
				{
					((RtfGroupElement)element).Closed = true;
					_bw.Write('}');
					return;
				}
			}

			// Depth -1 means unset and becomes the stack size; a preset depth equal to the stack
			// size is rejected.
			if (element.Depth == -1)
				element.Depth = _stack.Count;
			else if (element.Depth == _stack.Count)
				throw new ArgumentException("Incorrect depth of the RTF Element.");

			_stack.Push(element);

			StringBuilder builder = new StringBuilder();
			switch (element.Type)
			{
				case RtfElementType.NewLine:
					builder.Append(Environment.NewLine);
					break;

				case RtfElementType.Semicolon:
					builder.Append(';');
					break;

				case RtfElementType.OrdinaryGroup:
					builder.Append('{');
					break;

				case RtfElementType.SpecificGroup:
					builder.Append("{\\*");
					break;

				case RtfElementType.NameAttribute:
					builder.Append('\\').Append(((RtfNameElement)element).Name);
					break;

				case RtfElementType.NumberAttribute:
					builder.Append('\\').Append(((RtfNameElement)element).Name);
					builder.Append(((RtfNumberElement)element).Number.ToString());
					break;

				case RtfElementType.TextAttribute:
					// A space separates text from a preceding control word unless a group came
					// just before, so "\b" then "Hi" gives "\b Hi".
					if (!(prev is RtfGroupElement))
						_bw.Write(' ');
					this.WriteRtfText(((RtfTextElement)element).Text);
					return;

				default:
					throw new ArgumentException("Unknown RTF element.");
			}
			int i;
			for (i = 0; i < builder.Length; i++)
			{
				char ch = builder[i];
				// Control text must be 7-bit; anything else raises ArgumentException.
				if (ch > 0x7f)
				{
					throw new ArgumentException(string.Format("Bad RTF element: {0}.", builder.ToString()));
				}
				_bw.Write(ch);
			}
		}

		private void WriteRtfText(string value)
		{
			// Each character is written as is, escaped with a backslash, or replaced: tab and the
			// code points 0x97, 0x96, 0x95, 0x91 and 0x92 become tab, emdash, endash, bullet,
			// lquote and rquote.
			foreach (char ch in value.ToCharArray())
			{
				if (ch == '\\' || ch == '{' || ch == '}')
					_bw.Write('\\');

				// A control word for a character ends with a space, or the text after it would
				// run on into the word.
				if (ch == '\t')
				{
					_bw.Write('\\');
					_bw.Write("tab".ToCharArray());
					_bw.Write(' ');
				}
				else if (ch == '\x0097')
				{
					_bw.Write('\\');
					_bw.Write("emdash".ToCharArray());
					_bw.Write(' ');
				}
				else if (ch == '\x0096')
				{
					_bw.Write('\\');
					_bw.Write("endash".ToCharArray());
					_bw.Write(' ');
				}
				else if (ch == '\x0095')
				{
					_bw.Write('\\');
					_bw.Write("bullet".ToCharArray());
					_bw.Write(' ');
				}
				else if (ch == '\x0091')
				{
					_bw.Write('\\');
					_bw.Write("lquote".ToCharArray());
					_bw.Write(' ');
				}
				else if (ch == '\x0092')
				{
					_bw.Write('\\');
					_bw.Write("rquote".ToCharArray());
					_bw.Write(' ');
				}
				else if (ch > 0x7f)
				{
					// Encoded in the ANSI code page of Culture, each resulting byte written as
					// \'hh.
					if (ch <= 0xff)
					{
						Encoding encoding = Encoding.GetEncoding(Culture.TextInfo.ANSICodePage);
						byte[] buffer1 = encoding.GetBytes(new char[] { ch });
						for (int i = 0; i < buffer1.Length; i++)
						{
							_bw.Write('\\');
							_bw.Write('\'');
							_bw.Write(buffer1[i].ToString("x2").ToCharArray());
						}
					}
					else
					{
						_bw.Write('\\');
						_bw.Write('u');
						_bw.Write(((short)ch).ToString().ToCharArray());
						_bw.Write(' ');
						_bw.Write('?');
					}
				}
				else
				{
					_bw.Write(ch);
				}
			}
		}

	}

}
