using System.Text;

namespace C1.C1Zip
{
	/// <summary>
	/// Encoding of entry names and comments in the zip headers: the PKZIP code page 437.
	/// </summary>
	internal static class EntryEncoding
	{
		public static Encoding GetEncoding()
		{
			return Encoding.GetEncoding(437);
		}
	}
}
