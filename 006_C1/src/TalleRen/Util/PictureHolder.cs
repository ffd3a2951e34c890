using System;
using System.IO;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace C1.TalleRen.Util
{
    /// <summary>
    /// Internal class used to keep location of a bitmap for a report field, which can be
    /// a field name, the URL where the image is located, or the image itself (of type
    /// Image).
    /// </summary>
    public class PictureHolder
    {
        ///<summary>Initializes the new instance of PictureHolder class</summary>
        /// <param name="value">Picture URL, PictureHolder, the name of the field, which provides
        /// picture to be located on the report or an image</param>
        internal PictureHolder(object value)
        {
            if (value == null)
                return;

            // Picture: either value is picture or it is picture holder
            _image = value as Image;
            if (_image != null)
                return;

            // Picture: it is a url, field name or a picture

            string v = value as String;
            // An empty string skips this branch and ends in the ArgumentException below.
            if (v != null && v.Length > 0)
            {
                // Strings that start with "[" or contain no dot are field names, e.g. "[Logo]" or
                // "Photo"; "logo.png" goes on to the URL and file checks.
                if (v.StartsWith("[") || v.IndexOf(".") < 0)
                {
                    _fieldName = v;
                    return;
                }

                // "//" or a double backslash marks a URL or UNC path. If that download fails, the
                // same string is still tried as a file.
                if (v.IndexOf("//") > -1 || v.IndexOf("\\\\") > -1)
                {
                    if (LoadFromUrl(v))
                    {
                        _url = v;
                        return;
                    }
                }

                // A missing or unreadable file leaves the holder empty rather than throwing.
                LoadFromFile(v);
                return;
            }

            // Clonning
            PictureHolder holder = value as PictureHolder;
            // The other holder's field references are copied, so the Image object is shared, not
            // duplicated.
            if (holder != null)
            {
                _fieldName = holder._fieldName;
                _image     = holder._image;
                _url       = holder._url;
                return;
            }

            throw new ArgumentException(C1.FenleVel.TalleRenStrings.InvalidPictureHolderParameter);
        }

        //------------------------------------------------------------------
        // properties

        /// <summary>
        /// Gets a value that indicates whether this object is bound to a report field.
        /// </summary>
        public bool IsBound
        {
            get { return _fieldName != null; }
        }
        /// <summary>
        /// Gets a value that indicates whether this object contains an URL pointing to the image.
        /// </summary>
        public bool IsUrl
        {
            get { return _url != null; }
        }
        /// <summary>
        /// Gets a value that indicates whether this object contains any data, an url or a field name.
        /// </summary>
        public bool IsEmpty
        {
            get { return _fieldName == null && _image == null && _url == null; }
        }
        /// <summary>
        /// Gets the name of the field bound to this object, or empty string if this object
        /// is not bound.
        /// </summary>
        public string FieldName
        {
            get { return _fieldName; }
        }
        ///<summary>Gets Image</summary>
        public Image Image
        {
            get { return _image; }
        }
        ///<summary>Gets URL</summary>
        public string Url
        {
            get { return _url; }
        }

        ///<summary>Converts PictureHolder to Image</summary>
        public static implicit operator Image(PictureHolder picHolder)
        {
            // A null holder throws here instead of converting to null.
            return picHolder.Image;
        }

        // load picture from a byte array or from a URL or from a file name
        //------------------------------------------------------------------

        internal bool Load(object picData)
        {
            // Cleared first so that any failed load leaves no stale image.
            _image = null;

            try
            {
                string s = picData as string;
                // Strings of 260 characters or more are not treated as a path or URL and produce a
                // false result.
                if (s != null && s.Length < 260) // URL and FileName
                {
                    if (s.IndexOf("//") > -1 || s.IndexOf("\\\\") > -1)
                    {
                        if (LoadFromUrl(s))
                            return true;
                    }
                    return LoadFromFile((string)picData);
                }
                byte[] bytes = picData as byte[];
                if (bytes != null)
                    return LoadFromByteArray(bytes);
                Image image = picData as Image;
                if (image != null)
                {
                    _image = image;
                    return true;
                }
            }
            catch
            {
                // the image might be strangely formatted
            }
            return false;
        }

        internal bool LoadFromUrl(string url)
        {
            // Static flag: after one name-resolution failure, every holder skips URL loading until
            // SetDefaultPath clears it.
            if (_disconnected)
                return false;

            try
            {
                // try to get a response from the web
                WebRequest req = WebRequest.Create(url);

                // actually get the response
                using (WebResponse resp = req.GetResponse())
                {

                    using (Stream stream = resp.GetResponseStream())
                    {
                        _image = Image.FromStream(stream);
                        stream.Close();
                        return true;
                    }
                }
            }
            catch(Exception e)
            {
                WebException we = e as WebException;
                // Only DNS failures disable later URL loads; other errors fail just this call.
                if (we != null && we.Status == WebExceptionStatus.NameResolutionFailure)
                    _disconnected = true;
                return false;
            }
        }

        internal bool LoadFromFile(string fileName)
        {
            // Names without ':' are relative to _path, e.g. _path "C:/reports/" and "logo.png"
            // give "C:/reports/logo.png".
            if (fileName.IndexOf(":") < 0 && _path != null)
                fileName = _path + fileName;

            if (!System.IO.File.Exists(fileName))
                return false;

            // Cursors are drawn into a new bitmap of the cursor's own size.
            if (System.IO.Path.GetExtension(fileName).ToLower().Equals(".cur"))   // Image api doesn't support .cur
            {
                try
                {
                    Cursor cur = new Cursor(fileName);
                    Rectangle rctCursor = new Rectangle(new Point(0, 0), cur.Size);
                    _image = new Bitmap(cur.Size.Width, cur.Size.Height);
                    Graphics g = Graphics.FromImage(_image);
                    cur.Draw(g, rctCursor);
                    cur.Dispose();
                    return true;
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        // Image.FromStream will lock the image file until the image is disposed, so use MemoryStream instead.
                        MemoryStream memStream = new MemoryStream();
                        int bytesCnt;
                        while ((bytesCnt = stream.Read(_buf, 0, _buf.Length)) != 0)
                        {
                            memStream.Write(_buf, 0, bytesCnt);
                        }
                        memStream.Flush();
                        memStream.Position = 0;
                        _image = Image.FromStream(memStream);
                        return true;
                    }
                }
                catch
                {
                }
            }
            return false;
        }
        /// <summary>
        /// Copy buffer shared by all instances; files are read 16384 bytes at a time.
        /// </summary>
        static internal byte[] _buf = new byte[16384];

        internal bool LoadFromByteArray(byte[] picData)
        {
            _image = null;
            if (picData == null)
                return false;
            int n = 0;
            // Data of at least 80 bytes that begins 0x15 0x1c has a header before the image. The
            // BMP signature "BM" is searched for from offset 78, and offset 135 is used when it is
            // not found.
            if (picData.Length >= 80 && picData[0] == 0x15 && picData[1] == 0x1c)
            {
                n = 78;
                for (; n < picData.Length - 1; n++)
                {
                    if (picData[n] == (byte)'B' && picData[n + 1] == (byte)'M')
                        break;
                }
                if (picData[n] != (byte)'B' || picData[n + 1] != (byte)'M')
                    n = 135;
            }

            try
            {
                MemoryStream stream = new MemoryStream(picData, n, picData.Length - n);
                _image = Image.FromStream(stream);
            }
            catch
            {
                // the image might be strangely formatted
            }
            return _image != null;
        }

        internal static void SetDefaultPath(string fileName)
        {
            _path = System.IO.Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(_path))
            {
                // Backslashes become '/' and a trailing '/' is added so LoadFromFile can append a
                // name directly; SetDefaultPath(@"C:\reports\a.xml") gives "C:/reports/".
                _path += "/";
                _path = _path.Replace("\\", "/");
            }
            // A new default path also allows URL loading again.
            _disconnected = false;
        }

        internal static string GetExtension(Image img)
        {
            if (img == null)
                return null;

            string ext = "pic";
            System.Drawing.Imaging.ImageFormat format = img.RawFormat;
            if (format.Equals(System.Drawing.Imaging.ImageFormat.Bmp))
                ext = "bmp";
            else if (format.Equals(System.Drawing.Imaging.ImageFormat.MemoryBmp))
                ext = "png";
            else if (format.Equals(System.Drawing.Imaging.ImageFormat.Gif))
                ext = "gif";
            else if (format.Equals(System.Drawing.Imaging.ImageFormat.Icon))
                ext = "ico";
            else if (format.Equals(System.Drawing.Imaging.ImageFormat.Jpeg))
                ext = "jpg";
            else if (format.Equals(System.Drawing.Imaging.ImageFormat.Png))
                ext = "png";
            else if (format.Equals(System.Drawing.Imaging.ImageFormat.Tiff))
                ext = "tiff";
            else if (format.Equals(System.Drawing.Imaging.ImageFormat.Emf))
                ext = "png";
            else if (format.Equals(System.Drawing.Imaging.ImageFormat.Wmf))
                ext = "png";

            return ext;
        }

        public override string ToString()
        {
            // Same precedence as TblPersister.Save: field name, then URL, then image.
            if (_fieldName != null)
                return _fieldName;
            if (_url != null)
                return _url;
            if (_image != null)
                return C1.FenleVel.TalleRenStrings.Picture;
            return C1.FenleVel.TalleRenStrings.None;
        }

        private static bool _disconnected = false;
        internal string _fieldName;
        internal string _url;
        internal static String _path = null;
        internal Image _image;
    }
}
