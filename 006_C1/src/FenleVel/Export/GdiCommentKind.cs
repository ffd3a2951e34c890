namespace C1.FenleVel.Export
{
	/// <summary>
	/// Markers at the start of the GDI comment records that a page metafile carries (after the
	/// public comment identifier): hyperlink start and end written by HyperlinksHelper, and the
	/// form field description written by RenderInputFragment. Exporters read them back to rebuild
	/// links and fields.
	/// </summary>
	internal enum GdiCommentKind : uint
	{
		/// <summary>Start of a hyperlink: bounds, then the hyperlink tag.</summary>
		MyHyperFieldBeg = 0x88880002,
		/// <summary>End of the innermost open hyperlink.</summary>
		MyHyperFieldEnd = 0x88880003,
		/// <summary>Start of a tagged metafile part; not written by the document, skipped.</summary>
		MyMetafileTagBeg = 0x88880006,
		/// <summary>Form field description: bounds, field type, flags, style and values.</summary>
		MyMetafileTagEnd = 0x88880005,
	}
}
