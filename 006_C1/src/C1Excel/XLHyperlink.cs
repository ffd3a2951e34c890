/*
 * Reads and writes hyperlink records for a block of cells: four 16-bit bounds followed by a
 * hyperlink data block. GetLoadedLink parses that block. It reads a class id, a count and option
 * flags, then an optional description and target frame, then a UNC path or a file or URL moniker,
 * and finally a text mark that is appended after '#'. GetLinkBuffer builds the same layout in
 * reverse. Its flags come from GetOptions, and it splits the link at the last '#'. Text is written
 * as 16-bit character units, with counts that include the terminating zero where the caller asks
 * for one.
 */
using System;
using System.IO;
using System.Text;

namespace C1.C1Excel
{
    internal class XLHyperlink
    {
        /// <summary>
        /// Bit flags from the hyperlink header. Readers and writers test each flag with a full mask
        /// comparison.
        /// </summary>
        [Flags]
        private enum Options
        {
            Link = 0x00000001, // file link or URL
            Absolute = 0x00000002, // path is absolute (only if Link is set)
            Description = 0x00000014, // description followed
            TextMark = 0x00000008, // hyperlink contains a text mark to a location in the workbook (stored in StrMarkl)
            TargetFrame = 0x00000080, // target frame for HTML documents followed
            UncPath = 0x00000100, // UNC path (only if Link flag is not set)
        }

        internal int _rowFirst;
        internal int _colFirst;
        internal int _rowLast;
        internal int _colLast;
        internal string _link; // hyperlink
        internal string _description;
        internal string _targetFrame;

        /// <summary>
        /// Fixed 16-byte class ids. The first one opens every block, and the other two tell a URL
        /// moniker from a file moniker when IsEqualGuid compares them with the loaded bytes.
        /// </summary>
        private static byte[] _guidLinkRecord = new byte[] { 0xD0, 0xC9, 0xEA, 0x79, 0xF9, 0xBA, 0xCE, 0x11, 0x8C, 0x82, 0x00, 0xAA, 0x00, 0x4B, 0xA9, 0x0B };
        private static byte[] _guidLinkUrl = new byte[] { 0xE0, 0xC9, 0xEA, 0x79, 0xF9, 0xBA, 0xCE, 0x11, 0x8C, 0x82, 0x00, 0xAA, 0x00, 0x4B, 0xA9, 0x0B };
        private static byte[] _guidLinkFile = new byte[] { 0x03, 0x03, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46 };

        internal XLHyperlink(int row, int col, string link)
        {
            _rowFirst = _rowLast = row;
            _colFirst = _colLast = col;
            _link = link;
        }
        /// <summary>
        /// Counts below 1 are treated as 1. For example, row 4 with 3 rows covers rows 4..6.
        /// </summary>
        internal XLHyperlink(int row, int col, int rows, int cols, string link)
        {
            _rowFirst = row;
            _rowLast = row + Math.Max(1, rows) - 1;
            _colFirst = col;
            _colLast = col + Math.Max(1, cols) - 1;
            _link = link;
        }
        internal XLHyperlink(BiffReader br)
        {
            Load(br);
        }

        public string Link
        {
            get { return _link; }
        }

        #region internal loading and saving
        internal void Load(BiffReader br)
        {
            // Field order is first row, last row, first column, last column. Save writes them in
            // the same order.
            _rowFirst = br.ReadUInt16();
            _rowLast = br.ReadUInt16();
            _colFirst = br.ReadUInt16();
            _colLast = br.ReadUInt16();

            _link = GetLoadedLink(br, out _description, out _targetFrame);
        }

        /// <summary>
        /// Get hyperlink by HLinkCmplx record
        /// </summary>
        /// <param name="br">BiffReader</param>
        /// <returns></returns>
        internal static string GetLoadedLink(BiffReader br)
        {
            string description, targetFrame;
            return GetLoadedLink(br, out description, out targetFrame);
        }


        private static string GetLoadedLink(BiffReader br, out string description, out string targetFrame)
        {
            string link = string.Empty;
            description = targetFrame = null;

            // 1. classid
            byte[] classId = br.ReadBytes(_guidLinkRecord.Length);
            // 2. instance count
            int cnt = br.ReadInt32();

            // 3. options
            Options options = (Options)br.ReadInt32();

            // 4. description
            if ((options & Options.Description) == Options.Description)
            {
                // The count read here is in characters and includes the terminating zero, which
                // ReadText drops.
                description = ReadText(br, br.ReadInt32(), true);
            }

            // 5. target frame name for HTML
            if ((options & Options.TargetFrame) == Options.TargetFrame)
            {
                targetFrame = ReadText(br, br.ReadInt32(), true);
            }

            if ((options & Options.UncPath) == Options.UncPath)
            {
                // The UNC flag is tested before the Link flag, so a UNC path is read as plain text
                // even when both flags are set.
                link = ReadText(br, br.ReadInt32(), true);
            }
            else if ((options & Options.Link) == Options.Link)
            {   // 6. file/URL
                classId = br.ReadBytes(16);
                if (IsEqualGuid(classId, _guidLinkFile))
                {   // 6.1 file
                    // 6.1.1 upward levels
                    short upCnt = br.ReadInt16();

                    // 6.1.2 file name
                    int cb = br.ReadInt32();
                    // The 8-bit file name is read with its trailing zero. It is used only when
                    // there is no Unicode extension.
                    byte[] fn = br.ReadBytes(cb); // including trailing zero

                    // 6.1.3 unknown
                    br.ReadBytes(24);

                    // 6.1.4 optional Unicode path name
                    int f = br.ReadInt32();
                    // A positive size means a Unicode path follows. Its length cch is in bytes, so
                    // a value of 20 reads 10 characters.
                    if (f > 0)
                    {
                        int cch = br.ReadInt32();
                        br.ReadInt16(); // 0xDEAD

                        link = "file:///" + ReadText(br, cch / 2, false); // unicode, size given in bytes
                    }
                    else
                    {
                        link = "file:///" + System.Text.Encoding.ASCII.GetString(fn);
                    }
                }
                else if (IsEqualGuid(classId, _guidLinkUrl))
                {   // 6.2 URL
                    // The URL length is a byte count, so it is halved. Text after the first zero
                    // character is then cut off.
                    link = ReadText(br, br.ReadInt32() / 2, true); // unicode, including 0
                    link = link.Split('\x00')[0];
                }
            }

            // 7. text mark
            if ((options & Options.TextMark) == Options.TextMark)
            {
                // The text mark is appended after '#', which undoes the split made in
                // GetLinkBuffer.
                link += "#" + ReadText(br, br.ReadInt32(), true); // unicode
            }

            return link;
        }

        internal void Save(BiffWriter bw)
        {
            // first save the hyperlink
            bw.Write((ushort)_rowFirst);
            bw.Write((ushort)_rowLast);
            bw.Write((ushort)_colFirst);
            bw.Write((ushort)_colLast);
            bw.Write(GetLinkBuffer(_link, _description, _targetFrame));
        }

        /// <summary>
        /// Prepare hyperlink data for HLink and QSI records
        /// </summary>
        /// <param name="link">link string. Can be file path or URL or cell range.</param>
        /// <returns></returns>
        internal static byte[] GetLinkBuffer(string link)
        {
            return GetLinkBuffer(link, null, null);
        }

        /// <summary>
        /// Builds the block in a BiffWriter created without a target stream. The bytes are taken
        /// from its base stream as a MemoryStream at the end.
        /// </summary>
        internal static byte[] GetLinkBuffer(string link, string description, string targetFrame)
        {
            // see MSDN - HLink
            BiffWriter bw = new BiffWriter(null);
            bw.Open(BiffCode.BLANK);
            bw.Write(_guidLinkRecord);
            bw.Write(2); // instance count.

            // Options
            Options options = GetOptions(link, description, targetFrame);
            bw.Write((int)options);

            if ((options & Options.Description) == Options.Description)
            {
                // Each length counts one extra character for the zero that WriteText appends.
                bw.Write(description.Length + 1);
                WriteText(bw, description, true);
            }
            if ((options & Options.TargetFrame) == Options.TargetFrame)
            {
                bw.Write(targetFrame.Length + 1);
                WriteText(bw, targetFrame, true);
            }
            string s = link != null ? link : string.Empty;
            string t = string.Empty;
            // Everything after the last '#' is written as the text mark; the reader puts the '#'
            // back.
            int nTag = s.LastIndexOf('#');
            if (nTag > -1)
            {
                t = s.Substring(nTag + 1);
                s = s.Substring(0, nTag);
            }
            if ((options & Options.UncPath) == Options.UncPath)
            {
                bw.Write(s.Length + 1);
                WriteText(bw, s, true);
            }
            else if ((options & Options.Link) == Options.Link)
            {
                if (IsUrl(s))
                {
                    bw.Write(_guidLinkUrl);
                    bw.Write(2 * (s.Length + 1));
                    WriteText(bw, s, true);
                }
                else if (s.Length > 0)
                {
                    // The file form changes '/' to '\' and counts each leading "..\" as an upward
                    // level. For example, "..\..\a.xls" writes 2 and then "a.xls". Its layout of
                    // an 8-bit name, 24 filler bytes, a size, a byte count and a short matches
                    // what GetLoadedLink reads back.
                    bw.Write(_guidLinkFile);
                    // up levels ("..\")
                    s = s.Replace('/', '\\');
                    short cUp = 0;
                    string sCpy = s;
                    while (sCpy.StartsWith(@"..\"))
                    {
                        sCpy = sCpy.Substring(3);
                        cUp++;
                    }
                    bw.Write(cUp);
                    // file name no unicode
                    byte[] b = System.Text.Encoding.Default.GetBytes(sCpy);
                    bw.Write(b.Length + 1);
                    bw.Write(b);
                    bw.Write((byte)0);
                    // unknown 24 bytes
                    bw.Write(new byte[] { 0xFF, 0xFF, 0xAD, 0xDE });
                    for (int i = 0; i < 20; i++)
                    {
                        bw.Write((byte)0);
                    }
                    // unicode name
                    bw.Write(6 + 2 * sCpy.Length);
                    bw.Write(2 * sCpy.Length);
                    bw.Write((short)0x03);
                    WriteText(bw, sCpy, false);
                }
            }
            if ((options & Options.TextMark) == Options.TextMark)
            {
                bw.Write(t.Length + 1);
                WriteText(bw, t, true);
            }

            // save buffer
            MemoryStream ms = bw._bw.BaseStream as MemoryStream;
            // Copies the written bytes out before the stream is closed.
            byte[] buf = ms.ToArray();
            ms.Close();
            return buf;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Returns false unless both arrays are exactly 16 bytes long, so a short read never
        /// matches.
        /// </summary>
        private static bool IsEqualGuid(byte[] g1, byte[] g2)
        {
            if (g1.Length != 16 || g2.Length != 16)
            {
                return false;
            }
            for (int i = 0; i < 16; i++)
            {
                if (g1[i] != g2[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads count 16-bit units. With zeroTerminated set, it drops the last unit without
        /// checking its value. A count of zero or below returns an empty string.
        /// </summary>
        private static string ReadText(BiffReader br, int count, bool zeroTerminated)
        {
            if (count <= 0)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(Math.Min(count, 256));
            for (int i = 0; i < count; i++)
            {
                sb.Append((char)br.ReadUInt16());
            }
            if (zeroTerminated)
            {
                sb.Length = sb.Length - 1;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes each character as a 16-bit unit. This matches ReadText, which reads the same
        /// units back.
        /// </summary>
        private static void WriteText(BiffWriter bw, string text, bool zeroTerminated)
        {
            char[] chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                bw.Write((ushort)chars[i]);
            }
            if (zeroTerminated)
            {
                bw.Write((ushort)0);
            }
        }

        /// <summary>
        /// The test ignores case. A known scheme prefix, a trailing '/' or an ending of .htm,
        /// .html, .asp or .aspx counts as a URL, so "docs/" is treated as one.
        /// </summary>
        private static bool IsUrl(string link)
        {
            if (link == null || link.Length == 0)
            {
                return false;
            }
            string l = link.ToLower();
            if (l.StartsWith("http:") || l.StartsWith("https:") || l.StartsWith("mailto:") || 
                l.StartsWith("ftp:") || l.StartsWith("file:"))
            {
                return true;
            }
            if (l.EndsWith("/") || l.EndsWith(".htm") || l.EndsWith(".html") || 
                l.EndsWith(".asp") || l.EndsWith(".aspx"))
            {
                return true;
            }
            return false;
        }

        private static Options GetOptions(string link, string description, string targetFrame)
        {
            if (link == null)
            {
                link = string.Empty;
            }

            Options o = (Options)0;

            // link not only for anchors
            if (!link.StartsWith("#"))
            {
                // A pure anchor such as "#Sheet1!A1" gets only TextMark, so no path or URL is
                // written for it.
                o |= Options.Link;
            }

            // located in LAN
            if (link.StartsWith(@"\\"))
            {
                // A path starting with two backslashes gets both Absolute and UncPath, which makes
                // GetLinkBuffer write it as plain text.
                o |= Options.Absolute | Options.UncPath;
            }

            // contains anchor
            if (link != null && link.IndexOf("#") > -1)
            {
                o |= Options.TextMark;
            }

            // is an URL
            if (IsUrl(link))
            {
                o |= Options.Absolute;
            }

            // local with drive
            if (link.Length >= 3 && link[1] == ':')
            {
                // A drive path such as "C:\x" or "C:/x" is marked Absolute.
                if (link[2] == '\\' || link[2] == '/')
                {
                    o |= Options.Absolute;
                }
            }

            // local with ..\\
            if (link.Length >= 3 && link[0] == '.' && link[1] == '.')
            {
                if (link[2] == '\\' || link[2] == '/')
                {
                    o |= Options.Absolute;
                }
            }

            // description
            if (!string.IsNullOrEmpty(description))
            {
                // Description and TargetFrame are set only for non-empty text, so null or empty
                // values write nothing.
                o |= Options.Description;
            }

            // targetFrame
            if (!string.IsNullOrEmpty(targetFrame))
            {
                o |= Options.TargetFrame;
            }

            return o;
        }
        #endregion
    }
}
