/*
 * Returns an Encoding for the current culture's ANSI code page, and falls back to ASCII if that
 * lookup throws.
 */
using System.Globalization;
using System.Text;

namespace C1.C1Pdf
{
	internal class CurrentEncoding
	{
		internal static Encoding Encoding
		{
			get
			{
				try
				{
					int codepage = CultureInfo.CurrentCulture.TextInfo.ANSICodePage;
					return Encoding.GetEncoding(codepage);
				}
				catch {
					return Encoding.ASCII;
				}
			}
		}
	}
}
