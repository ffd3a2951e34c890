/*
 * Base class for shape fragments that resolves each shape's geometry lazily and then uses it for
 * auto sizing, drawing flags and drawing. Subclasses supply the resolution, a cyclic fallback, a
 * measure and an emptiness test. CheckShapeResolved runs after child layout and before any
 * auto-size query, guarded by two flags in the render object's ShapeResolvedInfo. A request made
 * while resolution is already running adds a warning and uses the fallback instead of recursing.
 * Drawing is delegated to the render object's DrawShape.
 */
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace C1.FenleVel
{
  public abstract class RenderShapeFragment : RenderFragment
  {
    #region ************************************************************** Ctor *********************************************************
    internal RenderShapeFragment() : base() { }
    internal RenderShapeFragment(RenderObject ro) : base(ro) { }
    #endregion

    #region ************************************************************** ResolveShape *********************************************************
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected abstract void ResolveShape();
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected abstract void ResolveShapeCyclicReference();
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected abstract void GetMaxWidthHeight(out double width, out double height);
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected abstract bool IsShapeEmpty();
    /// <summary>
    /// A nested call made while ResolveShape runs sets IsShapeResolved through the fallback before
    /// the outer call finishes; the outer call then clears IsShapeResolving and sets
    /// IsShapeResolved again.
    /// </summary>
    private void CheckShapeResolved()
    {
      ShapeResolvedInfo info = RenderObject.ResolvedInfo;
      if (!info.IsShapeResolved)
      {
        if (info.IsShapeResolving)
        {
          Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, Strings.RenderShapeFragment.Errors.CyclicReference);
          ResolveShapeCyclicReference();
        }
        else
        {
          // The resolving flag is set before ResolveShape, so any re-entrant call takes the cyclic
          // branch.
          info.IsShapeResolving = true;
          ResolveShape();
          info.IsShapeResolving = false;
        }
        info.IsShapeResolved = true;
      }
    }
    #endregion ResolveShape

    #region ------------------------------------------- public/proetcted -----------------------------------------------

    /// <summary>
    /// Both one-axis queries defer to GetContentAutoSize; the fixed dimension, passed by value, is
    /// overwritten only locally.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected internal override void GetContentAutoWidth(double height, ref double width)
    {
      GetContentAutoSize(ref width, ref height);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected internal override void GetContentAutoHeight(double width, ref double height)
    {
      GetContentAutoSize(ref width, ref height);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected internal override void GetContentAutoSize(ref double width, ref double height)
    {
      // Resolution must come first, since GetMaxWidthHeight reads the resolved geometry.
      CheckShapeResolved();
      GetMaxWidthHeight(out width, out height);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override DrawingFlagsEnum GetDrawingFlags(bool renderInputControls)
    {
      // BeginHyperlink is always set; clipping follows the render object's Clip setting, and an
      // empty shape adds ContentIsEmpty.
      DrawingFlagsEnum result = DrawingFlagsEnum.BeginHyperlink;
      if (RenderObject.Clip)
        result |= DrawingFlagsEnum.SetClipping;
      if (IsShapeEmpty())
        result |= DrawingFlagsEnum.ContentIsEmpty;
      return result;
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override void InternalDraw(Graphics graphics, Rectangle boundsRect, Rectangle drawingBoundsRect, bool renderInputControls, bool renderChildren)
    {
      RenderObject.DrawShape(graphics, this, drawingBoundsRect);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override void InternalDrawShadow(Graphics graphics, DrawingFlagsEnum flags, Rectangle bordersPx, OffsetsI bordersOffsetsPx, GraphicsPath borderPath)
    {
      // The base shadow is drawn only when the style has borders or a background.
      if (RenderObject.Style.IsHasBorders(this) || RenderObject.Style.IsHasBackground(this))
        base.InternalDrawShadow(graphics, flags, bordersPx, bordersOffsetsPx, borderPath);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override void ResolveChildrenLayout(LengthBase width, LengthBase height)
    {
      // Children are laid out before the shape is resolved.
      base.ResolveChildrenLayout(width, height);
      CheckShapeResolved();
    }
    /// <summary>
    /// A narrowing cast to RenderShapeBase, which throws for any other render object type.
    /// </summary>
    public new RenderShapeBase RenderObject
    {
      get { return (RenderShapeBase)base.RenderObject; }
    }
    public ShapeProps Shape
    {
      get { return RenderObject.Shape; }
    }
    #endregion
  }
}
