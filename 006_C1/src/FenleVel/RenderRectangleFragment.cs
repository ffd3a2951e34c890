/*
 * Resolves and measures a rectangle shape. ResolveShape turns the rectangle's X, Y, Width and
 * Height lengths into a RectangleD stored on the shape. The base class calls
 * ResolveShapeCyclicReference instead when resolution re-enters itself, which stores empty bounds.
 * Auto size reports the far corner of the bounds, and a rectangle without positive width and
 * height counts as empty.
 */
namespace C1.FenleVel
{
  public class RenderRectangleFragment : RenderShapeFragment
  {
    #region ************************************************************** Ctor *********************************************************
    internal RenderRectangleFragment() : base() { }
    internal RenderRectangleFragment(RenderObject ro) : base(ro) { }
    #endregion

    #region ************************************************************** ResolveShape *********************************************************
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override void ResolveShapeCyclicReference()
    {
      Rectangle.ResolvedBounds = RectangleD.Empty;
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override void ResolveShape()
    {
      PageAreaBase area; 
      double resX; 
      double resY;
      double resWidth; 
      double resHeight;
      // Position resolves against the relative left and top dimensions; the page area output is
      // unused.
      CalcLength(RefDim.RelLeft, Rectangle.X.AsUnit, true, out area, out resX);
      CalcLength(RefDim.RelTop, Rectangle.Y.AsUnit, true, out area, out resY);
      // Width and height are resolved as sizes; one relative to the object itself, such as a
      // percentage, is taken from its child area, which is why the children must be laid out first.
      CalcLength(RefDim.Width, Rectangle.Width.AsUnit, true, out area, out resWidth);
      CalcLength(RefDim.Height, Rectangle.Height.AsUnit, true, out area, out resHeight);
      Rectangle.ResolvedBounds = new RectangleD(resX, resY, resWidth, resHeight);
    }
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override void GetMaxWidthHeight(out double width, out double height)
    {
      // Right and Bottom include the offset, so X 1 with width 3 gives an auto width of 4.
      width = Rectangle.ResolvedBounds.Right;
      height = Rectangle.ResolvedBounds.Bottom;
    }
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override bool IsShapeEmpty()
    {
      // Zero or negative width or height, compared with Document.FC.LEQ, marks the content as
      // empty.
      return Document.FC.LEQ(Rectangle.ResolvedBounds.Width, 0) || Document.FC.LEQ(Rectangle.ResolvedBounds.Height, 0);
    }
    public new RenderRectangle RenderObject
    {
      get { return (RenderRectangle)base.RenderObject; }
    }
    /// <summary>
    /// Views the base class's Shape as RectangleProps through a cast.
    /// </summary>
    public RectangleProps Rectangle
    {
      get { return (RectangleProps)Shape; }
    }
    #endregion
  }
}
