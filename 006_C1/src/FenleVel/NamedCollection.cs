using System;
using System.ComponentModel;

namespace C1.FenleVel
{
	/// <summary>
	/// Base class of the items of a <see cref="NamedCollection"/>: an item with a name that is
	/// unique within its collection.
	/// </summary>
#if !EXPOSE_COLLECTIONS
	[EditorBrowsable(EditorBrowsableState.Never)]
#endif
	public abstract class NamedCollectionItem : IOwnedCollectionItem, ICloneable
	{
		private NamedCollection _owner;
		private string _name;

		/// <summary>
		/// Gets the collection the item is in, or null.
		/// </summary>
		[Browsable(false)]
		public NamedCollection Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets or sets the name of the item; the name must be unique within the collection.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { SetName(value); }
		}

		/// <summary>
		/// Called in <see cref="Name"/> property setter: checks that no other item of the
		/// collection has newName and sets it.
		/// </summary>
		/// <param name="newName">New name.</param>
		protected virtual void SetName(string newName)
		{
			if (_owner != null)
				_owner.CheckName(this, newName);
			SetNameInt(newName);
		}

		/// <summary>
		/// Sets the name without any check.
		/// </summary>
		protected void SetNameInt(string newName)
		{
			_name = newName;
		}

		/// <summary>
		/// Assigns the properties of source, except the name, to this item.
		/// </summary>
		public abstract void AssignFrom(NamedCollectionItem source);

		/// <summary>
		/// Creates a copy of the item that is in no collection: a new item of the same type with
		/// the same name, assigned from this one.
		/// </summary>
		public object Clone()
		{
			NamedCollectionItem item = (NamedCollectionItem)Activator.CreateInstance(GetType(), true);
			item.SetNameInt(_name);
			item.AssignFrom(this);
			return item;
		}

		object IOwnedCollectionItem.Owner
		{
			get { return _owner; }
			set { _owner = (NamedCollection)value; }
		}
	}

	/// <summary>
	/// Base class of the collections of named items: no two items have the same name.
	/// </summary>
#if !EXPOSE_COLLECTIONS
	[EditorBrowsable(EditorBrowsableState.Never)]
#endif
	public abstract class NamedCollection : OwnedCollection
	{
		internal NamedCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the NamedCollection class.
		/// </summary>
		/// <param name="owner">The object that owns the collection.</param>
		protected NamedCollection(ICollectionOwner owner)
			: base(owner)
		{
		}

		protected override Type GetItemType()
		{
			return typeof(NamedCollectionItem);
		}

		/// <summary>
		/// Gets the index of the item with the name, or -1; an empty name is never found.
		/// </summary>
		public int IndexOfName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return -1;
			for (int i = 0; i < InnerList.Count; i++)
				if (((NamedCollectionItem)InnerList[i]).Name == name)
					return i;
			return -1;
		}

		/// <summary>
		/// Throws if an item other than item has name.
		/// </summary>
		protected internal void CheckName(NamedCollectionItem item, string name)
		{
			int index = IndexOfName(name);
			if (index != -1 && InnerList[index] != item)
				throw new ArgumentException(string.Format(Strings.NamedCollection.Errors.NameAlreadyExists, name));
		}

		protected override void OnInsert(int index, object value)
		{
			CheckName((NamedCollectionItem)value, ((NamedCollectionItem)value).Name);
			base.OnInsert(index, value);
		}

		protected override void OnSet(int index, object oldValue, object newValue)
		{
			int other = IndexOfName(((NamedCollectionItem)newValue).Name);
			if (other != -1 && other != index)
				throw new ArgumentException(string.Format(Strings.NamedCollection.Errors.NameAlreadyExists, ((NamedCollectionItem)newValue).Name));
			base.OnSet(index, oldValue, newValue);
		}
	}
}
