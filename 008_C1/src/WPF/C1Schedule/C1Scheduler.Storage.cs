using System.ComponentModel;
using C1.C1Schedule;

namespace C1.WPF.C1Schedule
{
	public partial class C1Scheduler
	{
		private C1ScheduleStorage _dataStorage;

		/// <summary>
		/// Gets the storage holding the scheduler's appointments and their lookup lists. It is
		/// created with the first access and belongs to this scheduler.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public C1ScheduleStorage DataStorage
		{
			get
			{
				if (_dataStorage == null)
				{
					_dataStorage = new C1ScheduleStorage(this);
				}
				return _dataStorage;
			}
		}
	}
}
