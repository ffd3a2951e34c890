/*
 * Models a hyperlink field, reads its visible content from RTF tokens, and writes it out with the
 * field's target, colors and underline. The public constructors require a non-empty target and set
 * the color and underline; Reset sets the content and the default look. Before writing,
 * BeforeWrite registers the colors in the document's color table and pushes the underline and
 * colors down into every RtfString in the content, recursing through paragraphs and collections,
 * so Write then emits runs that already carry them. IsAbsoluteLink and IsUrlLink classify link
 * strings by their prefix and suffix only.
 */
using System;
using System.Drawing;

namespace C1.C1Rtf.Object
{
    #region RtfHyperlink ...
    /// <summary>
    /// Writes a HYPERLINK field: the instruction group carries the target and the result group
    /// carries the visible content. It may stand inside a paragraph, around some of its runs.
    /// </summary>
    internal class RtfHyperlink : RtfField, IRtfContent, IParagraphContent
    {
        /// <summary>
        /// When true the instruction gets the \l switch, so the target is taken as a bookmark name
        /// rather than as an address.
        /// </summary>
        private bool _bookmark = false;
        private string _target;

        private System.Drawing.Color _foreColor;
        private System.Drawing.Color _backColor;
        
        private RtfParagraphContent _content;
        private RtfUnderlineEnum _underline;

        /// <summary>
        /// Default look: blue text with a single underline.
        /// </summary>
        public RtfHyperlink(string target) : this(target, System.Drawing.Color.Blue, RtfUnderlineEnum.Single) { }
        public RtfHyperlink(string target, Color color, RtfUnderlineEnum underline)
        {
            // A null or an empty target both raise ArgumentNullException.
            if (target == null || target.Length == 0)
            {
                throw new ArgumentNullException("Mast be not empty target object.");
            }
            _underline = underline;
            _target = target;
            _foreColor = color;
        }
        /// <summary>
        /// Leaves the target null, so Target returns "" and IsEmpty is true until a target is set.
        /// </summary>
        internal RtfHyperlink(RtfObject owner) : base(owner) { }

        public string Target
        {
            get { return _target == null ? "" : _target; }
            internal set { _target = value; }
        }
        #region IRtfContent Members
        public RtfObject Current { get { return _content.Current; } }
        public int Count { get { return _content.Count; } }
        public Color ForeColor { get { return _foreColor; } set { _foreColor = value; } }
        public Color BackColor { get { return _backColor; } set { _backColor = value; } }
        public RtfUnderlineEnum Underline { get { return _underline; } set { _underline = value; } }
        internal RtfParagraphContent Content { get { return _content; } }
        internal bool Bookmark {
            get { return _bookmark; }
            set 
            {
                _bookmark = value;
            }
        }
        public void Add(RtfObject obj) { _content.Add(obj); }
        #endregion
        #region IEnumerable Members
        public System.Collections.IEnumerator GetEnumerator() { return _content.GetEnumerator(); }
        #endregion
        /// <summary>
        /// Hook for subclasses: returning true marks an attribute token as handled so it skips
        /// RtfInnerDocument.RtfFormat.
        /// </summary>
        internal virtual bool ReadAttribute(RtfReader reader) { return false; }
        /// <summary>
        /// Reads the visible content until the reader climbs above the entry depth; Read(RtfReader)
        /// does nothing, so content is read only through this method.
        /// </summary>
        internal void ReadContent(RtfReader reader)
        {
            int baseDepth = reader.Depth;
            RtfParagraphContent paraContent = null;

            while (reader.Read())
            {
                if (RtfContent.Read(reader, this, ref paraContent))
                {
                    if (baseDepth > reader.Depth) break;
                    continue;
                }

                switch (reader.ElementType)
                {
                    case RtfElementType.NameAttribute:
                    case RtfElementType.NumberAttribute:
                        if (ReadAttribute(reader)) break;
                        RtfInnerDocument.RtfFormat(reader);
                        break;

                    case RtfElementType.SpecificGroup:
                    case RtfElementType.OrdinaryGroup:
                        RtfGroupElement group = (RtfGroupElement)reader.Element;
                        if (baseDepth > reader.Depth && group.Closed) return;
                        C1RtfDocument.RtfTest(baseDepth <= reader.Depth);
                        break;

                    case RtfElementType.NewLine:
                        break;

                    case RtfElementType.TextAttribute: break;

                    default: RtfInnerDocument.RtfFormat(reader); break;
                }
            }
        }
        internal override void Read(RtfReader reader) { }
        internal override void Write(RtfWriter writer)
        {
            writer.WriteStartGroup();
            writer.WriteName("field");
            writer.WriteStartSpecificGroup();
            writer.WriteName("fldinst");
            writer.WriteStartGroup();
            // Both language numbers take the LCID of the document's current culture, and insrsid
            // takes this object's Code.
            writer.WriteNumber("lang", Document.CurrentCulture.TextInfo.LCID);
            writer.WriteNumber("langfe", Document.CurrentCulture.TextInfo.LCID);
            writer.WriteNumber("insrsid", this.Code);
            writer.WriteText("");
            writer.WriteName("hich"); writer.WriteNumber("af", 0);
            writer.WriteName("dbch"); writer.WriteNumber("af", 13);
            writer.WriteNumber("f", 0);
            if (_bookmark)
            {
                // The target is trimmed first; for example bookmark " Intro " gives the text
                // HYPERLINK  \l "Intro".
                writer.WriteText(string.Format("HYPERLINK  \\l \"{0}\"", _target.Trim()));
            }
            else
            {
                // For example target "page.html" gives HYPERLINK "page.html".
                writer.WriteText(string.Format("HYPERLINK \"{0}\"", _target.Trim()));
            }
            writer.WriteEndGroup();
            writer.WriteEndGroup();

            // The result group holds the visible runs, which BeforeWrite has already styled.
            writer.WriteStartGroup();
            writer.WriteName("fldrslt");
            writer.WriteStartGroup();
            _content.Write(writer);
            writer.WriteEndGroup();
            writer.WriteEndGroup();
            writer.WriteEndGroup();
        }

        internal override void Read(System.Xml.XmlReader reader) { }
        internal override void Write(System.Xml.XmlWriter writer) { }
        /// <summary>
        /// Emptiness depends only on the target, not on whether any content was added.
        /// </summary>
        public override bool IsEmpty { get { return _target == null || _target.Length == 0; } }
        internal override void Reset()
        {
            base.Reset();
            _content = new RtfParagraphContent(this);

            _underline = RtfUnderlineEnum.Single;
            // A transparent back color means no background is applied to the runs.
            _backColor = Color.Transparent;
            _foreColor = Color.Blue;
        }
        internal override void BeforeWrite(C1RtfDocument document)
        {
            // GetColorIndex is called for its effect of adding the color to the document's color
            // table; transparent or empty colors get no entry.
            if (_foreColor != Color.Transparent && _foreColor != Color.Empty)
                document.GetColorIndex(_foreColor);
            if (_backColor != Color.Transparent && _backColor != Color.Empty)
                document.GetColorIndex(_backColor);

            foreach (RtfObject obj in _content)
            {
                SetTextAttributes(obj);
            }
        }
        /// <summary>
        /// Recurses through the content: RtfString runs take the attributes and return, paragraphs
        /// are walked through their Content, collections are enumerated, and other objects are left
        /// as they are.
        /// </summary>
        private void SetTextAttributes(RtfObject obj) 
        {
            if (obj is RtfString)
            {
                // An underline whose numeric value is 0 leaves the run's own underline unchanged;
                // the default Single overrides it.
                if ((byte)_underline > 0)
                    ((RtfString)obj).Underline = _underline;
                if (_foreColor != Color.Transparent && _foreColor != Color.Empty)
                    ((RtfString)obj).ForeColor = _foreColor;
                if (_backColor != Color.Transparent && _backColor != Color.Empty)
                    ((RtfString)obj).BackColor = _backColor;

                return;
            }
            if (obj is RtfParagraph)
            {
                foreach (RtfObject o in ((RtfParagraph)obj).Content)
                {
                    SetTextAttributes(o);
                }
            }
            if (obj is RtfCollection)
            {
                foreach (RtfObject o in (RtfCollection)obj)
                {
                    SetTextAttributes(o);
                }
            }
        }
        /// <summary>
        /// Examples: "C:\docs" is absolute (letter, colon, slash), "../a.rtf" is absolute,
        /// "docs\a.rtf" is not unless IsUrlLink accepts it.
        /// </summary>
        internal static bool IsAbsoluteLink(string link)
        {
            if (IsUrlLink(link)) return true;
            if (link.Length >= 3)
            {
                if (char.IsLetter(link, 0) &&
                    (link[1] == ':') &&
                    ((link[2] == '\\') || (link[2] == '/'))) return true;
                if ((link[0] == '.') &&
                    (link[1] == '.') &&
                    ((link[2] == '\\') || (link[2] == '/'))) return true;
            }
            return false;
        }
        /// <summary>
        /// Matches are case-sensitive, so "page.htm" and "folder/" match while "Page.HTM" does not;
        /// null or empty gives false.
        /// </summary>
        internal static bool IsUrlLink(string link)
        {
            if (link != null && link.Length > 0)
            {
                if (link.StartsWith("http:") ||
                    link.StartsWith("https:") ||
                    link.StartsWith("mailto:") ||
                    link.StartsWith("ftp:") ||
                    link.StartsWith("file:")) return true;

                if (link.EndsWith("/") ||
                    link.EndsWith(".htm") ||
                    link.EndsWith(".html") ||
                    link.EndsWith(".asp") ||
                    link.EndsWith(".aspx")) return true;
            }
            return false;
        }
    }
    #endregion
}
