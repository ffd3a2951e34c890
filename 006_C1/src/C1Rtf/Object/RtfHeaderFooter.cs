/*
 * Holds the body of an RTF header or footer group, reads it from the RTF token stream and writes
 * it back inside a group that a subclass opens. RtfHeaderFooter keeps its body in an
 * RtfInnerContent that exists only after Reset runs, so Current, Count, Add, enumeration, Write
 * and BeforeWrite all depend on Reset having run. Read walks reader tokens, passes content tokens
 * to RtfContent.Read, and stops once the reader climbs above the depth it started at. RtfHeader
 * and RtfFooter only supply the control word written at the start of their group and leave the
 * body to the base Write.
 */
namespace C1.C1Rtf.Object
{
    #region RtfHeaderFooter
    internal abstract class RtfHeaderFooter : RtfObject, IRtfContent
    {
        /// <summary>
        /// The header's or footer's body; it is null until Reset assigns it, and each Reset
        /// replaces it with an empty one.
        /// </summary>
        private RtfInnerContent _content;

        internal RtfHeaderFooter(RtfObject owner) : base(owner) { }

        #region IRtfContent Members
        public RtfObject Current { get { return _content.Current; } }
        public int Count { get { return _content.Count; } }
        internal RtfInnerContent Content { get { return _content; } }
        public void Add(RtfObject obj) { _content.Add(obj); }

        #endregion
        #region IEnumerable Members
        public System.Collections.IEnumerator GetEnumerator() { return _content.GetEnumerator(); }
        #endregion
        /// <summary>
        /// Hook for subclasses: returning true marks an attribute token as handled, so it is not
        /// passed on to RtfInnerDocument.RtfFormat. The base handles none.
        /// </summary>
        internal virtual bool ReadAttribute(RtfReader reader) { return false; }
        internal override void Read(RtfReader reader)
        {
            // Depth on entry; once the reader reports a smaller depth, the group holding this
            // header or footer has closed.
            int baseDepth = reader.Depth;
            // Passed by reference to RtfContent.Read on every token, so whatever that call keeps
            // in it survives from one iteration to the next.
            RtfParagraphContent paraContent = null;

            while (reader.Read())
            {
                // Content tokens are consumed here; if consuming one left the reader above the
                // start depth, the whole group has been read and the loop ends.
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
                        // A closed group at a depth below the start ends this header or footer;
                        // any other group must not be shallower than the start, which RtfTest
                        // checks.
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
        internal override void Write(RtfWriter writer)
        {
            // Separates the control word written by the subclass from the first content token.
            writer.WriteSpace();
            _content.Write(writer);
            // A header or footer ends with a paragraph: after a table one is written, or the
            // table's rows would run on into the rows that follow the group.
            RtfObject last = null;
            foreach (RtfObject obj in _content)
                if (obj is RtfParagraph || obj is RtfTable)
                    last = obj;
            if (last is RtfTable)
            {
                writer.WriteName("pard");
                writer.WriteName("plain");
                writer.WriteName("par");
            }
        }
        internal override void Read(System.Xml.XmlReader reader) { }
        internal override void Write(System.Xml.XmlWriter writer) { }

        internal override void Reset()
        {
            base.Reset();
            _content = new RtfInnerContent(this);
        }
        /// <summary>
        /// Hands the document to the body so it can prepare before Write runs.
        /// </summary>
        internal override void BeforeWrite(C1RtfDocument document)
        {
            _content.BeforeWrite(document);
        }
    }
    #endregion
    #region RtfHeader ...
    internal class RtfHeader : RtfHeaderFooter
    {
        // The control word: header (all pages), headerf (first page), headerl or headerr (left or right pages).
        private string _name = "header";
        internal RtfHeader(RtfObject owner) : base(owner) { }
        /// <summary>
        /// The name is written as the control word as given, with no check against the allowed
        /// variants.
        /// </summary>
        internal RtfHeader(RtfObject owner, string name) : base(owner) { _name = name; }
        internal string Name { get { return _name; } set { _name = value; } }
        internal override void Write(RtfWriter writer)
        {
            // The group is opened and the control word written before the base writes the body,
            // and closed after it, so the body sits inside the header group.
            writer.WriteStartGroup();
            writer.WriteName(_name);
            base.Write(writer);
            writer.WriteEndGroup();
        }
        /// <summary>
        /// Headers and footers take no part in XML reading or writing.
        /// </summary>
        internal override void Read(System.Xml.XmlReader reader) { }
        internal override void Write(System.Xml.XmlWriter writer) { }
    }
    #endregion
    #region RtfFooter ...
    internal class RtfFooter : RtfHeaderFooter
    {
        // The control word: footer (all pages), footerf (first page), footerl or footerr (left or right pages).
        private string _name = "footer";
        internal RtfFooter(RtfObject owner) : base(owner) { }
        internal RtfFooter(RtfObject owner, string name) : base(owner) { _name = name; }
        internal string Name { get { return _name; } set { _name = value; } }
        internal override void Write(RtfWriter writer)
        {
            writer.WriteStartGroup();
            writer.WriteName(_name);
            base.Write(writer);
            writer.WriteEndGroup();
        }
        internal override void Read(System.Xml.XmlReader reader) { }
        internal override void Write(System.Xml.XmlWriter writer) { }
    }
    #endregion
}
