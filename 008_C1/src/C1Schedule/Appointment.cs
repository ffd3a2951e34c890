/*
 * Holds one calendar entry: its time span, text, reminder settings, recurrence role and links to
 * statuses, labels, categories, resources and contacts owned by a parent collection. Setters go
 * through the overridden OnPropertyChanged. Outside an edit transaction it immediately reconciles
 * moved occurrences, turns edited occurrences into exceptions and notifies the collection. Inside
 * a transaction it only sets flags, which EndEdit applies in order: reminders, the
 * recurrence-state event, then occurrence moves and the change event. Linked objects are held as
 * live references or as pending Id/Index keys that getters resolve lazily. State round-trips
 * through XML with change detection and through binary serialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Globalization;
using System.Xml;
using System.Security.Permissions;

using System.Diagnostics.CodeAnalysis;

using C1.WPF;
using C1.WPF.Localization;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents an appointment, meeting or event in a calendar (also called activity).
	/// </summary>
	[Serializable]
	public class Appointment : BasePersistableObject, ISerializable
	{
		#region ** private variables

		// parent collection
		private AppointmentCollection _parentColl;
		// in case of recurring appointment exceptions and occurrences this points to parent recurring appointment
		private Appointment _parentRecurrence;
		// action
		private Action _action;
		// view data
		private object _view;
		// customData
		private string _customData;
		// auto-resolved
		private bool _bAutoResolved;
		// refresh reminder flag
		private bool _refreshReminder;
		// add reminder flag
		private bool _addReminder;
		// remove reminder flag
		private bool _removeReminder;
		// recurrence should be ensured on EndEdit
		private bool _needEnsureRecurrence;
		// recurrence state was changed
		private bool _changeRState;

		/// <summary>
		/// Backs the Saved property: set after a serialization pass completes, and cleared by any
		/// later property change or recurrence-state event.
		/// </summary>
		private bool _bSaved;
			
		// Basic appointment data
		////////////////////////////////////////////////////
		// subject
		private string _subject;
		// body
		private string _body;
		// location
		private string _location;
		// Start DateTime
		private DateTime _start;
		/// <summary>
		/// Start captured when an edit transaction begins; reset at EndEdit and on every property
		/// change raised outside a transaction.
		/// </summary>
		internal DateTime originalEditStart;
		
		// Duration
		private TimeSpan _duration;

		/// <summary>
		/// All day event flag.
		/// </summary>
		private bool _allDayEvent;
		/// <summary>
		/// Importance of the appointment.
		/// </summary>
		private ImportanceEnum _importance;
		/// <summary>
		/// Sensitivity of the appointment.
		/// </summary>
		private SensitivityEnum _sensitivity;
		/// <summary>
		/// Private flag.
		/// </summary>
		private bool _private;
		/// <summary>
		/// Busy status.
		/// </summary>
		private Status _busyStatus;
		/// <summary>
		/// Pending key for the busy status, used only while _busyStatus is null; Guid.Empty means
		/// no Id key is pending.
		/// </summary>
		private Guid _busyStatusId;
		/// <summary>
		/// Pending collection index for the busy status; -1 means no index key, and the BusyStatus
		/// getter prefers this over the Id when both are set.
		/// </summary>
		private int _busyStatusIndex;
		/// <summary>
		/// Recurring state.
		/// </summary>
		private RecurrenceStateEnum _state;
		/// <summary>
		/// Recurrence Pattern.
		/// </summary>
		private RecurrencePattern _pattern;
		/// <summary>
		/// True if reminder is activated.
		/// </summary>
		private bool _reminderOverrideDefault;
		/// <summary>
		/// Reminder settings live on the appointment itself, so they survive while no Reminder
		/// object exists.
		/// </summary>
		private bool _reminderPlaySound;
		private string _reminderSoundFile;
		private TimeSpan _reminderTimeBeforeStart;
		/// <summary>
		/// A non-null reminder means the reminder is set, unless a removal is pending inside an
		/// edit transaction (see ReminderSet).
		/// </summary>
		private Reminder _reminder;
		/// <summary>
		/// label for appointment
		/// </summary>
		private Label _label;
		/// <summary>
		/// Pending label keys, resolved by the Label getter in the same way as the busy-status
		/// keys.
		/// </summary>
		private Guid _labelId;
		private int _labelIndex;
		/// <summary>
		/// CategoryList containing user categories.
		/// </summary>
		private CategoryList _appCategories;
		/// <summary>
		/// Pending category keys. The Categories getter loads them into a new list and then nulls
		/// both arrays.
		/// </summary>
		private Guid[] _categoryIdsArray;
		private int[] _categoryIndicesArray;
		/// <summary>
		/// Collection of resources for this appointment.
		/// </summary>
		private ResourceList _resources;
		/// <summary>
		/// Pending resource keys, consumed by the Resources getter the same way.
		/// </summary>
		private Guid[] _resourceIdsArray;
		private int[] _resourceIndicesArray;
		/// <summary>
		/// Collection of contacts for this appointment.
		/// </summary>
		private ContactList _appLinks;
		/// <summary>
		/// Pending contact keys, consumed by the Links getter the same way.
		/// </summary>
		private Guid[] _linkIdsArray;
		private int[] _linkIndicesArray;

		// is a member of the appointment collection
		internal bool isStored;
		/// <summary>
		/// Compared by date against _start to decide whether an occurrence or exception moved to
		/// another day; during a transaction it keeps the pre-edit value.
		/// </summary>
		internal DateTime originalStart; // previous start for recurring occurrences deffering and exceptions

		#endregion ** private variables

		#region ** ctors

		/// <summary>
		/// Initializes a new instance of the <see cref="Appointment"/> class.
		/// </summary>
		public Appointment() : this(DateTime.UtcNow.ToLocalTime(), TimeSpan.FromHours(1))
		{
			// The chained constructor has already set start, a one-hour duration and run init.
			// This second init resets only flags and text fields and copies _start into
			// originalStart again, leaving _start and _duration as they are.
			init();
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Appointment"/> class.
		/// </summary>
		/// <param name="start">Start date.</param>
		/// <param name="end">End date.</param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public Appointment(DateTime start, DateTime end)
		{
			// _start is set before init so that init copies it into originalStart.
			_start = start;
			init();
			// Assigning through End derives the duration as end minus start and throws
			// ArgumentException when end is earlier than start. Example: start 10:00 and end 12:30
			// give a duration of 2:30.
			End = end;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Appointment"/> class.
		/// </summary>
		/// <param name="start">Start date.</param>
		/// <param name="duration">Appointment duration.</param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public Appointment(DateTime start, TimeSpan duration)
		{
			_start = start;
			init();
			// The duration is written to the field directly, so no change notification is raised
			// and no Start/End check runs.
			_duration = duration;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Appointment"/> class.
		/// </summary>
		/// <param name="start">Start date.</param>
		/// <param name="end">End date.</param>
		/// <param name="subject">Appointment subject.</param>
		public Appointment(DateTime start, DateTime end, string subject) : this(start, end)
		{
			// The subject is normalized the same way as in the Subject setter, but no change
			// notification is raised.
			_subject = BasePersistableObject.ToSafeString(subject);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Appointment"/> class.
		/// </summary>
		/// <param name="start">Start date.</param>
		/// <param name="duration">Appointment duration.</param>
		/// <param name="subject">Appointment subject.</param>
		public Appointment(DateTime start, TimeSpan duration, string subject) : this(start, duration)
		{
			_subject = BasePersistableObject.ToSafeString(subject);
		}
		
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		private void init()
		{
			isStored = false;
			if (_parentColl != null)
				_busyStatus = _parentColl.Statuses[StatusTypeEnum.Free];
			_private = false;
			originalStart = _start;
			// -1 and Guid.Empty mark that no busy-status key is pending, so the BusyStatus getter
			// falls back to its default.
			_busyStatusIndex = -1;
			_busyStatusId = Guid.Empty;
			_labelIndex = -1;
			_state = RecurrenceStateEnum.NotRecurring;
			_pattern = null;
			_sensitivity = SensitivityEnum.Normal;
			// These reminder defaults must match the values WritePropsToXml leaves out and
			// ReadPropsFromXml assumes when an element is missing: 15 minutes, sound on, empty
			// sound file, no override.
			_reminderTimeBeforeStart = TimeSpan.FromMinutes(15);
			_reminderOverrideDefault = false;
			_reminderPlaySound = true;
			_reminderSoundFile = "";
			_reminder = null;
			_action = null;
			// actual private data holders
			_allDayEvent = false;
			_bAutoResolved = false;
			_parentRecurrence = null;
			_bSaved = false;

			// EditOriginal holder
			_needEnsureRecurrence = false;
			// Deferred reminder actions: set by setters while editing and applied and cleared by
			// EndEditRefreshReminder.
			_refreshReminder = false;
			_addReminder = false;
			_removeReminder = false;
			// Set when the recurrence state changes during a transaction, so EndEdit raises the
			// collection's recurrence-state event once.
			_changeRState = false;

			_importance = ImportanceEnum.Normal;

			// The text fields start non-null so the Equals comparisons in their setters and in
			// FromXml can be called on them.
			_subject = "";
			_body = "";
			_location = "";

			// Null custom data is left out of XML and of binary serialization.
			_customData = null;
		}

		#endregion ** ctors

		#region ** Appointment properties

		/// <summary>
		/// Gets AppointmentCollection that owns this appointment.
		/// </summary>
		public AppointmentCollection ParentCollection
		{
			get { return _parentColl; }
			internal set { _parentColl = value; }
		}

		/// <summary>
		/// Gets or sets appointment subject. By default value of this property is an empty string.
		/// </summary>
		[DefaultValue("")]
		public string Subject
		{
			get { return _subject; }
			set
			{
				// The value is normalized first, so the comparison and the stored value both use
				// the normalized form, and notification fires only on a real change.
				value = BasePersistableObject.ToSafeString(value);
				if (!_subject.Equals(value))
				{
					_subject = value;
					OnPropertyChanged("Subject");
				}
			}
		}

		/// <summary>
		/// Updates the subject without raising notification and returns whether it changed, so
		/// callers can apply several fields and signal once.
		/// </summary>
		internal bool SetSubjectIfChanged(string subject)
		{
			subject = BasePersistableObject.ToSafeString(subject);
			if (!_subject.Equals(subject))
			{
				_subject = subject;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Gets or sets appointment body (text description). By default value of this property is an empty string.
		/// </summary>
		/// <remarks>
		/// Body holds Plain (Unformatted) text by default. To support RTF body (formatted text)
		/// an application thats display body text should wrap it in a rich text box control and stream
		/// RTB content to this text using <see cref="RichTextBox.Save(System.IO.Stream)"/> method.
		/// </remarks>
		[DefaultValue("")]
		public string Body
		{
			get { return _body; }
			set
			{
				value = BasePersistableObject.ToSafeString(value);
				if (!_body.Equals(value))
				{
					_body = value;
					OnPropertyChanged("Body");
				}
			}
		}

		/// <summary>
		/// Body counterpart of SetSubjectIfChanged: normalizes, stores silently and reports whether
		/// it differed.
		/// </summary>
		internal bool SetBodyIfChanged(string body)
		{
			body = BasePersistableObject.ToSafeString(body);
			if (!_body.Equals(body))
			{
				_body = body;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets or sets appointment action.
		/// </summary>
		public Action Action
		{
			get { return _action;
			}
			set
			{
				// Assigning the same instance is a no-op. A new non-null action gets this
				// appointment as its parent, which EndEdit and OnPropertyChanged use to find it in
				// the collection's Actions list.
				if(_action==value) return;
				_action = value;
				if(_action!=null) _action.ParentAppointment = this;
				OnPropertyChanged("Action");
			}
		}
		///<summary>
		/// Gets AppointmentList with the list of conflicting appointments for this appointment.
		///</summary>
		public AppointmentList Conflicts
		{
			get
			{
				// Conflicts are computed by the owning collection on each read; this needs
				// ParentCollection to be set.
				return _parentColl.GetConflicts(this);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the appointment conflict was auto-resolved.
		/// </summary>
		[DefaultValue(false)]
		public bool AutoResolvedWinner
		{
			// Set only from XML, binary data or CopyFrom; there is no public setter.
			get { return _bAutoResolved; }
		}

		/// <summary>
		/// Gets or sets appointment start date. If the new value exceeds Duration of the
		/// appointment then Appointment.Change.End will point to the new start date.
		/// </summary>
		public DateTime Start
		{
			get { return _start; }
			set
			{
				if (_start == value) return;
				// IsOneDay is sampled before the change so its notification is raised only when
				// the value actually flips.
				bool prev = IsOneDay;

				// Outside a transaction the pre-move start is kept so OnPropertyChanged can detect
				// a day change. Inside one, originalStart keeps its pre-edit value for EndEdit.
				if (!IsEdit) originalStart = _start;
				_start = value;
				// A set reminder follows the start. Inside an edit it is only flagged for refresh.
				// Outside, a single appointment refreshes its reminder, while a stored recurring
				// master tells the collection's reminders that its reminder moved.
				if (ReminderSet)
				{
					if (IsEdit)
						_refreshReminder = true;
					else
					{
						if (!IsRecurring)
							_reminder.Refresh();
						else
						{
							if (this.isStored)
								this._parentColl.Reminders.OnReminderMoved(this, new ReminderEventArgs(this._reminder));
						}
					}
				}

				// Start goes through the override, which may revert _start if the move is
				// rejected. End is raised through the base only, since it changed as a consequence
				// and must not trigger the recurrence handling again.
				OnPropertyChanged("Start");
				base.OnPropertyChanged("End");

				// An all-day appointment stays all-day only while it still starts and ends at
				// midnight with a positive length; otherwise the flag is cleared, which raises its
				// own notification.
				if (AllDayEvent)
				{
					if (!IsWholeDayRange())
						AllDayEvent = false;
				}
				if (prev != IsOneDay)
					base.OnPropertyChanged("IsOneDay");
			}
		}
		
		/// <summary>
		/// Both fields are set together, so a silent load never looks like a move to the recurrence
		/// logic. When unchanged, originalStart is still synced to the value.
		/// </summary>
		internal bool SetStartIfChanged(DateTime start)
		{
			if (!_start.Equals(start))
			{
				originalStart = _start = start;
				return true;
			}
			else
				originalStart = start;
			
			return false;
		}

		/// <summary>
		/// Gets or sets date and time when the appointment ends. If the new value is less then Start of the
		/// appointment ArgumentException is thrown.
		/// </summary>
		public DateTime End
		{
			get
			{
				// End is not stored: it is always derived as Start + Duration, so changing Start
				// moves End as well.
				return _start + _duration;
			}
			set
			{
				// Setting End to its current value returns early. An earlier value than Start
				// throws, using the parent collection's culture for the localized message when a
				// collection exists.
				if (value == _start + _duration) return;
				if (value < _start)
				{
					if (ParentCollection == null)
						throw new ArgumentException(C1Localizer.GetString("Exceptions", "StartEndValidationFailed","The End value should be greater than Start value.", (CultureInfo)null));
					else
						throw new ArgumentException(C1Localizer.GetString("Exceptions", "StartEndValidationFailed", "The End value should be greater than Start value.", ParentCollection.CalendarInfo.CultureInfo));
				}
				// Example: Start 09:00 and End set to 17:30 give an eight-and-a-half-hour
				// duration; Start itself never changes here.
				_duration = value - _start;
				OnPropertyChanged("End");
				base.OnPropertyChanged("Duration");

				if (AllDayEvent)
				{
					if (!IsWholeDayRange())
						AllDayEvent = false;
				}
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether the appointment starts and ends within a single day.
		/// </summary>
		/// <remarks>More info <see cref="IsWholeDayRange"/></remarks>
		public bool IsOneDay
		{
			get
			{
				// A zero-length appointment counts as one day.
				if (Start == End) return true;
				DateTime eTime = this.End;
				// An end at exactly midnight belongs to the previous day. Example: 22:00 to
				// midnight the next day is one day, while 22:00 to 01:00 the next day is not.
				if (eTime.TimeOfDay == TimeSpan.FromMinutes(0))
					return Start.Date.Equals(End.Date.AddDays(-1));
				return Start.Date == End.Date;
			}
		}

		internal DateTime EndDate
		{
			get
			{
				// Returns the last calendar day covered. A positive-length appointment ending at
				// midnight yields the previous day; a zero-length one at midnight yields its own
				// day.
				DateTime val = this.End;
				if (_duration.Ticks > 0 && val.TimeOfDay == TimeSpan.FromMinutes(0))
					return val.AddDays(-1);
				else
					return val.Date;
			}
		}

		/// <summary>
		/// Gets or sets appointment duration.
		/// </summary>
		[DefaultValue(typeof(TimeSpan), "1:00:00")]
		public TimeSpan Duration
		{
			get { return _duration; }
			set
			{
				// Changing the duration moves End, so End is also notified, through the base only,
				// and the all-day flag is rechecked as in the Start and End setters.
				if (_duration != value)
				{
					_duration = value;
					OnPropertyChanged("Duration");
					base.OnPropertyChanged("End");

					if (AllDayEvent)
					{
						if (!IsWholeDayRange())
							AllDayEvent = false;
					}
				}
			}
		}
		
		/// <summary>
		/// Silent duration update that reports whether the value differed.
		/// </summary>
		internal bool SetDurationIfChanged(TimeSpan duration)
		{
			if (_duration != duration)
			{
				_duration = duration;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Recomputes the duration against the current _start without the Start/End check, so when
		/// both change the start must be applied first.
		/// </summary>
		internal bool SetEndIfChanged(DateTime end)
		{
			if (!End.Equals(end))
			{
				_duration = end.Subtract(_start);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets or sets appointment location.
		/// </summary>
		[DefaultValue("")]
		public string Location
		{
			get { return _location; }
			set
			{
				// Same normalize-then-compare pattern as Subject; string inequality is value-based
				// here as well.
				value = BasePersistableObject.ToSafeString(value);
				if (_location != value)
				{
					_location = value;
					OnPropertyChanged("Location");
				}
			}
		}
		
		internal bool SetLocationIfChanged(string location)
		{
			location = BasePersistableObject.ToSafeString(location);
			if (_location != location)
			{
				_location = location;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets or sets appointment importance.
		/// </summary>
		[DefaultValue(ImportanceEnum.Normal)]
		public ImportanceEnum Importance
		{
			get { return _importance; }
			set {
				if(_importance!=value)
				{
					_importance = value; OnPropertyChanged("Importance");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether appointment is all day event.
		/// </summary>
		[DefaultValue(false)]
		public bool AllDayEvent
		{
			get { return _allDayEvent; }
			set
			{
				// Turning the flag on snaps Start to midnight and extends End to the next
				// midnight. Turning it off changes only the flag.
				if (_allDayEvent != value)
				{
					_allDayEvent = value;

					bool bST = false, bET = false, bDS = false;
					if (value)
					{
						DateTime sDate = _start.Date;
						// The end is measured from the snapped midnight using the current
						// duration. Example: start 09:30 with 2 hours ends at 02:00, which is not
						// midnight, so it becomes the next midnight and the duration 24 hours. A
						// 30-hour duration gives 48 hours, and a zero duration gives 24.
						DateTime eDate = sDate + _duration;
						if (eDate.TimeOfDay.TotalMinutes != 0 || this.Duration.Ticks == 0)
							eDate = eDate.Date.AddHours(24);
						TimeSpan dur = eDate - sDate;

						// Each flag records whether Start, End or Duration actually moved, so only
						// those values are notified, before AllDayEvent itself.
						bST = sDate != _start;
						bET = eDate != _start + _duration;
						bDS = dur != _duration;
						if (bST)
						{
							// The pre-snap start is kept as originalStart so the recurrence logic
							// can see the move.
							originalStart = _start;
							_start = sDate;
						}
						if (bDS)
						{
							_duration = dur;
						}
					}
					if (bET)
						OnPropertyChanged("End");
					if (bDS)
						OnPropertyChanged("Duration");
					if (bST)
						OnPropertyChanged("Start");

					OnPropertyChanged("AllDayEvent");
				}
			}
		}
		/// <summary>
		/// Gets Reminder class instance that defines behavior of the reminder.
		/// </summary>
		public Reminder Reminder
		{
			get { return _reminder; }
		}
		/// <summary>
		/// Creates a reminder without touching the collection. Only inside an edit is it flagged so
		/// EndEdit registers it; outside an edit, registration is left to the caller.
		/// </summary>
		internal void CreateReminder()
		{
			_reminder = new Reminder(this);
			if (IsEdit)
				_addReminder = true;
		}

		/// <summary>
		/// Gets or sets a value indicating whether reminder is set or not. This property is enabled for one time
		/// and reccuring appointments as well as for exceptions and occurrences of the recurring appontments.
		/// </summary>
		[DefaultValue(false)]
		public bool ReminderSet
		{
			get
			{
				// A removal pending inside an edit makes the reminder read as unset even though
				// the object still exists until EndEdit.
				if (_removeReminder)
					return false;
				else
					return _reminder != null;
			}
			set
			{
				if (ReminderSet == value) return;
				// Outside an edit and when stored, a single appointment's reminder is added to the
				// collection's reminder list, while a recurring master only raises the
				// reminder-added notification.
				if (value)
				{
					_reminder = new Reminder(this);
					if (IsEdit)
					{
						_removeReminder = false;
						_refreshReminder = true;
						_addReminder = true;
					}
					else if (isStored)
					{
						if (!IsRecurring)
							_parentColl.Reminders.Add(_reminder);
						else					
							_parentColl.Reminders.OnReminderAdded(this, new ReminderEventArgs(_reminder));
					}
				}
				else
				{
					// Removal: inside an edit it is only flagged. When stored, it is removed from
					// the list or reported for a master. For an occurrence or exception of a
					// stored master, it is removed from the list directly. Otherwise the object is
					// just dropped.
					if (IsEdit)
					{
						_addReminder = false;
						_refreshReminder = true;
						_removeReminder = true;
					}
					else if (isStored)
					{
						if (!IsRecurring)
						{
							_parentColl.Reminders.Remove(_reminder); _reminder = null;
						}
						else
						{
							_parentColl.Reminders.OnReminderDeleted(this, new ReminderEventArgs(_reminder));
							_reminder = null;
						}
					}
					else if (ParentRecurrence != null && ParentRecurrence.isStored)
					{
						_parentColl.Reminders.Remove(_reminder); _reminder = null;
					}
					else
						_reminder = null;
				}
				// ReminderSet goes through the override; Reminder is raised through the base as a
				// dependent value.
				OnPropertyChanged("ReminderSet");
				base.OnPropertyChanged("Reminder");
			}
		}
		/// <summary>
		/// Gets or sets reminder time as a time interval before the appointment start.
		/// </summary>
		[DefaultValue(typeof(TimeSpan), "0:15:00")]
		public TimeSpan ReminderTimeBeforeStart
		{
			get { return _reminderTimeBeforeStart; }
			set
			{
				// The offset is stored even while no reminder is set; an existing reminder is
				// refreshed or reported as moved on the same rules as a Start change.
				if (_reminderTimeBeforeStart == value) return;
				_reminderTimeBeforeStart = value;
				if (ReminderSet)
				{
					if (IsEdit)
						_refreshReminder = true;
					else
					{
						if (!IsRecurring)
							_reminder.Refresh();
						else if (isStored)
						{
							_parentColl.Reminders.OnReminderMoved(this, new ReminderEventArgs(_reminder));
						}
					}
				}
				OnPropertyChanged("ReminderTimeBeforeStart");
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether this appointment has its own reminder settings.
		/// </summary>
		[DefaultValue(false)]
		public bool ReminderOverrideDefault
		{
			get { return _reminderOverrideDefault; }
			set
			{
				if (_reminderOverrideDefault != value)
				{
					_reminderOverrideDefault = value;
					OnPropertyChanged("ReminderOverrideDefault");
				}
			}
		}
		/// <summary>
		/// Gets or sets value indicating whether reminder sound should be played.
		/// </summary>
		[DefaultValue(true)]
		public bool ReminderPlaySound
		{
			get { return _reminderPlaySound; }
			set
			{
				if (_reminderPlaySound != value)
				{
					_reminderPlaySound = value;
					OnPropertyChanged("ReminderPlaySound");
				}
			}
		}
		/// <summary>
		/// Gets or sets sound file that be played when reminder is ocurred.
		/// </summary>
		[DefaultValue("")]
		public string ReminderSoundFile
		{
			get { return _reminderSoundFile; }
			set
			{
				value = BasePersistableObject.ToSafeString(value);
				if (!_reminderSoundFile.Equals(value))
				{
					_reminderSoundFile = value;
					OnPropertyChanged("ReminderSoundFile");
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the appointment is a parent (or master) appointment in a recurring series.
		/// </summary>
		public bool IsRecurring
		{
			// Only the master of a series counts as recurring; occurrences and exceptions return
			// false.
			get { return _state == RecurrenceStateEnum.Master; }
		}

		/// <summary>
		/// Gets a recurring master appointment that owns this appointment (for occurrences and exceptions).
		/// </summary>
		public Appointment ParentRecurrence
		{
			get { return _parentRecurrence; }
			internal set { _parentRecurrence = value; }
		}

		/// <summary>
		/// Gets a recurring state of this appointment (recurring master, exception, occurrence, removed).
		/// </summary>
		public RecurrenceStateEnum RecurrenceState
		{
			get { return _state; }
			// Sets the state without any notification or pattern hookup; callers raise
			// "RecurrenceState" themselves when needed.
			internal set
			{
				_state = value;
			}
		}
		/// <summary>
		/// Gets or sets a value, that signifies user extensions for appointments.
		/// </summary>
		/// <value>Type of this property is object.</value>
		[DefaultValue(null)]
		public object Tag
		{
			get { return _view; }
			set
			{
				// Reference comparison: assigning an equal but distinct object still raises a
				// change.
				if (_view != value)
				{
					_view = value;
					OnPropertyChanged("Tag");
				}
			}
		}
		
		/// <summary>
		/// Gets or sets user property. The value of this property is an XML string whith custom user data marked as CDATA.
		/// </summary>
		/// <value>Type of this property is string.</value>
		[DefaultValue(null)]
		public string CustomData
		{
			get { return _customData; }
			set
			{
				if (_customData != value)
				{
					_customData = value;
					OnPropertyChanged("CustomData");
				}
			}
		}

		/// <summary>
		/// Gets or sets the Label of this appointment.
		///  When the label is removed from the corresponding <see cref="LabelCollection"/>
		///  property returns label with Identifier <see cref="LabelCollection.NoneLabelId"/>.
		/// </summary>
		public Label Label
		{
			get
			{
				// Resolution order: the pending index first, which also clears the Id; then the
				// pending Id if the collection holds it; otherwise the collection's none label if
				// present. If an Id is not found, _label stays null and a later read tries again.
				if (_label == null && _parentColl != null)
				{
					// fix label
					if (_labelIndex != -1)
					{
						_label = _parentColl.Labels.GetFromCollectionByIndex(_labelIndex);
						_labelId = Guid.Empty;
					}
					else if (!_labelId.Equals(Guid.Empty))
					{
						if (_parentColl.Labels.Contains(_labelId))
							_label = _parentColl.Labels[_labelId];
					}
					else if (_parentColl.Labels.Contains(LabelCollection.NoneLabelId))
						_label = _parentColl.Labels[LabelCollection.NoneLabelId];
				}
				return _label;
			}
			set
			{
				if (_label != value)
				{
					// Clearing the keys prevents the getter from replacing an explicitly assigned
					// label, including null.
					_labelId = Guid.Empty;
					_labelIndex = -1;
					_label = value;
					OnPropertyChanged("Label");
				}
			}
		}
		/// <summary>
		/// List of resources attributed to this appointment.
		/// </summary>
		public ResourceList Resources
		{
			get {
				// The list is built lazily against the parent collection's resources. Pending keys
				// are loaded once and then discarded, so later reads return the same list
				// instance.
				if (_resources == null && _parentColl != null)
				{
					_resources = new ResourceList(_parentColl.Resources);
					if (_resourceIdsArray != null)
					{
						_resources.Clear();
						_resources.LoadByKeys(_resourceIdsArray, _resourceIndicesArray);
						_resourceIndicesArray = null; _resourceIdsArray = null;
					}
				}
				return _resources;
			}
			internal set
			{
				// The comparison goes through the getter, which may trigger the lazy load. When
				// the value differs, the pending keys are dropped so they cannot overwrite the new
				// list.
				if ((Resources == null && value != null) || (Resources != null && !Resources.Equals(value)))
				{
					_resourceIndicesArray = null; _resourceIdsArray = null;
					_resources = value;
					OnPropertyChanged("Resources");
				}
			}
		}

		/// <summary>
		/// List of links (contacts) attributed to this appointment.
		/// </summary>
		public ContactList Links
		{
			get {
				// Same lazy build-and-load as Resources, against the parent collection's contacts.
				if (_appLinks == null && _parentColl != null)
				{
					_appLinks = new ContactList(_parentColl.Contacts);
					if (_linkIdsArray != null)
					{
						_appLinks.Clear();
						_appLinks.LoadByKeys(_linkIdsArray, _linkIndicesArray);
						_linkIndicesArray = null; _linkIdsArray = null;
					}
				}
				return _appLinks;
			}
			internal set
			{
				if ((Links == null && value != null) || (Links != null && !Links.Equals(value)))
				{
					_linkIndicesArray = null; _linkIdsArray = null;
					_appLinks = value;
				    OnPropertyChanged("Links");
				}
			}
		}
		/// <summary>
		/// Busy status for the appointment.
		/// </summary>
		[DefaultValue(typeof(Status), "Free")]
		public Status BusyStatus
		{
			get {
				// Resolution order: index first, then Id. An unknown Id, or no key at all, falls
				// back to the collection's Busy status. Without a parent collection the stored
				// reference is returned unchanged.
				if (_busyStatus == null && _parentColl != null)
				{
					// fix statuses
					if (_busyStatusIndex != -1)
					{
						_busyStatus = _parentColl.Statuses.GetFromCollectionByIndex(_busyStatusIndex);
						_busyStatusId = Guid.Empty;
					}
					else if (!_busyStatusId.Equals(Guid.Empty))
					{
						if (_parentColl.Statuses.Contains(_busyStatusId))
							_busyStatus = _parentColl.Statuses[_busyStatusId];
						else
							_busyStatus = _parentColl.Statuses[StatusTypeEnum.Busy];
					}
					else
						_busyStatus = _parentColl.Statuses[StatusTypeEnum.Busy];
				}
				return _busyStatus;
			}
			set
			{
				if (_busyStatus != value)
				{
					// Keys are cleared so the getter does not re-resolve over an explicitly
					// assigned status.
					_busyStatusId = Guid.Empty;
					_busyStatusIndex = -1;
					_busyStatus = value;
					OnPropertyChanged("BusyStatus");
				}
			}
		}
		/// <summary>
		/// CategoryList attributed to this appointment.
		/// </summary>
		public CategoryList Categories
		{
			get {
				// Same lazy build-and-load as Resources, against the parent collection's
				// categories.
				if (_appCategories == null && _parentColl != null)
				{
					_appCategories = new CategoryList(_parentColl.Categories);
					if (_categoryIdsArray != null)
					{
						_appCategories.Clear();
						_appCategories.LoadByKeys(_categoryIdsArray, _categoryIndicesArray);
						_categoryIndicesArray = null; _categoryIdsArray = null;
					}
				}
				return _appCategories;
			}
			internal set
			{
				if ((Categories == null && value != null) || (Categories != null && !Categories.Equals(value)))
				{
					_categoryIndicesArray = null; _categoryIdsArray = null;
					_appCategories = value;
					OnPropertyChanged("Categories");
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether appointment was saved.
		/// </summary>
		public bool Saved
		{
			get { return _bSaved; }
		}
		/// <summary>
		/// Gets or sets appointment sensitivity.
		/// </summary>
		[DefaultValue(SensitivityEnum.Normal)]
		public SensitivityEnum Sensitivity
		{
			get { return _sensitivity; }
			set {
				if(_sensitivity!=value)
				{
					_sensitivity = value;
					OnPropertyChanged("Sensitivity");
				}
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether appointment is private.
		/// </summary>
		[DefaultValue(false)]
		public bool Private
		{
			get { return _private; }
			set {
				if (_private != value)
				{
					_private = value;
					OnPropertyChanged("Private");
				}
			}
		}

		///<summary>
		/// Puts appointment in Edit (transaction) mode.
		/// </summary>
		public override void BeginEdit()
		{
			// Nested BeginEdit calls are ignored, so the first call's start snapshot and
			// transaction stay in force.
			if (IsEdit) return;
			originalEditStart = _start;
			base.BeginEdit();
		}
		
		///<summary>
		/// Exits appointment's Edit (transaction) mode.
		///</summary>
		protected override void EndEdit(bool canRaiseChangeNotification)
		{
			// Outside a transaction a stray pending-recurrence flag is cleared and nothing else
			// happens.
			if (!IsEdit)
			{
				_needEnsureRecurrence = false;
				return;
			}
			originalEditStart = _start;

			// Reminders are applied first so the reminder list is current before recurrence and
			// change events fire.
			EndEditRefreshReminder(canRaiseChangeNotification);

			// The recurrence-state event deferred during the edit is raised once, and only for a
			// stored appointment when notifications are allowed.
			if (_changeRState)
			{
				_changeRState = false;
				if (canRaiseChangeNotification && isStored)
					_parentColl.OnAppointmentRecurrenceStateChanged(this, new AppointmentEventArgs(this));
			}

			// _needEnsureRecurrence is set by any property change during the edit; without it the
			// transaction simply closes.
			if (_needEnsureRecurrence)
			{
				// A rejected move has already restored the start, closed the edit and raised
				// events inside EndEditRecurrenceEnsure, so returning here avoids doing that
				// twice.
				if (!EndEditRecurrenceEnsure(canRaiseChangeNotification)) 
					return;
				
				// recurred appointment
				if (_state == RecurrenceStateEnum.Occurrence)
				{
					// The first committed change to an occurrence turns it into an exception
					// registered in the pattern's Exceptions list.
					RecurrencePattern p = GetRecurrencePattern();
					if (p != null && !p.Exceptions.Contains(this))
					{
						// first edit
						_state = RecurrenceStateEnum.Exception;
						p.Exceptions.Add(this);
						OnPropertyChanged("RecurrenceState");
					}
				}
				
				_needEnsureRecurrence = false;

				// The base transaction is closed without its notification; the collection-level
				// change event below replaces it.
				base.EndEdit(false);
				if (isStored || (_parentRecurrence != null && _parentRecurrence.isStored))
				{
					// The collection keeps at most one action per appointment here: the first
					// action owned by this appointment is removed, with break ending the
					// enumeration right after the removal, and the current action, if any, is
					// added.
					foreach (Action act in _parentColl.Actions)
					{
						if (act.ParentAppointment == this)
						{
							_parentColl.Actions.Remove(act); break;
						}
					}
					if (_action != null)
						_parentColl.Actions.Add(_action);

					if (canRaiseChangeNotification)
						_parentColl.OnAppointmentChanged(this, new AppointmentEventArgs(this));
				}
			}
			else
				base.EndEdit(false);
		}

		/// <summary>
		/// Handles an occurrence or exception whose start moved to another day. It returns false
		/// when the move is rejected and undone, and true otherwise, including when nothing
		/// applies.
		/// </summary>
		private bool EndEditRecurrenceEnsure(bool canRaiseChangeNotification)
		{
			if (_parentColl != null)
			{
				if (RecurrenceState == RecurrenceStateEnum.Occurrence || RecurrenceState == RecurrenceStateEnum.Exception)
				{
					if (_start.Date != originalStart.Date)
					{
						RecurrencePattern p = GetRecurrencePattern();
						//get appointment at _start
						bool outOfRange = (p.Occurrences <= 0 && !p.NoEndDate && _start.Date > p.PatternEndDate);
						Appointment existing = p.GetOccurrenceAppointment(_start.Date, _parentColl.CalendarInfo);
						// Also rejected when another occurrence or exception that is not marked
						// Removed already sits on the target day. Example: in a daily series,
						// moving day 3 onto day 5 reverts to day 3.
						if (outOfRange || (existing != null && existing != this && existing.RecurrenceState != RecurrenceStateEnum.Removed))
						{
							_start = originalStart;
							OnPropertyChanged("RecurrenceState");
							_needEnsureRecurrence = false;
							base.EndEdit(false);
							if (canRaiseChangeNotification)
							{
								if (isStored || (_parentRecurrence != null && _parentRecurrence.isStored))
									_parentColl.OnAppointmentChanged(this, new AppointmentEventArgs(this));
							}
							return false;
						}
						else
						{//undelete if existed
							// Moving onto a day whose occurrence was deleted brings that day back:
							// its Removed entry is dropped and the adjusted occurrence count is
							// decremented when positive.
							foreach (Appointment app in p.RemovedOccurrences)
							{
								if (app.Start.Date == _start.Date)
								{
									p.RemovedOccurrences.Remove(app);
									if (p.adjustedOccurrenceCount > 0) p.adjustedOccurrenceCount--;
									break;
								}
							}
						}
						// If the vacated day is a regular pattern day, a Removed placeholder clone
						// is left there so the series does not regenerate an occurrence on it. A
						// count-limited series gets one extra occurrence to keep its total.
						if (p.MatchesDate(originalStart, _parentColl.CalendarInfo))
						{
							if (p.Occurrences > 0) p.adjustedOccurrenceCount++;
							// The clone is shallow and shares linked objects with this
							// appointment. Its transaction flags and pattern are cleared so it
							// never performs deferred work of its own.
							Appointment occ = (Appointment)MemberwiseClone();
							occ._needEnsureRecurrence = false;
							occ.isStored = false;
							occ._refreshReminder = false;
							occ._pattern = null;
							occ._addReminder = false;
							occ._removeReminder = false;
							occ.Start = originalStart;
							occ.RecurrenceState = RecurrenceStateEnum.Removed;
							p.RemovedOccurrences.Add(occ);
						}
						// The new day becomes the baseline for the next move check.
						originalStart = _start;
					}
				}
			}
			return true;
		}
		private void EndEditRefreshReminder(bool canRaiseChangeNotification)
		{
			if (_parentColl != null)
			{
				// Only one of add, remove or refresh runs, in that priority. Adding registers the
				// reminder only when this appointment or its master is stored; for a master it
				// raises the added event instead, and only when notifications are allowed.
				if (_addReminder && _reminder != null && (isStored || (_parentRecurrence != null && _parentRecurrence.isStored)))
				{
					if (!IsRecurring)
						_parentColl.Reminders.Add(_reminder);
					else if (canRaiseChangeNotification)
						_parentColl.Reminders.OnReminderAdded(this, new ReminderEventArgs(_reminder));
				}
				else if (_removeReminder)
				{
					// The reminder object is dropped even when nothing was registered in the
					// collection.
					if (isStored || (_parentRecurrence != null && _parentRecurrence.isStored))
					{
						if (!IsRecurring)
							_parentColl.Reminders.Remove(_reminder);
						else if (canRaiseChangeNotification)
							_parentColl.Reminders.OnReminderDeleted(this, new ReminderEventArgs(_reminder));
					}
					_reminder = null;
				}
				else if (_refreshReminder && _reminder != null)
				{
					if (!IsRecurring)
						_reminder.Refresh();
					else if (canRaiseChangeNotification)
					{
						if (isStored || (_parentRecurrence != null && _parentRecurrence.isStored))
							_parentColl.Reminders.OnReminderMoved(this, new ReminderEventArgs(_reminder));
					}
				}
			}
			// All three flags are cleared in every case, including when there is no parent
			// collection.
			_addReminder = _refreshReminder = _removeReminder = false;
		}
		///<summary>
		/// Resets recurrence properties of the appointment (exits from recurrence mode).
		///</summary>
		public void ClearRecurrencePattern()
		{
			// Only a master with a pattern is affected. The pattern's events are unhooked before
			// the pattern is dropped, so its later changes no longer reach this appointment.
			if (_pattern != null && _state == RecurrenceStateEnum.Master)
			{
				HookupPattern(false);
				_pattern = null;
				_state = RecurrenceStateEnum.NotRecurring;
				OnPropertyChanged("RecurrenceState");
				// Inside an edit the collection event is deferred to EndEdit; otherwise it is
				// raised now through RaiseEvents.
				if (IsEdit)
					_changeRState = true;
				else
					RaiseEvents();
			}
		}
		///<summary>
		/// Gets a RecurrencePattern that defines the appintment series.
		///</summary>
		public RecurrencePattern GetRecurrencePattern()
		{
			// Calling this on a non-recurring appointment has a side effect: it turns the
			// appointment into a master with a new pattern and raises the state change.
			if (_pattern == null && _state == RecurrenceStateEnum.NotRecurring) // maden to master if no master was previously created
			{
				_pattern = new RecurrencePattern(this);
				_state = RecurrenceStateEnum.Master;
				HookupPattern(true);
				OnPropertyChanged("RecurrenceState");
				if (IsEdit)
					_changeRState = true;
				else
					RaiseEvents();
			}
			else if (_pattern != null && _pattern.Owner.ParentCollection == null)
			{
			    // for deserialized recurring appointments CalendarInfo for RecurrencePattern is not set.
			    _pattern.Owner._parentColl = _parentColl;
			}
			else if (_pattern == null && ParentRecurrence != null)
				return ParentRecurrence.GetRecurrencePattern();
			
			return _pattern;
		}
		///<summary>
		/// Creates copy of this appointment.
		///</summary>
		public Appointment Copy()
		{
			// The copy is shallow, so linked lists, the reminder object and the action are shared
			// with this appointment; only a master's pattern is cloned, rebound to the copy and
			// hooked up.
			Appointment app = (Appointment)MemberwiseClone();
			app.isStored = false;
			app._needEnsureRecurrence = false;
			app._refreshReminder = false;
			app._addReminder = false;
			app._removeReminder = false;
			if (IsRecurring)
			{
				app._pattern = _pattern.Clone();
				app._pattern.Owner = app;
				app.HookupPattern(true);
			}
			else
				app._pattern = null;
			// The member-wise copy may have inherited an open transaction; closing it without
			// notification leaves the copy idle.
			app.EndEdit(false);
			return app;
		}
		
		internal Appointment CloneDetached()
		{
			// Closes any inherited transaction first, then clears flags and the pattern; the
			// parent collection and master references remain shared.
			Appointment res = (Appointment)MemberwiseClone();
			res.EndEdit(false);
			res._needEnsureRecurrence = false;
			res.isStored = false;
			res._pattern = null;
			res._refreshReminder = false;
			res._addReminder = false;
			res._removeReminder = false;
			return res;
		}

		///<summary>
		/// Copies all properties from other appointment.
		///</summary>
		/// <param name="app">Source appointment.</param>
		/// <param name="includeKeys">Flag indicating whether Index and Id properties are copied from the source.</param>
		public void CopyFrom(Appointment app, bool includeKeys)
		{
			// Without an open transaction an internal one is started, so the setters below only
			// flag changes and the final EndEdit(true) applies reminders and recurrence and raises
			// a single change.
			bool startEdit = !IsEdit;
			if (startEdit)
			{
				originalEditStart = _start;
				BeginEditInternal();
			}
			if (includeKeys)
			{
				// Id and Index are copied only on request, so by default the target keeps its
				// identity.
				base.Id = app.Id;
				base.Index = app.Index;
			}
			Subject = app.Subject;
			Body = app.Body;
			Location = app.Location;
			// Start is copied before Duration, and both before AllDayEvent, so all-day snapping
			// works on the copied span.
			Start = app.Start;
			Duration = app.Duration;
			AllDayEvent = app.AllDayEvent;
			Importance = app.Importance;
			Sensitivity = app.Sensitivity;
			Tag = app.Tag;
			// Action and auto-resolved state are copied directly into fields, so neither raises
			// notification.
			_action = app.Action;
			_bAutoResolved = app.AutoResolvedWinner;
			BusyStatus = app.BusyStatus;
			Label = app.Label;
			// When the states differ, a master's own pattern is unhooked and dropped before the
			// new state is taken.
			if (RecurrenceState != app.RecurrenceState)
			{
				_changeRState = true;
				if (RecurrenceState == RecurrenceStateEnum.Master)
				{
					HookupPattern(false);
					_pattern = null;
				}
				RecurrenceState = app.RecurrenceState;
			}
			if(RecurrenceState==RecurrenceStateEnum.Master)
			{
				if(_pattern!=null)
					HookupPattern(false);
				// A master gets its own clone of the source pattern, rebound and hooked to this
				// appointment.
				_pattern = app.GetRecurrencePattern().Clone();
				_changeRState = true;
				_pattern.Owner = this;
				HookupPattern(true);
			}
			else if(RecurrenceState!=RecurrenceStateEnum.NotRecurring)
			{
				// Occurrences and exceptions are attached to the source's master.
				_parentRecurrence = app.ParentRecurrence;
			}
			ReminderOverrideDefault = app.ReminderOverrideDefault;
			ReminderPlaySound = app.ReminderPlaySound;
			ReminderSoundFile = app.ReminderSoundFile;
			ReminderTimeBeforeStart = app.ReminderTimeBeforeStart;
			// ReminderSet comes after the other reminder settings, so any reminder created or
			// refreshed uses them.
			ReminderSet = app.ReminderSet;
			// When the lists differ, the source's list instances themselves are stored, so both
			// appointments then refer to the same lists.
			Categories = app.Categories;
			Resources = app.Resources;
			Links = app.Links;
			Private = app.Private;
			CustomData = app.CustomData;
			if (startEdit)
				EndEdit(true);
		}
		
		/// <summary>
		/// Unlike CopyFrom, an existing pattern object is reused and filled by CopyFrom, so
		/// references held to it stay valid.
		/// </summary>
		internal void CopyRecurrenceFrom(Appointment app)
		{
			bool startEdit = !IsEdit;
			if (startEdit)
			{
				originalEditStart = _start;
				BeginEditInternal();
			}
			if (RecurrenceState != app.RecurrenceState)
			{
				if (RecurrenceState == RecurrenceStateEnum.Master)
				{
					HookupPattern(false);
					_pattern = null;
				}
				_changeRState = true;
				RecurrenceState = app.RecurrenceState;
			}
			if (RecurrenceState == RecurrenceStateEnum.Master)
			{
				if (_pattern != null)
					HookupPattern(false);
				if (_pattern == null)
					_pattern = new RecurrencePattern(this);
				// The pattern is hooked before being filled, so the copy's property changes reach
				// PatternOnPropertyChanged and mark this appointment as changed for EndEdit.
				HookupPattern(true);
				_pattern.CopyFrom(app._pattern);
				_pattern.Owner = this;
				_changeRState = true;
			}
			else
			{
				if (RecurrenceState != RecurrenceStateEnum.NotRecurring)
				{
					_pattern = null;
					_parentRecurrence = app.ParentRecurrence;
					OnPropertyChanged("ParentRecurrence");
				}
			}
			if (_changeRState)
				OnPropertyChanged("RecurrenceState");
			if (startEdit)
				EndEdit(true);
		}
		///<summary>
		/// Deletes the appointment from the appointment collection that owns it.
		///</summary>
		public void Delete()
		{
			// An exception moves from the pattern's Exceptions to its RemovedOccurrences and an
			// occurrence is added to RemovedOccurrences; both raise the collection's removed event
			// and need a master and a parent collection. Other states are removed from the
			// collection only when stored.
			switch (RecurrenceState)
			{
				case RecurrenceStateEnum.Exception:
					ParentRecurrence.GetRecurrencePattern().Exceptions.Remove(this);
					ParentRecurrence.GetRecurrencePattern().RemovedOccurrences.Add(this);
					ParentCollection.OnAppointmentRemoved(this, new AppointmentEventArgs(this));
					break;
				case RecurrenceStateEnum.Occurrence:
					ParentRecurrence.GetRecurrencePattern().RemovedOccurrences.Add(this);
					ParentCollection.OnAppointmentRemoved(this, new AppointmentEventArgs(this));
					break;
				default:
					if (isStored)
						_parentColl.Remove(this);
					break;
			}
		}
		/// <summary>
		/// Gets the difference between Start and Now time moments.
		/// </summary>
		/// <returns>the difference between the Start and Now, measured in ticks.</returns>
		public TimeSpan GetTimeTillEvent()
		{
			// Positive after the start and negative before it. Example: start 10:00 and now 09:45
			// give minus 15 minutes.
			return DateTime.Now - Start;
		}
		///<summary>
		/// Save appointment to file as vCalendar, vCard or iCalendar file.
		///</summary>
		public void SaveAs(string path, FileFormatEnum fileFormat)
		{
			// A single-item list is exported through the parent collection's storage, so the
			// appointment needs a parent collection.
			List<Appointment> apps = new List<Appointment>();
			apps.Add(this);
			ParentCollection.ParentStorage.ScheduleStorage.Export(path, apps, fileFormat);
		}

		/// <summary>
		/// Gets an appointment from XML.
		/// </summary>
		/// <param name="node">XML node to read from.</param>
		/// <returns>True if appointment is updated, otherwise false.</returns>
		public override bool FromXml(XmlNode node)
		{
			// The node is re-parsed from its markup, so the reader sits before the Appointment
			// element that the overload below expects to read first.
			using (TextReader tr = new StringReader(node.OuterXml))
			{
				using (XmlReader reader = XmlReader.Create(tr, ScheduleXmlHelper.ReaderSettings))
				{
					return FromXml(reader);
				}
			}
		}

		/// <summary>
		/// Gets an appointment properties from XML.
		/// </summary>
		/// <param name="reader">XmlReader to read from.</param>
		/// <returns>True if appointment is updated, otherwise false.</returns>
		public override bool FromXml(XmlReader reader)
		{
			bool bChanged = false;
			// An internal transaction groups all field changes, so EndEdit raises at most one
			// change for the whole read.
			bool bStartEdit = !IsEdit;
			if (bStartEdit)
			{
				originalEditStart = _start;
				BeginEditInternal();
			}
			
			try
			{
				// The Id and Index attributes are applied unconditionally and do not count as
				// changes. Without a start element carrying attributes nothing is read, and the
				// finally block still closes the transaction.
				if (reader.Read() && reader.IsStartElement() && reader.HasAttributes)
				{
					base.SetId(new Guid(reader.GetAttribute("Id")));
					base.SetIndex(int.Parse(reader.GetAttribute("Index"), CultureInfo.InvariantCulture));
				}
				else
					return false;

				// Missing text elements count as empty, which matches ToXml leaving empty values
				// out, so an absent element clears the existing text.
				string body = "";
				string location = "";
				string subject = "";
				// Child elements may come in any order; the loop stops at the first node that is
				// not an element.
				while (reader.Read() && reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.Name)
					{
						case "Body":
							body = ScheduleXmlHelper.ReadContent(reader);
							break;

						case "Start":
							DateTime start = CalendarInfo.GetCurrent(ScheduleXmlHelper.ReadContent(reader));
							if (start != _start)
							{
								// originalStart moves with the start, so a load is never treated
								// as an occurrence move.
								originalStart = _start = start;
								bChanged = true;
							}
							break;
						case "Duration":
							// Duration is stored as a tick count. Example: 54000000000 ticks is 90
							// minutes.
							TimeSpan dur = TimeSpan.FromTicks(long.Parse(ScheduleXmlHelper.ReadContent(reader), CultureInfo.InvariantCulture));
							if (dur != _duration)
							{
								_duration = dur;
								bChanged = true;
							}
							break;
						case "Location":
							location = ScheduleXmlHelper.ReadContent(reader);
							break;

						case "Subject":
							subject = ScheduleXmlHelper.ReadContent(reader);
							break;

						case "AppointmentProps":
							// Nested properties are read from their own subtree, and their change
							// result is combined with the fields read here.
							using (XmlReader subtree = reader.ReadSubtree())
								bChanged = (ReadPropsFromXml(subtree) || bChanged);
							break;
					}
				}
				if (!body.Equals(_body))
				{
					_body = body;
					bChanged = true;
				}
				if (!location.Equals(_location))
				{
					_location = location;
					bChanged = true;
				}
				if (!subject.Equals(_subject))
				{
					_subject = subject;
					bChanged = true;
				}
			}
			finally
			{
				if (bChanged)
				{
					// A detected change marks the appointment so that EndEdit runs recurrence
					// reconciliation and raises the change event. If the caller already holds a
					// transaction, only the flag is set and the caller's EndEdit does the rest.
					_needEnsureRecurrence = true;
				}
				if (bStartEdit)
					EndEdit();
			}
			return bChanged;
		}
        /// <summary>
        /// Writes current appointment to xml writer.
        /// </summary>
        /// <param name="writer">XmlWriter to write to.</param>
        public override void ToXml(XmlWriter writer)
		{
			writer.WriteStartElement("Appointment");
			// The Id attribute uses Guid's default string form, which FromXml parses back with new
			// Guid.
			writer.WriteAttributeString("Id", "" + Id);
			writer.WriteAttributeString("Index", Index.ToString(CultureInfo.InvariantCulture));
			if (!String.IsNullOrEmpty(Body))
				writer.WriteElementString("Body", Body);

			if (!String.IsNullOrEmpty(Location))
				writer.WriteElementString("Location", Location);

			if (!String.IsNullOrEmpty(Subject))
				writer.WriteElementString("Subject", Subject);

			// Calendar settings come from the own collection or, for occurrences and exceptions,
			// from the master's collection.
			CalendarInfo ci = null;
			if (_parentColl != null)
				ci = _parentColl.CalendarInfo;
			else if (this.ParentRecurrence != null && ParentRecurrence._parentColl != null)
				ci = ParentRecurrence._parentColl.CalendarInfo;

			// With a UTC calendar the start is written as UTC in the "r" pattern; otherwise it
			// uses invariant-culture formatting, and FromXml reads both through
			// CalendarInfo.GetCurrent.
			if (ci != null && ci.DateTimeKind == DateTimeKind.Utc)
				writer.WriteElementString("Start", ci.ConvertToUtcTime(_start).ToString("r", CultureInfo.InvariantCulture));			
			else
				writer.WriteElementString("Start", _start.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("Duration", _duration.Ticks.ToString((CultureInfo.InvariantCulture)));
			WritePropsToXml(writer);
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Node-based entry that re-parses the node's markup for ReadPropsFromXml.
		/// </summary>
		internal bool ReadPropsFromNode(XmlNode node)
		{
			using (TextReader tr = new StringReader(node.OuterXml))
			{
				using (XmlReader reader = XmlReader.Create(tr, ScheduleXmlHelper.ReaderSettings))
				{
					return ReadPropsFromXml(reader);
				}
			}
		}
		
		internal bool ReadPropsFromXml(XmlReader reader)
		{
			bool bChanged = false;
			// Skips the AppointmentProps start element so the loop sees its children.
			reader.Read(); // startelem
			bool bAD = false;
			bool auto = false, prv = false;
			// Scalar values start at the defaults that WritePropsToXml leaves out, so a missing
			// element resets the value to its default.
			ImportanceEnum ie = ImportanceEnum.Normal;
			SensitivityEnum se = SensitivityEnum.Normal;
			bool recurrenceChangedState = false;
			Action action = null;
			bool bReminderRead = false;
			bool bCategoriesRead = false;
			bool bResourcesRead = false;
			bool bLinksRead = false;
			string custom = null;
			while (reader.Read() && reader.NodeType == XmlNodeType.Element)
			{
				switch (reader.Name)
				{
					case "AllDayEvent":
						bAD = bool.Parse(ScheduleXmlHelper.ReadContent(reader));
						break;

					case "AutoResolvedWinner":
						auto = bool.Parse(ScheduleXmlHelper.ReadContent(reader));
						break;

					case "Private":
						prv = bool.Parse(ScheduleXmlHelper.ReadContent(reader));
						break;

					case "Importance":
						ie = (ImportanceEnum)int.Parse(ScheduleXmlHelper.ReadContent(reader), CultureInfo.InvariantCulture);
						break;

					case "Sensitivity":
						se = (SensitivityEnum)int.Parse(ScheduleXmlHelper.ReadContent(reader), CultureInfo.InvariantCulture);
						break;

					case "RecurrencePattern":
						// Any previous pattern is unhooked before a new one is read and hooked,
						// which makes this appointment a master. The new pattern takes calendar
						// settings from the parent collection, so one is required.
						HookupPattern(false);
						_pattern = new RecurrencePattern(this);
						_pattern.Info = _parentColl.CalendarInfo;
						_state = RecurrenceStateEnum.Master;
						using (XmlReader subtree = reader.ReadSubtree())
							_changeRState = _pattern.ReadFromXml(subtree);
						HookupPattern(true);
						recurrenceChangedState = true;
						break;

					case "Action":
						// A fresh Action is built for each Action element, so the reference
						// comparison below counts any read action as a change.
						action = new Action();
						using (XmlReader subtree = reader.ReadSubtree())
							action.ReadXml(subtree);
						action.ParentAppointment = this;
						break;

					case "Reminder":
						using (XmlReader subtree = reader.ReadSubtree())
						{
							bool overrideDefault = false;
							bool playSound = true;
							string soundFile = "";
							TimeSpan tbs = TimeSpan.FromMinutes(15);

							subtree.Read();
							while (subtree.Read() && subtree.NodeType == XmlNodeType.Element)
							{
								bool set;
								switch (subtree.Name)
								{
									case "OverrideDefault":
										overrideDefault = bool.Parse(ScheduleXmlHelper.ReadContent(subtree));
										break;
									case "PlaySound":
										playSound = bool.Parse(ScheduleXmlHelper.ReadContent(subtree));
										break;
									case "SoundFile":
										soundFile = ScheduleXmlHelper.ReadContent(subtree);
										break;
									case "TimeBeforeStart":
										tbs = TimeSpan.FromTicks(long.Parse(ScheduleXmlHelper.ReadContent(subtree), CultureInfo.InvariantCulture));
										break;
									case "Set":
										// The Set flag is compared with the current state. A
										// difference creates the reminder, or drops it and flags
										// removal. When they agree inside an edit, a pending add
										// or removal that contradicts the XML is discarded.
										set = bool.Parse(ScheduleXmlHelper.ReadContent(subtree));
										if (set != ReminderSet)
										{
											bChanged = true;
											if (set)
												CreateReminder();
											else
											{
												_reminder = null; _removeReminder = true;
											}
										}
										else if (IsEdit)
										{
											if (_addReminder && !set)
											{// discard add
												_reminder = null;
												_refreshReminder = _addReminder = false;
											}
											if (_removeReminder)
											{// discard delete
												if (set)
												{
													CreateReminder();
													_refreshReminder = _removeReminder = false;
												}
											}
										}
										break;
								}
							}
							// The reminder settings are compared only after the whole Reminder
							// subtree is read, each counting as a change when it differs.
							if (overrideDefault != _reminderOverrideDefault)
							{
								_reminderOverrideDefault = overrideDefault; bChanged = true;
							}
							if (playSound != _reminderPlaySound)
							{
								_reminderPlaySound = playSound; bChanged = true;
							}
							if (!soundFile.Equals(_reminderSoundFile))
							{
								_reminderSoundFile = soundFile; bChanged = true;
							}
							if (tbs != _reminderTimeBeforeStart)
							{
								_reminderTimeBeforeStart = tbs; bChanged = true;
							}
						}
						bReminderRead = true;
						break;
					case "BusyStatus":
						Guid busyId = new Guid(reader.GetAttribute("Id"));
						int busyIndex = int.Parse(reader.GetAttribute("Index"), CultureInfo.InvariantCulture);
						// Skips when the read Id matches the resolved status or, when none is
						// resolved, the pending Id. Otherwise the new keys are stored and the live
						// reference dropped so the getter resolves again. Example: no status
						// resolved, pending Id X, read X: skipped.
						if ((_busyStatus == null || _busyStatus.Id.Equals(busyId)) && (_busyStatus != null || _busyStatusId.Equals(busyId)))
							break;
						_busyStatusId = busyId; _busyStatusIndex = busyIndex;
						_busyStatus = null;
						bChanged = true;
						break;
					case "Label":
						Guid labelId = new Guid(reader.GetAttribute("Id"));
						int labelIndex = int.Parse(reader.GetAttribute("Index"), CultureInfo.InvariantCulture);
						// Same skip-or-replace rule as BusyStatus, applied to the label.
						if ((_label == null || _label.Id.Equals(labelId)) && (_label != null || _labelId.Equals(labelId)))
							break;
						_label = null;
						_labelId = labelId; _labelIndex = labelIndex;
						bChanged = true;
						break;

					case "Categories": 
						bCategoriesRead = true;
						List<Guid> idList = new List<Guid>();
						List<int> indexList = new List<int>();
						using (XmlReader subtree = reader.ReadSubtree())
							ReadObjIdCollection(subtree, idList, indexList);
						// Only Ids are compared, not order or indices. When the list has not been
						// built yet, its Id set is empty, so any non-empty read counts as a change
						// and replaces the pending keys.
						if (checkUpdate(idList, GetIds<Category>(_appCategories)))
						{
							_appCategories = null; 
							_categoryIdsArray = idList.ToArray();
							_categoryIndicesArray = indexList.ToArray();
							bChanged = true;
						}
						break;

					case "Resources": 
						bResourcesRead = true;
						List<Guid> rIdList = new List<Guid>();
						List<int> rIndexList = new List<int>();
						using (XmlReader subtree = reader.ReadSubtree())
							ReadObjIdCollection(subtree, rIdList, rIndexList);
						if (checkUpdate(rIdList, GetIds<Resource>(_resources)))
						{
							_resources = null; 
							_resourceIdsArray = rIdList.ToArray();
							_resourceIndicesArray = rIndexList.ToArray();
							bChanged = true;
						}
						break;

					case "Links":
						bLinksRead = true;
						List<Guid> cIdList = new List<Guid>();
						List<int> cIndexList = new List<int>();
						using (XmlReader subtree = reader.ReadSubtree())
							ReadObjIdCollection(subtree, cIdList, cIndexList);
						if (checkUpdate(cIdList, GetIds<Contact>(_appLinks)))
						{
							_appLinks = null; 
							_linkIdsArray = cIdList.ToArray();
							_linkIndicesArray = cIndexList.ToArray();
							bChanged = true;
						}
						break;
					case "CustomData":
						{
							custom = ScheduleXmlHelper.ReadContent(reader);
						}
						break;
				}
			}
			if (_customData != custom)
			{
				_customData = custom; bChanged = true;
			}
			if (_allDayEvent != bAD)
			{
				_allDayEvent = bAD; bChanged = true;
			}
			if (_bAutoResolved != auto)
			{
				_bAutoResolved = auto; bChanged = true;
			}
			if (_private != prv)
			{
				_private = prv; bChanged = true;
			}
			if (_importance != ie)
			{
				_importance = ie; bChanged = true;
			}
			if (_sensitivity != se)
			{
				_sensitivity = se; bChanged = true;
			}
			// Without a RecurrencePattern element a master is turned back into a single
			// appointment; other states are unaffected.
			if (!recurrenceChangedState)
				ClearRecurrencePattern();
			if (_action != action)
			{
				_action = action; bChanged = true;
			}
			// A reminder with no Reminder element in the XML is scheduled for removal.
			if (!bReminderRead && _reminder != null)
			{
				bChanged = true;
				_reminder = null; _removeReminder = true;
			}
			// A missing list element clears the current list and any pending keys.
			if (!bCategoriesRead)
			{
				if (_appCategories != null)
					_appCategories.Clear();
				_categoryIdsArray = null;
				_categoryIndicesArray = null;
			}
			if (!bResourcesRead)
			{
				if (_resources != null)
					_resources.Clear();
				_resourceIdsArray = null; 
				_resourceIndicesArray = null;
			}
			if (!bLinksRead)
			{
				if (_appLinks != null)
					_appLinks.Clear();
				_linkIdsArray = null;
				_linkIndicesArray = null;
			}

			return bChanged;
		}
		/// <summary>
		/// Collects Id and Index attributes from each child element, in document order, until the
		/// first node that is not an element.
		/// </summary>
		private static void ReadObjIdCollection(XmlReader reader, List<Guid> idList, List<int> indexList)
		{
			reader.Read(); // startElem
			while (reader.Read() && reader.NodeType == XmlNodeType.Element)
			{
				idList.Add(new Guid(reader.GetAttribute("Id")));
				indexList.Add(int.Parse(reader.GetAttribute("Index"), CultureInfo.InvariantCulture));
			}
		}
		internal void WritePropsToXml(XmlWriter writer)
		{
			writer.WriteStartElement("AppointmentProps");
			// Only values that differ from their defaults are written, matching the defaults
			// ReadPropsFromXml assumes for missing elements.
			if (_allDayEvent)
				writer.WriteElementString("AllDayEvent", _allDayEvent.ToString(CultureInfo.InvariantCulture));

			if (_bAutoResolved)
				writer.WriteElementString("AutoResolvedWinner", _bAutoResolved.ToString(CultureInfo.InvariantCulture));

			if (_private)
				writer.WriteElementString("Private", _private.ToString(CultureInfo.InvariantCulture));

			if (_importance != ImportanceEnum.Normal)
				writer.WriteElementString("Importance", ((int)_importance).ToString(CultureInfo.InvariantCulture));

			if (_sensitivity != SensitivityEnum.Normal)
				writer.WriteElementString("Sensitivity", ((int)_sensitivity).ToString(CultureInfo.InvariantCulture));

			if (IsRecurring)
			{
				if (_pattern != null)
					_pattern.WriteToXml(writer);
			}
			// A Reminder element is written whenever the reminder object exists, and Set is always
			// included; inside an edit with a pending removal it is written as false.
			if (Reminder != null)
			{
				writer.WriteStartElement("Reminder");
				
				if (_reminderOverrideDefault)
					writer.WriteElementString("OverrideDefault", _reminderOverrideDefault.ToString(CultureInfo.InvariantCulture));
				if (!_reminderPlaySound)
					writer.WriteElementString("PlaySound", _reminderPlaySound.ToString(CultureInfo.InvariantCulture));
				if (!string.IsNullOrEmpty(_reminderSoundFile))
					writer.WriteElementString("SoundFile", _reminderSoundFile);
				if (_reminderTimeBeforeStart.TotalMinutes != 15)
					writer.WriteElementString("TimeBeforeStart", _reminderTimeBeforeStart.Ticks.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString("Set", ReminderSet.ToString(CultureInfo.InvariantCulture));
				
				writer.WriteEndElement();
			}
			if (_action != null)
			{
				Action.WriteXml(writer);
			}

			// Unresolved pending keys are written as they stand, so an appointment that has never
			// been resolved against a collection keeps its references.
			writer.WriteStartElement("BusyStatus"); // Always has id - to maintain id of "empty" busy status (free)
			if(_busyStatus==null)
			{
				writer.WriteAttributeString("Id", _busyStatusId.ToString());
				writer.WriteAttributeString("Index", _busyStatusIndex.ToString(CultureInfo.InvariantCulture));
			}else
			{
				writer.WriteAttributeString("Id", _busyStatus.Id.ToString());
				writer.WriteAttributeString("Index", _busyStatus.Index.ToString(CultureInfo.InvariantCulture));
			}
			writer.WriteEndElement();
			writer.WriteStartElement("Label");
			if(_label==null)
			{
				writer.WriteAttributeString("Id", _labelId.ToString());
				writer.WriteAttributeString("Index", _labelIndex.ToString(CultureInfo.InvariantCulture));
			}else
			{
				writer.WriteAttributeString("Id", _label.Id.ToString());
				writer.WriteAttributeString("Index", _label.Index.ToString(CultureInfo.InvariantCulture));
			}
			writer.WriteEndElement();
			// The list getters may build the lists from pending keys here; empty lists are left
			// out, which the reader treats as clearing.
			if (Categories != null && Categories.Count > 0)
			{
				writer.WriteStartElement("Categories");
				WriteUserObjCollection(writer, Categories);
				writer.WriteEndElement();
			}
			if (Resources != null && Resources.Count > 0)
			{
				writer.WriteStartElement("Resources");
				WriteUserObjCollection(writer, Resources);
				writer.WriteEndElement();
			}
			if (Links != null && Links.Count > 0)
			{
				writer.WriteStartElement("Links");
				WriteUserObjCollection(writer, Links);
				writer.WriteEndElement();
			}

			if (!string.IsNullOrEmpty(_customData))
			{
				writer.WriteElementString("CustomData", _customData);
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Each item becomes an element carrying its Id and Index, the shape ReadObjIdCollection
		/// reads.
		/// </summary>
		private static void WriteUserObjCollection<T>(XmlWriter writer, BaseList<T> userObjects) where T : BasePersistableObject
		{
			foreach (T obj in userObjects)
			{
				writer.WriteStartElement("Obj");
				writer.WriteAttributeString("Id", "" + obj.Id);
				writer.WriteAttributeString("Index", obj.Index.ToString(CultureInfo.InvariantCulture));
				writer.WriteEndElement();
			}
		}
		/// <summary>
		/// Reports a difference when the counts differ or any current Id is missing from the read
		/// list; order is ignored. Example: read [A,B] against current [B,A] is unchanged, while
		/// read [A,A] against current [A,B] is changed.
		/// </summary>
		private static bool checkUpdate(List<Guid> list, Guid[] userIds)
		{
			if (list.Count != userIds.Length)
				return true;
			foreach (Guid uid in userIds)
				if (!list.Contains(uid))
					return true;
			return false;
		}
		internal static Guid[] GetIds<T>(BaseList<T> list) where T : BasePersistableObject
		{
			Guid[] res;
			// A list that has not been built yields an empty array.
			if (list == null)
				res = new Guid[0];
			else
			{
				res = new Guid[list.Count];
				for (int i = 0; i < list.Count; i++)
					res[i] = list[i].Id;
			}
			return res;
		}
		internal static int[] GetIndices<T>(BaseList<T> list) where T : BasePersistableObject
		{
			List<int> indices = new List<int>();
			if (list != null)
			{
				foreach (T obj in list)
				{
					// Only non-negative indices are kept, so this array can be shorter than the
					// matching Id array.
					if (obj.Index >= 0)
						indices.Add(obj.Index);
				}
			}
			return indices.ToArray();
		}


		/// <summary>
		/// Before serialization, live references are turned into Id/Index keys and lists into key
		/// arrays, so the serialized fields hold the links.
		/// </summary>
		[OnSerializing]
		private void OnSerializing(StreamingContext ctx)
		{
			// mark with id, if serializing a busy status collection item.
			if (_busyStatus != null)
			{
				_busyStatusId = _busyStatus.Id;
				_busyStatusIndex = _busyStatus.Index;
			}

			if (_label != null)
			{
				_labelId = _label.Id;
				_labelIndex = _label.Index;
			}
			// list two arrays of ids/indices
			_categoryIdsArray = GetIds<Category>(_appCategories);
			_resourceIdsArray = GetIds<Resource>(_resources);
			_linkIdsArray = GetIds<Contact>(_appLinks);

			_categoryIndicesArray = GetIndices<Category>(_appCategories);
			_resourceIndicesArray = GetIndices<Resource>(_resources);
			_linkIndicesArray = GetIndices<Contact>(_appLinks);
		}

		[OnSerialized]
		private void OnSerializedSaved(StreamingContext ctx)
		{
			// Marks the appointment as saved after serialization, notifying only when the flag
			// actually changes.
			bool wasSaved = _bSaved;
			_bSaved= true;
			if (!wasSaved)
				base.OnPropertyChanged("Saved");
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext ctx)
		{
			// Rebinds the deserialized pattern to this appointment as its owner.
			if (_pattern != null)
				_pattern.Owner = this;
		}

		#endregion ** methods

		#region ** ISerializable implementation


		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		protected Appointment(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Deserialization runs inside an internal transaction, so the ReminderSet assignment
			// below only flags work for EndEdit.
			bool bStartEdit = !IsEdit;
			if (bStartEdit)
			{
				originalEditStart = _start;
				BeginEditInternal();
			}

			// A missing entry throws SerializationException, which is caught for this optional
			// field and leaves the default.
			try
			{
				_action = (Action)info.GetValue("action", typeof(Action));
				if (_action != null) _action.ParentAppointment = this;
			}
			catch (SerializationException) { }
			_bAutoResolved = info.GetBoolean("autoresolvedWinner");
			try
			{
				_private = info.GetBoolean("private");
			}
			catch (SerializationException) { }

			_subject = info.GetString("subject");
			_body = info.GetString("body");
			_location = info.GetString("location");
			DateTime st = info.GetDateTime("start");
			// The start may be stored as UTC by GetObjectData and is converted back to local time.
			if (st.Kind == DateTimeKind.Utc)
				st = st.ToLocalTime();
			originalStart = _start = st;
			_duration = (TimeSpan)info.GetValue("duration", typeof(TimeSpan));
			_allDayEvent = info.GetBoolean("allDayEvent");

			_importance = (ImportanceEnum)info.GetValue("importance", typeof(ImportanceEnum));
			_sensitivity = (SensitivityEnum)info.GetValue("sensitivity", typeof(SensitivityEnum));

			_busyStatusId = (Guid)info.GetValue("busyStatusId", typeof(Guid));
			_busyStatusIndex = info.GetInt32("busyStatusIndex");

			_state = (RecurrenceStateEnum)info.GetValue("recurrenceState", typeof(RecurrenceStateEnum));

			// The stream holds a pattern only for masters; HookupPattern does nothing when it is
			// null.
			_pattern = (RecurrencePattern)info.GetValue("recurrencePattern", typeof(RecurrencePattern));
			HookupPattern(true);

			_reminderOverrideDefault = info.GetBoolean("reminderOverrideDefault");
			_reminderPlaySound = info.GetBoolean("reminderPlaySound");
			_reminderSoundFile = info.GetString("reminderSoundFile");
			_reminderTimeBeforeStart = (TimeSpan)info.GetValue("reminderTimeBeforeStart", typeof(TimeSpan));
			// Assigned through the property so a reminder object is created inside the
			// transaction.
			ReminderSet = info.GetBoolean("reminder");

			_labelId = (Guid)info.GetValue("labelId", typeof(Guid));
			_labelIndex = info.GetInt32("labelIndex");

			// Link keys stay pending until the getters resolve them against a parent collection.
			_categoryIdsArray = (Guid[])info.GetValue("categoryIds", typeof(Guid[]));
			_resourceIdsArray = (Guid[])info.GetValue("resourceIds", typeof(Guid[]));
			_linkIdsArray = (Guid[])info.GetValue("linkIds", typeof(Guid[]));
			_labelIndex = info.GetInt32("labelIndex");
			_categoryIndicesArray = (int[])info.GetValue("categoryIndices", typeof(int[]));
			_resourceIndicesArray = (int[])info.GetValue("resourceIndices", typeof(int[]));
			_linkIndicesArray = (int[])info.GetValue("linkIndices", typeof(int[]));

			try
			{
				_customData = info.GetString("customData");
			}
			catch (SerializationException) { }
			if (bStartEdit)
				EndEdit();
		}

		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The base writes its own data first; the constructor above reads it back through the
			// base constructor.
			base.GetObjectData(info, context);
			info.AddValue("action", _action, typeof(Action));
			info.AddValue("autoresolvedWinner", _bAutoResolved);
			info.AddValue("private", _private);
			info.AddValue("subject", _subject);
			info.AddValue("body", _body);
			info.AddValue("location", _location);

			CalendarInfo ci = null;
			if (_parentColl != null)
				ci = _parentColl.CalendarInfo;
			else if (this.ParentRecurrence != null && ParentRecurrence._parentColl != null)
				ci = ParentRecurrence._parentColl.CalendarInfo;

			// The start is stored as UTC when calendar settings are available, and the constructor
			// converts UTC values back to local time.
			if (ci != null)
				info.AddValue("start", ci.ConvertToUtcTime(_start));
			else
				info.AddValue("start", _start);
			
			info.AddValue("duration", _duration, typeof(TimeSpan));
			info.AddValue("allDayEvent", _allDayEvent);

			info.AddValue("importance", _importance, typeof(ImportanceEnum));
			info.AddValue("sensitivity", _sensitivity, typeof(SensitivityEnum));

			info.AddValue("busyStatusId", _busyStatusId, typeof(Guid));
			info.AddValue("busyStatusIndex", _busyStatusIndex);

			info.AddValue("recurrenceState", _state, typeof(RecurrenceStateEnum));

			// Only a master stores its pattern; other states store null.
			if (IsRecurring == true)
				info.AddValue("recurrencePattern", _pattern, typeof(RecurrencePattern));
			else
				info.AddValue("recurrencePattern", null, typeof(RecurrencePattern));

			info.AddValue("reminderOverrideDefault", _reminderOverrideDefault);
			info.AddValue("reminderPlaySound", _reminderPlaySound);
			info.AddValue("reminderSoundFile", _reminderSoundFile);
			info.AddValue("reminderTimeBeforeStart", _reminderTimeBeforeStart, typeof(TimeSpan));
			info.AddValue("reminder", ReminderSet);

			info.AddValue("labelId", _labelId, typeof(Guid));
			info.AddValue("labelIndex", _labelIndex);

			// These key arrays are the ones OnSerializing refreshes from the live references.
			info.AddValue("categoryIds", _categoryIdsArray, typeof(Guid[]));
			info.AddValue("resourceIds", _resourceIdsArray, typeof(Guid[]));
			info.AddValue("linkIds", _linkIdsArray, typeof(Guid[]));

			info.AddValue("labelIndices", _labelIndex, typeof(int));
			info.AddValue("categoryIndices", _categoryIndicesArray, typeof(int[]));
			info.AddValue("resourceIndices", _resourceIndicesArray, typeof(int[]));
			info.AddValue("linkIndices", _linkIndicesArray, typeof(int[]));

			// Custom data is written only when non-empty, and the constructor treats its absence
			// as optional.
			if (!string.IsNullOrEmpty(_customData))
			{
				info.AddValue("customData", _customData);
			}
		}
		#endregion ** ISerializable implementation

		
		#region INTERNAL and PRIVATE
				
		internal string GetSafeFileName()
		{
			// Each character the platform forbids in file names becomes an underscore. Example:
			// "a/b" gives "a_b".
			string res = Subject;
			char[] chars = Path.GetInvalidFileNameChars();
			foreach (char c in chars)
				res = res.Replace(c, '_');
			return res;
		}
		internal void ClearLinkedItems()
		{
			// Snapshots the current links as keys, then drops the live references, so the next
			// getter access resolves them again against the parent collection.
			OnSerializing(new StreamingContext());
			_busyStatus = null; _label = null;
			_appCategories = null; _appLinks = null; _resources = null; 
		}
        internal void MarkNeedsCommit()
        {
            // Forces the next EndEdit to run recurrence reconciliation and raise the change event
            // even though no property changed.
            _needEnsureRecurrence = true;
        }

		internal void RaisePropertyChanged(string propertyName)
		{
			OnPropertyChanged(propertyName);
		}
		
		/// <summary>
		/// Raises OnPropertyChanged.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName)
		{
			// Any change clears the saved flag, notifying Saved only when it was set.
			bool bWasSaved = _bSaved;
			_bSaved=false;
			if(bWasSaved)
				base.OnPropertyChanged("Saved");

			bool nowRecurring = false;
			// Inside a transaction the change is only recorded, and EndEdit handles recurrence and
			// collection events.
			if (IsEdit)
				_needEnsureRecurrence = true;
			else
			{
				originalEditStart = _start;
				// change events should be raised in this order: exception, start/end, datachanged
				if (propertyName != "RecurrenceState")
				{
					if (RecurrenceState == RecurrenceStateEnum.Occurrence || RecurrenceState == RecurrenceStateEnum.Exception)
					{
						// Same move rules as EndEditRecurrenceEnsure, applied at once: reject and
						// revert, restore a removed day, and leave a Removed placeholder on the
						// vacated pattern day.
						if (_start.Date != originalStart.Date)
						{
							RecurrencePattern p = ParentRecurrence.GetRecurrencePattern();
							//get appointment at _start
							bool outOfRange = (p.Occurrences <= 0 && !p.NoEndDate && _start.Date > p.PatternEndDate);
							Appointment existing = p.GetOccurrenceAppointment(_start.Date, _parentColl.CalendarInfo);
							if (outOfRange || (existing != null && existing != this && existing.RecurrenceState != RecurrenceStateEnum.Removed))
							{
								// On rejection the start is restored, the collection is told the
								// appointment changed, and the property and RecurrenceState are
								// raised so bound views read the restored value.
								_start = originalStart;
								if (isStored || (_parentRecurrence != null && _parentRecurrence.isStored))
									_parentColl.OnAppointmentChanged(this, new AppointmentEventArgs(this));
								base.OnPropertyChanged(propertyName); // for data binding restore 
								base.OnPropertyChanged("RecurrenceState");
								return;
							}
							else
							{//undelete if existed
								foreach (Appointment app in p.RemovedOccurrences)
								{
									if (app.Start.Date == _start.Date)
									{
										p.RemovedOccurrences.Remove(app);
										if (p.adjustedOccurrenceCount > 0) p.adjustedOccurrenceCount--;
										break;
									}
								}
							}
							if (p.MatchesDate(originalStart, _parentColl.CalendarInfo))
							{
								if (p.Occurrences > 0) p.adjustedOccurrenceCount++;
								Appointment occ = (Appointment)MemberwiseClone();
								occ._needEnsureRecurrence = false;
								occ.isStored = false;
								occ._refreshReminder = false;
								occ._pattern = null;
								occ._addReminder = false;
								occ._removeReminder = false;

								// The placeholder's start is set through the field, so the clone
								// raises no notifications of its own.
								occ._start = originalStart;
								occ.RecurrenceState = RecurrenceStateEnum.Removed;
								p.RemovedOccurrences.Add(occ);
							}
							originalStart = _start;
						}
					}
					// Any change made outside a transaction turns an occurrence into an exception;
					// its RecurrenceState notification is raised last.
					if (RecurrenceState == RecurrenceStateEnum.Occurrence)
					{
						RecurrencePattern p = GetRecurrencePattern();
						if (!p.Exceptions.Contains(this))
						{
							_state = RecurrenceStateEnum.Exception;
							p.Exceptions.Add(this);
							nowRecurring = true;
						}
					}
					// The action is synced into the collection's Actions list as in EndEdit, then
					// the collection's change event is raised, before the property notification
					// below.
					if (isStored || (_parentRecurrence != null && _parentRecurrence.isStored))
					{
						foreach (Action act in _parentColl.Actions)
						{
							if (act.ParentAppointment == this)
							{
								_parentColl.Actions.Remove(act); break;
							}
						}
						if (_action != null)
							_parentColl.Actions.Add(_action);
						_parentColl.OnAppointmentChanged(this, new AppointmentEventArgs(this));
					}
				}
			}
			base.OnPropertyChanged(propertyName);
			if (nowRecurring) // raise state changed last
				base.OnPropertyChanged("RecurrenceState");
		}
		/// <summary>
		/// Raises the recurrence state change notification of the owning collection.
		/// </summary>
		private void RaiseEvents()
		{
			// Clears the saved flag. The collection's recurrence-state event is raised only when
			// stored and not editing, and that also clears the deferred flag.
			bool bWasSaved = _bSaved;
			_bSaved = false;
			if (bWasSaved)
				base.OnPropertyChanged("Saved");

			if (!IsEdit && isStored)
			{
				_changeRState = false;
				_parentColl.OnAppointmentRecurrenceStateChanged(this, new AppointmentEventArgs(this));
			}
		}

		private void HookupPattern(bool bHookup)
		{
			// Subscribes or unsubscribes to the pattern's changes; removal with a new delegate
			// works because delegates with the same target and method are equal.
			if(_pattern!=null)
				if (bHookup)
					((INotifyPropertyChanged)_pattern).PropertyChanged += new PropertyChangedEventHandler(PatternOnPropertyChanged);
				else
					((INotifyPropertyChanged)_pattern).PropertyChanged -= new PropertyChangedEventHandler(PatternOnPropertyChanged);
		}
		private void PatternOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Ignores events from a pattern this appointment no longer owns. An empty property
			// name signals that the appointment as a whole changed.
			if (IsRecurring && sender == _pattern)
				OnPropertyChanged("");
		}

		internal bool IsWholeDayRange()
		{
			// True only for a start at midnight, a positive duration and an end at midnight.
			// Example: 00:00 for 48 hours is true; 00:00 for 0 or 25 hours is false.
			TimeSpan sts = _start.TimeOfDay;
			if (sts.Ticks == 0 && _duration.Ticks > 0)
				return (End.TimeOfDay.Ticks == 0);
			else
				return false;
		}

		#endregion ** INTERNAL and PRIVATE
	}
}
