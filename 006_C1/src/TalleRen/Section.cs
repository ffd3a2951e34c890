using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using C1.TalleRen;
using C1.TalleRen.Util;
using C1.FenleVel.Localization;
using C1.TalleRen.Design;
using C1.FenleVel;
using System.Windows.Media;

namespace C1.TalleRen
{
	/// <summary>
	/// Represents a section in a <see cref="TalleRen"/>.
	/// The section objects can be accessed by using the <see cref="SectionCollection"/> property of the owner <see cref="TalleRen"/>.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual), Guid("4DF89463-AA4C-4188-ABA7-417BA511F74B")]
	public class Section
	{
		//--------------------------------------------------------------------
		#region ** fields
		internal string _name;
		internal double _height;
		internal ForcePageBreakEnum _forcePageBreak;
		internal bool _keepTogether, _visible, _canGrow, _canShrink, _repeat;
		internal Color _backColor; 
		internal string _onFormat, _onPrint;
		internal TalleRen _ownerReport;
		internal int _index;
		internal double _heightCG;
		internal object _tag;
		internal double _remainder;

        #endregion

		//--------------------------------------------------------------------
		#region ** ctor
		internal Section(TalleRen r)
		{
			_ownerReport = r;
			_index = -1;
			_visible = true;
			_canGrow = true;
			_keepTogether = true;
			_backColor = Colors.White;
        }

        #endregion

        //--------------------------------------------------------------------
		#region ** object model - properties

		/// <summary>
		/// Gets or sets a value that indicates the name of the <see cref="Section"/> object.
		/// </summary>
		[ParenthesizePropertyName(true), DefaultValue(null), C1Category(typeof(TalleRenStrings), "Design")]
		[MergableProperty(false)]
		public string Name	
		{
			get { return _name;	}
			set
			{
				if (_name == value) return;
				_name = value;
				OnPropertyChanged();
			}
		}
			/// <summary>
		/// Determines whether section must be rendered
		/// </summary>
		[DefaultValue(true), C1Category(typeof(TalleRenStrings), "Design")]
		public bool Visible
		{
			get { return _visible; }
			set
			{
				if (_visible == value) return;
				_visible = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets the type of the section.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Design"), Browsable(false), DefaultValue(SectionTypeEnum.Undefined)]
		public SectionTypeEnum Type
		{
			get
			{
				// Sections created with index -1 learn their position from the owner report;
				// Normalize is asked to assign it before the index is cast to the enum.
				if (_index < 0 && _ownerReport != null)
					_ownerReport.Normalize();
				return (SectionTypeEnum)_index; 
			}
		}

		/// <summary>
		/// The <see cref="Fields"/> collection contains all the <see cref="Field"/> objects contained in the section.
		/// </summary>
		[Browsable(false), C1Category(typeof(TalleRenStrings), "Design")]
		public FieldCollection Fields
		{
			// A new wrapper is built on every access; it holds no fields of its own, so two reads
			// return different objects over the same section.
			get { return new FieldCollection(this); }
		}

		/// <summary>
		/// Gets or sets an arbitrary object data associated with this <see cref="Section"/>.
		/// </summary>
		[DefaultValue(null), C1Category(typeof(TalleRenStrings), "Design")]
		[TypeConverter(typeof(System.ComponentModel.StringConverter))]
		public object Tag
		{
			get { return _tag; }
			set
			{
				if (_tag == value) return;
				_tag = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets the parent document of the section.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Design")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public TalleRen ParentReport
		{
			get {return _ownerReport;}
		}

		/// <summary>
		/// Gets or sets a value that specifies the height of the section. Measured in inches.		
		/// </summary>
		[DefaultValue(0.0), C1Category(typeof(TalleRenStrings), "Layout")]
		[TypeConverter(typeof(PageUnitConverter))]
		public double Height
		{
			get	{ return _height; }
			set
			{
				if (_height == value) return;
				// Negative heights are clamped to zero, so setting -1 stores 0; the equality check
				// runs before the clamp, so a repeated negative value still marks the report
				// dirty.
				_height = Math.Max(0, value);
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets a value that indicates the current height of the section. 
		/// </summary>
		[DefaultValue(0.0), C1Category(typeof(TalleRenStrings), "Layout"), Browsable(false)]
		public double RenderHeight
		{
			get
			{
				// Zero doubles as "not yet calculated", so a section whose computed height really
				// is zero recalculates on every read.
				if (_heightCG == 0) Calculate();
				return _heightCG;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating that section's content should be printed in the same page, 
		/// if it fits there. If the parameter sets to false then section can be shown on separate pages.
		/// </summary>
		[DefaultValue(true), C1Category(typeof(TalleRenStrings), "Layout")]	
		public bool KeepTogether
		{
			get { return _keepTogether; }
			set
			{
				if (_keepTogether == value) return;
				_keepTogether = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the section begins on a new page.		
		/// </summary>
		[DefaultValue(ForcePageBreakEnum.None), C1Category(typeof(TalleRenStrings), "Layout")]
		public ForcePageBreakEnum ForcePageBreak
		{
			get { return _forcePageBreak; }
			set
			{
				if (_forcePageBreak == value) return;
				_forcePageBreak = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets a value that indicates whether the control can increase in height to accommodate the data.		
		/// </summary>
		[DefaultValue(true), C1Category(typeof(TalleRenStrings), "Layout")]
		public bool CanGrow
		{
			get { return _canGrow; }
			set
			{
				if (_canGrow == value) return;
				_canGrow = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets a value that indicates whether the section can decrease in height to accommodate the data.		
		/// </summary>
		[DefaultValue(false), C1Category(typeof(TalleRenStrings), "Layout")]	
		public bool CanShrink
		{
			get { return _canShrink; }
			set
			{
				if (_canShrink == value) return;
				_canShrink = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Specifies whether section content should be repeated if it does not fit at the end of current page.
		/// </summary>
		[DefaultValue(false), C1Category(typeof(TalleRenStrings), "Layout")]
		public bool Repeat
		{
			get { return _repeat; }
			set
			{
				if (_repeat == value) return;
				_repeat = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates the background color of the <see cref="Section"/>.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Appearance"), DefaultValue(typeof(Color), "White")]
		public Color BackColor
		{
			get { return _backColor; }
			set 
			{
				if (_backColor == value) return;
				_backColor = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// You can use the <see cref="OnFormat"/> event to customize the printing of a section. You can also use it to set variables.
		/// </summary>
		/// <remarks>
		/// The <see cref="OnFormat"/> event occurs before a <see cref="Section"/> is formatted for printing. By default, the <see cref="Show"/> method will fire the <see cref="OnFormat"/> event for each <see cref="Section"/>.
		/// 
		/// You can manipulate <see cref="Field"/> and <see cref="Section"/> properties and change string displays and number and date formats. You can also change the path and query for any queried report object by setting the controlSource property.
		/// </remarks>
		[Editor(typeof(StatementEditor), typeof(System.Drawing.Design.UITypeEditor)),
		DefaultValue(null), C1Category(typeof(TalleRenStrings), "Script")]
		public string OnFormat
		{
			get { return _onFormat; }
			set
			{
				if (_onFormat == value) return;
				_onFormat = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// You can use the <see cref="OnPrint"/> event to start counters or calculations prior to printing a section. You can also use the <see cref="OnPrint"/> event to set variables to be evaluated by other events.
		/// </summary>
		/// <remarks>
		/// Note: To use the <see cref="OnPrint"/> event, the section must use the queried DataControlSource.
		/// </remarks>
		[C1Category(typeof(TalleRenStrings), "Script"),
		Editor(typeof(StatementEditor), typeof(System.Drawing.Design.UITypeEditor)),
		DefaultValue(null)]
		public string OnPrint
		{
			get { return _onPrint; }
			set
			{
				if (_onPrint == value) return;
				_onPrint = value;
				OnPropertyChanged();
			}
		}
		#endregion

		//--------------------------------------------------------------------
		#region ** implementation

		internal void OnPropertyChanged()
		{
			if (_ownerReport != null) _ownerReport.IsDirty = true;
		}

		/// <summary>
		/// Hidden sections take no space, and sections that neither grow nor shrink skip field
		/// layout and return the design height directly.
		/// </summary>
		internal double GetHeightCG()
		{
			if (!_visible) return 0;
			if (!_canGrow && !_canShrink)
				return _height;

			Calculate();
			return _heightCG;
		}
		internal void Calculate()
		{
			Calculate(false);
		}

		/// <summary>
		/// With subreportsOnly set, fields keep their current rendered top and height, and only
		/// dirty fields are recalculated; grow/shrink heights are refreshed only for fields that
		/// hold a subreport.
		/// </summary>
		internal void Calculate(bool subreportsOnly)
		{
			if (_ownerReport == null) return;
			bool hasGrowShrink = false;
			bool hasAnchoredFields = false;

			_heightCG = _height;

			// Calculated fields of this section are flagged dirty first, so the subreportsOnly
			// pass still re-evaluates them.
			foreach (Field f in _ownerReport._sortedFields)
				if (f.Calculated && (int)f.Section == _index) f._isDirty = true;

			foreach (Field f in _ownerReport._sortedFields)
			{
				if ((int)f.Section == _index)
				{
					if (!subreportsOnly)
					{
						f._heightCG = f._height;
						f._topCG = f._top;
					}

					if (!subreportsOnly || f._isDirty) 
						f.Calculate();

					double oldH = f._heightCG;

					if (f.Anchor != AnchorEnum.Top) hasAnchoredFields = true;
					if (f.CanGrow || f.CanShrink)
					{
						// In the subreport-only pass a non-subreport field keeps the height it
						// already had rather than being measured again.
						f._heightCG = subreportsOnly && f.Subreport == null ? oldH : f.GetHeightCG();
						hasGrowShrink = true;
					}
				}
			}

			if (hasGrowShrink)
			{
				// adjust Top when Grow/Shrink fields change their heights, 
				// but only if adjustment does not overlap with others fields.
				foreach (Field f in _ownerReport._sortedFields)
				{
					if ((int)f.Section == _index)
					{
						// get Top adjustment
						double dySpace = f.GetGrowShrinkSpacing(false);
						double dySpaceCG = f.GetGrowShrinkSpacing(true);
						if (dySpace != dySpaceCG)
						{
							// A field moves down by as much as the space above it grew, for
							// example spacing 0.5 at design and 0.8 rendered moves Top by 0.3;
							// shrinkage moves it up, but never above the section top.
							f._topCG += dySpace - dySpaceCG;
							if (f._topCG < 0) f._topCG = 0;
						}
					}
				}
			}
		
			// adjust section height for growth or shrink
			if (_canGrow || _canShrink)
			{
				// get layout dimensions (taking all fields into account)
				double bottomSec = 0, bottomSecCG = 0;
				foreach (Field f in _ownerReport._sortedFields)
				{
					if ((int)f.Section == _index)
					{
						double b = f.Top + f.Height;
						double bCG = f._topCG + f._heightCG;
						if (b > bottomSec) bottomSec = b;
						if (bCG > bottomSecCG) bottomSecCG = bCG;
					}
				}

				// resize and clip to no smaller than base height
				double hNew = _height + bottomSecCG - bottomSec;
				if (_canGrow && hNew > _heightCG) _heightCG = hNew;
				if (_canShrink && hNew < _heightCG) _heightCG = hNew;

				// adjust anchored fields
				if (hasAnchoredFields)
				{
					foreach (Field f in _ownerReport._sortedFields)
					{
						if ((int)f.Section == _index && f.Visible)
						{
							switch (f.Anchor)
							{
								case AnchorEnum.Bottom:
									// Bottom-anchored fields keep their design distance to the
									// section bottom, shifted by the section's growth.
									f._topCG = _heightCG - _height + (f.Top + f.Height - f._heightCG);
									break;
								case AnchorEnum.TopAndBottom:
									// Top-and-bottom anchored fields stretch by the same amount
									// the section grew, keeping both edges at their design
									// distance.
									f._heightCG = _heightCG - _height + (f.Top + f.Height - f._topCG);
									break;
							}
						}
					}
				}

				// clip
				if (_canGrow && _heightCG < bottomSecCG)
					_heightCG = bottomSecCG;

				// calculate _mustKeepTogether flag
				foreach (Field f in _ownerReport._sortedFields)
				{
					if ((int)f.Section == _index)
					{
						// by default, the flag is equal to the section's KeepTogether property
						f._mustKeepTogether = KeepTogether || f.KeepTogether;

						// if not explicitly specified
						if (!f._mustKeepTogether)
						{
							// must to it for vert.oriented text or non-wrapping text
							if (!f.WordWrap || f.TextDirection != TextDirectionEnum.Normal)
							{
								// Non-wrapping or vertical text cannot be cut into lines, so it is
								// never split.
								f._mustKeepTogether = true;
							}
							else
							{
								// exception: if we split vertically, no other fields ABOVE the current one should be split
								var top = f.RenderTop;
								var bottom = top + f.RenderHeight;
								// A field stays whole if another field that overlaps it vertically
								// and changed its height is below it or may itself split, since
								// splitting both would misalign them.
								foreach (Field fAbove in _ownerReport._sortedFields)
								{
									if ((int)fAbove.Section == _index)
									{
										// not above, not keep it together
										if (fAbove.RenderTop > top || !fAbove.KeepTogether)
										{
											// not interception
											if (!fAbove.Equals(f)
												&& fAbove.RenderTop < bottom
												&& fAbove.RenderTop + fAbove.RenderHeight > top
												&& fAbove.Height != fAbove.RenderHeight)
											{
												f._mustKeepTogether = true;
												break;
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		internal RectangleD GetRectangle(Layout layout, double x, double y)		
		{
			RectangleD rc = new RectangleD(x, y, layout._width, _heightCG);
			if (layout.Columns > 1)
			{
				// Indexes 1 to 4 span all columns in a multicolumn layout; higher indexes span
				// them only when the column layout is not Down.
				if (_index >= 1 && _index <= 4)
				{
					rc.Width *= layout.Columns;
				}
				else if (layout.ColumnLayout != ColumnLayoutEnum.Down &&
					_index >= 5)
				{
					rc.Width *= layout.Columns;
				}
			}
			// Outside indexes 1 to 4, the rectangle is cut to the space left on the page,
			// truncated to a whole number.
			if (_index < 1 || _index > 4)
			{
				double dh = layout.GetSpaceLeft();
				if (rc.Height > dh)
					rc.Height = (int)dh;
			}
			return rc;
		}

		RenderArea RenderRenderArea(Layout layout, RectangleD bounds, string anchorName)
		{
			RenderArea ra = new RenderArea(layout._doc);
			ra.SplitVertBehavior = SplitBehaviorEnum.Never; 
			// White is rendered as transparent, so the default back colour paints nothing over the
			// page.
			if (_backColor == Utils.WhiteColor) ra.Style.BackColor = Utils.TransparentColor;
			else ra.Style.BackColor = _backColor;
			if (!string.IsNullOrEmpty(anchorName))
				ra.Anchors.Add(new C1Anchor(anchorName));
			ra.SplitHorzBehavior = SplitBehaviorEnum.Never;
			layout.RenderDirect(bounds, ra);
			return ra;
		}

		/// <summary>
		/// Returns the deepest last node of the outline tree, or null when the tree is empty.
		/// </summary>
		OutlineNode GetLastNode(OutlineNodeCollection outlines)
		{
			if (outlines == null || outlines.Count <= 0) return null;
			OutlineNode node = GetLastNode(outlines[outlines.Count - 1].Children);
			if (node != null) return node;
			return outlines[outlines.Count - 1];
		}

		OutlineNode AddOutlineNode(Layout layout, string caption, int level)
		{
			OutlineNode node = GetLastNode(layout._doc.Outlines);
			if (node == null)
				return layout._doc.Outlines[layout._doc.Outlines.Add(caption, null)];
			// Walks up from the last node until reaching the requested depth, then adds a child if
			// deeper or a sibling otherwise; an empty outline always gets a root entry.
			level--;
			while (node.Parent != null && node.Level > level) node = node.Parent;
			if (node.Level < level)
				return node.Children[node.Children.Add(caption, null)];
			return node.Owner[node.Owner.Add(caption, null)];
		}

		internal void Render(bool keepPage, Group ownerGroup)
		{
			if (_ownerReport.Cancel) return;

			ExportFilter filter = _ownerReport.GetExportFilter();
			bool isPaged = filter == null || filter.IsPaged();
			// Non-paged export filters never break pages, so page-break handling is switched off
			// for them.
			if (filter != null && !filter.IsPaged()) keepPage = true;
			Layout layout = _ownerReport.GetLayout();

			// render page header and footer in one page
			if (layout._isRenderingPageHdrFtr)
			{
				// Page headers and footers must stay on the current page.
				keepPage = true;
				// don't allow multicolumns to render an empty header or footer
				if (isPaged && layout._currY > layout._pageHeight)
					return;
			}

			// reset vertical field output
			foreach (Field f in _ownerReport._fields)
				if ((int)f._section == _index) f._heightSR = 0;

			// for grouping: restrict this section only to the first page from all the rendered 
			if (ownerGroup != null)
				ownerGroup._pageCounts.Add(1);

			// fire event
			_ownerReport.FireStartSection(_index);
			if (_ownerReport.Cancel) return;

			if (!_visible) return;

			int startPage = layout._currPage;
			Calculate();
			// A section whose calculated height is zero renders nothing and fires no print event.
			if (_heightCG == 0) return;

			// NOTE: footer/header sections should not change the NextSection of _layout
			if (_index != 3 && _index != 4)
			{
				layout._nextSection = (SectionTypeEnum)_index;
			}

			if (!keepPage)
			{
				if (ownerGroup != null)
				{
					// Page counting is suspended and the pending entry removed while a page break
					// is forced, then restored, so the break itself is not counted as a page of
					// this group.
					ownerGroup._countingPages = false;
					ownerGroup._pageCounts.RemoveAt(ownerGroup._pageCounts.Count - 1);
					HandlePageBreakBefore();
					ownerGroup._pageCounts.Add(1);
					ownerGroup._countingPages = true;
				}
				else
					HandlePageBreakBefore();
			}

			layout._currSection = (SectionTypeEnum)_index;
			_ownerReport.FirePrintSection(_index);
			if (_ownerReport.Cancel) return;

			double x, y;
			layout.GetSectionPosition(this, out x, out y);

			// calculate the height left for the section (force page break for main sections if not enough space left)
			_remainder = y - layout._currY - layout.GetSpaceLeft();

			if (Type == SectionTypeEnum.Detail && _remainder > 0) // new page
			{
				layout.NewPage(1);
				layout.GetSectionPosition(this, out x, out y);
			}

			RectangleD rc = GetRectangle(layout, x, y);

			// fill section bk, ...
			string anchorName = null;
			OutlineNode outlineNode = null;
			if (ownerGroup != null && _ownerReport.OutlineRootLevel > -1)
			{
				anchorName = ownerGroup._groupByExpr;
				// The outline caption is the group expression evaluated for the current record,
				// trimmed; a null result gives an empty caption and no outline node.
				object toret = _ownerReport._script.Evaluate(anchorName);
				anchorName = toret == null ? string.Empty : toret.ToString().Trim();
				anchorName = _ownerReport.FireAddOutlineTag(anchorName, _index);
				if (!string.IsNullOrEmpty(anchorName))
				{
					int level = layout._renderGroup.Count + _ownerReport.OutlineRootLevel;
					outlineNode = AddOutlineNode(layout, anchorName, level);
					if (filter != null)
					{
						filter.AddOutlineEntry(anchorName, level, layout.ToPixelsX(rc.X), layout.ToPixelsX(rc.Y));
					}
				}
			}
			RenderArea ra = RenderRenderArea(layout, rc, anchorName);
			if (outlineNode != null)
				outlineNode.Location = ra;

			// update _remainder after the layout rendering
			_remainder = _heightCG - layout.GetSpaceLeft();

			if (filter != null)
				filter.StartSection(this, x, y);

			// mark this section for output
			if (ownerGroup != null)
			{
				System.Collections.ArrayList pc = ownerGroup._pageCounts;
				pc[pc.Count - 1] = 1;
			}

			// render fields
			System.Collections.IList fields = _ownerReport._sortedFields;

            foreach (Field f in fields)
			{
				// must only count the fields in this section!!!
				if ((int)f._section != _index)
					continue;

				// fix: ensure visibility === must not increment line counter for invisible fields
				if (!f._visible)
				{
					// Invisible fields still update their last value so later comparisons see the
					// current record.
					f._lastValue = f._value;
					continue;
				}

				// handle soft page breaks
				if (!keepPage && f.HandlePageBreakBefore(y))
				{
					layout.GetSectionPosition(this, out x, out y);
					double t = f._topCG;
					// adjust starting position
					for (int i = fields.IndexOf(f); i < fields.Count; i++)
					{
						Field f2 = (Field)fields[i];
						if ((int)f2._section == _index)
							t = Math.Min(t, f2._topCG);
					}
					y -= t;
					rc = GetRectangle(layout, x, y);
					rc.Height = _remainder;
					RenderRenderArea(layout, rc, null);
					_remainder -= layout.GetSpaceLeft();
				}

				// Page-number expressions are re-evaluated once rendering has moved past the
				// starting page.
				if (layout._currPage != startPage && f._calculated && f._expr != null 
					&& f._expr.IndexOf("Pages") > -1) f.Calculate();

				int page = layout._currPage, col = layout._currCol;
				f.Render(x, y);

				if (_ownerReport.Cancel) return;

				f._lastValue = f._value;

				// restart vertical line counter
				if (_index == (int)SectionTypeEnum.Header)
				{
					if (ForcePageBreak == ForcePageBreakEnum.After ||
						ForcePageBreak == ForcePageBreakEnum.PageAfter)
					{
						layout._pageDirty = true;
					}
				}
				else if (_index != (int)SectionTypeEnum.Footer &&
					_index != (int)SectionTypeEnum.PageHeader && _index != (int)SectionTypeEnum.PageFooter)
				{
					layout._pageDirty = true;
				}

				// get ready for next field
				if (page != layout._currPage || col != layout._currCol)
				{
					// adjust _x, _remainder when we break pages
					x = layout._currX;
					// After a break, y is rebased so this field's bottom lines up with the break
					// position.
					double t = f._topCG + f._heightCG;
					y = layout._pageBrkBottom - t;
					_remainder -= layout.GetSpaceLeft();
				}

				if (!keepPage)
					f.HandlePageBreakAfter();
			}

			if (filter != null)
				filter.EndSection(this);

			layout.UpdateSectionPosition(y, _heightCG);

			// NOTE: detail section _remainder is computed so that the next one fits (the following
			// code is not redundant since rendering over the page brakes has been possibile)
			if (Type == SectionTypeEnum.Detail && _remainder > 0) // new page
			{
				layout.NewPage(1);
				layout.GetSectionPosition(this, out x, out y);
				rc = GetRectangle(layout, x, y);
				rc.Height = _remainder;
				RenderRenderArea(layout, rc, null);
			}

			// handle pagebreaks
			if (!keepPage)
				HandlePageBreakAfter();

			_ownerReport.FireEndSection(_index);
		}
		internal void Render()
		{
			Render(false, null);
		}

		internal void HandlePageBreakBefore()
		{
			if (_ownerReport == null) return;
			Layout layout = _ownerReport.GetLayout();
			// The 0x200 bit is cleared from the pending break; breaks are only issued once
			// something has been printed on the page.
			int pb = layout._pendingPageBreak & ~0x200;
		  if ((_forcePageBreak & (ForcePageBreakEnum.Before)) != 0 && layout._pageDirty)
				pb |= (int)_forcePageBreak;
		  if (_keepTogether && layout.GetSpaceLeft() < _heightCG)
				pb |= 0x01;
			if (pb != 0 && layout._pageDirty)
				layout.NewPage(pb, true);
		}
		internal void HandlePageBreakAfter()
		{
			if (_ownerReport == null) return;
			Layout layout = _ownerReport.GetLayout();
			if ((_forcePageBreak & (ForcePageBreakEnum.After)) != 0)
				layout.NewPage((int)_forcePageBreak | 0x200);
		}
		#endregion
	}

	/// <summary>
	/// Represents the collection of <see cref="Section"/> objects in a <see cref="TalleRen"/>.	
	/// </summary>
	public class SectionCollection : System.Collections.ICollection
	{
		//--------------------------------------------------------------------
		#region ** fields
		internal TalleRen _ownerReport;
		#endregion

		//--------------------------------------------------------------------
		#region ** ctor
		internal SectionCollection(TalleRen report)
		{
			_ownerReport = report;
		}
		/// <summary>
		/// Copies the elements of the <see cref="SectionCollection"/> to a one-dimensional 
		/// <see cref="Section"/> array,
		/// starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">TalleRen.Section object representing one-dimensional 
		/// Section array that receives the items copied 
		/// from the SectionCollection object.</param>
		/// <param name="index">32-bit integer index specifying starting item in the Section array 
		///  at which copying begins.</param>
		public void CopyTo(Section[] array, int index)
		{
			_ownerReport._sections.CopyTo(array, index);
		}
		#endregion

		//--------------------------------------------------------------------
		#region ** object model


		/// <summary>
		/// Determines whether a specified object is in the collection.
		/// </summary>
		/// <returns>true if a specified object is in the collection; otherwise, false.</returns>
		/// <param name="s">Specified object</param>
		public bool Contains(Section s)
		{
			return _ownerReport._sections.Contains(s);
		}
		/// <summary>
		/// Gets a <see cref="Section"/> object by index.
		/// </summary>
		public Section this[int index] 
		{ 
			get { return (Section)_ownerReport._sections[index]; }
		}

		/// <summary>
		/// Returns the specified <see cref="Section"/> object.
		/// </summary>
		public Section this[SectionTypeEnum index] 
		{ 
			get { return (Section)_ownerReport._sections[(int)index]; }
		}
		/// <summary>
		/// Returns the specified <see cref="Section"/> object.
		/// </summary>
		public Section this[string name] 
		{ 
			get 
			{ 
				for (int n = 0; n < _ownerReport._sections.Count; n++)
				{
					Section sec = (Section)_ownerReport._sections[n];
					// Names match case-insensitively in the current culture; an unknown name
					// throws ArgumentException instead of returning null.
					if (string.Compare(name, sec.Name, true, System.Globalization.CultureInfo.CurrentCulture) == 0)
						return sec;
				}
				throw new ArgumentException(string.Format(Strings.SectionCollection.Errors.SectionNotFound, name));
			}
		}

		/// <summary>
		/// Gets the <see cref="SectionTypeEnum.Detail"/> <see cref="Section"/> in the collection.
		/// </summary>
		public Section Detail
		{
			get { return this[SectionTypeEnum.Detail]; }
		}
		/// <summary>
		/// Gets the <see cref="SectionTypeEnum.Header"/> <see cref="Section"/> in the collection.
		/// </summary>
		public Section Header
		{
			get { return this[SectionTypeEnum.Header]; }
		}
		/// <summary>
		/// Gets the <see cref="SectionTypeEnum.Footer"/> <see cref="Section"/> in the collection.
		/// </summary>
		public Section Footer
		{
			get { return this[SectionTypeEnum.Footer]; }
		}
		/// <summary>
		/// Gets the <see cref="SectionTypeEnum.PageHeader"/> <see cref="Section"/> in the collection.
		/// </summary>
		public Section PageHeader
		{
			get { return this[SectionTypeEnum.PageHeader]; }
		}
		/// <summary>
		/// Gets the <see cref="SectionTypeEnum.PageFooter"/> <see cref="Section"/> in the collection.
		/// </summary>
		public Section PageFooter
		{
			get { return this[SectionTypeEnum.PageFooter]; }
		}

		/// <summary>
		/// Gets the number of <see cref="Section"/> objects in the collection.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public int Count
		{
			get { return _ownerReport._sections.Count; }
		}
		#endregion

		//--------------------------------------------------------------------
		#region ** ICollection interface
		bool	System.Collections.ICollection.IsSynchronized
		{
			get { return _ownerReport._sections.IsSynchronized; }
		}
		object	System.Collections.ICollection.SyncRoot
		{
			get { return _ownerReport._sections.SyncRoot; }
		}
		void	System.Collections.ICollection.CopyTo(Array array, int index)
		{
			_ownerReport._sections.CopyTo(array, index);
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _ownerReport._sections.GetEnumerator();
		}
		#endregion		
	}
}
