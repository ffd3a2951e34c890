/*
 * Reads and writes scheduler appointments as iCalendar (VCALENDAR) text. Writing buffers a fixed
 * header, one event per appointment and the calendar end in memory, then folds long lines while
 * copying to the target. Reading first unfolds the input, then makes two passes: one loads
 * VTIMEZONE blocks into storage and keeps the other lines, and one turns VEVENT blocks into
 * appointments. Recurrence data (RRULE, RDATE, EXDATE, EXRULE) is expanded into patterns,
 * exceptions, removed occurrences or standalone copies. Three flags carry state between the steps:
 * hasRecurrences must be set by CollectLookups before the header is written, hasInvalidData
 * collects parse failures from both read passes, and isOwnFormat changes how TRANSP is handled.
 */
using System;
using System.Collections.Generic;
using C1.WPF.Localization;
using System.IO;
using System.Text;

namespace C1.C1Schedule
{
	internal class VCalendarFormat : ScheduleStorageSerializer
	{
		/// <summary>
		/// Set by CollectLookups when any appointment recurs; only then does WriteHeader emit the
		/// local time zone block.
		/// </summary>
		private bool hasRecurrences = false;

		/// <summary>
		/// Set when a time zone or event block fails to parse instead of throwing at once, so the
		/// rest of the file is still imported; checked at END:VCALENDAR.
		/// </summary>
		private bool hasInvalidData = false;

		/// <summary>
		/// True when the calendar's PRODID line names ExampleVendor; for such files TRANSP is
		/// ignored so it cannot overwrite the busy status that STATUS set.
		/// </summary>
		private bool isOwnFormat = false;

		public VCalendarFormat(C1ScheduleStorage storage) : base(storage)
		{
		}

		/// <summary>
		/// Everything is written to a memory buffer first, because line folding is applied as one
		/// final copy from that buffer to the target stream.
		/// </summary>
		protected override void WriteContent(Stream stream)
		{
			MemoryStream memoryStream = new MemoryStream();
			StreamWriter writer = new StreamWriter(memoryStream, Encoding.UTF8);
			this.WriteHeader(writer);

			foreach (Appointment appointment in base.Appointments)
			{
				VCalendarHelper.WriteEvent(writer, appointment);
			}
			VCalendarHelper.WriteCalendarEnd(writer);
			VCalendarHelper.WriteFolded(memoryStream, stream);
		}

		/// <summary>
		/// Unfolds the input, then reads it in two passes, so time zone definitions placed after
		/// events in the file are still loaded before any event is parsed.
		/// </summary>
		protected override void ReadContent(Stream stream)
		{
			MemoryStream memoryStream = new MemoryStream();
			// Joins folded continuation lines so that each property is on a single line, which the
			// line-by-line parsing below depends on.
			VCalendarHelper.ReadUnfolded(stream, memoryStream);
			StreamReader reader = new StreamReader(memoryStream);
			MemoryStream content = this.ExtractTimeZones(reader);
			// ExtractTimeZones returns its buffer positioned at the end of what it wrote, so it
			// must be rewound before reading.
			content.Seek(0L, SeekOrigin.Begin);
			reader = new StreamReader(content);
			this.ReadCalendar(reader);
			content.Close();
		}

		/// <summary>
		/// The argument is ignored; the scan stops at the first recurring appointment, and the flag
		/// stays false for an empty collection.
		/// </summary>
		protected override void CollectLookups(bool value)
		{
			this.hasRecurrences = false;
			foreach (Appointment appointment in base.Appointments)
			{
				if (appointment.IsRecurring)
				{
					this.hasRecurrences = true;
					break;
				}
			}
		}

		/// <summary>
		/// The PRODID written here contains the vendor text that ReadCalendar looks for to
		/// recognise files this class produced.
		/// </summary>
		private void WriteHeader(StreamWriter writer)
		{
			writer.WriteLine("BEGIN:VCALENDAR");
			writer.WriteLine("PRODID:-//ExampleVendor.example//C1Schedule.2.0.20071.0//EN");
			writer.WriteLine("VERSION:2.0");
			writer.WriteLine("METHOD:PUBLISH");
			if (this.hasRecurrences)
			{
				IcalTimeZone.WriteLocalZone(writer);
			}
		}

		/// <summary>
		/// Always throws; the message is localized with the storage's culture.
		/// </summary>
		private void ThrowInvalidData()
		{
			throw new ApplicationException(C1Localizer.GetString("Exceptions", "InvalidVCALInformation", "It is not valid VCALENDAR information.", Storage.Info.CultureInfo));
		}

		/// <summary>
		/// The first line must contain BEGIN:VCALENDAR, otherwise reading stops with an exception.
		/// That line is not copied, so the returned text starts with the line after it. Empty lines
		/// and lines without a colon are dropped. A BEGIN:VTIMEZONE line hands the reader to
		/// IcalTimeZone.ReadZone, which consumes the zone's lines itself, so none of them reach the
		/// copy. Every other line is copied unchanged.
		/// </summary>
		private MemoryStream ExtractTimeZones(StreamReader reader)
		{
			MemoryStream memoryStream = new MemoryStream();
			StreamWriter streamWriter = new StreamWriter(memoryStream);
			this.hasInvalidData = false;
			string text = reader.ReadLine();
			if (text == null || !text.Contains("BEGIN:VCALENDAR"))
			{
				this.ThrowInvalidData();
			}
			while (true)
			{
				text = reader.ReadLine();
				if (text == null)
				{
					break;
				}
				if (text.Length != 0)
				{
					string[] array = text.Split(new char[]
					{
						':'
					});
					if (array.Length >= 2)
					{
						if (array[0].ToUpper() == "BEGIN" && array[1].ToUpper() == "VTIMEZONE")
						{
							// A zone that fails to parse only sets the flag; the remaining lines
							// are still processed.
							if (!IcalTimeZone.ReadZone(reader, this.Storage))
							{
								this.hasInvalidData = true;
							}
						}
						else
						{
							streamWriter.WriteLine(text);
						}
					}
				}
			}
			streamWriter.Flush();
			return memoryStream;
		}

		/// <summary>
		/// Expects the PRODID as its first line because ExtractTimeZones dropped the
		/// BEGIN:VCALENDAR line before it.
		/// </summary>
		private void ReadCalendar(StreamReader reader)
		{
			this.isOwnFormat = false;
			string text = reader.ReadLine();
			if (text.Contains("PRODID") && text.Contains("ExampleVendor"))
			{
				this.isOwnFormat = true;
			}
			while (true)
			{
				text = reader.ReadLine();
				if (text == null)
				{
					break;
				}
				if (text.Length != 0)
				{
					string[] array = text.Split(new char[]
					{
						':'
					});
					if (array.Length < 2)
					{
						this.ThrowInvalidData();
					}
					string key = array[0].ToUpper();
					// Only BEGIN:VEVENT starts an event; lines of other components such as VTODO
					// pass through this loop and are ignored.
					if (key == "BEGIN")
					{
						if (array[1].ToUpper() == "VEVENT" && !this.ReadEvent(reader))
						{
							// A failed event is not added. The rest of its lines fall back into
							// this loop, where only BEGIN:VEVENT and END:VCALENDAR have any
							// effect.
							this.hasInvalidData = true;
						}
					}
					else if (key == "END")
					{
						if (array[1].ToUpper() == "VCALENDAR")
						{
							// Appointments that parsed successfully have already been added when
							// this exception is thrown.
							if (this.hasInvalidData)
							{
								throw new ApplicationException(C1Localizer.GetString("Exceptions", "NotAllInforImported", "Not all information was imported due to not valid data.", Storage.Info.CultureInfo));
							}
							return;
						}
					}
				}
			}
			// Reached only when the stream ends without END:VCALENDAR.
			this.ThrowInvalidData();
		}

		/// <summary>
		/// Builds one appointment from the lines up to END:VEVENT and collects its recurrence data
		/// in local lists. It returns false on the first malformed property, and also when the
		/// stream ends before END:VEVENT; in both cases nothing is added. On success it adds the
		/// appointment, together with any appointments produced by recurrence expansion.
		/// </summary>
		private bool ReadEvent(StreamReader reader)
		{
			Appointment appointment = new Appointment();
			appointment.ParentCollection = Storage.AppointmentStorage.Appointments;
			List<RecurrenceRulePattern> rules = new List<RecurrenceRulePattern>();
			List<RecurrenceRulePattern> exceptionRules = new List<RecurrenceRulePattern>();
			List<DateTime> recurrenceDates = new List<DateTime>();
			List<DateTime> exceptionDates = new List<DateTime>();
			List<DateTimePeriod> recurrencePeriods = new List<DateTimePeriod>();
			List<DateTimePeriod> exceptionPeriods = new List<DateTimePeriod>();
			// Without DTSTART the new appointment's own Start is kept; DateTime.MinValue in end
			// means no DTEND was seen.
			DateTime start = appointment.Start;
			DateTime end = DateTime.MinValue;
			bool isDateOnly = false;
			for (string text = reader.ReadLine(); text != null; text = reader.ReadLine())
			{
				if (text.Length != 0)
				{
					string[] array;
					// If the first ';' comes before the first ':', the line has parameters and is
					// split into at most three parts: name, parameter text and value. For example,
					// "SUMMARY;LANGUAGE=en:Team" gives "SUMMARY", "LANGUAGE=en" and "Team". Lines
					// without a colon go to the else branch and fail there.
					if (text.IndexOf(';') > 0 && text.IndexOf(';') < text.IndexOf(':'))
					{
						array = text.Split(new char[]
						{
							':',
							';'
						}, 3);
						if (array.Length < 2)
						{
							return false;
						}
					}
					else
					{
						array = text.Split(new char[]
						{
							':'
						}, 2);
						if (array.Length < 2)
						{
							return false;
						}
						// Text escapes are undone only for lines without parameters.
						array[1] = array[1].Replace("\\,", ",");
						array[1] = array[1].Replace("\\;", ";");
						array[1] = array[1].Replace("\\n", "\n");
						array[1] = array[1].Replace("\\r", "\r");
					}
					string key = array[0].ToUpper();
					switch (key)
					{
					case "UID":
					{
						// The upper-cased copy is used only to find '@'; the text before it is
						// taken from the original value. A UID that is not a Guid, such as
						// "abc@host", leaves the appointment's existing Id.
						string uid = array[1].ToUpper();
						if (uid.Contains("@"))
						{
							uid = array[1].Remove(uid.IndexOf('@'));
						}
						try
						{
							appointment.Id = new Guid(uid);
						}
						catch
						{
						}
						continue;
					}
					case "DTSTART":
						if (array.Length == 2)
						{
							if (!VCalendarHelper.TryParseDate(array[1].ToUpper().Trim(), "", out start))
							{
								return false;
							}
							continue;
						}
						// VALUE=DATE is recognised only when it is the whole parameter text; it
						// makes a missing DTEND mean one day.
						if (array[1].ToUpper().Trim() == "VALUE=DATE")
						{
							isDateOnly = true;
						}
						if (!VCalendarHelper.TryParseDate(array[2].ToUpper().Trim(), array[1], out start))
						{
							return false;
						}
						continue;
					case "DTEND":
						if (array.Length == 2)
						{
							if (!VCalendarHelper.TryParseDate(array[1].ToUpper().Trim(), "", out end))
							{
								return false;
							}
							continue;
						}
						if (!VCalendarHelper.TryParseDate(array[2].ToUpper().Trim(), array[1], out end))
						{
							return false;
						}
						continue;
					case "DESCRIPTION":
						if (array.Length == 2)
						{
							appointment.Body = array[1];
							continue;
						}
						appointment.Body = array[2];
						continue;
					case "SUMMARY":
						if (array.Length == 2)
						{
							appointment.Subject = array[1];
							continue;
						}
						appointment.Subject = array[2];
						continue;
					case "CLASS":
						// The comparison is exact and case-sensitive, so any other value,
						// including PRIVATE or CONFIDENTIAL, makes the appointment private.
						if (array[1] == "PUBLIC")
						{
							appointment.Private = false;
							continue;
						}
						appointment.Private = true;
						continue;
					case "CATEGORIES":
						if (array.Length == 2)
						{
							foreach (string name in array[1].Split(new char[]
							{
								','
							}))
							{
								Category category = new Category();
								// Each comma-separated name has its backslashes turned into spaces
								// and is trimmed, then resolved through FindOrAdd, so an existing
								// category with the same text in any case is reused.
								category.Text = name.Replace('\\', ' ').Trim();
								category = FindOrAdd<Category, CategoryMappingCollection>(this.Storage.CategoryStorage, category);
								appointment.Categories.Add(category);
							}
							continue;
						}
						foreach (string name in array[2].Split(new char[]
						{
							','
						}))
						{
							Category category = new Category();
							category.Text = name.Replace('\\', ' ').Trim();
							category = FindOrAdd<Category, CategoryMappingCollection>(this.Storage.CategoryStorage, category);
							appointment.Categories.Add(category);
						}
						continue;
					case "RESOURCES":
						if (array.Length == 2)
						{
							foreach (string name in array[1].Split(new char[]
							{
								','
							}))
							{
								Resource resource = new Resource();
								resource.Text = name.Replace('\\', ' ').Trim();
								resource = FindOrAdd<Resource, BaseObjectMappingCollection<Resource>>(this.Storage.ResourceStorage, resource);
								appointment.Resources.Add(resource);
							}
							continue;
						}
						foreach (string name in array[2].Split(new char[]
						{
							','
						}))
						{
							Resource resource = new Resource();
							resource.Text = name.Replace('\\', ' ').Trim();
							resource = FindOrAdd<Resource, BaseObjectMappingCollection<Resource>>(this.Storage.ResourceStorage, resource);
							appointment.Resources.Add(resource);
						}
						continue;
					case "LOCATION":
						if (array.Length == 2)
						{
							appointment.Location = array[1];
							continue;
						}
						appointment.Location = array[2];
						continue;
					case "PRIORITY":
					{
						int num = 5;
						// A value that is not an integer fails the whole event. Below 5 maps to
						// High, exactly 5 to Normal, and above 5 to Low; for example, 3 gives High
						// and 7 gives Low.
						if (!int.TryParse(array[1].Trim(), out num))
						{
							return false;
						}
						if (num < 5)
						{
							appointment.Importance = ImportanceEnum.High;
							continue;
						}
						if (num == 5)
						{
							appointment.Importance = ImportanceEnum.Normal;
							continue;
						}
						appointment.Importance = ImportanceEnum.Low;
						continue;
					}
					case "STATUS":
					{
						Status status = new Status();
						status.Text = array[1];
						// The status is matched by its text, or added to status storage if none
						// matches.
						status = FindOrAdd<Status, BaseObjectMappingCollection<Status>>(this.Storage.StatusStorage, status);
						appointment.BusyStatus = status;
						continue;
					}
					case "CONTACT":
					{
						Contact contact = new Contact();
						if (array.Length == 2)
						{
							contact.Text = array[1];
						}
						else
						{
							contact.Text = array[2];
						}
						contact = FindOrAdd<Contact, BaseObjectMappingCollection<Contact>>(this.Storage.ContactStorage, contact);
						appointment.Links.Add(contact);
						continue;
					}
					case "RRULE":
						// Each RRULE is appended; any rule after the first becomes a separate
						// appointment in ExpandRecurrences.
						if (!RecurrenceRule.ParseRule(array[1], rules))
						{
							return false;
						}
						continue;
					case "RDATE":
						if (array.Length == 3)
						{
							// With parameters, a value containing '/' is read as a list of
							// periods, otherwise as a list of dates interpreted with the parameter
							// text.
							if (array[2].Contains("/"))
							{
								if (!DateTimePeriod.TryParseList(array[2], recurrencePeriods, array[1]))
								{
									return false;
								}
							}
							else if (!VCalendarHelper.TryParseDateList(array[2], recurrenceDates, array[1]))
							{
								return false;
							}
						}
						else if (!VCalendarHelper.TryParseDateList(array[1], recurrenceDates, ""))
						{
							return false;
						}
						continue;
					case "EXDATE":
						if (array.Length == 3)
						{
							if (array[2].Contains("/"))
							{
								if (!DateTimePeriod.TryParseList(array[2], exceptionPeriods, array[1]))
								{
									return false;
								}
							}
							else if (!VCalendarHelper.TryParseDateList(array[2], exceptionDates, array[1]))
							{
								return false;
							}
						}
						else if (!VCalendarHelper.TryParseDateList(array[1], exceptionDates, ""))
						{
							return false;
						}
						// Every exception date, including those from earlier EXDATE lines, is cut
						// to midnight, so exceptions are compared by day.
						List<DateTime> exceptionDays = new List<DateTime>();
						foreach (DateTime dateTime in exceptionDates)
						{
							exceptionDays.Add(dateTime.Date);
						}
						exceptionDates = exceptionDays;
						continue;
					case "EXRULE":
						if (!RecurrenceRule.ParseRule(array[1], exceptionRules))
						{
							return false;
						}
						continue;
					case "BEGIN":
						// A VALARM block is consumed by ReadAlarm; other nested BEGIN lines are
						// ignored.
						if (array[1].ToUpper() == "VALARM" && !VCalendarHelper.ReadAlarm(reader, appointment))
						{
							return false;
						}
						continue;
					case "TRANSP":
						// For foreign files, OPAQUE means Busy and any other value means Free.
						if (!this.isOwnFormat)
						{
							if (array[1].ToUpper() == "OPAQUE")
							{
								appointment.BusyStatus = this.Storage.StatusStorage.Statuses[StatusTypeEnum.Busy];
							}
							else
							{
								appointment.BusyStatus = this.Storage.StatusStorage.Statuses[StatusTypeEnum.Free];
							}
						}
						continue;
					case "END":
						if (array[1].ToUpper().Contains("VEVENT"))
						{
							appointment.Start = start;
							// Without DTEND, a date-only start lasts one day and any other start
							// has zero length.
							if (end == DateTime.MinValue)
							{
								if (isDateOnly)
								{
									appointment.End = appointment.Start.AddDays(1.0);
								}
								else
								{
									appointment.End = appointment.Start;
								}
							}
							else
							{
								appointment.End = end;
							}
							// Both times at midnight and a length of at least a day mark an
							// all-day event; a VALUE=DATE start with no DTEND always meets this.
							if (appointment.Duration.TotalDays >= 1.0 && appointment.Start.TimeOfDay.TotalMinutes == 0.0 && appointment.End.TimeOfDay.TotalMinutes == 0.0)
							{
								appointment.AllDayEvent = true;
							}
							// Appointments produced by expansion are added before the main one.
							// RDATE periods alone, with no RRULE and no RDATE dates, do not start
							// an expansion.
							if (rules.Count > 0)
							{
								List<Appointment> expanded = this.ExpandRecurrences(appointment, rules, exceptionRules, recurrenceDates, exceptionDates, recurrencePeriods, exceptionPeriods);
								foreach (Appointment item in expanded)
								{
									base.Appointments.Add(item);
								}
							}
							else if (recurrenceDates.Count > 0)
							{
								List<Appointment> extra = this.ExpandRecurrencesWithoutRules(appointment, exceptionRules, recurrenceDates, exceptionDates, recurrencePeriods, exceptionPeriods);
								foreach (Appointment item in extra)
								{
									base.Appointments.Add(item);
								}
							}
							base.Appointments.Add(appointment);
							return true;
						}
						continue;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The first rule becomes the appointment's own pattern; every further rule produces a copy
		/// with its own pattern, and these copies are returned for the caller to add. EXRULE copies
		/// only generate dates and are not returned. The list arguments are consumed or changed in
		/// place.
		/// </summary>
		internal List<Appointment> ExpandRecurrences(Appointment appointment, List<RecurrenceRulePattern> rules, List<RecurrenceRulePattern> exceptionRules, List<DateTime> recurrenceDates, List<DateTime> exceptionDates, List<DateTimePeriod> recurrencePeriods, List<DateTimePeriod> exceptionPeriods)
		{
			List<Appointment> result = new List<Appointment>();
			List<RecurrencePattern> patterns = new List<RecurrencePattern>();
			RecurrencePattern recurrencePattern;
			while (rules.Count > 1)
			{
				Appointment copy = new Appointment();
				copy.CopyFrom(appointment, false);
				recurrencePattern = copy.GetRecurrencePattern();
				rules[1].ApplyTo(recurrencePattern, this.Storage.Info);
				patterns.Add(recurrencePattern);
				result.Add(copy);
				rules.RemoveAt(1);
			}
			List<Appointment> exceptionAppointments = new List<Appointment>();
			List<RecurrencePattern> exceptionPatterns = new List<RecurrencePattern>();
			while (exceptionRules.Count > 0)
			{
				Appointment exceptionCopy = new Appointment();
				exceptionCopy.CopyFrom(appointment, false);
				recurrencePattern = exceptionCopy.GetRecurrencePattern();
				exceptionRules[0].ApplyTo(recurrencePattern, this.Storage.Info);
				exceptionPatterns.Add(recurrencePattern);
				exceptionAppointments.Add(exceptionCopy);
				exceptionRules.RemoveAt(0);
			}
			recurrencePattern = appointment.GetRecurrencePattern();
			// The main pattern must be applied before EXRULE dates are generated, because they are
			// limited to its start and end dates.
			rules[0].ApplyTo(recurrencePattern, this.Storage.Info);
			patterns.Add(recurrencePattern);
			// The set keeps exception days unique while EXRULE occurrences and the days of
			// exception periods are merged into exceptionDates.
			HashSet<DateTime> exceptionSet = new HashSet<DateTime>(exceptionDates);
			while (exceptionPatterns.Count > 0)
			{
				List<DateTime> occurrenceDates = exceptionPatterns[0].GetOccurrenceDates(recurrencePattern.PatternStartDate, recurrencePattern.PatternEndDate, this.Storage.Info);
				foreach (DateTime item in occurrenceDates)
				{
					if (exceptionSet.Add(item))
					{
						exceptionDates.Add(item);
					}
				}
				exceptionPatterns.RemoveAt(0);
			}
			while (exceptionPeriods.Count > 0)
			{
				DateTime day = exceptionPeriods[0].Start.Date;
				DateTime lastDay = exceptionPeriods[0].End.Date;
				while (day <= lastDay)
				{
					if (exceptionSet.Add(day))
					{
						exceptionDates.Add(day);
					}
					day = day.AddDays(1.0);
				}
				exceptionPeriods.RemoveAt(0);
			}
			HashSet<DateTime> recurrenceSet = new HashSet<DateTime>(recurrenceDates);
			while (recurrencePeriods.Count > 0)
			{
				DateTime periodDay = recurrencePeriods[0].Start.Date;
				DateTime periodLastDay = recurrencePeriods[0].End.Date;
				while (periodDay <= periodLastDay)
				{
					if (recurrenceSet.Add(periodDay))
					{
						recurrenceDates.Add(periodDay);
					}
					periodDay = periodDay.AddDays(1.0);
				}
				recurrencePeriods.RemoveAt(0);
			}
			// An exception day that is also listed as an RDATE is cancelled, once per matching
			// RDATE entry.
			RemoveFirstMatches(exceptionDates, recurrenceDates.ConvertAll(d => d.Date));
			foreach (DateTime exceptionDate in exceptionDates)
			{
				foreach (RecurrencePattern pattern in patterns)
				{
					if (pattern.CountOccurrenceOn(exceptionDate, this.Storage.Info))
					{
						// The removed occurrence is a detached clone of that pattern's owner,
						// starting on the exception day at midnight.
						Appointment removed = pattern.ParentAppointment.CloneDetached();
						removed.SetStartIfChanged(exceptionDate);
						removed.ParentRecurrence = pattern.ParentAppointment;
						removed.RecurrenceState = RecurrenceStateEnum.Removed;
						pattern.RemovedOccurrences.Add(removed);
					}
				}
			}
			foreach (DateTime recurrenceDate in recurrenceDates)
			{
				bool isOccurrence = false;
				foreach (RecurrencePattern pattern in patterns)
				{
					// A date counts when any of the patterns has an occurrence on it; the
					// exception is always attached to the main pattern, because recurrencePattern
					// refers to it at this point.
					if (pattern.CountOccurrenceOn(recurrenceDate, this.Storage.Info))
					{
						isOccurrence = true;
					}
				}
				if (isOccurrence)
				{
					Appointment exceptionAppointment = appointment.CloneDetached();
					exceptionAppointment.SetStartIfChanged(recurrenceDate);
					exceptionAppointment.SetDurationIfChanged(appointment.Duration);
					exceptionAppointment.ParentRecurrence = appointment;
					exceptionAppointment.RecurrenceState = RecurrenceStateEnum.Exception;
					if (appointment.Reminder != null)
					{
						exceptionAppointment.CreateReminder();
					}
					recurrencePattern.Exceptions.Add(exceptionAppointment);
				}
			}
			foreach (RecurrencePattern pattern in patterns)
			{
				// Marking every pattern stale makes occurrences be recomputed with the new
				// exceptions and removals.
				pattern.MarkStale();
			}
			return result;
		}

		/// <summary>
		/// With no RRULE, each remaining RDATE day becomes an independent, non-recurring copy with
		/// the original's time of day, duration and reminder. Days are removed when they appear in
		/// EXDATE, fall in an exception period, or are counted as occurrences by an EXRULE pattern.
		/// </summary>
		internal List<Appointment> ExpandRecurrencesWithoutRules(Appointment appointment, List<RecurrenceRulePattern> exceptionRules, List<DateTime> recurrenceDates, List<DateTime> exceptionDates, List<DateTimePeriod> recurrencePeriods, List<DateTimePeriod> exceptionPeriods)
		{
			List<Appointment> result = new List<Appointment>();
			List<Appointment> exceptionAppointments = new List<Appointment>();
			List<RecurrencePattern> exceptionPatterns = new List<RecurrencePattern>();
			while (exceptionRules.Count > 0)
			{
				Appointment copy = new Appointment();
				copy.CopyFrom(appointment, false);
				RecurrencePattern recurrencePattern = copy.GetRecurrencePattern();
				exceptionRules[0].ApplyTo(recurrencePattern, this.Storage.Info);
				exceptionPatterns.Add(recurrencePattern);
				exceptionAppointments.Add(copy);
				exceptionRules.RemoveAt(0);
			}
			HashSet<DateTime> exceptionSet = new HashSet<DateTime>(exceptionDates);
			while (exceptionPeriods.Count > 0)
			{
				DateTime day = exceptionPeriods[0].Start.Date;
				DateTime lastDay = exceptionPeriods[0].End.Date;
				while (day <= lastDay)
				{
					if (exceptionSet.Add(day))
					{
						exceptionDates.Add(day);
					}
					day = day.AddDays(1.0);
				}
				exceptionPeriods.RemoveAt(0);
			}
			HashSet<DateTime> recurrenceSet = new HashSet<DateTime>(recurrenceDates);
			while (recurrencePeriods.Count > 0)
			{
				DateTime periodDay = recurrencePeriods[0].Start.Date;
				DateTime periodLastDay = recurrencePeriods[0].End.Date;
				while (periodDay <= periodLastDay)
				{
					if (recurrenceSet.Add(periodDay))
					{
						recurrenceDates.Add(periodDay);
					}
					periodDay = periodDay.AddDays(1.0);
				}
				recurrencePeriods.RemoveAt(0);
			}
			// Cutting recurrence dates to midnight lets them match the date-only exception days;
			// the time of day is restored from the original when each copy is created.
			recurrenceDates = recurrenceDates.ConvertAll(d => d.Date);
			RemoveFirstMatches(recurrenceDates, exceptionDates);
			List<DateTime> matchedDates = new List<DateTime>();
			foreach (DateTime recurrenceDate in recurrenceDates)
			{
				foreach (RecurrencePattern pattern in exceptionPatterns)
				{
					if (pattern.CountOccurrenceOn(recurrenceDate, this.Storage.Info))
					{
						// A date is added once for each pattern that matches, so each match
						// removes one entry of that date below.
						matchedDates.Add(recurrenceDate);
					}
				}
			}
			RemoveFirstMatches(recurrenceDates, matchedDates);
			foreach (DateTime recurrenceDate in recurrenceDates)
			{
				Appointment extra = appointment.CloneDetached();
				// For example, an RDATE at 14:00 with the original starting at 09:30 gives a copy
				// that starts at 09:30 on that day.
				extra.SetStartIfChanged(recurrenceDate.Date.Add(appointment.Start.TimeOfDay));
				extra.SetDurationIfChanged(appointment.Duration);
				extra.RecurrenceState = RecurrenceStateEnum.NotRecurring;
				if (appointment.Reminder != null)
				{
					extra.CreateReminder();
				}
				result.Add(extra);
			}
			return result;
		}

		/// <summary>
		/// Subtracts values from list as multisets while keeping order: each value removes one
		/// matching item, scanning from the front. For example, [A, B, A] minus [A] gives [B, A].
		/// If values is empty, the list is left untouched.
		/// </summary>
		private static void RemoveFirstMatches(List<DateTime> list, IEnumerable<DateTime> values)
		{
			Dictionary<DateTime, int> pending = new Dictionary<DateTime, int>();
			foreach (DateTime value in values)
			{
				int count;
				pending.TryGetValue(value, out count);
				pending[value] = count + 1;
			}
			if (pending.Count == 0)
			{
				return;
			}
			List<DateTime> kept = new List<DateTime>(list.Count);
			foreach (DateTime item in list)
			{
				int count;
				if (pending.TryGetValue(item, out count) && count > 0)
				{
					pending[item] = count - 1;
					continue;
				}
				kept.Add(item);
			}
			list.Clear();
			list.AddRange(kept);
		}

		/// <summary>
		/// Looks up an existing object in this order: by Id when it is non-empty and present, then
		/// by Index when it is not -1 and present, then by the first object whose Text matches
		/// ignoring case. A match is returned and the passed item is discarded. Otherwise the item
		/// is added, first receiving a new Guid if its Id is empty and the storage maps Ids.
		/// </summary>
		private static TObject FindOrAdd<TObject, TMapping>(BaseStorage<TObject, TMapping> storage, TObject item)
			where TObject : BaseObject, new()
			where TMapping : MappingCollectionBase<TObject>, new()
		{
			TObject found = default(TObject);
			if (!item.Id.Equals(Guid.Empty) && storage.Objects.Contains(item.Id))
			{
				found = storage.Objects[item.Id];
			}
			else if (item.Index != -1 && storage.Objects.Contains(item.Index))
			{
				found = storage.Objects.GetFromCollectionByIndex(item.Index);
			}
			else
			{
				foreach (TObject existing in storage.Objects)
				{
					if (existing.Text.ToUpper().Equals(item.Text.ToUpper()))
					{
						found = existing;
						break;
					}
				}
			}
			if (found != null)
			{
				return found;
			}
			if (item.Id.Equals(Guid.Empty) && storage.Mappings.IdMapping.IsMapped)
			{
				item.Id = Guid.NewGuid();
			}
			storage.Objects.Add(item);
			return item;
		}
	}
}
