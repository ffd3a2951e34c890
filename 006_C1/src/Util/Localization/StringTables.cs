/*
 * Fills lookup tables with Japanese translations keyed by the exact English text, but only when
 * the locale begins with "ja"; for every other locale InitTables adds nothing. htGetStr receives
 * messages, captions, field labels and file filters, and htCat receives property category names. A
 * lookup succeeds only if the caller's English text matches a key character for character,
 * punctuation and trailing spaces included.
 */
using System;
using System.Collections;
using C1.TalleRen;

namespace C1.Util.Localization
{
	/// <summary>
	/// Summary description for StringTables.
	/// </summary>
	internal class StringTables
	{
		/// <summary>
		/// Hashtable.Add throws ArgumentException for a key already present, so each key may appear
		/// only once per table, and InitTables must not run twice on the same tables. A null locale
		/// throws at StartsWith.
		/// </summary>
		internal static void InitTables(Hashtable htDesc, Hashtable htCat, Hashtable htGetStr, Hashtable htForms, string locale)
		{
			// Matches "ja" itself and any regional form such as "ja-JP".
			if(locale.StartsWith("ja"))
			{
				htGetStr.Add("About VelteNor Report for WPF...", "VelteNor WPF Report のバージョン情報...");
				// Placeholders such as {0} and {1} are kept in the translations, so String.Format
				// can be called with the same arguments as for the English text.
				htGetStr.Add("Cannot load report, file \"{0}\" not found", "レポートを読み込めません。ファイル \"{0}\" が見つかりません。");
				htGetStr.Add("Cannot load report, error: {0}", "レポートを読み込めません。エラー: {0}");
				htGetStr.Add("Report {0} not found in file {1}.", "レポート {0} がファイル {1} の中に見つかりません。");
				htGetStr.Add("Please specify a report name to load.", "レポート名を指定してください。");
				// File dialog filters are description|pattern pairs. The translation changes only
				// the descriptions and keeps the patterns and the number of separators the dialog
				// needs to pair them.
				htGetStr.Add("XML Files (*.xml)|*.xml|C1DX Files (*.c1dx)|*.c1dx|C1D Files (*.c1d)|*.c1d|All files (*.*)|*.*", "XML ファイル (*.xml)|*.xml|C1DX ファイル (*.c1dx)|*.c1dx|C1D ファイル (*.c1d)|*.c1d|すべてのファイル (*.*)|*.*");
				htGetStr.Add("XML Files (*.xml)|*.xml|All files (*.*)|*.*", "XML ファイル (*.xml)|*.xml|すべてのファイル (*.*)|*.*");
				htGetStr.Add("New Report", "新規レポート");
				htGetStr.Add("(This will not show if a fully licensed version of VelteNor Reports is used)", "（Reports の製品版を使用すると、このメッセージが表示されなくなります）");
				htGetStr.Add("Cannot save book without any visible sheets.", "表示されるシートがないブックを保存することはできません。");
				htGetStr.Add("Cannot save empty book (need at least one sheet).", "空のブックを保存することはできません（少なくとも1つのシートが必要です）。");
				htGetStr.Add("Cannot seek to end of stream.", "ストリームの末尾をシークすることができません。");
				htGetStr.Add("Cannot set stream length.", "ストリームの長さを設定できません。");
				htGetStr.Add("Column belongs to another sheet.", "列は既に他のシートのメンバです。");
				htGetStr.Add("Column is already a member of this sheet.", "列は既にこのシートのメンバです。");
				htGetStr.Add("Failed to create storage file.", "ストレージファイルの作成に失敗しました。");
				htGetStr.Add("Failed to create stream.", "ストリームの作成に失敗しました。");
				htGetStr.Add("Failed to open storage file.", "ストレージファイルのオープンに失敗しました。");
				htGetStr.Add("Failed to open stream.", "ストリームのオープンに失敗しました。");
				htGetStr.Add("Invalid file format.", "ファイルフォーマットが無効です。");
				htGetStr.Add("Invalid parameter in XLSheet ctor ('book' must be non-null).", "XLSheet コンストラクタ内の引数が無効です（'book' は null 以外でなければなりません）。");
				htGetStr.Add("Invalid parameter in XLStyle ctor ('book' must be non-null).", "XLStyle コンストラクタ内の引数が無効です（'book' は null 以外でなければなりません）。");
				htGetStr.Add("Invalid sheet name.", "シート名が無効です。");
				// The limits in these messages, 256 columns and 65536 rows, are repeated in the
				// translated text.
				htGetStr.Add("Maximum number of columns exceeded (256).", "列の最大数が 256 を超えました。");
				htGetStr.Add("Maximum number of rows exceeded (65536).", "行の最大数が 65536 を超えました。");
				htGetStr.Add("Row belongs to another sheet.", "行は既に他のシートのメンバです。");
				htGetStr.Add("Row is already a member of this sheet.", "行は既にこのシートのメンバです。");
				htGetStr.Add("Sheet belongs to another book.", "シートがブック内に存在しません。");
				htGetStr.Add("Sheet is already a member of this book.", "シートは既にブック内に存在します。");
				htGetStr.Add("Sheet names must be unique.", "シート名は一意でなければなりません。");
				htGetStr.Add("This sheet name is already in use.", "このシート名は既に使われています。");
				htGetStr.Add("This file cannot be read because it is password-protected.", "このファイルはパスワードで保護されているため読み込むことができません。");
				htGetStr.Add("Sheet '{0}' not found.", "シート '{0}' が見つかりません。");
				htGetStr.Add("Graphic canvas shape is already a member of this sheet.", "画像は既にシートに存在します。");
				htGetStr.Add("Invalid Excel OpenXml file (*.xlsx).", "Excel OpenXml ファイルの形式が正しくありません。");
				// Design-time strings of the chart, the report viewer and the schedule.
				htGetStr.Add("Represents VelteNor WPF C1Chart control.", "VelteNor WPF C1Chart コントロールを表示します。");
				htGetStr.Add("About VelteNor WPF C1Chart...", "VelteNor WPF C1Chart のバージョン情報...");
				htGetStr.Add("Data value does not exist.", "データ値が存在しません。");
				htGetStr.Add("Edit report...", "レポートの編集...");
				htGetStr.Add("FileName:", "ファイル名:");
				htGetStr.Add("ReportName:", "レポート名:");
				// Category names go to htCat, separate from htGetStr, so a category and a message
				// with the same English text cannot collide.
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
				// Keys ending in Mapping are looked up by their literal name, and the translation
				// gives a short label for each.
				htGetStr.Add("TextMapping", "テキスト");
				htGetStr.Add("CaptionMapping", "キャプション");
				htGetStr.Add("IdMapping", "Id");
				htGetStr.Add("IndexMapping", "インデックス");
				htGetStr.Add("ColorMapping", "色");
				htGetStr.Add("Failed to save changes. ", "Failed to save changes. ");
				htGetStr.Add("C1Scheduler - Data Source settings", "C1Scheduler - データソースの設定");
				htGetStr.Add("Ok", "OK");
				// The underscore marks the WPF access key; the translation keeps it by appending
				// (_C), so the access key stays C.
				htGetStr.Add("_Cancel", "キャンセル(_C)");
				htGetStr.Add("{0} Storage Properties", "{0} ストレージのプロパティ");
				htGetStr.Add("Property Mappings", "マッピング");
				htGetStr.Add("DataMember", "データメンバー");
				htGetStr.Add("DataSource", "データソース");
			}
		}
	}
}
