/*
 * Base for page annotations: target page, rectangle, object number, and a page index starting at
 * -1.
 */
using System.Drawing;

namespace C1.C1Pdf
{
	internal abstract class PdfAnnotation
	{
		internal int		_objID;
		internal RectangleF	_rc;
		internal PdfPage	_page;
		internal int		_pageIndex;

		PdfAnnotation()
		{
		}

		internal PdfAnnotation(PdfPage page, RectangleF rc)
		{
			_page = page;
			_rc = rc;
			_pageIndex = -1;
		}
	}
}
