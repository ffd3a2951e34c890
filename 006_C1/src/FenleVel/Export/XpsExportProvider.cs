using System;
using System.ComponentModel;
using C1.FenleVel.Localization;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// The XpsExportProvider class is used internally by
	/// <see cref="C1.FenleVel.C1DocumentPreview"/> component to provide Xps
	/// export capabilities.
	/// </summary>
	public class XpsExportProvider : ExportProvider
	{
        #region ** interface

		#region Abstract Properties Implementation

		/// <summary>
		/// Returns "Xps" string.
		/// </summary>
		public override string FormatName  
		{
			get
			{
				return Strings.Export.XpsFormatName;
			}
		}

		/// <summary>
		/// Gets the file default extension. Extension doesn't include a leading period.
		/// </summary>
		public override string DefaultExtension
		{
			get { return "xps"; }
		}

		/// <summary>
		/// Indicates whether the export provider is able to export to stream.
		/// </summary>
		public override bool CanExportToStream
		{
			// Export always targets a file; InternalExport rejects an output stream.
			get { return false; }
		}

		/// <summary>
		/// Indicates whether the export provider is able to export specned range.
		/// </summary>
		/// <param name="range">Value of <see cref="T:C1.FenleVel.OutputRangeTypeEnum"/>.</param>
		/// <returns>True if export prodiver is able to export.</returns>
		public override bool CanExportRange(OutputRangeTypeEnum range)
		{
			// Only whole-document export is offered, whatever range is requested.
			return false;
		}
		#endregion Abstract Properties Implementation


		#region Abstract Methods Implementation
		/// <summary>
		/// Indicates whether the export provider can export the specified object.
		/// </summary>
		/// <param name="obj">Object that should be exported.</param>
		/// <returns>True if export prodiver can export the object.</returns>
		public override bool CanExportObject(object obj)
		{
			return obj is C1PrintDocument;
		}

		/// <summary>
		/// Indicates whether the export provider can export the specified document type.
		/// </summary>
		/// <param name="documentType">The type of the fobject that should be exported.</param>
		/// <returns>True if export prodiver can export the object.</returns>
		public override bool CanExportType(Type documentType)
		{
			return typeof(C1PrintDocument).IsAssignableFrom(documentType);
		}

		/// <summary>
		/// Creates a <see cref="T:C1.FenleVel.Export.Exporter"/> object.
		/// </summary>
		/// <returns>New instance of <see cref="T:C1.FenleVel.Export.Exporter"/> class
		/// that performs an export operation.</returns>
		public override Exporter NewExporter()
		{
			return new XpsExporter();
		}
        #endregion Abstract Methods Implementation
		#endregion

        #region ** fields
        /// <summary>
        /// XPS output embeds the actual fonts, and the exporter switches the document to this mode
        /// for the duration of the export.
        /// </summary>
        internal static FontHandling RequiredFontHandling
        {
            get { return FontHandling.EmbedActualFonts; }
        }
        #endregion

        #region ** overrides

        /// <summary>
        /// Indicates whether this export provider should call EnsureGeneratedDocument
        /// on exporter object before exporting.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal override bool ShouldEnsureGeneratedDocument
        {
            // Returns false because the exporter generates the document itself after changing font
            // handling, and generating it earlier would use the wrong fonts.
            get { return false; }
        }
        #endregion
    }
}
