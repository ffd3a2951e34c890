/*
 * A section fragment lays out its field children under CanGrow and CanShrink rules; in every other
 * case it defers to area layout. Fields anchored at the top with fully absolute geometry are
 * resolved first. Each is then moved below the nearest growing or shrinking field above it,
 * keeping its design gap. The section height comes from the resolved span of those fields plus the
 * design top margin and the smallest bottom gap, bounded by CanGrow/CanShrink unless a height is
 * already resolved. Bottom-anchored and top-and-bottom-anchored fields are then placed against
 * that height, and every child is resolved again from the origin.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using C1.FenleVel.Serialization;
using AnchorEnum = C1.TalleRen.AnchorEnum;
using GrowShrinkModeEnum = C1.TalleRen.GrowShrinkModeEnum;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a rendered fragment of a <see cref="RenderSection"/> object.
	/// </summary>
	[C1ClassSerialization(true)]
	public class RenderSectionFragment : RenderAreaFragment
	{
		#region internal: constructor

		internal RenderSectionFragment()
			: base()
		{
		}

		internal RenderSectionFragment(RenderObject ro)
			: base(ro)
		{
		}
		#endregion internal: constructor

		#region private impl.

		/// <summary>
		/// The nearest enclosing report decides the grow/shrink mode; with no report ancestor, the
		/// document tag value is used, defaulting to TalleRen.
		/// </summary>
		private GrowShrinkModeEnum GetCurrentGrowShrinkMode()
		{
			// The walk starts at the parent, so the section itself is not tested as a report.
			for (RenderObject ro = RenderObject.Parent; ro != null; ro = ro.Parent)
			{
				RenderReport rReport = ro as RenderReport;
				if (rReport != null)
				{
					return rReport.GrowShrinkMode;
				}
			}
			return (GrowShrinkModeEnum)Document.GetTagValue("ImportedDataGrowShrinkMode", GrowShrinkModeEnum.TalleRen);
		}
		#endregion private impl.

		#region protected: virtual functions overrides
		protected override void ResolveChildrenLayout(LengthBase width, LengthBase height)
		{
			// The grow/shrink path runs only when there are children, the height is absolute, the
			// section is not collapsed and it can grow or shrink. Otherwise area layout is used.
			if (this.HasChildren && height.IsAbs
				&& RenderObject.Visibility != VisibilityEnum.Collapse && (RenderObject.CanGrow || RenderObject.CanShrink))
			{
				// modify height depending on CanGrow and CanShrink property
				C1PrintDocument doc = this.Document;
				// This is the design height in absolute units. It is kept later as
				// sectionAbsHeight so anchored fields can keep their design distance from the
				// bottom.
				double sectionHeight = doc.GetLengthAbsValue(RenderObject.Height.AsUnit, RenderObject.Style, this);
				List<RenderFieldFragment> fieldsWithAutoSize = new List<RenderFieldFragment>();
				// minY tracks the smallest design top and minBottomIntervalAnchored the smallest
				// gap between a field's design bottom and the section bottom. E.g. with section
				// height 100 and fields at Y 10/H 20 and Y 40/H 30, these are 10 and 30.
				double minY = double.MaxValue;
				double minBottomIntervalAnchored = double.MaxValue;
				foreach (RenderFieldFragment f in this.Children)
				{
					if (f.RenderObject.X.IsAbs && f.RenderObject.Y.IsAbs &&
						f.RenderObject.Height.IsAbs && f.RenderObject.Width.IsAbs &&
						f.RenderObject.Anchor == AnchorEnum.Top)
					{
						fieldsWithAutoSize.Add(f);
						double fy = doc.GetLengthAbsValue(f.RenderObject.Y.AsUnit, f.RenderObject.Style, this);
						double fHeight = doc.GetLengthAbsValue(f.RenderObject.Height.AsUnit, f.RenderObject.Style, this);
						minY = Math.Min(minY, fy);
						minBottomIntervalAnchored = Math.Min(minBottomIntervalAnchored, sectionHeight - (fy + fHeight));
						// Every field must be resolved before the next loop, which reads the
						// RelTop and Height that other fields resolved to.
						f.RenderObject.MainFragment.ResolveLayout(); // to refresh fragment.ResolvedInfo
					}
				}
				GrowShrinkModeEnum growShrinkMode = GetCurrentGrowShrinkMode();
				// These extreme seeds let the first field set both bounds.
				double resSectionBottom = double.MinValue;
				double resSectionTop = double.MaxValue;
				foreach (RenderFieldFragment field in fieldsWithAutoSize)
				{
					FieldResolvedInfo fftRes = field.RenderObject.ResolvedInfo;
					double fieldResolvedAbsX = doc.GetLengthAbsValue(field.RenderObject.X.AsUnit, field.RenderObject.Style, this);
					double fieldResolvedAbsY = doc.GetLengthAbsValue(field.RenderObject.Y.AsUnit, field.RenderObject.Style, this);
					double fieldResolvedAbsWidth = doc.GetLengthAbsValue(field.RenderObject.Width.AsUnit, field.RenderObject.Style, this);
					double fieldResolvedAbsHeight = doc.GetLengthAbsValue(field.RenderObject.Height.AsUnit, field.RenderObject.Style, this);
					// For each field, find the nearest field above it (in TalleRen mode any field;
					// otherwise only horizontally overlapping ones) and move the field so its
					// design gap below that field's resolved bottom is kept. E.g. a field at Y=50
					// under one at Y=10 with height 30 has a gap of 10; if that field resolves to
					// RelTop 10, Height 60, the new RelTop is 10+60+10 = 80.
					double currDistY = double.MinValue; // current distance from field top to rendered fragments bottom
					// prevDistY holds the smallest non-negative design gap found so far. A nearer
					// field replaces currDistY; an equally near one keeps the larger resolved
					// position.
					double prevDistY = double.MaxValue;
					foreach (RenderFieldFragment fto in fieldsWithAutoSize)
					{
						if (!object.ReferenceEquals(fto, field)) // optimization
						{
							// Only fields that can grow or shrink count as a field above. Fixed
							// fields never push others.
							if (fto.RenderObject.CanGrow || fto.RenderObject.CanShrink)
							{
								double ftoResolvedAbsX = doc.GetLengthAbsValue(fto.RenderObject.X.AsUnit, fto.RenderObject.Style, this);
								double ftoResolvedAbsY = doc.GetLengthAbsValue(fto.RenderObject.Y.AsUnit, fto.RenderObject.Style, this);
								double ftoResolvedAbsWidth = doc.GetLengthAbsValue(fto.RenderObject.Width.AsUnit, fto.RenderObject.Style, this);
								double ftoResolvedAbsHeight = doc.GetLengthAbsValue(fto.RenderObject.Height.AsUnit, fto.RenderObject.Style, this);
								if (growShrinkMode == GrowShrinkModeEnum.TalleRen ||
									FC.LEQ(ftoResolvedAbsX, fieldResolvedAbsX + fieldResolvedAbsWidth) &&
									FC.GEQ(ftoResolvedAbsX + ftoResolvedAbsWidth, fieldResolvedAbsX))
								{
									double distY = fieldResolvedAbsY - (ftoResolvedAbsY + ftoResolvedAbsHeight);
									// Fields lower down (negative gap) and fields farther than the
									// current nearest are skipped.
									if (!FC.L(distY, 0) && !FC.G(distY, prevDistY))
									{
										// for allowed fields
										FieldResolvedInfo frto = fto.RenderObject.ResolvedInfo;
										double frtoRelTop = frto.RelTop;
										double frtoHeight = frto.Height;
										if (FC.L(distY, prevDistY))
										{
											currDistY = frtoRelTop + frtoHeight + fieldResolvedAbsY - (ftoResolvedAbsY + ftoResolvedAbsHeight);
										}
										else
										{ // FC.EQ(distY, prevDistY)
											currDistY = Math.Max(currDistY, frtoRelTop + frtoHeight + fieldResolvedAbsY - (ftoResolvedAbsY + ftoResolvedAbsHeight));
										}
										prevDistY = distY;
									}
								}
							}
						}
					}
					// When no field above qualifies, currDistY stays at MinValue and the field
					// keeps its resolved top.
					if (FC.GEQ(currDistY, 0))
					{
						fftRes.SetDim(RefDim.RelTop, currDistY);
					}

					resSectionBottom = Math.Max(resSectionBottom, fftRes.RelBottom);
					resSectionTop = Math.Min(resSectionTop, fftRes.RelTop);
				}

				double sectionAbsHeight = sectionHeight;
				// A height already resolved for the section wins and is not recomputed.
				if (this.RenderObject.ResolvedInfo.HasDim(RefDim.Height))
				{
					sectionHeight = this.RenderObject.ResolvedInfo.Height;
				}
				else
				{
					// E.g. fields resolved from 10 to 120, with minY 10 and bottom gap 30, give
					// 110 + 10 + 30 = 150. With only CanGrow and a design height of 100 the result
					// is 150; with only CanShrink it is 100.
					double newSectionHeight = resSectionBottom - resSectionTop + minY + minBottomIntervalAnchored;
					if (RenderObject.CanGrow && RenderObject.CanShrink)
						sectionHeight = newSectionHeight;
					else
						if (RenderObject.CanGrow)
							sectionHeight = Math.Max(sectionHeight, newSectionHeight);
						else
							sectionHeight = Math.Min(sectionHeight, newSectionHeight);
					this.RenderObject.ResolvedInfo.SetDim(RefDim.Height, sectionHeight);
				}

				// modify relH of field
				foreach (RenderFieldFragment fieldFragment in this.Children)
				{
					// Fields not anchored at the top, with absolute Y and Height, are placed
					// against the new section height.
					if (fieldFragment.RenderObject.Y.IsAbs && fieldFragment.RenderObject.Height.IsAbs && fieldFragment.RenderObject.Anchor != AnchorEnum.Top)
					{
						FieldResolvedInfo fftRes = fieldFragment.RenderObject.ResolvedInfo;
						double fy = doc.GetLengthAbsValue(fieldFragment.RenderObject.Y.AsUnit, fieldFragment.RenderObject.Style, this);
						double fHeight = doc.GetLengthAbsValue(fieldFragment.RenderObject.Height.AsUnit, fieldFragment.RenderObject.Style, this);
						switch (fieldFragment.RenderObject.Anchor)
						{
							case AnchorEnum.Bottom:
								{
									// The design gap to the section bottom is kept. E.g. design
									// height 100, Y 70, H 20 gives a gap of 10; at new height 150,
									// RelTop is 150 - 10 - 20 = 120.
									fftRes.SetDim(RefDim.RelTop, sectionHeight - (sectionAbsHeight - (fy + fHeight)) - fHeight);
									fftRes.SetDim(RefDim.Height, fHeight);
									break;
								}
							case AnchorEnum.TopAndBottom:
								{
									fftRes.SetDim(RefDim.RelTop, fy);
									// The design top is kept and the field stretches. E.g. Y 20, H
									// 70 in height 100 gives a gap of 10; at 150, the height is
									// 150 - 10 - 20 = 120.
									fftRes.SetDim(RefDim.Height, sectionHeight - (sectionAbsHeight - (fy + fHeight)) - fy);
									break;
								}
							default:
								continue;
						}
					}
				}

				// Only the width is resolved here; the height was settled above.
				ResolveLength(RefDim.Width, width);

				// recalc child elements
				FragmentResolvedInfo fri = RenderObject.ResolvedInfo;
				// The current point and the max height are reset so the re-resolution below starts
				// at the origin rather than continuing from the earlier pass.
				fri.CurPoint.X = 0;
				fri.CurPoint.Y = 0;
				fri.MaxHeight = 0;
				foreach (RenderFragment fr in this.Children)
				{
					// Every child is resolved again, including fields that were not in the
					// auto-size list.
					fr.ResolveLayout();
				}
			}
			else
				base.ResolveChildrenLayout(width, height);
		}

		public override void ResolvingFinished()
		{
			// The section is notified before the base finishes resolving.
			RenderObject.FragmentResolvingFinished(this);
			base.ResolvingFinished();
		}

		protected override void DrawBackground(Graphics graphics, Rectangle backgroundRect)
		{
			// With TalleRen scripting, a white section background is not painted, leaving whatever
			// lies beneath visible.
			if (Document.ScriptingOptions.Language == Scripting.ScriptLanguageEnum.TalleRen &&
				RenderObject.Style.GetBackColor(this) == Utils.WhiteColor)
			{
				return;
			}

			base.DrawBackground(graphics, backgroundRect);
		}
		#endregion protected: virtual functions overrides

		#region public: properties

		/// <summary>
		/// Gets the <see cref="RenderSection"/> object.
		/// </summary>
		public RenderSection RenderObject
		{
			get
			{
				// This cast relies on the fragment having been created for a RenderSection.
				return (RenderSection)base.RenderObject;
			}
		}
		#endregion public: properties
	}
}
