/*
 * Fills the lookup tables that Localizer creates, choosing their content from the culture name it
 * is given. Names starting with "en" get nothing, names starting with "ja" get Japanese property
 * category names and member descriptions, and any other name leaves every table empty. Only the
 * category and description tables receive entries. The tooltip and class tables are passed in but
 * left as they are, so Translate returns its key and the control localizers find no per-class
 * table.
 */
using System.Collections;
using System.Xml.Serialization;

namespace C1.Util.Localization
{
    internal class StringTableLoader
    {
        /// <summary>
        /// Called from Localizer.Initialize with four newly created tables and the current culture
        /// name. It only adds entries and returns nothing.
        /// </summary>
        internal static void LoadTables(Hashtable nameTable, Hashtable customAttributeTable, Hashtable toolTipTable, Hashtable classTable, string displayLang)
        {
            // Checked before "ja". A name such as "en-US" stops here with every table empty, and
            // GetDescription and GetCategory then return null.
            if (displayLang.StartsWith("en")) return; // 初期値は英語なので、英語の場合はスルー

            // Matches both "ja" and regional names such as "ja-JP". Other names, including the
            // empty invariant culture name, fall through and add nothing.
            if (displayLang.StartsWith("ja")) // in Japanese
            {
                #region customAttributeTable
                // Keys are the English category names a caller passes to GetCategory, and the
                // lookup compares them exactly, so "Calendar Info" needs its space and capitals.
                // Hashtable.Add throws ArgumentException on a repeated key. Because Localizer
                // assigns the tables before loading, such a throw would leave them half filled
                // with no second attempt.
                customAttributeTable.Add("Action", "アクション");
                customAttributeTable.Add("Appearance", "外観");
                customAttributeTable.Add("Appointment", "予定");
                customAttributeTable.Add("Behavior", "動作");
                customAttributeTable.Add("Calendar", "カレンダー");
                customAttributeTable.Add("Calendar Info", "カレンダー情報");
                customAttributeTable.Add("Data", "データ");
                customAttributeTable.Add("DateTime", "日付および時刻");
                customAttributeTable.Add("Design", "デザイン");
                customAttributeTable.Add("Layout", "レイアウト");
                customAttributeTable.Add("Mapping", "マッピング");
                customAttributeTable.Add("Misc", "その他");
                customAttributeTable.Add("Reminder", "アラーム");
                customAttributeTable.Add("Selection", "選択");
                // The UI category maps to identical text, so its lookup still returns a string
                // instead of null.
                customAttributeTable.Add("UI", "UI");
                customAttributeTable.Add("View", "表示");
                #endregion

                #region nameTable
                #region calendar
                // Description keys are a type name, a dot and a member name, matching what
                // GetDescription is asked for. Events and properties share the same key form.
                nameTable.Add("C1CalendarBase.DateTimeChanged", "DateTime プロパティの値がコントロールで変更されたときに発生します。");

                // Year, Month, Date and Time each describe one component of the DateTime property
                // that follows them.
                nameTable.Add("C1CalendarBase.Year", "DateTime プロパティの年コンポーネントを取得または設定します。");
                nameTable.Add("C1CalendarBase.Month", "DateTime プロパティの月コンポーネントを取得または設定します。");
                nameTable.Add("C1CalendarBase.Date", "DateTime プロパティの日付コンポーネントを取得または設定します。");
                nameTable.Add("C1CalendarBase.Time", "DateTime プロパティの時刻コンポーネントを取得または設定します。");
                nameTable.Add("C1CalendarBase.DateTime", "カレンダー内で選択された DateTime を取得または設定します");
                nameTable.Add("C1CalendarBase.DecrementedDateOnDayBoundary", "DateTime.TimeOfDay が０の場合に、Date プロパティが DateTime プロパティで指定された日の前日を返す特別なモードを On/Off します。");
                nameTable.Add("C1CalendarBase.CalendarHelper", "カレンダーに依存したプロパティを提供する CalendarHelper オブジェクトを取得または設定します。");

                // Selection limits and selected and bolded date lists for the calendar base type.
                nameTable.Add("C1CalendarBase.MaxSelectionCount", "コントロールで選択可能な日付の最大日数を取得または設定します。");
                nameTable.Add("C1CalendarBase.SelectedDates", "選択された日付のリストを取得または設定します。");

                nameTable.Add("C1CalendarBase.BoldedDates", "強調された日付のリストを取得または設定します。");

                // These entries refer to ResourceDictionary, ItemsPanelTemplate and DataTemplate
                // members that set the calendar's theme and the layout of its day and weekday
                // slots.
                nameTable.Add("C1CalendarBase.Theme", "カレンダーのテーマリソースを含む ResourceDictionary オブジェクトを取得します。");

                nameTable.Add("C1CalendarBase.DaysPanel", "月内の各日付を表す要素を並べて表示するパネルを定義する ItemsPanelTemplate です。");
                nameTable.Add("C1CalendarBase.DaySlotTemplate", "月内の単一の日付の UI 表示を定義する DataTemplate です。");
                nameTable.Add("C1CalendarBase.DaySlotStyle", "月内の単一の要素を表す視覚ツリーのルート要素である DaySlotPresenter 要素のスタイルです。");
                nameTable.Add("C1CalendarBase.CommandPanelTemplate", "カレンダーのコマンドパネルの UI 要素を定義する DataTemplate です。");
                nameTable.Add("C1CalendarBase.DaysOfWeekPanel", "週内の各日付を表す要素を並べて表示するパネルを定義する ItemsPanelTemplate です。");
                nameTable.Add("C1CalendarBase.DayOfWeekSlotTemplate", "週内の単一の日付の UI 表示を定義する DataTemplate です。");
                nameTable.Add("C1CalendarBase.DayOfWeekSlotStyle", "週内の単一の要素を表す視覚ツリーのルート要素である DaySlotPresenter 要素のスタイルです。");

                nameTable.Add("C1CalendarBase.MonthFullName", "現在のカルチャを考慮したカレンダーで表される現在の月の完全な名前を取得します。");
                // MinDate, MaxDate and the C1DateTimePicker.DateText entry below hold English
                // text, so these three descriptions come back in English even under a Japanese
                // culture.
                nameTable.Add("C1CalendarBase.MinDate", "Gets or sets the minimum allowable date.");
                nameTable.Add("C1CalendarBase.MaxDate", "Gets or sets the maximum allowable date.");

                nameTable.Add("C1DateTimePicker.DateText", "Gets or sets a text representing currently selected date.");

                // Flags and format strings controlling which picker parts are shown and how they
                // are formatted.
                nameTable.Add("C1DateTimePicker.ShowDatePicker", "日付ピッカーを表示するかどうかを決定します。");
                nameTable.Add("C1DateTimePicker.ShowTimePicker", "時刻ピッカーを表示するかどうかを決定します。");
                nameTable.Add("C1DateTimePicker.TimeFormat", "時刻ピッカーの書式文字列を決定します。");
                nameTable.Add("C1DateTimePicker.DateFormat", "日付ピッカーの書式文字列を決定します。");
                nameTable.Add("C1DateTimePicker.DayNameFormat", "日付名の書式文字列を決定します。");

                nameTable.Add("C1DateTimePicker.TimeItems", "時刻項目のコレクションを取得または設定します。");

                nameTable.Add("C1DateTimePicker.DateValue", "カレンダー内の選択されている日付を取得または設定します。");
                nameTable.Add("C1DateTimePicker.DateTimeValue", "カレンダー内の選択されている DateTime 値を取得または設定します。");

                // AllowNull refers to both DateValue and DateTimeValue, which are described just
                // above it.
                nameTable.Add("C1DateTimePicker.AllowNull", "DateValue プロパティもしくは DateTimeValue プロパティにて null 値を許可するかどうかを決定します。");
                nameTable.Add("C1DateTimePicker.DateTimeValueChanged", "DateTimeValue プロパティの値がコントロールで変更されたときに発生します。");

                // C1MonthCalendar entries cover its relation to a multi-month host, adjacent-month
                // days and navigation buttons.
                nameTable.Add("C1MonthCalendar.IsUserChangedDay", "ユーザーがカレンダーで選択日を変更した場合に、値が false から true へ変更されます。");

                nameTable.Add("C1MonthCalendar.MultiMonthCalendar", "カレンダーが C1MultiMonthCalendar の一部として動作するとき、この C1MonthCalendar を所有する C1MultiMonthCalendar を取得します。");

                nameTable.Add("C1MonthCalendar.IsInMultiMonthCalendar", "カレンダーが C1MultiMonthCalendar の一部として動作しているかどうかを示す値を取得します。");

                nameTable.Add("C1MonthCalendar.GenerateAdjacentPreviousMonthDays", "前月の日付を表示するかどうかを決定します。");
                nameTable.Add("C1MonthCalendar.GenerateAdjacentNextMonthDays", "次月の日付を表示するかどうかを決定します。");

                nameTable.Add("C1MonthCalendar.ShowPreviousButton", "「前月へ移動」ナビゲーションボタンを表示するかどうかを決定します。");
                nameTable.Add("C1MonthCalendar.ShowNextButton", "「翌月へ移動」ナビゲーションボタンを表示するかどうかを決定します。");


                // C1MultiMonthCalendar entries cover month count, slot size and the styles and
                // panel applied to each month.
                nameTable.Add("C1MultiMonthCalendar.GenerateAdjacentMonthDays", "前月および翌月の日付を表示するかどうかを決定します。");

                nameTable.Add("C1MultiMonthCalendar.MonthCount", "カレンダーで現在表示されている月の数を取得または設定します。");
                nameTable.Add("C1MultiMonthCalendar.MonthWidth", "カレンダーの各月のスロットの幅を決定します。");
                nameTable.Add("C1MultiMonthCalendar.MonthHeight", "カレンダーの各月のスロットの高さを決定します。");

                nameTable.Add("C1MultiMonthCalendar.MonthCalendarStyle", "単一の月を表すそれぞれの子 C1MonthCalendar に適用する Style を取得または設定します。");
                nameTable.Add("C1MultiMonthCalendar.MonthSlotStyle", "単一の月を表す視覚ツリーのルート要素である C1MultiMonthCalendarPresenter 要素の Style を取得または設定します。");
                nameTable.Add("C1MultiMonthCalendar.MonthsPanel", "各月を表す要素を並べて表示するパネルを定義する ItemsPanelTemplate を取得または設定します。");

                // C1TimeSpanPicker entries cover its items, culture, item converter and value.
                nameTable.Add("C1TimeSpanPicker.TimeSpanItems", "時刻項目のコレクションを取得または設定します。");
                nameTable.Add("C1TimeSpanPicker.Culture", "局地化で使用する CultureInfo を取得または設定します。");
                nameTable.Add("C1TimeSpanPicker.ItemConverter", "各ソース項目と Text プロパティに適用されたコンバーターを取得または設定します。");
                nameTable.Add("C1TimeSpanPicker.ItemConverterParameter", "ItemConverter に渡すパラメータを取得または設定します。");
                nameTable.Add("C1TimeSpanPicker.Value", "コントロールに関連付けられた TimeSpan 値を取得または設定します。");
                #endregion
                #region scheduler
                // Scheduler section: CalendarHelper keys describe its culture, working week, day
                // times, date bounds, holidays and weekend exceptions.
                nameTable.Add("CalendarHelper.PropertyChanged", "CalendarHelper オブジェクトのプロパティの値がコントロールで変更されたときに発生します。");
                nameTable.Add("CalendarHelper.Culture", "カルチャ特有の情報を保持するための CultureInfo オブジェクトです。");
                nameTable.Add("CalendarHelper.WeekStart", "週の最初の稼働日です。");
                nameTable.Add("CalendarHelper.WorkDays", "週の稼働日のリストです。");
                nameTable.Add("CalendarHelper.StartDayTime", "稼動日の開始時刻です。");
                nameTable.Add("CalendarHelper.EndDayTime", "稼働日の終了時刻です。");
                nameTable.Add("CalendarHelper.DateTimeKind", "DateTime の種類です。");
                nameTable.Add("CalendarHelper.FirstDate", "指定可能な先頭の日付です。");
                nameTable.Add("CalendarHelper.LastDate", "指定可能な最終の日付です。");
                nameTable.Add("CalendarHelper.Info", "CalendarInfo オブジェクトです。");
                nameTable.Add("CalendarHelper.Holidays", "休日のリストです。");
                nameTable.Add("CalendarHelper.WeekendExceptions", "週末のリストです。");
                // C1Scheduler reuses member names such as CalendarHelper, Theme and BoldedDates
                // from C1CalendarBase. The type prefix keeps the keys distinct, so Add does not
                // throw.
                nameTable.Add("C1Scheduler.DataStorage", "C1ScheduleStorage オブジェクトです。");
                nameTable.Add("C1Scheduler.FirstVisibleTime", "予定表で表示する先頭の時刻です。");
                nameTable.Add("C1Scheduler.AutoScrollToFirstAppointment", "コントロール自身がビュー内の最初の予定の位置にスクロールするかどうかを決定します。");
                nameTable.Add("C1Scheduler.VisibleDates", "現在表示されている日付のリストを取得します。");
                nameTable.Add("C1Scheduler.Start", "コントロールによって表示することが可能な全体の期間の開始を定義します。");
                nameTable.Add("C1Scheduler.End", "コントロールによって表示することが可能な全体の期間の終了を定義します。");
                // One Style entry for each view mode of the scheduler.
                nameTable.Add("C1Scheduler.OneDayStyle", "DayView モードでコントロールの UI 要素を定義する Style オブジェクトを取得または設定します。");
                nameTable.Add("C1Scheduler.WorkingWeekStyle", "WorkWeekView モードでコントロールの UI 要素を定義する Style オブジェクトを取得または設定します。");
                nameTable.Add("C1Scheduler.WeekStyle", "WeekView モードでコントロールの UI 要素を定義する Style オブジェクトを取得または設定します。");
                nameTable.Add("C1Scheduler.MonthStyle", "MonthView モードでコントロールの UI 要素を定義する Style オブジェクトを取得または設定します。");

                // DataTemplate entries for the appointment and the scheduler's dialogs.
                nameTable.Add("C1Scheduler.IntervalAppointmentTemplate", "IntervalAppointment オブジェクトの UI 要素を定義する DataTemplate を取得または設定します。");
                nameTable.Add("C1Scheduler.EditAppointmentTemplate", "「予定の編集」ダイアログの UI 要素を定義する DataTemplate を取得または設定します。");
                nameTable.Add("C1Scheduler.EditRecurrenceTemplate", "「定期的な予定の編集」ダイアログの UI 要素を定義する DataTemplate を取得または設定します。");
                nameTable.Add("C1Scheduler.ShowRemindersTemplate", "「アラーム」ダイアログの UI 要素を定義する DataTemplate を取得または設定します。");
                nameTable.Add("C1Scheduler.SelectFromListTemplate", "「リソースの選択」「分類項目の選択」「連絡先の選択」の各ダイアログの UI 要素を定義する DataTemplate を取得または設定します。");

                nameTable.Add("C1Scheduler.IsDragDropDisabled", "ドラッグ＆ドロップ操作を無効にします。");
                nameTable.Add("C1Scheduler.IsInPlaceEditingDisabled", "インプレース編集機能を無効にします。");
                // Format strings for the day and month headers in the different views.
                nameTable.Add("C1Scheduler.DayViewDayHeaderFormat", "DayView 内の日ヘッダの表示に使用する書式文字列を取得または設定します。");
                nameTable.Add("C1Scheduler.WeekViewDayHeaderFormat", "WeekView 内の日ヘッダの表示に使用する書式文字列を取得または設定します。");
                nameTable.Add("C1Scheduler.MonthViewDayHeaderMonthFormat", "MonthView 内の日ヘッダ内の月名の表示に使用する書式文字列を取得または設定します。");
                nameTable.Add("C1Scheduler.MonthViewDayHeaderDayFormat", "MonthView 内の日ヘッダ内の日名の表示に使用する書式文字列を取得または設定します。");
                nameTable.Add("C1Scheduler.MonthViewHeaderFormat", "MonthView ヘッダ内の日名の表示に使用する書式文字列を取得または設定します。");
                nameTable.Add("C1Scheduler.CalendarHelper", "カレンダーに依存するプロパティを提供する CalendarHelper を取得または設定します。");
                nameTable.Add("C1Scheduler.Theme", "Scheduler テーマリソースに含まれる ResourceDictionary オブジェクトを取得または設定します。");
                nameTable.Add("C1Scheduler.PreviousAppointmentText", "「前の予定」ナビゲーションパネルのテキストです。");
                nameTable.Add("C1Scheduler.NextAppointmentText", "「次の予定」ナビゲーションパネルのテキストです。");

                nameTable.Add("C1Scheduler.BoldedDates", "太字形式の日付のリストを取得します。");
                // From here to the end of the section the C1Scheduler keys are events about data
                // sync, view changes, appointments and reminders.
                nameTable.Add("C1Scheduler.DataSourceItemSynchronized", "データソースコレクションの１つに対して行われた変更がデータソースの元となるストレージにすべて反映されたときに発生します。");
                nameTable.Add("C1Scheduler.BeforeViewChange", "表示されている日付の範囲あるいはビュー形式が変更される前に発生します。");
                nameTable.Add("C1Scheduler.StyleChanged", "コントロールのスタイルが変更されたときに発生します。");
                nameTable.Add("C1Scheduler.UserEditingAppointment", "既存の予定の編集のために「予定の編集」ダイアログが画面上に表示される前に発生します。");
                nameTable.Add("C1Scheduler.UserAddingAppointment", "新規予定の追加のために「予定の編集」ダイアログが画面上に表示される前に発生します。");
                nameTable.Add("C1Scheduler.UserDeletingAppointment", "ユーザーによって予定が削除される前に発生します。");
                nameTable.Add("C1Scheduler.AppointmentAdded", "予定が追加された時に発生します。");
                nameTable.Add("C1Scheduler.AppointmentDeleted", "予定が削除された時に発生します。");
                nameTable.Add("C1Scheduler.AppointmentChanged", "予定が変更された時に発生します。");
                nameTable.Add("C1Scheduler.AppointmentRecurrenceStateChanged", "Appointment.RecurrenceState が変更されたときに発生します。");
                nameTable.Add("C1Scheduler.AppointmentCustomAction", "予定のカスタムアクションが実行される時に発生します。");
                nameTable.Add("C1Scheduler.ReminderFire", "アラームが実行される前に発生します。");
                nameTable.Add("C1Scheduler.ReminderAdded", "アラームが追加されたときに発生します。");
                nameTable.Add("C1Scheduler.ReminderChanged", "アラームが変更された後で発生します。");
                nameTable.Add("C1Scheduler.ReminderSnooze", "アラームが再通知設定されたときに発生します。");
                nameTable.Add("C1Scheduler.ReminderRemoved", "アラームが削除されたときに発生します。");
                nameTable.Add("C1Scheduler.StartChanged", "Start プロパティの値がコントロールで変更されたときに発生します。");
                nameTable.Add("C1Scheduler.EndChanged", "End プロパティの値がコントロールで変更されたときに発生します。");
                nameTable.Add("C1Scheduler.SelectedDateTimeChanged", "SelectedDateTime プロパティの値がコントロールで変更されたときに発生します。");
                // Last entry of the Japanese branch. No other tables are filled after it.
                nameTable.Add("C1Scheduler.SelectedAppointmentChanged", "SelectedAppointment プロパティの値がコントロールで変更されたときに発生します。");
                #endregion
                #endregion
            }
        }
    }
}
