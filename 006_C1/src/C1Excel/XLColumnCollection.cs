using System;
using System.Collections;
using C1.Util.Localization;

namespace C1.C1Excel
{
	/// <summary>
	/// A collection of <see cref="XLColumn"/> objects.
	/// </summary>
	internal class XLColumnCollection : ICollection
	{
		/// <summary>
		/// Owning sheet; its Rows hold the per-row cell lists that Insert, Remove and Clear shift
		/// in step with this list.
		/// </summary>
		private XLSheet _sheet;
		private ArrayList _list;
		private int _frozen;

		/// <summary>
		/// Creates a new <see cref="XLColumnCollection"/> object that belongs to the given <see cref="XLSheet"/>.
		/// </summary>
		/// <param name="sheet">
		/// Parent <see cref="XLSheet"/> that will own this <see cref="XLColumnCollection"/>.
		/// </param>
		internal XLColumnCollection(XLSheet sheet)
		{
			_sheet = sheet;
			_list = new ArrayList();
		}

		#region ICollection Members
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

		/// <summary>
		/// Gets the number of <see cref="XLColumn"/> objects in this <see cref="XLColumnCollection"/>.
		/// </summary>
		public int Count
		{
			get { return _list.Count; }
		}

		/// <summary>
		/// Gets the <see cref="C1XLBook" /> that owns this <see cref="XLColumnCollection" />.
		/// </summary>
		public C1XLBook Book
		{
			get { return _sheet.Book; }
		}

		/// <summary>
		/// Gets the <see cref="XLSheet"/> that owns this <see cref="XLColumnCollection"/>.
		/// </summary>
		public XLSheet Sheet
		{
			get { return _sheet; }
		}

		/// <summary>
		/// Removes all <see cref="XLColumn"/> objects from this column collection.
		/// </summary>
		public void Clear()
		{
			// Dropping every row's cell list here keeps cells from pointing at column positions
			// that no longer exist after the list is emptied.
			foreach (XLRow row in _sheet.Rows)
			{
				row._cells = null;
			}
			_list.Clear();
			_frozen = 0;
		}

		/// <summary>
		/// Removes the <see cref="XLColumn"/> at the given index.
		/// </summary>
		/// <param name="index">The index to the colum that will be removed.</param>
		/// <returns>Returns the <see cref="XLColumn"/> that was removed.</returns>
		public XLColumn RemoveAt(int index)
		{
			if (index < 0 || index >= Count)
			{
				_list.RemoveAt(index);
			}
			return Remove(this[index]);
		}
		/// <summary>
		/// Appends a new column at the end of the sheet.
		/// </summary>
		/// <remarks>
		/// This method just calls <see cref="Insert(int)"/> with a value in the <see cref="Count"/> property of the column collection.
		/// </remarks>
		/// <returns>The <see cref="XLColumn"/> that was created.</returns>
		public XLColumn Add()
		{
			return Insert(Count);
		}
		/// <summary>
		/// Appends a new column at the end of the sheet.
		/// </summary>
		/// <param name="col">The <see cref="XLColumn"/> that will be added.</param>
		/// <returns>The <see cref="XLColumn"/> that was added.</returns>
		public XLColumn Add(XLColumn col)
		{
			return Insert(Count, col);
		}
		/// <summary>
		/// Inserts a new column at the given position.
		/// </summary>
		/// <param name="index">The insertion point for the column on this column collection.</param>
		/// <returns>The <see cref="XLColumn"/> that was inserted.</returns>
		public XLColumn Insert(int index)
		{
			return Insert(index, new XLColumn());
		}
		/// <summary>
		/// Determines if the given column has been added to this column collection.
		/// </summary>
		/// <param name="col">The <see cref="XLColumn"/> that will be checked.</param>
		/// <returns>True if the given columns belongs to this <see cref="XLColumnCollection"/>, false if not.</returns>
		public bool Contains(XLColumn col)
		{
			return _list.Contains(col);
		}
		/// <summary>
		/// Gets the index of the given column (if contained in this column collection).
		/// </summary>
		/// <param name="col">The <see cref="XLColumn"/> to obtain its index.</param>
		/// <returns>The index of this column, or -1 if the given column doesn't belongs to this column collection.</returns>
		public int IndexOf(XLColumn col)
		{
			return _list.IndexOf(col);
		}
		/// <summary>
		/// Inserts the given column at the given index.
		/// </summary>
		/// <param name="index">The index at which to insert the column.</param>
		/// <param name="col">The <see cref="XLColumn"/> that will be inserted.</param>
		/// <returns>The <see cref="XLColumn"/> inserted.</returns>
		public XLColumn Insert(int index, XLColumn col)
		{
			string s;
			// The cap is checked against the current count before anything changes, so a rejected
			// insert leaves rows and columns untouched.
			if (Count >= Book.MaxColumns)
			{
				s = C1Localizer.GetString("Maximum number of columns exceeded ({0:N0}).");
				s = String.Format(s, Book.MaxColumns);
				throw new ArgumentException(s);
			}
			if (_list.Contains(col))
			{
				throw new ArgumentException(C1Localizer.GetString("Column is already a member of this sheet."));
			}
			// A column counts as owned elsewhere only while its old sheet still lists it; a column
			// removed from another sheet keeps a stale _sheet and may be inserted here.
			if (col._sheet != null && col._sheet.Columns.Contains(col))
			{
				throw new ArgumentException(C1Localizer.GetString("Column belongs to another sheet."));
			}
			
			ArrayList list;
			// Row cell lists are sparse and may be shorter than the column count; only lists
			// reaching past the insertion point need a null slot to shift later cells right.
			// Shorter lists already end before the new column.
			foreach (XLRow row in _sheet.Rows)
			{
				list = row._cells;
				if (list != null && index < list.Count)
				{
					list.Insert(index, null);
				}
			}
			col._sheet = _sheet;
			_list.Insert(index, col);
			return col;
		}
		/// <summary>
		/// Removes the given column from this column collection.
		/// </summary>
		/// <param name="col">The <see cref="XLColumn"/> that will be removed.</param>
		/// <returns>The <see cref="XLColumn"/> removed.</returns>
		public XLColumn Remove(XLColumn col)
		{
			// If col is not in this collection, index is -1; the list.Count test alone would let
			// -1 through to RemoveAt, so callers should pass a member.
			int index = IndexOf(col);
			ArrayList list;
			foreach (XLRow row in _sheet.Rows)
			{
				list = row._cells;
				// Cells at or beyond index shift left by one; rows whose cell list ends before
				// index hold nothing for this column.
				if (list != null && index < list.Count)
				{
					list.RemoveAt(index);
				}
			}
			_list.Remove(col);
			return col;
		}
		/// <summary>
		/// Gets an <see cref="XLColumn"/> from its index.
		/// </summary>
		/// <remarks>
		/// If an index beyond the last column is given, this property will create the needed columns.
		/// For example, if you're trying to obtain the column at index 23, and the column collections has
		/// 7 columns, then the column collection will automatically create columns 7, 8, ..., 23 and return column 23.
		/// </remarks>
		public XLColumn this[int index]
		{
			get
			{
				// Reading past the end grows the collection, so a read of index 23 on a 7-column
				// sheet appends columns 7 through 23; each append goes through Insert and may
				// throw at Book.MaxColumns.
				while (Count <= index)
				{
					Add();
				}
				return (XLColumn)_list[index];
			}
		}
		/// <summary>
		/// Gets or sets the number of frozen columns in the sheet.
		/// </summary>
		public int Frozen
		{
			get { return _frozen; }
			// Negative values are clamped to 0, so Frozen is never below zero.
			set { _frozen = Math.Max(0, value); }
		}

		/// <summary>
		/// Obtains a copy of this column collection for a specific sheet.
		/// </summary>
		/// <param name="sheet">The <see cref="XLSheet"/> that will be the owner of this column collection.</param>
		/// <returns>The copy of this column collection.</returns>
		internal XLColumnCollection Clone(XLSheet sheet)
		{
			XLColumnCollection colc = new XLColumnCollection(sheet);
			colc.Frozen = Frozen;
			XLColumn c;
			// Columns are added to the copy's list directly, skipping Insert, so no row cell lists
			// are touched and no MaxColumns check runs.
			for (int i = 0; i < Count; i++)
			{
				c = this[i].Clone();
				c._sheet = sheet;
				colc._list.Add(c);
			}
			return colc;
		}
		/// <summary>
		/// Reads one column-info record: first and last column, raw width, style index and option
		/// bits, and applies them to every column in the range.
		/// </summary>
		internal void Load(BiffReader br)
		{
			// records-specific variables
			int first = br.ReadUInt16();
			int last = br.ReadUInt16();
			int width = br.ReadUInt16();
			int ixfe = br.ReadIXFE();
			int opts = br.ReadUInt16();

			// Ranges are clipped to column 255, so a record reaching further creates at most 256
			// columns.
			if (last > 255)
			{
				last = 255;
			}
			// A record running to the last column with no options and style 15 is skipped rather
			// than materialising up to 256 columns.
			if (last == 255 && first < 100 && opts == 0 && ixfe == 15) return;

			// create columns and apply their properties
			XLStyle style = _sheet.Book._styles[ixfe] as XLStyle;
			for (int index = first; index <= last; index++)
			{
				// The indexer creates any missing columns up to index.
				XLColumn col = _sheet.Columns[index];
				// The width is stored in the record's raw units; the Width property converts it to
				// twips through Book.TwipsPerChar.
				col._width = width;
				col._hidden = (opts & 0x0001) != 0;
				col.Style = style;
			}
		}
		internal void Save(BiffWriter bw)
		{
			for (int index = 0; index < Count; index++)
			{
				XLColumn col = this[index];
				// Only columns with an explicit width, hidden state or style are written; plain
				// columns produce no record.
				if (col.Width >= 0 || !col.Visible || col.Style != null)
				{
					// Hidden or styled columns with no explicit width are written with the sheet
					// default width, and values are clamped to fit an unsigned 16-bit field.
					int width = (col._width < 0) ? _sheet._defColWidth : col._width;
					if (width > 65535) width = 65535;
					int options = 0;
					// Bit 0 marks the column hidden and bit 1 marks a custom width; Load reads
					// back only bit 0.
					if (col._hidden) options |= 1;
					if (col._width >= 0) options |= 2;
					bw.Open(BiffCode.COLINFO);
					// Each column is written as its own single-column range, so adjacent identical
					// columns are not merged.
					bw.Write((ushort)index); // first col
					bw.Write((ushort)index); // last col
					bw.Write((ushort)width); // col width
					bw.Write((ushort)col._ixfe); // index to default cell
					bw.Write((ushort)options); // column options 
					bw.Write((ushort)0); // reserved
					bw.Close();
				}
			}
		}
	}
}
