using C1.WPF.C1Schedule;
using datetime = System.DateTime;
using System;
using System.Windows;
using System.Windows.Controls;
using SWC = System.Windows.Controls;

namespace C1.WPF.C1Schedule
{
    /// <summary>
    /// Defines the way the <see cref="AppointmentPredicate"/> object combines the set of appointments.
    /// </summary>
    public enum LogicalOperationEnum
    {
        /// <summary>
        /// Indicates an application of "OR" logical operation.
        /// </summary>
        Or,
        /// <summary>
        /// Indicates an application of "AND" logical operation.
        /// </summary>
        And
    }
}
