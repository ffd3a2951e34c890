/*
 * Static helpers for plain-text fragments resolve text properties, measure auto sizes, draw, and
 * split text across pages. Each builds a C1TextBase from the fragment and calls Measure before it
 * reads fitted sizes or draws. CheckTextPropsResolved stores line direction, tab positions and
 * left indent on the fragment, computing each one only while its flag in the resolved info is
 * unset, and the size methods call it before measuring. Splitting takes two steps: a Find method
 * measures into the available space, applies the minimum orphan lines rule and writes fitted
 * results to the split params, and a Split method then reads them to divide the character range.
 */
namespace C1.FenleVel
{
  using System;
  using System.Drawing;
  using System.Drawing.Printing;
  using System.Windows.Forms;
  using C1.FenleVel.Util;
  using C1PUtils = C1.FenleVel.Util;

  #region class TextUtils

  internal static class TextUtils
  {
    /// <summary>
    /// If the layout size and the drawing size differ by more than this on either axis, Draw takes
    /// its size from the drawing rectangle.
    /// </summary>
    private const int c_Delta = 6; // pixels

    #region Misc
    /// <summary>
    /// True only for a non-empty fragment at effective angle 0 whose height is auto or whose
    /// vertical alignment is Top or Justify; when false, SplitVertContent falls back to the base
    /// split.
    /// </summary>
    public static bool IsSplitVertByContent(RenderFragment rf)
    {
      IRenderTextFragment frag = rf as IRenderTextFragment;

      if (frag.Length != 0)
      {
        double realAngle = C1TextBase.GetRealTextAngle(rf.RenderObject.Style.GetTextAngle(rf), frag.VerticalText);

        if (C1TextBase.IsAngle_0(realAngle))
          return ((rf.RenderObject.Height.IsAuto) || (rf.RenderObject.Style.GetTextAlignVert(rf) == AlignVertEnum.Top) 
            || (rf.RenderObject.Style.GetTextAlignVert(rf) == AlignVertEnum.Justify));
      }

      return false;
    }
    /// <summary>
    /// Counterpart for text at 90 degrees, where auto width or Top/Justify vertical alignment
    /// allows splitting across the width by content.
    /// </summary>
    public static bool IsSplitHorzByContent(RenderFragment rf)
    {
      IRenderTextFragment frag = rf as IRenderTextFragment;

      if (frag.Length != 0)
      {
        double realAngle = C1TextBase.GetRealTextAngle(rf.RenderObject.Style.GetTextAngle(rf), frag.VerticalText);

        if (C1TextBase.IsAngle_90(realAngle))
          return ((rf.RenderObject.Width.IsAuto) || (rf.RenderObject.Style.GetTextAlignVert(rf) == AlignVertEnum.Top)
            || (rf.RenderObject.Style.GetTextAlignVert(rf) == AlignVertEnum.Justify));
      }

      return false;
    }

    /// <summary>
    /// Each value is computed only while its flag in the render object's resolved info is unset;
    /// the flag is then set and the value kept on the fragment.
    /// </summary>
    public static void CheckTextPropsResolved(RenderFragment rf)
    {
      IRenderTextFragment rText      = (IRenderTextFragment)rf;
      ITextResolvedInfo   resolvInfo = (ITextResolvedInfo)rf.RenderObject.ResolvedInfo;

      // lines direction
      if (!resolvInfo.IsLinesDirectionResolved)
      {
        rText.IsLinesVertical = ResolveLinesDirection(rf);
        resolvInfo.IsLinesDirectionResolved = true;
      }

      // tab positions
      if (!resolvInfo.IsTabPositionsResolved)
      {
        rText.TabPositions = ResolveTabPositions(rf);
        resolvInfo.IsTabPositionsResolved = true;
      }

      // left indent
      if (!resolvInfo.IsTextIndentResolved)
      {
        rText.LeftIndent = ResolveLeftIndent(rf);
        resolvInfo.IsTextIndentResolved = true;
      }
    }

    public static double ResolveLeftIndent(RenderFragment rf)
    {
      PageAreaBase p;
      double res;
      // The indent is resolved as a length relative to width; the page area output is not used.
      rf.CalcLength(RefDim.Width, rf.RenderObject.Style.GetTextIndent(rf), true, out p, out res);
      return res;
    }

    public static double[] ResolveTabPositions(RenderFragment rf)
    {
      IRenderTextFragment f = (IRenderTextFragment)rf;
      IRenderTextObject   obj = (IRenderTextObject)rf.RenderObject;

      // Null when the object has no tab stops; otherwise each stop is resolved against the width
      // in the same order.
      if (obj.TabPositions == null)
        return null;

      double[] res = new double[obj.TabPositions.Count];

      for (int k = 0; k < obj.TabPositions.Count; ++k)
      {
        PageAreaBase p;
        rf.CalcLength(RefDim.Width, obj.TabPositions[k].Position.AsUnit, true, out p, out res[k]);
      }
      return res;
    }

    /// <summary>
    /// Returns true at effective angles 0 or 180 and false at 90 or 270; for other angles the
    /// result depends on which dimensions are auto.
    /// </summary>
    public static bool ResolveLinesDirection(RenderFragment rf)
    {
      IRenderTextFragment frag = rf as IRenderTextFragment;
      double realAngle = Utils.NormalizeAngle(C1TextBase.GetRealTextAngle(
        rf.RenderObject.Style.GetTextAngle(rf), frag.VerticalText));

      if (C1TextBase.AngleFC.EQ(realAngle, 0) || C1TextBase.AngleFC.EQ(realAngle, 180))
        return true;
      if (C1TextBase.AngleFC.EQ(realAngle, 90) || C1TextBase.AngleFC.EQ(realAngle, 270))
        return false;

      double angle = realAngle * (System.Math.PI / 180);

      bool widthIsAuto  = rf.RenderObject.ActualWidth.IsAuto && (!rf.RenderObject.ResolvedInfo.HasDim(RefDim.Width));
      bool heightIsAuto = rf.RenderObject.ActualHeight.IsAuto && (!rf.RenderObject.ResolvedInfo.HasDim(RefDim.Height));

      // Both auto: true when the angle is nearer horizontal; e.g. 30 degrees gives |cos| 0.87 >
      // |sin| 0.5, so true.
      if (widthIsAuto)
        if (heightIsAuto)
          return System.Math.Abs(System.Math.Cos(angle)) > System.Math.Abs(System.Math.Sin(angle));
      // Only width auto gives false; only height auto gives true.
      if (widthIsAuto && !heightIsAuto)
        return false;
      if (!widthIsAuto)
        if (heightIsAuto)
          return true;

      // Both fixed: compares the line length spanning the width with that spanning the height;
      // e.g. width 100, height 50 at 45 degrees gives 141 versus 71, so false.
      return System.Math.Abs(rf.RenderObject.ResolvedInfo.Width / System.Math.Cos(angle))
          <  System.Math.Abs(rf.RenderObject.ResolvedInfo.Height / System.Math.Sin(angle));
    }

    /// <summary>
    /// Measures at fixed width and free height; the DrawInner top and bottom are added only when
    /// the text is not split vertically by content.
    /// </summary>
    public static double GetContentAutoHeight(RenderFragment rf, double width)
    {
      IRenderTextFragment rText = (IRenderTextFragment)rf;
      IRenderTextObject   text = (IRenderTextObject)rf.RenderObject;

      if (!text.HasText)
        return 0;

      CheckTextPropsResolved(rf);

      double height;

      using (C1TextBase tb = rText.BuildC1Text(false))
      {
        tb.Measure(rf.Document, width, 0, false, true);

        height = tb.FittedHeight;

        if (!IsSplitVertByContent(rf))
          height += rf.DrawInner.Top + rf.DrawInner.Bottom;
      }

      return height;
    }

    /// <summary>
    /// Width counterpart: fixed height and free width, adding DrawInner left and right unless the
    /// text is split horizontally by content.
    /// </summary>
    public static double GetContentAutoWidth(RenderFragment rf, double height)
    {
      IRenderTextFragment rText = (IRenderTextFragment)rf;
      IRenderTextObject   text = (IRenderTextObject)rf.RenderObject;

      if (!text.HasText)
        return 0;

      CheckTextPropsResolved(rf);

      double width;

      using (C1TextBase tb = rText.BuildC1Text(false))
      {
        tb.Measure(rf.Document, 0, height, true, false);

        width = tb.FittedWidth;

        if (!IsSplitHorzByContent(rf))
          width += rf.DrawInner.Left + rf.DrawInner.Right;
      }

      return width;
    }

    /// <summary>
    /// Measures with both dimensions free; an object without text overwrites both passed values
    /// with 0.
    /// </summary>
    public static void GetContentAutoSize(RenderFragment rf, ref double width, ref double height)
    {
      IRenderTextFragment rText = (IRenderTextFragment)rf;
      IRenderTextObject   text = (IRenderTextObject)rf.RenderObject;

      if (!text.HasText)
      {
        width = 0;
        height = 0;
        return;
      }

      CheckTextPropsResolved(rf);

      using (C1TextBase tb = rText.BuildC1Text(false))
      {
        tb.Measure(rf.Document, 0, 0, true, true);

        width  = tb.FittedWidth;
        height = tb.FittedHeight;

        if (!IsSplitVertByContent(rf))
          height += rf.DrawInner.Top + rf.DrawInner.Bottom;

        if (!IsSplitHorzByContent(rf))
          width += rf.DrawInner.Left + rf.DrawInner.Right;
      }
    }

    #endregion Misc

    #region Drawing

    /// <summary>
    /// Layout and drawing sizes are both converted to pixels for comparison. Beyond c_Delta the
    /// text is laid out in the drawing rectangle converted back to document units; otherwise the
    /// stored inner size less DrawInner is kept, so the line breaks match the layout.
    /// </summary>
    public static void Draw(RenderFragment rf, Graphics graphics, Rectangle clipRect, Rectangle drawRect)
    {
      IRenderTextFragment rText = (IRenderTextFragment)rf;

      int innerWidthInPix  = Utils.Round(Utils.ConvertUnits(
        rf.InnerWidth  - rf.DrawInner.Left - rf.DrawInner.Right,
        rf.Document.ResolvedUnit, UnitTypeEnum.Pixel, rf.Document.CreationDpi, 96));
      int innerHeightInPix = Utils.Round(Utils.ConvertUnits(
        rf.InnerHeight - rf.DrawInner.Top  - rf.DrawInner.Bottom,
        rf.Document.ResolvedUnit, UnitTypeEnum.Pixel, rf.Document.CreationDpi, 96));
      int drawWidthInPix   = Utils.Round(Utils.ConvertUnits(
        drawRect.Width, UnitTypeEnum.Pixel, UnitTypeEnum.Pixel, graphics.DpiX, 96));
      int drawHeightInPix  = Utils.Round(Utils.ConvertUnits(
        drawRect.Height, UnitTypeEnum.Pixel, UnitTypeEnum.Pixel, graphics.DpiY, 96));

      double width, height;
      C1PUtils.C1TextBase tb;

      if ((Math.Abs(innerWidthInPix - drawWidthInPix) > c_Delta) || 
          (Math.Abs(innerHeightInPix - drawHeightInPix) > c_Delta))
      {
        // Устройство для графики отличается от того, 
        // с размерами которого производилась верстка
        // Пересчитываем высоту, ширину
        width  = Utils.ConvertUnits(drawRect.Size.Width, UnitTypeEnum.Pixel,
          rf.Document.ResolvedUnit, graphics.DpiX, rf.Document.CreationDpi);
        height = Utils.ConvertUnits(drawRect.Size.Height, UnitTypeEnum.Pixel,
          rf.Document.ResolvedUnit, graphics.DpiY, rf.Document.CreationDpi);
      }
      else
      {
        // Устройство для графики близко к тому, того, 
        // с размерами которого производилась верстка. Берем готовые размеры.
        width  = rf.InnerWidth  - rf.DrawInner.Left - rf.DrawInner.Right;
        height = rf.InnerHeight - rf.DrawInner.Top  - rf.DrawInner.Bottom;
      }

      // Built with true here, unlike the measuring methods; tb is disposed in finally even if
      // Measure or Draw throws.
      tb = rText.BuildC1Text(true);

      try
      {
        tb.Measure(rf.Document, width, height, false, false);
        tb.Draw(graphics, drawRect.X, drawRect.Y, rf.RenderObject.Clip, clipRect);
      }
      finally
      {
        if (tb != null)
          ((IDisposable)tb).Dispose();
      }
    }

    /// <summary>
    /// Same steps as the Graphics overload, but draws through a GDI device context and uses its
    /// DPI.
    /// </summary>
    public static void Draw(RenderFragment rf, GraphicsUtils.GdiDc dc, Rectangle clipRect, Rectangle drawRect)
    {
      IRenderTextFragment rText = (IRenderTextFragment)rf;

      int innerWidthInPix  = Utils.Round(Utils.ConvertUnits(
        rf.InnerWidth  - rf.DrawInner.Left - rf.DrawInner.Right,
        rf.Document.ResolvedUnit, UnitTypeEnum.Pixel, rf.Document.CreationDpi, 96));
      int innerHeightInPix = Utils.Round(Utils.ConvertUnits(
        rf.InnerHeight - rf.DrawInner.Top  - rf.DrawInner.Bottom,
        rf.Document.ResolvedUnit, UnitTypeEnum.Pixel, rf.Document.CreationDpi, 96));
      int drawWidthInPix   = Utils.Round(Utils.ConvertUnits(
        drawRect.Width, UnitTypeEnum.Pixel, UnitTypeEnum.Pixel, dc.DpiX, 96));
      int drawHeightInPix  = Utils.Round(Utils.ConvertUnits(
        drawRect.Height, UnitTypeEnum.Pixel, UnitTypeEnum.Pixel, dc.DpiY, 96));

      double width, height;
      C1PUtils.C1TextBase tb;

      if ((Math.Abs(innerWidthInPix - drawWidthInPix) > c_Delta) ||
          (Math.Abs(innerHeightInPix - drawHeightInPix) > c_Delta))
      {
        // Устройство для графики отличается от того,
        // с размерами которого производилась верстка
        // Пересчитываем высоту, ширину
        width  = Utils.ConvertUnits(drawRect.Size.Width, UnitTypeEnum.Pixel,
          rf.Document.ResolvedUnit, dc.DpiX, rf.Document.CreationDpi);
        height = Utils.ConvertUnits(drawRect.Size.Height, UnitTypeEnum.Pixel,
          rf.Document.ResolvedUnit, dc.DpiY, rf.Document.CreationDpi);
      }
      else
      {
        // Устройство для графики близко к тому, того,
        // с размерами которого производилась верстка. Берем готовые размеры.
        width  = rf.InnerWidth  - rf.DrawInner.Left - rf.DrawInner.Right;
        height = rf.InnerHeight - rf.DrawInner.Top  - rf.DrawInner.Bottom;
      }

      tb = rText.BuildC1Text(true);

      try
      {
        tb.Measure(rf.Document, width, height, false, false);
        tb.Draw(dc, drawRect.X, drawRect.Y, rf.RenderObject.Clip, clipRect);
      }
      finally
      {
        if (tb != null)
          ((IDisposable)tb).Dispose();
      }
    }
    #endregion Drawing

    #region Spliting

    #region Splitting Into Pages

    /// <summary>
    /// Measures into the non-split width and available height and returns false when no line fits.
    /// With a minimum orphan count n it fails if fewer than n lines fit; if fewer than n would
    /// remain, it moves the split back so n remain, failing when the text has fewer than 2n lines.
    /// </summary>
    public static bool FindVertSplitPosContent(RenderFragment rf, SplitParams p)
    {
      IRenderTextFragment rText  = (IRenderTextFragment)rf;
      ITextSplitParams    spl    = (ITextSplitParams)p;

      using (C1TextBase tb = rText.BuildC1Text(false))
      {
        tb.Measure(rf.Document, p.NonSplitDimensionContentSize, p.ContentRealSplitPos, false, false);

        if (tb.FittedLineCount == 0)
          return false;

        // OrphansControl

        int minOrphanLines = rf.RenderObject.Style.GetMinOrphanLines(rf);

        if (minOrphanLines != 0)
        {
          if (tb.FittedLineCount < minOrphanLines)
            return false;
          else if ((tb.Lines.Count - tb.FittedLineCount) < minOrphanLines)
          {
            if ((tb.Lines.Count - minOrphanLines) < minOrphanLines)
              return false;
            else
            {
							PointD p0, p1, p2, p3;
              C1TextBase.LineBase line = tb.Lines[tb.Lines.Count - minOrphanLines - 1];
					    tb.GetLineCorners(tb.Lines.Count - minOrphanLines - 1, out p0, out p1, out p2, out p3);

              p.ContentRealSplitPos = p2.Y;

              spl.AllCharsFitted  = false;
              spl.FittedCharCount = line.From + line.Length;
              spl.IsNewParagraph  = line.CrLf;

              return true;
            }
          }
        }

        // Normal case: the measured results are copied. When text remains, the paragraph flag
        // comes from the last fitted line's CrLf and the position shrinks to the fitted height.
        spl.AllCharsFitted  = tb.AllCharsFitted;
        spl.FittedCharCount = tb.FittedCharCount;

        if (!spl.AllCharsFitted)
        {
          spl.IsNewParagraph = tb.Lines[tb.FittedLineCount - 1].CrLf;
          p.ContentRealSplitPos = tb.FittedHeight;
        }
        
        return true;
      }
    }

    /// <summary>
    /// Horizontal counterpart: the split size is a width and the non-split size a height, and
    /// positions come from p2.X and the fitted width.
    /// </summary>
    public static bool FindHorzSplitPosContent(RenderFragment rf, SplitParams p)
    {
      IRenderTextFragment rText = (IRenderTextFragment)rf;
      ITextSplitParams    spl   = (ITextSplitParams)p;

      using (C1TextBase tb = rText.BuildC1Text(false))
      {
        tb.Measure(rf.Document, p.ContentRealSplitPos, p.NonSplitDimensionContentSize, false, false);

        if (tb.FittedLineCount == 0)
          return false;

        // OrphansControl

        int minOrphanLines = rf.RenderObject.Style.GetMinOrphanLines(rf);

        if (minOrphanLines != 0)
        {
          if (tb.FittedLineCount < minOrphanLines)
            return false;
          else if ((tb.Lines.Count - tb.FittedLineCount) < minOrphanLines)
          {
            if ((tb.Lines.Count - minOrphanLines) < minOrphanLines)
              return false;
            else
            {
							PointD p0, p1, p2, p3;
              C1TextBase.LineBase line = tb.Lines[tb.Lines.Count - minOrphanLines - 1];
              tb.GetLineCorners(tb.Lines.Count - minOrphanLines - 1, out p0, out p1, out p2, out p3);

              p.ContentRealSplitPos = p2.X;

              spl.AllCharsFitted  = false;
              spl.FittedCharCount = line.From + line.Length;
              spl.IsNewParagraph  = line.CrLf;

              return true;
            }
          }
        }

        spl.AllCharsFitted  = tb.AllCharsFitted;
        spl.FittedCharCount = tb.FittedCharCount;

        if (!spl.AllCharsFitted)
        {
          spl.IsNewParagraph = tb.Lines[tb.FittedLineCount - 1].CrLf;
          p.ContentRealSplitPos = tb.FittedWidth;
        }

        return true;
      }
    }

    public static void SplitHorzContent(RenderFragment thisFragment, RenderFragment newFragment,
      SplitParams p)
    {
      IRenderTextFragment frag    = (IRenderTextFragment)thisFragment;
      IRenderTextFragment newFrag = (IRenderTextFragment)newFragment;

      // Copy resolved values
      if ((frag.TabPositions == null) || (frag.TabPositions.Length == 0))
        newFrag.TabPositions = null;
      else
        newFrag.TabPositions = frag.TabPositions;
      newFrag.LeftIndent     = frag.LeftIndent;
      newFrag.IsLinesVertical = frag.IsLinesVertical;

      // Without content splitting, the base split runs and both fragments keep the same character
      // range.
      if (!IsSplitHorzByContent(thisFragment))
      {
        frag.BaseSplitHorzContent(newFragment, p);

        newFrag.FirstCharIndex = frag.FirstCharIndex;
        newFrag.Length         = frag.Length;
        return;
      }

      ITextSplitParams textParams = (ITextSplitParams)p;

      // The new fragment takes the fitted part, or -1 if all fitted. This fragment starts after it
      // with length 0 if nothing is left, else -1, and records whether it begins a new paragraph.
      newFrag.FirstCharIndex = frag.FirstCharIndex;
      newFrag.Length         = textParams.AllCharsFitted ? -1 : textParams.FittedCharCount;

      frag.FirstCharIndex    = frag.FirstCharIndex + textParams.FittedCharCount;
      frag.Length            = textParams.AllCharsFitted ? 0 : -1;
      frag.IsNewParagraph    = textParams.IsNewParagraph;
    }

    /// <summary>
    /// Vertical counterpart, which decides with IsSplitVertByContent and reads the params filled by
    /// FindVertSplitPosContent.
    /// </summary>
    public static void SplitVertContent(RenderFragment thisFragment, RenderFragment newFragment,
      SplitParams p)
    {
      IRenderTextFragment frag    = (IRenderTextFragment)thisFragment;
      IRenderTextFragment newFrag = (IRenderTextFragment)newFragment;

      // Copy resolved values
      if ((frag.TabPositions == null) || (frag.TabPositions.Length == 0))
        newFrag.TabPositions = null;
      else
        newFrag.TabPositions = frag.TabPositions;
      newFrag.LeftIndent      = frag.LeftIndent;
      newFrag.IsLinesVertical = frag.IsLinesVertical;

      if (!IsSplitVertByContent(thisFragment))
      {
        frag.BaseSplitVertContent(newFragment, p);

        newFrag.FirstCharIndex = frag.FirstCharIndex;
        newFrag.Length         = frag.Length;
        return;
      }

      ITextSplitParams textParams = (ITextSplitParams)p;

      newFrag.FirstCharIndex = frag.FirstCharIndex;
      newFrag.Length         = textParams.AllCharsFitted ? -1 : textParams.FittedCharCount;

      frag.FirstCharIndex    = frag.FirstCharIndex + textParams.FittedCharCount;
      frag.Length            = textParams.AllCharsFitted ? 0 : -1;
      frag.IsNewParagraph    = textParams.IsNewParagraph;
    }
    #endregion Splitting Into Pages

    #endregion Spliting
  }
  #endregion class TextUtils
}
