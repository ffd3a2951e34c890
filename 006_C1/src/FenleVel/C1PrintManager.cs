/*
 * Prints a C1PrintDocument, a TalleRen report, a PrintDocument or an enumerable of pages by
 * driving a System.Drawing PrintDocument through its print events. Print attaches four handlers,
 * calls PrintDocument.Print and detaches them in a finally block. BeginPrint loads the page list
 * and the first page of Range. QueryPageSettings lays out the current page's metafile on the paper
 * before each page, and PrintPage draws it and moves to the next page. EndPrint drops the list.
 * The handlers share state through the _curr fields, so a page's layout from QueryPageSettings
 * must exist before its PrintPage runs.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;

using C1.FenleVel.Export;

namespace C1.FenleVel
{
	/// <summary>
	/// Enables printing of a <see cref="C1PrintDocument"/> or <b>TalleRen</b> object.
	/// </summary>
	public class C1PrintManager
	{
		/// <summary>
		/// Holds one of the four kinds the Document setter accepts, or null until it is set.
		/// </summary>
		object					_document;
		C1PrintOptions			_printOptions;
		OutputRange				_range;
		PrintDocument			_printDocument;
		/// <summary>
		/// Stays int.MaxValue until BeginPrint replaces it with Range.PageCount; PrintPage divides
		/// by it to report progress.
		/// </summary>
		int						_totalPageCount;
		int						_currPageNo;
		/// <summary>
		/// Page list from ExportUtil.GetPages, set only between BeginPrint and EndPrint; while it
		/// is null, _pageExists counts the pages of the C1PrintDocument instead.
		/// </summary>
		IList					_pages;
		int						_maxPageNumber;
		int						_currPageIdx;
		/// <summary>
		/// Metafile of the page being printed: loaded in QueryPageSettings, drawn in PrintPage,
		/// then set back to null.
		/// </summary>
		Metafile				_currPageMetafile;
		/// <summary>
		/// Placement and size of the page image on the paper, in the units ScaleClipMetafile
		/// converts as hundredths of an inch.
		/// </summary>
		RectangleF				_currPageRect = RectangleF.Empty;
		RectangleF				_currPrintableArea = RectangleF.Empty;
		LongOperationEventHandler _longOperation;
		ErrorEventHandler		_error;
		AdjustPrintPageEventHandler _adjustPrintPage;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1PrintManager"/> class.
		/// </summary>
		public C1PrintManager()
		{
			_document = null;
			_printOptions = new C1PrintOptions();
			_printDocument = new PrintDocument();
			_range = OutputRange.All;
			_totalPageCount = int.MaxValue;
		}

		/// <summary>
		/// Gets or sets a <see cref="C1PrintDocument"/> or <b>TalleRen</b> object to be printed.
		/// </summary>
		public object Document
		{
			get {
				return _document;
			}
			// Only the four listed kinds are accepted; anything else throws ArgumentException, and
			// so does null, because every 'is' test is false for null.
			set {
				if (value is C1PrintDocument)
				{
					_document = value;
				}
				else if (value is C1.TalleRen.TalleRen)
				{
					_document = value;
				}
				else if (value is PrintDocument)
				{
					_document = value;
				}
				else if (value is IEnumerable)
				{
					_document = value;
				}
				else
				{
					throw new ArgumentException();
				}
			}
		}

		/// <summary>
		/// Gets or sets options that define how a document is printed.
		/// </summary>
		public C1PrintOptions PrintOptions
		{
			get {
				return _printOptions;
			}
			set {
				_printOptions = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="OutputRange"/> representing a range of document pages to be printed.
		/// </summary>
		public OutputRange Range
		{
			get {
				return _range;
			}
			set {
				_range = value;
			}
		}


		/// <summary>
		/// Gets the printer name. 
		/// </summary>
		/// <remarks>
		/// If an end-user clicked the Cancel button of the Print dialog, the printer name is the value of the <see cref="PrinterSettings.PrinterName"/> property.
		/// </remarks>
		public string PrinterName
		{
			get {
				return _printDocument.PrinterSettings.PrinterName;
			}
		}

		/// <summary>
		/// Shows the Print dialog box.
		/// </summary>
		public void Print(PrinterSettings printerSettings)
		{
			Print(printerSettings, null);
		}

		/// <summary>
		/// Shows the Print dialog box.
		/// </summary>
		public void Print(PrinterSettings printerSettings, PageSettings defaultPageSettings)
		{
			#region printer/page setup handling
			// With null printerSettings, the printer and page settings already on _printDocument
			// are kept.
			if (printerSettings != null)
			{
				if (defaultPageSettings != null)
				{
					// When the page settings name a different printer, they are pointed at
					// printerSettings, so both refer to the same printer.
					if (defaultPageSettings.PrinterSettings.PrinterName != printerSettings.PrinterName)
					{
						defaultPageSettings.PrinterSettings = printerSettings;
					}
				}
				else
				{
					if (printerSettings.DefaultPageSettings.PrinterSettings.PrinterName != printerSettings.PrinterName)
					{
						printerSettings.DefaultPageSettings.PrinterSettings = printerSettings;
					}
				}

				_printDocument.PrinterSettings = printerSettings;
				if (defaultPageSettings != null)
				{
					_printDocument.DefaultPageSettings = defaultPageSettings;
				}
			}
			// StandardPrintController sends the pages straight to the printer.
			_printDocument.PrintController = new StandardPrintController();
			#endregion

			if (this._document is C1PrintDocument)
				_printDocument.DocumentName = ((C1PrintDocument)_document).DocumentInfo.Title;
			else if (this._document is C1.TalleRen.TalleRen)
				_printDocument.DocumentName = ((C1.TalleRen.TalleRen)_document).ReportName;

			// Handlers are attached on each call and removed in finally, so repeated Print calls
			// never leave a second copy subscribed.
			_printDocument.BeginPrint += new PrintEventHandler(_printDocument_BeginPrint);
			_printDocument.EndPrint += new PrintEventHandler(_printDocument_EndPrint);
			_printDocument.QueryPageSettings += new QueryPageSettingsEventHandler(_printDocument_QueryPageSettings);
			_printDocument.PrintPage += new PrintPageEventHandler(_printDocument_PrintPage);

			try {
				// Only C1PrintDocument and TalleRen documents carry UsageInfo, which is stamped
				// with the time and printer before printing starts.
				UsageInfo ui = null;
				if (this._document is C1PrintDocument)
					ui = ((C1PrintDocument)_document).UsageInfo;
				else if (this._document is C1.TalleRen.TalleRen)
					ui = ((C1.TalleRen.TalleRen)_document).C1Document.UsageInfo;

				if (ui != null)
				{
					ui.PrintedDateTime = DateTime.Now;
					ui.LastPrinterName = this._printDocument.PrinterSettings.PrinterName;
				}

				// do print
				_printDocument.Print();
			}
			catch (Exception ex) {
				// With an Error subscriber, the exception is reported and Print returns normally;
				// without one, it propagates unchanged.
				if (_error != null) {
					_error(this, new ErrorEventArgs(ex));
				}
				else {
					throw;
				}
			}
			finally {
				_printDocument.BeginPrint -= new PrintEventHandler(_printDocument_BeginPrint);
				_printDocument.EndPrint -= new PrintEventHandler(_printDocument_EndPrint);
				_printDocument.QueryPageSettings -= new QueryPageSettingsEventHandler(_printDocument_QueryPageSettings);
				_printDocument.PrintPage -= new PrintPageEventHandler(_printDocument_PrintPage);
			}
		}

		/// <summary>
		/// Occurs during a lengthy operation.
		/// </summary>
		/// <remarks>
		/// By intervening and handling the <b>LongOperation</b> event in client code, you 
		/// can implement support for <b>Cancel</b> button and progress bar.
		/// </remarks>
		public event LongOperationEventHandler LongOperation
		{
			add {
				_longOperation += value;
			}
			remove {
				_longOperation -= value;
			}
		}

		/// <summary>
		/// Occurs when an error happens during the print operation.
		/// </summary>
		/// <remarks>If an error is not handled, an exception will be raised.</remarks>
		public event ErrorEventHandler Error
		{
			add {
				_error += value;
			}
			remove {
				_error -= value;
			}
		}

		/// <summary>
		/// Occurs right before the page is printed.
		/// Allows modifying the scaling transform applied to the printed page.
		/// </summary>
		public event AdjustPrintPageEventHandler AdjustPrintPage
		{
			add {
				_adjustPrintPage += value;
			}
			remove {
				_adjustPrintPage -= value;
			}
		}


		/// <summary>
		/// Moves _currPageNo forward through Range until it names an existing page, stopping at
		/// _maxPageNumber or at page number 0, and reports whether the page it ends on exists. When
		/// it returns true, _currPageNo points at a printable page.
		/// </summary>
		private bool _validatePage()
		{
			while (!_pageExists(_currPageNo) && _currPageNo < _maxPageNumber && _currPageNo != 0)
			{
				_currPageNo = Range.GetNextPage(_currPageNo);
			}
			return _pageExists(_currPageNo);
		}

		/// <summary>
		/// Page numbers are 1-based: with 3 pages, numbers 1 to 3 exist and 0 or 4 do not. Without
		/// the cached list, the document must convert to a C1PrintDocument or an exception is
		/// thrown.
		/// </summary>
		private bool _pageExists(int pageNo)
		{
			if (_pages != null)
			{
				return pageNo > 0 && pageNo-1 < _pages.Count;
			}
			else
			{
				C1PrintDocument document = Utils.AsC1PrintDocument(_document);
				if (document != null)
				{
					return pageNo > 0 && pageNo-1 < document.Pages.Count;
				}
				throw new Exception(Strings.Export.ErrorUnknownDocType);
			}
		}

		/// <summary>
		/// Runs once before the first page and cancels the job when no page of Range exists.
		/// </summary>
		private void _printDocument_BeginPrint(object sender, PrintEventArgs e)
		{
			_pages = ExportUtil.GetPages(_document, out _maxPageNumber);
			_currPageNo = Range.GetFirstPage();
			_totalPageCount = Range.PageCount;
			_currPageIdx = 0;

			if (!_validatePage())
			{
				e.Cancel = true;
				return;
			}

			// Reports progress 0; a handler that sets Cancel stops the job before any page prints.
			if (_longOperation != null)
			{
				LongOperationEventArgs eArg = new LongOperationEventArgs(0, true);
				_longOperation(this, eArg);
				e.Cancel = eArg.Cancel;
			}
		}

		/// <summary>
		/// Clears the page cache and reports progress 1.
		/// </summary>
		private void _printDocument_EndPrint(object sender, PrintEventArgs e)
		{
			_pages = null;
			_maxPageNumber = 0;

			if (_longOperation != null)
			{
				LongOperationEventArgs eArg = new LongOperationEventArgs(1, true);
				_longOperation(this, eArg);
				e.Cancel = eArg.Cancel;
			}
		}

		/// <summary>
		/// Runs before each page, so layout and orientation are chosen page by page.
		/// </summary>
		private void _printDocument_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
		{
			if (!_validatePage())
			{
				e.Cancel = true;
				return;
			}

			_currPageMetafile = ExportUtil.GetPageMetafile(_currPageNo, _pages, _document);

			SizeF pageImageSize;
			RectangleF pageImagePrintableArea;
			// C1PrintDocument pages are laid out from their resolved page; other documents are
			// laid out from the metafile and the printer's page settings.
			if (Utils.IsC1PrintDocument(_document))
			{
				C1PrintDocument pd = Utils.AsC1PrintDocument(_document);
				ResolvedPage page = pd.Pages[_currPageNo-1].ResolvedPage;
				PrintingUtil.LayoutPage(page, UnitTypeEnum.InHs, 0, 0, out pageImageSize, out pageImagePrintableArea);
			}
			else
			{
				PrintingUtil.LayoutPage(_currPageMetafile, e.PageSettings, UnitTypeEnum.InHs, 0, 0, out pageImageSize, out pageImagePrintableArea);
			}

			SizeF paperSize = new SizeF(e.PageSettings.PaperSize.Width, e.PageSettings.PaperSize.Height);
			_currPrintableArea = e.PageSettings.PrintableArea;
			// In landscape, the paper size and printable area are turned by the angle derived from
			// the printer's LandscapeAngle before layout.
			if (e.PageSettings.Landscape)
			{
				PrintingUtil.RotatePaper(PrintingUtil.PaperRotationAngle(e.PageSettings.PrinterSettings.LandscapeAngle), ref paperSize, ref _currPrintableArea);
			}

			PointF loc;
			double pageScale;
			bool rotated;
			// LayoutPrintPage also receives PrintOptions and returns the page origin, the scale
			// and whether the page is turned; _currPageRect is the page size zoomed by that scale
			// at that origin.
			PrintingUtil.LayoutPrintPage(paperSize, _currPrintableArea, e.PageSettings.PrinterSettings.LandscapeAngle, pageImageSize, pageImagePrintableArea, PrintOptions, out loc, out pageScale, out rotated);
			_currPageRect = new RectangleF(loc, DrawingUtil.ZoomSize(pageImageSize, pageScale));
			// When the layout turns the page, this page's orientation is flipped so the printer
			// prints it the other way.
			if (rotated)
				e.PageSettings.Landscape = !e.PageSettings.Landscape;
		}

		private void _printDocument_PrintPage(object sender, PrintPageEventArgs e)
		{
			if (_longOperation != null)
			{
				// Progress is the share of pages already printed: the third page of 4
				// (_currPageIdx 2) reports 0.5.
				LongOperationEventArgs eArg = new LongOperationEventArgs((double)_currPageIdx/_totalPageCount, true);
				_longOperation(this, eArg);
				e.Cancel = eArg.Cancel;
			}

			bool handled = false;
			if (_adjustPrintPage != null)
			{
				// A handler may replace the printable area, which then applies to the drawing and
				// bounds below, and may set Handled to skip the default drawing.
				AdjustPrintPageEventArgs args = new AdjustPrintPageEventArgs(this, _currPageMetafile, _currPrintableArea, e);
				_adjustPrintPage(this, args);
				_currPrintableArea = args.PrintableArea;
				handled = args.Handled;
			}

			if (!handled)
			{
				if (!PrintOptions.PrintAsBitmap)
				{
					// Subtracting the printable area's origin treats the Graphics origin as the
					// top-left of the printable area: a page at x=50 with a printable area at x=25
					// is drawn at x=25.
					_currPageRect.Offset(-_currPrintableArea.X, -_currPrintableArea.Y);
					e.Graphics.DrawImage(_currPageMetafile, _currPageRect);
				}
				else
				{
					// The bitmap is already clipped to the printable area, so it is drawn at the
					// origin at that area's size and disposed after drawing.
					RectangleF rc = new RectangleF(0,0, _currPrintableArea.Width, _currPrintableArea.Height);

					using (Image scaledMetafile = ScaleClipMetafile(e.Graphics)) 
					{
						e.Graphics.DrawImage(scaledMetafile, rc);
					}

				}
			}

			if (PrintOptions.DrawPrintableAreaBounds)
			{
				// The bounds use the option pen, or black when none is set, with the size rounded
				// to whole units.
				Rectangle rc = new Rectangle(0,0,(int)Math.Round(_currPrintableArea.Width), (int)Math.Round(_currPrintableArea.Height));
				e.Graphics.DrawRectangle(PrintOptions.PrintableAreaBoundsPen ?? Pens.Black, rc);
			}

			// Advances to the next existing page of Range; HasMorePages becomes false once none is
			// left, which ends the job.
			_currPageMetafile = null;
			_currPageNo = Range.GetNextPage(_currPageNo);
			e.HasMorePages = _validatePage();
			_currPageIdx++;
		}

		/// <summary>
		/// Renders the page metafile to a bitmap at the printer's resolution, converting
		/// _currPageRect from hundredths of an inch to pixels. It then copies the part covered by
		/// the printable area into a second bitmap, which is returned to the caller. Example: a
		/// page 850 wide at 300 dpi becomes 2550 pixels, and a printable area starting at x=25 is
		/// cut from pixel 75.
		/// </summary>
		private Image ScaleClipMetafile(Graphics targetGraphics)
		{
			Size size = new Size((int)Math.Round(_currPageRect.Width * targetGraphics.DpiX / 100f),
				(int)Math.Round(_currPageRect.Height * targetGraphics.DpiY / 100f));
			Bitmap img = new Bitmap(size.Width, size.Height);
			img.SetResolution(targetGraphics.DpiX, targetGraphics.DpiY);
			using (Graphics g = Graphics.FromImage(img))
			{
				g.PageUnit = GraphicsUnit.Pixel;
				g.DrawImage(_currPageMetafile, new Rectangle(0,0,size.Width,size.Height));
			}

			RectangleF rc = new RectangleF(
				_currPrintableArea.X * targetGraphics.DpiX / 100f,
				_currPrintableArea.Y * targetGraphics.DpiY / 100f,
				_currPrintableArea.Width * targetGraphics.DpiX / 100f,
				_currPrintableArea.Height * targetGraphics.DpiY / 100f);
			Bitmap nimg = new Bitmap((int)Math.Round(rc.Width), (int)Math.Round(rc.Height));
			nimg.SetResolution(targetGraphics.DpiX, targetGraphics.DpiY);
			using (Graphics g = Graphics.FromImage(nimg))
			{
				g.PageUnit = GraphicsUnit.Pixel;
				g.DrawImage(img, new RectangleF(0,0,rc.Width,rc.Height), rc, GraphicsUnit.Pixel);
			}
			// The full-page bitmap is needed only for the copy and is released before returning.
			img.Dispose();

			return nimg;
		}
	}
}
