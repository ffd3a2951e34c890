using System;
using System.Collections;

namespace C1.Util.Localization
{
	////////////////////////////////////////////////////////////////
	//
	// Localized string tables
	//
	// NOTE:  Ordinarily these data would come from a resource DLL, but we don't know 
	// that the customers will have their language specific resource DLLs installed....
	//
	////////////////////////////////////////////////////////////////

	class StringTables
	{ 
		/// <summary>
		/// Keys are the English strings used at the call sites, so changing the text there breaks
		/// the match. Hashtable.Add throws on a duplicate key, so each key may appear only once.
		/// </summary>
		internal static void InitTables(Hashtable htDesc, Hashtable htCat, Hashtable htGetStr, Hashtable htForms, string locale)
		{
			//
			//  Japanese Strings
			//
			if (locale.StartsWith("ja"))
			{
				// The following strings are used to localize the Metadata - especially the property category names
				// and the description strings
				htGetStr.Add("Represents VelteNor WPF C1Chart control.", "VelteNor WPF C1Chart \u30b3\u30f3\u30c8\u30ed\u30fc\u30eb\u3092\u8868\u793a\u3057\u307e\u3059\u3002");
				// The following strings are used to localize the about box
				htGetStr.Add("About VelteNor WPF C1Chart...", "VelteNor WPF C1Chart \u306e\u30d0\u30fc\u30b8\u30e7\u30f3\u60c5\u5831...");

				// Only locales whose name starts with "ja" get entries; every other culture leaves
				// all tables empty.
				htGetStr.Add("Data value does not exist.", "\u30c7\u30fc\u30bf\u5024\u304c\u5b58\u5728\u3057\u307e\u305b\u3093\u3002");
      		}
		}
	}
}
