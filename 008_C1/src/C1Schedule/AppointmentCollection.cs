using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace C1.C1Schedule
{
	/// <summary>
	/// Collection of <see cref="Appointment"/> objects.
	/// </summary>
	public class AppointmentCollection : BaseCollection<Appointment>
	{
		private ActionCollection _actionCollection;
		private ContactCollection _contactCollection;
		private ReminderCollection _reminderCollection;
		private StatusCollection _statusCollection;
		private LabelCollection _labelCollection;
		private CategoryCollection _categoryCollection;
		private ResourceCollection _resourceCollection;
		private CalendarInfo _calendarInfo;
		private bool _enableReminders;
		private DayCollection _days;

		/// <summary>
		/// Keeps the shared lookup collections used by appointments for the lifetime of this
		/// collection. Reminders stay enabled until a bulk add turns them off.
		/// </summary>
		internal AppointmentCollection(object ownerInternal, ReminderCollection reminderCollection, StatusCollection statusCollection, LabelCollection labelCollection, CategoryCollection categoryCollection, ResourceCollection resourceCollection, ContactCollection contactCollection, CalendarInfo calendarInfo, ActionCollection actionCollection)
			: base(ownerInternal)
		{
			// The owner must be an AppointmentStorage, otherwise this cast throws. The day cache
			// is taken from its ScheduleStorage.
			_days = ((AppointmentStorage)ownerInternal).ScheduleStorage.Days;
			_actionCollection = actionCollection;
			_reminderCollection = reminderCollection;
			_statusCollection = statusCollection;
			_labelCollection = labelCollection;
			_categoryCollection = categoryCollection;
			_resourceCollection = resourceCollection;
			_contactCollection = contactCollection;
			_calendarInfo = calendarInfo;
			_enableReminders = true;
		}

		#region Events
		private EventHandler<AppointmentEventArgs> _appointmentRecurrenceStateChanged;
		internal event EventHandler<AppointmentEventArgs> AppointmentRecurrenceStateChanged
		{
			add { _appointmentRecurrenceStateChanged += value; }
			remove { _appointmentRecurrenceStateChanged -= value; }
		}
		/// <summary>
		/// Rebuilds the day cache for an appointment whose recurrence state flipped. A newly
		/// recurring appointment loses its single cached entry. One that stopped recurring loses
		/// every cached occurrence. Then FirstDate..LastTime is expanded again.
		/// </summary>
		internal void OnAppointmentRecurrenceStateChanged(object sender, AppointmentEventArgs e)
		{
			Appointment appointment = e.Appointment;
			if (appointment.IsRecurring)
			{
				_days.RemoveAppointment(appointment);
			}
			else
			{
				DateList datesInCache = _days.dates;
				// Walks dates backwards because RemoveAppointment can drop days from the date
				// list. The while loop re-clamps i when more than one date vanished, and the break
				// covers an emptied list.
				for (int i = datesInCache.Count - 1; i >= 0; i--)
				{
					while (i >= datesInCache.Count)
						i--;
					if (i < 0)
						break;
					DayItem datePair = _days.GetDay(datesInCache.Items[i]);
					for (int j = datePair.Appointments.Count - 1; j >= 0; j--)
					{
						Appointment app = datePair.Appointments[j];
						// Matches by Id as well as by reference, so occurrence objects built
						// earlier for the same series are removed even when they are different
						// instances.
						if (app.ParentRecurrence == appointment || 
							app == appointment ||
							app.Id == appointment.Id ||
							(app.ParentRecurrence != null && app.ParentRecurrence.Id == appointment.Id))
						{
							_days.RemoveAppointment(app);
						}
					}
				}
			}

			AppointmentList occurrences = GetOccurrences(appointment, this.CalendarInfo.FirstDate, this.CalendarInfo.LastTime);
			for (int i = occurrences.Count, ind = 0; ind < i; ind++)
			{
				_days.AddAppointment(occurrences[ind]);
			}

			// ItemChanged is raised before AppointmentRecurrenceStateChanged subscribers run.
			this.ItemChanged(sender, new ItemEventArgs<Appointment>(e.Appointment));

			if (_appointmentRecurrenceStateChanged != null)
				_appointmentRecurrenceStateChanged(sender, e);
		}

		private CancelAppointmentEventHandler _appointmentCustomAction;
		internal event CancelAppointmentEventHandler AppointmentCustomAction
		{
			add { _appointmentCustomAction += value; }
			remove { _appointmentCustomAction -= value; }
		}
		internal void OnAppointmentCustomAction(object sender, CancelAppointmentEventArgs e)
		{
			if (_appointmentCustomAction != null)
				_appointmentCustomAction(sender, e);
		}

		private EventHandler<AppointmentEventArgs> _appointmentAdded;
		internal event EventHandler<AppointmentEventArgs> AppointmentAdded
		{
			add { _appointmentAdded += value; }
			remove { _appointmentAdded -= value; }
		}
		internal void OnAppointmentAdded(object sender, AppointmentEventArgs e)
		{
			if (_appointmentAdded != null)
				_appointmentAdded(sender, e);
		}

		private EventHandler<AppointmentEventArgs> _appointmentRemoved;
		internal event EventHandler<AppointmentEventArgs> AppointmentRemoved
		{
			add { _appointmentRemoved += value; }
			remove { _appointmentRemoved -= value; }
		}
		internal void OnAppointmentRemoved(object sender, AppointmentEventArgs e)
		{
			// Removing a recurring master strips only cached occurrences whose ParentRecurrence is
			// that exact instance. Matching here is by reference, not by Id.
			if (e.Appointment.IsRecurring)
			{
				DateList datesInCache = _days.dates;
				for (int i = datesInCache.Count - 1; i >= 0; i--)
				{
					while (i >= datesInCache.Count)
						i--;
					if (i < 0)
						break;
					DayItem datePair = _days.GetDay(datesInCache.Items[i]);
					for (int j = datePair.Appointments.Count - 1; j >= 0; j--)
					{
						Appointment app = datePair.Appointments[j];
						if (app.ParentRecurrence == e.Appointment)
						{
							_days.RemoveAppointment(app);
						}
					}
				}
			}
			else
			{
				_days.RemoveAppointment(e.Appointment);
			}

			// Removing an occurrence or exception changes its series, so the parent recurrence is
			// reported as changed.
			if (e.Appointment.RecurrenceState == RecurrenceStateEnum.Exception ||
				e.Appointment.RecurrenceState == RecurrenceStateEnum.Occurrence)
			{
				this.ItemChanged(sender, new ItemEventArgs<Appointment>(e.Appointment.ParentRecurrence));
			}

			if (_appointmentRemoved != null)
				_appointmentRemoved(sender, e);
		}


		private EventHandler<AppointmentEventArgs> _appointmentChanged;
		internal event EventHandler<AppointmentEventArgs> AppointmentChanged
		{
			add { _appointmentChanged += value; }
			remove { _appointmentChanged -= value; }
		}
		internal void OnAppointmentChanged(object sender, AppointmentEventArgs e)
		{
			Appointment appointment = e.Appointment;
			if (appointment.IsRecurring)
			{
				for (int i = _days.dates.Count - 1; i >= 0; i--)
				{
					while (i >= _days.dates.Count)
						i--;
					if (i < 0)
						break;
					DayItem datePair = _days.GetDay(_days.dates.Items[i]);
					for (int j = datePair.Appointments.Count - 1; j >= 0; j--)
					{
						Appointment app = datePair.Appointments[j];
						if (app.ParentRecurrence == appointment || 
							app == appointment ||
							app.Id == appointment.Id ||
							(app.ParentRecurrence != null && app.ParentRecurrence.Id == appointment.Id))
						{
							_days.RemoveAppointment(app);
						}
					}
				}
				// The pattern is marked stale before expanding, so the new occurrences reflect the
				// edited recurrence instead of previously computed ones.
				appointment.GetRecurrencePattern().MarkStale();
				AppointmentList occurrences = GetOccurrences(appointment, this.CalendarInfo.FirstDate, this.CalendarInfo.LastTime);
				for (int i = occurrences.Count, ind = 0; ind < i; ind++)
				{
					_days.AddAppointment(occurrences[ind]);
				}
			}
			else
			{
				// A single appointment is updated in place rather than removed and re-added.
				_days.UpdateAppointment(appointment);
			}

			// Occurrences and exceptions report the change against their parent recurrence;
			// everything else reports against itself.
			if (e.Appointment.RecurrenceState == RecurrenceStateEnum.Exception ||
				e.Appointment.RecurrenceState == RecurrenceStateEnum.Occurrence)
			{
				this.ItemChanged(sender, new ItemEventArgs<Appointment>(appointment.ParentRecurrence));
			}
			else 
			{
				this.ItemChanged(sender, new ItemEventArgs<Appointment>(appointment));
			}


			if (_appointmentChanged != null)
				_appointmentChanged(sender, e);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets <see cref="AppointmentStorage"/> object which owns this collection of appointments.
		/// </summary>
		public AppointmentStorage ParentStorage
		{
			get { return OwnerInternal as AppointmentStorage; }
		}

		internal ActionCollection Actions
		{
			get { return _actionCollection; }
		}
		internal StatusCollection Statuses
		{
			get { return _statusCollection; }
		}
		internal ContactCollection Contacts
		{
			get { return _contactCollection; }
		}
		internal ReminderCollection Reminders
		{
			get { return _reminderCollection; }
		}
		internal LabelCollection Labels
		{
			get { return _labelCollection; }
		}
		internal CategoryCollection Categories
		{
			get { return _categoryCollection; }
		}
		internal ResourceCollection Resources
		{
			get { return _resourceCollection; }
		}
		internal CalendarInfo CalendarInfo
		{
			get { return _calendarInfo; }
		}
		internal DayCollection Days
		{
			get { return _days; }
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Creates new Appointment and add it to the collection.
		/// </summary>
		/// <returns>Newly created appointment.</returns>
		public Appointment Add()
		{
			Appointment item = new Appointment();
			this.Add(item);
			return item;
		}
        /// <summary>
        /// Creates new Appointment and add it to the collection.
        /// </summary>
        /// <param name="start">The date and time that the appointment starts.</param>
        /// <param name="end">The date and time that the appointment ends.</param>
        /// <returns>Newly created appointment.</returns>
        public Appointment Add(DateTime start, DateTime end)
		{
			Appointment item = new Appointment(start, end);
			this.Add(item);
			return item;
		}
        /// <summary>
        /// Creates new Appointment and add it to the collection.
        /// </summary>
        /// <param name="start">The date and time that the appointment starts.</param>
        /// <param name="duration">The duration of the appointment.</param>
        /// <returns>Newly created appointment.</returns>
        public Appointment Add(DateTime start, TimeSpan duration)
		{
			Appointment item = new Appointment(start, duration);
			this.Add(item);
			return item;
		}
        /// <summary>
        /// Creates new Appointment and add it to the collection.
        /// </summary>
        /// <param name="start">The date and time that the appointment starts.</param>
        /// <param name="end">The date and time that the appointment ends.</param>
        /// <param name="subject">The subject of the appointment.</param>
        /// <returns>Newly created appointment.</returns>
        public Appointment Add(DateTime start, DateTime end, string subject)
		{
			Appointment item = new Appointment(start, end, subject);
			this.Add(item);
			return item;
		}
        /// <summary>
        /// Creates new Appointment and add it to the collection.
        /// </summary>
        /// <param name="start">The date and time that the appointment starts.</param>
        /// <param name="duration">The duration of the appointment.</param>
        /// <param name="subject">The subject of the appointment.</param>
        /// <returns>Newly created appointment.</returns>
        public Appointment Add(DateTime start, TimeSpan duration, string subject)
		{
			Appointment item = new Appointment(start, duration, subject);
			this.Add(item);
			return item;
		}

        /// <summary>
        /// Returns null for a non-recurring appointment; otherwise the pattern decides whether
        /// queryDate has an occurrence.
        /// </summary>
        internal static Appointment GetRecurrenceOccurrence(Appointment appt, DateTime queryDate, CalendarInfo ci)
        {
            if (!appt.IsRecurring)
                return null;

            return appt.GetRecurrencePattern().GetOccurrenceAppointment(queryDate, ci);
        }

		/// <summary>
		/// Gets list of appointments starting at <paramref name="start"/> and ending before <paramref name="end"/> .
		/// </summary>
		/// <param name="start">The date to search for appoinnments since.</param>
		/// <param name="end">The date to search for appoinnments up to.</param>
		/// <returns>List of appointments that follow the search criteria.</returns>
		public AppointmentList GetOccurrences(DateTime start, DateTime end)
		{
			AppointmentList appointments = new AppointmentList(this);
			for (int i = 0; i < this.Count; i++)
			{
				GetOccurrences(ref appointments, Items[i], start, end);
			}
			return appointments;
		}
		/// <summary>
		/// Gets list of appointments starting at <paramref name="start"/> and ending before <paramref name="end"/> .
		/// </summary>
		/// <param name="appointment">The appoinment, which pattern should be used for search for occurences.</param>
		/// <param name="start">The date to search for appoinnments since.</param>
		/// <param name="end">The date to search for appoinnments up to.</param>
		/// <returns>List of appointments that follow the search criteria and obtained from <paramref name="appointment"/> pattern.</returns>
		public AppointmentList GetOccurrences(Appointment appointment, DateTime start, DateTime end)
		{
			AppointmentList appointments = new AppointmentList(this);
			GetOccurrences(ref appointments, appointment, start, end);
			return appointments;
		}
		/// <summary>
		/// Appends every occurrence overlapping [startDate, endDate). That means Start &lt; endDate
		/// and End &gt; startDate, or a zero-length item starting exactly at startDate. Only a
		/// non-recurring match registers its reminder and action here.
		/// </summary>
		private void GetOccurrences(ref AppointmentList results, Appointment appointment, DateTime startDate, DateTime endDate)
		{
			if (appointment.IsRecurring)
			{
				RecurrencePattern recurrencePattern = appointment.GetRecurrencePattern();
				DateTime occurrenceStartDate = recurrencePattern.PatternStartDate;
				
                // The scan starts before the range so occurrences that begin earlier but run into
                // it are found. Example: startDate 10 March 00:00 with a two-day appointment gives
                // 8 March. Minus 6 days, days from 2 March on are queried.
                if (occurrenceStartDate < startDate)
				{
                    DateTime start = startDate.Subtract(appointment.Duration);
                    DateTime cache = start.AddDays(-6.0);

					occurrenceStartDate = cache.Date;
				}
                // Exceptions dated before the scan start pull it back, so moved exceptions are not
                // missed.
                foreach (Appointment exception in recurrencePattern.Exceptions)
				{
					if(exception.Start < occurrenceStartDate)
					{
						occurrenceStartDate = exception.Start.Date;
					}
				}
                // Equal bounds would make the daily loop run zero times. One extra minute makes it
                // query that day once.
                endDate = (occurrenceStartDate == endDate ? occurrenceStartDate.AddMinutes(1.0) : endDate);
                // One pattern query per day. Contains stops an occurrence returned for several
                // days from being added twice.
                for (; occurrenceStartDate < endDate; occurrenceStartDate = occurrenceStartDate.AddDays(1.0))
				{
					Appointment appt = GetRecurrenceOccurrence(appointment, occurrenceStartDate, _calendarInfo);
                    if (appt != null && !results.Contains(appt) && (appt.Start < endDate && appt.End > startDate || (appt.Duration.Ticks == 0 && appt.Start == startDate)))
						results.Add(appt);
				}
			}
            else if (appointment.Start < endDate && 
                     appointment.End > startDate || 
				     (appointment.Duration.Ticks == 0 && appointment.Start == startDate))
			{
				results.Add(appointment);
				if (appointment.Reminder != null)
					_reminderCollection.Add(appointment.Reminder);
				if (appointment.Action != null)
					_actionCollection.Add(appointment.Action);
			}

		}
        /// <summary>
        /// Rebuilds the day cache from all stored appointments for FirstDate..LastTime. With
        /// removeReminders, reminders and cache days are cleared and rebuilt; otherwise only cached
        /// appointments are dropped. Every pattern is marked stale so occurrences are recomputed.
        /// </summary>
        internal void Refresh(bool removeReminders)
        {
            try
            {
                _days.SuspendNotifications();
                if (removeReminders)
                {
                    Reminders.Clear();

                    _days.Clear();
                    _days.Rebuild();
                }
                else
                {
                    _days.ClearAppointments();
                }

                int i;
                Appointment appointment;
                for (i = 0; i < this.Count; i++)
                {
                    appointment = this.Items[i];
                    if (appointment.IsRecurring)
                        appointment.GetRecurrencePattern().MarkStale();
                }

                // get occurrences for the current range
                AppointmentList lst = GetOccurrences(this.CalendarInfo.FirstDate, this.CalendarInfo.LastTime);
                for (int j = lst.Count, ind = 0; ind < j; ind++)
                {
                    _days.AddAppointment(lst[ind]);
                }
            }
            finally
            {
                // Runs in finally so notifications resume even when expansion throws.
                _days.ResumeNotifications();
            }
            

        }

        /// <summary>
        /// Adds occurrences for from..to after the cache holds days for that range. Appointments
        /// already cached are not removed first.
        /// </summary>
        internal void RefreshRange(DateTime from, DateTime to)
        {
            try
            {
                _days.SuspendNotifications();
                _days.EnsureRange(from, to);

                // get occurrences for the current range
                AppointmentList lst = GetOccurrences(from, to);
                for (int j = lst.Count, ind = 0; ind < j; ind++)
                {
                    _days.AddAppointment(lst[ind]);
                }
            }
            finally
            {
                _days.ResumeNotifications();
            }
        }

		/// <summary>
		/// Puts the reminders of the stored one-time appointments into the reminder collection
		/// again, with their times set anew from the appointment starts; with removeOthers the
		/// collection is emptied first. Reminders of occurrences come back as the occurrences
		/// are computed.
		/// </summary>
		internal void SetReminders(bool removeOthers)
		{
			if (removeOthers)
				Reminders.Clear();
			for (int i = 0; i < this.Count; i++)
			{
				Appointment appointment = this.Items[i];
				if (appointment.Reminder == null || appointment.IsRecurring)
					continue;
				appointment.Reminder.Refresh();
				_reminderCollection.Add(appointment.Reminder);
			}
		}

		/// <summary>
		/// Gets list of appointments, conflicting with given appointment.
		/// </summary>
		/// <param name="appointment">The appointment to test for conflicts.</param>
		/// <returns>List of appointments that is in conflict with given appointment.</returns>
		public AppointmentList GetConflicts(Appointment appointment)
		{
			// Compares against stored appointments only; recurring series are not expanded into
			// occurrences here.
			AppointmentList conflictAppointments = new AppointmentList(this);
			for (int i = 0; i < this.Count; i++)
			{
				Appointment a = this.Items[i];
				if (!a.Equals(appointment) && Overlaps(a, appointment))
					conflictAppointments.Add(a);
			}
			return conflictAppointments;
		}

		/// <summary>
		/// Ranges are half-open, so back-to-back appointments do not conflict. For 9:00–10:00 and
		/// 10:00–11:00, 10:00 &gt;= 10:00 holds, so no overlap.
		/// </summary>
		private static bool Overlaps(Appointment left, Appointment right)
		{
			bool notOverlap = left.Start >= right.End || right.Start >= left.End;
			return !notOverlap;
		}
		#endregion

		#region AbstractCollection<Appointment> Members

		/// <summary>
		/// Clears the <see cref="AppointmentCollection"/> by removing all appointments in it.
		/// </summary>
		protected override void ClearItems()
		{
            // The cache is cleared once up front. Items are then removed one at a time from the
            // front, so each removal still goes through OnAppointmentRemoved.
            _days.ClearAppointments();

			while (Items.Count > 0)
				RemoveItem(0);
		}
		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the appointment to remove.</param>
		protected override void RemoveItem(int index)
		{
			Appointment app = Items[index];
			base.RemoveItem(index);

            // Cleared after leaving the list and before the removal event, so handlers see the
            // appointment as no longer stored.
            app.isStored = false;
            this.OnAppointmentRemoved(this, new AppointmentEventArgs(app));
		}

		/// <summary>
		/// Inserts a new item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The appointment to insert.</param>
		protected override void InsertItem(int index, Appointment item)
		{
			// Owner and stored flag are set before expansion. Occurrences reach the day cache
			// before the item itself is in the list.
			item.ParentCollection = this;
			item.isStored = true;

            AppointmentList occurrences = GetOccurrences(item, this.CalendarInfo.FirstDate, this.CalendarInfo.LastTime);
            for (int i = occurrences.Count, ind = 0; ind < i; ind++)
            {
                _days.AddAppointment(occurrences[ind]);
            }

			base.InsertItem(index, item);

			// Skipped while AddRange runs.
			if (_enableReminders)
				OnAppointmentAdded(this, new AppointmentEventArgs(item));
		}

		/// <summary>
		/// Replaces the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to replace.</param>
		/// <param name="item">The appointment at specified position.</param>
		protected override void SetItem(int index, Appointment item)
		{
			base.SetItem(index, item);
		}

		/// <summary>
		/// Adds the elements of the specified collection to the end of <see cref="C1ObservableCollection"/>. Reminders will be re-created after whole operation is completed.
		/// </summary>
		/// <param name="items">List of appointments to add to collection.</param>
		public override void AddRange(Appointment[] items)
		{
			// Suppresses per-item AppointmentAdded and clears existing reminders for the bulk
			// insert. The flag is restored after base.AddRange returns.
			_enableReminders = false;
			Reminders.Clear();
			base.AddRange(items);
			_enableReminders = true;
		}
		#endregion

	}
}
