using System;
using System.ComponentModel;
using C1.TalleRen;

namespace C1.FenleVel.Export
{
    /// <summary>
    /// Specialized 'paged HTML' exporter.
    /// Produces a set of HTML pages: one page per report page.
    /// Deprecated. Use <see cref="ReportHTMLExportProvider"/> instead.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use ReportHTMLExportProvider instead.")]
    public class ReportHTMLPagedExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportHTMLPagedExportProvider"/> class.
        /// </summary>
        public ReportHTMLPagedExportProvider() :
            base(FileFormatEnum.HTMLPaged, "htm", TalleRenStrings.Exporters.HTMLPagedFormatName, -1)
        {
            // Records HtmlExportProvider as the provider this one replaces.
            // ReportHTMLExportProvider names the same type, so both HTML providers map to one
            // replacement.
            m_replacesProvider = typeof(HtmlExportProvider);
        }
    }

    /// <summary>
    /// Specialized 'html' exporter.
    /// Produces a single HTML file containing all requested pages.
    /// Can be replaced with HtmlExportProvider.
    /// </summary>
    public class ReportHTMLExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportHTMLExportProvider"/> class.
        /// </summary>
        public ReportHTMLExportProvider() :
            base(FileFormatEnum.HTML, "htm", TalleRenStrings.Exporters.HTMLFormatName, 40)
        {
            // Replaces the same HtmlExportProvider as the paged provider. The exporter created
            // below can switch between HTML, HTMLPaged and HTMLDrillDown, so this single provider
            // covers all three variants.
            m_replacesProvider = typeof(HtmlExportProvider);
        }

        /// <summary>
        /// Samples the newly created ReportHtmlExporter object.
        /// </summary>
        /// <returns></returns>
        public override Exporter NewExporter()
        {
            // The exporter always starts as plain HTML, with Paged and DrillDown both false. The
            // options form can later switch it to the paged or drill-down variant.
            return new TalleRenHtmlExporter();
        }

        /// <summary>
        /// Samples the the desired Type for the options form.
        /// </summary>
        public override Type DefaultOptionsFormClass
        {
            get
            {
                // TalleRenHtmlExporter casts its options form to ReportHtmlOptionsForm in both
                // copy methods. A form of any other type makes those casts throw
                // InvalidCastException.
                return typeof(ReportHtmlOptionsForm);
            }
        }
    }

    /// <summary>
    /// Specialized 'embed fonts pdf' exporter.  Produces a PDF file with embedded fonts.
    /// (may be too large)
    /// Deprecated. Use <see cref="PdfExportProvider"/> instead.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use PdfExportProvider instead.")]
    public class ReportPDFEmbedFontsExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportPDFEmbedFontsExportProvider"/> class.
        /// </summary>
        public ReportPDFEmbedFontsExportProvider() :
            base(FileFormatEnum.PDFEmbedFonts, "pdf", TalleRenStrings.Exporters.PDFEmbedFontsFormatName, -1)
        {
        }
    }

    /// <summary>
    /// Specialized 'pdf' exporter.  Produces a PDF file without embedded fonts,
    /// so the displaying software may replace nonembedded fonts to achieve better
    /// readability and printability.
    /// Deprecated. Use <see cref="PdfExportProvider"/> instead.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use PdfExportProvider instead.")]
    public class ReportPDFExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportPDFExportProvider"/> class.
        /// </summary>
        public ReportPDFExportProvider() :
            base(FileFormatEnum.PDF, "pdf", TalleRenStrings.Exporters.PDFFormatName, -1)
        {
        }
    }

    /// <summary>
    /// Specialized 'pdf protected' exporter.  Produces a protected PDF file.
    /// Deprecated. Use <see cref="PdfExportProvider"/> instead.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use PdfExportProvider instead.")]
    public class ReportPDFProtectedExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportPDFProtectedExportProvider"/> class.
        /// </summary>
        public ReportPDFProtectedExportProvider() :
            base(FileFormatEnum.PDFProtected, "pdf", TalleRenStrings.Exporters.PDFProtectedFormatName, -1)
        {
        }
    }

    /// <summary>
    /// Specialized 'pdf print utility' exporter.  Produces a PDF file without embedded fonts.
    /// Deprecated. Use <see cref="PdfExportProvider"/> instead.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use PdfExportProvider instead.")]
    public class ReportPDFPrintUtilExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportPDFPrintUtilExportProvider"/> class.
        /// </summary>
        public ReportPDFPrintUtilExportProvider() :
            base(FileFormatEnum.PDFPrintUtil, "pdf", TalleRenStrings.Exporters.PDFPrintUtilFormatName, -1)
        {
        }
    }

    /// <summary>
    /// Specialized 'rtf' exporter.  Produces an RTF file where the fields
    /// are presented as text frames.
    /// Can be replaced with RtfExportProvider.
    /// </summary>
    public class ReportRTFExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportRTFExportProvider"/> class.
        /// </summary>
        public ReportRTFExportProvider() :
            base(FileFormatEnum.RTF, "rtf", TalleRenStrings.Exporters.RTFFormatName, 30)
        {
            // Records RtfExportProvider as the provider this one replaces. The deprecated labels
            // provider names the same type.
            m_replacesProvider = typeof(RtfExportProvider);
        }        
        
        /// <summary>
        /// Samples the newly created ReportRtfExporter object.
        /// </summary>
        /// <returns></returns>
        public override Exporter NewExporter()
        {
            // The exporter starts as plain RTF. Setting AbsolutePositioning switches its
            // FileFormat to RTFLabels.
            return new TalleRenRtfExporter();
        }

        /// <summary>
        /// Samples the the desired Type for the options form.
        /// </summary>
        public override Type DefaultOptionsFormClass
        {
            get
            {
                // TalleRenRtfExporter casts its options form to ReportRtfOptionsForm. A form of
                // any other type throws InvalidCastException when options are copied.
                return typeof(ReportRtfOptionsForm);
            }
        }
    }


    /// <summary>
    /// Specialized 'rtfpositioned' exporter.  Produces an RTF file where the fields
    /// are presented by the text boxes with absolute positioning on the page.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use ReportRTFExportProvider instead.")]
    public class ReportRTFLabelsExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportRTFLabelsExportProvider"/> class.
        /// </summary>
        public ReportRTFLabelsExportProvider() :
            base(FileFormatEnum.RTFLabels, "rtf", TalleRenStrings.Exporters.RTFLabelsFormatName, -1)
        {
            // The deprecated labels provider still names RtfExportProvider as its replacement, the
            // same type the current RTF provider uses.
            m_replacesProvider = typeof(RtfExportProvider);
        }
    }

    /// <summary>
    /// Specialized 'text' exporter.  Produces a TXT file.
    /// </summary>
    public class ReportTextExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTextExportProvider"/> class.
        /// </summary>
        public ReportTextExportProvider() :
            base(FileFormatEnum.Text, "txt", TalleRenStrings.Exporters.TextFormatName, 206)
        {
        }

        /// <summary>
        /// Samples the newly created ReportTextExporter object.
        /// </summary>
        /// <returns></returns>
        public override Exporter NewExporter()
        {
            // The exporter starts as paged Text. Setting SinglePage switches its FileFormat to
            // TextSinglePage.
            return new TalleRenTextExporter();
        }

        /// <summary>
        /// Samples the the desired Type for the options form.
        /// </summary>
        public override Type DefaultOptionsFormClass
        {
            get
            {
                // TalleRenTextExporter casts its options form to ReportTextOptionsForm. A form of
                // any other type throws InvalidCastException when options are copied.
                return typeof(ReportTextOptionsForm);
            }
        }
    }

    /// <summary>
    /// Specialized 'singlepagetext' exporter.  Produces a TXT file
    /// that contains only one 'page' of the report.
    /// Deprecated. Use <see cref="ReportTextExportProvider"/> instead.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use ReportTextExportProvider instead.")]
    public class ReportTextSinglePageExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTextSinglePageExportProvider"/> class.
        /// </summary>
        public ReportTextSinglePageExportProvider() :
            base(FileFormatEnum.TextSinglePage, "txt", TalleRenStrings.Exporters.TextSinglePageFormatName, -1)
        {
        }
    }

    /// <summary>
    /// Specialized 'metafile' exporter.  Produces an EMZ file (Metafile ZIPped).
    /// </summary>
    public class ReportMetafileExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportMetafileExportProvider"/> class.
        /// </summary>
        public ReportMetafileExportProvider() :
            base(FileFormatEnum.Metafile, "emz", TalleRenStrings.Exporters.MetafileFormatName, 101)
        {
        }
    }

    /// <summary>
    /// Specialized 'Excel' exporter.  Produces an XLS file (Excel 97 and above).
    /// </summary>
    public class ReportExcelExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportExcelExportProvider"/> class.
        /// </summary>
        public ReportExcelExportProvider() :
            base(FileFormatEnum.Excel, "xls", TalleRenStrings.Exporters.ExcelFormatName, 21)
        {
            // Records XlsExportProvider as the provider this one replaces.
            m_replacesProvider = typeof(XlsExportProvider);
        }
    }

    /// <summary>
    /// Specialized 'OpenXml' exporter.  Produces an XLSX file (Excel 2007 and above).
    /// </summary>
    public class ReportOpenXmlExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportOpenXmlExportProvider"/> class.
        /// </summary>
        public ReportOpenXmlExportProvider() :
            base(FileFormatEnum.OpenXml, "xlsx", TalleRenStrings.Exporters.OpenXmlFormatName, 20)
        {
            // Records XlsxExportProvider as the replacement. MakeFilter builds an XlsFilter for
            // this format as well, with its OpenXml flag set.
            m_replacesProvider = typeof(XlsxExportProvider);
        }
    }

    /// <summary>
    /// Specialized 'tiff' exporter. Produces an TIFF file.
    /// </summary>
    public class ReportTIFFExportProvider : TalleRenExportProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTIFFExportProvider"/> class.
        /// </summary>
        public ReportTIFFExportProvider()
            : base(FileFormatEnum.TIFF, "tiff", TalleRenStrings.Exporters.TIFFFormatName, -1)
        {
        }
    }
}
