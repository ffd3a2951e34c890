/*
 * Holds the recurrence rule of one owner appointment and turns it into occurrences, either as
 * dates (CountOccurrenceOn, MatchesDate, GetOccurrenceDates) or as appointment objects from
 * GetOccurrenceAppointment, which looks at stored occurrences, removed dates and exceptions before
 * it computes a new one. Derived state (the sorted _daysOfWeek list, _weekStart, _evaluationEnd
 * and the running _countedOccurrences) is rebuilt lazily by UpdateInfo while _updatingInfo is set,
 * and MarkStale sets that flag again after changes. CountOccurrenceOn, GetOccurrenceDates and
 * GetDescription refresh the state before they use it. Property setters report changes through
 * OnPropertyChanged, which marks the state stale, drops exceptions once the pattern has been
 * evaluated, and empties the cached description. The pattern round-trips through XML, where
 * default values are left out, and through ISerializable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Windows;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Security.Permissions;
using C1.C1Schedule;
using C1.WPF;
using C1.WPF.C1Schedule;
using C1.WPF.Localization;
namespace C1.C1Schedule
{
	/// <summary>
	/// Represents a recurrence pattern of an appointment.
	/// </summary>
    [Serializable]
    public class RecurrencePattern : INotifyPropertyChanged, ISerializable
    {
        #region fields

        /// <summary>
        /// The handler delegate is kept out of binary serialization, so listeners do not travel
        /// with a serialized pattern. Both event declarations below add to and remove from this one
        /// delegate.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// The owner's ParentCollection supplies the day index, reminders and actions used when
        /// occurrences are built, and the owner's Id is how stored occurrences are tied back to
        /// this pattern.
        /// </summary>
        Appointment _owner;
        RecurrenceTypeEnum _recurrenceType;
        /// <summary>
        /// The Interval setter keeps this in 1..999. XML and binary reading store the value they
        /// read as it is.
        /// </summary>
        int _interval;
        /// <summary>
        /// A positive value limits the pattern to that many occurrences, counted by
        /// CountOccurrenceOn. Setting it positive through the property also clears _noEndDate.
        /// </summary>
        int _occurrences;

        /// <summary>
        /// This is added to _occurrences wherever the limit is checked, so a count-limited pattern
        /// yields that many extra dates. ResetState(true) sets it back to 0.
        /// </summary>
        internal int adjustedOccurrenceCount;
        /// <summary>
        /// The stored flag form of the selected days; UpdateInfo expands it into _daysOfWeek.
        /// </summary>
        WeekDaysEnum _dayOfWeekMask;
        /// <summary>
        /// During evaluation this is clamped to the length of the month being tested, so 31 means
        /// the last day in shorter months.
        /// </summary>
        int _dayOfMonth;
        int _monthOfYear;
        bool _noEndDate;
        /// <summary>
        /// Changed occurrences that replace the computed occurrence on their date. Together with
        /// _removed, they count toward an occurrence limit, because UpdateInfo starts
        /// _countedOccurrences from the combined size of both lists.
        /// </summary>
        AppointmentList _exceptions;
        /// <summary>
        /// Appointments marking dates whose occurrence has been deleted; a lookup on such a date
        /// yields no occurrence.
        /// </summary>
        AppointmentList _removed;
        WeekOfMonthEnum _instance;
        /// <summary>
        /// Only the time of day of this value is used when an occurrence is built on another date.
        /// </summary>
        DateTime _start;
        TimeSpan _duration;
        /// <summary>
        /// The first day that can match; earlier dates are rejected before any type-specific test
        /// runs.
        /// </summary>
        DateTime _patternStartDate;
        DateTime _patternEndDate;

        /// <summary>
        /// The last date that can still match when the pattern has an end. It is the pattern end
        /// date in end-date mode, or DateTime.MaxValue while a count limit is being counted, and
        /// then the date of the last counted occurrence.
        /// </summary>
        DateTime _evaluationEnd;
        /// <summary>
        /// The first day of the calendar week that holds the pattern start; Weekly tests measure
        /// whole weeks from it.
        /// </summary>
        DateTime _weekStart;
        /// <summary>
        /// The sorted expansion of _dayOfWeekMask built by UpdateInfo. The DayOfWeekMask setter
        /// empties it, and it stays empty until the next rebuild.
        /// </summary>
        List<System.DayOfWeek> _daysOfWeek;
        /// <summary>
        /// While true, the derived fields are out of date, and the next refreshing call runs
        /// UpdateInfo before it uses them.
        /// </summary>
        bool _updatingInfo;
        /// <summary>
        /// Text cache for GetDescription; an empty string means the text must be rebuilt.
        /// </summary>
        string _description;
        CalendarInfo _info;
        /// <summary>
        /// For a count-limited pattern, the occurrences found so far plus the stored exceptions and
        /// removed dates. MarkStale sets it to zero.
        /// </summary>
        int _countedOccurrences;
        /// <summary>
        /// Set while CountOccurrenceOn pre-counts the days before the calendar's first date, so the
        /// recursive calls it makes do not start that pre-count again.
        /// </summary>
        bool _stub;
        #endregion
        #region ctors

        /// <summary>
        /// Starts as a weekly pattern with no days, interval 1 and no end, copying the start and
        /// duration from the owner. The stored end date is two months after the start and applies
        /// only once NoEndDate is cleared. _updatingInfo starts true, so the first evaluation runs
        /// UpdateInfo, and no property change can clear exceptions before that first evaluation.
        /// </summary>
        internal RecurrencePattern(Appointment owner)
		{
			_owner = owner;

            _recurrenceType = RecurrenceTypeEnum.Weekly;
            _dayOfWeekMask = WeekDaysEnum.None;
            _interval = 1;

            _instance = WeekOfMonthEnum.First;
            _dayOfMonth = 1;
            _monthOfYear = 1;
            _noEndDate = true;

            _start = _patternStartDate = owner.Start;
            _evaluationEnd = _patternEndDate = _patternStartDate.AddMonths(2);
            _duration = owner.Duration;
            _occurrences = 0;

            _exceptions = new AppointmentList(owner.ParentCollection);
            _removed = new AppointmentList(owner.ParentCollection);
            _daysOfWeek = new List<System.DayOfWeek>();
            _description = "";
            _updatingInfo = true;
		}
        #endregion

        /// <summary>
        /// Gets the collection of modified occurrences that replace
        /// some of the occurrences defined by this pattern.
        /// </summary>
		public AppointmentList Exceptions
		{
			get { return _exceptions; }
		}

        /// <summary>
        /// Gets the collection of removed occurrences.
        /// </summary>
		public AppointmentList RemovedOccurrences
		{
			get { return _removed; }
		}

		/// <summary>
		/// Setting the owner points both lists at the new owner's collection, or at null. Each
		/// stored appointment that has no parent recurrence gets the new owner as its parent; a
		/// parent that is already set is kept.
		/// </summary>
		internal Appointment Owner
		{
			get{
                return _owner;
            }
			set{
                _owner = value;
                _removed.ParentCollection = _exceptions.ParentCollection =
                    _owner == null ? null : _owner.ParentCollection;
                foreach (Appointment app in _exceptions)
                {
                    app.ParentRecurrence = app.ParentRecurrence ?? _owner;
                }
                foreach (Appointment app in _removed)
                {
                    app.ParentRecurrence = app.ParentRecurrence ?? _owner;
                }
			}
		}

		/// <summary>
		/// The getter creates a default CalendarInfo on first use. The setter marks the state stale
		/// only when a different instance is assigned, so passing the same object to every
		/// evaluation call keeps the running count instead of restarting it.
		/// </summary>
		internal CalendarInfo Info
		{
			get
			{
				_info = _info ?? new CalendarInfo();
				return _info;
			}
			set
			{
				if (_info != value)
				{
					_info = value;
					MarkStale();
				}

			}
		}

        #region INotifyPropertyChanged

		/// <summary>
		/// A private event with the same accessors as the interface event below; both share
		/// _propertyChanged.
		/// </summary>
		event PropertyChangedEventHandler PropertyChanged
		{
			add{
                _propertyChanged += value;
            }
			remove{
                _propertyChanged -= value;
            }
		}

		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			add{
                _propertyChanged += value;
            }
			remove{
                _propertyChanged -= value;
            }
		}

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
            // Once the pattern has been evaluated, any change other than Description discards the
            // exceptions, the removed dates and the adjustment. Every call then marks the state
            // stale. Because the first call leaves the state stale, a second notification raised
            // by the same setter does not clear anything again.
            ResetState(!_updatingInfo && propertyName != "Description");

			if (_propertyChanged != null)
			{
				_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
            // Any other property change empties the cached text and raises Description through
            // this same method. That nested call takes the Description path, so it neither clears
            // exceptions nor recurses further.
            if (propertyName != "Description")
            {
                _description = "";
                OnPropertyChanged("Description");
            }
		}
        #endregion
        #region Occurrences

        /// <summary>
        /// Resolves the appointment shown on one date, in priority order. First comes a stored
        /// occurrence in the day index tied to the owner (null if it is marked Removed), then a
        /// date in the removed list (null), then an exception on that date, and only then a fresh
        /// occurrence if CountOccurrenceOn accepts the date. Dates settled by the first three steps
        /// never reach CountOccurrenceOn, so they do not advance the running count. Reminders,
        /// where ShouldAddReminder allows them, and actions of the returned appointment are
        /// registered with the owner's collection.
        /// </summary>
        internal Appointment GetOccurrenceAppointment(DateTime date, CalendarInfo calendarInfo)
        {
            date = date.Date;
            foreach (Appointment app in _owner.ParentCollection.Days.GetDay(date).Appointments)
            {
                // The match uses the owner's Id rather than a reference comparison, and it
                // compares only the start date, not the time.
                if (app.Start.Date == date && app.ParentRecurrence != null && app.ParentRecurrence.Id.Equals(_owner.Id))
                {
                    if (app.RecurrenceState == RecurrenceStateEnum.Removed)
                    {
                        return null;
                    }
                    app.ParentCollection = app.ParentCollection ?? _owner.ParentCollection;
                    if (app.Reminder != null && ShouldAddReminder(app))
                    {
                        _owner.ParentCollection.Reminders.Add(app.Reminder);
                    }
                    if (app.Action != null)
                    {
                        _owner.ParentCollection.Actions.Add(app.Action);
                    }
                    return app;
                }
            }
            foreach (Appointment app in _removed)
            {
                if (app.Start.Date == date)
                {
                    return null;
                }
            }
            foreach (Appointment app in _exceptions)
            {
                if (app.Start.Date == date)
                {
                    // An exception taken from the list is also put into the day index, so a later
                    // lookup for this date finds it in the first loop.
                    _owner.ParentCollection.Days.AddAppointment(app);
                    app.ParentCollection = app.ParentCollection ?? _owner.ParentCollection;
                    if (app.Reminder != null && ShouldAddReminder(app))
                    {
                        _owner.ParentCollection.Reminders.Add(app.Reminder);
                    }
                    if (app.Action != null)
                    {
                        _owner.ParentCollection.Actions.Add(app.Action);
                    }
                    return app;
                }
            }
            if (CountOccurrenceOn(date, calendarInfo))
            {
                // The new occurrence is a detached copy of the owner, moved to this date at the
                // time of day of _start, with the pattern's duration. A reminder is created for it
                // only when the owner has one.
                Appointment occurrence = _owner.CloneDetached();
                occurrence.SetStartIfChanged(date.Date.Add(_start.TimeOfDay));
                occurrence.SetDurationIfChanged(_duration);
                occurrence.ParentRecurrence = _owner;
                occurrence.RecurrenceState = RecurrenceStateEnum.Occurrence;
                if (_owner.Reminder != null && ShouldAddReminder(occurrence))
                {
                    occurrence.CreateReminder();
                    _owner.ParentCollection.Reminders.Add(occurrence.Reminder);
                }
                if (occurrence.Action != null)
                {
                    _owner.ParentCollection.Actions.Add(occurrence.Action);
                }
                return occurrence;
            }
            return null;
        }

        // A past occurrence gets no reminder if a later exception has already started.
        bool ShouldAddReminder(Appointment app)
        {
            // Only an occurrence that has already started is checked, and only while the parent
            // has its reminder set. Example: with now at 10:00 and an exception that started at
            // 09:00, an occurrence that started at 08:00 gets no reminder, while one that started
            // at 09:30 still does.
            DateTime now = DateTime.Now;
            if (ParentAppointment.ReminderSet && app.Start < now)
            {
                foreach (Appointment exc in _exceptions)
                {
                    if (exc.Start < now && app.Start < exc.Start)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion
        #region Serialization

        internal bool ReadFromXmlNode(XmlNode node)
        {
            // Feeds the node's outer XML through a new reader built with the shared schedule
            // settings, so a node goes through the same path as streamed input.
            using (TextReader tr = new StringReader(node.OuterXml))
            using (XmlReader xr = XmlReader.Create(tr, ScheduleXmlHelper.ReaderSettings))
            {
                return ReadFromXml(xr);
            }
        }

        /// <summary>
        /// Replaces this pattern's settings from a RecurrencePattern element and returns whether
        /// any setting changed. If no calendar info is set yet, it is taken from the owner's
        /// collection.
        /// </summary>
        internal bool ReadFromXml(XmlReader reader)
        {
            bool modified = false;
            if (_info == null && _owner.ParentCollection != null)
            {
                _info = _owner.ParentCollection.CalendarInfo;
            }
            // Both lists are emptied before reading, so the XML alone defines exceptions and
            // removed dates. Changes to the lists do not count toward the returned flag.
            _exceptions.Clear();
            _removed.Clear();
            // This first Read steps onto the outer element, so the loop below sees its children.
            reader.Read();
            // These locals start at the same defaults that WriteToXml leaves out, so a missing
            // element means the default value.
            RecurrenceTypeEnum pRecurrenceType = RecurrenceTypeEnum.Weekly;
            int pInterval = 1;
            int pOccurrences = 0;
            WeekDaysEnum pDayOfWeekMask = WeekDaysEnum.None;
            int pDayOfMonth = 1, pMonthOfYear = 1;
            int pAdjustedOccurrences = 0;
            bool pNoEndDate = true;
            WeekOfMonthEnum pInstance = WeekOfMonthEnum.First;
            // Reading stops at the first node that is not an element, such as the closing tag.
            while (reader.Read() && reader.NodeType == XmlNodeType.Element)
            {
                DateTime pDateTime;
                switch (reader.Name)
                {
                    case "RecurrenceType":
                        pRecurrenceType = (RecurrenceTypeEnum)int.Parse(ScheduleXmlHelper.ReadString(reader),
                            System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "Interval":
                        pInterval = int.Parse(ScheduleXmlHelper.ReadString(reader),
                            System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "Occurrences":
                        pOccurrences = int.Parse(ScheduleXmlHelper.ReadString(reader),
                            System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "DayOfWeekMask":
                        pDayOfWeekMask = (WeekDaysEnum)int.Parse(ScheduleXmlHelper.ReadString(reader),
                            System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "DayOfMonth":
                        pDayOfMonth = int.Parse(ScheduleXmlHelper.ReadString(reader),
                            System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "MonthOfYear":
                        pMonthOfYear = int.Parse(ScheduleXmlHelper.ReadString(reader),
                            System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "NoEndDate":
                        pNoEndDate = bool.Parse(ScheduleXmlHelper.ReadString(reader));
                        break;
                    case "Instance":
                        pInstance = (WeekOfMonthEnum)(int.Parse(ScheduleXmlHelper.ReadString(reader), System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    // Start goes through the legacy-format parser, while StartDate and EndDate
                    // below use invariant DateTime.Parse. Start, Duration and both dates are
                    // compared and stored as soon as they are read; the other values are applied
                    // after the loop.
                    case "Start":
                        pDateTime = CalendarInfo.ParseDateTimeInLegacyFormat(ScheduleXmlHelper.ReadString(reader));
                        if (pDateTime != _start)
                        {
                            _start = pDateTime;
                            modified = true;
                        }
                        break;
                    case "Duration":
                        long ticks = long.Parse(ScheduleXmlHelper.ReadString(reader),
                            System.Globalization.CultureInfo.InvariantCulture);
                        if (_duration.Ticks != ticks)
                        {
                            _duration = TimeSpan.FromTicks(ticks);
                            modified = true;
                        }
                        break;
                    case "StartDate":
                        pDateTime = DateTime.Parse(ScheduleXmlHelper.ReadString(reader),
                            System.Globalization.CultureInfo.InvariantCulture);
                        if (pDateTime != _patternStartDate)
                        {
                            _patternStartDate = pDateTime;
                            modified = true;
                        }
                        break;
                    case "EndDate":
                        pDateTime = DateTime.Parse(ScheduleXmlHelper.ReadString(reader),
                            System.Globalization.CultureInfo.InvariantCulture);
                        if (pDateTime != _patternEndDate)
                        {
                            // EndDate also resets the evaluation end, as the PatternEndDate setter
                            // does.
                            _patternEndDate =
                                _evaluationEnd = pDateTime;
                            modified = true;
                        }
                        break;
                    case "AdjustedOccurrences":
                        pAdjustedOccurrences = int.Parse(ScheduleXmlHelper.ReadString(reader),
                            System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    // Each child element becomes an Exception-state appointment tied to the owner.
                    // Any exception read earlier for the same date is first taken out of the day
                    // index and the list, so the last one in the XML wins.
                    case "Exceptions":
                        using (XmlReader ar = reader.ReadSubtree())
                        {
                            ar.Read();
                            while (ar.Read() && ar.NodeType == XmlNodeType.Element)
                            {
                                Appointment app = new Appointment();
                                app.ParentCollection = _owner.ParentCollection;
                                app.ParentRecurrence = _owner;
                                app.RecurrenceState = RecurrenceStateEnum.Exception;
                                using (XmlReader ar1 = ar.ReadSubtree())
                                {
                                    app.FromXml(ar1);
                                }
                                for (int i = Exceptions.Count - 1; i >= 0; i--)
                                {
                                    pDateTime = Exceptions[i].Start;
                                    if (pDateTime.Date == app.Start.Date && Exceptions[i].ParentRecurrence == _owner)
                                    {
                                        _owner.ParentCollection.Days.RemoveAppointment(Exceptions[i]);
                                        Exceptions.RemoveAt(i);
                                    }
                                }
                                _exceptions.Add(app);
                                _owner.ParentCollection.Days.AddAppointment(app);
                            }
                        }
                        break;
                    // Removed dates are stored as Removed-state appointments and are also put into
                    // the day index, where the first loop of GetOccurrenceAppointment turns them
                    // into null results.
                    case "Removed":
                        using (XmlReader ar = reader.ReadSubtree())
                        {
                            ar.Read();
                            while (ar.Read() && ar.NodeType == XmlNodeType.Element)
                            {
                                Appointment app = new Appointment();
                                app.RecurrenceState = RecurrenceStateEnum.Removed;
                                app.ParentCollection = _owner.ParentCollection;
                                app.ParentRecurrence = _owner;
                                using (XmlReader ar1 = ar.ReadSubtree())
                                {
                                    app.FromXml(ar1);
                                }
                                _removed.Add(app);
                                _owner.ParentCollection.Days.AddAppointment(app);
                            }
                        }
                        break;
                }
            }
            // These values are applied after the loop, and each one is compared with the previous
            // setting. The fields are written directly, so no change notification is raised and
            // the exceptions just read are not cleared.
            if (pRecurrenceType != _recurrenceType)
            {
                _recurrenceType = pRecurrenceType;
                modified = true;
            }
            if (pInterval != _interval)
            {
                _interval = pInterval;
                modified = true;
            }
            if (pOccurrences != _occurrences)
            {
                _occurrences = pOccurrences;
                modified = true;
            }
            if (pDayOfWeekMask != _dayOfWeekMask)
            {
                _dayOfWeekMask = pDayOfWeekMask;
                modified = true;
            }
            if (pDayOfMonth != _dayOfMonth)
            {
                _dayOfMonth = pDayOfMonth;
                modified = true;
            }
            if (pMonthOfYear != _monthOfYear)
            {
                _monthOfYear = pMonthOfYear;
                modified = true;
            }
            if (pNoEndDate != _noEndDate)
            {
                _noEndDate = pNoEndDate;
                modified = true;
            }
            if (pInstance != _instance)
            {
                _instance = pInstance;
                modified = true;
            }
            if (pAdjustedOccurrences != adjustedOccurrenceCount)
            {
                adjustedOccurrenceCount = pAdjustedOccurrences;
                modified = true;
            }
            // Any change marks the derived state stale through OnDeserialized.
            if (modified)
            {
                OnDeserialized(new StreamingContext());
            }
            return modified;
        }

        /// <summary>
        /// Writes the pattern as a RecurrencePattern element and leaves out each setting that
        /// equals the default ReadFromXml assumes, so a round trip restores the same values.
        /// </summary>
        internal void WriteToXml(XmlWriter writer)
        {
            writer.WriteStartElement("RecurrencePattern");
            if (_recurrenceType != RecurrenceTypeEnum.Weekly)
            {
                writer.WriteElementString("RecurrenceType",
                    ((int)_recurrenceType).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (_interval != 1)
            {
                writer.WriteElementString("Interval",
                    _interval.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (_occurrences != 0)
            {
                writer.WriteElementString("Occurrences",
                    _occurrences.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (_dayOfWeekMask != 0)
            {
                writer.WriteElementString("DayOfWeekMask",
                    ((int)_dayOfWeekMask).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (_dayOfMonth != 1)
            {
                writer.WriteElementString("DayOfMonth",
                    _dayOfMonth.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (_monthOfYear != 1)
            {
                writer.WriteElementString("MonthOfYear",
                    _monthOfYear.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (!_noEndDate)
            {
                writer.WriteElementString("NoEndDate",
                    _noEndDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (_instance != WeekOfMonthEnum.First)
            {
                writer.WriteElementString("Instance",
                    ((int)_instance).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (_info == null && _owner.ParentCollection != null)
            {
                _info = _owner.ParentCollection.CalendarInfo;
            }
            // With a UTC calendar, Start is converted and written in the "r" (RFC1123) pattern;
            // otherwise it is written in the invariant culture's general format. In both cases
            // ReadFromXml reads it through the legacy-format parser.
            if (_info != null && _info.DateTimeKind == DateTimeKind.Utc)
            {
                writer.WriteElementString("Start", _info.ConvertToUtcTime(_start).ToString("r", 
                    System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteElementString("Start", _start.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            // Duration is written as raw ticks. Both pattern dates are always written, even at
            // their defaults.
            writer.WriteElementString("Duration", _duration.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString("StartDate", _patternStartDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString("EndDate", _patternEndDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // AdjustedOccurrences, Exceptions and Removed are written only when they are not zero
            // or empty. A missing element reads back as 0 or as an empty list.
            if (adjustedOccurrenceCount > 0)
            {
                writer.WriteElementString("AdjustedOccurrences",
                    adjustedOccurrenceCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (_exceptions.Count > 0)
            {
                writer.WriteStartElement("Exceptions");
                foreach (Appointment exc in _exceptions)
                {
                    exc.ToXml(writer);
                }
                writer.WriteEndElement();
            }
            if (_removed.Count > 0)
            {
                writer.WriteStartElement("Removed");
                foreach (Appointment exc in _removed)
                {
                    exc.ToXml(writer);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        #endregion

        #region ISerializable

		/// <summary>
		/// Runs after binary deserialization and after an XML read that changed something. The
		/// serialization constructor does not create _daysOfWeek, so it is created here. MarkStale
		/// forces UpdateInfo, which also sets _description to an empty string before GetDescription
		/// reads its length.
		/// </summary>
		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
            _daysOfWeek = new List<System.DayOfWeek>();
            MarkStale();
		}

		/// <summary>
		/// Restores the settings written by GetObjectData, and turns a start stored with UTC kind
		/// back into local time. The owner, the listeners and the derived fields are not restored
		/// here. When _adjustedOccurrences is absent from the data, the lookup throws
		/// SerializationException and the adjustment stays 0.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		protected RecurrencePattern(SerializationInfo info, StreamingContext context)
		{
			_recurrenceType = (RecurrenceTypeEnum)info.GetValue("_recurrenceType", typeof(RecurrenceTypeEnum));
			_interval = info.GetInt32("_interval");
			_occurrences = info.GetInt32("_occurrences");
			_dayOfWeekMask = (WeekDaysEnum)info.GetValue("_dayOfWeekMask", typeof(WeekDaysEnum));
			_dayOfMonth = info.GetInt32("_dayOfMonth");
			_monthOfYear = info.GetInt32("_monthOfYear");
			_noEndDate = info.GetBoolean("_noEndDate");
			_exceptions = (AppointmentList)info.GetValue("_exceptions", typeof(AppointmentList));
			_removed = (AppointmentList)info.GetValue("_removed", typeof(AppointmentList));
			_instance = (WeekOfMonthEnum)info.GetValue("_instance", typeof(WeekOfMonthEnum));
			DateTime pStart = info.GetDateTime("_start");
			if (pStart.Kind == DateTimeKind.Utc)
			{
				pStart = pStart.ToLocalTime();
			}
			_start = pStart;
			_duration = (TimeSpan)info.GetValue("_duration", typeof(TimeSpan));
			_patternStartDate = info.GetDateTime("_patternStartDate");
			_patternEndDate = info.GetDateTime("_patternEndDate");
			try
			{
				adjustedOccurrenceCount = info.GetInt32("_adjustedOccurrences");
			}
			catch (SerializationException)
			{
			}
		}

        /// <summary>
        /// Gets <see cref="SerializationInfo"/> with the data necessary to serialize this object.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("_recurrenceType", _recurrenceType, typeof(RecurrenceTypeEnum));
			info.AddValue("_interval", _interval);
			info.AddValue("_occurrences", _occurrences);
			info.AddValue("_dayOfWeekMask", _dayOfWeekMask, typeof(WeekDaysEnum));
			info.AddValue("_dayOfMonth", _dayOfMonth);
			info.AddValue("_monthOfYear", _monthOfYear);
			info.AddValue("_noEndDate", _noEndDate);
			info.AddValue("_exceptions", _exceptions, typeof(AppointmentList));
			info.AddValue("_removed", _removed, typeof(AppointmentList));
			info.AddValue("_instance", _instance, typeof(WeekOfMonthEnum));
			// The start is stored converted to UTC when calendar info is known, either on this
			// pattern or from the owner's collection; otherwise it is stored as it is.
			if (_info == null && _owner.ParentCollection != null)
			{
				_info = _owner.ParentCollection.CalendarInfo;
			}
			if (_info != null)
			{
				info.AddValue("_start", _info.ConvertToUtcTime(_start));
			}
			else
			{
				info.AddValue("_start", _start);
			}
			info.AddValue("_duration", _duration, typeof(TimeSpan));
			info.AddValue("_patternStartDate", _patternStartDate);
			info.AddValue("_patternEndDate", _patternEndDate);
			info.AddValue("_adjustedOccurrences", adjustedOccurrenceCount);
		}
        #endregion
        #region API

        /// <summary>
        /// Returns the live list itself, which is current only after UpdateInfo has run.
        /// </summary>
        internal List<System.DayOfWeek> GetDaysOfWeek()
        {
            return _daysOfWeek;
        }

        /// <summary>
        /// Decides whether a date has an occurrence and, for a count-limited pattern, advances the
        /// running count. Each true result adds one, so after the state is marked stale, callers
        /// must ask about dates in ascending order and at most once per date. GetOccurrenceDates
        /// walks the days that way.
        /// </summary>
        internal bool CountOccurrenceOn(DateTime date, CalendarInfo calendarInfo)
        {
            // Assigning a different CalendarInfo instance marks the state stale, which restarts
            // the count.
            Info = calendarInfo;
            date = date.Date;
            if (_updatingInfo)
            {
                UpdateInfo(Info);
            }

            // Dates before the pattern start never match, and neither do dates after
            // _evaluationEnd for a pattern with an end. For a count-limited pattern,
            // _evaluationEnd stays DateTime.MaxValue until the count is reached.
            if (date < this.PatternStartDate.Date || (!NoEndDate && date > _evaluationEnd.Date))
            {
                return false;
            }
            
            // Continue evaluating
            bool res = false;
            // When counting starts on a pattern that began before the calendar's first date, the
            // days in between are counted first. Example: a daily pattern with Occurrences 5 that
            // starts ten days before that date has all five counted here, so no date from the
            // first date on matches. _stub stops the nested calls from repeating this.
            if (Occurrences > 0 && _countedOccurrences == 0)
            {
                if (PatternStartDate.Date < calendarInfo.FirstDate && !_stub)
                {
                    _stub = true;
                    for (DateTime tdt = PatternStartDate.Date; tdt < calendarInfo.FirstDate; tdt = tdt.AddDays(1d))
                    {
                        CountOccurrenceOn(tdt, calendarInfo);
                    }
                    _stub = false;
                }
            }
            // Once the limit (Occurrences plus adjustedOccurrenceCount) is reached, later dates
            // fail here even before _evaluationEnd has been moved.
            if (Occurrences > 0 && !NoEndDate && _countedOccurrences >= Occurrences + adjustedOccurrenceCount)
            {
                return false;
            }
            switch (RecurrenceType)
            {
                case RecurrenceTypeEnum.Daily:
                	{
                		// Days are counted from the pattern start date, and both values are
                		// midnight dates, so the difference is a whole number. With interval 3,
                		// days 0, 3, 6 and so on match.
                		double days = (date - PatternStartDate.Date).TotalDays;
                		if (days % _interval == 0)
                		{
                			res = true;
                		}
                		break;
                	}
                case RecurrenceTypeEnum.Workdays:
                	{
                		// A holiday always excludes the date. Otherwise a calendar work day
                		// matches, and a non-work day matches only if it is listed among the
                		// weekend exceptions. _interval is not used in this case.
                		foreach (DateTime d in calendarInfo.Holidays)
                		{
                			if (d.Date == date)
                			{
                				return false;
                			}
                		}
                		if (calendarInfo.WorkDays.Contains(date.DayOfWeek))
                		{
                			res = true;
                		}
                		else if (!res)
                		{
                			foreach (DateTime d in calendarInfo.WeekendExceptions)
                			{
                				if (d.Date == date)
                				{
                					res = true;
                					break;
                				}
                			}
                		}
                		break;
                	}
                case RecurrenceTypeEnum.Monthly:
                	{
                		// The month difference counts across years: a start in November with
                		// interval 3 matches February of the next year, where the difference is 3.
                		// The wanted day is clamped to the month length, so DayOfMonth 31 falls on
                		// the 30th in a 30-day month and on the 28th or 29th in February.
                		if ((date.Year * 12 + date.Month - PatternStartDate.Year * 12 - PatternStartDate.Month) % _interval == 0)
                		{
                			int daysInMonth = calendarInfo.CultureInfo.Calendar.GetDaysInMonth(date.Year, date.Month);
                			int cDay = _dayOfMonth > daysInMonth ? daysInMonth : _dayOfMonth;
                			if (date.Day == cDay)
                			{
                				res = true;
                			}
                		}
                		break;
                	}
                case RecurrenceTypeEnum.MonthlyNth:
                	{
                		// With no weekdays selected, nothing can match. Otherwise the month must
                		// fall on the interval, the weekday must be selected, and
                		// IsValidMonthlyNthOccurrence must place the date at the requested
                		// instance.
                		if (_daysOfWeek.Count == 0)
                		{
                			return false;
                		}
                		int month = date.Year * 12 + date.Month - PatternStartDate.Year * 12 - PatternStartDate.Month;
                		if (month % _interval == 0)
                		{
                			if (_daysOfWeek.Contains(date.DayOfWeek) && IsValidMonthlyNthOccurrence(date))
                			{
                				res = true;
                			}
                		}
                		break;
                	}
                case RecurrenceTypeEnum.Weekly:
                	{
                		// Weeks are measured from _weekStart. With interval 2, a date 10 days
                		// after it gives 10 % 14 = 10, which is in an inactive week, while 15 days
                		// gives 1, the second day of the next active week.
                		if (((date - _weekStart).TotalDays % (7 * _interval)) < 7
                			&& _daysOfWeek.Contains(date.DayOfWeek))
                		{
                			res = true;
                		}
                		break;
                	}
                case RecurrenceTypeEnum.Yearly:
                	{
                		// The selected month matches every year, with the day clamped as in the
                		// Monthly case; _interval is not consulted.
                		if (date.Month == this._monthOfYear)
                		{
                			int daysInMonth = calendarInfo.CultureInfo.Calendar.GetDaysInMonth(date.Year, date.Month);
                			int cDay = _dayOfMonth > daysInMonth ? daysInMonth : _dayOfMonth;
                			if (date.Day == cDay)
                			{
                				res = true;
                			}
                		}
                		break;
                	}
                case RecurrenceTypeEnum.YearlyNth:
                	{
                		if (_daysOfWeek.Count == 0)
                		{
                			return false;
                		}
                		// The selected month matches every year when the weekday is selected and
                		// IsValidMonthlyNthOccurrence accepts the date's position in the month.
                		if (date.Month == this._monthOfYear
                			&& _daysOfWeek.Contains(date.DayOfWeek)
                			&& IsValidMonthlyNthOccurrence(date))
                		{
                			res = true;
                		}
                		break;
                	}
            }
            // Counting applies only while _evaluationEnd is DateTime.MaxValue, which UpdateInfo
            // sets for count-limited patterns. Example: a daily pattern with Occurrences 3, no
            // adjustment and no exceptions counts its first three days and sets _evaluationEnd to
            // the third, so the fourth day fails the range check.
            if (res && Occurrences > 0 && !NoEndDate && _evaluationEnd == DateTime.MaxValue)
            {
                _countedOccurrences++;
                if (Occurrences + adjustedOccurrenceCount == _countedOccurrences)
                {
                    _evaluationEnd = date;
                }
            }
            return res;
        }

        /// <summary>
        /// Checks whether the date matches the pattern without counting occurrences.
        /// </summary>
        internal bool MatchesDate(DateTime date, CalendarInfo calendarInfo)
        {
            // Runs the same date tests as CountOccurrenceOn but does not refresh stale state, so
            // _daysOfWeek, _weekStart and _evaluationEnd are whatever the last UpdateInfo and
            // counting left. In the Workdays case, weekend exception dates are not checked here.
            Info = calendarInfo;
            date = date.Date;
            if (date < this.PatternStartDate.Date || (!NoEndDate && date > _evaluationEnd.Date))
            {
                return false;
            }
            bool res = false;
            switch (RecurrenceType)
            {
                case RecurrenceTypeEnum.Daily:
                	{
                		double days = (date - PatternStartDate.Date).TotalDays;
                		if (days % _interval == 0)
                		{
                			res = true;
                		}
                		break;
                	}
                case RecurrenceTypeEnum.Workdays:
                	{
                		foreach (DateTime d in calendarInfo.Holidays)
                		{
                			if (d.Date == date)
                			{
                				return false;
                			}
                		}
                		if (calendarInfo.WorkDays.Contains(date.DayOfWeek))
                		{
                			res = true;
                		}
                		break;
                	}
                case RecurrenceTypeEnum.Monthly:
                	{
                		if ((date.Year * 12 + date.Month - PatternStartDate.Year * 12 - PatternStartDate.Month) % _interval == 0)
                		{
                			int daysInMonth = calendarInfo.CultureInfo.Calendar.GetDaysInMonth(date.Year, date.Month);
                			int cDay = _dayOfMonth > daysInMonth ? daysInMonth : _dayOfMonth;
                			if (date.Day == cDay)
                			{
                				res = true;
                			}
                		}
                		break;
                	}
                case RecurrenceTypeEnum.MonthlyNth:
                	{
                		if (_daysOfWeek.Count == 0)
                		{
                			return false;
                		}
                		int month = date.Year * 12 + date.Month - PatternStartDate.Year * 12 - PatternStartDate.Month;
                		if (month % _interval == 0)
                		{
                			if (_daysOfWeek.Contains(date.DayOfWeek) && IsValidMonthlyNthOccurrence(date))
                			{
                				res = true;
                			}
                		}
                		break;
                	}
                case RecurrenceTypeEnum.Weekly:
                	{
                		if (((date - _weekStart).TotalDays % (7 * _interval)) < 7
                			&& _daysOfWeek.Contains(date.DayOfWeek))
                		{
                			res = true;
                		}
                		break;
                	}
                case RecurrenceTypeEnum.Yearly:
                	{
                		if (date.Month == this._monthOfYear)
                		{
                			int daysInMonth = calendarInfo.CultureInfo.Calendar.GetDaysInMonth(date.Year, date.Month);
                			int cDay = _dayOfMonth > daysInMonth ? daysInMonth : _dayOfMonth;
                			if (date.Day == cDay)
                			{
                				res = true;
                			}
                		}
                		break;
                	}
                case RecurrenceTypeEnum.YearlyNth:
                	{
                		if (_daysOfWeek.Count == 0)
                		{
                			return false;
                		}
                		if (date.Month == this._monthOfYear && _daysOfWeek.Contains(date.DayOfWeek) && IsValidMonthlyNthOccurrence(date))
                		{
                			res = true;
                		}
                		break;
                	}
            }
            return res;
        }
        // Gets list of valid occurrences in a time interval given.
        internal List<DateTime> GetOccurrenceDates(DateTime start, DateTime end, CalendarInfo calendarInfo)
        {
            List<DateTime> lst = new List<DateTime>();
            // The evaluation end is brought up to date first, as CountOccurrenceOn does, so a
            // count-limited pattern is not clipped at the end it had before its count was set.
            Info = calendarInfo;
            if (_updatingInfo)
            {
                UpdateInfo(Info);
            }
            // The walk starts at the later of the requested start day and the pattern start, and
            // stops before the earlier of the requested end day and _evaluationEnd. Example: a
            // request from the 1st to the 5th checks the 1st through the 4th.
            DateTime cdt = start.Date < _patternStartDate ? _patternStartDate : start.Date;
            end = end.Date > _evaluationEnd ? _evaluationEnd : end.Date;
            // When start and end fall on the same day, the end is pushed one minute later so that
            // single day is still checked.
            end = (cdt == end) ? cdt.AddMinutes(1) : end;
            if (end == DateTime.MaxValue)
            {
                end = cdt.AddYears(1);
            }
            while (cdt < end)
            {
                // Each day goes through CountOccurrenceOn in ascending order, which keeps the
                // running count of a count-limited pattern in step.
                if(CountOccurrenceOn(cdt, calendarInfo))
                {
                    lst.Add(cdt);
                }
                cdt = cdt.AddDays(1d);
            }
            return lst;
        }

        /// <summary>
        /// Checks that a date, already known to be a selected weekday in a matching month, is the
        /// occurrence that Instance asks for within its month.
        /// </summary>
        bool IsValidMonthlyNthOccurrence(DateTime date)
        {
            bool res = false;

            // The window is the last seven days of the month, and the date matches unless a later
            // selected day still falls in the month. Example: with Friday selected in a 31-day
            // month whose 31st is a Thursday, Friday the 25th matches because no Friday follows
            // it.
            if (_instance == WeekOfMonthEnum.Last)
            {
                DateTime dt0 = new DateTime(date.AddMonths(1).Year, date.AddMonths(1).Month, 1);
                DateTime dt1 = dt0.Subtract(TimeSpan.FromDays(7));
                if (date >= dt1)
                {
                    res = true;
                    dt1 = date.AddDays(1);
                    while (dt1 < dt0)
                    {
                        if (_daysOfWeek.Contains(dt1.DayOfWeek))
                        {
                            res = false;
                            break;
                        }
                        dt1 = dt1.AddDays(1);
                    }
                }

            }
            else
            {
                DateTime dt0, dt1;
                // With every day selected, the integer value of the instance is read as a day
                // number: a value of 2 matches only the 2nd of the month.
                if (this.DayOfWeekMask == WeekDaysEnum.EveryDay)
                {
                    dt0 = new DateTime(date.Year, date.Month, (int)_instance);
                    dt1 = dt0.AddDays(1);
                }
                else if (DayOfWeekMask == WeekDaysEnum.WorkDays || DayOfWeekMask == WeekDaysEnum.WeekendDays)
                {
                    // For work days or weekend days, the walk counts selected days from the 1st
                    // until it reaches the instance value, and only that day matches. Example:
                    // with value 2, Monday to Friday as work days and a month that starts on a
                    // Saturday, the 3rd counts 1 and the 4th counts 2, so only the 4th matches.
                    int idx = 0;
                    dt0 = new DateTime(date.Year, date.Month, 1).AddDays(-1);
                    while (idx < (int)_instance)
                    {
                        dt0 = dt0.AddDays(1);
                        if (_daysOfWeek.Contains(dt0.DayOfWeek))
                            ++idx;
                    }
                    dt1 = dt0.AddDays(1);
                }
                else
                {
                    // Otherwise the window is the seven days starting at day (value - 1) * 7 + 1;
                    // a value of 3 gives the 15th through the 21st.
                    dt0 = new DateTime(date.Year, date.Month, 1).AddDays(((int)_instance - 1) * 7);
                    dt1 = dt0.AddDays(7);
                }
                // Inside the window, the date is rejected if a selected day lies after the
                // window's first day and before the date, so with several selected days, an
                // earlier one in the window takes the instance.
                if (date >= dt0 && date < dt1)
                {
                    res = true;
                    dt1 = date.AddDays(-1);
                    while (dt0 < dt1)
                    {
                        if (_daysOfWeek.Contains(dt1.DayOfWeek))
                        {
                            res = false;
                            break;
                        }
                        dt1 = dt1.AddDays(-1);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Rebuilds the derived state from the current settings. Each caller runs it only while
        /// _updatingInfo is set, and it clears that flag at the end.
        /// </summary>
        void UpdateInfo(CalendarInfo calendarInfo)
        {
            _description = "";
            // Exceptions and removed dates count toward the limit from the start, because lookups
            // for their dates are settled before CountOccurrenceOn is reached.
            _countedOccurrences = _exceptions.Count + _removed.Count;
            // With no end, _evaluationEnd is left as it is. With a count limit, it is set to
            // DateTime.MaxValue so CountOccurrenceOn can count and then move it to the last
            // occurrence. With an end date, it is the pattern end date.
            if (!NoEndDate)
            {
                if (Occurrences > 0)
                {
                    _evaluationEnd = DateTime.MaxValue;
                }
                else
                {
                    _evaluationEnd = _patternEndDate;
                }
            }
            // The mask is expanded to concrete days: EveryDay gives all seven, WorkDays the
            // calendar's work days, WeekendDays the remaining days, and any other mask one day per
            // set flag.
            _daysOfWeek.Clear();
            if (_dayOfWeekMask == WeekDaysEnum.EveryDay)
            {
                for (int i = 0; i < 7; i++)
                {
                    _daysOfWeek.Add((System.DayOfWeek)i);
                }
            }
            else if (_dayOfWeekMask == WeekDaysEnum.WorkDays)
            {
                foreach (System.DayOfWeek dw in calendarInfo.WorkDays)
                {
                    _daysOfWeek.Add(dw);
                }
            }
            else if (_dayOfWeekMask == WeekDaysEnum.WeekendDays)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (!calendarInfo.WorkDays.Contains((System.DayOfWeek)i))
                        _daysOfWeek.Add((System.DayOfWeek)i);
                }
            }
            else
            {
                if ((_dayOfWeekMask & WeekDaysEnum.Friday) != 0)
                {
                    _daysOfWeek.Add(System.DayOfWeek.Friday);
                }
                if ((_dayOfWeekMask & WeekDaysEnum.Monday) != 0)
                {
                    _daysOfWeek.Add(System.DayOfWeek.Monday);
                }
                if ((_dayOfWeekMask & WeekDaysEnum.Saturday) != 0)
                {
                    _daysOfWeek.Add(System.DayOfWeek.Saturday);
                }
                if ((_dayOfWeekMask & WeekDaysEnum.Sunday) != 0)
                {
                    _daysOfWeek.Add(System.DayOfWeek.Sunday);
                }
                if ((_dayOfWeekMask & WeekDaysEnum.Thursday) != 0)
                {
                    _daysOfWeek.Add(System.DayOfWeek.Thursday);
                }
                if ((_dayOfWeekMask & WeekDaysEnum.Tuesday) != 0)
                {
                    _daysOfWeek.Add(System.DayOfWeek.Tuesday);
                }
                if ((_dayOfWeekMask & WeekDaysEnum.Wednesday) != 0)
                {
                    _daysOfWeek.Add(System.DayOfWeek.Wednesday);
                }
            }
            // Sorting puts the days in DayOfWeek order, Sunday first, which also sets the order of
            // names in BuildWeekDaysText.
            _daysOfWeek.Sort();
            switch (RecurrenceType)
            {
                case RecurrenceTypeEnum.Workdays:
                    // _weekStart is the first day of the calendar week that holds the pattern
                    // start. Example: start on Wednesday (3) with the week starting on Monday (1)
                    // gives a date two days earlier; start on Sunday (0) gives six days earlier.
                    _weekStart = _patternStartDate.Date.Subtract(
                   TimeSpan.FromDays(((int)_patternStartDate.DayOfWeek - (int)calendarInfo.WeekStart + 7) % 7));
                    break;
                case RecurrenceTypeEnum.Weekly:
                	{
                		_weekStart = _patternStartDate.Date.Subtract(
                			TimeSpan.FromDays(((int)_patternStartDate.DayOfWeek - (int)calendarInfo.WeekStart + 7) % 7));
                		// A count-limited weekly pattern with no days could never reach its count,
                		// so the evaluation end is pinned to the start date.
                		if (Occurrences > 0 && !NoEndDate && _daysOfWeek.Count == 0)
                		{
                			_evaluationEnd = _patternStartDate.Date;
                		}
                	}
                    break;
            }
            _updatingInfo = false;
        }
        #endregion
        #region internal methods

        internal RecurrencePattern Clone()
        {
            // The clone gets its own _daysOfWeek, filled on first use as MarkStale asks, and its
            // own exception lists. The clone has no owner until one is assigned.
            RecurrencePattern rp = (RecurrencePattern)MemberwiseClone();
            rp._daysOfWeek = new List<System.DayOfWeek>();
            rp._exceptions = this.Exceptions.Clone();
            rp._removed = this.RemovedOccurrences.Clone();
            // Setting the owner to null through the property also detaches the copied lists from
            // any collection.
            rp.Owner = null;
            rp.MarkStale();
            return rp;
        }

        /// <summary>
        /// Copies the settings of another pattern and keeps this pattern's owner and listeners. The
        /// old lists are emptied before they are replaced by copies of the other pattern's lists,
        /// so anything still holding the old list objects sees them empty. The final Description
        /// notification empties the cached text without clearing the new exceptions.
        /// </summary>
        internal void CopyFrom(RecurrencePattern pattern)
        {
            _daysOfWeek = new List<System.DayOfWeek>();
            _info = pattern._info;
            _recurrenceType = pattern.RecurrenceType;
            _interval = pattern.Interval;
            _occurrences = pattern.Occurrences;
            adjustedOccurrenceCount = pattern.adjustedOccurrenceCount;
            _dayOfWeekMask = pattern.DayOfWeekMask;
            _dayOfMonth = pattern.DayOfMonth;
            _monthOfYear = pattern.MonthOfYear;
            _noEndDate = pattern.NoEndDate;
            _instance = pattern.Instance;
            _start = pattern.StartTime;
            _duration = pattern.Duration;
            _patternStartDate = pattern.PatternStartDate;
            _patternEndDate = _evaluationEnd = pattern.PatternEndDate;
            _exceptions.Clear();
            _removed.Clear();
            _exceptions = pattern.Exceptions.Clone();
            _removed = pattern.RemovedOccurrences.Clone();
            MarkStale();
            OnPropertyChanged("Description");
        }

        /// <summary>
        /// Makes the next CountOccurrenceOn, GetOccurrenceDates or GetDescription run UpdateInfo,
        /// and sets the running count back to zero.
        /// </summary>
        internal void MarkStale()
        {
            _updatingInfo = true;
            _countedOccurrences = 0;
        }

        /// <summary>
        /// With clearEx true, also discards the exceptions, the removed dates and the occurrence
        /// adjustment before marking the state stale.
        /// </summary>
        internal void ResetState(bool clearEx)
        {
            if (clearEx)
            {
                adjustedOccurrenceCount = 0;
                _exceptions.Clear();
                _removed.Clear();
            }
            MarkStale();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the pattern's parent Appointment.
        /// </summary>
		public Appointment ParentAppointment
		{
			get
			{
				return Owner;
			}
		}

        /// <summary>
        /// Gets a formatted string that describes pattern.
        /// </summary>
		public string Description
		{
			get
			{
                // Uses the culture of Info, which is a default CalendarInfo when none has been
                // assigned.
                return GetDescription(Info.CultureInfo);
			}
		}

        /// <summary>
        /// Gets a formatted string that describes pattern.
        /// </summary>
        /// <param name="culture">The culture info is used for localization.</param>
		public string GetDescription(System.Globalization.CultureInfo culture)
		{
            // Stale state is refreshed first, because the text reads _daysOfWeek and relies on
            // UpdateInfo emptying _description. The text is cached, so a later call with another
            // culture returns the earlier text until a change marks the state stale.
            if (_updatingInfo)
            {
                UpdateInfo(Info);
            }
            if (_description.Length == 0)
            {
                // The format strings place arguments by index; for example, EveryNMonth shows
                // DayOfMonth as {1} before Interval as {0}, giving "Occurs day 15 of every 2
                // months".
                switch (RecurrenceType)
                {
                    case RecurrenceTypeEnum.Daily:
                        if (Interval == 1)
                        {
                            _description = C1Localizer.GetString("MiscStrings", "Daily", 
                                "Occurs every day", culture);
                        }
                        else
                        {
                            _description = string.Format(C1Localizer.GetString("MiscStrings",
                                "EveryNDay", "Occurs every {0} days", culture), Interval.ToString(culture));
                        }
                        break;
                    case RecurrenceTypeEnum.Workdays:
                        _description = C1Localizer.GetString("MiscStrings", "OnWorkingDays", 
                            "Occurs every week day", culture);
                        break;
                    case RecurrenceTypeEnum.Monthly:
                        if (Interval == 1)
                        {
                            _description = string.Format(C1Localizer.GetString("MiscStrings", "Monthly", 
                                "Occurs day {0} of every 1 month", culture), DayOfMonth.ToString(culture));
                        }
                        else
                        {
                            _description = string.Format(C1Localizer.GetString("MiscStrings", 
                                "EveryNMonth", "Occurs day {1} of every {0} months", culture), Interval.ToString(culture), DayOfMonth.ToString(culture));
                        }
                        break;
                    case RecurrenceTypeEnum.MonthlyNth:
                        // An Nth pattern with no weekdays returns a fixed message, and that
                        // message is not cached.
                        if (_daysOfWeek.Count == 0)
                        {
                            return GetIncorrectPatternDescription(culture);
                        }
                        if (Interval == 1)
                        {
                            _description = string.Format(C1Localizer.GetString("MiscStrings", 
                                "MonthlyOnTheNWeekday", "Occurs the {0} {1} of every 1 month", culture), 
                                CalendarInfo.GetLocalizedString(_instance, culture), GetDayOfWeekText(culture));
                        }
                        else
                        {
                            _description = string.Format(C1Localizer.GetString("MiscStrings", 
                                "EveryNMonthOnTheNWeekday", "Occurs the {1} {2} of every {0} months", culture), Interval.ToString(culture), CalendarInfo.GetLocalizedString(_instance, culture), GetDayOfWeekText(culture));
                        }
                        break;
                    case RecurrenceTypeEnum.Weekly:
                        if (Interval == 1)
                        {
                            _description = string.Format(C1Localizer.GetString("MiscStrings", "Weekly", 
                                "Occurs every {0}", culture), BuildWeekDaysText(true, culture));
                        }
                        else
                        {
                            _description = string.Format(C1Localizer.GetString("MiscStrings", "EveryNWeek", 
                                "Occurs every {0} weeks on {1}", culture), Interval.ToString(culture), BuildWeekDaysText(true, culture));
                        }
                        break;

                    case RecurrenceTypeEnum.Yearly:
                        _description = string.Format(C1Localizer.GetString("MiscStrings", "Yearly", 
                            "Occurs every {1} {0}", culture), DayOfMonth.ToString(culture), CalendarInfo.GetLocalizedString(_monthOfYear, culture));

                        break;
                    case RecurrenceTypeEnum.YearlyNth:
                        if (_daysOfWeek.Count == 0)
                        {
                            return GetIncorrectPatternDescription(culture);
                        }
                        _description = string.Format(C1Localizer.GetString("MiscStrings", "YearlyNth", 
                            "Occurs the {0} {1} of {2}", culture), CalendarInfo.GetLocalizedString(_instance, culture),
                            GetDayOfWeekText(culture), CalendarInfo.GetLocalizedString(_monthOfYear, culture));
                        break;

                }
                // The range clause follows the end mode: no end, a count limit, or an end date.
                if (NoEndDate)
                {
                    _description += string.Format(C1Localizer.GetString("MiscStrings", "Since", 
                    " effective {0} from {1} to {2}.", culture), PatternStartDate.ToShortDateString(), StartTime.ToShortTimeString(), EndTime.ToShortTimeString());
                }
                else if (Occurrences > 0)
                {
                    _description += string.Format(C1Localizer.GetString("MiscStrings", "SinceNTimes", 
                       " effective {0} from {1} to {2}, {3} times.", culture), PatternStartDate.ToShortDateString(), StartTime.ToShortTimeString(),
                        EndTime.ToShortTimeString(), Occurrences.ToString(culture));
                }
                else
                {
                    _description += string.Format(C1Localizer.GetString("MiscStrings", "SinceUntil", 
                    " effective {0} until {1} from {2} to {3}.", culture), PatternStartDate.ToShortDateString(), PatternEndDate.ToShortDateString(), 
                        StartTime.ToShortTimeString(), EndTime.ToShortTimeString());
                }
            }
            return _description;
		}
        string GetIncorrectPatternDescription(System.Globalization.CultureInfo culture)
        {
           return C1Localizer.GetString("MiscStrings", "IncorrectPattern", "incorrect recurrence pattern", culture);
        }
        /// <summary>
        /// Gets a formatted string that describes pattern.
        /// </summary>
        /// <param name="calendarInfo">The calendar info is used for localization.</param>
		public string GetDescription(CalendarInfo calendarInfo)
		{
            // A different CalendarInfo marks the state stale, so the text is rebuilt with that
            // calendar's culture.
            Info = calendarInfo;
            return Description;
		}

        
        /// <summary>
        /// Gets WeekDays description.
        /// </summary>
        /// <param name="culture">Appointment's CultureInfo</param>
        /// <returns>Days of week description.</returns>
        internal string GetDayOfWeekText(System.Globalization.CultureInfo culture)
        {
            return BuildWeekDaysText(false, culture);
        }

        /// <summary>
        /// Gets base WeekDays description.
        /// </summary>
        /// <param name="commaSeparated">Specifies wheter days of weeks should be comma separated (useful for Weekly Recurrence) or single.</param>
        /// <param name="culture">Appointment's CultureInfo</param>
        /// <returns>Days of week description.</returns>
        internal string BuildWeekDaysText(bool commaSeparated, System.Globalization.CultureInfo culture)
        {
            string result = "";

            // No known days give an empty string; this is also the result right after
            // DayOfWeekMask changes, until UpdateInfo runs.
            if (_daysOfWeek.Count == 0)
            {
                return result;
            }

            string separator = ", ";

            // Japanese uses a slash between day names instead of a comma.
            if (culture.TwoLetterISOLanguageName == "ja")
                separator = "/";

            if (!commaSeparated)
            {
                // In single form, EveryDay or a full week reads as "day", and WorkDays and
                // WeekendDays get their own words. Any other mask falls back to the list form.
                if (_dayOfWeekMask == WeekDaysEnum.EveryDay || _daysOfWeek.Count == 7)
                {
                    result = C1Localizer.GetString("MiscStrings", "Day", "day", culture);
                }
                else if (_dayOfWeekMask == WeekDaysEnum.WorkDays)
                {
                    result = C1Localizer.GetString("MiscStrings", "Weekday", "week day", culture);
                }
                else if (_dayOfWeekMask == WeekDaysEnum.WeekendDays)
                {
                    result = C1Localizer.GetString("MiscStrings", "Weekend", "weekend", culture);
                }
                else
                {
                    commaSeparated = true;
                }
            }
            if (commaSeparated)
            {
                // Each name is followed by the separator and the last separator is trimmed off, so
                // two days give the two localized names joined by ", ".
                foreach (System.DayOfWeek dow in _daysOfWeek)
                {
                     result = result + CalendarInfo.GetLocalizedString( dow, culture) + separator;
                }
                result = result.Substring(0, result.Length - separator.Length);
            }
            return result;
        }
        
        #endregion public

        #region Public API Properties

        /// <summary>
        /// Gets or sets the type of the pattern.
        /// </summary>
		public RecurrenceTypeEnum RecurrenceType
		{
			get{
                return _recurrenceType;
            }
			set{
                if (_recurrenceType != value)
                {
                    _recurrenceType = value;
                    OnPropertyChanged("RecurrenceType");
                }
            }
		}

        /// <summary>
        /// Gets or sets the interval of a pattern.
        /// </summary>
        /// <remarks>The value should be greater than zero.</remarks>
        public int Interval
		{
			get{
                return _interval;
            }
			set
			{
                // The comparison happens before clamping, so setting 0 on an interval of 1 still
                // raises a change even though the value stays 1. Values are clamped to 1..999: 0
                // becomes 1 and 1500 becomes 999.
                if (_interval != value)
                {
                    _interval = value < 1 ? 1 : value;
                    if (_interval > 999)
                    {
                        _interval = 999;
                    }
                    OnPropertyChanged("Interval");
                }
			}
		}

        /// <summary>
        /// Gets or sets the time at which the appointment ends (every day it takes place).
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                return this._start + this._duration;
            }
            set
            {
                // An end before the start throws. Otherwise only the duration changes, and both
                // EndTime and Duration are raised even when the value is the same as before.
                if (value < _start)
                {
                    ThrowStartEndValidation();
                }
                _duration = value - _start;
                OnPropertyChanged("EndTime");
                OnPropertyChanged("Duration");
            }
        }

        /// <summary>
        /// Used by EndTime and PatternEndDate; the message is localized with the culture of Info.
        /// </summary>
        void ThrowStartEndValidation()
        {
            throw new ArgumentException(C1Localizer.GetString("Exceptions", "StartEndValidationFailed", "The End value should be greater than Start value.", Info.CultureInfo));
        }

        /// <summary>
        /// Gets or sets the time at which the appointment begins.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return this._start;
            }
            set
            {
                // The duration is kept, so EndTime moves with the start and is raised as well.
                if (_start != value)
                {
                    _start = value;
                    OnPropertyChanged("StartTime");
                    OnPropertyChanged("EndTime");
                }
            }
        }

        /// <summary>
        /// Gets or sets the duration of an appointment.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                return this._duration;
            }
            set
            {
                if (_duration != value)
                {
                    // The trial addition throws ArgumentOutOfRangeException when start plus
                    // duration leaves the DateTime range, for example a start near
                    // DateTime.MaxValue with a positive duration. That is reported as an
                    // ArgumentException, and the old duration is kept.
                    try
                    {
                        DateTime dt = _start + value;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        throw new ArgumentException(C1Localizer.GetString("Exceptions", "IncorrectDuration", "The duration is incorrect.", Info.CultureInfo));
                    }
                    _duration = value;
                    OnPropertyChanged("Duration");
                    OnPropertyChanged("EndTime");
                }
            }
        }

        /// <summary>
        /// Gets or sets the start date of the pattern.
        /// </summary>
        /// <remarks>This date specifies a date of the first occurrence.</remarks>
        public DateTime PatternStartDate
        {
            get
            {
                return this._patternStartDate;
            }
            set
            {
                if (this._patternStartDate != value)
                {
                    this._patternStartDate = value;
                    OnPropertyChanged("PatternStartDate");
                    // A start later than the current end moves the end to two months after the new
                    // start.
                    if (value > PatternEndDate)
                    {
                        _patternEndDate = this._patternStartDate.AddMonths(2);
                        OnPropertyChanged("PatternEndDate");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the end date for the recurrence pattern.
        /// </summary>
        /// <remarks>This date specifies a date of the last occurrence (if <see cref="NoEndDate"/> is false).</remarks>
        public DateTime PatternEndDate
        {
            get
            {
                return this._patternEndDate;
            }
            set
            {
                // An end before the start throws. If the end differs, or a count or no-end mode is
                // active, the pattern switches to end-date mode: the evaluation end follows the
                // new end and the count becomes zero. Only the properties that actually changed
                // are raised, and setting the same end on an end-date pattern does nothing.
                if (value < _patternStartDate)
                {
                    ThrowStartEndValidation();
                }
                bool pEndDate = this._patternEndDate != value;
                bool occurrences = Occurrences != 0;
                bool noEndDate = NoEndDate;
                if (pEndDate || occurrences || noEndDate)
                {
                    this._patternEndDate = _evaluationEnd = value;
                    this._occurrences = 0;
                    _noEndDate = false;

                    if (pEndDate)
                    {
                        OnPropertyChanged("PatternEndDate");
                    }
                    if (occurrences)
                    {
                        OnPropertyChanged("Occurrences");
                    }
                    if (noEndDate)
                    {
                        OnPropertyChanged("NoEndDate");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of appearance of the pattern
        /// (if <see cref="NoEndDate"/> is false).
        /// </summary>
        /// <remarks>Should be a positive value.</remarks>
        public int Occurrences
        {
            get
            {
                return this._occurrences;
            }
            set
            {
                if (this._occurrences != value)
                {
                    this._occurrences = value;
                    bool prevNoEndDate = _noEndDate;
                    // A positive count switches to count mode by clearing NoEndDate; zero or a
                    // negative value switches to no-end mode.
                    if (this._occurrences <= 0)
                    {
                        this._noEndDate = true;
                    }
                    else
                    {
                        this._noEndDate = false;
                    }

                    // From here on, prevNoEndDate means that the flag changed, and NoEndDate is
                    // raised only in that case.
                    prevNoEndDate = (prevNoEndDate == _noEndDate) ? false : true;
                    OnPropertyChanged("Occurrences");
                    if (prevNoEndDate)
                    {
                        OnPropertyChanged("NoEndDate");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the instance.
        /// </summary>
        /// <remarks>For those occurrences
        /// wherein a recurrence type is RecurrenceType.MonthlyNth or
        /// RecurrenceType.YearlyNth, this value specifies given occurrence number.</remarks>
        public WeekOfMonthEnum Instance
		{
			get{
                return _instance;
            }
			set{
                if (_instance != value)
                {
                    _instance = value;
                    OnPropertyChanged("Instance");
                }
            }
		}

        /// <summary>
        /// Gets or sets a mask of weekdays for weekly repeating appointments.
        /// </summary>
        public WeekDaysEnum DayOfWeekMask
        {
            get
            {
                return this._dayOfWeekMask;
            }
            set
            {
                if (this._dayOfWeekMask != value)
                {
                    // The expanded list is emptied at once. Until UpdateInfo rebuilds it,
                    // MatchesDate and BuildWeekDaysText see no days.
                    this._daysOfWeek.Clear();
                    this._dayOfWeekMask = value;
                    OnPropertyChanged("DayOfWeekMask");
                }
            }
        }


        /// <summary>
        /// Gets or sets the day of month for repeating appointments.
        /// </summary>
        /// <remarks>Possible values are from 1 to 31.</remarks>
		public int DayOfMonth
		{
			get{
                return this._dayOfMonth;
            }
			set{
                if (this._dayOfMonth != value)
                {
                    // Values are clamped to 1..31, so 0 becomes 1 and 40 becomes 31; evaluation
                    // then clamps further to each month's length.
                    this._dayOfMonth = value < 1 ? 1 : value;
                    if (this._dayOfMonth > 31)
                    {
                        this._dayOfMonth = 31;
                    }
                    OnPropertyChanged("DayOfMonth");
                }
            }
		}

        /// <summary>
        /// Gets or sets the month of year for repeating appointments.
        /// </summary>
        /// <remarks>Possible values are from 1 to 12.</remarks>
        public int MonthOfYear
        {
            get
            {
                return this._monthOfYear;
            }
            set
            {
                if (this._monthOfYear != value)
                {
                    // Values are clamped to 1..12, so 0 becomes 1 and 13 becomes 12.
                    this._monthOfYear = value < 1 ? 1 : value;
                    if (this._monthOfYear > 12)
                    {
                        this._monthOfYear = 12;
                    }
                    OnPropertyChanged("MonthOfYear");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value determining whether the pattern ends on a particular
        /// date or never ends. When set to true, the number of occurrences is reset.
        /// </summary>
        public bool NoEndDate
        {
            get
            {
                return this._noEndDate;
            }
            set
            {
                // Turning this on sets the count to zero and raises Occurrences if a count was
                // set. Turning it off leaves the count as it is, so with a count of 0 the pattern
                // then ends at the pattern end date.
                if (this._noEndDate != value)
                {
                    bool prevOccurs = false;
                    if (value)
                    {
                        prevOccurs = _occurrences != 0;
                        _occurrences = 0;
                    }
                    _noEndDate = value;
                    OnPropertyChanged("NoEndDate");
                    if (prevOccurs)
                    {
                        OnPropertyChanged("Occurrences");
                    }
                }
            }
        }

        #endregion
    }
}
