/*
 * Represents a rectangular block of cells, optionally spread over a run of sheets in a C1XLBook,
 * and converts between that block and A1-style reference text such as Sheet1:Sheet3!A1:B2,
 * optionally wrapped in INDIRECT(...). CellReference parses and prints each corner. Every
 * constructor ends in the index-based constructor or the text parser, and both call Adjust so that
 * each start index comes before its end index. The RowTo, ColumnTo and SheetTo setters call Adjust
 * again. Value and Style read or write cells on the sheets returned by Sheets. Contains,
 * Intersects and Union compare bounds, and they check the sheet span only when both sides have a
 * book.
 */
using System;
using System.Collections;
using System.Text;
using System.Globalization;

namespace C1.C1Excel
{
    internal class XLCellRange
    {
        // properties
        private C1XLBook _book;

        /// <summary>
        /// Each corner coordinate has its own reference type. Adjust swaps a reversed row or column
        /// pair only when the reference types of its two ends match.
        /// </summary>
        private ReferenceType _rowFromRef;
        private ReferenceType _colFromRef;
        private ReferenceType _rowToRef;
        private ReferenceType _colToRef;

        /// <summary>
        /// Sheet indexes into Book.Sheets. A value of -1 means no sheet, and SheetCount is 0
        /// whenever either index is negative.
        /// </summary>
        private int   _sheetFrom;
        private int   _sheetTo;
        /// <summary>
        /// The bounds are inclusive. A start of 0 with an end of -1 gives a count of 0, which is
        /// how an empty row or column span is stored.
        /// </summary>
        private int   _rowFrom;
        private int   _colFrom;
        private int   _rowTo;
        private int   _colTo;
        
        /// <summary>
        /// This flag is set when the parsed text was wrapped in INDIRECT( ), and ToString wraps its
        /// output the same way.
        /// </summary>
        private bool _indirect;

        /// <summary>
        /// Produces an empty range with no book and no sheet. RowCount and ColumnCount are both 0
        /// because each end index is -1.
        /// </summary>
        public XLCellRange()
        {
            _rowFromRef = ReferenceType.Relative;
            _colFromRef = ReferenceType.Relative;
            _rowToRef = ReferenceType.Relative;
            _colToRef = ReferenceType.Relative;

            _sheetFrom = -1;
            _sheetTo = -1;
            _rowFrom = 0;
            _rowTo = -1;
            _colFrom = 0;
            _colTo = -1;
        }
        /// <summary>
        /// Produces a range without sheets. The sheet pair 0 and -1 is reversed by Adjust into
        /// SheetFrom -1 and SheetTo 0, so SheetCount is 0.
        /// </summary>
        public XLCellRange(int rowFrom, int rowTo, int colFrom, int colTo) :
            this(0, -1, rowFrom, rowTo, colFrom, colTo, ReferenceType.Relative, ReferenceType.Relative, ReferenceType.Relative, ReferenceType.Relative)
        {
        }
        public XLCellRange(XLSheet sheet, int rowFrom, int rowTo, int colFrom, int colTo) :
            this(sheet, rowFrom, rowTo, colFrom, colTo, ReferenceType.Relative, ReferenceType.Relative, ReferenceType.Relative, ReferenceType.Relative)
        {
        }
        /// <summary>
        /// The bounds are checked against MaxRows and MaxColumns only after Adjust has put them in
        /// order. An end index equal to the limit already throws, because the message reports
        /// MaxRows - 1 or MaxColumns - 1 as the largest allowed index.
        /// </summary>
        public XLCellRange(XLSheet sheet, int rowFrom, int rowTo, int colFrom, int colTo, ReferenceType rowFromRef, ReferenceType rowToRef, ReferenceType colFromRef, ReferenceType colToRef)
            : this(0, -1, rowFrom, rowTo, colFrom, colTo, rowFromRef, rowToRef, colFromRef, colToRef)
        {
            if (sheet != null)
            {
                if (sheet.Book != null)
                {
                    _book = sheet.Book;
                    _sheetFrom = _sheetTo = _book.Sheets.IndexOf(sheet);

                    if (_rowTo >= _book.MaxRows)
                    {
                        string s = C1.Util.Localization.C1Localizer.GetString("Maximum number of rows exceeded ({0}).");
                        throw new ArgumentException(string.Format(s, _book.MaxRows - 1));
                    }
                    if (_colTo >= _book.MaxColumns)
                    {
                        string s = C1.Util.Localization.C1Localizer.GetString("Maximum number of columns exceeded ({0}).");
                        throw new ArgumentException(string.Format(s, _book.MaxColumns - 1));
                    }
                }
                else
                {
                    // A sheet without a book gets sheet index 0 on both ends. A null sheet keeps
                    // the pair that the chained constructor produced.
                    _sheetFrom = _sheetTo = 0;
                }
            }
        }
        /// <summary>
        /// Uses the same row and column for both corners, and gives both corners the same pair of
        /// reference types.
        /// </summary>
        public XLCellRange(XLSheet ws, int row, int col, ReferenceType rowRef, ReferenceType colRef)    :
            this(ws, row, row, col, col, rowRef, colRef, rowRef, colRef)
        {
        }
        /// <summary>
        /// Throws on a negative start row or column and on any sheet index above 32767. Negative
        /// end values are accepted, and Adjust then resolves them.
        /// </summary>
        public XLCellRange(int sheetFrom, int sheetTo, int rowFrom, int rowTo, int colFrom, int colTo, ReferenceType rowFromRef, ReferenceType rowToRef, ReferenceType colFromRef, ReferenceType colToRef)
        {
            if (rowFrom < 0 || colFrom < 0)
            {
                throw new ArgumentException(C1.Util.Localization.C1Localizer.GetString("Negative begin index of cell range."));
            }
            if (sheetFrom > 0x7fff || sheetTo > 0x7fff)
            {
                throw new ArgumentException(C1.Util.Localization.C1Localizer.GetString("Maximum number of sheets (32767)."));
            }

            _rowFromRef = rowFromRef;
            _colFromRef = rowToRef;
            _rowToRef = colFromRef;
            _colToRef = colToRef;

            _sheetFrom = sheetFrom;
            _sheetTo = sheetTo;
            _rowFrom = rowFrom;
            _rowTo = rowTo;
            _colFrom = colFrom;
            _colTo = colTo;

            // A start past its end is swapped here. For example, rows 5..2 with matching reference
            // types become 2..5.
            Adjust();
        }
        /// <summary>
        /// Builds the text "Name!reference" with the sheet name unquoted, then parses it against
        /// the sheet's book.
        /// </summary>
        public XLCellRange(XLSheet sheet, string reference)    :
            this(sheet.Book, string.Format("{0}!{1}", sheet.Name, reference))
        {
        }
        public XLCellRange(C1XLBook book, string reference) :
            this()
        {
            _book = book;
            string name;

            string s = reference.Trim();
            // Strips the wrapper by position. "INDIRECT(" is 9 characters long, so "INDIRECT(A1)",
            // which has length 12, becomes Substring(9, 2), which is "A1".
            if (s.StartsWith("INDIRECT(") && s.EndsWith(")"))
            {
                s = s.Substring(9, s.Length - 10);
                _indirect = true;
            }

            // Text before '!' names the sheets and text after it names the cells. Without '!', the
            // sheet indexes stay at -1 from the default constructor.
            string[] split = s.Split('!');
            if (split.Length == 1)
            {
                name = split[0];
            }
            else
            {
                string[] splitName = split[0].Trim().Split(':');
                if (splitName.Length == 1)
                {   // single sheet
                    // Quote characters around a sheet name are trimmed before the name is looked
                    // up in book.Sheets.
                    _sheetTo = _sheetFrom = book.Sheets.IndexOf(splitName[0].Trim('\''));
                }
                else
                {   // multiple sheets
                    _sheetFrom = book.Sheets.IndexOf(splitName[0].Trim('\''));
                    // The end sheet is set through the property, so Adjust runs and puts a
                    // reversed pair such as Sheet3:Sheet1 in order.
                    SheetTo = book.Sheets.IndexOf(splitName[1].Trim('\''));
                }
                name = split[1];
            }
            string[] split1 = name.Trim().Split(':');

            // A single cell gives both corners from one CellReference and returns without calling
            // Adjust.
            if (split1.Length == 1)
            {   // single cell
                CellReference cr = new CellReference(split1[0].Trim());
                _colFromRef = _colToRef = cr.ColumnRef;
                _rowFromRef = _rowToRef = cr.RowRef;
                _colFrom = _colTo = cr.Column;
                _rowFrom = _rowTo = cr.Row;
                return;
            }

            CellReference cr0 = new CellReference(split1[0].Trim());
            _colFromRef = cr0.ColumnRef;
            _rowFromRef = cr0.RowRef;
            _colFrom = cr0.Column;
            _rowFrom = cr0.Row;

            cr0 = new CellReference(split1[1].Trim());
            _colToRef = cr0.ColumnRef;
            _rowToRef = cr0.RowRef;
            _colTo = cr0.Column;
            _rowTo = cr0.Row;

            // Orders reversed corners, so "B2:A1" ends up spanning A1..B2 when the reference types
            // of each pair match.
            Adjust();
        }

        /// <summary>
        /// Returns an empty string for an empty range. The sheet prefix is written only when there
        /// is a book, a nonzero sheet span and a start sheet inside the book's list. Sheet names
        /// are quoted by GetName.
        /// </summary>
        public override string ToString()
        {
            if (RowCount < 1 && ColumnCount < 1)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();

            if (Book != null && SheetCount > 0 && _sheetFrom >= 0)
            {
                XLSheetCollection sheets = Book.Sheets;
                if (_sheetFrom < sheets.Count)
                {
                    if (SheetFrom != SheetTo)
                    {
                        sb.Append(GetName(sheets[_sheetFrom].Name)).Append(':').Append(GetName(sheets[_sheetTo].Name));
                    }
                    else
                    {
                        sb.Append(GetName(sheets[_sheetFrom].Name));
                    }
                    if (sb.Length > 0)
                    {
                        sb.Append('!');
                    }
                }
            }
            CellReference cell;

            if (RowFrom != RowTo || ColumnFrom != ColumnTo)
            {
                // A range with no rows passes -1 as the row to CellReference.
                int row    = RowCount > 0 ? RowFrom : -1;
                // Without a book no column limit is known, so the columns print as given. A range
                // that covers every column prints its column part as -1, which lets CellReference
                // write a whole-row form.
                int column = ColumnCount > 0 && (Book == null || ColumnCount != Book.MaxColumns) ? ColumnFrom : -1;
                cell = new CellReference(row, column, RowFromRef, ColumnFromRef);
                sb.Append(cell.ToString()).Append(':');

                // The end column is replaced by -1 under the same rule of spanning every column,
                // but this line does not test ColumnCount > 0.
                column = Book == null || ColumnCount != Book.MaxColumns ? ColumnTo : -1;
                cell = new CellReference(RowTo, column, RowToRef, ColumnToRef);
                sb.Append(cell.ToString());
            }
            else
            {   // single cell
                int row    = RowCount > 0 ? RowFrom : -1;
                int column = ColumnCount > 0 && (Book == null || ColumnCount != Book.MaxColumns) ? ColumnFrom : -1;
                cell = new CellReference(row, column, RowFromRef, ColumnFromRef);
                sb.Append(cell.ToString());
            }
            if (_indirect)
            {
                sb.Insert(0, "INDIRECT(");
                sb.Append(')');
            }

            return sb.ToString();
        }
        public bool IsEmpty
        {
            // Only true when both counts are below 1. A range that has rows but no columns is not
            // treated as empty.
            get { return RowCount < 1 && ColumnCount < 1; }
        }
        public int RowFrom
        {
            get { return _rowFrom; }
        }
        public int ColumnFrom
        {
            get { return _colFrom; }
        }
        public int RowCount
        {
            // Inclusive count. For example, rows 2..5 give 4. A negative start or end gives 0.
            get { return _rowTo < 0 || _rowFrom < 0 ? 0 : _rowTo - _rowFrom + 1; }
        }
        public int ColumnCount
        {
            get { return _colTo < 0 || _colFrom < 0 ? 0 : _colTo - _colFrom + 1; }
        }
        public int SheetCount
        {
            get { return _sheetTo < 0 || _sheetFrom < 0 ? 0 : _sheetTo - _sheetFrom + 1; }
        }
        public int RowTo
        {
            get
            {
                return _rowTo;
            }
            // Adjust runs after the store, so an end that is set below the start is swapped with
            // the start when the two reference types match.
            set
            {
                _rowTo = value;
                Adjust();
            }
        }
        public int ColumnTo
        {
            get
            {
                return _colTo;
            }
            set
            {
                _colTo = value;
                Adjust();
            }
        }
        public ReferenceType RowFromRef
        {
            get { return _rowFromRef; }
            internal set { _rowFromRef = value; }
        }
        public ReferenceType ColumnFromRef
        {
            get { return _colFromRef; }
            internal set { _colFromRef = value; }
        }

        public ReferenceType RowToRef
        {
            get { return _rowToRef; }
            internal set { _rowToRef = value; }
        }
        public ReferenceType ColumnToRef
        {
            get { return _colToRef; }
            internal set { _colToRef = value; }
        }
        public C1XLBook Book
        {
            get { return _book; }
            internal set { _book = value; }
        }
        public bool Indirect
        {
            get { return _indirect; }
            set { _indirect = value; }
        }
        public int SheetFrom
        {
            get { return _sheetFrom; }
            // Unlike the SheetTo setter, this setter does not call Adjust.
            internal set { _sheetFrom = value; }
        }
        public int SheetTo
        {
            get
            {
                return _sheetTo;
            }
            set
            {
                _sheetTo = value;
                Adjust();
            }
        }
        /// <summary>
        /// Collects the book's sheets from SheetFrom through SheetTo inclusive. Without a book, or
        /// with a negative index, the result is an empty array.
        /// </summary>
        public XLSheet[] Sheets
        {
            get
            {
                ArrayList al = new ArrayList();

                if (Book != null && _sheetFrom >= 0 && _sheetTo >= 0)
                {
                    for (int i = _sheetFrom; i <= _sheetTo; ++i)
                    {
                        al.Add(Book.Sheets[i]);
                    }
                }
                return (XLSheet[])al.ToArray(typeof(XLSheet));
            }
        }
        /// <summary>
        /// When the range is exactly a merged area on its only sheet, the getter returns the
        /// top-left cell's value. Otherwise it joins every cell in order of sheet, row and column.
        /// Strings have Environment.NewLine turned into "\n", doubles are formatted, and every
        /// cell, including a cell with any other kind of value, is followed by "\n".
        /// </summary>
        public object Value
        {
            get
            {
                if (Book == null)
                {
                    return null;
                }
                XLSheet[] sheets = Sheets;
                if (sheets.Length == 0)
                {
                    return null;
                }
                if (sheets.Length == 1 && sheets[0].MergedCells.Contains(this))
                {
                    return sheets[0][_rowFrom, _colFrom].Value;
                }

                StringBuilder sb = new StringBuilder();
                foreach (XLSheet ws in sheets)
                {
                    for (int row = _rowFrom; row <= _rowTo; ++row)
                    {
                        for (int col = _colFrom; col <= _colTo; ++col)
                        {
                            XLStyle s = ws[row, col].Style;
                            object v = ws[row, col].Value;
                            if (v is string)
                            {
                                sb.Append(((string)v).Replace(Environment.NewLine, "\n"));
                            }
                            else if (v is double)
                            {
                                // Currency format is chosen by the first symbol found in the
                                // style's format: '$' uses the invariant culture, then the current
                                // culture's symbol, then the UI culture's symbol. If none is
                                // found, the value is written in fixed-point "f" format.
                                if (s != null && s.Format.IndexOf("$") > -1)
                                {
                                    sb.Append(((double)v).ToString("c", CultureInfo.InvariantCulture));
                                }
                                else if (s != null && s.Format.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol) > -1)
                                {
                                    sb.Append(((double)v).ToString("c", CultureInfo.CurrentCulture));
                                }
                                else if (s != null && s.Format.IndexOf(System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.CurrencySymbol) > -1)
                                {
                                    sb.Append(((double)v).ToString("c", CultureInfo.CurrentUICulture));
                                }
                                else
                                {
                                    sb.Append(((double)v).ToString("f"));
                                }
                            }
                            sb.Append("\n");
                        }
                    }
                }

                return sb.ToString();
            }
            // Writes the same object into every covered cell, or only into the top-left cell of a
            // matching merged area.
            set
            {
                if (Book == null)
                {
                    return;
                }
                XLSheet[] sheets = Sheets;
                if (sheets.Length == 0)
                {
                    return;
                }
                if (sheets.Length == 1 && sheets[0].MergedCells.Contains(this))
                {
                    sheets[0][_rowFrom, _colFrom].Value = value;
                    return;
                }
                foreach (XLSheet ws in sheets)
                {
                    for (int row = _rowFrom; row <= _rowTo; ++row)
                    {
                        for (int col = _colFrom; col <= _colTo; ++col)
                        {
                            ws[row, col].Value = value;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Walks the cells with GetCell and skips positions that return null. The first style found
        /// starts the result, and each later non-null style is folded into it with Merge. A range
        /// with no existing cells gives null.
        /// </summary>
        public XLStyle Style
        {
            get
            {
                if (Book == null)
                {
                    return null;
                }
                XLSheet[] sheets = Sheets;
                if (sheets.Length == 0)
                {
                    return null;
                }
                if (sheets.Length == 1 && sheets[0].MergedCells.Contains(this))
                {
                    return sheets[0][_rowFrom, _colFrom].Style;
                }

                XLStyle style = null;
                foreach (XLSheet ws in sheets)
                {
                    for (int row = _rowFrom; row <= _rowTo; ++row)
                    {
                        for (int col = _colFrom; col <= _colTo; ++col)
                        {
                            XLCell cell = ws.GetCell(row, col);
                            if (cell != null)
                            {
                                if (style == null)
                                {
                                    style = cell.Style;
                                }
                                else
                                {
                                    XLStyle newStyle = cell.Style;
                                    if (newStyle != null)
                                    {
                                        style = newStyle.Merge(style, false);
                                    }
                                }
                            }
                        }
                    }
                }

                return style;
            }
            set
            {
                if (Book == null)
                {
                    return;
                }
                XLSheet[] sheets = Sheets;
                if (sheets.Length == 0)
                {
                    return;
                }
                if (sheets.Length == 1 && sheets[0].MergedCells.Contains(this))
                {
                    sheets[0][_rowFrom, _colFrom].Style = value;
                    return;
                }
                foreach (XLSheet ws in sheets)
                {
                    for (int row = _rowFrom; row <= _rowTo; ++row)
                    {
                        for (int col = _colFrom; col <= _colTo; ++col)
                        {
                            ws[row, col].Style = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The sheet test runs only when the sheet has a book. Because the books are compared by
        /// reference, a range without a book rejects any sheet that has one. The row and column
        /// bounds are inclusive.
        /// </summary>
        public bool Contains(XLSheet sheet, int row, int col)
        {
            if (sheet != null && sheet.Book != null)
            {
                if ((object)sheet.Book != (object)Book)
                {
                    return false;
                }
                int sheetIndex = sheet.Book.Sheets.IndexOf(sheet);
                if (_sheetFrom > sheetIndex || sheetIndex > _sheetTo)
                {
                    return false;
                }
            }
            if (_rowFrom <= row && _rowTo >= row && _colFrom <= col && _colTo >= col)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// True when every bound of cr lies within this range, inclusive. The sheet span is
        /// compared only when both ranges have a book.
        /// </summary>
        public bool Contains(XLCellRange cr)
        {
            if (Book != null && cr.Book != null)
            {
                if ((object)cr.Book != (object)Book)
                {
                    return false;
                }
                if (_sheetFrom > cr.SheetFrom || _sheetTo < cr.SheetTo)
                {
                    return false;
                }
            }
            if (_rowFrom <= cr.RowFrom && _rowTo >= cr.RowTo && _colFrom <= cr.ColumnFrom && _colTo >= cr.ColumnTo)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Each axis overlaps unless one span ends before the other begins. For example, rows 1..3
        /// and 3..5 intersect at row 3.
        /// </summary>
        public bool Intersects(XLCellRange cr)
        {
            if (Book != null && cr.Book != null)
            {
                if ((object)Book != (object)cr.Book)
                {
                    return false;
                }
                if (_sheetFrom > cr.SheetTo || _sheetTo < cr.SheetFrom)
                {
                    return false;
                }
            }
            if (_rowFrom > cr.RowTo || _rowTo < cr.RowFrom)
            {
                return false;
            }
            if (_colFrom > cr.ColumnTo || _colTo < cr.ColumnFrom)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shallow copy, so the clone shares the same Book reference.
        /// </summary>
        internal XLCellRange Clone()
        {
            return (XLCellRange)this.MemberwiseClone();
        }

        internal void Union(XLCellRange cr)
        {
            if (Book != null && cr.Book != null)
            {
                // The sheet span only grows when both ranges belong to the same book. Ranges from
                // different books keep this range's sheets.
                if ((object)Book == (object)cr.Book)
                {
                    _sheetFrom = Math.Min(_sheetFrom, cr.SheetFrom);
                    _sheetTo = Math.Max(_sheetTo, cr.SheetTo);
                }
            }
            // Grows to the bounding box without calling Adjust. For example, rows 0..1 and columns
            // 0..1 joined with the single cell at row 3, column 3 give rows 0..3 and columns 0..3.
            _rowFrom = Math.Min(_rowFrom, cr.RowFrom);
            _rowTo = Math.Max(_rowTo, cr.RowTo);
            _colFrom = Math.Min(_colFrom, cr.ColumnFrom);
            _colTo = Math.Max(_colTo, cr.ColumnTo);
        }
        /// <summary>
        /// Works on copies of the end values: a sheet end below -1 becomes 0, and a negative row or
        /// column end becomes 0. A missing start takes that copy, and a start greater than the copy
        /// is swapped with it. For example, rows 3 and -1 become 0..3. The empty pair 0 and -1 is
        /// left unchanged. Sheets swap without checking reference types.
        /// </summary>
        internal void Adjust()
        {
            int sheetTo = _sheetTo;
            int rowTo = _rowTo;
            int colTo = _colTo;
            if (sheetTo < -1)
            {
                sheetTo = 0;
            }
            if (rowTo < 0)
            {
                rowTo = 0;
            }
            if (colTo < 0)
            {
                colTo = 0;
            }
            if (_sheetFrom < -1)
            {
                _sheetFrom = sheetTo;
            }
            if (_rowFrom < 0)
            {
                _rowFrom = rowTo;
            }
            if (_colFrom < 0)
            {
                _colFrom = colTo;
            }
            if (_sheetFrom > sheetTo)
            {
                _sheetTo = _sheetFrom;
                _sheetFrom = sheetTo;
            }
            if (_rowFrom > rowTo && _rowFromRef == _rowToRef)
            {
                _rowTo = _rowFrom;
                _rowFrom = rowTo;
            }
            if (_colFrom > colTo && _colFromRef == _colToRef)
            {
                _colTo = _colFrom;
                _colFrom = colTo;
            }
        }

        /// <summary>
        /// Quotes names that contain a space or a dash. For example, My Sheet becomes 'My Sheet'.
        /// </summary>
        internal static string GetName(string name)
        {
            if (name.IndexOf(' ') != -1 || name.IndexOf('-') != -1)
            {
                return '\'' + name + '\'';
            }
            return name;
        }
    }
}
