/*
 * Keeps one DayItem per calendar day, keyed by its midnight date, and tracks in the DateList
 * `dates` which days hold at least one appointment not in the Removed recurrence state. Day items
 * are made on demand and classed as holiday, working or non-working from CalendarInfo. The
 * appointment add, update and remove calls keep each day's appointment list and `dates` in step,
 * and every change to `dates` surfaces as Changed unless notifications are suspended.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace C1.C1Schedule
{
	internal class DayCollection : KeyedCollection<DateTime, DayItem>
	{
		internal DateList dates;

		private CalendarInfo _info;
		private bool _suspendChanges;
		private EventHandler _changed;

		internal DayCollection(CalendarInfo info)
		{
			_info = info;
			dates = new DateList();
			dates.ListChanged += new EventHandler(dates_ListChanged);
		}

		/// <summary>
		/// Changes made while suspended are not queued, so ResumeNotifications raises a single
		/// Changed to cover them all.
		/// </summary>
		void dates_ListChanged(object sender, EventArgs e)
		{
			if (!_suspendChanges && _changed != null)
				_changed(this, null);
		}

		internal event EventHandler Changed
		{
			add { _changed += value; }
			remove { _changed -= value; }
		}

		internal void SuspendNotifications()
		{
			_suspendChanges = true;
		}

		/// <summary>
		/// Raises Changed once after resuming, even if nothing changed during the suspension.
		/// </summary>
		internal void ResumeNotifications()
		{
			_suspendChanges = false;
			dates_ListChanged(this, null);
		}

		/// <summary>
		/// Holidays are checked before work days, so a holiday on a work day is marked as a
		/// holiday; a day made here never gets both flags.
		/// </summary>
		private DayItem CreateDayItem(DateTime date)
		{
			date = date.Date;
			if (_info.Holidays.Contains(date))
			{
				return DayItem.CreateHoliday(date);
			}
			else if (_info.IsWorkDay(date))
			{
				return new DayItem(date);
			}
			else
			{
				return DayItem.CreateNonWorking(date);
			}
		}
		internal void Rebuild()
		{
			EnsureRange(_info.FirstDate, _info.LastTime);
		}
		internal void EnsureRange(DateTime start, DateTime end)
		{
			AddDays(CreateDates(start, end));
		}
		/// <summary>
		/// Steps one day at a time while start &lt;= end, comparing full times: a start at 10:00 on
		/// day D with an end at 09:00 on D+2 yields D and D+1 only.
		/// </summary>
		private List<DayItem> CreateDates(DateTime start, DateTime end)
		{
			List<DayItem> list = new List<DayItem>();
			while (start <= end)
			{
				list.Add(CreateDayItem(start.Date));
				start = start.AddDays(1);
			}
			return list;
		}
		/// <summary>
		/// Adds missing days from time back to, but not including, the first day of its week, and
		/// returns that first day; with WeekStart Monday and a Wednesday, it adds Wednesday and
		/// Tuesday and returns Monday.
		/// </summary>
		internal DateTime EnsureWeekStart(DateTime time)
		{
			time = time.Date;
			for (; time.DayOfWeek != _info.WeekStart; time = time.AddDays(-1))
			{
				if (!Contains(time))
					Add(CreateDayItem(time));
			}
			return time;
		}
		/// <summary>
		/// Adds missing days after time up to the last day of its week and returns that day; from a
		/// Wednesday with WeekStart Monday it adds Thursday to Sunday, and time itself is not
		/// added.
		/// </summary>
		internal DateTime EnsureWeekEnd(DateTime time)
		{
			time = time.Date;
			while (time.AddDays(1).DayOfWeek != _info.WeekStart)
			{
				time = time.AddDays(1);
				if (!Contains(time))
					Add(CreateDayItem(time));
			}
			return time;
		}
		/// <summary>
		/// A day that is already present keeps its existing item, and the passed item is dropped
		/// without touching `dates`.
		/// </summary>
		internal void AddDays(List<DayItem> items)
		{
			int count = items.Count;
			for (int i = 0; i < count; i++)
			{
				DayItem day = items[i];
				DateTime date = day.Date;
				if (!Contains(date))
				{
					Add(day);
					List<Appointment> appointments = day.Appointments;
					int cnt = appointments.Count;
					for (int a = 0; a < cnt; a++)
					{
						if (appointments[a].RecurrenceState != RecurrenceStateEnum.Removed)
						{
							dates.Add(date);
							break;
						}
					}
				}
			}
		}
		internal void AddAppointment(Appointment item)
		{
			DateTime date = item.Start.Date;
			// An appointment ending exactly at the midnight of its start day gets a one-minute
			// span so the loop still covers that day; otherwise the End day is covered only if End
			// falls after its midnight.
			DateTime end = item.End != date ? item.End : date.AddMinutes(1);
			while (date < end)
			{
				// Only days already in the collection receive the appointment, but `dates` is
				// marked for every day it spans.
				if (Contains(date))
				{
					List<Appointment> list = GetDay(date).Appointments;
					if (!list.Contains(item))
						list.Add(item);
				}
				if ( item.RecurrenceState != RecurrenceStateEnum.Removed )
					dates.Add(date);
				date = date.AddDays(1);
			}
		}
		internal void RemoveAppointment(Appointment item)
		{
			// The reminder is taken out of the parent collection before the appointment leaves the
			// day lists.
			if (item.Reminder != null)
				item.ParentCollection.Reminders.Remove(item.Reminder);
			for (int i = Count - 1; i >= 0; i--)
			{
				DayItem list = this[i];
				List<Appointment> list1 = list.Appointments;
				if (list1.Contains(item))
				{
					list1.Remove(item);
					if (list1.Count == 0)
						dates.Remove(list.Date);
				}
			}
		}
		internal void ClearAppointments()
		{
			// Drains `dates` from the front: each pass empties that day's appointment list,
			// dropping reminders, then removes the date.
			while (dates.Count > 0)
			{
				DayItem da = GetDay(dates.Items[0]);
				List<Appointment> list1 = da.Appointments;
				while (list1.Count > 0)
				{
					if ( list1[0].Reminder != null )
						list1[0].ParentCollection.Reminders.Remove(list1[0].Reminder);
					list1.RemoveAt(0);
				}
				dates.RemoveAt(0);
			}
		}
		/// <summary>
		/// Removes the appointment from every day, then re-adds it over its current span; unlike
		/// AddAppointment, GetDay here creates any missing day.
		/// </summary>
		internal void UpdateAppointment(Appointment item)
		{
			DayItem list;
			List<Appointment> list1;
			int i, count = Count;
			for (i = 0; i < count; i++)
			{
				list = this[i];
				list1 = list.Appointments;
				if (list1.Contains(item))
				{
					list1.Remove(item);
					if (list1.Count == 0)
						dates.Remove(list.Date);
				}
			}
			DateTime date = item.Start.Date;
			DateTime end = item.End != date ? item.End : date.AddMinutes(1);
			while (date < end)
			{
				GetDay(date).Appointments.Add(item);
				if (item.RecurrenceState != RecurrenceStateEnum.Removed)
					dates.Add(date);
				date = date.AddDays(1);
			}
		}
		/// <summary>
		/// Normalizes to midnight because keys are DayItem dates; a missing day is created and
		/// stored, so a day item is always returned.
		/// </summary>
		public DayItem GetDay(DateTime date)
		{
			date = date.Date;
			if (!Contains(date))
				Add(CreateDayItem(date));
			return base[date];
		}
		protected override void ClearItems()
		{
			dates.Clear();
			base.ClearItems();
		}
		/// <summary>
		/// Removing a day also drops its date from `dates`, as ClearItems does for all days.
		/// </summary>
		protected override void RemoveItem(int index)
		{
			dates.Remove(this[index].Date);
			base.RemoveItem(index);
		}
		protected override DateTime GetKeyForItem(DayItem item)
		{
			return item.Date;
		}
	}
}
