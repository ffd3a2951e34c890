using System;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Xml.Serialization;

namespace C1.FenleVel
{
    /// <summary>
    /// Properties for the RenderRoundRectangle object.
    /// </summary>
    public class RoundRectangleProps : RectangleProps
    {
        /// <summary>
        /// Creates new instance of RoundRectangleProps.
        /// </summary>
        public RoundRectangleProps()
        {
            // New objects start from the shared defaults: 5% of the width and 5% of the height.
            _ellipseWidth = s_DefEllipseWidth;
            _ellipseHeight = s_DefEllipseHeight;
        }

        /// <summary>
        /// The XmlSerializer and designer find ShouldSerialize methods by name, so this method's
        /// name must be kept.
        /// </summary>
        [Obfuscation(Exclude = true)]
        protected bool ShouldSerializeEllipseWidth()
        {
            // The width is saved only when it differs from the 5%width default.
            return !_ellipseWidth.Equals(s_DefEllipseWidth);
        }

        /// <summary>
        /// Same as the width: the name must be kept so the ShouldSerialize method can still be
        /// found.
        /// </summary>
        [Obfuscation(Exclude = true)]
        protected bool ShouldSerializeEllipseHeight()
        {
            // The height is saved only when it differs from the 5%height default.
            return !_ellipseHeight.Equals(s_DefEllipseHeight);
        }

        /// <summary>
        /// Assigns from other instance of the ShapeProps.
        /// </summary>
        /// <param name="source">Instance of the ShapeProps to assign from.</param>
        public override void AssignFrom(ShapeProps source)
        {
            // The base copy runs first and copies the rectangle settings. This override adds the
            // corner sizes.
            base.AssignFrom(source);
            // A source that is not a RoundRectangleProps leaves the corner sizes unchanged.
            RoundRectangleProps prps = source as RoundRectangleProps;
            if (prps != null)
            {
                // The corner sizes are copied as the Unit values that were set, for example
                // 5%width, not as converted lengths.
                _ellipseWidth = prps._ellipseWidth;
                _ellipseHeight = prps._ellipseHeight;
                // The resolved values are copied too, so the copy keeps the sizes already worked
                // out from the source.
                _resolvedEllipseWidth = prps._resolvedEllipseWidth;
                _resolvedEllipseHeight = prps._resolvedEllipseHeight;
            }
        }

        /// <summary>
        /// Gets or sets the width of ellipse, using for draw round corners for connection line with rectangle.
        /// </summary>
        public Unit EllipseWidth
        {
            get { return _ellipseWidth; }
            set
            {
                // The value is checked against the allowed length types before it is stored, so an
                // invalid unit never reaches the field.
                CheckCoord(value.AsUnit, s_PossibleLengthTypes);
                // The value is stored only after CheckCoord has accepted it.
                _ellipseWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the Height of ellipse, using for draw round corners for connection line with rectangle.
        /// </summary>
        public Unit EllipseHeight
        {
            get { return _ellipseHeight; }
            set
            {
                // The value is checked against the allowed length types before it is stored, so an
                // invalid unit never reaches the field.
                CheckCoord(value.AsUnit, s_PossibleLengthTypes);
                // The value is stored only after CheckCoord has accepted it.
                _ellipseHeight = value;
            }
        }

        /// <summary>
        /// This holds EllipseWidth as a plain number. It starts at 0 and is never set inside this
        /// class.
        /// </summary>
        internal double ResolvedEllipseWidth
        {
            get { return _resolvedEllipseWidth; }
            set { _resolvedEllipseWidth = value; }
        }

        /// <summary>
        /// This holds EllipseHeight as a plain number. It starts at 0 and is never set inside this
        /// class.
        /// </summary>
        internal double ResolvedEllipseHeight
        {
            get { return _resolvedEllipseHeight; }
            set { _resolvedEllipseHeight = value; }
        }

        /// <summary>
        /// Saved only when ShouldSerializeEllipseWidth returns true.
        /// </summary>
        [XmlAttribute("EllipseWidth")]
        private Unit _ellipseWidth;

        /// <summary>
        /// Saved only when ShouldSerializeEllipseHeight returns true.
        /// </summary>
        [XmlAttribute("EllipseHeight")]
        private Unit _ellipseHeight;

        /// <summary>
        /// The resolved sizes are saved with the object as well as the Unit values.
        /// </summary>
        [XmlAttribute("ResolvedEllipseWidth")]
        private double _resolvedEllipseWidth = 0;
        /// <summary>
        /// Starts at 0, like the resolved width.
        /// </summary>
        [XmlAttribute("ResolvedEllipseHeight")]
        private double _resolvedEllipseHeight = 0;

        /// <summary>
        /// The defaults are relative to the shape's own size. For example, a 200 by 100 rectangle
        /// gets corners about 10 wide and 5 high.
        /// </summary>
        internal static Unit s_DefEllipseWidth = (Unit)"5%width";
        /// <summary>
        /// These static defaults are shared by all instances and are compared against in the
        /// ShouldSerialize methods. If one is reassigned, that changes the default for every
        /// instance and which values get saved.
        /// </summary>
        internal static Unit s_DefEllipseHeight = (Unit)"5%height";
    }
}
