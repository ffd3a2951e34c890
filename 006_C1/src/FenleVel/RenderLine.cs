using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.FenleVel.Scripting;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
  /// <summary>
  /// Represents line (simple or decorative) object.
  /// </summary>
  public class RenderLine : RenderLineBase
  {
    /// <summary>
    /// Creates new instance of RenderLine object.
    /// </summary>
    public RenderLine() : this(null) { }
    /// <summary>
    /// Creates new instance of RenderLine object.
    /// </summary>
    /// <param name="x1">The X coordinate of a starting point of the line relatively to block left. Cannot be negative.</param>
    /// <param name="y1">The Y coordinate of a starting point of the line relatively to block top. Cannot be negative.</param>
    /// <param name="x2">The X coordinate of an ending point of the line relatively to block left. Cannot be negative.</param>
    /// <param name="y2">The Y coordinate of an ending point of the line relatively to block top. Cannot be negative.</param>
    /// <param name="shapeLine">Representation of a line style (such as color, width, dash style) used to draw a shape's path.</param>
    public RenderLine(Unit x1, Unit y1, Unit x2, Unit y2, LineDef shapeLine) : this(null, x1, y1, x2, y2, shapeLine)
    {}
    /// <summary>
    /// Creates new instance of RenderLine object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderLine(C1PrintDocument document)
      : base(document)
    { }
    /// <summary>
    /// Creates new instance of RenderLine object.
    /// </summary>
    /// <param name="document">The document that will hold this object.</param>
    /// <param name="x1">The X coordinate of a starting point of the line relatively to block left. Cannot be negative.</param>
    /// <param name="y1">The Y coordinate of a starting point of the line relatively to block top. Cannot be negative.</param>
    /// <param name="x2">The X coordinate of an ending point of the line relatively to block left. Cannot be negative.</param>
    /// <param name="y2">The Y coordinate of an ending point of the line relatively to block top. Cannot be negative.</param>
    /// <param name="shapeLine">Representation of a line style (such as color, width, dash style) used to draw a shape's path.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderLine(C1PrintDocument document, Unit x1, Unit y1, Unit x2, Unit y2, LineDef shapeLine)
      : this(document)
    {
      // Checked first, so a null line throws before any coordinate or style is set.
      if (shapeLine == null) throw new ArgumentNullException("shapeLine");
      // If any coordinate is not absolute, the four values are stored as given and the block's
      // position and size are left alone. Only four absolute values are turned into a fitted box.
      if (!x1.IsAbs || !x2.IsAbs || !y1.IsAbs || !y2.IsAbs)
      {
        Line.X1 = x1;
        Line.Y1 = y1;
        Line.X2 = x2;
        Line.Y2 = y2;
      }
      else
      {
        Unit x, y, width, height, lineX1, lineY1, lineX2, lineY2;
        GetRenderLineParams(document, Style, x1, y1, x2, y2, shapeLine, out x, out y, out width, out height, out lineX1, out lineY1, out lineX2, out lineY2);
        X = x;
        Y = y;
        Width = width;
        Height = height;
        Line.X1 = lineX1;
        Line.Y1 = lineY1;
        Line.X2 = lineX2;
        Line.Y2 = lineY2;
      }
      Style.ShapeLine = shapeLine;
    }
    /// <summary>
    /// Turns two absolute end points into a block position and size, plus end points relative to
    /// that block. Compared X values that cannot be related throw ArgumentException.
    /// </summary>
    static internal void GetRenderLineParams(C1PrintDocument document, Style style,
      Unit x1, Unit y1, Unit x2, Unit y2, LineDef shapeLine,
      out Unit x, out Unit y, out Unit width, out Unit height,
      out Unit lineX1, out Unit lineY1, out Unit lineX2, out Unit lineY2)
    {
      LengthAbs xLeft = (LengthAbs)x1.AsUnit;
      LengthAbs xRight = (LengthAbs)x2.AsUnit;
      LengthAbs yTop = (LengthAbs)y1.AsUnit;
      LengthAbs yBottom = (LengthAbs)y2.AsUnit;
      LengthAbs minX, maxX, minY, maxY;
      int compareX, compareY;

      // The font is needed because the comparison can involve font-relative units.
      using (Style.FontRef font = style.GetFont(null))
      {
        compareX = xLeft.Compare(xRight, document, font);
        switch (compareX)
        {
          case (int)LengthAbs.CompareResult.Less:
            minX = xLeft; maxX = xRight; break;
          case (int)LengthAbs.CompareResult.Incompatible:
            throw new ArgumentException();
          default:
            // Covers both Equal and Greater, so equal values take this branch too.
            maxX = xLeft; minX = xRight; break;
        }
        compareY = yTop.Compare(yBottom, document, font);
        switch (compareY)
        {
          case (int)LengthAbs.CompareResult.Less:
            minY = yTop; maxY = yBottom; break;
          default:
            maxY = yTop; minY = yBottom; break;
        }
        // A vertical line gets a block one pen-width wide, centred on the line, with the line at
        // its horizontal centre. For example, x1 = x2 = 2cm with a 1mm pen gives X = "2cm - (1mm)
        // / 2" and Width = 1mm.
        if (compareX == (int)LengthAbs.CompareResult.Equal)
        {
          x = new Unit(string.Format(Utils.FloatFormatInfo, "{0} - ({1}) / 2", minX, shapeLine.Width));
          y = minY;
          width = new Unit((string)shapeLine.Width);
          height = new Unit(string.Format(Utils.FloatFormatInfo, "{0}-({1})", maxY, minY));
          lineX1 = LengthExp.Predefined.HorzCenter;
          lineY1 = Unit.Empty;
          lineX2 = LengthExp.Predefined.HorzCenter;
          lineY2 = LengthRef.Predefined.SelfHeight;
        }
        else if (compareY == (int)LengthAbs.CompareResult.Equal)
        {
          x = minX;
          y = new Unit(string.Format(Utils.FloatFormatInfo, "{0} - ({1}) / 2", minY, shapeLine.Width));
          width = new Unit(string.Format(Utils.FloatFormatInfo, "{0}-({1})", maxX, minX));
          height = new Unit((string)shapeLine.Width);
          lineX1 = Unit.Empty;
          lineY1 = LengthExp.Predefined.VertCenter;
          lineX2 = LengthRef.Predefined.SelfWidth;
          lineY2 = LengthExp.Predefined.VertCenter;
        }
        else
        {
          x = minX;
          y = minY;
          width = new Unit(string.Format(Utils.FloatFormatInfo, "{0}-({1})", maxX, minX));
          height = new Unit(string.Format(Utils.FloatFormatInfo, "{0}-({1})", maxY, minY));
          // Each end point goes to the block edge that matches its own coordinate, so the
          // direction is kept. For example, x1 = 5cm and x2 = 1cm give minX = 1cm, lineX1 =
          // SelfWidth and lineX2 = 0.
          lineX1 = (minX.Compare(xLeft, document, font) == (int)LengthAbs.CompareResult.Equal) ? Unit.Empty : LengthRef.Predefined.SelfWidth;
          lineY1 = (minY.Compare(yTop, document, font) == (int)LengthAbs.CompareResult.Equal) ? Unit.Empty : LengthRef.Predefined.SelfHeight;
          lineX2 = (minX.Compare(xRight, document, font) == (int)LengthAbs.CompareResult.Equal) ? Unit.Empty : LengthRef.Predefined.SelfWidth;
          lineY2 = (minY.Compare(yBottom, document, font) == (int)LengthAbs.CompareResult.Equal) ? Unit.Empty : LengthRef.Predefined.SelfHeight;
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override ShapeProps CreateProps()
    {
      return new LineProps();
    }
    /// <summary>
    /// Gets a shape properties with line specific properties.
    /// </summary>
    public new LineProps Line
    {
      get { return (LineProps)base.Line; }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override void DrawShape(System.Drawing.Graphics g, Point[] points, ShapeParams shapeParams)
    {
      // Without a pen nothing is drawn, not even the shadow.
      if (shapeParams.Pen == null) return;

      if (shapeParams.ShadowVisible)
      {
        // The shadow is the line scaled by SizeKoef about its midpoint, then shifted by Dx, Dy.
        // For example, (0,0)-(100,0) with SizeKoef 0.9 and Dx 3 gives a shadow from 8 to 98.
        int shadowWidth = Utils.Round((float)(points[1].X - points[0].X) * shapeParams.ShadowParams.SizeKoef);
        int shadowHeight = Utils.Round((float)(points[1].Y - points[0].Y) * shapeParams.ShadowParams.SizeKoef);
        int shadowX = points[0].X + (points[1].X - points[0].X - shadowWidth) / 2 + shapeParams.ShadowParams.Dx;
        int shadowY = points[0].Y + (points[1].Y - points[0].Y - shadowHeight) / 2 + shapeParams.ShadowParams.Dy;
        int shadowX2 = shadowX + shadowWidth;
        int shadowY2 = shadowY + shadowHeight;
        // Drawn before the line, so the line ends up on top.
        shapeParams.Pen.DrawLine(g, shapeParams.PenWidth, shapeParams.ShadowParams.Color, c_TransparentColor, shadowX, shadowY, shadowX2, shadowY2);
      }
      shapeParams.Pen.DrawLine(g, shapeParams.PenWidth, points[0].X, points[0].Y, points[1].X, points[1].Y);
    }
  }
}
