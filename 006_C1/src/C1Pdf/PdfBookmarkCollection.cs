using System;
using System.Collections;

namespace C1.C1Pdf
{
	/// <summary>
	/// The document's bookmarks. On save, those whose page is in the document are sorted into
	/// _valid, which the outline tree is written from.
	/// </summary>
	internal class PdfBookmarkCollection : ArrayList
	{
		internal C1PdfDocumentBase _doc;
		internal int _objID;
		internal PdfBookmarkCollection _valid;

		internal PdfBookmarkCollection(C1PdfDocumentBase doc)
		{
			_doc = doc;
			if (doc != null)
				_valid = new PdfBookmarkCollection(null);
		}

		public new PdfBookmark this[int index]
		{
			get { return (PdfBookmark)base[index]; }
			set { base[index] = value; }
		}

		internal void Resolve()
		{
			_valid.Clear();
			foreach (PdfBookmark b in this)
			{
				if (b._page != null && _doc.Pages.Contains(b._page))
					_valid.Add(b);
			}
			_valid.Sort();
		}

		/// <summary>
		/// Writes the outline root and, right after it, one object per valid bookmark: the
		/// bookmarks find each other by position after the root.
		/// </summary>
		internal void Write()
		{
			if (_valid.Count == 0)
				return;
			int first = -1, last = -1;
			for (int i = 0; i < _valid.Count; i++)
			{
				if (_valid[i].GetInfo(_doc, BookmarkInfoEnum.Parent) < 0)
				{
					if (first < 0)
						first = i;
					last = i;
				}
			}
			_objID = _doc.BeginObj("Outlines");
			_doc.BeginDict();
			_doc.AddDictEntry("Type", "/Outlines");
			_doc.AddDictEntry("First", _doc.FmtReference(_objID + 1 + first));
			_doc.AddDictEntry("Last", _doc.FmtReference(_objID + 1 + last));
			_doc.AddDictEntry("Count", _valid.Count);
			_doc.EndDict();
			_doc.EndObj();
			foreach (PdfBookmark b in _valid)
				b.Write(_doc);
		}
	}
}
