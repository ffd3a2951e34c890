/*
 * Shares GDI font handles through one static list of reference-counted FontCacheItem entries,
 * guarded by locking that list. GetFont looks up an entry keyed by thread, font attributes, angle,
 * text position, DPI and vertical mode. It adds a reference and returns the match, or creates a
 * new entry. Callers pair each GetFont with FontCacheItem.Release so that unreferenced entries can
 * be evicted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace C1.FenleVel.Util
{
 internal class FontCache
 {
  public const int c_MaxCacheSize = 100;

  #region Public members

  public static FontCacheItem GetFont(Font font, float fontAngle, TextPositionEnum fontTextPosition, 
   bool forceUnderline, float dpiX, float dpiY, bool verticalFont)
  {
   return GetFont(font, font.Name, font.GdiCharSet, fontAngle, fontTextPosition, forceUnderline, dpiX, dpiY, verticalFont);
  }

  public static FontCacheItem GetFont(Font font, string fontName, byte fontGdiCharSet, float fontAngle, TextPositionEnum fontTextPosition,
   bool forceUnderline, float dpiX, float dpiY, bool verticalFont)
  {
   lock (s_Cache)
   {
    int threadId = Thread.CurrentThread.ManagedThreadId;
    fontAngle = Utils.NormalizeAngle(fontAngle);

    FontStyle fs = forceUnderline ? font.Style | FontStyle.Underline : font.Style;
    int hashCode = FontCacheItem.GetHashCode(threadId, fontTextPosition, fontAngle, fontName, font.Size, fs, font.Unit, fontGdiCharSet, font.GdiVerticalFont, dpiX, dpiY, verticalFont);
    // The hash is checked first as a cheap filter; different keys can share a hash, so every field
    // is compared too.
    foreach (FontCacheItem fci in s_Cache)
    {
     if (fci.Hash == hashCode && fci.ThreadId == threadId && fci.FontTextPosition == fontTextPosition && fci.FontAngle == fontAngle &&
      fci.FontName == fontName && fci.FontSize == font.Size && fci.FontStyle == fs && fci.FontUnit == font.Unit &&
      fci.FontGdiCharSet == fontGdiCharSet && fci.FontGdiVerticalFont == font.GdiVerticalFont && fci.DpiX == dpiX && fci.DpiY == dpiY &&
      fci.VerticalFont == verticalFont)
     {
      fci.AddRef();
      return fci;
     }
    }

    // no item found in cache

    // when the cache has grown beyond its maximum size, remove the items
    // that are no longer referenced before adding a new one

    int idx = 0;
    // Eviction runs only past 100 entries and removes only unreferenced ones, front first, until
    // the count is back to 100. For example, 103 entries lose their first three free items; if all
    // are in use, the list keeps growing.
    while (s_Cache.Count > c_MaxCacheSize && idx < s_Cache.Count)
    {
     if (s_Cache[idx].RefCount == 0)
     {
      s_Cache[idx].Dispose();
      s_Cache.RemoveAt(idx);
     }
     else
     {
      idx++;
     }
    }

    FontCacheItem newItem = new FontCacheItem(threadId, font, fontName, fontGdiCharSet, fontAngle, fontTextPosition, forceUnderline, dpiX, dpiY, verticalFont);
    newItem.AddRef();
    s_Cache.Add(newItem);
    return newItem;
   }
  }

  #endregion Public members

  #region Fields

  internal static volatile List<FontCacheItem> s_Cache = new List<FontCacheItem>();

  #endregion Fields
 }
}
