/*
 * Describes one font used by a document: its name, family, bold and italic flags, the characters
 * it must cover, and a C1FontSubSet resolved from family and style. The constructor and
 * AfterDeserialization both resolve that subset. When the subset is valid, both take the font file
 * name and family from it, so after loading from XML the subset is rebuilt rather than read.
 * Glyphs are kept as a char array that AddGlyphs grows sorted and without duplicates, and that
 * GlyphsSerialize turns to and from one string attribute. The owning DocumentFontCollection is set
 * through IOwnedCollectionItem.Owner.
 */
using System;
using System.Drawing;

using C1.Util;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
 [C1ClassSerialization(true)]
 public class DocumentFont : IOwnedCollectionItem, IC1SerializableObject
 {
  [C1ParentReference] private DocumentFontCollection _owner;

  [System.Xml.Serialization.XmlAttributeAttribute("FontFileName")]
  private string _fontFileName;
  [System.Xml.Serialization.XmlAttributeAttribute("FontName")]
  private string _fontName;
  [System.Xml.Serialization.XmlAttributeAttribute("FontFamilyName")]
  private string _fontFamilyName;
  /// <summary>
  /// Characters the font must supply; null when there are none, and sorted without duplicates once
  /// AddGlyphs has run.
  /// </summary>
  private char[] _glyphs;
  [System.Xml.Serialization.XmlAttributeAttribute("Bold")]
  private bool _bold;
  [System.Xml.Serialization.XmlAttributeAttribute("Italic")]
  private bool _italic;

  private C1FontSubSet _fontSubSet;

  internal DocumentFont()
  {
  }

  internal DocumentFont(string fontName, string fontFamilyName, bool bold, bool italic, C1FontSubSet fontSubSet)
   : this()
  {
   _fontName = fontName;
   // A null fontSubSet makes one from the family and style; an invalid subset leaves the file name
   // empty and keeps the family as given.
   _fontSubSet = fontSubSet ?? new C1FontSubSet(fontFamilyName, bold, italic);
   if (!_fontSubSet.IsInvalid)
   {
    _fontFileName = _fontSubSet.Name;
    _fontFamilyName = _fontSubSet.FamilyName;
   }
   else
   {
    _fontFileName = string.Empty;
    _fontFamilyName = fontFamilyName;
   }
   _bold = bold;
   _italic = italic;
   _glyphs = null;
  }

  internal DocumentFont(string fontName, bool bold, bool italic)
   : this(fontName, fontName, bold, italic, null)
  {
  }

  #region IC1SerializableObject

  void IC1SerializableObject.SetParent(object parent)
  {
  }

  void IC1SerializableObject.AfterDeserialization()
  {
   // _fontSubSet carries no XML attribute, so it is rebuilt here from the loaded family and style;
   // on an invalid subset the loaded family name is kept.
   _fontSubSet = new C1FontSubSet(_fontFamilyName, _bold, _italic);
   if (!_fontSubSet.IsInvalid)
   {
    _fontFileName = _fontSubSet.Name;
    _fontFamilyName = _fontSubSet.FamilyName;
   }
   else
   {
    _fontFileName = string.Empty;
   }
  }

  #endregion IC1SerializableObject

  #region Serialization

  [System.Xml.Serialization.XmlAttributeAttribute("Glyphs")]
  private string GlyphsSerialize
  {
   get
   {
    if (_glyphs != null && _glyphs.Length > 0)
    {
     return new string(_glyphs);
    }
    return null;
   }
   set
   {
    // Null or empty input maps to null, matching HasGlyphs, which treats an empty array as no
    // glyphs.
    if (string.IsNullOrEmpty(value))
    {
     _glyphs = null;
    }
    else
    {
     _glyphs = new char[value.Length];
     for (int i = 0; i < _glyphs.Length; i++ )
     {
      _glyphs[i] = value[i];
     }
    }
   }
  }

  #endregion Serialization

  internal void AddGlyphs(string glyphs)
  {
   if (string.IsNullOrEmpty(glyphs))
   {
    return;
   }

   // put all our glyphs + new ones stuff in one list, then copy them to _glyphs:
   System.Collections.Generic.List<char> list = new System.Collections.Generic.List<char>();
   // Merge, drop duplicates and sort: existing "ac" plus new "bca" gives "abc".
   if (_glyphs != null)
   {
    list.AddRange(_glyphs);
   }
   foreach (char c in glyphs)
   {
    if (!list.Contains(c))
    {
     list.Add(c);
    }
   }
   list.Sort();

   // copy to an array:
   _glyphs = list.ToArray();
  }

  internal C1FontSubSet FontSubSet
  {
   get { return _fontSubSet; }
  }

  public void AssignFrom(DocumentFont source)
  {
   _fontName = source._fontName;
   _fontFileName = source._fontFileName;
   _fontFamilyName = source._fontFamilyName;
   // The glyph array is cloned so the two fonts do not share one array; the subset reference is
   // assigned as-is.
   _glyphs = (source._glyphs == null) ? null : (char[])source._glyphs.Clone();
   _bold = source._bold;
   _italic = source._italic;
   _fontSubSet = source._fontSubSet;
  }

  #region Public members

  public DocumentFontCollection Owner
  {
   get { return _owner; }
  }

  public bool HasGlyphs
  {
   get { return _glyphs != null && _glyphs.Length > 0; }
  }

  public string FontName
  {
   // These getters turn null into an empty string, so a lookup by a null name never matches.
   get { return _fontName != null ? _fontName : string.Empty; }
  }

  public string FontFileName
  {
   get { return _fontFileName != null ? _fontFileName : string.Empty; }
  }

  public string FontFamilyName
  {
   get { return _fontFamilyName != null ? _fontFamilyName : string.Empty; }
   internal set { _fontFamilyName = value; }
  }

  public char[] Glyphs
  {
   get { return _glyphs; }
   internal set { _glyphs = value; }
  }

  public bool Bold
  {
   get { return _bold; }
  }

  public bool Italic
  {
   get { return _italic; }
  }

  public bool CoreFontBold
  {
   get { return _fontSubSet.IsBold; }
  }

  public bool CoreFontItalic
  {
   get { return _fontSubSet.IsItalic; }
  }

  public FontStyle FontStyle
  {
   get
   {
    FontStyle style = FontStyle.Regular;
    if (_bold)
    {
     style |= FontStyle.Bold;
    }
    if (_italic)
    {
     style |= FontStyle.Italic;
    }
    return style;
   }
  }

  #endregion Public members

  #region IOwnedCollectionItem members

  object IOwnedCollectionItem.Owner
  {
   get
   {
    return _owner;
   }
   set
   {
    _owner = (DocumentFontCollection)value;
   }
  }

  #endregion IOwnedCollectionItem members
 }
}
