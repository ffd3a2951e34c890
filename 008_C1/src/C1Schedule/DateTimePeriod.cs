using System;
using System.Collections.Generic;

namespace C1.C1Schedule
{
	internal class DateTimePeriod
	{
		private DateTime _start;
		private DateTime _end;

		private DateTimePeriod()
		{
			_start = _end = DateTime.MinValue;
		}
		
		/// <summary>
		/// Parses "start/end" or "start/duration". When the second part is not a date-time, it is
		/// read as a duration added to the start. Input without '/' returns null.
		/// </summary>
		internal static DateTimePeriod Parse( string value, string tzn )
		{
			DateTimePeriod ti = new DateTimePeriod();
			string[] split = value.Split( new char[] { '/' } );

			if( !IcalDateFormat.TryConvert( split[ 0 ], tzn, out ti._start ) )
			{
				return null;
			}
			if( split.Length < 2 )
			{
				return null;
			}
			if( !IcalDateFormat.TryConvert( split[ 1 ], tzn, out ti._end ) )
			{
				TimeSpan ts;
				if( !IcalDateFormat.TryConvert( split[ 1 ], out ts ) )
				{
					return null;
				}
				ti._end = ti._start.Add( ts );
			}

			return ti;
		}

		/// <summary>
		/// Adds every period that parses. It returns false if any item failed, but keeps the good
		/// ones.
		/// </summary>
		internal static bool TryParseList( string input, List<DateTimePeriod> intList, string tzn )
		{
			bool res = true;
			string[] intervals = input.Split( new char[] { ',' } );
			DateTimePeriod ti;

			foreach( string s in intervals )
			{
				ti = Parse( s, tzn );
				if( ti != null )
				{
					intList.Add( ti );
				}
				else
				{
					res = false;
				}
			}
			return res;
		}
		
		public DateTime Start
		{
			get
			{
				return _start;
			}
		}

		public DateTime End
		{
			get
			{
				return _end;
			}
		}
	}
}
