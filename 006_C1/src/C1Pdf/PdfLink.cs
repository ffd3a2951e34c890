using System.Drawing;

namespace C1.C1Pdf
{
	/// <summary>
	/// A link area on a page. A url that starts with # goes to the target of that name in the
	/// document; any other url is opened as a URI.
	/// </summary>
	internal class PdfLink : PdfAnnotation
	{
		internal string _url;

		internal PdfLink(string url, PdfPage page, RectangleF rc)
			: base(page, rc)
		{
			_url = url;
		}

		internal void Write(C1PdfDocumentBase doc)
		{
			_objID = doc.BeginObj("Link");
			doc.BeginDict();
			doc.AddDictEntry("Type", "/Annot");
			doc.AddDictEntry("Subtype", "/Link");
			doc.AddDictEntry("Rect", C1PdfDocumentBase.FmtRect(_page, _rc));
			doc.AddDictEntry("Border", "[0 0 0]");
			if (_url.StartsWith("#"))
			{
				// a target that is missing or off the document leaves the link without a destination
				foreach (PdfAnnotation a in doc._annotations)
				{
					PdfTarget target = a as PdfTarget;
					if (target != null && target._name == _url && target._pageIndex >= 0)
					{
						doc.AddDictEntry("Dest", string.Format("[{0} /XYZ {1} {2} null]",
							doc.FmtReference(target._page._objID),
							doc.FmtDouble(target._rc.Left), doc.FmtDouble(target._page._size.Height - target._rc.Top)));
						break;
					}
				}
			}
			else
			{
				doc.Write("/A ");
				doc.BeginDict();
				doc.AddDictEntry("S", "/URI");
				doc.AddDictEntry("URI", _url, true);
				doc.EndDict();
			}
			doc.EndDict();
			doc.EndObj();
		}
	}
}
