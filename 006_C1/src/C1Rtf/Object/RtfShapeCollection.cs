/*
 * Keeps the shapes of a drawing canvas and writes each one in order; reading and the XML writer do
 * nothing. Clone refills the target canvas's own Shapes list with clones, and only RtfShape
 * objects may be added. RtfPathShape collects path points, dropping any point equal to the
 * previous one, and hands them to its owning canvas as a poly shape. It can also test whether a
 * point set's bounding box, widened by a line-width margin, covers the shape's bounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace C1.C1Rtf.Object
{
    internal class RtfShapeCollection : RtfCollection
    {
        #region Internal constructors
        internal RtfShapeCollection(RtfDrawingCanvas owner)
            : base(owner)
        {
        }
        #endregion

        #region Public properties
        public RtfShape this[int index]
        {
            get
            {
                return (RtfShape)base[index];
            }
            set
            {
                base[index] = value;
            }
        }
        #endregion

        #region Overrided methods
        internal override void Read(RtfReader reader)
        {

        }
        internal override void Write(RtfWriter writer)
        {
            foreach (RtfShape shape in this)
            {
                shape.Write(writer);
            }
        }
        internal override void Read(System.Xml.XmlReader reader)
        {
        }
        internal override void Write(System.Xml.XmlWriter writer)
        {
        }
        #endregion

        /// <summary>
        /// Clears the target canvas's existing Shapes list and fills it with clones, so the
        /// returned object is that canvas's own list.
        /// </summary>
        internal override RtfCollection Clone(RtfObject owner)
        {
            RtfShapeCollection lst = ((RtfDrawingCanvas)owner).Shapes;

            lst.Clear();
            for (int i = 0; i < this.Count; i++)
            {
                RtfShape shape = (RtfShape)this[i].Clone();
                lst.Add(shape);
            }

            return lst;
        }
        /// <summary>
        /// Rejects anything that is not an RtfShape before the base check runs.
        /// </summary>
        internal override bool OnValidate(RtfObject obj)
        {
            if (!(obj is RtfShape))
                throw new ArgumentException("Need real RTF shape object.");

            return base.OnValidate(obj);
        }
    }

    /// <summary>
    /// Path shape built from a list of points; one curve point marks the whole path as curved.
    /// </summary>
    internal class RtfPathShape : RtfShape
    {
        private bool _curve;
        private List<RtfPolyPath> _polyPath;

        internal RtfPathShape(RtfObject owner)
            :
            base(owner, Canvas.ShapeType.None)
        {
            _polyPath = new List<RtfPolyPath>();
        }

        public bool IsCurve
        {
            get
            {
                return _curve;
            }
        }

        public void AddPolyLine(float x, float y)
        {
            // A point identical to the last stored point is dropped; the first point is always
            // stored.
            int index = _polyPath.Count - 1;

            if (index < 0 || _polyPath[index].X != x || _polyPath[index].Y != y)
            {
                _polyPath.Add(new RtfPolyPath(x, y));
            }
        }
        public void AddPolyCurve(float x, float y)
        {
            int index = _polyPath.Count - 1;

            if (index < 0 || _polyPath[index].X != x || _polyPath[index].Y != y)
            {
                _polyPath.Add(new RtfPolyPath(x, y, true));

                // Adding any curve point marks the whole path as curved, which widens the margin
                // used in Contains.
                _curve = true;
            }
        }

        internal void ApplyPath(bool closed)
        {
            RtfDrawingCanvas canvas = this.Owner as RtfDrawingCanvas;
            // ToArray copies the points, so points added later do not change what the canvas
            // received.
            RtfPolyPath[] polyPath = _polyPath.ToArray();

            canvas.AddPolyShape(this, polyPath, closed);
        }

        internal bool Contains(PointF[] pts)
        {
            // Fewer than three points never match.
            if (pts.Length <= 2)
                return false;
            float left = float.MaxValue, top = float.MaxValue;
            float right = float.MinValue, bottom = float.MinValue;
            for (int i = 0; i < pts.Length; i++)
            {
                left = Math.Min(pts[i].X, left);
                right = Math.Max(pts[i].X, right);
                top = Math.Min(pts[i].Y, top);
                bottom = Math.Max(pts[i].Y, bottom);
            }
            // The margin is LineWidth divided by 9525, raised to at least 1, and multiplied by 10
            // for curved paths. LineWidth 19050 gives 2, or 20 when curved.
            float pw = this.LineWidth / 9525.0f;
            pw = Math.Max(pw, 1) * (_curve ? 10 : 1);
            // Matches when the points' bounding box, grown by the margin on every side, encloses
            // the shape's Left, Top, Right and Bottom.
            if (left - pw <= this.Left &&
                top - pw <= this.Top &&
                right + pw >= this.Right &&
                bottom + pw >= this.Bottom)
            {
                return true;
            }
            return false;
        }
    }
}
