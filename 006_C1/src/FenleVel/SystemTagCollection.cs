/*
 * A fixed collection of built-in system tags: page numbers and counts, dates, and the last file
 * and printer names. The constructor fills it through the inner list, bypassing OnInsert.
 * OnInsert, OnClear, OnRemove and OnSet all throw NotSupportedException, so the usual collection
 * operations cannot change the contents afterwards. Tags are looked up by position or by name.
 */
using System;
using Reporting = C1.FenleVel.DataBinding;
using System.ComponentModel;

namespace C1.FenleVel
{
	#region SystemTagCollection

	/// <summary>
	/// Represents a collection of TagSys objects.
	/// </summary>
	public class SystemTagCollection : NamedCollection
	{
		#region Constructor

		internal SystemTagCollection(ICollectionOwner owner)
			: base(owner)
		{
			// Add system tags
			AddTag(new TagPageNo());
			AddTag(new TagPageCount());
			AddTag(new TagPageX());
			AddTag(new TagPageXCount());
			AddTag(new TagPageY());
			AddTag(new TagPageYCount());
			AddTag(new TagHyperlinkPageNo());
			AddTag(new TagGeneratedDateTime());
			AddTag(new TagPrintedDateTime());
			AddTag(new TagLastFileName());
			AddTag(new TagLastPrinterName());
		}
		private void AddTag(TagSys tag)
		{
			// CheckName is run on the tag's name before the tag is stored, and the tag's owner is
			// then set to this collection.
			CheckName(tag, tag.Name);
			this.InnerList.Add(tag);
			((IOwnedCollectionItem)tag).Owner = this;
		}
		#endregion

		#region Internal members

		#region ICollection implementation
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override Type GetItemType()
		{
			// Reports TagSys as the item type the base collection works with.
			return typeof(TagSys);
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnClear()
		{
			throw new NotSupportedException();
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnInsert(int index, object value)
		{
			throw new NotSupportedException();
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnRemove(int index, object value)
		{
			throw new NotSupportedException();
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			throw new NotSupportedException();
		}
		#endregion
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the <see cref="TagSys"/> with the specified index.
		/// </summary>
		public TagSys this[int index]
		{
			get { return (TagSys)InnerList[index]; }
		}

		/// <summary>
		/// Gets the <see cref="TagSys"/> with the specified key.
		/// </summary>
		public TagSys this[string tagName]
		{
			get
			{
				int index = this.IndexOfName(tagName);
				// An unknown name returns null rather than throwing.
				if (index != -1)
					return this[index];
				return null;
			}
		}
		#endregion
}
	#endregion
}
