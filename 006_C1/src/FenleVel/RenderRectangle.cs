using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.FenleVel.Scripting;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
  /// <summary>
  /// Represents rectangle (simple or rounded) object.
  /// </summary>
  public class RenderRectangle : RenderShapeBase
  {
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    public RenderRectangle() : this(null) { }
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    public RenderRectangle(Unit width, Unit height) : this(null, width, height){}
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    /// <param name="shapeLine">Line used to draw shape's path.</param>
    public RenderRectangle(Unit width, Unit height, LineDef shapeLine) : this(null, width, height, shapeLine){}
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    /// <param name="shapeLine">Line used to draw shape's path.</param>
    /// <param name="shapeFillColor">The color of brush used to paint shape's path interior.</param>
    public RenderRectangle(Unit width, Unit height, LineDef shapeLine, System.Windows.Media.Color shapeFillColor) : this(null, width, height, shapeLine, shapeFillColor) {}
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    /// <param name="shapeLine">Line used to draw shape's path.</param>
    /// <param name="shapeFillBrush">The color of brush used to paint shape's path interior.</param>
    public RenderRectangle(Unit width, Unit height, LineDef shapeLine, System.Windows.Media.Brush shapeFillBrush) : this(null, width, height, shapeLine, shapeFillBrush) { }
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="x">The X coordinate of the rectangle relatively to section left. Cannot be negative.</param>
    /// <param name="y">The Y coordinate of the rectangle relatively to section top. Cannot be negative.</param>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    public RenderRectangle(Unit x, Unit y, Unit width, Unit height) : this(null, x, y, width, height){}
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="x">The X coordinate of the rectangle relatively to section left. Cannot be negative.</param>
    /// <param name="y">The Y coordinate of the rectangle relatively to section top. Cannot be negative.</param>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    /// <param name="shapeLine">Line used to draw shape's path.</param>
    public RenderRectangle(Unit x, Unit y, Unit width, Unit height, LineDef shapeLine) : this(null, x, y, width, height, shapeLine){}
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="x">The X coordinate of the rectangle relatively to section left. Cannot be negative.</param>
    /// <param name="y">The Y coordinate of the rectangle relatively to section top. Cannot be negative.</param>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    /// <param name="shapeLine">Line used to draw shape's path.</param>
    /// <param name="shapeFillColor">The color of brush used to paint shape's path interior.</param>
    public RenderRectangle(Unit x, Unit y, Unit width, Unit height, LineDef shapeLine, System.Windows.Media.Color shapeFillColor) : this(null, x, y, width, height, shapeLine, shapeFillColor) {}
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="x">The X coordinate of the rectangle relatively to section left. Cannot be negative.</param>
    /// <param name="y">The Y coordinate of the rectangle relatively to section top. Cannot be negative.</param>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    /// <param name="shapeLine">Line used to draw shape's path.</param>
    /// <param name="shapeFillBrush">The color of brush used to paint shape's path interior.</param>
    public RenderRectangle(Unit x, Unit y, Unit width, Unit height, LineDef shapeLine, System.Windows.Media.Brush shapeFillBrush) : this(null, x, y, width, height, shapeLine, shapeFillBrush) { }
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderRectangle(C1PrintDocument document) : base(document){}
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderRectangle(C1PrintDocument document, Unit width, Unit height) : this(document) 
    {
      // Only the rectangle props are set here. The block's own size stays as the base constructor
      // left it.
      Rectangle.Width = width;
      Rectangle.Height = height;
    }
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    /// <param name="shapeLine">Line used to draw shape's path.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderRectangle(C1PrintDocument document, Unit width, Unit height, LineDef shapeLine)
      : this(document, width, height)
    {
      Style.ShapeLine = shapeLine;
    }
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    /// <param name="shapeLine">Line used to draw shape's path.</param>
    /// <param name="shapeFillColor">The color of brush used to paint shape's path interior.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderRectangle(C1PrintDocument document, Unit width, Unit height, LineDef shapeLine, System.Windows.Media.Color shapeFillColor)
      : this(document, width, height, shapeLine)
    {
      Style.ShapeFillColor = shapeFillColor;
    }
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    /// <param name="shapeLine">Line used to draw shape's path.</param>
    /// <param name="shapeFillBrush">The color of brush used to paint shape's path interior.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderRectangle(C1PrintDocument document, Unit width, Unit height, LineDef shapeLine, System.Windows.Media.Brush shapeFillBrush)
      : this(document, width, height, shapeLine)
    {
      Style.ShapeFillBrush = shapeFillBrush;
    }
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    /// <param name="x">The X coordinate of the rectangle relatively to section left. Cannot be negative.</param>
    /// <param name="y">The Y coordinate of the rectangle relatively to section top. Cannot be negative.</param>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderRectangle(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height) : this(document, width, height) 
    {
      // The position is relative to the section, as the parameter docs say.
      Rectangle.X = x;
      Rectangle.Y = y;
      Rectangle.Width = width;
      Rectangle.Height = height;
    }
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    /// <param name="x">The X coordinate of the rectangle relatively to section left. Cannot be negative.</param>
    /// <param name="y">The Y coordinate of the rectangle relatively to section top. Cannot be negative.</param>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    /// <param name="shapeLine">Line used to draw shape's path.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderRectangle(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height, LineDef shapeLine)
      : this(document, x, y, width, height)
    {
      Style.ShapeLine = shapeLine;
    }
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    /// <param name="x">The X coordinate of the rectangle relatively to section left. Cannot be negative.</param>
    /// <param name="y">The Y coordinate of the rectangle relatively to section top. Cannot be negative.</param>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    /// <param name="shapeLine">Line used to draw shape's path.</param>
    /// <param name="shapeFillColor">The color of brush used to paint shape's path interior.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderRectangle(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height, LineDef shapeLine, System.Windows.Media.Color shapeFillColor)
      : this(document, x, y, width, height, shapeLine)
    {
      Style.ShapeFillColor = shapeFillColor;
    }
    /// <summary>
    /// Creates new instance of RenderRectangle object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    /// <param name="x">The X coordinate of the rectangle relatively to section left. Cannot be negative.</param>
    /// <param name="y">The Y coordinate of the rectangle relatively to section top. Cannot be negative.</param>
    /// <param name="width">The width of rectangle. Cannot be negative.</param>
    /// <param name="height">The height of rectangle. Cannot be negative.</param>
    /// <param name="shapeLine">Line used to draw shape's path.</param>
    /// <param name="shapeFillBrush">The color of brush used to paint shape's path interior.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderRectangle(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height, LineDef shapeLine, System.Windows.Media.Brush shapeFillBrush)
      : this(document, x, y, width, height, shapeLine)
    {
      Style.ShapeFillBrush = shapeFillBrush;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override ShapeProps CreateProps()
    {
      return new RectangleProps();
    }
    /// <summary>
    /// Gets a shape properties with rectangle specific properties.
    /// </summary>
    public RectangleProps Rectangle
    {
      get { return (RectangleProps)base.Shape; }
    }

    /// <summary>
    /// Draws in this order: shadow, then fill, then outline. A filled rectangle casts a filled
    /// shadow; an unfilled one with a pen casts an outlined shadow; with neither there is no
    /// shadow.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected virtual void InternalDrawShape(System.Drawing.Graphics g, Rectangle rectanglePx, Rectangle shadowPenPx, Rectangle shadowFillPx, ShapeParams shapeParams)
    {
      if (shapeParams.ShadowVisible)
      {
        if (Style.IsHasShapeFill(shapeParams.Context))
        {
          using (SolidBrush sb = new SolidBrush(GraphicsUtils.ConvertColor(shapeParams.ShadowParams.Color)))
            g.FillRectangle(sb, shadowFillPx);
        }
        else if (shapeParams.Pen != null)
          shapeParams.Pen.DrawRectangle(g, shapeParams.PenWidth, shapeParams.ShadowParams.Color, c_TransparentColor, shadowPenPx.X, shadowPenPx.Y, shadowPenPx.Width, shadowPenPx.Height);
      }
      if (Style.IsHasShapeFill(shapeParams.Context))
        GraphicsUtils.FillRect(g, Style, shapeParams.Context, Style.c_propShapeFillColor, Style.c_propShapeFillBrush, rectanglePx.X, rectanglePx.Y, rectanglePx.Width, rectanglePx.Height);

      if (shapeParams.Pen != null)
        shapeParams.Pen.DrawRectangle(g, shapeParams.PenWidth, rectanglePx.X, rectanglePx.Y, rectanglePx.Width, rectanglePx.Height);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override void DrawShape(System.Drawing.Graphics g, Rectangle drawBoundsPx, ShapeParams shapeParams)
    {
      // Resolved bounds are converted to pixels with separate X and Y DPI, then offset into the
      // draw bounds.
      Rectangle rectanglePx = Document.FromRU(Rectangle.ResolvedBounds, g.DpiX, g.DpiY, true);
      rectanglePx.Offset(drawBoundsPx.Left, drawBoundsPx.Top);
      Rectangle shadowPenPx = rectanglePx;
      // Both shadow rectangles are scaled by SizeKoef about the rectangle's centre, then shifted
      // by Dx, Dy. For example, 100x50 at 0.9 becomes 90x45, moved right 5 and down 2 by integer
      // division.
      shadowPenPx.Width = Utils.Round(shadowPenPx.Width * shapeParams.ShadowParams.SizeKoef);
      shadowPenPx.Height = Utils.Round(shadowPenPx.Height * shapeParams.ShadowParams.SizeKoef);
      shadowPenPx.X = shadowPenPx.X + (rectanglePx.Width - shadowPenPx.Width) / 2;
      shadowPenPx.Y = shadowPenPx.Y + (rectanglePx.Height - shadowPenPx.Height) / 2;
      shadowPenPx.Offset(shapeParams.ShadowParams.Dx, shapeParams.ShadowParams.Dy);
      Rectangle shadowFillPx;
      if (shapeParams.Pen != null)
      {
        shadowFillPx = rectanglePx;
        shadowFillPx.Width = Utils.Round(shadowFillPx.Width * shapeParams.ShadowParams.SizeKoef);
        shadowFillPx.Height = Utils.Round(shadowFillPx.Height * shapeParams.ShadowParams.SizeKoef);
        shadowFillPx.X = shadowFillPx.X + (rectanglePx.Width - shadowFillPx.Width) / 2;
        shadowFillPx.Y = shadowFillPx.Y + (rectanglePx.Height - shadowFillPx.Height) / 2;
        shadowFillPx.Offset(shapeParams.ShadowParams.Dx, shapeParams.ShadowParams.Dy);
        // The fill shadow grows by half the scaled pen width on each side so it also covers the
        // outline. For example, PenWidth 4 at 0.9 gives Round(1.8) = 2 pixels per side.
        shadowFillPx.Inflate(Utils.Round(shapeParams.PenWidth * shapeParams.ShadowParams.SizeKoef / 2d), Utils.Round(shapeParams.PenWidth * shapeParams.ShadowParams.SizeKoef / 2d));
      }
      else
        shadowFillPx = shadowPenPx;
      InternalDrawShape(g, rectanglePx, shadowPenPx, shadowFillPx, shapeParams);
    }

    internal override RenderFragment InternalBuildFragment()
    {
      // Children are built into the same rectangle fragment.
      RenderFragment fragment = new RenderRectangleFragment(this);
      BuildMainFragmentProcessChildren(fragment);
      return fragment;
    }
  }
}
