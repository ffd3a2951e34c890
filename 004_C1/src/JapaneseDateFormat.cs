/*
 * Builds, once at type load, a table of number format strings keyed by short id, along with era
 * tables used to format dates with Japanese era tokens. FormatJapaneseDate turns the g and e
 * tokens into literal era text and era year, then lets DateTime.ToString handle the remaining
 * specifiers. The table and the era arrays are static and shared by every caller.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;

internal class JapaneseDateFormat
{
	private static IDictionary numberFormats;

	private static string[] eraNames;

	private static string[] eraShortNames;

	private static string[] eraLetters;

	private static DateTime firstEraDate;

	private static Calendar calendar;

	static JapaneseDateFormat()
	{
		// The pattern for id 14 comes from the culture that is current when the type first loads,
		// and it does not follow later culture changes.
		DateTimeFormatInfo dateFormat = CultureInfo.CurrentCulture.DateTimeFormat;
		ListDictionary formats = new ListDictionary();
		formats.Add((short)0, string.Empty);
		formats.Add((short)1, "0");
		formats.Add((short)2, "0.00");
		formats.Add((short)3, "#,##0");
		formats.Add((short)4, "#,##0.00");
		formats.Add((short)5, "\"$\"#,##0_);(\"$\"#,##0)");
		formats.Add((short)6, "\"$\"#,##0_);[Red](\"$\"#,##0)");
		formats.Add((short)7, "\"$\"#,##0.00_);(\"$\"#,##0.00)");
		formats.Add((short)8, "\"$\"#,##0.00_);[Red](\"$\"#,##0.00)");
		formats.Add((short)9, "0%");
		formats.Add((short)10, "0.00%");
		formats.Add((short)11, "0.00E+00");
		formats.Add((short)12, "# ?/?");
		formats.Add((short)13, "# ??/??");
		formats.Add((short)14, dateFormat.ShortDatePattern);
		formats.Add((short)15, "D-MMM-YY");
		formats.Add((short)16, "D-MMM");
		formats.Add((short)17, "MMM-YY");
		formats.Add((short)18, "h:mm AM/PM");
		formats.Add((short)19, "h:mm:ss AM/PM");
		formats.Add((short)20, "H:mm");
		formats.Add((short)21, "H:mm:ss");
		formats.Add((short)22, "M/D/YY H:mm");
		formats.Add((short)37, "_(#,##0_);(#,##0)");
		formats.Add((short)38, "_(#,##0_);[Red](#,##0)");
		formats.Add((short)39, "_(#,##0.00_);(#,##0.00)");
		formats.Add((short)40, "_(#,##0.00_);[Red](#,##0.00)");
		formats.Add((short)41, "_(\"$\"* #,##0_);_(\"$\"* (#,##0);_(\"$\"* \"-\"_);_(@_)");
		formats.Add((short)42, "_(* #,##0_);_(* (#,##0);_(* \"-\"_);_(@_)");
		formats.Add((short)43, "_(* #,##0.00_);_(* \\(#,##0.00\\);_(* \"-\"??_);_(@_)");
		formats.Add((short)44, "_(\"$\"* #,##0.00_);_(\"$\"* \\(#,##0.00\\);_(\"$\"* \"-\"??_);_(@_)");
		formats.Add((short)45, "mm:ss");
		formats.Add((short)46, "[h]:mm:ss");
		formats.Add((short)47, "mm:ss.0");
		formats.Add((short)48, "##0.0E+0");
		formats.Add((short)49, "@");
		formats.Add((short)30, "M/D/YY");
		formats.Add((short)31, "YYYY\"年\"M\"月\"D\"日\"");
		formats.Add((short)32, "hh\"時\"mm\"分\";@");
		formats.Add((short)33, "hh\"時\"mm\"分\"ss\"秒\";@");
		formats.Add((short)55, "YYYY\"年\"M\"月\"");
		formats.Add((short)56, "M\"月\"D\"日\";@");
		formats.Add((short)57, "ge.M.D;@");
		formats.Add((short)58, "ggge\"年\"M\"月\"D\"日\";@");
		numberFormats = formats;
		eraNames = new string[5];
		eraNames[0] = "明治";
		eraNames[1] = "大正";
		eraNames[2] = "昭和";
		eraNames[3] = "平成";
		eraNames[4] = "令和";
		eraShortNames = new string[5];
		eraShortNames[0] = "明";
		eraShortNames[1] = "大";
		eraShortNames[2] = "昭";
		eraShortNames[3] = "平";
		eraShortNames[4] = "令";
		// The letters are wrapped in single quotes so DateTime.ToString copies them literally
		// instead of reading them as month, hour or other format specifiers.
		eraLetters = new string[5];
		eraLetters[0] = "'M'";
		eraLetters[1] = "'T'";
		eraLetters[2] = "'S'";
		eraLetters[3] = "'H'";
		eraLetters[4] = "'R'";
		// Dates before this one skip the era lookup and take the plain-year path at the end.
		firstEraDate = new DateTime(1868, 9, 8);
	}

	internal static IDictionary GetNumberFormats()
	{
		return numberFormats;
	}

	internal static string FormatJapaneseDate(string format, DateTime date)
	{
		if (date >= firstEraDate)
		{
			// The calendar is created on first use and then reused.
			if (calendar == null)
			{
				calendar = new JapaneseCalendar();
			}
			// GetEra counts eras from 1, so era - 1 indexes the arrays. For 1 January 1990 the era
			// is 4 and the year is 2, which gives eraNames[3] and "02" for ee.
			int era = calendar.GetEra(date);
			// Longer tokens go first: replacing g before ggg would split ggg into three era
			// letters, and the same applies to e before ee.
			format = CellStyle.ReplaceOutsideQuotes(format, "ggg", eraNames[era - 1]);
			format = CellStyle.ReplaceOutsideQuotes(format, "gg", eraShortNames[era - 1]);
			format = CellStyle.ReplaceOutsideQuotes(format, "g", eraLetters[era - 1]);
			format = CellStyle.ReplaceOutsideQuotes(format, "ee", calendar.GetYear(date).ToString("00"));
			format = CellStyle.ReplaceOutsideQuotes(format, "e", calendar.GetYear(date).ToString());
			return date.ToString(format);
		}
		// Without an era, both ee and e become yyyy, a four-digit Gregorian year.
		format = format.Replace("ee", "yyyy");
		format = format.Replace("e", "yyyy");
		return date.ToString(format);
	}
}
