/*
 * Converts DayOfWeek and TimeScaleEnum values to and from culture-dependent display text. Parsing
 * trims and lower-cases the input and compares it with the lower-cased names that the culture or
 * the localized templates produce. Non-string input and unmatched text fall through to the
 * EnumConverter base. The time scale text is built from two localized templates, one for the hour
 * and one with a minute-count placeholder, and both are fetched again on every call.
 */
using System;
using System.Globalization;
using C1.WPF.Localization;
using System.ComponentModel;

namespace C1.C1Schedule
{
    internal class DayOfWeekConverter : EnumConverter
    {
		/// <summary>
		/// Sets the search order for ConvertFrom: a string maps to the first day, from Sunday to
		/// Saturday, whose culture day name matches it.
		/// </summary>
		public static DayOfWeek[] AllWeekDays = { DayOfWeek.Sunday, DayOfWeek.Monday,
                                     DayOfWeek.Tuesday, DayOfWeek.Wednesday,
                                     DayOfWeek.Thursday, DayOfWeek.Friday,
                                     DayOfWeek.Saturday };

        // Constructor
        public DayOfWeekConverter()
            : base(typeof(DayOfWeek))
        {
        }

		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			string valStr = value as string;
			if (valStr != null)
			{
				// The comparison ignores case and outer spaces: " Monday " becomes "monday", which
				// equals the lower-cased English name for DayOfWeek.Monday.
				string valEquiv = valStr.Trim().ToLower();
				foreach (DayOfWeek item in AllWeekDays)
                {
					if (culture.DateTimeFormat.GetDayName(item).ToLower() == valEquiv)
						return item;
				}
			}
			// The base EnumConverter gets any value that is not a string or that matches no
			// culture day name.
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is DayOfWeek)
			{
				return culture.DateTimeFormat.GetDayName((DayOfWeek)value);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
    }

	internal class TimeScaleEnumConverter : EnumConverter
	{
		public TimeScaleEnumConverter()
			: base(typeof(TimeScaleEnum))
		{
		}
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
            string valStr = value as string;
            if (valStr == null)
                return base.ConvertFrom(context, culture, value);

            string valEquiv = valStr.Trim().ToLower();
            string oneHourVal = C1Localizer.GetString("TimeStrings", "OneHour", "1 hour", culture).ToLower();
            // Both templates are lower-cased before formatting, so the comparisons below ignore
            // case. The digits inserted afterwards are not affected.
            string nMinutesVal = C1Localizer.GetString("TimeStrings", "NMinutes", "{0} minutes", culture).ToLower();

            if (oneHourVal == valEquiv)
                return TimeScaleEnum.OneHour;
            // The template is formatted with each supported minute count in turn: "{0} minutes"
            // with 5 gives "5 minutes".
            if (string.Format(nMinutesVal, 5) == valEquiv)
                return TimeScaleEnum.FiveMinutes;
            if (string.Format(nMinutesVal, 6) == valEquiv)
                return TimeScaleEnum.SixMinutes;
            if (string.Format(nMinutesVal, 10) == valEquiv)
                return TimeScaleEnum.TenMinutes;
            if (string.Format(nMinutesVal, 15) == valEquiv)
                return TimeScaleEnum.FifteenMinutes;
            if (string.Format(nMinutesVal, 20) == valEquiv)
                return TimeScaleEnum.TwentyMinutes;
            if (string.Format(nMinutesVal, 30) == valEquiv)
                return TimeScaleEnum.ThirtyMinutes;
            return base.ConvertFrom(context, culture, value);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if(destinationType == typeof(string) && value is TimeScaleEnum)
			{
			    // ConvertTo returns the same lower-cased strings that ConvertFrom compares
			    // against, so any text this method produces parses back to the same scale value.
			    string oneHourVal = C1Localizer.GetString("TimeStrings", "OneHour", "1 hour", culture).ToLower();
			    string nMinutesVal = C1Localizer.GetString("TimeStrings", "NMinutes", "{0} minutes", culture).ToLower();
				TimeScaleEnum ts = (TimeScaleEnum)value;
                switch (ts)
				{
					case TimeScaleEnum.FiveMinutes:
						return string.Format(nMinutesVal, 5);
					case TimeScaleEnum.SixMinutes:
						return string.Format(nMinutesVal, 6);
					case TimeScaleEnum.TenMinutes:
						return string.Format(nMinutesVal, 10);
					case TimeScaleEnum.FifteenMinutes:
						return string.Format(nMinutesVal, 15);
					case TimeScaleEnum.TwentyMinutes:
						return string.Format(nMinutesVal, 20);
					case TimeScaleEnum.ThirtyMinutes:
						return string.Format(nMinutesVal, 30);
					case TimeScaleEnum.OneHour:
						return oneHourVal;
				}
			}
			// Values outside the switch and destination types other than string go to the base
			// conversion.
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
