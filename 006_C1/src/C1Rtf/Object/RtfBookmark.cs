/*
 * Represents a named RTF bookmark as a start or end marker that can be linked to its opposite
 * marker. Reading takes the name from the text inside the bookmark group and hands other elements
 * to RtfInnerDocument.RtfFormat until the group closes. Each marker writes itself to RTF as a
 * bkmkstart or bkmkend group holding the name. It writes to WordprocessingML 2003 as an
 * aml:annotation whose id comes from where Name sits in the main section's bookmark list.
 */
using System;
using System.Xml;

namespace C1.C1Rtf.Object
{
    /// <summary>
    /// Specifies a bookmark element of a RTF document.
    /// </summary>
    abstract class RtfBookmark : RtfObject, IDocumentContent, IParagraphContent, IContent
    {
        /// <summary>
        /// Link to the opposite marker; only internal code sets it, through PairInternal, while
        /// callers read it through Pair.
        /// </summary>
        private RtfBookmark _pair = null;
        private string _name = null;

        /// <summary>
        /// Runs RtfObject's parameterless constructor first, so the marker starts with no owner and
        /// Reset has already run.
        /// </summary>
        internal RtfBookmark(string name)
        {
            _name = name;
        }
        /// <summary>
        /// Leaves the name null until Read finds text, so Name reports an empty string meanwhile.
        /// </summary>
        internal RtfBookmark(RtfObject owner)
            : base(owner)
        {
        }

        /// <summary>
        /// The bookmark name.
        /// </summary>
        public string Name
        {
            get { return _name == null ? "" : _name; }
        }
        /// <summary>
        /// The second part of a bookmark.
        /// </summary>
        public RtfBookmark Pair
        {
            get { return _pair; }
        }
        internal RtfBookmark PairInternal
        {
            set { _pair = value; }
        }

        /// <summary>
        /// A bookmark counts as empty whether its name is null or "".
        /// </summary>
        public override bool IsEmpty
        {
            get { return Name.Length == 0; }
        }
        internal override void Read(RtfReader reader)
        {
            // Depth at entry; reading stops once a closed group is seen at a shallower depth,
            // which is the brace ending the bookmark group.
            int depth = reader.Depth;
            while (reader.Read())
            {
                switch (reader.ElementType)
                {
                    case RtfElementType.TextAttribute:
                        // Empty text is skipped so it cannot wipe a name already read; among
                        // several non-empty texts the last one wins.
                        if (reader.Value == "")
                            break;
                        _name = reader.Value;
                        break;

                    case RtfElementType.NameAttribute:
                        RtfInnerDocument.RtfFormat(reader);
                        break;

                    case RtfElementType.NumberAttribute:
                        RtfNumberElement numberElement = (RtfNumberElement)reader.Element;
                        string name = reader.Name;
                        RtfInnerDocument.RtfFormat(reader);
                        break;

                    case RtfElementType.OrdinaryGroup:
                    case RtfElementType.SpecificGroup:
                        RtfGroupElement group = (RtfGroupElement)reader.Element;
                        // Groups opened or closed deeper inside the bookmark are passed over; if
                        // the reader runs out before the closing brace, the loop simply ends.
                        if (depth > reader.Depth && group.Closed)
                            return;
                        break;

                    // Separators inside the group carry nothing for the bookmark and are dropped.
                    case RtfElementType.NewLine:
                    case RtfElementType.Semicolon:
                        break;

                    default:
                        RtfInnerDocument.RtfFormat(reader);
                        break;
                }
            }
        }

    }

    /// <summary>
    /// Resticts text as a bookmark start.
    /// </summary>
    class RtfBookmarkStart : RtfBookmark
    {
        /// <summary>
        /// Initializes a new instance of the RtfBookmarkStart class.
        /// </summary>
        /// <param name="name">The bookmark named.</param>
        public RtfBookmarkStart(string name)
            : base(name)
        {
        }
        internal RtfBookmarkStart(RtfObject owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Emits a specific group holding the bkmkstart control word followed by the name as text.
        /// </summary>
        internal override void Write(RtfWriter writer)
        {
            writer.WriteStartSpecificGroup();
            writer.WriteName("bkmkstart");
            writer.WriteText(Name);
            writer.WriteEndGroup();
        }

        internal override void Read(XmlReader reader)
        {
        }
        internal override void Write(XmlWriter writer)
        {
            const string url = "http://schemas.microsoft.com/office/word/2003/wordml";
            // Adds one to what IndexOf reports for Name; entries reach that list through
            // RtfCollection.BeforeWrite.
            int id = Document.MainSection._bookmarks.IndexOf(Name) + 1;

            writer.WriteStartElement("aml", "annotation", url);
            writer.WriteAttributeString("aml", "id", url, id.ToString());
            writer.WriteAttributeString("w", "type", url, "Word.Bookmark.Start");
            writer.WriteAttributeString("w", "name", url, Name);
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Resticts text as a bookmark end.
    /// </summary>
    class RtfBookmarkEnd : RtfBookmark
    {
        /// <summary>
        /// Initializes a new instance of the RtfBookmarkEnd class.
        /// </summary>
        /// <param name="name">The bookmark named.</param>
        public RtfBookmarkEnd(string name)
            : base(name)
        {
        }
        internal RtfBookmarkEnd(RtfObject owner)
            : base(owner)
        {
        }

        internal override void Write(RtfWriter writer)
        {
            writer.WriteStartSpecificGroup();
            writer.WriteName("bkmkend");
            writer.WriteText(Name);
            writer.WriteEndGroup();
        }
        internal override void Read(XmlReader reader)
        {
        }
        internal override void Write(XmlWriter writer)
        {
            const string url = "http://schemas.microsoft.com/office/word/2003/wordml";
            // Same id computation as the start marker, so a start and end with equal names get
            // equal ids; the end annotation has no name attribute, so only the id links it to its
            // start.
            int id = Document.MainSection._bookmarks.IndexOf(Name) + 1;

            writer.WriteStartElement("aml", "annotation", url);
            writer.WriteAttributeString("aml", "id", url, id.ToString());
            writer.WriteAttributeString("w", "type", url, "Word.Bookmark.End");
            writer.WriteEndElement();
        }
    }
}
