/*
 * Owns one GDI font handle built from a font's attributes plus angle, text position, target DPI
 * and vertical mode, and records those attributes so FontCache can match requests against it. The
 * handle is made once in the constructor through a LOGFONT from CreateLogFont and freed by Dispose
 * or the finalizer. AddRef and Release change the reference count under the same lock FontCache
 * holds while searching and evicting, so the counts stay consistent with eviction.
 */
using System;
using System.Drawing;

using C1.Util.Win;

namespace C1.FenleVel.Util
{
 internal class FontCacheItem : IDisposable
 {
  public FontCacheItem(int threadId, Font font, string fontName, byte fontGdiCharSet, float fontAngle, TextPositionEnum fontTextPosition,
   bool forceUnderline, float dpiX, float dpiY, bool verticalFont)
  {
   // Starts at zero; FontCache adds the first reference right after construction.
   _refCount = 0;
   _threadId = threadId;
   _fontAngle = fontAngle;
   _fontTextPosition = fontTextPosition;
   _fontName = fontName;
   _fontSize = font.Size;
   _fontStyle = font.Style;
   // Underline forced by the caller is folded into the stored style, so it takes part in matching
   // and hashing.
   if (forceUnderline)
   {
    _fontStyle |= FontStyle.Underline;
   }
   _fontUnit = font.Unit;
   _fontGdiCharSet = fontGdiCharSet;
   _fontGdiVerticalFont = font.GdiVerticalFont;
   _dpiX = dpiX;
   _dpiY = dpiY;
   _verticalFont = verticalFont;

   // create font handle:
   Win32.LOGFONT logfont = CreateLogFont(forceUnderline);
   _fontHandle = Win32.CreateFontIndirect(logfont);

   // calculate hash code:
   _hash = GetHashCode();
  }
  ~FontCacheItem()
  {
   // Frees the handle if Dispose was never called; Dispose zeroes the handle, so a second call
   // does nothing.
   Dispose();
  }

  #region LOGFONT

  /// <summary>
  /// Create a Win32.LOGFONT object using the parameters of this object.
  /// </summary>
  public Win32.LOGFONT CreateLogFont(bool forceUnderline)
  {
   Win32.LOGFONT lfnt = new Win32.LOGFONT();
   // Treats _fontSize as points and makes a negative height, which GDI reads as character height
   // in pixels: 12 pt at 96 screen DPI gives -16.
   lfnt.lfHeight = -Utils.Round(_fontSize * GraphicsUtils.ScreenDpiY / 72.0f);
   lfnt.lfWidth = 0;
   float fontAngle = Utils.NormalizeAngle(_fontAngle);
   // GDI angles are in tenths of a degree: 30 becomes 300.
   lfnt.lfOrientation = Utils.Round(fontAngle * 10f);
   lfnt.lfEscapement = Utils.Round(fontAngle * 10f);
   // GDI selects the vertical form of a face when its name starts with '@'.
   lfnt.lfFaceName = _verticalFont ? '@' + _fontName : _fontName;
   lfnt.lfCharSet = _fontGdiCharSet;
   lfnt.lfWeight = (_fontStyle & FontStyle.Bold) == 0 ? 400 : 700;
   lfnt.lfItalic = (_fontStyle & FontStyle.Italic) == 0 ? (byte)0 : (byte)1;
   lfnt.lfUnderline = (_fontStyle & FontStyle.Underline) == 0 && !forceUnderline ? (byte)0 : (byte)1;
   lfnt.lfStrikeOut = (_fontStyle & FontStyle.Strikeout) == 0 ? (byte)0 : (byte)1;
   lfnt.lfOutPrecision = 0; // Win32.OUT_DEFAULT_PRECIS;
   lfnt.lfClipPrecision = 0; // Win32.CLIP_DEFAULT_PRECIS;

   // Rescales from screen DPI to the target DPI and shrinks sub- and superscript by 1.5: -16 at
   // dpiY 300 gives -50, or -33 for a subscript.
   switch (_fontTextPosition)
   {
    case TextPositionEnum.Subscript:
     lfnt.lfHeight = Utils.Round(lfnt.lfHeight * _dpiY / GraphicsUtils.ScreenDpiY / 1.5f);
     break;
    case TextPositionEnum.Superscript:
     lfnt.lfHeight = Utils.Round(lfnt.lfHeight * _dpiY / GraphicsUtils.ScreenDpiY / 1.5f);
     break;
    default:
     lfnt.lfHeight = Utils.Round(lfnt.lfHeight * _dpiY / GraphicsUtils.ScreenDpiY);
     break;
   }
   return lfnt;
  }

  #endregion LOGFONT

  #region Implementation

  public static int GetHashCode(int threadId, TextPositionEnum fontTextPosition, float fontAngle, string fontName, float fontSize,
   FontStyle fontStyle, GraphicsUnit fontUnit, byte fontGdiCharSet, bool fontGdiVerticalFont, float dpiX, float dpiY, bool verticalFont)
  {
   // An XOR of truncated values, so angles 45.2 and 45.8 hash alike; Equals and the field check in
   // FontCache settle real matches.
   return threadId ^ (int)fontTextPosition ^ (int)fontAngle ^ fontName.GetHashCode() ^ (int)fontSize ^ (int)fontStyle ^ (int)fontUnit ^ fontGdiCharSet ^ (fontGdiVerticalFont ? 1 : 0) ^ (int)dpiX ^ (int)dpiY ^ (verticalFont ? 1 : 0);
  }

  public override int GetHashCode()
  {
   return GetHashCode(_threadId, _fontTextPosition, _fontAngle, _fontName, _fontSize, _fontStyle, _fontUnit, _fontGdiCharSet, _fontGdiVerticalFont, _dpiX, _dpiY, _verticalFont);
  }

  public override bool Equals(object obj)
  {
   FontCacheItem ci = obj as FontCacheItem;
   if (ci != null)
   {
    return
     _threadId == ci._threadId && _fontTextPosition == ci._fontTextPosition && _fontAngle == ci._fontAngle &&
     _fontName == ci._fontName &&  _fontSize == ci._fontSize && _fontStyle == ci._fontStyle && _fontUnit == ci._fontUnit &&
     _fontGdiCharSet == ci._fontGdiCharSet && _fontGdiVerticalFont == ci._fontGdiVerticalFont && _dpiX == ci._dpiX &&
     _dpiY == ci._dpiY && _verticalFont == ci._verticalFont;
   }
   // Any other object falls back to reference equality.
   return base.Equals(obj);
  }

  #endregion Implementation

  #region FontCachItem - IDisposable implementation

  // call when item is not needed anymore:
  public void Release()
  {
   // This is the same lock FontCache.GetFont holds, so counts cannot change while it scans or
   // evicts.
   lock(FontCache.s_Cache)
   {
    _refCount--;
   }
  }

  public void AddRef()
  {
   lock (FontCache.s_Cache)
   {
    _refCount++;
   }
  }

  public void Dispose()
  {
   // Zeroing the handle makes repeated calls, including the one from the finalizer, do nothing
   // further.
   if (_fontHandle != IntPtr.Zero)
   {
    Win32.DeleteObject(_fontHandle);
    _fontHandle = IntPtr.Zero;
   }
  }

  #endregion FontCachItem - IDisposable implementation

  #region Properties

  public int RefCount
  {
   get
   {
    return _refCount;
   }
  }

  public int ThreadId
  {
   get
   {
    return _threadId;
   }
  }

  public IntPtr FontHandle
  {
   get
   {
    return _fontHandle;
   }
  }

  public TextPositionEnum FontTextPosition
  {
   get
   {
    return _fontTextPosition;
   }
  }

  public float FontAngle
  {
   get
   {
    return _fontAngle;
   }
  }

  public string FontName
  {
   get
   {
    return _fontName;
   }
  }

  public float FontSize
  {
   get
   {
    return _fontSize;
   }
  }

  public FontStyle FontStyle
  {
   get
   {
    return _fontStyle;
   }
  }

  public GraphicsUnit FontUnit
  {
   get
   {
    return _fontUnit;
   }
  }

  public byte FontGdiCharSet
  {
   get
   {
    return _fontGdiCharSet;
   }
  }

  public bool FontGdiVerticalFont
  {
   get
   {
    return _fontGdiVerticalFont;
   }
  }

  public float DpiX
  {
   get
   {
    return _dpiX;
   }
  }

  public float DpiY
  {
   get
   {
    return _dpiY;
   }
  }

  public int Hash
  {
   get
   {
    return _hash;
   }
  }

  public bool VerticalFont
  {
   get
   {
    return _verticalFont;
   }
  }

  #endregion Properties

  #region Fields

  private int _refCount;
  private int _threadId;
  private TextPositionEnum _fontTextPosition;
  private float _fontAngle;
  private string _fontName;
  private float _fontSize;
  private FontStyle _fontStyle;
  private GraphicsUnit _fontUnit;
  private byte _fontGdiCharSet;
  private bool _fontGdiVerticalFont;
  private float _dpiX;
  private float _dpiY;
  private bool _verticalFont;
  /// <summary>
  /// Set at construction after all the fields it depends on; FontCache compares it before the full
  /// field check.
  /// </summary>
  private int _hash;

  private IntPtr _fontHandle;

  #endregion Fields
 }
}
