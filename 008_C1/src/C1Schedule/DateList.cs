using System;
using System.Collections.Generic;

namespace C1.C1Schedule
{
	/// <summary>
	/// The sorted list of dates without duplicates.
	/// </summary>
	public class DateList
	{
		/// <summary>
		/// Kept sorted and free of duplicates, each value a date without time, so binary search
		/// gives both lookup and the insert position.
		/// </summary>
		private List<DateTime> _items;
		private EventHandler _listChanged;

		internal event EventHandler ListChanged
		{
			add { _listChanged += value; }
			remove { _listChanged -= value; }
		}

		private void OnListChanged()
		{
			if (_listChanged != null)
				_listChanged(this, null);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DateList"/> class.
		/// </summary>
		public DateList()
		{
			_items = new List<DateTime>();
		}

		/// <summary>
		/// Adds the date part of the specified value, if it is not in the list yet.
		/// </summary>
		/// <param name="item">The date to add.</param>
		public void Add(DateTime item)
		{
			item = item.Date;
			int index = _items.BinarySearch(item);
			if (index >= 0)
				return;
			// A negative BinarySearch result is the bitwise complement of the insertion point; for
			// items [1 Jan, 5 Jan] and 3 Jan the result is ~1, so it is inserted at index 1.
			_items.Insert(~index, item);
			OnListChanged();
		}

		/// <summary>
		/// Removes all dates from the list.
		/// </summary>
		public void Clear()
		{
			_items.Clear();
			OnListChanged();
		}

		/// <summary>
		/// Removes the date part of the specified value from the list.
		/// </summary>
		/// <param name="item">The date to remove.</param>
		public void Remove(DateTime item)
		{
			_items.Remove(item.Date);
			// The change event is raised even when the date was not in the list.
			OnListChanged();
		}

		/// <summary>
		/// Removes the date at the specified index.
		/// </summary>
		/// <param name="index">The index of the date to remove.</param>
		public void RemoveAt(int index)
		{
			_items.RemoveAt(index);
			OnListChanged();
		}

		/// <summary>
		/// Gets the number of dates in the list.
		/// </summary>
		public int Count
		{
			get { return _items.Count; }
		}

		/// <summary>
		/// Gets the date at the specified index.
		/// </summary>
		/// <param name="index">The index of the date, in ascending date order.</param>
		public DateTime this[int index]
		{
			get { return _items[index]; }
		}

		/// <summary>
		/// Gets the underlying list of dates.
		/// </summary>
		public List<DateTime> Items
		{
			get { return _items; }
		}

		/// <summary>
		/// Determines whether the list contains the date part of the specified value.
		/// </summary>
		/// <param name="item">The date to look for.</param>
		/// <returns>True if the date is in the list; otherwise, false.</returns>
		public bool Contains(DateTime item)
		{
			return _items.BinarySearch(item.Date) >= 0;
		}

		/// <summary>
		/// Determines whether the list contains any of the specified dates.
		/// </summary>
		/// <param name="days">The dates to look for.</param>
		/// <returns>True if at least one date is in the list; otherwise, false.</returns>
		public bool Contains(DateTime[] days)
		{
			foreach (DateTime day in days)
			{
				// Unlike the single-date overload, these values are not cut to their date part, so
				// a value with a time of day never matches.
				if (_items.BinarySearch(day) >= 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether the list contains any of the specified dates.
		/// </summary>
		/// <param name="days">The dates to look for.</param>
		/// <returns>True if at least one date is in the list; otherwise, false.</returns>
		public bool Contains(IList<DateTime> days)
		{
			foreach (DateTime day in days)
			{
				if (_items.BinarySearch(day) >= 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the closest date in the list before the specified one.
		/// </summary>
		/// <param name="item">The date to start from.</param>
		/// <returns>The previous date, or DateTime.MinValue if there is none.</returns>
		public DateTime GetPreviousDate(DateTime item)
		{
			// On an exact match the index points at the item itself, so index - 1 is strictly
			// earlier; for [1, 5, 9 Jan] and 5 Jan the result is 1 Jan.
			int index = _items.BinarySearch(item.Date);
			if (index < 0)
				index = ~index;
			if (index == 0)
				return DateTime.MinValue;
			return _items[index - 1];
		}

		/// <summary>
		/// Gets the closest date in the list after the specified one.
		/// </summary>
		/// <param name="item">The date to start from.</param>
		/// <returns>The next date, or DateTime.MaxValue if there is none.</returns>
		public DateTime GetNextDate(DateTime item)
		{
			// Searching from the following day skips the given date itself; for [1, 5, 9 Jan] and
			// 5 Jan the result is 9 Jan.
			int index = _items.BinarySearch(item.Date.AddDays(1));
			if (index < 0)
				index = ~index;
			if (index == _items.Count)
				return DateTime.MaxValue;
			return _items[index];
		}
	}
}
