using System;
using System.Collections.Generic;

namespace C1.C1Schedule
{
	/// <summary>
	/// Defines a method that a type implements to compare two objects.
	/// </summary>
    public class AppointmentComparer : Comparer<Appointment>
    {
        private static AppointmentComparer _default;
		/// <summary>
		/// Gets default comparer for appointments.
		/// </summary>
		public static AppointmentComparer Default
		{
			get
			{
                // Created lazily without locking. A race can only build an extra instance, and it
                // holds no state.
                _default = _default != null ? _default : new AppointmentComparer();
				return _default;
			}
		}
		/// <summary>
		/// Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.
		/// </summary>
		/// <param name="x">The first object to compare.</param>
		/// <param name="y">The second object to compare.</param>
		/// <returns>Value (negative if <paramref name="x"/> less, 0 if equal and positive value when <paramref name="x"/> greater than <paramref name="y"/>).</returns>
		public override int Compare(Appointment x, Appointment y)
		{
			// Orders by Start only, so appointments with equal starts compare as 0 whatever their
			// end. Null arguments throw.
			return DateTime.Compare(x.Start, y.Start);
		}
    }
}
