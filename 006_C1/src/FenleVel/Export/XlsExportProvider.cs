using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using C1.FenleVel.Export.Xls;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Provides exporting to Xls files.
	/// </summary>
	/// <remarks>
	/// The exported document provides wordwrap and text flow around objects feature.
	/// The restrictions for this export format are specified in the user manual / help documentation.
	/// </remarks>
	public class XlsExportProvider : ComplexExportProvider
	{
        /// <summary>
        /// Creates a new exporter instance which will be used to export the document.
        /// </summary>
        /// <returns>The exporter instance.</returns>
        public override Exporter NewExporter()
        {
            // Produces the legacy binary format; the xlsx provider below reuses this class with
            // the Open XML flag set.
            return new XlsExporter();
        }

        /// <summary>
		/// Returns whether the document can be exported with provided settings.
		/// </summary>
		/// <remarks>All formats provided with VelteNor Studio for WPF can export any page ranges.</remarks>
		/// <param name="range">Output range which should be checked.</param>
		/// <returns>Boolean value specifing if output range supported.</returns>
		public override bool CanExportRange(OutputRangeTypeEnum range)
		{
			// Every output range is accepted.
			return true;
		}

		/// <summary>
		/// An optional ordinal number that controls the order (alphabetical or other)
		/// in the list of export providers in the user interface.
		/// </summary>
		public override int PreferredOrdinal { get { return 21; }}

		/// <summary>
		/// Gets name of the provider's format.
		/// </summary>
		public override string FormatName { get { return Strings.Export.XlsFormatName; } }

		/// <summary>
		/// Gets default extension for formated document (for instance: DOC, XLS, TXT).
		/// </summary>
		public override string DefaultExtension { get { return "xls"; } }

		/// <summary>
		/// Gets list of document info fields which should be exported.
		/// </summary>
		public override DocumentInfoFields SupportedDocumentInfoFields
		{
			// Author is the only document info field exported.
			get { return DocumentInfoFields.Author; }
		}

		/// <summary>
		/// Gets a value indicating whether the provider is able to export to an arbitrary <see cref="System.IO.Stream"/>.
		/// </summary>
		/// <remarks>This always returns <c>True</c> for Xls format.</remarks>
		public override bool CanExportToStream
		{
			get { return true; }
		}

        /// <summary>
        /// Indicates whether the provider can show an option dialog form before exporting.
        /// </summary>
        public override bool CanShowOptions
        {
            get { return true; }
        }

        /// <summary>
        /// Default options form class.
        /// </summary>
        public override Type DefaultOptionsFormClass
        {
            get { return typeof(XlsOptionsForm); }
        }

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override bool ShouldEnsureGeneratedDocument { get { return false; } }
	} // of class XlsExportProvider
}

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Shares every capability of the xls provider and changes only the exporter flag, name,
	/// extension, ordinal and options form.
	/// </summary>
	public class XlsxExportProvider : XlsExportProvider
	{
		public override Exporter NewExporter()
		{
			return new XlsExporter {OpenXmlDocument = true};
		}

		/// <summary>
		/// An optional ordinal number that controls the order (alphabetical or other)
		/// in the list of export providers in the user interface.
		/// </summary>
		public override int PreferredOrdinal { get { return 20; }}

		/// <summary>
		/// Gets name of the provider's format.
		/// </summary>
		public override string FormatName { get { return Strings.Export.XlsxFormatName; } }

		/// <summary>
		/// Gets default extension for formated document (for instance: DOC, XLS, TXT).
		/// </summary>
		public override string DefaultExtension { get { return "xlsx"; } }

		/// <summary>
		/// Default options form class.
		/// </summary>
		public override Type DefaultOptionsFormClass
		{
			get { return typeof(XlsxOptionsForm); }
		}
	}
}
