using System;

namespace C1.C1Schedule
{
	/// <summary>
	/// Provides data for the cancelable events of appointmentCollection events.
	/// </summary>
	public class CancelAppointmentEventArgs : EventArgs
	{
		private Appointment _appointment;
		/// <summary>
		/// False until a handler sets it. All handlers of one event share this instance, so the
		/// last handler to write Cancel decides.
		/// </summary>
		private bool _cancel;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:CancelAppointmentEventArgs"/> class.
		/// </summary>
		/// <param name="appointment">Appointment being changed.</param>
		public CancelAppointmentEventArgs(Appointment appointment)
		{
			_appointment = appointment;
		}
		/// <summary>
		/// Gets Appointment being changed, that is passed to control from <see cref="T:Appointment"/> object.
		/// </summary>
		public Appointment Appointment
		{
			get { return _appointment; }
		}

		/// <summary>
		/// Gets or sets value indicating whether to cancel user action.
		/// </summary>
		public bool Cancel
		{
			get { return _cancel; }
			set { _cancel = value; }
		}
	}
}
