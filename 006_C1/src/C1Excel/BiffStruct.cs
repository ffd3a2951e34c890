/*
 * Page-setup and external-sheet state for a workbook, kept as plain values and moved to and from
 * BIFF records. BiffExtSheet maps an external-sheet index to a sub-book index and a first/last
 * sheet range, and falls back to a made-up entry when the index is out of range. XLPrintSettings
 * is filled one record at a time by Read, which dispatches on the reader's current record code.
 * Write emits WSBOOL, the optional HEADER, FOOTER, centering and margin records, and finally
 * SETUP. Up to six header/footer pictures sit in separate slots. Setting a picture, and every
 * Write, runs Correction, which reparses the header and footer text into &L/&C/&R sections and
 * appends a "&G" code to each section that has a picture with an image.
 */
using System;
using System.Collections;
using System.Drawing.Printing;

namespace C1.C1Excel
{
// ***** EXT SHEET STRUCT *******************************************************

    /// <summary>
    /// This struct is a helper structure used to resolve sheet name definition.
    /// </summary>
    internal struct BiffExtSheet
    {
        public short SubBookIndex;  // _extBook internal collection index
        public short FirstIndex;    // first sheet index, on the sheet names table
        public short LastIndex;     // last sheet index, on the sheet names table

        public BiffExtSheet(short subBook, short firstSheet, short lastSheet)
        {
            SubBookIndex = subBook;
            FirstIndex = firstSheet;
            LastIndex = lastSheet;
        }

        /// <summary>
        /// Returns the stored entry for a valid index. When the book is null or the index is
        /// outside book._extSheets, it makes an entry with sub-book 0 and first and last sheet both
        /// equal to the index. For example, index 3 with two stored entries gives (0, 3, 3).
        /// </summary>
        public static BiffExtSheet GetSheetIndex(C1XLBook book, int extSheetIdx)
        {
            if (book == null || extSheetIdx < 0 || extSheetIdx >= book._extSheets.Count)
            {
                return new BiffExtSheet(0, (short)extSheetIdx, (short)extSheetIdx);
            }
            // Because the entry is a struct, the caller gets a copy, so changing it does not alter
            // the entry held in the book.
            return (BiffExtSheet)book._extSheets[extSheetIdx];
        }
    }

// ***** PRINT SETTINGS STRUCT **************************************************

    /// <summary>
    /// This class is a helper structure for writing print information.
    /// </summary>
    internal class XLPrintSettings
    {
        private string _header;
        private string _footer;

        private bool _hCenter;
        private bool _vCenter;

        private double _marginLeft;
        private double _marginRight;
        private double _marginTop;
        private double _marginBottom;

        private bool _printHeaders;
        private bool _printGridlines;

        /// <summary>
        /// Stored as the raw 16-bit code and exposed through the PaperKind property by a plain enum
        /// cast.
        /// </summary>
        private short _paperSize;
        private short _scalingFactor;
        private short _startPage;
        private short _pagesAcross;
        private short _pagesDown;

        /// <summary>
        /// A bit set of XLPrintFlags written as the option word of the SETUP record. Read fills it
        /// from a 16-bit value, and Write casts it back to short, so only the low 16 bits
        /// round-trip.
        /// </summary>
        private uint _options;
        private short _dpiX;
        private short _dpiY;

        private double _marginHeader;
        private double _marginFooter;
        private short _copies;

        /// <summary>
        /// A bit set of WsBoolFlags written as the WSBOOL record. AutoScale reads and writes its
        /// fit-to-page bit here, not in _options.
        /// </summary>
        private short _wsBool;
        
        #region ** for header and footer picture

        /// <summary>
        /// Picture slots for the left, center and right header sections. Each slot is assigned only
        /// through SetHeaderFooterPicture, so assigning one also updates the header or footer text.
        /// </summary>
        private XLPictureShape _leftHeaderPicture;
        private XLPictureShape _centerHeaderPicture;
        private XLPictureShape _rightHeaderPicture;

        private XLPictureShape _leftFooterPicture;
        private XLPictureShape _centerFooterPicture;
        private XLPictureShape _rightFooterPicture;

        #endregion

        #region ** constructor

        public XLPrintSettings() // default values
        {
            // -1 marks a margin as not set. Write skips the margin record for any negative value,
            // and derives the header and footer margins from the top and bottom margins instead.
            MarginLeft = MarginRight = -1;
            MarginTop = MarginBottom = -1;
            MarginHeader = MarginFooter = -1;
            
            _scalingFactor = 100;
            _paperSize = 1; //letter

            // Only the Portrait bit starts set, so Landscape reads false and DefaultOrientation is
            // clear.
            _options = (uint)XLPrintFlags.Portrait;
            // The fit-to-page bit starts clear, so AutoScale is false until FitPagesAcross or
            // FitPagesDown is assigned.
            _wsBool = (short)(WsBoolFlags.ShowPageBreaks | WsBoolFlags.RowOutlineSymbols);

        }

        #endregion

        #region ** public

        /// <summary>
        /// A null stored header reads as "". The length checks in Write and the parse in Correction
        /// therefore never see null.
        /// </summary>
        public string Header
        {
            get { return _header == null ? string.Empty : _header; }
            set { _header = value; }
        }

        public string Footer
        {
            get { return _footer == null ? string.Empty : _footer; }
            set { _footer = value; }
        }

        public bool CenterHorizontal
        {
            get { return _hCenter; }
            set { _hCenter = value; }
        }

        public bool CenterVertical
        {
            get { return _vCenter; }
            set { _vCenter = value; }
        }

        public double MarginLeft
        {
            get { return _marginLeft; }
            set
            { 
                _marginLeft = value;
            }
        }

        public double MarginRight
        {
            get { return _marginRight; }
            set
            { 
                _marginRight = value;
            }
        }

        public double MarginTop
        {
            get { return _marginTop; }
            set
            {
                _marginTop = value;
            }
        }

        public double MarginBottom
        {
            get { return _marginBottom; }
            set
            {
             _marginBottom = value;
            }
        }

        public double MarginHeader
        {
            get { return _marginHeader; }
            set
            {
                _marginHeader = value;
            }
        }

        public double MarginFooter
        {
            get { return _marginFooter; }
            set
            {
                _marginFooter = value;
            }
        }

        public bool PrintHeaders
        {
            get { return _printHeaders; }
            set { _printHeaders = value; }
        }

        public bool PrintGridlines
        {
            get { return _printGridlines; }
            set { _printGridlines = value; }   
        }

    	public PaperKind PaperKind
    	{
    		get { return (PaperKind)_paperSize; }
    		set { _paperSize = (short)value; }
    	}

        /// <summary>
        /// The getter never reports less than 10, so a zero read from a SETUP record comes back as
        /// 10. Setting a scale turns AutoScale off, and setting a fit-to-pages count turns it on,
        /// so the last setter used decides the mode.
        /// </summary>
        public int ScalingFactor
        {
            get { return _scalingFactor < 10 ? 10 : _scalingFactor; }
            set 
            {
                _scalingFactor = (short)value;
                AutoScale = false;
            }
        }

        public bool AutoScale
        {
            get { return (_wsBool & (short)WsBoolFlags.FitPrintoutToPageCounts) != 0; }
            set
            {
                if (value)
                {
                    _wsBool |= (short)WsBoolFlags.FitPrintoutToPageCounts;
                }
                else
                {
                    // Clears only bit 0x0100 and leaves every other WSBOOL bit as it was.
                    _wsBool &= unchecked((short)~(short)WsBoolFlags.FitPrintoutToPageCounts);
                }
            }
        }

        /// <summary>
        /// The getter reports 1 while the stored value is 0 or negative.
        /// </summary>
        public int StartPage
        {
            get { return _startPage > 0 ? _startPage : 1; }
            set
            {
                // A value below 1 only clears the CustomStartPage flag and leaves _startPage as it
                // was. A value of 1 or more is stored and sets the flag.
                if (value < 1)
                {
                    value = 1;
                    SetFlag(XLPrintFlags.CustomStartPage, false);
                }
                else
                {
                    _startPage = (short)value;
                    SetFlag(XLPrintFlags.CustomStartPage, true);
                }
            }
        }

        /// <summary>
        /// Negative counts are stored as 0, and assigning any count switches AutoScale on.
        /// </summary>
        public int FitPagesAcross
        {
            get { return _pagesAcross >= 0 ? _pagesAcross : 0; }
            set
            {
                if (value < 0) value = 0;
                _pagesAcross = (short)value;
                AutoScale = true;
            }
        }

        public int FitPagesDown
        {
            get { return _pagesDown >= 0 ? _pagesDown : 0; }
            set
            {
                if (value < 0) value = 0;
                _pagesDown = (short)value;
                AutoScale = true;
            }
        }

        /// <summary>
        /// Negative values are stored as 0. The getter reports 1 for 0, so Write always emits at
        /// least one copy.
        /// </summary>
        public int Copies
        {
            get { return _copies > 0 ? _copies : 1; }
            set 
            { 
                if (value < 0) value = 0;
                _copies = (short)value;
            }
        }

        public bool PrintPagesInRows
        {
            get { return GetFlag(XLPrintFlags.PrintPagesInRows); }
            set { SetFlag(XLPrintFlags.PrintPagesInRows, value); }
        }

        /// <summary>
        /// True only when both the Portrait and DefaultOrientation bits are clear. An option word
        /// of 0x0040 read from a file therefore gives false even though Portrait is clear. Setting
        /// either value clears DefaultOrientation, so the orientation becomes explicit.
        /// </summary>
        public bool Landscape
        {
            get { return !GetFlag(XLPrintFlags.DefaultOrientation) && !GetFlag(XLPrintFlags.Portrait); }
            set
            {
                SetFlag(XLPrintFlags.Portrait, !value);
                SetFlag(XLPrintFlags.DefaultOrientation, false);
            }
        }

        public bool BlackAndWhite
        {
            get { return GetFlag(XLPrintFlags.BackAndWhite); }
            set { SetFlag(XLPrintFlags.BackAndWhite, value); }
        }

        public bool DraftQuality
        {
            get { return GetFlag(XLPrintFlags.DraftQuality); }
            set { SetFlag(XLPrintFlags.DraftQuality, value); }
        }

        /// <summary>
        /// Typed as object so that it accepts either an Image or an XLPictureShape. The getter
        /// returns the stored shape, including one made from an Image.
        /// </summary>
        public object HeaderPictureLeft
        {
            get { return _leftHeaderPicture; }
            set { SetHeaderFooterPicture(value, ref _leftHeaderPicture); }
        }

        public object HeaderPictureCenter
        {
            get { return _centerHeaderPicture; }
            set { SetHeaderFooterPicture(value, ref _centerHeaderPicture); }
        }

        public object HeaderPictureRight
        {
            get { return _rightHeaderPicture; }
            set { SetHeaderFooterPicture(value, ref _rightHeaderPicture); }
        }

        public object FooterPictureLeft
        {
            get { return _leftFooterPicture; }
            set { SetHeaderFooterPicture(value, ref _leftFooterPicture); }
        }

        public object FooterPictureCenter
        {
            get { return _centerFooterPicture; }
            set { SetHeaderFooterPicture(value, ref _centerFooterPicture); }
        }

        public object FooterPictureRight
        {
            get { return _rightFooterPicture; }
            set { SetHeaderFooterPicture(value, ref _rightFooterPicture); }
        }


        /// <summary>
        /// Null clears the slot. An XLPictureShape is stored as the same instance, and an Image is
        /// wrapped in a new XLPictureShape. Any other type throws ArgumentException and leaves the
        /// slot unchanged. Each accepted value runs Correction, which only adds "&amp;G" codes, so
        /// clearing a slot does not remove a code already in the text.
        /// </summary>
        private void SetHeaderFooterPicture(object value, ref XLPictureShape pictureField)
        {
            if (value == null)
            {
                pictureField = null;
                Correction();
                return;
            }

            XLPictureShape pic = value as XLPictureShape;
            if (pic != null)
            {
                pictureField = pic;
                Correction();
                return;
            }

            System.Drawing.Image image = value as System.Drawing.Image;
            if (image != null)
            {
                pictureField = new XLPictureShape(image);
                Correction();
                return;
            }

            throw new ArgumentException("Header/FooterPicture value must be Image or XLPictureShape.");
        }
        
        #endregion

        #region ** internal

        /// <summary>
        /// MemberwiseClone copies the value fields but shares the strings and the picture-shape
        /// instances between the two objects.
        /// </summary>
        internal XLPrintSettings Clone()
        {
            return (XLPrintSettings)MemberwiseClone();
        }

        /// <summary>
        /// Handles the single record the reader is positioned on. Callers pass each page-setup
        /// record in turn, and codes not listed here are ignored.
        /// </summary>
        internal void Read(BiffReader br)
        {
            switch (br.Code)
            {
                case BiffCode.HEADER:
                    _header = br.ReadString();
                    break;

                case BiffCode.FOOTER:
                    _footer = br.ReadString();
                    break;

                case BiffCode.LEFTMARGIN:
                    //lenght is 8 bytes
                    _marginLeft = br.ReadDouble();
                    break;

                case BiffCode.RIGHTMARGIN:
                    //lenght is 8 bytes
                    _marginRight = br.ReadDouble();
                    break;

                case BiffCode.TOPMARGIN:
                    //lenght is 8 bytes
                    _marginTop = br.ReadDouble();
                    break;

                case BiffCode.BOTTOMMARGIN:
                    //lenght is 8 bytes
                    _marginBottom = br.ReadDouble();
                    break;

                case BiffCode.PRINTHEADERS:
                    // Any nonzero 16-bit value counts as true.
                    _printHeaders = br.ReadInt16() == 0 ? false : true;
                    break;

                case BiffCode.PRINTGRIDLINES:
                    _printGridlines = br.ReadInt16() == 0 ? false : true;
                    break;

                case BiffCode.HCENTER:
                    _hCenter = br.ReadInt16() == 0 ? false : true;
                    break;
                case BiffCode.VCENTER:
                    _vCenter = br.ReadInt16() == 0 ? false : true;
                    break;
                    
                case BiffCode.WSBOOL:
                    _wsBool = br.ReadInt16();
                    break;

                // The SETUP fields are read in the same order that Write emits them, so the two
                // lists must change together.
                case BiffCode.SETUP:
                    _paperSize = br.ReadInt16();
                    _scalingFactor = br.ReadInt16();
                    _startPage = br.ReadInt16();
                    _pagesAcross = br.ReadInt16();
                    _pagesDown = br.ReadInt16();
                    _options = br.ReadUInt16();
                    _dpiX = br.ReadInt16();
                    _dpiY = br.ReadInt16();
                    _marginHeader = br.ReadDouble();
                    _marginFooter = br.ReadDouble();
                    _copies = br.ReadInt16();
                    break;
            }
        }

        /// <summary>
        /// Correction runs first so that "&amp;G" codes for the pictures are in the header and
        /// footer text before those records are written. WSBOOL is always written. HEADER and
        /// FOOTER are written only when non-empty, centering only when true, and margins only when
        /// zero or more.
        /// </summary>
        internal void Write(BiffWriter bw)
        {
            Correction();

            bw.Open(BiffCode.WSBOOL);
            bw.Write(_wsBool);
            bw.Close();

            if (Header != null && Header.Length > 0)
            {
                bw.Open(BiffCode.HEADER);
                bw.Write(Header);
                bw.Close();
            }

            if (Footer != null && Footer.Length > 0)
            {
                bw.Open(BiffCode.FOOTER);
                bw.Write(Footer);
                bw.Close();
            }

            if (CenterHorizontal)
            {
                bw.Open(BiffCode.HCENTER);
                bw.Write((short)1);
                bw.Close();
            }

            if (CenterVertical)
            {
                bw.Open(BiffCode.VCENTER);
                bw.Write((short)1);
                bw.Close();
            }

            if (MarginLeft >= 0)
            {
                bw.Open(BiffCode.LEFTMARGIN);
                bw.Write(MarginLeft);
                bw.Close();
            }

            if (MarginRight >= 0)
            {
                bw.Open(BiffCode.RIGHTMARGIN);
                bw.Write(MarginRight);
                bw.Close();
            }

            if (MarginTop >= 0)
            {
                bw.Open(BiffCode.TOPMARGIN);
                bw.Write(MarginTop);
                bw.Close();
            }

            if (MarginBottom >= 0)
            {
                bw.Open(BiffCode.BOTTOMMARGIN);
                bw.Write(MarginBottom);
                bw.Close();
            }

            // An unset header margin becomes half the top margin. If the top margin is also unset,
            // -1 / 2 = -0.5 is still negative, so 0.5 is used. For example, MarginTop 1.0 gives
            // 0.5, and both unset also give 0.5. The footer margin follows the same rule with the
            // bottom margin.
            double headerMargin = MarginHeader;
            if (headerMargin < 0) headerMargin = MarginTop / 2;
            if (headerMargin < 0) headerMargin = 0.5;

            double footerMargin = MarginFooter;
            if (footerMargin < 0) footerMargin = MarginBottom / 2;
            if (footerMargin < 0) footerMargin = 0.5;

            // set flag unitialized = 0 always
            SetFlag(XLPrintFlags.UnInitialized, false);

            // write biff
            bw.Open(BiffCode.SETUP);
            // Values go through the public getters, so their clamps apply here: scaling is at
            // least 10, start page and copies are at least 1, and fit counts are at least 0. The
            // UnInitialized bit cleared just above stays cleared in _options after Write returns.
            bw.Write((short)PaperKind);
            bw.Write((short)ScalingFactor);
            bw.Write((short)StartPage);
            bw.Write((short)FitPagesAcross);
            bw.Write((short)FitPagesDown);
            bw.Write((short)_options);
            bw.Write((short)600); // 600dpi x
            bw.Write((short)600); // 600dpi y
            bw.Write(headerMargin);
            bw.Write(footerMargin);
            bw.Write((short)Copies);
            bw.Close();
        }

        /// <summary>
        /// True when any bit of the given flag is set in _options.
        /// </summary>
        private bool GetFlag(XLPrintFlags flag)
        {
            return (_options & (uint)flag) != 0;
        }

        private void SetFlag(XLPrintFlags flag, bool value)
        {
            if (value)
            {
                _options |= (uint)flag;
            }
            else
            {
                _options &= ~(uint)flag;
            }
        }

        /// <summary>
        /// Counts the slots holding a shape whose Image is not null, giving 0 to 6. The is test
        /// also rejects empty slots.
        /// </summary>
        internal int DrawingExCount
        {
            get
            {
                int result = 0;
                if (HeaderPictureLeft is XLPictureShape && ((XLPictureShape)HeaderPictureLeft).Image != null)
                    result++;

                if (HeaderPictureCenter is XLPictureShape && ((XLPictureShape)HeaderPictureCenter).Image != null)
                    result++;

                if (HeaderPictureRight is XLPictureShape && ((XLPictureShape)HeaderPictureRight).Image != null)
                    result++;

                if (FooterPictureLeft is XLPictureShape && ((XLPictureShape)FooterPictureLeft).Image != null)
                    result++;

                if (FooterPictureCenter is XLPictureShape && ((XLPictureShape)FooterPictureCenter).Image != null)
                    result++;

                if (FooterPictureRight is XLPictureShape && ((XLPictureShape)FooterPictureRight).Image != null)
                    result++;

                return result;
            }
        }

        /// <summary>
        /// Places a shape in a slot chosen by its two-letter Name. It returns false, with no slot
        /// changed, for null or for any other name. A match goes through the property setter, so
        /// Correction runs.
        /// </summary>
        internal bool SetPicture(XLPictureShape picture)
        {
            if (picture == null)
                return false;

            bool result = false;
            switch (picture.Name)
            {
                case "LH":
                    HeaderPictureLeft = picture;
                    result = true;
                    break;

                case "CH":
                    HeaderPictureCenter = picture;
                    result = true;
                    break;

                case "RH":
                    HeaderPictureRight = picture;
                    result = true;
                    break;

                case "LF":
                    FooterPictureLeft = picture;
                    result = true;
                    break;

                case "CF":
                    FooterPictureCenter = picture;
                    result = true;
                    break;

                case "RF":
                    FooterPictureRight = picture;
                    result = true;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Rewrites both texts even when no picture is set, which changes their form. For example,
        /// a header of "Page" parses to center ["Page"] and becomes "&amp;CPage", and sections are
        /// always reordered to left, center, right.
        /// </summary>
        internal void Correction()
        {
            ArrayList left, center, right;

            Parse(Header, out left, out center, out right);
            Correction(_leftHeaderPicture, left);
            Correction(_centerHeaderPicture, center);
            Correction(_rightHeaderPicture, right);
            Header = Combine(left, center, right);

            Parse(Footer, out left, out center, out right);
            Correction(_leftFooterPicture, left);
            Correction(_centerFooterPicture, center);
            Correction(_rightFooterPicture, right);
            Footer = Combine(left, center, right);
        }

        /// <summary>
        /// Appends "&amp;G" to the end of the section only when the picture has an image and no
        /// item in the section already starts with "&amp;G". Items that came from "&amp;&amp;"
        /// start with "&amp;&amp;" and do not count.
        /// </summary>
        private static void Correction(XLPictureShape picture, ArrayList list)
        {
            if (picture != null && picture.Image != null)
            {
                bool found = false;
                foreach (object o in list)
                {
                    string s = o as string;
                    if (s != null && s.StartsWith("&G"))
                        found = true;
                }
                if (!found)
                {
                    list.Add("&G");
                }
            }
        }

        /// <summary>
        /// Splits on '&amp;' and puts the '&amp;' back on every piece after the first. An &amp;L,
        /// &amp;C or &amp;R code is stripped and switches the target list, and other pieces go to
        /// the current list, which is center until a code is seen. Trace for "&amp;LLeft&amp;CPage
        /// &amp;P": parts are ["", "LLeft", "CPage ", "P"], which gives left ["Left"] and center
        /// ["Page ", "&amp;P"].
        /// </summary>
        private static void Parse(string text, out ArrayList left, out ArrayList center, out ArrayList right)
        {
            left = new ArrayList();
            center = new ArrayList();
            right = new ArrayList();

            // Null or empty text gives three empty lists, and Combine turns those back into "".
            if (text == null || text.Length == 0)
                return;

            ArrayList list = null;

            //predpona neni prakticky korektni XLS (nejaky znak pred &L)
            string[] parts = text.Split('&');
            // With no '&' at all, the whole text becomes a single center item.
            if (parts.Length == 1) // no &L &C &C
            {
                center.Add(parts[0]);
                return;
            }

            for(int i = 0; i < parts.Length; ++i)
			{
				// An empty piece comes from a leading '&' and is skipped, or from "&&", which is
				// kept as a literal together with the text that follows it.
				if ( parts[i].Length == 0 )
				{
					if (i > 0 && i + 1 < parts.Length)
					{
						if (list == null)
							list = center;
						// For example, "a&&b" splits into ["a", "", "b"], so center gets "a" and
						// then "&&b", and the piece after the pair is consumed by advancing i.
						list.Add("&&" + parts[++i]);
					}
					continue;
				}

                // The first piece is any text before the first '&'. Split removed the '&' only
                // from the later pieces.
                string item = (i > 0) ? '&' + parts[i] : parts[i];

                if (item.StartsWith("&L"))
                {
                    item = item.Substring(2);
                    list = left;
                }
                else if (item.StartsWith("&C"))
                {
                    item = item.Substring(2);
                    list = center;
                }
                else if (item.StartsWith("&R"))
                {
                    item = item.Substring(2);
                    list = right;
                }
                else if (item.Length > 0)
                {
                    if (list == null)
                        list = center;
                }

                // A bare code such as "&C" with nothing after it still switches the list but adds
                // no item.
                if (list != null && item.Length > 0)
                    list.Add(item);
			}
        }

        /// <summary>
        /// Writes the sections in the fixed order L, C, R, each behind its code. A null or empty
        /// list writes nothing, not even its code.
        /// </summary>
        private static string Combine(ArrayList left, ArrayList center, ArrayList right)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (left != null && left.Count > 0)
            {
                builder.Append("&L");
                foreach (string s in left) builder.Append(s);
            }

            if (center != null && center.Count > 0)
            {
                builder.Append("&C");
                foreach (string s in center) builder.Append(s);
            }

            if (right != null && right.Count > 0)
            {
                builder.Append("&R");
                foreach (string s in right) builder.Append(s);
            }

            return builder.ToString();
        }

        #endregion ** internal

        #region ** Flags

        /// <summary>
        /// Bit values of the WSBOOL word. This class reads or sets only ShowPageBreaks,
        /// RowOutlineSymbols and FitPrintoutToPageCounts.
        /// </summary>
        [Flags]
            private enum WsBoolFlags : int
        {
            ShowPageBreaks = 0x0001,
            DialogSheet = 0x0010,
            OutlineAutoStyles = 0x0020,
            OutlineButtonsBelow = 0x0040,
            OutlineButtonsRight = 0x0080,
            FitPrintoutToPageCounts = 0x0100,
            DontSaveExternalLinks = 0x0200,
            RowOutlineSymbols = 0x0400,
            ColumnOutlineSymbols = 0x0800,
            AlternateEvaluation = 0x4000,
            AlternateFormulas = 0x8000,
        }

        /// <summary>
        /// Bit values of the SETUP option word held in _options.
        /// </summary>
        [Flags]
            private enum XLPrintFlags : int
        {
            PrintPagesInRows = 0x0001,
            Portrait = 0x0002,
            UnInitialized = 0x0004,
            BackAndWhite = 0x0008,
            DraftQuality = 0x0010,
            PrintCellNotes = 0x0010,
            DefaultOrientation = 0x0040,
            CustomStartPage = 0x0080
        }

        #endregion
    }
}
