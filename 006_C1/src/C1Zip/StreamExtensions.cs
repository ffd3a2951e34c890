using System.IO;
using C1.C1Zip.ZLib;

namespace C1.C1Zip
{
	/// <summary>
	/// Compresses a memory stream's content to a zlib stream and back.
	/// </summary>
	internal static class StreamExtensions
	{
		/// <summary>
		/// Returns the whole content of the stream compressed as a zlib stream, positioned at 0.
		/// </summary>
		public static MemoryStream Compress(this MemoryStream stream, CompressionLevelEnum level)
		{
			MemoryStream result = new MemoryStream();
			byte[] data = stream.ToArray();
			using (C1ZStreamWriter writer = new C1ZStreamWriter(result, level))
			{
				writer.OwnsBaseStream = false;
				writer.Write(data, 0, data.Length);
			}
			result.Position = 0;
			return result;
		}

		/// <summary>
		/// Returns the uncompressed content of a stream that holds a zlib stream, positioned at 0.
		/// Throws <see cref="ZStreamException"/> when the stream holds no zlib data.
		/// </summary>
		public static MemoryStream Decompress(this MemoryStream stream)
		{
			stream.Position = 0;
			MemoryStream result = new MemoryStream();
			using (C1ZStreamReader reader = new C1ZStreamReader(stream))
				reader.CopyTo(result);
			result.Position = 0;
			return result;
		}
	}
}
