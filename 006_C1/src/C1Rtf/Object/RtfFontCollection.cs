/*
 * Keeps the document's font table as a list of RtfFont entries and maps between Font objects, RTF
 * font numbers and list positions. Reading builds one entry per nested group until the table's
 * group closes. Writing emits the fonttbl group or a WordprocessingML fonts element. IndexOf
 * appends a new entry for any Font it does not find, so GetNumberByFont and the fallback in
 * GetFontByNumber can grow the table.
 */
using System;
using System.Drawing;
using System.Xml;

namespace C1.C1Rtf.Object
{
	internal class RtfFontCollection : RtfCollection
    {

        #region ctor
        internal RtfFontCollection(RtfInnerDocument owner)
			: base(owner)
		{		
		}
		#endregion

        #region interface

        internal override void Read(RtfReader reader)
		{
			while (reader.Read())
			{
				switch (reader.ElementType)
				{
					case RtfElementType.OrdinaryGroup:
						RtfGroupElement group = (RtfGroupElement)reader.Element;
						// A closing group ends the table. An opening group starts an entry, and
						// RtfFont.Read consumes the elements up to that entry's closing group.
						if (group.Closed) return;
						RtfFont font = new RtfFont();
						font.Read(reader);
						Add(font);
						break;
					case RtfElementType.NewLine:
						break;
					case RtfElementType.Semicolon:
						break;
				}
			}
		}
		
		internal override void Write(RtfWriter writer)
		{
			writer.WriteStartGroup();
			writer.WriteName("fonttbl");
			foreach(RtfFont f in this)
			{
				f.Write(writer);
			}
			writer.WriteEndGroup();
		}

        internal override void Read(XmlReader reader)
        {
            // The XML reader is advanced to its end without keeping any fonts.
            while(reader.Read())
            {
                XmlNodeType type = reader.NodeType;
            }
        }

        internal override void Write(XmlWriter writer)
        {
            string wrm = "http://schemas.microsoft.com/office/word/2003/wordml";
            writer.WriteStartElement("w", "fonts", wrm);
            foreach (RtfFont f in this)
            {
                f.Write(writer);
            }
            writer.WriteEndElement();
        }

        public RtfFont this[int index]
        {
            get { return (RtfFont)base[index]; }
            set { base[index] = value; }
        }

        #endregion

        #region helpers

        public RtfFont GetFontByNumber(int number)
        {
            // Fonts are searched by RTF number first. When none matches, the document's current
            // font is located through IndexOf, which adds it if it is absent.
            foreach (RtfFont f in List)
            {
                if (f.Number == number) return f;
            }
            int index = IndexOf(Document.CurrentFont);
            return index == -1 ? null : this[index];
        }

        /// <summary>
        /// Return number of specified Font.
        /// </summary>
        /// <param name="font">Font object.</param>
        /// <returns>0 for first font.</returns>
        public int GetNumberByFont(Font font)
        {
            // IndexOf appends a Font that is not yet listed. An entry with no number (-1) takes
            // its list position as its number, so a font appended as the fourth entry gets number
            // 3.
            int iIndex = this.IndexOf(font);
            if (iIndex != -1)
            {
                int iNumber = this[iIndex].Number;
                if (iNumber != -1) return iNumber;
                this[iIndex].NumberInternal = iIndex;
            }
            return iIndex;
        }

        /// <summary>
        /// Determines whether collection contains a specific value.
        /// </summary>
        /// <param name="font">The Font object to locate in the collection.</param>
        /// <returns><b>True</b> if Font objects is found in the RtfFontCollection; otherwise, <b>false</b>.</returns>
        public bool Contains(Font font)
        {
            // Unlike IndexOf, this search never adds an entry.
            foreach (RtfFont f in List)
            {
                if (f.Matches(font)) return true;
            }
            return false;
        }

        /// <summary>
        /// Searches for the specified Font and returns the zero-based index of the first occurrence.
        /// </summary>
        /// <param name="font">The Font object to locate in the collection.</param>
        /// <returns>Index.</returns>
        public int IndexOf(Font font)
        {
            RtfFont f;
            int count = this.List.Count;
            for (int i = 0; i < count; i++)
            {
                f = (RtfFont)this.List[i];
                if (f.Matches(font)) return i;
            }
            // When no entry matches, a new one is measured from the Font and appended, and its
            // index equals the old count.
            f = new RtfFont(font);
            this.Add(f);
            return count;
        }

        #endregion

        #region internal

        internal override RtfCollection Clone(RtfObject owner)
        {
            // Cloning clears the target owner's existing Fonts collection, fills it with a clone
            // of each entry, and returns that collection.
            RtfFontCollection col = ((RtfInnerDocument)owner).Fonts;
            col.Clear();			
            for(int i = 0; i < Count; ++i)
            {
                RtfFont f = (RtfFont)this[i].Clone();
                col.Add(f);
            }
            return col;
        }

        internal override bool OnValidate(RtfObject value)
        {
            if (!(value is RtfFont))
                throw new ArgumentException("Collection for only RtfFont objects.");
            return base.OnValidate(value);
        }

        #endregion
    }
}
