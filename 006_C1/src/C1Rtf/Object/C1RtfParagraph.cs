/*
 * Models paragraph-level pieces of an RTF document: a list override entry, list text built from
 * paragraphs, an empty placeholder object, a paragraph content collection, the paragraph itself,
 * and a name/value property collection written as nested sp/sn/sv groups. Reading pulls tokens
 * from an RtfReader, consumes the control words each object owns, and uses reader.Repeat to push
 * back a token that belongs to the caller before returning. Writing emits control words through
 * RtfWriter in a fixed order; each XML writer emits a w:p element or an empty aml:annotation
 * element, or nothing. Paragraphs share state with their Document: the current font, alignment and
 * culture act as fallbacks, and setting Alignment also updates the document.
 */
using System;
using System.Globalization;

namespace C1.C1Rtf.Object
{
    /// <summary>
    /// List override entry; in the shown code its fields are set only by Reset, and reading
    /// consumes nothing.
    /// </summary>
    internal class RtfListOverride : RtfObject
    {
        int _startAt;
        int _ilvl;
        bool _start;
        bool _formatting;
        RtfListLevel _override;

        internal RtfListOverride(RtfListTemplate owner)
            : base(owner)
        {
        }

        internal override void Read(RtfReader reader)
        {
        }

        /// <summary>
        /// Emits one listoverride group holding listid, listoverridecount and ls numbers;
        /// listoverridecount is 1 when a level override object is present and 0 otherwise.
        /// </summary>
        internal override void Write(RtfWriter writer)
        {
            writer.WriteStartGroup();
            writer.WriteName("listoverride");
            writer.WriteNumber("listid", _startAt);
            writer.WriteNumber("listoverridecount", _override == null ? 0 : 1);
            writer.WriteNumber("ls", _ilvl);
            writer.WriteEndGroup();
            // This extra number is written after the group has closed, and only when both flags
            // are set.
            if (_formatting && _start)
                writer.WriteNumber("???", 1);
        }

        internal override void Read(System.Xml.XmlReader reader)
        {
        }

        /// <summary>
        /// The XML form is always an empty aml:annotation element, whatever the object holds.
        /// </summary>
        internal override void Write(System.Xml.XmlWriter writer)
        {
            string ns = "http://schemas.microsoft.com/office/word/2003/wordml";
            writer.WriteStartElement("aml", "annotation", ns);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Restores the defaults: zero numbers, cleared flags and no level override.
        /// </summary>
        internal override void  Reset()
        {
 	        base.Reset();
            _startAt = 0;
            _ilvl = 0;
            _start = false;
            _formatting = false;
            _override = null;
        }
    }

    /// <summary>
    /// List text whose content is held in one paragraph; a second paragraph read from the stream is
    /// merged into it.
    /// </summary>
    internal class RtfListText : RtfObject, IDocumentContent
    {
        /// <summary>
        /// Created only by Reset, so Reset must have run before Read or Write is used.
        /// </summary>
        RtfParagraph _paragraph;

        internal RtfListText(RtfObject owner)
            : base(owner)
        {
        }

        internal RtfParagraph Paragraph
        {
            get { return _paragraph; }
        }

        /// <summary>
        /// Recognizes no attributes here; callers that get false handle the token in some other
        /// way.
        /// </summary>
        internal virtual bool ReadAttribute(RtfReader reader)
        {
            return false;
        }

        /// <summary>
        /// Reads up to two paragraphs, stopping early if the stream ends. Leading spaces and pard
        /// keywords are skipped, and the first meaningful token is pushed back so that
        /// RtfParagraph.Read sees it.
        /// </summary>
        internal override void Read(RtfReader reader)
        {
            do
            {
                if (!reader.Read())
                    return;
            }
            while (reader.IsSpace || reader.Name == "pard");
            reader.Repeat();
            _paragraph.Read(reader);
            // Before the second paragraph, closing group tokens are skipped as well as spaces and
            // pard keywords.
            do
            {
                if (!reader.Read())
                    return;
            }
            while (reader.IsSpace || reader.IsClosedGroup || reader.Name == "pard");
            reader.Repeat();
            RtfParagraph paragraph = new RtfParagraph(this);
            paragraph.Read(reader);
            // Adding a paragraph to another paragraph goes through RtfParagraphContent.OnValidate,
            // which copies the second paragraph's items into _paragraph's content.
            _paragraph.Add(paragraph);
        }

        internal override void Write(RtfWriter writer)
        {
            _paragraph.Write(writer);
        }

        internal override void Read(System.Xml.XmlReader reader)
        {
        }

        internal override void Write(System.Xml.XmlWriter writer)
        {
            string ns = "http://schemas.microsoft.com/office/word/2003/wordml";
            writer.WriteStartElement("aml", "annotation", ns);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Besides the base reset, this replaces the paragraph, so any text read earlier is
        /// discarded.
        /// </summary>
        internal override void Reset()
        {
            base.Reset();
            _paragraph = new RtfParagraph(this);
        }
    }

    /// <summary>
    /// Placeholder that reports IsEmpty as true and does nothing on read or write.
    /// RtfParagraphContent.Write skips it, and RtfParagraph.Read treats it like a null result.
    /// </summary>
    internal class RtfEmpty : RtfObject
    {
        public override bool IsEmpty
        {
            get { return true; }
        }

        internal override void Read(RtfReader reader)
        {
        }

        internal override void Write(RtfWriter writer)
        {
        }

        internal override void Read(System.Xml.XmlReader reader)
        {
        }

        internal override void Write(System.Xml.XmlWriter writer)
        {
        }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Content collection of a paragraph. It accepts IParagraphContent items and unpacks paragraphs
    /// into their items.
    /// </summary>
    internal class RtfParagraphContent : RtfInnerContent
    {
        internal RtfParagraphContent(RtfObject owner)
            : base(owner)
        {
        }

        internal override void Write(RtfWriter writer)
        {
            // Empty items are skipped, so an RtfEmpty in the list produces no output.
            for (int i = 0; i < Count; i++)
            {
                RtfObject value = this[i];
                if (value.IsEmpty)
                    continue;
                value.Write(writer);
            }
        }

        /// <summary>
        /// A paragraph passed in has each of its items added one by one, each going through this
        /// same check, and then false is returned instead of calling the base check. Any other
        /// value that is not IParagraphContent throws ArgumentException.
        /// </summary>
        internal override bool OnValidate(RtfObject value)
        {
            if (value is RtfParagraph)
            {
                foreach (RtfObject obj in ((RtfParagraph)value).Content)
                    Add(obj);
                return false;
            }
            if (!(value is IParagraphContent))
                throw new System.ArgumentException("Collection for only IParagraphContent objects.");
            return base.OnValidate(value);
        }
    }

    /// <summary>
    /// Paragraph with indents, spacing, tabs, alignment, font and border formatting, plus a content
    /// collection. It reads itself from RTF tokens and writes itself as RTF or XML.
    /// </summary>
    internal class RtfParagraph : RtfBorderObject, IRtfContent, System.Collections.IEnumerable, IDocumentContent
    {
        /// <summary>
        /// Default line spacing in points. WriteFormat omits sl when the spacing equals this value,
        /// and Reset restores it.
        /// </summary>
        public const float DefaultSpaceBetweenLines = 12;

        RtfParagraphContent _content;
        RtfParagraphStyle _style;
        RtfAlignmentEnum _align;
        System.Drawing.Font _font;
        float _firstIndent;
        float _leftIndent;
        float _rightIndent;
        float _spacesBefore;
        float _spacesAfter;
        float _spaceBetweenLines;
        float _leading;
        float _height;
        int _tableLevel;
        bool _vertical;
        bool _clip;
        bool _wrap;
        bool _pageBreakBefore;

        /// <summary>
        /// Tab stop positions in points. ReadAttribute appends tx values in the order they are
        /// read, and the TabIndents setter stores them sorted.
        /// </summary>
        System.Collections.Generic.List<float> _tabIndents;

        public RtfParagraph()
        {
        }

        internal RtfParagraph(RtfObject owner)
            : base(owner)
        {
        }

        #region public

        public float FirstLineIndent
        {
            get { return _firstIndent; }
            set { _firstIndent = value; }
        }

        public float LeftIndent
        {
            get { return _leftIndent; }
            set { _leftIndent = value; }
        }

        public float RightIndent
        {
            get { return _rightIndent; }
            set { _rightIndent = value; }
        }

        public float SpacesBefore
        {
            get { return _spacesBefore; }
            set { _spacesBefore = value; }
        }

        public float SpacesAfter
        {
            get { return _spacesAfter; }
            set { _spacesAfter = value; }
        }

        public float SpaceBetweenLines
        {
            get { return _spaceBetweenLines; }
            set { _spaceBetweenLines = value; }
        }

        public float[] TabIndents
        {
            // Returns a copy, so changes made to the returned array do not reach the paragraph; a
            // null list gives an empty array.
            get
            {
                if (_tabIndents == null)
                    return new float[0];
                return _tabIndents.ToArray();
            }
            set
            {
                // A null or empty array clears all tab stops by setting the list to null.
                if (value == null || value.Length == 0)
                {
                    _tabIndents = null;
                    return;
                }
                if (_tabIndents == null)
                    _tabIndents = new System.Collections.Generic.List<float>();
                // Values are copied over the existing slots, extra values are appended, and
                // leftover old slots are removed. Example: the old list {10, 20, 30} set to {50,
                // 5} becomes {50, 5} and is then sorted to {5, 50}.
                for (int i = 0; i < value.Length; i++)
                {
                    if (i < _tabIndents.Count)
                        _tabIndents[i] = value[i];
                    else
                        _tabIndents.Add(value[i]);
                }
                if (_tabIndents.Count > value.Length)
                    _tabIndents.RemoveRange(value.Length, _tabIndents.Count - value.Length);
                _tabIndents.Sort();
            }
        }

        public RtfParagraphContent Content
        {
            get { return _content; }
        }

        public RtfParagraphStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }

        public System.Drawing.Font Font
        {
            // Lookup order: a paragraph style's font wins, then this paragraph's own font, then
            // the document's current font.
            get
            {
                if (_style == null)
                {
                    if (_font == null)
                        return Document.CurrentFont;
                    return _font;
                }
                return _style.Paragraph.Font;
            }
            set { _font = value; }
        }

        public RtfAlignmentEnum Alignment
        {
            // A style's alignment overrides the stored one. The setter also writes the value into
            // Document.CurrentAlignment, so reading ql, qc, qr or qj changes document state too.
            get
            {
                if (_style == null)
                    return _align;
                return _style.Paragraph.Alignment;
            }
            set { Document.CurrentAlignment = _align = value; }
        }

        public float Leading
        {
            get { return _leading; }
            set { _leading = value; }
        }

        public bool Clipped
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public bool WordWrap
        {
            get { return _wrap; }
            set { _wrap = value; }
        }

        public bool PageBreakBefore
        {
            get { return _pageBreakBefore; }
            set { _pageBreakBefore = value; }
        }

        #endregion public

        internal bool Vertical
        {
            get { return _vertical; }
            set { _vertical = value; }
        }

        internal float Height
        {
            get { return _height; }
            set { _height = value; }
        }

        internal int TableLevel
        {
            // An explicit itap value greater than 1 is used as is; otherwise the level is the
            // number of RtfCell objects among the owners.
            get
            {
                if (_tableLevel > 1)
                    return _tableLevel;
                return Owner.GetCountOwners(typeof(RtfCell));
            }
        }

        internal bool IsContentEmpty
        {
            // True only when every item is an RtfString with empty text. An empty collection also
            // counts as empty, and any non-string item makes it false.
            get
            {
                foreach (RtfObject obj in _content)
                {
                    RtfString rtfString = obj as RtfString;
                    if (rtfString == null || rtfString.Text != "")
                        return false;
                }
                return true;
            }
        }

        internal System.Drawing.Color ForeColor
        {
            // Returns the shared fore color of the text items, or Transparent when they differ.
            // Example: red then red gives red; red then blue gives Transparent. Items that are not
            // RtfString are ignored, and no text gives Transparent.
            get
            {
                System.Drawing.Color color = System.Drawing.Color.Transparent;
                foreach (RtfObject obj in _content)
                {
                    RtfString rtfString = obj as RtfString;
                    if (rtfString == null)
                        continue;
                    if (color != System.Drawing.Color.Transparent && color != rtfString.ForeColor)
                        return System.Drawing.Color.Transparent;
                    color = rtfString.ForeColor;
                }
                return color;
            }
        }

        internal System.Globalization.CultureInfo Culture
        {
            // Returns the culture shared by the text items, falling back to the document's current
            // culture when they differ. Example: with default en-US and strings fr-FR then de-DE,
            // fr-FR is taken first, then de-DE differs, so en-US is returned.
            get
            {
                System.Globalization.CultureInfo defaultCulture = Document.CurrentCulture;
                System.Globalization.CultureInfo culture = defaultCulture;
                foreach (RtfObject obj in _content)
                {
                    RtfString rtfString = obj as RtfString;
                    if (rtfString == null)
                        continue;
                    if (culture != defaultCulture && culture != rtfString.Culture)
                        return defaultCulture;
                    culture = rtfString.Culture;
                }
                return culture;
            }
        }

        #region IEnumerable Members

        /// <summary>
        /// Current, Count, Add and enumeration all pass through to the content collection, so
        /// adding a paragraph here flattens it as well.
        /// </summary>
        public RtfObject Current
        {
            get { return _content.Current; }
        }

        public int Count
        {
            get { return _content.Count; }
        }

        public void Add(RtfObject obj)
        {
            _content.Add(obj);
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _content.GetEnumerator();
        }

        #endregion IEnumerable Members

        #region implements

        /// <summary>
        /// Handles one paragraph formatting token and returns true when it was consumed. Fill and
        /// pattern keywords are tried first, then numeric keywords, then named keywords; false lets
        /// Read try other handlers.
        /// </summary>
        internal bool ReadAttribute(RtfReader reader)
        {
            if (ReadFilling(reader, ""))
                return true;
            if (ReadPattern(reader, ""))
                return true;
            RtfNumberElement element = reader.Element as RtfNumberElement;
            if (element != null)
            {
                switch (reader.Name)
                {
                    case "fi":
                        // RTF gives distances in twips, so dividing by 20 gives points. Example:
                        // li720 gives 36.
                        _firstIndent = element.Number / 20f;
                        return true;
                    case "li":
                        _leftIndent = element.Number / 20f;
                        return true;
                    case "ri":
                        _rightIndent = element.Number / 20f;
                        return true;
                    case "sb":
                        _spacesBefore = element.Number / 20f;
                        return true;
                    case "sa":
                        _spacesAfter = element.Number / 20f;
                        return true;
                    case "sl":
                        _spaceBetweenLines = element.Number / 20f;
                        return true;
                    // Each tx adds one tab stop without sorting, so the order in the stream is
                    // kept.
                    case "tx":
                        if (_tabIndents == null)
                            _tabIndents = new System.Collections.Generic.List<float>();
                        _tabIndents.Add(element.Number / 20f);
                        return true;
                    // These keywords are accepted but their values are dropped.
                    case "slmult":
                        return true;
                    case "rin":
                        return true;
                    case "lin":
                        return true;
                    case "itap":
                        // Stored raw; the TableLevel getter uses it only when it is greater than
                        // 1.
                        _tableLevel = element.Number;
                        return true;
                    case "insrsid":
                        return true;
                }
                return false;
            }
            if (reader.Element is RtfNameElement)
            {
                switch (reader.Name)
                {
                    case "ql":
                        Alignment = RtfAlignmentEnum.Left;
                        return true;
                    case "qc":
                        Alignment = RtfAlignmentEnum.Center;
                        return true;
                    case "qr":
                        Alignment = RtfAlignmentEnum.Right;
                        return true;
                    case "qj":
                        Alignment = RtfAlignmentEnum.Justify;
                        return true;
                    case "brdrt":
                    case "brdrl":
                    case "brdrb":
                    case "brdrr":
                        ReadBorder(reader, reader.Name);
                        return true;
                    // Keywords that are consumed with no effect, so they do not reach the generic
                    // handling.
                    case "aspalpha":
                    case "aspnum":
                    case "adjustright":
                    case "faauto":
                    case "cgrid":
                    case "widctlpar":
                    case "nowidctlpar":
                    case "loch":
                    case "hich":
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads tokens until the paragraph ends: at par outside a cell, at a structural keyword
        /// that is pushed back for the caller, at a group closing above the starting depth, or at
        /// the end of the stream. Text goes into a pending RtfString that is stored once it holds
        /// characters.
        /// </summary>
        internal override void Read(RtfReader reader)
        {
            RtfString text = null;
            int parentDepth = reader.Depth;
            try
            {
                while (reader.Read())
                {
                    if (reader.IsTextContent)
                    {
                        if (text == null)
                            text = new RtfString(_content);
                        text.Read(reader);
                        // A text run that read no characters stays pending and is reused for the
                        // next text token or for par.
                        if (text.Text.Length > 0) {
                            _content.Add(text);
                            text = null;
                        }
                        continue;
                    }
                    switch (reader.ElementType)
                    {
                        case RtfElementType.NewLine:
                            continue;
                        #region TextAttribute
                        case RtfElementType.TextAttribute:
                            continue;
                        #endregion
                        case RtfElementType.NameAttribute:
                            switch (reader.Name)
                            {
                                case "intbl":
                                    continue;
                                case "plain":
                                    // Reset gives the paragraph a new content collection and
                                    // default spacing, tabs and alignment, so items read before
                                    // plain are no longer part of this paragraph.
                                    Reset();
                                    continue;
                                // These keywords start some other structure. Repeat hands the
                                // token back so the caller reads it again.
                                case "nesttableprops":
                                case "trowd":
                                case "nestcell":
                                case "cell":
                                case "pard":
                                case "field":
                                case "page":
                                case "column":
                                    reader.Repeat();
                                    return;
                                case "par":
                                    // par always adds one item: the pending text, or a new empty
                                    // RtfString when there is none. Inside a cell, reading
                                    // continues after par.
                                    var param = text ?? new RtfString(_content);
                                    Add(param);
                                    text = null;
                                    if (CellOwner == null)
                                        return;
                                    continue;
                            }
                            if (ReadAttribute(reader))
                                continue;
                            // Keywords that are not paragraph attributes may start another content
                            // object. A null or RtfEmpty result goes to the generic format handler
                            // instead of being added.
                            RtfObject other = RtfContent.Read(reader, this);
                            if (other == null || other is RtfEmpty)
                            {
                                RtfInnerDocument.RtfFormat(reader);
                                continue;
                            }
                            Add(other);
                            continue;
                        case RtfElementType.NumberAttribute:
                            if (ReadAttribute(reader))
                                continue;
                            RtfInnerDocument.RtfFormat(reader);
                            continue;
                        case RtfElementType.OrdinaryGroup:
                        case RtfElementType.SpecificGroup:
                            RtfGroupElement group = (RtfGroupElement)reader.Element;
                            // A closing group shallower than the start depth ends the paragraph;
                            // any other group token must be at or below the starting depth.
                            if (parentDepth > reader.Depth && group.Closed)
                                return;
                            C1RtfDocument.RtfTest(parentDepth <= reader.Depth);
                            continue;
                    }
                    RtfInnerDocument.RtfFormat(reader);
                }
            }
            finally
            {
                // Runs on every exit path, including early returns, and captures the font in
                // effect at the paragraph's starting depth.
                _font = reader.GetFont(parentDepth);
            }
        }

        /// <summary>
        /// Writes pard, the table or plain marker, formatting, the page break flag, the base class
        /// output, a space, the content, and then usually par.
        /// </summary>
        internal override void Write(RtfWriter writer)
        {
            writer.WriteName("pard");
            RtfCell cell = CellOwner;
            if (cell != null)
            {
                writer.WriteName("intbl");
                // Nesting depth counts the enclosing cells; itap is written only from level 2,
                // since intbl alone covers one level.
                int level = GetCountOwners(typeof(RtfCell));
                if (level > 1)
                    writer.WriteNumber("itap", level);
            }
            else
                writer.WriteName("plain");
            writer.WriteName("nowidctlpar");
            WriteFormat(writer);
            if (_pageBreakBefore)
                writer.WriteName("pagebb");
            base.Write(writer);
            writer.WriteSpace();
            _content.Write(writer);
            // Inside a cell, par is written only when this paragraph is not the cell's last
            // content item and Current is not an empty RtfString. Outside a cell, only the empty
            // RtfString test applies.
            if (cell != null)
            {
                int count = cell.Content.Count;
                if ((count <= 0 || !ReferenceEquals(cell.Content[count - 1], this)) &&
                    (!(_content.Current is RtfString) || ((RtfString)_content.Current).Text != ""))
                    writer.WriteName("par");
            }
            else if (!(_content.Current is RtfString) || ((RtfString)_content.Current).Text != "")
                writer.WriteName("par");
        }

        internal void WriteFormat(RtfWriter writer)
        {
#line hidden
            // Undefined alignment and any unlisted value are written as ql.
            switch (Alignment)
            {
                case RtfAlignmentEnum.Left:
                    writer.WriteName("ql");
                    break;
                case RtfAlignmentEnum.Center:
                    writer.WriteName("qc");
                    break;
                case RtfAlignmentEnum.Right:
                    writer.WriteName("qr");
                    break;
                case RtfAlignmentEnum.Justify:
                    writer.WriteName("qj");
                    break;
                default:
                    writer.WriteName("ql");
                    break;
            }
#line default
            writer.WriteSpace();
            // fi is written only when it differs from li. Example: fi 0 and li 0 writes no fi.
            if (_firstIndent != _leftIndent)
                writer.WriteNumber("fi", _firstIndent);
            writer.WriteNumber("li", _leftIndent);
            writer.WriteNumber("ri", _rightIndent);
            // Space before and after are written only when positive, and line spacing only when it
            // is not the default of 12.
            if (_spacesBefore > 0)
                writer.WriteNumber("sb", _spacesBefore);
            if (_spacesAfter > 0)
                writer.WriteNumber("sa", _spacesAfter);
            if (_spaceBetweenLines != DefaultSpaceBetweenLines)
                writer.WriteNumber("sl", _spaceBetweenLines);
            if (_tabIndents != null && _tabIndents.Count > 0)
            {
                // slmult 1 is written ahead of the tab positions whenever at least one tab stop
                // exists.
                writer.WriteNumber("slmult", 1);
                foreach (float indent in _tabIndents)
                    writer.WriteNumber("tx", indent);
            }
#line hidden
            writer.WriteName("aspalpha");
            writer.WriteName("faauto");
            writer.WriteSpace();
            // fs is given in half-points. Example: a 10.5 point font gives fs21.
            if (_font != null)
                writer.WriteNumber("fs", (int)(_font.Size * 2));
            CultureInfo culture = Culture;
            // The same LCID from the Culture property is written for both lang and langfe.
            writer.WriteNumber("lang", culture.TextInfo.LCID);
            writer.WriteNumber("langfe", culture.TextInfo.LCID);
            if (_font != null)
            {
                // The font's position in the main section's font list is written as af for both
                // the loch and hich ranges. BeforeWrite passes this font to document.SetFont
                // before writing.
                int index = Document.MainSection.Fonts.IndexOf(_font);
                writer.WriteName("loch");
                writer.WriteNumber("af", index);
                writer.WriteName("hich");
                writer.WriteNumber("af", index);
            }
#line default
        }

        internal override void Read(System.Xml.XmlReader reader)
        {
        }

        /// <summary>
        /// Writes a w:p element; the w:pPr properties and the runs appear only when there is
        /// content.
        /// </summary>
        internal override void Write(System.Xml.XmlWriter writer)
        {
            string ns = "http://schemas.microsoft.com/office/word/2003/wordml";
            writer.WriteStartElement("w", "p", ns);
            if (_content.Count > 0)
            {
                writer.WriteStartElement("w", "pPr", ns);
                RtfString.XmlProperty(writer, Document, (RtfString[])(object)_content.List.ToArray());
                writer.WriteEndElement();
                _content.Write(writer);
            }
            writer.WriteEndElement();
        }

        public override bool IsEmpty
        {
            get { return false; }
        }

        /// <summary>
        /// The clone gets its own new, empty content collection, so content items are not carried
        /// over to the copy.
        /// </summary>
        public override RtfObject Clone()
        {
            RtfParagraph paragraph = (RtfParagraph)base.Clone();
            paragraph._content = new RtfParagraphContent(paragraph);
            return paragraph;
        }

        /// <summary>
        /// Indents, spacing before and after, font and page break flag are not changed here; only
        /// content, line spacing, tabs, alignment, clip, wrap and table level are reset.
        /// </summary>
        internal override void Reset()
        {
            base.Reset();
            _content = new RtfParagraphContent(this);
            _spaceBetweenLines = DefaultSpaceBetweenLines;
            _tabIndents = new System.Collections.Generic.List<float>();
            _align = RtfAlignmentEnum.Undefined;
            _clip = _wrap = true;
            _tableLevel = 0;
        }

        /// <summary>
        /// Content is prepared before the base class, and then the paragraph font is passed to the
        /// document so WriteFormat can look up its index.
        /// </summary>
        internal override void BeforeWrite(C1RtfDocument document)
        {
            _content.BeforeWrite(document);
            base.BeforeWrite(document);
            if (_font != null)
                document.SetFont(_font);
        }
        #endregion implements
    }

    /// <summary>
    /// Ordered name/value property collection. _list keeps names in insertion order for writing,
    /// and _hash maps each name to its value.
    /// </summary>
    internal class RtfParamCollection : RtfObject, System.Collections.IEnumerable
    {
        System.Collections.Generic.List<object> _list;
        System.Collections.Generic.Dictionary<string, object> _hash;

        internal RtfParamCollection(RtfObject owner) :
            base(owner)
        {
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Returns the name at a position, not the value; pair it with this[name] to get the value.
        /// </summary>
        public virtual string this[int index]
        {
            get { return (string)_list[index]; }
        }

        public virtual object this[string name]
        {
            get
            {
                return _hash[name];
            }
            // A new name is appended to the order; setting an existing name replaces its value and
            // keeps its position.
            set
            {
                if (!_hash.ContainsKey(name))
                    _list.Add(name);
                _hash[name] = value;
            }
        }

        public virtual void Clear()
        {
            _list.Clear();
            _hash.Clear();
        }

        public bool Contains(string name)
        {
            return _hash.ContainsKey(name);
        }

        public int IndexOf(string name)
        {
            return _list.IndexOf(name);
        }

        /// <summary>
        /// Removes the name from both the map and the order list so the two stay in step.
        /// </summary>
        public void Remove(string name)
        {
            _hash.Remove(name);
            _list.Remove(name);
        }

        /// <summary>
        /// Reads sn/sv pairs. sn sets a flag so the next non-empty text becomes the name; sv sets a
        /// flag so the next text is parsed into a value stored under that name. The loop ends at a
        /// group closing above the starting depth.
        /// </summary>
        internal override void Read(RtfReader reader)
        {
            string name = null;
            int parentDepth = reader.Depth;
            bool param, value;
            param = value = false;
            while (reader.Read())
            {
                switch (reader.ElementType)
                {
                    case RtfElementType.NewLine:
                        continue;
                    case RtfElementType.TextAttribute:
                        if (reader.Value != "")
                        {
                            if (param)
                                name = reader.Value;
                            else if (value)
                            {
                                C1RtfDocument.RtfTest(name != null && name.Length > 0);
                                this[name] = Parse(name, reader.Value);
                                value = false;
                            }
                            else
                                RtfInnerDocument.RtfFormat(reader);
                        }
                        // Any text token clears the name flag, even empty text.
                        param = false;
                        continue;
                    case RtfElementType.NameAttribute:
                        switch (reader.Name)
                        {
                            case "sp":
                                continue;
                            case "sn":
                                param = true;
                                continue;
                            case "sv":
                                value = true;
                                continue;
                        }
                        RtfInnerDocument.RtfFormat(reader);
                        continue;
                    case RtfElementType.NumberAttribute:
                        RtfNumberElement element = (RtfNumberElement)reader.Element;
                        string nameProperty = reader.Name;
                        RtfInnerDocument.RtfFormat(reader);
                        continue;
                    case RtfElementType.OrdinaryGroup:
                        RtfGroupElement group = (RtfGroupElement)reader.Element;
                        if (parentDepth > reader.Depth && group.Closed)
                            return;
                        continue;
                }
                RtfInnerDocument.RtfFormat(reader);
            }
        }

        /// <summary>
        /// Each entry is written as a group holding sp, then a sn group with the name and a sv
        /// group with the value, in insertion order.
        /// </summary>
        internal override void Write(RtfWriter writer)
        {
            for (int i = 0; i < Count; i++)
            {
                string name = this[i];
                object value = this[name];
                writer.WriteStartGroup();
                writer.WriteName("sp");
                writer.WriteStartGroup();
                writer.WriteName("sn");
                writer.WriteText(name);
                writer.WriteEndGroup();
                writer.WriteStartGroup();
                writer.WriteName("sv");
                // RtfObject values write themselves, byte arrays are written as raw RTF code, and
                // everything else goes through ToString.
                if (value is RtfObject)
                    ((RtfObject)value).Write(writer);
                else if (value is byte[])
                    writer.WriteRtfCode((byte[])value);
                else
                    writer.WriteText(ToString(value));
                writer.WriteEndGroup();
                writer.WriteEndGroup();
            }
        }

        internal override void Read(System.Xml.XmlReader reader)
        {
        }

        internal override void Write(System.Xml.XmlWriter writer)
        {
        }

        internal override void Reset()
        {
            base.Reset();
            _list = new System.Collections.Generic.List<object>();
            _hash = new System.Collections.Generic.Dictionary<string, object>();
        }

        /// <summary>
        /// Converts a value to its property text form; Parse turns these forms back into values.
        /// Booleans become 1 or 0, and the enums become their integer values.
        /// </summary>
        internal static string ToString(object obj)
        {
            if (obj is bool)
            {
                if ((bool)obj)
                    return "1";
                return "0";
            }
            if (obj is C1.C1Rtf.Canvas.ShapeType)
            {
                int type = (int)((C1.C1Rtf.Canvas.ShapeType)obj);
                return type.ToString();
            }
            if (obj is RtfCanvasFlowEnum)
            {
                int type = (int)((RtfCanvasFlowEnum)obj);
                return type.ToString();
            }
            if (obj is RtfCanvasRelationEnum)
            {
                int type = (int)((RtfCanvasRelationEnum)obj);
                return type.ToString();
            }
            if (obj is System.Drawing.Color)
            {
                System.Drawing.Color color = (System.Drawing.Color)obj;
                // Color is packed in blue-green-red order. Example: red (R 255, G 0, B 0) gives
                // 255, and pure blue gives 16711680. Parse reads it back with the same byte order.
                int argb = (color.B << 16) + (((System.Drawing.Color)obj).G << 8) + ((System.Drawing.Color)obj).R;
                return argb.ToString();
            }
            if (obj is float)
            {
                // Floating values are multiplied by 20 and rounded. Example: 1.5 gives 30.
                int value = (int)System.Math.Round(20f * (float)obj);
                return value.ToString();
            }
            if (obj is double)
            {
                int value = (int)System.Math.Round(20d * (double)obj);
                return value.ToString();
            }
            if (obj is int[])
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                int length = ((int[])obj).Length;
                // Array form is "2;count;v1;v2…". Example: {1, 2, 3} gives "2;3;1;2;3".
                builder.Append("2;").Append(length);
                for (int i = 0; i < length; i++)
                    builder.Append(';').Append(((int[])obj)[i].ToString());
                return builder.ToString();
            }
            if (obj is int[,])
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                int length = ((int[,])obj).GetLength(0);
                // Point array form is "8;count;(x,y);…". Example: {{1,2},{3,4}} gives
                // "8;2;(1,2);(3,4)".
                builder.Append("8;").Append(length);
                for (int i = 0; i < length; i++)
                {
                    builder.Append(';').Append('(');
                    builder.Append(((int[,])obj)[i, 0].ToString());
                    builder.Append(',');
                    builder.Append(((int[,])obj)[i, 1].ToString());
                    builder.Append(')');
                }
                return builder.ToString();
            }
            return obj.ToString();
        }

        /// <summary>
        /// Turns property text into a typed value. The rules are checked in order: array forms,
        /// then flags whose names start with f, then colors for names ending in Color, then
        /// integers; anything else stays a string.
        /// </summary>
        internal static object Parse(string name, string value)
        {
            // Only plain digits count as a number, so "-5" is not a number and comes back as a
            // string.
            bool number = true;
            for (int i = 0; i < value.Length; i++)
            {
                if (!char.IsDigit(value, i))
                {
                    number = false;
                    break;
                }
            }
            if (!number && value.StartsWith("2;"))
            {
                // Fields after the first two are the elements. Example: "2;3;1;2;3" splits into
                // five fields and gives {1, 2, 3}.
                string[] values = value.Split(';');
                int[] result = new int[values.Length - 2];
                for (int i = 0; i < result.Length; i++)
                    result[i] = System.Convert.ToInt32(values[i + 2], 10);
                return result;
            }
            if (!number && value.StartsWith("8;"))
            {
                string[] values = value.Split(';');
                int[,] result = new int[values.Length - 2, 2];
                for (int i = 0; i < result.GetLength(0); i++)
                {
                    // Each field after the first two holds one "(x,y)" pair; the parentheses are
                    // trimmed and the field is split at the comma.
                    string[] points = values[i + 2].Trim('(', ')').Split(',');
                    result[i, 0] = System.Convert.ToInt32(points[0], 10);
                    result[i, 1] = System.Convert.ToInt32(points[1], 10);
                }
                return result;
            }
            // This rule comes before the Color rule, so a name starting with f with a value of 0
            // or 1 becomes a bool even if it ends in Color.
            if (name.StartsWith("f"))
            {
                if (value == "0" || value == "1")
                    return value == "1" ? true : false;
            }
            if (number && name.EndsWith("Color"))
            {
                int bgr = System.Convert.ToInt32(value, 10);
                // The integer is unpacked in blue-green-red order. Example: 255 gives red 255,
                // green 0, blue 0.
                return System.Drawing.Color.FromArgb(bgr & 0xFF, (bgr >> 8) & 0xFF, (bgr >> 16) & 0xFF);
            }
            if (number)
                return System.Convert.ToInt32(value, 10);
            return value;
        }
    }
}
