namespace C1.FenleVel
{
	/// <summary>
	/// A location in the generated document: a page and a rectangle on it.
	/// </summary>
	public interface IDocumentLocation
	{
		/// <summary>Gets the page of the location.</summary>
		C1Page Page { get; }
		/// <summary>Gets the rectangle of the location on the page, in LocationUnit.</summary>
		RectangleD Location { get; }
		/// <summary>Gets a text describing the location.</summary>
		string Description { get; }
		/// <summary>Gets the unit of Location.</summary>
		UnitTypeEnum LocationUnit { get; }
		/// <summary>Gets the dpi used when LocationUnit is pixels.</summary>
		float LocationDpi { get; }
	}
}
