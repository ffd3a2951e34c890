/*
 * Adapts a report to the .NET printing pipeline and also exposes its rendered page images as a
 * read-only bound list. UpdatePrintDocFromLayout copies the report's layout into
 * DefaultPageSettings. UpdateLayoutFromPrintDoc copies back whatever was changed on the document
 * and reports whether the layout is now dirty. When printing starts, OnBeginPrint pulls those
 * settings back, re-renders if needed, rebuilds _pages and clamps the page range to _currPage and
 * _lastPage. OnPrintPage then draws one image per call and advances _currPage, and whether anyone
 * subscribes to ListChanged decides if a cancelled print also cancels the owning report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;

namespace C1.TalleRen
{
    internal class PrintDoc : PrintDocument, IBindingList
    {
        /// <summary>
        /// Backing delegate for ListChanged; whether it is null also decides if a cancelled print
        /// sets the owner report's Cancel flag.
        /// </summary>
        ListChangedEventHandler _listChanged;

        internal TalleRen _ownerReport;
        /// <summary>
        /// Index into _pages of the next page OnPrintPage draws; OnBeginPrint resets it at the
        /// start of each run.
        /// </summary>
        internal int _currPage;
        /// <summary>
        /// Inclusive index of the final page to print; it is -1 when there are no pages.
        /// </summary>
        internal int _lastPage;
        /// <summary>
        /// Page images from the layout, one Image per page; they back both printing and the IList
        /// view, and OnBeginPrint disposes them when it re-renders.
        /// </summary>
        internal ArrayList _pages;

        internal PrintDoc(TalleRen report)
        {
            _ownerReport = report;
            // Images are built right away, so the IList members have a list to read before any
            // print run.
            _pages = _ownerReport._layout.CreatePageImages();
        }

        /// <summary>
        /// Pushes name, paper, orientation and margins from the layout into DefaultPageSettings,
        /// the reverse direction of UpdateLayoutFromPrintDoc.
        /// </summary>
        internal void UpdatePrintDocFromLayout()
        {
            this.DocumentName = _ownerReport.ReportName;
            Layout layout = _ownerReport._layout;
            if (layout.PaperSize != PaperKind.Custom)
            {
                // A standard paper kind is looked up in the printer's own PaperSizes list; if none
                // matches, the current paper size is left unchanged.
                foreach (PaperSize item in PrinterSettings.PaperSizes)
                {
                    if (item.Kind == layout.PaperSize)
                    {
                        base.DefaultPageSettings.PaperSize = item;
                        break;
                    }
                }
            }
            else
            {
                if (layout.CustomHeight > 0 && layout.CustomWidth > 0)
                {
                    // The layout size is divided by 1440 and scaled by 100 into the hundredths of
                    // an inch that PaperSize expects; e.g. a CustomWidth of 12240 gives 12240 /
                    // 1440 * 100 = 850, i.e. 8.5 inches, and the cast truncates any fraction.
                    double w = layout.CustomWidth / 1440d * 100;
                    double h = layout.CustomHeight / 1440d * 100;
                    base.DefaultPageSettings.PaperSize = new PaperSize("Custom", (int)w, (int)h);
                }
                else if (PrinterSettings.IsValid)
                {
                    // With no custom dimensions, the printer's own default paper is used, but only
                    // when PrinterSettings is valid; otherwise nothing changes.
                    base.DefaultPageSettings.PaperSize = PrinterSettings.DefaultPageSettings.PaperSize;
                }
            }
            switch (layout.Orientation)
            {
                case OrientationEnum.Portrait:
                    base.DefaultPageSettings.Landscape = false;
                    break;
                case OrientationEnum.Landscape:
                    base.DefaultPageSettings.Landscape = true;
                    break;
                case OrientationEnum.Auto:
                    // Auto picks landscape only when the layout page is wider than it is tall, so
                    // a square page stays portrait.
                    SizeF sz = layout.PageSize;
                    base.DefaultPageSettings.Landscape = sz.Width > sz.Height;
                    break;
            }
            // Margins go through GetDocumentMargins so both sync directions share one conversion.
            base.DefaultPageSettings.Margins = GetDocumentMargins();
        }

        /// <summary>
        /// Copies document changes back into the layout and returns true when the layout was
        /// already dirty or any value changed, which makes OnBeginPrint re-render.
        /// </summary>
        internal bool UpdateLayoutFromPrintDoc()
        {
            Layout layout = _ownerReport._layout;
            bool fDirty = layout._layoutDirty;

            if (_ownerReport.ReportName != this.DocumentName)
            {
                fDirty = true;
                _ownerReport.ReportName = this.DocumentName;
            }

            Margins margin = base.DefaultPageSettings.Margins;
            // Margins are compared in truncated hundredths of an inch, so a layout margin
            // differing by less than one unit is not a change; when they differ, each value is
            // multiplied by 14.4 back into layout units, e.g. 100 becomes 1440.
            if (!margin.Equals(GetDocumentMargins()))
            {
                fDirty = true;
                layout._marginLeft = (double)margin.Left * 14.4;
                layout._marginRight = (double)margin.Right * 14.4;
                layout._marginTop = (double)margin.Top * 14.4;
                layout._marginBottom = (double)margin.Bottom * 14.4;
            }

            // An Auto orientation is left alone, because UpdatePrintDocFromLayout derives it from
            // the page shape each time.
            if (layout.Orientation != OrientationEnum.Auto)
            {
                OrientationEnum orientation = base.DefaultPageSettings.Landscape ? OrientationEnum.Landscape : OrientationEnum.Portrait;
                if (layout.Orientation != orientation)
                {
                    fDirty = true;
                    layout.Orientation = orientation;
                }
            }

            // When the printer reports no paper sizes, the layout's paper size is left untouched.
            if (PrinterSettings.PaperSizes.Count > 0)
            {
                PaperKind pk = base.DefaultPageSettings.PaperSize.Kind;
                PaperKind pk2 = PrinterSettings.DefaultPageSettings.PaperSize.Kind;
                // A Custom layout with zero width and height follows the printer default, so the
                // document's kind is adopted only when it differs from that default; e.g. printer
                // default Letter and document Letter leave the layout Custom, while document A4
                // turns the layout to A4.
                bool useDefaultPaperSize = layout.PaperSize == PaperKind.Custom &&
                    layout.CustomHeight == 0 && layout.CustomWidth == 0;
                if (!useDefaultPaperSize || pk != pk2)
                {
                    if (layout.PaperSize != pk)
                    {
                        fDirty = true;
                        layout.PaperSize = pk;
                    }
                }
            }
            return fDirty;
        }

        /// <summary>
        /// Raises ListChanged with the given change; any exception thrown by a handler is swallowed
        /// and never reaches the caller.
        /// </summary>
        internal void OnListChanged(ListChangedType lct, int newIndex, int oldIndex)
        {
            if (_listChanged != null)
            {
                try
                {
                    _listChanged(this, new ListChangedEventArgs(lct, newIndex, oldIndex));
                }
                catch
                {
                    // don't report exceptions
                }
            }
        }

        /// <summary>
        /// Converts layout margins by dividing by 14.4 and truncating, e.g. 1440 gives 100, one
        /// inch in Margins' hundredths.
        /// </summary>
        Margins GetDocumentMargins()
        {
            Layout layout = _ownerReport._layout;
            Margins margin = new Margins((int)(layout._marginLeft / 14.4), (int)(layout._marginRight / 14.4),
                (int)(layout._marginTop / 14.4), (int)(layout._marginBottom / 14.4));
            return margin;
        }

        /// <summary>
        /// Asks the report whether it or any of its subreports needs rendering again.
        /// </summary>
        bool IsDirty(TalleRen report)
        {
            return report.IsReportOrAnySubReportDirty();
        }

        /// <summary>
        /// Returns the page bounds shifted so drawing starts at the physical corner of the sheet
        /// rather than the printable area's origin; the physical offset in device pixels is divided
        /// by pixels per inch and multiplied by 100, e.g. 50 pixels at 600 dpi gives about 8.3,
        /// truncated to 8.
        /// </summary>
        System.Drawing.Rectangle GetPhysicalPageBounds(PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            IntPtr hdc = g.GetHdc();
            double pixelsPerInch_x = C1.Util.Win.Win32.GetDeviceCaps(hdc, (int)C1.Util.Win.LogPixel.LOGPIXELSX);
            double pixelsPerInch_y = C1.Util.Win.Win32.GetDeviceCaps(hdc, (int)C1.Util.Win.LogPixel.LOGPIXELSY);
            Double xOffset = C1.Util.Win.Win32.GetDeviceCaps(hdc, (int)C1.Util.Win.DeviceCap.PHYSICALOFFSETX) / pixelsPerInch_x * 100;
            Double yOffset = C1.Util.Win.Win32.GetDeviceCaps(hdc, (int)C1.Util.Win.DeviceCap.PHYSICALOFFSETY) / pixelsPerInch_y * 100;
            // The device context must be released before the Graphics object is used for drawing
            // again.
            g.ReleaseHdc(hdc);
            System.Drawing.Rectangle rc = e.PageBounds;
            rc.Offset((int)(-xOffset), (int)(-yOffset));
            return rc;
        }

        #region overrides

        /// <summary>
        /// Prepares a print run: syncs document settings into the layout, re-renders when nothing
        /// is rendered yet or anything changed, then rebuilds the page images and the page range.
        /// </summary>
        protected override void OnBeginPrint(PrintEventArgs e)
        {
            // This runs first so document changes reach the layout before the re-render decision
            // is made.
            bool layoutChanged = UpdateLayoutFromPrintDoc();
            if (_ownerReport._layout._doc == null || _ownerReport._layout._doc.Pages.Count <= 0 ||
                layoutChanged || IsDirty(_ownerReport))
            {
                _ownerReport.Render();
                // Old images are disposed only after a Render and only on this path, while _pages
                // is reassigned below in every case.
                if (_pages != null)
                {
                    foreach (Image img in _pages)
                    {
                        img.Dispose();
                    }
                }
            }
            _pages = _ownerReport._layout.CreatePageImages();
            // An empty page list cancels the print run.
            if (_pages == null || _pages.Count == 0)
                e.Cancel = true;

            _currPage = 0;
            _lastPage = (_pages != null ? _pages.Count : 0) - 1;

            // PrinterSettings pages are 1-based and become 0-based indexes clamped to the
            // available pages; e.g. with 10 pages and SomePages 3 to 20, _currPage is 2 and
            // _lastPage 9.
            PrintRange pr = this.PrinterSettings.PrintRange;
            switch (pr)
            {
                // Selection prints exactly one page, the one at FromPage, or the first page when
                // FromPage is below 1.
                case PrintRange.Selection:
                    _currPage = _lastPage = Math.Max(_currPage, PrinterSettings.FromPage - 1);
                    break;
                case PrintRange.SomePages:
                    _currPage = Math.Max(_currPage, PrinterSettings.FromPage - 1);
                    _lastPage = Math.Min(_lastPage, PrinterSettings.ToPage - 1);
                    break;
            }
            base.OnBeginPrint(e);

            // With no ListChanged subscriber, a cancelled start also cancels the owning report.
            if (e.Cancel && _listChanged == null)
            {
                _ownerReport.Cancel = true;
            }
        }

        protected override void OnEndPrint(PrintEventArgs e)
        {
            base.OnEndPrint(e);

            // Cancellation reaches the report by the same rule as in OnBeginPrint.
            if (e.Cancel && _listChanged == null)
            {
                _ownerReport.Cancel = true;
            }

            // reset print print range to default (allow print all pages):
            this.PrinterSettings.PrintRange = PrintRange.AllPages;
        }

        /// <summary>
        /// Draws the page at _currPage stretched over the physical page bounds, or a black margin
        /// rectangle when the index is past the images, then advances _currPage.
        /// </summary>
        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            System.Drawing.Rectangle rcPageBounds = GetPhysicalPageBounds(e);
            if (_pages != null && _currPage < _pages.Count)
            {
                e.Graphics.DrawImage((Image)_pages[_currPage], rcPageBounds);
            }
            else
            {
                e.Graphics.DrawRectangle(Pens.Black, e.MarginBounds);
            }

            // Computed before the increment, so with _currPage 2 and _lastPage 3 this call prints
            // page 2 and one more call prints page 3.
            e.HasMorePages = (_pages != null && _currPage < _lastPage);
            _currPage++;

            base.OnPrintPage(e);

            if (e.Cancel && _listChanged == null)
            {
                _ownerReport.Cancel = true;
            }

            // A cancel from the event or on the report ends the run after this page.
            if (e.Cancel || _ownerReport.Cancel)
                e.HasMorePages = false;
        }

        #endregion

        #region IBindingList

        /// <summary>
        /// Subscribing here also stops print cancellation from reaching the owner report.
        /// </summary>
        public event ListChangedEventHandler ListChanged
        {
            add { _listChanged += value; }
            remove { _listChanged -= value; }
        }

        /// <summary>
        /// The list is read-only: editing, adding, removing, sorting, indexing and searching are
        /// all unsupported.
        /// </summary>
        bool IBindingList.AllowEdit
        {
            get { return false; }
        }

        bool IBindingList.AllowNew
        {
            get { return false; }
        }

        bool IBindingList.AllowRemove
        {
            get { return false; }
        }

        bool IBindingList.IsSorted
        {
            get { return false; }
        }

        bool IBindingList.SupportsSorting
        {
            get { return false; }
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get { return null; }
        }

        ListSortDirection IBindingList.SortDirection
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Change notifications are raised through OnListChanged.
        /// </summary>
        bool IBindingList.SupportsChangeNotification
        {
            get { return true; }
        }

        bool IBindingList.SupportsSearching
        {
            get { return false; }
        }

        void IBindingList.AddIndex(PropertyDescriptor prop)
        {
            throw new NotSupportedException();
        }

        int IBindingList.Find(PropertyDescriptor prop, object key)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveIndex(PropertyDescriptor prop)
        {
            throw new NotSupportedException();
        }

        object IBindingList.AddNew()
        {
            throw new NotSupportedException();
        }

        void IBindingList.ApplySort(PropertyDescriptor prop, ListSortDirection dir)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Succeeds without effect, since the list is never sorted.
        /// </summary>
        void IBindingList.RemoveSort()
        {
            // do nothing
        }

        // ** IEnumerable, IList, ICollection

        int ICollection.Count
        {
            // Count and the other read members forward to _pages, so they reflect the images from
            // the constructor or the latest OnBeginPrint.
            get { return _pages.Count; }
        }
        bool ICollection.IsSynchronized
        {
            get { return _pages.IsSynchronized; }
        }
        object ICollection.SyncRoot
        {
            get { return _pages.SyncRoot; }
        }
        void ICollection.CopyTo(Array arr, int count)
        {
            _pages.CopyTo(arr, count);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _pages.GetEnumerator();
        }
        /// <summary>
        /// Items can be read by index but never replaced.
        /// </summary>
        object IList.this[int index]
        {
            get { return _pages[index]; }
            set { throw new NotSupportedException(); }
        }
        bool IList.IsFixedSize
        {
            get { return false; }
        }
        bool IList.IsReadOnly
        {
            get { return true; }
        }
        bool IList.Contains(object value)
        {
            return _pages.Contains(value);
        }
        int IList.IndexOf(object value)
        {
            return _pages.IndexOf(value);
        }
        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }
        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }
        void IList.Clear()
        {
            throw new NotSupportedException();
        }
        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }
        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
