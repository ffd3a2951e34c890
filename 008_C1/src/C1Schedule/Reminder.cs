using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;

namespace C1.C1Schedule
{
	/// <summary>
	/// Runs a callback at the earliest due time of a set of items, on the synchronization
	/// context of the thread that created it (the UI thread of the scheduler).
	/// </summary>
	internal sealed class DueTimer : IDisposable
	{
		private readonly System.Threading.Timer _timer;
		private readonly SynchronizationContext _context;
		private readonly System.Action _callback;

		internal DueTimer(System.Action callback)
		{
			_callback = callback;
			_context = SynchronizationContext.Current;
			_timer = new System.Threading.Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Schedules the callback at <paramref name="due"/>; DateTime.MaxValue stops the timer.
		/// </summary>
		internal void Schedule(DateTime due)
		{
			if (due == DateTime.MaxValue)
			{
				_timer.Change(Timeout.Infinite, Timeout.Infinite);
				return;
			}
			double ms = Math.Max(0, (due - DateTime.Now).TotalMilliseconds);
			// Timer periods are limited to about 49 days; a later time is reached in steps.
			_timer.Change((long)Math.Min(ms, int.MaxValue - 1), Timeout.Infinite);
		}

		private void OnTimer(object state)
		{
			if (_context != null)
				_context.Post(delegate { _callback(); }, null);
			else
				_callback();
		}

		public void Dispose()
		{
			_timer.Dispose();
		}
	}

	/// <summary>
	/// The reminder of an appointment: it fires <see cref="Appointment.ReminderTimeBeforeStart"/>
	/// before the appointment starts.
	/// </summary>
	public class Reminder
	{
		private Appointment _appointment;
		private bool _fired;
		internal ReminderCollection collection;

		/// <summary>
		/// Initializes a new instance of the <see cref="Reminder"/> class for the appointment.
		/// </summary>
		public Reminder(Appointment appointment)
		{
			_appointment = appointment;
		}

		/// <summary>
		/// Gets the appointment of the reminder.
		/// </summary>
		public Appointment Appointment
		{
			get { return _appointment; }
		}

		/// <summary>
		/// Gets the time when the reminder fires next.
		/// </summary>
		public DateTime NextReminderDate
		{
			get { return GetReminderDate(); }
		}

		/// <summary>
		/// Gets a value indicating whether the reminder has fired.
		/// </summary>
		public bool IsVisible
		{
			get { return _fired; }
		}

		private DateTime GetReminderDate()
		{
			DateTime start = _appointment.Start;
			TimeSpan before = _appointment.ReminderTimeBeforeStart;
			return start - DateTime.MinValue < before ? DateTime.MinValue : start - before;
		}

		/// <summary>
		/// The appointment's start or reminder time changed: the reminder may fire again at its new time.
		/// </summary>
		internal void Refresh()
		{
			_fired = false;
			if (collection != null)
				collection.OnReminderChanged(this);
		}

		internal bool IsDue(DateTime now)
		{
			return !_fired && GetReminderDate() <= now;
		}

		internal void MarkFired()
		{
			_fired = true;
		}
	}

	/// <summary>
	/// Provides data for reminder events.
	/// </summary>
	public class ReminderEventArgs : EventArgs
	{
		private Reminder _reminder;

		/// <summary>
		/// Initializes a new instance of the <see cref="ReminderEventArgs"/> class.
		/// </summary>
		public ReminderEventArgs(Reminder reminder)
		{
			_reminder = reminder;
		}

		/// <summary>
		/// Gets the reminder.
		/// </summary>
		public Reminder Reminder
		{
			get { return _reminder; }
		}
	}

	/// <summary>
	/// Provides data for reminder events that can be canceled.
	/// </summary>
	public class CancelReminderEventArgs : ReminderEventArgs
	{
		private bool _cancel;

		/// <summary>
		/// Initializes a new instance of the <see cref="CancelReminderEventArgs"/> class.
		/// </summary>
		public CancelReminderEventArgs(Reminder reminder)
			: base(reminder)
		{
		}

		/// <summary>
		/// Gets or sets a value indicating whether the event should be canceled.
		/// </summary>
		public bool Cancel
		{
			get { return _cancel; }
			set { _cancel = value; }
		}
	}

	/// <summary>
	/// The reminders of the storage; it fires each reminder when its time comes.
	/// </summary>
	public class ReminderCollection : Collection<Reminder>, IDisposable
	{
		private DueTimer _timer;

		/// <summary>
		/// Initializes a new instance of the <see cref="ReminderCollection"/> class.
		/// </summary>
		public ReminderCollection()
		{
			_timer = new DueTimer(FireDue);
		}

		/// <summary>
		/// Occurs before a reminder fires; the reminder does not fire when canceled.
		/// </summary>
		public event CancelReminderEventHandler ReminderFire;
		/// <summary>
		/// Occurs when a reminder is added.
		/// </summary>
		public event EventHandler<ReminderEventArgs> ReminderAdded;
		/// <summary>
		/// Occurs when a reminder is removed.
		/// </summary>
		public event EventHandler<ReminderEventArgs> ReminderRemoved;
		/// <summary>
		/// Occurs when the time of a reminder changed.
		/// </summary>
		public event EventHandler<ReminderEventArgs> ReminderChanged;

		/// <summary>
		/// The reminder of an occurrence counts as present when a reminder of the same occurrence
		/// (same series, same start) is; occurrences are computed again for every query.
		/// </summary>
		private int FindSame(Reminder item)
		{
			Appointment app = item.Appointment;
			for (int i = 0; i < Count; i++)
			{
				Reminder r = this[i];
				if (r == item || r.Appointment == app)
					return i;
				if (app.ParentRecurrence != null && r.Appointment.ParentRecurrence == app.ParentRecurrence
					&& r.Appointment.Start == app.Start)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Adds a reminder unless the same one is already present.
		/// </summary>
		protected override void InsertItem(int index, Reminder item)
		{
			if (item == null || FindSame(item) >= 0)
				return;
			base.InsertItem(index, item);
			item.collection = this;
			Reschedule();
			if (ReminderAdded != null)
				ReminderAdded(this, new ReminderEventArgs(item));
		}

		/// <summary>
		/// Removes the reminder at the index.
		/// </summary>
		protected override void RemoveItem(int index)
		{
			Reminder item = this[index];
			base.RemoveItem(index);
			item.collection = null;
			Reschedule();
			if (ReminderRemoved != null)
				ReminderRemoved(this, new ReminderEventArgs(item));
		}

		/// <summary>
		/// Replaces the reminder at the index.
		/// </summary>
		protected override void SetItem(int index, Reminder item)
		{
			this[index].collection = null;
			base.SetItem(index, item);
			item.collection = this;
			Reschedule();
		}

		/// <summary>
		/// Removes all reminders.
		/// </summary>
		protected override void ClearItems()
		{
			foreach (Reminder r in this)
				r.collection = null;
			base.ClearItems();
			Reschedule();
		}

		/// <summary>
		/// Schedules the next firing again, e.g. after the system time changed.
		/// </summary>
		internal void Refresh()
		{
			Reschedule();
		}

		internal void OnReminderChanged(Reminder reminder)
		{
			Reschedule();
			if (ReminderChanged != null)
				ReminderChanged(this, new ReminderEventArgs(reminder));
		}

		/// <summary>
		/// A recurring series got a reminder: its occurrences get their reminders when they are
		/// computed, so only listeners are told.
		/// </summary>
		internal void OnReminderAdded(object sender, ReminderEventArgs e)
		{
			if (ReminderAdded != null)
				ReminderAdded(sender, e);
		}

		/// <summary>
		/// The reminder of a recurring series was removed: the reminders of its occurrences go too.
		/// </summary>
		internal void OnReminderDeleted(object sender, ReminderEventArgs e)
		{
			Appointment master = e.Reminder.Appointment;
			for (int i = Count - 1; i >= 0; i--)
			{
				if (this[i].Appointment.ParentRecurrence == master)
					RemoveAt(i);
			}
			if (ReminderRemoved != null)
				ReminderRemoved(sender, e);
		}

		/// <summary>
		/// The start or reminder time of a recurring series changed: the reminders of its
		/// occurrences are set again.
		/// </summary>
		internal void OnReminderMoved(object sender, ReminderEventArgs e)
		{
			Appointment master = e.Reminder.Appointment;
			foreach (Reminder r in this)
			{
				if (r.Appointment.ParentRecurrence == master)
					r.Refresh();
			}
			Reschedule();
			if (ReminderChanged != null)
				ReminderChanged(sender, e);
		}

		private void Reschedule()
		{
			if (_timer == null)
				return;
			DateTime next = DateTime.MaxValue;
			foreach (Reminder r in this)
			{
				if (!r.IsVisible && r.NextReminderDate < next)
					next = r.NextReminderDate;
			}
			_timer.Schedule(next);
		}

		private void FireDue()
		{
			DateTime now = DateTime.Now;
			List<Reminder> due = new List<Reminder>();
			foreach (Reminder r in this)
			{
				if (r.IsDue(now))
					due.Add(r);
			}
			foreach (Reminder r in due)
			{
				CancelReminderEventArgs e = new CancelReminderEventArgs(r);
				if (ReminderFire != null)
					ReminderFire(this, e);
				if (!e.Cancel)
					r.MarkFired();
			}
			Reschedule();
		}

		/// <summary>
		/// Stops the timer.
		/// </summary>
		public void Dispose()
		{
			if (_timer != null)
			{
				_timer.Dispose();
				_timer = null;
			}
		}
	}

	/// <summary>
	/// An action that runs when its appointment starts: an application is executed or an URL is
	/// opened.
	/// </summary>
	[Serializable]
	public class Action
	{
		private ActionTypeEnum _type;
		private string _command;
		private string _parameters;
		private bool _enabled;
		[NonSerialized]
		private Appointment _parentAppointment;

		/// <summary>
		/// Initializes a new instance of the <see cref="Action"/> class.
		/// </summary>
		public Action()
		{
			_type = ActionTypeEnum.ExecuteApplication;
			_command = string.Empty;
			_parameters = string.Empty;
			_enabled = true;
		}

		/// <summary>
		/// Gets or sets the type of the action.
		/// </summary>
		public ActionTypeEnum ActionType
		{
			get { return _type; }
			set { _type = value; }
		}

		/// <summary>
		/// Gets or sets the application path or the URL.
		/// </summary>
		public string Command
		{
			get { return _command; }
			set { _command = BasePersistableObject.ToSafeString(value); }
		}

		/// <summary>
		/// Gets or sets the command line parameters of the application.
		/// </summary>
		public string Parameters
		{
			get { return _parameters; }
			set { _parameters = BasePersistableObject.ToSafeString(value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the action runs.
		/// </summary>
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>
		/// Gets the appointment the action belongs to.
		/// </summary>
		public Appointment ParentAppointment
		{
			get { return _parentAppointment; }
			internal set { _parentAppointment = value; }
		}

		/// <summary>
		/// Runs the action.
		/// </summary>
		public void Perform()
		{
			if (_command.Length == 0)
				return;
			if (_type == ActionTypeEnum.ExecuteApplication)
				Process.Start(_command, _parameters);
			else
				Process.Start(_command);
		}

		internal void ReadXml(XmlReader reader)
		{
			if (!(reader.Read() && reader.IsStartElement()))
				return;
			string type = reader.GetAttribute("Type");
			if (!string.IsNullOrEmpty(type))
				_type = (ActionTypeEnum)Enum.Parse(typeof(ActionTypeEnum), type);
			string enabled = reader.GetAttribute("Enabled");
			if (!string.IsNullOrEmpty(enabled))
				_enabled = bool.Parse(enabled);
			if (reader.IsEmptyElement)
				return;
			while (reader.Read() && reader.NodeType == XmlNodeType.Element)
			{
				switch (reader.Name)
				{
					case "Command":
						_command = ScheduleXmlHelper.ReadContent(reader);
						break;
					case "Parameters":
						_parameters = ScheduleXmlHelper.ReadContent(reader);
						break;
				}
			}
		}

		internal void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Action");
			writer.WriteAttributeString("Type", _type.ToString());
			if (!_enabled)
				writer.WriteAttributeString("Enabled", _enabled.ToString(CultureInfo.InvariantCulture));
			if (_command.Length > 0)
				writer.WriteElementString("Command", _command);
			if (_parameters.Length > 0)
				writer.WriteElementString("Parameters", _parameters);
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// The actions of the appointments in the current range; each runs when its appointment
	/// starts, unless the AppointmentCustomAction handler cancels it.
	/// </summary>
	public class ActionCollection : Collection<Action>, IDisposable
	{
		private DueTimer _timer;
		// Actions that have run, with the start they ran for.
		private Dictionary<Action, DateTime> _done = new Dictionary<Action, DateTime>();

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionCollection"/> class.
		/// </summary>
		public ActionCollection()
		{
			_timer = new DueTimer(RunDue);
		}

		/// <summary>
		/// Adds an action unless it is already present.
		/// </summary>
		protected override void InsertItem(int index, Action item)
		{
			if (item == null || Contains(item))
				return;
			base.InsertItem(index, item);
			Reschedule();
		}

		/// <summary>
		/// Removes the action at the index.
		/// </summary>
		protected override void RemoveItem(int index)
		{
			_done.Remove(this[index]);
			base.RemoveItem(index);
			Reschedule();
		}

		/// <summary>
		/// Removes all actions.
		/// </summary>
		protected override void ClearItems()
		{
			_done.Clear();
			base.ClearItems();
			Reschedule();
		}

		/// <summary>
		/// Schedules the next action again, e.g. after the system time changed.
		/// </summary>
		internal void Refresh()
		{
			Reschedule();
		}

		private bool IsPending(Action a)
		{
			Appointment app = a.ParentAppointment;
			if (app == null || !a.Enabled)
				return false;
			DateTime ran;
			return !(_done.TryGetValue(a, out ran) && ran == app.Start);
		}

		private void Reschedule()
		{
			if (_timer == null)
				return;
			DateTime now = DateTime.Now;
			DateTime next = DateTime.MaxValue;
			foreach (Action a in this)
			{
				// Only future starts are waited for; a start in the past has gone by.
				if (IsPending(a) && a.ParentAppointment.Start >= now.AddSeconds(-1) && a.ParentAppointment.Start < next)
					next = a.ParentAppointment.Start;
			}
			_timer.Schedule(next);
		}

		private void RunDue()
		{
			DateTime now = DateTime.Now;
			List<Action> due = new List<Action>();
			foreach (Action a in this)
			{
				if (IsPending(a) && a.ParentAppointment.Start <= now && a.ParentAppointment.Start > now.AddMinutes(-1))
					due.Add(a);
			}
			foreach (Action a in due)
			{
				Appointment app = a.ParentAppointment;
				_done[a] = app.Start;
				AppointmentCollection coll = app.ParentCollection;
				CancelAppointmentEventArgs e = new CancelAppointmentEventArgs(app);
				if (coll != null)
					coll.OnAppointmentCustomAction(this, e);
				if (!e.Cancel)
					a.Perform();
			}
			Reschedule();
		}

		/// <summary>
		/// Stops the timer.
		/// </summary>
		public void Dispose()
		{
			if (_timer != null)
			{
				_timer.Dispose();
				_timer = null;
			}
		}
	}
}
