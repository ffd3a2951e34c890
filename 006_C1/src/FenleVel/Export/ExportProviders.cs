/*
 * Keeps one process-wide list of export providers, filled once by the static constructor, and a
 * table that ties five GDI+ image formats to a file extension and to the provider that handles
 * each. The static fields create one instance of each provider. The static constructor registers
 * them, in a fixed order, into the single list instance. The public static properties hand out
 * those instances. Callers find a provider by position, by default extension or by format key. The
 * image providers and ImageExporter read the image table for extensions and form titles and to
 * check a format. Because the constructor is private, RegisteredProviders is the only list that
 * exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace C1.FenleVel.Export
{
    /// <summary>
    /// Holds a collection of <see cref="ExportProvider"/> for the registered export formats.
    /// </summary>
    public class ExportProviders : IEnumerable
    {
        #region ** static

        /// <summary>
        /// Keyed by ImageFormat and filled at the end of the static constructor with Bmp, Gif,
        /// Jpeg, Png and Tiff only, so indexing it with any other format throws
        /// KeyNotFoundException; ImageExporter uses ContainsKey on it to check a format.
        /// </summary>
        private static Dictionary<ImageFormat, ImageFormatDesc> s_SupportedImageFormats = new Dictionary<ImageFormat, ImageFormatDesc>();

        /// <summary>
        /// Pairs the extension used for an image format, stored without a dot (e.g. "jpg" for
        /// Jpeg), with the provider instance that exports that format.
        /// </summary>
        internal class ImageFormatDesc
        {
            public string Extension;
            public ExportProvider Provider;

            public ImageFormatDesc(string extension, ExportProvider provider)
            {
                Extension = extension;
                Provider = provider;
            }
        }

        internal static Dictionary<ImageFormat, ImageFormatDesc> SupportedImageFormats
        {
            get { return s_SupportedImageFormats; }
        }

        /// <summary>
        /// Declared before the provider fields and created by its own initializer. Static field
        /// initializers all run, in text order, before the static constructor body, so Register
        /// finds this list ready and every provider already constructed.
        /// </summary>
        static private ExportProviders s_RegisteredProviders = new ExportProviders();

        static private C1dExportProvider s_C1dExportProvider = new C1dExportProvider();
        static private C1dxExportProvider s_C1dxExportProvider = new C1dxExportProvider();
        static private XlsExportProvider s_XlsExportProvider = new XlsExportProvider();
        static private DocxExportProvider s_DocxExportProvider = new DocxExportProvider();
        static private XlsxExportProvider s_XlsxExportProvider = new XlsxExportProvider();
        static private RtfExportProvider s_RtfExportProvider = new RtfExportProvider();
        static private PdfExportProvider s_PdfExportProvider = new PdfExportProvider();
        static private EmfExportProvider s_EmfExportProvider = new EmfExportProvider();
        static private TiffExportProvider s_TiffExportProvider = new TiffExportProvider();
        static private PngExportProvider s_PngExportProvider = new PngExportProvider();
        static private JpegExportProvider s_JpegExportProvider = new JpegExportProvider();
        static private GifExportProvider s_GifExportProvider = new GifExportProvider();
        static private BmpExportProvider s_BmpExportProvider = new BmpExportProvider();
        static private HtmlExportProvider s_HtmlExportProvider = new HtmlExportProvider();
        static private XpsExportProvider s_XpsExportProvider = new XpsExportProvider();

        static private ReportHTMLDrillDownExportProvider s_ReportHTMLDrillDownExportProvider = new ReportHTMLDrillDownExportProvider();
        static private ReportHTMLPagedExportProvider s_ReportHTMLPagedExportProvider = new ReportHTMLPagedExportProvider();
        static private ReportRTFLabelsExportProvider s_ReportRTFLabelsExportProvider = new ReportRTFLabelsExportProvider();
        static private ReportTextSinglePageExportProvider s_ReportTextSinglePageExportProvider = new ReportTextSinglePageExportProvider();
        static private ReportPDFEmbedFontsExportProvider s_ReportPDFEmbedFontsExportProvider = new ReportPDFEmbedFontsExportProvider();
        static private ReportPDFExportProvider s_ReportPDFExportProvider = new ReportPDFExportProvider();
        static private ReportPDFProtectedExportProvider s_ReportPDFProtectedExportProvider = new ReportPDFProtectedExportProvider();
        static private ReportPDFPrintUtilExportProvider s_ReportPDFPrintUtilExportProvider = new ReportPDFPrintUtilExportProvider();
        static private ReportHTMLExportProvider s_ReportHTMLExportProvider = new ReportHTMLExportProvider();
        static private ReportRTFExportProvider s_ReportRTFExportProvider = new ReportRTFExportProvider();
        static private ReportTextExportProvider s_ReportTextExportProvider = new ReportTextExportProvider();
        static private ReportMetafileExportProvider s_ReportMetafileExportProvider = new ReportMetafileExportProvider();
        static private ReportExcelExportProvider s_ReportExcelExportProvider = new ReportExcelExportProvider();
        static private ReportOpenXmlExportProvider s_ReportOpenXmlExportProvider = new ReportOpenXmlExportProvider();
        static private ReportTIFFExportProvider s_ReportTIFFExportProvider = new ReportTIFFExportProvider();

        /// <summary>
        /// Registration order is also enumeration order, and it settles ties. The extension indexer
        /// and FindExportProviderByFormatKey return the earliest match, so if two providers shared
        /// a key or extension, the one registered first would win. Register skips a provider
        /// already in the list, so a repeated call adds nothing.
        /// </summary>
        static ExportProviders()
        {
            Register(s_C1dExportProvider);
            Register(s_PdfExportProvider);
            Register(s_RtfExportProvider);
            Register(s_DocxExportProvider);
            Register(s_XlsExportProvider);
            Register(s_XlsxExportProvider);
            Register(s_EmfExportProvider);
            Register(s_TiffExportProvider);
            Register(s_PngExportProvider);
            Register(s_JpegExportProvider);
            Register(s_GifExportProvider);
            Register(s_BmpExportProvider);
            Register(s_HtmlExportProvider);
            Register(s_XpsExportProvider);
            Register(s_C1dxExportProvider);


            Register(s_ReportHTMLDrillDownExportProvider);
            Register(s_ReportHTMLPagedExportProvider);
            Register(s_ReportHTMLExportProvider);
            Register(s_ReportPDFEmbedFontsExportProvider);
            Register(s_ReportPDFExportProvider);
            Register(s_ReportPDFProtectedExportProvider);
            Register(s_ReportPDFPrintUtilExportProvider);
            Register(s_ReportRTFExportProvider);
            Register(s_ReportRTFLabelsExportProvider);
            Register(s_ReportTextExportProvider);
            Register(s_ReportTextSinglePageExportProvider);
            Register(s_ReportMetafileExportProvider);
            Register(s_ReportExcelExportProvider);
            Register(s_ReportOpenXmlExportProvider);
            Register(s_ReportTIFFExportProvider);

            // Runs after the providers exist, because each entry stores a provider instance read
            // through the static properties; these extensions become the DefaultExtension of the
            // image providers.
            s_SupportedImageFormats.Add(ImageFormat.Bmp, new ImageFormatDesc("bmp", BmpExportProvider));
            s_SupportedImageFormats.Add(ImageFormat.Gif, new ImageFormatDesc("gif", GifExportProvider));
            s_SupportedImageFormats.Add(ImageFormat.Jpeg, new ImageFormatDesc("jpg", JpegExportProvider));
            s_SupportedImageFormats.Add(ImageFormat.Png, new ImageFormatDesc("png", PngExportProvider));
            s_SupportedImageFormats.Add(ImageFormat.Tiff, new ImageFormatDesc("tiff", TiffExportProvider));
        }

        public static ExportProviders RegisteredProviders
        {
            get { return s_RegisteredProviders; }
        }
        #endregion

        #region ** fields

        /// <summary>
        /// Untyped storage. Every entry is an ExportProvider, since Register is the only code that
        /// adds to it, and the int indexer casts on the way out.
        /// </summary>
        private ArrayList _innerList = new ArrayList();

        #endregion

        #region ** ctor

        /// <summary>
        /// Private, so no list other than RegisteredProviders can be made; that one is created by
        /// its static field initializer.
        /// </summary>
        private ExportProviders()
        {
        }

        #endregion

        #region ** public methods

        /// <summary>
        /// Uses ArrayList.IndexOf, so the match is by Equals; returns -1 when the provider is not
        /// in the list.
        /// </summary>
        public int IndexOf(ExportProvider exportProvider)
        {
            return _innerList.IndexOf(exportProvider);
        }

        /// <summary>
        /// Static, and always adds to the single shared list whatever instance it is reached
        /// through; a provider already present is ignored, so it appears at most once and keeps its
        /// first position.
        /// </summary>
        public static void Register(ExportProvider exportProvider)
        {
            if (s_RegisteredProviders.IndexOf(exportProvider) == -1)
            {
                s_RegisteredProviders._innerList.Add(exportProvider);
            }
        }

        /// <summary>
        /// Linear search in registration order through the IEnumerable implementation below. String
        /// == is ordinal and case-sensitive, so "PDF" would not match "pdf". Returns the first
        /// match, or null when none matches.
        /// </summary>
        public ExportProvider FindExportProviderByFormatKey(string formatKey)
        {
            foreach(ExportProvider provider in this)
            {
                if (provider.FormatKey == formatKey)
                    return provider;
            }
            return null;
        }
        #endregion

        #region ** public properties

        /// <summary>
        /// Zero-based position in registration order; an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException from the ArrayList.
        /// </summary>
        public ExportProvider this[int index]
        {
            get { return (ExportProvider)_innerList[index]; }
        }

        /// <summary>
        /// Matches the default extension regardless of case by lowering both sides: "PNG" and "png"
        /// both find the provider whose DefaultExtension is "png", but ".png" does not. The
        /// argument must not be null, since ToLower is called on it. Returns the first match in
        /// registration order, or null.
        /// </summary>
        public ExportProvider this[string extension]
        {
            get
            {
                extension = extension.ToLower();
                foreach (ExportProvider exportProvider in _innerList)
                {
                    if (exportProvider.DefaultExtension.ToLower() == extension)
                        return exportProvider;
                }
                return null;
            }
        }

        public int Count
        {
            get { return _innerList.Count; }
        }

        /// <summary>
        /// Each static property returns the single instance created by its static field, the same
        /// object held in RegisteredProviders, so reference comparisons against these properties
        /// match the list entries.
        /// </summary>
        public static XlsExportProvider XlsExportProvider
        {
            get { return s_XlsExportProvider; }
        }

        public static XlsxExportProvider XlsxExportProvider
        {
            get { return s_XlsxExportProvider; }
        }

        public static DocxExportProvider DocxExportProvider
        {
            get { return s_DocxExportProvider; }
        }

        public static RtfExportProvider RtfExportProvider
        {
            get { return s_RtfExportProvider; }
        }

        public static PdfExportProvider PdfExportProvider
        {
            get { return s_PdfExportProvider; }
        }

        public static EmfExportProvider EmfExportProvider
        {
            get { return s_EmfExportProvider; }
        }

        public static TiffExportProvider TiffExportProvider
        {
            get { return s_TiffExportProvider; }
        }

        public static PngExportProvider PngExportProvider
        {
            get { return s_PngExportProvider; }
        }

        public static JpegExportProvider JpegExportProvider
        {
            get { return s_JpegExportProvider; }
        }

        public static GifExportProvider GifExportProvider
        {
            get { return s_GifExportProvider; }
        }

        public static BmpExportProvider BmpExportProvider
        {
            get { return s_BmpExportProvider; }
        }

        public static HtmlExportProvider HtmlExportProvider
        {
            get { return s_HtmlExportProvider; }
        }

        public static C1dExportProvider C1dExportProvider
        {
            get { return s_C1dExportProvider; }
        }

		  public static C1dxExportProvider C1dxExportProvider
		  {
			  get { return s_C1dxExportProvider; }
		  }

        public static XpsExportProvider XpsExportProvider
        {
            get { return s_XpsExportProvider; }
        }


        [Obsolete("Use ReportHTMLExportProvider instead.")]
        public static ReportHTMLDrillDownExportProvider ReportHTMLDrillDownExportProvider
        {
            get { return s_ReportHTMLDrillDownExportProvider; }
        }

        [Obsolete("Use ReportHTMLExportProvider instead.")]
        public static ReportHTMLPagedExportProvider ReportHTMLPagedExportProvider
        {
            get { return s_ReportHTMLPagedExportProvider; }
        }

        public static ReportHTMLExportProvider ReportHTMLExportProvider
        {
            get { return s_ReportHTMLExportProvider; }
        }

        public static ReportRTFExportProvider ReportRTFExportProvider
        {
            get { return s_ReportRTFExportProvider; }
        }

        [Obsolete("Use ReportRTFExportProvider instead.")]
        public static ReportRTFLabelsExportProvider ReportRTFLabelsExportProvider
        {
            get { return s_ReportRTFLabelsExportProvider; }
        }

        public static ReportTextExportProvider ReportTextExportProvider
        {
            get { return s_ReportTextExportProvider; }
        }

        [Obsolete("Use ReportTextExportProvider instead.")]
        public static ReportTextSinglePageExportProvider ReportTextSinglePageExportProvider
        {
            get { return s_ReportTextSinglePageExportProvider; }
        }

        public static ReportMetafileExportProvider ReportMetafileExportProvider
        {
            get { return s_ReportMetafileExportProvider; }
        }

        public static ReportExcelExportProvider ReportExcelExportProvider
        {
            get { return s_ReportExcelExportProvider; }
        }

        public static ReportOpenXmlExportProvider ReportOpenXmlExportProvider
        {
            get { return s_ReportOpenXmlExportProvider; }
        }
        #endregion

        #region ** IEnumerable
        /// <summary>
        /// Enumerates the inner list directly in registration order; calling Register with a new
        /// provider during enumeration makes the ArrayList enumerator throw
        /// InvalidOperationException.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }
        #endregion
    }
}
