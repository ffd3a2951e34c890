using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using C1.TalleRen;

namespace C1.FenleVel.Export
{
    /// <summary>
    /// Base exporter performing export of a report through a report export filter.
    /// </summary>
    public class TalleRenExporter : Exporter
    {
        /// <summary>
        /// Fixed at construction and used to find the registered provider. The FileFormat a
        /// subclass reports may differ from it.
        /// </summary>
        private readonly FileFormatEnum _baseFileFormat;

        /// <summary>
        /// Internal, so only the format-specific subclasses choose the base format.
        /// </summary>
        internal TalleRenExporter(FileFormatEnum baseFileFormat)
        {
            _baseFileFormat = baseFileFormat;
        }

        /// <summary>
        /// Leaves _baseFileFormat at the enum's default value. Being private, it is reachable only
        /// from inside this class.
        /// </summary>
        private TalleRenExporter()
        {
        }

        /// <summary>
        /// Creates the export filter matching the current file format.
        /// </summary>
        /// <param name="fileName">Name of the output file.</param>
        /// <returns>The filter, or null if the format is not supported.</returns>
        protected C1.TalleRen.ExportFilter MakeFilter(string fileName)
        {
            // Stays null for any format not listed in the switch, and the caller receives that
            // null.
            C1.TalleRen.ExportFilter filter = null;
            // Switches on the virtual FileFormat, not BaseFileFormat, so a subclass's variant,
            // such as HTMLPaged, selects its own filter.
            switch (FileFormat)
            {
                case FileFormatEnum.HTMLDrillDown:
                    // The second flag is set for HTMLPaged and the third for HTMLDrillDown. Plain
                    // HTML passes false for both.
                    filter = new C1.TalleRen.HtmlFilter(fileName, false, true);
                    break;
                case FileFormatEnum.HTMLPaged:
                    filter = new C1.TalleRen.HtmlFilter(fileName, true, false);
                    break;
                case FileFormatEnum.HTML:
                    filter = new C1.TalleRen.HtmlFilter(fileName, false, false);
                    break;
                case FileFormatEnum.PDFEmbedFonts:
                    // PDFEmbedFonts sets the first flag. PDFProtected sets both flags, and PDF and
                    // PDFPrintUtil pass false for both, so those two build identical filters.
                    filter = new C1.TalleRen.PdfFilter(fileName, true, false);
                    break;
                case FileFormatEnum.PDF:
                    filter = new C1.TalleRen.PdfFilter(fileName, false, false);
                    break;
                case FileFormatEnum.PDFProtected:
                    filter = new C1.TalleRen.PdfFilter(fileName, true, true);
                    break;
                case FileFormatEnum.PDFPrintUtil:
                    filter = new C1.TalleRen.PdfFilter(fileName, false, false);
                    break;
                case FileFormatEnum.RTF:
                    filter = new C1.TalleRen.RtfFilter(fileName);
                    break;
                case FileFormatEnum.RTFLabels:
                    filter = new C1.TalleRen.RtfLabelFilter(fileName);
                    break;
                case FileFormatEnum.Text:
                    filter = new C1.TalleRen.TextFilter(fileName);
                    break;
                case FileFormatEnum.TextSinglePage:
                    // Same filter type as Text. Only the Paged = false assignment distinguishes
                    // the single-page variant.
                    filter = new C1.TalleRen.TextFilter(fileName);
                    ((C1.TalleRen.TextFilter)filter).Paged = false;
                    break;
                case FileFormatEnum.Metafile:
                    filter = new C1.TalleRen.MetafileFilter(fileName);
                    break;
                case FileFormatEnum.Excel:
                    filter = new C1.TalleRen.XlsFilter(fileName);
                    break;
                case FileFormatEnum.OpenXml:
                    // Excel and OpenXml share XlsFilter. Only the OpenXml flag differs between
                    // them.
                    filter = new C1.TalleRen.XlsFilter(fileName);
                    ((C1.TalleRen.XlsFilter)filter).OpenXml = true;
                    break;
                case FileFormatEnum.TIFF:
                    filter = new C1.TalleRen.TiffFilter(fileName);
                    break;
            }
            return filter;
        }

        /// <summary>
        /// Gets the file format the exporter was created for.
        /// </summary>
        public FileFormatEnum BaseFileFormat
        {
            get { return _baseFileFormat; }
        }

        /// <summary>
        /// Gets the actual file format used for export.
        /// </summary>
        public virtual FileFormatEnum FileFormat
        {
            // Subclasses override this to derive the variant from their option flags. The base
            // class reports its construction format unchanged.
            get { return BaseFileFormat; }
        }

        /// <summary>
        /// Gets the registered provider serving the base file format.
        /// </summary>
        public override ExportProvider ExportProvider
        {
            get
            {
                // Matches on BaseFileFormat, so an exporter switched to a variant such as
                // HTMLPaged still finds the provider registered for HTML. The first match in
                // registration order wins.
                foreach (ExportProvider provider in ExportProviders.RegisteredProviders)
                {
                    TalleRenExportProvider reportProvider = provider as TalleRenExportProvider;
                    if (reportProvider != null && reportProvider.FileFormat == BaseFileFormat)
                        return reportProvider;
                }
                // Null when no report provider is registered for the base format. Callers such as
                // the options form must handle that null.
                return null;
            }
        }

        /// <summary>
        /// Clears the exporter state.
        /// </summary>
        protected override void Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Indicates that EMF+ metafiles are not converted to EMF only.
        /// </summary>
        protected override bool ConvertEmfPlusToEmfOnly()
        {
            return false;
        }

        /// <summary>
        /// INTERNAL: sets properties from options form by its subclass.
        /// </summary>
        /// <param name="f">Options form, containing user options.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void CopyPropertiesFromOptionsForm(ExportOptionsFormBase f)
        {
            base.CopyPropertiesFromOptionsForm(f);
        }

        /// <summary>
        /// INTERNAL: sets properties to options form by its subclass.
        /// </summary>
        /// <param name="f">Options form.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void CopyPropertiesToOptionsForm(ExportOptionsFormBase f)
        {
            base.CopyPropertiesToOptionsForm(f);
        }

        /// <summary>
        /// INTERNAL: renders the report through the export filter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void InternalExport()
        {
            C1.TalleRen.ExportFilter filter = MakeFilter(OutputFileName);
            // Throws InvalidCastException if Document is anything other than a report.
            C1.TalleRen.TalleRen report = (C1.TalleRen.TalleRen)Document;
            report.RenderReport(filter, true);
            // Inserted at index 0 so the main output file is always listed first.
            OutputFiles.Insert(0, OutputFileName);
        }

        /// <summary>
        /// INTERNAL: not used by this exporter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void ProcessPage(Metafile pageImage, C1MetafileInfo metafileInfo, int pageNo, bool firstPage)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Resets the exporter.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
        }
    }
}
