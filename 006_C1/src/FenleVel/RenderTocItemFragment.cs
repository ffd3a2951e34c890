/*
 * Paragraph fragment for a table-of-contents entry that appends a page number after the entry text
 * when its owning RenderToc shows page numbers. The number comes from the hyperlink target's page
 * caption and falls back to the item's PageNumberTag. It is separated from the text either by a
 * tab that meets a right-aligned tab stop drawn with the TOC fill character, or by a space.
 * GetAdditionalHyperlinks and FindAdditionalHyperlink recompute the same delimiter and number
 * text, so their character offsets match what InternalBuildC1Text emitted.
 */
using System;
using System.Collections.Generic;

namespace C1.FenleVel
{
    /// <summary>
    /// Represents a <see cref="RenderTocItem"/> together with its 
    /// position on a page.
    /// </summary>
    public class RenderTocItemFragment : RenderParagraphFragment
    {
        /// <summary>
        /// Initializes a new instance of the RenderTocItemFragment.
        /// </summary>
        internal RenderTocItemFragment()
        {
        }
        
        internal RenderTocItemFragment(RenderObject ro)
            : base(ro)
        {
        }

        /// <summary>
        /// Both delimiters are one character long, which the pos + 1 offsets in the hyperlink
        /// methods rely on.
        /// </summary>
        private string GetPageNumberDelimiter()
        {
            if (PageNumbersAtRight)
                return "\t";
            else
                return " ";
        }
        /// <summary>
        /// A null caption (no hyperlink, no target, or no caption for this page) falls back to
        /// PageNumberTag.
        /// </summary>
        private string GetPageNumberText()
        {
            string s = null;
            if (this.RenderObject.Hyperlink != null && this.RenderObject.Hyperlink.LinkTarget != null)
                s = this.RenderObject.Hyperlink.LinkTarget.GetPageNoCaption(this.Page, this.Document);
            if (s == null)
                return this.RenderObject.PageNumberTag;
            return s;
        }

        internal override void InternalBuildC1Text(Util.C1TextBase c1Text, bool drawing)
        {
            base.InternalBuildC1Text(c1Text, drawing);

            if (this.PageNumbersAtRight)
            {
                // During generation the tab stop sits at the item's resolved child width when that
                // is known, otherwise at 0; after generation it sits at the fragment's inner
                // width.
                double pnrRight;
                if (this.Document.BusyState == BusyStateEnum.Generating)
                {
                    if (this.RenderObject.ResolvedInfo.HasDim(RefDim.ChildRight))
                        pnrRight = this.RenderObject.ResolvedInfo.ChildWidth;
                    else
                        pnrRight = 0.0;
                }
                else
                    pnrRight = this.InnerWidth;
                
                c1Text.TabPositions.Add(new Util.C1TextBase.TabPosition(pnrRight, TabAlignmentEnum.Right, this.RenderToc.FillChar));
            }

            if (this.ShowPageNumbers)
            {
                // In links-only mode the delimiter is added without a hyperlink, so only the
                // number is clickable.
                if (this.LinksOnPageNumbersOnly)
                {
                    c1Text.AddText(this.Document, this.GetPageNumberDelimiter(), this.RenderObject.Style,
                                null, Int32.MinValue, null, drawing);
                    c1Text.AddText(this.Document, this.GetPageNumberText(), this.RenderObject.Style,
                                null, Int32.MinValue, this.RenderObject.Hyperlink, drawing);
                }
                else
                {
                    c1Text.AddText(this.Document, this.GetPageNumberDelimiter() + this.GetPageNumberText(), this.RenderObject.Style,
                                null, Int32.MinValue, this.RenderObject.Hyperlink, drawing);
                }
            }
        }

        /// <summary>
        /// pos is the offset where the delimiter starts. For page text "12" at pos 30, links-only
        /// mode passes start 31 and length 2; otherwise the link also covers the delimiter, with
        /// start 30 and length 3.
        /// </summary>
        internal override void GetAdditionalHyperlinks(C1HyperlinkInfoCollection hyperlinks, Dictionary<RenderFragment, Util.C1TextBase> c1Texts, int pos)
        {
            if (this.ShowPageNumbers && this.RenderObject.Hyperlink != null)
            {
                if (this.LinksOnPageNumbersOnly)
                    this.AddHyperlinkInfo(hyperlinks, c1Texts, this.RenderObject.Hyperlink, pos + 1, this.GetPageNumberText().Length);
                else
                    this.AddHyperlinkInfo(hyperlinks, c1Texts, this.RenderObject.Hyperlink, pos, (this.GetPageNumberDelimiter() + this.GetPageNumberText()).Length);
            }
        }
        
        /// <summary>
        /// Uses the same ranges as GetAdditionalHyperlinks, and returns null when page numbers are
        /// hidden or the item has no hyperlink.
        /// </summary>
        internal override C1HyperlinkInfo FindAdditionalHyperlink(PointD pt, ref C1.FenleVel.Util.C1TextBase c1Text, int pos)
        {
            if (this.ShowPageNumbers && this.RenderObject.Hyperlink != null)
            {
                if (this.LinksOnPageNumbersOnly)
                    return this.CheckHyperlink(pt, this.RenderObject.Hyperlink, pos + 1, this.GetPageNumberText().Length, ref c1Text);
                else
                    return this.CheckHyperlink(pt, this.RenderObject.Hyperlink, pos, (this.GetPageNumberDelimiter() + this.GetPageNumberText()).Length, ref c1Text);
            }
            return null;
        }

#region ** properties

        private bool ShowPageNumbers 
        {
            get 
            {
                RenderToc rt = this.RenderToc;
                return (rt != null) && rt.ShowPageNumbers;
            }
        }
        /// <summary>
        /// True only when page numbers are also shown, so no right tab stop is added while they are
        /// hidden.
        /// </summary>
        private bool PageNumbersAtRight
        {
            get
            {
                RenderToc rt = this.RenderToc;
                return (rt != null) && rt.ShowPageNumbers && rt.PageNumbersAtRight;
            }
        }
        private bool LinksOnPageNumbersOnly
        {
            get
            {
                RenderToc rt = this.RenderToc;
                return (rt != null) && rt.LinksOnPageNumbersOnly;
            }
        }

        /// <summary>
        /// Gets the <see cref="RenderTocItem"/> represented by this <see cref="RenderTocItemFragment"/> object.
        /// </summary>
        public RenderTocItem RenderObject
        {
            get { return (RenderTocItem)base.RenderObject; }
        }

        /// <summary>
        /// Gets the <see cref="RenderToc"/> to which this <see cref="RenderTocItemFragment"/> belongs.
        /// </summary>
        public RenderToc RenderToc
        {
            get { return this.RenderObject.RenderToc; }
        }
#endregion        
    }
}
