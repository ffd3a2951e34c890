/*
 * Reads and writes the RTF stylesheet. RtfStyleCollection walks the \stylesheet group and peeks at
 * the first control word of each style group to choose a paragraph (s), character (cs), table (ts)
 * or list (ls) style, which then parses the rest of its group. Styles still unnumbered get Ids
 * when validated, from two counters: paragraph-derived styles count from 0 and the other kinds
 * from 10. Paragraph, character and table styles keep their formatting in RTF objects built in
 * Reset, which Read fills and Write serializes back as one group per style. WordML output is a
 * w:styles element with a fixed w:style skeleton per style.
 */
using System;
using System.Xml;
using System.Globalization;

namespace C1.C1Rtf.Object
{
  internal class RtfStyleCollection : RtfCollection
  {
    /// <summary>
    /// Next Ids to hand out: _ordinary for paragraph and table styles, _specific for character and
    /// list styles. Only Reset and OnValidate change them.
    /// </summary>
    private int _ordinary, _specific;

    internal RtfStyleCollection(RtfInnerDocument owner) : base(owner)
    {
    }
    /// <summary>
    /// Looks a style up by its control word plus number, e.g. "s1" or "cs10". The first match in
    /// collection order is returned, and null when none matches.
    /// </summary>
    public RtfStyle this[string indexName]
    {
      get
      {
        string name;
        foreach (RtfStyle style in this)
        {
          name = style.Prefix + style.Id;
          if (name == indexName) return style;
        }
        return null;
      }
    }
    /// <summary>
    /// Not a count of styles but the next automatic paragraph-style Id, so it equals the number of
    /// styles OnValidate has numbered from this counter since Reset.
    /// </summary>
    internal int OrdinaryCount
    {
      get { return _ordinary; }
    }
    /// <summary>
    /// Starts at 10 after Reset, so two automatically numbered character styles leave it at 12.
    /// </summary>
    internal int SpecificCount
    {
      get { return _specific; }
    }
    internal override void Read(RtfReader reader)
    {
      int depth = reader.Depth;
      while (reader.Read())
      {
        RtfElementType type = reader.ElementType;
        switch (type)
        {
          case RtfElementType.OrdinaryGroup:
          case RtfElementType.SpecificGroup:
            RtfGroupElement group = (RtfGroupElement) reader.Element;
            // The depth on entry is the stylesheet's own level; a closing group at that level or
            // shallower ends the stylesheet.
            if (depth >= reader.Depth && group.Closed) return;
            // The first element inside a style group is read ahead to learn its control word.
            // Repeat lets the chosen style's Read see that word again, which is how \s2 or \cs10
            // reaches the style as its Id.
            if (!reader.Read()) break;
            reader.Repeat();
            switch (reader.Name)
            {
              case "s":
                RtfParagraphStyle ps = new RtfParagraphStyle(this);
                ps.Read(reader);
                Add(ps);
                break;
              case "cs":
                RtfCharacterStyle cs = new RtfCharacterStyle(this);
                cs.Read(reader);
                Add(cs);
                break;
              case "ts":
                RtfTableStyle ts = new RtfTableStyle(this);
                ts.Read(reader);
                Add(ts);
                break;
              case "ls":
                RtfListStyle ls = new RtfListStyle(this);
                ls.Read(reader);
                Add(ls);
                break;
              // A group with no s, cs, ts or ls word becomes a paragraph style only while the
              // collection is empty. That is the form RtfParagraphStyle.Write gives style 0, which
              // omits \s0. Later groups of this form are not added.
              default:
                if (this.Count == 0)
                {
                  RtfParagraphStyle derivative = new RtfParagraphStyle(this);
                  derivative.Read(reader);
                  Add(derivative);
                }
                break;
            }
            break;
          case RtfElementType.NewLine:
            break;
          case RtfElementType.TextAttribute:
            break;
          // Any other element met between style groups is handed to RtfInnerDocument.RtfFormat.
          default:
            RtfInnerDocument.RtfFormat(reader);
            break;
        }
      }
    }
    /// <summary>
    /// One \stylesheet group holding each style's own group, in collection order.
    /// </summary>
    internal override void Write(RtfWriter writer)
    {
      writer.WriteStartGroup();
      writer.WriteName("stylesheet");
      foreach (RtfStyle tel in this)
        tel.Write(writer);
      writer.WriteEndGroup();
    }
    internal override void Read(XmlReader reader)
    {
    }
    /// <summary>
    /// A WordML 2003 w:styles element with w:versionOfBuiltInStylenames set to 4, then one w:style
    /// element per style.
    /// </summary>
    internal override void Write(XmlWriter writer)
    {
      string wordml = "http://schemas.microsoft.com/office/word/2003/wordml";
      writer.WriteStartElement("w", "styles", wordml);
      writer.WriteStartElement("w", "versionOfBuiltInStylenames", wordml);
      writer.WriteAttributeString("w", "val", wordml, "4");
      writer.WriteEndElement();
      foreach (RtfStyle styl in this)
        styl.Write(writer);
      writer.WriteEndElement();
    }
    /// <summary>
    /// Hides the base indexer so callers get RtfStyle without a cast.
    /// </summary>
    public new RtfStyle this[int index]
    {
      get { return (RtfStyle) base[index]; }
      set { base[index] = value; }
    }
    #region RtfCollection Members

    /// <summary>
    /// Anything that is not an RtfStyle throws ArgumentException. A style still at Id -1 (its Reset
    /// value) gets the next counter value. RtfParagraphStyle and its subclass RtfTableStyle draw
    /// from _ordinary; the other kinds draw from _specific. After Reset, adding a new paragraph
    /// style, then a table style, then a character style gives Ids 0, 1 and 10. Ids already set,
    /// such as by \s3 while reading, are kept and leave the counters unchanged.
    /// </summary>
    internal override bool OnValidate(RtfObject value)
    {
      if (!(value is RtfStyle))
        throw new ArgumentException("Collection for only RTF style objects.");
      RtfStyle style = (RtfStyle) value;
      if (style.Id < 0)
      {
        if (value is RtfParagraphStyle)
          style.Id = _ordinary++;
        else
          style.Id = _specific++;
      }
      return base.OnValidate(value);
    }
    internal override void Reset()
    {
      base.Reset();
      // Paragraph-style numbering restarts at 0 and the other kinds at 10.
      _specific = 10;
      _ordinary = 0;
    }
    #endregion

    /// <summary>
    /// Creates no new collection. It clears the Styles collection the new owner already has and
    /// fills it with clones of these styles in the same order, so owner must be an
    /// RtfInnerDocument.
    /// </summary>
    internal override RtfCollection Clone(RtfObject owner)
    {
      RtfStyleCollection col = ((RtfInnerDocument) owner).Styles;
      col.Clear();
      for (int i=0; i<this.Count; i++)
      {
        RtfStyle style = (RtfStyle) this[i].Clone();
        col.Add(style);
      }
      return col;
    }
  }

  /// <summary>
  /// Common state of every style kind: display name, language, Id and the \snext Id of the
  /// following style. Prefix is the control word a subclass writes before its Id.
  /// </summary>
  internal abstract class RtfStyle : RtfObject
  {
    private CultureInfo	_culture;
    private string _name;
    private int _snext;
    private int _id;

    internal RtfStyle()
    {
    }
    internal RtfStyle(RtfObject owner) : base(owner)
    {
    }
    /// <summary>
    /// Never returns null; an unset name reads as an empty string.
    /// </summary>
    public string Name
    {
      get
      {
        if (_name == null) return "";
        return _name;
      }
      set { _name = value; }
    }
    /// <summary>
    /// Falls back to the document's culture only after being set to null, because Reset gives every
    /// style CultureInfo.CurrentUICulture.
    /// </summary>
    public CultureInfo Culture
    {
      get
      {
        if (_culture == null) return Document.CurrentCulture;
        return _culture;
      }
      set { _culture = value; }
    }
    /// <summary>
    /// -1 after Reset means not yet numbered. Read keeps the first number it finds, and OnValidate
    /// numbers the rest.
    /// </summary>
    internal int Id
    {
      get { return _id; }
      set { _id = value; }
    }
    /// <summary>
    /// The \snext value. It is not set by Reset, so a style that never reads one writes \snext0.
    /// </summary>
    internal int StyleNext
    {
      get { return _snext; }
      set { _snext = value; }
    }
    internal abstract string Prefix
    {
      get;
    }
    #region RtfObject

    internal override void Reset()
    {
      base.Reset();
      _culture = CultureInfo.CurrentUICulture;
      _id = -1;
    }
    #endregion
  }

  /// <summary>
  /// A \s style whose formatting lives in one paragraph holding one run, both built in Reset. Read
  /// routes unrecognised control words to them, and Write emits them back through WriteAttributes.
  /// </summary>
  internal class RtfParagraphStyle : RtfStyle
  {
    private RtfParagraph _paragraph;
    private RtfString _str;

    public RtfParagraphStyle()
    {
    }
    internal RtfParagraphStyle(RtfObject owner) : base(owner)
    {
    }
    public RtfParagraph Paragraph
    {
      get { return _paragraph; }
    }
    internal override string Prefix
    {
      get { return "s"; }
    }
    /// <summary>
    /// Parses one style group up to its closing brace. Each unknown control word is offered first
    /// to the paragraph, then to the run, and goes to RtfFormat only if neither takes it.
    /// </summary>
    internal override void Read(RtfReader reader)
    {
      string name = "";
      while (reader.Read())
      {
        RtfElementType type = reader.ElementType;
        switch (type)
        {
          case RtfElementType.NameAttribute:
            if (_paragraph.ReadAttribute(reader)) continue;
            if (_str.ReadAttribute(reader)) continue;
            RtfInnerDocument.RtfFormat(reader);
            break;
          case RtfElementType.NumberAttribute:
            RtfNumberElement number = (RtfNumberElement) reader.Element;
            CultureInfo culture;
            switch (reader.Name)
            {
              case "langfenp": break;
              // Only the first \s word sets the Id, and only when no Id was set before reading.
              case "s":
                if (this.Id == -1) Id = number.Number;
                break;
              // Culture is stored only when GetCultureInfo returns an object other than the
              // document's current culture; otherwise the style keeps its Reset culture.
              case "langnp":
                culture = C1RtfDocument.GetCultureInfo(number.Number);
                if (culture != Document.CurrentCulture) Culture = culture;
                break;
              case "snext":
                StyleNext = number.Number;
                break;
              default:
                if (_paragraph.ReadAttribute(reader)) continue;
                if (_str.ReadAttribute(reader)) continue;
                RtfInnerDocument.RtfFormat(reader);
                break;
            }
            break;
          case RtfElementType.OrdinaryGroup:
          case RtfElementType.SpecificGroup:
            RtfGroupElement elem = (RtfGroupElement) reader.Element;
            // The style ends at its closing brace; a nested group opening inside a style is passed
            // to RtfTest(false).
            if (elem.Closed) return;
            C1RtfDocument.RtfTest(false);
            break;
          // The last text before the semicolon becomes the name, e.g. text "Heading 1" followed by
          // ; gives Name "Heading 1". Empty text leaves the previous name.
          case RtfElementType.TextAttribute:
            name = reader.Value;
            break;
          case RtfElementType.Semicolon:
            if (name.Length <= 0) break;
            Name = name;
            break;
          case RtfElementType.NewLine:
            break;
          default:
            RtfInnerDocument.RtfFormat(reader);
            break;
        }
      }
    }
    /// <summary>
    /// Style 0 is written without \s0, a form the collection's Read accepts only as its first
    /// style. Order is number, paragraph and run formatting, \snext, name, then the semicolon.
    /// </summary>
    internal override void Write(RtfWriter writer)
    {
      writer.WriteStartGroup();
      if (Id > 0) writer.WriteNumber(Prefix, Id);
      WriteAttributes(writer);
      writer.WriteSpace();
      writer.WriteNumber("snext", StyleNext);
      writer.WriteText(Name);
      writer.WriteSemicolon();
      writer.WriteEndGroup();
    }
    internal void WriteAttributes(RtfWriter writer)
    {
      _paragraph.WriteFormat(writer);
      writer.WriteSpace();
      _str.WriteFont(writer);
      _str.WriteLanguage(writer);
    }
    internal override void Read(XmlReader reader)
    {
    }
    /// <summary>
    /// Emits only a w:style element holding w:pitch with the value variable. Name, Id and
    /// formatting do not appear in the WordML.
    /// </summary>
    internal override void Write(XmlWriter writer)
    {
      string wordml = "http://schemas.microsoft.com/office/word/2003/wordml";
      writer.WriteStartElement("w", "style", wordml);
      writer.WriteStartElement("w", "pitch", wordml);
      writer.WriteAttributeString("w", "val", wordml, "variable");
      writer.WriteEndElement();
      writer.WriteEndElement();
    }

    #region RtfObject

    /// <summary>
    /// The run is created as a child of the paragraph and added to it, so the paragraph's
    /// formatting covers the run. These two objects receive every control word Read does not handle
    /// itself.
    /// </summary>
    internal override void Reset()
    {
      base.Reset();
      _paragraph = new RtfParagraph(this);
      _str = new RtfString(_paragraph);
      _paragraph.Add(_str);
    }
    /// <summary>
    /// Only the paragraph, which holds the run, is prepared before writing.
    /// </summary>
    internal override void BeforeWrite(C1RtfDocument document)
    {
      _paragraph.BeforeWrite(document);
    }
    #endregion
  }

  /// <summary>
  /// A \cs style whose Read keeps only the Id and the name; its run receives no formatting while
  /// reading.
  /// </summary>
  internal class RtfCharacterStyle : RtfStyle
  {
    private RtfString _str;

    public RtfCharacterStyle()
    {
    }
    internal RtfCharacterStyle(RtfObject owner) : base(owner)
    {
    }
    public RtfString Character
    {
      get { return _str; }
    }
    internal override string Prefix
    {
      get	{ return "cs"; }
    }
    internal override void Read(RtfReader reader)
    {
      string name = "";
      while (reader.Read())
      {
        RtfElementType type = reader.ElementType;
        switch (type)
        {
          // Name attributes, including \additive and \ssemihidden, are consumed and not kept;
          // Write always emits those two words.
          case RtfElementType.NameAttribute:
            switch (reader.Name)
            {
              case "additive": break;
              case "ssemihidden": break;
              default: break;
            }
            break;
          case RtfElementType.NumberAttribute:
            RtfNumberElement number = (RtfNumberElement) reader.Element;
            // Only a number word named cs sets the Id, and only the first one; other number words
            // are consumed.
            if (Id == -1 && number.Name == Prefix) Id = number.Number;
            break;
          case RtfElementType.OrdinaryGroup:
          case RtfElementType.SpecificGroup:
            RtfGroupElement group = (RtfGroupElement) reader.Element;
            if (group.Closed) return;
            C1RtfDocument.RtfTest(false);
            break;
          case RtfElementType.TextAttribute:
            name = reader.Value;
            break;
          case RtfElementType.Semicolon:
            if (name.Length <= 0) break;
            Name = name;
            break;
          case RtfElementType.NewLine:
            break;
          default:
            RtfInnerDocument.RtfFormat(reader);
            break;
        }
      }
    }
    /// <summary>
    /// Written as a specific group: \csN with the Id, then the fixed \additive and \ssemihidden
    /// words, then the name and the semicolon.
    /// </summary>
    internal override void Write(RtfWriter writer)
    {
      writer.WriteStartSpecificGroup();
      writer.WriteNumber(Prefix, Id);
      writer.WriteSpace();
      writer.WriteName("additive");
      writer.WriteName("ssemihidden");
      writer.WriteText(Name);
      writer.WriteSemicolon();
      writer.WriteEndGroup();
    }
    internal override void Read(XmlReader reader)
    {
    }
    internal override void Write(XmlWriter writer)
    {
      string wordml = "http://schemas.microsoft.com/office/word/2003/wordml";
      writer.WriteStartElement("w", "style", wordml);
      writer.WriteStartElement("w", "pitch", wordml);
      writer.WriteAttributeString("w", "val", wordml, "variable");
      writer.WriteEndElement();
      writer.WriteEndElement();
    }

    #region RtfStyle

    /// <summary>
    /// The run is owned by the style itself; no paragraph is created.
    /// </summary>
    internal override void Reset()
    {
      base.Reset();
      _str = new RtfString(this);
    }
    internal override void BeforeWrite(C1RtfDocument document)
    {
    }
    #endregion
  }

  /// <summary>
  /// Holds its own paragraph and run, which hide the base class fields. Read and Write use
  /// these; the inherited WriteAttributes sees the base class fields.
  /// </summary>
  internal class RtfTableStyle : RtfParagraphStyle
  {
    private RtfParagraph _paragraph;
    private RtfString _str;
    /// <summary>
    /// _table and _row form the one-row, one-cell table built in Reset. Row-level and border words
    /// are read into _row.
    /// </summary>
    private RtfTable _table;
    private RtfRow _row;

    public RtfTableStyle()
    {
    }
    internal RtfTableStyle(RtfObject owner) : base(owner)
    {
    }
    public RtfTable Table
    {
      get { return _table; }
    }
    internal override string Prefix
    {
      get { return "ts"; }
    }
    /// <summary>
    /// Like the paragraph style's Read, except that once \tsrowd has been seen the row is tried
    /// first for control words, and border words go to _row.ReadBorder together with their control
    /// word.
    /// </summary>
    internal override void Read(RtfReader reader)
    {
      string name = "";
      bool first = false;
      while (reader.Read())
      {
        RtfElementType type = reader.ElementType;
        switch (type)
        {
          case RtfElementType.NameAttribute:
            switch (reader.Name)
            {
              case "tsvertalt": break;
              case "ssemihidden": break;
              // \tsrowd opens the row-property section. From here until the name text, unknown
              // words are offered to the row before the paragraph and the run.
              case "tsrowd":
                first = true;
                break;
              case "tsbrdrt":
              case "tsbrdrl":
              case "tsbrdrr":
              case "tsbrdrb":
              case "tsbrdrdgl":
              case "tsbrdrdgr":
              case "tsbrdrh":
              case "tsbrdrv":
                _row.ReadBorder(reader, reader.Name);
                break;
              default:
                if (first && _row.ReadAttribute(reader)) continue;
                if (_paragraph.ReadAttribute(reader)) continue;
                if (_str.ReadAttribute(reader)) continue;
                RtfInnerDocument.RtfFormat(reader);
                break;
            }
            break;
          case RtfElementType.NumberAttribute:
            RtfNumberElement number = (RtfNumberElement) reader.Element;
            CultureInfo culture;
            switch (reader.Name)
            {
              case "tscellwidthfts": break;
              case "langfenp": break;
              case "ts":
                if (this.Id == -1) Id = number.Number;
                break;
              case "langnp":
                culture = C1RtfDocument.GetCultureInfo(number.Number);
                if (culture != Document.CurrentCulture) Culture = culture;
                break;
              case "snext":
                StyleNext = number.Number;
                break;
              default:
                if (first && _row.ReadAttribute(reader)) continue;
                if (_paragraph.ReadAttribute(reader)) continue;
                if (_str.ReadAttribute(reader)) continue;
                RtfInnerDocument.RtfFormat(reader);
                break;
            }
            break;
          // Unlike the paragraph style, a nested group inside a table style goes to RtfFormat
          // rather than RtfTest.
          case RtfElementType.OrdinaryGroup:
          case RtfElementType.SpecificGroup:
            RtfGroupElement group = (RtfGroupElement) reader.Element;
            if (group.Closed) return;
            RtfInnerDocument.RtfFormat(reader);
            break;
          // Name text closes the row-property section, so later words go only to the paragraph and
          // the run.
          case RtfElementType.TextAttribute:
            name = reader.Value;
            first = false;
            break;
          case RtfElementType.Semicolon:
            if (name.Length <= 0) break;
            Name = name;
            break;
          case RtfElementType.NewLine:
            break;
          default:
            RtfInnerDocument.RtfFormat(reader);
            break;
        }
      }
    }
    /// <summary>
    /// Always writes \tsN, including for Id 0. Then come \tsrowd with fixed values (trftsWidthB 3,
    /// trcbpat 1, trcfpat 1, tscellwidthfts 0), the row's cell attributes, the eight border words
    /// in the same order Read lists them, and finally this class's own paragraph and run
    /// formatting, \snext, \ssemihidden and the name.
    /// </summary>
    internal override void Write(RtfWriter writer)
    {
      writer.WriteStartSpecificGroup();
      writer.WriteNumber(Prefix, Id);
      writer.WriteSpace();
      writer.WriteName("tsrowd");
      writer.WriteNumber("trftsWidthB", 3);
      _row.WriteCellAttributes(writer);
      writer.WriteNumber("trcbpat", 1);
      writer.WriteNumber("trcfpat", 1);
      writer.WriteNumber("tscellwidthfts", 0);
      writer.WriteName("tsvertalt");
      _row.WriteBorder(writer, "tsbrdrt");
      _row.WriteBorder(writer, "tsbrdrl");
      _row.WriteBorder(writer, "tsbrdrr");
      _row.WriteBorder(writer, "tsbrdrb");
      _row.WriteBorder(writer, "tsbrdrdgl");
      _row.WriteBorder(writer, "tsbrdrdgr");
      _row.WriteBorder(writer, "tsbrdrh");
      _row.WriteBorder(writer, "tsbrdrv");
      writer.WriteSpace();
      _paragraph.WriteFormat(writer);
      writer.WriteSpace();
      _str.WriteFont(writer);
      _str.WriteLanguage(writer);
      writer.WriteSpace();
      writer.WriteNumber("snext", StyleNext);
      writer.WriteSpace();
      writer.WriteName("ssemihidden");
      writer.WriteText(Name);
      writer.WriteSemicolon();
      writer.WriteEndGroup();
    }
    internal override void Read(XmlReader reader)
    {
    }
    internal override void Write(XmlWriter writer)
    {
      string wordml = "http://schemas.microsoft.com/office/word/2003/wordml";
      writer.WriteStartElement("w", "style", wordml);
      writer.WriteStartElement("w", "pitch", wordml);
      writer.WriteAttributeString("w", "val", wordml, "variable");
      writer.WriteEndElement();
      writer.WriteEndElement();
    }

    #region RtfParagraphtStyle

    /// <summary>
    /// base.Reset builds the base class's paragraph and run. This then builds a 1×1 table whose
    /// only cell holds this class's own paragraph and run, which Read fills.
    /// </summary>
    internal override void Reset()
    {
      base.Reset();
      _table = new RtfTable(this);
      // The indexer _table[0, 0] used below relies on this single row with one cell.
      _row = new RtfRow(_table.Rows, 1);
      _table.Rows.Add(_row);
      _paragraph = new RtfParagraph(this);
      _str = new RtfString(_paragraph);
      _paragraph.Add(_str);
      _table[0, 0].Content.Add(_paragraph);
    }
    internal override void BeforeWrite(C1RtfDocument document)
    {
    }
    #endregion
  }

  /// <summary>
  /// A \ls style that keeps only an Id and a name. Its Read consumes nothing, so the group's
  /// contents stay with the collection's loop. With its Id still -1, OnValidate numbers it from the
  /// _specific counter.
  /// </summary>
  internal class RtfListStyle : RtfStyle
  {
    public RtfListStyle()
    {
    }
    internal RtfListStyle(RtfObject owner) : base(owner)
    {
    }
    internal override string Prefix
    {
      get { return "ls"; }
    }
    internal override void Read(RtfReader reader)
    {
    }
    internal override void Write(RtfWriter writer)
    {
      writer.WriteStartSpecificGroup();
      writer.WriteNumber(Prefix, Id);
      writer.WriteSpace();
      writer.WriteText(Name);
      writer.WriteSemicolon();
      writer.WriteEndGroup();
    }
    internal override void Read(XmlReader reader)
    {
    }
    internal override void Write(XmlWriter writer)
    {
      string wordml = "http://schemas.microsoft.com/office/word/2003/wordml";
      writer.WriteStartElement("w", "style", wordml);
      writer.WriteStartElement("w", "pitch", wordml);
      writer.WriteAttributeString("w", "val", wordml, "variable");
      writer.WriteEndElement();
      writer.WriteEndElement();
    }

    #region RtfStyle

    internal override void Reset()
    {
      base.Reset();
    }
    internal override void BeforeWrite(C1RtfDocument document)
    {
    }
    #endregion
  }
}
