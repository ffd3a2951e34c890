using System;

namespace C1.C1Schedule
{
	/// <summary>
	/// Provides data for the event handlers of various C1Schedule events.
	/// </summary>
	internal class ItemEventArgs<T0> : EventArgs
	{
		private T0 _item;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ItemEventArgs"/> class.
		/// </summary>
		/// <param name="item">Item being changed.</param>
		internal ItemEventArgs(T0 item)
		{
			// AppointmentCollection passes the parent recurrence here when an occurrence or
			// exception changes.
			_item = item;
		}
		/// <summary>
		/// Gets item being changed.
		/// </summary>
		internal T0 Item
		{
			get { return _item; }
		}
	}
}
