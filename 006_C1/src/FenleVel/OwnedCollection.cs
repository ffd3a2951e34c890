using System;
using System.Collections;
using System.ComponentModel;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Base class of the collections that have an owner. The owner (an <see cref="ICollectionOwner"/>)
	/// is told of every change, items that are <see cref="IOwnedCollectionItem"/> get the collection
	/// as their owner while they are in it, and only items of the type given by GetItemType can be added.
	/// </summary>
#if !EXPOSE_COLLECTIONS
	[EditorBrowsable(EditorBrowsableState.Never)]
#endif
	public abstract class OwnedCollection : CollectionBase
	{
		[C1ParentReference]
		private object _owner;

		internal OwnedCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the OwnedCollection class.
		/// </summary>
		/// <param name="owner">The object that owns the collection.</param>
		protected OwnedCollection(ICollectionOwner owner)
		{
			_owner = owner;
		}

		internal OwnedCollection(object owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Gets the object that owns the collection.
		/// </summary>
		[Browsable(false)]
		public object Owner
		{
			get { return _owner; }
		}

		internal void SetOwner(object owner)
		{
			_owner = owner;
		}

		private ICollectionOwner CollectionOwner
		{
			get { return _owner as ICollectionOwner; }
		}

		/// <summary>
		/// Gets the type that all items must be derived from; null allows any item.
		/// </summary>
		protected virtual Type GetItemType()
		{
			return null;
		}

		/// <summary>
		/// Gets the zero-based index of item, or -1.
		/// </summary>
		public int IndexOf(object item)
		{
			return InnerList.IndexOf(item);
		}

		/// <summary>
		/// Determines whether item is in the collection.
		/// </summary>
		public bool Contains(object item)
		{
			return InnerList.Contains(item);
		}

		protected int AddInt(object item)
		{
			return List.Add(item);
		}

		protected void InsertInt(int index, object item)
		{
			List.Insert(index, item);
		}

		protected void RemoveInt(object item)
		{
			if (!InnerList.Contains(item))
				throw new ArgumentException(Strings.OwnedCollection.Errors.ItemIsNotInCollection);
			List.Remove(item);
		}

		protected object GetByIndex(int index)
		{
			return InnerList[index];
		}

		protected void SetByIndex(int index, object item)
		{
			List[index] = item;
		}

		/// <summary>
		/// Adds an item read by the deserializer.
		/// </summary>
		internal void AddWhenDeserialize(object item)
		{
			AddInt(item);
		}

		/// <summary>
		/// Replaces the items of this collection with clones of the items of source; the items
		/// must be ICloneable.
		/// </summary>
		public virtual void AssignFrom(OwnedCollection source)
		{
			Clear();
			if (source == null)
				return;
			foreach (object item in source.InnerList)
			{
				ICloneable cloneable = item as ICloneable;
				if (cloneable == null)
					throw new InvalidOperationException(Strings.OwnedCollection.Errors.ItemIsNotCloneable);
				AddInt(cloneable.Clone());
			}
		}

		#region CollectionBase overrides

		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			Type itemType = GetItemType();
			if (itemType != null && !itemType.IsInstanceOfType(value))
				throw new ArgumentException(string.Format(Strings.OwnedCollection.Errors.InvalidItemType, value.GetType(), itemType));
		}

		/// <summary>
		/// Clear bypasses OnRemove, so the items are released from the collection here.
		/// </summary>
		protected override void OnClear()
		{
			base.OnClear();
			if (CollectionOwner != null)
				CollectionOwner.OnClear(this);
			foreach (object value in InnerList)
			{
				IOwnedCollectionItem item = value as IOwnedCollectionItem;
				if (item != null && item.Owner == this)
					item.Owner = null;
			}
		}

		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			if (CollectionOwner != null)
				CollectionOwner.OnClearComplete(this);
		}

		protected override void OnInsert(int index, object value)
		{
			base.OnInsert(index, value);
			IOwnedCollectionItem item = value as IOwnedCollectionItem;
			if (item != null && item.Owner != null && item.Owner != this)
				throw new ArgumentException(Strings.OwnedCollection.Errors.ItemAlreadyHasOwner);
			if (CollectionOwner != null)
				CollectionOwner.OnInsert(this, index, value);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			IOwnedCollectionItem item = value as IOwnedCollectionItem;
			if (item != null)
				item.Owner = this;
			if (CollectionOwner != null)
				CollectionOwner.OnInsertComplete(this, index, value);
		}

		protected override void OnRemove(int index, object value)
		{
			base.OnRemove(index, value);
			if (CollectionOwner != null)
				CollectionOwner.OnRemove(this, index, value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			IOwnedCollectionItem item = value as IOwnedCollectionItem;
			if (item != null && item.Owner == this)
				item.Owner = null;
			if (CollectionOwner != null)
				CollectionOwner.OnRemoveComplete(this, index, value);
		}

		protected override void OnSet(int index, object oldValue, object newValue)
		{
			base.OnSet(index, oldValue, newValue);
			IOwnedCollectionItem item = newValue as IOwnedCollectionItem;
			if (item != null && item.Owner != null && item.Owner != this)
				throw new ArgumentException(Strings.OwnedCollection.Errors.ItemAlreadyHasOwner);
			if (CollectionOwner != null)
				CollectionOwner.OnSet(this, index, oldValue, newValue);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			IOwnedCollectionItem oldItem = oldValue as IOwnedCollectionItem;
			if (oldItem != null && oldItem.Owner == this)
				oldItem.Owner = null;
			IOwnedCollectionItem newItem = newValue as IOwnedCollectionItem;
			if (newItem != null)
				newItem.Owner = this;
			if (CollectionOwner != null)
				CollectionOwner.OnSetComplete(this, index, oldValue, newValue);
		}

		#endregion
	}
}
