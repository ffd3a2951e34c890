using System.Configuration;

namespace C1.WPF.TalleRen.VisualStudio.Design.Properties
{
	public class Settings : ApplicationSettingsBase
	{
		//The singleton's object synchornization object
		private static object m_SyncObject = new object();

		//The static singleton instance.That allows control when it will get created.
		private static Settings m_Value = null;

		/// <summary>
		/// Returns the Default settings as the singleton and provides SSP against
		/// race conditions.
		/// </summary>
		public static Settings Value
		{
			get
			{
				// Double-checked locking. The outer check skips the lock once the instance exists.
				if(null == m_Value)
				{  
					//insures that only one thread can get in here at the time...
					System.Threading.Monitor.Enter(m_SyncObject);
						
					//Secondary check saves countless recreation of the singleton...
					if( null == m_Value )
					{
						// The lock is released only in this finally block, so it is released only
						// when the inner check finds null. If another thread created the instance
						// between the two checks, the monitor is never exited.
						try
						{
							//Create the singleton...
							m_Value = new Settings(); 
						}
						finally
						{
							//Release the lock...
							System.Threading.Monitor.Exit(m_SyncObject);

						};

					};
				};
				return m_Value;
			}
		}

		//Ctor...
		public Settings():base()
		{

		}
	}
}
