/*
 * Holds one worksheet cell's value, style, XF index, hyperlink text and formula, and converts
 * cells to and from BIFF records. Reading starts at Read, which sends single-cell records to
 * ReadSingleCell and MULRK/MULBLANK runs to ReadMultiCell. Both of those end in StoreCell, which
 * turns date-formatted numbers into DateTime values and fills the sheet's cell. Writing starts at
 * WriteRecord, which tries a MULBLANK run, then a MULRK run, and otherwise falls back to
 * WriteSingleCell, returning how many columns it consumed. Error values travel as Exception
 * objects whose message holds the error text, mapped to BIFF codes by GetErrorValue and
 * GetErrorCode, while DateTime values pass through FromExcelDate and ToExcelDate.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace C1.C1Excel
{
    internal class XLCell
    {
        /// <summary>
        /// Cell content: a string, number, bool, DateTime, Exception for an error value, or null;
        /// types outside these are written as text.
        /// </summary>
        internal object _value;
        /// <summary>
        /// Style object looked up from the book's style table; StoreCell sets it from the XF index
        /// of the record being read.
        /// </summary>
        internal XLStyle _style;
        /// <summary>
        /// XF index written into every cell record; zero makes the writers fall back to the row's
        /// and then the column's index.
        /// </summary>
        internal int _ixfe;
        /// <summary>
        /// Hyperlink text; null or empty means no HLINK record is written for this cell.
        /// </summary>
        internal string _link;
        /// <summary>
        /// Parsed formula; null marks a plain value cell, and the Value setter resets it to null.
        /// </summary>
        internal BiffFormula _formula;

        internal XLCell()
        {
        }

        #region Public APIs
        /// <summary>
        /// For formula cells the getter returns the cached result. Assigning through the setter
        /// turns the cell into a plain value by dropping the formula.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set 
            {
                _value = value; 
                _formula = null;
            }
        }

        #region ** Multithread

        internal XLStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }

        #endregion

        /// <summary>
        /// Setting a link also copies the link text into the value when the cell is empty, so the
        /// link shows as text; an existing value is kept.
        /// </summary>
        public string Hyperlink 
        {
            get { return _link; }
            set 
            { 
                _link = value;
                if (_value == null)
                {
                    _value = value;
                }
            }
        }

        /// <summary>
        /// The getter returns an empty string rather than null when there is no formula. The setter
        /// removes the formula for null or empty text and otherwise parses the text with
        /// BiffFormula.
        /// </summary>
        public string Formula
        {
            get 
            { 
                if (_formula == null)
                {
                    return string.Empty;
                }
                return _formula.Text;
            }
            set 
            { 
                _formula = (string.IsNullOrEmpty(value)) ? null : new BiffFormula(value);
            }
        }
        #endregion

        #region ** Multithread
        /// <summary>
        /// Goes through the Value setter, so any formula on the cell is removed as well.
        /// </summary>
        public void SetValue(object value, XLStyle style)
        {
            Value = value;
            Style = style;
        }

        #endregion
        /// <summary>
        /// MemberwiseClone copies the fields, so style, formula and link references are shared with
        /// the original; only an ICloneable value is replaced by the result of its Clone.
        /// </summary>
        internal XLCell Clone()
        {
            // clone object
            XLCell cell = (XLCell)MemberwiseClone();

            // make sure we clone our inner objects as well
            if (_value is ICloneable)
            {
                cell._value = ((ICloneable)_value).Clone();
            }

            // done
            return cell;
        }

        #region Reading/Writing
        /// <summary>
        /// Dispatches on the record code; records with codes not listed here are ignored.
        /// </summary>
        internal static void Read(XLSheet sheet, BiffReader br)
        {
            // single cell?
            switch (br.Code)
            {
                case BiffCode.LABELSST:
                case BiffCode.BLANK:
                case BiffCode.NUMBER:
                case BiffCode.LABEL:
                case BiffCode.BOOLERR:
                case BiffCode.RK:
                case BiffCode.FORMULA:
                    ReadSingleCell(sheet, br);
                    break;
                case BiffCode.MULRK:
                case BiffCode.MULBLANK:
                    ReadMultiCell(sheet, br);
                    break;
            }
        }
        /// <summary>
        /// Returns how many consecutive columns starting at colIndex it wrote, always at least 1,
        /// and the caller should advance by that count. For example, if columns 2 to 4 of the row
        /// are blank, one MULBLANK record covers them and 3 is returned.
        /// </summary>
        internal static int WriteRecord(XLSheet sheet, BiffWriter bw, int rowIndex, int colIndex)
        {
            // try blank cells
            int count = GetMulBlankCount(sheet, rowIndex, colIndex);
            // A run of a single cell falls through to the next attempt, because MULBLANK and MULRK
            // are only used for two or more cells.
            if (count > 1)
            {
                // MULBLANK layout: row, first column, one XF index per cell, then the last column.
                bw.Open(BiffCode.MULBLANK);
                bw.Write((Int16)rowIndex);
                bw.Write((Int16)colIndex);
                for (int i = 0; i < count; i++)
                {
                    XLCell cell = sheet.GetCell(rowIndex, colIndex + i);
                    // XF index fallback order: the cell's own index, then the row's, then the
                    // column's; zero if all three are zero.
                    int ixfe = (cell != null) ? cell._ixfe : 0;
                    if (ixfe == 0)
                        ixfe = sheet.Rows[rowIndex]._ixfe;
                    if (ixfe == 0)
                        ixfe = sheet.Columns[colIndex + i]._ixfe;
                    bw.Write((UInt16)ixfe);
                }
                // Last column is first plus count minus one, e.g. 2 + 3 - 1 = 4.
                bw.Write((Int16)(colIndex + count - 1));
                bw.Close();

                // return cells written
                return count;
            }

            // try mul-RK cells
            count = GetMulRKCount(sheet, rowIndex, colIndex);
            if (count > 1)
            {
                // MULRK layout: row, first column, then for each cell its XF index followed by a
                // 4-byte RK value, then the last column.
                bw.Open(BiffCode.MULRK);
                bw.Write((Int16)rowIndex);
                bw.Write((Int16)colIndex);
                for (int i = 0; i < count; i++)
                {
                    XLCell cell = sheet.GetCell(rowIndex, colIndex + i);
                    int ixfe = (cell != null) ? cell._ixfe : 0;
                    if (ixfe == 0)
                        ixfe = sheet.Rows[rowIndex]._ixfe;
                    if (ixfe == 0)
                        ixfe = sheet.Columns[colIndex + i]._ixfe;
                    bw.Write((UInt16)ixfe);
                    // GetMulRKCount has already checked that each cell in the run exists and holds
                    // an integer that fits RK, so this conversion is exact; for example 5 becomes
                    // 5 << 2 | 2 = 22.
                    Double number = Convert.ToDouble(cell.Value);
                    Int32 rk = (Int32)(Int32)number << 2 | 0x0002;
                    bw.Write(rk);
                }
                bw.Write((Int16)(colIndex + count - 1));
                bw.Close();

                // return cells written
                return count;
            }

            // write single cell
            WriteSingleCell(sheet, bw, rowIndex, colIndex);

            // return count
            return 1;
        }
        /// <summary>
        /// Counts consecutive cells from colIndex that have no value, formula or hyperlink, stopping
        /// at the column count. Missing cells count as blank. A count of 1 or less means no MULBLANK
        /// record is written.
        /// </summary>
        static int GetMulBlankCount(XLSheet sheet, int rowIndex, int colIndex)
        {
            int i = colIndex;
            for (; i < sheet.Columns.Count; i++)
            {
                XLCell cell = sheet.GetCell(rowIndex, i);
                if (cell != null && (cell == null || cell.Value != null || cell._formula != null || cell.Hyperlink != null))
                {
                    break;
                }
            }
            return i - colIndex;
        }
        /// <summary>
        /// Counts consecutive cells from colIndex that exist, hold an RK-encodable number and have
        /// no hyperlink, stopping at the column count. Hyperlinked cells end the run so that
        /// WriteSingleCell writes their HLINK record.
        /// </summary>
        static int GetMulRKCount(XLSheet sheet, int rowIndex, int colIndex)
        {
            int i = colIndex;
            for (; i < sheet.Columns.Count; i++)
            {
                XLCell cell = sheet.GetCell(rowIndex, i);
                if (cell == null || !cell.IsRKValue || cell.Hyperlink != null)
                {
                    break;
                }
            }
            return i - colIndex;
        }
        /// <summary>
        /// True only for formula-free numeric cells whose value, converted to Double, survives RK
        /// integer encoding; strings, bools and DateTime values never qualify.
        /// </summary>
        bool IsRKValue
        {
            get
            {
                if (_formula != null)
                {
                    return false;
                }
                if (   _value is byte    || _value is sbyte   
                    || _value is Int16   || _value is UInt16  
                    || _value is Int32   || _value is UInt32   
                    || _value is Int64   || _value is UInt64  
                    || _value is Single  || _value is Double  
                    || _value is Decimal)
                {
                    Double number = Convert.ToDouble(_value);
                    return IsValidRK(number);
                }
                return false;
            }
        }
        /// <summary>
        /// Encodes the value as a 30-bit integer RK: it shifts left two bits and sets bit 1
        /// (integer flag) with bit 0 clear (no division by 100), then shifts back and compares. For
        /// example, 5 gives 22, and 22 &gt;&gt; 2 = 5 is valid; 2.5 truncates to 2, and 2 != 2.5;
        /// 2^30 loses its bits in the shift and compares as 0.
        /// </summary>
        static bool IsValidRK(Double number)
        {
            int rk = (int)number << 2 | 0x0002;
            return number == rk >> 2;
        }
        /// <summary>
        /// Writes the cell at rowIndex, colIndex as an optional HLINK record followed by one cell
        /// record, plus SHRFMLA/STRINGRESULT for formulas. It writes nothing when the row has no
        /// cell list or the cell is missing. The record type is chosen in this order: formula,
        /// blank, string, number, bool, DateTime, Exception, then anything else as text.
        /// </summary>
        static void WriteSingleCell(XLSheet sheet, BiffWriter bw, int rowIndex, int colIndex)
        {
            XLRow row = sheet.Rows[rowIndex];
            if (row._cells == null || colIndex >= row._cells.Count)
            {
                return;
            }
            XLCell cell = row._cells[colIndex] as XLCell;
            if (cell == null)
            {
                return;
            }
            // Grows a rectangle of cells with the same link text, first rightward along the row,
            // then downward while every column of that width matches. Matched cells get their link
            // set to null, so they emit no HLINK of their own when they are written later. For
            // example, if A1, B1, A2 and B2 share one link, one HLINK is written with 2 rows and 2
            // columns.
            if (cell.Hyperlink != null && cell.Hyperlink.Length > 0)
            {
                // add same-row adjacent cells
                int colCount = 1;
                for (int col = colIndex + 1; col < sheet.Columns.Count; col++)
                {
                    if (!cell.Hyperlink.Equals(sheet[rowIndex, col].Hyperlink))
                    {
                        break;
                    }
                    sheet[rowIndex, col].Hyperlink = null;
                    colCount++;
                }

                // add additional rows
                int rowCount = 1;
                for (int row_ = rowIndex + 1; row_ < sheet.Rows.Count; row_++)
                {
                    int count = 0;
                    for (int col = colIndex; col < colIndex + colCount; col++)
                    {
                        if (cell.Hyperlink.Equals(sheet[row_, col].Hyperlink))
                        {
                            count++;
                        }
                    }
                    // A row with any mismatched column ends the downward scan, which keeps the
                    // linked block rectangular.
                    if (count != colCount)
                    {
                        break;
                    }
                    for (int col = colIndex; col < colIndex + colCount; col++)
                    {
                        sheet[row_, col].Hyperlink = null;
                    }
                    rowCount++;
                }

                // write link anchor
                XLHyperlink link = new XLHyperlink(rowIndex, colIndex, rowCount, colCount, cell.Hyperlink);
                bw.Open(BiffCode.HLINK);
                link.Save(bw);
                bw.Close();
            }

            // do not write empty cells unless they're formatted
            object val = cell.Value;
            // Empty cells, and cells holding images or shapes, are skipped unless they carry a
            // formula or a style; without a formula, a BLANK record keeps their formatting.
            if ((val == null || val == DBNull.Value || val.Equals(string.Empty) || val is Image || val is XLShape)
                && cell.Style == null && cell._formula == null)
            {
                return;
            }

            // get style (row/column style if necessary)
            int ixfe = cell._ixfe;
            if (ixfe == 0)
                ixfe = sheet.Rows[rowIndex]._ixfe;
            if (ixfe == 0)
                ixfe = sheet.Columns[colIndex]._ixfe;

            // if there is a formula, export it as a formula
            if (cell._formula != null && cell._formula.Data != null)
            {
                if (cell._formula._book == null)
                {
                    cell._formula._book = sheet.Book;
                }
                byte[] data = cell._formula.Data;
                if (data == null)
                {
                    return;
                }

                // write cell
                bw.Open(BiffCode.FORMULA);
                bw.Write((UInt16)rowIndex);
                bw.Write((UInt16)colIndex);
                bw.Write((UInt16)ixfe);
                if (val is string)
                {
                    // A string result has only its type here; the text itself goes into the
                    // STRINGRESULT record written after the formula.
                    bw.Write((byte)0x00);
                    bw.Write((byte)0x00);
                    bw.Write(0); //  we may be wrong sometime
                    bw.Write((UInt16)0xFFFF);
                }
                else if (val is bool)
                {
                    bw.Write((byte)0x01);
                    bw.Write((byte)0x00);
                    bw.Write((byte)(((bool)val) ? 1 : 0));
                    bw.Write((UInt16)0x0000);
                    bw.Write((byte)0x00);
                    bw.Write((UInt16)0xFFFF);
                }
                else if (val is Exception)
                {
                    val = GetErrorCode((Exception)val);
                    bw.Write((byte)0x02);
                    bw.Write((byte)0x00);
                    bw.Write((byte)val);
                    bw.Write((UInt16)0x0000);
                    bw.Write((byte)0x00);
                    bw.Write((UInt16)0xFFFF);
                }
                else if (val == null)
                {
                    bw.Write((byte)0x03);
                    bw.Write((byte)0x00);
                    bw.Write(0); //  we may be wrong sometime
                    bw.Write((UInt16)0xFFFF);
                }
                else if(val is DateTime)
                {
                    bw.Write(ToExcelDate((DateTime)val));//  we may be wrong sometime
                }
                else
                {
                    bw.Write(Convert.ToDouble(val));
                }

                bw.Write((UInt16)cell._formula.Options);
                bw.Write(0); //  we may be wrong sometime
                bw.Write(data);
                bw.Close();

                // done
                if (cell._formula.SharedData != null)
                {
                    bw.Open(BiffCode.SHRFMLA);
                    bw.Write(cell._formula.SharedData);
                    bw.Close();
                }
                if (val is string)
                {
                    bw.Open(BiffCode.STRINGRESULT);
                    bw.Write((string)val);
                    bw.Close();
                }
                return;
            }

            // cell is empty?
            if (val == null || val == DBNull.Value || val.Equals(string.Empty) || val is Image || val is XLShape)
            {
                bw.Open(BiffCode.BLANK);
                bw.Write((UInt16)rowIndex);
                bw.Write((UInt16)colIndex);
                bw.Write((UInt16)ixfe);
                bw.Close();
                return;
            }

            // cell is a string?
            if (val is string)
            {
                // must be in SST table or diverted into LABEL
                int index = sheet.Book._sst.IndexOf(val);
                // Strings found in the book's shared string table are written as an index in
                // LABELSST; strings not found are written inline as LABEL.
                if (index > -1)
                {
                    bw.Open(BiffCode.LABELSST);
                    bw.Write((UInt16)rowIndex);
                    bw.Write((UInt16)colIndex);
                    bw.Write((UInt16)ixfe);
                    bw.Write((Int32)index);
                    bw.Close();
                    return;
                }

                bw.Open(BiffCode.LABEL);
                bw.Write((UInt16)rowIndex);
                bw.Write((UInt16)colIndex);
                bw.Write((UInt16)ixfe);
                bw.Write((string)val);
                bw.Close();
                return;
            }

            // cell is a number (may fit in RK) ?
            if (val is byte    || val is sbyte   || 
                val is Int16   || val is UInt16  || 
                val is Int32   || val is UInt32  || 
                val is Int64   || val is UInt64  || 
                val is Single  || val is Double  || 
                val is Decimal)
            {
                // Converts through Decimal only for values inside Decimal's range; the existing
                // comment below covers the reason.
                if (val is Single && Math.Abs((Single)val) < (Single)Decimal.MaxValue)
                {
                    // Going through Decimal keeps the value the float displays. For example, 0.1f
                    // becomes 0.1 instead of 0.100000001490116. NaN, infinity and floats past the
                    // Decimal range go straight to Double.
                    val = Convert.ToDecimal(val);
                }
                Double number = Convert.ToDouble(val);
                if (Double.IsNaN(number) || Double.IsInfinity(number))
                {
                    // NaN becomes error code 0x24 and infinity becomes 0x07, which GetErrorValue
                    // reads back as #NUM! and #DIV/0!. The second BOOLERR byte set to 1 marks the
                    // record as an error.
                    Int32 err = (Double.IsNaN(number)) ? 0x24 : 0x07;
                    bw.Open(BiffCode.BOOLERR);
                    bw.Write((UInt16)rowIndex);
                    bw.Write((UInt16)colIndex);
                    bw.Write((UInt16)ixfe);
                    bw.Write((byte)err);
                    bw.Write((byte)0x01);
                    bw.Close();
                    return;
                }
                // Integers that fit RK use the 4-byte RK record, and other numbers use the 8-byte
                // NUMBER record. For example, 3.0 is written as RK 14, while 3.5 goes to NUMBER.
                if (IsValidRK(number))
                {
                    Int32 rk = (Int32)number << 2 | 0x0002;
                    bw.Open(BiffCode.RK);
                    bw.Write((UInt16)rowIndex);
                    bw.Write((UInt16)colIndex);
                    bw.Write((UInt16)ixfe);
                    bw.Write(rk);
                    bw.Close();
                    return;
                }
                bw.Open(BiffCode.NUMBER);
                bw.Write((UInt16)rowIndex);
                bw.Write((UInt16)colIndex);
                bw.Write((UInt16)ixfe);
                bw.Write(number);
                bw.Close();
                return;
            }

            // cell is a bool?
            if (val is bool)
            {
                // BOOLERR with flag byte 0 holds a bool, stored as 1 or 0.
                val = (byte)(((bool)val) ? 1 : 0);
                bw.Open(BiffCode.BOOLERR);
                bw.Write((UInt16)rowIndex);
                bw.Write((UInt16)colIndex);
                bw.Write((UInt16)ixfe);
                bw.Write((byte)val);
                bw.Write((byte)0x00);
                bw.Close();
                return;
            }


            // cell is a DateTime?
            if (val is DateTime)
            {
                // A DateTime is written as a serial number in a NUMBER record; StoreCell turns it
                // back into a DateTime only when the style is a date format.
                val = ToExcelDate((DateTime)val);//  we may be wrong sometime
                bw.Open(BiffCode.NUMBER);
                bw.Write((UInt16)rowIndex);
                bw.Write((UInt16)colIndex);
                bw.Write((UInt16)ixfe);
                bw.Write((double)val);
                bw.Close();
                return;
            }

            // cell is an error?
            if (val is Exception)
            {
                // Error values become BOOLERR records with the code from GetErrorCode and the
                // error flag set.
                val = GetErrorCode((Exception)val);
                bw.Open(BiffCode.BOOLERR);
                bw.Write((UInt16)rowIndex);
                bw.Write((UInt16)colIndex);
                bw.Write((UInt16)ixfe);
                bw.Write((byte)val);
                bw.Write((byte)0x01);
                bw.Close();
                return;
            }

            // in other cases, always export data into text cell
            // (override format string to preserve what we see on screen)
            XLStyle style = cell.Style;
            // Anything else is written as text: an IFormattable value with a non-empty style
            // format uses that format and the invariant culture, and other values use plain
            // ToString.
            val = (val is IFormattable && style != null && style.Format != null && style.Format.Length > 0)
                ? ((IFormattable)val).ToString(style.Format, CultureInfo.InvariantCulture)
                : val.ToString();
            bw.Open(BiffCode.LABEL);
            bw.Write((UInt16)rowIndex);
            bw.Write((UInt16)colIndex);
            bw.Write((UInt16)ixfe);
            bw.Write((string)val);
            bw.Close();
        }
        /// <summary>
        /// Reads the row, column and XF index that start every single-cell record, then reads the
        /// value according to the record code and hands everything to StoreCell.
        /// </summary>
        static void ReadSingleCell(XLSheet sheet, BiffReader br)
        {
            // read cell header
            C1XLBook book = sheet.Book;
            Int32 row = br.ReadUInt16();
            Int32 col = br.ReadUInt16();
            int ixfe = br.ReadIXFE();
            object value = null;
            BiffFormula bf = null;

            // read value according to cell type
            switch (br.Code)
            {
                case BiffCode.LABEL:
                    value = br.ReadString();
                    break;
                case BiffCode.LABELSST:
                    Int32 index = br.ReadInt32();
                    // An SST index outside the table leaves the value null rather than failing.
                    if (index > -1 && index < book._sst.Count)
                    {
                        value = book._sst[index];
                    }
                    break;
                case BiffCode.NUMBER:
                    value = br.ReadDouble();
                    break;
                case BiffCode.RK:
                    value = br.ReadRK();
                    break;
                case BiffCode.FORMULA:
                    
                    // The cached result starts at position 6. Its first byte is the result type
                    // and its third byte is the bool or error value. Its last two bytes, read into
                    // special, are 0xFFFF only for a non-numeric result.
                    Byte[] val = br.ReadBytes(3);
                    Byte type = val[0];

                    Byte valErrorCode = val[2];

                    Byte[] si = br.ReadBytes(3);

                    UInt16 special = br.ReadUInt16();

                    if (special != 0xFFFF)
                    {
                        // For a numeric result the reader rewinds to the start of the result so
                        // all 8 bytes are read as a double.
                        br.Position = 6;
                        value = br.ReadDouble();
                    }
                    else
                    {
                        switch (type)
                        {
                            //String
                            case 0:
                                value = string.Empty;
                                break;
                            //bool
                            case 1:
                                value = (valErrorCode != 0);
                                break;
                            //error
                            case 2:
                                value = GetErrorValue(valErrorCode);
                                break;
                            //empty
                            case 3:
                                value = null;
                                break;
                        }
                    }

                    // The formula reads the record again from the cached result on, together
                    // with the SHRFMLA and STRINGRESULT records that follow it.
                    br.Position = 6;
                    bf = new BiffFormula(sheet.Book, br);

                    Boolean hasSharedOrArrayFormula = bf.IsShared;
                    if (special == 0xFFFF && type == 0)
                    {
                        // A string result is stored in the following STRINGRESULT record, which
                        // the formula has read. If there was none, the cached value stays empty.
                        value = bf.Value;
                    }
                    break;
                case BiffCode.BOOLERR:
                    byte b = br.ReadByte();
                    byte isError = br.ReadByte();
                    if (isError == 0)
                    {
                        value = (b != 0);
                    }
                    else
                    {
                        value = GetErrorValue(b);
                    }
                    break;
            }

            // store parsed value
            StoreCell(sheet, row, col, ixfe, value, bf);
        }

        /// <summary>
        /// Maps a BIFF error code to an Exception whose message is the error text; codes not listed
        /// become "#N/A!". GetErrorCode does the reverse mapping.
        /// </summary>
        static internal Exception GetErrorValue(Int16 errorCode)
        {
            //Error codes in BIFF8 http://support.microsoft.com/default.aspx?scid=kb;en-us;186685

            switch (errorCode)
            {
                case 0:
                    return new Exception("#NULL!");
                case 7:
                    return new Exception("#DIV/0!");
                case 15:
                    return new Exception("#VALUE!");
                case 23:
                    return new Exception("#REF!");
                case 29:
                    return new Exception("#NAME?");
                case 36:
                    return new Exception("#NUM!");
                case 42:
                    return new Exception("#N/A!");
                default:
                    return new Exception("#N/A!");

            }
        }
        /// <summary>
        /// Upper-cases the message and tests for substrings in a fixed order, so any message that
        /// contains a key word maps to that code, and messages with no match map to 0x2A. For
        /// example, the "#DIV/0!" exception from GetErrorValue(7) gives back 0x07.
        /// </summary>
        static internal byte GetErrorCode(Exception x)
        {
            string msg = x.Message.ToUpper();
            if (msg.IndexOf("NULL") >= 0)
                return 0x00;
            if (msg.IndexOf("DIV") >= 0)
                return 0x07;
            if (msg.IndexOf("VALUE") >= 0)
                return 0x0F;
            if (msg.IndexOf("REF") >= 0)
                return 0x17;
            if (msg.IndexOf("NAME") >= 0)
                return 0x1D;
            if (msg.IndexOf("NUM") >= 0)
                return 0x24;
            if (msg.IndexOf("N/A") >= 0)
                return 0x2A;
            return 0x2A;
        }

        /// <summary>
        /// Multi-cell records hold the row, the first column, per-cell entries and the last column.
        /// The cell count is the record size minus those six bytes, divided by the entry size: 2
        /// bytes for MULBLANK, 6 for MULRK. For example, a MULRK of size 18 holds (18 - 6) / 6 = 2
        /// cells.
        /// </summary>
        static void ReadMultiCell(XLSheet sheet, BiffReader br)
        {
            int rowIndex = br.ReadUInt16();
            int colIndex = br.ReadUInt16();
            int cellCount = 0;
            ushort[] ixfes = null;
            double[] nums = null;

            // read ixfes (and RK values if applicable)
            switch (br.Code)
            {
                case BiffCode.MULBLANK:
                    cellCount = (br._size - 6) / 2;
                    ixfes = new ushort[cellCount];
                    for (int i = 0; i < cellCount; i++)
                    {
                        ixfes[i] = br.ReadIXFE();
                    }
                    break;

                case BiffCode.MULRK:
                    cellCount = (br._size - 6) / 6;
                    ixfes = new ushort[cellCount];
                    nums = new double[cellCount];
                    for (int i = 0; i < cellCount; i++)
                    {
                        ixfes[i] = br.ReadIXFE();
                        nums[i] = br.ReadRK();
                    }
                    break;

                default:
                    return;
            }

            // store cells
            br.ReadInt16(); // skip last col
            // val stays null for MULBLANK, so those cells get only a style.
            object val = null;
            for (int i = 0; i < cellCount; i++)
            {
                if (nums != null) val = nums[i];
                StoreCell(sheet, rowIndex, colIndex + i, ixfes[i], val, null);
            }
        }
        /// <summary>
        /// Looks up the style by XF index and turns doubles under a date style into DateTime. It
        /// then replaces the cell's value, style and formula, keeping the formula only when the
        /// book's KeepFormulas is set. _ixfe and _link are left untouched.
        /// </summary>
        static void StoreCell(XLSheet sheet, int row, int col, int ixfe, object value, BiffFormula formula)
        {
            XLStyle style = (sheet.Book._styles[ixfe]) as XLStyle;

            // is there any formatting?
            if (value is double && style != null && style.Format != null)
            {
                // convert Excel format string to .NET (may be wrong due to format differences; 
                // happens infrequently check the _isDateFormat though)
                string format = XLStyle.FormatXLToDotNet(style.Format);
                format = format.ToLower();

                // is this a date?
                if (style._isDateFormat)
                {
                    value = FromExcelDate((double)value, sheet.Book._use1904DateSystem);
                }
            }

            // create cell to hold values
            XLCell cell = sheet[row, col];
            cell._value = value;
            cell._style = style;
            cell._formula = sheet.Book.KeepFormulas ? formula : null;
        }

        /// <summary>
        /// Boundary of the one-day adjustment between Excel serial numbers and OLE dates, used by
        /// both date conversions.
        /// </summary>
        static DateTime _checkDate = new DateTime(1900, 3, 1);

        /// <summary>
        /// Converts a serial with DateTime.FromOADate, then shifts by four years and one day for
        /// the 1904 system. It adds one more day to results before _checkDate. For example, serial
        /// 1 becomes the OLE day-1 date plus one day.
        /// </summary>
        internal static DateTime FromExcelDate(double value, bool use1904DateSystem)
        {
            DateTime dt = DateTime.FromOADate(value);

            if (use1904DateSystem)
            {
                dt = dt.AddYears(4);
                dt = dt.AddDays(1);
            }

            if (dt < _checkDate)
            {
                dt = dt.AddDays(1);
            }
            return dt;
        }
        /// <summary>
        /// Inverse of FromExcelDate for the 1900 system: dates before _checkDate have their OLE
        /// value reduced by one, and values of 1 or less are kept as they are.
        /// </summary>
        internal static double ToExcelDate(DateTime date)
        {
            double val = date.ToOADate();
            if(date < _checkDate && val > 1)
            {
                val--;
            }
            return val;
        }

        #endregion
    }
}
