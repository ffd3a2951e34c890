/*
 * Fills C1Localizer's tables for a culture name. Names starting with "en" leave every table empty,
 * so each lookup misses and the English text is shown; names starting with "ja" add Japanese
 * category names and GetString texts. Any other culture also leaves the tables empty. The
 * description and form tables stay empty for every culture.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

namespace C1.Util.Localization
{
    // This class localizes strings from Design packages
    // (they are not accessible via messages.txt compiler because have different base namespace)
    internal class StringTables
    {

        internal static void InitTables(Hashtable htDesc, Hashtable htCat, Hashtable htGetStr, Hashtable htForms, string locale)
        {
            // This is a prefix test, so regional names such as en-US and en-GB both match.
            if (locale.StartsWith("en"))  // default/English
            {
                return;
            }

            if (locale.StartsWith("ja"))
            {
                // Hashtable.Add throws on a duplicate key, so each English key may appear only
                // once per table. Keys match exactly, including case.
                htCat.Add("Action", "アクション");
                htCat.Add("Appearance", "外観");
                htCat.Add("Appointment", "予定");
                htCat.Add("Behavior", "動作");
                htCat.Add("Calendar", "カレンダー");
                htCat.Add("Calendar Info", "カレンダー情報");
                htCat.Add("Data", "データ");
                htCat.Add("DateTime", "日付および時刻");
                htCat.Add("Design", "デザイン");
                htCat.Add("Layout", "レイアウト");
                htCat.Add("Mapping", "マッピング");
                htCat.Add("Misc", "その他");
                htCat.Add("Reminder", "再通知");
                htCat.Add("Selection", "選択");
                htCat.Add("UI", "UI");
                htCat.Add("View", "表示");

                htGetStr.Add("About VelteNor WPF Scheduler...", "VelteNor WPF Scheduler バージョン情報...");
                htGetStr.Add("Add", "追加");
                htGetStr.Add("Removed selected", "選択削除");

                htGetStr.Add("Body", "本文");
                htGetStr.Add("End", "終了日時");
                htGetStr.Add("Location", "場所");
                htGetStr.Add("Start", "開始日時");
                htGetStr.Add("Subject", "件名");

                htGetStr.Add("AppointmentProperties", "予定のプロパティ");
                htGetStr.Add("TextMapping", "テキスト");
                htGetStr.Add("CaptionMapping", "キャプション");
                htGetStr.Add("IdMapping", "Id");
                htGetStr.Add("IndexMapping", "インデックス");
                htGetStr.Add("ColorMapping", "色");

                // This key keeps its trailing space, so a caller must pass it exactly that way to
                // match.
                htGetStr.Add("Failed to save changes. ", "Failed to save changes. ");
                htGetStr.Add("C1Scheduler - Data Source settings", "C1Scheduler - データソースの設定");
                htGetStr.Add("Ok", "OK");
                htGetStr.Add("_Cancel", "キャンセル(_C)");
                htGetStr.Add("{0} Storage Properties", "{0} ストレージのプロパティ");
                htGetStr.Add("Property Mappings", "マッピング");
                htGetStr.Add("DataMember", "データメンバー");
                htGetStr.Add("DataSource", "データソース");
            }
        }
    }
}
