/*
 * Exposes the report document's page layout settings to scripts: margins, column count, paper and
 * custom sizes, orientation, page header and footer rules, and the watermark picture. Most getters
 * read the default page layout. Setters write both the current page layout and the default one,
 * and for the watermark also the first-page layout, so the page in progress and later pages agree.
 * Every setter that changes something returns without effect when the report has a parent report.
 * Paper size, custom size, orientation and the header and footer rules are read from document tags
 * named ImportedData..., with a fallback value passed in.
 */
using System;
using System.Reflection;
using System.Drawing.Printing;
using C1.TalleRen;
using C1.FenleVel;
using C1.FenleVel.Import;

namespace C1.FenleVel.Scripting.TalleRenScript.Wrappers
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class Layout
	{
		/// <summary>
		/// The wrapped report; its document holds all the layout state read and written here.
		/// </summary>
		private TalleRen _report;

		internal Layout(TalleRen report)
		{
			_report = report;
		}

		private bool IsTopParentReport
		{
			get
			{
				// Only a report with no parent may change the layout; the setters of nested
				// reports return early.
				return _report.ParentReport == null;
			}
		}

		public double Width
		{
			get
			{
				// This is the width of the first column in the default layout, not the page width.
				return _report.Document.PageLayouts.Default.Columns[0].Width.Value;
			}
			set
			{
			}
		}

		public double MarginLeft
		{
			get
			{
				// Getters return the default layout's number as stored; the setters store the
				// value in twips.
				return _report.Document.PageLayouts.Default.PageSettings.LeftMargin.Value;
			}
			set
			{
				if (!IsTopParentReport)
					return;
				// Both the current and the default layout are written, so the page being laid out
				// and later pages use the same margin.
				_report.Document.CurrentPageLayout.PageSettings.LeftMargin = new Unit(value, UnitTypeEnum.Twip);
				_report.Document.PageLayouts.Default.PageSettings.LeftMargin = new Unit(value, UnitTypeEnum.Twip);
			}
		}

		public double MarginTop
		{
			get
			{
				return _report.Document.PageLayouts.Default.PageSettings.TopMargin.Value;
			}
			set
			{
				if (!IsTopParentReport)
					return;
				_report.Document.CurrentPageLayout.PageSettings.TopMargin = new Unit(value, UnitTypeEnum.Twip);
				_report.Document.PageLayouts.Default.PageSettings.TopMargin = new Unit(value, UnitTypeEnum.Twip);
			}
		}

		public double MarginRight
		{
			get
			{
				return _report.Document.PageLayouts.Default.PageSettings.RightMargin.Value;
			}
			set
			{
				if (!IsTopParentReport)
					return;
				_report.Document.CurrentPageLayout.PageSettings.RightMargin = new Unit(value, UnitTypeEnum.Twip);
				_report.Document.PageLayouts.Default.PageSettings.RightMargin = new Unit(value, UnitTypeEnum.Twip);
			}
		}

		public double MarginBottom
		{
			get
			{
				return _report.Document.PageLayouts.Default.PageSettings.BottomMargin.Value;
			}
			set
			{
				if (!IsTopParentReport)
					return;
				_report.Document.CurrentPageLayout.PageSettings.BottomMargin = new Unit(value, UnitTypeEnum.Twip);
				_report.Document.PageLayouts.Default.PageSettings.BottomMargin = new Unit(value, UnitTypeEnum.Twip);
			}
		}

		public int Columns
		{
			get
			{
				return _report.Document.PageLayout.Columns.Count;
			}
			set
			{
				if (!IsTopParentReport)
					return;
				// Zero or negative counts throw before any column is removed.
				if (value <= 0) throw new ArgumentException(C1.FenleVel.Strings.Layout.Errors.InvalidColumnCount);

				// The current layout's first column width is captured before clearing, and every
				// new column in both layouts gets it with empty spacing; e.g. a value of 3 adds
				// three columns of width w to each layout.
				Unit w = _report.Document.CurrentPageLayout.Columns[0].Width;
				_report.Document.PageLayouts.Default.Columns.Clear();
				_report.Document.CurrentPageLayout.Columns.Clear();
				for (int i = 0; i < value; i++)
				{
					_report.Document.PageLayouts.Default.Columns.Add(w, Unit.Empty);
					_report.Document.CurrentPageLayout.Columns.Add(w, Unit.Empty);
				}
			}
		}

		public PaperKind PaperSize
		{
			get
			{
				// A paper size stored in the tag wins; otherwise the default layout's paper kind
				// is returned.
				return (PaperKind)_report.Document.GetTagValue("ImportedDataPaperSize", _report.Document.PageLayouts.Default.PageSettings.PaperKind);
			}
			set
			{
			}
		}

		public double CustomWidth
		{
			get
			{
				return (double)_report.Document.GetTagValue("ImportedDataCustomWidth", _report.Document.PageLayouts.Default.PageSettings.Width.Value);
			}
			set
			{
			}
		}

		public double CustomHeight
		{
			get
			{
				return (double)_report.Document.GetTagValue("ImportedDataCustomHeight", _report.Document.PageLayouts.Default.PageSettings.Height.Value);
			}
			set
			{
			}
		}

		public OrientationEnum Orientation
		{
			get
			{
				// With no tag, the default page settings' Landscape flag chooses between the two
				// orientations.
				return (OrientationEnum)_report.Document.GetTagValue("ImportedDataOrientation", (_report.Document.PageLayouts.Default.PageSettings.Landscape ? OrientationEnum.Landscape : OrientationEnum.Portrait));
			}
			set
			{
			}
		}

		public HdrFtrEnum PageHeader
		{
			get
			{
				// The header rule lives only in a document tag and defaults to AllPages when none
				// was stored.
				return (HdrFtrEnum)_report.Document.GetTagValue("ImportedDataPageHeader", HdrFtrEnum.AllPages);
			}
			set
			{
				if (!IsTopParentReport)
					return;
				// Assigning the current value returns at once, so the tag and page flags are
				// rewritten only on a real change.
				if (this.PageHeader == value) return;
				_report.Document.SetTagValue("ImportedDataPageHeader", value);

				RenderSection ph = null;
				// Only the first page header section among the body's direct children is found;
				// nested ones are not searched.
				foreach(RenderObject o in _report.Document.Body.Children)
				{
					RenderSection r = o as RenderSection;
					if(r != null)
						if (r.Type == SectionTypeEnum.PageHeader)
						{
							ph = r; break;
						}
				}
				switch (value)
				{
					case HdrFtrEnum.AllPages:
                    case HdrFtrEnum.NotWithReportFtr:
                        // Both values print the header on the first page, and only AllPages also
                        // on the last; e.g. NotWithReportFtr prints on the first page but not the
                        // last, and the page header section is made visible.
                        _report.Document.PageLayouts.PrintHeaderOnFirstPage = true;
                        _report.Document.PageLayouts.PrintHeaderOnLastPage = (value == HdrFtrEnum.AllPages);
						if (ph != null) ph.Visibility = VisibilityEnum.Visible;
						break;
                    case HdrFtrEnum.NotWithReportHdr:
                    case HdrFtrEnum.NotWithReportHdrFtr:
                        // Both values that exclude the report header skip the first page and
                        // collapse the body's page header section; NotWithReportHdr still prints
                        // on the last page.
                        _report.Document.PageLayouts.PrintHeaderOnFirstPage = false;
                        _report.Document.PageLayouts.PrintHeaderOnLastPage = (value == HdrFtrEnum.NotWithReportHdr);
						if (ph != null) ph.Visibility = VisibilityEnum.Collapse;
						break;
				}
			}
		}

		public HdrFtrEnum PageFooter
		{
			get
			{
				return (HdrFtrEnum)_report.Document.GetTagValue("ImportedDataPageFooter", HdrFtrEnum.AllPages);
			}
			set
			{
				if (!IsTopParentReport)
					return;
				if (this.PageFooter == value) return;
				_report.Document.SetTagValue("ImportedDataPageFooter", value);
                switch (value)
                {
                    case HdrFtrEnum.AllPages:
                    case HdrFtrEnum.NotWithReportHdr:
                        // The footer mirrors the header: both values print on the last page, and
                        // only AllPages also on the first; no footer section visibility is
                        // changed.
                        _report.Document.PageLayouts.PrintFooterOnFirstPage = (value == HdrFtrEnum.AllPages);
                        _report.Document.PageLayouts.PrintFooterOnLastPage = true;
                        break;
                    case HdrFtrEnum.NotWithReportFtr:
                    case HdrFtrEnum.NotWithReportHdrFtr:
                        // Both values that exclude the report footer skip the last page, and
                        // NotWithReportFtr still prints on the first.
                        _report.Document.PageLayouts.PrintFooterOnFirstPage = (value == HdrFtrEnum.NotWithReportFtr);
                        _report.Document.PageLayouts.PrintFooterOnLastPage = false;
                        break;
                }
			}
		}

		public object Picture
		{
			get
			{
				// The getter reads the picture from the current layout's watermark field.
				return ((RenderField)_report.Document.CurrentPageLayout.Watermark).Picture;
			}
			set
			{
				if (!IsTopParentReport)
					return;
				((RenderField)_report.Document.CurrentPageLayout.Watermark).Picture = value;
				((RenderField)_report.Document.PageLayouts.Default.Watermark).Picture = value;
				((RenderField)_report.Document.PageLayouts.FirstPage.Watermark).Picture = value;
			}
		}

		public PictureAlignEnum PictureAlign
		{
			get
			{
				PictureAlignEnum align;
				PictureScaleEnum scale;
                // Align and scale are decoded together from the current watermark, so setting one
                // keeps the other's present value.
                TalleRenImporter.GetPictureProps(_report.Document.CurrentPageLayout.Watermark, out align, out scale);
				return align;
			}
			set
			{
				if (!IsTopParentReport)
					return;
				PictureAlignEnum align;
				PictureScaleEnum scale;
                TalleRenImporter.GetPictureProps(_report.Document.CurrentPageLayout.Watermark, out align, out scale);
				// All three layouts are reapplied only when the value differs from the current
				// layout's alignment.
				if (align != value)
				{
					TalleRenUtils.PicturePropsToImageAlign(value, scale, _report.Document.CurrentPageLayout.Watermark);
					TalleRenUtils.PicturePropsToImageAlign(value, scale, _report.Document.PageLayouts.Default.Watermark);
					TalleRenUtils.PicturePropsToImageAlign(value, scale, _report.Document.PageLayouts.FirstPage.Watermark);
				}
			}
		}

		public PictureScaleEnum PictureScale
		{
			get
			{
				PictureAlignEnum align;
				PictureScaleEnum scale;
                TalleRenImporter.GetPictureProps(_report.Document.CurrentPageLayout.Watermark, out align, out scale);
				return scale;
			}
			set
			{
				if (!IsTopParentReport)
					return;
				PictureAlignEnum align;
				PictureScaleEnum scale;
                TalleRenImporter.GetPictureProps(_report.Document.CurrentPageLayout.Watermark, out align, out scale);
				// Same rule as PictureAlign: the current alignment is kept, and all three layouts
				// change only when the scale differs.
				if (scale != value)
				{
					TalleRenUtils.PicturePropsToImageAlign(align, value, _report.Document.CurrentPageLayout.Watermark);
					TalleRenUtils.PicturePropsToImageAlign(align, value, _report.Document.PageLayouts.Default.Watermark);
					TalleRenUtils.PicturePropsToImageAlign(align, value, _report.Document.PageLayouts.FirstPage.Watermark);
				}
			}
		}

		public PictureShowEnum PictureShow
		{
			get
			{
				RenderField rfFirst = _report.Document.PageLayouts.FirstPage.Watermark as RenderField;
				RenderField rfDefault = _report.Document.PageLayouts.Default.Watermark as RenderField;
				// The two visibilities give four cases: both visible is AllPages, first only is
				// FirstPage, default only is AllButFirstPage, and neither is NoPages.
				if (rfFirst.Visibility == VisibilityEnum.Visible && rfDefault.Visibility == VisibilityEnum.Visible)
					return PictureShowEnum.AllPages;
				if (rfFirst.Visibility == VisibilityEnum.Visible)
					return PictureShowEnum.FirstPage;
				if (rfDefault.Visibility == VisibilityEnum.Visible)
					return PictureShowEnum.AllButFirstPage;
				return PictureShowEnum.NoPages;
			}
			set
			{
				if (!IsTopParentReport)
					return;
				RenderField rfFirst = _report.Document.PageLayouts.FirstPage.Watermark as RenderField;
				RenderField rfDefault = _report.Document.PageLayouts.Default.Watermark as RenderField;
				switch (value)
				{
					case PictureShowEnum.AllButFirstPage:
						// The setter uses Hidden, and the getter treats any state other than
						// Visible as not shown.
						rfFirst.Visibility = VisibilityEnum.Hidden;
						rfDefault.Visibility = VisibilityEnum.Visible;
						break;
					case PictureShowEnum.AllPages:
						rfFirst.Visibility = VisibilityEnum.Visible;
						rfDefault.Visibility = VisibilityEnum.Visible;
						break;
					case PictureShowEnum.FirstPage:
						rfFirst.Visibility = VisibilityEnum.Visible;
						rfDefault.Visibility = VisibilityEnum.Hidden;
						break;
					case PictureShowEnum.NoPages:
						rfFirst.Visibility = VisibilityEnum.Hidden;
						rfDefault.Visibility = VisibilityEnum.Hidden;
						break;
				}
			}
		}

		public System.Drawing.SizeF PageSize
		{
			get
			{
                // The size comes from the resolved current page, not from the layout settings, and
                // is narrowed to float.
                return new System.Drawing.SizeF((float)_report.Document.CurrentPage.ResolvedPage.FullWidth, (float)_report.Document.CurrentPage.ResolvedPage.FullHeight);
			}
		}
	}
}
