namespace C1.C1Schedule
{
	/// <summary>
	/// Specifies the type of an action.
	/// </summary>
	public enum ActionTypeEnum
	{
		/// <summary>
		/// Indicates that an application is executed.
		/// </summary>
		ExecuteApplication,
		/// <summary>
		/// Indicates navigation to an URL.
		/// </summary>
		NavigateToUrl,
	}

	/// <summary>
	/// Specifies the style of a brush.
	/// </summary>
	public enum C1BrushStyleEnum
	{
		/// <summary>
		/// Transparent brush.
		/// </summary>
		Transparent,
		/// <summary>
		/// Solid brush.
		/// </summary>
		Solid,
		/// <summary>
		/// Backward diagonal hatch.
		/// </summary>
		BackwardDiagonal,
		/// <summary>
		/// Cross hatch.
		/// </summary>
		Cross,
		/// <summary>
		/// Diagonal cross hatch.
		/// </summary>
		DiagonalCross,
		/// <summary>
		/// Forward diagonal hatch.
		/// </summary>
		ForwardDiagonal,
		/// <summary>
		/// Horizontal hatch.
		/// </summary>
		Horizontal,
		/// <summary>
		/// Vertical hatch.
		/// </summary>
		Vertical,
		/// <summary>
		/// Wave pattern.
		/// </summary>
		Wave,
		/// <summary>
		/// Zigzag pattern.
		/// </summary>
		ZigZag,
	}

	/// <summary>
	/// Represents the method that handles cancelable appointment events.
	/// </summary>
	public delegate void CancelAppointmentEventHandler(object sender, CancelAppointmentEventArgs e);

	/// <summary>
	/// Represents the method that handles cancelable reminder events.
	/// </summary>
	public delegate void CancelReminderEventHandler(object sender, CancelReminderEventArgs e);

	/// <summary>
	/// Represents the method that handles the event raised when a data source item has been synchronized.
	/// </summary>
	public delegate void DataSourceItemSynchronizedEventHandler(object sender, ItemSynchronizedEventArgs e);

	/// <summary>
	/// Specifies the file format for import and export.
	/// </summary>
	public enum FileFormatEnum
	{
		/// <summary>
		/// XML format.
		/// </summary>
		XML,
		/// <summary>
		/// iCal format.
		/// </summary>
		iCal,
		/// <summary>
		/// Binary format.
		/// </summary>
		Binary,
	}

	/// <summary>
	/// Specifies the importance of an appointment.
	/// </summary>
	public enum ImportanceEnum
	{
		/// <summary>
		/// Low importance.
		/// </summary>
		Low,
		/// <summary>
		/// Normal importance.
		/// </summary>
		Normal,
		/// <summary>
		/// High importance.
		/// </summary>
		High,
	}

	/// <summary>
	/// Specifies the recurrence state of an appointment.
	/// </summary>
	public enum RecurrenceStateEnum
	{
		/// <summary>
		/// The appointment is not recurring.
		/// </summary>
		NotRecurring,
		/// <summary>
		/// The appointment is the master of a recurrence series.
		/// </summary>
		Master,
		/// <summary>
		/// The appointment is an occurrence of a recurrence series.
		/// </summary>
		Occurrence,
		/// <summary>
		/// The appointment is a changed occurrence of a recurrence series.
		/// </summary>
		Exception,
		/// <summary>
		/// The appointment is a removed occurrence of a recurrence series.
		/// </summary>
		Removed,
	}

	/// <summary>
	/// Specifies the type of a recurrence pattern.
	/// </summary>
	public enum RecurrenceTypeEnum
	{
		/// <summary>
		/// Daily recurrence.
		/// </summary>
		Daily,
		/// <summary>
		/// Recurrence on working days.
		/// </summary>
		Workdays,
		/// <summary>
		/// Monthly recurrence.
		/// </summary>
		Monthly,
		/// <summary>
		/// Monthly recurrence on the Nth day.
		/// </summary>
		MonthlyNth,
		/// <summary>
		/// Weekly recurrence.
		/// </summary>
		Weekly,
		/// <summary>
		/// Yearly recurrence.
		/// </summary>
		Yearly,
		/// <summary>
		/// Yearly recurrence on the Nth day.
		/// </summary>
		YearlyNth,
	}

	/// <summary>
	/// Specifies the sensitivity of an appointment.
	/// </summary>
	public enum SensitivityEnum
	{
		/// <summary>
		/// Confidential.
		/// </summary>
		Confidential,
		/// <summary>
		/// Normal.
		/// </summary>
		Normal,
		/// <summary>
		/// Personal.
		/// </summary>
		Personal,
		/// <summary>
		/// Private.
		/// </summary>
		Private,
	}

	/// <summary>
	/// Specifies the type of a busy status.
	/// </summary>
	public enum StatusTypeEnum
	{
		/// <summary>
		/// Busy.
		/// </summary>
		Busy,
		/// <summary>
		/// Free.
		/// </summary>
		Free,
		/// <summary>
		/// Out of office.
		/// </summary>
		OutOfOffice,
		/// <summary>
		/// Tentative.
		/// </summary>
		Tentative,
		/// <summary>
		/// Custom status.
		/// </summary>
		Custom,
	}

	/// <summary>
	/// Specifies the action performed during data source synchronization.
	/// </summary>
	public enum SynchronizationActionEnum
	{
		/// <summary>
		/// An item has been added.
		/// </summary>
		Added,
		/// <summary>
		/// An item has been deleted.
		/// </summary>
		Deleted,
		/// <summary>
		/// An item has been changed.
		/// </summary>
		Changed,
	}

	/// <summary>
	/// Specifies the time scale in minutes.
	/// </summary>
	public enum TimeScaleEnum
	{
		/// <summary>
		/// 5 minutes.
		/// </summary>
		FiveMinutes = 5,
		/// <summary>
		/// 6 minutes.
		/// </summary>
		SixMinutes = 6,
		/// <summary>
		/// 10 minutes.
		/// </summary>
		TenMinutes = 10,
		/// <summary>
		/// 15 minutes.
		/// </summary>
		FifteenMinutes = 15,
		/// <summary>
		/// 20 minutes.
		/// </summary>
		TwentyMinutes = 20,
		/// <summary>
		/// 30 minutes.
		/// </summary>
		ThirtyMinutes = 30,
		/// <summary>
		/// 1 hour.
		/// </summary>
		OneHour = 60,
	}

	/// <summary>
	/// Specifies days of the week.
	/// </summary>
	[System.Flags]
	public enum WeekDaysEnum
	{
		/// <summary>
		/// No days.
		/// </summary>
		None = 0,
		/// <summary>
		/// Sunday.
		/// </summary>
		Sunday = 1,
		/// <summary>
		/// Monday.
		/// </summary>
		Monday = 2,
		/// <summary>
		/// Tuesday.
		/// </summary>
		Tuesday = 4,
		/// <summary>
		/// Wednesday.
		/// </summary>
		Wednesday = 8,
		/// <summary>
		/// Thursday.
		/// </summary>
		Thursday = 16,
		/// <summary>
		/// Friday.
		/// </summary>
		Friday = 32,
		/// <summary>
		/// Saturday.
		/// </summary>
		Saturday = 64,
		/// <summary>
		/// Weekend days.
		/// </summary>
		WeekendDays = 129,
		/// <summary>
		/// Working days.
		/// </summary>
		WorkDays = 128,
		/// <summary>
		/// Every day.
		/// </summary>
		EveryDay = 127,
	}

	/// <summary>
	/// Specifies the week of a month.
	/// </summary>
	public enum WeekOfMonthEnum
	{
		/// <summary>
		/// The first week.
		/// </summary>
		First = 1,
		/// <summary>
		/// The second week.
		/// </summary>
		Second = 2,
		/// <summary>
		/// The third week.
		/// </summary>
		Third = 3,
		/// <summary>
		/// The fourth week.
		/// </summary>
		Fourth = 4,
		/// <summary>
		/// The last week.
		/// </summary>
		Last = 5,
	}
}
