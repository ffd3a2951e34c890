using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace C1.C1Schedule
{
	/// <summary>
	/// Reads and writes the pieces of an iCalendar (RFC 5545) file that <see cref="VCalendarFormat"/>
	/// leaves to it: events, alarms, date lists, line folding.
	/// </summary>
	internal static class VCalendarHelper
	{
		// RFC 5545 3.1: content lines are folded after 75 octets.
		private const int MaxLineOctets = 75;

		/// <summary>
		/// Writes the appointment as a VEVENT block: times in the local zone (TZID), or dates for
		/// all-day events, the texts, categories, resources, busy status, contacts, the recurrence
		/// rule and a VALARM for the reminder.
		/// </summary>
		internal static void WriteEvent(StreamWriter writer, Appointment app)
		{
			writer.WriteLine("BEGIN:VEVENT");
			writer.WriteLine("UID:" + app.Id.ToString());
			writer.WriteLine("DTSTAMP:" + DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture));
			if (app.AllDayEvent)
			{
				writer.WriteLine("DTSTART;VALUE=DATE:" + app.Start.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
				writer.WriteLine("DTEND;VALUE=DATE:" + app.End.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
			}
			else
			{
				string tz = IcalTimeZone.GetDefaultKeyName();
				writer.WriteLine("DTSTART;TZID=" + tz + ":" + IcalDateFormat.Convert(app.Start));
				writer.WriteLine("DTEND;TZID=" + tz + ":" + IcalDateFormat.Convert(app.End));
			}
			writer.WriteLine("SUMMARY:" + Escape(app.Subject));
			if (app.Body.Length > 0)
				writer.WriteLine("DESCRIPTION:" + Escape(app.Body));
			if (app.Location.Length > 0)
				writer.WriteLine("LOCATION:" + Escape(app.Location));
			writer.WriteLine(app.Private ? "CLASS:PRIVATE" : "CLASS:PUBLIC");
			switch (app.Importance)
			{
				case ImportanceEnum.High:
					writer.WriteLine("PRIORITY:1");
					break;
				case ImportanceEnum.Low:
					writer.WriteLine("PRIORITY:9");
					break;
				default:
					writer.WriteLine("PRIORITY:5");
					break;
			}
			WriteNames<Category>(writer, "CATEGORIES:", app.Categories);
			WriteNames<Resource>(writer, "RESOURCES:", app.Resources);
			Status status = app.BusyStatus;
			if (status != null)
			{
				writer.WriteLine("STATUS:" + Escape(status.Text));
				writer.WriteLine(status.StatusType == StatusTypeEnum.Free ? "TRANSP:TRANSPARENT" : "TRANSP:OPAQUE");
			}
			if (app.Links != null)
			{
				foreach (Contact contact in app.Links)
					writer.WriteLine("CONTACT:" + Escape(contact.Text));
			}
			if (app.IsRecurring)
				RecurrenceRule.WriteRule(writer, app.GetRecurrencePattern());
			if (app.ReminderSet)
			{
				writer.WriteLine("BEGIN:VALARM");
				writer.WriteLine("TRIGGER:" + ConvertDuration(-app.ReminderTimeBeforeStart));
				writer.WriteLine("ACTION:DISPLAY");
				writer.WriteLine("DESCRIPTION:" + Escape(app.Subject));
				writer.WriteLine("END:VALARM");
			}
			writer.WriteLine("END:VEVENT");
		}

		private static void WriteNames<T>(StreamWriter writer, string name, BaseList<T> list)
			where T : BaseObject
		{
			if (list == null || list.Count == 0)
				return;
			StringBuilder sb = new StringBuilder(name);
			for (int i = 0; i < list.Count; i++)
			{
				if (i > 0)
					sb.Append(',');
				sb.Append(Escape(list[i].Text));
			}
			writer.WriteLine(sb.ToString());
		}

		/// <summary>
		/// Escapes a text value (RFC 5545 3.3.11) the way the reader undoes it.
		/// </summary>
		private static string Escape(string text)
		{
			return text.Replace(",", "\\,").Replace(";", "\\;").Replace("\r", "\\r").Replace("\n", "\\n");
		}

		/// <summary>
		/// Writes a duration value (RFC 5545 3.3.6), e.g. -PT15M or P1DT2H.
		/// </summary>
		internal static string ConvertDuration(TimeSpan span)
		{
			StringBuilder sb = new StringBuilder();
			if (span < TimeSpan.Zero)
			{
				sb.Append('-');
				span = span.Negate();
			}
			sb.Append('P');
			if (span.Days > 0)
				sb.Append(span.Days.ToString(CultureInfo.InvariantCulture)).Append('D');
			if (span.Hours > 0 || span.Minutes > 0 || span.Seconds > 0 || span.Days == 0)
			{
				sb.Append('T');
				if (span.Hours > 0)
					sb.Append(span.Hours.ToString(CultureInfo.InvariantCulture)).Append('H');
				if (span.Minutes > 0)
					sb.Append(span.Minutes.ToString(CultureInfo.InvariantCulture)).Append('M');
				if (span.Seconds > 0 || (span.Hours == 0 && span.Minutes == 0))
					sb.Append(span.Seconds.ToString(CultureInfo.InvariantCulture)).Append('S');
			}
			return sb.ToString();
		}

		/// <summary>
		/// Writes the end of the calendar and flushes the writer.
		/// </summary>
		internal static void WriteCalendarEnd(StreamWriter writer)
		{
			writer.WriteLine("END:VCALENDAR");
			writer.Flush();
		}

		/// <summary>
		/// Copies the written calendar to the output stream as UTF-8 lines ended by CRLF, folding
		/// lines longer than 75 octets (RFC 5545 3.1). The output stream stays open.
		/// </summary>
		internal static void WriteFolded(MemoryStream source, Stream output)
		{
			source.Position = 0;
			Encoding utf8 = new UTF8Encoding(false);
			StreamReader reader = new StreamReader(source, Encoding.UTF8, true);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				int octets = 0;
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < line.Length; i++)
				{
					int len = char.IsHighSurrogate(line[i]) && i + 1 < line.Length ? 2 : 1;
					int charOctets = utf8.GetByteCount(line.ToCharArray(i, len));
					if (octets + charOctets > MaxLineOctets)
					{
						sb.Append("\r\n ");
						octets = 1;
					}
					sb.Append(line, i, len);
					octets += charOctets;
					i += len - 1;
				}
				sb.Append("\r\n");
				byte[] bytes = utf8.GetBytes(sb.ToString());
				output.Write(bytes, 0, bytes.Length);
			}
			output.Flush();
		}

		/// <summary>
		/// Copies the calendar from the input stream into <paramref name="target"/> with folded
		/// lines joined again (RFC 5545 3.1), and rewinds the copy. The input stays open.
		/// </summary>
		internal static void ReadUnfolded(Stream input, MemoryStream target)
		{
			StreamReader reader = new StreamReader(input, Encoding.UTF8, true, 4096, true);
			StreamWriter writer = new StreamWriter(target, new UTF8Encoding(false), 4096, true);
			string pending = null;
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				if (line.Length > 0 && (line[0] == ' ' || line[0] == '\t') && pending != null)
				{
					pending += line.Substring(1);
					continue;
				}
				if (pending != null)
					writer.WriteLine(pending);
				pending = line;
			}
			if (pending != null)
				writer.WriteLine(pending);
			writer.Flush();
			target.Position = 0;
		}

		/// <summary>
		/// Parses a DATE or DATE-TIME value with its parameters (TZID, VALUE), see <see cref="IcalDateFormat.TryConvert(string, string, out DateTime)"/>.
		/// </summary>
		internal static bool TryParseDate(string value, string parameters, out DateTime result)
		{
			return IcalDateFormat.TryConvert(value, parameters, out result);
		}

		/// <summary>
		/// Parses a comma-separated list of dates (RDATE, EXDATE) into <paramref name="dates"/>;
		/// false if any item does not parse.
		/// </summary>
		internal static bool TryParseDateList(string value, List<DateTime> dates, string parameters)
		{
			bool ok = true;
			foreach (string item in value.Split(','))
			{
				DateTime date;
				if (IcalDateFormat.TryConvert(item.Trim(), parameters, out date))
					dates.Add(date);
				else
					ok = false;
			}
			return ok;
		}

		/// <summary>
		/// Reads a VALARM block up to END:VALARM: a TRIGGER duration sets the reminder of the
		/// appointment that much before its start. A trigger at an absolute time leaves the
		/// default reminder time. False if the block does not end or the trigger does not parse.
		/// </summary>
		internal static bool ReadAlarm(StreamReader reader, Appointment app)
		{
			TimeSpan before = app.ReminderTimeBeforeStart;
			for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
			{
				int colon = line.IndexOf(':');
				if (colon <= 0)
					continue;
				string head = line.Substring(0, colon).ToUpperInvariant();
				string value = line.Substring(colon + 1).Trim();
				string name = head.Split(';')[0];
				if (name == "END" && value.ToUpperInvariant() == "VALARM")
				{
					app.ReminderTimeBeforeStart = before;
					app.ReminderSet = true;
					return true;
				}
				if (name == "TRIGGER")
				{
					if (head.Contains("VALUE=DATE-TIME"))
						continue;
					TimeSpan trigger;
					if (!IcalDateFormat.TryConvert(value, out trigger))
						return false;
					before = trigger.Negate();
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Converts DATE, DATE-TIME and DURATION values of RFC 5545.
	/// </summary>
	internal static class IcalDateFormat
	{
		private static readonly Regex durationRegex = new Regex(
			@"^(?<sign>[+-])?P(?:(?<w>\d+)W)?(?:(?<d>\d+)D)?(?:T(?:(?<h>\d+)H)?(?:(?<m>\d+)M)?(?:(?<s>\d+)S)?)?$",
			RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>
		/// Writes a local DATE-TIME value, e.g. 20240305T093000.
		/// </summary>
		internal static string Convert(DateTime value)
		{
			return value.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Parses a DATE (20240305) or DATE-TIME (20240305T093000, or with Z for UTC) value into
		/// local time. <paramref name="parameters"/> holds the property parameters (e.g.
		/// "TZID=Europe/Berlin" or "VALUE=DATE"): a time given in a zone is converted from that
		/// zone, one given in UTC from UTC; a time without either is floating and taken as it is.
		/// </summary>
		internal static bool TryConvert(string value, string parameters, out DateTime result)
		{
			result = DateTime.MinValue;
			if (value == null)
				return false;
			value = value.Trim();
			bool utc = value.EndsWith("Z", StringComparison.OrdinalIgnoreCase);
			if (utc)
				value = value.Substring(0, value.Length - 1);
			DateTime parsed;
			string[] formats = { "yyyyMMdd'T'HHmmss", "yyyyMMdd'T'HHmm", "yyyyMMdd" };
			if (!DateTime.TryParseExact(value.ToUpperInvariant(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
				return false;
			if (value.Length == 8)
			{
				result = parsed;
				return true;
			}
			if (utc)
			{
				result = DateTime.SpecifyKind(DateTime.SpecifyKind(parsed, DateTimeKind.Utc).ToLocalTime(), DateTimeKind.Unspecified);
				return true;
			}
			TimeZoneInfo zone = IcalTimeZone.Find(GetTzid(parameters));
			if (zone != null && zone.Id != TimeZoneInfo.Local.Id)
			{
				try
				{
					parsed = DateTime.SpecifyKind(TimeZoneInfo.ConvertTime(parsed, zone, TimeZoneInfo.Local), DateTimeKind.Unspecified);
				}
				catch (ArgumentException)
				{
					// A time that does not exist in the zone (skipped by a daylight change) stays as written.
				}
			}
			result = parsed;
			return true;
		}

		/// <summary>
		/// Gets the TZID parameter from a parameter list such as "TZID=Europe/Berlin;VALUE=DATE-TIME".
		/// </summary>
		private static string GetTzid(string parameters)
		{
			if (string.IsNullOrEmpty(parameters))
				return null;
			foreach (string p in parameters.Split(';'))
			{
				string s = p.Trim();
				if (s.StartsWith("TZID=", StringComparison.OrdinalIgnoreCase))
					return s.Substring(5).Trim('"');
			}
			return null;
		}

		/// <summary>
		/// Parses a DURATION value such as -PT15M, P1W or P1DT2H30M.
		/// </summary>
		internal static bool TryConvert(string value, out TimeSpan result)
		{
			result = TimeSpan.Zero;
			if (value == null)
				return false;
			Match m = durationRegex.Match(value.Trim());
			if (!m.Success || value.Trim().EndsWith("T", StringComparison.OrdinalIgnoreCase)
				|| !(m.Groups["w"].Success || m.Groups["d"].Success || m.Groups["h"].Success || m.Groups["m"].Success || m.Groups["s"].Success))
				return false;
			result = new TimeSpan(Number(m, "w") * 7 + Number(m, "d"), Number(m, "h"), Number(m, "m"), Number(m, "s"));
			if (m.Groups["sign"].Value == "-")
				result = result.Negate();
			return true;
		}

		private static int Number(Match m, string group)
		{
			return m.Groups[group].Success ? int.Parse(m.Groups[group].Value, CultureInfo.InvariantCulture) : 0;
		}
	}

	/// <summary>
	/// Writes the local time zone as a VTIMEZONE block and reads VTIMEZONE blocks of imported
	/// files, so that times given with their TZID convert to local time.
	/// </summary>
	internal static class IcalTimeZone
	{
		private static readonly Dictionary<string, TimeZoneInfo> zones = new Dictionary<string, TimeZoneInfo>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Gets the TZID this machine's time zone is written under.
		/// </summary>
		internal static string GetDefaultKeyName()
		{
			TimeZoneInfo local = TimeZoneInfo.Local;
			return string.IsNullOrEmpty(local.Id) ? local.StandardName : local.Id;
		}

		/// <summary>
		/// Finds the zone of a TZID: a zone read from a VTIMEZONE block, else a system zone of
		/// that id, else null.
		/// </summary>
		internal static TimeZoneInfo Find(string tzid)
		{
			if (string.IsNullOrEmpty(tzid))
				return null;
			lock (zones)
			{
				TimeZoneInfo zone;
				if (zones.TryGetValue(tzid, out zone))
					return zone;
			}
			if (tzid == GetDefaultKeyName())
				return TimeZoneInfo.Local;
			try
			{
				return TimeZoneInfo.FindSystemTimeZoneById(tzid);
			}
			catch (TimeZoneNotFoundException)
			{
				return null;
			}
			catch (InvalidTimeZoneException)
			{
				return null;
			}
		}

		/// <summary>
		/// Writes the local time zone as a VTIMEZONE block: its standard time and, if it has
		/// daylight saving time this year, the yearly changes between the two.
		/// </summary>
		internal static void WriteLocalZone(StreamWriter writer)
		{
			TimeZoneInfo local = TimeZoneInfo.Local;
			DateTime today = DateTime.Today;
			TimeZoneInfo.AdjustmentRule current = null;
			foreach (TimeZoneInfo.AdjustmentRule rule in local.GetAdjustmentRules())
			{
				if (rule.DateStart <= today && today <= rule.DateEnd && rule.DaylightDelta != TimeSpan.Zero)
					current = rule;
			}
			TimeSpan standard = local.BaseUtcOffset;
			writer.WriteLine("BEGIN:VTIMEZONE");
			writer.WriteLine("TZID:" + GetDefaultKeyName());
			if (current == null || !local.SupportsDaylightSavingTime)
			{
				writer.WriteLine("BEGIN:STANDARD");
				writer.WriteLine("DTSTART:16010101T000000");
				writer.WriteLine("TZOFFSETFROM:" + FormatOffset(standard));
				writer.WriteLine("TZOFFSETTO:" + FormatOffset(standard));
				writer.WriteLine("END:STANDARD");
			}
			else
			{
				TimeSpan daylight = standard + current.DaylightDelta;
				WriteObservance(writer, "STANDARD", current.DaylightTransitionEnd, daylight, standard, today.Year);
				WriteObservance(writer, "DAYLIGHT", current.DaylightTransitionStart, standard, daylight, today.Year);
			}
			writer.WriteLine("END:VTIMEZONE");
		}

		private static void WriteObservance(StreamWriter writer, string name, TimeZoneInfo.TransitionTime t, TimeSpan from, TimeSpan to, int year)
		{
			writer.WriteLine("BEGIN:" + name);
			writer.WriteLine("DTSTART:" + IcalDateFormat.Convert(TransitionDate(t, year).Add(t.TimeOfDay.TimeOfDay)));
			if (t.IsFixedDateRule)
				writer.WriteLine("RRULE:FREQ=YEARLY;BYMONTHDAY=" + t.Day.ToString(CultureInfo.InvariantCulture)
					+ ";BYMONTH=" + t.Month.ToString(CultureInfo.InvariantCulture));
			else
				writer.WriteLine("RRULE:FREQ=YEARLY;BYDAY=" + (t.Week == 5 ? "-1" : t.Week.ToString(CultureInfo.InvariantCulture))
					+ DayCode(t.DayOfWeek) + ";BYMONTH=" + t.Month.ToString(CultureInfo.InvariantCulture));
			writer.WriteLine("TZOFFSETFROM:" + FormatOffset(from));
			writer.WriteLine("TZOFFSETTO:" + FormatOffset(to));
			writer.WriteLine("END:" + name);
		}

		/// <summary>
		/// Gets the date of a transition in the year: a fixed date, or the n-th (5 = last)
		/// weekday of the month.
		/// </summary>
		internal static DateTime TransitionDate(TimeZoneInfo.TransitionTime t, int year)
		{
			if (t.IsFixedDateRule)
				return new DateTime(year, t.Month, Math.Min(t.Day, DateTime.DaysInMonth(year, t.Month)));
			DateTime first = new DateTime(year, t.Month, 1);
			DateTime day = first.AddDays(((int)t.DayOfWeek - (int)first.DayOfWeek + 7) % 7).AddDays((t.Week - 1) * 7);
			while (day.Month != t.Month)
				day = day.AddDays(-7);
			return day;
		}

		private static readonly string[] dayCodes = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };

		private static string DayCode(DayOfWeek day)
		{
			return dayCodes[(int)day];
		}

		private static string FormatOffset(TimeSpan offset)
		{
			string sign = offset < TimeSpan.Zero ? "-" : "+";
			offset = offset.Duration();
			return sign + offset.Hours.ToString("00", CultureInfo.InvariantCulture) + offset.Minutes.ToString("00", CultureInfo.InvariantCulture);
		}

		private static bool TryParseOffset(string value, out TimeSpan offset)
		{
			offset = TimeSpan.Zero;
			value = value.Trim();
			if (value.Length != 5 && value.Length != 7)
				return false;
			int h, m, s = 0;
			if (!int.TryParse(value.Substring(1, 2), NumberStyles.None, CultureInfo.InvariantCulture, out h)
				|| !int.TryParse(value.Substring(3, 2), NumberStyles.None, CultureInfo.InvariantCulture, out m)
				|| (value.Length == 7 && !int.TryParse(value.Substring(5, 2), NumberStyles.None, CultureInfo.InvariantCulture, out s)))
				return false;
			offset = new TimeSpan(h, m, s);
			if (value[0] == '-')
				offset = offset.Negate();
			else if (value[0] != '+')
				return false;
			return true;
		}

		// One STANDARD or DAYLIGHT part of a VTIMEZONE block.
		private class Observance
		{
			internal DateTime Start;
			internal TimeSpan OffsetTo;
			internal string Rule;
		}

		/// <summary>
		/// Reads a VTIMEZONE block (after its BEGIN line, up to END:VTIMEZONE) and registers the
		/// zone under its TZID for the times of the events that follow. The latest STANDARD and
		/// DAYLIGHT parts give the zone's offsets and its yearly changes. False if the block is
		/// not valid.
		/// </summary>
		internal static bool ReadZone(StreamReader reader, C1ScheduleStorage storage)
		{
			string tzid = null;
			Observance standard = null, daylight = null, part = null;
			bool isDaylight = false;
			for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
			{
				int colon = line.IndexOf(':');
				if (colon <= 0)
					continue;
				string name = line.Substring(0, colon).Split(';')[0].Trim().ToUpperInvariant();
				string value = line.Substring(colon + 1).Trim();
				switch (name)
				{
					case "TZID":
						tzid = value;
						break;
					case "BEGIN":
						part = new Observance();
						isDaylight = value.ToUpperInvariant() == "DAYLIGHT";
						break;
					case "DTSTART":
						if (part != null && !IcalDateFormat.TryConvert(value.TrimEnd('Z', 'z'), null, out part.Start))
							return false;
						break;
					case "TZOFFSETTO":
						if (part != null && !TryParseOffset(value, out part.OffsetTo))
							return false;
						break;
					case "RRULE":
						if (part != null)
							part.Rule = value.ToUpperInvariant();
						break;
					case "END":
						if (value.ToUpperInvariant() == "VTIMEZONE")
							return Register(tzid, standard ?? daylight, standard != null ? daylight : null);
						if (part != null)
						{
							if (isDaylight)
							{
								if (daylight == null || part.Start >= daylight.Start)
									daylight = part;
							}
							else if (standard == null || part.Start >= standard.Start)
								standard = part;
							part = null;
						}
						break;
				}
			}
			return false;
		}

		private static bool Register(string tzid, Observance standard, Observance daylight)
		{
			if (string.IsNullOrEmpty(tzid) || standard == null)
				return false;
			TimeZoneInfo zone;
			if (daylight == null || daylight.OffsetTo == standard.OffsetTo)
				zone = TimeZoneInfo.CreateCustomTimeZone(tzid, standard.OffsetTo, tzid, tzid);
			else
			{
				TimeZoneInfo.TransitionTime start, end;
				if (!TryGetTransition(daylight, out start) || !TryGetTransition(standard, out end))
					return false;
				TimeZoneInfo.AdjustmentRule rule = TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(
					DateTime.MinValue.Date, DateTime.MaxValue.Date, daylight.OffsetTo - standard.OffsetTo, start, end);
				zone = TimeZoneInfo.CreateCustomTimeZone(tzid, standard.OffsetTo, tzid, tzid, tzid,
					new TimeZoneInfo.AdjustmentRule[] { rule });
			}
			lock (zones)
				zones[tzid] = zone;
			return true;
		}

		/// <summary>
		/// Makes the yearly transition of a part from its RRULE (BYMONTH with BYDAY such as 2SU or
		/// -1SU, or BYMONTHDAY), or from its DTSTART date when it has none.
		/// </summary>
		private static bool TryGetTransition(Observance part, out TimeZoneInfo.TransitionTime transition)
		{
			transition = default(TimeZoneInfo.TransitionTime);
			DateTime time = new DateTime(1, 1, 1).Add(part.Start.TimeOfDay);
			int month = part.Start.Month;
			if (part.Rule == null)
			{
				transition = TimeZoneInfo.TransitionTime.CreateFixedDateRule(time, month, part.Start.Day);
				return true;
			}
			string byDay = null;
			int monthDay = 0;
			foreach (string field in part.Rule.Split(';'))
			{
				string[] nv = field.Split('=');
				if (nv.Length != 2)
					continue;
				if (nv[0] == "BYMONTH" && !int.TryParse(nv[1], out month))
					return false;
				if (nv[0] == "BYDAY")
					byDay = nv[1];
				if (nv[0] == "BYMONTHDAY" && !int.TryParse(nv[1], out monthDay))
					return false;
			}
			if (byDay == null)
			{
				transition = TimeZoneInfo.TransitionTime.CreateFixedDateRule(time, month, monthDay > 0 ? monthDay : part.Start.Day);
				return true;
			}
			int dayIndex = Array.IndexOf(dayCodes, byDay.Substring(Math.Max(0, byDay.Length - 2)));
			if (dayIndex < 0)
				return false;
			int week;
			string n = byDay.Substring(0, byDay.Length - 2);
			if (n.Length == 0)
				week = (part.Start.Day - 1) / 7 + 1;
			else if (!int.TryParse(n, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out week))
				return false;
			if (week < 0 || week > 5)
				week = 5;
			transition = TimeZoneInfo.TransitionTime.CreateFloatingDateRule(time, month, week == 0 ? 1 : week, (DayOfWeek)dayIndex);
			return true;
		}
	}
}
