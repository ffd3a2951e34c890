using System;

namespace C1.C1Zip.ZLib
{
	/// <summary>
	/// Thrown when data read as a zlib stream is not one (bad header) or its compressed data is
	/// damaged.
	/// </summary>
	internal class ZStreamException : System.IO.IOException
	{
		public ZStreamException(string message)
			: base(message)
		{
		}

		public ZStreamException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
