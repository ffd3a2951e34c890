/*
 * Parses and renders cell addresses, and keeps the rows of a sheet. CellReference turns A1 text
 * such as "$B$3" into a zero-based row and column with absolute or relative flags, and writes them
 * back as A1 text or as R1C1 text relative to a base cell. AreaReference splits text on ':' into
 * CellReferences and tests whether a cell lies inside a two-corner area. XLRowCollection is a
 * sheet's row list. It grows when indexed past its end, enforces the book's row limit and
 * single-sheet ownership, and loads and saves ROWINFO records.
 */
using System;
using System.Collections;
using System.Text;

namespace C1.C1Excel
{
// ***** CELLREFERENCE **********************************************************

    /// <summary>
    /// This struct holds information about reference of one cell.
    /// </summary>
    internal class CellReference
    {
        /// <summary>
        /// Zero-based indexes, where -1 means that part was missing from the text. For example, "B"
        /// alone leaves the row at -1.
        /// </summary>
        private int _row, _col;
        private ReferenceType _rowRef;
        private ReferenceType _colRef;

        /// <summary>
        /// Separate splits the text into letters and digits, and a leading '$' on either part marks
        /// that part absolute. For example, "$B$3" splits into "$B" and "$3", giving column 1 and
        /// row 2, both absolute.
        /// </summary>
        public CellReference(string cellRef)
        {
            _rowRef = _colRef = ReferenceType.Relative;
            _row = _col = -1;

            string[] parts = Separate(cellRef);

            // get column reference and index
            string col = parts[0];
            // The '$' is stripped only when something follows it.
            if (col.Length > 1 && col[0] == '$')
            {
                _colRef = ReferenceType.Absolute;
                col = col.Substring(1);
            }
            if (col.Length > 0)
            {
                _col = ColumnToInteger(col);
            }

            // get row reference and index
            string row = parts[1];
            if (row.Length > 1 && row[0] == '$')
            {
                _rowRef = ReferenceType.Absolute;
                row = row.Substring(1);
            }
            if (row.Length > 0)
            {
                // Rows are 1-based in the text. Convert.ToInt32 throws FormatException for
                // non-digit text.
                _row = Convert.ToInt32(row) - 1;
            }
        }

        public CellReference(int row, int col)
        {
            _rowRef = _colRef = ReferenceType.Relative;
            _row = row;
            _col = col;
        }

        public CellReference(int row, int col, ReferenceType rr, ReferenceType cr)
        {
            _row = row;
            _col = col;
            _rowRef = rr;
            _colRef = cr;
        }

        public int Row
        {
            get { return _row; }
            set { _row = value; }
        }

        public int Column
        {
            get { return _col; }
            set { _col = value; }
        }

        public ReferenceType RowRef
        {
            get { return _rowRef; }
            set { _rowRef = value; }
        }

        public ReferenceType ColumnRef
        {
            get { return _colRef; }
            set { _colRef = value; }
        }

        /// <summary>
        /// Takes an R1C1 reference such as "R[2]C3" and a base cell (row 10, col 0), and gives
        /// "$C13": bracketed parts are added to the base, and plain numbers get a '$' in front.
        /// </summary>
        public static string ToA1Format(string cellRef, int row, int col)
        {
            // we are shifting cells in relative manner
            // convert "R[12]C[7]:R10C[6]" into "V13:K10"

            int i = cellRef.IndexOf('C', 1); // find the C cell character

            StringBuilder s = new StringBuilder();

            int colInt;
            // The text after the 'C' is the column. A bracketed value is an offset from the base
            // column, so "C[-1]" with base column 5 gives 4, or "E". A plain value is 1-based and
            // absolute.
            if (BracketValue(cellRef.Substring(i + 1), out colInt))
            {
                colInt += col; // relative address, resolv the relativity
            }
            else
            {
                s.Append('$'); // absolute address
                colInt--; // absolute values are 1-based
            }
            s.Append(ColumnToString(colInt));

            int rowInt;
            // The row is the text between the leading 'R' and the 'C'. The IndexOf search starts
            // at 1 so that it skips that leading 'R'.
            if (BracketValue(cellRef.Substring(1, i - 1), out rowInt))
            {
                rowInt += row; // relative address, resolv the relativity
            }
            else
            {
                s.Append('$'); // absolute address
                rowInt--; // absolute values are 1-based
            }
            // rowInt is zero-based at this point, so one is added back for the 1-based A1 text.
            s.Append(rowInt + 1);

            return s.ToString();
        }

        /// <summary>
        /// Relative parts are written as bracketed offsets from the base cell, and absolute parts
        /// as plain 1-based numbers. For example, a relative cell at row 12, column 2 with base
        /// (10, 0) gives "R[2]C[2]", and an absolute row 12 gives "R13".
        /// </summary>
        public string ToR1Format(int row, int col)
        {
            StringBuilder sb = new StringBuilder();
            // R<relativ_row>C<relativ_col>:R<relativ_row>C<relativ_col>
            sb.Append('R');
            if (_rowRef == ReferenceType.Relative)
            {
                sb.Append('[');
                // The offset is worked out as own position minus base, and a zero offset is
                // written as "[]".
                int offset = _row - row;
                if (offset != 0) sb.Append(offset);
                sb.Append(']');
            }
            else
            {
                sb.Append(_row + 1);
            }

            sb.Append('C');
            if (_colRef == ReferenceType.Relative)
            {
                sb.Append('[');
                int offset = _col - col;
                if (offset != 0) sb.Append(offset);
                sb.Append(']');
            }
            else
            {
                // An absolute column is written as a number, not as letters.
                sb.Append(_col + 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// A part with a negative index is left out, so a column-only reference prints just "B".
        /// Row 2 and column 1, both absolute, print "$B$3".
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();

            if (_col >= 0)
            {
                if (_colRef == ReferenceType.Absolute) result.Append('$');
                result.Append(ColumnToString(_col));
            }

            if (_row >= 0)
            {
                if (_rowRef == ReferenceType.Absolute) result.Append('$');
                result.Append((_row + 1).ToString());
            }

            return result.ToString();
        }

        // ** static helpers

        private static string[] Separate(string cellRef)
        {
            string[] r = new string[2];

            char[] ch = cellRef.ToCharArray();
            int i = 0;
            for (bool first = true; i < ch.Length; ++i, first = false)
			{
                if (Char.IsDigit(ch[i]) || (ch[i] == '$' && (!first || (i + 1 < ch.Length && Char.IsDigit(ch[i + 1])))))
                    break;
			}

            r[0] = cellRef.Substring(0, i);
            r[1] = cellRef.Substring(i);

            return r;
        }

        /// <summary>
        /// Strips the first and last characters when the text starts with '[' and returns true. For
        /// example, "[-2]" gives -2 and true, and "5" gives 5 and false.
        /// </summary>
        private static bool BracketValue(string s, out int n)
        {
            bool relative = false;
            if (s[0] == '[')
            {
                relative = true;
                s = s.Substring(1, s.Length - 2);
            }

            n = Convert.ToInt32(s);
            return relative;
        }

        /// <summary>
        /// Zero-based index to letters in bijective base 26: 0 is "A", 25 is "Z", and 26 gives 'A',
        /// then i becomes 1 and is decremented to 0, giving 'A' again, so "AA".
        /// </summary>
        internal static string ColumnToString(int col)
        {
            int i = col;

            StringBuilder buff = new StringBuilder();

            // convert an int value to a column letters system
            // e.q. 24 -> "Y", 27 -> "AB"

            while (true)
            {
                char v = (char)((i % 26) + 65);
                buff.Insert(0, v);

                i = i / 26;
                if (i == 0) break;
                i--;
            }

            return buff.ToString();
        }

        /// <summary>
        /// Letters are read as uppercase, with 'A' through 'Z' counting 1 through 26. The rightmost
        /// letter adds its value, and the next letter adds its value times 26. For example, "AB"
        /// gives 2 + 26 = 28, and minus one is 27.
        /// </summary>
        internal static int ColumnToInteger(string colRef)
        {
            int L = colRef.Length;

            int result = 0;
            int power = 0;
            for (int i = L - 1; i > -1; --i)
            {
                int num = Convert.ToInt32(colRef[i]);
                if (power == 0)
                {
                    result = result + (num - 64);
                }
                else
                {
                    result = result + ((num - 64) * power * 26);
                }

                power++;
            }

            return result - 1;
        }
    }

// ***** AREAREFERENCE **********************************************************

    /// <summary>
    /// Holds informations about reference to the range of cells.
    /// </summary>
    internal class AreaReference
    {
        /// <summary>
        /// The first element is one corner and the second the other. Text without ':' gives a
        /// single element.
        /// </summary>
        CellReference[] _cells;

        /// <summary>
        /// ":B2" splits into ["", "B2"], and the empty part becomes a CellReference with row and
        /// column both -1.
        /// </summary>
        public AreaReference(string areaRef)
        {
            // AreaRef can contains i.e. "B2" or ":B2" or "B2:B7"
            string[] parts = Separate(areaRef);

            int D = parts.Length;
            _cells = new CellReference[D];
            for (int i = 0; i < D; ++i)
            {
                _cells[i] = new CellReference(parts[i]);
            }
        }

        public AreaReference(CellReference[] cells)
        {
            _cells = cells;
        }

        public int Dimension
        {
            get { return _cells.Length; }
        }

        public CellReference[] CellReferences
        {
            get { return _cells; }
            set { _cells = value; }
        }

        public bool Contains(int row, int col)
        {
            int dummy;
            return Contains(row, col, out dummy);
        }

        /// <summary>
        /// Needs two corners, so a single-cell area always returns false. The test is inclusive and
        /// treats the first corner as the top-left one. delta is the row offset plus the column
        /// offset from that corner. For example, in B2:D5 the cell at row 3, column 2 gives 2 + 1 =
        /// 3.
        /// </summary>
        public bool Contains(int row, int col, out int delta)
        {
            delta = int.MaxValue;

            if (_cells.Length < 2) 
                return false;

            CellReference cell1 = _cells[0];
            CellReference cell2 = _cells[1];

            if (row >= cell1.Row && row <= cell2.Row && col >= cell1.Column && col <= cell2.Column)
            {
                delta = (row - cell1.Row) + (col - cell1.Column);
                return true;
            }

            return false;
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();

            for (int i = 0; i < Dimension; ++i)
            {
                if (i > 0) result.Append(':');
                result.Append(_cells[i].ToString());
            }

            return result.ToString();
        }

        // ** static helpers

        private static string[] Separate(string areaRef)
        {
            return areaRef.Split(':');
        }
    }

// ***** XLROW **************************************************************

    internal class XLRowCollection : ICollection
    {
        private XLSheet _sheet;
        private ArrayList _list;
        /// <summary>
        /// Number of frozen rows. The setter keeps it at zero or more.
        /// </summary>
        private int _frozen;

        internal XLRowCollection(XLSheet sheet)
        {
            _sheet = sheet;
            _list = new ArrayList();
        }

        #region ** ICollection
        int ICollection.Count
        {
            get { return _list.Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return _list.IsSynchronized; }
        }

        object ICollection.SyncRoot
        {
            get { return _list.SyncRoot; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            _list.CopyTo(array, index);
        }
        #endregion

        #region ** IEnumerable
        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        #endregion

        #region ** Additional list methods

        public C1XLBook Book
        {
            get { return _sheet.Book; }
        }
        
        public int Count
        {
            get { return _list.Count; }
        }

        public XLSheet Sheet
        {
            get { return _sheet; }
        }

        /// <summary>
        /// Also resets the frozen count, since no rows remain.
        /// </summary>
        public void Clear()
        {
            _list.Clear();
            _frozen = 0;
        }

        public XLRow Add()
        {
            return Insert(Count);
        }

        public XLRow Add(XLRow row)
        {
            return Insert(Count, row);
        }

        public XLRow Insert(int index)
        {
            return Insert(index, new XLRow());
        }

        public bool Contains(XLRow row)
        {
            return _list.Contains(row);
        }

        public int IndexOf(XLRow row)
        {
            return _list.IndexOf(row);
        }

        /// <summary>
        /// For an index out of range, the direct call on the list is made only so that ArrayList
        /// throws its ArgumentOutOfRangeException. In range, the row is fetched and removed by
        /// reference.
        /// </summary>
        public XLRow RemoveAt(int index)
        {
            if (index < 0 || index >= Count)
                _list.RemoveAt(index); // throw an exception
            return Remove(this[index]);
        }

        /// <summary>
        /// The row limit is checked before anything else. A row owned by a sheet is refused when
        /// this list or its owner's list still holds it. Remove does not clear _sheet, so a removed
        /// row passes both checks and can be reattached.
        /// </summary>
        public XLRow Insert(int index, XLRow row)
        {
            if (Count >= Book.MaxRows)
            {
                string ex = C1.Util.Localization.C1Localizer.GetString("Maximum number of rows exceeded ({0:N0}).");
                ex = string.Format(ex, Book.MaxRows);
                throw new ArgumentException(ex);
            }

            if (row._sheet != null)
            {
                if (_list.Contains(row))
                    throw new ArgumentException(C1.Util.Localization.C1Localizer.GetString("Row is already a member of this sheet."));

                if (row._sheet.Rows.Contains(row))
                    throw new ArgumentException(C1.Util.Localization.C1Localizer.GetString("Row belongs to another sheet."));
            }

            row._sheet = _sheet;
            _list.Insert(index, row);
            return row;
        }
        public XLRow Remove(XLRow row)
        {
            _list.Remove(row);
            return row;
        }
        /// <summary>
        /// Reading past the end appends new empty rows up to the index, so a read can grow the
        /// collection and can throw once MaxRows is reached. For example, Count 3 and index 5 adds
        /// rows 3, 4 and 5.
        /// </summary>
        public XLRow this[int index]
        {
            get
            {
                while (Count <= index) Add();
                return (XLRow)_list[index];
            }
        }

        public int Frozen
        {
            get { return _frozen; }
            set { _frozen = Math.Max(0, value); }
        }

        #endregion
        
        /// <summary>
        /// Each row is cloned and given the new sheet, and the clone is added straight to the inner
        /// list, so the row-limit and ownership checks in Insert are not applied.
        /// </summary>
        internal XLRowCollection Clone(XLSheet sheet)
        {
            XLRowCollection r = new XLRowCollection(sheet);
            r.Frozen = Frozen;
            for (int i = 0; i < Count; ++i)
            {
                XLRow row = this[i].Clone();
                row._sheet = sheet;
                r._list.Add(row);
            }
            return r;
        }

        
        /// <summary>
        /// Reads the ROWINFO fields in record order. The row is fetched through the indexer, so any
        /// missing rows up to it are created.
        /// </summary>
        internal void Load(BiffReader br)
        {
            int Index = br.ReadUInt16();
            int colFirst = br.ReadUInt16();
            int colLast = br.ReadUInt16();
            int height = br.ReadUInt16();
            int notUsed1 = br.ReadInt32();
            int flags = br.ReadUInt16();
            int ixfe = br.ReadIXFE();

            XLRow row = _sheet.Rows[Index];

            // !!! Non-Standard Height !!! Bit 31
            if ((height & 0x8000) == 0 && height != _sheet.DefaultRowHeight)
                row.Height = height;

            if ((flags & 0x0020) != 0)
                row.Visible = false;

            // When the style bit is set, the XF index is tried as read and then with only its low
            // 12 bits. For example, 0x1010 falls back to 0x010, which is 16. Index 0 is never
            // applied.
            if ((flags & 0x0080) != 0)
            {
                if (ixfe > 0 && ixfe < _sheet.Book._styles.Count)
                    row.Style = _sheet.Book._styles[ixfe] as XLStyle;
                else
                {
                    ixfe = ixfe & 0x0FFF;
                    if (ixfe > 0 && ixfe < _sheet.Book._styles.Count)
                        row.Style = _sheet.Book._styles[ixfe] as XLStyle;
                }
            }
        }

        internal void Save(BiffWriter bw)
        {
            for (int r = 0; r < Count; ++r)
                SaveRow(bw, r);
        }

        /// <summary>
        /// Skips a row that has no style, no height and is visible when the sheet has no columns.
        /// The height word is the sheet default with bit 15 set, or the row's own height kept to 15
        /// bits. For example, height 300 on a visible row with no style gives height 300 and flags
        /// 0x0140.
        /// </summary>
        internal void SaveRow(BiffWriter bw, int rowIndex)
        {
            XLRow row = _sheet.Rows[rowIndex];
            int columnCount = _sheet.Columns.Count;

            if (columnCount == 0 && row.Style == null && row.Height < 0 && row.Visible)
                return;

            // row height
            int rowHeight = _sheet._defRowHeight | 0x8000;
            if (row._height >= 0)
                rowHeight = row._height & 0x7fff;

            // row flags
            int flags = 0x0100;
            if (row._hidden)
                flags |= 0x0020; 
            if (row._height >= 0)
                flags |= 0x0040; // user set heigh
            if (row._style != null)
                flags |= 0x0080; // user set fix format 

            // The record is written only when the row's flags differ from the sheet's default row
            // flags or the row has a positive height.
            if (flags != _sheet._defRowHeightFlags || row._height > 0)
            {
                bw.Open(BiffCode.ROWINFO);
                bw.Write((ushort)rowIndex); // index of this row
                bw.Write((ushort)0);        // tiny speedup, don't write empty row at begin
                // The sheet's column count is written as the end of the row's column span.
                bw.Write((ushort)columnCount); // first empty row at the end
                bw.Write((ushort)(rowHeight));
                bw.Write((uint)0);          // not used
                bw.Write((ushort)flags);    // various flags
                bw.Write((ushort)row._ixfe);  // XF index for out-of-the-cell content, e.g. drawing or border-left
                bw.Close();
            }
        }
    }
}
