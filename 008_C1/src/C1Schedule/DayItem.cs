/*
 * Holds one calendar day's state for the schedule: its midnight date, the appointments that touch
 * it, and holiday, non-working and locked flags.
 */
using System;
using System.Collections.Generic;

namespace C1.C1Schedule
{
	internal class DayItem
	{
		private DateTime _date;
		private bool _locked;
		private bool _holiday;
		private bool _nonWorking;
		private List<Appointment> _appointments;

		/// <summary>
		/// The time of day is dropped so the date can serve as this item's key in DayCollection.
		/// </summary>
		internal DayItem(DateTime date)
		{
			_date = date.Date;
			_appointments = new List<Appointment>();
		}

		/// <summary>
		/// Each factory sets exactly one of the holiday or non-working flags; the plain constructor
		/// leaves both false, which marks a working day.
		/// </summary>
		static internal DayItem CreateHoliday(DateTime date)
		{
			DayItem da = new DayItem(date);
			da._holiday = true;
			return da;
		}
		static internal DayItem CreateNonWorking(DateTime date)
		{
			DayItem da = new DayItem(date);
			da._nonWorking = true;
			return da;
		}

		internal DateTime Date
		{
			get { return _date; }
		}

		internal bool HasAppointments
		{
			get { return _appointments.Count > 0; }
		}

		internal bool IsLocked
		{
			get { return _locked; }
			set { _locked = value; }
		}

		internal List<Appointment> Appointments
		{
			get { return _appointments; }
		}

		internal bool IsHoliday
		{
			get { return _holiday; }
			set { _holiday = value; }
		}

		internal bool IsNonWorking
		{
			get { return _nonWorking; }
			set { _nonWorking = value; }
		}

		public override string ToString()
		{
			return Date.ToString();
		}
	}
}
