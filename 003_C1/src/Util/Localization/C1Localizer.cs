using System;
using System.Globalization;
using System.Collections;

namespace C1.Util.Localization
{
	/// <summary>
	/// Static lazy cache of localized strings; all four tables are built together by the first
	/// lookup of any kind.
	/// </summary>
	class C1Localizer
	{
		/* hashtables that associate strings with localized strings */
		static Hashtable _htDesc;               // associates control property descriptions with localized descriptions
		static Hashtable _htCat;                // associates categories with localized categories
		static Hashtable _htGetStr;             // associates key with a localized string
		static Hashtable _htForms;              // associates form names with localized hashtable of string-string associations

		/// <summary>
		/// Captured once in the static constructor from CurrentCulture; changing the thread culture
		/// later does not rebuild tables already loaded.
		/// </summary>
		internal static CultureInfo CurrentUICulture;

		static C1Localizer()
		{
			_htDesc = null;
			_htCat = null;
			_htGetStr = null;
			_htForms = null;

			CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;
		}

		// GetStringDescription: returns null if there is no localized version; otherwise returns localized
		//  version.
		internal static string GetStringDescription(string key)
		{
			// initialize the description hashtables if they haven't been initialized yet
			if (_htDesc == null)
			{
				// Any getter triggers InitTables, which replaces all four tables, so the null
				// checks here only matter before the first call.
				InitTables();
			}
			// if there is a description table, look up the description for the key
			//  if it is available, return it
			if (_htDesc != null && _htDesc.Contains(key))
			{
				return (string)_htDesc[key];
			}
			// Null, not the key, so callers can tell a missing translation apart and keep their
			// own fallback text.
			return null;
		}


		// GetStringCategory: Used to lookup a category using a key. If there is no lookup table, 
		//  initialize the resources, building a lookup table. If a lookup table exists, perform
		//  the lookup, returning the most appropriate string for the current locale. If a value 
		//  for the key isn't found, return null. 
		internal static string GetStringCategory(string key)
		{
			// initialize the resources if the lookup table doesn't exist yet
			if (_htCat == null)
			{
				InitTables();
			}
			// perform the lookup
			if (_htCat != null && _htCat.Contains(key))
			{
				return (string)_htCat[key];
			}
			return null;
		}

		// GetString: Used to lookup a string using a key. If there is no lookup table, 
		//  initialize the resources, building a lookup table. If a lookup table exists, perform
		//  the lookup, returning the most appropriate string for the current locale. If a value 
		//  for the key isn't found, return the key. 
		internal static string GetString(string key)
		{
			// initialize the resources if the lookup table doesn't exist yet
			if (_htGetStr == null)
			{
				InitTables();
			}
			// perform the lookup
			if (_htGetStr != null && _htGetStr.Contains(key))
			{
				return (string)_htGetStr[key];
			}
			// Unlike the description and category lookups, a miss returns the key, so keys passed
			// here double as the English display text.
			return key;
		}

		internal static string GetFormString(string formName, string key)
		{
			// initialize the resources if the lookup table doesn't exist yet
			if (_htForms == null)
			{
				InitTables();
			}
			// look for the hashtable associated with the string name; if there is a hashtable,
			//  look for the existing localization strings; if that is not found, return the key
			if (_htForms != null && _htForms.Contains(formName))
			{
				// Each form maps to its own nested table; a missing form or key falls through to
				// returning the key unchanged.
				Hashtable localhash = (Hashtable) _htForms[formName];
				if (localhash!= null)
				{
					if (localhash.Contains(key))
						return (string) localhash[key];
				}
			}
			return key;
		}

		internal static string GetAboutString(string key)
		{
			// Form name must match the name used when StringTables fills htForms.
			return GetFormString("AboutForm", key);
		}

		internal static string GetLicString(string key)
		{
			return GetFormString("LicensingForm", key);
		}

		// Lookup function: If the key is not null or empty, this is used to look up
		//  a value in the specified hashtable. If the key is not found,
		//  return null. If the key is null or empty, return null.
		internal static string Lookup(string key, Hashtable ht)
		{
			// Empty or null keys short-circuit; otherwise Hashtable returns null for a missing key
			// rather than throwing.
			if (key == null || key.Length == 0)
			{
				return null;
			}
			return (string)ht[key];
		}

		// InitTables: This creates the hashtables--one for description strings, one for 
		//  category strings, one for getstring(static strings) and one for form
		//  strings--and fills them from the string tables for the current culture.
		private static void InitTables()
		{
			// create the hashtables
			_htDesc = new Hashtable();
			_htCat = new Hashtable();
			// Tables are created empty before filling, so for unsupported locales they stay empty
			// and every lookup falls back.
			_htGetStr = new Hashtable();
			_htForms = new Hashtable();

			// get the culture
			string locale = CurrentUICulture.Name;

			// Locale is the culture name; a name beginning with "ja" selects the Japanese strings,
			// any other leaves the tables empty.
			StringTables.InitTables(_htDesc, _htCat, _htGetStr, _htForms, locale);
		}
	}
}
