using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Media;
using C1.TalleRen;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;

namespace C1.FenleVel
{
    /// <summary>
    /// Ellipse render.
    /// </summary>
    public class RenderEllipse : RenderRectangle
    {
        #region public
        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        public RenderEllipse()
            : this(null)
        { }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        public RenderEllipse(Unit width, Unit height)
            : this(null, width, height)
        { }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        /// <param name="shapeLine">Line used to draw the ellipse.</param>
        public RenderEllipse(Unit width, Unit height, LineDef shapeLine)
            : this(null, width, height, shapeLine)
        { }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        /// <param name="shapeLine">Line used to draw the ellipse.</param>
        /// <param name="shapeFillColor">Color used to fill the ellipse.</param>
        public RenderEllipse(Unit width, Unit height, LineDef shapeLine, Color shapeFillColor)
            : this(null, width, height, shapeLine, shapeFillColor)
        { }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        /// <param name="shapeLine">Line used to draw the ellipse.</param>
        /// <param name="shapeFillBrush">Brush used to fill the ellipse.</param>
        public RenderEllipse(Unit width, Unit height, LineDef shapeLine, Brush shapeFillBrush)
            : this(null, width, height, shapeLine, shapeFillBrush)
        { }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="x">X-coordinate of the ellipse.</param>
        /// <param name="y">Y-coordinate of the ellipse.</param>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        public RenderEllipse(Unit x, Unit y, Unit width, Unit height)
            : this(null, x, y, width, height)
        { }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="x">X-coordinate of the ellipse.</param>
        /// <param name="y">Y-coordinate of the ellipse.</param>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        /// <param name="shapeLine">Line used to draw the ellipse.</param>
        public RenderEllipse(Unit x, Unit y, Unit width, Unit height, LineDef shapeLine)
            : this(null, x, y, width, height, shapeLine)
        { }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="x">X-coordinate of the ellipse.</param>
        /// <param name="y">Y-coordinate of the ellipse.</param>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        /// <param name="shapeLine">Line used to draw the ellipse.</param>
        /// <param name="shapeFillColor">Color used to fill the ellipse.</param>
        public RenderEllipse(Unit x, Unit y, Unit width, Unit height, LineDef shapeLine, Color shapeFillColor)
            : this(null, x, y, width, height, shapeLine, shapeFillColor)
        { }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="x">X-coordinate of the ellipse.</param>
        /// <param name="y">Y-coordinate of the ellipse.</param>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        /// <param name="shapeLine">Line used to draw the ellipse.</param>
        /// <param name="shapeFillBrush">Brush used to fill the ellipse.</param>
        public RenderEllipse(Unit x, Unit y, Unit width, Unit height, LineDef shapeLine, Brush shapeFillBrush)
            : this(null, x, y, width, height, shapeLine, shapeFillBrush)
        { }
        #endregion

        #region internal
        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="document">Document this renderShape belongs to.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderEllipse(C1PrintDocument document)
            : base(document)
        {
        }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="document">Document this renderShape belongs to.</param>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderEllipse(C1PrintDocument document, Unit width, Unit height)
            : base(document, width, height)
        {
        }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="document">Document this renderShape belongs to.</param>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        /// <param name="shapeLine">Line used to draw the ellipse.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderEllipse(C1PrintDocument document, Unit width, Unit height, LineDef shapeLine)
            : base(document, width, height, shapeLine)
        {
        }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="document">Document this renderShape belongs to.</param>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        /// <param name="shapeLine">Line used to draw the ellipse.</param>
        /// <param name="shapeFillColor">Color used to fill the ellipse.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderEllipse(C1PrintDocument document, Unit width, Unit height, 
            LineDef shapeLine, Color shapeFillColor)
            : base(document, width, height, shapeLine, shapeFillColor)
        {
        }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="document">Document this renderShape belongs to.</param>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        /// <param name="shapeLine">Line used to draw the ellipse.</param>
        /// <param name="shapeFillBrush">Brush used to fill the ellipse.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderEllipse(C1PrintDocument document, Unit width, Unit height, 
            LineDef shapeLine, Brush shapeFillBrush)
            : base(document, width, height, shapeLine, shapeFillBrush)
        {
        }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="document">Document this renderShape belongs to.</param>
        /// <param name="x">X-coordinate of the ellipse.</param>
        /// <param name="y">Y-coordinate of the ellipse.</param>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderEllipse(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height)
            : base(document, x, y, width, height)
        {
        }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="document">Document this renderShape belongs to.</param>
        /// <param name="x">X-coordinate of the ellipse.</param>
        /// <param name="y">Y-coordinate of the ellipse.</param>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        /// <param name="shapeLine">Line used to draw the ellipse.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderEllipse(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height,
            LineDef shapeLine)
            : base(document, x, y, width, height, shapeLine)
        {
        }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="document">Document this renderShape belongs to.</param>
        /// <param name="x">X-coordinate of the ellipse.</param>
        /// <param name="y">Y-coordinate of the ellipse.</param>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        /// <param name="shapeLine">Line used to draw the ellipse.</param>
        /// <param name="shapeFillColor">Color used to fill the ellipse.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderEllipse(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height,
            LineDef shapeLine, Color shapeFillColor)
            : base(document, x, y, width, height, shapeLine, shapeFillColor)
        {
        }

        /// <summary>
        /// Initializes new instance of ellipse render.
        /// </summary>
        /// <param name="document">Document this renderShape belongs to.</param>
        /// <param name="x">X-coordinate of the ellipse.</param>
        /// <param name="y">Y-coordinate of the ellipse.</param>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        /// <param name="shapeLine">Line used to draw the ellipse.</param>
        /// <param name="shapeFillBrush">Brush used to fill the ellipse.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderEllipse(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height,
            LineDef shapeLine, Brush shapeFillBrush)
            : base(document, x, y, width, height, shapeLine, shapeFillBrush)
        {
        }
        #endregion

        #region Ellipse
        /// <summary>
        /// Gets reference to Ellipse properties.
        /// </summary>
        public RectangleProps Ellipse
        {
            // The ellipse keeps its settings in the same RectangleProps object as the base
            // rectangle, so both names read and write one set of values. Subclasses replace that
            // object through CreateProps and cast this reference to their own props type.
            get { return Rectangle; }
        }
        #endregion

        #region Drawing handling
        /// <summary>
        /// Draws in three passes, in this order: shadow, then fill, then outline. Each later pass
        /// paints over the earlier one, so the shadow stays underneath and the outline stays on top
        /// of the fill.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void InternalDrawShape(Graphics g, Rectangle rectanglePx, Rectangle shadowPenPx, Rectangle shadowFillPx, ShapeParams shapeParams)
        {
            // 1) draw shadow
            if (shapeParams.ShadowVisible)
            {
                // A filled shape casts a solid shadow over its whole area, while an unfilled one
                // casts only the shadow of its outline. The same fill test is repeated for the
                // fill pass below, so the shadow type always matches whether a fill is drawn.
                if (Style.IsHasShapeFill(shapeParams.Context))
                {
                    // The path is disposed right after use because it holds a native GDI+
                    // resource.
                    using (GraphicsPath shadowFillPath = new GraphicsPath())
                    {
                        // The solid shadow uses the fill-shadow rectangle, which can differ from
                        // the pen-shadow rectangle used for the unfilled case.
                        shadowFillPath.AddEllipse(shadowFillPx);
                        // The shadow colour is a WPF colour and has to be converted to a GDI+
                        // colour before a SolidBrush can use it.
                        using (SolidBrush brush = new SolidBrush(GraphicsUtils.ConvertColor(shapeParams.ShadowParams.Color)))
                            g.FillPath(brush, shadowFillPath);
                    }
                }
                else if (shapeParams.Pen != null)
                    shapeParams.Pen.DrawEllipse(g, (float)shapeParams.PenWidth, shapeParams.ShadowParams.Color, c_TransparentColor,
                        shadowPenPx.X, shadowPenPx.Y, shadowPenPx.Width, shadowPenPx.Height);
            }

            // 2) Draw Fill
            if (Style.IsHasShapeFill(shapeParams.Context))
            {
                // The fill is painted as a rectangle clipped to this path, so the style's fill,
                // whatever kind it is, is cut to the ellipse shape.
                using (GraphicsPath path = new GraphicsPath())
                {
                    path.AddEllipse(rectanglePx);
                    // Reading Graphics.Clip returns a new Region copy. That copy is restored
                    // afterwards and then disposed.
                    Region oldClip = g.Clip;
                    try
                    {
                        // Intersect keeps any clip the caller had already set, so the fill never
                        // paints outside it.
                        g.SetClip(path, CombineMode.Intersect);
                        // The fill covers the whole bounding rectangle, and the clip trims it to
                        // the ellipse. The numbers 52 and 51 are passed to FillRect as they stand.
                        GraphicsUtils.FillRect(g, Style, shapeParams.Context, 52, 51,
                                                                    rectanglePx.X, rectanglePx.Y, rectanglePx.Width, rectanglePx.Height);
                    }
                    finally
                    {
                        // Restoring the clip in finally means a failed fill cannot leave the
                        // Graphics clipped for the outline or for later drawing.
                        g.SetClip(oldClip, CombineMode.Replace);
                        // The saved region is a copy made for this method only, so it is freed
                        // here once it has been restored.
                        oldClip.Dispose();
                    }
                }
            }

            // 3) Draw ellipse outline
            if (shapeParams.Pen != null)
                shapeParams.Pen.DrawEllipse(g, (float)shapeParams.PenWidth, rectanglePx.X, rectanglePx.Y, rectanglePx.Width, rectanglePx.Height);
        }
        #endregion
    }
}
