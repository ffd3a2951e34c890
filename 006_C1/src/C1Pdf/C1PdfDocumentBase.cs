using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace C1.C1Pdf
{
	internal class PdfAnnotationCollection : ArrayList
	{
		internal C1PdfDocumentBase _doc;

		internal PdfAnnotationCollection(C1PdfDocumentBase doc)
		{
			_doc = doc;
		}

		internal void Resolve()
		{
			foreach (PdfAnnotation a in this)
			{
				// annotations whose page is not in the document get -1.
				if (_doc.Pages.Contains(a._page))
				{
					a._pageIndex = _doc.Pages.IndexOf(a._page);
				}
				else
				{
					a._pageIndex = -1;
				}
			}
		}
	}

	// represents a bookmark entry in the bookmarks tree
	internal class PdfBookmark : IComparable
	{
		internal int _objID;
		internal string _text;
		internal int _level;
		internal int _order;
		internal PdfPage _page;
		internal float _y;
		static int _ctr;

		internal PdfBookmark(string text, int level, PdfPage page, float y)
		{
			_text = text;
			_level = level;
			_page = page;
			_y = y;
			// the counter is static, so the order is shared by all bookmarks in the process and
			// breaks ties by creation order.
			_order = _ctr; _ctr++;
		}

		// **** properties
	
		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}
		public int Level
		{
			get { return _level; }
			set { _level = value; }
		}
		public PdfPage Page
		{
			get { return _page; }
			set { _page = value; }
		}
		public int PageIndex
		{
			get 
			{ 
				if (_page != null && _page._doc != null)
					return _page._doc.Pages.IndexOf(_page);
				return -1;
			}
		}
		public float Y
		{
			get { return _y; }
			set { _y = value; }
		}

		// **** implementation

		int IComparable.CompareTo(object obj)
		{
			PdfBookmark b = (PdfBookmark)obj;
			// bookmarks whose page is not in a document get index -1, so they sort ahead of every
			// page.
			int dif = this.PageIndex - b.PageIndex;
			// Higher Y sorts first. The Y gap is scaled by 1000 and truncated, so gaps under 0.001
			// count as equal and fall through to insertion order; for example, 500.0 against
			// 499.9995 gives (int)0.5 = 0.
			if (dif == 0) dif = (int)(1000.0f * (b._y - this._y));
			if (dif == 0) dif = this._order - b._order;
			if (dif == 0) dif = this._level - b._level;
			return dif;
		}

		internal void Write(C1PdfDocumentBase doc)
		{
			// create object and dictionary
			_objID = doc.BeginObj("Bookmark");
			doc.BeginDict();

			// write title
			doc.AddDictEntry("Title", _text, true);

			// write page destination
			int pageIndex = this._page._objID;
			doc.Write("/Dest [ {0} /XYZ null {1} null ]\r\n", 
				doc.FmtReference(pageIndex), doc.FmtDouble(_y));

			// write info
			this.WriteInfo(doc, "Parent", BookmarkInfoEnum.Parent);
			this.WriteInfo(doc, "First", BookmarkInfoEnum.FirstChild);
			this.WriteInfo(doc, "Prev", BookmarkInfoEnum.Previous);
			this.WriteInfo(doc, "Next", BookmarkInfoEnum.Next);
			this.WriteInfo(doc, "Last", BookmarkInfoEnum.LastChild);
			this.WriteInfo(doc, "Count", BookmarkInfoEnum.ChildCount);

			// close dictionary / object
			doc.EndDict();
			doc.EndObj();
		}
		internal void WriteInfo(C1PdfDocumentBase doc, string name, BookmarkInfoEnum info)
		{
			// get reference or count
			int index = this.GetInfo(doc, info);
			if (index < 0) return;

			if (info == BookmarkInfoEnum.ChildCount)
			{
				// zero is left out, so leaf entries carry no Count.
				if (index > 0) 
					doc.AddDictEntry("Count", (long)index);
			}
			else
			{
				// convert index to total object index
				int thisIndex = index + doc._bookmarks._objID + 1;
				doc.AddDictEntry(name, doc.FmtReference(thisIndex));
			}
		}

		// gets info about this bookmark: parent, child, next, prev...
		internal int GetInfo(C1PdfDocumentBase doc, BookmarkInfoEnum info)
		{
			// tree links come from position in this list, so it must already be sorted.
			PdfBookmarkCollection all = doc._bookmarks._valid;
			int index = all.IndexOf(this);
			switch (info)
			{
				case BookmarkInfoEnum.Parent: // parent at lower level
					for (int i = index - 1; i >= 0; i--)
					{
						if (all[i]._level < _level) return i;
					}
					break;

				case BookmarkInfoEnum.FirstChild: // deeper level is child
					if (index < all.Count - 1 && all[index + 1]._level > _level) 
						return index + 1;
					break;

				case BookmarkInfoEnum.LastChild: // last child
					{
						int i;
						for (i = index + 1; i < all.Count; i++) // go until deeper level
						{
							if (all[i]._level <= _level) break;
						}
						if (i - 1 > index) return i - 1; // valid child
					}break;

				case BookmarkInfoEnum.Next:
					for (int i = index + 1; i < all.Count; i++)
					{
						if (all[i]._level == _level) return i;
						if (all[i]._level < _level) return -1; // no more at this level
					}
					break;

				case BookmarkInfoEnum.Previous:
					for (int i = index - 1; i >= 0; i--)
					{
						if (all[i]._level == _level) return i;
						if (all[i]._level < _level) return -1; // no more at this level
					}
					break;

				// counts every deeper entry that follows, not only direct children; for levels
				// 0,1,2,1,0, entry 0 gives 3.
				case BookmarkInfoEnum.ChildCount: // count of items below, 0 if none
					for (int i = index + 1; i < all.Count; i++)
					{
						if (all[i]._level <= _level) 
							return i - index - 1;
					}
					return all.Count - index - 1;
			}
			return -1;
		}
	}
}
