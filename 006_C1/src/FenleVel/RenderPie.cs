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
    /// Properties for the RenderPie and RenderArc objects.
    /// </summary>
    public class EllipsePartProps : RectangleProps
    {
        /// <summary>
        /// Creates new instance of EllipsePartProps.
        /// </summary>
        public EllipsePartProps()
        {
        }

        /// <summary>
        /// Assigns from other instance of the ShapeProps.
        /// </summary>
        /// <param name="source">Instance of the ShapeProps to assign from.</param>
        public override void AssignFrom(ShapeProps source)
        {
            // The base copy runs first so the shared rectangle settings are copied before the
            // angles.
            base.AssignFrom(source);
            // The source may be a plain ShapeProps. In that case the angles are left unchanged and
            // only the base settings are copied.
            EllipsePartProps prps = source as EllipsePartProps;
            if (prps != null)
            {
                _startAngle = prps._startAngle;
                _sweepAngle = prps._sweepAngle;
            }
        }

        /// <summary>
        /// Gets or sets the angle in degrees measured clockwise from the x-axis to the starting point of the arc.
        /// </summary>
        public float StartAngle
        {
            // The value is in degrees, measured clockwise from the x-axis, as GDI+ AddPie and
            // AddArc expect it.
            get { return _startAngle; }
            set { _startAngle = value; }
        }

        /// <summary>
        /// Gets or sets the angle in degrees measured clockwise from the System.Drawing.Arc.startAngle
        /// parameter to ending point of the arc.
        /// </summary>
        public float SweepAngle
        {
            // The default of 360 makes a new pie or arc a full ellipse. Negative values sweep
            // counter-clockwise in GDI+.
            get { return _sweepAngle; }
            set { _sweepAngle = value; }
        }

        /// <summary>
        /// The DefaultValue attributes match the field initialisers. If one is changed, the other
        /// must be changed too, or saved and loaded values will differ.
        /// </summary>
        [DefaultValue(0)]
        [XmlAttribute("StartAngle")]
        private float _startAngle = 0;
        /// <summary>
        /// This default of 360 must stay equal to the initialiser on the line below.
        /// </summary>
        [DefaultValue(360)]
        [XmlAttribute("SweepAngle")]
        private float _sweepAngle = 360;
    }

    /// <summary>
    /// Pie render.
    /// </summary>
    public class RenderPie : RenderEllipse
    {
        #region public
        /// <summary>
        /// Initializes new instance of pie render.
        /// </summary>
        public RenderPie()
            : this(null)
        { }

        /// <summary>
        /// Initializes new instance of the pie render.
        /// </summary>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        public RenderPie(Unit width, Unit height, float startAngle, float sweepAngle)
            : this(null, width, height, startAngle, sweepAngle)
        { }

        /// <summary>
        /// Initializes new instance of the pie render.
        /// </summary>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the pie.</param>
        public RenderPie(Unit width, Unit height, float startAngle, float sweepAngle, 
            LineDef shapeLine)
            : this(null, width, height, startAngle, sweepAngle, shapeLine)
        { }

        /// <summary>
        /// Initializes new instance of the pie render.
        /// </summary>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the pie.</param>
        /// <param name="shapeFillColor">Color used to fill the pie.</param>
        public RenderPie(Unit width, Unit height, float startAngle, float sweepAngle,
            LineDef shapeLine, Color shapeFillColor)
            : this(null, width, height, startAngle, sweepAngle, shapeLine, shapeFillColor)
        { }

        /// <summary>
        /// Initializes new instance of the pie render.
        /// </summary>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the pie.</param>
        /// <param name="shapeFillBrush">Brush used to fill the pie.</param>
        public RenderPie(Unit width, Unit height, float startAngle, float sweepAngle,
            LineDef shapeLine, Brush shapeFillBrush)
            : this(null, width, height, startAngle, sweepAngle, shapeLine, shapeFillBrush)
        { }

        /// <summary>
        /// Initializes new instance of pie render.
        /// </summary>
        /// <param name="x">X-coordinate of the pie.</param>
        /// <param name="y">Y-coordinate of the pie.</param>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        public RenderPie(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle)
            : this(null, x, y, width, height, startAngle, sweepAngle)
        { }

        /// <summary>
        /// Initializes new instance of pie render.
        /// </summary>
        /// <param name="x">X-coordinate of the pie.</param>
        /// <param name="y">Y-coordinate of the pie.</param>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the pie.</param>
        public RenderPie(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle,
            LineDef shapeLine)
            : this(null, x, y, width, height, startAngle, sweepAngle, shapeLine)
        { }

        /// <summary>
        /// Initializes new instance of pie render.
        /// </summary>
        /// <param name="x">X-coordinate of the pie.</param>
        /// <param name="y">Y-coordinate of the pie.</param>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the pie.</param>
        /// <param name="shapeFillColor">Color used to fill the pie.</param>
        public RenderPie(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle,
            LineDef shapeLine, Color shapeFillColor)
            : this(null, x, y, width, height, startAngle, sweepAngle, shapeLine, shapeFillColor)
        { }

        /// <summary>
        /// Initializes new instance of pie render.
        /// </summary>
        /// <param name="x">X-coordinate of the pie.</param>
        /// <param name="y">Y-coordinate of the pie.</param>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the pie.</param>
        /// <param name="shapeFillBrush">Brush used to fill the pie.</param>
        public RenderPie(Unit x, Unit y, Unit width, Unit height, float startAngle, float sweepAngle,
            LineDef shapeLine, Brush shapeFillBrush)
            : this(null, x, y, width, height, startAngle, sweepAngle, shapeLine, shapeFillBrush)
        { }
        #endregion public

        #region Protected
        /// <summary>
        /// Initializes new instance of pie render.
        /// </summary>
        /// <param name="document">Document this renderPie belongs to.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderPie(C1PrintDocument document)
            : base(document)
        {
        }

        /// <summary>
        /// Initializes new instance of the pie render.
        /// </summary>
        /// <param name="document">Document this renderPie belongs to.</param>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderPie(C1PrintDocument document, Unit width, Unit height, float startAngle, float sweepAngle)
            : base(document, width, height)
        {
            // The angles are set after the base constructor has run, because only then has
            // CreateProps supplied the EllipsePartProps object that Pie returns.
            Pie.StartAngle = startAngle;
            Pie.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of the pie render.
        /// </summary>
        /// <param name="document">Document this renderPie belongs to.</param>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the pie.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderPie(C1PrintDocument document, Unit width, Unit height, float startAngle, float sweepAngle,
            LineDef shapeLine)
            : base(document, width, height, shapeLine)
        {
            // Same rule as above: Pie is only valid once the base constructor has created the
            // props.
            Pie.StartAngle = startAngle;
            Pie.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of the pie render.
        /// </summary>
        /// <param name="document">Document this renderPie belongs to.</param>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the pie.</param>
        /// <param name="shapeFillColor">Color used to fill the pie.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderPie(C1PrintDocument document, Unit width, Unit height, float startAngle, float sweepAngle,
            LineDef shapeLine, Color shapeFillColor)
            : base(document, width, height, shapeLine, shapeFillColor)
        {
            // Same rule as above: Pie is only valid once the base constructor has created the
            // props.
            Pie.StartAngle = startAngle;
            Pie.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of the pie render.
        /// </summary>
        /// <param name="document">Document this renderPie belongs to.</param>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the pie.</param>
        /// <param name="shapeFillBrush">Brush used to fill the pie.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderPie(C1PrintDocument document, Unit width, Unit height, float startAngle, float sweepAngle,
            LineDef shapeLine, Brush shapeFillBrush)
            : base(document, width, height, shapeLine, shapeFillBrush)
        {
            // Same rule as above: Pie is only valid once the base constructor has created the
            // props.
            Pie.StartAngle = startAngle;
            Pie.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of pie render.
        /// </summary>
        /// <param name="document">Document this renderPie belongs to.</param>
        /// <param name="x">X-coordinate of the pie.</param>
        /// <param name="y">Y-coordinate of the pie.</param>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderPie(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height,
            float startAngle, float sweepAngle)
            : base(document, x, y, width, height)
        {
            // Same rule as above: Pie is only valid once the base constructor has created the
            // props.
            Pie.StartAngle = startAngle;
            Pie.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of pie render.
        /// </summary>
        /// <param name="document">Document this renderPie belongs to.</param>
        /// <param name="x">X-coordinate of the pie.</param>
        /// <param name="y">Y-coordinate of the pie.</param>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the pie.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderPie(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height,
            float startAngle, float sweepAngle, LineDef shapeLine)
            : base(document, x, y, width, height, shapeLine)
        {
            // Same rule as above: Pie is only valid once the base constructor has created the
            // props.
            Pie.StartAngle = startAngle;
            Pie.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of pie render.
        /// </summary>
        /// <param name="document">Document this renderPie belongs to.</param>
        /// <param name="x">X-coordinate of the pie.</param>
        /// <param name="y">Y-coordinate of the pie.</param>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the pie.</param>
        /// <param name="shapeFillColor">Color used to fill the pie.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderPie(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height,
            float startAngle, float sweepAngle, LineDef shapeLine, Color shapeFillColor)
            : base(document, x, y, width, height, shapeLine, shapeFillColor)
        {
            // Same rule as above: Pie is only valid once the base constructor has created the
            // props.
            Pie.StartAngle = startAngle;
            Pie.SweepAngle = sweepAngle;
        }

        /// <summary>
        /// Initializes new instance of pie render.
        /// </summary>
        /// <param name="document">Document this renderPie belongs to.</param>
        /// <param name="x">X-coordinate of the pie.</param>
        /// <param name="y">Y-coordinate of the pie.</param>
        /// <param name="width">The width of pie.</param>
        /// <param name="height">The height of pie.</param>
        /// <param name="startAngle">The angle in degrees measured clockwise from the x-axis to the starting point of the arc.</param>
        /// <param name="sweepAngle">The angle in degrees measured clockwise from the System.Drawing.Arc.startAngle parameter to ending point of the arc.</param>
        /// <param name="shapeLine">Line used to draw the pie.</param>
        /// <param name="shapeFillBrush">Brush used to fill the pie.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderPie(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height,
            float startAngle, float sweepAngle, LineDef shapeLine, Brush shapeFillBrush)
            : base(document, x, y, width, height, shapeLine, shapeFillBrush)
        {
            // Same rule as above: Pie is only valid once the base constructor has created the
            // props.
            Pie.StartAngle = startAngle;
            Pie.SweepAngle = sweepAngle;
        }
        #endregion

        #region Pie
        /// <summary>
        /// Gets reference to Pie properties.
        /// </summary>
        public EllipsePartProps Pie
        {
            // This cast only succeeds because CreateProps below creates an EllipsePartProps. If
            // that override changes, the cast throws InvalidCastException.
            get { return (EllipsePartProps)Ellipse; }
        }

        /// <summary>
        /// Supplies the props object for this render. Its type has to match the cast in Pie.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override ShapeProps CreateProps()
        {
            // A new object starts with start angle 0 and sweep 360, which is a full ellipse.
            return new EllipsePartProps();
        }
        #endregion Pie

        #region Drawing handling
        /// <summary>
        /// Same shadow, fill and outline order as the ellipse, but every shape is a pie slice built
        /// from Pie.StartAngle and Pie.SweepAngle.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void InternalDrawShape(Graphics g, Rectangle rectanglePx, Rectangle shadowPenPx, Rectangle shadowFillPx, ShapeParams shapeParams)
        {
            // 1) draw shadow
            if (shapeParams.ShadowVisible)
            {
                // A filled pie casts a solid wedge-shaped shadow. An unfilled pie casts only the
                // shadow of its outline.
                if (Style.IsHasShapeFill(shapeParams.Context))
                {
                    // The path is disposed right after use because it holds a native GDI+
                    // resource.
                    using (GraphicsPath shadowFillPath = new GraphicsPath())
                    {
                        // AddPie closes the wedge through the centre, so the shadow shape matches
                        // the filled pie.
                        shadowFillPath.AddPie(shadowFillPx, Pie.StartAngle, Pie.SweepAngle);
                        // The WPF shadow colour is converted to a GDI+ colour for the brush.
                        using (SolidBrush brush = new SolidBrush(GraphicsUtils.ConvertColor(shapeParams.ShadowParams.Color)))
                            g.FillPath(brush, shadowFillPath);
                    }
                }
                else if (shapeParams.Pen != null)
                    shapeParams.Pen.DrawPie(g, (float)shapeParams.PenWidth, shapeParams.ShadowParams.Color, c_TransparentColor,
                        shadowPenPx, Pie.StartAngle, Pie.SweepAngle);
            }

            // 2) Draw Fill
            if (Style.IsHasShapeFill(shapeParams.Context))
            {
                // The fill is painted as a rectangle clipped to the wedge, so any style fill takes
                // the pie's shape.
                using (GraphicsPath path = new GraphicsPath())
                {
                    // The wedge is built from the same angles as the outline, so the fill and the
                    // outline line up.
                    path.AddPie(rectanglePx, Pie.StartAngle, Pie.SweepAngle);
                    // Graphics.Clip returns a copy. It is restored and disposed in the finally
                    // block below.
                    Region oldClip = g.Clip;
                    try
                    {
                        // Intersect keeps the caller's existing clip in effect.
                        g.SetClip(path, CombineMode.Intersect);
                        // The fill covers the whole bounding rectangle, and the clip trims it to
                        // the wedge. The numbers 52 and 51 are passed to FillRect as they stand.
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

            // 3) Draw pie outline
            if (shapeParams.Pen != null)
                shapeParams.Pen.DrawPie(g, (float)shapeParams.PenWidth, rectanglePx, Pie.StartAngle, Pie.SweepAngle);
        }
        #endregion Drawing handling
    }
}
