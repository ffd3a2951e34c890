using System;
using System.Collections;
using C1.Util.Localization;

namespace C1.C1Excel
{
	/// <summary>
	/// A collection of <see cref="XLSheet"/> objects.
	/// </summary>
	internal class XLSheetCollection : ICollection
	{
		private C1XLBook _book;
		private ArrayList _list;
		/// <summary>
		/// Kept within 0 to Count - 1 by UpdateSelectedIndex, or 0 when the collection is empty.
		/// </summary>
		private int _selectedIndex;

		/// <summary>
		/// Creates a new instance of <see cref="XLSheetCollection"/>.
		/// </summary>
		/// <param name="book">The <see cref="C1XLBook"/> that will be owner of this sheet collection.</param>
		internal XLSheetCollection(C1XLBook book)
		{
			_book = book;
			_list = new ArrayList();
			_selectedIndex = 0;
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
		/// Gets the <see cref="C1XLBook" /> that owns this sheet collection.
		/// </summary>
		public C1XLBook Book
		{
			get { return _book; }
		}
		/// <summary>
		/// Gets the number of <see cref="XLSheet" /> objects in this sheet collection.
		/// </summary>
		public int Count
		{
			get { return _list.Count; }
		}

		/// <summary>
		/// Appends a new sheet at the end of the sheet collection.
		/// </summary>
		/// <returns>The <see cref="XLSheet"/> that was added to the collection.</returns>
		public XLSheet Add()
		{
			return Insert(Count);
		}
		/// <summary>
		/// Adds a sheet to this sheet collection.
		/// </summary>
		/// <param name="sheet">The <see cref="XLSheet"/> to insert.</param>
		/// <returns>The <see cref="XLSheet"/> that was added.</returns>
		public XLSheet Add(XLSheet sheet)
		{
			return Insert(Count, sheet);
		}
		/// <summary>
		/// Inserts a new sheet at the given index.
		/// </summary>
		/// <param name="index">The index at which to insert the new sheet.</param>
		/// <returns>The <see cref="XLSheet"/> that was inserted in the collection.</returns>
		public XLSheet Insert(int index)
		{
			return Insert(index, new XLSheet(Book));
		}
		/// <summary>
		/// Determines if the given <see cref="XLSheet"/> has been added to this sheet collection.
		/// </summary>
		/// <param name="sheet">The <see cref="XLSheet"/> o check.</param>
		/// <returns>True if the sheet belongs to this sheet collection, or false if it doesn't.</returns>
		public bool Contains(XLSheet sheet)
		{
			return _list.Contains(sheet);
		}
		/// <summary>
		/// Determines if an <see cref="XLSheet" /> with the given name was added to this sheet collection.
		/// </summary>
		/// <param name="sheetName">Name of the sheet.</param>
		/// <returns>True if a sheet with the given name belongs to this sheet collection, or false if it doesn't.</returns>
		public bool Contains(string sheetName)
		{
			return (IndexOf(sheetName) > -1);
		}
		/// <summary>
		/// Gets the index to the given <see cref="XLSheet"/> (if it exists) in this sheet collection.
		/// </summary>
		/// <param name="sheet">The <see cref="XLSheet"/> to check.</param>
		/// <returns>The sheet's index in this sheet collection or -1 if it doesn't belong to this collection.</returns>
		public int IndexOf(XLSheet sheet)
		{
			return _list.IndexOf(sheet);
		}
		/// <summary>
		/// Removes the given <see cref="XLSheet"/> from this sheet collection.
		/// </summary>
		/// <param name="sheet">The <see cref="XLSheet"/> to remove.</param>
		public void Remove(XLSheet sheet)
		{
			UpdateBeforeRemove(sheet);
			_list.Remove(sheet);
            UpdateSelectedIndex();

		}
		/// <summary>
		/// Removes the <see cref="XLSheet"/> at the given index from the sheet collection.
		/// </summary>
		/// <param name="index">The sheet's index to remove.</param>
		public void RemoveAt(int index)
		{
			UpdateBeforeRemove(_list[index] as XLSheet);
			_list.RemoveAt(index);
			UpdateSelectedIndex();
		}
		/// <summary>
		/// Removes all <see cref="XLSheet"/> objects from this sheet collection.
		/// </summary>
		public void Clear()
		{
			foreach (XLSheet sheet in _list)
			{
				UpdateBeforeRemove(sheet);
			}
			_list.Clear();
			UpdateSelectedIndex();
		}
		/// <summary>
		/// Creates a new <see cref="XLSheet"/> with the given sheet name and appends it in this sheet collection.
		/// </summary>
		/// <param name="name">The name of the new sheet.</param>
		/// <returns>The <see cref="XLSheet"/> with the given name.</returns>
		public XLSheet Add(string name)
		{
			XLSheet sheet = new XLSheet(_book);
			sheet.Name = name;
			return Add(sheet);
		}
		/// <summary>
		/// Removes the sheet with the given name from this sheet collection.
		/// </summary>
		/// <param name="name">The name of the <see cref="XLSheet"/> to remove.</param>
		public void Remove(string name)
		{
			int index = IndexOf(name);
			if (index < 0)
			{
				string fmt = C1Localizer.GetString("Sheet '{0}' not found.");
				throw new IndexOutOfRangeException(String.Format(fmt, name));
			}
			RemoveAt(index);
			UpdateSelectedIndex();
		}
		
		/// <summary>
		/// Inserts the given <see cref="XLSheet"/> at the given index in this sheet collection.
		/// </summary>
		/// <param name="index">The index in which to insert the sheet.</param>
		/// <param name="sheet">The <see cref="XLSheet"/> to insert at the given index.</param>
		/// <returns>The <see cref="XLSheet"/> inserted at the given index.</returns>
		public XLSheet Insert(int index, XLSheet sheet)
		{
			// A sheet from another book is refused only while that book still lists it; a sheet
			// removed from its old book may be moved here.
			if (sheet.Book != this.Book && sheet.Book != null)
			{
				if (sheet.Book.Sheets.Contains(sheet))
				{
					string s =  "Sheet belongs to another book.";
					throw new ArgumentException(C1Localizer.GetString(s));
				}
			}
			if (Contains(sheet))
			{
				string s = "Sheet is already a member of this book.";
				throw new ArgumentException(C1Localizer.GetString(s));
			}
			// Name uniqueness is case-insensitive because IndexOf(string) compares ignoring case.
			if (Contains(sheet.Name))
			{
                string s = "Sheet names must be unique.";
				throw new ArgumentException(C1Localizer.GetString(s));
			}
			// Ownership is taken only after every check passes, so a rejected insert leaves the
			// sheet unchanged.
			sheet._book = Book;
			_list.Insert(index, sheet);
			// Inserting before the selected sheet does not shift the index, so the selection may
			// move to a different sheet.
			UpdateSelectedIndex();
			return sheet;
		}
		/// <summary>
		/// Gets the index of the sheet with the given name in this sheet collection.
		/// </summary>
		/// <param name="name">The name of the sheet.</param>
		/// <returns>The index of the sheet or -1 if the name was not found in this sheet collection.</returns>
		public int IndexOf(string name)
		{
			foreach (XLSheet sheet in _list)
			{
				// Case-insensitive match; the first matching sheet wins.
				if (String.Compare(sheet.Name, name, true) == 0)
				{
					return _list.IndexOf(sheet);
				}
			}
			return -1;
		}
		/// <summary>
		/// Gets or sets the selected sheet index.  The selected sheet is the single sheet that will
		/// be displayed when the user opens the restuling Excel document.
		/// </summary>
		public int SelectedIndex
		{
			get { return _selectedIndex; }
			set 
			{
				// Out-of-range values are not rejected; they silently reset the selection to the
				// first sheet.
				_selectedIndex = value;
				UpdateSelectedIndex();
			}
		}
		/// <summary>
		/// Gets an Excel sheet given its index in this sheet collection.
		/// </summary>
		public XLSheet this[int index]
		{
			get { return (XLSheet)_list[index]; }
		}
		/// <summary>
		/// Gets an Excel sheet given its name.
		/// </summary>
		public XLSheet this[string name]
		{
			get
			{
				int index = IndexOf(name);
				if (index < 0)
				{
					string fmt = C1Localizer.GetString("Sheet '{0}' not found.");
					throw new IndexOutOfRangeException(String.Format(fmt, name));
				}
				return (XLSheet)_list[index];
			}
		}

		/// <summary>
		/// Runs for each sheet before it leaves the list; it reads the sheet's book and changes
		/// nothing.
		/// </summary>
		private void UpdateBeforeRemove(XLSheet sheet)
		{
			if (sheet != null)
			{
				C1XLBook book = sheet.Book;
			}
		}
		private void UpdateSelectedIndex()
		{
			// selected index must be between 0 and the amount of sheets minus 1.
			if (_selectedIndex < 0 || _selectedIndex > Count - 1)
			{
				_selectedIndex = 0;
			}
		}
	}
}
