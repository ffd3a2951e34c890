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
