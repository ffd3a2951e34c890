/*
 * Base of every RTF element, holding the owner link that places it in the document tree and
 * declaring read and write pairs for RTF and XML. The owner chain is walked upward to find the
 * containing document, cell, shape or paragraph, or an ancestor of a given type. The constructor
 * calls Reset, so subclasses prepare their state there. ToString renders an element by writing it
 * as RTF into memory.
 */
using System;
using System.Text;
using System.Xml;

namespace C1.C1Rtf.Object
{
    /// <summary>
    /// Specifies a element RTF object.
    /// </summary>
    abstract class RtfObject : ICloneable
    {
        private RtfObject _owner = null;

        internal abstract void Read(RtfReader reader);
        internal abstract void Write(RtfWriter writer);

        internal abstract void Read(XmlReader reader);
        internal abstract void Write(XmlWriter writer);

        internal RtfObject()
            : this(null)
        {
        }
        /// <summary>
        /// Reset is virtual and called here, before any derived constructor body runs, so an
        /// override must not depend on state those bodies set; RtfCollection creates its list this
        /// way.
        /// </summary>
        internal RtfObject(RtfObject owner)
        {
            _owner = owner;
            Reset();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Determines whether the object has any text.
        /// </summary>
        public virtual bool IsEmpty
        {
            get { return false; }
        }

        internal RtfObject Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }
        internal virtual C1RtfDocument Document
        {
            get
            {
                // The nearest RtfInnerDocument ancestor supplies the document; an object with no
                // such ancestor, detached ones included, falls back to
                // C1RtfDocument.DefaultDocument.
                for (RtfObject obj = _owner; obj != null; obj = obj._owner)
                {
                    if (obj is RtfInnerDocument)
                        return ((RtfInnerDocument)obj).Document;
                }

                return C1RtfDocument.DefaultDocument;
            }
        }
        internal bool BreakLine
        {
            get { return this is RtfParagraph || this is RtfTable; }
        }
        internal RtfCell CellOwner
        {
            get
            {
                for (RtfObject obj = _owner; obj != null; obj = obj._owner)
                {
                    if (obj is RtfCell)
                        return (RtfCell)obj;

                    // The search stops at a section, so a cell is found only between this object
                    // and its nearest section.
                    if (obj is RtfSection)
                        return null;
                }

                return null;
            }
        }
        internal RtfShape ShapeOwner
        {
            get
            {
                for (RtfObject obj = _owner; obj != null; obj = obj._owner)
                {
                    if (obj is RtfShape)
                        return (RtfShape)obj;
                }

                return null;
            }
        }
        internal RtfParagraph ParagraphOwner
        {
            get
            {
                for (RtfObject obj = _owner; obj != null; obj = obj._owner)
                {
                    if (obj is RtfParagraph)
                        return (RtfParagraph)obj;

                    // A paragraph beyond an enclosing cell or section does not count, so cell
                    // content never reports a paragraph outside its cell.
                    if (obj is RtfCell || obj is RtfSection)
                        return null;
                }

                return null;
            }
        }

        /// <summary>
        /// Creates a copy of this object.
        /// </summary>
        public virtual RtfObject Clone()
        {
            // MemberwiseClone copies fields shallowly, so reference fields stay shared with the
            // original; clearing the owner leaves the copy detached until it is added somewhere.
            RtfObject obj = (RtfObject)this.MemberwiseClone();
            obj._owner = null;

            return obj;
        }

        internal virtual void Reset()
        {
        }

        /// <summary>
        /// Gets the nearest specific type owner object in parent document.
        /// </summary>
        internal RtfObject GetNearOwner(Type type)
        {
            if (type != null)
            {
                for (RtfObject obj = _owner; obj != null; obj = obj._owner)
                {
                    // The type must match exactly; an ancestor of a derived type is not returned.
                    if (obj.GetType() == type)
                        return obj;
                }
            }

            return null;
        }
        /// <summary>
        /// Returns count equal specific type in parent objects in parent document.
        /// </summary>
        internal int GetCountOwners(Type type)
        {
            int count = 0;

            for (RtfObject obj = _owner; obj != null; obj = obj._owner)
            {
                // A null type counts every ancestor; for example, an object owned by a paragraph
                // whose own owner is null gets 1.
                if (type == null || obj.GetType() == type)
                    count++;
            }

            return count;
        }

        internal virtual void BeforeWrite(C1RtfDocument document)
        {
        }

        public override string ToString()
        {
            C1RtfDocument document = Document;
            if (document == null)
                return base.ToString();

            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            using (RtfWriter writer = new RtfWriter(document, stream))
            {
                this.Write(writer);
                // Encoding.ASCII turns any byte above 127 into a question mark, so the text
                // matches the written bytes only when they are plain ASCII.
                return new string(Encoding.ASCII.GetChars(stream.ToArray()));
            }
        }
    }
}
