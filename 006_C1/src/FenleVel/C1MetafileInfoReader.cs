using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace C1.FenleVel
{
    ///--------------------------------------------------------------------------------
    /// <summary>
    /// Reads the metafile info from the metafile data stream.
    /// </summary>
    ///--------------------------------------------------------------------------------
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class C1MetafileInfoReader : IDisposable
    {
        /// <summary>
        /// Holds the result of the most recent enumeration. It stays null until a matching tag
        /// parses successfully.
        /// </summary>
        private C1MetafileInfo _metafileInfo = null;

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Creates a <see cref="C1MetafileInfoReader"/> object.
        /// </summary>
        ///--------------------------------------------------------------------------------
		public C1MetafileInfoReader()
        {
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Callback for EnumerateMetafile.
        /// </summary>
        ///--------------------------------------------------------------------------------
        private bool FindMetafileInfoCallback(
          EmfPlusRecordType recordType,
          int flags,
          int dataSize,
          IntPtr data,
          PlayRecordCallback callbackData)
        {
            // Only the first successfully parsed comment is kept, and later comments are ignored.
            // Returning true for every record lets the enumeration run to its end.
            if (_metafileInfo == null && recordType == EmfPlusRecordType.EmfGdiComment)
            {
                // read bytes
                byte[] bytes = null;
                // A record with no data pointer, or with fewer than eight bytes, is skipped.
                if (data != IntPtr.Zero)
                {
                    bytes = new byte[dataSize];
                    Marshal.Copy(data, bytes, 0, dataSize);
                }
                if (bytes != null && bytes.Length >= 8)
                {
                    System.IO.BinaryReader sr = new System.IO.BinaryReader(new System.IO.MemoryStream(bytes));
                    // The first uint is read only to move past it. The tag written by Encode is
                    // expected in the second uint.
                    uint magic = sr.ReadUInt32();
                    // Comments carrying any other tag are ignored, so foreign GDI comments do no
                    // harm.
                    switch (sr.ReadUInt32())
                    {
                        case (uint)0x88880004:
                            // new tagged specification found
                            uint length = sr.ReadUInt32();
                            // The stored length counts UTF-16 chars, so the byte count is twice
                            // that. For example, 100 chars means 200 bytes.
                            string xml = Encoding.Unicode.GetString(sr.ReadBytes((int)(2 * length)));
                            try
                            {
                                _metafileInfo = C1MetafileInfo.FromMetafileTag(xml);
                            }
                            catch
                            {
                                // Unparsable XML is treated as if no info were present, and
                                // enumeration carries on to later comments.
                                _metafileInfo = null;
                            }
                            break;
                    }
                }
            }
            return true;
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Tries to read the info of the specified metafile.
        /// </summary>
        /// <param name="metafile">
        /// The metafile to be read.
        /// </param>
        ///--------------------------------------------------------------------------------
        public C1MetafileInfo ReadMetafileInfo(Metafile metafile)
        {
            // reset the info object
            _metafileInfo = null;

            // initialize temporary bitmap and graphics object used only to
            // enumerate through the metafile
            using (Bitmap bmp = new Bitmap(5, 5))
                using (Graphics g = Graphics.FromImage(bmp))
                    g.EnumerateMetafile(metafile, PointF.Empty, new Graphics.EnumerateMetafileProc(FindMetafileInfoCallback));

            // Null when the picture carries no readable tag.
            return _metafileInfo;
        }

        public void Dispose()
        {
            // Only drops the cached result. This reader holds no unmanaged resources.
            _metafileInfo = null;
        }
    }
}
