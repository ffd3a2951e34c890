using System;
using System.ComponentModel;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents the dictionary of a <see cref="C1PrintDocument"/>: a collection of named
	/// <see cref="DictionaryItem"/> objects (images, icons) that styles and render objects refer to
	/// by name, so that each is stored in the document only once.
	/// </summary>
	public class Dictionary : OwnedCollection
	{
		internal Dictionary()
		{
		}

		internal Dictionary(ICollectionOwner owner)
			: base(owner)
		{
		}

		protected override Type GetItemType()
		{
			return typeof(DictionaryItem);
		}

		/// <summary>
		/// Throws when the item has no name or when another item of the dictionary has its name.
		/// </summary>
		internal void CheckItemName(DictionaryItem item, string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException(Strings.DictionaryItem.Errors.NameCantBeNullOrEmpty);
			int index = IndexOfName(name);
			if (index != -1 && !ReferenceEquals(InnerList[index], item))
				throw new ArgumentException(string.Format(Strings.Dictionary.Errors.NameAlreadyExists, name));
		}

		protected override void OnInsert(int index, object value)
		{
			DictionaryItem item = (DictionaryItem)value;
			CheckItemName(item, item.Name);
			base.OnInsert(index, value);
		}

		protected override void OnSet(int index, object oldValue, object newValue)
		{
			DictionaryItem item = (DictionaryItem)newValue;
			if (string.IsNullOrEmpty(item.Name))
				throw new ArgumentException(Strings.DictionaryItem.Errors.NameCantBeNullOrEmpty);
			int other = IndexOfName(item.Name);
			if (other != -1 && other != index)
				throw new ArgumentException(string.Format(Strings.Dictionary.Errors.NameAlreadyExists, item.Name));
			base.OnSet(index, oldValue, newValue);
		}

		/// <summary>
		/// Gets the index of the item with the specified name, or -1.
		/// </summary>
		public int IndexOfName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return -1;
			for (int i = 0; i < InnerList.Count; i++)
			{
				if (((DictionaryItem)InnerList[i]).Name == name)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Returns true if the dictionary has an item with the specified name.
		/// </summary>
		public bool ContainsItemName(string name)
		{
			return IndexOfName(name) != -1;
		}

		/// <summary>
		/// Adds an item to the dictionary; its name must be unique.
		/// </summary>
		/// <returns>The index of the item.</returns>
		public int Add(DictionaryItem item)
		{
			return AddInt(item);
		}

		/// <summary>
		/// Inserts an item at the specified index; its name must be unique.
		/// </summary>
		public void Insert(int index, DictionaryItem item)
		{
			InsertInt(index, item);
		}

		/// <summary>
		/// Removes an item from the dictionary.
		/// </summary>
		public void Remove(DictionaryItem item)
		{
			RemoveInt(item);
		}

		/// <summary>
		/// Gets or sets the item at the specified index.
		/// </summary>
		public DictionaryItem this[int index]
		{
			get { return (DictionaryItem)GetByIndex(index); }
			set { SetByIndex(index, value); }
		}

		/// <summary>
		/// Gets the item with the specified name, or null if there is none.
		/// </summary>
		public DictionaryItem this[string name]
		{
			get
			{
				int index = IndexOfName(name);
				return index == -1 ? null : (DictionaryItem)InnerList[index];
			}
		}
	}
}
