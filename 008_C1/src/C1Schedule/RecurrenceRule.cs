/*
 * Converts recurrence rules in the iCalendar RRULE text form into RecurrenceRulePattern objects,
 * and writes a RecurrencePattern back out as RRULE, EXDATE and RDATE lines. ParseRule splits the
 * rule into NAME=VALUE fields and fills a fresh RecurrenceRule, using the TryParse overloads and
 * ByDayEntry.Parse for the values. It then hands that instance to Convert, which checks it with
 * ValidateSimple and expands it into one or more patterns. Those patterns are appended to the
 * caller's list only when every step succeeds. WriteRule goes the other way, using GetDays and
 * GetNthString for the BYDAY and BYSETPOS parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;


namespace C1.C1Schedule
{
	internal class RecurrenceRule
	{
		/// <summary>
		/// One BYDAY item: a weekday plus an optional ordinal prefix, such as "2TU" or "-1SU".
		/// </summary>
		private class ByDayEntry
		{
			private System.DayOfWeek _day;
			/// <summary>
			/// Ordinal used when the item has no prefix, so "MO" reads as instance 1.
			/// </summary>
			private int _instance = 1;

			private ByDayEntry()
			{
			}

			/// <summary>
			/// Returns null when the prefix or the two-letter day code is invalid. Example: "-1SU"
			/// has the prefix "-1", which TryParse maps to Math.Max(4, 5) = 5, so the result is
			/// instance 5 on Sunday. A prefix outside 1..4 other than -1, such as "7MO", gives
			/// null.
			/// </summary>
			public static ByDayEntry Parse( string val )
			{
				ByDayEntry di = new ByDayEntry();
				int instance;
				string tval;

				if( val.Length > 2 )
				{
					instance = 0;
					tval = val.Substring( 0, val.Length - 2 );
					if( TryParse( tval, 1, 4, true, out instance ) )
					{
						di._instance = instance;
					}
					else
					{
						return null;
					}
					// Keep only the last two characters, the day code, for the weekday lookup
					// below.
					val = val.Substring( val.Length - 2, 2 );
				}

				System.DayOfWeek day;

				if( !TryParse( val, out day ) )
				{
					return null;
				}

				di._day = day;

				return di;
			}

			public int Ordinal
			{
				get
				{
					return _instance;
				}
			}

			public System.DayOfWeek Day
			{
				get
				{
					return _day;
				}
			}

			/// <summary>
			/// ORs the flag of each entry's day into one mask and ignores the ordinals; an empty
			/// list gives WeekDaysEnum.None.
			/// </summary>
			public static WeekDaysEnum CombineDays( List<ByDayEntry> list )
			{
				WeekDaysEnum retval = WeekDaysEnum.None;
				foreach( ByDayEntry di in list )
				{
					retval = retval | ToWeekDays( di.Day );
				}
				return retval;
			}
		}

		/// <summary>
		/// Defaults used when the rule omits FREQ, INTERVAL or WKST.
		/// </summary>
		private RecurrenceTypeEnum _freq = RecurrenceTypeEnum.Weekly;
		private int _interval = 1;
		/// <summary>
		/// Zero means no COUNT was given; Convert then falls back to _until.
		/// </summary>
		private int _count;
		/// <summary>
		/// MaxValue marks "no UNTIL given".
		/// </summary>
		private System.DateTime _until = System.DateTime.MaxValue;
		private System.DayOfWeek _wkst = System.DayOfWeek.Monday;
		/// <summary>
		/// Start times built up by BYHOUR, BYMINUTE and BYSECOND; Convert reads it when it holds
		/// any entries.
		/// </summary>
		private List<System.DateTime> _startTimes;
		private List<ByDayEntry> _byDay;
		private List<int> _byMonthDay;
		private List<int> _byMonth;
		private List<int> _bySetPos;

		private RecurrenceRule()
		{
			_startTimes = new List<System.DateTime>();
			_byDay = new List<ByDayEntry>();
			_byMonthDay = new List<int>();
			_byMonth = new List<int>();
			_bySetPos = new List<int>();
		}

		/// <summary>
		/// Field names and FREQ values are case-insensitive, and a field that repeats overwrites
		/// the earlier value. Unknown names are skipped, and BYYEARDAY or BYWEEKNO rejects the
		/// whole rule. Nothing is added to patterns unless the method returns true.
		/// </summary>
		internal static bool ParseRule( string input, List<RecurrenceRulePattern> patterns )
		{
			RecurrenceRule rpc = new RecurrenceRule();
			string[] fields = input.Split( new char[] { ';' } );
			foreach( string field in fields )
			{
				string[] nv = field.Split( new char[] { '=' } );
				switch( nv[0].ToUpper() )
				{
					case "FREQ":
						switch( nv[1].ToUpper() )
						{
							case "WEEKLY":
								rpc._freq = RecurrenceTypeEnum.Weekly;
								break;
							case "MONTHLY":
								rpc._freq = RecurrenceTypeEnum.Monthly;
								break;
							case "YEARLY":
								rpc._freq = RecurrenceTypeEnum.Yearly;
								break;
							case "DAILY":
								rpc._freq = RecurrenceTypeEnum.Daily;
								break;
							default:
								return false;
						}
						break;
					case "UNTIL":
						// UNTIL is converted with an empty zone name.
						if( !IcalDateFormat.TryConvert( nv[1].ToUpper().Trim(), "", out rpc._until ) )
						{
							return false;
						}
						break;
					case "COUNT":
						if( !int.TryParse( nv[1], out rpc._count ) )
						{
							return false;
						}
						break;
					case "INTERVAL":
						if( !int.TryParse( nv[1], out rpc._interval ) )
						{
							return false;
						}
						break;
					case "BYSECOND":
						// Each value must be 0–59; a single bad value rejects the whole rule.
						string[] seconds = nv[1].Split( new char[] { ',' } );
						int second = 0;
						List<int> lsecondOccs = new List<int>();

						foreach( string s in seconds )
						{
							if( TryParse( s, 0, 59, false, out second ) )
							{
								lsecondOccs.Add( second );
							}
							else
							{
								return false;
							}
						}
						if( lsecondOccs.Count > 0 )
						{
							int cnt = rpc._startTimes.Count;
							for( int i = 0; i < cnt; i++ )
							{
								for( int j = 0; j < lsecondOccs.Count; j++ )
								{
									rpc._startTimes.Add( rpc._startTimes[ i ].AddSeconds( (double)lsecondOccs[ j ] ) );
								}
								rpc._startTimes[ i ] = rpc._startTimes[ i ].AddSeconds( (double)lsecondOccs[ 0 ] );
							}
						}
						break;
					case "BYMINUTE":
						// Each value must be 0–59; a single bad value rejects the whole rule.
						string[] minutes = nv[1].Split( new char[] { ',' } );
						int minute = 0;
						List<int> lminuteOccs = new List<int>();

						foreach( string m in minutes )
						{
							if( TryParse( m, 0, 59, false, out minute ) )
							{
								lminuteOccs.Add( minute );
							}
							else
							{
								return false;
							}
						}
						if( lminuteOccs.Count > 0 )
						{
							int cnt = rpc._startTimes.Count;
							for( int i = 0; i < cnt; i++ )
							{
								for( int j = 0; j < lminuteOccs.Count; j++ )
								{
									rpc._startTimes.Add( rpc._startTimes[ i ].AddMinutes( (double)lminuteOccs[ j ] ) );
								}
								rpc._startTimes[ i ] = rpc._startTimes[ i ].AddMinutes( (double)lminuteOccs[ 0 ] );
							}
						}
						break;
					case "BYHOUR":
						// Each value must be 0–23; a single bad value rejects the whole rule.
						string[] hours = nv[1].Split( new char[] { ',' } );
						int hour = 0;
						List<int> lhourOccs = new List<int>();

						foreach( string h in hours )
						{
							if( TryParse( h, 0, 23, false, out hour ) )
							{
								lhourOccs.Add( hour );
							}
							else
							{
								return false;
							}
						}
						if( lhourOccs.Count > 0 )
						{
							int cnt = rpc._startTimes.Count;
							for( int i = 0; i < cnt; i++ )
							{
								for( int j = 0; j < lhourOccs.Count; j++ )
								{
									rpc._startTimes.Add( rpc._startTimes[ i ].AddHours( (double)lhourOccs[ j ] ) );
								}
								rpc._startTimes[ i ] = rpc._startTimes[ i ].AddHours( (double)lhourOccs[ 0 ] );
							}
						}
						break;
					case "BYDAY":
						// Unlike the other lists, a BYDAY item that does not parse is dropped
						// silently instead of failing the rule.
						string[] days = nv[1].Split( new char[] { ',' } );
						foreach( string d in days )
						{
							ByDayEntry di = ByDayEntry.Parse( d );
							if( di != null )
							{
								rpc._byDay.Add( di );
							}
						}
						break;
					case "BYMONTHDAY":
						// Accepts 1–31, with -1 (the last day) stored as 31.
						if( !TryParse( nv[1], 1, 31, rpc._byMonthDay, true ) )
						{
							return false;
						}
						break;
					case "BYYEARDAY":
					case "BYWEEKNO":
						return false;
					case "BYMONTH":
						if( !TryParse( nv[1], 1, 12, rpc._byMonth, false ) )
						{
							return false;
						}
						break;
					case "BYSETPOS":
						// Only a single position from 1–5 or -1 is allowed, and -1 is stored as 5.
						if( !TryParse( nv[1], 1, 5, rpc._bySetPos, true ) || rpc._bySetPos.Count > 1 )
						{
							return false;
						}
						break;
					case "WKST":
						System.DayOfWeek wkst;
						if( !TryParse( nv[1], out wkst ) )
						{
							return false;
						}
						rpc._wkst = wkst;
						break;
				}
			}
			return Convert( rpc, patterns );
		}

		/// <summary>
		/// Rejects combinations that the single-pattern model cannot hold. WEEKLY allows only plain
		/// weekdays in BYDAY. DAILY allows no BYDAY, BYMONTHDAY, BYMONTH or BYSETPOS. MONTHLY
		/// forbids BYMONTH. For MONTHLY and YEARLY, when BYSETPOS is present, the BYDAY items may
		/// not carry their own ordinal other than 1.
		/// </summary>
		private static bool ValidateSimple( RecurrenceRule rpc )
		{
			switch( rpc._freq )
			{
				case RecurrenceTypeEnum.Weekly:
					{
						if( rpc._byMonthDay.Count > 0 || rpc._byMonth.Count > 0 || rpc._bySetPos.Count > 0 )
						{
							return false;
						}
						foreach( ByDayEntry di in rpc._byDay )
						{
							if( di.Ordinal != 1 )
							{
								return false;
							}
						}
						break;
					}
				case RecurrenceTypeEnum.Daily:
					if( rpc._byDay.Count > 0 || rpc._byMonthDay.Count > 0 || rpc._byMonth.Count > 0 || rpc._bySetPos.Count > 0 )
					{
						return false;
					}
					break;
				case RecurrenceTypeEnum.Monthly:
					if( rpc._byMonth.Count > 0 )
					{
						return false;
					}
					if( rpc._bySetPos.Count > 0 )
					{
						foreach( ByDayEntry di in rpc._byDay )
						{
							if( di.Ordinal != 1 )
							{
								return false;
							}
						}
					}
					break;
				case RecurrenceTypeEnum.Yearly:
					if( rpc._bySetPos.Count > 0 )
					{
						foreach( ByDayEntry di in rpc._byDay )
						{
							if( di.Ordinal != 1 )
							{
								return false;
							}
						}
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Builds a base pattern ut and adds one copy for each further BYDAY, BYMONTHDAY or BYMONTH
		/// value, since a pattern holds only one such value. Example: FREQ=MONTHLY;BYDAY=2TU,-1FR
		/// gives ut for Tuesday with WeekOfMonth cast from 2, and a copy for Friday with
		/// WeekOfMonth cast from 5.
		/// </summary>
		private static bool Convert( RecurrenceRule rpc, List<RecurrenceRulePattern> patterns )
		{
			if( !ValidateSimple( rpc ) )
			{
				return false;
			}

			List<RecurrenceRulePattern> uts = new List<RecurrenceRulePattern>();
			RecurrenceRulePattern ut = new RecurrenceRulePattern();

			uts.Add( ut );

			// COUNT wins over UNTIL when both are present; with neither, the pattern's own end
			// settings are left as they are.
			if( rpc._count != 0 )
			{
				ut.Occurrences = rpc._count;
			}
			else if( rpc._until != System.DateTime.MaxValue )
			{
				ut.PatternEndDate = rpc._until;
			}

			ut.Interval = rpc._interval;
			ut.FirstDayOfWeek = rpc._wkst;
			ut.RecurrenceType = rpc._freq;

			switch( rpc._freq )
			{
				case RecurrenceTypeEnum.Weekly:
					{
						ut.WeekDaysMask = ByDayEntry.CombineDays( rpc._byDay );
						break;
					}
				case RecurrenceTypeEnum.Monthly:
					// BYSETPOS picks the Nth occurrence of the combined weekday mask, for example
					// BYSETPOS=-1 with BYDAY=MO,TU,WE,TH,FR for the last weekday.
					if( rpc._bySetPos.Count > 0 )
					{
						ut.RecurrenceType = RecurrenceTypeEnum.MonthlyNth;
						ut.WeekOfMonth = (WeekOfMonthEnum)rpc._bySetPos[ 0 ];
						ut.WeekDaysMask = ByDayEntry.CombineDays( rpc._byDay );
					}
					else if( rpc._byDay.Count > 0 )
					{
						ut.WeekDaysMask = ToWeekDays( rpc._byDay[ 0 ].Day );
						ut.WeekOfMonth = (WeekOfMonthEnum)rpc._byDay[ 0 ].Ordinal;
						// An entry whose ordinal casts to WeekOfMonthEnum.First keeps the plain
						// Monthly type; any other ordinal becomes MonthlyNth.
						if( ut.WeekOfMonth != WeekOfMonthEnum.First )
						{
							ut.RecurrenceType = RecurrenceTypeEnum.MonthlyNth;
						}
						rpc._byDay.RemoveAt( 0 );
						while( rpc._byDay.Count > 0 )
						{
							RecurrenceRulePattern rpt = new RecurrenceRulePattern( ut );
							rpt.WeekDaysMask = ToWeekDays( rpc._byDay[ 0 ].Day );
							rpt.WeekOfMonth = (WeekOfMonthEnum)rpc._byDay[ 0 ].Ordinal;
							if( rpt.WeekOfMonth != WeekOfMonthEnum.First )
							{
								rpt.RecurrenceType = RecurrenceTypeEnum.MonthlyNth;
							}
							uts.Add( rpt );
							rpc._byDay.RemoveAt( 0 );
						}
					}
					else if( rpc._byMonthDay.Count > 0 )
					{
						ut.DayOfMonth = rpc._byMonthDay[ 0 ];
						rpc._byMonthDay.RemoveAt( 0 );
						while( rpc._byMonthDay.Count > 0 )
						{
							RecurrenceRulePattern rpt = new RecurrenceRulePattern( ut );
							rpt.DayOfMonth = rpc._byMonthDay[ 0 ];
							uts.Add( rpt );
							rpc._byMonthDay.RemoveAt( 0 );
						}
					}
					break;
				case RecurrenceTypeEnum.Yearly:
					if( rpc._bySetPos.Count > 0 )
					{
						ut.RecurrenceType = RecurrenceTypeEnum.YearlyNth;
						ut.WeekOfMonth = (WeekOfMonthEnum)rpc._bySetPos[ 0 ];
						ut.WeekDaysMask = ByDayEntry.CombineDays( rpc._byDay );
					}
					else if( rpc._byDay.Count > 0 )
					{
						ut.WeekDaysMask = ToWeekDays( rpc._byDay[ 0 ].Day );
						ut.WeekOfMonth = (WeekOfMonthEnum)rpc._byDay[ 0 ].Ordinal;
						if( ut.WeekOfMonth != WeekOfMonthEnum.First )
						{
							ut.RecurrenceType = RecurrenceTypeEnum.YearlyNth;
						}
						rpc._byDay.RemoveAt( 0 );
						while( rpc._byDay.Count > 0 )
						{
							RecurrenceRulePattern rpt = new RecurrenceRulePattern( ut );
							rpt.WeekDaysMask = ToWeekDays( rpc._byDay[ 0 ].Day );
							rpt.WeekOfMonth = (WeekOfMonthEnum)rpc._byDay[ 0 ].Ordinal;
							if( rpt.WeekOfMonth != WeekOfMonthEnum.First )
							{
								rpt.RecurrenceType = RecurrenceTypeEnum.YearlyNth;
							}
							uts.Add( rpt );
							rpc._byDay.RemoveAt( 0 );
						}
					}
					// These YEARLY blocks are independent ifs. Each copy is built from ut after
					// the earlier blocks have changed it, so copies made here include the BYDAY
					// settings already on ut.
					if( rpc._byMonthDay.Count > 0 )
					{
						ut.DayOfMonth = rpc._byMonthDay[ 0 ];
						rpc._byMonthDay.RemoveAt( 0 );
						while( rpc._byMonthDay.Count > 0 )
						{
							RecurrenceRulePattern rpt = new RecurrenceRulePattern( ut );
							rpt.DayOfMonth = rpc._byMonthDay[ 0 ];
							uts.Add( rpt );
							rpc._byMonthDay.RemoveAt( 0 );
						}
					}
					if( rpc._byMonth.Count > 0 )
					{
						ut.MonthOfYear = rpc._byMonth[ 0 ];
						rpc._byMonth.RemoveAt( 0 );
						while( rpc._byMonth.Count > 0 )
						{
							RecurrenceRulePattern rpt = new RecurrenceRulePattern( ut );
							rpt.MonthOfYear = rpc._byMonth[ 0 ];
							uts.Add( rpt );
							rpc._byMonth.RemoveAt( 0 );
						}
					}
					break;
			}
			if( rpc._startTimes.Count > 0 )
			{
				foreach( RecurrenceRulePattern ute in patterns )
				{
					ute.StartTime = rpc._startTimes[ 0 ];
				}
			}

			if( rpc._startTimes.Count > 1 )
			{
				int cnt = patterns.Count;
				for( int i = 1; i < rpc._startTimes.Count; i++ )
				{
					for( int j = 0; j < cnt; j++ )
					{
						RecurrenceRulePattern ute = new RecurrenceRulePattern( patterns[ j ] );
						ute.StartTime = rpc._startTimes[ i ];
						patterns.Add( ute );
					}
				}
			}
			// COUNT cannot be shared across several patterns, so a rule that expanded into more
			// than one pattern and has COUNT is rejected before uts reaches the caller.
			if( uts.Count > 1 && rpc._count > 0 )
			{
				return false;
			}

			patterns.AddRange( uts );
			return true;
		}

		public static WeekDaysEnum ToWeekDays( System.DayOfWeek d )
		{
			switch( d )
			{
				case System.DayOfWeek.Friday:
					return WeekDaysEnum.Friday;
				case System.DayOfWeek.Monday:
					return WeekDaysEnum.Monday;
				case System.DayOfWeek.Saturday:
					return WeekDaysEnum.Saturday;
				case System.DayOfWeek.Sunday:
					return WeekDaysEnum.Sunday;
				case System.DayOfWeek.Thursday:
					return WeekDaysEnum.Thursday;
				case System.DayOfWeek.Tuesday:
					return WeekDaysEnum.Tuesday;
				case System.DayOfWeek.Wednesday:
					return WeekDaysEnum.Wednesday;
			}
			return WeekDaysEnum.None;
		}

		/// <summary>
		/// Lowercases and trims, then parses an integer in [min, max]. When negOne is set, -1 is
		/// also accepted and stored as Math.Max(max, 5). Examples: max 4 gives 5, max 5 gives 5,
		/// and max 31 gives 31.
		/// </summary>
		private static bool TryParse( string val, int min, int max, bool negOne, out int result )
		{
			val = val.ToLower().Trim();
			if( int.TryParse( val, out result ) )
			{
				if( ( negOne && result == -1 ) || ( result >= min && result <= max ) )
				{
					// -1 is the last: the fifth instance or position, or the last day of a month.
					if( result == -1 )
					{
						result = Math.Max( max, 5 );
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Parses a comma list and appends each value in order. On the first bad item it returns
		/// false, and the values added before it stay in results.
		/// </summary>
		private static bool TryParse( string val, int min, int max, List<int> results, bool negOne )
		{
			string[] nr = val.Split( new char[] { ',' } );
			int r = 0;

			foreach( string nv in nr )
			{
				if( TryParse( nv, min, max, negOne, out r ) )
				{
					results.Add( r );
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Matches the two-letter iCalendar day codes, ignoring case and surrounding spaces; on
		/// failure day is left as Monday.
		/// </summary>
		private static bool TryParse( string val, out System.DayOfWeek day )
		{
			day = System.DayOfWeek.Monday;
			val = val.ToUpper().Trim();
			switch( val )
			{
				case "MO":
					day = System.DayOfWeek.Monday;
					break;
				case "SU":
					day = System.DayOfWeek.Sunday;
					break;
				case "TU":
					day = System.DayOfWeek.Tuesday;
					break;
				case "WE":
					day = System.DayOfWeek.Wednesday;
					break;
				case "TH":
					day = System.DayOfWeek.Thursday;
					break;
				case "FR":
					day = System.DayOfWeek.Friday;
					break;
				case "SA":
					day = System.DayOfWeek.Saturday;
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Writes one RRULE line and then, if needed, EXDATE and RDATE lines. Workdays is written
		/// as WEEKLY using the work days from pat.Info. INTERVAL is written only above 1, since the
		/// parser's default is 1. COUNT is written when Occurrences is positive and UNTIL
		/// otherwise, but neither is written when NoEndDate is set.
		/// </summary>
		internal static void WriteRule( StreamWriter sw, RecurrencePattern pat )
		{
			string sb = "RRULE:FREQ=";

			switch( pat.RecurrenceType )
			{
				case RecurrenceTypeEnum.Daily:
					sb += "DAILY";
					break;
				case RecurrenceTypeEnum.Monthly:
					sb += "MONTHLY";
					sb += ";BYMONTHDAY=" + pat.DayOfMonth.ToString(); ;
					break;
				case RecurrenceTypeEnum.MonthlyNth:
					sb += "MONTHLY";
					sb += GetNthString( pat );
					sb += GetDays( pat.GetDaysOfWeek() );
					break;
				case RecurrenceTypeEnum.Workdays:
					sb += "WEEKLY";
					sb += GetDays( pat.Info.WorkDays );
					break;
				case RecurrenceTypeEnum.Weekly:
					sb += "WEEKLY";
					sb += GetDays( pat.GetDaysOfWeek() );
					break;
				case RecurrenceTypeEnum.Yearly:
					sb += "YEARLY";
					sb += ";BYMONTHDAY=" + pat.DayOfMonth.ToString();
					sb += ";BYMONTH=" + pat.MonthOfYear.ToString();
					break;
				case RecurrenceTypeEnum.YearlyNth:
					sb += "YEARLY";
					sb += ";BYMONTH=" + pat.MonthOfYear.ToString();
					sb += GetNthString( pat );
					sb += GetDays( pat.GetDaysOfWeek() );
					break;
			}
			if( pat.Interval > 1 )
			{
				sb += ";INTERVAL=" + pat.Interval.ToString();
			}
			if( !pat.NoEndDate )
			{
				if( pat.Occurrences > 0 )
				{
					sb += ";COUNT=" + pat.Occurrences.ToString();
				}
				else
				{
					sb += ";UNTIL=" + IcalDateFormat.Convert( pat.PatternEndDate );
				}
			}

			sw.WriteLine( sb );
			if( pat.RemovedOccurrences.Count > 0 || pat.Exceptions.Count > 0 )
			{
				// Each removed occurrence and exception is listed at its own date combined with
				// the parent appointment's time of day, with the default zone key as TZID.
				string ed = "EXDATE;TZID=" + IcalTimeZone.GetDefaultKeyName() + ":";
				foreach( Appointment a in pat.RemovedOccurrences )
				{
					ed += IcalDateFormat.Convert( a.Start.Date.Add( pat.ParentAppointment.Start.TimeOfDay ) ) + ",";
				}

				foreach( Appointment a in pat.Exceptions )
				{
					ed += IcalDateFormat.Convert( a.Start.Date.Add( pat.ParentAppointment.Start.TimeOfDay ) ) + ",";
				}
				// Drops the trailing comma left by the loops.
				sw.WriteLine( ed.Substring( 0, ed.Length - 1 ) );
			}
			if( pat.Exceptions.Count > 0 )
			{
				// Exceptions are also written as RDATE at their actual start times, so each one
				// appears in both EXDATE and RDATE.
				string ed = "RDATE;TZID=" + IcalTimeZone.GetDefaultKeyName() + ":";
				foreach( Appointment a in pat.Exceptions )
				{
					ed += IcalDateFormat.Convert( a.Start ) + ",";
				}
				sw.WriteLine( ed.Substring( 0, ed.Length - 1 ) );
			}
		}

		/// <summary>
		/// Emits the days in a fixed order (FR, MO, SA, SU, TH, TU, WE), whatever order the list
		/// has, then trims the last comma. Example: Monday and Friday give ";BYDAY=FR,MO".
		/// </summary>
		private static string GetDays( List<System.DayOfWeek> wd )
		{
			string s = ";BYDAY=";
			if( wd.Contains( System.DayOfWeek.Friday ) )
			{
				s += "FR,";
			}

			if( wd.Contains( System.DayOfWeek.Monday ) )
			{
				s += "MO,";
			}

			if( wd.Contains( System.DayOfWeek.Saturday ) )
			{
				s += "SA,";
			}

			if( wd.Contains( System.DayOfWeek.Sunday ) )
			{
				s += "SU,";
			}

			if( wd.Contains( System.DayOfWeek.Thursday ) )
			{
				s += "TH,";
			}

			if( wd.Contains( System.DayOfWeek.Tuesday ) )
			{
				s += "TU,";
			}

			if( wd.Contains( System.DayOfWeek.Wednesday ) )
			{
				s += "WE,";
			}

			s = s.Substring( 0, s.Length - 1 );
			return s;
		}

		/// <summary>
		/// Last is written as -1, which ParseRule reads back as position 5; any other instance is
		/// written as its integer value.
		/// </summary>
		private static string GetNthString( RecurrencePattern pat )
		{
			string r;
			if( pat.Instance == WeekOfMonthEnum.Last )
			{
				r = ";BYSETPOS=-1";
			}
			else
			{
				r = ";BYSETPOS=" + ( (int)pat.Instance ).ToString();
			}
			return r;
		}
	}
}
