namespace C1.FenleVel
{
	/// <summary>
	/// Represents an owned collection that raises events before and after its contents change.
	/// </summary>
	public class EventCollection : OwnedCollection
	{
		private EventCollectionChangeEventHandler _changing;
		private EventCollectionChangeEventHandler _changed;

		internal EventCollection() : base()
		{
		}

		/// <summary>
		/// Creates new instance of the <see cref="EventCollection"/> class.
		/// </summary>
		/// <param name="owner">An <see cref="ICollectionOwner"/> object that owns this collection.</param>
		public EventCollection(ICollectionOwner owner) : base(owner)
		{
		}

		/// <overload>OnClear() and OnClearComplete()</overload>
		/// <summary>
		/// Performs additional custom processes before clearing the contents of the <see cref="OwnedCollection"/> instance.
		/// </summary>
		/// <remarks>
		/// Raises the <see cref="Changing"/> event with the Reset change type.
		/// </remarks>
		protected override void OnClear()
		{
			base.OnClear();
			if (_changing != null)
			{
				// A clear carries no item data; both items are null and the index is -1.
				_changing(this, new EventCollectionChangeEventArgs(EventCollectionChangeTypeEnum.Reset, null, null, -1));
			}
		}

		/// <summary>
		/// Performs additional custom processes after clearing the contents of the <see cref="OwnedCollection"/> instance.
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			if (_changed != null)
			{
				_changed(this, new EventCollectionChangeEventArgs(EventCollectionChangeTypeEnum.Reset, null, null, -1));
			}
		}

		/// <overload>OnInsert() and OnInsertComplete()</overload>
		/// <summary>
		/// Performs additional custom processes when inserting a new element into the <see cref="OwnedCollection"/> instance. 
		/// </summary>
		/// <param name="index">The zero-based index at which value can be inserted.</param>
		/// <param name="value">The new value of the element to insert.</param>
		/// <remarks>
		/// Raises the <see cref="Changing"/> event with the InsertItem change type.
		/// </remarks>
		protected override void OnInsert(int index, object value)
		{
			base.OnInsert(index, value);
			if (_changing != null)
			{
				// An insert reports null as the old item and the inserted value as the new one.
				_changing(this, new EventCollectionChangeEventArgs(EventCollectionChangeTypeEnum.InsertItem, null, value, index));
			}
		}

		/// <summary>
		/// Performs additional custom processes when the new element was succesfully inserted into the <see cref="OwnedCollection"/> instance. 
		/// </summary>
		/// <param name="index">The zero-based index at which value was inserted.</param>
		/// <param name="value">The new value of the element that has been inserted.</param>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			if (_changed != null)
			{
				_changed(this, new EventCollectionChangeEventArgs(EventCollectionChangeTypeEnum.InsertItem, null, value, index));
			}
		}

		/// <overload>OnRemove() and OnRemoveComplete()</overload>
		/// <summary>
		/// Performs additional custom processes when removing an element from the
		/// <see cref="OwnedCollection"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		/// <param name="value">The value of the element to remove.</param>
		/// <remarks>
		/// Raises the <see cref="Changing"/> event with the DeleteItem change type.
		/// </remarks>
		protected override void OnRemove(int index, object value)
		{
			base.OnRemove(index, value);
			if (_changing != null)
			{
				// A removal reports the removed value as the old item and null as the new one.
				_changing(this, new EventCollectionChangeEventArgs(EventCollectionChangeTypeEnum.DeleteItem, value, null, index));
			}
		}

		/// <summary>
		/// Performs additional custom processes when the element is being succesfully removed from the
		/// <see cref="OwnedCollection"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index of the removed element.</param>
		/// <param name="value">The value of the element that has been removed.</param>
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			if (_changed != null)
			{
				_changed(this, new EventCollectionChangeEventArgs(EventCollectionChangeTypeEnum.DeleteItem, value, null, index));
			}
		}


		/// <overload>OnSet() and OnSetComplete()</overload>
		/// <summary>
		/// Performs additional custom processes when setting a value in the <see cref="OwnedCollection"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which oldValue can be found.</param>
		/// <param name="oldValue">The value to replace with newValue.</param>
		/// <param name="newValue">The new value of the element at index.</param>
		/// <remarks>
		/// Raises the <see cref="Changing"/> event with the SetItem change type.
		/// </remarks>
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			base.OnSet(index, oldValue, newValue);
			if (_changing != null)
			{
				// A replacement reports both the old and new values at the same index.
				_changing(this, new EventCollectionChangeEventArgs(EventCollectionChangeTypeEnum.SetItem, oldValue, newValue, index));
			}
		}

		/// <summary>
		/// Performs additional custom processes after setting a value in the <see cref="OwnedCollection"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which oldValue was found.</param>
		/// <param name="oldValue">The value that was replaced.</param>
		/// <param name="newValue">The new value of the element at index.</param>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			if (_changed != null)
			{
				_changed(this, new EventCollectionChangeEventArgs(EventCollectionChangeTypeEnum.SetItem, oldValue, newValue, index));
			}
		}

		/// <summary>
		/// Occurs before the contents of the collection change.
		/// </summary>
		public event EventCollectionChangeEventHandler Changing
		{
			// Handlers are kept in private fields so that a missing subscriber costs only a null
			// check at each change.
			add { _changing += value; }
			remove { _changing -= value; }
		}

		/// <summary>
		/// Occurs after the contents of the collection have changed.
		/// </summary>
		public event EventCollectionChangeEventHandler Changed
		{
			add { _changed += value; }
			remove { _changed -= value; }
		}
	}
}
