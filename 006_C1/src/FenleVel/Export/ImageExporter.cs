/*
 * Renders each page metafile into a bitmap and saves it in a GDI+ image format, either as one file
 * per page or as a single image written to the output stream. The format must be in the
 * ExportProviders image table. It also decides which provider the exporter reports and which
 * format name appears in its options form title. Resolution sets the pixel size: zero keeps the
 * metafile's own size and DPI, and any other value rescales to that DPI.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace C1.FenleVel.Export
{
    public class ImageExporter : PagesExporter
    {
        private ImageFormat _imageFormat = ImageFormat.Tiff;
        /// <summary>
        /// Target DPI; 0 means use the metafile's own pixel size and horizontal and vertical
        /// resolution.
        /// </summary>
        private float _resolution = 0;

        protected override void CopyPropertiesToOptionsForm(ExportOptionsFormBase f)
        {
            base.CopyPropertiesToOptionsForm(f);

            // Looks up the provider for the current format in the image table and puts its display
            // name into the form title.
            f.Text = String.Format(Strings.ImageExporter.FormText, ExportProviders.SupportedImageFormats[_imageFormat].Provider.FormatName);
        }

        /// <summary>
        /// Called once per exported page. firstPage is what allows stream output, since the stream
        /// takes a single image and any later page throws.
        /// </summary>
        protected override void ProcessPage(Metafile pageImage, C1MetafileInfo metafileInfo, int pageNo, bool firstPage)
        {
            string pageFileName = null;
            if (OutputStream != null)
            {
                if (!firstPage)
                    throw new Exception(Strings.ImageExporter.Errors.OnlyOnePageCanBeExportedInStream);
            }
            else
            {
                // In file mode each page gets its own file, and the name is recorded in
                // OutputFiles in the order pages arrive.
                pageFileName = GetPageFileName(pageNo);
                OutputFiles.Add(pageFileName);
            }

            // draw the Metafile once, too bad GDI+ always replays at least twice   
            Size size = new Size(pageImage.Width, pageImage.Height);
            int width, height;
            if (_resolution == 0)
            {
                width = size.Width;
                height = size.Height;
            }
            else
            {
                // Rescales the metafile's pixel size from its own DPI to the target DPI: 816 by
                // 1056 pixels at 96 DPI with Resolution 300 give 816*300/96 = 2550 by 3300.
                width = Utils.Round(size.Width * _resolution / pageImage.HorizontalResolution);
                height = Utils.Round(size.Height * _resolution / pageImage.VerticalResolution);
            }
            using (var targetImage = new Bitmap(width, height))
            {
                if (_resolution == 0)
                {
                    // Stamps the DPI into the bitmap, so the saved file carries the resolution the
                    // pixel size was computed for.
                    targetImage.SetResolution(pageImage.HorizontalResolution, pageImage.VerticalResolution);
                }
                else
                {
                    targetImage.SetResolution(_resolution, _resolution);
                }

                using (var refGraphics = Graphics.FromImage(targetImage))
                {
                    refGraphics.PageUnit = GraphicsUnit.Pixel;
                    // A new Bitmap starts fully transparent; filling it white first gives the page
                    // an opaque background wherever the metafile draws nothing.
                    refGraphics.FillRectangle(Brushes.White, 0, 0, width, height);
                    // need to provide destination size rather than use scale.
                    refGraphics.DrawImage(pageImage, 0, 0, width, height);
                }

                // and save it
                if (OutputStream == null)
                {
                    targetImage.Save(pageFileName, _imageFormat);
                }
                else
                {
                    targetImage.Save(OutputStream, _imageFormat);
                }
            }
        }

        public ImageExporter()
        {
            _imageFormat = ImageFormat.Tiff;
        }

        public override ExportProvider ExportProvider
        {
            get
            {
                // Compares against the static ImageFormat values; a format that matches none of
                // the five throws.
                if (_imageFormat == ImageFormat.Bmp) return ExportProviders.BmpExportProvider;
                if (_imageFormat == ImageFormat.Gif) return ExportProviders.GifExportProvider;
                if (_imageFormat == ImageFormat.Jpeg) return ExportProviders.JpegExportProvider;
                if (_imageFormat == ImageFormat.Png) return ExportProviders.PngExportProvider;
                if (_imageFormat == ImageFormat.Tiff) return ExportProviders.TiffExportProvider;
                throw new Exception(Strings.ImageExporter.Errors.UnknownImageFormat);
            }
        }
        public ImageFormat ImageFormat
        {
            get { return _imageFormat; }
            set
            {
                // Accepts only formats present in the image table; anything else throws before the
                // field changes, so the exporter keeps its previous format.
                if (ExportProviders.SupportedImageFormats.ContainsKey(value))
                {
                    _imageFormat = value; return;
                }
                else
                {
                    throw new Exception(Strings.Export.ErrorUnsupportedImageFormat);
                }
            }
        }
        public float Resolution
        {
            get { return _resolution; }
            set { _resolution = value; }
        }
    }

}
