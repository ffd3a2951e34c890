/*
 * Reads a font's outline metrics through GDI on a screen device context. It exposes the em size,
 * sub- and superscript sizes, strikeout and underscore metrics, and bit tests on the font's fsType
 * value. For an EmbeddedFont it measures a second time when needed, so the values come back in the
 * font's own em units. The OUTLINETEXTMETRIC constructor copies only fsType and leaves the size
 * values at zero.
 */
using System;
using System.Drawing;

using C1.Util.Win;

namespace C1.FenleVel.Util
{
 public class FontInfo
 {
  public FontInfo(EmbeddedFont ef)
  {
   _getFontInfo(ef);
  }

  public FontInfo(Font font)
  {
   _getFontInfo(font);
  }

  internal FontInfo(Win32.OUTLINETEXTMETRIC otm)
  {
   _fsType = otm.otmfsType;
  }

  public int EmSize
  {
   get { return (int)_emSquare; }
  }

  public int SubscriptSize
  {
   get { return _subscriptSize; }
  }

  public int SuperscriptSize
  {
   get { return _superscriptSize; }
  }

  public double SubscriptQuotient
  {
   // A relative size: a subscript size of 1331 on a 2048 em gives about 0.65.
   get { return _subscriptSize / (double)_emSquare; }
  }

  public double SuperscriptQuotient
  {
   get { return _superscriptSize / (double)_emSquare; }
  }

  public int StrikeoutPosition
  {
   get { return _strikeoutPosition; }
  }

  public int UnderscorePosition
  {
   get { return _underscorePosition; }
  }

  public int UnderscoreThickness
  {
   get { return _underscoreThickness; }
  }

  public bool CanEmbed
  {
   // False when fsType is exactly 0x0002 or has bit 0x0200 set; for example, 0x0008 gives true.
   get { return _fsType != 0x0002u && ((_fsType & 0x0200u) == 0); }
  }

  public bool MustObfuscate
  {
   get { return (_fsType & 0x030Cu) != 0; }
  }

  public bool ShouldObfuscate
  {
   get { return true; }
  }

  public bool CanSubset
  {
   get { return (_fsType & 0x0100u) == 0; }
  }

  public bool MustRestrict
  {
   get { return (_fsType & 0x0004u) != 0; }
  }

  private void _getFontInfo(EmbeddedFont ef)
  {
   FontStyle fs = FontStyle.Regular;
   if (ef.Bold)
   {
    fs |= FontStyle.Bold;
   }
   if (ef.Italic)
   {
    fs |= FontStyle.Italic;
   }

   // Measuring at 2048 pixels first reveals the em square; if it differs, for example 1000, the
   // font is made again at that pixel size so the metrics equal design units.
   using (Font font = new Font(ef.GetFontFamily(), 2048f, fs, GraphicsUnit.Pixel, ef.CharSet))
   {
    _getFontInfo(font);
   }

   if (_emSquare != 2048u)
   {
    using (Font font = new Font(ef.GetFontFamily(), _emSquare, fs, GraphicsUnit.Pixel, ef.CharSet))
    {
     _getFontInfo(font);
    }
   }
  }

  private void _getFontInfo(Font font)
  {
   using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
   {
    Win32.LOGFONT lfont = new Win32.LOGFONT();
    GraphicsUtils.ToLogFont(font, lfont);
    IntPtr hdc = g.GetHdc();
    try
    {
     IntPtr hFontNew = Win32.CreateFontIndirect(lfont);
     // The new font is selected only for measuring; the old one is restored before the new handle
     // is deleted, because GDI should not delete a font still selected into a DC.
     IntPtr hFontOld = Win32.SelectObject(hdc, hFontNew);

     Win32.TEXTMETRIC tm = new Win32.TEXTMETRIC();
     Win32.GetTextMetrics(hdc, ref tm);

     Win32.OUTLINETEXTMETRIC otm = new Win32.OUTLINETEXTMETRIC();
     Win32.GetOutlineTextMetrics(hdc, ref otm);
     
     _fsType = otm.otmfsType;
     _emSquare = otm.otmEMSquare;
     _subscriptSize      = otm.otmptSubscriptSize.y;
     _superscriptSize    = otm.otmptSuperscriptSize.y;
     _strikeoutPosition  = otm.otmsStrikeoutPosition;
     _underscorePosition = otm.otmsUnderscorePosition;
     _underscoreThickness = otm.otmsUnderscoreSize;

     Win32.SelectObject(hdc, hFontOld);
     Win32.DeleteObject(hFontNew);
    }
    finally
    {
     g.ReleaseHdc(hdc);
    }
   }
  }

  #region Fields

  private uint _fsType;
  private uint _emSquare;
  private int _subscriptSize;
  private int _superscriptSize;
  private int _strikeoutPosition;
  private int _underscorePosition;
  private int _underscoreThickness;

  #endregion Fields
 }
}
