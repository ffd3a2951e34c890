using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using C1.C1Schedule;
using C1.Util.Licensing;
using C1.Util.Localization;
using C1.WPF;
using C1.Util;

namespace C1.WPF.C1Schedule
{
	/// <summary>
	/// Provides a calendar control that displays a single month in a multimonth calendar.
	/// </summary>
	[LicenseProvider(typeof(CalendarLicenseProvider))]
	public class C1MonthCalendar : C1CalendarBase
	{
		#region fields


		static readonly DependencyPropertyKey IsUserChangedDayPropertyKey = DependencyProperty.RegisterReadOnly("IsUserChangedDay", typeof(bool), typeof(C1MonthCalendar), new PropertyMetadata(false));
		static readonly DependencyPropertyKey MultiMonthCalendarPropertyKey = DependencyProperty.RegisterReadOnly("MultiMonthCalendar", typeof(C1MultiMonthCalendar), typeof(C1MonthCalendar), new PropertyMetadata((PropertyChangedCallback)null));
		static readonly DependencyPropertyKey IsInMultiMonthCalendarPropertyKey = DependencyProperty.RegisterReadOnly("IsInMultiMonthCalendar", typeof(bool), typeof(C1MonthCalendar), new PropertyMetadata(false));
		
		/// <summary>
		/// Identifies the <see cref="IsUserChangedDay"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsUserChangedDayProperty = IsUserChangedDayPropertyKey.DependencyProperty;
		/// <summary>
		/// Identifies the <see cref="MultiMonthCalendar"/> dependency property. 
		/// </summary>
		public static readonly DependencyProperty MultiMonthCalendarProperty = MultiMonthCalendarPropertyKey.DependencyProperty;
		/// <summary>
		/// Identifies the <see cref="IsInMultiMonthCalendar"/> dependency property. 
		/// </summary>
		public static readonly DependencyProperty IsInMultiMonthCalendarProperty = IsInMultiMonthCalendarPropertyKey.DependencyProperty;

		/// <summary>
		/// Determines whether the previous month days should be displayed.
		/// </summary>
		public static readonly DependencyProperty GenerateAdjacentPreviousMonthDaysProperty = DependencyProperty.Register("GenerateAdjacentPreviousMonthDays", typeof(bool), typeof(C1MonthCalendar), 
			new PropertyMetadata(false, new PropertyChangedCallback(PropertyChangedCallback)));

		/// <summary>
		/// Determines whether the next month days should be displayed.
		/// </summary>
		public static readonly DependencyProperty GenerateAdjacentNextMonthDaysProperty = DependencyProperty.Register("GenerateAdjacentNextMonthDays", typeof(bool), typeof(C1MonthCalendar), 
			new PropertyMetadata(false, new PropertyChangedCallback(PropertyChangedCallback)));

		/// <summary>
		/// Determines whether to show the previous month navigation button.
		/// </summary>
		public static readonly DependencyProperty ShowPreviousButtonProperty = DependencyProperty.Register("ShowPreviousButton", typeof(bool), typeof(C1MonthCalendar), new PropertyMetadata(true));

		/// <summary>
		/// Determines whether to show the next month navigation button.
		/// </summary>
		public static readonly DependencyProperty ShowNextButtonProperty = DependencyProperty.Register("ShowNextButton", typeof(bool), typeof(C1MonthCalendar), new PropertyMetadata(true));

		private static readonly int DaySlotsFrameCount = 6;

		private readonly DeferrableObservableCollection<DaySlot> _daySlots;
		private readonly DaySlotCollection _daySlotCollection;

		private DependencyPropertyLink _dayOfWeekSlotTemplateHolder;
		private DependencyPropertyLink _dayOfWeekSlotStyleHolder;
		private DependencyPropertyLink _daysOfWeekPanelHolder;
		private DependencyPropertyLink _daySlotStyleHolder;
		private DependencyPropertyLink _commandPanelTemplateHolder;
		private DependencyPropertyLink _daySlotTemplateHolder;
		private DependencyPropertyLink _daysPanelHolder;
		private DependencyPropertyLink _foregroundHolder;
		private DependencyPropertyLink _styleHolder;
		private DependencyPropertyLink _maxSelectionCountHolder;
		private DependencyPropertyLink _selectedDatesHolder;
		private DependencyPropertyLink _boldedDatesHolder;
		private DependencyPropertyLink _themeHolder;

		internal DateTime firstDayOfMonth;
		internal DateTime lastDayOfMonth;

		#endregion // fields

		#region ctor

		public C1MonthCalendar()
		{
			// Validates the license once per type. The null check is repeated without the lock, so
			// two threads may both validate. The first result also fills SharedLicense when that
			// is still empty.
			if (_licensing == null)
			{
				lock (typeof(C1MonthCalendar))
				{
					_licensing = LicenseValidator.Validate(typeof(C1MonthCalendar), this);
					C1CalendarBase.SharedLicense = C1CalendarBase.SharedLicense ?? _licensing;
				}
			}

			_daySlots = new DeferrableObservableCollection<DaySlot>();
			_daySlotCollection = new DaySlotCollection(_daySlots);

			// Month picker items step by 1 month and year picker items by 12 months.
			_months = new DateTimeInfoCollection(this, 1);
			_years = new DateTimeInfoCollection(this, 12);

			_months.PropertyChanged += this.OnSelectedDateTimeInfoChanged;
			_years.PropertyChanged += this.OnSelectedDateTimeInfoChanged;
		}

		internal C1MonthCalendar(C1MultiMonthCalendar multiMonthCalendar)
			: this()
		{
			this.AttachToMultiMonthCalendar(multiMonthCalendar);
		}

		#endregion // ctor

		#region properties

		/// <summary>
		/// Changes the value from false to true and back to false when user changed a selected day in the calendar.
		/// </summary>
		[LocalizedDescription("C1MonthCalendar.IsUserChangedDay", "Changes the value from false to true and back to false when user changed a selected day in the calendar.")]
		[LocalizationCategory("Misc")]
		public bool IsUserChangedDay
		{
			get { return (bool)GetValue(IsUserChangedDayProperty); }
		}
			
		/// <summary>
		/// Gets a C1MultiMonthCalendar owning this C1MonthCalendar in case when the calendar operates as a part of C1MultiMonthCalendar.
		/// </summary>
		[LocalizationCategory("Misc")]
		[LocalizedDescription("C1MonthCalendar.MultiMonthCalendar", "Gets a C1MultiMonthCalendar owning this C1MonthCalendar in case when the calendar operates as a part of C1MultiMonthCalendar.")]
		public C1MultiMonthCalendar MultiMonthCalendar
		{
			get { return (C1MultiMonthCalendar)GetValue(MultiMonthCalendarProperty); }
		}

		/// <summary>
		/// Gets a value indicating whether the calendar operates as a part of a C1MultiMonthCalendar.
		/// </summary>
		[LocalizedDescription("C1MonthCalendar.IsInMultiMonthCalendar", "Gets a value indicating whether the calendar operates as a part of a C1MultiMonthCalendar.")]
		[LocalizationCategory("Misc")]
		public bool IsInMultiMonthCalendar
		{
			get { return (bool)GetValue(IsInMultiMonthCalendarProperty); }
		}

		/// <summary>
		/// Determines whether the previous month days should be displayed.
		/// </summary>
		[LocalizedDescription("C1MonthCalendar.GenerateAdjacentPreviousMonthDays", "Determines whether the previous month days should be displayed.")]
		[LocalizationCategory("Behavior")]
		public bool GenerateAdjacentPreviousMonthDays
		{
			get
			{
				return (bool)GetValue(GenerateAdjacentPreviousMonthDaysProperty);
			}
			set
			{
				SetValue(GenerateAdjacentPreviousMonthDaysProperty, value);
			}
		}

		private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1MonthCalendar c = (C1MonthCalendar)d;
			c.RebuildSlots();
		}


		/// <summary>
		/// Determines whether the next month days should be displayed.
		/// </summary>
		[LocalizationCategory("Behavior")]
		[LocalizedDescription("C1MonthCalendar.GenerateAdjacentNextMonthDays", "Determines whether the next month days should be displayed.")]
		public bool GenerateAdjacentNextMonthDays
		{
			get
			{
				return (bool)GetValue(GenerateAdjacentNextMonthDaysProperty);
			}
			set
			{
				SetValue(GenerateAdjacentNextMonthDaysProperty, value);
			}
		}

		#region ShowNextButtonProperty, ShowPreviousButtonProperty
		/// <summary>
		/// Determines whether to show the previous month navigation button.
		/// </summary>
		[LocalizedDescription("C1MonthCalendar.ShowPreviousButton", "Determines whether to show the previous month navigation button.")]
		[LocalizationCategory("Behavior")]
		[DefaultValue(true)]
		public bool ShowPreviousButton
		{
			get
			{
				return (bool)GetValue(ShowPreviousButtonProperty);
			}
			set
			{
				SetValue(ShowPreviousButtonProperty, value);
			}
		}

		/// <summary>
		/// Determines whether to show the next month navigation button.
		/// </summary>
		[LocalizedDescription("C1MonthCalendar.ShowNextButton", "Determines whether to show the next month navigation button.")]
		[LocalizationCategory("Behavior")]
		[DefaultValue(true)]
		public bool ShowNextButton
		{
			get
			{
				return (bool)GetValue(ShowNextButtonProperty);
			}
			set
			{
				SetValue(ShowNextButtonProperty, value);
			}
		}
		#endregion //ShowNextButtonProperty, ShowPreviousButtonProperty

		#endregion

		static C1MonthCalendar()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(C1MonthCalendar), new FrameworkPropertyMetadata(typeof(C1MonthCalendar)));
			KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(C1MonthCalendar), new FrameworkPropertyMetadata(KeyboardNavigationMode.Contained));
		}

		#region Licensing

		private static volatile LicenseInfo _licensing;

		internal override LicenseInfo License
		{
			get { return _licensing; }
		}

		#endregion // Licensing

		#region private

		// determines whether the calendar is not in multi-month calendar
		private bool _isStandalone = true;

		// prevents cascading selection changes in DateTimeInfoCollections
		private bool _changingMultiViewSelection;

		internal override void Calendar_Loaded(object sender, RoutedEventArgs e)
		{
			if (IsInMultiMonthCalendar)
			{
				return;
			}

			base.Calendar_Loaded(sender, e);

			// A standalone calendar with no local Date and no selection selects its date on load.
			// A calendar inside a multi-month calendar skips all loading logic here.
			if (IsStandalone
				&& this.ReadLocalValue(C1CalendarBase.DateProperty) == DependencyProperty.UnsetValue
				&& SelectedDates != null && SelectedDates.Count == 0)
			{
				SetSelectionToDate();
			}
		}

		/// <summary>
		/// Gets a value indicating whether the representation should be synchronized with the DateTime property.
		/// </summary>
		protected override bool SyncRepresentationToDateTime
		{
			get
			{
				return !IsInMultiMonthCalendar;
			}
		}

		void OnSelectedDateTimeInfoChanged(object sender, PropertyChangedEventArgs e)
		{
			// Ignores changes that come from RebuildItems during RebuildSlots or before
			// initialization, so no month change feeds back into itself.
			if ((!IsInitialized) || _changingMultiViewSelection)
			{
				return;
			}

			if (e.PropertyName == "SelectedValue")
			{
				if (sender == _months)
				{
					DateTime dt = _months.SelectedValue.BaseDateTime;
					// "money" below means (in months) how much the current month of the calendar should be changed.
					int money = ((dt.Year - firstDayOfMonth.Year) * 12) + dt.Month - firstDayOfMonth.Month;
					if (money != 0)
					{
						SetCurrentMonth(money);
					}
				}
				else if (sender == _years)
				{
					DateTime dt = _years.SelectedValue.BaseDateTime;
					// The year picker keeps the current month, which may fall outside
					// MinDate/MaxDate. In that case it is clamped to the first of the bounding
					// month before the offset is computed.
					if (dt < MinDate) { dt = new DateTime(MinDate.Year, MinDate.Month, 1); }
					else if (dt > MaxDate) { dt = new DateTime(MaxDate.Year, MaxDate.Month, 1); }
					// "money" below means (in months) how much the current month of the calendar should be changed.
					int money = ((dt.Year - firstDayOfMonth.Year) * 12) + dt.Month - firstDayOfMonth.Month;
					if (money != 0)
					{
						SetCurrentMonth(money);
					}
				}
			}
		}
		
		// This method applies new theme to this instance of C1MonthCalendar
		// and re-built daySlots (those are created using styles from theme).
		internal void ApplyTheme(ResourceDictionary fromTheme, ResourceDictionary toTheme)
		{
			// The changingTheme flag blocks re-entry caused by the style and foreground resets
			// below. A null new theme or an unchanged theme does nothing.
			if (changingTheme || fromTheme == null || toTheme == fromTheme)
			{
				return;
			}

			changingTheme = true;

			Collection<ResourceDictionary> dictionaries = this.Resources.MergedDictionaries;
			C1Scheduler.RemoveFromMergedDictionaryCollection(toTheme, dictionaries);
			dictionaries.Add(fromTheme);
			// Style and Foreground are cleared only when no local Style is set, so that theme
			// resources can take effect. A locally set Style is left as it is.
			if (this.ReadLocalValue(StyleProperty) == DependencyProperty.UnsetValue)
			{
				this.ClearValue(Control.ForegroundProperty);
				this.ClearValue(StyleProperty);
			}
			// Day slots take their styles from the theme, so they are recreated after the
			// dictionaries change.
			RebuildSlots();

			changingTheme = false;
		}

		private void AttachToMultiMonthCalendar(C1MultiMonthCalendar multiMonthCalendar)
		{
			if (multiMonthCalendar == null)
			{
				return;
			}

			// The local DateTime value is cleared so the two-way binding to the multi-month
			// calendar becomes the only source of the date.
			this.ClearValue(C1CalendarBase.DateTimeProperty);

			Binding dateTimeBinding = new Binding("DateTime");
			dateTimeBinding.Mode = BindingMode.TwoWay;
			dateTimeBinding.Source = multiMonthCalendar;
			BindingOperations.SetBinding(this, C1CalendarBase.DateTimeProperty, dateTimeBinding);

			this.ClearValue(C1CalendarBase.CalendarHelperProperty);

			Binding calendarHelperBinding = new Binding("CalendarHelper");
			calendarHelperBinding.Mode = BindingMode.OneWay;
			calendarHelperBinding.Source = multiMonthCalendar;
			BindingOperations.SetBinding(this, C1CalendarBase.CalendarHelperProperty, calendarHelperBinding);

			// IsInMultiMonthCalendar is set only after the bindings exist. Overrides that check it
			// therefore start delegating to the owner once the shared date and helper are in
			// place.
			SetValue(MultiMonthCalendarPropertyKey, multiMonthCalendar);
			SetValue(IsInMultiMonthCalendarPropertyKey, true);

			_styleHolder = new DependencyPropertyLink(
				multiMonthCalendar, C1MultiMonthCalendar.MonthCalendarStyleProperty,
				this, FrameworkElement.StyleProperty);

			_foregroundHolder = new DependencyPropertyLink(
				multiMonthCalendar, Control.ForegroundProperty,
				this, Control.ForegroundProperty);

			_daysPanelHolder = new DependencyPropertyLink(
				multiMonthCalendar, C1CalendarBase.DaysPanelProperty,
				this, C1CalendarBase.DaysPanelProperty);

			_daySlotTemplateHolder = new DependencyPropertyLink(
				multiMonthCalendar, C1CalendarBase.DaySlotTemplateProperty,
				this, C1CalendarBase.DaySlotTemplateProperty);

			_commandPanelTemplateHolder = new DependencyPropertyLink(
				multiMonthCalendar, C1CalendarBase.CommandPanelTemplateProperty,
				this, C1CalendarBase.CommandPanelTemplateProperty);

			_daySlotStyleHolder = new DependencyPropertyLink(
				multiMonthCalendar, C1CalendarBase.DaySlotStyleProperty,
				this, C1CalendarBase.DaySlotStyleProperty);

			_daysOfWeekPanelHolder = new DependencyPropertyLink(
				multiMonthCalendar, C1CalendarBase.DaysOfWeekPanelProperty,
				this, C1CalendarBase.DaysOfWeekPanelProperty);

			_dayOfWeekSlotTemplateHolder = new DependencyPropertyLink(
				multiMonthCalendar, C1CalendarBase.DayOfWeekSlotTemplateProperty,
				this, C1CalendarBase.DayOfWeekSlotTemplateProperty);

			_dayOfWeekSlotStyleHolder = new DependencyPropertyLink(
				multiMonthCalendar, C1CalendarBase.DayOfWeekSlotStyleProperty,
				this, C1CalendarBase.DayOfWeekSlotStyleProperty);

			_maxSelectionCountHolder = new DependencyPropertyLink(
				multiMonthCalendar, C1CalendarBase.MaxSelectionCountProperty,
				this, C1CalendarBase.MaxSelectionCountProperty);

			_selectedDatesHolder = new DependencyPropertyLink(
				multiMonthCalendar, C1CalendarBase.SelectedDatesProperty,
				this, C1CalendarBase.SelectedDatesProperty);

			_boldedDatesHolder = new DependencyPropertyLink(
				multiMonthCalendar, C1CalendarBase.BoldedDatesProperty,
				this, C1CalendarBase.BoldedDatesProperty);

			_themeHolder = new DependencyPropertyLink(
				multiMonthCalendar, C1CalendarBase.ThemeProperty,
				this, C1CalendarBase.ThemeProperty);

			if (multiMonthCalendar.Theme != null)
			{
				// fromTheme here is the new theme, and toTheme is the one to remove. Passing null
				// removes nothing from the merged dictionaries.
				this.ApplyTheme(C1Scheduler.GetFwResources(multiMonthCalendar.Theme), null);
			}
		}

		internal void UnbindFromMultiMonthCalendar(C1MultiMonthCalendar multiMonthCalendar)
		{
			// Loaded is unhooked even when multiMonthCalendar is null.
			this.Loaded -= this.Calendar_Loaded;
			if (multiMonthCalendar == null)
			{
				return;
			}

			SetValue(MultiMonthCalendarPropertyKey, (C1MultiMonthCalendar)null);
			SetValue(IsInMultiMonthCalendarPropertyKey, false);

			ReleaseLink(ref _foregroundHolder);
			ReleaseLink(ref _styleHolder);

			ReleaseLink(ref _daysPanelHolder);
			ReleaseLink(ref _daySlotTemplateHolder);
			ReleaseLink(ref _commandPanelTemplateHolder);
			ReleaseLink(ref _daySlotStyleHolder);
			ReleaseLink(ref _daysOfWeekPanelHolder);
			ReleaseLink(ref _dayOfWeekSlotStyleHolder);
			ReleaseLink(ref _dayOfWeekSlotTemplateHolder);
			ReleaseLink(ref _maxSelectionCountHolder);
			ReleaseLink(ref _selectedDatesHolder);
			ReleaseLink(ref _boldedDatesHolder);
			// Once the shared-list links are released, fresh lists are set. The detached calendar
			// then no longer changes the multi-month calendar's BoldedDates or SelectedDates.
			this.BoldedDates = new DateList();
			this.SelectedDates = new DateList();
			ReleaseLink(ref _themeHolder);

			BindingOperations.ClearBinding(this, C1CalendarBase.DateTimeProperty);
			BindingOperations.ClearBinding(this, C1CalendarBase.CalendarHelperProperty);
		}

		/// <summary>
		/// Disposing a link detaches it. Setting the reference to null makes a second release do
		/// nothing.
		/// </summary>
		internal static void ReleaseLink(ref DependencyPropertyLink link)
		{
			if (link != null)
			{
				link.Dispose();
				link = null;
			}
		}
		
		#region command processing

		internal override void OnCanExecutePrev(CanExecuteRoutedEventArgs e)
		{
			if (IsInMultiMonthCalendar)
			{
				this.MultiMonthCalendar.OnCanExecutePrev(e);
			}
			else
			{
				base.OnCanExecutePrev(e);
			}
		}

		internal override void OnCanExecuteNext(CanExecuteRoutedEventArgs e)
		{
			if (IsInMultiMonthCalendar)
			{
				this.MultiMonthCalendar.OnCanExecuteNext(e);
			}
			else
			{
				base.OnCanExecuteNext(e);
			}
		}

		#endregion command processing

		// A calendar in multi-month calendar does not change its theme itself:
		//   the multi-month calendar applies its theme.
		internal override void RefreshTheme(ResourceDictionary oldTheme, ResourceDictionary newTheme)
		{
			if (IsInMultiMonthCalendar)
			{
				return;
			}
			base.RefreshTheme(oldTheme, newTheme);
		}

		// A calendar in multi-month calendar should not change its month itself: the multi-month should do it.
		internal override void SetCurrentMonth(int increment)
		{
			if (IsInMultiMonthCalendar)
			{
				MultiMonthCalendar.SetCurrentMonth(increment);
				return;
			}

			// else (the calendar is standalone):
			base.SetCurrentMonth(increment);
		}

		#region insane 'Selected and Bolded Dates' part:

		// A calendar in multi-month calendar should not take care of SelectedDates: the multi-month should do it.
		protected override void SelectedDatesChanged(DependencyPropertyChangedEventArgs e)
		{
			if (IsInMultiMonthCalendar)
			{
				return;
			}
			base.SelectedDatesChanged(e);
		}

		// A calendar in multi-month calendar should not take care of BoldedDates: the multi-month should do it.
		protected override void BoldedDatesChanged(DependencyPropertyChangedEventArgs e)
		{
			if (IsInMultiMonthCalendar)
			{
				return;
			}
			base.BoldedDatesChanged(e);
		}

		// A calendar in multi-month calendar should not take care of setting SelectedDates themselves: the multi-month should do it.
		protected override void SetSelectionToDate()
		{
			if (IsInMultiMonthCalendar)
			{
				return;
			}

			base.SetSelectionToDate();

			// When the month or year picker started the change, the selection is moved by the
			// month offset between the shown month and the first selected date. A full rebuild
			// follows, because the shown month changed.
			if (SelectedDateGroupChangeInitiator == C1CalendarBase.MonthProperty 
				|| SelectedDateGroupChangeInitiator == C1CalendarBase.YearProperty)
			{
				if (SelectedDates.Count > 0)
				{
					DateTime selectedDate = SelectedDates[0];
					int delta = (this.Year - selectedDate.Year) * 12 + this.Month - selectedDate.Month;
					this.MoveSelection(delta);
				}
				RebuildSlots();
				return;
			}

			this.RefreshSlots();
		}

		// MoveSelection actually sets SelectedDates, and should be called only for standalone calendars
		protected override void MoveSelection(int increment)
		{
			if (IsInMultiMonthCalendar || !IsStandalone)
			{
				return;
			}

			base.MoveSelection(increment);
		}

		#endregion insane 'Selected and Bolded Dates' part.

		#region overriden C1CalendarBase methods

		// Redirects the calendar to multi-month calendar's GetOrderedWeekDays if the calendar is in multi-month calendar;
		// this way multi-month calendar seems to be the only place knowing weekday columns order.
		internal override DayOfWeek[] GetOrderedWeekDays()
		{
			if (IsInMultiMonthCalendar)
			{
				return MultiMonthCalendar.GetOrderedWeekDays();
			}

			return base.GetOrderedWeekDays();
		}

		// Redirects to RefreshSlots/RebuildSlots ONLY if the calendar is standalone (i.e. not in multi-month calendar).
		internal override void UpdateSelection(DependencyPropertyChangedEventArgs e)
		{
			// A null new value means only the selection flags need updating. A date outside the
			// shown month forces a rebuild of the grid.
			if (IsInMultiMonthCalendar || !IsInitialized)
			{
				return;
			}

			if (e.NewValue == null)
			{
				this.RefreshSlots();
				return;
			}

			DateTime newValue = (DateTime)e.NewValue;

			// Bounds come from the last RebuildSlots. lastDayOfMonth has a time of midnight, so
			// any later time on the last day also triggers a rebuild.
			if (newValue < firstDayOfMonth || newValue > lastDayOfMonth)
			{
				RebuildSlots();
			}
			else
			{
				RefreshSlots();
			}
		}

		internal override void RebuildSlots()
		{
			if (!IsInitialized)
			{
				return;
			}

			// Suppresses OnSelectedDateTimeInfoChanged while _months and _years are rebuilt.
			// Otherwise RebuildItems raising "SelectedValue" would call SetCurrentMonth and
			// rebuild again from inside this rebuild. The flag is reset only on the normal path;
			// an exception before the last line leaves it set.
			_changingMultiViewSelection = true;

			int year = this.Year;
			int month = this.Month;
			// Six rows of seven columns give 42 slots. That fits any month: at most 6 leading
			// slots plus 31 days is 37. So frameLayout[2] is never negative.
			int totalDaySlots = C1MonthCalendar.DaySlotsFrameCount * 7;
			DayOfWeek[] weekDays = GetOrderedWeekDays();

			firstDayOfMonth = new DateTime(year, month, 1);
			DayOfWeek firstDayOfWeek = firstDayOfMonth.DayOfWeek;
			lastDayOfMonth = new DateTime(year, month, DateTime.DaysInMonth(year, month));

			// This array defines 'multipliers' for PreviousMonthDays, CurrentMonthDays and NextMonthDays cells.
			int[] frameLayout = new int[3];

			// number of days at the beginning of the month that are out of the current month:
			frameLayout[0] = Array.IndexOf(weekDays, firstDayOfWeek);
			// number of days in the month:
			frameLayout[1] = DateTime.DaysInMonth(year, month);
			// number of days at the end of the month that are are out of the current month:
			frameLayout[2] = totalDaySlots - frameLayout[1] - frameLayout[0];

			int lastMonthYear;
			int lastMonth;

			if (month == 1)
			{
				lastMonthYear = year - 1;
				lastMonth = 12;
			}
			else
			{
				lastMonthYear = year;
				lastMonth = month - 1;
			}
			// Leading slots show the last frameLayout[0] days of the previous month. For example,
			// 3 leading slots before a March with a 28-day February start at 28 - 3 + 1 = 26,
			// giving 26, 27 and 28.
			int firstPreviousDayNumber = DateTime.DaysInMonth(lastMonthYear, lastMonth) - frameLayout[0] + 1;

			int nextMonthTheYear;
			int nextMonthTheMonth;
			if (month == 12)
			{
				nextMonthTheYear = year + 1;
				nextMonthTheMonth = 1;
			}
			else
			{
				nextMonthTheYear = year;
				nextMonthTheMonth = month + 1;
			}

			bool generatePrevMonthDays = this.GenerateAdjacentPreviousMonthDays;
			bool generateNextMonthDays = this.GenerateAdjacentNextMonthDays;
			_daySlots.BeginUpdate();
			try
			{
				_daySlots.Clear();
				for (int frameNumber = 0; frameNumber < frameLayout.Length; frameNumber++)
				{
					for (int i = 0; i < frameLayout[frameNumber]; i++)
					{
						DaySlot ds;
						switch (frameNumber)
						{
							case 1:	// current month
								ds = new DaySlot(C1CalendarBase.InternalCreateDateTime(year, month, i + 1), this);
								break;

							case 0: // previous month
								if (generatePrevMonthDays)
								{
									DateTime dt = C1CalendarBase.InternalCreateDateTime(lastMonthYear, lastMonth, firstPreviousDayNumber + i);
									ds = new DaySlot(dt, this);
								}
								else
								{
									// A slot without a date still gets the weekday of its column.
									// _daySlots.Count % 7 is that column, because slots are added
									// row by row from index 0.
									ds = new DaySlot(weekDays[_daySlots.Count % 7], this);
								}
								break;

							case 2: // next month
								if (generateNextMonthDays)
								{
									DateTime dt = C1CalendarBase.InternalCreateDateTime(nextMonthTheYear, nextMonthTheMonth, i + 1);
									ds = new DaySlot(dt, this);
								}
								else
								{
									ds = new DaySlot(weekDays[_daySlots.Count % 7], this);
								}
								break;

							default:
								continue;
						}

						_daySlots.Add(ds);
					}
				}
			}
			finally
			{
				_daySlots.EndUpdate();
			}

			// A calendar in a multimonth calendar gets its selection from the multimonth calendar.
			if (IsInMultiMonthCalendar)
			{
				// This must follow EndUpdate, because the multi-month calendar sets the selection
				// on the slots that now exist.
				MultiMonthCalendar.SetSelectionToDate(this);
			}

			this._months.RebuildItems();
			this._years.RebuildItems();

			// RefreshSlots runs last so selection and bold flags reflect SelectedDates after the
			// multi-month calendar may have changed them.
			this.RefreshSlots();

			_changingMultiViewSelection = false;
		}

		internal override void RefreshSlots()
		{
			// Rebuilds the month if the day slots no longer belong to the current month.
			int slotsCount = _daySlots.Count;
			if (slotsCount > 0)
			{
				// The middle slot (index 21 of 42) always falls within the current month, whatever
				// the leading count. If its month differs from Month, the slots are stale and the
				// whole grid is rebuilt instead of refreshed.
				DaySlot ds = (_daySlots[slotsCount / 2]);
				if (!ds.Empty)
				{
					if (ds.Date.Value.Month != this.Month)
					{
						RebuildSlots();
						return;
					}
				}
			}

			for (int i = 0; i < slotsCount; i++)
			{
				DaySlot ds = this._daySlots[i];
				if (!ds.Empty)
				{
					DateTime date = ds.Date.Value;

					ds.SetSelection(this.SelectedDates != null && this.SelectedDates.Contains(date));
					ds.SetBold(this.BoldedDates != null && this.BoldedDates.Contains(date));
				}
			}
		}

		#endregion overriden C1CalendarBase methods

		/// <summary>
		/// Fires when the user changed the value of this calendar, for example, by clicking another day cell.
		/// </summary>
		internal event EventHandler UserChangedDay;

		#region OnSelectionChanged

		/// <summary>
		/// Occurs when the <see cref="C1CalendarBase.SelectedDates"/> property changes.
		/// </summary>
		/// <remarks>
		/// This method raises the <see cref="UserChangedDay"/> event.
		/// </remarks>
		protected override void OnSelectionChanged()
		{
			base.OnSelectionChanged();

			try
			{
				if (UserChangedDay != null)
				{
					UserChangedDay(this, null);
				}

				// IsUserChangedDay pulses true and then false, so bindings can react to each
				// change. The finally block resets it even if a UserChangedDay handler throws.
				SetValue(IsUserChangedDayPropertyKey, true);
			}
			finally
			{
				SetValue(IsUserChangedDayPropertyKey, false);
			}
		}

		#endregion OnSelectionChanged

		#region Decrementing date on DateTimeInfoCollections ( after double-clicking Next/Prev with HalfDay DayBoundary)

		protected override void OnDecrementedDateOnDayBoundaryChanged(DependencyPropertyChangedEventArgs e)
		{
			if (!this.IsStandalone)
			{
				return;
			}
			base.OnDecrementedDateOnDayBoundaryChanged(e);
		}

		protected override void ProcessDecrementedDateOnDayBoundaryChanged()
		{
			if (!this.IsStandalone)
			{
				return;
			}
			base.ProcessDecrementedDateOnDayBoundaryChanged();
		}
		#endregion

		#endregion private

		#region public

		/// <summary>
		/// A collection of <see cref="DaySlot"/> items accessed by month index.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DaySlotCollection DaySlots
		{
			get { return _daySlotCollection; }
		}

		private DateTimeInfoCollection _months;
		/// <summary>
		/// A collection of one month items accessed by month index.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DateTimeInfoCollection Months
		{
			get { return _months; }
		}

		private DateTimeInfoCollection _years;
		/// <summary>
		/// A collection of one year items accessed by year index.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DateTimeInfoCollection Years
		{
			get { return _years; }
		}

		#endregion // public

		#region internal

		#region properties

		internal bool IsStandalone
		{
			get
			{
				return _isStandalone;
			}
			set
			{
				_isStandalone = value;
			}
		}

		private DeferrableObservableCollection<DaySlot> DaySlotsBase
		{
			get
			{
				return this._daySlots;
			}
		}

		internal override bool LeftButtonDown
		{
			get
			{
				if (IsInMultiMonthCalendar)
				{
					return MultiMonthCalendar.LeftButtonDown;
				}
				return base.LeftButtonDown;
			}
			set
			{
				if (IsInMultiMonthCalendar)
				{
					MultiMonthCalendar.LeftButtonDown = value;
					return;
				}
				base.LeftButtonDown = value;
			}
		}

		#endregion // properties

		#endregion internal

		#region DateTimeInfoCollection
		/// <summary>
		/// A class defining a collection of DateTimeInfo objects with one custom SelectedValue property which is updated both with owner's Date property.
		/// </summary>
		public class DateTimeInfoCollection : INotifyPropertyChanged
		{
			ObservableCollection<DateTimeInfo> _collection = new ObservableCollection<DateTimeInfo>();
			DateTimeInfo _selected;
			C1MonthCalendar _monthCalendar;
			private int _frequency = 1;
			private ReadOnlyObservableCollection<DateTimeInfo> _roCollection;
			
			internal DateTimeInfoCollection(C1MonthCalendar owner, int frequency)
			{
				_monthCalendar = owner;
				_frequency = frequency;
				RebuildItems();
				_roCollection = new ReadOnlyObservableCollection<DateTimeInfo>(_collection);
			}

			internal void RebuildItems()
			{
				// firstDayOfMonth is still MinValue until the first RebuildSlots, so the
				// constructor builds nothing here.
				if (_monthCalendar.firstDayOfMonth == DateTime.MinValue)
				{
					return;
				}

				_collection.Clear();

				CalendarHelper helper = _monthCalendar.CalendarHelper;
				if (helper == null)
				{
					return;
				}

				DateTime single_month_start_date = _monthCalendar.firstDayOfMonth;

				DateTime firstDate;
				bool isMinDateTimeInfo = false;
				// The window normally spans 4 steps before the shown month and 9 after, 14 items
				// in all. When it is near MinDate, it starts at MinDate's month; the year picker
				// instead keeps the shown month within MinDate's year.
				if (_monthCalendar.MinDate.AddMonths(_frequency * 4) > single_month_start_date)
				{
					isMinDateTimeInfo = true;
					if (this._frequency == 12)
					{
						firstDate = new DateTime(_monthCalendar.MinDate.Year, single_month_start_date.Month, 1);
					}
					else
					{
						firstDate = new DateTime(_monthCalendar.MinDate.Year, _monthCalendar.MinDate.Month, 1);
					}
				}
				else
				{
					firstDate = single_month_start_date.AddMonths(_frequency * -4);
				}

				DateTime lastDate;
				// When the window would pass MaxDate, it ends at MaxDate's month (or year) and is
				// shifted back 9 steps, unless that would cross MinDate.
				if (_monthCalendar.MaxDate.AddMonths(_frequency * -9) < firstDate)
				{
					if (this._frequency == 12)
					{
						lastDate = new DateTime(_monthCalendar.MaxDate.Year, single_month_start_date.Month, 1);
					}
					else
					{
						lastDate = new DateTime(_monthCalendar.MaxDate.Year, _monthCalendar.MaxDate.Month, 1);
					}
					if (!isMinDateTimeInfo)
					{
						if (_monthCalendar.MinDate.AddMonths(_frequency * 9) > firstDate)
						{
							if (_frequency == 12)
							{
								firstDate = new DateTime(_monthCalendar.MinDate.Year, single_month_start_date.Month, 1);
							}
							else
							{
								firstDate = new DateTime(_monthCalendar.MinDate.Year, _monthCalendar.MinDate.Month, 1);
							}
						}
						else
						{
							firstDate = lastDate.AddMonths(_frequency * -9);
						}
					}
				}
				else
				{
					lastDate = firstDate.AddMonths(_frequency * 9);
				}

				while (firstDate <= lastDate)
				{
					DateTimeInfo dateTimeInfo = new DateTimeInfo(firstDate, helper);
					_collection.Add(dateTimeInfo);
					// The selected item is the one equal to the shown month's first day. If the
					// loop never reaches it, _selected keeps its previous value.
					if (firstDate == single_month_start_date)
					{
						_selected = dateTimeInfo;
					}

					firstDate = firstDate.AddMonths(_frequency);
				}
				
				OnPropertyChanged(new PropertyChangedEventArgs("Collection"));
				OnPropertyChanged(new PropertyChangedEventArgs("SelectedValue"));
			}

			/// <summary>
			/// Gets or sets a DateTimeInfo object in this collection which is updated with the owner's Date property.
			/// </summary>
			public DateTimeInfo SelectedValue
			{
				get
				{
					return _selected;
				}
				set
				{
					// Only items of the current collection are accepted. Any other value is
					// ignored silently and raises no notification.
					if (_selected != value && _collection.Contains(value))
					{
						_selected = value;
						OnPropertyChanged(new PropertyChangedEventArgs("SelectedValue"));
					}
				}
			}

			/// <summary>
			/// Gets the collection of DateTimeInfo objects.
			/// </summary>
			public ReadOnlyObservableCollection<DateTimeInfo> Collection
			{
				get
				{
					return _roCollection;
				}
			}

		    /// <summary> Occurs when a property value changes. </summary>
		    public event PropertyChangedEventHandler PropertyChanged;
		    private void OnPropertyChanged(PropertyChangedEventArgs e)
		    {
		        PropertyChangedEventHandler handler = this.PropertyChanged;
		        if (handler != null)
		        {
		            handler(this, e);
		        }
		    }
		}
		#endregion // DateTimeInfoCollection
	}
}
