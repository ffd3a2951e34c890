using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using C1.TalleRen;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;

namespace C1.FenleVel
{
    /// <summary>
    /// Properties for the RenderArc object.
    /// </summary>
    public class ArcProps : EllipsePartProps
    {
        /// <summary>
        /// Creates new instance of ArcProps.
        /// </summary>
        public ArcProps()
        {
        }

        /// <summary>
        /// Assigns from other instance of the ShapeProps.
        /// </summary>
        /// <param name="source">Instance of the ShapeProps to assign from.</param>
        public override void AssignFrom(ShapeProps source)
        {
            // The base copy runs first and copies the rectangle settings and the angles. This
            // override adds only Closed.
            base.AssignFrom(source);
            // A source that is not an ArcProps leaves Closed unchanged.
            ArcProps prps = source as ArcProps;
            if (prps != null)
            {
                _closed = prps._closed;
            }
        }

        /// <summary>
        /// Gets or sets whether the arc should be closed.
        /// </summary>
        public bool Closed
        {
            // When Closed is true, the outline is drawn with a chord joining the arc's two ends. A
            // fill, if the style has one, is always bounded by that chord, whatever Closed is set
            // to.
            get { return _closed; }
            set { _closed = value; }
        }

        /// <summary>
        /// The DefaultValue of false must stay equal to the initialiser on the line below.
        /// </summary>
        [DefaultValue(false)]
        [XmlAttribute("Closed")]
        private bool _closed = false;
    }

    /// <summary>
    /// Arc render.
    /// </summary>
    public class RenderArc : RenderEllipse
    {
        #region public
        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        public RenderArc()
            : this(null)
        { }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        public RenderArc(Unit width, Unit height, float startAngle, float sweepAngle)
            : this(null, width, height, startAngle, sweepAngle)
        { }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the arc.</param>
        public RenderArc(Unit width, Unit height, float startAngle, float sweepAngle, LineDef shapeLine)
            : this(null, width, height, startAngle, sweepAngle, shapeLine)
        { }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the arc.</param>
        /// <param name="shapeFillColor">Color used to fill the arc.</param>
        public RenderArc(Unit width, Unit height, float startAngle, float sweepAngle, LineDef shapeLine, Color shapeFillColor)
            : this(null, width, height, startAngle, sweepAngle, shapeLine, shapeFillColor)
        { }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the arc.</param>
        /// <param name="shapeFillBrush">Brush used to fill the arc.</param>
        public RenderArc(Unit width, Unit height, float startAngle, float sweepAngle, LineDef shapeLine, Brush shapeFillBrush)
            : this(null, width, height, startAngle, sweepAngle, shapeLine, shapeFillBrush)
        { }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="x">X-coordinate of the arc.</param>
        /// <param name="y">Y-coordinate of the arc.</param>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        public RenderArc(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle)
            : this(null, x, y, width, height, startAngle, sweepAngle)
        { }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="x">X-coordinate of the arc.</param>
        /// <param name="y">Y-coordinate of the arc.</param>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the arc.</param>
        public RenderArc(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, LineDef shapeLine)
            : this(null, x, y, width, height, startAngle, sweepAngle, shapeLine)
        { }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="x">X-coordinate of the arc.</param>
        /// <param name="y">Y-coordinate of the arc.</param>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the arc.</param>
        /// <param name="shapeFillColor">Color used to fill the arc.</param>
        public RenderArc(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, LineDef shapeLine, Color shapeFillColor)
            : this(null, x, y, width, height, startAngle, sweepAngle, shapeLine, shapeFillColor)
        { }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="x">X-coordinate of the arc.</param>
        /// <param name="y">Y-coordinate of the arc.</param>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the arc.</param>
        /// <param name="shapeFillBrush">Brush used to fill the arc.</param>
        public RenderArc(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, LineDef shapeLine, Brush shapeFillBrush)
            : this(null, x, y, width, height, startAngle, sweepAngle, shapeLine, shapeFillBrush)
        { }
        #endregion

        #region Protected
        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="document">Document this renderArc belongs to.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderArc(C1PrintDocument document) : base(document) { }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="document">Document this renderArc belongs to.</param>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderArc(C1PrintDocument document, Unit width, Unit height, float startAngle, float sweepAngle)
            : base(document, width, height)
        {
            // The angles are set after the base constructor has run, because only then does Arc
            // return the ArcProps created by CreateProps.
            Arc.StartAngle = startAngle;
            Arc.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="document">Document this renderArc belongs to.</param>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the arc.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderArc(C1PrintDocument document, Unit width, Unit height, float startAngle, float sweepAngle, LineDef shapeLine)
            : base(document, width, height, shapeLine)
        {
            // Same rule as above: Arc is only valid once the base constructor has created the
            // props.
            Arc.StartAngle = startAngle;
            Arc.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="document">Document this renderArc belongs to.</param>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the arc.</param>
        /// <param name="shapeFillColor">Color used to fill the arc.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderArc(C1PrintDocument document, Unit width, Unit height, float startAngle, float sweepAngle, LineDef shapeLine, Color shapeFillColor)
            : base(document, width, height, shapeLine, shapeFillColor)
        {
            // Same rule as above: Arc is only valid once the base constructor has created the
            // props.
            Arc.StartAngle = startAngle;
            Arc.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="document">Document this renderArc belongs to.</param>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the arc.</param>
        /// <param name="shapeFillBrush">Brush used to fill the arc.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderArc(C1PrintDocument document, Unit width, Unit height, float startAngle, float sweepAngle, LineDef shapeLine, Brush shapeFillBrush)
            : base(document, width, height, shapeLine, shapeFillBrush)
        {
            // Same rule as above: Arc is only valid once the base constructor has created the
            // props.
            Arc.StartAngle = startAngle;
            Arc.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="document">Document this renderArc belongs to.</param>
        /// <param name="x">X-coordinate of the arc.</param>
        /// <param name="y">Y-coordinate of the arc.</param>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderArc(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle)
            : base(document, x, y, width, height)
        {
            // Same rule as above: Arc is only valid once the base constructor has created the
            // props.
            Arc.StartAngle = startAngle;
            Arc.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="document">Document this renderArc belongs to.</param>
        /// <param name="x">X-coordinate of the arc.</param>
        /// <param name="y">Y-coordinate of the arc.</param>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the arc.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderArc(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, LineDef shapeLine)
            : base(document, x, y, width, height, shapeLine)
        {
            // Same rule as above: Arc is only valid once the base constructor has created the
            // props.
            Arc.StartAngle = startAngle;
            Arc.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="document">Document this renderArc belongs to.</param>
        /// <param name="x">X-coordinate of the arc.</param>
        /// <param name="y">Y-coordinate of the arc.</param>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the arc.</param>
        /// <param name="shapeFillColor">Color used to fill the arc.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderArc(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, LineDef shapeLine, Color shapeFillColor)
            : base(document, x, y, width, height, shapeLine, shapeFillColor)
        {
            // Same rule as above: Arc is only valid once the base constructor has created the
            // props.
            Arc.StartAngle = startAngle;
            Arc.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of the arc render.
        /// </summary>
        /// <param name="document">Document this renderArc belongs to.</param>
        /// <param name="x">X-coordinate of the arc.</param>
        /// <param name="y">Y-coordinate of the arc.</param>
        /// <param name="width">The width of arc.</param>
        /// <param name="height">The height of arc.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the arc.</param>
        /// <param name="shapeFillBrush">Brush used to fill the arc.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderArc(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle, LineDef shapeLine, Brush shapeFillBrush)
            : base(document, x, y, width, height, shapeLine, shapeFillBrush)
        {
            // Same rule as above: Arc is only valid once the base constructor has created the
            // props.
            Arc.StartAngle = startAngle;
            Arc.SweepAngle = sweepAngle;
        }
        #endregion

        #region Arc
        /// <summary>
        /// Replaces the EllipsePartProps that RenderEllipse would otherwise use with ArcProps, so
        /// that Closed is available.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override ShapeProps CreateProps()
        {
            // A new object starts as a full 360-degree sweep that is not closed.
            return new ArcProps();
        }

        /// <summary>
        /// Gets reference to the arc properties, which hold the angles and the Closed flag.
        /// </summary>
        public ArcProps Arc
        {
            // This cast relies on CreateProps above returning an ArcProps.
            get { return (ArcProps)Ellipse; }
        }
        #endregion

        #region Drawing handling
        /// <summary>
        /// Same shadow, fill and outline order as the ellipse. Here Closed decides the outline
        /// shape, and the fill always uses the chord-closed region.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void InternalDrawShape(Graphics g, Rectangle rectanglePx, Rectangle shadowPenPx, Rectangle shadowFillPx, ShapeParams shapeParams)
        {
            // 1) draw shadow
            if (shapeParams.ShadowVisible)
            {
                // A filled arc casts a solid shadow of the region between the arc and its chord,
                // whether or not Closed is set.
                if (Style.IsHasShapeFill(shapeParams.Context))
                {
                    // The path is disposed right after use because it holds a native GDI+
                    // resource.
                    using (GraphicsPath shadowFillPath = new GraphicsPath())
                    {
                        // Unlike AddPie, AddArc adds only the curve, with no lines to the centre.
                        shadowFillPath.AddArc(shadowFillPx, Arc.StartAngle, Arc.SweepAngle);
                        // Closing the figure adds the straight chord between the arc's ends, which
                        // gives a region that can be filled.
                        shadowFillPath.CloseAllFigures();
                        // The WPF shadow colour is converted to a GDI+ colour for the brush.
                        using (SolidBrush brush = new SolidBrush(GraphicsUtils.ConvertColor(shapeParams.ShadowParams.Color)))
                            g.FillPath(brush, shadowFillPath);
                    }
                }
                else if (Arc.Closed && shapeParams.Pen != null)
                {
                    // An unfilled closed arc casts the shadow of its outline, including the chord.
                    using (GraphicsPath shadowFillPath = new GraphicsPath())
                    {
                        // The pen-shadow rectangle is used here, not the fill-shadow one, because
                        // only an outline is drawn.
                        shadowFillPath.AddArc(shadowPenPx, Arc.StartAngle, Arc.SweepAngle);
                        // Closing the figure adds the chord so the shadow matches the closed
                        // outline drawn in pass 3.
                        shadowFillPath.CloseAllFigures();
                        // Passes the shadow colour and a transparent colour along with the closed
                        // path. The two true flags are passed to DrawPath as they stand.
                        shapeParams.Pen.DrawPath(g, (float)shapeParams.PenWidth,
                            shapeParams.ShadowParams.Color, c_TransparentColor, shadowFillPath,
                            true, true);
                    }
                }
                else if (shapeParams.Pen != null)
                {
                    // An open, unfilled arc casts the shadow of the curve only.
                    shapeParams.Pen.DrawArc(g, (float)shapeParams.PenWidth, shapeParams.ShadowParams.Color, c_TransparentColor,
                        shadowPenPx, Arc.StartAngle, Arc.SweepAngle);
                }

            }

            // 2) Draw Fill
            if (Style.IsHasShapeFill(shapeParams.Context))
            {
                // The fill region is the arc plus its chord, so it matches the solid shadow above.
                using (GraphicsPath path = new GraphicsPath())
                {
                    // The path is built from the same rectangle and angles as the outline, so the
                    // fill and the outline line up.
                    path.AddArc(rectanglePx, Arc.StartAngle, Arc.SweepAngle);
                    // Without closing the figure, the clip would be bounded by an open curve, and
                    // GDI+ fills that as if it were closed anyway. Closing it here makes the
                    // region explicit.
                    path.CloseAllFigures();
                    // Graphics.Clip returns a copy. It is restored and disposed in the finally
                    // block below.
                    Region oldClip = g.Clip;
                    try
                    {
                        // Intersect keeps the caller's existing clip in effect.
                        g.SetClip(path, CombineMode.Intersect);
                        // The fill covers the whole bounding rectangle, and the clip trims it to
                        // the arc segment. The numbers 52 and 51 are passed to FillRect as they
                        // stand.
                        GraphicsUtils.FillRect(g, Style, shapeParams.Context, 52, 51,
                                                                    rectanglePx.X, rectanglePx.Y, rectanglePx.Width, rectanglePx.Height);
                    }
                    finally
                    {
                        // The clip is restored even if the fill throws, so the outline pass is not
                        // clipped.
                        g.SetClip(oldClip, CombineMode.Replace);
                        // The saved region copy is freed once it has been restored.
                        oldClip.Dispose();
                    }
                }
            }

            // 3) Draw arc outline
            if (shapeParams.Pen != null)
            {
                // A closed outline is drawn as a path so the chord and the curve are stroked
                // together with matching joins.
                if (Arc.Closed)
                {
                    // The path is disposed right after use because it holds a native GDI+
                    // resource.
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        // The path uses the same rectangle and angles as the fill, so the outline
                        // sits on the fill's edge.
                        path.AddArc(rectanglePx, Arc.StartAngle, Arc.SweepAngle);
                        // Closing the figure adds the chord between the arc's two ends.
                        path.CloseAllFigures();
                        // The closed path is stroked with the shape's own pen colours.
                        shapeParams.Pen.DrawPath(g, (float)shapeParams.PenWidth, path);
                    }
                }
                else
                    shapeParams.Pen.DrawArc(g, (float)shapeParams.PenWidth, rectanglePx, Arc.StartAngle, Arc.SweepAngle);
            }
        }
        #endregion
    }
}
