/*
 * Converts WPF colors to System.Drawing colors and tests either kind against the named
 * transparent, black and white colors by plain equality, so a near value does not count as a
 * match.
 */
using System.ComponentModel;
namespace C1.FenleVel
{
 // helper color functions:
 [EditorBrowsable(EditorBrowsableState.Never)]
 public static class ColorUtil
 {
  public static System.Drawing.Color ColorToWinColor(System.Windows.Media.Color c)
  {
   return Utils.FromWpfColor(c);
  }

  public static bool IsColorTransparent(System.Windows.Media.Color c)
  {
   // WPF Transparent is white with zero alpha, so a fully transparent black (#00000000) compares
   // unequal here.
   return c == System.Windows.Media.Colors.Transparent;
  }

  public static bool IsColorBlack(System.Windows.Media.Color c)
  {
   return c == System.Windows.Media.Colors.Black;
  }

  public static bool IsColorWhite(System.Windows.Media.Color c)
  {
   return c == System.Windows.Media.Colors.White;
  }

  public static bool IsColorTransparent(System.Drawing.Color c)
  {
   // System.Drawing.Color equality also compares known-color and name state, so Color.FromArgb(0,
   // 255, 255, 255) does not equal Color.Transparent.
   return c == System.Drawing.Color.Transparent;
  }

  public static bool IsColorBlack(System.Drawing.Color c)
  {
   return c == System.Drawing.Color.Black;
  }

  public static bool IsColorWhite(System.Drawing.Color c)
  {
   return c == System.Drawing.Color.White;
  }
 }
}
