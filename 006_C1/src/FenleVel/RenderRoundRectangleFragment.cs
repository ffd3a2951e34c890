/*
 * Adds corner ellipse resolution to the rectangle fragment and defines the flags the shape
 * fragments use to track resolution. The ellipse width and height are resolved after the base
 * layout, which also resolves the rectangle itself, and are stored on the shape. ShapeResolvedInfo
 * holds two bits that CheckShapeResolved in RenderShapeFragment reads and sets, both to avoid
 * resolving again and to detect re-entry.
 */
namespace C1.FenleVel
{
  public class RenderRoundRectangleFragment : RenderRectangleFragment
  {
    #region ************************************************************** Ctor *********************************************************
    internal RenderRoundRectangleFragment() : base() { }
    internal RenderRoundRectangleFragment(RenderObject ro) : base(ro) { }
    #endregion

    #region ************************************************************** ResolveShape *********************************************************
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override void ResolveChildrenLayout(LengthBase width, LengthBase height)
    {
      // The base call runs child layout and then shape resolution; the ellipse is resolved
      // afterwards.
      base.ResolveChildrenLayout(width, height);

      PageAreaBase area;
      double ellipseWidth;
      double ellipseHeight;
      // Ellipse width resolves against the width dimension and ellipse height against the height
      // dimension; the page area output is unused.
      CalcLength(RefDim.Width, RoundRectangle.EllipseWidth.AsUnit, true, out area, out ellipseWidth);
      CalcLength(RefDim.Height, RoundRectangle.EllipseHeight.AsUnit, true, out area, out ellipseHeight);

      RoundRectangle.ResolvedEllipseWidth = ellipseWidth;
      RoundRectangle.ResolvedEllipseHeight = ellipseHeight;
    }
    public new RenderRoundRectangle RenderObject
    {
      get { return (RenderRoundRectangle)base.RenderObject; }
    }
    public RoundRectangleProps RoundRectangle
    {
      get { return (RoundRectangleProps)Shape; }
    }
    #endregion
  }
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public class ShapeResolvedInfo : FragmentResolvedInfo
  {
    #region ------------------------------------------- public/proetcted -----------------------------------------------
    /// <summary>
    /// Bits 30 and 31 of the inherited flag value, so no other flag stored in the same value may
    /// use them.
    /// </summary>
    internal const long c_flgIsShapeResolved = 1L << 30;
    internal const long c_flgIsShapeResolving = 1L << 31;
    /// <summary>
    /// Set once the shape is resolved, whether normally or through the cyclic fallback.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool IsShapeResolved
    {
      get { return GetFlag(c_flgIsShapeResolved); }
      set { SetFlag(c_flgIsShapeResolved, value); }
    }
    /// <summary>
    /// Set only while ResolveShape runs, so a nested request is recognized as a cycle.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool IsShapeResolving
    {
      get { return GetFlag(c_flgIsShapeResolving); }
      set { SetFlag(c_flgIsShapeResolving, value); }
    }
    #endregion
  }
}
