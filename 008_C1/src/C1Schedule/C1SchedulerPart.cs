namespace C1.WPF.C1Schedule
{
	// The schedule view that owns a C1ScheduleStorage (see C1ScheduleStorage's constructor and
	// Scheduler property). Its members are in its own file under src/WPF; this empty part lets
	// the data model compile on its own and can be deleted once that file is in the build.
	public partial class C1Scheduler : System.Windows.Controls.Control
	{
	}
}
