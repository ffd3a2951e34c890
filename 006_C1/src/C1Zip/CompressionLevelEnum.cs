namespace C1.C1Zip
{
	/// <summary>
	/// Compression levels of the zlib streams and of the zip entries (the zlib level numbers).
	/// </summary>
	public enum CompressionLevelEnum
	{
		/// <summary>The data is stored without compression.</summary>
		NoCompression = 0,
		/// <summary>Fastest compression.</summary>
		BestSpeed = 1,
		/// <summary>Smallest output.</summary>
		BestCompression = 9,
		/// <summary>The default balance of speed and size.</summary>
		DefaultCompression = -1,
	}
}
