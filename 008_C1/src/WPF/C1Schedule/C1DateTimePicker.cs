/*
 * Implements a date and time picker control whose template supplies a date combo box with an
 * editable text box, a drop-down month calendar, a day-name label and a time combo box. Four
 * values are kept in step: the base class Date and DateTime, and the nullable DateValue and
 * DateTimeValue added here. A change to any of them is passed to the others through
 * property-changed callbacks, each guarded by its own re-entrancy flag so the chain stops when it
 * loops back. The text box is two-way bound to DateText, which is parsed into DateValue, and
 * DateValue is formatted back into DateText. Template parts are wired only in OnApplyTemplate,
 * which first detaches from the previous parts and then finds and binds the new ones.
 */
namespace C1.WPF.C1Schedule
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Data;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using C1.C1Schedule;
	using C1.Util.Licensing;
	using C1.Util.Localization;
	using C1.WPF.Localization;

	/// <summary>
	/// Represents a control that allows the user to select a date and a time and display them using a specified format.
	/// </summary>
	[LicenseProvider(typeof(C1.Util.Licensing.CalendarLicenseProvider))]
	[TemplatePart(Name = "PART_DatePicker", Type = typeof(ComboBox))]
	[TemplatePart(Name = "PART_EditableTextBox", Type = typeof(TextBox))]
	[TemplatePart(Name = "PART_DayName", Type = typeof(TextBlock))]
	[TemplatePart(Name = "PART_TimePicker", Type = typeof(ComboBox))]
	[TemplatePart(Name = "PART_DropDownCalendar", Type = typeof(C1MonthCalendar))]
	[TemplatePart(Name = "PART_DropDownButton", Type = typeof(ToggleButton))]
	[TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
	public class C1DateTimePicker : C1CalendarBase
	{
		/// <summary>
		/// Template parts found in OnApplyTemplate; any of them stays null when the template lacks
		/// that part, so the code checks them before use.
		/// </summary>
		private ComboBox _dp;
		private ComboBox _tp;
		private C1MonthCalendar _dropDown;
		private TextBox _tb;
		private TextBlock _dayNameComp;
		private ToggleButton _btn;
		/// <summary>
		/// Validated on the first construction and then shared by all instances.
		/// </summary>
		private static LicenseInfo productLicense;
		/// <summary>
		/// Mirrors this control's BoldedDates onto the drop-down calendar; created when the
		/// calendar is attached and released when it is detached.
		/// </summary>
		private DependencyPropertyLink boldedDatesLink;
		/// <summary>
		/// Re-entrancy flags, one per synchronized property; each is set while that property's
		/// handler runs, so a cascade that comes back to the same property returns at once instead
		/// of recursing.
		/// </summary>
		private bool isEnteringDateValue;
		private bool isEnteringDateTimeValue;
		private bool isEnteringDate;
		private bool isEnteringDateTime;

		/// <summary>
		/// Identifies the <see cref="AllowNull"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AllowNullProperty =
			DependencyProperty.Register("AllowNull", typeof(bool), typeof(C1DateTimePicker), new PropertyMetadata(false,
				(d, e) =>
				{
					var c = d as C1DateTimePicker;
					// The converter is shared by text formatting, text parsing and the day-name
					// binding, so it must see the same setting.
					c.DateToStringConverter.AllowNull = (bool)e.NewValue;

					// Turning AllowNull off replaces a null DateTimeValue with the base DateTime;
					// turning it on while the text box is empty clears DateTimeValue so the value
					// matches the empty text.
					if (!c.AllowNull)
					{
						c.DateTimeValue = c.DateTime;
					}
					else if(c._tb != null && string.IsNullOrEmpty(c._tb.Text))
					{
						c.DateTimeValue = null;
					}
				}
			));

		/// <summary>
		/// Gets or sets a value indicating whether the DateValue and DateTimeValue properties accept null values.
		/// </summary>
		[LocalizedDescription("C1DateTimePicker.AllowNull", "Determines whether the DateValue and DateTimeValue properties accept null values.")]
		[LocalizationCategory("Behavior")]
		[DefaultValue(false)]
		public bool AllowNull
		{
			get { return (bool)GetValue(AllowNullProperty); }
			set { SetValue(AllowNullProperty, value); }
		}

		/// <summary>
		/// Gets or sets a nullable date that is selected in calendar.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("C1DateTimePicker.DateValue", "Gets or sets a nullable date that is selected in calendar.")]
		[LocalizationCategory("DateTime")]
		[Browsable(false)]
		public DateTime? DateValue
		{
			get { return (DateTime?)GetValue(DateValueProperty); }
			set { SetValue(DateValueProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DateValue"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DateValueProperty =
			DependencyProperty.Register("DateValue", typeof(DateTime?), typeof(C1DateTimePicker), new PropertyMetadata(DateTime.Today,
				(d, e) =>
				{
					C1DateTimePicker c = d as C1DateTimePicker;
					c.OnDateValuePropertyChanged(e);
				},
				(d, baseValue) =>
				{
					// Coercion: with AllowNull false, a null is replaced by the current DateValue,
					// so setting DateValue = null just keeps the previous date.
					if(baseValue == null || baseValue == DependencyProperty.UnsetValue)
					{
						var p = d as C1DateTimePicker;
						if (!p.AllowNull)
						{
							return p.DateValue;
						}
					}
					return baseValue;
				}
			));

		private void OnDateValuePropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			if (isEnteringDateValue)
			{
				return;
			}

			// From here on, changes this method makes to other properties cannot call back into
			// it.
			isEnteringDateValue = true;
			var newDate = (DateTime?)e.NewValue;
			if (newDate != null)
			{
				// Skipped when OnDateChanged started the chain, because Date already holds the new
				// value there.
				if (!isEnteringDate && Date != newDate.Value)
				{
					Date = newDate.Value;
				}

				if (!isEnteringDateTimeValue)
				{
					// Refreshes DateTimeValue from the base DateTime unless
					// OnDateTimeValuePropertyChanged is the caller.
					DateTimeValue = DateTime;
				}

				if (_dropDown != null)
				{
					// Restores a selection after a null value has cleared it, so the calendar
					// shows the date again.
					if (_dropDown.SelectedDates.Count == 0)
					{
						_dropDown.SelectedDates.Add(Date);
					}
					_dropDown.RebuildSlots();
				}

				UpdateDateText(Date);
			}
			else
			{
				// Null branch: clears DateTimeValue and resets Date to its default so both stay
				// consistent with the empty value.
				DateTimeValue = null;
				ClearValue(DateProperty);

				// Formats the null value so the text matches the cleared state.
				UpdateDateText(DateValue);
				if (_dropDown != null)
				{
					_dropDown.SelectedDates.Clear();
					_dropDown.RebuildSlots();
				}
			}
			isEnteringDateValue = false;
		}

		/// <summary>
		/// Gets or sets a nullable DateTime that is selected in calendar.
		/// </summary>		
		[LocalizedDescription("C1DateTimePicker.DateTimeValue", "Gets or sets a nullable DateTime that is selected in calendar.")]
		[LocalizationCategory("DateTime")]
		public DateTime? DateTimeValue
		{
			get { return (DateTime?)GetValue(DateTimeValueProperty); }
			set { SetValue(DateTimeValueProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DateTimeValueChanged"/> routed event.
		/// </summary>
		public static readonly RoutedEvent DateTimeValueChangedEvent =
			EventManager.RegisterRoutedEvent("DateTimeValueChanged", RoutingStrategy.Direct, typeof(EventHandler<NullableDateTimePropertyChangeEventArgs>), typeof(C1DateTimePicker));

		/// <summary>
		/// Occurs when the DateTimeValue property value has been changed.
		/// </summary>		
		[LocalizationCategory("Action")]
		[LocalizedDescription("C1DateTimePicker.DateTimeValueChanged", "Occurs when the DateTimeValue property value has been changed.")]
		public event EventHandler<NullableDateTimePropertyChangeEventArgs> DateTimeValueChanged
		{
			add { AddHandler(DateTimeValueChangedEvent, value); }
			remove { RemoveHandler(DateTimeValueChangedEvent, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DateTimeValue"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DateTimeValueProperty =
			DependencyProperty.Register("DateTimeValue", typeof(DateTime?), typeof(C1DateTimePicker), new PropertyMetadata(DateTime.Today,
				(d, e) =>
				{
					C1DateTimePicker c = d as C1DateTimePicker;
					c.OnDateTimeValuePropertyChanged(e);
				},
				(d, baseValue) =>
				{
					// Same null guard as DateValue: without AllowNull, a null assignment leaves
					// the current value in place.
					if(baseValue == null || baseValue == DependencyProperty.UnsetValue)
					{
						var p = d as C1DateTimePicker;
						if (!p.AllowNull)
						{
							return p.DateTimeValue;
						}
					}
					return baseValue;
				}
			));

		private void OnDateTimeValuePropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			if (isEnteringDateTimeValue)
				return;

			isEnteringDateTimeValue = true;

			var newDate = (DateTime?) e.NewValue;
			if (newDate != null)
			{
				// A differing value is pushed into the base DateTime unless OnDateTimeChanged
				// started the chain. An equal value, as when DateTimeValue goes from null back to
				// the current DateTime, still needs DateValue restored from Date.
				if (DateTime != (newDate.Value))
				{
					if (!isEnteringDateTime)
					{
						DateTime = newDate.Value;
					}
				}
				else if (!isEnteringDateValue)
				{
					DateValue = Date;
				}
			}
			else
			{
				// Null branch: clears DateValue and resets the base DateTime to its default.
				DateValue = null;
				ClearValue(DateTimeProperty);
			}
			// Raised for every change that passes the re-entrancy guard, including changes to and
			// from null, with both old and new values.
			RaiseEvent(new NullableDateTimePropertyChangeEventArgs(DateTimeValueChangedEvent, DateTimeValueProperty, (DateTime?)e.OldValue, (DateTime?)e.NewValue));

			isEnteringDateTimeValue = false;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the date picker part should be displayed.
		/// </summary>
		[LocalizationCategory("Behavior")]
		[LocalizedDescription("C1DateTimePicker.ShowDatePicker", "Determines whether the date picker part should be displayed.")]
		public bool ShowDatePicker
		{
			get { return (bool)GetValue(ShowDatePickerProperty); }
			set { SetValue(ShowDatePickerProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="ShowDatePicker"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowDatePickerProperty =
				DependencyProperty.Register("ShowDatePicker", typeof(bool), typeof(C1DateTimePicker), new PropertyMetadata(true,
					(d, e) => (d as C1DateTimePicker).UpdateDatePickerVisibility()
				));

		/// <summary>
		/// Gets or sets a value indicating whether the time picker part should be displayed.
		/// </summary>
		[LocalizationCategory("Behavior")]
		[LocalizedDescription("C1DateTimePicker.ShowTimePicker", "Determines whether the time picker part should be displayed.")]
		public bool ShowTimePicker
		{
			get { return (bool)GetValue(ShowTimePickerProperty); }
			set { SetValue(ShowTimePickerProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="ShowTimePicker"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowTimePickerProperty =
				DependencyProperty.Register("ShowTimePicker", typeof(bool), typeof(C1DateTimePicker), new PropertyMetadata(true,
					(d, e) => (d as C1DateTimePicker).UpdateTimePickerVisibility()
				));

		/// <summary>
		/// Gets or sets a value indicating formatting string for the time picker part.
		/// </summary>
		[LocalizationCategory("Behavior")]
		[LocalizedDescription("C1DateTimePicker.TimeFormat", "Determines formatting string for the time picker part.")]
		public string TimeFormat
		{
			// Defaults to "t", the .NET standard short-time pattern.
			get { return (string)GetValue(TimeFormatProperty); }
			set { SetValue(TimeFormatProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="TimeFormat"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TimeFormatProperty =
				DependencyProperty.Register("TimeFormat", typeof(string), typeof(C1DateTimePicker), new PropertyMetadata("t"
					));

		/// <summary>
		/// Gets or sets a value indicating formatting string for the date picker part.
		/// </summary>
		[LocalizationCategory("Behavior")]
		[LocalizedDescription("C1DateTimePicker.DateFormat", "Determines formatting string for the date picker part.")]
		public string DateFormat
		{
			// Defaults to "d", the .NET short-date pattern; UpdateDateText formats with it and
			// OnDateTextPropertyChanged parses with it.
			get { return (string)GetValue(DateFormatProperty); }
			set { SetValue(DateFormatProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DateFormat"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DateFormatProperty =
				DependencyProperty.Register("DateFormat", typeof(string), typeof(C1DateTimePicker), new PropertyMetadata("d"
					));

		/// <summary>
		/// Gets or sets a value indicating formatting string for the day name.
		/// </summary>
		[LocalizationCategory("Behavior")]
		[LocalizedDescription("C1DateTimePicker.DayNameFormat", "Determines formatting string for the day name.")]
		public string DayNameFormat
		{
			// Defaults to "ddd", the abbreviated day name; a null or empty format hides the
			// day-name label.
			get { return (string)GetValue(DayNameFormatProperty); }
			set { SetValue(DayNameFormatProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DayNameFormat"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DayNameFormatProperty =
				DependencyProperty.Register("DayNameFormat", typeof(string), typeof(C1DateTimePicker), new PropertyMetadata("ddd",
					(d, e) =>
					{
						var cp = d as C1DateTimePicker;
						// Same visibility rule as InitializeTbBinding, so the label is right
						// whether the format changes before or after the template is applied.
						if (cp._dayNameComp != null)
						{
							if (string.IsNullOrEmpty(cp.DayNameFormat))
							{
								cp._dayNameComp.Visibility = Visibility.Collapsed;
							}
							else
							{
								cp._dayNameComp.Visibility = Visibility.Visible;
							}
						}
					}
					));


		/// <summary>
		/// Gets or sets a collection of time items.
		/// </summary>
		[LocalizationCategory("Behavior")]
		[Browsable(false)]
		[LocalizedDescription("C1DateTimePicker.TimeItems", "Gets or sets the collection of time items.")]
		public ObservableCollection<TimeSpan> TimeItems
		{
			get { return (ObservableCollection<TimeSpan>)GetValue(TimeItemsProperty); }
			set { SetValue(TimeItemsProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="TimeItems"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TimeItemsProperty =
				DependencyProperty.Register("TimeItems", typeof(ObservableCollection<TimeSpan>), typeof(C1DateTimePicker), new PropertyMetadata(null,
					null,
					(d, baseValue) =>
					{
						// Coercion supplies a default list when the value is null. It holds 48
						// entries, 00:00 to 23:30 in 30-minute steps; the loop stops once Ti
						// reaches one day, so 24:00 is excluded.
						if (baseValue == null || baseValue == DependencyProperty.UnsetValue)
						{
							var ti = new ObservableCollection<TimeSpan>();

							var Ti = TimeSpan.FromMinutes(0);
							var Td = TimeSpan.FromDays(1);
							var Delta = TimeSpan.FromMinutes(30);

							while (Ti < Td)
							{
								ti.Add(Ti);
								Ti = Ti.Add(Delta);
							}

							return ti;
						}

						return baseValue;
					}
				));

		/// <summary>
		/// Gets or sets a text representing currently selected date.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("C1DateTimePicker.DateText", "Gets or sets a text representing currently selected date.")]
		[LocalizationCategory("DateTime")]
		[Browsable(false)]
		public string DateText
		{
			// Two-way bound to the text box by InitializeTbBinding, so typed text reaches
			// OnDateTextPropertyChanged.
			get { return (string)GetValue(DateTextProperty); }
			set { SetValue(DateTextProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DateText"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DateTextProperty =
				DependencyProperty.Register("DateText", typeof(string), typeof(C1DateTimePicker), new PropertyMetadata(string.Empty,
					(d, e) =>
					{
						var c = d as C1DateTimePicker;
						c.OnDateTextPropertyChanged(e);
					}
				));

		private void OnDateTextPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			var strValue = (string)e.NewValue;
			var c = this.DateToStringConverter;

			// ConvertBack parses with DateFormat and the helper's culture; a string result means
			// the text could not be parsed.
			var valObj = c.ConvertBack(strValue, new Type[] { typeof(DateTime) }, DateFormat, this.CalendarHelper.Culture)[0];
			if (valObj is string)
				throw new ArgumentException(C1Localizer.GetString("ValidationErrors", "InvalidDate", "Value is not a valid date.", this.CalendarHelper.Culture));

			// A null here means the text converted to no date, and that null is handed to
			// DateValue below.
			DateTime? newDate = valObj as DateTime?;

			// Dates outside MinDate..MaxDate go to ClearBoundValueAndUpdateText before the value
			// is assigned.
			if (newDate != null && !((newDate.Value >= MinDate) && (newDate.Value <= MaxDate)))
				ClearBoundValueAndUpdateText("Text", e.NewValue);

			// SetValue runs DateValue's coercion, so with AllowNull false a null keeps the
			// previous date.
			this.SetValue(DateValueProperty, newDate);

			// In that case the text box would still be empty, so the text is rewritten from the
			// kept date, e.g. clearing the box restores the prior date's text.
			if (!this.AllowNull && newDate == null)
				UpdateDateText(DateValue);
		}

		static C1DateTimePicker()
		{
			// Makes the theme style keyed to this type apply instead of the base class style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(C1DateTimePicker), new FrameworkPropertyMetadata(typeof(C1DateTimePicker)));
		}

		internal override LicenseInfo License
		{
			get { return productLicense; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1DateTimePicker"/> class.
		/// </summary>
		public C1DateTimePicker()
		{
			// Validation runs once under a type-wide lock; SharedLicense is filled only if no
			// other calendar control has set it already.
			if (productLicense == null)
			{
				lock (typeof(C1DateTimePicker))
				{
					productLicense = LicenseValidator.Validate(typeof(C1DateTimePicker), this);
					C1CalendarBase.SharedLicense = C1CalendarBase.SharedLicense ?? productLicense;
				}
			}

			// The three inputs are added in the order value, format, culture, matching the order
			// UpdateDateText passes to the same converter.
			dayNameBinding.Bindings.Add(new Binding("DateValue") { Mode = BindingMode.OneWay, Source = this });
			dayNameBinding.Bindings.Add(new Binding("DayNameFormat") { Mode = BindingMode.OneWay, Source = this });
			dayNameBinding.Bindings.Add(new Binding("CalendarHelper.Culture") { Mode = BindingMode.OneWay, Source = this });
			dayNameBinding.Converter = this.DateToStringConverter;
			dayNameBinding.NotifyOnValidationError = true;

			// The default value is null, so invalidating runs the coercion that builds the default
			// half-hour list.
			this.InvalidateProperty(TimeItemsProperty);
		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (Template != null)
			{
				// Detach.
				OnDropDownCalendarNewParentChanged();
				// The fields still refer to the previous template's parts here, so handlers, links
				// and bindings are removed from those before the fields are overwritten.
				UninitializeTbBinding();

				// Try to find template parts as its own children.
				_dp = Template.FindName("PART_DatePicker", this) as ComboBox;
				_tp = Template.FindName("PART_TimePicker", this) as ComboBox;
				_dropDown = Template.FindName("PART_DropDownCalendar", this) as C1MonthCalendar;
				// Falls back to the date combo box's own template; ApplyTemplate on it first
				// builds that template's tree so FindName can locate the calendar.
				if (_dropDown == null && _dp != null)
				{
					_dp.ApplyTemplate();
					_dropDown = _dp.Template.FindName("PART_DropDownCalendar", _dp) as C1MonthCalendar;
				}

				_tb = Template.FindName("PART_EditableTextBox", this) as TextBox;
				if (_tb == null && _dp != null)
				{
					_tb = _dp.Template.FindName("PART_EditableTextBox", _dp) as TextBox;
				}
				_dayNameComp = Template.FindName("PART_DayName", this) as TextBlock;
				if (_dayNameComp == null && _dp != null)
					_dayNameComp = _dp.Template.FindName("PART_DayName", _dp) as TextBlock;

				_btn = Template.FindName("PART_DropDownButton", this) as ToggleButton;
				if (_btn == null && _dp != null)
				{
					_btn = _dp.Template.FindName("PART_DropDownButton", _dp) as ToggleButton;
				}

				// Initialize settings of template parts.
				OnDropDownCalendarOldParentChanged();

				InitializeTbBinding();

				// Visibility settings may have changed before the parts existed, so they are
				// applied again now.
				UpdateDatePickerVisibility();
				UpdateTimePickerVisibility();
			}
		}

		private void OnDropDownCalendarOldParentChanged()
		{
			if (_dropDown == null)
				return;

			// Attaching the drop-down calendar: subscribes to its events and replaces its local
			// values with one-way bindings from this control. Helper, theme, date limits and
			// day-boundary setting then follow the picker; bolded dates go through a link.
			_dropDown.IsStandalone = false;
			_dropDown.UserChangedDay += _doMonthCalendar_DateSelected;
			_dropDown.Loaded += OnDropDownDayChanged;
			// ClearValue drops any value set earlier so the new binding determines the property.
			_dropDown.ClearValue(C1CalendarBase.DecrementedDateOnDayBoundaryProperty);
			var dcdobBinding = new Binding("DecrementedDateOnDayBoundary") { Mode = BindingMode.OneWay, Source = this };
			BindingOperations.SetBinding(_dropDown, C1CalendarBase.DecrementedDateOnDayBoundaryProperty, dcdobBinding);
			boldedDatesLink = new DependencyPropertyLink(this, C1CalendarBase.BoldedDatesProperty, _dropDown, C1CalendarBase.BoldedDatesProperty);
			_dropDown.ClearValue(C1CalendarBase.CalendarHelperProperty);
			var csBinding = new Binding("CalendarHelper") { Mode = BindingMode.OneWay, Source = this };
			BindingOperations.SetBinding(_dropDown, C1CalendarBase.CalendarHelperProperty, csBinding);
			_dropDown.ClearValue(C1CalendarBase.ThemeProperty);
			var themeBinding = new Binding("Theme") { Mode = BindingMode.OneWay, Source = this };
			BindingOperations.SetBinding(_dropDown, C1CalendarBase.ThemeProperty, themeBinding);
			_dropDown.ClearValue(C1CalendarBase.MinDateProperty);
			var minDBinding = new Binding("MinDate") { Mode = BindingMode.OneWay, Source = this };
			BindingOperations.SetBinding(_dropDown, C1CalendarBase.MinDateProperty, minDBinding);
			_dropDown.ClearValue(C1CalendarBase.MaxDateProperty);
			var maxDBinding = new Binding("MaxDate") { Mode = BindingMode.OneWay, Source = this };
			BindingOperations.SetBinding(_dropDown, C1CalendarBase.MaxDateProperty, maxDBinding);
		}

		/// <summary>
		/// Runs when the drop-down calendar loads. Pending typed text is committed first so the
		/// calendar opens on that date. The selection is then rebuilt: one date when a value
		/// exists, none when it is null.
		/// </summary>
		private void OnDropDownDayChanged(object sender, RoutedEventArgs e)
		{
			if (_tb != null && _tb.Text != DateText)
			{
				var bexp = _tb.GetBindingExpression(TextBox.TextProperty);
				bexp.UpdateSource();
			}
			_dropDown.Date = Date;

			//Syncronization
			_dropDown.SelectedDates.Clear();
			if (DateTimeValue != null)
				_dropDown.SelectedDates.Add(Date);


			_dropDown.RebuildSlots();
		}

		/// <summary>
		/// Reverses OnDropDownCalendarOldParentChanged. It also resets this control's BoldedDates
		/// and SelectedDates to new empty lists.
		/// </summary>
		private void OnDropDownCalendarNewParentChanged()
		{
			if (_dropDown == null)
				return;

			// Unsubscribe from drop-down calendar events.
			_dropDown.UserChangedDay -= _doMonthCalendar_DateSelected;
			_dropDown.Loaded -= OnDropDownDayChanged;

			// Release bolded dates link.
			C1MonthCalendar.ReleaseLink(ref boldedDatesLink);
			this.BoldedDates = new DateList();
			this.SelectedDates = new DateList();

			// Clear bindings.
			BindingOperations.ClearBinding(_dropDown, C1CalendarBase.DecrementedDateOnDayBoundaryProperty);
			BindingOperations.ClearBinding(_dropDown, C1CalendarBase.CalendarHelperProperty);
			BindingOperations.ClearBinding(_dropDown, C1CalendarBase.ThemeProperty);
			BindingOperations.ClearBinding(_dropDown, C1CalendarBase.MinDateProperty);
			BindingOperations.ClearBinding(_dropDown, C1CalendarBase.MaxDateProperty);
		}

		private void InitializeTbBinding()
		{
			if (_tb != null)
			{
				// ValidatesOnExceptions turns the ArgumentException thrown in
				// OnDateTextPropertyChanged into a validation error on the text box instead of
				// letting it propagate.
				var b = new Binding("DateText") { Mode = BindingMode.TwoWay, Source = this, ValidatesOnExceptions=true };
				BindingOperations.SetBinding(this._tb, TextBox.TextProperty, b);
			}
			if (_dayNameComp != null)
			{
				BindingOperations.SetBinding(this._dayNameComp, TextBlock.TextProperty, dayNameBinding);
				// Collapses the label when no day-name format is set.
				if (string.IsNullOrEmpty(DayNameFormat))
				{
					_dayNameComp.Visibility = Visibility.Collapsed;
				}
				else
				{
					_dayNameComp.Visibility = Visibility.Visible;
				}
			}
		}

		private void UninitializeTbBinding()
		{
			if (_tb != null)
			{
				BindingOperations.ClearBinding(this._tb, TextBox.TextProperty);
			}

			if (_dayNameComp != null)
			{
				BindingOperations.ClearBinding(_dayNameComp, TextBlock.TextProperty);
			}
		}

		/// <summary>
		/// Determines whether system should handle conversion of the text to DateTime.
		/// </summary>
		protected override bool SyncRepresentationToDateTime
		{
			// Text conversion is done here through the DateText binding and its converter.
			get { return false; }
		}

		/// <summary>
		/// Determines whether system should throw an exception when provided date is out of range.
		/// </summary>
		protected override bool ThrowOutOfRangeException
		{
			get { return true; }
		}

		private void UpdateDatePickerVisibility()
		{
			if (_dp != null)
			{
				if (ShowDatePicker)
				{
					this._dp.Visibility = Visibility.Visible;
				}
				else
				{
					this._dp.Visibility = Visibility.Collapsed;
				}
				// Redraws after showing or hiding the date part.
				InvalidateVisual();
			}
		}

		private void UpdateTimePickerVisibility()
		{
			if (_tp != null)
			{
				if (ShowTimePicker)
				{
					this._tp.Visibility = Visibility.Visible;
				}
				else
				{
					this._tp.Visibility = Visibility.Collapsed;
				}
				// Redraws after showing or hiding the time part.
				InvalidateVisual();
			}
		}

		/// <summary>
		/// Handles a day picked in the drop-down: restores a null DateValue from Date, unchecks the
		/// drop-down button, and takes a single selected day as the new Date.
		/// </summary>
		void _doMonthCalendar_DateSelected(object sender, EventArgs e)
		{
			if (DateValue == null)
				DateValue = Date;

			if (_btn != null)
				_btn.IsChecked = false;

			if (_dropDown != null && _dropDown.SelectedDates.Count == 1)
				Date = _dropDown.SelectedDates[0];
		}

		/// <summary>
		/// Shared converter for formatting and parsing dates; AllowNull is forwarded to it by the
		/// AllowNull callback.
		/// </summary>
		private DateTimeToStringMultiConverter DateToStringConverter = new DateTimeToStringMultiConverter();

		MultiBinding dayNameBinding = new MultiBinding();

		/// <summary>
		/// Setting DateText calls OnDateTextPropertyChanged, which parses the text back into
		/// DateValue. When this runs from OnDateValuePropertyChanged, isEnteringDateValue stops
		/// that round trip.
		/// </summary>
		private void UpdateDateText(DateTime? date)
		{
			var text = (string)DateToStringConverter.Convert(new object[] { date, DateFormat, CalendarHelper.Culture }, typeof(string), null, CalendarHelper.Culture);
			SetValue(DateTextProperty, text);
			if (_tb != null)
			{
				// Written directly as well, so the box shows the new text even while its binding
				// holds an edit or a validation error.
				_tb.Text = DateText;
			}
		}

		/// <summary>
		/// Enter commits typed text to DateText when it differs, so input is applied without the
		/// text box losing focus.
		/// </summary>
		protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
		{			
			//Leaves textbox, Checks for input.
			if (e.Key == System.Windows.Input.Key.Return && _tb != null && _tb.Text != DateText)
			{
				var bexp = _tb.GetBindingExpression(TextBox.TextProperty);
				bexp.UpdateSource();
			}
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Pushes a changed base DateTime into DateTimeValue unless OnDateTimeValuePropertyChanged
		/// started the change, then lets the base class finish.
		/// </summary>
		protected override void OnDateTimeChanged(DateTimePropertyChangeEventArgs e)
		{
			if (isEnteringDateTime)
			{
				return;
			}

			isEnteringDateTime = true;

			if (!isEnteringDateTimeValue)
			{
				DateTimeValue = DateTime;
			}
			
			base.OnDateTimeChanged(e);
			isEnteringDateTime = false;
		}

		/// <summary>
		/// Pushes Date into DateValue unless the change came from DateValue. The flag is cleared
		/// before the drop-down is updated, so that update is not guarded.
		/// </summary>
		protected override void OnDateChanged(DependencyPropertyChangedEventArgs e)
		{
			if (isEnteringDate)
			{
				return;
			}
			isEnteringDate = true;

			UpdateSelectedDateGroup(e);

			if (!isEnteringDateValue)
			{
				DateValue = Date;
			}
			isEnteringDate = false;

			// Update DropDownCalendar state.
			if (_dropDown != null)
			{
				_dropDown.Date = Date;

				//Syncronization
				if (DateTimeValue != null)
					_dropDown.SelectedDates.Add(Date);


				_dropDown.RebuildSlots();
			}
		}

		/// <summary>
		/// Reformats the displayed text with the new culture after the base class updates it.
		/// </summary>
		protected override void UpdateCulture()
		{
			base.UpdateCulture();

			UpdateDateText(DateValue);
		}
	}
}
