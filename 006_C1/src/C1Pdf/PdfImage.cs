using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using C1.C1Zip;

namespace C1.C1Pdf
{
    internal class PdfImage
    {
        internal int _objID;
        internal Image _image;
        internal string _chromaMask;

        internal PdfImage(Image image)
        {
            this._image = image;
        }

        /// <summary>
        /// The object is opened once here. Every path below writes its own dictionary and stream
        /// and closes it once, including when JPEG encoding fails and control falls through to the
        /// RGB path.
        /// </summary>
        internal virtual void Write(C1PdfDocumentBase doc)
        {
            // write object
            _objID = doc.BeginObj("Image");

            // handle 1bpp bitmaps
            byte[] data;
            Bitmap bmp = _image as Bitmap;
            // 1bpp bitmaps keep their packed bits, one bit per pixel, and skip JPEG and scaling
            // entirely.
            if (bmp != null && bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
            {
                data = CompressImageData(bmp, doc.Compression);
                doc.BeginDict();
                doc.AddDictEntry("Type", "/XObject");
                doc.AddDictEntry("Subtype", "/Image");
                doc.AddDictEntry("Filter", "/FlateDecode");
                doc.AddDictEntry("Length", data.Length);
                doc.AddDictEntry("Width", _image.Width);
                doc.AddDictEntry("Height", _image.Height);
                // In 1-bit DeviceGray a 0 bit is black; CheckInvert makes bit 0 the darker palette
                // entry to match.
                doc.AddDictEntry("ColorSpace", "/DeviceGray");
                doc.AddDictEntry("BitsPerComponent", 1);
                doc.EndDict();
                doc.WriteStream(_objID, data);
                doc.EndObj();
                return;
            }

            // do we have transparency or save all images
            bool transparency = PdfImage.ImageHasTransparency(doc, bmp);

            // handle normal bitmaps
            if (bmp != null && !transparency)
            {
                MemoryStream stm = new MemoryStream();
                // On failure the partly written stream is discarded and the image is stored as RGB
                // instead.
                if (PdfImage.SaveImageToJpg(this._image, stm, doc.ImageQuality))
                {
                    data = stm.ToArray();
                    doc.BeginDict();
                    doc.AddDictEntry("Type", "/XObject");
                    doc.AddDictEntry("Subtype", "/Image");
                    doc.AddDictEntry("Filter", "/DCTDecode");
                    doc.AddDictEntry("Length", data.Length);
                    doc.AddDictEntry("Width", this._image.Width);
                    doc.AddDictEntry("Height", this._image.Height);
                    doc.AddDictEntry("BitsPerComponent", 8);
                    doc.AddDictEntry("ColorSpace", "/DeviceRGB");
                    doc.EndDict();
                    doc.WriteStream(_objID, data);
                    doc.EndObj();
                    return;
                }
            }

            // save RGB image (transparent or not)
            bmp = PdfImage.TranslateScaleImage(this._image, doc.ImageQuality);
            // Must run before the dictionary is written: it both produces the data and sets
            // _chromaMask.
            data = this.CompressImageData(bmp, doc.Compression);
            doc.BeginDict();
            doc.AddDictEntry("Type", "/XObject");
            doc.AddDictEntry("Subtype", "/Image");
            doc.AddDictEntry("Filter", "/FlateDecode");
            doc.AddDictEntry("Length", data.Length);
            // Uses the scaled bitmap's size, which can be smaller than _image, so it matches the
            // pixel data.
            doc.AddDictEntry("Width", bmp.Width);
            doc.AddDictEntry("Height", bmp.Height);
            doc.AddDictEntry("BitsPerComponent", 8);
            doc.AddDictEntry("ColorSpace", "/DeviceRGB");
            doc.AddDictEntry("Mask", this._chromaMask);
            doc.EndDict();
            doc.WriteStream(_objID, data);
            doc.EndObj();
        }

        // should the image be saved as a bitmap (RGB data) rather than a JPEG?
        static bool ImageHasTransparency(C1PdfDocumentBase doc, Bitmap bmp)
        {
            // no Bitmap: do not save code as JPEG
            if (bmp == null)
            {
                return true;
            }

            // if doc.SaveAllImagesAsJpeg is set, always save images as JPEG
            if (doc.SaveAllImagesAsJpeg)
            {
                return false;
            }

            // do we have transparency possibilities?
            bool hasLevels = Image.IsAlphaPixelFormat(bmp.PixelFormat);
            // Alpha-capable TIFFs are reported as opaque and therefore go to JPEG.
            if (hasLevels && bmp.RawFormat.Equals(ImageFormat.Tiff))
            {
                hasLevels = false; // ignore the alpha for tiffs
            }
            if (!hasLevels && bmp != null && bmp.Palette != null)
            {
                Color[] entries = bmp.Palette.Entries;
                for (int i = 0; i < entries.Length; i++)
                {
                    if (entries[i].A < 255) // leave this unlimited - PDF converter can handle alpha in GIF
                    {
                        hasLevels = true;
                        break;
                    }
                }
            }
            return hasLevels;
        }

        // override hash code and equals so we can find equivalent
        // images while scanning the documents list of images
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();
            if (_image != null) hash += _image.GetHashCode(); 
            return hash;
        }
        /// <summary>
        /// Both the image instance and the mask must match, so one Image written with and without
        /// transparency gives two distinct objects.
        /// </summary>
        public override bool Equals(object value)
        {
            // images are equivalent if they share the same image object and chroma mask
            if (value is PdfImage)
            {
                PdfImage pi = (PdfImage)value;
                return (this._image == pi._image) && (_chromaMask == pi._chromaMask);
            }
            return false;
        }

        // saves images tagged with this color as transparent
        internal static Color _chromaKey = Color.FromArgb(254, 254, 254);

        // save an image as JPG, return false if format is not supported
        protected static bool SaveImageToJpg(Image img, Stream stream, ImageQualityEnum quality)
        {
            // get codec for image/jpeg mime type
            ImageCodecInfo jpgEncoder = null;
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                if (codec.MimeType == "image/jpeg")
                {
                    jpgEncoder = codec;
                    break;
                }
            }

            // if we can save as JPG, go for it
            if (jpgEncoder != null)
            {
                // Quality values not listed below keep 75.
                long q = 75;
                switch (quality)
                {
                    case ImageQualityEnum.Low:
                        q = 25;
                        break;
                    case ImageQualityEnum.Medium:
                        q = 50;
                        break;
                    case ImageQualityEnum.Default:
                        q = 75;
                        break;
                    case ImageQualityEnum.High:
                        q = 100;
                        break;
                }
                EncoderParameters encParams = new EncoderParameters();
                encParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, q);
                try
                {
                    img.Save(stream, jpgEncoder, encParams);
                    return true;
                }
                catch
                {
                }
            }

            // save failed, fall back to short format
            return false;
        }

        // translate and scale image, ensure it's a bitmap
        protected static Bitmap TranslateScaleImage(Image image, ImageQualityEnum quality)
        {
            Bitmap bmp;

            // translate and scale if necessary
            int maxpix = 4000000; // 4 megapixels by default
            // Default and any unlisted value use 4,000,000; case order does not matter here.
            switch (quality)
            {
                case ImageQualityEnum.Low:
                    maxpix = 490000;
                    break;
                case ImageQualityEnum.Medium:
                    maxpix = 1000000;
                    break;
                default :
                    maxpix = 4000000;
                    break;
                case ImageQualityEnum.High:
                    maxpix = 9000000;
                    break;
            }
            double f = 1.0;
            Size size = image.Size;
            if (size.Width > 0 && size.Height > 0 && maxpix > 0)
            {
                // Each side is multiplied by f, the square root of the area ratio. For example, a
                // 4000 x 2000 image at Default gives f = sqrt(4,000,000 / 8,000,000) ~ 0.707 and a
                // 2828 x 1414 result.
                f = Math.Sqrt((double)maxpix / ((double)size.Width * size.Height));
                if (f < 1)
                {
                    size.Width = (int)(size.Width * f);
                    size.Height = (int)(size.Height * f);
                }
            }

            // make it a bitmap
            bmp = image as Bitmap;
            // When no scaling is needed, the caller's own Bitmap instance is returned, not a copy.
            if (bmp == null || f < 1)
            {
                bmp = new Bitmap(image, size);
            }

            // done
            return bmp;
        }

        // convert bitmap into a byte array containing RGB image data
        protected byte[] CompressImageData(Bitmap bmp, CompressionEnum compress)
        {
            // create compressed image stream for image
            MemoryStream ms = new MemoryStream();
            C1ZStreamWriter compStream = new C1ZStreamWriter(ms, (CompressionLevelEnum)compress);
            BinaryWriter bw = new BinaryWriter(compStream);

            // save image as raw RGB data
            int w = bmp.Width;
            int h = bmp.Height;
            // Reset on every call, so a mask from an earlier write never carries over; monochrome
            // data always leaves it null.
            _chromaMask = null;

            // set up image buffer
            int bufpos = 0;
            // Pixel bytes are staged in 64 KB chunks so the compressor gets a few large writes.
            const int BUFSIZE = (1 << 16);
            byte[] buf = new byte[BUFSIZE];

            // set up pixel reader
            PdfImage.BitmapPixelReader reader = new PdfImage.BitmapPixelReader(bmp);

            // write 1bpp data "as is", expecting a black and white color pallette
            if (reader.IsMonochrome)
            {
                buf = reader.GetBuffer();
                int bytesPerRow = reader.BytesPerRow;
                for (int y = 0; y < h; y++)
                {
                    // write row
                    bw.Write(buf, reader.GetRowIndex(y), bytesPerRow);
                }
            }
            else
            {
                // write 8bpp or 24bpp data as 24 bpp
                bool hasTransparency = false;
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        // get next pixel, add some tolerance
                        Color clr = reader.GetPixel(x, y);
                        // Only fully transparent pixels are keyed; partial alpha is dropped and
                        // the colour kept.
                        if (clr.A == 0)
                        {
                            clr = PdfImage._chromaKey;
                            hasTransparency = true;
                        }
                        else
                        {
                            // Rounds to the nearest multiple of 5 (252 gives 250, 254 gives 255).
                            // 254 is never produced, so an opaque pixel can never match the
                            // 254,254,254 key. 255 stays 255, so there is no overflow.
                            int r = (clr.R + 2) / 5 * 5;
                            int g = (clr.G + 2) / 5 * 5;
                            int b = (clr.B + 2) / 5 * 5;
                            clr = Color.FromArgb(clr.A, r, g, b);
                        }

                        // save pixel
                        buf[bufpos++] = clr.R;
                        buf[bufpos++] = clr.G;
                        buf[bufpos++] = clr.B;

                        // flush buffer when nearly full
                        if (bufpos + 4 > buf.Length)
                        {
                            bw.Write(buf, 0, bufpos);
                            bufpos = 0;
                        }
                    }
                }

                // flush remaining buffer
                if (bufpos > 0)
                {
                    bw.Write(buf, 0, bufpos);
                }

                // if the image has transparent pixels, set the chroma mask
                if (hasTransparency)
                {
                    // request PDF viewer masks out pixels with this color
                    this._chromaMask = string.Format("[{0} {0} {1} {1} {2} {2}]", PdfImage._chromaKey.R, PdfImage._chromaKey.G, PdfImage._chromaKey.B);
                }
            }

            // done with compressed image data
            bw.Close();

            // return the byte array with the RGB image data
            return ms.ToArray();
        }

        // helper class to convert bitmaps into data that can be embedded
        // into a PDF document. Handles raw 8bpp and raw 32bpp images
        class BitmapPixelReader
        {
            Bitmap _bmp;                                // original bitmap
            byte[] _buff;                               // buffer containing image bits
            int _offset;                                // offset of image bits in buffer
            int _bpr;                                   // bytes per row of input bitmap data
            int _bytesPerRowOut;                        // bytes per row of output bitmap data
            int _bpp;                                   // bits per pixel
            int _height;                                // image height
            Color[] _colors;                            // color palette for 1 and 8bpp bitmaps

            // ** ctor
            public BitmapPixelReader(Bitmap bmp)
            {
                // Only 1bpp and 8bpp take the indexed path; every other format is converted to
                // 32bpp ARGB.
                var fmt = bmp.PixelFormat;
                if (fmt == PixelFormat.Format1bppIndexed || fmt == PixelFormat.Format8bppIndexed)
                {
                    GetBitmapInfoIndexed(bmp);
                }
                else
                {
                    GetBitmapInfo32bpp(bmp);
                }
            }
            //
            void GetBitmapInfoIndexed(Bitmap bmp)
            {
                MemoryStream ms = new MemoryStream();
                // Saving as BMP yields a known layout: a 14-byte file header, a 40-byte info
                // header, the palette, then rows bottom-up, each padded to 4 bytes.
                bmp.Save(ms, ImageFormat.Bmp);
                ms.Position = 0;
                BinaryReader reader = new BinaryReader(ms);

                byte[] bfType = reader.ReadBytes(2);
                int bfSize = reader.ReadInt32();
                reader.ReadInt32();
                int bfOffBits = reader.ReadInt32();

                int biSize = reader.ReadInt32();
                int biWidth = reader.ReadInt32();
                int biHeight = reader.ReadInt32();
                short biPlanes = reader.ReadInt16();
                short biBitCount = reader.ReadInt16();
                int biCompression = reader.ReadInt32();
                reader.ReadInt32();
                reader.ReadInt32();
                reader.ReadInt32();
                reader.ReadInt32();
                reader.ReadInt32();

                if (bfType[0] != (byte)'B' || bfType[1] != (byte)'M') return;
                if (biPlanes != 1 || biCompression != 0) return;
                if (bfSize != ms.Length) return;
                // A positive height equal to the bitmap's means rows are stored bottom-up, which
                // GetPixel and GetRowIndex rely on.
                if (biWidth != bmp.Width || biHeight != bmp.Height) return;

                // Integer division gives the palette size. A 2-entry palette has bfOffBits 62,
                // giving (62 - 52) / 4 = 2; 256 entries give 1078, which yields 256.
                int clrCount = (bfOffBits - 52) / 4;
                _colors = new Color[clrCount];
                // The BMP palette has no alpha, so it is taken from the bitmap's own palette.
                Color[] entries = bmp.Palette.Entries;
                for (int i = 0; i < clrCount; i++)
                {
                    byte blue = reader.ReadByte();
                    byte green = reader.ReadByte();
                    byte red = reader.ReadByte();
                    reader.ReadByte();
                    _colors[i] = Color.FromArgb(i < entries.Length ? entries[i].A : 255, red, green, blue);
                }

                _bmp = bmp;
                // The buffer belongs to this private stream, so CheckInvert can change it without
                // touching the bitmap.
                _buff = ms.GetBuffer();         // faster than ToArray and works with this class
                _offset = bfOffBits;
                _bpp = (int)biBitCount;         // 1, 4, or 8 bits per pixel
                _bpr = ((_bmp.Width * biBitCount + 32 - 1) / 32) * 4; // bytes per row rounded up to nearest 32 bit (4 byte) value
                _height = _bmp.Height;

                // bits per pixel determines rows and lookup method when accessing pixels
                switch (biBitCount)
                {
                    // support 1bpp bitonal images
                    case 1:
                        _bytesPerRowOut = _bmp.Width / 8;
                        if (_bmp.Width % 8 != 0) _bytesPerRowOut++;
                        CheckInvert();
                        break;

                    // support indexed 8bpp images
                    case 8:
                        _bytesPerRowOut = _bmp.Width;
                        break;
                }
            }
            //
            void GetBitmapInfo32bpp(Bitmap bmp)
            {
                // handle exotic pixel formats
                if (bmp.PixelFormat != PixelFormat.Format32bppArgb)
                {
                    // Pixels the drawing does not cover stay at alpha 0 and are later written as
                    // the chroma key.
                    Bitmap b = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(b))
                    {
                        g.FillRectangle(Brushes.Transparent, 0, 0, bmp.Width, bmp.Height);
                        g.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);
                    }
                    bmp = b;
                }

                // store non-indexed bitmap info
                _bmp = bmp;
                BitmapData bd = null;
                try
                {
                    Rectangle rc = new Rectangle(0, 0, bmp.Width, bmp.Height);
                    bd = bmp.LockBits(rc, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    _buff = new byte[4 * bmp.Width * bmp.Height];
                    // At 32bpp the stride equals Width * 4, so one copy holds every row without
                    // padding.
                    System.Runtime.InteropServices.Marshal.Copy(bd.Scan0, _buff, 0, _buff.Length);
                }
                finally
                {
                    if (bmp != null && bd != null)
                    {
                        bmp.UnlockBits(bd);
                    }
                }
                _bpp = 32;
                _bytesPerRowOut = _bpr = _bmp.Width * 4;
                _height = _bmp.Height;
            }

            // ** get image pixel
            public Color GetPixel(int x, int y)
            {
                int pos;
                switch (_bpp)
                {
                    case 1:
                        y = _height - y - 1;                        // bottom up
                        pos = _offset + y * _bpr + (x >> 3);
                        // The leftmost pixel is the high bit. For example, x = 10 reads byte 1
                        // with mask 0x20.
                        int msk = 0x80 >> (x % 8);
                        if ((_buff[pos] & msk) != 0)
                        {
                            return _colors[1];
                        }
                        else
                        {
                            return _colors[0];
                        }
                    case 8:
                        y = _height - y - 1;                        // bottom up
                        pos = _offset + y * _bpr + x;
                        return _colors[_buff[pos]];
                    case 32:
                        pos = 4 * x + y * _bytesPerRowOut;
                        // Locked 32bpp ARGB memory is laid out B, G, R, A.
                        return Color.FromArgb(_buff[pos + 3], _buff[pos + 2], _buff[pos + 1], _buff[pos + 0]);                        
                    default:
                        return Color.Transparent;
                }
            }
            // ** get image bits buffer
            public byte[] GetBuffer()
            {
                // Returns the live array, not a copy; callers index it with GetRowIndex.
                return _buff;
            }
            // ** bytes per row
            public int BytesPerRow
            {
                get
                {
                    return _bytesPerRowOut;
                }
            }
            // ** black and white data
            public bool IsMonochrome
            {
                get
                {
                    return _bmp.PixelFormat == PixelFormat.Format1bppIndexed;
                }
            }
            // ** get row index
            public int GetRowIndex(int y)
            {
                int idx;
                switch (_bpp)
                {
                    case 1:
                    case 8:
                        y = _height - y - 1;
                        idx = _offset + y * _bpr;
                        return idx;

                    case 32:
                        // The 32bpp buffer holds only pixels, top-down, so no offset or flip
                        // applies.
                        return y * _bpr;
                    default:
                        return -1;
                }
            }
            // ** invert indexed images if color 0 is lighter than color 1
            void CheckInvert()
            {
                // With equal alpha, a larger ARGB value means colour 0 is lighter. Flipping every
                // bit swaps the indices, so bit 0 maps to the darker entry.
                if (_colors[0].ToArgb() > _colors[1].ToArgb())
                {
                    byte[] buff = GetBuffer();
                    for (int y = 0; y < _height; y++)
                    {
                        int idx = GetRowIndex(y);
                        for (int x = 0; x < this.BytesPerRow; x++)
                        {
                            buff[idx + x] = (byte)~buff[idx + x];
                        }
                    }
                }
            }
        }
    }
}
