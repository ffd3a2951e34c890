/*
 * Resolves and measures a line shape made of a list of points. ResolveShape turns each point's X
 * and Y lengths into coordinates through CalcLength, against the relative left and top dimensions.
 * ResolveShapeCyclicReference is the base class's fallback on re-entry and produces a
 * default-valued array of the same length. Measuring and the emptiness test read only the resolved
 * points.
 */
using System;

namespace C1.FenleVel
{
  public class RenderLineFragment : RenderShapeFragment
  {
    #region ************************************************************** Ctor ************************************************
    internal RenderLineFragment() : base() { }
    internal RenderLineFragment(RenderObject ro) : base(ro) { }
    #endregion

    #region ************************************************************** ResolveShape ******************************************
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override void ResolveShapeCyclicReference()
    {
      // With no points the resolved array is empty rather than null, so later reads never meet
      // null.
      if (Line.Points == null)
        Line.ResolvedPoints = new PointD[0];
      else
      {
        Line.ResolvedPoints = new PointD[Line.Points.Length];
        for (int i = 0; i < Line.ResolvedPoints.Length; i++)
          Line.ResolvedPoints[0] = PointD.Empty;
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override void ResolveShape()
    {
      if (Line.Points == null)
        Line.ResolvedPoints = new PointD[0];
      else
      {
        Line.ResolvedPoints = new PointD[Line.Points.Length];
        // Each coordinate is resolved on its own axis; the page area output is not used.
        for (int i = 0; i < Line.Points.Length; i++)
        {
          PageAreaBase area; double resX; double resY;
          CalcLength(RefDim.RelLeft, Line.Points[i].X.AsUnit, true, out area, out resX);
          CalcLength(RefDim.RelTop, Line.Points[i].Y.AsUnit, true, out area, out resY);
          Line.ResolvedPoints[i].X = resX;
          Line.ResolvedPoints[i].Y = resY;
        }
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override void GetMaxWidthHeight(out double width, out double height)
    {
      width = 0;
      height = 0;
      // Size is the largest resolved X and Y starting from 0, so negative coordinates never shrink
      // it: points (2,1) and (5,-3) give 5 by 1, and no points give 0 by 0.
      for (int i = 0; i < Line.ResolvedPoints.Length; i++)
      {
        width = Math.Max(width, Line.ResolvedPoints[i].X);
        height = Math.Max(height, Line.ResolvedPoints[i].Y);
      }
    }
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override bool IsShapeEmpty()
    {
      return Line.ResolvedPoints == null || Line.ResolvedPoints.Length == 0;
    }
    public new RenderLineBase RenderObject
    {
      get { return (RenderLineBase)base.RenderObject; }
    }
    /// <summary>
    /// Views the base class's Shape as LinePropsBase through a cast.
    /// </summary>
    public LinePropsBase Line
    {
      get { return (LinePropsBase)Shape;  }
    }
    #endregion
  }
}
