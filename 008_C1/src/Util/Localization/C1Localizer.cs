using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using C1.Util.Localization;

namespace C1.WPF.Localization
{
	/// <summary>
	/// Gives the localized run-time strings (exception messages, default label and status
	/// texts, time strings) from the string tables of <see cref="StringTableLoader"/>, looked up
	/// as "group.key" for the language of the requested culture.
	/// </summary>
	internal static class C1Localizer
	{
		private static readonly Dictionary<string, Hashtable> _tables = new Dictionary<string, Hashtable>();

		/// <summary>
		/// Gets the string of <paramref name="group"/> and <paramref name="key"/> for the culture
		/// (the current UI culture if null), or <paramref name="defaultValue"/> if the tables have
		/// none.
		/// </summary>
		internal static string GetString(string group, string key, string defaultValue, CultureInfo culture)
		{
			if (culture == null)
				culture = CultureInfo.CurrentUICulture;
			Hashtable table = GetTable(culture.Name);
			string value = table[group + "." + key] as string;
			return value ?? defaultValue;
		}

		private static Hashtable GetTable(string cultureName)
		{
			lock (_tables)
			{
				Hashtable table;
				if (!_tables.TryGetValue(cultureName, out table))
				{
					table = new Hashtable();
					StringTableLoader.LoadTables(new Hashtable(), new Hashtable(), table, new Hashtable(), cultureName);
					_tables.Add(cultureName, table);
				}
				return table;
			}
		}
	}
}
