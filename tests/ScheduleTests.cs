/*
 * Builds recurring appointments from iCal RRULE text and checks the dates they expand to, then
 * checks time-zone and period parsing and an XML round trip of one appointment. Pattern applies a
 * parsed rule to the pattern of a new one-hour appointment, and Expand first creates a
 * CalendarInfo with FirstDate and WeekStart set, then asks for the occurrence dates in a range.
 * Series start at 9:00 while the expected dates are midnight values, so the returned occurrence
 * dates carry no time of day.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using C1.C1Schedule;
using Xunit;

namespace C1.Tests
{
	public class ScheduleTests
	{
		// An appointment made recurring by an RRULE the way the iCal import does it.
		static RecurrencePattern Pattern(string rrule, DateTime start, CalendarInfo info)
		{
			// ParseRule returns true and adds the parsed rule to this list, and only the first
			// rule in the list is applied.
			List<RecurrenceRulePattern> rules = new List<RecurrenceRulePattern>();
			Assert.True(RecurrenceRule.ParseRule(rrule, rules));
			Appointment app = new Appointment(start, TimeSpan.FromHours(1), "Series");
			RecurrencePattern pattern = app.GetRecurrencePattern();
			// Expand passes the same CalendarInfo here and to GetOccurrenceDates, so the week
			// start it sets is in effect both when the rule is applied and when it is expanded.
			rules[0].ApplyTo(pattern, info);
			return pattern;
		}

		static List<DateTime> Expand(string rrule, DateTime start, DateTime from, DateTime to, DayOfWeek weekStart = DayOfWeek.Sunday)
		{
			CalendarInfo info = new CalendarInfo();
			info.FirstDate = from;
			info.WeekStart = weekStart;
			return Pattern(rrule, start, info).GetOccurrenceDates(from, to, info);
		}

		/// <summary>
		/// Each case gives a rule, a start day, the first day of the week and the expected dates,
		/// separated by spaces.
		/// </summary>
		[Theory]
		// Every second week on Monday and Wednesday, from Monday 1 Jan 2024 until 1 Feb.
		[InlineData("FREQ=WEEKLY;INTERVAL=2;BYDAY=MO,WE;UNTIL=20240201", "2024-01-01", DayOfWeek.Sunday, "2024-01-01 2024-01-03 2024-01-15 2024-01-17 2024-01-29 2024-01-31")]
		// Every second week on Sunday in weeks that start on Monday: the start's week began six days before it.
		[InlineData("FREQ=WEEKLY;INTERVAL=2;BYDAY=SU;COUNT=3", "2024-01-07", DayOfWeek.Monday, "2024-01-07 2024-01-21 2024-02-04")]
		// Every 5 months on the 5th, across the turn of the year.
		[InlineData("FREQ=MONTHLY;INTERVAL=5;BYMONTHDAY=5;COUNT=4", "2024-11-05", DayOfWeek.Sunday, "2024-11-05 2025-04-05 2025-09-05 2026-02-05")]
		// On the last day of every month.
		[InlineData("FREQ=MONTHLY;BYMONTHDAY=-1;COUNT=3", "2024-01-31", DayOfWeek.Sunday, "2024-01-31 2024-02-29 2024-03-31")]
		public void RuleFromICalTextExpandsToTheRightDates(string rrule, string start, DayOfWeek weekStart, string dates)
		{
			// The range runs from one month before the start to two years after it; for the
			// 5-monthly case that reaches November 2026, past its last date of 5 February 2026.
			DateTime first = DateTime.Parse(start).AddHours(9);
			Assert.Equal(Array.ConvertAll(dates.Split(' '), DateTime.Parse),
				Expand(rrule, first, first.AddMonths(-1), first.AddYears(2), weekStart));
		}

		/// <summary>
		/// With a 3-day interval from 27 Feb 2024, the three occurrences are 27 Feb, 1 Mar (2024 is
		/// a leap year) and 4 Mar, and the range starting on 1 Mar leaves out the first.
		/// </summary>
		[Fact]
		public void RuleWithCountStopsAfterThatManyOccurrences()
		{
			// The count includes the occurrences before the range asked for.
			Assert.Equal(new[] { new DateTime(2024, 3, 1), new DateTime(2024, 3, 4) },
				Expand("FREQ=DAILY;INTERVAL=3;COUNT=3", new DateTime(2024, 2, 27, 9, 0, 0),
					new DateTime(2024, 3, 1), new DateTime(2024, 4, 1)));
			// The rule itself answers for the first two days only.
			List<RecurrenceRulePattern> rules = new List<RecurrenceRulePattern>();
			Assert.True(RecurrenceRule.ParseRule("FREQ=DAILY;COUNT=2", rules));
			// Here the rule is tested on its own, with no appointment: PatternStartDate is set
			// directly, and COUNT=2 then allows 1 and 2 March only.
			rules[0].PatternStartDate = new DateTime(2024, 3, 1);
			CalendarInfo info = new CalendarInfo();
			Assert.True(rules[0].IsOccurrence(new DateTime(2024, 3, 1), info));
			Assert.True(rules[0].IsOccurrence(new DateTime(2024, 3, 2), info));
			Assert.False(rules[0].IsOccurrence(new DateTime(2024, 3, 3), info));
		}

		[Fact]
		public void MonthlyRuleOnTheLastFridayExpandsToTheRightDates()
		{
			// BYSETPOS=-1 takes the last Friday of each month, giving 26 Jan, 23 Feb and 29 Mar
			// 2024; the start, 5 Jan, is the first Friday and is not itself an occurrence.
			Assert.Equal(new[] { new DateTime(2024, 1, 26), new DateTime(2024, 2, 23), new DateTime(2024, 3, 29) },
				Expand("FREQ=MONTHLY;BYDAY=FR;BYSETPOS=-1;COUNT=3", new DateTime(2024, 1, 5, 9, 0, 0),
					new DateTime(2024, 1, 1), new DateTime(2024, 6, 1)));
		}

		[Fact]
		public void CopiedSeriesKeepsTheWeekDaysOfTheOriginal()
		{
			CalendarInfo info = new CalendarInfo();
			DateTime from = new DateTime(2024, 1, 1), to = new DateTime(2024, 1, 20);
			RecurrencePattern pattern = Pattern("FREQ=WEEKLY;BYDAY=MO;UNTIL=20240120", from.AddHours(9), info);
			// The original is expanded before it is copied, and the asserts below check that
			// setting the copy's mask to Tuesday leaves the original on Mondays (1 Jan 2024 is a
			// Monday).
			pattern.GetOccurrenceDates(from, to, info);
			RecurrencePattern copy = pattern.ParentAppointment.Copy().GetRecurrencePattern();
			copy.DayOfWeekMask = WeekDaysEnum.Tuesday;
			Assert.Equal(new[] { new DateTime(2024, 1, 2), new DateTime(2024, 1, 9), new DateTime(2024, 1, 16) }, copy.GetOccurrenceDates(from, to, info));
			Assert.Equal(new[] { from, new DateTime(2024, 1, 8), new DateTime(2024, 1, 15) }, pattern.GetOccurrenceDates(from, to, info));
		}

		[Fact]
		public void PatternDescriptionNamesTheRule()
		{
			RecurrencePattern pattern = Pattern("FREQ=MONTHLY;BYDAY=FR;BYSETPOS=-1;COUNT=3", new DateTime(2024, 1, 5, 9, 0, 0), new CalendarInfo());
			// Invariant culture fixes the date as 01/05/2024, month first, and the times as
			// 24-hour values.
			Assert.Equal("Occurs the last Friday of every 1 month effective 01/05/2024 from 09:00 to 10:00, 3 times.",
				pattern.GetDescription(System.Globalization.CultureInfo.InvariantCulture));
		}

		[Fact]
		public void RuleWithUnsupportedPartIsRejected()
		{
			// A BYWEEKNO part and a SECONDLY frequency make ParseRule return false rather than
			// throw.
			Assert.False(RecurrenceRule.ParseRule("FREQ=YEARLY;BYWEEKNO=20", new List<RecurrenceRulePattern>()));
			Assert.False(RecurrenceRule.ParseRule("FREQ=SECONDLY", new List<RecurrenceRulePattern>()));
		}

		static void ReadZone(string vtimezone)
		{
			// The zone text uses '|' as its line break; each one is turned into CRLF before the
			// text is read.
			using (StreamReader reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(vtimezone.Replace("|", "\r\n")))))
				Assert.True(IcalTimeZone.ReadZone(reader, null));
		}

		static DateTime Local(int y, int mo, int d, int h, int mi)
		{
			// Turns a UTC time into the machine's local time and clears the kind, so the
			// expectations hold whatever time zone the tests run in.
			return DateTime.SpecifyKind(new DateTime(y, mo, d, h, mi, 0, DateTimeKind.Utc).ToLocalTime(), DateTimeKind.Unspecified);
		}

		[Fact]
		public void PeriodsInAnImportedTimeZoneConvertToLocalTime()
		{
			// A zone with daylight saving time from the second Sunday of March to the first Sunday of November.
			ReadZone("TZID:Test/Eastern|BEGIN:DAYLIGHT|DTSTART:19700308T020000|RRULE:FREQ=YEARLY;BYMONTH=3;BYDAY=2SU|" +
				"TZOFFSETFROM:-0500|TZOFFSETTO:-0400|END:DAYLIGHT|BEGIN:STANDARD|DTSTART:19701101T020000|" +
				"RRULE:FREQ=YEARLY;BYMONTH=11;BYDAY=1SU|TZOFFSETFROM:-0400|TZOFFSETTO:-0500|END:STANDARD|END:VTIMEZONE|");

			// 12:00 in January falls in standard time, at -0500, so it is 17:00 UTC, and PT1H30M
			// ends the period at 18:30 UTC.
			DateTimePeriod winter = DateTimePeriod.Parse("20240110T120000/PT1H30M", "TZID=Test/Eastern");
			Assert.Equal(Local(2024, 1, 10, 17, 0), winter.Start);
			Assert.Equal(Local(2024, 1, 10, 18, 30), winter.End);

			// In July the daylight offset of -0400 applies, so 12:00 is 16:00 UTC.
			DateTimePeriod summer = DateTimePeriod.Parse("20240710T120000/20240710T130000", "TZID=Test/Eastern");
			Assert.Equal(Local(2024, 7, 10, 16, 0), summer.Start);

			// The Z suffix marks the time as UTC, so no TZID is given; P1DT2H adds 26 hours,
			// ending at 14:00 the next day.
			DateTimePeriod utc = DateTimePeriod.Parse("20240710T120000Z/P1DT2H", "");
			Assert.Equal(Local(2024, 7, 10, 12, 0), utc.Start);
			Assert.Equal(Local(2024, 7, 11, 14, 0), utc.End);
		}

		[Fact]
		public void InvalidPeriodsAreSkippedAndReported()
		{
			List<DateTimePeriod> periods = new List<DateTimePeriod>();
			// Of the four entries only the first is complete: the second has a duration of "PT"
			// with no amount, the third writes its date with dashes, and the fourth has no end or
			// duration. False reports the skipped entries.
			Assert.False(DateTimePeriod.TryParseList("20240101T090000/PT1H,20240102/PT,2024-01-03/PT1H,20240104T090000", periods, ""));
			Assert.Single(periods);
			// The valid entry has no zone, and its end is 09:00 + PT1H = 10:00.
			Assert.Equal(new DateTime(2024, 1, 1, 10, 0, 0), periods[0].End);
		}

		[Fact]
		public void AppointmentXmlRoundTrip()
		{
			Appointment app = new Appointment(new DateTime(2024, 3, 5, 9, 30, 0), TimeSpan.FromMinutes(45), "Review");
			app.Body = "Agenda:\nitems";
			app.Location = "Room 1";
			app.Importance = ImportanceEnum.High;
			app.Private = true;
			app.ReminderTimeBeforeStart = TimeSpan.FromMinutes(30);
			app.ReminderSet = true;
			StringBuilder sb = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(sb))
				app.ToXml(writer);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(sb.ToString());

			Appointment copy = new Appointment();
			Assert.True(copy.FromXml(doc.DocumentElement));
			Assert.Equal(app.Id, copy.Id);
			Assert.Equal("Review", copy.Subject);
			Assert.Equal("Agenda:\nitems", copy.Body);
			Assert.Equal("Room 1", copy.Location);
			Assert.Equal(app.Start, copy.Start);
			Assert.Equal(app.End, copy.End);
			Assert.Equal(ImportanceEnum.High, copy.Importance);
			Assert.True(copy.Private);
			// The reminder falls 30 minutes before the 9:30 start, at 9:00, and it comes back from
			// the XML together with ReminderSet.
			Assert.Equal(new DateTime(2024, 3, 5, 9, 0, 0), copy.Reminder.NextReminderDate);
			copy.ReminderSet = false;
			Assert.False(copy.ReminderSet);
		}
	}
}
