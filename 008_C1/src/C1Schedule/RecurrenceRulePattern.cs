using System.Collections.Generic;
using System;
using System.Globalization;
using C1.WPF.Localization;

namespace C1.C1Schedule
{
	// Internal class implementing functionality to work with specific recurrence patterns.
	internal class RecurrenceRulePattern
	{
		#region Internal fields

		// Recurrence type.
		private RecurrenceTypeEnum recurrenceType;

		// Interval (e.g. once 2 days, or every 3 weeks).
		private int interval;

		// Recurrence Day of Month (For Monthly and Yearly recurrence types).
		private int dayOfMonth;

		// Recurrence Month of Year (For Yearly recurrence type).
		private int monthOfYear;

		// Day of week (for the recurrence type when particular day(s) of week are recurred).
		private WeekDaysEnum dayOfWeek;

		// Occurences count.
		private int occurrences;

		// Week of month (the particular week-day in a certain week of the month is repeated).
		private WeekOfMonthEnum weekOfMonth;

		// Whether the occurence not ended.
		private bool noEndDate;

		// The start time to be used.
		private DateTime startTime = DateTime.MinValue;

		// Duration of the appointment (since absolute start and end should not be saved).
		private TimeSpan duration;

		// Recurrence pattern start date.
		private DateTime recurrenceStartDate;

		// Recurrence pattern end date.
		private DateTime recurrenceEndDate = DateTime.MaxValue;

		// Recurrence pattern start of week day.
		private DayOfWeek firstDayOfWeek = DayOfWeek.Monday;

		// Whether occurences cache must be updated.
		private bool isDirty;

		// Occurences cache (calculated once).
		private List<DateTime> occurrencesCache;

		// Caching week-days of week.
		private List<DayOfWeek> weekDaysList;

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		internal RecurrenceRulePattern()
		{
			// Defaults.
			this.recurrenceType = RecurrenceTypeEnum.Weekly;
			this.interval = 1;
			this.dayOfWeek = WeekDaysEnum.None;
			this.noEndDate = true;
			this.isDirty = true;

			// Default start time.
			this.startTime = DateTime.MinValue;

			// Default duration is 0 minutes.
			this.duration = TimeSpan.FromMinutes(0);

			// Create internal caching lists.
			this.weekDaysList = new List<DayOfWeek>();
			this.occurrencesCache = new List<DateTime>();
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="other">An object to copy from.</param>
		internal RecurrenceRulePattern(RecurrenceRulePattern other)
		{
			// The caches are not copied. The copy starts dirty and builds its own lists when first
			// used.
			this.recurrenceType = other.RecurrenceType;
			this.interval = other.Interval;
			this.dayOfMonth = other.DayOfMonth;
			this.monthOfYear = other.MonthOfYear;
			this.noEndDate = other.NoEndDate;
			this.occurrences = other.Occurrences;
			this.recurrenceStartDate = other.PatternStartDate;
			this.duration = other.Duration;
			this.dayOfWeek = other.WeekDaysMask;
			this.firstDayOfWeek = other.FirstDayOfWeek;
			this.recurrenceEndDate = other.PatternEndDate;
			
			this.startTime = other.StartTime;

			// List(s) should be recreated.
			this.weekDaysList = new List<DayOfWeek>();
			this.occurrencesCache = new List<DateTime>();

			// Must be updated.
			isDirty = true;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the first day of week.
		/// </summary>
		/// <value>The first day of week.</value>
		public DayOfWeek FirstDayOfWeek
		{
			get
			{
				return this.firstDayOfWeek;
			}
			set
			{
				this.firstDayOfWeek = value;
				this.isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets type of recurrence.
		/// </summary>
		/// <value>The type of the recurrence.</value>
		public RecurrenceTypeEnum RecurrenceType
		{
			get
			{
				return this.recurrenceType;
			}
			set
			{
				this.recurrenceType = value;
				this.isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets interval between recurrences.
		/// </summary>
		public int Interval
		{
			get
			{
				return this.interval;
			}
			set
			{
				this.interval = value;
				this.isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets end time of each occurence.
		/// </summary>
		public DateTime EndTime
		{
			get
			{
				// The end is always derived from the start and the duration, so a later change to
				// StartTime moves EndTime with it.
				return this.StartTime + this.duration;
			}
			set
			{
				if (value < this.StartTime)
				{
					ThrowOnInvalidValue();
				}
				this.duration = value - this.StartTime;
				this.isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets the time of the beginning of each occurence.
		/// </summary>
		public DateTime StartTime
		{
			get
			{
				return this.startTime;
			}
			set
			{
				this.startTime = value;
				this.isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets appointment duration.
		/// </summary>
		public TimeSpan Duration
		{
			get
			{
				return this.duration;
			}
			set
			{
				this.duration = value;
				this.isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets the start date of recurrence.
		/// </summary>
		public DateTime PatternStartDate
		{
			get
			{
				return this.recurrenceStartDate;
			}
			set
			{
				this.recurrenceStartDate = value;
				this.isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets the end date of recurrence.
		/// </summary>
		public DateTime PatternEndDate
		{
			get
			{
				return this.recurrenceEndDate;
			}
			set
			{
				// The end date is checked against the start date as it is now, so set
				// PatternStartDate first.
				if (value < this.recurrenceStartDate)
				{
					ThrowOnInvalidValue();
				}
				this.recurrenceEndDate = value;
				// An end date turns off the occurrence count and marks the pattern as having an
				// end.
				this.occurrences = 0;
				this.noEndDate = false;
				this.isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets the number of occurences.
		/// </summary>
		public int Occurrences
		{
			get
			{
				return this.occurrences;
			}
			set
			{
				this.occurrences = value;

				// Not to have valid recurrence end date.
				if (this.occurrences <= 0)
				{
					this.noEndDate = true;
				}
				else
				{
					this.noEndDate = false;
				}
				this.isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets how often in the month week-day should be used
		/// (e.g. the days is week 1, or every 4th week)
		/// </summary>
		public WeekOfMonthEnum WeekOfMonth
		{
			get
			{
				return this.weekOfMonth;
			}
			set
			{
				this.weekOfMonth = value;
				this.isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets the days of week when an occurence happens.
		/// </summary>
		public WeekDaysEnum WeekDaysMask
		{
			get
			{
				return this.dayOfWeek;
			}
			set
			{
				if (this.dayOfWeek != value)
				{
					// The cached week days are cleared only when the mask really changes, so
					// GetWeekDays rebuilds them.
					this.weekDaysList.Clear();
					this.dayOfWeek = value;
					this.isDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the day of month appointment will recur.
		/// </summary>
		public int DayOfMonth
		{
			get
			{
				return this.dayOfMonth;
			}
			set
			{
				this.dayOfMonth = value;
				this.isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets the month (applies for Yearly recurrence) when an occurence happens.
		/// </summary>
		public int MonthOfYear
		{
			get
			{
				return this.monthOfYear;
			}
			set
			{
				this.monthOfYear = value;
				this.isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets whether the appointment recurs
		/// without end date.
		/// </summary>
		public bool NoEndDate
		{
			get
			{
				return this.noEndDate;
			}
			set
			{
				this.noEndDate = value;
				// Reset instances count.
				if (this.noEndDate)
				{
					this.occurrences = 0;
				}
				this.isDirty = true;
			}
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Updates a list of days of week when recurrence happens.
		/// </summary>
		/// <param name="calendarInfo">A description of working days and start of week.</param>
		/// <returns>A list of repeated week days.</returns>
		internal List<DayOfWeek> GetWeekDays(CalendarInfo calendarInfo)
		{
			// Update only if needed.
			if (this.weekDaysList.Count == 0)
			{
				if (this.dayOfWeek == WeekDaysEnum.EveryDay)
				{
					// Generate a list with a day of week according with enumeration.
					for (int i = 0; i < 7; ++i)
					{
						// This cast relies on DayOfWeek values 0 to 6 running from Sunday to
						// Saturday.
						this.weekDaysList.Add((DayOfWeek)i);
					}
				}
				else
				{
					if (this.dayOfWeek == WeekDaysEnum.WorkDays)
					{
						// Add items from locale-specific working days list.
						foreach (DayOfWeek workDay in calendarInfo.WorkDays)
						{
							this.weekDaysList.Add(workDay);
						}
					}
					else if (this.dayOfWeek == WeekDaysEnum.WeekendDays)
					{
						// All days that are not work days.
						for (int i = 0; i < 7; ++i)
						{
							if (!calendarInfo.WorkDays.Contains((DayOfWeek)i))
							{
								this.weekDaysList.Add((DayOfWeek)i);
							}
						}
					}
					else
					{
						// Add items according to the flags set.
						if ((this.dayOfWeek & WeekDaysEnum.Friday) != 0)
						{
							this.weekDaysList.Add(DayOfWeek.Friday);
						}

						if ((this.dayOfWeek & WeekDaysEnum.Monday) != 0)
						{
							this.weekDaysList.Add(DayOfWeek.Monday);
						}

						if ((this.dayOfWeek & WeekDaysEnum.Saturday) != 0)
						{
							this.weekDaysList.Add(DayOfWeek.Saturday);
						}

						if ((this.dayOfWeek & WeekDaysEnum.Sunday) != 0)
						{
							this.weekDaysList.Add(DayOfWeek.Sunday);
						}

						if ((this.dayOfWeek & WeekDaysEnum.Thursday) != 0)
						{
							this.weekDaysList.Add(DayOfWeek.Thursday);
						}

						if ((this.dayOfWeek & WeekDaysEnum.Tuesday) != 0)
						{
							this.weekDaysList.Add(DayOfWeek.Tuesday);
						}

						if ((this.dayOfWeek & WeekDaysEnum.Wednesday) != 0)
						{
							this.weekDaysList.Add(DayOfWeek.Wednesday);
						}
					}
				}

				// Sort to operate in some order.
				this.weekDaysList.Sort();
			}

			return this.weekDaysList;
		}

		/// <summary>
		/// Determines whether the specified date is an occurrence start according to the recurrence pattern.
		/// </summary>
		/// <param name="date">A date to check.</param>
		/// <param name="calendarInfo">A working calendar description.</param>
		/// <returns>Whether the date is an occurrence start.</returns>
		internal bool IsOccurrence(DateTime date, CalendarInfo calendarInfo)
		{
			// Fill in week-days list, so all the methods can use it.
			this.GetWeekDays(calendarInfo);

			// Only the date part is compared from here on, so any time of day on the right date
			// still matches.
			date = date.Date;
			
			// verify if appointment still recurring
			if (!this.NoEndDate)
			{
				if (date > this.PatternEndDate.Date)
				{
					return false;
				}
			}

			// Any setter marks the state dirty, so the cache is cleared the next time a date is
			// checked, not when the value changes.
			if (this.isDirty)
			{
				this.occurrencesCache.Clear();
				this.isDirty = false;
			}
			
			// Dates land in the cache only while a finite occurrence count is not used up; a hit
			// here returns true even after the cache holds the whole count.
			if (this.occurrencesCache.Contains(date.Date))
			{
				// Occurence is in cache already.
				return true;
			}
			
			bool isOccurrence = false;

			switch (this.RecurrenceType)
			{
				case RecurrenceTypeEnum.Daily:
				{
					// The date and the start are both at midnight, so TotalDays is a whole number.
					// Example: start the 1st, interval 3, dates the 1st, 4th and 7th give 0, 3 and
					// 6 and match.
					TimeSpan daysOccurred = date - this.PatternStartDate.Date;
					if (daysOccurred.TotalDays >= 0 && (daysOccurred.TotalDays % this.interval) == 0)
					{
						isOccurrence = true;
					}
					break;
				}
				case RecurrenceTypeEnum.Monthly:
				{
					// Months are counted from the pattern start across years. With start month 3
					// and interval 2, months 3 and 5 match, while month 4 fails.
					if ((((date.Year - this.PatternStartDate.Year) * 12) + (date.Month - this.PatternStartDate.Month)) % interval == 0)
					{
						// Find month and day of month.
						int daysInMonth = CalendarInfo.Culture.Calendar.GetDaysInMonth( date.Year, date.Month );
						// A day past the end of the month is clamped to the last day. Example: day
						// 31 in a 30-day month matches the 30th.
						int dayMonth = this.dayOfMonth > daysInMonth ? daysInMonth : this.dayOfMonth;

						int dayDate = date.Day;
		                
						if (dayDate == dayMonth)
						{
							isOccurrence = true;
						}
					}
					break;
				}
				case RecurrenceTypeEnum.MonthlyNth:
				{
					// An empty week-day mask can never give an Nth match.
					if (weekDaysList.Count == 0)
					{
						return false;
					}
					int startMonth = this.PatternStartDate.Month;
					int dateMonth = date.Month;
					DayOfWeek dateDayOfWeek = date.DayOfWeek;
					if ((((date.Year - this.PatternStartDate.Year) * 12) + (dateMonth - startMonth)) % interval == 0 && weekDaysList.Contains(dateDayOfWeek))
					{
						isOccurrence = this.IsNthMatched(date);
					}
					break;
				}
				case RecurrenceTypeEnum.Weekly:
				{
					// Only the date part of the start is used, so TotalDays is a whole number.
					// Example: interval 2 gives a 14-day cycle, and only days 0 to 6 of each cycle
					// are in an active week.
					if ((((date - recurrenceStartDate.Date).TotalDays) % (7 * interval) < 7) && (weekDaysList.Contains(date.DayOfWeek)))
					{
						isOccurrence = true;
					}
					break;
				}
				case RecurrenceTypeEnum.Yearly:
				{
					// Plain Yearly ignores the interval and matches every year on the month and
					// the clamped day.
					if (date.Month == monthOfYear)
					{
						// Find month and day of month.
						int daysInMonth = CalendarInfo.Culture.Calendar.GetDaysInMonth( date.Year, date.Month );
						int dayMonth = this.dayOfMonth > daysInMonth ? daysInMonth : this.dayOfMonth;

                        if (date.Day == dayMonth)
						{
							isOccurrence = true;
						}
					}
					break;
				}
				case RecurrenceTypeEnum.YearlyNth:
				{
					if (weekDaysList.Count == 0)
					{
						return false;
					}
					// Yearly with Nth checks the interval against years counted from the pattern
					// start, the same way Monthly counts months.
					if ((date.Year - this.PatternStartDate.Year) % interval == 0 && date.Month == monthOfYear && weekDaysList.Contains(date.DayOfWeek))
					{
						isOccurrence = this.IsNthMatched(date);
					}
					break;
				}
			}


			// Each newly found occurrence is cached until the cache holds the count, so with a
			// finite count the first N distinct dates asked about are the ones counted, whatever
			// order callers ask in, and later new dates are not occurrences. Asking again for a
			// cached date returns early above and does not count twice.
			if ((isOccurrence) && (this.Occurrences > 0) && (!this.NoEndDate))
			{
				if (this.occurrencesCache.Count >= this.occurrences)
					return false;
				this.occurrencesCache.Add(date.Date);
			}

			return isOccurrence;
		}

		/// <summary>
		/// Checks whether the date can be the nth occurrence date.
		/// </summary>
		/// <param name="date">Date to check.</param>
		/// <returns>Whether the date is nth one.</returns>
		private bool IsNthMatched(DateTime date)
		{
			// Last means no later day from the list falls in this month. The first check drops
			// dates before the final seven days of the month.
			if (this.weekOfMonth == WeekOfMonthEnum.Last)
			{
				DateTime monthDate = date.AddMonths(1);
				// The first day of the next month marks the end of this month.
				DateTime firstDayOfMonth = new DateTime(monthDate.Year, date.AddMonths(1).Month, 1);
				DateTime lastWeekFirstDay = firstDayOfMonth.Subtract(TimeSpan.FromDays(7));
				bool goToFirstDayOfMonth;

				if (date < lastWeekFirstDay)
				{
					// Occurence is not in the last week.
					return false;
				}

				goToFirstDayOfMonth = true;
				lastWeekFirstDay = date.AddDays(1);
				while (lastWeekFirstDay < firstDayOfMonth)
				{
					if (weekDaysList.Contains(lastWeekFirstDay.DayOfWeek))
					{
						goToFirstDayOfMonth = false;
						break;
					}
					lastWeekFirstDay = lastWeekFirstDay.AddDays(1);
				}
				return goToFirstDayOfMonth;
			}
			else
			{
				DateTime firstMonthDay;
				DateTime nextWeekDay;

				if (this.WeekDaysMask == WeekDaysEnum.EveryDay)
				{
					// Every day counts, so the Nth day of the month is the Nth match and the
					// window is that one day. This assumes weekOfMonth casts to a day number.
					firstMonthDay = new DateTime(date.Year, date.Month, (int)weekOfMonth);
					nextWeekDay = firstMonthDay.AddDays(1);
				}
				else if (this.WeekDaysMask == WeekDaysEnum.WorkDays || this.WeekDaysMask == WeekDaysEnum.WeekendDays)
				{
					// Skip days that are not in the list.
					int iterator = 0;
					// Begin the day before the 1st and step ahead until weekOfMonth listed days
					// have been counted, which lands on the Nth work or weekend day.
					firstMonthDay = new DateTime(date.Year, date.Month, 1).AddDays(-1);
					while (iterator < (int)weekOfMonth)
					{
						firstMonthDay = firstMonthDay.AddDays(1);
						if (weekDaysList.Contains(firstMonthDay.DayOfWeek))
						{
							iterator++;
						}
					}
					nextWeekDay = firstMonthDay.AddDays(1);
				}
				else
				{
					// For single-day masks, the Nth week is days 7*(N-1)+1 to 7*N. Example: N=2
					// covers days 8 to 14.
					firstMonthDay = new DateTime(date.Year, date.Month, 1).AddDays(((int)weekOfMonth - 1) * 7);
					nextWeekDay = firstMonthDay.AddDays(7);
				}

				if (date >= firstMonthDay && date < nextWeekDay)
				{
					bool toNthWeek = true;

					// Walk back through the window. The date is the Nth only if no earlier day in
					// the window is also in the list.
					nextWeekDay = date.AddDays(-1);

					while (firstMonthDay < nextWeekDay)
					{
						if (weekDaysList.Contains(nextWeekDay.DayOfWeek))
						{
							toNthWeek = false;
							break;
						}
						nextWeekDay = nextWeekDay.AddDays(-1);
					}

					return toNthWeek;
				}
			}

			return false;
		}

		/// <summary>
		/// Updates default and work values in the Recurrence Pattern
		/// taking into consideration appointment's state.
		/// </summary>
		/// <param name="recurrencePattern">The <see cref="RecurrencePattern"/> object to update.</param>
		/// <param name="calendarInfo">A calendar description.</param>
		internal void ApplyTo(RecurrencePattern recurrencePattern, CalendarInfo calendarInfo)
		{
			switch (recurrenceType)
			{
				case RecurrenceTypeEnum.Monthly:
					if (dayOfMonth == 0)
					{
						// Zero means default.
						dayOfMonth = recurrencePattern.ParentAppointment.Start.Day;
					}
					break;

				case RecurrenceTypeEnum.Workdays:
				case RecurrenceTypeEnum.MonthlyNth:
				case RecurrenceTypeEnum.Weekly:
					if (dayOfWeek == 0)
					{
						dayOfWeek = RecurrenceRule.ToWeekDays(recurrencePattern.ParentAppointment.Start.DayOfWeek);
					}
					// Retype if needed.
					UpdateRecurrenceType(calendarInfo);
					break;

				case RecurrenceTypeEnum.Yearly:
					if (dayOfMonth == 0)
					{
						dayOfMonth = recurrencePattern.ParentAppointment.Start.Day;
					}
					if (monthOfYear == 0)
					{
						monthOfYear = recurrencePattern.ParentAppointment.Start.Month;
					}
					break;

				case RecurrenceTypeEnum.YearlyNth:
					if (dayOfWeek == 0)
					{
						dayOfWeek = RecurrenceRule.ToWeekDays(recurrencePattern.ParentAppointment.Start.DayOfWeek);
					}
					// Retype if needed.
					UpdateRecurrenceType(calendarInfo);
					if (monthOfYear == 0)
					{
						monthOfYear = recurrencePattern.ParentAppointment.Start.Month;
					}
					break;
			}

			// Properties' values need updating.
			recurrencePattern.RecurrenceType = recurrenceType;
			recurrencePattern.Interval = interval;
			recurrencePattern.Instance = weekOfMonth;
			recurrencePattern.Occurrences = occurrences;
			recurrencePattern.DayOfWeekMask = dayOfWeek;
			recurrencePattern.DayOfMonth = dayOfMonth;
			recurrencePattern.MonthOfYear = monthOfYear;
			recurrencePattern.NoEndDate = noEndDate;
			// Keep the appointment duration.
			TimeSpan apptDuration = recurrencePattern.ParentAppointment.Duration;
			recurrencePattern.StartTime = recurrencePattern.ParentAppointment.Start;
			// Apply the time of day only if the start time was set and
			// it is different from the appointment's time portion.
			if (this.startTime != DateTime.MinValue)
			{
				if (recurrencePattern.StartTime.TimeOfDay != this.startTime.TimeOfDay)
				{
					recurrencePattern.StartTime = recurrencePattern.ParentAppointment.Start =
						recurrencePattern.ParentAppointment.Start.Date.Add(startTime.TimeOfDay);
				}
			}
			recurrencePattern.Duration = apptDuration;
			recurrencePattern.PatternStartDate = recurrencePattern.ParentAppointment.Start.Date;

			// DateTime.MaxValue means no end date was set, and then the pattern's end date is left
			// as it is.
			if (recurrenceEndDate != DateTime.MaxValue)
			{
				recurrencePattern.PatternEndDate = recurrenceEndDate;
			}
		}

		/// <summary>
		/// Changes recurrence type from Weekly to Workdays, if all work days are set.
		/// </summary>
		/// <param name="calendarInfo">A calendar description.</param>
		private void UpdateRecurrenceType(CalendarInfo calendarInfo)
		{
			// This call fills the cached list if it is empty, so the counts below compare real
			// days.
			List<DayOfWeek> calendarDays = this.GetWeekDays(calendarInfo);

			// Check if weekly recurrence is selected for all work or for all not-work days.
			if (calendarDays.Count == 7)
			{
				dayOfWeek = WeekDaysEnum.EveryDay;
			}
			else
			{
				// The counts match and every day is a work day, so the set is exactly the work
				// days.
				if (calendarDays.Count == calendarInfo.WorkDays.Count)
				{
					bool isWorkdays = true;
					// If all calendar days runs across working days.
					foreach (DayOfWeek day in calendarDays)
					{
						if (!calendarInfo.WorkDays.Contains(day))
						{
							isWorkdays = false;
							break;
						}
					}
					if (isWorkdays)
					{
						dayOfWeek = WeekDaysEnum.WorkDays;
					}
				}
				else if (calendarDays.Count == 7 - calendarInfo.WorkDays.Count)
				{
					bool isWeekend = true;
					// Should also test days.
					foreach (DayOfWeek day in calendarDays)
					{
						if (calendarInfo.WorkDays.Contains(day))
						{
							isWeekend = false;
							break;
						}
					}
					if (isWeekend)
					{
						dayOfWeek = WeekDaysEnum.WeekendDays;
					}
				}
			}

			// Convert type if selected days apply for workdays.
			if ((this.dayOfWeek == WeekDaysEnum.WorkDays) &&
				(this.recurrenceType == RecurrenceTypeEnum.Weekly))
			{
				recurrenceType = RecurrenceTypeEnum.Workdays;
			}
		}

		private void ThrowOnInvalidValue()
		{
			throw new ApplicationException(C1Localizer.GetString("Exceptions", "StartEndValidationFailed", "The End value should be greater than Start value.", (CultureInfo)null));
		}

		#endregion
	}
}
