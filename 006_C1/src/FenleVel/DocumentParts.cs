/*
 * Defines the parts of a print document that each hold a single render object taken from the
 * current page layout: page header, page footer, watermark and overlay. DocumentPart carries the
 * shared logic. It exposes its one content object as a container child and as a tree node. During
 * resolving it places fragments on a page by recording their page area and bounds, recursively
 * down the fragment tree. The resolving stack and current page are per-run state that
 * ClearTemporaryInfo drops. Subclasses pick the content and the page area: headers and footers use
 * the page's header or footer area, while watermark and overlay layers use the whole resolved page
 * and pin every child to its top-left corner.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace C1.FenleVel
{
    #region ** document part
    /// <summary>
    /// Base for a document part that owns at most one render object, Content; as a container it
    /// reports a count of 1 or 0 and answers only index 0, and as a tree node it has no parent or
    /// siblings.
    /// </summary>
    internal abstract class DocumentPart : IRenderObjectContainer, IDocumentPart, IDocumentTreeNode
    {
        C1PrintDocument _document;
		ResolvingStack _resolvingStack;
		/// <summary>
		/// Page the part is being resolved on; set through CurrentPage and cleared by
		/// ClearTemporaryInfo.
		/// </summary>
		ResolvedPage _currentPage;

        public DocumentPart(C1PrintDocument document)
        {
            _document = document;
        }
        /// <summary>
        /// Drops the per-run resolving stack and current page so a later run starts without them.
        /// </summary>
        protected internal virtual void ClearTemporaryInfo()
        {
            _resolvingStack = null;
            _currentPage = null;
        }

        /// <summary>
        /// Default auto-positioning leaves the page area and x, y as given and reports no new area
        /// and no width change; layers override this.
        /// </summary>
        protected virtual void GetChildAutoPos(RenderFragment rf, ref PageAreaBase pageArea, ref double x, ref double y, out bool newAreaStarted, out bool curPageAreaWidthChanged)
        {
            newAreaStarted = false;
            curPageAreaWidthChanged = false;
        }

        protected virtual ResolvedPage GetCurrentPage()
        {
            return _currentPage;
        }

        /// <summary>
        /// The base column is the whole current page; headers and footers narrow it to their own
        /// area.
        /// </summary>
        protected virtual PageAreaBase GetCurrentColumn()
        {
            return _currentPage;
        }

        /// <summary>
        /// Places a fragment and, recursively, its children at absolute page coordinates. Only a
        /// top-level fragment (no parent) gets its Bounds set and is added to the page's fragment
        /// list; children keep their own Bounds relative to the parent and only have their resolved
        /// info updated. ResolvingFinished runs after all children are placed.
        /// </summary>
        internal void PutFragment(RenderFragment rf, PageAreaBase pageArea, double leftOnPage, double topOnPage, double widthOnPage, double heightOnPage)
        {
            FragmentResolvedInfo fri = rf.RenderObject.ResolvedInfo;

            rf.RenderObject.Fragments.Add(rf);
            rf.PageArea = pageArea;
            if (rf.Parent == null)
            {
                rf.Bounds = new RectangleD(leftOnPage, topOnPage, widthOnPage, heightOnPage);
                rf.PageArea.Page.Fragments.Add(rf);
            }
            // Resolved info spans from (left, top) to (left + width, top + height), both corners
            // in the same page area.
            fri.SetLeftTop(pageArea, leftOnPage, topOnPage);
            fri.SetRightBottom(pageArea, leftOnPage + widthOnPage, topOnPage + heightOnPage);
            if (rf.HasChildren)
            {
                // Child offset example: a parent placed at (10, 20) with InnerLeft 2 and InnerTop
                // 3, and a child whose Bounds start at (5, 6), puts the child at (17, 29).
                double childLeft = rf.InnerLeft;
                double childTop = rf.InnerTop;
                foreach (RenderFragment child in rf.Children)
                {
                    PutFragment(child, pageArea,
                        leftOnPage + child.Bounds.Left + childLeft, topOnPage + child.Bounds.Top + childTop, child.Bounds.Width, child.Bounds.Height);
                }
            }
            rf.ResolvingFinished();
        }
        /// <summary>
        /// Lays out the fragment at the origin, then places it where its render object's resolved
        /// info already says, using the stored page area, left, top, width and height; the render
        /// object is marked finished only after the whole fragment tree is placed.
        /// </summary>
        internal void AcceptFragment(RenderFragment rf)
        {
            FragmentResolvedInfo fri = rf.RenderObject.ResolvedInfo;
            rf.PrepareLayout(0, 0);
            PutFragment(rf, fri.LeftTopPageArea, fri.Left, fri.Top, fri.Width, fri.Height);
            rf.RenderObject.ResolvingFinished();
        }
        /// <summary>
        /// Returns null when there is no content; otherwise resolves data binding with no data
        /// context, resets the resulting object's layout dimensions and clears MainFragmentInt
        /// before reading MainFragment.
        /// </summary>
        internal RenderFragment BuildFragmentOfContent()
        {
            RenderObject ro = Content;
            if (ro == null)
            {
                return null;
            }
            RenderObject ro2 = ro.ResolveDataBinding(null, null);
            ro2.ResetLayoutDimensions();
            ro2.MainFragmentInt = null;
            return ro2.MainFragment;
        }

        public C1PrintDocument Document { get { return _document; } }
        public ResolvedPage CurrentPage { get { return _currentPage; } set { _currentPage = value; } }
        #region IDocumentPart
        ResolvingStack IDocumentPart.ResolvingStack { get { return _resolvingStack; } set { _resolvingStack = value; } }
        void IDocumentPart.GetChildAutoPos(RenderFragment rf, ref PageAreaBase pageArea, ref double x, ref double y, 
            out bool newAreaStarted, out bool curPageAreaWidthChanged)
        {
            GetChildAutoPos(rf, ref pageArea, ref x, ref y, out newAreaStarted, out curPageAreaWidthChanged);
        }
        void IDocumentPart.AcceptFragment(RenderFragment rf)
        {
            AcceptFragment(rf);
        }
        /// <summary>
        /// Page actions are not carried out inside these parts: no page area is returned, no size
        /// change is reported, and a LayoutChange warning is added to the document.
        /// </summary>
        void IDocumentPart.DoPageActions(PageActions pageActions, PageAreaBase curPageArea, out PageAreaBase pageArea, out bool curPageAreaSizeChanged)
        {
            pageArea = null;
            curPageAreaSizeChanged = false;
            
            Document.AddWarning(GenerateErrorEnum.LayoutChange, null, Strings.DocumentTitle.Errors.DoLayoutChange);
        }
        /// <summary>
        /// Maps a resolved page to the part's area on its C1Page, as chosen by the subclass.
        /// </summary>
        PageArea IDocumentPart.GetPagePart(ResolvedPage resolvedPage)
        {
            return GetPagePart(resolvedPage.Page);
        }
        /// <summary>
        /// Neither page lookup is supported here; both always return null.
        /// </summary>
        ResolvedPage IDocumentPart.GetPageByPageNo(int pageNo)
        {
            return null;
        }
        ResolvedPage IDocumentPart.GetPageByPageIndex(int pageIndex)
        {
            return null;
        }
        ResolvedPage IDocumentPart.CurrentPage { get { return GetCurrentPage(); } }
        PageAreaBase IDocumentPart.CurrentColumn { get { return GetCurrentColumn(); } }
        #endregion
        public abstract PageArea GetPagePart(C1Page page);
        abstract public RenderObject Content { get; }
        
        #region IRenderObjectContainer
        /// <summary>
        /// The part is its own document part and has no owning render object.
        /// </summary>
        IDocumentPart IRenderObjectContainer.DocumentPart { get { return this; } }
        RenderObject IRenderObjectContainer.RenderObject { get { return null; } }
        int IRenderObjectContainer.RenderObjectCount { get { return Content != null ? 1 : 0; } }
        RenderObject IRenderObjectContainer.this[int index]
        {
            get
            {
                return index == 0 ? Content : null;
            }
        }
        int IRenderObjectContainer.IndexOfRenderObject(RenderObject ro)
        {
            return Content != ro ? -1 : 0;
        }
        void IRenderObjectContainer.CheckRenderObjectName(RenderObject ro, string newName)
        {
        }
        #endregion
        #region IDocumentTreeNode
        IDocumentTreeNode IDocumentTreeNode.Parent
        {
            get { return null; }
        }
        IDocumentTreeNode IDocumentTreeNode.Next
        {
            get { return null; }
        }
        IDocumentTreeNode IDocumentTreeNode.Prev
        {
            get { return null; }
        }
        /// <summary>
        /// Case-insensitive name match against the single content object; on a match the node
        /// returned is its main fragment, otherwise null.
        /// </summary>
        IDocumentTreeNode IDocumentTreeNode.GetChildByName(string childName)
        {
            RenderObject ro = Content;
            if (ro == null)
            {
                return null;
            }
            if (String.Compare(ro.Name, childName, true) != 0)
            {
                return null;
            }
            return ro.MainFragment;
        }
        /// <summary>
        /// Same as the name lookup, but matches on Id.
        /// </summary>
        IDocumentTreeNode IDocumentTreeNode.GetChildById(int childId)
        {
            RenderObject ro = Content;
            if (ro == null)
            {
                return null;
            }
            if (ro.Id != childId)
            {
                return null;
            }
            return ro.MainFragment;
        }
        #endregion
        #endregion
    }
    #region ** Document Title
    internal abstract class DocumentTitle : DocumentPart
    {
        public DocumentTitle(C1PrintDocument document)
            : base(document)
        {
        }
    }
    /// <summary>
    /// Header part: content is the current page layout's PageHeader, and its column and page part
    /// are the resolved page's Header area.
    /// </summary>
    internal class DocumentHeader : DocumentTitle
    {
        public DocumentHeader(C1PrintDocument document)
            : base(document)
        {
        }
        protected override PageAreaBase GetCurrentColumn()
        {
            return CurrentPage.Header;
        }
        public override PageArea GetPagePart(C1Page page)
        {
            return page.ResolvedPage.Header;
        }
        public override RenderObject Content
        {
            get
            {
                return Document.CurrentPageLayout.PageHeader;
            }
        }
    }
    /// <summary>
    /// Footer part: mirrors the header, using PageFooter and the page's Footer area.
    /// </summary>
    internal class DocumentFooter : DocumentTitle
    {
        public DocumentFooter(C1PrintDocument document)
            : base(document)
        {
        }
        protected override PageAreaBase GetCurrentColumn()
        {
            return CurrentPage.Footer;
        }
        public override PageArea GetPagePart(C1Page page)
        {
            return page.ResolvedPage.Footer;
        }
        public override RenderObject Content
        {
            get
            {
                return Document.CurrentPageLayout.PageFooter;
            }
        }
    }
    #endregion **Document Title
    #region ** layer

    /// <summary>
    /// Layer parts cover the whole page; every child fragment is positioned at the top-left of the
    /// current page's bounds, so content never flows into a new area.
    /// </summary>
    internal abstract class DocumentLayer : DocumentPart
    {
        public DocumentLayer(C1PrintDocument document)
            : base(document)
        {
        }

        protected override void GetChildAutoPos(RenderFragment rf, ref PageAreaBase pageArea, ref double x, ref double y,
            out bool newAreaStarted, out bool curPageAreaWidthChanged)
        {
            // Replaces whatever area the caller passed with the current page.
            pageArea = CurrentPage;
            x = pageArea.Bounds.X;
            y = pageArea.Bounds.Y;
            newAreaStarted = false;
            curPageAreaWidthChanged = false;
        }
    }
    /// <summary>
    /// Watermark part: content is the current page layout's Watermark, and it occupies the whole
    /// resolved page.
    /// </summary>
    internal class DocumentWatermark : DocumentLayer
    {
        public DocumentWatermark(C1PrintDocument document)
            : base(document)
        {
        }
        public override PageArea GetPagePart(C1Page page)
        {
            return page.ResolvedPage;
        }
        public override RenderObject Content
        {
            get
            {
                return Document.CurrentPageLayout.Watermark;
            }
        }
    }
    /// <summary>
    /// Overlay part: same as the watermark, but with the layout's Overlay.
    /// </summary>
    internal class DocumentOverlay : DocumentLayer
    {
        public DocumentOverlay(C1PrintDocument document)
            : base(document)
        {
        }
        public override PageArea GetPagePart(C1Page page)
        {
            return page.ResolvedPage;
        }
        public override RenderObject Content
        {
            get
            {
                return Document.CurrentPageLayout.Overlay;
            }
        }
    }
    #endregion ** layer


}
