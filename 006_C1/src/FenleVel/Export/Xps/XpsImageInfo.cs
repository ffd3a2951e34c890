/*
 * Holds an XPS image together with its type, size and horizontal and vertical resolution, all set
 * at construction and exposed read-only; GetXpsViewbox turns the size into a rectangle at 96 units
 * per inch.
 */
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Xps.Packaging;
using System.Drawing;

namespace C1.FenleVel.Export.Xps
{
    class XpsImageInfo
    {
        private XpsImage _xpsImage;
        private XpsImageType _xpsImageType;
        private SizeF _size;
        private float _dpiX;
        private float _dpiY;

        public XpsImageInfo(XpsImage xpsImage, XpsImageType xpsImageType, SizeF size, float dpiX, float dpiY)
        {
            _xpsImage = xpsImage;
            _xpsImageType = xpsImageType;
            _size = size;
            _dpiX = dpiX;
            _dpiY = dpiY;
        }

        public XpsImage XpsImage
        {
            get { return _xpsImage; }
        }

        public XpsImageType XpsImageType
        {
            get { return _xpsImageType; }
        }

        public SizeF Size
        {
            get { return _size; }
        }

        public float DpiX
        {
            get { return _dpiX; }
        }

        public float DpiY
        {
            get { return _dpiY; }
        }

        public RectangleF GetXpsViewbox()
        {
            // Each axis scales by 96 over its own resolution, so a 600 by 300 size at 192 dpi in
            // both directions yields a viewbox of 300 by 150 anchored at the origin.
            RectangleF viewbox = new RectangleF(0, 0,
                                  this.Size.Width * 96 / this.DpiX,
                                  this.Size.Height * 96 / this.DpiY);
            return viewbox;
        }
    }
}
