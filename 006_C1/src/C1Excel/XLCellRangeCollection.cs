/*
 * Keeps an ordered list of XLCellRange objects owned by a sheet or a book, with Sheet and Book
 * derived from that owner. Every Add goes through Insert, which rejects empty ranges. When the
 * collection is its sheet's MergedCells, Insert also refuses a range that only partly overlaps an
 * existing merge and removes merges that the new range fully contains. Clone builds a copy owned
 * by another sheet.
 */
using System;
using System.Collections;

namespace C1.C1Excel
{
    // represents a collection of XLCellRanges
    internal class XLCellRangeCollection : ICollection
    {
        /// <summary>
        /// The XLSheet or C1XLBook passed to the constructor.
        /// </summary>
        object _owner;
        /// <summary>
        /// XLCellRange items in list order; Insert controls the position.
        /// </summary>
        ArrayList _list;

        // ** ctor
        internal XLCellRangeCollection(XLSheet sheet)
        {
            _list = new ArrayList();
            _owner = sheet;
        }
        internal XLCellRangeCollection(C1XLBook book)
        {
            _list = new ArrayList();
            _owner = book;
        }

        #region ICollection interfaces
        /// <summary>
        /// The explicit ICollection members pass straight through to _list.
        /// </summary>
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
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        #endregion

        #region Public APIs

        // ** properties
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }
        public XLSheet Sheet
        {
            // Null when the collection belongs to a book.
            get { return (_owner is XLSheet) ? (XLSheet)_owner : null; }
        }
        public C1XLBook Book
        {
            // Returns the owning book, either directly or through the owning sheet; otherwise
            // null.
            get { return (_owner is C1XLBook) ? (C1XLBook)_owner : (_owner is XLSheet) ? ((XLSheet)_owner).Book : null; }
        }

        // ** methods
        public void Clear()
        {
            _list.Clear();
        }
        public bool Contains(XLCellRange cr)
        {
            return _list.Contains(cr);
        }
        public int IndexOf(XLCellRange cr)
        {
            return _list.IndexOf(cr);
        }
        public void Remove(XLCellRange cr)
        {
            _list.Remove(cr);
        }
        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }
        /// <summary>
        /// Appends at the end through Insert, so the empty-range and merge rules apply.
        /// </summary>
        public XLCellRange Add(XLCellRange cr)
        {
            return Insert(Count, cr);
        }
        public XLCellRange this[int index]
        {
            get { return (XLCellRange)_list[index]; }
        }
        /// <summary>
        /// Converts counts to inclusive end indexes; for example, rowIndex 2 with rowCount 3 covers
        /// rows 2 to 4. A count of zero or less returns null and adds nothing.
        /// </summary>
        public XLCellRange Add(int rowIndex, int colIndex, int rowCount, int colCount)
        {
            if (rowCount <= 0 || colCount <= 0)
            {
                return null;
            }
            return Add(new XLCellRange(rowIndex, rowIndex + rowCount - 1, colIndex, colIndex + colCount - 1));
        }
        /// <summary>
        /// Returns the inserted range, or null when the range is empty or refused.
        /// </summary>
        public XLCellRange Insert(int index, XLCellRange cr)
        {
            if (cr.IsEmpty)
            {
                return null;
            }

            // validate altering merged-cell ranges
            if (Sheet != null && Sheet.MergedCells == this)
            {
                // you can not merge two overlapping cells.
                for (int i = 0; i < Sheet.MergedCells.Count; i++)
                {
                    XLCellRange crMerged = Sheet.MergedCells[i];
                    // A partial overlap refuses the new range, while an existing merge fully
                    // inside it is removed.
                    if (crMerged.Intersects(cr))
                    {
                        if (!cr.Contains(crMerged))
                        {
                            return null;
                        }
                        // An existing merge that lies inside the new range is removed. The
                        // new range is inserted afterward in its place.
                        _list.RemoveAt(i);
                        // A removal before the target position moves that position back by one;
                        // for example, inserting at 3 after removing item 1 inserts at 2.
                        if (i < index)
                        {
                            index--;
                        }
                        // Steps back so the element that moved into slot i is checked as well.
                        i--;
                    }
                }
            }

            // add range to list
            _list.Insert(index, cr);

            // done
            return cr;
        }
        #endregion

        #region ** Multithread
        /// <summary>
        /// Builds a new collection owned by the given sheet, with each range passed through its
        /// Clone.
        /// </summary>
        internal XLCellRangeCollection Clone(XLSheet sheet)
        {
            XLCellRangeCollection list = new XLCellRangeCollection(sheet);
            foreach (XLCellRange cr in this)
            {
                list._list.Add(cr.Clone());
            }
            return list;
        }
        #endregion
    }
}
