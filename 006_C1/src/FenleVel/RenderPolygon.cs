using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
  /// <summary>
  /// Represents polygon (simple or polyline, closed or unclosed) object.
  /// </summary>
  public class RenderPolygon : RenderLineBase
  {
    /// <summary>
    /// Creates new instance of RenderPolygon object.
    /// </summary>
    public RenderPolygon() : this(null) {}
    /// <summary>
    /// Creates new instance of RenderPolygon object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderPolygon(C1PrintDocument document) : base(document) {}

    protected override ShapeProps CreateProps()
    {
      return new PolygonProps();
    }
    /// <summary>
    /// Gets a shape properties with line specific properties.
    /// </summary>
    public new PolygonProps Line
    {
      get { return (PolygonProps)base.Line; }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override void DrawShape(System.Drawing.Graphics g, Point[] points, ShapeParams shapeParams)
    {
      // The first point is a Start point and every other point is a Line point, so the path is one
      // figure of straight segments starting at the first point.
      byte[] pointsTypes = new byte[points.Length];
      if (pointsTypes.Length > 0)
        pointsTypes[0] = (byte)PathPointType.Start;
      for (int i = 1; i < pointsTypes.Length; i++)
        pointsTypes[i] = (byte)PathPointType.Line;

      using (GraphicsPath gp = new GraphicsPath(points, pointsTypes))
      {
        if (Line.Closed)
          gp.CloseAllFigures();
        // Only a closed polygon with a fill style is filled; an open polyline is outlined only.
        if (Line.Closed && Style.IsHasShapeFill(shapeParams.Context))
        {
          if (shapeParams.ShadowVisible)
          {
            // The shadow copy is widened by the pen so it also covers the outline. It is then
            // shifted by Dx, Dy and filled with a solid colour.
            using (GraphicsPath gpShadow = (GraphicsPath)gp.Clone())
            {
              if (shapeParams.Pen != null)
              {
                using (Pen pen = shapeParams.Pen.CreatePen(shapeParams.PenWidth, true, true))
                  gpShadow.Widen(pen);
              }
              using (Matrix m = new Matrix(1f, 0, 0, 1f, shapeParams.ShadowParams.Dx, shapeParams.ShadowParams.Dy))
              {
                gpShadow.Transform(m);
                using (SolidBrush sb = new SolidBrush(GraphicsUtils.ConvertColor(shapeParams.ShadowParams.Color)))
                  g.FillPath(sb, gpShadow);
              }
            }
          }
          // The fill goes into the bounding box of the points, and clipping to the path keeps it
          // inside the polygon.
          int minX = int.MaxValue;
          int minY = int.MaxValue;
          int maxX = int.MinValue;
          int maxY = int.MinValue;
          for (int i = 0; i < points.Length; i++)
          {
            minX = Math.Min(minX, points[i].X);
            minY = Math.Min(minY, points[i].Y);
            maxX = Math.Max(maxX, points[i].X);
            maxY = Math.Max(maxY, points[i].Y);
          }
          // The old clip is saved and put back in the finally block, so a failed fill cannot leave
          // the clip narrowed. The saved region is disposed after it is restored.
          Region reg = g.Clip;
          try
          {
            g.SetClip(gp, CombineMode.Intersect);
            GraphicsUtils.FillRect(g, Style, shapeParams.Context, Style.c_propShapeFillColor, Style.c_propShapeFillBrush, minX, minY, maxX - minX, maxY - minY);
          }
          finally
          {
            g.SetClip(reg, CombineMode.Replace);
            reg.Dispose();
          }
        }
        else if (shapeParams.ShadowVisible && shapeParams.Pen != null)
        {
          using (GraphicsPath gp2 = (GraphicsPath)gp.Clone())
          {
            using (Matrix m = new Matrix(1f, 0, 0, 1f, shapeParams.ShadowParams.Dx, shapeParams.ShadowParams.Dy))
            {
              gp2.Transform(m);
              shapeParams.Pen.DrawPath(g, shapeParams.PenWidth, shapeParams.ShadowParams.Color, c_TransparentColor, gp2, true, true);
            }
          }
        }
        // The outline is drawn last, so it sits above the fill and the shadow.
        if (shapeParams.Pen != null)
          shapeParams.Pen.DrawPath(g, shapeParams.PenWidth, gp);
      }
    }
  }
}
