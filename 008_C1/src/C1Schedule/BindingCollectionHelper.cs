/*
 * Keeps a one-column DataTable whose rows stand in for the positions of an external list, one row
 * per list element, and turns list-change notifications into row inserts, removals and moves.
 * LoadRows rebuilds the table with one empty row per element. ApplyListChange applies one
 * ListChangedEventArgs and returns the affected row, which AssignItem can then fill with the
 * list's object. CollectionItemTable builds every row as a CollectionItemRow, which reads and
 * writes the object held in the single column.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;

namespace C1.C1Schedule
{
    internal class RowCollectionAdapter
    {
        internal void LoadRows(IList dataList)
        {
            CollectionTable.Clear();
            if (dataList == null)
                return;
            for (int i = 0; i < dataList.Count; i++)
                CollectionTable.Rows.Add(CollectionTable.NewItemRow());
        }

        /// <summary>
        /// Returns null when e is null, when an index is out of range, or for change types not
        /// handled here, such as Reset. For ItemAdded, a new row is inserted only when the table is
        /// shorter than the list. Example: the list now has 3 items, the table 2 rows, NewIndex 2,
        /// so a row is inserted at 2. If the table already had 3 rows, the row at 2 is returned and
        /// onlyAdd is set to true.
        /// </summary>
        internal CollectionItemRow ApplyListChange(ListChangedEventArgs e, IList dataList, out bool onlyAdd)
        {
            CollectionItemRow row = null;
            onlyAdd = false;
            if (e == null)
                return row;
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    // NewIndex may equal Rows.Count, so an add at the end of the list appends a
                    // row.
                    if (e.NewIndex >= 0 && e.NewIndex <= CollectionTable.Rows.Count && dataList != null && e.NewIndex < dataList.Count)
                    {
                        if (CollectionTable.Rows.Count < dataList.Count)
                        {
                            row = CollectionTable.NewItemRow();
                            CollectionTable.Rows.InsertAt(row, e.NewIndex);
                            row.AcceptChanges();
                        }
                        else
                        {
                            onlyAdd = true;
                            row = (CollectionItemRow)CollectionTable.Rows[e.NewIndex];
                        }
                    }
                    break;
                case ListChangedType.ItemChanged:
                    if (IsValidIndex(e.NewIndex))
                        row = (CollectionItemRow)CollectionTable.Rows[e.NewIndex];
                    break;
                case ListChangedType.ItemDeleted:
                    if (IsValidIndex(e.NewIndex))
                    {
                        // Copies the values into a new detached row before removing, so the caller
                        // still gets the deleted item from a row that is no longer in the table.
                        row = CollectionTable.NewItemRow();
                        row.ItemArray = CollectionTable.Rows[e.NewIndex].ItemArray;
                        CollectionTable.Rows.RemoveAt(e.NewIndex);
                    }
                    break;
                case ListChangedType.ItemMoved:
                    // A move removes the row at OldIndex and inserts a fresh copy at NewIndex.
                    // Example: with 3 rows, OldIndex 0 and NewIndex 2, the removal leaves 2 rows
                    // and the insert at 2 puts the copy last. The copy is returned, not the
                    // original row.
                    if (IsValidIndex(e.OldIndex) && IsValidIndex(e.NewIndex))
                    {
                        if (e.NewIndex != e.OldIndex)
                        {
                            CollectionItemRow oldRow = (CollectionItemRow)CollectionTable.Rows[e.OldIndex];
                            object[] itemArray = oldRow.ItemArray;
                            CollectionTable.Rows.Remove(oldRow);
                            oldRow.AcceptChanges();
                            row = CollectionTable.NewItemRow();
                            row.ItemArray = itemArray;
                            CollectionTable.Rows.InsertAt(row, e.NewIndex);
                            row.AcceptChanges();
                        }
                        else
                            row = (CollectionItemRow)CollectionTable.Rows[e.NewIndex];
                    }
                    break;
            }
            return row;
        }

        internal CollectionItemRow ApplyListChange(ListChangedEventArgs e, IList dataList)
        {
            bool onlyAdd;
            return ApplyListChange(e, dataList, out onlyAdd);
        }

        /// <summary>
        /// Writes only when the row is still in the table, so detached copies produced by deletes
        /// are left as they are.
        /// </summary>
        internal void AssignItem(BasePersistableObject item, CollectionItemRow row)
        {
            if (row == null)
                return;
            if (row.RowIndex >= 0)
                row.SetItem(item);
        }

        internal CollectionItemRow GetRow(int index)
        {
            if (IsValidIndex(index))
                return (CollectionItemRow)CollectionTable.Rows[index];
            return null;
        }

        /// <summary>
        /// Valid indexes run from 0 to Rows.Count - 1. For an empty table, every index is invalid.
        /// </summary>
        internal bool IsValidIndex(int index)
        {
            return index >= 0 && index < CollectionTable.Rows.Count;
        }

        /// <summary>
        /// The one table this adapter owns. Every row index used above refers to it.
        /// </summary>
        readonly CollectionItemTable collectionTable = new CollectionItemTable();
        CollectionItemTable CollectionTable
        {
            get { return collectionTable; }
        }
    }

    internal class CollectionItemTable : DataTable
    {
        public const string ColumnName = "CollectionItem";

        readonly DataColumn column;
        internal CollectionItemTable()
        {
            column = new DataColumn(ColumnName, typeof(object));
            Columns.Add(column);
        }

        public DataColumn ItemColumn
        {
            get
            {
                return column;
            }
        }

        public CollectionItemRow NewItemRow()
        {
            return (CollectionItemRow)NewRow();
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new CollectionItemRow(builder);
        }
    }

    internal class CollectionItemRow : DataRow
    {
        internal CollectionItemRow(DataRowBuilder builder)
            : base(builder)
        {
        }

        public CollectionItemTable ItemTable
        {
            get { return (CollectionItemTable)this.Table; }
        }

        /// <summary>
        /// A detached row with no Proposed version is read from its Original version. Other rows
        /// use Default. A DBNull cell returns null.
        /// </summary>
        public BasePersistableObject GetItem()
        {
            DataRowVersion version = DataRowVersion.Default;
            if (RowState == DataRowState.Detached && !HasVersion(DataRowVersion.Proposed))
                version = DataRowVersion.Original;
            object value = ItemTable == null ?
                this[CollectionItemTable.ColumnName, version] :
                this[ItemTable.ItemColumn, version];
            if (value != DBNull.Value)
                return (BasePersistableObject)value;
            return null;
        }

        /// <summary>
        /// Falls back to the column name when the row has no table, matching how GetItem reads.
        /// </summary>
        public void SetItem(BasePersistableObject value)
        {
            if (ItemTable == null)
                this[CollectionItemTable.ColumnName] = value;
            else
                this[ItemTable.ItemColumn] = value;
        }

        /// <summary>
        /// Gives -1 when Table is null or when IndexOf does not find the row, as for detached rows.
        /// </summary>
        public int RowIndex
        {
            get
            {
                return Table == null ? -1 : Table.Rows.IndexOf(this);
            }
        }
    }
}
