/*
 * Models one table row. It reads row-level RTF words into height, indent, width percent, cell
 * spacing and padding, table style and alignment, and passes cell definitions and content to its
 * RtfCellCollection. It writes the row back as a trowd definition followed by cell contents and
 * row, or nestrow when the row sits inside a cell. Before writing, BeforeWrite calculates cell
 * widths and right edges from the width that GetWidth finds. That width is the sum of fixed cells
 * when every cell is fixed, otherwise the client width or the enclosing row's inner width scaled
 * by the percent. BeforeWrite also copies row borders onto cells that have none.
 */
using System;
using System.Drawing;
using C1.C1Rtf.Object;

namespace C1.C1Rtf.Object
{
    /// <summary>
    /// Class for work with RTF-table's rows
    /// </summary>
    internal class RtfRow : RtfTableObject
    {
        //--------------------------------------------------------------------
        private RtfCellCollection _cells;
        /// <summary>
        /// Table style found in the main section's stylesheet through a ts word.
        /// </summary>
        private RtfTableStyle _ts;
        /// <summary>
        /// Row height in points taken from trrh; a value of 0 is not written.
        /// </summary>
        private float _height;
        /// <summary>
        /// Row indent from the left margin in points, from trleft; it is written only when positive
        /// and is subtracted from the available width in Calculate.
        /// </summary>
        private float _left;
        /// <summary>
        /// Row width percent, 100 after Reset. GetWidth multiplies by it over 100, and Write emits
        /// trwWidth only when it differs from 100.
        /// </summary>
        private int _widthPercent;
        private float _cellLeftPadding;
        private float _cellRightPadding;
        private float _cellLeftSpacing;
        private float _cellTopSpacing;
        private float _cellRightSpacing;
        private float _cellBottomSpacing;
        /// <summary>
        /// Row index read from irow. It is -1 after Reset, and -1 makes IsLastRow true.
        /// </summary>
        private int _completeIndex;
        /// <summary>
        /// When nonzero, Read treats row words as the end of this row and starts standalone
        /// paragraphs on pard instead of reading cell content.
        /// </summary>
        private int _completeCells;
        /// <summary>
        /// Set by the lastrow word; one of the two conditions for IsLastRow.
        /// </summary>
        private bool _lastrow;

        //--------------------------------------------------------------------
        #region Constructor
        internal RtfRow(RtfRowCollection owner) : base(owner) { }
        /// <summary>
        /// Builds a row with the given number of empty cells.
        /// </summary>
        internal RtfRow(RtfRowCollection owner, int cols) : base(owner)
        {
            for (int i = 0; i < cols; i++)
            {
                RtfCell cell = new RtfCell(_cells);

                _cells.Add(cell);
            }
        }
        #endregion

        #region Public properties
        public int Index
        {
            get
            {
                // The row's position in its table, found by searching the rows. Write compares it
                // with LastHeaderRow.
                return this.Table.Rows.IndexOf(this);
            }
        }
        public float Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }
        public float Left
        {
            get
            {
                return _left;
            }
            set
            {
                _left = value;
            }
        }
        public int WidthPercent
        {
            get
            {
                return _widthPercent;
            }
            set
            {
                _widthPercent = value;
            }
        }
        public RtfCellCollection Cells
        {
            get
            {
                return _cells;
            }
        }

        public float LeftCellSpacing
        {
            get
            {
                return _cellLeftSpacing;
            }
            set
            {
                _cellLeftSpacing = value;
            }
        }
        public float TopCellSpacing
        {
            get
            {
                return _cellTopSpacing;
            }
            set
            {
                _cellTopSpacing = value;
            }
        }
        public float RightCellSpacing
        {
            get
            {
                return _cellRightSpacing;
            }
            set
            {
                _cellRightSpacing = value;
            }
        }
        public float BottomCellSpacing
        {
            get
            {
                return _cellBottomSpacing;
            }
            set
            {
                _cellBottomSpacing = value;
            }
        }
        public float LeftCellPadding
        {
            get
            {
                return _cellLeftPadding;
            }
            set
            {
                _cellLeftPadding = value;
            }
        }
        public float RightCellPadding
        {
            get
            {
                return _cellRightPadding;
            }
            set
            {
                _cellRightPadding = value;
            }
        }
        #endregion

        #region Internal properties
        internal RtfTable Table
        {
            get
            {
                // The table is the owner of the row collection that owns this row.
                return ((RtfTable)this.Owner.Owner);
            }
        }
        internal int CompleteIndex
        {
            get
            {
                return _completeIndex;
            }
        }
        internal int CompleteCells
        {
            get
            {
                return _completeCells;
            }
            set
            {
                _completeCells = value;
            }
        }
        internal bool IsLastRow
        {
            get
            {
                // True while no irow index has been read, or after a lastrow word.
                return (this._completeIndex == -1) || _lastrow;
            }
        }
        #endregion

        //--------------------------------------------------------------------
        /// <summary>
        /// Read attributes of row element
        /// </summary>
        /// <param name="reader">RTF-stream reader</param>
        /// <returns>TRUE - is supported, otherwise - FALSE</returns>
        internal bool ReadAttribute(RtfReader reader)
        {
            #region INumberElement
            // Returns true when the current word is a row attribute it recognizes, even when that
            // attribute is ignored. Examples are the trspdf and trpadd flag words, trgaph,
            // trftsWidthB and trftsWidth. A false result lets Read try other handlers.
            RtfNumberElement ne = reader.Element as RtfNumberElement;
            if (ne != null)
            {
                switch (reader.Name)
                {
                    ///Preferred width type
                    case "trwWidth":
                        // trwWidth is stored as the row's width percent.
                        _widthPercent = ne.Number;
                        break;
                    ///Preferred width unit or type for bottom row bounding
                    case "trftsWidthB":
                        break;
                    ///Table style in stylesheet
                    case "ts":
                        {
                            RtfStyleCollection stylesheet = reader.Document.MainSection.Styles;
                            // The key is "ts" plus the number, so ts12 looks up "ts12". RtfTest
                            // checks that the found style is a table style before the cast.
                            RtfStyle style = stylesheet["ts" + ne.Number];
                            C1RtfDocument.RtfTest(style is RtfTableStyle);
                            _ts = (RtfTableStyle)style;
                        }
                        break;
                    ///Left table grid line flags
                    case "trspdfl":
                    ///Top table grid line flags
                    case "trspdft":
                    ///Right table grid line flags
                    case "trspdfr":
                    ///Bottom table grid line flags
                    case "trspdfb":
                    ///Left cell padding flags 
                    case "trpaddfl":
                    ///Right cell padding flags 
                    case "trpaddfr":
                    ///Top cell padding flags 
                    case "trpaddft":
                    ///Bottom cell padding flags
                    case "trpaddfb":
                        break;
                    ///Gap between two adjacent cells
                    case "trgaph":
                        break;
                    ///Row height
                    case "trrh":
                        // Twips are converted to points here and in the spacing and padding cases
                        // below, so trrh240 gives 12.
                        _height = ne.Number / 20f;
                        break;
                    ///Half the distance that the left edge of the table is from the left margin
                    case "trleft":
                        _left = ne.Number / 20f;
                        break;
                    ///Default cell spacing - left
                    case "trspdl":
                        _cellLeftSpacing = ne.Number / 20f;
                        break;
                    ///Default cell spacing - right
                    case "trspdr":
                        _cellRightSpacing = ne.Number / 20f;
                        break;
                    ///Default cell spacing - top
                    case "trspdt":
                        _cellTopSpacing = ne.Number / 20f;
                        break;
                    ///Default cell spacing - bottom
                    case "trspdb":
                        _cellBottomSpacing = ne.Number / 20f;
                        break;
                    ///Default left cell padding
                    case "trpaddl":
                        _cellLeftPadding = ne.Number / 20f;
                        break;
                    ///Default right cell padding
                    case "trpaddr":
                        _cellRightPadding = ne.Number / 20f;
                        break;
                    ///Unused
                    case "trftsWidth":
                        break;
                    default:
                        return false;
                }
                return true;
            }
            #endregion
            #region INameElement
            if (reader.Element is RtfNameElement)// INameElement
            {
                switch (reader.Name)
                {
                    ///Keep rows together
                    case "trkeep":
                        // trkeep is stored on the whole table, so one row carrying it makes Write
                        // emit trkeep for every row of that table.
                        this.Table.IsCellsFitPage = true;
                        break;


                    case "lastrow":
                        this._lastrow = true;
                        break;
                    ///Left-align table row
                    case "trql":
                    ///Center-align table row
                    case "trqc":
                    ///Right-align table row
                    case "trqr":
                        // Alignment words change only the horizontal part of the current
                        // ContentAlignment and keep its vertical part. For example, MiddleRight
                        // becomes MiddleLeft with trql and MiddleCenter with trqc.
                        ContentAlignment align = this.Alignment;
                        #region Left-align table row
                        if (reader.Name == "trql")
                        {
                            if (align == ContentAlignment.TopLeft ||
                                align == ContentAlignment.TopRight ||
                                align == ContentAlignment.TopCenter)
                            {
                                this.Alignment = ContentAlignment.TopLeft;
                            }
                            else if (align == ContentAlignment.MiddleLeft ||
                                     align == ContentAlignment.MiddleRight ||
                                     align == ContentAlignment.MiddleCenter)
                            {
                                this.Alignment = ContentAlignment.MiddleLeft;
                            }
                            else if (align == ContentAlignment.BottomLeft ||
                                     align == ContentAlignment.BottomRight ||
                                     align == ContentAlignment.BottomCenter)
                            {
                                this.Alignment = ContentAlignment.BottomLeft;
                            }
                        }
                        #endregion
                        #region Center-align table row
                        if (reader.Name == "trqc")
                        {
                            if (align == ContentAlignment.TopLeft || align == ContentAlignment.TopRight)
                                Alignment = ContentAlignment.TopCenter;
                            else if (align == ContentAlignment.MiddleLeft || align == ContentAlignment.MiddleRight)
                                Alignment = ContentAlignment.MiddleCenter;
                            else if (align == ContentAlignment.BottomLeft || align == ContentAlignment.BottomRight)
                                Alignment = ContentAlignment.BottomCenter;
                        }
                        #endregion
                        #region Right-align table row
                        if (reader.Name == "trqr")
                        {
                            if (align == ContentAlignment.TopLeft || align == ContentAlignment.TopCenter)
                                Alignment = ContentAlignment.TopRight;
                            else if (align == ContentAlignment.MiddleLeft || align == ContentAlignment.MiddleCenter)
                                Alignment = ContentAlignment.MiddleRight;
                            else if (align == ContentAlignment.BottomLeft || align == ContentAlignment.BottomCenter)
                                Alignment = ContentAlignment.BottomRight;
                        }
                        #endregion
                        break;
                    default:
                        return false;
                }
                return true;
            } 
            #endregion
            return false;
        }

        #region IRtfElement:
        /// <summary>
        /// Reads until the input ends or until a row word that belongs to the next row. The local
        /// row usually is this row, but an irow word can redirect borders and attributes to an
        /// existing row of the table with that index. Cell words go to the cell collection, and the
        /// element it stopped on is pushed back so this loop sees it next.
        /// </summary>
        internal override void Read(RtfReader reader)
        {
            RtfRow row = this;
            RtfParagraph p = null;

            while (reader.Read())
            {
                switch (reader.ElementType)
                {
                    #region Name attribure
                    case RtfElementType.NameAttribute:
                        switch (reader.Name)
                        {
                            ///Paragraph is inside of table definition
                            case "intbl":
                                break;
                            ///Top border of row that formats any row band above this row
                            case "trbrdrt":
                            ///Left border of row that formats any row band handled by this row
                            case "trbrdrl":
                            ///Right border of row that formats any row band handled by this row
                            case "trbrdrr":
                            ///Bottom border of row that formats any row band below this row
                            case "trbrdrb":
                                // Row border words are read into whichever row irow currently
                                // targets.
                                row.ReadBorder(reader, reader.Name);
                                break;
                            ///Next row
                            case "row":
                            ///New row definition 
                            case "trowd":
                            ///Previous row was nested in cell
                            case "nestrow":
                                // row, trowd and nestrow keep the loop going only when no cells
                                // are complete and the target is not a different row marked last;
                                // the target is then reset to this row. In every other case the
                                // word is pushed back and reading ends, so the caller can start
                                // the next row.
                                if (!(row != this && row.IsLastRow) && _completeCells == 0)
                                {
                                    row = this;
                                    continue;
                                }
                                reader.Repeat();
                                return;
                            ///Beginning of paragraph
                            case "pard":
                                // pard reads cell content into the cells when none are complete
                                // and cells exist; otherwise it starts a paragraph that collects
                                // the following attributes.
                                if (_completeCells == 0 && _cells.Count > 0)
                                    _cells.ReadContent(reader);
                                else
                                    p = new RtfParagraph();
                                break;
                            default:
                                // Name words longer than two characters that begin with "cl" are
                                // cell properties.
                                if (reader.Name.Length > 2 && reader.Name.Substring(0, 2) == "cl")
                                {
                                    _cells.Read(reader);
                                    reader.Repeat();
                                }
                                else if (!(p != null && p.ReadAttribute(reader) || row.ReadAttribute(reader)))
                                {
                                    RtfInnerDocument.RtfFormat(reader);
                                }
                                break;
                        }
                        break;
                    #endregion
                    #region Number attribure
                    case RtfElementType.NumberAttribute:
                        RtfNumberElement ne = (RtfNumberElement)reader.Element;
                        switch (reader.Name)
                        {
                            ///Specifies the row index of the row currently being defined
                            case "irow":
                                // irow changes the target only when the table already has a row at
                                // that index. _completeIndex records the number either way, after
                                // which IsLastRow depends only on lastrow.
                                if (Table != null && Table.Rows.Count > ne.Number)
                                {
                                    row = Table.Rows[ne.Number];
                                }
                                _completeIndex = ne.Number;
                                break;
                            ///Specifies the row band index of the row being defined
                            case "irowband":
                                break;
                            default:
                                // A cell definition may also start with a word that has a number
                                // (clwWidth, or a bare cellx).
                                if (reader.Name.StartsWith("cl") || reader.Name == "cellx")
                                {
                                    _cells.Read(reader);
                                    reader.Repeat();
                                }
                                else if (!(p != null && p.ReadAttribute(reader) || row.ReadAttribute(reader)))
                                    RtfInnerDocument.RtfFormat(reader);
                                break;
                        }
                        break;
                    #endregion
                    /////////////////////////////////////////////////////////////////////////////////
                    case RtfElementType.NewLine:
                        break;
                    // Groups, text and new lines inside the row are skipped.
                    case RtfElementType.OrdinaryGroup:
                        break;
                    case RtfElementType.SpecificGroup:
                        break;
                    case RtfElementType.TextAttribute:
                        break;
                    default:
                        RtfInnerDocument.RtfFormat(reader);
                        break;
                }
            }
        }
        /// <summary>
        /// Writes the row definition first (trowd, height, width, keep, header, alignment, gap,
        /// indent, borders, cell spacing and padding, then cell definitions) and the cell contents
        /// after it. A row inside a cell ends with nestrow and a top-level row ends with row.
        /// </summary>
        internal override void Write(RtfWriter writer)
        {
            //Start write tablerow
            writer.WriteName(@"trowd");
            //Unused attribure
            writer.WriteName(@"trftsWidth3");

            #region Specifies the height of a special row, table row, or table cell. The height can be either positive or negative
            // Height is written only when nonzero; negative values are written too.
            if (_height != 0)
            {
                writer.WriteNumber(@"trrh", _height);
            }
            #endregion
            #region Preferred width as a percentage as a value of 100 times the actual percentage (fiftieths of a percent)
            if (_widthPercent != 100)
            {
                writer.WriteNumber(@"trwWidth", _widthPercent);
            }
            #endregion

            #region Keep rows on the same page. If a page break occurs within a row, the entire row appears at the top of the next page
            if (this.Table.IsCellsFitPage)
            {
                writer.WriteName(@"trkeep");
            }
            #endregion
            #region Marks the preceding table rows as being header rows
            // Rows whose index is at or below the table's LastHeaderRow get trhdr, so a
            // LastHeaderRow of 1 marks rows 0 and 1.
            if (this.Index <= this.Table.LastHeaderRow)
            {
                writer.WriteName(@"trhdr");
            }
            #endregion
            #region Table row horizontal alignment
            switch (Alignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    writer.WriteName(@"trql");
                    break;
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    writer.WriteName(@"trqc");
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    writer.WriteName(@"trqr");
                    break;
            } 
            #endregion

            // A fixed trgaph of 10 is written; any trgaph that was read is not kept.
            writer.WriteNumber("trgaph", 10);
            #region Half the distance that the left edge of the table is from the left margin
            if (_left > 0)
            {
                writer.WriteNumber(@"trleft", _left);
            }
            #endregion

            #region Borders in table row
            this.WriteBorder(writer, @"trbrdrt");
            this.WriteBorder(writer, @"trbrdrl");
            this.WriteBorder(writer, @"trbrdrr");
            this.WriteBorder(writer, @"trbrdrb");
            #endregion

            #region Write sprms attributes for table cell
            WriteCellAttributes(writer); 
            #endregion

            #region Write cells rtf-elements
            int i = 0;
            // Cells covered by a merge are skipped. After writing a cell, i moves by the
            // MergedColumns of that cell, or of the cell it is merged into when it is hidden, and
            // by at least 1 so the loop always advances. For example, a visible cell at index 0
            // merging 3 columns moves i to 3.
            while (i < _cells.Count)
            {
                RtfCell cell = _cells[i];

                cell.Write(writer);
                if(!cell.IsVisible)
                    cell = cell.MergedCell;
                i += Math.Max(cell.MergedColumns, 1);
            } 
            #endregion
            //End write row
            #region Write cells content
            if (this.CellOwner != null)
            {
                // A row nested in a cell writes only nestrow at this point and writes no cell
                // contents here.
                writer.WriteName(@"nestrow");
            }
            else
            {
                // Contents are visited with the same merge-skipping step as the cell definitions
                // above.
                int i2 = 0;
                while (i2 < _cells.Count)
                {
                    RtfCell cell = _cells[i2];

                    cell.WriteContent(writer);
                    if(!cell.IsVisible)
                        cell = cell.MergedCell;
                    i2 += Math.Max(cell.MergedColumns, 1);
                }
                // A space separates the last cell content from the closing row word.
                writer.WriteSpace();
                writer.WriteName(@"row");
            } 
            #endregion
        }
        /// <summary>
        /// Each cell spacing is written only when positive, paired with its flag word set to 3.
        /// Left and right padding are always written with their flags, while top and bottom padding
        /// are not written.
        /// </summary>
        internal void WriteCellAttributes(RtfWriter writer)
        {
            if (_cellLeftSpacing > 0)
            {
                writer.WriteNumber(@"trspdl", _cellLeftSpacing);
                writer.WriteNumber(@"trspdfl", 3);
            }
            if (_cellTopSpacing > 0)
            {
                writer.WriteNumber(@"trspdt", _cellTopSpacing);
                writer.WriteNumber(@"trspdft", 3);
            }
            if (_cellBottomSpacing > 0)
            {
                writer.WriteNumber(@"trspdb", _cellBottomSpacing);
                writer.WriteNumber(@"trspdfb", 3);
            }
            if (_cellRightSpacing > 0)
            {
                writer.WriteNumber(@"trspdr", _cellRightSpacing);
                writer.WriteNumber(@"trspdfr", 3);
            }

            writer.WriteNumber(@"trpaddl", _cellLeftPadding);
            writer.WriteNumber(@"trpaddr", _cellRightPadding);

            writer.WriteNumber(@"trpaddfl", 3);
            writer.WriteNumber(@"trpaddfr", 3);
        }
        internal override void Read(System.Xml.XmlReader reader)
        {
        }
        internal override void Write(System.Xml.XmlWriter writer)
        {
        }
        #endregion

        /// <summary>
        /// Calculate row cells width
        /// </summary>
        /// <param name="document">C1RtfDocument container</param>
        internal void Calculate(C1RtfDocument document)
        {
            this.Calculate(this.GetWidth(document));
        }
        /// <summary>
        /// Calculate row cells width
        /// </summary>
        /// <param name="width">Avaiable width</param>
        internal void Calculate(float width)
        {
            // The available width is the given width minus the row indent. A row nested in a cell
            // uses that cell's width instead, ignoring both the argument and the indent. Widths
            // are computed before right edges because CalculateRights adds up cell widths.
            float avail = width - _left;
            RtfCell parentCell = (RtfCell)this.GetNearOwner(typeof(RtfCell));

            if (parentCell != null)
            {
                avail = parentCell.Width;
            }

            this.CalculateWidths(avail);

            this.CalculateRights();
        }
        /// <summary>
        /// Calculate right of cells bounds
        /// </summary>
        private void CalculateRights()
        {
            // Right edges start from the left padding, and each visible cell adds left spacing,
            // its width and right spacing. With padding 3.875, zero spacing and widths 100 and 50,
            // the rights are 103.875 and 153.875. A hidden merged cell takes the right edge of the
            // cell it is merged into, and cells inside a visible cell's span are stepped over and
            // left unchanged.
            float main = _cellLeftPadding;

            int i = 0;
            while (i < _cells.Count)
            {
                RtfCell cell = _cells[i];

                if (cell.IsVisible)
                {
                    main += _cellLeftSpacing;
                    main += cell.Width;
                    main += _cellRightSpacing;
                    i += Math.Max(cell.MergedColumns, 1);
                }
                else
                {
                    main = cell.MergedCell.RightInternal;
                    i += Math.Max(cell.MergedCell.MergedColumns, 1);
                }
                cell.RightInternal = main;
            }
        }
        /// <summary>
        /// Calculate width of cells
        /// </summary>
        /// <param name="avail">Avaliable width</param>
        private void CalculateWidths(float avail)
        {
            // Subtracts both paddings once, then both spacings and any fixed width for every cell,
            // merged ones included. What remains, floored at zero, is split equally among the
            // non-fixed cells. Example: avail 400, default paddings of 3.875, zero spacing, one
            // fixed cell of 100 and two auto cells: (400 - 7.75 - 100) / 2 = 146.125 each.
            int widths = 0; // number of Cells without a fixed width

            avail -= _cellLeftPadding;
            avail -= _cellRightPadding;
            
            int i;

            for (i = 0; i < _cells.Count; i++)
            {
                RtfCell cell = _cells[i];

                avail -= _cellLeftSpacing;
                // If the Cell has a fixed width 
                if (cell.IsFixedWidth)
                {
                    // subtract the fixed width from the available width
                    avail -= cell.Width;
                }
                else
                {
                    widths++;   // otherwise count the Cells with an automatic
                }               // width (quotient will include them).
                avail -= _cellRightSpacing;
            }

            // A negative remainder is floored to 0, so auto cells get zero width rather than a
            // negative one when fixed cells already overflow.
            float quotient = (avail < 0.0F ? 0.0F : avail) / widths;

            for (int i2 = 0; i2 < _cells.Count; i2++)
            {
                RtfCell cell = _cells[i2];

                if (!cell.IsFixedWidth)
                    cell.WidthInternal = quotient;
            }
        }

        /// <summary>
        /// Total row width when every cell is fixed: both paddings plus each cell's spacings and
        /// width. It returns 0 as soon as it finds a non-fixed cell, which GetWidth treats as "not
        /// fixed". With no cells the result is just the two paddings.
        /// </summary>
        private float GetFixedWidth()
        {
            float width = 0.0f;

            width += _cellLeftPadding;
            width += _cellRightPadding;

            for (int i = 0; i < _cells.Count; i++)
            {
                RtfCell values = _cells[i];

                width += _cellLeftSpacing;
                if (!values.IsFixedWidth)
                    return 0.0f;
                width += values.Width;
                width += _cellRightSpacing;
            }
            return width;
        }
        
        /// <summary>
        /// A fully fixed row returns its fixed total, unscaled by the percent. Otherwise the base
        /// is the client width for a top-level row. For a nested row it is the parent row's width,
        /// found recursively, minus the parent's indent, left and right border widths and paddings.
        /// The base is then scaled, so 600 at 50 percent gives 300.
        /// </summary>
        internal float GetWidth(C1RtfDocument document)
        {
            float width = this.GetFixedWidth();
            if (width > 0)
                return width;
            RtfRow parentRow = (RtfRow)this.GetNearOwner(typeof(RtfRow));
            if (parentRow == null)
                width = document.ClientRectangle.Width;
            else
            {
                width = parentRow.GetWidth(document) - parentRow.Left;
                width -= parentRow.LeftBorderWidth;
                width -= parentRow.LeftCellPadding;
                width -= parentRow.RightBorderWidth;
                width -= parentRow.RightCellPadding;
            }
            width *= _widthPercent / 100f;
            return width;
        }
        internal override void Reset()
        {
            base.Reset();
            // Reset gives the row a fresh, empty cell collection and default paddings, and sets
            // the index to -1 so IsLastRow reads true until an irow word arrives.
            _cells = new RtfCellCollection(this);
            _cellLeftPadding = 3.875f;
            _cellRightPadding = 3.875f;
            _widthPercent = 100;
            _completeIndex = -1;
        }

        internal override void BeforeWrite(C1RtfDocument document)
        {
            // Cell widths and right edges are calculated first. Then each cell side with a zero
            // border width inherits the row's color, style and width for that side. Top and bottom
            // apply to every cell, left only to the first cell and right only to the last.
            this.Calculate(document);

            for (int i = 0; i < _cells.Count; i++)
            {
                RtfCell cell = _cells[i];

                if (cell.TopBorderWidth == 0)
                {
                    cell.TopBorderColor = this.TopBorderColor;
                    cell.TopBorderStyle = this.TopBorderStyle;
                    cell.TopBorderWidth = this.TopBorderWidth;
                }
                if (i == 0 && cell.LeftBorderWidth == 0)
                {
                    cell.LeftBorderColor = this.LeftBorderColor;
                    cell.LeftBorderStyle = this.LeftBorderStyle;
                    cell.LeftBorderWidth = this.LeftBorderWidth;
                }
                if (i == _cells.Count - 1 && cell.RightBorderWidth == 0)
                {
                    cell.RightBorderColor = this.RightBorderColor;
                    cell.RightBorderStyle = this.RightBorderStyle;
                    cell.RightBorderWidth = this.RightBorderWidth;
                }
                if (cell.BottomBorderWidth == 0)
                {
                    cell.BottomBorderColor = this.BottomBorderColor;
                    cell.BottomBorderStyle = this.BottomBorderStyle;
                    cell.BottomBorderWidth = this.BottomBorderWidth;
                }
            }

            // The cells run their own pre-write pass only after inheriting the row borders.
            _cells.BeforeWrite(document);
            base.BeforeWrite(document);
        }
    }
}
