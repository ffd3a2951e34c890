using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;

namespace C1.TalleRen
{
	/// <summary>
	/// RTF helpers shared by the export filters: escaping text, encoding non-ASCII characters,
	/// embedding pictures and reading the plain text of an RTF string.
	/// </summary>
	internal static class RtfUtil
	{
		/// <summary>
		/// Escapes plain text for an RTF body: backslash and braces get a backslash, tabs become
		/// \tab and characters above 127 become \uN? escapes.
		/// </summary>
		internal static string EscapeRtf(string text)
		{
			if (text == null)
				return string.Empty;
			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				switch (c)
				{
					case '\\':
					case '{':
					case '}':
						sb.Append('\\').Append(c);
						break;
					case '\t':
						sb.Append(@"\tab ");
						break;
					default:
						AppendChar(sb, c);
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Encodes the characters above 127 of a raw RTF string as \uN? escapes, leaving the RTF
		/// markup as it is.
		/// </summary>
		internal static string EncodeUnicodeChars(string rtf)
		{
			if (rtf == null)
				return string.Empty;
			StringBuilder sb = new StringBuilder(rtf.Length);
			foreach (char c in rtf)
				AppendChar(sb, c);
			return sb.ToString();
		}

		static void AppendChar(StringBuilder sb, char c)
		{
			// RTF takes the code as a signed 16-bit number, followed by one fallback character.
			if (c > 127)
				sb.AppendFormat(CultureInfo.InvariantCulture, @"\u{0}?", (short)c);
			else
				sb.Append(c);
		}

		/// <summary>
		/// Builds an RTF picture group holding the image as PNG, sized to the given width and
		/// height in twips. Word gets it inside a \shppict group, the form Word itself writes.
		/// </summary>
		internal static string ImageToRTF(Field field, Image img, double widthTwips, double heightTwips, RtfTargetEnum target)
		{
			byte[] data;
			using (MemoryStream ms = new MemoryStream())
			{
				img.Save(ms, ImageFormat.Png);
				data = ms.ToArray();
			}
			StringBuilder sb = new StringBuilder(data.Length * 2 + 128);
			if (target == RtfTargetEnum.MSWord)
				sb.Append(@"{\*\shppict");
			sb.AppendFormat(CultureInfo.InvariantCulture, @"{{\pict\pngblip\picw{0}\pich{1}\picwgoal{2}\pichgoal{3}",
				img.Width, img.Height, (int)Math.Round(widthTwips), (int)Math.Round(heightTwips));
			sb.Append("\r\n");
			for (int i = 0; i < data.Length; i++)
			{
				sb.Append(data[i].ToString("x2"));
				// keep lines short, as RTF writers do
				if (i % 64 == 63)
					sb.Append("\r\n");
			}
			sb.Append('}');
			if (target == RtfTargetEnum.MSWord)
				sb.Append('}');
			return sb.ToString();
		}

		/// <summary>
		/// Returns the text of an RTF string: paragraphs and line breaks become CR-LF, \tab a tab,
		/// \'hh and \uN characters are decoded, and destinations (font and color tables, pictures,
		/// field instructions, document info, \* groups) are skipped. A string that is not RTF is
		/// returned as it is.
		/// </summary>
		internal static string RtfToPlainText(string rtf)
		{
			if (rtf == null || !rtf.TrimStart().StartsWith(@"{\rtf"))
				return rtf;

			StringBuilder sb = new StringBuilder();
			// one entry per open group: whether its text is skipped, and its \uc count
			System.Collections.Generic.Stack<int[]> stack = new System.Collections.Generic.Stack<int[]>();
			bool skip = false;
			int uc = 1;
			int skipChars = 0;		// fallback characters still to drop after a \uN
			Encoding enc = Encoding.GetEncoding(1252);
			int i = 0;
			int n = rtf.Length;
			while (i < n)
			{
				char c = rtf[i];
				if (c == '{')
				{
					stack.Push(new int[] { skip ? 1 : 0, uc });
					i++;
					continue;
				}
				if (c == '}')
				{
					if (stack.Count > 0)
					{
						int[] st = stack.Pop();
						skip = st[0] != 0;
						uc = st[1];
					}
					i++;
					continue;
				}
				if (c == '\r' || c == '\n')
				{
					i++;
					continue;
				}
				if (c != '\\')
				{
					if (skipChars > 0)
						skipChars--;
					else if (!skip)
						sb.Append(c);
					i++;
					continue;
				}

				// control symbol or control word
				i++;
				if (i >= n)
					break;
				c = rtf[i];
				if (c == '\\' || c == '{' || c == '}')
				{
					if (skipChars > 0)
						skipChars--;
					else if (!skip)
						sb.Append(c);
					i++;
					continue;
				}
				if (c == '\'')
				{
					// \'hh: a byte in the document's code page
					string hex = rtf.Substring(i + 1, Math.Min(2, n - i - 1));
					int b;
					if (hex.Length == 2 && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b))
					{
						if (skipChars > 0)
							skipChars--;
						else if (!skip)
							sb.Append(enc.GetString(new byte[] { (byte)b }));
					}
					i += 1 + hex.Length;
					continue;
				}
				if (c == '*')
				{
					// ignorable destination
					skip = true;
					i++;
					continue;
				}
				if (!char.IsLetter(c))
				{
					// other control symbols: \~ is a non-breaking space, \- and \_ are hyphens
					if (!skip)
					{
						if (c == '~')
							sb.Append('\u00A0');
						else if (c == '_')
							sb.Append('-');
					}
					i++;
					continue;
				}
				int start = i;
				while (i < n && char.IsLetter(rtf[i]))
					i++;
				string word = rtf.Substring(start, i - start);
				int numStart = i;
				if (i < n && (rtf[i] == '-' || char.IsDigit(rtf[i])))
				{
					i++;
					while (i < n && char.IsDigit(rtf[i]))
						i++;
				}
				string num = rtf.Substring(numStart, i - numStart);
				int param = 0;
				bool hasParam = num.Length > 0 && int.TryParse(num, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out param);
				// a space after a control word belongs to it
				if (i < n && rtf[i] == ' ')
					i++;

				switch (word)
				{
					case "par":
					case "line":
					case "sect":
					case "page":
						if (!skip)
							sb.Append("\r\n");
						break;
					case "tab":
						if (!skip)
							sb.Append('\t');
						break;
					case "emdash":
						if (!skip)
							sb.Append('\u2014');
						break;
					case "endash":
						if (!skip)
							sb.Append('\u2013');
						break;
					case "bullet":
						if (!skip)
							sb.Append('\u2022');
						break;
					case "lquote":
						if (!skip)
							sb.Append('\u2018');
						break;
					case "rquote":
						if (!skip)
							sb.Append('\u2019');
						break;
					case "ldblquote":
						if (!skip)
							sb.Append('\u201C');
						break;
					case "rdblquote":
						if (!skip)
							sb.Append('\u201D');
						break;
					case "ansicpg":
						if (hasParam)
						{
							try { enc = Encoding.GetEncoding(param); }
							catch (Exception) { }
						}
						break;
					case "uc":
						if (hasParam)
							uc = param;
						break;
					case "u":
						if (hasParam)
						{
							if (!skip)
								sb.Append((char)(short)param);
							skipChars = uc;
						}
						break;
					case "fonttbl":
					case "colortbl":
					case "stylesheet":
					case "info":
					case "pict":
					case "fldinst":
					case "header":
					case "footer":
					case "headerl":
					case "headerr":
					case "headerf":
					case "footerl":
					case "footerr":
					case "footerf":
					case "object":
					case "listtable":
					case "listoverridetable":
					case "themedata":
					case "colorschememapping":
					case "latentstyles":
					case "datastore":
					case "xmlnstbl":
					case "rsidtbl":
					case "generator":
						skip = true;
						break;
				}
			}

			// a trailing paragraph mark is not part of the text
			string text = sb.ToString();
			if (text.EndsWith("\r\n"))
				text = text.Substring(0, text.Length - 2);
			return text;
		}
	}
}
