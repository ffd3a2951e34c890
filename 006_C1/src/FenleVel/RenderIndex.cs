using System;

namespace C1.FenleVel
{
	/// <summary>
	/// Defines the collection of IndexEntry objects.
	/// </summary>
	public class IndexEntryCollection : OwnedCollection
	{
		private IndexEntryCollection() :
			base()
		{
		}

		internal IndexEntryCollection( ICollectionOwner owner ) :
			base( owner )
		{
		}


		protected override void OnSetComplete( int index, object oldValue, object newValue )
		{
			base.OnSetComplete (index, oldValue, newValue);

			// Replacing an entry through the indexer must set up the new entry's style just as an
			// insert does.
			RenderIndex.InitIndexEntryStyle( (IndexEntry) newValue );
		}

		protected override void OnInsertComplete( int index, object value )
		{
			base.OnInsertComplete( index, value );

			// Every inserted entry gets its style initialised right after the base insert has
			// completed.
			RenderIndex.InitIndexEntryStyle( (IndexEntry) value );
		}


		protected override System.Type GetItemType()
		{
			return typeof( IndexEntry );
		}

		/// <summary>
		/// Adds the specified <b>IndexEntry</b> object to the collection.
		/// </summary>
		/// <param name="item">IndexEntry object to be added.</param>
		/// <returns>Index of item in collection.</returns>
		public int Add( IndexEntry item )
		{
			return this.AddInt(item);
		}

		/// <summary>
		/// Removes the specified <b>IndexEntry</b> object from the collection.
		/// </summary>
		/// <param name="item">IndexEntry object to be removed.</param>
		public void Remove( IndexEntry item )
		{
			this.RemoveInt(item);
		}
		/// <summary>
		/// Inserts an element into the <b>IndexEntry</b> collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="item">The <b>IndexEntry</b> to insert.
		/// The value can be null.</param>
		public void Insert( int index, IndexEntry item )
		{
			this.InsertInt( index, item );
		}
	   /// <summary>
	   /// Retrieves the item at the specified index.
	   /// </summary>
	   /// <param name="index">A <see cref="int"/> that contains the item index.</param>
	   /// <value>
	   /// The <b>IndexEntry</b> object at the given index in the collection.
	   /// </value>
		public IndexEntry this[int index]
		{
			get
			{
				// The cast assumes the item is an IndexEntry, which GetItemType declares as the
				// item type.
				return (IndexEntry)GetByIndex(index);
			}
			set
			{
				SetByIndex(index,value);
			}
		}
	}

	/// <summary>
	/// Defines a collection of styles which are used to apply to specific keys.
	/// </summary>
	public class IndexEntryStyles : OwnedCollection
	{
		private IndexEntryStyles() :
			base()
		{
		}

		internal IndexEntryStyles( ICollectionOwner owner ) :
			base( owner )
		{
		}

		internal Style GetByIndex( int index )
		{
			return (Style) base.GetByIndex( index );
		}


		/// <summary>
		/// Gets the parent RenderIndex element to which this collection belongs.
		/// </summary>
		public RenderIndex Owner
		{
			get
			{
				return (RenderIndex)base.Owner;
			}
		}
		/// <summary>
		/// Retrieves the style element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to retrieve.</param>
		public Style this[int index]
		{
			get
			{
				// Reading past the end grows the collection with new inline styles until the index
				// exists, so the getter never throws for a large index. Each read at Count+2 adds
				// three styles.
				while ( index >= Count )
				{
					Style style = Style.CreateInlineStyle( Owner );
					// Each created style inherits from the owning index's style, so unset
					// properties fall back to it.
					style.AmbientParent = Owner.Style;
					AddInt(style );
				}

				// A negative index skips the loop and is passed straight to the inner list.
				return (Style) this.InnerList[index];
			}
		}
	}
}

namespace C1.FenleVel
{
	/// <summary>
	/// Represents an alphabetical index: the terms of <see cref="Entries"/>, sorted, each followed
	/// by the page numbers of its occurrences (linked to them), with sub-terms indented under
	/// their term and a heading letter before each group of terms that start with the same
	/// letter. The content is generated when the document is generated.
	/// </summary>
	[C1.FenleVel.Serialization.C1ClassSerialization(true)]
	public class RenderIndex : RenderArea
	{
		/// <summary>
		/// Name of the tag replaced by the page number of the link target of a text.
		/// </summary>
		private const string c_HyperlinkPageNoTag = "HyperlinkPageNo";

		internal const string c_DefOccurrenceDelimiter = ", ";
		internal const string c_DefTermDelimiter = ", ";
		internal static readonly Unit c_DefLevelIndent = new Unit(5.0, UnitTypeEnum.Mm);

		[System.Xml.Serialization.XmlElement("Entries")]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		[C1.FenleVel.Serialization.C1CollectionSerialization(false, true)]
		private IndexEntryCollection _entries;

		[System.Xml.Serialization.XmlElement("EntryStyles")]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		[C1.FenleVel.Serialization.C1CollectionSerialization(false, true)]
		private IndexEntryStyles _entryStyles;

		[System.Xml.Serialization.XmlElement("HeadingStyle")]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		private Style _headingStyle;

		[System.Xml.Serialization.XmlAttribute("OccurrenceDelimiter")]
		private string _occurrenceDelimiter = c_DefOccurrenceDelimiter;

		[System.Xml.Serialization.XmlAttribute("TermDelimiter")]
		private string _termDelimiter = c_DefTermDelimiter;

		[System.Xml.Serialization.XmlAttribute("LevelIndent")]
		private Unit _levelIndent = c_DefLevelIndent;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderIndex"/> class.
		/// </summary>
		public RenderIndex()
			: this(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderIndex"/> class.
		/// </summary>
		/// <param name="document">The document of the index.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public RenderIndex(C1PrintDocument document)
			: base(document)
		{
		}
		#endregion

		#region Static
		/// <summary>
		/// Sets up the style of an entry put into an index (or under another entry): it takes the
		/// ambient properties of the style of its level.
		/// </summary>
		internal static void InitIndexEntryStyle(IndexEntry entry)
		{
			if (entry != null)
				entry.InitStyle();
		}
		#endregion

		#region Serialization
		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeLevelIndent()
		{
			return !_levelIndent.Equals(c_DefLevelIndent);
		}

		/// <summary>
		/// The children are generated from the entries, so they are not saved.
		/// </summary>
		protected override bool ShouldSerializeChildren()
		{
			return false;
		}
		#endregion

		#region Content generation
		private string HyperlinkPageNoTag
		{
			get
			{
				if (Document == null)
					return C1PrintDocument.c_DefTagOpenParen + c_HyperlinkPageNoTag + C1PrintDocument.c_DefTagCloseParen;
				return Document.TagOpenParen + c_HyperlinkPageNoTag + Document.TagCloseParen;
			}
		}

		private static System.Collections.Generic.List<IndexEntry> SortEntries(IndexEntryCollection entries)
		{
			System.Collections.Generic.List<IndexEntry> sorted = new System.Collections.Generic.List<IndexEntry>(entries.Count);
			foreach (IndexEntry entry in entries)
				sorted.Add(entry);
			// A stable order: equal terms keep the order they were added in.
			System.Collections.Generic.Dictionary<IndexEntry, int> order = new System.Collections.Generic.Dictionary<IndexEntry, int>(sorted.Count);
			for (int i = 0; i < sorted.Count; i++)
				order[sorted[i]] = i;
			sorted.Sort(delegate(IndexEntry x, IndexEntry y)
			{
				int result = string.Compare(x.Text, y.Text, StringComparison.CurrentCultureIgnoreCase);
				return result != 0 ? result : order[x].CompareTo(order[y]);
			});
			return sorted;
		}

		/// <summary>
		/// Adds the paragraph of an entry (the term and the linked page numbers of its
		/// occurrences) and then those of its sub-entries.
		/// </summary>
		private void AddEntryParagraphs(IndexEntry entry, double indentMm)
		{
			RenderParagraph rp = new RenderParagraph(Document);
			rp.Style.AssignNonInheritedFrom(entry.Style);
			if (indentMm > 0)
				rp.Style.Spacing.Left = new Unit(indentMm, UnitTypeEnum.Mm);
			rp.Content.AddText(entry.Text);
			if (entry.HasOccurrences)
			{
				string pageNoTag = HyperlinkPageNoTag;
				bool first = true;
				foreach (IndexEntryOccurrence occurrence in entry.Occurrences)
				{
					if (occurrence.Location == null)
						continue;
					rp.Content.AddText(first ? _termDelimiter : _occurrenceDelimiter);
					ParagraphText pageNo = rp.Content.AddText(pageNoTag);
					pageNo.Hyperlink = occurrence.CreateHyperlink();
					first = false;
				}
			}
			Children.Add(rp);
			if (entry.HasSubEntries)
			{
				double stepMm = _levelIndent.ConvertUnit(UnitTypeEnum.Mm);
				foreach (IndexEntry subEntry in SortEntries(entry.SubEntries))
					AddEntryParagraphs(subEntry, indentMm + stepMm);
			}
		}

		/// <summary>
		/// Replaces the children of the index with the content generated from the entries.
		/// </summary>
		private void BuildContent()
		{
			while (HasChildren)
				Children.RemoveAt(Children.Count - 1);
			if (_entries == null || _entries.Count == 0)
				return;
			string heading = null;
			foreach (IndexEntry entry in SortEntries(_entries))
			{
				string text = entry.Text;
				string letter = text.Length == 0 ? string.Empty : char.ToUpper(text[0], System.Globalization.CultureInfo.CurrentCulture).ToString();
				if (letter != heading)
				{
					heading = letter;
					RenderText rt = new RenderText(Document);
					rt.Text = letter;
					rt.Style.AssignNonInheritedFrom(HeadingStyle);
					Children.Add(rt);
				}
				AddEntryParagraphs(entry, 0);
			}
		}

		internal override RenderFragment InternalBuildFragment()
		{
			int count = GetOwnedObjectCount();
			BuildContent();
			if (Document != null)
				Document.ProgressMax += GetOwnedObjectCount() - count;
			RenderAreaFragment fragment = new RenderAreaFragment(this);
			BuildMainFragmentProcessChildren(fragment);
			return fragment;
		}

		/// <summary>
		/// Copies the properties of another render object to this one, with the entries and
		/// settings of a source index.
		/// </summary>
		public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren,
			bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderIndex src = source as RenderIndex;
			if (src != null)
			{
				_entries = src._entries;
				_occurrenceDelimiter = src._occurrenceDelimiter;
				_termDelimiter = src._termDelimiter;
				_levelIndent = src._levelIndent;
				if (src._headingStyle != null)
					HeadingStyle.AssignNonInheritedFrom(src._headingStyle);
				if (src._entryStyles != null)
				{
					for (int i = 0; i < src._entryStyles.Count; i++)
						EntryStyles[i].AssignNonInheritedFrom(src._entryStyles.GetByIndex(i));
				}
			}
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets the terms of the index.
		/// </summary>
		public IndexEntryCollection Entries
		{
			get
			{
				if (_entries == null)
					_entries = new IndexEntryCollection(this);
				return _entries;
			}
		}

		/// <summary>
		/// Gets the styles of the levels of terms: item 0 for the terms, 1 for their sub-terms
		/// and so on. Reading an item past the end adds the missing styles.
		/// </summary>
		public IndexEntryStyles EntryStyles
		{
			get
			{
				if (_entryStyles == null)
					_entryStyles = new IndexEntryStyles(this);
				return _entryStyles;
			}
		}

		/// <summary>
		/// Gets the style of the heading letters.
		/// </summary>
		public Style HeadingStyle
		{
			get
			{
				if (_headingStyle == null)
				{
					_headingStyle = C1.FenleVel.Style.CreateInlineStyle(this);
					_headingStyle.AmbientParent = Style;
				}
				return _headingStyle;
			}
		}

		/// <summary>
		/// Gets or sets the text between two page numbers of a term.
		/// </summary>
		public string OccurrenceDelimiter
		{
			get { return _occurrenceDelimiter; }
			set { _occurrenceDelimiter = value; }
		}

		/// <summary>
		/// Gets or sets the text between a term and its first page number.
		/// </summary>
		public string TermDelimiter
		{
			get { return _termDelimiter; }
			set { _termDelimiter = value; }
		}

		/// <summary>
		/// Gets or sets how much each level of sub-terms is indented.
		/// </summary>
		public Unit LevelIndent
		{
			get { return _levelIndent; }
			set { _levelIndent = value; }
		}
		#endregion
	}
}
