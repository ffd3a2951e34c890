/*
 * Computes the nested pixel rectangles that a render fragment is drawn into, and decides which
 * corners of a rounded border are drawn round. FragmentRectangles asks the fragment for its
 * spacing, border, padding, clip, content and background rectangles at one DPI. It also answers
 * simple questions about them, such as whether a clip area cuts any of them. RoundCornerCalc maps
 * a fragment's four edge flags and its horizontal and vertical border split modes to a set of
 * round corners. It does this through three 16-entry lookup tables built once in the static
 * constructor.
 */
#region Using directives

using System;
using System.Drawing;

#endregion

namespace C1.FenleVel.Export.Xps
{
  /// <summary>
  /// Filled once by a constructor through out parameters. All values are pixels at the DPI passed
  /// in, used for both axes.
  /// </summary>
  internal class FragmentRectangles
  {
    public Rectangle Spacing;
    public Rectangle Borders;
    public Rectangle Padding;
    public Rectangle Clip;
    public Rectangle InnerDraw;
    public Rectangle Background;

    /// <summary>
    /// Border widths, returned by the same GetDrawRects call as the rectangles.
    /// </summary>
    public OffsetsI BordersThickness;

    /// <summary>
    /// Area the background is limited to. The page writer turns it into a possibly rounded
    /// rectangle when it writes the background.
    /// </summary>
    public Rectangle BackgroundClip;

    /// <summary>
    /// The fragment's page bounds are in resolution units, so they are converted to pixels at
    /// xpsDpi before the rectangles are derived from them.
    /// </summary>
    public FragmentRectangles(RenderFragment rf, float xpsDpi)
    {
      rf.GetDrawRects(xpsDpi, xpsDpi,
        rf.Document.FromRU(rf.BoundsOnPage, xpsDpi, xpsDpi, false),
        out Spacing, out Borders, out Padding, out Clip, out InnerDraw, out Background,
        out BordersThickness, out BackgroundClip);
    }

    /// <summary>
    /// Same as the other constructor, but derives the rectangles from bounds the caller has already
    /// converted to pixels.
    /// </summary>
    public FragmentRectangles(RenderFragment rf, float xpsDpi, Rectangle bounds)
    {
      rf.GetDrawRects(xpsDpi, xpsDpi,
        bounds,
        out Spacing, out Borders, out Padding, out Clip, out InnerDraw, out Background,
        out BordersThickness, out BackgroundClip);
    }

    /// <summary>
    /// True when any of the border, content or background rectangles is not wholly inside rc;
    /// spacing, padding and clip are not checked. For example, rc 0,0,100,100 and a border
    /// rectangle 90,0,20,10 give true, since the border reaches x 110.
    /// </summary>
    public bool ClippedBy(Rectangle rc)
    {
      return !rc.Contains(Borders) || !rc.Contains(InnerDraw) || !rc.Contains(Background);
    }

    /// <summary>
    /// True whenever the clip rectangle differs from the content rectangle in position or size. The
    /// page writer then clips the content to Clip even if the render object does not ask for
    /// clipping.
    /// </summary>
    public bool SplitAsPicture
    {
      get { return !Clip.Equals(InnerDraw); }
    }

    /// <summary>
    /// Width and height must both be positive; a zero or negative extent in either direction means
    /// there is nothing to paint.
    /// </summary>
    public bool HasBackground
    {
      get { return Background.Height > 0 && Background.Width > 0; }
    }

    /// <summary>
    /// Same positive width and height test as HasBackground, applied to the content rectangle.
    /// </summary>
    public bool HasInnerDraw
    {
      get { return InnerDraw.Height > 0 && InnerDraw.Width > 0; }
    }

    public bool HasBorders
    {
      get { return Borders.Height > 0 && Borders.Width > 0; }
    }
  }


  /// <summary>
  /// Stateless lookup: once the static constructor has filled the three tables, every call only
  /// reads them.
  /// </summary>
  internal static class RoundCornerCalc
  {
    private static RectangleCornerFlags[] s_roundBordersHorz;
    private static RectangleCornerFlags[] s_roundBordersVert;
    private static RectangleCornerFlags[] s_roundBordersNone;

    /// <summary>
    /// When both split modes are Round, the result is all four corners regardless of the edge
    /// flags.
    /// </summary>
    public static RectangleCornerFlags GetFlags(
      bool topEdge, bool rightEdge, bool bottomEdge, bool leftEdge,
      BordersSplitMode bordersSplitHorzMode, BordersSplitMode bordersSplitVertMode)
    {
      if (bordersSplitHorzMode == BordersSplitMode.Round 
        && bordersSplitVertMode == BordersSplitMode.Round)
        return RectangleCornerFlags.All;

      int index = s_index(topEdge, rightEdge, bottomEdge, leftEdge);
      // A Round horizontal mode takes precedence over a Round vertical one; with neither, the
      // plain table is used. For example, top, right and left set gives index 13, which that table
      // maps to the top corners.
      if (bordersSplitHorzMode == BordersSplitMode.Round)
        return s_roundBordersHorz[index];
      else if (bordersSplitVertMode == BordersSplitMode.Round)
        return s_roundBordersVert[index];

      return s_roundBordersNone[index];
    }

    /// <summary>
    /// Packs the four flags into a 4-bit index with top as the highest bit, so top and bottom alone
    /// give 8 + 2 = 10.
    /// </summary>
    private static int s_index(bool top, bool right, bool bottom, bool left)
    {
      return (Convert.ToInt32(top) << 3) | (Convert.ToInt32(right) << 2)
        | (Convert.ToInt32(bottom) << 1) | (Convert.ToInt32(left) << 0);
    }

    /// <summary>
    /// Fills all 16 entries of each table, so every index s_index can produce has a value.
    /// </summary>
    static RoundCornerCalc()
    {
      s_roundBordersHorz = new RectangleCornerFlags[0x10];
      s_roundBordersVert = new RectangleCornerFlags[0x10];
      s_roundBordersNone = new RectangleCornerFlags[0x10];

      // With horizontal round splitting only top and bottom matter: top alone gives Top, bottom
      // alone gives Bottom, both give All, and left and right never change the result.
      s_roundBordersHorz[s_index(false, false, false, false)] = RectangleCornerFlags.None;
      s_roundBordersHorz[s_index(false, false, false, true)] = RectangleCornerFlags.None;
      s_roundBordersHorz[s_index(false, false, true, false)] = RectangleCornerFlags.Bottom;
      s_roundBordersHorz[s_index(false, false, true, true)] = RectangleCornerFlags.Bottom;
      s_roundBordersHorz[s_index(false, true, false, false)] = RectangleCornerFlags.None;
      s_roundBordersHorz[s_index(false, true, false, true)] = RectangleCornerFlags.None;
      s_roundBordersHorz[s_index(false, true, true, false)] = RectangleCornerFlags.Bottom;
      s_roundBordersHorz[s_index(false, true, true, true)] = RectangleCornerFlags.Bottom;
      s_roundBordersHorz[s_index(true, false, false, false)] = RectangleCornerFlags.Top;
      s_roundBordersHorz[s_index(true, false, false, true)] = RectangleCornerFlags.Top;
      s_roundBordersHorz[s_index(true, false, true, false)] = RectangleCornerFlags.All;
      s_roundBordersHorz[s_index(true, false, true, true)] = RectangleCornerFlags.All;
      s_roundBordersHorz[s_index(true, true, false, false)] = RectangleCornerFlags.Top;
      s_roundBordersHorz[s_index(true, true, false, true)] = RectangleCornerFlags.Top;
      s_roundBordersHorz[s_index(true, true, true, false)] = RectangleCornerFlags.All;
      s_roundBordersHorz[s_index(true, true, true, true)] = RectangleCornerFlags.All;

      // With vertical round splitting only left and right matter, mirroring the horizontal table.
      s_roundBordersVert[s_index(false, false, false, false)] = RectangleCornerFlags.None;
      s_roundBordersVert[s_index(false, false, false, true)] = RectangleCornerFlags.Left;
      s_roundBordersVert[s_index(false, false, true, false)] = RectangleCornerFlags.None;
      s_roundBordersVert[s_index(false, false, true, true)] = RectangleCornerFlags.Left;
      s_roundBordersVert[s_index(false, true, false, false)] = RectangleCornerFlags.Right;
      s_roundBordersVert[s_index(false, true, false, true)] = RectangleCornerFlags.All;
      s_roundBordersVert[s_index(false, true, true, false)] = RectangleCornerFlags.Right;
      s_roundBordersVert[s_index(false, true, true, true)] = RectangleCornerFlags.All;
      s_roundBordersVert[s_index(true, false, false, false)] = RectangleCornerFlags.None;
      s_roundBordersVert[s_index(true, false, false, true)] = RectangleCornerFlags.Left;
      s_roundBordersVert[s_index(true, false, true, false)] = RectangleCornerFlags.None;
      s_roundBordersVert[s_index(true, false, true, true)] = RectangleCornerFlags.Left;
      s_roundBordersVert[s_index(true, true, false, false)] = RectangleCornerFlags.Right;
      s_roundBordersVert[s_index(true, true, false, true)] = RectangleCornerFlags.All;
      s_roundBordersVert[s_index(true, true, true, false)] = RectangleCornerFlags.Right;
      s_roundBordersVert[s_index(true, true, true, true)] = RectangleCornerFlags.All;

      // With no round splitting, a corner is round only when both edges meeting at it are set. Two
      // opposite edges alone, such as top and bottom, therefore give None.
      s_roundBordersNone[s_index(false, false, false, false)] = RectangleCornerFlags.None;
      s_roundBordersNone[s_index(false, false, false, true)] = RectangleCornerFlags.None;
      s_roundBordersNone[s_index(false, false, true, false)] = RectangleCornerFlags.None;
      s_roundBordersNone[s_index(false, false, true, true)] = RectangleCornerFlags.BottomLeft;
      s_roundBordersNone[s_index(false, true, false, false)] = RectangleCornerFlags.None;
      s_roundBordersNone[s_index(false, true, false, true)] = RectangleCornerFlags.None;
      s_roundBordersNone[s_index(false, true, true, false)] = RectangleCornerFlags.BottomRight;
      s_roundBordersNone[s_index(false, true, true, true)] = RectangleCornerFlags.Bottom;
      s_roundBordersNone[s_index(true, false, false, false)] = RectangleCornerFlags.None;
      s_roundBordersNone[s_index(true, false, false, true)] = RectangleCornerFlags.TopLeft;
      s_roundBordersNone[s_index(true, false, true, false)] = RectangleCornerFlags.None;
      s_roundBordersNone[s_index(true, false, true, true)] = RectangleCornerFlags.Left;
      s_roundBordersNone[s_index(true, true, false, false)] = RectangleCornerFlags.TopRight;
      s_roundBordersNone[s_index(true, true, false, true)] = RectangleCornerFlags.Top;
      s_roundBordersNone[s_index(true, true, true, false)] = RectangleCornerFlags.Right;
      s_roundBordersNone[s_index(true, true, true, true)] = RectangleCornerFlags.All;
    }
  }
}
