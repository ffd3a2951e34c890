/*
 * Collects every distinct image that a C1PrintDocument's pages draw, so each can be written once
 * to an XPS package and referenced again on later pages. The constructor walks every page's
 * fragment tree depth first and gathers four kinds of images: style background images, image
 * fragments, rendered field images, and images inside paragraphs. Each image is encoded into a
 * PagedImage and keyed either by its name or by a hash of its encoded bytes. An image whose key is
 * already known only gains the new page index. GetPageImages then splits the stored images, for
 * one page, into those first recorded there and those recorded earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Xps.Packaging;
using System.Drawing.Imaging;
using C1.FenleVel.Util;
using C1.FenleVel.Scripting;

namespace C1.FenleVel.Export.Xps
{
    class XpsPagedImages
    {
        /// <summary>
        /// The images containd in entire document pages.
        /// </summary>
        List<PagedImage> _pagedImages = new List<PagedImage>();

        /// <summary>
        /// Initializes a new instance of the <see cref="XpsPagedImages"/> class.
        /// </summary>
        /// <param name="c1doc">C1PrintDocument to convert images from.</param>
	    public XpsPagedImages(C1PrintDocument c1doc)
	    {
            _scanPages(c1doc.Pages);
	    }

        /// <summary>
        /// Both lists are rebuilt on each call by a linear pass over all stored images. For
        /// example, "Logo.png" recorded on pages 0 and 2 has PageIndices [0, 2], so a call for page
        /// 2 puts it in reuse, and a call for page 0 puts it in firstUse.
        /// </summary>
        public void GetPageImages(int pageIndex, out List<PagedImage> firstUse, out List<PagedImage> reuse)
        {
            firstUse = new List<PagedImage>();
            reuse = new List<PagedImage>();
            for (int i = 0; i < _pagedImages.Count; ++i)
            {
                // PageIndices[0] is the page where the scan first met the image, so only that page
                // reports it as a first use.
                if (_pagedImages[i].PageIndices[0] == pageIndex)
                {
                    firstUse.Add(_pagedImages[i]);
                }
                else if (_pagedImages[i].PageIndices.Contains(pageIndex))
                {
                    reuse.Add(_pagedImages[i]);
                }
            }
        }
        private void _scanPages(C1PageCollection pages)
        {
            foreach (C1Page page in pages)
            {
                if(page.HasFragments)
                {
                    _scanFragmentImages(page.Fragments);
                }
            }
        }

        private void _scanFragmentImages(RenderFragmentCollection fragments)
        {
            foreach (RenderFragment fragment in fragments)
            {
                // The fragment's own background comes first, then any type-specific image, then
                // its children, so this order decides which page first records a shared image.
                _addBackgroundImage(fragment.RenderObject.Style, fragment, fragment.PageIndex);

                if (fragment is RenderImageFragment)
                {
                    RenderImage image = ((RenderImageFragment)fragment).RenderObject;
                    _addImage(image.Image, image.ImageName, fragment.PageIndex);
                }
                else if (fragment is RenderFieldFragment)
                {
                    System.Drawing.Image image = ((RenderFieldFragment)fragment).RenderObject.GetRenderedImage();
                    if (image != null)
                    {
                        _addImage(image, null, fragment.PageIndex);
                    }
                }
                else if (fragment is RenderTableFragment)
                {
                    _scanTableStyles((RenderTableFragment)fragment);
                }
                else if (fragment is RenderParagraphFragment)
                {
                    _scanParagraphFragment((RenderParagraphFragment)fragment);
                }

                if (fragment.HasChildren)
                {
                    // Recursion reaches nested fragments at any depth, and each one reports its
                    // own PageIndex.
                    _scanFragmentImages(fragment.Children);
                }
            }
        }
        private void _addBackgroundImage(Style style, IScriptContext context, int pageIndex)
        {
            // The direct cast lets a null value through, but a non-null value of any other type
            // throws InvalidCastException.
            DictionaryImageLink imageLink = (DictionaryImageLink)style.GetPropValue(Style.c_propBackgroundImage, context);
            if (imageLink != null)
            {
                _addImage(imageLink.Image, imageLink.ItemName, pageIndex);
            }
        }
        /// <summary>
        /// Null images are ignored. The PagedImage is built, which encodes the image, before the
        /// duplicate search, so even a repeated image is encoded again. A match on key appends the
        /// page only once, so PageIndices holds no duplicates.
        /// </summary>
        private void _addImage(System.Drawing.Image image, string imageName, int pageIndex)
        {
            if (image == null)
            {
                return;
            }

            PagedImage pagedImage = new PagedImage(image, imageName, pageIndex);
            foreach (PagedImage eachPagedImage in _pagedImages)
            {
                if (pagedImage.CompareImage(eachPagedImage))
                {
                    if (eachPagedImage.PageIndices.Contains(pageIndex) == false)
                    {
                        eachPagedImage.PageIndices.Add(pageIndex);
                    }
                    return;
                }
            }

            _pagedImages.Add(pagedImage);
        }

        private void _scanParagraphFragment(RenderParagraphFragment rpf)
        {
            RenderParagraph renderParagraph = rpf.RenderObject;
            ParagraphImage paragraphImage;
            foreach (ParagraphObject paragraphObj in renderParagraph.Content)
            {
                paragraphImage = paragraphObj as ParagraphImage;
                if (paragraphImage != null)
                {
                    // Inline paragraph images count for the paragraph fragment's page, and
                    // non-image paragraph objects are skipped.
                    _addImage(paragraphImage.Image, paragraphImage.ImageName, rpf.PageIndex);
                }
            }
        }
        /// <summary>
        /// Every table style level is checked, from row and column groups down to single cells. All
        /// are evaluated with the table fragment as script context and charged to that fragment's
        /// single page.
        /// </summary>
        private void _scanTableStyles(RenderTableFragment rtf)
        {
            int pageIndex = rtf.PageIndex;
            foreach (TableVectorGroup tableRowGroup in rtf.RowGroups)
            {
                _addBackgroundImage(tableRowGroup.Style, rtf, pageIndex);
            }
            foreach (TableVector tableRow in rtf.Rows)
            {
                _addBackgroundImage(tableRow.Style, rtf, pageIndex);
            }

            foreach (TableVectorGroup tableColGroup in rtf.ColGroups)
            {
                _addBackgroundImage(tableColGroup.Style, rtf, pageIndex);
            }
            foreach (TableVector tableCol in rtf.Cols)
            {
                _addBackgroundImage(tableCol.Style, rtf, pageIndex);
            }

            foreach (UserCellGroup userCellGroup in rtf.UserCellGroups)
            {
                _addBackgroundImage(userCellGroup.Style, rtf, pageIndex);
            }
            foreach (TableCell tableCell in rtf.Cells)
            {
                _addBackgroundImage(tableCell.Style, rtf, pageIndex);
            }
        }

        public class PagedImage
        {
            // holds the image data
            private byte[] _imageData;
            // using ImageName or Hash as a key to uniquely define the image
            private object _imageKey;
            // indices of the page that the image occurs
            private List<int> _pageIndices;
            // Xps specified type to represent the type of the image
            private XpsImageType _xpsImageType;
            /// <summary>
            /// Copied from the image's pixel size into a SizeF.
            /// </summary>
            private System.Drawing.SizeF _imageSize;
            private float _imageDpiX;
            private float _imageDpiY;

            public PagedImage(System.Drawing.Image image, string imageName, int pageIndex)
            {
                // Encoding happens first because the data hash key needs the encoded bytes.
                _imageData = GetImageData(image, out _xpsImageType);
                _imageSize = image.Size;
                _imageDpiX = image.HorizontalResolution;
                _imageDpiY = image.VerticalResolution;
                _pageIndices = new List<int>();
                _pageIndices.Add(pageIndex);
                // A non-empty name wins over content, so two different pictures that share a name
                // count as one image. An unnamed image always gets an int key, which never equals
                // a string name.
                if (string.IsNullOrEmpty(imageName))
                {
                    _imageKey = s_makeDataKey(_imageData);
                }
                else
                {
                    _imageKey = imageName;
                }
            }
            /// <summary>
            /// Get the image stream buffer of specified image.
            /// </summary>
            /// <param name="image">Specified image to get the image stream from.</param>
            public static byte[] GetImageData(System.Drawing.Image image, out XpsImageType xpsImageType)
            {
                System.Drawing.Imaging.ImageFormat imageFormat;
                // JPEG, PNG and TIFF sources keep their format. Any other raw format, such as BMP
                // or GIF, is re-encoded as PNG and reported as PngImageType.
                if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Jpeg))
                {
                    xpsImageType = XpsImageType.JpegImageType;
                    imageFormat = System.Drawing.Imaging.ImageFormat.Jpeg;
                }
                else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Png))
                {
                    xpsImageType = XpsImageType.PngImageType;
                    imageFormat = System.Drawing.Imaging.ImageFormat.Png;
                }
                else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Tiff))
                {
                    xpsImageType = XpsImageType.TiffImageType;
                    imageFormat = System.Drawing.Imaging.ImageFormat.Tiff;
                }
                else
                {
                    xpsImageType = XpsImageType.PngImageType;
                    imageFormat = System.Drawing.Imaging.ImageFormat.Png;
                }

                System.IO.MemoryStream buffer = GraphicsUtils.SaveImageToStream(
                    image,
                    imageFormat,
                    false);

                // MemoryStream.GetBuffer returns the stream's internal array, which can be longer
                // than the bytes written. Those extra bytes become part of ImageData and also feed
                // the data key.
                return buffer.GetBuffer();
            }
            /// <summary>
            /// Get the unique key of specified image.
            /// for image that has ImageName like {Logo.png}
            /// return 'Logo.png' as the key.
            /// for image from encoded stream
            /// return hashcode of stream as the key.
            /// </summary>
            /// <param name="image">Specified image to get the key from.</param>
            /// <param name="imageName">Specified imageName to get the key from.</param>
            public static object MakeKey(System.Drawing.Image image, string imageName)
            {
                // This chooses the key by the same rule as the constructor, so for the same image
                // and name it yields an equal key to ImageKey.
                if (string.IsNullOrEmpty(imageName) == false)
                {
                    return imageName;
                }
                else
                {
                    XpsImageType type;
                    // This re-encodes the image only to hash it, and the reported image type is
                    // discarded.
                    return s_makeDataKey(XpsPagedImages.PagedImage.GetImageData(image,out type));
                }
            }

            private static int s_makeDataKey(byte[] data)
            {
                // An empty buffer yields key 0, the same as data made only of zero bytes, such as
                // {0, 0}.
                if (data.Length == 0)
                {
                    return 0;
                }

                // The key combines every byte and its position into a 32-bit value, so different
                // images rarely share a key; images that do share one are treated as the same picture.
                int hashCode = data[0];
                for(int i=1;i<data.Length;++i)
                {
                    // This is a 31-multiplier polynomial hash whose overflow wraps silently. For
                    // example, {1, 2} gives 1 * 31 + 2 = 33.
                    hashCode = unchecked(hashCode * 31 + data[i]);
                }

                return hashCode;
            }		
             public bool CompareImage(PagedImage pagedImage)
            {
                // Equals on object compares strings by text and boxed ints by value, so a name key
                // and a hash key never match.
                return _imageKey.Equals(pagedImage._imageKey);
            }
            
            
	        public object ImageKey
	        {
		        get { return _imageKey; }
	        }
	        public byte[] ImageData
	        {
		        get { return _imageData; }
	        }
	        public XpsImageType XpsImageType
	        {
		        get { return _xpsImageType; }
	        }

	        public System.Drawing.SizeF ImageSize
	        {
		        get { return _imageSize; }
	        }

	        public float ImageDpiX
	        {
		        get { return _imageDpiX; }
	        }

	        public float ImageDpiY
	        {
		        get { return _imageDpiY; }
	        }

	        /// <summary>
	        /// This returns the live list rather than a copy. _addImage appends to it, and
	        /// GetPageImages relies on its first element being the first page recorded.
	        /// </summary>
	        public List<int> PageIndices
	        {
		        get { return _pageIndices; }
	        }


        }
    }
}
