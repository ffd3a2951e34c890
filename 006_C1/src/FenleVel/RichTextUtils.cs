/*
 * Static helpers measure, draw and split rich-text fragments, each by creating a C1RichText for
 * the fragment and calling its Measure or Draw over the fragment's character range. Auto height
 * and vertical split points come from repeated Measure calls that move a start index forward by
 * the number of characters that fitted, until the remaining text fits. FindVertSplitPosContent
 * stores the fitted count and the all-fitted flag in the split params, and SplitVertContent reads
 * them to divide the characters, so the find call must come first for the same params object.
 */
namespace C1.FenleVel
{
  using System;
  using System.Drawing;
  using System.Drawing.Printing;
  using System.Windows.Forms;

  #region class RichTextUtils

  internal static class RichTextUtils
  {
    /// <summary>
    /// Measures at the given width with unbounded height (-1) from the first character, adding each
    /// block's height and resuming after the fitted characters until all fit. Example: 120 of 200
    /// characters fit at height 300, then the rest at 150, giving 450. Returns 0 when there is no
    /// RTF.
    /// </summary>
    public static double GetContentAutoHeight(RenderFragment rf, double width)
    {
      IRichRenderTextFragment fragment = (IRichRenderTextFragment)rf;
      IRichRenderTextObject   text = (IRichRenderTextObject)rf.RenderObject;

      if (!text.HasRtf)
        return 0;

      double H = 0;

      using (C1RichText rTxt = fragment.CreateC1RichText())
      {
        int fromIndex = fragment.FirstCharIndex;

        C1RichText.MeasureInfo info;

        do
        {
          info = rTxt.Measure(rf.Document.CreationGraphics, new RectangleD(0, 0, width, -1),
            rf.Document.ResolvedUnit, fromIndex, -1);

          H += info.BoundsRect.Height;
          fromIndex += info.FittedCharsCount;

        } while (!info.AllCharsFitted);
      }

      return H;
    }

    public static void Draw(RenderFragment rf, GraphicsUtils.GdiDc dc,
      Rectangle boundsRect, Rectangle drawingBoundsRect)
    {
      IRichRenderTextFragment fragment = (IRichRenderTextFragment)rf;
      IRichRenderTextObject   text = (IRichRenderTextObject)rf.RenderObject;

      // The target rectangle is rescaled from device DPI to the document creation DPI; e.g. X =
      // 200 at 200 DPI with creation DPI 100 becomes 100.
      Rectangle rc = new Rectangle(
        Utils.Round(drawingBoundsRect.X * rf.Document.CreationDpi / dc.DpiX),
        Utils.Round(drawingBoundsRect.Y * rf.Document.CreationDpi / dc.DpiY),
        Utils.Round(drawingBoundsRect.Width  * rf.Document.CreationDpi / dc.DpiX),
        Utils.Round(drawingBoundsRect.Height * rf.Document.CreationDpi / dc.DpiY));

      // The creation Graphics cannot be used while its HDC is held, so the HDC is released in
      // finally even if Draw throws.
      IntPtr hdc = rf.Document.CreationGraphics.GetHdc();

      try
      {
        using (C1RichText rTxt = fragment.CreateC1RichText())
        {
          rTxt.Draw(dc.Dc, hdc, rc, UnitTypeEnum.Pixel,
            fragment.FirstCharIndex, fragment.Length);
        }
      }
      finally
      {
        rf.Document.CreationGraphics.ReleaseHdc(hdc);
      }
    }

    public static bool FindVertSplitPosContent(RenderFragment rf, SplitParams p)
    {
      IRichRenderTextFragment fragment = (IRichRenderTextFragment)rf;
      IRichRenderTextObject   text = (IRichRenderTextObject)rf.RenderObject;

      C1RichText.MeasureInfo info;

      using (C1RichText rTxt = fragment.CreateC1RichText())
      {
        info = rTxt.Measure(rf.Document.CreationGraphics, new RectangleD(
          0, 0, p.NonSplitDimensionContentSize, p.ContentRealSplitPos),
          rf.Document.ResolvedUnit, fragment.FirstCharIndex, fragment.Length);
      }

      // No character fits in the available height, so the caller gets false and the split params
      // stay unchanged.
      if (info.FittedCharsCount == 0)
        return false;

      ITextSplitParams spl = (ITextSplitParams)p;
      spl.AllCharsFitted   = info.AllCharsFitted;
      spl.FittedCharCount  = info.FittedCharsCount;

      // When text remains, the split position drops to the height the fitted characters actually
      // use.
      if (!spl.AllCharsFitted)
        p.ContentRealSplitPos = info.BoundsRect.Height;

      return true;
    }

    public static void GetVertSplits(RenderFragment rf, System.Collections.Generic.List<double> splits)
    {
      IRichRenderTextFragment fragment = (IRichRenderTextFragment)rf;
      IRichRenderTextObject   text = (IRichRenderTextObject)rf.RenderObject;

      using (C1RichText rTxt = fragment.CreateC1RichText())
      {
        int    fromIndex = fragment.FirstCharIndex;
        double pos       = 0;

        while (true)
        {
          // The first call, with count -1, finds how many characters fit; the second re-measures
          // only those to get their height.
          C1RichText.MeasureInfo info = rTxt.Measure(rf.Document.CreationGraphics, 
            new RectangleD(0, 0, rf.RenderObject.ResolvedInfo.ChildWidth, -1),
            rf.Document.ResolvedUnit, fromIndex, -1);

          // Nothing is appended for text that fits in a single measurement.
          if (info.AllCharsFitted)
            break;
    
          info = rTxt.Measure(rf.Document.CreationGraphics, 
            new RectangleD(0, 0, rf.RenderObject.ResolvedInfo.ChildWidth, -1),
            rf.Document.ResolvedUnit, fromIndex, info.FittedCharsCount);

          pos       += info.BoundsRect.Height;
          fromIndex += info.FittedCharsCount;

          splits.Add(pos);
        }
      }
    }

    /// <summary>
    /// Rich text is not divided horizontally: the base split runs and the new fragment gets this
    /// fragment's character range.
    /// </summary>
    public static void SplitHorzContent(RenderFragment thisFragment, RenderFragment newFragment,
      SplitParams p)
    {
      IRichRenderTextFragment frag = (IRichRenderTextFragment)thisFragment;
      IRichRenderTextFragment newFrag = (IRichRenderTextFragment)newFragment;

      frag.BaseSplitHorzContent(newFragment, p);

      newFrag.FirstCharIndex = frag.FirstCharIndex;
      newFrag.Length         = frag.Length;
   }

    public static void SplitVertContent(RenderFragment thisFragment, RenderFragment newFragment,
      SplitParams p)
    {
      IRichRenderTextFragment frag = (IRichRenderTextFragment)thisFragment;
      IRichRenderTextFragment newFrag = (IRichRenderTextFragment)newFragment;

      // A zero-length fragment has no characters to divide, so the base split is used.
      if (frag.Length == 0)
      {
        frag.BaseSplitVertContent(newFragment, p);
        return;
      }

      ITextSplitParams textParams = (ITextSplitParams)p;

      // The new fragment takes the fitted characters and this one keeps the rest. Length 0 marks
      // an empty rest, and -1 is the same open count this code passes to Measure.
      newFrag.FirstCharIndex = frag.FirstCharIndex;
      newFrag.Length         = textParams.FittedCharCount;

      frag.FirstCharIndex    = frag.FirstCharIndex + textParams.FittedCharCount;

      if (textParams.AllCharsFitted)
        frag.Length = 0; // Empty rest
      else
        frag.Length = -1;
    }
  }
    #endregion
}
