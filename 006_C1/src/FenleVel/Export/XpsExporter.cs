using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;

using C1.FenleVel.Export.Xps;

namespace C1.FenleVel.Export
{
	/// <summary>
    /// The XpsExporter class performs the Xps export operations. 
	/// </summary>
    /// <remarks>
    /// Use the <see cref="XpsExporter"/> instance of the application defined export
    /// provider, set the properties that you wish to apply to the export operation
    /// and call the <see cref="M:C1.FenleVel.Export.XpsExporter.Export"/> method.
    /// </remarks>
    public class XpsExporter : Exporter
	{
        #region Abstract Methods Implementation

        /// <summary>
        /// Not supported for Xps export.
        /// </summary>
        /// <param name="pageImage">Metafile of the page.</param>
        /// <param name="metafileInfo">Metafile information such as its size.</param>
        /// <param name="pageNo">Page number.</param>
        /// <param name="firstPage">True if this is the first page.</param>
        [EditorBrowsable( EditorBrowsableState.Never )]
        protected override void ProcessPage( System.Drawing.Imaging.Metafile pageImage, C1MetafileInfo metafileInfo, int pageNo, bool firstPage )
        {
            throw new NotImplementedException("Not supported in XPS export.");
        }
        #endregion Abstract Methods Implementation

        /// <summary>
		/// Reset the internal state of the exporter. Called by the export provider
		/// before performing export.
		/// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        protected override void Reset()
        {
            base.Reset();
        }

		/// <summary>
		/// Clear the internal state of the exporter. Called by the export provider
		/// after export is done.
		/// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        protected override void Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// The caller's font handling is saved and restored in the finally block, so the document
        /// is left as it was even if export fails.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        protected override void InternalExport()
        {
            C1PrintDocument document = (this.Document as C1PrintDocument);
            if (m_LongOperation != null)   document.LongOperation += m_LongOperation;
            FontHandling mode = document.FontHandling;
            try
            {
                if (document.FontHandling != XpsExportProvider.RequiredFontHandling)
                {
                    document.FontHandling = XpsExportProvider.RequiredFontHandling;
                    // Generated content laid out under another font mode is discarded so it gets
                    // regenerated with embedded fonts.
                    document.ClearGeneratedInfo(false, false);
                }
                EnsureGeneratedDocument();

                // This check sits inside try so the progress handler and font mode are still
                // restored when it throws.
                if (this.OutputStream != null)   throw new NotSupportedException();
                if (m_LongOperation != null) m_LongOperation(this, new LongOperationEventArgs(0, false));
                // Any existing file is removed first, so the package is written to a fresh file.
                if (File.Exists(this.OutputFileName)) File.Delete(this.OutputFileName);
                // The file is recorded as output before writing, so it is listed even if the
                // commit fails.
                this.OutputFiles.Add(this.OutputFileName);
                XpsC1Doc xpsDoc = new XpsC1Doc(document, this.OutputFileName);
                xpsDoc.LongOperationEventHandler = m_LongOperation;
                xpsDoc.LongOperationEventSender = this;
                xpsDoc.Commit();

                // Progress is reported as 0 at the start and 1 on completion.
                if (m_LongOperation != null) m_LongOperation(this, new LongOperationEventArgs(1, false));
            }
            finally
            {
                if (m_LongOperation != null) document.LongOperation -= m_LongOperation;
                if (document.FontHandling != mode)
                {
                    document.FontHandling = mode;
                }
            }
        }

        #region Public Properties
		/// <summary>
		/// Export provider that creates this instance of the XpsExporter class.
		/// </summary>
		public override ExportProvider ExportProvider
		{
			get
			{
				// A new provider is created on each access, never a cached one.
				return new XpsExportProvider();
			}
		}
        #endregion
    }
}
