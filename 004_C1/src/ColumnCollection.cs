/*
 * Keeps a sheet's ordered columns and keeps every row's cell list lined up with column positions.
 * Inserting or removing a column inserts a null or removes an entry at the same index in each
 * row's CellList. Every insertion goes through InsertColumn(int, Column), which enforces the
 * workbook's column limit and single ownership. The indexer creates columns on demand up to the
 * index it is asked for. ReadColumnInfo and WriteColumnInfo turn column settings into column-width
 * records and back, through a BiffReader or a RecordWriter.
 */
using System;
using System.Collections;

internal class ColumnCollection : ICollection
{
    private Worksheet sheet;

    /// <summary>
    /// A column's position in this list is its index, and it matches the position of its cells in
    /// each row's CellList.
    /// </summary>
    private ArrayList columns;

    private int offset;

    int ICollection.Count
    {
        get
        {
            return this.columns.Count;
        }
    }

    bool ICollection.IsSynchronized
    {
        get
        {
            return this.columns.IsSynchronized;
        }
    }

    object ICollection.SyncRoot
    {
        get
        {
            return this.columns.SyncRoot;
        }
    }

    internal ColumnCollection(Worksheet sheet)
    {
        this.sheet = sheet;
        this.columns = new ArrayList();
    }

    void ICollection.CopyTo(Array array, int index)
    {
        this.columns.CopyTo(array, index);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.columns.GetEnumerator();
    }

    public int ColumnCount
    {
        get
        {
            return this.columns.Count;
        }
    }

    public Workbook Book
    {
        get
        {
            return this.sheet.Workbook;
        }
    }

    public Worksheet Sheet
    {
        get
        {
            return this.sheet;
        }
    }

    public void Clear()
    {
        // Cell lists are positional by column, so removing every column drops every row's cells as
        // well.
        foreach (Row row in this.sheet.Rows)
        {
            row.CellList = null;
        }
        this.columns.Clear();
        this.offset = 0;
    }

    public Column AddNewColumn()
    {
        return this.InsertColumn(this.ColumnCount);
    }

    public Column AddColumn(Column column)
    {
        return this.InsertColumn(this.ColumnCount, column);
    }

    public Column InsertColumn(int index)
    {
        return this.InsertColumn(index, new Column());
    }

    public bool Contains(Column column)
    {
        return this.columns.Contains(column);
    }

    public int IndexOf(Column column)
    {
        return this.columns.IndexOf(column);
    }

    public Column RemoveColumnAt(int index)
    {
        bool outOfRange = index < 0 || index >= this.ColumnCount;
        if (outOfRange)
        {
            this.columns.RemoveAt(index);
        }
        return this.RemoveColumn(this[index]);
    }

    public Column InsertColumn(int index, Column column)
    {
        // The limit counts existing columns, so an insert when ColumnCount already equals
        // Book.MaxColumns throws before anything changes.
        bool tooMany = this.ColumnCount >= this.Book.MaxColumns;
        if (tooMany)
        {
            string format = ResourceLocalizer.GetLocalizedText("Maximum number of columns exceeded ({0:N0}).");
            format = string.Format(format, this.Book.MaxColumns);
            throw new ArgumentException(format);
        }
        bool alreadyMember = this.columns.Contains(column);
        if (alreadyMember)
        {
            throw new ArgumentException(ResourceLocalizer.GetLocalizedText("Column is already a member of this sheet."));
        }
        // A column that still points at a sheet counts as owned only if that sheet's collection
        // really contains it. Detached clones from CloneColumn have a null sheet and pass this
        // check.
        bool otherSheet = column.OwningSheet != null && column.OwningSheet.Columns.Contains(column);
        if (otherSheet)
        {
            throw new ArgumentException(ResourceLocalizer.GetLocalizedText("Column belongs to another sheet."));
        }
        foreach (Row row in this.sheet.Rows)
        {
            ArrayList cells = row.CellList;
            // A row whose list is null, or shorter than or equal to index, has no cell at or after
            // this position, so nothing needs shifting.
            bool shiftCells = cells != null && index < cells.Count;
            if (shiftCells)
            {
                cells.Insert(index, null);
            }
        }
        column.OwningSheet = this.sheet;
        this.columns.Insert(index, column);
        return column;
    }

    public Column RemoveColumn(Column column)
    {
        int index = this.IndexOf(column);
        foreach (Row row in this.sheet.Rows)
        {
            ArrayList cells = row.CellList;
            bool shiftCells = cells != null && index < cells.Count;
            if (shiftCells)
            {
                cells.RemoveAt(index);
            }
        }
        this.columns.Remove(column);
        return column;
    }

    public Column this[int index]
    {
        get
        {
            // Reading past the end appends new columns until the index exists: on an empty
            // collection, this[4] adds five columns. Each append goes through InsertColumn, so an
            // index at or beyond MaxColumns throws.
            while (this.ColumnCount <= index)
            {
                this.AddNewColumn();
            }
            return (Column)this.columns[index];
        }
    }

    public int ColumnOffset
    {
        get
        {
            return this.offset;
        }
        set
        {
            // Negative values are stored as 0.
            this.offset = Math.Max(0, value);
        }
    }

    internal ColumnCollection CloneForSheet(Worksheet targetSheet)
    {
        ColumnCollection clone = new ColumnCollection(targetSheet);
        clone.ColumnOffset = this.ColumnOffset;
        // Columns go straight into the new list, skipping InsertColumn's checks and row shifting.
        // Cells travel with the rows, not with the columns.
        for (int i = 0; i < this.ColumnCount; i++)
        {
            Column column = this[i].CloneColumn();
            column.OwningSheet = targetSheet;
            clone.columns.Add(column);
        }
        return clone;
    }

    internal void ReadColumnInfo(BiffReader reader)
    {
        // Reads five 16-bit fields in order: first column, last column, raw width, style index and
        // option flags.
        int firstColumn = reader.ReadUInt16();
        int lastColumn = reader.ReadUInt16();
        int width = reader.ReadUInt16();
        int styleIndex = reader.ReadInt16();
        int options = (int)reader.ReadUInt16();
        // Column indexes above 255 are clamped to 255, so a range that runs past 255 stops there.
        bool clampLast = lastColumn > 255;
        if (clampLast)
        {
            lastColumn = 255;
        }
        // A record that runs to column 255, starts below column 100, has no option bits and has
        // style index 15 is skipped, and the columns it covers are left unchanged.
        bool isDefault = lastColumn == 255 && firstColumn < 100 && options == 0 && styleIndex == 15;
        if (!isDefault)
        {
            CellStyle style = this.sheet.Workbook.Styles[styleIndex] as CellStyle;
            for (int columnIndex = firstColumn; columnIndex <= lastColumn; columnIndex++)
            {
                // Uses the sheet's Columns indexer, which creates any missing columns up to
                // columnIndex. The raw width is stored without conversion, and bit 0 of options
                // sets hidden.
                Column column = this.sheet.Columns[columnIndex];
                column.WidthRaw = width;
                column.IsHidden = ((options & 1) != 0);
                column.Style = style;
            }
        }
    }

    internal void WriteColumnInfo(RecordWriter writer)
    {
        for (int i = 0; i < this.ColumnCount; i++)
        {
            Column column = this[i];
            // A visible column with no custom width and no style gets no record. Width reads -1
            // when WidthRaw is negative or when there is no Workbook.
            bool isDefault = column.Width < 0 && column.Visible && column.Style == null;
            if (!isDefault)
            {
                // Without a custom width, the sheet's DefaultColumnWidth is written instead.
                // Values over 65535 are clamped to fit the 16-bit field.
                int width = (column.WidthRaw < 0) ? this.sheet.DefaultColumnWidth : column.WidthRaw;
                bool clampWidth = width > 65535;
                if (clampWidth)
                {
                    width = 65535;
                }
                // Bit 0 marks hidden, which is the bit ReadColumnInfo reads back. Bit 1 marks a
                // custom width.
                int options = 0;
                bool hidden = column.IsHidden;
                if (hidden)
                {
                    options |= 1;
                }
                bool customWidth = column.WidthRaw >= 0;
                if (customWidth)
                {
                    options |= 2;
                }
                // Writes one record per column, with first and last both set to i, then width,
                // style index, options and a trailing zero field.
                writer.BeginRecord(ExcelRecordType.ColumnWidth);
                writer.Write((ushort)i);
                writer.Write((ushort)i);
                writer.Write((ushort)width);
                writer.Write((ushort)((int)column.StyleIndex));
                writer.Write((ushort)options);
                writer.Write((ushort)0);
                writer.EndRecord();
            }
        }
    }
}
