using System;
using System.ComponentModel;
using System.Globalization;

namespace C1.WPF.C1Schedule
{
	/// <summary>
	/// Provides the calendar-dependent settings of a calendar control: the culture and the first
	/// day of the week.
	/// </summary>
	public class CalendarHelper : INotifyPropertyChanged
	{
		private CultureInfo _culture = CultureInfo.CurrentCulture;
		private DayOfWeek? _weekStart;

		/// <summary>
		/// Gets or sets the CultureInfo object holding culture-specific information.
		/// </summary>
		public CultureInfo Culture
		{
			get { return _culture; }
			set
			{
				if (value == null)
				{
					value = CultureInfo.CurrentCulture;
				}
				if (_culture != value)
				{
					_culture = value;
					OnPropertyChanged("Culture");
					// Without an explicit week start the culture's first day of the week applies.
					if (!_weekStart.HasValue)
					{
						OnPropertyChanged("WeekStart");
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the first day of the week. Unless set, it is the culture's first day of the week.
		/// </summary>
		public DayOfWeek WeekStart
		{
			get { return _weekStart.HasValue ? _weekStart.Value : _culture.DateTimeFormat.FirstDayOfWeek; }
			set
			{
				if (_weekStart != value)
				{
					_weekStart = value;
					OnPropertyChanged("WeekStart");
				}
			}
		}

		/// <summary>
		/// Occurs when a property value of the CalendarHelper object changes.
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
	/// A month or year item of the month and year pickers of <see cref="C1MonthCalendar"/>.
	/// </summary>
	public class DateTimeInfo
	{
		private readonly DateTime _baseDateTime;
		private readonly CalendarHelper _helper;

		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeInfo"/> class.
		/// </summary>
		/// <param name="baseDateTime">The first day of the month the item stands for.</param>
		/// <param name="helper">The CalendarHelper giving the culture.</param>
		public DateTimeInfo(DateTime baseDateTime, CalendarHelper helper)
		{
			_baseDateTime = baseDateTime;
			_helper = helper;
		}

		/// <summary>
		/// Gets the first day of the month the item stands for.
		/// </summary>
		public DateTime BaseDateTime
		{
			get { return _baseDateTime; }
		}

		/// <summary>
		/// Gets the full month name in the culture of the CalendarHelper.
		/// </summary>
		public string MonthName
		{
			get { return Culture.DateTimeFormat.GetMonthName(_baseDateTime.Month); }
		}

		/// <summary>
		/// Gets the year as text in the culture of the CalendarHelper.
		/// </summary>
		public string Year
		{
			get { return _baseDateTime.ToString("yyyy", Culture); }
		}

		private CultureInfo Culture
		{
			get { return _helper != null ? _helper.Culture : CultureInfo.CurrentCulture; }
		}
	}
}
