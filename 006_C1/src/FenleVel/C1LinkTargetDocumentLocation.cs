using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
    /// <summary>
    /// Represents a link target that references a location within a document.
    /// </summary>
    public class C1LinkTargetDocumentLocation : C1LinkTarget
    {
        [XmlAttribute("DocumentLocation")]
        [C1Reference]
        private IDocumentLocation _documentLocation;

        private DocLocation _location;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1LinkTargetDocumentLocation"/>.
        /// </summary>
        public C1LinkTargetDocumentLocation()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1LinkTargetDocumentLocation"/> given a document location.
        /// </summary>
        /// <param name="documentLocation">An object that defines a location within a document.</param>
        public C1LinkTargetDocumentLocation(IDocumentLocation documentLocation)
        {
            _documentLocation = documentLocation;
        }

        /// <summary>
        /// Gets an <see cref="IDocumentLocation"/> instance that defines a location in the document.
        /// </summary>
        public IDocumentLocation DocumentLocation
        {
            get { return _documentLocation; }
        }
        
        internal override void FromMetafileTag(string[] items)
        {
            base.FromMetafileTag(items);

            // The base class reads the first item; items 1 to 5 hold page index, X, Y, Width and
            // Height.
            if (items.Length <= 1)
                return;

            _location = new DocLocation();
            _location.PageIndex = int.Parse(items[1]);
            // BoundsOnPage is a field on a class, so its X, Y, Width and Height can be set in
            // place; a property would hand back a copy of the struct and these assignments would
            // be lost.
            _location.BoundsOnPage.X = float.Parse(items[2], Utils.FloatFormatInfo);
            _location.BoundsOnPage.Y = float.Parse(items[3], Utils.FloatFormatInfo);
            _location.BoundsOnPage.Width = float.Parse(items[4], Utils.FloatFormatInfo);
            _location.BoundsOnPage.Height = float.Parse(items[5], Utils.FloatFormatInfo);
        }

        internal override void ToMetafileTag(StringBuilder sb)
        {
            base.ToMetafileTag(sb);

            int pageIndex;
            RectangleF bounds;

            // A location read back from a tag takes precedence over the live document location, so
            // a read record writes out the same values again.
            if (_location != null)
            {
                pageIndex = _location.PageIndex;
                bounds = _location.BoundsOnPage;
            }
            else
            {
                // When there is no page or the location is empty, no fields are appended; reading
                // that record back leaves the location null.
                if (_documentLocation == null || _documentLocation.Page == null || _documentLocation.Location.IsEmpty)
                    return;

                pageIndex = _documentLocation.Page.Index;
                // The rectangle is stored in millimetres, converted at the location's own DPI on
                // both axes with no offset.
                bounds = Utils.ConvertUnits(_documentLocation.Location, _documentLocation.LocationUnit, UnitTypeEnum.Mm,
                    _documentLocation.LocationDpi, _documentLocation.LocationDpi, 0f, 0f).ToRectangleF();
            }

            // Field order must match the parse order in FromMetafileTag.
            AppendField(sb, pageIndex.ToString());
            AppendField(sb, bounds.X.ToString(Utils.FloatFormatInfo));
            AppendField(sb, bounds.Y.ToString(Utils.FloatFormatInfo));
            AppendField(sb, bounds.Width.ToString(Utils.FloatFormatInfo));
            AppendField(sb, bounds.Height.ToString(Utils.FloatFormatInfo));
        }

        internal DocLocation Location
        {
            get { return _location; }
        }

        /// <summary>
        /// Gets the page of the referenced document location, or null if there is none.
        /// </summary>
        public override C1Page GetPage(C1Page currentPage, C1PrintDocument document)
        {
            // Only the document location is used; the parameters and any location read from a tag
            // are ignored.
            return _documentLocation == null ? null : _documentLocation.Page;
        }
        
        internal class DocLocation
        {
            public int PageIndex;
            public RectangleF BoundsOnPage;
        }
    }
}
