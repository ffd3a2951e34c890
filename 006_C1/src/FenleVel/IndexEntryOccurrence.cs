using System;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a place in the document where the term of an <see cref="IndexEntry"/> occurs.
	/// The index shows the page number of the place, linked to it.
	/// </summary>
	[C1ClassSerialization(true)]
	public class IndexEntryOccurrence
	{
		[XmlAttribute("Location")]
		[C1Reference]
		private IDocumentLocation _location;

		/// <summary>
		/// Initializes a new instance of the <see cref="IndexEntryOccurrence"/> class.
		/// </summary>
		public IndexEntryOccurrence()
		{
		}

		/// <summary>
		/// Initializes a new occurrence at the specified place (for instance a render object or a
		/// paragraph item).
		/// </summary>
		public IndexEntryOccurrence(IDocumentLocation location)
		{
			_location = location;
		}

		/// <summary>
		/// Gets or sets the place of the occurrence.
		/// </summary>
		public IDocumentLocation Location
		{
			get { return _location; }
			set { _location = value; }
		}

		/// <summary>
		/// Creates the hyperlink to the place of the occurrence.
		/// </summary>
		internal C1Hyperlink CreateHyperlink()
		{
			return new C1Hyperlink(new C1LinkTargetDocumentLocation(_location));
		}
	}
}
