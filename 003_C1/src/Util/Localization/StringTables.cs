/*
 * Fills the four tables that C1Localizer creates empty and passes in, choosing entries by culture
 * name. Only names starting with "ja" add entries, and only to the getstring table, so for other
 * cultures every lookup misses and callers fall back to the key.
 */
using System;
using System.Collections;

namespace C1.Util.Localization
{
	class StringTables
	{
		internal static void InitTables(Hashtable htDesc, Hashtable htCat, Hashtable htGetStr, Hashtable htForms, string locale)
		{
			//*****************************************************************************************************************
			// Japanese Strings
			//*****************************************************************************************************************
			if (locale.StartsWith("ja")) // (if Japanese Locale)
			{
				//*************************************************************************************************************
				// Japanese getstring strings
				//*************************************************************************************************************

				// Used in DesignerTags
				htGetStr.Add("Represents VelteNor WPF C1Chart control.", "VelteNor WPF C1Chart コントロールを表示します。");
				// This key must match the about-menu caption text passed to GetString exactly, or
				// the menu stays unlocalized.
				htGetStr.Add("About VelteNor WPF C1Chart...", "VelteNor WPF C1Chart のバージョン情報...");
				// Used in C1ChartData
				htGetStr.Add("Data value does not exist.", "データ値が存在しません。");
			}
        }
	}

}
