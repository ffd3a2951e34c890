using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using C1.FenleVel;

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
		/// Returns the text of an RTF string, read by the rich edit control as the field renders
		/// it for exports without images. A string that is not RTF is returned as it is.
		/// </summary>
		internal static string RtfToPlainText(string rtf)
		{
			if (rtf == null || !rtf.TrimStart().StartsWith(@"{\rtf"))
				return rtf;
			using (C1RichText c1rtf = new C1RichText())
			{
				c1rtf.SetRtf(rtf);
				return c1rtf.GetText();
			}
		}
	}
}
