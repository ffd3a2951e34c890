using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace C1.C1Schedule.Printing
{
	///<summary>
	///Represents a single day containing the set of its appointments.
	///</summary>
	public class DateAppointments
	{
		DateTime _date;
		/// <summary>
		/// Created on first read of Appointments; HasAppointments treats null as an empty day.
		/// </summary>
		List<Appointment> _appointments; 
		/// <summary>
		/// Stays null until an added appointment qualifies. The list only grows, so the first
		/// qualifying appointment in insertion order stays the day's status.
		/// </summary>
		Status _busyStatus;

		///<summary>
		///Initializes a new instances of the <see cref="DateAppointments"/> class with specific date.
		///</summary>
		///<param name="date">Date of the day represented by the <see cref="DateAppointments"/> instance.</param>
		public DateAppointments(DateTime date)
		{
			this._date = date;
		}

		///<summary>
		///Gets the date of day represented by the <see cref="DateAppointments"/>.
		///</summary>
		public DateTime Date
		{
			get
			{
				return this._date;
			}
		}

		///<summary>
		///Gets a value indicating whether the day represented by the <see cref="DateAppointments"/> has any appointments.
		///</summary>
		public bool HasAppointments
		{
			get
			{
				return _appointments != null && _appointments.Count > 0;
			}
		}

		///<summary>
		///Gets a <see cref="Status"/> that represents the busy status of the day, or <b>null</b> if the day has no appointments.
		///</summary>
		public Status BusyStatus
		{
			get
			{
				return _busyStatus;
			}
		}

		///<summary>
		///Gets a list of appointments of the day represented by the <see cref="DateAppointments"/>.
		///</summary>
		public List<Appointment> Appointments
		{
			get
			{
				if (_appointments == null)
					_appointments = new List<Appointment>();
				return _appointments;
			}
		}



		///<summary>
		///Adds an appointment to the current <see cref="DateAppointments"/> instance.
		///</summary>
		///<param name="appointment">The <see cref="Appointment"/> to add.</param>
		public void AddAppointment(Appointment appointment)
		{
			bool addAppointment = false;

			// A day covers [_date, _date + 1 day), with _date at midnight as passed by FillDates.
			// The appointment must start before the next midnight.
			if (appointment.Start < _date.AddDays(1))
			{

				// An end exactly at midnight belongs to the day before, so it must be strictly
				// after _date. For example, 22:00 on day D until 00:00 on D+1 is added to D but
				// not to D+1.
				if (
						(appointment.End.TimeOfDay == TimeSpan.FromMinutes(0) && appointment.End > _date)
						|| (appointment.End.TimeOfDay > TimeSpan.FromMinutes(0) && appointment.End >= _date)
					)
				{
					this.Appointments.Add(appointment);
					addAppointment = true;
				}
			}

			//Optimized algorythm of busy status determination for the day.
			if (addAppointment)
			{
				// Rescans the whole list on each add. Timed appointments of a day or less never
				// set the status, nor do Free ones.
				foreach (Appointment a in this.Appointments)
				{
					if (a.BusyStatus != null)
					{
						if (a.BusyStatus.StatusType != StatusTypeEnum.Free &&
							(a.AllDayEvent || a.Duration.TotalDays > 1))
						{
							this._busyStatus = a.BusyStatus;
							break;
						}
					}

				}
			} //end of busy status algorithm
		}


	}

	///<summary>
	/// Represents a collection of dates and related appointments.
	///</summary>
	public class DateAppointmentsCollection : KeyedCollection<DateTime, DateAppointments>
	{

		/// <summary>
		/// Used only by the range indexer to build an empty fragment.
		/// </summary>
		DateAppointmentsCollection()
			: base()
		{
		}

		///<summary>
		/// Initializes a new instance of the <see cref="DateAppointmentsCollection"/> class with specific start and end dates and related <see cref="AppointmentCollection"/>.
		///</summary>
		///<param name="start">The start date of collection.</param>
		///<param name="end">The end date of collection.</param>
		///<param name="appointmentCollection">The <see cref="AppointmentCollection"/> to initialize related appointments.</param>
		public DateAppointmentsCollection(DateTime start, DateTime end, AppointmentCollection appointmentCollection)
			: this(start, end, appointmentCollection, null, true, true, true)
		{ }

		///<summary>
		/// Initializes a new instance of the <see cref="DateAppointmentsCollection"/> class with specific start and end dates and related <see cref="AppointmentCollection"/>.
		///</summary>
		///<param name="start">The start date of collection.</param>
		///<param name="end">The end date of collection.</param>
		///<param name="appointmentCollection">The <see cref="AppointmentCollection"/> to initialize related appointments.</param>
		///<param name="includeEmptyDays">Indicates whether to include days with no appointments.</param>
		///<param name="includePrivateAppointments">Indicates whether to include private appointments.</param>
		public DateAppointmentsCollection(DateTime start, DateTime end, AppointmentCollection appointmentCollection, bool includeEmptyDays, bool includePrivateAppointments)
			: this(start, end, appointmentCollection, null, includeEmptyDays, true, includePrivateAppointments)
		{ }

		///<summary>
		/// Initializes a new instance of the <see cref="DateAppointmentsCollection"/> class with specific start and end dates and related <see cref="AppointmentCollection"/>.
		///</summary>
		///<param name="start">The start date of collection.</param>
		///<param name="end">The end date of collection.</param>
		///<param name="appointmentCollection">The <see cref="AppointmentCollection"/> to initialize related appointments.</param>
		///<param name="calendarInfo">The <see cref="CalendarInfo"/> with specific calendar settings.</param>
		///<param name="includeEmptyDays">Indicates whether to include days with no appointments.</param>
		///<param name="includeWeekends"> Indicates whether to include weekends.</param>
		///<param name="includePrivateAppointments">Indicates whether to include private appointments.</param>
		public DateAppointmentsCollection(DateTime start, DateTime end, AppointmentCollection appointmentCollection,
			CalendarInfo calendarInfo, bool includeEmptyDays, bool includeWeekends,
			bool includePrivateAppointments)
		{
			//Initialize collection of dates
			FillDates(start, end);

			//Collection of appointments
			AppointmentList appointmentList = appointmentCollection.GetOccurrences(start, end.AddDays(1));
			// The occurrence query ends one day past end so the last filled day is covered up to
			// its closing midnight.
			foreach (Appointment appointment in appointmentList)
			{
				if (includePrivateAppointments || !(appointment.Private))
					AddAppointment(appointment);
			}

			//Remove appointmentless days or weekends.
			FilterDates(calendarInfo, includeEmptyDays, includeWeekends);
		}


		///<summary>
		/// Gets a fragment of collection.
		///</summary>
		public DateAppointmentsCollection this[DateTime start, DateTime end]
		{
			get
			{
				// Reversed bounds are swapped rather than rejected.
				if (end < start)
				{
					DateTime temp = start;
					start = end;
					end = temp;
				}

				//full day list of date appointments
				start = start.Date;
				DateAppointmentsCollection intervalDAC = new DateAppointmentsCollection();
				// end keeps its time of day, so a day is included when its midnight is at or
				// before end.
				while (start <= end)
				{
					// Days removed by filtering are skipped. The fragment shares the same
					// DateAppointments objects, so changes show in both collections.
					if (this.Contains(start))
						intervalDAC.Add(this[start]);
					start = start.AddDays(1);
				}

				return intervalDAC;
			}
		}

		///<summary>
		///Gets a list of appointments as a part of current collection <see cref="DateAppointments"/>.
		///</summary>
		///<param name="start">Start date of interval.</param>
		///<param name="end">End date of interval.</param>
		///<param name="includeAll">Indicates whether to include appointments that start before the interval and overlap it.</param>
		public List<Appointment> GetIntervalAppointments(DateTime start, DateTime end, bool includeAll)
		{
			if (end < start)
			{
				DateTime temp = start;
				start = end;
				end = temp;
			}

			//full day list of date appointments
			DateTime date = start.Date;
			List<Appointment> appointments = new List<Appointment>();
			// A multi-day appointment is listed under every day it covers, hence the Contains
			// check below.
			while (date <= end)
			{
				if (this.Contains(date))
				{
					foreach (Appointment app in this[date].Appointments)
					{
						if (!appointments.Contains(app))
						{
							if (includeAll)
							{
								// The test is inclusive at start, so an appointment ending exactly
								// at start is still returned.
								if (app.End >= start && app.Start < end)//crosses the start or the end of the interval
									appointments.Add(app);
							}
							else if (app.Start >= start && app.Start < end)//starts within the interval
								appointments.Add(app);
						}
					}
				}
				date = date.AddDays(1);
			}

			return appointments;
		}

		/// <summary>
		/// When implemented in a derived class, extracts the key from the specified element.
		/// </summary>
		/// <returns>
		/// The key for the specified element.
		/// </returns>
		/// <param name="item">The element from which to extract the key.</param>
		protected override DateTime GetKeyForItem(DateAppointments item)
		{
			// Each day is keyed by its date, so a date can appear at most once.
			return item.Date;
		}

		void FillDates(DateTime start, DateTime end)
		{
			if (end < start)
			{
				DateTime temp = start;
				start = end;
				end = temp;
			}

			// start steps from its midnight, so every day up to end's date is filled. For example, start
			// 3 Mar 15:00 and end 5 Mar 09:00 fill 3, 4 and 5 Mar.
			start = start.Date;
			while (start <= end)
			{
				this.Add(new DateAppointments(start.Date));
				start = start.AddDays(1);
			}
		}

		void FilterDates(CalendarInfo calendarInfo, bool includeEmptyDays, bool includeWeekends)
		{
			// Walks backwards so RemoveAt does not shift items not yet visited.
			if (!includeEmptyDays)
			{
				//every day in collection.
				for (int i = Count - 1; i >= 0; i--)
				{
					if (!(this[i].HasAppointments))
						this.RemoveAt(i);
				}

			}

			// Weekend filtering needs calendarInfo. The shorter constructors pass null and so keep
			// every day.
			if (!includeWeekends && calendarInfo != null)
			{
				//every day in collection.
				for (int i = Count - 1; i >= 0; i--)
				{
					// Every day whose weekday is not in WorkDays is removed, not only Saturday and
					// Sunday.
					if (!calendarInfo.WorkDays.Contains(this[i].Date.DayOfWeek))
						this.RemoveAt(i);
				}
			}
		}

		void AddAppointment(Appointment appointment)
		{
			//every busy day of the appointment
			for (DateTime date = appointment.Start.Date, end = appointment.End; date < end; date = date.AddDays(1))
			{
				if (Contains(date))
					this[date].AddAppointment(appointment);
			}
		}
	}
}
