using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using C1.Util.Licensing;

namespace C1.WPF.C1Schedule
{
	/// <summary>
	/// A calendar that shows several consecutive months, each one a <see cref="C1MonthCalendar"/>
	/// sharing the date, the selected and bolded dates and the templates of this calendar.
	/// </summary>
	[LicenseProvider(typeof(CalendarLicenseProvider))]
	public class C1MultiMonthCalendar : C1CalendarBase
	{
		private static volatile LicenseInfo _licensing;

		private readonly ObservableCollection<C1MonthCalendar> _monthCalendars = new ObservableCollection<C1MonthCalendar>();
		private readonly ReadOnlyObservableCollection<C1MonthCalendar> _roMonthCalendars;

		// The first day of the first month shown; MinValue until the months are laid out.
		private DateTime _firstMonth = DateTime.MinValue;

		static C1MultiMonthCalendar()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(C1MultiMonthCalendar), new FrameworkPropertyMetadata(typeof(C1MultiMonthCalendar)));
			KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(C1MultiMonthCalendar), new FrameworkPropertyMetadata(KeyboardNavigationMode.Contained));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1MultiMonthCalendar"/> class.
		/// </summary>
		public C1MultiMonthCalendar()
		{
			if (_licensing == null)
			{
				lock (typeof(C1MultiMonthCalendar))
				{
					_licensing = LicenseValidator.Validate(typeof(C1MultiMonthCalendar), this);
					C1CalendarBase.SharedLicense = C1CalendarBase.SharedLicense ?? _licensing;
				}
			}

			_roMonthCalendars = new ReadOnlyObservableCollection<C1MonthCalendar>(_monthCalendars);
			BuildMonths();
		}

		internal override LicenseInfo License
		{
			get { return _licensing; }
		}

		#region properties

		/// <summary>
		/// Identifies the <see cref="MonthCount"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthCountProperty = DependencyProperty.Register("MonthCount", typeof(int), typeof(C1MultiMonthCalendar),
			new PropertyMetadata(2, (d, e) => ((C1MultiMonthCalendar)d).BuildMonths(), (d, v) => Math.Max(1, (int)v)));

		/// <summary>
		/// Gets or sets the number of months shown.
		/// </summary>
		public int MonthCount
		{
			get { return (int)GetValue(MonthCountProperty); }
			set { SetValue(MonthCountProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="MonthCalendarStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthCalendarStyleProperty = DependencyProperty.Register("MonthCalendarStyle", typeof(Style), typeof(C1MultiMonthCalendar),
			new FrameworkPropertyMetadata(null, null, (d, v) => v ?? ((C1MultiMonthCalendar)d).ThemeResources.MonthCalendarStyle));

		/// <summary>
		/// Gets or sets the Style applied to each child C1MonthCalendar.
		/// </summary>
		public Style MonthCalendarStyle
		{
			get { return (Style)GetValue(MonthCalendarStyleProperty); }
			set { SetValue(MonthCalendarStyleProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="MonthsPanel"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MonthsPanelProperty = DependencyProperty.Register("MonthsPanel", typeof(ItemsPanelTemplate), typeof(C1MultiMonthCalendar),
			new FrameworkPropertyMetadata(null, null, (d, v) => v ?? ((C1MultiMonthCalendar)d).ThemeResources.MonthsPanel));

		/// <summary>
		/// Gets or sets the ItemsPanelTemplate of the panel that lays out the months.
		/// </summary>
		public ItemsPanelTemplate MonthsPanel
		{
			get { return (ItemsPanelTemplate)GetValue(MonthsPanelProperty); }
			set { SetValue(MonthsPanelProperty, value); }
		}

		/// <summary>
		/// Gets the month calendars, in the order of their months.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ReadOnlyObservableCollection<C1MonthCalendar> MonthCalendars
		{
			get { return _roMonthCalendars; }
		}

		#endregion

		#region months

		// Adds or removes month calendars to match MonthCount.
		private void BuildMonths()
		{
			if (_roMonthCalendars == null)
			{
				return;
			}
			int count = MonthCount;
			while (_monthCalendars.Count > count)
			{
				C1MonthCalendar last = _monthCalendars[_monthCalendars.Count - 1];
				_monthCalendars.RemoveAt(_monthCalendars.Count - 1);
				last.UnbindFromMultiMonthCalendar(this);
			}
			while (_monthCalendars.Count < count)
			{
				_monthCalendars.Add(new C1MonthCalendar(this));
			}
			RebuildSlots();
		}

		/// <summary>
		/// Lays out the months so that the month of Date is shown, and builds their days.
		/// </summary>
		internal override void RebuildSlots()
		{
			base.RebuildSlots();
			if (!IsInitialized)
			{
				return;
			}

			int count = _monthCalendars.Count;
			DateTime dateMonth = new DateTime(Date.Year, Date.Month, 1);
			if (_firstMonth == DateTime.MinValue || dateMonth < _firstMonth || dateMonth > _firstMonth.AddMonths(count - 1))
			{
				_firstMonth = dateMonth;
			}
			DateTime minMonth = new DateTime(MinDate.Year, MinDate.Month, 1);
			DateTime maxMonth = new DateTime(MaxDate.Year, MaxDate.Month, 1);
			if (_firstMonth.AddMonths(count - 1) > maxMonth)
			{
				_firstMonth = maxMonth.AddMonths(1 - count);
			}
			if (_firstMonth < minMonth)
			{
				_firstMonth = minMonth;
			}

			for (int i = 0; i < count; i++)
			{
				C1MonthCalendar month = _monthCalendars[i];
				DateTime first = _firstMonth.AddMonths(i);
				month.SetCurrentValue(YearProperty, first.Year);
				month.SetCurrentValue(MonthProperty, first.Month);
				month.ShowPreviousButton = i == 0;
				month.ShowNextButton = i == count - 1;
				month.RebuildSlots();
			}
		}

		/// <summary>
		/// Updates the selected and bolded days of every month.
		/// </summary>
		internal override void RefreshSlots()
		{
			foreach (C1MonthCalendar month in _monthCalendars)
			{
				month.RefreshSlots();
			}
		}

		/// <summary>
		/// A date outside the months shown moves the months; otherwise the days are updated.
		/// </summary>
		internal override void UpdateSelection(DependencyPropertyChangedEventArgs e)
		{
			if (!IsInitialized)
			{
				return;
			}
			if (e.NewValue is DateTime && _firstMonth != DateTime.MinValue)
			{
				DateTime value = (DateTime)e.NewValue;
				DateTime month = new DateTime(value.Year, value.Month, 1);
				if (month < _firstMonth || month > _firstMonth.AddMonths(_monthCalendars.Count - 1))
				{
					RebuildSlots();
					return;
				}
			}
			RefreshSlots();
		}

		/// <summary>
		/// When nothing is selected and the date lies in the given month, the date is selected.
		/// </summary>
		internal void SetSelectionToDate(C1MonthCalendar month)
		{
			if (SelectedDates != null && SelectedDates.Count == 0
				&& Date >= month.firstDayOfMonth && Date <= month.lastDayOfMonth)
			{
				SelectedDates.Add(Date);
			}
		}

		/// <summary>
		/// Moves all months, and the date, by increment months.
		/// </summary>
		internal override void SetCurrentMonth(int increment)
		{
			DateTime maxFirst = new DateTime(MaxDate.Year, MaxDate.Month, 1).AddMonths(1 - _monthCalendars.Count);
			DateTime minFirst = new DateTime(MinDate.Year, MinDate.Month, 1);
			if (_firstMonth != DateTime.MinValue)
			{
				DateTime first = _firstMonth.AddMonths(increment);
				_firstMonth = first > maxFirst ? maxFirst : (first < minFirst ? minFirst : first);
			}
			base.SetCurrentMonth(increment);
			RebuildSlots();
		}

		internal override void OnCanExecutePrev(CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _firstMonth > new DateTime(MinDate.Year, MinDate.Month, 1);
			e.Handled = true;
		}

		internal override void OnCanExecuteNext(CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _firstMonth != DateTime.MinValue
				&& _firstMonth.AddMonths(_monthCalendars.Count - 1) < new DateTime(MaxDate.Year, MaxDate.Month, 1);
			e.Handled = true;
		}

		#endregion

		#region theme

		/// <summary>
		/// Applies the theme to this calendar and to every month calendar.
		/// </summary>
		internal override void RefreshTheme(ResourceDictionary oldTheme, ResourceDictionary newTheme)
		{
			base.RefreshTheme(oldTheme, newTheme);
			foreach (C1MonthCalendar month in _monthCalendars)
			{
				month.ApplyTheme(C1Scheduler.GetFwResources(newTheme), C1Scheduler.GetFwResources(oldTheme));
			}
		}

		internal override void CoerceTemplateProperties()
		{
			base.CoerceTemplateProperties();
			CoerceValue(MonthCalendarStyleProperty);
			CoerceValue(MonthsPanelProperty);
		}

		#endregion
	}
}
