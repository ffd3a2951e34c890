/*
 * Models page, line and column breaks, each writing a single RTF control word and a
 * WordprocessingML 2003 w:br element whose type attribute tells them apart. None of them takes
 * anything from either reader, since a break carries no data beyond its kind. RtfLineBreak is the
 * only one that is also IParagraphContent.
 */
using System;
using System.Xml;

namespace C1.C1Rtf.Object
{
    /// <summary>
    /// Specifies a break element of a RTF document.
    /// </summary>
    abstract class RtfBreak : RtfObject, IDocumentContent, IContent
    {
        internal RtfBreak()
        {
        }
        internal RtfBreak(RtfObject owner)
            : base(owner)
        {
        }
    }

    /// <summary>
    /// Restricts page break.
    /// </summary>
    class RtfPageBreak : RtfBreak
    {
        /// <summary>
        /// Initializes a new instance of the RtfPageBreak class.
        /// </summary>
        public RtfPageBreak()
        {
        }
        internal RtfPageBreak(RtfObject owner)
            : base(owner)
        {
        }

        /// <summary>
        /// The page control word alone marks the break, so nothing after it is consumed.
        /// </summary>
        internal override void Read(RtfReader reader)
        {
        }
        internal override void Write(RtfWriter writer)
        {
            writer.WriteName("page");
        }
        internal override void Read(XmlReader reader)
        {
        }
        internal override void Write(XmlWriter writer)
        {
            const string url = "http://schemas.microsoft.com/office/word/2003/wordml";

            writer.WriteStartElement("w", "br", url);
            writer.WriteAttributeString("w", "type", url, "page");
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Resticts line break.
    /// </summary>
    class RtfLineBreak : RtfBreak, IParagraphContent
    {
        /// <summary>
        /// Initializes a new instance of the RtfLineBreak class.
        /// </summary>
        public RtfLineBreak()
        {
        }
        internal RtfLineBreak(RtfObject owner)
            : base(owner)
        {
        }

        internal override void Read(RtfReader reader)
        {
        }
        internal override void Write(RtfWriter writer)
        {
            // The line control word is written only inside a paragraph not within a table cell;
            // elsewhere the break becomes a paragraph end. For example, a line break in a
            // paragraph inside a cell finds that cell through CellOwner and writes par, as does
            // one owned directly by a section, whose ParagraphOwner is null.
            if (CellOwner == null && ParagraphOwner != null)
                writer.WriteName("line");
            else
                writer.WriteName("par");
        }
        internal override void Read(XmlReader reader)
        {
        }
        /// <summary>
        /// In XML the break is always a text-wrapping break with clear set to all, whatever its
        /// owner.
        /// </summary>
        internal override void Write(XmlWriter writer)
        {
            const string url = "http://schemas.microsoft.com/office/word/2003/wordml";

            writer.WriteStartElement("w", "br", url);
            writer.WriteAttributeString("w", "type", url, "text-wrapping");
            writer.WriteAttributeString("w", "clear", url, "all");
            writer.WriteEndElement();
        }

    }

    /// <summary>
    /// Restricts column break.
    /// </summary>
    class RtfColumnBreak : RtfBreak
    {
        /// <summary>
        /// Initializes a new instance of the RtfColumnBreak class.
        /// </summary>
        public RtfColumnBreak()
        {
        }
        internal RtfColumnBreak(RtfObject owner)
            : base(owner)
        {
        }

        internal override void Read(RtfReader reader)
        {
        }
        internal override void Write(RtfWriter writer)
        {
            writer.WriteName("column");
        }
        internal override void Read(XmlReader reader)
        {
        }
        /// <summary>
        /// Uses the same w:br element as the page break; only the type attribute differs.
        /// </summary>
        internal override void Write(XmlWriter writer)
        {
            const string url = "http://schemas.microsoft.com/office/word/2003/wordml";

            writer.WriteStartElement("w", "br", url);
            writer.WriteAttributeString("w", "type", url, "column");
            writer.WriteEndElement();
        }
    }
}
