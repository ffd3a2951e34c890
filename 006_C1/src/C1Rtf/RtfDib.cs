/*
 * Reads a device-independent bitmap stored inside a metafile record buffer and turns it into a
 * GDI+ Image. The constructor parses the header and color table through the nested BitmapInfo,
 * using a BinaryReader over the same bytes it keeps in _data. IsValid then decides whether
 * GetImage can build the picture with CreateDIBitmap. The offsets and sizes of the header and
 * pixel bits are kept so that Equals can compare two bitmaps byte by byte. Size and BytesPerRow
 * give the dimensions and the padded row length taken from the parsed header.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;

namespace C1.C1Rtf
{
    class RtfDib
    {
        /// <summary>
        /// The fields follow the Windows BITMAPINFOHEADER layout, packed without padding and
        /// followed by a 256-entry color table, so the same object can be passed to CreateDIBitmap
        /// both as the header and as the full bitmap info.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal class BitmapInfo
        {
            internal Int32 biSize;
            internal Int32 biWidth;
            internal Int32 biHeight;
            internal Int16 biPlanes;
            internal Int16 biBitCount;
            internal Int32 biCompression;
            internal Int32 biSizeImage;
            internal Int32 biXPelsPerMeter;
            internal Int32 biYPelsPerMeter;
            internal Int32 biClrUsed;
            internal Int32 biClrImportant;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            internal Int32[] bmiColors;

            /// <summary>
            /// Expects the reader to sit at the first byte of the header. It reads the 40 header
            /// bytes, then the color table, and leaves the stream just after the last entry read.
            /// </summary>
            internal BitmapInfo(BinaryReader br)
            {
                biSize = br.ReadInt32();
                biWidth = br.ReadInt32();
                biHeight = br.ReadInt32();
                biPlanes = br.ReadInt16();
                biBitCount = br.ReadInt16();
                biCompression = br.ReadInt32();
                biSizeImage = br.ReadInt32();
                biXPelsPerMeter = br.ReadInt32();
                biYPelsPerMeter = br.ReadInt32();
                biClrUsed = br.ReadInt32();
                biClrImportant = br.ReadInt32();

                // Rows are padded to a multiple of 4 bytes, and the stored biSizeImage is replaced
                // by this computed value. For 24 bits and width 10: (240 + 31) / 32 * 4 = 32 bytes
                // per row, so a 10-by-5 image gives 160.
                int bytesPerRow = (biBitCount * biWidth + 31) / 32 * 4;
                int sizeImage = bytesPerRow * Math.Abs(biHeight);
                biSizeImage = sizeImage;

                int numColors = 0;
                // Only formats below 16 bits read a palette. A positive biClrUsed sets the count;
                // otherwise 1, 4 and 8 bits read 2, 16 and 256 entries, and any other depth below
                // 16 reads none.
                if (biBitCount < 16)
                {
                    if (biClrUsed > 0)
                    {
                        numColors = biClrUsed;
                    }
                    else
                    {
                        switch (biBitCount)
                        {
                            case 1:
                                numColors = 2; break;
                            case 4:
                                numColors = 16; break;
                            case 8:
                                numColors = 256; break;
                        }
                    }
                }
                // The table always has 256 slots; entries past numColors stay zero.
                bmiColors = new Int32[256];
                for (int i = 0; i < numColors; i++)
                {
                    bmiColors[i] = br.ReadInt32();
                }
            }
        }

        internal BitmapInfo _bmi;
        int _offBmiSrc;
        int _cbBmiSrc;
        int _offBitsSrc;
        int _cbBitsSrc;
        byte[] _data;

        [DllImport("GDI32.DLL")]
        static extern IntPtr DeleteObject(IntPtr hObject);

        [DllImport("GDI32.DLL")]
        private static extern IntPtr CreateDIBitmap(
        IntPtr hdc,
        BitmapInfo bmpInfoHdr,     
        Int32 fdwInit,           
        byte[] data,             
        BitmapInfo bmpInfo,        
        Int32 fuUsage             
        );

        internal RtfDib(BinaryReader br, byte[] data, Int32 offBmiSrc, Int32 cbBmiSrc, Int32 offBitsSrc, Int32 cbBitsSrc)
        {
            // The incoming offsets count 8 bytes that are not part of data, so both are moved back
            // by 8 to index the buffer and the reader's stream directly.
            _offBmiSrc = offBmiSrc - 8;
            _cbBmiSrc = cbBmiSrc;
            _offBitsSrc = offBitsSrc - 8;
            _cbBitsSrc = cbBitsSrc;

            br.BaseStream.Position = _offBmiSrc;
            _bmi = new BitmapInfo(br);
            _data = data;
        }

        internal bool IsValid
        {
            get
            {
                if (_bmi == null || _data == null)
                {
                    return false;
                }

                // Only uncompressed BI_RGB data with a single plane and one of the six listed bit
                // depths is accepted.
                if (_bmi.biCompression!=(int)BI.BI_RGB || _bmi.biPlanes != 1)
                {
                    return false;
                }
                switch (_bmi.biBitCount)
                {
                    case 1:
                    case 4:
                    case 8:
                    case 16:
                    case 24:
                    case 32:
                        return true;
                }
                return false;
            }
        }

        internal bool IsMonochrome
        {
            get
            {
                return _bmi.biBitCount == 1;
            }
        }

        internal Size Size
        {
            get
            {
                return new Size(_bmi.biWidth, Math.Abs(_bmi.biHeight));
            }
        }

        internal Int32 BytesPerRow
        {
            get
            {
                // The constructor set biSizeImage to the padded row size times the absolute
                // height, so this division returns the padded row length. It relies on a nonzero
                // height.
                return _bmi.biSizeImage / Size.Height;
            }
        }

        public override int GetHashCode()
        {
            return _data.GetHashCode();
        }

        /// <summary>
        /// Two bitmaps are equal only when their header and bits ranges have the same offsets and
        /// lengths and the bytes in those ranges match in both buffers.
        /// </summary>
        public override bool Equals(object value)
        {
            RtfDib rtfDib = value as RtfDib;
            if (rtfDib == null)
            {
                return false;
            }
            if (_cbBmiSrc != rtfDib._cbBmiSrc || _offBmiSrc != rtfDib._offBmiSrc ||
                _cbBitsSrc != rtfDib._cbBitsSrc || _offBitsSrc != rtfDib._offBitsSrc)
            {
                return false;
            }
            int nStart = _offBmiSrc;
            int nEnd = _offBmiSrc + _cbBmiSrc;
            for (int i = nStart; i < nEnd; i++)
            {
                if (_data[i] != rtfDib._data[i])
                {
                    return false;
                }
            }
            nStart = _offBitsSrc;
            nEnd = _offBitsSrc + _cbBitsSrc;
            for (int i = nStart; i < nEnd; i++)
            {
                if (_data[i] != rtfDib._data[i])
                {
                    return false;
                }
            }
            return true;
        }

        internal Image GetImage()
        {
            // Copies everything from the start of the pixel bits to the end of the buffer, so data
            // may be longer than the image needs.
            byte[] data = new byte[_data.Length - _offBitsSrc];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = _data[i + _offBitsSrc];
            }

            // Computed in 64 bits so that a large width or height cannot overflow before the
            // length check below.
            long bytesPerRow = ((long)_bmi.biBitCount * _bmi.biWidth + 31) / 32 * 4;
            long sizeImage = bytesPerRow * Math.Abs((long)_bmi.biHeight);

            Bitmap image = new Bitmap(1, 1);
            // A 1-by-1 empty bitmap is returned when the width is not positive or the buffer holds
            // fewer bytes than the rows require. The same placeholder is returned when
            // CreateDIBitmap fails.
            if (_bmi.biWidth <= 0 || sizeImage > data.Length)
            {
                return image;
            }
            using (Graphics gr = Graphics.FromImage(image))
            {
                IntPtr hdc = gr.GetHdc();
                // fdwInit 4 is CBM_INIT, which fills the bitmap from data, and usage 0 is
                // DIB_RGB_COLORS, so the color table holds RGB values. The placeholder bitmap's
                // graphics supply the device context.
                IntPtr nativeBitmap = CreateDIBitmap(hdc, _bmi, 4, data, _bmi, 0);
                if (nativeBitmap != IntPtr.Zero)
                {
                    image = Image.FromHbitmap(nativeBitmap);
                    // FromHbitmap creates a GDI+ bitmap from the handle, and the GDI object is
                    // then deleted so it does not stay allocated.
                    DeleteObject(nativeBitmap);
                }
                gr.ReleaseHdc(hdc);
            }

            return image;
        }
    }
}
