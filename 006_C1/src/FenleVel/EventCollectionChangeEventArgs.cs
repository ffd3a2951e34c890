using System;

namespace C1.FenleVel
{
	/// <summary>
	/// Provides access to event data of the <see cref="EventCollection"/> events.
	/// </summary>
	public class EventCollectionChangeEventArgs : EventArgs
	{
		/// <summary>
		/// Holds the data for one change; the fields are set only in the constructor and never
		/// change afterwards.
		/// </summary>
		private EventCollectionChangeTypeEnum _changeType;
		private object _oldItem;
		private object _newItem;
		private int _index;

		/// <summary>
		/// Initializes an instance of the <see cref="EventCollectionChangeEventArgs"/> class.
		/// </summary>
		/// <param name="changeType">The member of the <see cref="EventCollectionChangeTypeEnum"/> enumeration which represents which type of the event is raised.</param>
		/// <param name="oldItem">The item in the collection which was subject to change.</param>
		/// <param name="newItem">The new value of the item in the collection.</param>
		/// <param name="index">The index at which the item was changed - zero based.</param>
		public EventCollectionChangeEventArgs(EventCollectionChangeTypeEnum changeType, object oldItem, object newItem, int index)
		{
			_changeType = changeType;
			_oldItem = oldItem;
			_newItem = newItem;
			_index = index;
		}

		/// <summary>
		/// Initializes an instance of the <see cref="EventCollectionChangeEventArgs"/> class.
		/// </summary>
		public EventCollectionChangeEventArgs() : this(EventCollectionChangeTypeEnum.Reset, null, null, -1) { }

		/// <summary>
		/// Gets the <see cref="EventCollectionChangeTypeEnum"/> that caused the event.
		/// </summary>
		public EventCollectionChangeTypeEnum ChangeType
		{
			get { return _changeType; }
		}
		
		/// <summary>
		/// Gets the old item value.
		/// </summary>
		public object OldItem
		{
			get { return _oldItem; }
		}

		/// <summary>
		/// Gets the new item value.
		/// </summary>
		public object NewItem
		{
			get { return _newItem; }
		}

		/// <summary>
		/// Gets the index of the item that was caused the event.
		/// </summary>
		public object Index
		{
			// The index is returned boxed as object; -1 means a reset with no single item.
			get { return _index; }
		}
	}
}
