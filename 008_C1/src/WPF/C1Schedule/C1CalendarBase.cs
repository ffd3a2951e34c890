using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using C1.C1Schedule;
using C1.Util.Licensing;

namespace C1.WPF.C1Schedule
{
	/// <summary>
	/// The base class of the calendar controls: the selected date and time with its date, time,
	/// month and year parts, the selected and bolded dates, the allowed date range, the theme and
	/// the templates of the calendar parts.
	/// </summary>
	public abstract class C1CalendarBase : Control
	{
		#region fields

		private readonly C1CalendarResources _resources;
		private readonly DeferrableObservableCollection<DaySlot> _dayOfWeekSlots;
		private readonly DaySlotCollection _dayOfWeekSlotCollection;
		private bool _leftButtonDown;
		private bool _inDateGroup;
		private DateTime? _selectionAnchor;

		/// <summary>
		/// The property whose change started the running update of the Date, DateTime, Time,
		/// Month and Year group; null outside such an update.
		/// </summary>
		internal DependencyProperty SelectedDateGroupChangeInitiator;

		/// <summary>
		/// Set while a theme is being applied, to block re-entry.
		/// </summary>
		internal bool changingTheme;

		/// <summary>
		/// The licence found by the first calendar control created in the process.
		/// </summary>
		internal static LicenseInfo SharedLicense;

		#endregion

		#region commands

		/// <summary>
		/// Shows the previous month.
		/// </summary>
		public static readonly RoutedCommand PreviousCommand = new RoutedCommand("Previous", typeof(C1CalendarBase));

		/// <summary>
		/// Shows the next month.
		/// </summary>
		public static readonly RoutedCommand NextCommand = new RoutedCommand("Next", typeof(C1CalendarBase));

		static C1CalendarBase()
		{
			CommandManager.RegisterClassCommandBinding(typeof(C1CalendarBase), new CommandBinding(PreviousCommand,
				(s, e) => ((C1CalendarBase)s).SetCurrentMonth(-1),
				(s, e) => ((C1CalendarBase)s).OnCanExecutePrev(e)));
			CommandManager.RegisterClassCommandBinding(typeof(C1CalendarBase), new CommandBinding(NextCommand,
				(s, e) => ((C1CalendarBase)s).SetCurrentMonth(1),
				(s, e) => ((C1CalendarBase)s).OnCanExecuteNext(e)));
		}

		internal virtual void OnCanExecutePrev(CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = FirstOfMonth(Year, Month) > FirstOfMonth(MinDate.Year, MinDate.Month);
			e.Handled = true;
		}

		internal virtual void OnCanExecuteNext(CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = FirstOfMonth(Year, Month) < FirstOfMonth(MaxDate.Year, MaxDate.Month);
			e.Handled = true;
		}

		#endregion

		#region ctor

		/// <summary>
		/// Initializes the calendar with its own lists of selected and bolded dates and its own CalendarHelper.
		/// </summary>
		protected C1CalendarBase()
		{
			_resources = new C1CalendarResources();
			_dayOfWeekSlots = new DeferrableObservableCollection<DaySlot>();
			_dayOfWeekSlotCollection = new DaySlotCollection(_dayOfWeekSlots);

			SelectedDates = new DateList();
			BoldedDates = new DateList();
			CalendarHelper = new CalendarHelper();
			CoerceTemplateProperties();
			UpdateMonthFullName();

			this.Loaded += this.Calendar_Loaded;
			AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnCalendarMouseLeftButtonUp), true);
		}

		#endregion

		#region licensing

		internal abstract LicenseInfo License { get; }

		/// <summary>
		/// Shows the About box of the control with its version and licence state.
		/// </summary>
		public void ShowAboutBox()
		{
			AboutBox.Show(GetType(), License ?? SharedLicense);
		}

		#endregion

		#region DateTime, Date, Time, Month, Year

		/// <summary>
		/// Identifies the <see cref="DateTime"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register("DateTime", typeof(DateTime), typeof(C1CalendarBase),
			new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
				(d, e) => ((C1CalendarBase)d).OnDateTimePropertyChanged(e), CoerceDateTimeValue));

		/// <summary>
		/// Gets or sets the DateTime selected in the calendar.
		/// </summary>
		public DateTime DateTime
		{
			get { return (DateTime)GetValue(DateTimeProperty); }
			set { SetValue(DateTimeProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DateTimeChanged"/> routed event.
		/// </summary>
		public static readonly RoutedEvent DateTimeChangedEvent = EventManager.RegisterRoutedEvent("DateTimeChanged", RoutingStrategy.Direct,
			typeof(EventHandler<DateTimePropertyChangeEventArgs>), typeof(C1CalendarBase));

		/// <summary>
		/// Occurs when the value of the DateTime property changes.
		/// </summary>
		public event EventHandler<DateTimePropertyChangeEventArgs> DateTimeChanged
		{
			add { AddHandler(DateTimeChangedEvent, value); }
			remove { RemoveHandler(DateTimeChangedEvent, value); }
		}

		private void OnDateTimePropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			OnDateTimeChanged(new DateTimePropertyChangeEventArgs(DateTimeChangedEvent, (DateTime)e.OldValue, (DateTime)e.NewValue));
			if (SyncRepresentationToDateTime)
			{
				UpdateSelection(e);
			}
		}

		/// <summary>
		/// Brings Date, Time, Month and Year in line with the new DateTime and raises DateTimeChanged.
		/// </summary>
		protected virtual void OnDateTimeChanged(DateTimePropertyChangeEventArgs e)
		{
			UpdateSelectedDateGroup(new DependencyPropertyChangedEventArgs(DateTimeProperty, e.OldValue, e.NewValue));
			RaiseEvent(e);
		}

		/// <summary>
		/// Identifies the <see cref="Date"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DateProperty = DependencyProperty.Register("Date", typeof(DateTime), typeof(C1CalendarBase),
			new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
				(d, e) => ((C1CalendarBase)d).OnDateChanged(e), CoerceDateValue));

		/// <summary>
		/// Gets or sets the date part of the DateTime property.
		/// </summary>
		public DateTime Date
		{
			get { return (DateTime)GetValue(DateProperty); }
			set { SetValue(DateProperty, value); }
		}

		/// <summary>
		/// Brings DateTime, Month and Year in line with the new Date.
		/// </summary>
		protected virtual void OnDateChanged(DependencyPropertyChangedEventArgs e)
		{
			UpdateSelectedDateGroup(e);
		}

		/// <summary>
		/// Identifies the <see cref="Time"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(TimeSpan), typeof(C1CalendarBase),
			new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
				(d, e) => ((C1CalendarBase)d).UpdateSelectedDateGroup(e),
				(d, v) => new TimeSpan(Math.Max(0L, Math.Min(((TimeSpan)v).Ticks, TimeSpan.TicksPerDay - 1)))));

		/// <summary>
		/// Gets or sets the time part of the DateTime property.
		/// </summary>
		public TimeSpan Time
		{
			get { return (TimeSpan)GetValue(TimeProperty); }
			set { SetValue(TimeProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="Month"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthProperty = DependencyProperty.Register("Month", typeof(int), typeof(C1CalendarBase),
			new FrameworkPropertyMetadata(DateTime.Today.Month, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
				(d, e) => ((C1CalendarBase)d).UpdateSelectedDateGroup(e),
				(d, v) => Math.Max(1, Math.Min(12, (int)v))));

		/// <summary>
		/// Gets or sets the month part of the DateTime property.
		/// </summary>
		public int Month
		{
			get { return (int)GetValue(MonthProperty); }
			set { SetValue(MonthProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="Year"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty YearProperty = DependencyProperty.Register("Year", typeof(int), typeof(C1CalendarBase),
			new FrameworkPropertyMetadata(DateTime.Today.Year, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
				(d, e) => ((C1CalendarBase)d).UpdateSelectedDateGroup(e),
				(d, v) =>
				{
					C1CalendarBase c = (C1CalendarBase)d;
					return Math.Max(c.MinDate.Year, Math.Min(c.MaxDate.Year, (int)v));
				}));

		/// <summary>
		/// Gets or sets the year part of the DateTime property.
		/// </summary>
		public int Year
		{
			get { return (int)GetValue(YearProperty); }
			set { SetValue(YearProperty, value); }
		}

		private static readonly DependencyPropertyKey MonthFullNamePropertyKey = DependencyProperty.RegisterReadOnly("MonthFullName", typeof(string), typeof(C1CalendarBase),
			new PropertyMetadata(string.Empty));

		/// <summary>
		/// Identifies the <see cref="MonthFullName"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthFullNameProperty = MonthFullNamePropertyKey.DependencyProperty;

		/// <summary>
		/// Gets the full name of the current month with its year, in the calendar's culture.
		/// </summary>
		public string MonthFullName
		{
			get { return (string)GetValue(MonthFullNameProperty); }
		}

		private void UpdateMonthFullName()
		{
			CalendarHelper helper = CalendarHelper;
			System.Globalization.CultureInfo culture = helper != null ? helper.Culture : System.Globalization.CultureInfo.CurrentCulture;
			SetValue(MonthFullNamePropertyKey, FirstOfMonth(Year, Month).ToString(culture.DateTimeFormat.YearMonthPattern, culture));
		}

		/// <summary>
		/// Identifies the <see cref="DecrementedDateOnDayBoundary"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DecrementedDateOnDayBoundaryProperty = DependencyProperty.Register("DecrementedDateOnDayBoundary", typeof(bool), typeof(C1CalendarBase),
			new PropertyMetadata(false, (d, e) => ((C1CalendarBase)d).OnDecrementedDateOnDayBoundaryChanged(e)));

		/// <summary>
		/// Gets or sets a value indicating whether Date is the day before the DateTime's day when
		/// DateTime.TimeOfDay is zero.
		/// </summary>
		public bool DecrementedDateOnDayBoundary
		{
			get { return (bool)GetValue(DecrementedDateOnDayBoundaryProperty); }
			set { SetValue(DecrementedDateOnDayBoundaryProperty, value); }
		}

		/// <summary>
		/// Called when DecrementedDateOnDayBoundary changes.
		/// </summary>
		protected virtual void OnDecrementedDateOnDayBoundaryChanged(DependencyPropertyChangedEventArgs e)
		{
			ProcessDecrementedDateOnDayBoundaryChanged();
		}

		/// <summary>
		/// Derives Date from DateTime again under the new day boundary rule.
		/// </summary>
		protected virtual void ProcessDecrementedDateOnDayBoundaryChanged()
		{
			UpdateSelectedDateGroup(new DependencyPropertyChangedEventArgs(DateTimeProperty, DateTime, DateTime));
		}

		/// <summary>
		/// The date shown for a DateTime: its day, or the day before at a day boundary when
		/// DecrementedDateOnDayBoundary is set.
		/// </summary>
		private DateTime DateOf(DateTime dateTime)
		{
			if (DecrementedDateOnDayBoundary && dateTime.TimeOfDay == TimeSpan.Zero && dateTime.Date > DateTime.MinValue)
			{
				return dateTime.Date.AddDays(-1);
			}
			return dateTime.Date;
		}

		/// <summary>
		/// Keeps Date, DateTime, Time, Month and Year in line after one of them changed. Month and
		/// Year follow the date only when <see cref="SyncRepresentationToDateTime"/> is true; then a
		/// new Month or Year moves the date to the same day of that month.
		/// </summary>
		internal void UpdateSelectedDateGroup(DependencyPropertyChangedEventArgs e)
		{
			if (_inDateGroup)
			{
				return;
			}

			DateTime date = Date;
			TimeSpan time = DateTime.TimeOfDay;
			if (e.Property == DateTimeProperty)
			{
				date = DateOf(DateTime);
			}
			else if (e.Property == TimeProperty)
			{
				time = Time;
			}
			else if (e.Property == MonthProperty || e.Property == YearProperty)
			{
				UpdateMonthFullName();
				if (!SyncRepresentationToDateTime)
				{
					return;
				}
				date = InternalCreateDateTime(Year, Month, date.Day);
			}
			ApplyDateGroup(date, time, e.Property);
		}

		private void ApplyDateGroup(DateTime date, TimeSpan time, DependencyProperty initiator)
		{
			_inDateGroup = true;
			SelectedDateGroupChangeInitiator = initiator;
			try
			{
				date = ClampDate(date.Date);
				if (SyncRepresentationToDateTime || initiator == MonthProperty || initiator == YearProperty)
				{
					SetIfChanged(YearProperty, date.Year);
					SetIfChanged(MonthProperty, date.Month);
					UpdateMonthFullName();
				}
				SetIfChanged(DateProperty, date);

				DateTime dateTime = date + time;
				if (DecrementedDateOnDayBoundary && time == TimeSpan.Zero && date < DateTime.MaxValue.Date)
				{
					dateTime = date.AddDays(1);
				}
				SetIfChanged(DateTimeProperty, dateTime);
				SetIfChanged(TimeProperty, time);

				SetSelectionToDate();
			}
			finally
			{
				SelectedDateGroupChangeInitiator = null;
				_inDateGroup = false;
			}
		}

		// SetCurrentValue keeps bindings set on the properties (a month calendar in a
		// multi-month calendar has its DateTime bound).
		private void SetIfChanged(DependencyProperty property, object value)
		{
			if (!Equals(GetValue(property), value))
			{
				SetCurrentValue(property, value);
			}
		}

		/// <summary>
		/// Creates a date, with the day cut to the length of the month.
		/// </summary>
		internal static DateTime InternalCreateDateTime(int year, int month, int day)
		{
			return new DateTime(year, month, Math.Max(1, Math.Min(day, DateTime.DaysInMonth(year, month))));
		}

		private static DateTime FirstOfMonth(int year, int month)
		{
			return new DateTime(year, month, 1);
		}

		#endregion

		#region MinDate, MaxDate

		/// <summary>
		/// Identifies the <see cref="MinDate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register("MinDate", typeof(DateTime), typeof(C1CalendarBase),
			new PropertyMetadata(new DateTime(1753, 1, 1), OnDateRangeChanged));

		/// <summary>
		/// Gets or sets the minimum allowable date.
		/// </summary>
		public DateTime MinDate
		{
			get { return (DateTime)GetValue(MinDateProperty); }
			set { SetValue(MinDateProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="MaxDate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register("MaxDate", typeof(DateTime), typeof(C1CalendarBase),
			new PropertyMetadata(new DateTime(9998, 12, 31), OnDateRangeChanged));

		/// <summary>
		/// Gets or sets the maximum allowable date.
		/// </summary>
		public DateTime MaxDate
		{
			get { return (DateTime)GetValue(MaxDateProperty); }
			set { SetValue(MaxDateProperty, value); }
		}

		private static void OnDateRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1CalendarBase c = (C1CalendarBase)d;
			c.CoerceValue(DateProperty);
			c.CoerceValue(DateTimeProperty);
			c.CoerceValue(YearProperty);
			if (c.IsInitialized)
			{
				c.RebuildSlots();
			}
		}

		/// <summary>
		/// Determines whether a date outside MinDate..MaxDate throws instead of being moved into the range.
		/// </summary>
		protected virtual bool ThrowOutOfRangeException
		{
			get { return false; }
		}

		private DateTime ClampDate(DateTime date)
		{
			if (date < MinDate.Date)
			{
				return MinDate.Date;
			}
			if (date > MaxDate.Date)
			{
				return MaxDate.Date;
			}
			return date;
		}

		private static object CoerceDateValue(DependencyObject d, object value)
		{
			C1CalendarBase c = (C1CalendarBase)d;
			DateTime date = ((DateTime)value).Date;
			c.CheckRange(date);
			return c.ClampDate(date);
		}

		private static object CoerceDateTimeValue(DependencyObject d, object value)
		{
			C1CalendarBase c = (C1CalendarBase)d;
			DateTime dateTime = (DateTime)value;
			DateTime date = c.DateOf(dateTime);
			c.CheckRange(date);
			DateTime clamped = c.ClampDate(date);
			return clamped == date ? dateTime : clamped + dateTime.TimeOfDay;
		}

		private void CheckRange(DateTime date)
		{
			if (ThrowOutOfRangeException && (date < MinDate.Date || date > MaxDate.Date))
			{
				throw new ArgumentOutOfRangeException("value", date, string.Format("The date must lie between {0:d} and {1:d}.", MinDate, MaxDate));
			}
		}

		#endregion

		#region CalendarHelper, culture

		/// <summary>
		/// Identifies the <see cref="CalendarHelper"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CalendarHelperProperty = DependencyProperty.Register("CalendarHelper", typeof(CalendarHelper), typeof(C1CalendarBase),
			new PropertyMetadata(null, (d, e) => ((C1CalendarBase)d).OnCalendarHelperChanged(e)));

		/// <summary>
		/// Gets or sets the CalendarHelper object providing the calendar-dependent properties.
		/// </summary>
		public CalendarHelper CalendarHelper
		{
			get { return (CalendarHelper)GetValue(CalendarHelperProperty); }
			set { SetValue(CalendarHelperProperty, value); }
		}

		private void OnCalendarHelperChanged(DependencyPropertyChangedEventArgs e)
		{
			CalendarHelper oldHelper = e.OldValue as CalendarHelper;
			if (oldHelper != null)
			{
				oldHelper.PropertyChanged -= OnCalendarHelperPropertyChanged;
			}
			CalendarHelper newHelper = e.NewValue as CalendarHelper;
			if (newHelper != null)
			{
				newHelper.PropertyChanged += OnCalendarHelperPropertyChanged;
			}
			if (IsInitialized)
			{
				UpdateCulture();
			}
		}

		private void OnCalendarHelperPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (IsInitialized)
			{
				UpdateCulture();
			}
		}

		/// <summary>
		/// Applies a new culture or week start: the month name, the weekday header and the day slots.
		/// </summary>
		protected virtual void UpdateCulture()
		{
			UpdateMonthFullName();
			RebuildDayOfWeekSlots();
			RebuildSlots();
		}

		/// <summary>
		/// Gets the days of the week in column order, starting with the CalendarHelper's week start.
		/// </summary>
		internal virtual DayOfWeek[] GetOrderedWeekDays()
		{
			CalendarHelper helper = CalendarHelper;
			int first = (int)(helper != null ? helper.WeekStart : System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
			DayOfWeek[] days = new DayOfWeek[7];
			for (int i = 0; i < 7; i++)
			{
				days[i] = (DayOfWeek)((first + i) % 7);
			}
			return days;
		}

		/// <summary>
		/// Gets the weekday header slots, in column order.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DaySlotCollection DayOfWeekSlots
		{
			get { return _dayOfWeekSlotCollection; }
		}

		private void RebuildDayOfWeekSlots()
		{
			_dayOfWeekSlots.BeginUpdate();
			try
			{
				_dayOfWeekSlots.Clear();
				foreach (DayOfWeek day in GetOrderedWeekDays())
				{
					_dayOfWeekSlots.Add(new DaySlot(day, this));
				}
			}
			finally
			{
				_dayOfWeekSlots.EndUpdate();
			}
		}

		#endregion

		#region SelectedDates, BoldedDates, MaxSelectionCount

		/// <summary>
		/// Identifies the <see cref="SelectedDates"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedDatesProperty = DependencyProperty.Register("SelectedDates", typeof(DateList), typeof(C1CalendarBase),
			new PropertyMetadata(null, (d, e) => ((C1CalendarBase)d).SelectedDatesChanged(e)));

		/// <summary>
		/// Gets or sets the list of selected dates.
		/// </summary>
		public DateList SelectedDates
		{
			get { return (DateList)GetValue(SelectedDatesProperty); }
			set { SetValue(SelectedDatesProperty, value); }
		}

		/// <summary>
		/// Follows the changes of the new list and shows its dates.
		/// </summary>
		protected virtual void SelectedDatesChanged(DependencyPropertyChangedEventArgs e)
		{
			DateList oldList = e.OldValue as DateList;
			if (oldList != null)
			{
				oldList.ListChanged -= OnDateListChanged;
			}
			DateList newList = e.NewValue as DateList;
			if (newList != null)
			{
				newList.ListChanged += OnDateListChanged;
			}
			if (IsInitialized)
			{
				RefreshSlots();
			}
		}

		/// <summary>
		/// Identifies the <see cref="BoldedDates"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty BoldedDatesProperty = DependencyProperty.Register("BoldedDates", typeof(DateList), typeof(C1CalendarBase),
			new PropertyMetadata(null, (d, e) => ((C1CalendarBase)d).BoldedDatesChanged(e)));

		/// <summary>
		/// Gets or sets the list of bolded dates.
		/// </summary>
		public DateList BoldedDates
		{
			get { return (DateList)GetValue(BoldedDatesProperty); }
			set { SetValue(BoldedDatesProperty, value); }
		}

		/// <summary>
		/// Follows the changes of the new list and shows its dates.
		/// </summary>
		protected virtual void BoldedDatesChanged(DependencyPropertyChangedEventArgs e)
		{
			DateList oldList = e.OldValue as DateList;
			if (oldList != null)
			{
				oldList.ListChanged -= OnDateListChanged;
			}
			DateList newList = e.NewValue as DateList;
			if (newList != null)
			{
				newList.ListChanged += OnDateListChanged;
			}
			if (IsInitialized)
			{
				RefreshSlots();
			}
		}

		private void OnDateListChanged(object sender, EventArgs e)
		{
			if (IsInitialized)
			{
				UpdateSelection(new DependencyPropertyChangedEventArgs(sender == SelectedDates ? SelectedDatesProperty : BoldedDatesProperty, null, null));
			}
		}

		/// <summary>
		/// Identifies the <see cref="MaxSelectionCount"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MaxSelectionCountProperty = DependencyProperty.Register("MaxSelectionCount", typeof(int), typeof(C1CalendarBase),
			new PropertyMetadata(1, null, (d, v) => Math.Max(1, (int)v)));

		/// <summary>
		/// Gets or sets the maximum number of days that can be selected.
		/// </summary>
		public int MaxSelectionCount
		{
			get { return (int)GetValue(MaxSelectionCountProperty); }
			set { SetValue(MaxSelectionCountProperty, value); }
		}

		/// <summary>
		/// Makes the selection follow Date: unless Date is already selected, the selection becomes
		/// Date alone. A change of Month or Year keeps the selection.
		/// </summary>
		protected virtual void SetSelectionToDate()
		{
			DateList list = SelectedDates;
			if (list == null || list.Contains(Date)
				|| SelectedDateGroupChangeInitiator == MonthProperty || SelectedDateGroupChangeInitiator == YearProperty)
			{
				return;
			}
			list.Clear();
			list.Add(Date);
			_selectionAnchor = Date;
		}

		/// <summary>
		/// Moves every selected date by a number of months; dates that leave MinDate..MaxDate are dropped.
		/// </summary>
		protected virtual void MoveSelection(int increment)
		{
			DateList list = SelectedDates;
			if (list == null || list.Count == 0 || increment == 0)
			{
				return;
			}
			DateTime[] dates = list.Items.ToArray();
			list.Clear();
			foreach (DateTime date in dates)
			{
				DateTime moved;
				try
				{
					moved = date.AddMonths(increment);
				}
				catch (ArgumentOutOfRangeException)
				{
					continue;
				}
				if (moved >= MinDate.Date && moved <= MaxDate.Date)
				{
					list.Add(moved);
				}
			}
		}

		/// <summary>
		/// Changes the selection on a user action on a day and makes that day the current Date.
		/// </summary>
		internal void SelectDate(DateTime date, SelectionCommand command)
		{
			C1MonthCalendar monthCalendar = this as C1MonthCalendar;
			if (monthCalendar != null && monthCalendar.IsInMultiMonthCalendar)
			{
				monthCalendar.MultiMonthCalendar.SelectDate(date, command);
				return;
			}

			date = date.Date;
			DateList list = SelectedDates;
			if (list == null || date < MinDate.Date || date > MaxDate.Date)
			{
				return;
			}

			bool makeCurrent = true;
			switch (command)
			{
				case SelectionCommand.Select:
					list.Clear();
					list.Add(date);
					_selectionAnchor = date;
					break;
				case SelectionCommand.Unselect:
					list.Remove(date);
					makeCurrent = false;
					break;
				case SelectionCommand.Toggle:
					if (list.Contains(date))
					{
						list.Remove(date);
						makeCurrent = false;
					}
					else if (list.Count < MaxSelectionCount)
					{
						list.Add(date);
						_selectionAnchor = date;
					}
					else
					{
						makeCurrent = false;
					}
					break;
				case SelectionCommand.Extend:
					DateTime anchor = _selectionAnchor ?? date;
					int step = date >= anchor ? 1 : -1;
					int count = Math.Min(Math.Abs((date - anchor).Days) + 1, MaxSelectionCount);
					list.Clear();
					for (int i = 0; i < count; i++)
					{
						list.Add(anchor.AddDays(i * step));
					}
					_selectionAnchor = anchor;
					date = anchor.AddDays((count - 1) * step);
					break;
			}

			if (makeCurrent)
			{
				SetCurrentValue(DateProperty, date);
			}
		}

		/// <summary>
		/// Occurs when the user has changed the selected dates.
		/// </summary>
		public event EventHandler SelectionChanged;

		/// <summary>
		/// Called when the user has finished changing the selected dates; raises SelectionChanged.
		/// </summary>
		protected virtual void OnSelectionChanged()
		{
			EventHandler handler = SelectionChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets whether a day was pressed with the left mouse button and the button is not released yet.
		/// </summary>
		internal virtual bool LeftButtonDown
		{
			get { return _leftButtonDown; }
			set { _leftButtonDown = value; }
		}

		private void OnCalendarMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (LeftButtonDown)
			{
				LeftButtonDown = false;
				OnSelectionChanged();
			}
		}

		/// <summary>
		/// Moves the date with the arrow keys (Shift extends the selection) and the month with Page Up and Page Down.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled || !SyncRepresentationToDateTime || e.OriginalSource is TextBoxBase)
			{
				return;
			}

			int days = 0;
			switch (e.Key)
			{
				case Key.Left: days = -1; break;
				case Key.Right: days = 1; break;
				case Key.Up: days = -7; break;
				case Key.Down: days = 7; break;
				case Key.PageUp:
					SetCurrentMonth(-1);
					e.Handled = true;
					return;
				case Key.PageDown:
					SetCurrentMonth(1);
					e.Handled = true;
					return;
				default:
					return;
			}

			DateTime target = Date.AddDays(days);
			if (target >= MinDate.Date && target <= MaxDate.Date)
			{
				SelectDate(target, (Keyboard.Modifiers & ModifierKeys.Shift) != 0 ? SelectionCommand.Extend : SelectionCommand.Select);
				OnSelectionChanged();
			}
			e.Handled = true;
		}

		#endregion

		#region representation

		/// <summary>
		/// Gets a value indicating whether Month and Year, and so the days shown, follow the DateTime property.
		/// </summary>
		protected virtual bool SyncRepresentationToDateTime
		{
			get { return true; }
		}

		/// <summary>
		/// Shows a change of the date or of the date lists.
		/// </summary>
		internal virtual void UpdateSelection(DependencyPropertyChangedEventArgs e)
		{
			if (IsInitialized)
			{
				RefreshSlots();
			}
		}

		/// <summary>
		/// Builds the slots again. The base calendar's only slots are the weekday header slots.
		/// </summary>
		internal virtual void RebuildSlots()
		{
			RebuildDayOfWeekSlots();
		}

		/// <summary>
		/// Updates the slots. The weekday header slots carry no selection, so they are built again.
		/// </summary>
		internal virtual void RefreshSlots()
		{
			RebuildDayOfWeekSlots();
		}

		/// <summary>
		/// Shows the month that lies increment months from the current one; the date moves by the
		/// same number of months, within MinDate..MaxDate.
		/// </summary>
		internal virtual void SetCurrentMonth(int increment)
		{
			DateTime first = FirstOfMonth(Year, Month);
			DateTime minMonth = FirstOfMonth(MinDate.Year, MinDate.Month);
			DateTime maxMonth = FirstOfMonth(MaxDate.Year, MaxDate.Month);
			int minIncrement = (minMonth.Year - first.Year) * 12 + minMonth.Month - first.Month;
			int maxIncrement = (maxMonth.Year - first.Year) * 12 + maxMonth.Month - first.Month;
			increment = Math.Max(minIncrement, Math.Min(maxIncrement, increment));
			if (increment == 0)
			{
				return;
			}
			DateTime month = first.AddMonths(increment);
			ApplyDateGroup(InternalCreateDateTime(month.Year, month.Month, Date.Day), DateTime.TimeOfDay, MonthProperty);
		}

		/// <summary>
		/// Builds the weekday header and the slots once the calendar is initialized.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Builds the month name, the weekday header and the slots (and, in a derived
			// calendar showing text, its text) now that the properties are set.
			UpdateCulture();
		}

		/// <summary>
		/// Shows the current state on load: the theme and the slots.
		/// </summary>
		internal virtual void Calendar_Loaded(object sender, RoutedEventArgs e)
		{
			if (Theme != null && !Resources.MergedDictionaries.Contains(C1Scheduler.GetFwResources(Theme)))
			{
				RefreshTheme(null, Theme);
			}
			RebuildSlots();
		}

		/// <summary>
		/// Clears the validation state of the template's text part bound through the property named
		/// textPropertyName and shows the rejected text in it again, so that the error of the next
		/// write is shown on that text.
		/// </summary>
		internal void ClearBoundValueAndUpdateText(string textPropertyName, object text)
		{
			FrameworkElement part = FindBoundPart(this, textPropertyName);
			if (part == null)
			{
				return;
			}
			DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromName(textPropertyName, part.GetType(), part.GetType());
			BindingExpressionBase expression = BindingOperations.GetBindingExpressionBase(part, descriptor.DependencyProperty);
			Validation.ClearInvalid(expression);
			part.SetCurrentValue(descriptor.DependencyProperty, text);
		}

		private FrameworkElement FindBoundPart(DependencyObject parent, string propertyName)
		{
			int count = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < count; i++)
			{
				FrameworkElement child = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
				if (child == null)
				{
					continue;
				}
				DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromName(propertyName, child.GetType(), child.GetType());
				if (descriptor != null)
				{
					BindingExpression expression = BindingOperations.GetBindingExpression(child, descriptor.DependencyProperty);
					if (expression != null && expression.ResolvedSource == this)
					{
						return child;
					}
				}
				FrameworkElement found = FindBoundPart(child, propertyName);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		#endregion

		#region Theme and templates

		/// <summary>
		/// Identifies the <see cref="Theme"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register("Theme", typeof(ResourceDictionary), typeof(C1CalendarBase),
			new PropertyMetadata(null, (d, e) => ((C1CalendarBase)d).RefreshTheme((ResourceDictionary)e.OldValue, (ResourceDictionary)e.NewValue)));

		/// <summary>
		/// Gets or sets the ResourceDictionary holding the calendar's theme resources (see <see cref="C1CalendarResources"/>).
		/// </summary>
		public ResourceDictionary Theme
		{
			get { return (ResourceDictionary)GetValue(ThemeProperty); }
			set { SetValue(ThemeProperty, value); }
		}

		/// <summary>
		/// Replaces the old theme with the new one in the calendar's resources and takes the
		/// template properties that are not set from the new theme.
		/// </summary>
		internal virtual void RefreshTheme(ResourceDictionary oldTheme, ResourceDictionary newTheme)
		{
			if (changingTheme)
			{
				return;
			}
			changingTheme = true;
			try
			{
				Collection<ResourceDictionary> dictionaries = Resources.MergedDictionaries;
				C1Scheduler.RemoveFromMergedDictionaryCollection(C1Scheduler.GetFwResources(oldTheme), dictionaries);
				if (newTheme != null)
				{
					dictionaries.Add(C1Scheduler.GetFwResources(newTheme));
				}
				_resources.Theme = newTheme;
				CoerceTemplateProperties();
			}
			finally
			{
				changingTheme = false;
			}
			if (IsInitialized)
			{
				RebuildSlots();
			}
		}

		/// <summary>
		/// Gets the theme resources of the calendar.
		/// </summary>
		internal C1CalendarResources ThemeResources
		{
			get { return _resources; }
		}

		/// <summary>
		/// Template properties left unset take the value of the theme.
		/// </summary>
		internal virtual void CoerceTemplateProperties()
		{
			CoerceValue(DaysPanelProperty);
			CoerceValue(DaySlotTemplateProperty);
			CoerceValue(DaySlotStyleProperty);
			CoerceValue(CommandPanelTemplateProperty);
			CoerceValue(DaysOfWeekPanelProperty);
			CoerceValue(DayOfWeekSlotTemplateProperty);
			CoerceValue(DayOfWeekSlotStyleProperty);
		}

		private static DependencyProperty RegisterThemed(string name, Type type, Func<C1CalendarResources, object> fromTheme)
		{
			return DependencyProperty.Register(name, type, typeof(C1CalendarBase), new FrameworkPropertyMetadata(null, null,
				(d, v) =>
				{
					C1CalendarBase c = (C1CalendarBase)d;
					return v ?? (c._resources != null ? fromTheme(c._resources) : null);
				}));
		}

		/// <summary>
		/// Identifies the <see cref="DaysPanel"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DaysPanelProperty = RegisterThemed("DaysPanel", typeof(ItemsPanelTemplate), r => r.DaysPanel);

		/// <summary>
		/// Gets or sets the ItemsPanelTemplate of the panel that lays out the days of the month.
		/// </summary>
		public ItemsPanelTemplate DaysPanel
		{
			get { return (ItemsPanelTemplate)GetValue(DaysPanelProperty); }
			set { SetValue(DaysPanelProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DaySlotTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DaySlotTemplateProperty = RegisterThemed("DaySlotTemplate", typeof(DataTemplate), r => r.DaySlotTemplate);

		/// <summary>
		/// Gets or sets the DataTemplate of a single day of the month.
		/// </summary>
		public DataTemplate DaySlotTemplate
		{
			get { return (DataTemplate)GetValue(DaySlotTemplateProperty); }
			set { SetValue(DaySlotTemplateProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DaySlotStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DaySlotStyleProperty = RegisterThemed("DaySlotStyle", typeof(Style), r => r.DaySlotStyle);

		/// <summary>
		/// Gets or sets the style of the DaySlotPresenter of a single day of the month.
		/// </summary>
		public Style DaySlotStyle
		{
			get { return (Style)GetValue(DaySlotStyleProperty); }
			set { SetValue(DaySlotStyleProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="CommandPanelTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CommandPanelTemplateProperty = RegisterThemed("CommandPanelTemplate", typeof(DataTemplate), r => r.CommandPanelTemplate);

		/// <summary>
		/// Gets or sets the DataTemplate of the calendar's command panel.
		/// </summary>
		public DataTemplate CommandPanelTemplate
		{
			get { return (DataTemplate)GetValue(CommandPanelTemplateProperty); }
			set { SetValue(CommandPanelTemplateProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DaysOfWeekPanel"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DaysOfWeekPanelProperty = RegisterThemed("DaysOfWeekPanel", typeof(ItemsPanelTemplate), r => r.DaysOfWeekPanel);

		/// <summary>
		/// Gets or sets the ItemsPanelTemplate of the panel that lays out the days of the week.
		/// </summary>
		public ItemsPanelTemplate DaysOfWeekPanel
		{
			get { return (ItemsPanelTemplate)GetValue(DaysOfWeekPanelProperty); }
			set { SetValue(DaysOfWeekPanelProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DayOfWeekSlotTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DayOfWeekSlotTemplateProperty = RegisterThemed("DayOfWeekSlotTemplate", typeof(DataTemplate), r => r.DayOfWeekSlotTemplate);

		/// <summary>
		/// Gets or sets the DataTemplate of a single day of the week.
		/// </summary>
		public DataTemplate DayOfWeekSlotTemplate
		{
			get { return (DataTemplate)GetValue(DayOfWeekSlotTemplateProperty); }
			set { SetValue(DayOfWeekSlotTemplateProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DayOfWeekSlotStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DayOfWeekSlotStyleProperty = RegisterThemed("DayOfWeekSlotStyle", typeof(Style), r => r.DayOfWeekSlotStyle);

		/// <summary>
		/// Gets or sets the style of the element of a single day of the week.
		/// </summary>
		public Style DayOfWeekSlotStyle
		{
			get { return (Style)GetValue(DayOfWeekSlotStyleProperty); }
			set { SetValue(DayOfWeekSlotStyleProperty, value); }
		}

		#endregion
	}
}
