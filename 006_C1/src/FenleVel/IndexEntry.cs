using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a term of an alphabetical index (<see cref="RenderIndex"/>): the text of the
	/// term, the places in the document where it occurs, and sub-terms shown indented under it.
	/// </summary>
	[C1ClassSerialization(true)]
	public class IndexEntry : ICollectionOwner, IOwnedCollectionItem
	{
		[XmlAttribute("Text")]
		private string _text;

		[XmlElement("Occurrences")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1CollectionSerialization(false, true)]
		private List<IndexEntryOccurrence> _occurrences;

		[XmlElement("SubEntries")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1CollectionSerialization(false, true)]
		private IndexEntryCollection _subEntries;

		[XmlElement("Style")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private Style _style;

		private IndexEntryCollection _owner;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="IndexEntry"/> class.
		/// </summary>
		public IndexEntry()
		{
		}

		/// <summary>
		/// Initializes a new entry with the specified term.
		/// </summary>
		public IndexEntry(string text)
		{
			_text = text;
		}

		/// <summary>
		/// Initializes a new entry with the specified term occurring at the specified places.
		/// </summary>
		public IndexEntry(string text, params IDocumentLocation[] locations)
			: this(text)
		{
			if (locations != null)
			{
				foreach (IDocumentLocation location in locations)
					Occurrences.Add(new IndexEntryOccurrence(location));
			}
		}
		#endregion

		#region Internal
		/// <summary>
		/// Sets the ambient parent of the entry style (and of the styles of its sub-entries) to
		/// the style of the entry's level in the index.
		/// </summary>
		internal void InitStyle()
		{
			RenderIndex index = RenderIndex;
			if (index == null)
				return;
			Style.AmbientParent = index.EntryStyles[Level];
			if (HasSubEntries)
			{
				foreach (IndexEntry entry in _subEntries)
					entry.InitStyle();
			}
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets the term.
		/// </summary>
		public string Text
		{
			get { return _text == null ? string.Empty : _text; }
			set { _text = value; }
		}

		/// <summary>
		/// Gets the places where the term occurs.
		/// </summary>
		public List<IndexEntryOccurrence> Occurrences
		{
			get
			{
				if (_occurrences == null)
					_occurrences = new List<IndexEntryOccurrence>();
				return _occurrences;
			}
		}

		/// <summary>
		/// Gets whether the entry has occurrences.
		/// </summary>
		public bool HasOccurrences
		{
			get { return _occurrences != null && _occurrences.Count > 0; }
		}

		/// <summary>
		/// Gets the sub-terms of the entry.
		/// </summary>
		public IndexEntryCollection SubEntries
		{
			get
			{
				if (_subEntries == null)
					_subEntries = new IndexEntryCollection(this);
				else if (_subEntries.Owner == null)
					_subEntries.SetOwner(this);	// a loaded collection is created without its owner
				return _subEntries;
			}
		}

		/// <summary>
		/// Gets whether the entry has sub-terms.
		/// </summary>
		public bool HasSubEntries
		{
			get { return _subEntries != null && _subEntries.Count > 0; }
		}

		/// <summary>
		/// Gets the style of the entry; it takes the ambient properties of the style of its
		/// level (<see cref="C1.FenleVel.RenderIndex.EntryStyles"/>).
		/// </summary>
		public Style Style
		{
			get
			{
				if (_style == null)
					_style = C1.FenleVel.Style.CreateInlineStyle(RenderIndex);
				return _style;
			}
		}

		/// <summary>
		/// Gets the collection that contains the entry, or null.
		/// </summary>
		public IndexEntryCollection Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets the entry whose sub-term this entry is, or null.
		/// </summary>
		public IndexEntry Parent
		{
			get { return _owner == null ? null : _owner.Owner as IndexEntry; }
		}

		/// <summary>
		/// Gets the index the entry belongs to, or null.
		/// </summary>
		public RenderIndex RenderIndex
		{
			get
			{
				IndexEntry entry = this;
				while (entry.Parent != null)
					entry = entry.Parent;
				return entry._owner == null ? null : entry._owner.Owner as RenderIndex;
			}
		}

		/// <summary>
		/// Gets the depth of the entry: 0 for a term of the index, 1 for its sub-terms and so on.
		/// </summary>
		public int Level
		{
			get
			{
				int level = 0;
				for (IndexEntry entry = Parent; entry != null; entry = entry.Parent)
					level++;
				return level;
			}
		}
		#endregion

		#region IOwnedCollectionItem
		object IOwnedCollectionItem.Owner
		{
			get { return _owner; }
			set { _owner = (IndexEntryCollection)value; }
		}
		#endregion

		#region ICollectionOwner
		// An entry owns its sub-entry collection only so that the sub-entries can find it; the
		// styles of inserted sub-entries are set up by the collection itself.
		void ICollectionOwner.OnClear(object sender)
		{
		}

		void ICollectionOwner.OnClearComplete(object sender)
		{
		}

		void ICollectionOwner.OnInsert(object sender, int index, object item)
		{
		}

		void ICollectionOwner.OnInsertComplete(object sender, int index, object item)
		{
		}

		void ICollectionOwner.OnRemove(object sender, int index, object item)
		{
		}

		void ICollectionOwner.OnRemoveComplete(object sender, int index, object item)
		{
		}

		void ICollectionOwner.OnSet(object sender, int index, object oldValue, object newValue)
		{
		}

		void ICollectionOwner.OnSetComplete(object sender, int index, object oldValue, object newValue)
		{
		}
		#endregion
	}
}
