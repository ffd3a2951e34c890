using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;

namespace C1.WPF.C1Schedule
{
	/// <summary>
	/// A single day cell of a calendar, or an empty cell of a weekday column.
	/// </summary>
	public class DaySlot : INotifyPropertyChanged
	{
		private readonly DateTime? _date;
		private readonly DayOfWeek _dayOfWeek;
		private readonly C1CalendarBase _calendar;
		private bool _isSelected;
		private bool _isBold;

		/// <summary>
		/// Initializes a slot for a date.
		/// </summary>
		public DaySlot(DateTime date, C1CalendarBase calendar)
		{
			_date = date.Date;
			_dayOfWeek = date.DayOfWeek;
			_calendar = calendar;
		}

		/// <summary>
		/// Initializes an empty slot of a weekday column.
		/// </summary>
		public DaySlot(DayOfWeek dayOfWeek, C1CalendarBase calendar)
		{
			_date = null;
			_dayOfWeek = dayOfWeek;
			_calendar = calendar;
		}

		/// <summary>
		/// Gets the date of the slot, or null for an empty slot.
		/// </summary>
		public DateTime? Date
		{
			get { return _date; }
		}

		/// <summary>
		/// Gets a value indicating whether the slot has no date.
		/// </summary>
		public bool Empty
		{
			get { return !_date.HasValue; }
		}

		/// <summary>
		/// Gets the day of the week of the slot.
		/// </summary>
		public DayOfWeek DayOfWeek
		{
			get { return _dayOfWeek; }
		}

		/// <summary>
		/// Gets the calendar owning the slot.
		/// </summary>
		public C1CalendarBase Calendar
		{
			get { return _calendar; }
		}

		/// <summary>
		/// Gets the day number of the slot's date, or an empty string for an empty slot.
		/// </summary>
		public string Text
		{
			get { return _date.HasValue ? _date.Value.Day.ToString(Culture) : string.Empty; }
		}

		/// <summary>
		/// Gets the abbreviated name of the slot's day of the week.
		/// </summary>
		public string DayOfWeekName
		{
			get { return Culture.DateTimeFormat.GetAbbreviatedDayName(_dayOfWeek); }
		}

		/// <summary>
		/// Gets a value indicating whether the slot's date is today.
		/// </summary>
		public bool IsToday
		{
			get { return _date.HasValue && _date.Value == DateTime.Today; }
		}

		/// <summary>
		/// Gets a value indicating whether the slot's date lies outside the calendar's month.
		/// </summary>
		public bool IsAdjacent
		{
			get { return _date.HasValue && _calendar != null && (_date.Value.Month != _calendar.Month || _date.Value.Year != _calendar.Year); }
		}

		/// <summary>
		/// Gets a value indicating whether the slot's date is selected.
		/// </summary>
		public bool IsSelected
		{
			get { return _isSelected; }
		}

		/// <summary>
		/// Gets a value indicating whether the slot's date is bolded.
		/// </summary>
		public bool IsBold
		{
			get { return _isBold; }
		}

		internal void SetSelection(bool value)
		{
			if (_isSelected != value)
			{
				_isSelected = value;
				OnPropertyChanged("IsSelected");
			}
		}

		internal void SetBold(bool value)
		{
			if (_isBold != value)
			{
				_isBold = value;
				OnPropertyChanged("IsBold");
			}
		}

		private CultureInfo Culture
		{
			get
			{
				CalendarHelper helper = _calendar != null ? _calendar.CalendarHelper : null;
				return helper != null ? helper.Culture : CultureInfo.CurrentCulture;
			}
		}

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	/// <summary>
	/// A read-only view of day slots that passes on the change notifications of its source.
	/// </summary>
	public class DaySlotCollection : IEnumerable<DaySlot>, INotifyCollectionChanged
	{
		private readonly ObservableCollection<DaySlot> _items;

		/// <summary>
		/// Initializes a new instance of the <see cref="DaySlotCollection"/> class over a list of slots.
		/// </summary>
		public DaySlotCollection(ObservableCollection<DaySlot> items)
		{
			_items = items;
			((INotifyCollectionChanged)_items).CollectionChanged += OnItemsCollectionChanged;
		}

		/// <summary>
		/// Gets the number of slots.
		/// </summary>
		public int Count
		{
			get { return _items.Count; }
		}

		/// <summary>
		/// Gets the slot at the specified index.
		/// </summary>
		public DaySlot this[int index]
		{
			get { return _items[index]; }
		}

		/// <summary>
		/// Occurs when the slots change.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			NotifyCollectionChangedEventHandler handler = CollectionChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Returns an enumerator over the slots.
		/// </summary>
		public IEnumerator<DaySlot> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}

	/// <summary>
	/// The item container of a <see cref="DaySlot"/>: a press selects the day in its calendar,
	/// dragging with the button down extends the selection.
	/// </summary>
	public class DaySlotPresenter : ListBoxItem
	{
		private DaySlot Slot
		{
			get { return Content as DaySlot; }
		}

		/// <summary>
		/// Selects the pressed day; Shift extends the selection, Ctrl toggles the day.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			DaySlot slot = Slot;
			if (slot == null || slot.Empty || slot.Calendar == null)
			{
				base.OnMouseLeftButtonDown(e);
				return;
			}

			ModifierKeys modifiers = Keyboard.Modifiers;
			SelectionCommand command = SelectionCommand.Select;
			if ((modifiers & ModifierKeys.Shift) != 0)
			{
				command = SelectionCommand.Extend;
			}
			else if ((modifiers & ModifierKeys.Control) != 0)
			{
				command = SelectionCommand.Toggle;
			}

			slot.Calendar.Focus();
			slot.Calendar.LeftButtonDown = true;
			slot.Calendar.SelectDate(slot.Date.Value, command);
			e.Handled = true;
		}

		/// <summary>
		/// Extends the selection to this day while the button is held down.
		/// </summary>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			DaySlot slot = Slot;
			if (slot != null && !slot.Empty && slot.Calendar != null
				&& slot.Calendar.LeftButtonDown && e.LeftButton == MouseButtonState.Pressed)
			{
				slot.Calendar.SelectDate(slot.Date.Value, SelectionCommand.Extend);
			}
		}
	}

	/// <summary>
	/// An observable collection whose change notifications can be held back during a batch of
	/// changes and are then raised once as a reset.
	/// </summary>
	public class DeferrableObservableCollection<T> : ObservableCollection<T>
	{
		private int _updateCount;
		private bool _changed;

		/// <summary>
		/// Starts a batch of changes. Calls nest.
		/// </summary>
		public void BeginUpdate()
		{
			_updateCount++;
		}

		/// <summary>
		/// Ends a batch of changes; the outermost call raises one reset notification if anything changed.
		/// </summary>
		public void EndUpdate()
		{
			if (_updateCount == 0)
			{
				return;
			}
			_updateCount--;
			if (_updateCount == 0 && _changed)
			{
				_changed = false;
				OnPropertyChanged(new PropertyChangedEventArgs("Count"));
				OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		/// <summary>
		/// Raises the change notification unless a batch is running.
		/// </summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (_updateCount > 0)
			{
				_changed = true;
				return;
			}
			base.OnCollectionChanged(e);
		}

		/// <summary>
		/// Raises the property change notification unless a batch is running.
		/// </summary>
		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (_updateCount > 0)
			{
				_changed = true;
				return;
			}
			base.OnPropertyChanged(e);
		}
	}
}
