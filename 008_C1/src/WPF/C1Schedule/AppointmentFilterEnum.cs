namespace C1.WPF.C1Schedule
{
  /// <summary>
  /// Enumerates types of appointments should be contained in resulting set of <see cref="AppointmentCollection"/>.
  /// </summary>
  public enum AppointmentFilterEnum
  {
    /// <summary>
    /// Indicates that resulting collection will contain both events and appointments.
    /// </summary>
    All,
    /// <summary>
    /// Indicates that resulting collection will contain only events.
    /// </summary>
    Event,
    /// <summary>
    /// Indicates that resulting collection will contain only appointments.
    /// </summary>
    Appointment,
  }
}
