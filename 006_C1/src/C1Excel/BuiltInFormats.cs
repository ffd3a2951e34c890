using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;

namespace C1.C1Excel
{
	internal class BuiltInFormats
	{
		// mapping BIFF format codes to .NET format strings
		static private IDictionary _formats;
		/// <summary>
		/// The table is built once per AppDomain, so code 14 keeps the short date pattern of the
		/// culture that is current at that moment; later culture changes do not alter it.
		/// </summary>
		static BuiltInFormats()
		{
			DateTimeFormatInfo fi = CultureInfo.CurrentCulture.DateTimeFormat;
			_formats = new System.Collections.Specialized.ListDictionary()
			{
				{(short)0, string.Empty}, 
				{(short)1, "0"}, 
				{(short)2, "0.00"}, 
				{(short)3, "#,##0"}, 
				{(short)4, "#,##0.00"}, 
				{(short)5, "\"$\"#,##0_);(\"$\"#,##0)"}, 
				{(short)6, "\"$\"#,##0_);[Red](\"$\"#,##0)"}, 
				{(short)7, "\"$\"#,##0.00_);(\"$\"#,##0.00)"}, 
				{(short)8, "\"$\"#,##0.00_);[Red](\"$\"#,##0.00)"}, 
				{(short)9, "0%"}, 
				{(short)10, "0.00%"}, 
				{(short)11, "0.00E+00"}, 
				{(short)12, "# ?/?"}, 
				{(short)13, "# ??/??"}, 
				{(short)14, fi.ShortDatePattern}, 
				{(short)15, "D-MMM-YY"}, 
				{(short)16, "D-MMM"}, 
				{(short)17, "MMM-YY"}, 
				{(short)18, "h:mm AM/PM"}, 
				{(short)19, "h:mm:ss AM/PM"}, 
				{(short)20, "H:mm"}, 
				{(short)21, "H:mm:ss"}, 
				{(short)22, "M/D/YY H:mm"}, 
				{(short)37, "_(#,##0_);(#,##0)"}, 
				{(short)38, "_(#,##0_);[Red](#,##0)"}, 
				{(short)39, "_(#,##0.00_);(#,##0.00)"}, 
				{(short)40, "_(#,##0.00_);[Red](#,##0.00)"}, 
				{(short)41, "_(\"$\"* #,##0_);_(\"$\"* (#,##0);_(\"$\"* \"-\"_);_(@_)"}, 
				{(short)42, "_(* #,##0_);_(* (#,##0);_(* \"-\"_);_(@_)"}, 
				{(short)43, "_(* #,##0.00_);_(* \\(#,##0.00\\);_(* \"-\"??_);_(@_)"}, 
				{(short)44, "_(\"$\"* #,##0.00_);_(\"$\"* \\(#,##0.00\\);_(\"$\"* \"-\"??_);_(@_)"}, 
				{(short)45, "mm:ss"}, 
				{(short)46, "[h]:mm:ss"}, 
				{(short)47, "mm:ss.0"}, 
				{(short)48, "##0.0E+0"}, 
				{(short)49, "@"}, 

				// US-specific:
				{(short)30, "M/D/YY"},

				// Custom format: Japanese year-month-day
				{(short)31, "YYYY\"年\"M\"月\"D\"日\""},

				// Custom format: Japanese hour-minute, and hour-minute-second
				{(short)32, "hh\"時\"mm\"分\";@"},
				{(short)33, "hh\"時\"mm\"分\"ss\"秒\";@"},

				// Custom format: Japanese year-month
				{(short)55, "YYYY\"年\"M\"月\""},

				// Custom format: Japanese month-day
				{(short)56, "M\"月\"D\"日\";@"},

				// Timeline numbering with government-fixed Japanese era
				{(short)57, "ge.M.D;@"},

				// Timeline numbering with government-fixed Japanese era and year-month-day
				{(short)58, "ggge\"年\"M\"月\"D\"日\";@"},
			};
		}

		/// <summary>
		/// this function return Dictionary colleciton that 
		/// map every BI format to a .NET picture string
		/// </summary>
		internal static IDictionary GetFormats()
		{
			return _formats;
		}

		#region Japanese Era treatment

		private static string[] _htEraGgg = new string[] { "明治", "大正", "昭和", "平成", "令和" }; 
		private static string[] _htEraGg = new string[] { "明", "大", "昭", "平", "令" };
		private static string[] _htEraG = new string[] { @"'M'", @"'T'", @"'S'", @"'H'", @"'R'" };

		private static DateTime _minJpDate = new DateTime(1868, 9, 8);
		private static Calendar _jpCalendar;

		/// <summary>
		/// Replaces the era tokens and year-of-era tokens that are outside quotes, then formats the
		/// date with the resulting pattern.
		/// </summary>
		internal static string FormatJapaneseDateTime(string fmt, DateTime value)
		{
			// Dates before the start of the first era fall back to the A.D. year.
			if (value >= _minJpDate)
			{
				// The calendar is created on first use and then reused.
				if (_jpCalendar == null)
					_jpCalendar = new JapaneseCalendar();
				// GetEra is 1-based, which is why the tables below are indexed with era - 1.
				int era = _jpCalendar.GetEra(value);
				// Longer tokens must be replaced first ("ggg", then "gg", then "g"). Otherwise "g"
				// would turn "ggg" into three short era letters.
				fmt = XLStyle.ReplaceUnquoted(fmt, "ggg", _htEraGgg[era - 1]); // 明治/大正/昭和/平成
				fmt = XLStyle.ReplaceUnquoted(fmt, "gg", _htEraGg[era - 1]); // 明/大/昭/平
				fmt = XLStyle.ReplaceUnquoted(fmt, "g", _htEraG[era - 1]); // M/T/S/H
				// "ee" goes before "e" for the same reason. For year 5 of an era, "ee" gives "05"
				// and "e" gives "5".
				fmt = XLStyle.ReplaceUnquoted(fmt, "ee", _jpCalendar.GetYear(value).ToString("00")); // year of era as "00"
				fmt = XLStyle.ReplaceUnquoted(fmt, "e", _jpCalendar.GetYear(value).ToString()); // year of era as "N"
				return value.ToString(fmt);
			}
			// out of range, use A.D. for year
			fmt = fmt.Replace("ee", "yyyy"); // year of era as "00"
			fmt = fmt.Replace("e", "yyyy"); // year of era as "N"
			return value.ToString(fmt);
		}
		#endregion
	}
}
