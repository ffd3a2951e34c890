using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace C1.C1Rtf.Object
{
    /// <summary>
    /// Represents a collection of RtfObject objects.
    /// </summary>
    abstract class RtfCollection : RtfObject, IEnumerable
    {
        /// <summary>
        /// Null until Reset runs; the base constructor calls Reset, so every constructed collection
        /// has a list.
        /// </summary>
        private List<RtfObject> _list = null;
        private RtfObject _current = null;

        internal abstract RtfCollection Clone(RtfObject owner);

        internal RtfCollection(RtfObject owner)
            : base(owner)
        {
        }

        // Provides the ability to iterate through the collection by using the foreach (For Each in Visual Basic) syntax.
        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Count of objects in collection.
        /// </summary>
        public int Count
        {
            get { return _list.Count; }
        }
        /// <summary>
        /// Gets current object of collection.
        /// </summary>
        public RtfObject Current
        {
            // With nothing added or indexed yet, Current falls back to the owner rather than
            // returning null.
            get { return _current == null ? Owner : _current; }
        }
        /// <summary>
        /// Gets or sets an element at the specified index.
        /// </summary>
        public virtual RtfObject this[int index]
        {
            get
            {
                // Reading by index also moves Current, so a read has a side effect on Current.
                RtfObject obj = _list[index];
                if (obj != null)
                    _current = obj;

                return obj;
            }
            set
            {
                RtfObject obj = _list[index];

                if (obj != null)
                    _current = obj;

                // Storing the same object again, or one that fails validation, leaves the slot as
                // is; Current still moves to the old item.
                if (obj == value || !OnValidate(value))
                    return;

                // The new value replaces the old one without OnRemoved or OnAdded being called for
                // either.
                _current = _list[index] = value;
            }
        }
        internal List<RtfObject> List
        {
            get { return _list; }
        }

        // Appends an object to this collection.
        public void Add(RtfObject obj)
        {
            if (OnValidate(obj))
            {
                // OnValidate has already set the owner to this collection before the object is
                // stored.
                _list.Add(obj);
                OnAdded(obj);
                _current = obj;
            }
        }
        /// <summary>
        /// Removes all objects added in this collection.
        /// </summary>
        public virtual void Clear()
        {
            // Clear does not call OnRemoved, unlike Remove and RemoveAt.
            _list.Clear();
        }
        /// <summary>
        /// Determines whether an object is in the collection.
        /// </summary>
        public bool Contains(RtfObject obj)
        {
            return _list.Contains(obj);
        }
        /// <summary>
        /// Returns the index of an object in the collection.
        /// </summary>
        public int IndexOf(RtfObject obj)
        {
            return _list.IndexOf(obj);
        }
        /// <summary>
        /// Inserts an object into this collection at the specified index.
        /// </summary>
        public void Insert(int index, RtfObject obj)
        {
            if (OnValidate(obj))
            {
                _list.Insert(index, obj);
                OnAdded(obj);
                _current = obj;
            }
        }
        /// <summary>
        /// Removes the specified object from this collection.
        /// </summary>
        public void Remove(RtfObject obj)
        {
            _list.Remove(obj);
            // OnRemoved is called even when the object was not in the list.
            OnRemoved(obj);
        }
        /// <summary>
        /// Removes an object from this collection at specified index.
        /// </summary>
        public void RemoveAt(int index)
        {
            // Read through the indexer so Current moves to the item being removed and still points
            // at it afterwards.
            RtfObject obj = this[index];
            _list.RemoveAt(index);
            OnRemoved(obj);
        }

        public override bool IsEmpty
        {
            get { return _list.Count == 0; }
        }
        internal virtual bool OnValidate(RtfObject obj)
        {
            if (obj == null)
                throw new ArgumentException("Need real RTF object.");

            // Validation also takes ownership, so an object added here leaves whatever collection
            // owned it before.
            obj.Owner = this;
            return true;
        }
        internal virtual void OnAdded(RtfObject obj)
        {
        }
        internal virtual void OnRemoved(RtfObject obj)
        {
        }

        internal override void Reset()
        {
            base.Reset();

            _list = new List<RtfObject>();
            _current = null;
        }
        internal override void BeforeWrite(C1RtfDocument document)
        {
            foreach (RtfObject obj in this)
            {
                obj.BeforeWrite(document);

                if (obj is RtfBookmark)
                    document.MainSection._bookmarks.Add((RtfBookmark)obj);
            }
        }
    }

    /// <summary>
    /// Represents RtfCell collection.
    /// </summary>
    class RtfCellCollection : RtfCollection
    {
        internal RtfCellCollection(RtfRow owner)
            : base(owner)
        {
        }

        internal RtfRow Row
        {
            get { return Owner as RtfRow; }
        }
        internal RtfTable Table
        {
            get
            {
                RtfRow row = Row;
                // A row's owner is one level below the table, so the table is found two owners up.
                return row == null ? null : row.Owner.Owner as RtfTable;
            }
        }

        internal void ReadContent(RtfReader reader)
        {
            for (int i = 0; i < Count; i++)
            {
                RtfCell cell = this[i];
                cell.ReadContent(reader);

                // Advances past the token that ends each cell; if input runs out, the remaining
                // cells get no content.
                if (!reader.Read())
                    break;
            }
        }

        internal override void Read(RtfReader reader)
        {
            int index = 0;
            // At nesting level 2 or more, existing cells are kept and reread in place by index
            // rather than cleared.
            if (Table.NestedLevel < 2)
                Clear();

            // Cell definition words all start with "cl", or are the cellx that ends a definition;
            // the first other control word ends the definitions.
            while (reader.Name.Length > 2 && reader.Name.Substring(0, 2) == "cl" || reader.Name == "cellx")
            {
                bool exist = index < Count;
                RtfCell cell = exist ? this[index] : new RtfCell(this);

                cell.Read(reader);

                if (!exist)
                    Add(cell);

                index++;
                do
                {
                    if (!reader.Read())
                        return;
                } while (reader.IsSpace);
            }
            // Cell content is read here only at the outer levels; deeper nested tables leave it to
            // other code.
            if (Table.NestedLevel <= 1)
                ReadContent(reader);
        }
        internal override void Write(RtfWriter writer)
        {
        }
        internal override void Read(System.Xml.XmlReader reader)
        {
        }
        internal override void Write(System.Xml.XmlWriter writer)
        {
        }

        /// <summary>
        /// Gets or sets an element at the specified index.
        /// </summary>
        public new RtfCell this[int index]
        {
            get { return (RtfCell)base[index]; }
            set { base[index] = value; }
        }

        internal override RtfCollection Clone(RtfObject owner)
        {
            // Fills the collection the target row already owns rather than making a new one, and
            // wipes that row's cells first.
            RtfCellCollection cells = ((RtfRow)owner).Cells;
            cells.Clear();

            for (int i = 0; i < Count; i++)
            {
                RtfCell cell = (RtfCell)this[i].Clone();
                cells.Add(cell);
            }

            return cells;
        }
        internal override bool OnValidate(RtfObject obj)
        {
            if (!(obj is RtfCell))
                throw new ArgumentException("Need real RTF cell object.");

            return base.OnValidate(obj);
        }
        internal override void OnAdded(RtfObject obj)
        {
            RtfTable table = Table;
            // The table's column count only grows to the widest row; removing cells never shrinks
            // it.
            if (table != null)
                table.ColumnCount = Math.Max(Count, table.ColumnCount);
        }
    }
}
