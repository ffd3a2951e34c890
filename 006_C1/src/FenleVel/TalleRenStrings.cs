using System;
using System.Resources;
using System.Text;
using System.Reflection;
using C1.FenleVel.Localization;


namespace C1.FenleVel
{
	/// <summary>
	/// Localizable strings for the TalleRen library.
	/// </summary>
	public static class TalleRenStrings
	{
		/// <summary>
		/// Nested classes group strings by area; since each lookup is keyed by the calling method,
		/// moving a property between classes or renaming it can change the key it is stored under.
		/// </summary>
		public static class DataSource
		{
			/// <summary>
			/// Cannot change data source while rendering.
			/// </summary>
			public static string CannotChangeSataSource
			{
				// Each getter passes its own accessor (MethodInfo.GetCurrentMethod()) to
				// StringsManager, so the lookup is keyed by the calling property; the literal is
				// the fallback text returned when the store has no translation for that key.
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Cannot change data source while rendering."); }
			}


			/// <summary>
			/// Data sorting/filtering failed for report '{0}'.
			/// Please check the DataSource.Filter property (and the Text property in subreport fields).
			/// Error details: {1}.
			/// </summary>
			public static string DataSortingFilteringFailed
			{
				// The "\r\n" pairs are kept in the default text so the message breaks into lines
				// when shown; a translation should keep the same {0} report name and {1} error
				// details placeholders, or string.Format callers will misplace or lose them.
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Data sorting/filtering failed for report '{0}'.\r\nPlease check the DataSource.Filter property (and the Text property in subreport fields).\r\n\r\nError details: {1}."); }
			}

			/// <summary>
			/// Object '{0}' cannot be used as a report data source.
			/// </summary>
			public static string ObjectCannotUsed
			{
				// The single {0} placeholder is filled by the caller with the rejected object's
				// text.
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Object '{0}' cannot be used as a report data source."); }
			}
		}

		/// <summary>
		/// Failed to create custom field '{0}' from assembly '{1}'.
		/// Please make sure the assembly and its dependencies are available.
		/// </summary>
		public static string FailedToCreateCustomField
		{
			// {0} is the custom field name and {1} the assembly name; the order must match the
			// caller's arguments.
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Failed to create custom field '{0}' from assembly '{1}'.\r\nPlease make sure the assembly and its dependencies are available."); }
		}

		/// <summary>
		/// (Picture)
		/// </summary>
		public static string Picture
		{
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "(Picture)"); }
		}

		/// <summary>
		/// Invalid parameter for PictureHolder constructor.
		/// </summary>
		public static string InvalidPictureHolderParameter
		{
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Invalid parameter for PictureHolder constructor."); }
		}

		/// <summary>
		/// Label offset cannot be negative.
		/// </summary>
		public static string LabelOffsetCannotBeNegative
		{
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Label offset cannot be negative."); }
		}

		/// <summary>
		/// This filter has been disposed of and cannot be re-utilized.
		/// </summary>
		public static string FilterDisposed
		{
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "This filter has been disposed of and cannot be re-utilized."); }
		}

		/// <summary>
		/// Cannot render format '{0}' into streams (use RenderToFile instead).
		/// </summary>
		public static string CannotRenderIntoStreams
		{
			// {0} receives the format name that cannot be written to a stream.
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Cannot render format '{0}' into streams (use RenderToFile instead)."); }
		}

		/// <summary>
		/// Report '{0}' not found in '{1}'.
		/// </summary>
		public static string ReportNotFound
		{
			// {0} is the report name and {1} the file or source searched.
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Report '{0}' not found in '{1}'."); }
		}

		/// <summary>
		/// The component is busy rendering a report.
		/// </summary>
		public static string Busy
		{
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "The component is busy rendering a report."); }
		}

		/// <summary>
		/// Invalid new index for group.
		/// </summary>
		public static string InvalidNewIndexForGroup
		{
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Invalid new index for group."); }
		}

		/// <summary>
		/// Invalid current index for group.
		/// </summary>
		public static string InvalidCurrentIndexForGroup
		{
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Invalid current index for group."); }
		}

		/// <summary>
		/// Margins cannot be negative.
		/// </summary>
		public static string MarginsCannotBeNegative
		{
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Margins cannot be negative."); }
		}

		/// <summary>
		/// Field position and dimensions must be positive.
		/// </summary>
		public static string InvalidFieldDimensions
		{
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Field position and dimensions must be positive."); }
		}

		/// <summary>
		/// File '{0}' does not contain any report definitions.
		/// </summary>
		public static string NoReportDefinitions
		{
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "File '{0}' does not contain any report definitions."); }
		}

		/// <summary>
		/// About TalleRen...
		/// </summary>
		public static string AboutTalleRen
		{
			// Menu captions ending in "..." follow the convention that the command opens a further
			// dialog.
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "About TalleRen..."); }
		}

		/// <summary>
		/// Load Report...
		/// </summary>
		public static string LoadReport
		{
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Load Report..."); }
		}

		/// <summary>
		/// Edit Report...
		/// </summary>
		public static string EditReport
		{
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Edit Report..."); }
		}

		/// <summary>
		/// {0} Groups, {1} Sections, {2} Fields.
		/// </summary>
		public static string GroupsSectionsFields
		{
			// Three placeholders in fixed order: {0} groups, {1} sections, {2} fields.
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "{0} Groups, {1} Sections, {2} Fields."); }
		}

		/// <summary>
		/// VelteNor Report Definition Files (*.xml)|*.xml|All files (*.*)|*.*
		/// </summary>
		public static string OpenReportFilter
		{
			// This is a file-dialog filter string: pairs of "description|pattern" separated by
			// "|". A translation may change the descriptions but must keep the pattern parts and
			// an even number of segments, or the dialog rejects the filter.
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "VelteNor Report Definition Files (*.xml)|*.xml|All files (*.*)|*.*"); }
		}

		/// <summary>
		/// (none)
		/// </summary>
		public static string None
		{
			// Shown in parentheses so it reads as a placeholder value rather than a real name.
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "(none)"); }
		}
		/// <summary>
		/// Select Unbound Image
		/// </summary>
		public static string SelectUnboundImage
		{
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Select Unbound Image"); }
		}
		/// <summary>
		/// All Image Files|*.bmp;*.png;*.gif;*.jpg;*.dib;*.ico;*.cur;*.wmf;*.emf|Bitmaps (*.bmp;*.dib)|*.bmp;*.dib|Icons & Cursors (*.ico;*.cur)|*.ico;*.cur|Web Images (*.gif;*.jpg;*.png)|*.gif;*.jpg;*.png|Metafiles (*.wmf;*.emf)|*.wmf;*.emf|All Files (*.*)|*.*
		/// </summary>
		public static string SelectUnboundImageFilter
		{
			// Also a dialog filter: six description/pattern pairs, the first listing every image
			// extension in one group. Patterns within a pair are separated by ";"; translated text
			// must preserve both separators.
			get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "All Image Files|*.bmp;*.png;*.gif;*.jpg;*.dib;*.ico;*.cur;*.wmf;*.emf|Bitmaps (*.bmp;*.dib)|*.bmp;*.dib|Icons & Cursors (*.ico;*.cur)|*.ico;*.cur|Web Images (*.gif;*.jpg;*.png)|*.gif;*.jpg;*.png|Metafiles (*.wmf;*.emf)|*.wmf;*.emf|All Files (*.*)|*.*"); }
		}

		/// <summary>
		/// Strings related to HTML filter exporting.
		/// </summary>
		public static class HtmlFilter
		{
			/// <summary>
			/// Failed to create directory '{0}' for report images.
			/// </summary>
			public static string FailedToCreateImagesDirectory
			{
				// {0} receives the directory path that could not be created.
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Failed to create directory '{0}' for report images."); }
			}

			/// <summary>
			/// Reports with images require a directory, use the HtmlFilter constructor that takes a file name as a parameter.
			/// </summary>
			public static string DirectoryRequired
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Reports with images require a directory, use the HtmlFilter constructor that takes a file name as a parameter."); }
			}
		}

		/// <summary>
		/// Strings related to data source errors.
		/// </summary>
		public static class DataSourceError
		{
			/// <summary>
			/// Cannot open data source, please check ConnectionString and RecordSource properties.
			/// </summary>
			public static string ConnectionStringOrRecordSource
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Cannot open data source, please check ConnectionString and RecordSource properties."); }
			}

			/// <summary>
			/// Cannot open data source, DataObject doesn't implement ITypedList interface.
			/// </summary>
			public static string ITypedListNotImplemented
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Cannot open data source, DataObject doesn't implement ITypedList interface."); }
			}

			/// <summary>
			/// Cannot open data source, DataObject doesn't contain data for the selected RecordSource.
			/// </summary>
			public static string NoData
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Cannot open data source, DataObject doesn't contain data for the selected RecordSource."); }
			}

			/// <summary>
			/// Cannot open data source.
			/// </summary>
			public static string CannotOpenDataSource
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Cannot open data source."); }
			}
		}

		/// <summary>
		/// Display names of export formats; each ends with "(TalleRen)" in the default text, which
		/// keeps them apart from other entries in the same format list.
		/// </summary>
		public static class Exporters
		{
			/// <summary>
			/// Drill-down HTML (TalleRen)
			/// </summary>
			public static string HTMLDrillDownFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Drill-down HTML (TalleRen)"); }
			}

			/// <summary>
			/// Paged HTML (TalleRen)
			/// </summary>
			public static string HTMLPagedFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Paged HTML (TalleRen)"); }
			}

			/// <summary>
			/// HTML (TalleRen)
			/// </summary>
			public static string HTMLFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "HTML (TalleRen)"); }
			}

			/// <summary>
			/// Adobe PDF, embedded fonts (TalleRen)
			/// </summary>
			public static string PDFEmbedFontsFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Adobe PDF, embedded fonts (TalleRen)"); }
			}

			/// <summary>
			/// Adobe PDF (TalleRen)
			/// </summary>
			public static string PDFFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Adobe PDF (TalleRen)"); }
			}

			/// <summary>
			/// Protected PDF (TalleRen)
			/// </summary>
			public static string PDFProtectedFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Protected PDF (TalleRen)"); }
			}

			/// <summary>
			/// Deprecated (TalleRen)
			/// </summary>
			public static string PDFPrintUtilFormatName
			{
				// The property name and its default text differ; callers rely on the property
				// name, so only the displayed text may change.
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Deprecated (TalleRen)"); }
			}

			/// <summary>
			/// Rich text (TalleRen)
			/// </summary>
			public static string RTFFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Rich text (TalleRen)"); }
			}

			/// <summary>
			/// Rich text, field-based (TalleRen)
			/// </summary>
			public static string RTFLabelsFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Rich text, field-based (TalleRen)"); }
			}

			/// <summary>
			/// Plain text (TalleRen)
			/// </summary>
			public static string TextFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Plain text (TalleRen)"); }
			}

			/// <summary>
			/// Plain text, single page (TalleRen)
			/// </summary>
			public static string TextSinglePageFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Plain text, single page (TalleRen)"); }
			}

			/// <summary>
			/// Compressed metafile (TalleRen)
			/// </summary>
			public static string MetafileFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Compressed metafile (TalleRen)"); }
			}

			/// <summary>
			/// Microsoft Excel (TalleRen)
			/// </summary>
			public static string ExcelFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Microsoft Excel (TalleRen)"); }
			}

			/// <summary>
			/// OpenXml Excel (TalleRen)
			/// </summary>
			public static string OpenXmlFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "OpenXml Excel (TalleRen)"); }
			}

			/// <summary>
			/// TIFF image (TalleRen)
			/// </summary>
			public static string TIFFFormatName
			{
				get { return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "TIFF image (TalleRen)"); }
			}
		}
	}
}
