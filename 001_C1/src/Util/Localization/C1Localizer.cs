using System;
using System.Collections;
using System.Globalization;

namespace C1.Util.Localization
{
	class C1Localizer
	{
		static Hashtable _htDesc = null;
		static Hashtable _htCat = null;
		static Hashtable _htGetStr = null;
		static Hashtable _htForms = null;
		/// <summary>
		/// Captured once when the class loads; the tables are built for this culture only and later
		/// changes are not seen.
		/// </summary>
		internal static CultureInfo CurrentUICulture = CultureInfo.CurrentCulture;
		// Lookup description in description hashtable
		internal static string GetStringDescription(string key)
		{
			if (_htDesc == null)  // First time?
			{
				// All four tables are filled together, so the first call of any getter prepares
				// every lookup.
				InitTables();
			}

			// After InitTables the tables are never null, but they stay empty for any locale
			// without strings, and then every lookup misses.
			if (_htDesc != null && _htDesc.Contains(key))
			{
				return (string)_htDesc[key];
			}
			return null;
		}
		// Lookup category in category hashtable
		internal static string GetStringCategory(string key)
		{
			if (_htCat == null)  // First time?
			{
				InitTables();
			}

			if (_htCat != null && _htCat.Contains(key))
			{
				return (string)_htCat[key];
			}
			return null;
		}
		/// <summary>
		/// Localize the specified Culture string
		/// </summary>
		/// <param name="key">String to localize</param>
		/// <returns>Localized Version of string, or string as specified by key if not found</returns>
		internal static string GetString(string key)
		{
			if (_htGetStr == null)  // First time?
			{
				InitTables();
			}

			if (_htGetStr != null && _htGetStr.Contains(key))
			{
				return (string)_htGetStr[key];
			}

			// A miss returns the key itself, so English source text doubles as the fallback,
			// unlike the description and category lookups, which return null.
			return key;
		}
		/// <summary>
		/// Localize the specified form/message box string
		/// </summary>
		/// <param name="formName">Form or MessageBox name</param>
		/// <param name="key">String to localize</param>
		/// <returns>Localized Version of string, or string as specified by key if not found</returns>
		internal static string GetFormString(string formName, string key)
		{
			if (_htForms == null)  // First time?
			{
				InitTables();
			}
			// get the hashtable for the form
			if (_htForms != null && _htForms.Contains(formName))
			{
				// Each entry is itself a table of strings for one form, keyed by form name.
				Hashtable htForm = (Hashtable)_htForms[formName];
				// get the string from the hashtable
				if (htForm != null && htForm.Contains(key))
				{
					return (string)htForm[key];
				}
			}
			// Same fallback as GetString: the caller gets the key back when the form or the key is
			// unknown.
			return key;
		}
		internal static string GetAboutString(string key)
		{
			return GetFormString("AboutForm", key);
		}
		internal static string GetLicString(string key)
		{
			return GetFormString("LicensingForm", key);
		}
		// convenience method to lookup strings in a hashtable and avoid a lot of repetitious code :-)
		internal static string Lookup(string key, Hashtable ht)
		{
			// Returns null for a null or empty key without touching the table.
			if (key == null || key.Length == 0) return null;
			return (string)ht[key];
		}
		private static void InitTables()
		{
			_htDesc = new Hashtable();
			_htCat = new Hashtable();
			_htGetStr = new Hashtable();
			_htForms = new Hashtable();
			// initialize the table of current localized strings
			string locale = CurrentUICulture.Name;
			// Receives the empty tables and fills them in place.
			StringTables.InitTables(_htDesc, _htCat, _htGetStr, _htForms, locale);
		}

	}

}
