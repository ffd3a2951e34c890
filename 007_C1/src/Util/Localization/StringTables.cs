using System.Collections;

namespace C1.Util.Localization
{
	/// <summary>
	/// StringTables holds resx file keys and its localized text.
	/// Its member variables and member functions are C1.Util.Localization specific.
	/// Plz do not make changes on the member variables and functions.
	///
	/// To add your localized text, write and call your own function below.
	/// </summary>
	internal class StringTables
	{
		internal static void InitTables(Hashtable htDesc, Hashtable htCat, Hashtable htGetStr, Hashtable htForms, string locale)
		{
					// Entries exist only for Japanese cultures such as "ja-JP"; other cultures get
					// empty tables, so the English keys are shown. Adding a key twice throws.
					if(locale.StartsWith("ja"))
					{
						htGetStr.Add("About VelteNor Report for WPF...", "VelteNor WPF Report のバージョン情報...");
						htGetStr.Add("Edit report...", "レポートの編集...");
						htGetStr.Add("FileName:", "ファイル名:");
						htGetStr.Add("ReportName:", "レポート名:");
					}
		}
	}
}
