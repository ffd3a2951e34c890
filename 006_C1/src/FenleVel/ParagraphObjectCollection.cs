using System;
using C1.FenleVel;
using System.Drawing;

namespace C1.FenleVel
{
    /// <summary>
    /// Represents abstract collection of <see cref="ParagraphObject"/> objects.
    /// </summary>
    public class ParagraphObjectCollection : OwnedCollection
    {
        #region ** ctor
        /// <summary>
        /// Parameterless form leaves the collection without an owner, so the RenderParagraph
        /// property returns null until one is set by the base class.
        /// </summary>
        internal ParagraphObjectCollection() { }
        /// <summary>
        /// The owner passed here is what RenderParagraph later casts back, so it must be a
        /// RenderParagraph or that property throws an invalid cast.
        /// </summary>
        internal ParagraphObjectCollection(ICollectionOwner owner)
            : base(owner)
        {
        }
        #endregion

        #region ** overrides

        /// <summary>
        /// Gets item type of collection.
        /// </summary>
        /// <returns>Paragraph object type.</returns>
        protected override Type GetItemType()
        {
            // The base class uses this type to decide which items it accepts, so only
            // ParagraphObject and its subclasses can be stored.
            return typeof(ParagraphObject);
        }

        #endregion

        #region ** object model

        /// <summary>
        /// Adds the specified <see cref="ParagraphObject"/> object to this collection.
        /// </summary>
        /// <param name="po"><see cref="ParagraphObject"/> to add.</param>
        /// <returns>The position into which the new element was inserted.</returns>
        public int Add(ParagraphObject po)
        {
            // Returns the index the base class reports for the inserted item, so callers can
            // address it through the indexer right away.
            return AddInt(po);
        }

        /// <summary>
        /// Removes the specified <see cref="ParagraphObject"/> object from this collection.
        /// </summary>
        /// <param name="po"><see cref="ParagraphObject"/> to remove.</param>
        public void Remove(ParagraphObject po)
        {
            // Removal goes through the base class so any owner bookkeeping done by AddInt is
            // undone symmetrically.
            RemoveInt(po);
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with the specified text and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddText(string text)
        {
            // Each AddText overload builds the item first and adds it last, so the returned object
            // is already in the collection and owned by it.
            ParagraphText pt = new ParagraphText(text);
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with the specified text and <see cref="Style"/> and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="style">A style of paragraph object that defines text formatting.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddText(string text, Style style)
        {
            ParagraphText pt = new ParagraphText(text);

            // Only the style's own non-inherited settings are copied into the item's style; the
            // passed style object is not attached, so later edits to it do not reach this text. A
            // null style is not guarded here, unlike AddHyperlink.
            pt.Style.AssignNonInheritedFrom(style);

            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with the specified text and font and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="font">A font.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddText(string text, System.Drawing.Font font)
        {
            ParagraphText pt = new ParagraphText(text, font);
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with the specified text and <see cref="System.Windows.Media.Color"/> and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="textColor">A text color.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddText(string text, System.Windows.Media.Color textColor)
        {
            ParagraphText pt = new ParagraphText(text, textColor);
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with the specified text and position it and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="textPosition">A text position here.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddText(string text, TextPositionEnum textPosition)
        {
            ParagraphText pt = new ParagraphText(text, textPosition);
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with the specified text, font and <see cref="System.Windows.Media.Color"/> and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="font">A font.</param>
        /// <param name="textColor">A text color.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddText(string text, System.Drawing.Font font, System.Windows.Media.Color textColor)
        {
            ParagraphText pt = new ParagraphText(text, font, textColor);
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with the specified text, font and position it and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="font">A font.</param>
        /// <param name="textPosition">A text position.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddText(string text, System.Drawing.Font font, TextPositionEnum textPosition)
        {
            ParagraphText pt = new ParagraphText(text, font, textPosition);
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with the specified text, <see cref="System.Windows.Media.Color"/> and position it and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="textColor">A text color.</param>
        /// <param name="textPosition">A text position.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddText(string text, System.Windows.Media.Color textColor, TextPositionEnum textPosition)
        {
            ParagraphText pt = new ParagraphText(text, textColor, textPosition);
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with the specified text, font, <see cref="System.Windows.Media.Color"/> and position it and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="font">A font.</param>
        /// <param name="textColor">A text color.</param>
        /// <param name="textPosition">A text position.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddText(string text, System.Drawing.Font font, System.Windows.Media.Color textColor, TextPositionEnum textPosition)
        {
            ParagraphText pt = new ParagraphText(text, font, textColor, textPosition);
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with <see cref="C1Hyperlink"/> hyperlink the specified text and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="anchorName">Anchor name to jump to.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddHyperlink(string text, string anchorName)
        {
            ParagraphText pt = new ParagraphText(text);
            // The hyperlink is set before Add, so the item joins the collection with its link
            // already in place.
            pt.Hyperlink = new C1Hyperlink(anchorName);
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with <see cref="C1Hyperlink"/> hyperlink the specified text and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="anchorName">Anchor name to jump to.</param>
        /// <param name="style"><see cref="Style"/> to apply to the text.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddHyperlink(string text, string anchorName, Style style)
        {
            ParagraphText pt = new ParagraphText(text);
            pt.Hyperlink = new C1Hyperlink(anchorName);
            // A null style is allowed here and simply leaves the item with its default style.
            if (style != null)
            {
                pt.Style.AssignNonInheritedFrom(style);
            }
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with <see cref="C1Hyperlink"/> hyperlink the specified text and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="target">Link target.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddHyperlink(string text, C1LinkTarget target)
        {
            ParagraphText pt = new ParagraphText(text);
            pt.Hyperlink = new C1Hyperlink(target);
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with <see cref="C1Hyperlink"/> hyperlink the specified text and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="target">Link target.</param>
        /// <param name="style"><see cref="Style"/> to apply to the text.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddHyperlink(string text, C1LinkTarget target, Style style)
        {
            ParagraphText pt = new ParagraphText(text);
            pt.Hyperlink = new C1Hyperlink(target);
            if (style != null)
            {
                pt.Style.AssignNonInheritedFrom(style);
            }
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with <see cref="C1Hyperlink"/> hyperlink the specified text and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="renderObject">Render object to jump to.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddHyperlink(string text, RenderObject renderObject)
        {
            ParagraphText pt = new ParagraphText(text);
            pt.Hyperlink = new C1Hyperlink(renderObject);
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphText"/> with <see cref="C1Hyperlink"/> hyperlink the specified text and adds it.
        /// </summary>
        /// <param name="text">Text to format.</param>
        /// <param name="paragraphObject">Paragraph object to jump to.</param>
        /// <returns>The new <see cref="ParagraphText"/> object.</returns>
        public ParagraphText AddHyperlink(string text, ParagraphObject paragraphObject)
        {
            ParagraphText pt = new ParagraphText(text);
            pt.Hyperlink = new C1Hyperlink(paragraphObject);
            Add(pt);
            return pt;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphImage"/> with <see cref="C1Hyperlink"/> hyperlink the specified image and adds it.
        /// </summary>
        /// <param name="image"><see cref="Image"/> to format.</param>
        /// <param name="anchorName">Anchor name to jump to.</param>
        /// <returns>The new <see cref="ParagraphImage"/> object.</returns>
        public ParagraphImage AddHyperlink(System.Drawing.Image image, string anchorName)
        {
            // Image overloads of AddHyperlink mirror the text ones but never take a style.
            ParagraphImage pi = new ParagraphImage(image);
            pi.Hyperlink = new C1Hyperlink(anchorName);
            Add(pi);
            return pi;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphImage"/> with <see cref="C1Hyperlink"/> hyperlink the specified image and adds it.
        /// </summary>
        /// <param name="image"><see cref="Image"/> to format.</param>
        /// <param name="target">Link target.</param>
        /// <returns>The new <see cref="ParagraphImage"/> object.</returns>
        public ParagraphImage AddHyperlink(System.Drawing.Image image, C1LinkTarget target)
        {
            ParagraphImage pi = new ParagraphImage(image);
            pi.Hyperlink = new C1Hyperlink(target);
            Add(pi);
            return pi;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphImage"/> with <see cref="C1Hyperlink"/> hyperlink the specified image and adds it.
        /// </summary>
        /// <param name="image"><see cref="Image"/> to format.</param>
        /// <param name="renderObject">Render object to jump to.</param>
        /// <returns>The new <see cref="ParagraphImage"/> object.</returns>
        public ParagraphImage AddHyperlink(System.Drawing.Image image, RenderObject renderObject)
        {
            ParagraphImage pi = new ParagraphImage(image);
            pi.Hyperlink = new C1Hyperlink(renderObject);
            Add(pi);
            return pi;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphImage"/> with <see cref="C1Hyperlink"/> hyperlink the specified image and adds it.
        /// </summary>
        /// <param name="image"><see cref="Image"/> to format.</param>
        /// <param name="paragraphObject">Paragraph object to jump to.</param>
        /// <returns>The new <see cref="ParagraphImage"/> object.</returns>
        public ParagraphImage AddHyperlink(System.Drawing.Image image, ParagraphObject paragraphObject)
        {
            ParagraphImage pi = new ParagraphImage(image);
            pi.Hyperlink = new C1Hyperlink(paragraphObject);
            Add(pi);
            return pi;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphImage"/> with the specified <see cref="Image"/> and adds it.
        /// </summary>
        /// <param name="image"><see cref="Image"/> to format.</param>
        /// <returns>The new <see cref="ParagraphImage"/> object.</returns>
        public ParagraphImage AddImage(System.Drawing.Image image)
        {
            ParagraphImage pi = new ParagraphImage(image);
            Add(pi);
            return pi;
        }

        /// <summary>
        /// Creates the <see cref="ParagraphImage"/> with the specified <see cref="Image"/> and adds it.
        /// </summary>
        /// <param name="imageName">Image name.</param>
        /// <returns>The new <see cref="ParagraphImage"/> object.</returns>
        public ParagraphImage AddImage(string imageName)
        {
            // The image is referenced by name here; how the name is resolved is left to
            // ParagraphImage.
            ParagraphImage pi = new ParagraphImage(imageName);
            Add(pi);
            return pi;
        }


        /// <summary>
        /// Creates the <see cref="ParagraphImage"/> with the specified <see cref="Image"/> and <see cref="Style"/> and adds it.
        /// </summary>
        /// <param name="image"><see cref="Image"/> to format.</param>
        /// <param name="style">A style of paragraph object that defines text formatting.</param>
        /// <returns>The new <see cref="ParagraphImage"/> object.</returns>
        public ParagraphImage AddImage(System.Drawing.Image image, Style style)
        {
            // Unlike AddText with a style, the style goes to the ParagraphImage constructor rather
            // than being copied after creation.
            ParagraphImage pi = new ParagraphImage(image, style);
            Add(pi);
            return pi;
        }

        #endregion

        #region ** indexer
        /// <summary>
        /// Gets <see cref="RenderParagraph"/> that owns this collection.
        /// </summary>
        public RenderParagraph RenderParagraph
        {
            get
            {
                // Direct cast: throws if the owner is some other ICollectionOwner, and yields null
                // when there is no owner.
                return (RenderParagraph)this.Owner;
            }
        }

        /// <summary>
        /// Gets or sets an object in the list at the specified index.
        /// </summary>
        public new ParagraphObject this[int index]
        {
            get { return (ParagraphObject)this.InnerList[index]; }
            // The setter writes straight into the inner list, so it skips whatever checks AddInt
            // applies, including the item type check.
            set { this.InnerList[index] = value; }
        }
        #endregion
    }
}
