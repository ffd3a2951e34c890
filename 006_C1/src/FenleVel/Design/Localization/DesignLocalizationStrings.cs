/*
 * Each property passes its own getter, taken from MethodInfo.GetCurrentMethod(), and an English
 * default text to StringsManager.GetString, so the string table lookup can be keyed by the calling
 * property and the default sits next to it. StringsDesigner reads these same kinds of properties
 * when it builds its grid.
 */
using System.Reflection;

namespace C1.FenleVel.Design.Localization
{
	/// <summary>
	/// Texts of the design-time localization tools (the Localize smart tag and the strings
	/// designer).
	/// </summary>
	internal static class DesignLocalizationStrings
	{
		/// <summary>
		/// Texts of the StringsDesigner form: its caption, the culture label, the grid column
		/// headers, the buttons and the file dialogs.
		/// </summary>
		public static class Localizer
		{
			public static string DesignActionCaption
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Localize..."); }
			}
			public static string FormCaption
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Localize strings"); }
			}
			public static string Culture
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Culture:"); }
			}
			public static string Name
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Name"); }
			}
			public static string DefaultValue
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Default value"); }
			}
			public static string Value
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Translation"); }
			}
			public static string Open
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Open..."); }
			}
			public static string Save
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Save..."); }
			}
			public static string Close
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Close"); }
			}
			public static string FileFilter
			{
				// Uses the "description|pattern" format of the file dialog Filter property, and is
				// shared by the Open and Save dialogs.
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Resource files (*.resx)|*.resx"); }
			}
			public static string SaveHint
			{
				// The {0} placeholder is filled with StringsManager.c_LocalizeFolderName when the
				// text becomes the Save dialog title.
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Save into the \"{0}\" folder of the application project, as an embedded resource."); }
			}
			public static string UnsavedChanges
			{
				// Asked with Yes/No buttons by ConfirmDiscard; only Yes lets the unsaved edits go.
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Discard the unsaved translations?"); }
			}
		}
	}
}
