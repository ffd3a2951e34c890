/*
 * Holds one worksheet column's display settings: a raw width, hidden and outline flags, and a
 * style. The width is kept in units of 1/256 of the workbook's DefaultCharWidth, and -1 means the
 * column uses the default width. The Workbook is reached through the owning sheet and supplies
 * that scale, so a column with no sheet reports and stores -1. CloneColumn gives a detached copy
 * that the column collection then attaches to a sheet.
 */
using System;
internal class Column
{
    internal Worksheet OwningSheet;

    internal int WidthRaw = -1;

    internal bool IsHidden;

    internal bool IsOutlined;

    internal CellStyle StyleRef;

    internal int StyleIndex;

    public bool Visible
    {
        get
        {
            return !this.IsHidden;
        }
        set
        {
            // Showing a column whose raw width is zero puts the width back to the default -1, so
            // the column does not come back visible with zero width.
            bool resetWidth = value && this.WidthRaw == 0;
            if (resetWidth)
            {
                this.WidthRaw = -1;
            }
            this.IsHidden = !value;
        }
    }

    public bool Outlined
    {
        get
        {
            return this.IsOutlined;
        }
        set
        {
            this.IsOutlined = value;
        }
    }

    public int Width
    {
        get
        {
            bool hasWidth = this.WidthRaw >= 0 && this.Workbook != null;
            int result;
            if (hasWidth)
            {
                // Converts raw units to the caller's units. For example, with DefaultCharWidth 7,
                // a raw width of 2560 gives 2560 * 7 / 256 = 70.
                result = (int)Math.Round((double)((float)this.WidthRaw * this.Workbook.DefaultCharWidth / 256f), 0);
            }
            else
            {
                result = -1;
            }
            return result;
        }
        set
        {
            bool useDefault = value < 0 || this.Workbook == null;
            if (useDefault)
            {
                this.WidthRaw = -1;
            }
            else
            {
                // This is the inverse of the getter: 70 with DefaultCharWidth 7 stores 70 * 256 /
                // 7 = 2560. Both directions round, so a value may not come back exactly.
                this.WidthRaw = (int)Math.Round((double)((float)value * 256f / this.Workbook.DefaultCharWidth), 0);
            }
        }
    }

    public CellStyle Style
    {
        get
        {
            return this.StyleRef;
        }
        set
        {
            this.StyleRef = value;
        }
    }

    public Worksheet Sheet
    {
        get
        {
            return this.OwningSheet;
        }
    }

    public Workbook Workbook
    {
        get
        {
            bool noSheet = this.OwningSheet == null;
            Workbook result;
            if (noSheet)
            {
                result = null;
            }
            else
            {
                result = this.OwningSheet.Workbook;
            }
            return result;
        }
    }

    internal Column CloneColumn()
    {
        // MemberwiseClone copies fields one by one, so the clone shares the same CellStyle object.
        // OwningSheet is then cleared so the copy belongs to no sheet.
        Column clone = (Column)base.MemberwiseClone();
        clone.OwningSheet = null;
        return clone;
    }
}
