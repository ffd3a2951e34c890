/*
 * Keeps a document's images in order and writes the /XObject resource entry that names each one by
 * its position.
 */
namespace C1.C1Pdf
{
    using System;
    using System.Collections;

    internal class PdfImageCollection : ArrayList
    {
        internal C1PdfDocumentBase _doc;
        internal PdfImageCollection(C1PdfDocumentBase doc)
        {
            _doc = doc;
        }

        public new PdfImage this[int index]
        {
            get
            {
                return (PdfImage)base[index];
            }
            set
            {
                base[index] = value;
            }
        }

        internal void Write()
        {
            if (this.Count > 0)
            {
                _doc.Write("/XObject <<");
                foreach (PdfImage ui in this)
                {
                    // For example, images with object numbers 7 and 9 give "/XObject << /I0 7 0 R
                    // /I1 9 0 R >>"; an empty list writes nothing.
                    _doc.Write(" /I{0} {1} 0 R", this.IndexOf(ui), ui._objID);
                }
                _doc.Write(" >>\r\n");
            }
        }
    }
}
