/*
 * Records a named link target over a page rectangle as an annotation, storing the name with a
 * leading '#'.
 */
using System.Drawing;

namespace C1.C1Pdf
{
    // encapsulates an link target
    internal class PdfTarget : PdfAnnotation
    {
        internal string _name;

        internal PdfTarget(string name, PdfPage page, RectangleF rc)
            : base(page, rc)
        {
            // A name that already starts with '#' is kept as is, so the prefix is never doubled.
            if (!name.StartsWith("#"))
            {
                name = "#" + name;
            }
            this._name = name;
        }
    }
}
