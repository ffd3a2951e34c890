/*
 * Provides the shared base for exporters that write a print document, a PrintDocument or a list of
 * metafiles to another format. The provider accepts only such inputs. The exporter holds the
 * options (pagination, fixed positioning, opening the result) and the index of the page being
 * written, which the page tests, bounds lookups and text replacements all read. Layout values are
 * turned into the exporter's UnitType through a chain of GetUnitValue overloads that resolve
 * Document units and font-relative units before a 96 DPI conversion. Helpers also rebuild table
 * row and column grids from fragments, classify watermark and overlay fragments, and turn
 * hyperlinks into URLs or page bookmarks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;


namespace C1.FenleVel.Export
{
    /// <summary>
    /// Incapsulates all routines necessary to export the <see cref="C1PrintDocument"/>, C1PrintDocument.NativeMetafile, System.Drawing.Imaging.Metafile or PreviewPane preview into the specified document type. Intended for internal use.
    /// </summary>
    public abstract class ComplexExportProvider : ExportProvider 
    {
        /// <summary>
        /// Checks argument for can export provider to export.
        /// Or export provider can treat it like a some internal value or convert it with help of converter to some other value that will be export.
        /// </summary>
        /// <param name="obj">Checked object</param>
        /// <returns>True if can export</returns>
        public override bool CanExportObject(object obj)
        {
            // Null is rejected; accepted inputs are a C1PrintDocument, a PrintDocument, or what
            // Utils.ObjectIsMetafileList accepts, and anything else is refused.
            if (obj == null)
            {
                return false;
            }
            if (Utils.IsC1PrintDocument(obj) || obj is PrintDocument || Utils.ObjectIsMetafileList(obj, false))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks argument for can export provider to export.
        /// Or export provider can treat it like a some internal value or convert it with help of converter to some other value that will be export.
        /// </summary>
        /// <param name="documentType">Checked document type</param>
        /// <returns>True if can export</returns>
        public override bool CanExportType(Type documentType)
        {
            // Only the document type check applies here; PrintDocument and metafile lists are
            // accepted only through CanExportObject.
            return Utils.IsC1PrintDocumentType(documentType);
        }
    }
    /// <summary>
    /// Incapsulates all routines necessary to export the <see cref="C1PrintDocument"/>, C1PrintDocument.NativeMetafile, System.Drawing.Imaging.Metafile or PreviewPane preview into the specified document type. Intended for internal use.
    /// </summary>
    public abstract class ComplexExporter : Exporter
    {
        #region ** fields
        /// <summary>
        /// Backs OpenXmlDocument; false until set.
        /// </summary>
        private bool _openXmlDocument = false;
        private bool _fixedPositioning = false;
        /// <summary>
        /// Null means not set, so Paginated falls back to PaginatedAuto.
        /// </summary>
        private bool? _paginated = null;
        /// <summary>
        /// Zero-based index of the page being exported; InPage, GetRenderBounds,
        /// GetTableCellBounds, TextReplaces and BuildLinkURL read it.
        /// </summary>
        private int _pageIndex = 0;
        #endregion ** fields

        /// <summary>
        /// Creates an instance of the <see cref="ComplexExporter"/> class.
        /// </summary>
        public ComplexExporter()
        {
        }

        #region ** object model
        /// <summary>
        /// Unit type of the resulting document.
        /// </summary>
        internal abstract UnitTypeEnum UnitType {get;}
        /// <summary>
        /// Immediately create and open new Excel or Word or HTML document. Defaut value is false. If it false then new empty document in MemoryStream creates.
        /// </summary>
        public bool OpenXmlDocument
        {
            get { return _openXmlDocument; }
            set { _openXmlDocument = value; }
        }
        /// <summary>
        /// If value is true the document placed by pages. Defaut value is false for WordML, XLS, HTML and true for all other providers.
        /// </summary>
        public bool Paginated
        {
            // An unset value resolves to PaginatedAuto: false for a C1PrintDocument and true for
            // any other document.
            get { return (bool)(_paginated.HasValue ? _paginated.Value : PaginatedAuto); }
            set { _paginated = value; }
        }
        /// <summary>
        /// Determine behavior for Paginated option if it's not specified manually. Can be overrided in derived classes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        virtual protected bool PaginatedAuto
        {
            get
            {
                // True for any Document that is not a C1PrintDocument, including null.
                return !(Document is C1PrintDocument);
            }
        }
        /// <summary>
        /// If value is true the document has no wordwrap. Defaut value is false.
        /// </summary>
        public bool FixedPositioning
        {
            // Paginated output forces fixed positioning; the stored flag matters only when
            // Paginated is false.
            get { return Paginated || _fixedPositioning; }
            set { _fixedPositioning = value; }
        }
        #endregion ** object model

        #region ** implementation
        internal int PageCount
        {
            get
            {
                // For a C1PrintDocument the count is its Pages. Otherwise each Metafile item of an
                // enumerable document counts as one page, other items are skipped, and a
                // non-enumerable document gives 0.
                if (Utils.IsC1PrintDocument(Document))
                {
                    return Utils.AsC1PrintDocument(Document).Pages.Count;
                }
                int count = 0;
                IEnumerable ie = Document as IEnumerable;
                if (ie != null)
                {
                    foreach (object obj in ie)
                    {
                        if (obj is Metafile)
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
        }
        internal int PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }
        protected override void CopyPropertiesToOptionsForm(ExportOptionsFormBase f)
        {
            base.CopyPropertiesToOptionsForm(f);
            ComplexExporterOptionsForm f2 = (ComplexExporterOptionsForm)f;
            // The resolved values are written, so FixedPositioning shows true whenever Paginated
            // is true.
            f2.Paginated = Paginated;
            f2.FixedPositioning = FixedPositioning;
            f2.OpenXmlDocument = OpenXmlDocument;
        }
        protected override void CopyPropertiesFromOptionsForm(ExportOptionsFormBase f)
        {
            base.CopyPropertiesFromOptionsForm(f);
            ComplexExporterOptionsForm f2 = (ComplexExporterOptionsForm)f;
            // Reading back pins Paginated to an explicit value, so PaginatedAuto no longer applies
            // afterwards; Paginated is set before FixedPositioning, whose getter depends on it.
            Paginated = f2.Paginated;
            FixedPositioning = f2.FixedPositioning;
            OpenXmlDocument = f2.OpenXmlDocument;
        }
        /// <summary>
        /// Calls the overload with always false, so the page test applies only to paginated output.
        /// </summary>
        internal bool InPage(RenderObject ro)
        {
            return InPage(ro, false);
        }
        /// <summary>
        /// Returns false for null, RenderEmpty or an object without fragments. Unless always is set
        /// or the export is paginated, any laid-out object counts as on the page. Otherwise
        /// PageIndex must fall within its first-to-last fragment pages; for example, fragments on
        /// pages 1 to 3 include PageIndex 2 but not 4. With no LastFragment, only the first
        /// fragment's page matches.
        /// </summary>
        internal bool InPage(RenderObject ro, bool always)
        {
            if (ro == null || (ro is RenderEmpty) || ro.FirstFragment == null)
            {
                return false;
            }
            if (always || Paginated)
            {
                if (ro.LastFragment == null)
                {
                    if (_pageIndex != ro.FirstFragment.PageIndex)
                    {
                        return false;
                    }
                }
                else
                {
                    if (_pageIndex < ro.FirstFragment.PageIndex || _pageIndex > ro.LastFragment.PageIndex)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Whether the page with index pageIdx is in the output range.
        /// </summary>
        internal bool IsPageInRange(int pageIdx)
        {
            // Page indexes are zero-based but Range holds one-based numbers, hence pageIdx + 1:
            // index 0 is checked as page 1.
            return Range.Type == OutputRangeTypeEnum.All || Range.Contains(pageIdx + 1);
        }
        /// <summary>
        /// Whether a fragment of the object lies on a page of the output range.
        /// </summary>
        internal bool InRange(RenderObject ro)
        {
            // True as soon as any one fragment lands on a page in range; an object without
            // fragments is never in range.
            foreach (RenderFragment rf in ro.Fragments)
            {
                if (IsPageInRange(rf.PageIndex))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The objects that stand for ro in the generated document: its data-bound copies where it
        /// has any (they, not the original, are laid out), otherwise ro itself.
        /// </summary>
        internal static IEnumerable<RenderObject> WithCopies(RenderObject ro)
        {
            // Recurses, so copies of copies are followed down and only objects with no copies of
            // their own are yielded.
            if (ro.Copies == null)
            {
                yield return ro;
                yield break;
            }
            foreach (RenderObject roCopy in ro.Copies)
                foreach (RenderObject r in WithCopies(roCopy))
                    yield return r;
        }
        internal bool IsWatermarkOverlay(RenderFragment rf)
        {
            // Tests the outermost fragment, so any nested fragment of a watermark or overlay is
            // classified like its top parent. The render object matches against every page layout
            // of the document, either directly or through Original, the object it was copied from.
            rf = rf.TopParent;
            foreach (PageLayout pl in rf.Document.PageLayouts)
            {
                if (pl.Watermark == rf.RenderObject || pl.Overlay == rf.RenderObject)
                {
                    return true;
                }
                RenderObject orig = rf.RenderObject.Original;
                if (orig != null)
                {
                    if (orig == pl.Watermark || orig == pl.Overlay)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same test as IsWatermarkOverlay, restricted to watermarks.
        /// </summary>
        internal bool IsWatermark(RenderFragment rf)
        {
            rf = rf.TopParent;
            foreach (PageLayout pl in rf.Document.PageLayouts)
            {
                if (pl.Watermark == rf.RenderObject)
                {
                    return true;
                }
                RenderObject orig = rf.RenderObject.Original;
                if (orig != null)
                {
                    if (orig == pl.Watermark)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same test as IsWatermarkOverlay, restricted to overlays.
        /// </summary>
        internal bool IsOverlay(RenderFragment rf)
        {
            rf = rf.TopParent;
            foreach (PageLayout pl in rf.Document.PageLayouts)
            {
                if (pl.Overlay == rf.RenderObject)
                {
                    return true;
                }
                RenderObject orig = rf.RenderObject.Original;
                if (orig != null)
                {
                    if (orig == pl.Overlay)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Replaces page, date and link tags in sb. Page number and count default to PageIndex + 1
        /// and PageCount; for a C1PrintDocument with that page present they come from the page
        /// itself, so the document's own page numbering is kept.
        /// </summary>
        internal void TextReplaces(StringBuilder sb, C1Hyperlink link)
        {
            C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
            int pageIndex = PageIndex;
            int pageNo = 1 + pageIndex;
            int pageCount = PageCount;
            if (doc != null && pageIndex < pageCount)
            {
                pageNo = doc.Pages[pageIndex].PageNo;
                pageCount = doc.Pages[pageIndex].PageCount;
            }
            if (link != null)
            {
                // -1 marks that the link gives no page number, in which case [HyperlinkPageNo]
                // stays in the text.
                int hyperlinkPageNo = -1;
                if (link.LinkTarget is C1LinkTargetDocumentLocation)
                {
                    C1LinkTargetDocumentLocation ldl = (C1LinkTargetDocumentLocation)link.LinkTarget;
                    if (ldl.DocumentLocation != null && ldl.DocumentLocation.Page != null)
                    {
                        hyperlinkPageNo = ((C1LinkTargetDocumentLocation)link.LinkTarget).DocumentLocation.Page.PageNo;
                    }
                }
                else if (link.LinkTarget is C1LinkTargetPage)
                {
                    hyperlinkPageNo = ((C1LinkTargetPage)link.LinkTarget).PageNo;
                }
                if (hyperlinkPageNo != -1)
                {
                    sb.Replace(@"[HyperlinkPageNo]", hyperlinkPageNo.ToString());
                }
            }
            // Length before the [Page] and [Pages] replacement, used to detect that one of them
            // happened.
            int oldValue = sb.Length;
            string tagNotParsedP = @"[Page]";
            string tagNotParsedPs = @"[Pages]";
            sb.Replace(tagNotParsedPs, pageCount.ToString());
            sb.Replace(tagNotParsedP, pageNo.ToString());
            // When the length changed, " & ", "&" and double quotes are removed from the whole
            // text. For example, "Page " & [Page] on page 3 becomes "Page " & 3, then "Page "3,
            // then Page 3.
            if (oldValue != sb.Length)
            {
                sb.Replace(@" & ", @"");
                sb.Replace(@"&", @"");
                sb.Replace(@"""", @"");
            }
            string tagPageNo = @"[PageNo]";
            string tagPageCount = @"[PageCount]";
            // For a C1PrintDocument, the PageNo and PageCount tags use its own tag brackets
            // instead of square brackets.
            if (doc != null)
            {
                tagPageNo = doc.TagOpenParen + @"PageNo" + doc.TagCloseParen;
                tagPageCount = doc.TagOpenParen + @"PageCount" + doc.TagCloseParen;
            }
            sb.Replace(tagPageNo, pageNo.ToString());
            sb.Replace(tagPageCount, pageCount.ToString());
            // Both date tags get the current local short date and short time, separated by a
            // space.
            sb.Replace(@"[GeneratedDateTime]", DateTime.Now.ToShortDateString() + ' ' + DateTime.Now.ToShortTimeString());

            sb.Replace(@"[PrintedDateTime]", DateTime.Now.ToShortDateString() + ' ' + DateTime.Now.ToShortTimeString());
        }
        /// <summary>
        /// Turns a hyperlink into a fragment reference or a URL. Page targets go to
        /// GetExistPageBookmark with a one-based page number and a zero-based index. Document
        /// locations give a bookmark, or "#page" plus the page number. Everything else falls back
        /// to the link's PdfURL.
        /// </summary>
        internal virtual string BuildLinkURL(C1Hyperlink hlink)
        {
            C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
            int firstPageIndex = 1;
            // firstPageIndex and lastPageIndex hold one-based page numbers, 1 and PageCount.
            int lastPageIndex = PageCount;
            int curPageNo = 1 + PageIndex;
            if (hlink.LinkTarget is C1LinkTargetPage)
            {
                C1LinkTargetPage lp = (C1LinkTargetPage)hlink.LinkTarget;
                switch (lp.PageJumpType)
                {
                    case PageJumpTypeEnum.First:
                        return @"#" + GetExistPageBookmark(firstPageIndex, 0);
                    case PageJumpTypeEnum.Last:
                        // Last passes the page count as the number and PageCount - 1 as the index.
                        return @"#" + GetExistPageBookmark(lastPageIndex, PageCount - 1);
                    case PageJumpTypeEnum.Next:
                        // Relative jumps are clamped to the document: on index 3 (page 4) of 5
                        // pages, Next by 2 gives page min(6, 5) = 5 and index min(5, 4) = 4.
                        return @"#" + GetExistPageBookmark(Math.Min(curPageNo + lp.PageNo, lastPageIndex), Math.Min(PageIndex + lp.PageNo, PageCount - 1));
                    case PageJumpTypeEnum.Previous:
                        // Previous clamps at page 1 and index 0.
                        return @"#" + GetExistPageBookmark(Math.Max(curPageNo - lp.PageNo, firstPageIndex), Math.Max(PageIndex - lp.PageNo, 0));
                    case PageJumpTypeEnum.Absolute:
                        // An absolute target gives only a page number, so the index passed is -1.
                        return @"#" + GetExistPageBookmark(lp.PageNo, -1);
                }
            }
            if (hlink.LinkTarget is C1LinkTargetDocumentLocation)
            {
                C1LinkTargetDocumentLocation targetDocLoc = (C1LinkTargetDocumentLocation)hlink.LinkTarget;
                // jump to C1DocumentLocation
                if (targetDocLoc != null)
                {
                    if (targetDocLoc.Location != null)
                    {
                        int pageIndex = targetDocLoc.Location.PageIndex;
                        // The page number comes from the document's page at that index when there
                        // is a C1PrintDocument, otherwise index + 1.
                        curPageNo = doc != null ? doc.Pages[pageIndex].PageNo : pageIndex + 1;
                        return @"#" + GetExistPageBookmark(curPageNo, pageIndex);
                    }
                    else if (targetDocLoc.DocumentLocation != null)
                    {
                        // jump to DocumentLocation
                        if (targetDocLoc.DocumentLocation.Page != null)
                        {
                            return @"#page" + targetDocLoc.DocumentLocation.Page.PageNo;
                        }
                    }
                }
            }
            // Leading and trailing '#' are stripped before the URL and file checks; the http check
            // uses the untrimmed text.
            string link = hlink.PdfURL.Trim();
            string trimmedLink = link.Trim(new char[] { '#' });
            if (!IsUrlLink(trimmedLink))
            {
                if (IsFileLink(trimmedLink))
                {
                    // Existing local files get a file prefix, and text that looks like a host name
                    // (see IsHttpLink) gets an http prefix. Anything already URL-like, or matching
                    // neither test, is returned trimmed of spaces only.
                    return @"file:\\" + trimmedLink;
                }
                else if (IsHttpLink(link))
                {
                    return @"http:\\" + trimmedLink;
                }
            }
            return link;
        }

        /// <summary>
        /// The URL of a link (<see cref="BuildLinkURL"/>); null where there is no link, the link has
        /// no target or its URL is empty.
        /// </summary>
        internal string GetLinkUrl(C1Hyperlink hyperlink)
        {
            if (hyperlink == null || hyperlink.LinkTarget == null)
                return null;
            string url = BuildLinkURL(hyperlink);
            return string.IsNullOrEmpty(url) ? null : url;
        }

        /// <summary>
        /// URL-like means a known scheme prefix, or a trailing slash or web page extension; null or
        /// empty gives false.
        /// </summary>
        internal static bool IsUrlLink(string link)
        {
            if (link != null && link.Length > 0)
            {
                if (link.StartsWith(@"http:") || link.StartsWith(@"https:") || link.StartsWith(@"mailto:") || link.StartsWith(@"ftp:") || link.StartsWith(@"file:"))
                {
                    return true;
                }
                if (link.EndsWith(@"/") || link.EndsWith(@".htm") || link.EndsWith(@".html") || link.EndsWith(@".asp") || link.EndsWith(@".aspx"))
                {
                    return true;
                }
            }
            return false;
        }
        internal static bool IsHttpLink(string link)
        {
            if (link != null && link.Length > 0)
            {
                if (link.StartsWith(@"www."))
                {
                    return true;
                }
                if (link.EndsWith(@".com") || link.EndsWith(@".net") || link.EndsWith(@".biz") || link.EndsWith(@".info") || link.EndsWith(@".gov")
                    || link.EndsWith(@".org") || link.EndsWith(@".de") || link.EndsWith(@".ru") || link.EndsWith(@".it") || link.EndsWith(@".tw")
                    || link.EndsWith(@".fr") || link.EndsWith(@".jp"))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Touches the file system: true only when the text does not start with '#' and names a
        /// file that exists.
        /// </summary>
        internal static bool IsFileLink(string link)
        {
            if (link != null && link.Length > 0 && !link.StartsWith(@"#"))
            {
                if (File.Exists(link))
                {
                    return true;
                }
            }
            return false;
        }
        internal RectangleD GetRenderBounds(RenderObject ro)
        {
            return GetRenderBounds(ro, PageIndex);
        }
        /// <summary>
        /// Uses the first fragment of ro on the given page and converts its bounds to export units;
        /// returns Empty when ro is null, has no fragments or has none on that page.
        /// </summary>
        internal RectangleD GetRenderBounds(RenderObject ro, int pageIndex)
        {
            if (ro != null && ro.Fragments != null)
            {
                foreach (RenderFragment rf in ro.Fragments)
                {
                    if (rf.PageIndex== pageIndex)
                    {
                        RectangleD bounds = rf.Bounds;
                        // All four edges go through GetUnitValue(double), from the document's
                        // resolved unit to the export unit.
                        double left = GetUnitValue(bounds.Left);
                        double top = (float)GetUnitValue(bounds.Top);
                        double width = (float)GetUnitValue(bounds.Width);
                        double height = (float)GetUnitValue(bounds.Height);
                        return new RectangleD(left, top, width, height);
                    }
                }
            }
            return RectangleD.Empty;
        }
        internal RectangleD GetTableCellBounds(TableCell cell)
        {
            return GetTableCellBounds(cell, PageIndex);
        }
        /// <summary>
        /// Sums row and column sizes of the table's fragment on the page. Rows before the cell's
        /// span add to top until the span starts, span rows add to height, and the first row after
        /// the span ends the scan. For example, rows 3, 4, 5, 6 sized 10, 20, 30, 40 with a cell on
        /// rows 4 to 5 give top 10 and height 50. Columns work the same way for left and width.
        /// </summary>
        internal RectangleD GetTableCellBounds(TableCell cell, int pageIndex)
        {
            RenderTable rtbl = cell.Table;
            double width = 0;
            double height = 0;
            double top = 0;
            double left = 0;
            foreach (RenderTableFragment frt in rtbl.Fragments)
            {
                if (frt.PageIndex == pageIndex)
                {
                    for (int i = 0; i < frt.RowsOrdinals.Length; i++)
                    {
                        double rowHeight = GetUnitValue(frt.RowsSizes[i]);
                        int order = frt.RowsOrdinals[i];
                        if (order >= cell.Row && order <= cell.LastRow)
                        {
                            height += rowHeight;
                        }
                        else
                        {
                            if (height != 0)
                            {
                                break;
                            }
                            else
                            {
                                top += rowHeight;
                            }
                        }
                    }
                    for (int i = 0; i < frt.ColsOrdinals.Length; i++)
                    {
                        double colWidth = GetUnitValue(frt.ColsSizes[i]);
                        int order = frt.ColsOrdinals[i];
                        if (order >= cell.Col && order <= cell.LastCol)
                        {
                            width += colWidth;
                        }
                        else
                        {
                            if (width != 0)
                            {
                                break;
                            }
                            else
                            {
                                left += colWidth;
                            }
                        }
                    }
               }
            }
            // Each value is clamped to at least 0; with no fragment on the page all four stay 0.
            return new RectangleD(Math.Max(0, left), Math.Max(0, top), Math.Max(0, width), Math.Max(0, height));
        }
        /// <summary>
        /// Adds the rows (rows true) or columns of a table as laid out in the given fragments to
        /// ordinals, each once in the order met (a row or column repeated on several pages is taken
        /// once), with their sizes in the unit of the export; a row cut at a page end gets the height
        /// of its rest on the next page. Returns the first fragment that has a grid, or null.
        /// </summary>
        internal RenderTableFragment GetTableVectors(IEnumerable frags, bool rows, List<int> ordinals, Dictionary<int, double> sizes)
        {
            RenderTableFragment first = null;
            // sizes doubles as the set of vectors already seen, so a row repeated on later pages
            // is added once and keeps its first size.
            HashSet<int> split = new HashSet<int>(); // rows cut at a page end, to be continued
            foreach (object rf in frags)
            {
                RenderTableFragment tf = rf as RenderTableFragment;
                if (tf == null || tf.RowsOrdinals == null || tf.ColsOrdinals == null)
                    continue;
                if (first == null)
                    first = tf;
                int[] ords = rows ? tf.RowsOrdinals : tf.ColsOrdinals;
                for (int i = 0; i < ords.Length; i++)
                {
                    double size = GetUnitValue(rows ? tf.RowsSizes[i] : tf.ColsSizes[i]);
                    // Only the last row of a fragment split at the bottom counts as cut; it is
                    // remembered in split so the next fragment can add its rest.
                    bool cut = rows && tf.SplitByBottomRow && i == ords.Length - 1;
                    // Example: row 7 is 20 high at the bottom of one page and 15 high at the top
                    // of the next. The first fragment stores 20 and marks 7 as split; the second
                    // adds 15 for 35, and removing 7 from split stops any further addition.
                    if (!sizes.ContainsKey(ords[i]))
                    {
                        ordinals.Add(ords[i]);
                        sizes.Add(ords[i], size);
                    }
                    else if (rows && tf.SplitByTopRow && !cut && split.Remove(ords[i]))
                        sizes[ords[i]] += size; // the rest of a row cut on the page before
                    if (cut)
                        split.Add(ords[i]);
                }
            }
            return first;
        }
        /// <summary>
        /// Finds the first and last laid-out vector (index into ordinals) within a cell's span.
        /// </summary>
        internal static bool FindRange(List<int> ordinals, int first, int last, out int from, out int to)
        {
            // Returns false with from and to at -1 when nothing falls in the span. Matching
            // positions need not be contiguous: ordinals 2, 5, 3, 7 with span 3 to 5 give from 1
            // and to 2.
            from = -1;
            to = -1;
            for (int i = 0; i < ordinals.Count; i++)
            {
                if (ordinals[i] >= first && ordinals[i] <= last)
                {
                    if (from < 0)
                        from = i;
                    to = i;
                }
            }
            return from >= 0;
        }
        internal UnitTypeEnum GetUnitType(Unit unit)
        {
            // If reading Units throws, falls back to the document's DefaultUnit, or to Document
            // without a C1PrintDocument.
            try
            {
                return unit.Units;
            }
            catch
            {
            }
            C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
            if (doc != null)
            {
                return doc.DefaultUnit;
            }
            return UnitTypeEnum.Document;
        }
        /// <summary>
        /// Font-relative units (Em, Ex, LineSpacing) need a C1PrintDocument: the value is
        /// multiplied by the metric of the document style's font at screen vertical DPI, in the
        /// document's resolved unit. Other units, or no C1PrintDocument, go to the static
        /// conversion into UnitType.
        /// </summary>
        internal double GetUnitValue(UnitTypeEnum unitType, double value)
        {
            C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
            if (doc != null)
            {
                switch (unitType)
                {
                    case UnitTypeEnum.Em:
                    case UnitTypeEnum.Ex:
                    case UnitTypeEnum.LineSpacing:
                        return value * GraphicsUtils.GetFontMetric(doc.ResolvedUnit, GraphicsUtils.ScreenDpiY, doc.Style.Font, unitType);
                }
            }
            return GetUnitValue(unitType, UnitType, value);
        }
        /// <summary>
        /// Converts a raw layout number, taken to be in the document's ResolvedUnit (Document when
        /// there is no C1PrintDocument), into the export UnitType.
        /// </summary>
        internal double GetUnitValue(double value)
        {
            UnitTypeEnum UnitTypeFrom = UnitTypeEnum.Document;
            C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
            if (doc != null)
            {
                UnitTypeFrom = doc.ResolvedUnit;
            }
            return GetUnitValue(UnitTypeFrom, value);
        }
        /// <summary>
        /// Auto and non-absolute lengths return defaultValue. Before converting to UnitType, a
        /// Document unit is resolved to the document's LocationUnit if that is not Document, else
        /// to its DefaultUnit.
        /// </summary>
        internal double GetUnitValue(Unit unit, double defaultValue)
        {
            if (unit.IsAuto)
            {
                return defaultValue;
            }
            if (!(unit.AsUnit is LengthAbs))
            {
                return defaultValue;
            }
            UnitTypeEnum UnitTypeFrom = GetUnitType(unit);
            C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
            if (doc != null)
            {
                if (UnitTypeFrom == UnitTypeEnum.Document)
                {
                    if (doc is IDocumentLocation && ((IDocumentLocation)doc).LocationUnit != UnitTypeEnum.Document)
                    {
                        UnitTypeFrom = ((IDocumentLocation)doc).LocationUnit;
                    }
                    else
                    {
                        UnitTypeFrom = doc.DefaultUnit;
                    }
                }
                switch (UnitTypeFrom)
                {
                    case UnitTypeEnum.Em:
                    case UnitTypeEnum.Ex:
                    case UnitTypeEnum.LineSpacing:
                        return unit.Value * GraphicsUtils.GetFontMetric(doc.ResolvedUnit, GraphicsUtils.ScreenDpiY, doc.Style.Font, unit.Units);
                }
            }
            return GetUnitValue(unit, UnitTypeFrom, UnitType, defaultValue);
        }
        /// <summary>
        /// Converts to the document's ResolvedUnit instead of the export unit. The source unit
        /// computed from the document takes effect only when unit itself is in Document units,
        /// because the static overload prefers unit.Units otherwise.
        /// </summary>
        internal double GetDocumentUnitValue(Unit unit, double defaultValue)
        {
            UnitTypeEnum UnitTypeFrom = GetUnitType(unit);
            UnitTypeEnum UnitTypeTo = UnitTypeEnum.Document;
            C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
            if (doc != null)
            {
                if (doc is IDocumentLocation && ((IDocumentLocation)doc).LocationUnit != UnitTypeEnum.Document)
                {
                    UnitTypeFrom = ((IDocumentLocation)doc).LocationUnit;
                }
                else
                {
                    UnitTypeFrom = doc.DefaultUnit;
                }
                UnitTypeTo = doc.ResolvedUnit;
            }
            return GetUnitValue(unit, UnitTypeFrom, UnitTypeTo, defaultValue);
        }
        /// <summary>
        /// Conversion always runs at 96 DPI horizontally and vertically; a Document target is read
        /// as Pixel.
        /// </summary>
        internal static double GetUnitValue(UnitTypeEnum unitTypeFrom, UnitTypeEnum unitTypeTo, double value)
        {
            if (unitTypeFrom == UnitTypeEnum.Document)
            {
                unitTypeFrom = UnitTypeEnum.Document;
            }
            if (unitTypeTo == UnitTypeEnum.Document)
            {
                unitTypeTo = UnitTypeEnum.Pixel;
            }
            return Utils.ConvertUnits(value, unitTypeFrom, unitTypeTo, 96, 96);
        }
        /// <summary>
        /// Auto or non-absolute lengths give defaultValue; the unit's own Units take precedence
        /// over unitTypeFrom unless they are Document.
        /// </summary>
        internal static double GetUnitValue(Unit unit, UnitTypeEnum unitTypeFrom, UnitTypeEnum unitTypeTo, double defaultValue)
        {
            if (unit.IsAuto)
            {
                return defaultValue;
            }
            if (!(unit.AsUnit is LengthAbs))
            {
                return defaultValue;
            }
            if (unit.Units != UnitTypeEnum.Document)
            {
                unitTypeFrom = unit.Units;
            }
            return GetUnitValue(unitTypeFrom, unitTypeTo, unit.Value);
        }
                
        /// <summary>
        /// Returns true when every four-byte group in rc equals the first. Each group is read as
        /// blue, green, red, alpha, and the first differing group returns false. The bits are
        /// unlocked in finally on every path.
        /// </summary>
        internal static bool IsEmptyBitmap(Bitmap bmp, Rectangle rc)
        {
            BitmapData data = bmp.LockBits(rc, ImageLockMode.ReadOnly, bmp.PixelFormat);
            try
            {
                IntPtr iptr = data.Scan0;
                // Copies whole rows including stride: Height times Stride bytes.
                int len = data.Height * data.Stride;
                byte[] bytes = new byte[len];
                Marshal.Copy(iptr, bytes, 0, len);
                Color color = Color.Empty;
                for (int i = 0; i < len; i += 4)
                {
                    Color curColor = Color.FromArgb(bytes[i + 3], bytes[i + 2], bytes[i + 1], bytes[i]);
                    if (color == Color.Empty)
                    {
                        color = curColor;
                    }
                    else
                    {
                        if (color != curColor)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }
        #endregion ** implementation
    }
}
