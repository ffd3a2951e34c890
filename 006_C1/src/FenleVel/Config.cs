namespace C1.FenleVel
{
	/// <summary>
	/// Fixed settings: the usual resolutions of documents and screens, and the tolerance below
	/// which two resolutions count as equal.
	/// </summary>
	internal static class Config
	{
		/// <summary>Horizontal resolution of the GDI+ document unit (1/300 inch).</summary>
		public const float DefaultDocHorDpi = 300f;
		/// <summary>Vertical resolution of the GDI+ document unit (1/300 inch).</summary>
		public const float DefaultDocVerDpi = 300f;
		/// <summary>Horizontal resolution of a standard screen.</summary>
		public const float DefaultScrHorDpi = 96f;
		/// <summary>Vertical resolution of a standard screen.</summary>
		public const float DefaultScrVerDpi = 96f;
		/// <summary>Values closer than this are not significantly different.</summary>
		public const float Diff = 0.001f;
	}
}
