using System;
using System.Collections.Generic;
using System.Globalization;
using C1.WPF.Localization;

namespace C1.C1Schedule
{
	/// <summary>
	/// Describes the calendar the schedule works with: culture, week start, working days,
	/// holidays, the range of dates kept in the day cache and whether times are stored as UTC.
	/// </summary>
	public class CalendarInfo
	{
		private CultureInfo _culture;
		private DateTimeKind _dateTimeKind;
		private DateTime _firstDate;
		private DateTime _lastTime;
		private DayOfWeek _weekStart;
		private List<DayOfWeek> _workDays;
		private List<DateTime> _holidays;
		private List<DateTime> _weekendExceptions;

		/// <summary>
		/// Initializes a new instance of the <see cref="CalendarInfo"/> class for the current
		/// culture, with Monday to Friday as working days and a range from the start of the
		/// previous month to the end of the next one.
		/// </summary>
		public CalendarInfo()
		{
			_culture = Culture;
			_dateTimeKind = DateTimeKind.Local;
			_weekStart = _culture.DateTimeFormat.FirstDayOfWeek;
			_workDays = new List<DayOfWeek>(new DayOfWeek[] { DayOfWeek.Monday, DayOfWeek.Tuesday,
				DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday });
			_holidays = new List<DateTime>();
			_weekendExceptions = new List<DateTime>();
			DateTime today = DateTime.Today;
			_firstDate = today.AddDays(1 - today.Day).AddMonths(-1);
			_lastTime = _firstDate.AddMonths(3).AddMinutes(-1);
		}

		/// <summary>
		/// Gets the culture used where no calendar is at hand: the current culture.
		/// </summary>
		public static CultureInfo Culture
		{
			get { return CultureInfo.CurrentCulture; }
		}

		/// <summary>
		/// Gets or sets the culture of the calendar; null means the current culture.
		/// </summary>
		public CultureInfo CultureInfo
		{
			get { return _culture; }
			set { _culture = value ?? Culture; }
		}

		/// <summary>
		/// Gets or sets whether appointment times are kept as local time or stored as UTC.
		/// </summary>
		public DateTimeKind DateTimeKind
		{
			get { return _dateTimeKind; }
			set { _dateTimeKind = value; }
		}

		/// <summary>
		/// Gets or sets the first date of the range kept in the day cache.
		/// </summary>
		public DateTime FirstDate
		{
			get { return _firstDate; }
			set { _firstDate = value.Date; }
		}

		/// <summary>
		/// Gets or sets the last moment of the range kept in the day cache.
		/// </summary>
		public DateTime LastTime
		{
			get { return _lastTime; }
			set { _lastTime = value; }
		}

		/// <summary>
		/// Gets or sets the first day of the week.
		/// </summary>
		public DayOfWeek WeekStart
		{
			get { return _weekStart; }
			set { _weekStart = value; }
		}

		/// <summary>
		/// Gets the working days of the week.
		/// </summary>
		public List<DayOfWeek> WorkDays
		{
			get { return _workDays; }
		}

		/// <summary>
		/// Gets the list of holidays (non-working dates).
		/// </summary>
		public List<DateTime> Holidays
		{
			get { return _holidays; }
		}

		/// <summary>
		/// Gets the list of dates that are working days although they fall on a weekend.
		/// </summary>
		public List<DateTime> WeekendExceptions
		{
			get { return _weekendExceptions; }
		}

		/// <summary>
		/// Determines whether the date is a working day: a working day of the week that is not a
		/// holiday, or a weekend exception.
		/// </summary>
		public bool IsWorkDay(DateTime date)
		{
			date = date.Date;
			if (_weekendExceptions.Contains(date))
				return true;
			return _workDays.Contains(date.DayOfWeek) && !_holidays.Contains(date);
		}

		/// <summary>
		/// Converts a local appointment time to UTC.
		/// </summary>
		public DateTime ConvertToUtcTime(DateTime time)
		{
			if (time.Kind == DateTimeKind.Utc)
				return time;
			return DateTime.SpecifyKind(time, DateTimeKind.Local).ToUniversalTime();
		}

		/// <summary>
		/// Parses a date written to XML: the RFC 1123 form ("r", UTC) is converted to local time,
		/// any other text is read in the invariant culture.
		/// </summary>
		internal static DateTime GetCurrent(string value)
		{
			value = value.Trim();
			DateTime result;
			if (DateTime.TryParseExact(value, "r", CultureInfo.InvariantCulture,
				DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result))
			{
				return DateTime.SpecifyKind(result, DateTimeKind.Utc).ToLocalTime();
			}
			return DateTime.Parse(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Parses a date written by this or by an older version, which wrote it in the culture of
		/// the writing machine.
		/// </summary>
		internal static DateTime ParseDateTimeInLegacyFormat(string value)
		{
			try
			{
				return GetCurrent(value);
			}
			catch (FormatException)
			{
				return DateTime.Parse(value, Culture);
			}
		}

		/// <summary>
		/// Gets the localized name of the week of the month ("first", ..., "last").
		/// </summary>
		internal static string GetLocalizedString(WeekOfMonthEnum week, CultureInfo culture)
		{
			switch (week)
			{
				case WeekOfMonthEnum.First:
					return C1Localizer.GetString("MiscStrings", "First", "first", culture);
				case WeekOfMonthEnum.Second:
					return C1Localizer.GetString("MiscStrings", "Second", "second", culture);
				case WeekOfMonthEnum.Third:
					return C1Localizer.GetString("MiscStrings", "Third", "third", culture);
				case WeekOfMonthEnum.Fourth:
					return C1Localizer.GetString("MiscStrings", "Fourth", "fourth", culture);
				default:
					return C1Localizer.GetString("MiscStrings", "Last", "last", culture);
			}
		}

		/// <summary>
		/// Gets the name of the month (1 to 12) in the culture.
		/// </summary>
		internal static string GetLocalizedString(int month, CultureInfo culture)
		{
			return (culture ?? Culture).DateTimeFormat.GetMonthName(month);
		}

		/// <summary>
		/// Gets the name of the day of the week in the culture.
		/// </summary>
		internal static string GetLocalizedString(DayOfWeek day, CultureInfo culture)
		{
			return (culture ?? Culture).DateTimeFormat.GetDayName(day);
		}
	}
}
