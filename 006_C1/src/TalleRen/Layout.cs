using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Resources;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using C1.Util;
using C1.FenleVel;
using C1.TalleRen.Design;
using C1.TalleRen.Util;
using C1.FenleVel.Util;
using System.IO.Packaging;

namespace C1.TalleRen
{
	/// <summary>
	/// Indicates the layout of the report.
	/// </summary>
	[
		TypeConverter(typeof(ExpandableObjectConverter)), 
		Editor(typeof(LayoutEditor), typeof(System.Drawing.Design.UITypeEditor)), 
		DefaultProperty("Width"), 
		Guid("8F88A544-0027-4aa2-A8FE-93E45949DF4E"), 
		ClassInterface(ClassInterfaceType.AutoDual)
	]
	public class Layout
    {
        #region Fields (111)

        // section	
        internal double _width = 9360.0;	
        internal double _marginLeft = 1440.0;	
        internal double _marginTop = 1440.0;	
        internal double _marginRight = 1440.0;	
        internal double _marginBottom = 1440.0;	
        internal OrientationEnum _orientation = OrientationEnum.Auto;	
        internal int _columns = 1;	
        internal ColumnLayoutEnum _columnLayout = ColumnLayoutEnum.Down;	
        internal PaperKind _paperSize = PaperKind.Custom;	
        internal HdrFtrEnum _pageHeader;	
        internal HdrFtrEnum _pageFooter;	
        internal PictureHolder _pic;	
        internal PictureAlignEnum _picAlign = PictureAlignEnum.CenterMiddle;
        internal PictureScaleEnum _picScale = PictureScaleEnum.Clip;
        internal PictureShowEnum _picShow;
        internal double _customPageWidth = 0;	
        internal double _customPageHeight = 0;	
        internal double _labelSpacingX = 0;	
        internal double _labelSpacingY = 0;	
        internal TalleRen _ownerReport = null;	
        internal ArrayList _renderGroup = new ArrayList();
        /// <summary>	
        /// list of FieldOverlays we could render on the document	
        /// We use this to collect page references while rendering	
        /// and do'em later when we know the total page count	
        /// </summary>	
        internal ArrayList _fieldOverlays = new ArrayList();	
        /// <summary>	
        /// Check if we have a page break on hold	
        /// </summary>	
        internal int _pendingPageBreak = 0;	
        /// <summary>	
        /// current column	
        /// </summary>	
        internal int _currCol = 1;	
        /// <summary>	
        /// current page	
        /// </summary>	
        internal int _currPage = 1;	
        /// <summary>	
        /// current page to use from a script	
        /// </summary>	
        internal int _currPageScript = 1;	
	
        /// <summary>	
        /// t[x,y] = current X and Y positions within the report	
        /// </summary>	
        internal double _currX, _currY, _currBottom;	
        /// <summary>	
        /// y = Y position of the top of the row (page column layout only)	
        /// </summary>	
        internal double _rowTop;	
        /// <summary>	
        /// dy = maximum height of the row (page column layout only)	
        /// </summary>	
        internal double _rowMax;	
        /// <summary>	
        /// y = y position of the top of the page	
        /// </summary>	
        internal double _pageTop;	
        /// <summary>	
        /// x = x position of the left of the page	
        /// </summary>	
        internal double _pageLeft;	
        /// <summary>	
        /// p = paper width	
        /// </summary>	
        internal double _pageWidth;	
        /// <summary>	
        /// p = paper height	
        /// </summary>	
        internal double _pageHeight;	
        /// <summary>	
        /// computed page width, height	
        /// </summary>	
        internal SizeF _pageSize;	
	
        /// <summary>	
        /// bottom of next page break section	
        /// </summary>	
        internal double _pageBrkBottom;	
	
        /// <summary>	
        /// keep page footer in position	
        /// </summary>	
        internal double _bottomSR;	
	
        /// <summary>	
        /// if true, the layout has changed since the last render	
        /// </summary>	
        internal bool _layoutDirty = true;	
        /// <summary>	
        /// if true, current page has had some information	
        /// </summary>	
        internal bool _pageDirty = false;	
        /// <summary>	
        /// report header	
        /// </summary>	
        internal bool _isRenderingHeader = false;	
        /// <summary>	
        /// report footer	
        /// </summary>	
        internal bool _isRenderingFooter = false;	
        /// <summary>	
        /// page header or footer	
        /// </summary>	
        internal bool _isRenderingPageHdrFtr = false;	
	
        internal bool _pageHasHeader = false;	
        internal SectionTypeEnum _nextSection;	
        internal SectionTypeEnum _currSection;	
	
        internal int _bkmkPageTop;	
        internal ReferenceDC _refDC = null;	
        internal Dictionary<TalleRen, double> _marginsLeft;	
	
        internal Hashtable _overlayReplacements;	
        internal C1PrintDocument _doc = null;	
        internal int _pageIndex = 0;

        #endregion Fields

        #region Constructor (1)

        internal Layout(TalleRen report)
        {
            _ownerReport = report;
            _refDC = new ReferenceDC();
            // The page events are forwarded to the owner's print document as list changes.
            _doc = new C1PrintDocument("LICENSE_KEY_PLACEHOLDER");
            _doc.PageAdded += new PageEventHandler(DocumentPageAdded);
            _doc.PageDeleted += new PageEventHandler(DocumentPageDeleted);
            _doc.PageChanged += new PageEventHandler(DocumentPageChanged);
            _doc.BeforePagesClear += new EventHandler(DocumentBeforePagesClear);
            _doc.PagesClear += new EventHandler(DocumentPagesClear);
            _overlayReplacements = new Hashtable();

            // initialize standard layout
            Clear();
        }

        #endregion Constructor

        #region Protected Methods (4)

        internal void Dispose()
        {
            if (_refDC != null)
            {
                _refDC.Dispose();
                _refDC = null;
            }

            if (_doc != null)
            {
                // Removing a newly created delegate works because delegates compare by target and
                // method.
                _doc.PageAdded -= new PageEventHandler(DocumentPageAdded);
                _doc.PageDeleted -= new PageEventHandler(DocumentPageDeleted);
                _doc.PageChanged -= new PageEventHandler(DocumentPageChanged);
                _doc.BeforePagesClear -= new EventHandler(DocumentBeforePagesClear);
                _doc.PagesClear -= new EventHandler(DocumentPagesClear);
                _doc.Dispose();
                _doc = null;
            }
        }

        private void NotifyPrintDoc(ListChangedType lct, int newIndex, int oldIndex)
        {
            if (_ownerReport != null && _ownerReport._printDoc != null)
            {
                _ownerReport._printDoc.OnListChanged(lct, newIndex, oldIndex);
            }
        }

        private void DocumentPageAdded(C1PrintDocument sender, PageEventArgs e)
        {
            NotifyPrintDoc(ListChangedType.ItemAdded, e.Page.Index, -1);
        }

        private void DocumentPageChanged(C1PrintDocument sender, PageEventArgs e)
        {
            NotifyPrintDoc(ListChangedType.ItemChanged, e.Page.Index, -1);
        }

        private void DocumentPageDeleted(C1PrintDocument sender, PageEventArgs e)
        {
            NotifyPrintDoc(ListChangedType.ItemDeleted, e.Page.Index, -1);
        }

        private void DocumentBeforePagesClear(object sender, EventArgs e)
        {
            // The Reset notification is sent both before and after the clear, with different index
            // pairs, so listeners can tell the two apart.
            NotifyPrintDoc(ListChangedType.Reset, 0, 0);
        }

        private void DocumentPagesClear(object sender, EventArgs e)
        {
            NotifyPrintDoc(ListChangedType.Reset, -1, -1);
        }

        #endregion

        void SetDocMargins()
        {
            _doc.PageLayout.PageSettings.LeftMargin = new Unit(_marginLeft, UnitTypeEnum.Twip);
            _doc.PageLayout.PageSettings.TopMargin = new Unit(_marginTop, UnitTypeEnum.Twip);
            _doc.PageLayout.PageSettings.RightMargin = new Unit(_marginRight, UnitTypeEnum.Twip);
            _doc.PageLayout.PageSettings.BottomMargin = new Unit(_marginBottom, UnitTypeEnum.Twip);
        }

        void InitDoc()
        {
            _doc.Clear();
            _doc.EmfType = EmfType.EmfOnly;
            // These tag delimiters begin with control characters, so they cannot clash with
            // bracket characters in report text.
            _doc.TagOpenParen = "\0x0\0x0";
            _doc.TagCloseParen = "\0x1\0x1";
            try
            {
                // The resolution stays at the document default when the reference DC cannot be
                // queried.
                _doc.CreationDpi = _refDC.Dpi.X;
            }
            catch { /* exceptions may happen here, but never mind, we can't do anything about it */}
            _doc.ClipPage = false;
            _doc.AllowNonReflowableDocs = true;
            _doc.ResolvedUnit = UnitTypeEnum.Twip;
            _doc.DefaultUnit = UnitTypeEnum.Twip;
            SetDocMargins();
            _doc.PageLayout.PageSettings.Width = new Unit(_pageSize.Width, UnitTypeEnum.Twip);
            _doc.PageLayout.PageSettings.Height = new Unit(_pageSize.Height, UnitTypeEnum.Twip);
        }


		/// <summary>
		/// Returns the describing string of this instance.
		/// </summary>
		/// <returns>Describing string in the format of "Layout: {PaperSize}, {Orientation}".</returns>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "Layout: {0}, {1}", PaperSize, Orientation);
		}

		/// <summary>
		/// Update the current layout from the underlying PrintDocument.
		/// </summary>
		/// <returns>true if update succeeded, false otherwise</returns>
		public bool UpdateFromPrintDoc()
		{
			PrintDoc prd = _ownerReport._printDoc;
			if (!prd.UpdateLayoutFromPrintDoc()) return false;
			return true;
		}

		#region Public Properties (21)


		/// <summary>
		/// Gets or sets the width of the report, in twips.
		/// </summary>
		[
			DefaultValue(9360.0),
			TypeConverter(typeof(PageUnitConverter))
		]
		public double Width
		{
			get { return _width; }
			set
			{
				// Negative widths are clamped to zero instead of raising an error, unlike the
				// margins.
				if (value < 0) value = 0;
				if (_width != value)
				{
					_width = value;
					_layoutDirty = true;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the left margin of the report, in twips.
		/// </summary>
		[
			DefaultValue(1440.0), // 25.4 mm
			TypeConverter(typeof(PageUnitConverter))
		]
		public double MarginLeft
		{
			get { return _marginLeft; }
			set 
			{
				if (value < 0) throw new ArgumentException(C1.FenleVel.TalleRenStrings.MarginsCannotBeNegative);
				// The margin setter also moves _pageLeft, which page headers and footers use as
				// their left edge.
				if (_marginLeft != value || _pageLeft != value)
				{
					_marginLeft = _pageLeft = value;
					_layoutDirty = true;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the right margin of the report, in twips.
		/// </summary>
		[
			DefaultValue(1440.0), // 25.4 mm
			TypeConverter(typeof(PageUnitConverter))
		]
		public double MarginRight
		{
			get { return _marginRight; }
			set 
			{
				if (value < 0) throw new ArgumentException(C1.FenleVel.TalleRenStrings.MarginsCannotBeNegative);
				if (_marginRight != value) 
				{
					_marginRight = value;
					_layoutDirty = true;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the top margin of the report, in twips.
		/// </summary>
		[
			DefaultValue(1440.0), // 25.4 mm
			TypeConverter(typeof(PageUnitConverter))
		]
		public double MarginTop
		{
			get { return _marginTop; }
			set 
			{
				if (value < 0) throw new ArgumentException(C1.FenleVel.TalleRenStrings.MarginsCannotBeNegative);
				// The top and bottom margins do not mark the layout dirty, so PageSize is not
				// recomputed; they are read directly at render time.
				if (_marginTop != value) 
				{
					_marginTop = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the bottom margin of the report, in twips.
		/// </summary>
		[
			DefaultValue(1440.0), // 25.4 mm
			TypeConverter(typeof(PageUnitConverter))
		]
		public double MarginBottom
		{
			get { return _marginBottom; }
			set 
			{
				if (value < 0) throw new ArgumentException(C1.FenleVel.TalleRenStrings.MarginsCannotBeNegative);
				if (_marginBottom != value) 
				{
					_marginBottom = value;
					OnPropertyChanged();
				}
			}
		}
		/// <summary>
		/// Gets or sets a value indicating the number of columns on the report.
		/// </summary>
		[
			DefaultValue(1)
		]
		public int Columns
		{
			get { return _columns; }
			set 
			{
				// Zero or negative column counts are rejected, because the layout code multiplies
				// by and compares against _columns.
				if (value <= 0) throw new ArgumentException(C1.FenleVel.Strings.Layout.Errors.InvalidColumnCount);
				if (_columns != value) 
				{
					_columns = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the order to print the labels.
		/// </summary>
		[
			DefaultValue(ColumnLayoutEnum.Down)
		]
		public ColumnLayoutEnum ColumnLayout
		{
			get { return _columnLayout; }
			set 
			{
				if (_columnLayout != value) 
				{
					_columnLayout = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the size of the paper used for printing the report. Setting this property to 
		/// PaperKind.Custom enables using CustomWidth and CustomHeight to specify the paper size
		/// explicitly.
		/// </summary>
		[
			DefaultValue(PaperKind.Custom)
		]
		[ComVisible(false)]
		public PaperKind PaperSize
		{
			get { return _paperSize; }
			set 
			{
				if (_paperSize != value) 
				{
					_paperSize = value;
					_layoutDirty = true;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the custom paper width, in twips. Use the <see cref="PaperSize"/>
		/// property to enable using the custom paper.
		/// </summary>
		[
			DefaultValue(0.0),
			TypeConverter(typeof(PageUnitConverter))
		]
		public double CustomWidth
		{
			get { return _customPageWidth; }
			set 
			{
				if (_customPageWidth != value) 
				{
					_customPageWidth = value;
					_layoutDirty = true;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the custom paper height, in twips. Use the <see cref="PaperSize"/>
		/// property to enable using the custom paper.
		/// </summary>
		[
			DefaultValue(0.0), 
			TypeConverter(typeof(PageUnitConverter))
		]
		public double CustomHeight
		{
			get { return _customPageHeight; }
			set 
			{
				if (_customPageHeight != value) 
				{
					_customPageHeight = value;
					_layoutDirty = true;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the page orientation.
		/// </summary>
		[
			DefaultValue(OrientationEnum.Auto)
		]
		public OrientationEnum Orientation
		{
			get { return _orientation; }
			set 
			{
				if (_orientation != value) 
				{
					_orientation = value;
					_layoutDirty = true;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to print the page header on all pages or only on pages
		/// without the report header or footer.
		/// </summary>
		[
			DefaultValue(HdrFtrEnum.AllPages)
		]
		public HdrFtrEnum PageHeader
		{
			get { return _pageHeader; }
			set 
			{
				if (_pageHeader != value) 
				{
					_pageHeader = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to print the page footer on all pages or only on pages
		/// without the report header or footer.
		/// </summary>
		[
			DefaultValue(HdrFtrEnum.AllPages)
		]
		public HdrFtrEnum PageFooter
		{
			get { return _pageFooter; }
			set 
			{
				if (_pageFooter != value) 
				{
					_pageFooter = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the background picture for the report.
		/// </summary>
		[
			Editor(typeof(PictureHolderEditor), typeof(System.Drawing.Design.UITypeEditor)), 
			DefaultValue(null)
		]
		public object Picture
		{
			get { return _pic; }
			set
			{
				// Every assignment wraps the value in a new holder, including null, so _pic is not
				// null after the setter runs.
				_pic = new PictureHolder(value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the alignment of the report background picture.
		/// </summary>
		[
			Editor(typeof(PictureAlignEditor), typeof(System.Drawing.Design.UITypeEditor)), 
			DefaultValue(PictureAlignEnum.CenterMiddle)
		]
		public PictureAlignEnum PictureAlign
		{
			get { return _picAlign; }
			set 
			{
				if (_picAlign != value) 
				{
					_picAlign = value;
					// Stretch, Zoom and Tile also set PictureScale; the other alignments leave the
					// scale as it is.
					switch (_picAlign)
					{
						case PictureAlignEnum.Stretch:
							PictureScale = PictureScaleEnum.Stretch;
							break;
						case PictureAlignEnum.Zoom:
							PictureScale = PictureScaleEnum.Scale;
							break;
						case PictureAlignEnum.Tile:
							PictureScale = PictureScaleEnum.Tile;
							break;
					}
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the size mode for the report background picture.
		/// </summary>
		[
			DefaultValue(PictureScaleEnum.Clip)
		]
		public PictureScaleEnum PictureScale
		{
			get { return _picScale; }
			set 
			{
				if (_picScale != value) 
				{
					_picScale = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show the report background picture
		/// on all pages, on the first page only, or on all pages but the first one.
		/// </summary>
		[
			DefaultValue(PictureShowEnum.AllPages)
		]
		public PictureShowEnum PictureShow
		{
			get { return _picShow; }
			set 
			{
				if (_picShow != value) 
				{
					_picShow = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the horizontal distance between labels on all pages in the report, 
		/// in twips.
		/// </summary>
		[
			DefaultValue(0.0), 
			TypeConverter(typeof(PageUnitConverter))
		]
		public double LabelSpacingX
		{
			get { return _labelSpacingX; }
			set 
			{
				if (_labelSpacingX != value) 
				{
					_labelSpacingX = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the vertical distance between labels on all pages in the report, in twips.
		/// </summary>
		[
			DefaultValue(0.0), 
			TypeConverter(typeof(PageUnitConverter))
		]
		public double LabelSpacingY
		{
			get { return _labelSpacingY; }
			set 
			{
				if (_labelSpacingY != value) 
				{
					_labelSpacingY = value;
					OnPropertyChanged();
				}
			}
		}


		/// <summary>
		/// Gets a collective dictionary of all replacement strings (read-only).
		/// </summary>
		[Browsable(false)]
		public IDictionary OverlayReplacements
		{
			get { return _overlayReplacements; }
		}


		/// <summary>
		/// Gets the size in TWIPS of the paper (read-only).
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public SizeF PageSize
		{
			get 
			{
				// The size is computed lazily, so reading PageSize can query the printer.
				if (_layoutDirty) SetupPaperSize();
				return _pageSize;
			}
		}

		/// <summary>
		/// Gets the parent <see cref="TalleRen"/> of the report layout. 
		/// </summary>
		/// <value>The parent report of the current report layout.</value>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TalleRen ParentReport
		{
			get { return _ownerReport; }
		}

		#endregion Public Properties

		#region TalleRen Internal Methods (9)

		// clone this object
		internal Layout Clone()
		{
			// This is a shallow copy: the clone shares the document, the reference DC and every
			// list with this instance.
			return (Layout)this.MemberwiseClone();
		}

		internal void RenderDirect(RectangleD bounds, RenderObject renderObject)
		{
			RenderDirect(bounds.X, bounds.Y, renderObject, bounds.Width, bounds.Height);
		}

		internal void RenderDirect(double x, double y, RenderObject renderObject, double width,
									double height)
		{
			var left = new LengthExp(new object[] {
				new LengthRef(new LengthRef.UnitRefElem(ReferenceEnum.PageIndex, _pageIndex), DimensionEnum.Left),
				new LengthAbs(x - _doc.PageLayout.PageSettings.LeftMargin.Value, UnitTypeEnum.Twip),
				LengthExp.Add });
			var top = new LengthExp(new object[] {
				new LengthRef(new LengthRef.UnitRefElem(ReferenceEnum.PageIndex, _pageIndex), DimensionEnum.Top),
				new LengthAbs(y - _marginTop, UnitTypeEnum.Twip),
				LengthExp.Add });
			_doc.RenderDirect(left, top, renderObject, new LengthAbs(width, UnitTypeEnum.Twip),
				new LengthAbs(height, UnitTypeEnum.Twip));
		}

		internal void OnPropertyChanged()
		{
			// tell the engine to recalculate	
			if (_ownerReport != null)
			{
				_ownerReport.IsDirty = true;
			}
		}

		internal bool IsSubreport()
		{
			return _ownerReport.IsSubreport();
		}

		#endregion TalleRen Internal Management

		#region TalleRen Internal Methods/Properties

		internal void Clear()
		{
			// These calls go through the setters, so each one marks the owner report dirty.
			MarginLeft = MarginRight = MarginTop = MarginBottom = 1440;
			Width = 9360;
			Columns = 1;
			ColumnLayout = ColumnLayoutEnum.Down;
			Picture = null;
			Orientation = OrientationEnum.Auto;
			HdrFtrEnum pageHF = HdrFtrEnum.AllPages;
			PageHeader = PageFooter = pageHF;
			PictureShow = PictureShowEnum.AllPages;
			PaperSize = PaperKind.Custom;
			CustomWidth = CustomHeight = 0;
			PictureAlign = PictureAlignEnum.CenterMiddle;
			PictureScale = PictureScaleEnum.Clip;
			LabelSpacingX = 0;
			LabelSpacingY = 0;
			// recalculate everything
			_layoutDirty = true;
			_currBottom = 0;
			_rowTop = 0;
			_rowMax = 0;
			_doc.Clear();
		}

		/// <summary>
		/// clear all output
		/// </summary>
		internal void StartDoc()
		{
			// initialize output
			if (!IsSubreport())
			{
				_renderGroup = new ArrayList();
				_fieldOverlays = new ArrayList();
				_pendingPageBreak = 0;
				_currCol = 1;
				_currBottom = 0;
				_currPage = 1;
				_currPageScript = 1;
				_currX = _marginLeft;
				_currY = _marginTop;
				_pageTop = _marginTop;
				_pageLeft = _marginLeft;
				// 11 x 8.5 inches
				_pageHeight = 15840;
				_pageWidth = 12240;
				_pageDirty = false;
				_isRenderingHeader = false;
				_isRenderingFooter = false;
				_isRenderingPageHdrFtr = false;
				_pageHasHeader = false;
				_overlayReplacements.Clear();
				SetupPaperSize();
			}
			if (!IsSubreport())
			{
				InitDoc();
				_doc.StartDoc();
				// Pages are numbered from zero here, so the first page after StartDoc has index
				// Count - 1.
				_pageIndex = _doc.Pages.Count - 1;
				_ownerReport.FireStartPage();
				var exportFilter = _ownerReport.GetExportFilter();
				if (exportFilter != null)
				{
					exportFilter.StartReport(_ownerReport);
				}
			}
			// Passing false clears every unbound field's last value, including running sums,
			// because a new document starts.
			ClearLastFieldValues(false);
			if (_picShow == PictureShowEnum.AllPages || _picShow == PictureShowEnum.FirstPage)
			{
				RenderBackgroundPicture();
			}
			Section secFooter = _ownerReport.GetSection(SectionTypeEnum.Footer, false);
			if (secFooter != null)
			{
				secFooter.Calculate();
			}
			Section secHeader = _ownerReport.GetSection(SectionTypeEnum.Header, false);
			if (secHeader != null)
			{
				_isRenderingHeader = true;
				_pageHasHeader = true;
				secHeader.Render();
				_isRenderingHeader = false;
			}
			bool pageHdrFtr = true;
			if (secHeader != null)
			{
				if (_pageHeader == HdrFtrEnum.NotWithReportHdr
					|| _pageHeader == HdrFtrEnum.NotWithReportHdrFtr)
				{
					pageHdrFtr = false;
				}
			}
			// A break still on hold right after the report header suppresses the first page
			// header, just as headers are printed only on real breaks.
			if (_pendingPageBreak != 0) pageHdrFtr = false;
			if (IsSubreport()) pageHdrFtr = false;
			Section secPageHeader = _ownerReport.GetSection(SectionTypeEnum.PageHeader, false);
			if (pageHdrFtr && secPageHeader != null)
			{
				RenderPageHeaderFooter(secPageHeader);
			}
			// save page top
			_pageTop = _currY;
			DataSource ds = _ownerReport._dataSource;
			// -1 marks "no data source"; NewPage compares against this to decide whether to step
			// back for the footer.
			_bkmkPageTop = (ds != null) ? ds.GetBookmark() : -1;
		}

		internal void EndDoc()
		{
			// check if we have a paged export type
			ExportFilter exportFilter = _ownerReport.GetExportFilter();
			bool paged = exportFilter == null || exportFilter.IsPaged();
			_layoutDirty = false;
			if (!IsSubreport())
			{
				_renderGroup.Clear();
			}
			Layout l = _ownerReport.GetLayout();
			// If the last label row is still open, Y moves below its tallest label, so the report
			// footer cannot overlap the labels.
			if (l._currY >= l._rowTop && l._currY < (l._rowTop + l._rowMax))
			{
				// move below the current row of labels
				l._currY = l._rowTop + l._rowMax;
			}
			// render the report footer
			Section secFooter = _ownerReport.GetSection(SectionTypeEnum.Footer, false);
			if (secFooter != null)
			{
				_isRenderingFooter = true;
				secFooter.Render();
				_isRenderingFooter = false;
			}
			// subreports don't have page headers or page footers
			if (IsSubreport())
			{
				// close overlay replacement table
				CloseOverlayReplacementTable();
				return;
			}
			// render the page footer
			_pendingPageBreak = 0;
			bool pageHdrFtr = true;
			if (secFooter != null)
			{
				if (_pageFooter == HdrFtrEnum.NotWithReportFtr
					|| _pageFooter == HdrFtrEnum.NotWithReportHdrFtr)
				{
					pageHdrFtr = false;
				}
			}
			// _pageHasHeader is true only on the page that carries the report header, so a
			// single-page report can drop the footer under NotWithReportHdr.
			if (_pageHasHeader)
			{
				if (_pageFooter == HdrFtrEnum.NotWithReportHdrFtr
					|| _pageFooter == HdrFtrEnum.NotWithReportHdr)
				{
					pageHdrFtr = false;
				}
			}
			secFooter =  _ownerReport.GetSection(SectionTypeEnum.PageFooter, false);
			if (pageHdrFtr && secFooter != null && !_ownerReport.Cancel)
			{
				// if we're really rendering into a document, move to the footer position
				if (paged) 
				{
					_currCol = 1;
					_currY = _pageHeight - _marginBottom - secFooter.RenderHeight;
				}
				RenderPageHeaderFooter(secFooter);
			}
			// we might have to save the page now that it's complete
			SavePage(_currPage);
			// The final page reaching _maxPages clears Cancel here, so overlays and EndDoc still
			// run; RenderOverlays returns early if Cancel is set.
			if (_ownerReport._maxPages > 0 && _currPage >= _ownerReport._maxPages)
			{
				_ownerReport.Cancel = false;
			}
			// render the OverlayFields, always the last thing before ending rendering
			RenderOverlays();
			// end main report processing
			if (!IsSubreport())
			{
				_doc.EndDoc();
			}
			// inform the export filter that the report is finished
			if (exportFilter != null) exportFilter.EndReport();
		}

        /// <summary>
        /// renders all the FieldOverlays we collected
        /// should be called when we're done adding pages to the document
        /// </summary>
        internal void RenderOverlays()
        {
            if (_fieldOverlays.Count == 0 || _ownerReport.Cancel)
            {
                _fieldOverlays.Clear();
                return;
            }

            CloseOverlayReplacementTable();
            ExportFilter exportFilter = _ownerReport.GetExportFilter();
            if (exportFilter != null)
            {
                exportFilter.StartOverlays();
            }

            // save current page and pageindex, we want to restore that later
            var savedPage = _currPage;
            var savedIndex = _pageIndex;
            // Each overlay stores a 1-based page number, so an overlay with _page 3 is drawn on
            // document page index 2 while _pageIndex points there, and RenderDirect targets that
            // page.
            for (int i = 0; i < _doc.Pages.Count; i++)
            {
                _currPage = i;
                _pageIndex = i;
                for (int j = 0; j < _fieldOverlays.Count; j++)
                {
                    var fieldOverlay = (FieldOverlay)_fieldOverlays[j];
                    if (fieldOverlay._page - 1 == i)
                    {
                        var newtext = fieldOverlay._text;
                        foreach (string key in _overlayReplacements.Keys)
                        {
                            // Every key is replaced with plain string substitution in table order,
                            // so a key that appears inside another key's value can be replaced
                            // again.
                            newtext = newtext.Replace(key, (string)_overlayReplacements[key]);
                        }
                        fieldOverlay._field._value = newtext;
                        fieldOverlay._field._topCG = fieldOverlay._topCG;
                        fieldOverlay._field._heightCG = fieldOverlay._heightCG;
                        // The field is marked as not dirty so that Render draws the stored
                        // replacement text instead of evaluating the field again.
                        fieldOverlay._field._isDirty = false;
                        fieldOverlay._field.Render(fieldOverlay._x, fieldOverlay._y);
                    }
                }
            }
            // restore page index
            _currPage = savedPage;
            _pageIndex = savedIndex;

            _fieldOverlays.Clear();
        }

        /// <summary>
        /// close overlay replacement table by assigning actual values to some of its entries
        /// </summary>
        private void CloseOverlayReplacementTable()
        {
            // do a copy since we'll be modifying the collection while enumerating it
            string[] keys = new string[_overlayReplacements.Keys.Count];
            _overlayReplacements.Keys.CopyTo(keys, 0);
            foreach (string k in keys)
            {
                // value depends on the key
                Match m = Regex.Match(k, @"([0-9]+),([0-9]+)");
                if (m.Success)
                {
                    string hashCode = _ownerReport.GetHashCode().ToString("x");
                    // The hash suffix ties the key to this report instance, so a subreport's group
                    // keys are not resolved against the parent's Groups.
                    if (k.EndsWith("_" + hashCode))
                    {
                        // key holds the group index and the index of its page count
                        int g = int.Parse(m.Groups[1].Value);
                        int s = int.Parse(m.Groups[2].Value);
                        Group group = _ownerReport.Groups[g];
                        // "?" stands in when the group never recorded that page-count entry.
                        _overlayReplacements[k] = (s < group._pageCounts.Count) ?
                            group._pageCounts[s].ToString() : "?";
                    }
                }
                else
                {
                    // Any key that is not a numbers key resolves to the current page number at the
                    // time the table is closed, which at EndDoc is the total page count.
                    _overlayReplacements[k] = _currPage.ToString();
                }
                // also put this in the parent report overlays
                if (_ownerReport.IsSubreport())
                {
                    Layout l = _ownerReport.GetLayout();
                    l._overlayReplacements[k] = _overlayReplacements[k];
                }
            }
        }

        internal void RenderPageHeaderFooter(Section s)
        {
            double saveMarginLeft = _marginLeft;
            double oldy = _pageBrkBottom;
            // use margins for the right band
            double leftMargin;
            // Page headers and footers of a subreport can use a left margin recorded per report in
            // _marginsLeft; otherwise they use the page's left edge.
            if (_marginsLeft == null || !_marginsLeft.TryGetValue(s._ownerReport, out leftMargin)) leftMargin = _pageLeft;
            _marginLeft = leftMargin;
            _isRenderingPageHdrFtr = true;
            s.Render(true, null);
            _isRenderingPageHdrFtr = false;
            _marginLeft = saveMarginLeft;
            // The band can move the page-break marker; it is restored so that the page header or
            // footer does not change where the body breaks.
            _pageBrkBottom = oldy;

        }

        internal void SetupPaperSize()
        {
            // The dirty flag is cleared first, so the PageSize getter does not run this again
            // while the size is being computed.
            _layoutDirty = false;

            // default is letter size (8.5x11)
            _pageWidth = 8.5 * 1440;
            _pageHeight = 11 * 1440;
            // The custom size is used only when both dimensions are positive; otherwise the page
            // keeps the letter size of 12240 x 15840 twips.
            if (_paperSize == PaperKind.Custom && CustomHeight > 0 && CustomWidth > 0)
            {
                _pageWidth = CustomWidth;
                _pageHeight = CustomHeight;
            }

            // get paper size from printer
            bool landscape = false;
            // Any printer error leaves the letter or custom size and portrait orientation in
            // place.
            try
            {
                if (_ownerReport.UsePrinterResolution && PrinterSettings.InstalledPrinters.Count > 0)
                {
                    //get PrintDocument
                    PrintDocument pd = _ownerReport._printDoc;
                    PrinterSettings ps = pd.PrinterSettings;
                    PageSettings deps = pd.DefaultPageSettings;
                    // select paper size
                    if (_paperSize != PaperKind.Custom)
                    {
                        // printer supports PaperKind?
                        foreach (PaperSize psNet in ps.PaperSizes)
                            if (psNet.Kind == _paperSize)
                            {
                                deps.PaperSize = psNet;
                                break;
                            }
                    }
                    else if (CustomHeight > 0 && CustomWidth > 0)
                    {
                        // convert width and height from twip to .01 inch
                        double width = CustomWidth / 1440 * 100;
                        double height = CustomHeight / 1440 * 100;
                        deps.PaperSize = deps.Landscape
                            ? new PaperSize("Custom", (int)height, (int)width)
                            : new PaperSize("Custom", (int)width, (int)height);
                    }
                    // get bounds from page settings
                    Rectangle rc = GetPageBounds(deps);
                    // Bounds of zero mean the printer size is not usable, so the earlier size is
                    // kept.
                    if (rc.Width > 0 && rc.Height > 0)
                    {
                        // save landscape mode
                        landscape = deps.Landscape;
                        // paper: convert from 0.01 inch to twips
                        _pageWidth = (double)rc.Width / 100 * 1440;
                        _pageHeight = (double)rc.Height / 100 * 1440;
                    }
                } 
            }
            catch
            {
            }

            // if report width requires landscape mode and the
            // user is not forcing portrait mode, use landscape
            bool changeOrientation = false;
            switch (_orientation)
            {
                case OrientationEnum.Portrait:
                    if (landscape) changeOrientation = true; // printer in landscape mode, portrait selected
                    break;
                case OrientationEnum.Landscape:
                    if (!landscape) changeOrientation = true; // printer in portrait mode, lanscape selected
                    break;
                case OrientationEnum.Auto:
                    // allow about half an inch over the edge of the paper before choosing landscape orientation
                    double widthNeeded = _width * _columns + _marginLeft + _marginRight;
                    if (widthNeeded > _pageWidth + 700 && _pageHeight > _pageWidth) changeOrientation = true;
                    // allow about half an inch over the edge of the paper before going back to portrait orientation
                    if (widthNeeded < _pageHeight + 700 && _pageHeight < _pageWidth) changeOrientation = true;
                    break;
            }

            // fix (flip) paper size and note the difference
            if (changeOrientation)
            {
                double tmp = _pageWidth;
                _pageWidth = _pageHeight;
                _pageHeight = tmp;
            }

            // save page size
            _pageSize = new SizeF((float)_pageWidth, (float)_pageHeight);
        }

        static Rectangle GetPageBounds(PageSettings ps)
        {
            Rectangle rc = new Rectangle(
                0, 0,
                ps.PaperSize.Width,                 // .01 inch
                ps.PaperSize.Height                 // .01 inch
                );
            // PaperSize stays in portrait, so the bounds are swapped in landscape to give the real
            // page width and height.
            if (ps.Landscape)
            {
                int z = rc.Width;
                rc.Width = rc.Height;
                rc.Height = z;
            }
            return rc;
        }

        internal void GetSectionPosition(Section s, out double x, out double y)
        {
            // if we're at column 2 and rendering something that has to
            // paint on the next page, start on the next page
            // (happens in very rare cases!)
            if (_columnLayout == ColumnLayoutEnum.Down && _currCol > 1 && s.Type == SectionTypeEnum.Footer)
            {
                // When columns flow down, the report footer cannot sit in column 2 or later; it
                // returns to column 1 and starts below the lowest point any column reached, which
                // _currBottom records.
                _currY = _currBottom > 0 ? _currBottom : _currY;    // Need to pay attention to saved bottom position.
                _currCol = 1;
            }

            // handle page column layout
            bool columnLayout = _columnLayout != ColumnLayoutEnum.Down && _columns > 1;
            if (columnLayout && s.Type != SectionTypeEnum.Detail)
            {
                _currX = _marginLeft;
                if (_currCol > 1)
                {
                    _currY = _rowTop + _rowMax;
                    _currCol = 1;
                }
            }

            // start detail by going back to the saved position
            if (columnLayout && s.Type == SectionTypeEnum.Detail)
            {
                // start row of labels in column 1
                if (_currCol == 1)
                {
                    // Column 1 opens a new row of labels: its top is fixed here, and the row
                    // height grows as labels render.
                    _rowTop = _currY;
                    _rowMax = 0;
                }

                // move to top for current row
                _currY = _rowTop;
                // Example: column 3 with a 3600 width and a 1440 margin places the label at 1440 +
                // 2 * 3600 = 8640.
                _currX = _marginLeft + (_currCol - 1) * _width;

                x = _currX;
                y = _currY;
                return;
            }

            // all other sections start where we last ended
            y = _currY;
            bool left;
            if (s._ownerReport.IsSubreport())
            {
                left = false;
            }
            else if (_isRenderingPageHdrFtr)
            {
                left = true;
            }
            else
            {
                // Report and page header and footer types sit at or below PageFooter in the enum,
                // so they start at the left margin; details and group sections continue at the
                // current X.
                left = s.Type != SectionTypeEnum.Detail && s.Type <= SectionTypeEnum.PageFooter;
            }
            x = left ? _marginLeft : _currX;
        }

        internal void UpdateSectionPosition(double sectionTop, double height)
        {
            bool columnLayout = _columnLayout != ColumnLayoutEnum.Down && _columns > 1;
            if (columnLayout && _currSection == SectionTypeEnum.Detail)
            {
                // keep track of highest label
                if (height > _rowMax) _rowMax = height;

                // move to next column
                _currY = _rowTop;
                _currCol++;
                if (_currCol > _columns)
                {
                    _currY = _rowTop + _rowMax;
                    _currCol = 1;
                }
			}
            else
            {
                // sections may shrink (if height=0)
                if (sectionTop != _currY) height += sectionTop - _currY;
                _currY += height;
            }
        }

        internal double GetSpaceLeft()
        {
            ExportFilter exportFilter = _ownerReport.GetExportFilter();
            // Non-paginated output reports a large fixed amount of space, so no section ever
            // triggers a page break.
            if (exportFilter != null && !exportFilter.IsPaged()) return 100000;

            // compute space left
            double y = _pageHeight - _marginBottom - _currY;

            // discount space required for page footer
            Section secFooter = _ownerReport.GetSection(SectionTypeEnum.PageFooter, false);
            // On page 1 the page footer's height is not reserved when PageFooter excludes pages
            // that carry the report header.
            if (_currPage == 1)
            {
                if (PageFooter == HdrFtrEnum.NotWithReportHdr
                    || PageFooter == HdrFtrEnum.NotWithReportHdrFtr)
                {
                    secFooter = null;
                }
            }
            if (_currSection == SectionTypeEnum.Footer)
            {
                if (_pageFooter == HdrFtrEnum.NotWithReportFtr
                    || _pageFooter == HdrFtrEnum.NotWithReportHdrFtr)
                {
                    secFooter = null;
                }
            }
            if (secFooter != null) y -= secFooter.RenderHeight;

            return y;
        }

        internal void NewPage(int flags, bool usePreviousForFooter)
        {
            // sanity check
            if (_isRenderingPageHdrFtr) return;
			
            // check whether the output is not paginated
            ExportFilter exportFilter = _ownerReport.GetExportFilter();
            bool paged = false;
            // The variable named paged is true only when the export filter reports non-paged
            // output; everywhere below, "paged" therefore means the output is not paginated.
            if (exportFilter!= null && !exportFilter.IsPaged()) paged = true;
			
            // see if we have to hold the break (we only print headers on real breaks)
            if ((flags & 0x200) != 0)
            {
                // on non-paginated output go with just a break
                if (paged) return;
				
                // different export types, just hold the break
                _pendingPageBreak = flags;
                return;
            }
            // Any break held by an earlier 0x200 call is merged into this one and then consumed,
            // so it takes effect only once.
            flags |= _pendingPageBreak;
            _pendingPageBreak = 0;
            _pageBrkBottom = 0;
			
            // set flag to indicate we're going to the next column
            bool nextCol = _columnLayout == ColumnLayoutEnum.Down;
            // Flag 0x100 forces a whole new page even when a free column is left; reaching the
            // last column forces one too.
            if (_currCol >= _columns || (flags & 0x100) != 0) nextCol = false;
			
            // no column break while rendering headers or footers
            if (_currSection != SectionTypeEnum.Detail
                && _currSection <= SectionTypeEnum.PageFooter)
            {
                nextCol = false;
            }
			
            // can't go to next column if we're not paginating the rendering
            if (paged && !nextCol) return;

            // go to the next column if so desired
            if (nextCol)
            {
                // can't go to next column if nothing was printed
                if (_currY <= _pageTop) return;
                // The new column starts one report width further right; for example, with a 1440
                // left margin and a 4680 width, column 2 starts at 1440 + 1 * 4680 = 6120.
                _currX = _marginLeft + (_currCol * _width);

                _currCol++;
                // Keeps the lowest Y reached in any column so far, so a later jump back to column
                // 1 for the report footer can resume below the tallest column rather than below
                // the last one.
                _currBottom = _currY > _currBottom ? _currY : _currBottom;    // Fix bottom marker (C1PRINT-535).
                _currY = _pageTop;

                // render group headers/footers (fix for exception raised in case of
                // 'Cannot set the number of active rendering groups as 0' (C1PRINT-487)
                ArrayList ry = _renderGroup;
                _renderGroup = new ArrayList();
                foreach (RenderGroup rg in ry)
                {
                    _renderGroup.Add(rg);
                    if (rg._repeat)
                    {
                        Section sd = rg._group.SectionHeader;
                        if (sd._repeat)
                        {
                            SectionTypeEnum savesec = _currSection;
                            // In down-flowing multi-column layouts, a repeated group header is
                            // rendered as an ordinary section, so the page-header margin handling
                            // is not applied to it.
                            if (Columns > 1 && ColumnLayout == ColumnLayoutEnum.Down)
                            {
                                // Don't repeat page header when we start column layout (C1PRINT-476).
                                sd.Render(true, null);
                            }
                            else
                            {
                                RenderPageHeaderFooter(sd);
                            }
                            // Rendering a section can change _currSection, so it is restored in
                            // order to keep the column and footer rules correct for the section
                            // that triggered the break.
                            _currSection = savesec;
                        }
                    }
                }
                return;
            }

            // start new page
            // one more chance to skip the page footer: was the last thing we were doing a footer?
            Section secFooter = _ownerReport.GetSection(SectionTypeEnum.PageFooter, false);
            // The page footer is skipped when the break happens inside the report footer and
            // PageFooter excludes pages that carry the report footer.
            if (_isRenderingFooter && _currSection == SectionTypeEnum.Footer)
            {
                if (_pageFooter == HdrFtrEnum.NotWithReportFtr
                    || _pageFooter == HdrFtrEnum.NotWithReportHdrFtr)
                {
                    secFooter = null;
                }
            }
            // The footer is also skipped when this page carries the report header, is rendering
            // it, or is about to render it, and PageFooter excludes such pages.
            if (_isRenderingHeader || _pageHasHeader || _nextSection == SectionTypeEnum.Header)
            {
                if (_pageFooter == HdrFtrEnum.NotWithReportHdr
                    || _pageFooter == HdrFtrEnum.NotWithReportHdrFtr)
                {
                    secFooter = null;
                }
            }
            // skip the page footer when the output is not paginated
            if (paged) secFooter = null;

            // end current page
            DataSource ds = _ownerReport._dataSource;
            if (secFooter != null)
            {
                // move to the footer position
                _currCol = 1;
                // The footer is pinned to the bottom of the printable area; for example, an
                // 11-inch page of 15840 twips with a 1440 bottom margin and a 720-high footer
                // places it at 15840 - 1440 - 720 = 13680.
                _currY = _pageHeight - _marginBottom - secFooter.RenderHeight;

                // render the page footer, preserving row position if required
                SectionTypeEnum savesec = _currSection;
                // The break is usually detected after the data source has moved to the next
                // record, so the footer is rendered against the previous record unless the cursor
                // has not moved since the page began; the bookmark is then restored.
                if (usePreviousForFooter && ds != null)
                {
                    int bk = ds.GetBookmark();
                    if (bk != _bkmkPageTop)
                    {
                        ds.MovePrevious();
                    }
                    RenderPageHeaderFooter(secFooter);
                    ds.SetBookmark(bk);
                }
                else
                {
                    RenderPageHeaderFooter(secFooter);
                }
                _currSection = savesec;
            }

            // give up if we've expended the page count
            if (_ownerReport._maxPages > 0 && _currPage >= _ownerReport._maxPages)
            {
                _ownerReport._cancel = true;
                return;
            }
            else
            {
                // we might have to save the page, now that it's done
                SavePage(_currPage);
                // The end-page handler can cancel rendering; in that case no new page is started.
                if (_ownerReport._cancel) return;

                // start new page
                _currPage++;
                _currPageScript++;

                // update page count for groups that are counting pages
                foreach (RenderGroup rg in _renderGroup)
                {
                    Group g = rg._group;
                    ArrayList pagesCount = g._pageCounts;
                    // increment last count (C1PRINT-359)
                    if (pagesCount.Count > 0 && g._countingPages)
                    {
                        pagesCount[pagesCount.Count - 1] = (int)pagesCount[pagesCount.Count - 1] + 1;
                    }
                }
                _ownerReport.FireStartPage();
                if (exportFilter != null) exportFilter.NewPage();
                // Margins are pushed to the document again before the page is added, so margin
                // changes made in the page handlers apply to the new page.
                SetDocMargins();
                _doc.NewPage();
                // The layout's own page numbers are 1-based, but _pageIndex is the 0-based index
                // into _doc.Pages, and RenderDirect places output relative to it.
                _pageIndex = _doc.Pages.Count - 1;

                _currCol = 1;
                _currY = _marginTop;
                _currX = _marginLeft;
                _currBottom = 0;
                _pageDirty = false;
                _pageHasHeader = false;
                if (_picShow == PictureShowEnum.AllPages ||
                    _picShow == PictureShowEnum.AllButFirstPage)
                {
                    RenderBackgroundPicture();
                }
                // Passing true keeps the last values of running-sum fields across the page, while
                // other unbound fields are cleared.
                ClearLastFieldValues(true);

                // render the page header, skip if group contains one
                secFooter = _ownerReport.GetSection(SectionTypeEnum.PageHeader, false);
                // The page header is suppressed on a page reached while the report footer is
                // rendering, when PageHeader excludes report-footer pages.
                if (_isRenderingFooter)
                {
                    if (_pageHeader == HdrFtrEnum.NotWithReportFtr
                        || _pageHeader == HdrFtrEnum.NotWithReportHdrFtr)
                    {
                        secFooter = null;
                    }
                }
                if (_pageHasHeader)
                {
                    if (_pageHeader == HdrFtrEnum.NotWithReportHdr
                        || _pageHeader == HdrFtrEnum.NotWithReportHdrFtr)
                    {
                        secFooter = null;
                    }
                }
                // A break raised inside the report header never gets a page header on the
                // following page.
                if (_isRenderingHeader) secFooter = null;
                // skip the page header when the output is not paginated
                if (paged) secFooter = null;
                if (secFooter != null)
                {
                    SectionTypeEnum savesec = _currSection;
                    RenderPageHeaderFooter(secFooter);
                    _currSection = savesec;
                }

                // update prev page top
                _pageTop = _currY;
                _rowTop = _currY;
                _rowMax = 0;
                // This bookmark marks the first record on the page; the footer logic compares
                // against it to decide whether to step back one record.
                _bkmkPageTop = ds != null ? ds.GetBookmark() : -1;

                // render group headers (skip if not paginated)
                // fix for exception raised in case of
                // 'Cannot set the number of active rendering groups as 0' (C1PRINT-487)
                if (!paged)
                {
                    ArrayList ry = _renderGroup;
                    _renderGroup = new ArrayList();
                    foreach (RenderGroup rg in ry)
                    {
                        _renderGroup.Add(rg);
                        if (rg._repeat)
                        {
                            Section sd = rg._group.SectionHeader;
                            if (sd._repeat)
                            {
                                SectionTypeEnum savesec = _currSection;
                                if (Columns > 1 && ColumnLayout == ColumnLayoutEnum.Down)
                                {
                                    // Don't repeat page header when we start column layout (C1PRINT-476).
                                    sd.Render(true, null);
                                }
                                else
                                {
                                    RenderPageHeaderFooter(sd);
                                }
                                _currSection = savesec;
                            }
                        }
                    }
                }
            }
        }

        internal void NewPage()
        {
            NewPage(0, false);
        }

        internal void NewPage(int flags)
        {
            NewPage(flags, false);
        }

        internal bool IsGroupBreak()
        {
            int rgCount;
            // The assignment inside the condition stores the count for the index lookup below; an
            // empty list means no group is active.
            if ((rgCount = _renderGroup.Count) == 0) return false;
            // check the groups the datasource says changed
            TalleRen report = ((RenderGroup)_renderGroup[rgCount - 1])._group._ownerReport;
            for (int n = 0; n < rgCount; n++)
            {
                RenderGroup rg = (RenderGroup)_renderGroup[n];
                TalleRen parent = rg._group._ownerReport;
                if ((object)report == (object)parent)
                {
                    object o = parent._script.Evaluate(rg._group._groupByExpr);
                    // A null value compares as an empty string, so a null group value matches a
                    // group whose stored value prints as empty.
                    if (o == null) o = string.Empty;
                    if (o.ToString() != rg._value.ToString()) return true;
                }
            }
            return false;
        }

        internal ArrayList CreatePageImages()
        {
            ArrayList list = new ArrayList();
            for (int n = 0; n < _doc.Pages.Count; n++)
            {
                list.Add(_doc.Pages[n].AsMetafile(_doc.CreationGraphics, _doc.EmfType, true,true));
            }
            return list;
        }

        internal double ToTwipsX(int pixels)
        {
            return ((double)pixels) * 1440 / _refDC.Dpi.X;
        }

        internal double ToTwipsY(int pixels)
        {
            return ((double)pixels) * 1440 / _refDC.Dpi.Y;
        }

        internal int ToPixelsX(double twips)
        {
            // Adding 0.5 before the cast rounds to the nearest pixel for positive values; the
            // ToTwips methods truncate instead.
            return (int)(twips * _refDC.Dpi.X / 1440 + 0.5);
        }

        internal int ToPixelsY(double twips)
        {
            return (int)(twips * _refDC.Dpi.Y / 1440 + 0.5);
        }

        internal Rectangle ToPixels(double left, double top, double width, double height)
        {
            return new Rectangle(
                (int)(left * _refDC.Dpi.X / 1440 + 0.5),
                (int)(top * _refDC.Dpi.Y / 1440 + 0.5),
                (int)(width * _refDC.Dpi.X / 1440 + 0.5),
                (int)(height * _refDC.Dpi.Y / 1440 + 0.5)
                );
        }

        internal Rectangle ToTwips(int left, int top, int width, int height)
        {
            return new Rectangle(
                (int)((double)left * 1440 / _refDC.Dpi.X),
                (int)((double)top * 1440 / _refDC.Dpi.Y),
                (int)((double)width * 1440 / _refDC.Dpi.X),
                (int)((double)height * 1440 / _refDC.Dpi.Y)
                );
        }

        internal Rectangle ToPixels(Rectangle rc)
        {
            return ToPixels((double)rc.Left, (double)rc.Top, (double)rc.Width, (double)rc.Height);
        }

        internal Rectangle ToTwips(Rectangle rc)
        {
            return ToTwips(rc.Left, rc.Top, rc.Width, rc.Height);
        }

        /// <summary>
        /// document page
        /// </summary>
        internal C1Page Page
        {
            get
            {
                if (_doc == null) return null;
                // Returns null outside the range of existing pages, for example before StartDoc
                // has added a page.
                if (_pageIndex < 0 || _pageIndex >= _doc.Pages.Count) return null;
                return _doc.Pages[_pageIndex];
            }
        }

        #endregion TalleRen Internal Methods/Properties

        #region Private Methods

        // clear last values from unbound fields since we're on a new page
        // (used during local output pagination)
        private void ClearLastFieldValues(bool pageOnly)
        {
			if (_ownerReport == null)
			{
				return;
			}	
            for (int i = 0; i < _ownerReport._fields.Count; i++)
            {
                Field f = (Field)_ownerReport._fields[i];
                // With pageOnly set, running-sum fields keep their last values across pages, while
                // other fields are cleared.
                if (!pageOnly || f._runningSum == RunningSumEnum.NoRunningSum) f._lastValue = null;
            }
        }

        // render background picture
        private void RenderBackgroundPicture()
        {
            // skip this if the layout is the master layout in a subreport
            if (IsSubreport()) return;

            // draw background image
            if (_picScale == PictureScaleEnum.Hide) return;

            // evaluate field and update picture if needed (if the user
            // maps this field to a picture object)
            object v;
            // A picture bound to a field is evaluated again for each page it appears on, so the
            // image can change from page to page.
            if (_pic != null && _pic._fieldName != null && _pic._fieldName.Length > 0)
            {
                v = _ownerReport._script.Evaluate(_pic._fieldName);
                _pic.Load(v);
            }

            // nothing to render!
            if (_pic == null || _pic._image == null)
            {
                return;
            }

            // configure background picture
            RenderImage image = new RenderImage(_doc);
            image.Image = _pic._image;
            TalleRenUtils.PicturePropsToImageAlign(_picAlign, _picScale, image);
            // The lowest Z order keeps the picture behind all page content.
            image.ZOrder = int.MinValue;
            // The picture fills the printable area between the margins, and PictureAlign and
            // PictureScale position it inside that area.
            RenderDirect(_marginLeft, _marginTop, image, _pageWidth - _marginLeft - _marginRight,
                         _pageHeight - _marginTop - _marginBottom);
        }

        // save page image for later
        private void SavePage(int pageNumber)
        {
            _ownerReport.FireEndPage();
        }

        #endregion Private Functions

    }
}
