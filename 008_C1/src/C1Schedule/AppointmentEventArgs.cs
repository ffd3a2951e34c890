using System;

namespace C1.C1Schedule
{
	/// <summary>
	/// Provides data for the event handlers of appointmentCollection events.
	/// </summary>
	public class AppointmentEventArgs : EventArgs
	{
		private Appointment _appointment;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:AppointmentEventArgs"/> class.
		/// </summary>
		/// <param name="appointment">Appointment being changed.</param>
		public AppointmentEventArgs(Appointment appointment)
		{
			// Stores the reference as given; there is no null check.
			_appointment = appointment;
		}
		/// <summary>
		/// Gets Appointment being changed, that is passed to control from <see cref="T:Appointment"/> object.
		/// </summary>
		public Appointment Appointment
		{
			get { return _appointment; }
		}
	}
}
