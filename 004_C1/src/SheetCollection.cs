/*
 * Keeps a workbook's ordered worksheets and the index of the active sheet. Every insertion goes
 * through InsertSheet(int, Worksheet), which rejects a sheet held by another book, a sheet already
 * present, or a duplicate name, then points the sheet at this book. IndexOf(string) matches names
 * without regard to case and backs Contains, lookup by name and removal by name. After each
 * change, ValidateActiveIndex sets the active index back to 0 if it no longer points at a sheet.
 */
using System;
using System.Collections;

internal class SheetCollection : ICollection
{
    private Workbook book;

    private ArrayList sheets;

    /// <summary>
    /// After every public change this is 0 or a valid position, and it is 0 while the collection is
    /// empty.
    /// </summary>
    private int activeIndex;

    int ICollection.Count
    {
        get
        {
            return this.sheets.Count;
        }
    }

    bool ICollection.IsSynchronized
    {
        get
        {
            return this.sheets.IsSynchronized;
        }
    }

    object ICollection.SyncRoot
    {
        get
        {
            return this.sheets.SyncRoot;
        }
    }

    internal SheetCollection(Workbook book)
    {
        this.book = book;
        this.sheets = new ArrayList();
        this.activeIndex = 0;
    }

    void ICollection.CopyTo(Array array, int index)
    {
        this.sheets.CopyTo(array, index);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.sheets.GetEnumerator();
    }

    public Workbook Book
    {
        get
        {
            return this.book;
        }
    }

    public int Count
    {
        get
        {
            return this.sheets.Count;
        }
    }

    public Worksheet AddSheet()
    {
        return this.InsertSheet(this.Count);
    }

    public Worksheet AddSheet(Worksheet sheet)
    {
        return this.InsertSheet(this.Count, sheet);
    }

    public Worksheet InsertSheet(int index)
    {
        // The new sheet still passes through InsertSheet's name-uniqueness check.
        return this.InsertSheet(index, new Worksheet(this.Book));
    }

    public bool Contains(Worksheet sheet)
    {
        return this.sheets.Contains(sheet);
    }

    public bool Contains(string name)
    {
        return this.IndexOf(name) > -1;
    }

    public int IndexOf(Worksheet sheet)
    {
        return this.sheets.IndexOf(sheet);
    }

    public void RemoveSheet(Worksheet sheet)
    {
        this.sheets.Remove(sheet);
        this.ValidateActiveIndex();
    }

    public void RemoveSheetAt(int index)
    {
        this.sheets.RemoveAt(index);
        this.ValidateActiveIndex();
    }

    public void Clear()
    {
        this.sheets.Clear();
        this.ValidateActiveIndex();
    }

    public Worksheet AddSheet(string name)
    {
        Worksheet sheet = new Worksheet(this.book);
        sheet.Name = name;
        return this.AddSheet(sheet);
    }

    public void RemoveSheet(string name)
    {
        int index = this.IndexOf(name);
        bool notFound = index < 0;
        if (notFound)
        {
            string format = ResourceLocalizer.GetLocalizedText("Sheet '{0}' not found.");
            throw new IndexOutOfRangeException(string.Format(format, name));
        }
        this.RemoveSheetAt(index);
        this.ValidateActiveIndex();
    }

    public Worksheet InsertSheet(int index, Worksheet sheet)
    {
        // A sheet that still points at another book counts as owned only if that book's collection
        // contains it, so a sheet already removed from its old book can be inserted here.
        bool otherBook = sheet.Workbook != this.Book && sheet.Workbook != null && sheet.Workbook.Sheets.Contains(sheet);
        if (otherBook)
        {
            string value = "Sheet belongs to another book.";
            throw new ArgumentException(ResourceLocalizer.GetLocalizedText(value));
        }
        bool alreadyMember = this.Contains(sheet);
        if (alreadyMember)
        {
            string value2 = "Sheet is already a member of this book.";
            throw new ArgumentException(ResourceLocalizer.GetLocalizedText(value2));
        }
        // Uniqueness uses the case-insensitive name match, so 'Data' and 'data' conflict.
        bool duplicateName = this.Contains(sheet.Name);
        if (duplicateName)
        {
            string value3 = "Sheet names must be unique.";
            throw new ArgumentException(ResourceLocalizer.GetLocalizedText(value3));
        }
        sheet.OwningBook = this.Book;
        this.sheets.Insert(index, sheet);
        this.ValidateActiveIndex();
        return sheet;
    }

    public int IndexOf(string name)
    {
        foreach (Worksheet sheet in this.sheets)
        {
            // The third argument makes the comparison ignore case, and the first matching sheet in
            // list order wins.
            bool matches = string.Compare(sheet.Name, name, true) == 0;
            if (matches)
            {
                return this.sheets.IndexOf(sheet);
            }
        }
        return -1;
    }

    public int ActiveIndex
    {
        get
        {
            return this.activeIndex;
        }
        set
        {
            // An invalid value such as -1 or Count is stored as 0 instead.
            this.activeIndex = value;
            this.ValidateActiveIndex();
        }
    }

    private void ValidateActiveIndex()
    {
        // An out-of-range value goes back to the first sheet, not the last. With three sheets and
        // index 2 active, removing one leaves Count 2, so 2 > 1 and the index becomes 0. With no
        // sheets, Count - 1 is -1 and the index stays 0.
        bool outOfRange = this.activeIndex < 0 || this.activeIndex > this.Count - 1;
        if (outOfRange)
        {
            this.activeIndex = 0;
        }
    }

    public Worksheet this[int index]
    {
        get
        {
            return (Worksheet)this.sheets[index];
        }
    }

    public Worksheet this[string name]
    {
        get
        {
            int index = this.IndexOf(name);
            bool notFound = index < 0;
            // An unknown name raises IndexOutOfRangeException with the name in its message, as
            // RemoveSheet(string) does.
            if (notFound)
            {
                string format = ResourceLocalizer.GetLocalizedText("Sheet '{0}' not found.");
                throw new IndexOutOfRangeException(string.Format(format, name));
            }
            return (Worksheet)this.sheets[index];
        }
    }
}
