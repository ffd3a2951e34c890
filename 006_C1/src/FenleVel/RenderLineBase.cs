using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
  /// <summary>
  /// The base class for all shape classes that represent linear figures.
  /// </summary>
  public abstract class RenderLineBase : RenderShapeBase
  {
    /// <summary>
    /// Draws shape represented with this render object.
    /// </summary>
    /// <param name="g">Graphics object to which to draw a shape.</param>
    /// <param name="points">The points (in pixels) that define a shape.</param>
    /// <param name="shapeParams">Some additional information about shape.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected abstract void DrawShape(System.Drawing.Graphics g, Point[] points, ShapeParams shapeParams);
    /// <summary>
    /// Creates new instance of RenderLineBase object.
    /// </summary>
    public RenderLineBase() : this(null) {}
    /// <summary>
    /// Creates new instance of RenderLineBase object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderLineBase(C1PrintDocument document) : base(document) {}
    /// <summary>
    /// Gets a shape properties with line specific properties.
    /// </summary>
    public LinePropsBase Line
    {
      get { return (LinePropsBase)Shape; }
    }

    protected override void DrawShape(System.Drawing.Graphics g, Rectangle drawBoundsPx, ShapeParams shapeParams)
    {
      // Resolved points are relative to the block, so each is offset by the draw-bounds origin. X
      // is converted with DpiX and Y with DpiY.
      Point[] points = new Point[Line.ResolvedPoints.Length];
      for (int i = 0; i < points.Length; i++)
      {
        points[i].X = drawBoundsPx.X + Document.FromRU(Line.ResolvedPoints[i].X, g.DpiX, true);
        points[i].Y = drawBoundsPx.Y + Document.FromRU(Line.ResolvedPoints[i].Y, g.DpiY, true);
      }
      // The overload gets pixel points in the same order as the resolved points.
      DrawShape(g, points, shapeParams);
    }

    internal override RenderFragment InternalBuildFragment()
    {
      // Lines and polygons share the line fragment type, and children are processed into the same
      // fragment.
      RenderFragment fragment = new RenderLineFragment(this);
      BuildMainFragmentProcessChildren(fragment);
      return fragment;
    }
  }
}
