/*
 * Holds a section's text columns and converts them to and from RTF column control words.
 * RtfColumnCollection parses cols, colno, colw, colsr and colsx into RtfColumn entries. When
 * writing, it emits the column count and default spacing, and adds per-column widths and right
 * spacing only when some column has a fixed width. Before writing, WidthsCalculate gives each
 * auto-width column an equal share of the document client width left after fixed widths and gaps,
 * and resets the default spacing to the smallest gap. RtfColumn stores a width, a right spacing
 * and an auto-width flag, and its setters clamp negatives to zero.
 */
using System;
using System.Drawing;

namespace C1.C1Rtf.Object
{
    internal class RtfColumnCollection : RtfCollection
    {        
        /// <summary>
        /// Default gap between columns in points, written as colsx. AutoSpacing clamps it to zero
        /// or more, while Read and WidthsCalculate overwrite it directly.
        /// </summary>
        private   float _spacing;

        #region Constructor
        internal RtfColumnCollection(RtfSection owner)
            : base(owner)
        {
            _spacing = 35.45f;
        }

        #endregion

        #region Public properties
        public RtfColumn this[int index]
        {
            get
            {
                return (RtfColumn)base[index];
            }
            set
            {
                base[index] = value;
            }
        }
        public float AutoSpacing
        {
            get
            {
                return _spacing;
            }
            set
            {
                // Negative values are stored as zero, so AutoSpacing = -5 leaves a spacing of 0.
                _spacing = Math.Max(value, 0);
            }
        }
        #endregion

        #region Internal properties
        /// <summary>
        /// True when the collection is empty or every column is auto-width. Write then leaves out
        /// the per-column widths.
        /// </summary>
        internal bool IsAutomatic
        {
            get
            {
                foreach (RtfColumn column in this)
                    if (!column.IsAutoWidth)
                        return false;
                return true;
            }
        }
        #endregion


        #region Internal methods
        /// <summary>
        /// Reuses the target section's own Columns collection instead of making a new one: it is
        /// cleared and refilled with clones of each column, so the returned object belongs to the
        /// owner.
        /// </summary>
        internal override RtfCollection Clone(RtfObject owner)
        {
            RtfColumnCollection lst = ((RtfSection)owner).Columns;

            lst.Clear();
            for (int i = 0; i < this.Count; i++)
            {
                RtfColumn column = (RtfColumn)this[i].Clone();
                lst.Add(column);
            }

            return lst;
        }
        internal override void BeforeWrite(C1RtfDocument document)
        {
            // Widths are computed before the base pass so that auto columns carry concrete widths
            // when they are written.
            this.WidthsCalculate(document);
            base.BeforeWrite(document);
        } 
        #endregion

        #region Overrided methods
        /// <summary>
        /// Consumes column control words until it meets one that is not a column word. It pushes
        /// that element back with Repeat so the caller reads it next. endnhere, empty text and new
        /// lines are skipped.
        /// </summary>
        internal override void Read(RtfReader reader)
        {
            int index = 0;
            float left = Document.ClientRectangle.Left;
            while (true)
            {
                switch (reader.ElementType)
                {
                    case RtfElementType.NameAttribute:
                        if (reader.Name == "endnhere")
                            break;
                        reader.Repeat();
                        return;
                    case RtfElementType.NumberAttribute:
                        RtfNumberElement ne = (RtfNumberElement)reader.Element;
                        if (reader.Name == "cols")
                        {
                            // cols appends that many new auto-width columns; a second cols adds
                            // more on top of the ones already there.
                            for (int i = 0; i < ne.Number; i++)
                            {
                                this.Add(new RtfColumn());
                            }
                        }
                        else if (reader.Name == "colno")
                        {
                            // colno sets a 1-based current column; the colw and colsr that follow
                            // apply to it, and values outside 1..Count are ignored.
                            index = ne.Number;
                        }
                        else if (reader.Name == "colw")
                        {
                            // RTF measures in twips, and dividing by 20 gives points, so colw1440
                            // becomes 72. A positive width also clears the column's auto flag.
                            float width = ne.Number / 20f;
                            if (index > 0 && index <= this.Count)
                                this[index - 1].Width = width;
                            left += width;
                            // Once the width of the last column (index at or beyond Count) has
                            // been read, the column block is treated as finished. The method
                            // returns without reading another element.
                            if (index >= this.Count)
                                return;
                        }
                        else if (reader.Name == "colsr")
                        {
                            float s = ne.Number / 20f;
                            if (index > 0 && index <= this.Count)
                                this[index - 1].RightSpacing = s;
                            left += s;
                        }
                        else if (reader.Name == "colsx")
                        {
                            // Unlike AutoSpacing, this assignment skips the clamp to zero.
                            _spacing = ne.Number / 20f;
                        }
                        else
                        {
                            reader.Repeat();
                            return;
                        }
                        break;
                    case RtfElementType.TextAttribute:
                        if (reader.Value == "")
                            break;
                        reader.Repeat();
                        return;
                    default:
                        reader.Repeat();
                        return;
                    case RtfElementType.NewLine:
                        break;
                }
                // A false result from Read means the input is exhausted, which ends the loop.
                if (!reader.Read())
                    break;
            }
        }
        /// <summary>
        /// Output order is cols, colsx and endnhere. For a non-automatic layout, each column then
        /// gets colno and colw, and every column except the last also gets colsr, since the last
        /// column has no gap to its right.
        /// </summary>
        internal override void Write(RtfWriter writer)
        {
            writer.WriteNumber("cols", this.Count);
            writer.WriteNumber("colsx", _spacing);

            writer.WriteName("endnhere");

            if (!this.IsAutomatic)
            {
                for (int i = 0; i < Count; i++)
                {
                    RtfColumn col = this[i];

                    writer.WriteNumber("colno", i + 1);

                    col.Write(writer);

                    if (i < this.Count - 1)
                        writer.WriteNumber("colsr", col.RightSpacing);
                }
            }
        }
        internal override void Read(System.Xml.XmlReader reader)
        {
        }
        internal override void Write(System.Xml.XmlWriter writer)
        {
        }
        #endregion

        #region Internal checkers methods
        /// <summary>
        /// Rejects any object that is not an RtfColumn before the base check runs.
        /// </summary>
        internal override bool OnValidate(RtfObject value)
        {
            if (!(value is RtfColumn))
                throw new ArgumentException("Collection for only RtfColumn objects.");

            return base.OnValidate(value);
        }
        #endregion

        #region Internal calculation method
        /// <summary>
        /// Example: client width 500 and three columns, the first fixed at 100, each with right
        /// spacing 20. total = 100 + 20 (first gap) + 20 (second gap) = 140, because the last
        /// column's spacing is not counted. The two auto columns each get (500 - 140) / 2 = 180,
        /// and the default spacing becomes 20.
        /// </summary>
        internal void WidthsCalculate(C1RtfDocument document)
        {
            int autos = 0; // number of Columns without a fixed width
            float total = 0.0F; // total width of fixed width Columns
            float minSpace = float.MaxValue;
            SizeF size = document.ClientRectangle.Size;
            int i;
            for (i = 0; i < Count; i++)
            {
                RtfColumn column = this[i];

                if (column.IsAutoWidth) // If the Column has an automatic width 
                    autos++;// count the automatic Columns
                else // otherwise
                    total += column.Width; // add its width to the known total.

                if (i < Count - 1)
                { // Account for the width of the spaces between Columns.
                    total += column.RightSpacing;

                    if (minSpace > column.RightSpacing)
                        minSpace = column.RightSpacing;
                }
            }
            // Each auto column gets an equal share of what remains after fixed widths and gaps.
            float width = (size.Width - total) / autos;
            for (i = 0; i < Count; i++)
            {
                RtfColumn column = this[i];

                // For each automatic Column 
                if (column.IsAutoWidth)
                    // set the Column width to an even fraction of the available colum space.
                    column.WidthInternal = width;
            }
            // With fewer than two columns no gap is seen, so minSpace stays at MaxValue and the
            // existing default spacing is kept.
            if(minSpace < float.MaxValue)
                _spacing = minSpace;
        }
        #endregion
    }

    /// <summary>
    /// One text column: a stored width, the gap to its right and whether its width is automatic.
    /// </summary>
    internal class RtfColumn : RtfObject
    {
        #region Private Vars
        private float _space;
        private float _width;
        private bool _autoWidth;
        #endregion

        #region Public Constructors
        /// <summary>
        /// A column created without a width starts as auto-width.
        /// </summary>
        public RtfColumn()
        {
            _autoWidth = true;
        }
        /// <summary>
        /// This constructor stores the width unclamped and leaves the auto flag at its default of
        /// false, so the column is fixed.
        /// </summary>
        public RtfColumn(float width)
        {
            _width = width;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets if the width is the automatic default.
        /// When true, all the automatic columns will be the same width.
        /// </summary>
        public bool IsAutoWidth
        {
            get
            {
                return _autoWidth;
            }
            set
            {
                _autoWidth = value;
            }
        }
        /// <summary>
        /// Gets or sets the width of the column.
        /// If default width is required, returns -1.
        /// </summary>
        public float Width
        {
            get
            {
                // Auto columns report -1 here even after a width has been computed; the computed
                // value is read through WidthInternal.
                return (_autoWidth)? -1: this._width;
            }
            set
            {
                // A positive width switches the column to fixed. A zero or negative value stores 0
                // and leaves the auto flag unchanged.
                _width = Math.Max(value, 0);
                if (_width > 0)
                    _autoWidth = false;
            }
        }
        public float RightSpacing
        {
            get
            {
                return _space;
            }
            set
            {
                _space = Math.Max(value, 0);
            }
        }
        /// <summary>
        /// The raw stored width, readable and writable whatever the auto flag says. WidthsCalculate
        /// writes computed widths here so that auto columns stay auto.
        /// </summary>
        internal float WidthInternal
        {
            get
            {
                return _width;
            }
            set
            {
                _width = Math.Max(value, 0);
            }
        }
        #endregion

        #region Internal Methods
        internal override void Read(RtfReader reader)
        {
        }
        internal override void Write(RtfWriter writer)
        {
            // Writes the stored width rather than Width, so an auto column emits its computed
            // width instead of -1.
            writer.WriteNumber("colw", _width);
        }
        internal override void Read(System.Xml.XmlReader reader)
        {
        }
        internal override void Write(System.Xml.XmlWriter writer)
        {
        }
        #endregion

        #region Overrided Methods
        /// <summary>
        /// Restores an auto-width column with no set width and a default right spacing.
        /// </summary>
        internal override void Reset()
        {
            base.Reset();
            _autoWidth = true;
            _space = 35.4f;
            _width = -1f;
        } 
        #endregion
    }
}
