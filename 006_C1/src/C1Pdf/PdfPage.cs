using System;
using System.Collections;
using System.Drawing;
using System.Text;

namespace C1.C1Pdf
{
	/// <summary>
	/// One page: its size and the content stream the drawing methods build.
	/// </summary>
	internal class PdfPage
	{
		internal C1PdfDocumentBase _doc;
		internal int _objID;
		internal int _contentID;
		internal SizeF _size;
		internal StringBuilder _content;

		internal PdfPage(C1PdfDocumentBase doc, SizeF size)
		{
			_doc = doc;
			_size = size;
			_content = new StringBuilder();
		}

		public SizeF Size
		{
			get { return _size; }
			set { _size = value; }
		}

		internal void WriteContent()
		{
			byte[] data = Encoding.ASCII.GetBytes(_content.ToString());
			_contentID = _doc.WriteStreamObj("Page content", data, null);
		}

		/// <summary>
		/// Writes the page object: media box, content, the resources of the whole document, and
		/// the links and fields placed on it.
		/// </summary>
		internal void Write(int parentID)
		{
			_objID = _doc.BeginObj("Page");
			_doc.BeginDict();
			_doc.AddDictEntry("Type", "/Page");
			_doc.AddDictEntry("Parent", _doc.FmtReference(parentID));
			_doc.AddDictEntry("MediaBox", string.Format("[0 0 {0} {1}]", C1PdfDocumentBase.FormatNumber(_size.Width), C1PdfDocumentBase.FormatNumber(_size.Height)));
			_doc.AddDictEntry("Contents", _doc.FmtReference(_contentID));
			_doc.Write("/Resources ");
			_doc.BeginDict();
			_doc.AddDictEntry("ProcSet", "[/PDF /Text /ImageB /ImageC]");
			_doc.AddDictEntry("Font", _doc.GetFontResources());
			_doc._images.Write();
			_doc.EndDict();

			StringBuilder annots = new StringBuilder();
			foreach (PdfAnnotation a in _doc._annotations)
			{
				if (a._page == this && a is PdfLink)
					annots.AppendFormat(" {0}", _doc.FmtReference(a._objID));
			}
			foreach (PdfAcrofield af in _doc._acrofields)
			{
				if (af._page == this)
					annots.AppendFormat(" {0}", _doc.FmtReference(af._objID));
			}
			if (annots.Length > 0)
				_doc.AddDictEntry("Annots", "[" + annots.ToString() + " ]");
			_doc.EndDict();
			_doc.EndObj();
		}
	}

	/// <summary>
	/// The pages of a document, in order.
	/// </summary>
	internal class PdfPageCollection : ArrayList
	{
		internal C1PdfDocumentBase _doc;

		internal PdfPageCollection(C1PdfDocumentBase doc)
		{
			_doc = doc;
		}

		public new PdfPage this[int index]
		{
			get { return (PdfPage)base[index]; }
			set { base[index] = value; }
		}
	}
}
