/*
 * Holds one worksheet row's settings and its cells. CellList is positional: entry i is the cell in
 * column i of the owning sheet, or null for an empty position. The column collection inserts and
 * removes entries to keep that alignment, and a null list means the row has no cells. RowIndex -1
 * means no index is set, and Index stores any negative value as -1. CloneRow produces a detached
 * deep copy.
 */
using System;
using System.Collections;
internal class Row
{
    internal Worksheet OwningSheet;

    internal int RowIndex = -1;

    internal bool IsHidden;

    internal bool IsCollapsed;

    internal CellStyle StyleRef;

    internal int OutlineLevel;

    internal ArrayList CellList;

    public bool Visible
    {
        get
        {
            return !this.IsHidden;
        }
        set
        {
            bool resetIndex = value && this.RowIndex == 0;
            if (resetIndex)
            {
                this.RowIndex = -1;
            }
            this.IsHidden = !value;
        }
    }

    public bool Collapsed
    {
        get
        {
            return this.IsCollapsed;
        }
        set
        {
            this.IsCollapsed = value;
        }
    }

    public int Index
    {
        get
        {
            bool hasIndex = this.RowIndex >= 0;
            int result;
            if (hasIndex)
            {
                result = this.RowIndex;
            }
            else
            {
                result = -1;
            }
            return result;
        }
        set
        {
            // Any negative value is stored as -1, so -5 becomes -1.
            this.RowIndex = ((value < 0) ? -1 : value);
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

    internal Row CloneRow()
    {
        // MemberwiseClone would share the cell list, so a new list is built below and OwningSheet
        // is cleared to leave the copy detached.
        Row clone = (Row)base.MemberwiseClone();
        clone.OwningSheet = null;
        bool hasCells = this.CellList != null;
        if (hasCells)
        {
            clone.CellList = new ArrayList();
            // Each cell is copied with CloneCell, and null gaps are kept so every cell stays under
            // the same column position.
            foreach (Cell cell in this.CellList)
            {
                bool isEmpty = cell == null;
                if (isEmpty)
                {
                    clone.CellList.Add(null);
                }
                else
                {
                    Cell cellCopy = cell.CloneCell();
                    clone.CellList.Add(cellCopy);
                }
            }
        }
        return clone;
    }
}
