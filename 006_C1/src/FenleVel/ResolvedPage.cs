/*
 * Lays out one page of a document. ResolvedPage turns page settings, margins and column
 * definitions into absolute bounds for the page, its header, footer and body, and splits the body
 * into PageColumn areas placed left to right. The header and footer fragments are laid out first
 * at the page width, so their heights can be taken off the body. The file also holds a stack of
 * fragment/dimension pairs, serializable usage details, helpers that size an area fragment from
 * its children (laying them out a second time when a child depends on the parent's auto size), and
 * helpers that size and draw barcode images.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace C1.FenleVel
{
	#region ResolvedPage

	/// <summary>
	/// A page of document with final dimensions.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ResolvedPage : PageArea
	{
		// Private members.
		[C1ParentReference]
		private C1Page _page;
		/// <summary>
		/// Header, footer and body are created by the public constructor with this page as their
		/// parent, and Resolve sets their bounds.
		/// </summary>
		[C1TypeSerialization(C1TypeSerializationEnum.None), C1ReferenceDest, XmlElement("Header")]
		private ChildPageArea _header;
		[C1ReferenceDest, C1TypeSerialization(C1TypeSerializationEnum.None), XmlElement("Footer")]
		private ChildPageArea _footer;
		[C1ReferenceDest, XmlElement("Body"), C1TypeSerialization(C1TypeSerializationEnum.None)]
		private PageAreaBody _body;
		/// <summary>
		/// Full paper size in resolved units, including margins; it stays 0 until Resolve runs.
		/// </summary>
		[XmlAttribute("FullWidth")]
		private double _fullWidth;
		[XmlAttribute("FullHeight")]
		private double _fullHeight;

		/// <summary>
		/// The parameterless constructor leaves the page reference and all three areas null.
		/// </summary>
		internal ResolvedPage()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ResolvedPage"/> class.
		/// </summary>
		public ResolvedPage(C1Page page)
		{
			_page = page;
			// Each area gets this page as its parent, so it can reach the page's settings and
			// document.
			_header = new ChildPageArea(this);
			_footer = new ChildPageArea(this);
			_body = new PageAreaBody(this);
		}

		// Use "availableWidth" and "columnsDef" for resolving per page column layout,
		// return page width, create and add "columns" to list.
		private double ResolveColumns(double availableWidth, PageColumnDefCollection columnsDef, List<ColumnInfo> columns)
		{
			// With no column definitions the page has a single column of the full available width
			// and zero spacing.
			if (columnsDef == null || columnsDef.Count == 0)
			{
				columns.Add(new ColumnInfo(availableWidth, 0));
			}
			else
			{
				// uspacing sums the absolute widths plus the spacing that follows every column
				// except the last, so auto columns share only what is left.
				double uspacing = 0;
				int autoColumns = 0;
				for (int i = 0; i < columnsDef.Count; i++)
				{
					PageColumnDef columnDef = columnsDef[i];
					ColumnInfo col = new ColumnInfo();
					columns.Add(col);

					// A spacing that is not an absolute length falls back to the default spacing,
					// and a warning is recorded instead of failing.
					LengthAbs s = columnDef.Spacing.AsUnit as LengthAbs;
					if (s == null)
					{
						s = PageColumnDef.c_DefSpacing;
						Document.AddWarning(GenerateErrorEnum.ResolvingDimension, null,
							string.Format(Strings.PageArea.Errors.ColumnSpacingNotAbs, columnDef.Spacing, PageColumnDef.c_DefSpacing));
					}
					col.Spacing = Document.GetLengthAbsValue(s, Document.Style, Page);
					// The last column's spacing is not counted, because no column follows it on
					// the page.
					if (i < columnsDef.Count - 1)
						uspacing += col.Spacing;

					LengthBase cwidth = columnDef.Width.AsUnit;
					if (cwidth.IsAbs)
					{
						col.Width = Document.GetLengthAbsValue((LengthAbs)cwidth, Document.Style, Page);
						uspacing += col.Width;
					}
					else
					{
						if (!cwidth.IsAuto)
						{
							Document.AddWarning(GenerateErrorEnum.ResolvingDimension, null,
								string.Format(Strings.PageArea.Errors.ColumnWidth, cwidth));
						}
						// Double.MaxValue marks an auto column. A width that is neither absolute
						// nor auto is treated as auto after a warning.
						col.Width = Double.MaxValue;
						autoColumns++;
					}

				}
				// Auto columns share the remaining width equally. Example: available 100, columns
				// (30, spacing 5), (auto, 5), (auto, 5) give uspacing 40, so each auto column gets
				// (100 - 40) / 2 = 30.
				while (autoColumns > 0)
				{
					double li;
					// When Document.FC.G holds for uspacing and availableWidth, auto columns get
					// no width and are removed below.
					if (Document.FC.G(uspacing, availableWidth))
					{
						li = 0;
					}
					else
					{
						li = (availableWidth - uspacing) / autoColumns;
					}
					for (int i = 0; i < columns.Count; i++)
					{
						bool auto = Document.FC.EQ(columns[i].Width, Double.MaxValue);
						// A zero-width column, or an auto column with no width to get, is dropped
						// together with its spacing. The loop then breaks and the outer while
						// recomputes li, because the list and the counts have changed.
						if (Document.FC.EQ(columns[i].Width, 0) || (auto && Document.FC.EQ(li, 0)))
						{
							uspacing -= columns[i].Spacing;
							if (auto) autoColumns--;
							columns.RemoveAt(i);
							// Resolving started again.
							break;
						}
						if (auto)
						{
							columns[i].Width = li;
							autoColumns--;
						}
					}
				}
				// If every column was removed, the page falls back to one full-width column.
				if (columns.Count <= 0)
					columns.Add(new ColumnInfo(availableWidth, 0));
			}
			// The total is every column's width plus the spacing between them. For the example
			// above: 30 + (30 + 5) + (30 + 5) = 100.
			double columnPageWidth = columns[columns.Count - 1].Width;
			for (int i = 0; i < columns.Count - 1; ++i)
				columnPageWidth += columns[i].Width + columns[i].Spacing;
			return columnPageWidth;
		}

		private double ResolveTitle(double availableWidth, DocumentTitle documentTitle, out RenderFragment titleFragment)
		{
			// A null fragment means there is no title, and its height counts as 0. Otherwise the
			// fragment is given the exact width and its children are laid out, and the resulting
			// height is returned.
			titleFragment = documentTitle.BuildFragmentOfContent();
			if (titleFragment == null) {
				return 0.0;
			}
			documentTitle.CurrentPage = this;
			FragmentResolvedInfo resolvedInfo = titleFragment.RenderObject.ResolvedInfo;
			resolvedInfo.SetDim(RefDim.Width, availableWidth);
			titleFragment.ResolveChildrenLayout();
			return resolvedInfo.GetDim(RefDim.Height);
		}

		/// <summary>
		/// Temporary layout data is cleared in each of the three areas in turn.
		/// </summary>
		internal override void InternalClearTemporaryInfo()
		{
			_header.ClearTemporaryInfo();
			_footer.ClearTemporaryInfo();
			_body.ClearTemporaryInfo();
		}

		internal void Resolve(out RenderFragment header, out RenderFragment footer)
		{
			// Printer paper size is given in portrait, so width and height are swapped for
			// landscape.
			if (PageSettings.UsePrinterPaperSize)
			{
				_fullWidth = Document.PrinterPaperWidth;
				_fullHeight = Document.PrinterPaperHeight;
				if (PageSettings.Landscape) Utils.Swap(ref _fullWidth, ref _fullHeight);
			}
			else
			{
				_fullWidth = Document.GetLengthAbsValue((LengthAbs)PageSettings.Width.AsUnit, Document.Style, Page);
				_fullHeight = Document.GetLengthAbsValue((LengthAbs)PageSettings.Height.AsUnit, Document.Style, Page);
			}
			// Calculate page bounds.
			double left = Document.GetLengthAbsValue((LengthAbs)PageSettings.LeftMargin.AsUnit, Document.Style, Page);
			double top = Document.GetLengthAbsValue((LengthAbs)PageSettings.TopMargin.AsUnit, Document.Style, Page);
			double right = Document.GetLengthAbsValue((LengthAbs)PageSettings.RightMargin.AsUnit, Document.Style, Page);
			double bottom = Document.GetLengthAbsValue((LengthAbs)PageSettings.BottomMargin.AsUnit, Document.Style, Page);
			// Only the horizontal margins come off the width here. The vertical margins are taken
			// off when the bounds are set.
			double width = _fullWidth - left - right;
			// Calculate page columns layout.
			List<ColumnInfo> columns = new List<ColumnInfo>();
			// Column definitions come from the document's current page layout and are resolved
			// against the width inside the margins.
			double columnPageWidth = ResolveColumns(width, Page.Document.CurrentPageLayout.Columns, columns);

			//compatibility
			if (Document.CompatibilityOptions.HeaderFooterWidthAsTotalColumnWidth)
				width = columnPageWidth;

			// These provisional bounds, with zero-height header and footer, are set before
			// ResolveTitle lays out the title fragments with this page as their current page. The
			// bounds are set again once the heights are known.
			SetBounds(left, top, width, _fullHeight - top - bottom);

			// First, synchronize Header, Body and Footer.
			_header.SetBounds(left, top, width, 0);
			_footer.SetBounds(left, 0, width, 0);
			_body.SetBounds(left, 0, width, 0);
			// Create and resolve headers and footer if present.
			// Returns height of rendered title.
			double headerHeight = ResolveTitle(width, Document.Header, out header); 
			double footerHeight = ResolveTitle(width, Document.Footer, out footer);
			// Second, synchronize Header, Body and Footer.
			SetBounds(left, top, width, _fullHeight - top - bottom);
			_header.SetBounds(left, top, width, headerHeight);
			// The footer sits just above the bottom margin. Example: full height 1100, bottom
			// margin 50 and footer 30 put its top at 1020.
			_footer.SetBounds(left, _fullHeight - bottom - footerHeight, width, footerHeight);
			// The body fills the space between header and footer. With top 50, bottom 50, header
			// 40 and footer 30 on a 1100 page, the body starts at 90 and is 930 high.
			_body.SetBounds(left, top + headerHeight, width, _fullHeight - top - bottom - headerHeight - footerHeight);
			// Build columns.
			double colX = left;
			// Columns are placed from the left margin, each one shifted by the previous column's
			// width plus its spacing, and all of them share the body's top and height.
			PageColumn[] columnsINWidthElements = new PageColumn[columns.Count];
			for (int i = 0; i < columnsINWidthElements.Length; i++)
			{
				columnsINWidthElements[i] = new PageColumn(_body);
				columnsINWidthElements[i].SetBounds(colX, _body.Bounds.Top, columns[i].Width, _body.Bounds.Height);
				colX += columns[i].Width + columns[i].Spacing;
			}
			_body.SetColumns(columnsINWidthElements);
		}

		/// <summary>
		/// Page.
		/// </summary>
		public override C1Page Page
		{
			get { return _page; }
		}

		/// <summary>
		/// Page settings collection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1PageSettings PageSettings
		{
			get { return Page.PageSettings; }
		}

		/// <summary>
		/// Header.
		/// </summary>
		public ChildPageArea Header
		{
			get { return _header; }
		}

		/// <summary>
		/// Footer.
		/// </summary>
		public ChildPageArea Footer
		{
			get { return _footer; }
		}

		/// <summary>
		/// Body.
		/// </summary>
		public PageAreaBody Body
		{
			get { return _body; }
		}

		/// <summary>
		/// Page width.
		/// </summary>
		public double FullWidth
		{
			get { return _fullWidth; }
		}

		/// <summary>
		/// Page height.
		/// </summary>
		public double FullHeight
		{
			get { return _fullHeight; }
		}
		/// <summary>
		/// Width and spacing of one resolved column. A Width of Double.MaxValue marks an auto
		/// column during ResolveColumns.
		/// </summary>
		class ColumnInfo
		{
			public ColumnInfo()
			{
			}

			public ColumnInfo(double width, double space)
			{
				Width = width;
				Spacing = space;
			}

			public double Width;
			public double Spacing;
		}
	}

	#endregion

	#region PageColumn

	/// <summary>
	/// Is used to define one column of the ResolvedPage object.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PageColumn : ChildPageArea
	{
		internal PageColumn()
		{
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="PageColumn"/> class.
		/// </summary>
		public PageColumn(PageArea parent)
			: base(parent)
		{
		}

		/// <summary>
		/// Index of the column.
		/// </summary>
		public int Index
		{
			// The index is looked up in the parent body each time, so it reflects the columns set
			// by SetColumns.
			get { return Parent.IndexOfColumn(this); }
		}

		/// <summary>
		/// Parent container.
		/// </summary>
		public PageAreaBody Parent
		{
			get { return (PageAreaBody)base.Parent; }
		}

		/// <summary>
		/// Is last column.
		/// </summary>
		public bool IsLast
		{
			// IsLast and IsFirst compare by reference against the parent's first and last columns.
			get { return Object.ReferenceEquals(Parent[Parent.ColumnCount - 1], this); }
		}

		/// <summary>
		/// Is first column.
		/// </summary>
		public bool IsFirst
		{
			get { return Object.ReferenceEquals(Parent[0], this); }
		}

		/// <summary>
		/// Next column.
		/// </summary>
		public PageColumn Next
		{
			get
			{
				int index = Index;
				// Next returns null for the last column, and Prev returns null for the first.
				if (index >= Parent.ColumnCount - 1)
					return null;
				else
					return Parent[index + 1];
			}
		}

		/// <summary>
		/// Previous column.
		/// </summary>
		public PageColumn Prev
		{
			get
			{
				int index = Index;
				if (index <= 0)
					return null;
				else
					return Parent[index - 1];
			}
		}
	}

	#endregion

	#region ResolvingStack

	/// <summary>
	/// Records which fragment and dimension pairs are being resolved. The list is created only on
	/// the first push.
	/// </summary>
	class ResolvingStack
	{
		// Private members
		ArrayList _items;

		// Public methods
		public void PushDim(RenderFragment fragment, RefDim dim)
		{
			Items.Add(new Item(fragment, dim));
		}

		public void PopDim()
		{
			// PopDim must follow a matching PushDim; on an empty list RemoveAt(-1) throws
			// ArgumentOutOfRangeException.
			Items.RemoveAt(Items.Count - 1);
		}

		public bool HasDim(RenderFragment fragment, RefDim dim)
		{
			// Before any push, HasDim answers false without creating the list.
			if (_items == null)
				return false;
			foreach(Item i in _items)
			{
				if (i.Fragment == fragment && i.Dim == dim)
					return true;
			}
			return false;
		}

		class Item
		{
			public Item(RenderFragment fragment, RefDim dim)
			{
				Fragment = fragment; Dim = dim;
			}

			public RenderFragment Fragment;
			public RefDim Dim;
		}

		// Internal implementation
		internal ArrayList Items
		{
			get
			{
				if (_items == null)
					_items = new ArrayList();
				return _items;
			}
		}
	}

	#endregion

	#region UsageInfo

	/// <summary>
	/// Usage information. This object is serializable.
	/// </summary>
	[C1ClassSerialization(true)]
	public class UsageInfo
	{
		[XmlAttribute("GeneratedDateTime")]
		private DateTime _generatedDateTime;
		[XmlAttribute("PrintedDateTime")]
		private DateTime _printedDateTime;
		[XmlAttribute("LastPrinterName")]
		private string _lastPrinterName;
		[XmlAttribute("LastFileName")]
		private string _lastFileName;

		/// <summary>
		/// Initializes a new instance of the <see cref="UsageInfo"/> class.
		/// </summary>
		public UsageInfo()
		{
		}

		/// <summary>
		/// Assigns this object by object provided as a source.
		/// </summary>
		/// <param name="source">The source object.</param>
		public void AssignFrom(UsageInfo source)
		{
			// All four fields are copied. The strings are shared references and the DateTimes are
			// value copies.
			_generatedDateTime = source._generatedDateTime;
			_printedDateTime = source._printedDateTime;
			_lastPrinterName = source._lastPrinterName;
			_lastFileName = source._lastFileName;
		}

		/// <summary>
		/// Clones current settings.
		/// </summary>
		public UsageInfo Clone()
		{
			UsageInfo result = new UsageInfo();
			result.AssignFrom(this);
			return result;
		}

		/// <summary>
		/// Clears usage info.
		/// </summary>
		public void Clear()
		{
			// Clear stamps both times with the current local time rather than a default value.
			_lastFileName = null;
			_lastPrinterName = null;
			_printedDateTime = DateTime.Now;
			_generatedDateTime = DateTime.Now;
		}

		/// <summary>
		/// Gets or sets time and date when object has been generated.
		/// </summary>
		public DateTime GeneratedDateTime
		{
			get { return _generatedDateTime; }
			set { _generatedDateTime = value; }
		}

		/// <summary>
		/// Gets or sets time and date when object has been last printed.
		/// </summary>
		public DateTime PrintedDateTime
		{
			get { return _printedDateTime; }
			set { _printedDateTime = value; }
		}

		/// <summary>
		/// Gets or sets name of the printer used for latest print operation.
		/// </summary>
		public string LastPrinterName
		{
			// A null name reads back as an empty string, so callers never see null here.
			get { return _lastPrinterName ?? string.Empty; }
			set { _lastPrinterName = value; }
		}

		/// <summary>
		/// Gets or sets name of the file used for latest export operation.
		/// </summary>
		public string LastFileName
		{
			get { return _lastFileName ?? string.Empty; }
			set { _lastFileName = value; }
		}
	}

	#endregion

	#region AreaUtils
	//========================================================================================
	// Use this utilities when inherited from AreaRenderObject.
	//========================================================================================
	static class AreaUtils
	{
		// Helper method for fragment which contain children or inherited from AreaRenderObject.
		public static void CalcLength(RenderFragment rf, RefDim dim)
		{
			// The casts require rf to implement IAreaFragment and its resolved info to implement
			// IAreaResolvedInfo; otherwise they throw InvalidCastException.
			IAreaFragment frag = (IAreaFragment)rf;
			IAreaResolvedInfo info = (IAreaResolvedInfo)rf.RenderObject.ResolvedInfo;
			// While the parent lays out its children, a child asking for a dimension the parent is
			// auto-sizing gets no value. The request is only flagged, and ResolveChildrenLayout
			// handles it after that child's layout.
			if (info.IsChildrenProcessing)
			{
				switch (dim)
				{
					case RefDim.Width:
					case RefDim.ChildRight:
						if (info.AutoWidthResolved)
							info.AutoSizeRequested = true;
						break;
					case RefDim.Height:
					case RefDim.ChildBottom:
						if (info.AutoHeightResolved)
							info.AutoSizeRequested = true;
						break;
				}
			}
			else
			{
				// Outside child processing, the length is computed normally.
				frag.BaseCalcLength(dim);
			}
		}

		// Helper method for fragment which contain children or inherited from AreaRenderObject.
		public static void ResolveChildrenLayout(RenderFragment rf, LengthBase width, LengthBase height)
		{
			FragmentResolvedInfo info = rf.RenderObject.ResolvedInfo;
			IAreaResolvedInfo areaInfo = (IAreaResolvedInfo)info;
			IAreaFragment frag = (IAreaFragment)rf;

			// A dimension counts as auto only if it is declared auto and has not already been
			// given a value.
			areaInfo.AutoWidthResolved = width.IsAuto && !info.HasDim(RefDim.Width);
			areaInfo.AutoHeightResolved = height.IsAuto && !info.HasDim(RefDim.Height);
			if (!areaInfo.AutoWidthResolved && !areaInfo.AutoHeightResolved)
			{
				frag.BaseResolveChildrenLayout(width, height);
				return;
			}
			// Without children, an auto dimension is just the sum of the inner offsets on its two
			// sides.
			if (!rf.HasChildren)
			{
				if (areaInfo.AutoWidthResolved)
					info.Width = info.LeftOffset + info.RightOffset;
				else
					rf.ResolveLength(RefDim.Width, width);
				if (areaInfo.AutoHeightResolved)
					info.Height = info.TopOffset + info.BottomOffset;
				else
					rf.ResolveLength(RefDim.Height, height);
			}
			else
			{
				List<RenderFragment> autoSizeRequesters = new List<RenderFragment>();
				// This flag switches CalcLength into request mode. The finally block clears it
				// even if a child's layout throws.
				areaInfo.IsChildrenProcessing = true;
				try
				{
					// Auto dimensions start at 0 so children read a defined size during the first
					// pass.
					if (areaInfo.AutoWidthResolved)
						info.Width = 0;
					else
						rf.ResolveLength(RefDim.Width, width);
					if (areaInfo.AutoHeightResolved)
						info.Height = 0;
					else
						rf.ResolveLength(RefDim.Height, height);
					// ResolveChildrensLayout
					info.CurPoint.X = 0; // Current point.
					info.CurPoint.Y = 0;
					info.MaxHeight = 0;
					// Result widths / height.
					double rw = 0;
					double rh = 0;

					// Resolving width.
					double rwa = 0;
					double rha = 0;
					bool anySized = false;
					foreach (RenderFragment child in rf.Children)
					{
						FragmentResolvedInfo ichInfo = child.RenderObject.ResolvedInfo;
						double oldCurX = info.CurPoint.X;
						double oldCurY = info.CurPoint.Y;
						double oldMaxH = info.MaxHeight;
						child.ResolveLayout();
						// The child depended on the parent's auto size, so its own size is kept as
						// a fallback. The cursor is restored and the requesters' layouts are
						// reset, so it takes no space in this pass.
						if (areaInfo.AutoSizeRequested)
						{
							areaInfo.AutoSizeRequested = false;
							rwa = Math.Max(rwa, ichInfo.Width);
							rha = Math.Max(rha, ichInfo.Height);
							info.CurPoint.X = oldCurX;
							info.CurPoint.Y = oldCurY;
							info.MaxHeight = oldMaxH;
							autoSizeRequesters.Add(child);
							foreach (RenderFragment r in autoSizeRequesters)
								r.RenderObject.ResetLayoutDimensions();
							continue;
						}
						rw = Math.Max(rw, ichInfo.RelRight);
						rh = Math.Max(rh, ichInfo.RelBottom);
						anySized = true;
					}
					// If only requesters exist, their largest sizes become the content size. A
					// zero fallback in either direction is reported as a cyclic reference instead.
					if (!anySized)
					{
						if (rf.FC.EQ(rha, 0) || rf.FC.EQ(rwa, 0))
						{
							rf.Document.AddWarning(GenerateErrorEnum.CyclicReference, rf, Strings.RenderArea.Errors.CantResolveAutoDimension);
						}
						else
						{
							rw = rwa;
							rh = rha;
						}
					}

					// The content extent plus the offsets gives the size. Example: a child
					// reaching RelRight 80 with offsets 5 and 5 gives a width of 90.
					if (areaInfo.AutoWidthResolved)
						info.Width = rw + info.LeftOffset + info.RightOffset;
					if (areaInfo.AutoHeightResolved)
						info.Height = rh + info.TopOffset + info.BottomOffset;

				}
				finally
				{
					areaInfo.IsChildrenProcessing = false;
				}

				// With the auto size now known, every child is reset and laid out again, and the
				// extent is measured afresh. This time requesters read the real size.
				if (autoSizeRequesters.Count > 0)
				{
					foreach (RenderFragment r in rf.Children)
						r.RenderObject.ResetLayoutDimensions();
					info.CurPoint.X = 0; // Current point.
					info.CurPoint.Y = 0;
					info.MaxHeight = 0;
					// Result widths / height.
					double rw = 0;
					double rh = 0;
					foreach (RenderFragment child in rf.Children)
					{
						child.ResolveLayout();
						rw = Math.Max(rw, child.RenderObject.ResolvedInfo.RelRight);
						rh = Math.Max(rh, child.RenderObject.ResolvedInfo.RelBottom);
					}
					if (areaInfo.AutoWidthResolved)
						info.Width = rw + info.LeftOffset + info.RightOffset;
					if (areaInfo.AutoHeightResolved)
						info.Height = rh + info.TopOffset + info.BottomOffset;
				}
			}
		}
	}
	#endregion

	#region BarCodeUtils
	static class BarCodeUtils
	{
		public static double GetContentAutoWidth(RenderFragment rf, Image image, double height)
		{
			if (image == null)
			{
				return 0;
			}
			// The image's natural size is converted to document units at the document's creation
			// DPI in both directions.
			SizeF size = GraphicsUtils.GetImageSize(image, rf.Document.ResolvedUnit, rf.Document.CreationDpi, rf.Document.CreationDpi);
			// Width scales with the height asked for only when the image keeps its aspect ratio
			// and stretches vertically, as in ImageUtils.
			if ((bool)rf.RenderObject.Style.GetPropValue(Style.c_propImageAlignKeepAspectRatio, rf) &&
				(bool)rf.RenderObject.Style.GetPropValue(Style.c_propImageAlignStretchVert, rf))
			{
				// Example: a 40 by 20 image asked to be 60 high becomes 40 * 60 / 20 = 120 wide.
				size.Width *= (float)(height / size.Height);
			}
			// The inner offsets are added to the image width as Left minus Right.
			return size.Width + rf.DrawInner.Left - rf.DrawInner.Right;
		}

		public static double GetContentAutoHeight(RenderFragment rf, Image image, double width)
		{
			if (image == null)
			{
				return 0;
			}
			SizeF size = GraphicsUtils.GetImageSize(image, rf.Document.ResolvedUnit, rf.Document.CreationDpi, rf.Document.CreationDpi);
			// Height scales with the given width only when the image keeps its aspect ratio and
			// stretches horizontally.
			if ((bool)rf.RenderObject.Style.GetPropValue(Style.c_propImageAlignKeepAspectRatio, rf) &&
				(bool)rf.RenderObject.Style.GetPropValue(Style.c_propImageAlignStretchHorz, rf))
			{
				// Example: a 40 by 20 image given width 80 becomes 20 * 80 / 40 = 40 high.
				size.Height *= (float)(width / size.Width);
			}
			return size.Height + rf.DrawInner.Top - rf.DrawInner.Bottom;
		}

		public static void GetContentAutoSize(RenderFragment rf, Image image, ref double width, ref double height)
		{
			if (image == null)
			{
				width = 0;
				height = 0;
				return;
			}
			SizeF size = GraphicsUtils.GetImageSize(image, rf.Document.ResolvedUnit, rf.Document.CreationDpi, rf.Document.CreationDpi);
			// This returns the natural size with no aspect scaling, plus the inner offsets. A null
			// image yields 0 by 0.
			width = size.Width;
			height = size.Height;
			width += (rf.DrawInner.Left - rf.DrawInner.Right);
			height += (rf.DrawInner.Top - rf.DrawInner.Bottom);
		}

		public static void Draw(RenderFragment rf, Image image, Graphics graphics, Rectangle boundsRect, Rectangle drawingBoundsRect)
		{
			// Without an image nothing is drawn. Otherwise the image is drawn into
			// drawingBoundsRect using the style's image alignment.
			if (image == null)
				return;
			ImageAlign align = rf.RenderObject.Style.GetImageAlign(rf);
			GraphicsUtils.DrawImage(graphics, image, drawingBoundsRect, align, null, true);
		}
	}
	#endregion
}
