/*
 * Supplies the image export providers: an abstract base that builds an ImageExporter for the
 * format its subclass names, and five subclasses, each fixing one format, an ordinal and a display
 * name. The base reads the file extension from the image table in ExportProviders, so each format
 * returned by GetImageFormat must have an entry there.
 */
using System;
using System.Drawing.Imaging;

namespace C1.FenleVel.Export
{
    public abstract class ImageExportProvider : PagesExportProvider
    {
        internal ImageExportProvider()
        {
        }

        /// <summary>
        /// Throws KeyNotFoundException if GetImageFormat returns a format missing from the
        /// ExportProviders image table; reading it first runs that class's static constructor,
        /// which fills the table.
        /// </summary>
        internal ExportProviders.ImageFormatDesc ImageFormatDesc
        {
            get
            {
                return ExportProviders.SupportedImageFormats[GetImageFormat()];
            }
        }

        protected abstract ImageFormat GetImageFormat();

        /// <summary>
        /// The ImageFormat setter checks the format against the same table, and the exporter starts
        /// with this provider's format instead of its TIFF default.
        /// </summary>
        public override Exporter NewExporter()
        {
            return new ImageExporter() {ImageFormat = GetImageFormat()};
        }

        public override bool CanShowOptions { get { return true; } }

        public override Type DefaultOptionsFormClass { get { return typeof(ImagesOptionsForm); } }

        public ImageFormat ImageFormat { get { return GetImageFormat(); } }

        /// <summary>
        /// Taken from the table, not from the format: the JPEG provider yields "jpg" and the TIFF
        /// provider "tiff".
        /// </summary>
        public override string DefaultExtension
        {
            get { return ImageFormatDesc.Extension; }
        }
    }

    public class BmpExportProvider : ImageExportProvider
    {
        /// <summary>
        /// Internal, so code outside this assembly cannot create image providers and uses the
        /// shared instances from ExportProviders instead.
        /// </summary>
        internal BmpExportProvider()
        {
        }

        protected override ImageFormat GetImageFormat() { return ImageFormat.Bmp; }

        /// <summary>
        /// The five image providers use 101 to 105, one value each.
        /// </summary>
        public override int PreferredOrdinal { get { return 105; } }

        public override string FormatName
        {
            get { return C1.FenleVel.Strings.Export.BmpFormatName; }
        }
    }

    public class GifExportProvider : ImageExportProvider
    {
        internal GifExportProvider()
        {
        }

        protected override ImageFormat GetImageFormat() { return ImageFormat.Gif; }

        public override int PreferredOrdinal { get { return 104; } }

        public override string FormatName
        {
            get { return C1.FenleVel.Strings.Export.GifFormatName; }
        }
    }

    public class JpegExportProvider : ImageExportProvider
    {
        internal JpegExportProvider()
        {
        }

        protected override ImageFormat GetImageFormat() { return ImageFormat.Jpeg; }

        public override int PreferredOrdinal { get { return 103; } }

        public override string FormatName
        {
            get { return C1.FenleVel.Strings.Export.JpegFormatName; }
        }
    }

    public class PngExportProvider : ImageExportProvider
    {
        internal PngExportProvider()
        {
        }

        protected override ImageFormat GetImageFormat() { return ImageFormat.Png; }

        public override int PreferredOrdinal { get { return 102; } }

        public override string FormatName
        {
            get { return C1.FenleVel.Strings.Export.PngFormatName; }
        }
    }

    public class TiffExportProvider : ImageExportProvider
    {
        internal TiffExportProvider()
        {
        }

        protected override ImageFormat GetImageFormat() { return ImageFormat.Tiff; }

        public override int PreferredOrdinal { get { return 101; } }

        public override string FormatName
        {
            get { return C1.FenleVel.Strings.Export.TiffFormatName; }
        }
    }
}
