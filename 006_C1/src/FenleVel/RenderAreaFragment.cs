/*
 * Area fragments pass length calculation and child layout to AreaUtils and expose the base
 * versions through IAreaFragment. The split overrides handle an area's vertical and horizontal
 * headers (RenderObject.HeaderVert and HeaderHorz). The FindVertSplitPosContent and
 * FindHorzSplitPosContent overrides decide, after the base has chosen a split, whether the header
 * must be reprinted, and they record its size in SplitParams.ReprintHeaderSize. Split reads that
 * size. When it is non-zero, Split clones the header fragment found among the new fragment's
 * children and puts the clone first among this fragment's children.
 */
using System;
using System.ComponentModel;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a part of the <see cref="RenderArea"/> object (returned by
	/// the <see cref="RenderObject.Fragments"/> property of the <b>RenderObject</b>).
	/// </summary>
	public class RenderAreaFragment : RenderFragment, IAreaFragment
	{
		#region internal: constructor
		internal RenderAreaFragment() : base()
		{
		}

		internal RenderAreaFragment(RenderObject ro) : base(ro)
		{
		}
		#endregion internal: constructor

		#region protected: virtual functions overrides
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override DrawingFlagsEnum GetDrawingFlags(bool renderInputControls)
		{
			// Whatever flags the base reports, ContentIsEmpty is always added on top.
			return base.GetDrawingFlags(renderInputControls) | DrawingFlagsEnum.ContentIsEmpty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override void CalcLength(RefDim dim)
		{
			// The IAreaFragment.BaseCalcLength member below gives AreaUtils access to the base
			// version that this override hides.
			AreaUtils.CalcLength(this, dim);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void ResolveChildrenLayout(LengthBase width, LengthBase height)
		{
			AreaUtils.ResolveChildrenLayout(this, width, height);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void Split(RenderFragment newFragment, SplitParams p)
		{
			base.Split(newFragment, p);
			
			// A zero size means no copy is made. The find methods set it to zero when they move
			// the split to the header's own top edge.
			if (!FC.EQ(p.ReprintHeaderSize, 0))
			{
				if (p.SplitVert)
				{
					if (RenderObject.HeaderVert != null && newFragment.HasChildren)
					{
						RenderFragment frHeaderVert = newFragment.Children.FindByObject(RenderObject.HeaderVert);
						if (frHeaderVert != null)
						{
							RenderFragment frHeaderVertClone = frHeaderVert.Clone();
							// The clone keeps its X and size but moves to Y 0, the top edge.
							// Inserting it at index 0 puts it before every other child in list
							// order.
							frHeaderVertClone.Bounds = new RectangleD(frHeaderVertClone.Bounds.X, 0,
								frHeaderVertClone.Bounds.Width, frHeaderVertClone.Bounds.Height);
							// The clone is reparented to this fragment, so it no longer belongs to
							// newFragment's tree.
							frHeaderVertClone.ParentInt = this;
							this.Children.Insert(0, frHeaderVertClone);
						}
					}
				}
				else // horz
				{
					if (RenderObject.HeaderHorz != null && newFragment.HasChildren)
					{
						RenderFragment frHeaderHorz = newFragment.Children.FindByObject(RenderObject.HeaderHorz);
						if (frHeaderHorz != null)
						{
							RenderFragment frHeaderHorzClone = frHeaderHorz.Clone();
							// This mirrors the vertical case: the clone keeps its Y and moves to X
							// 0.
							frHeaderHorzClone.Bounds = new RectangleD(0, frHeaderHorzClone.Bounds.Y,
								frHeaderHorzClone.Bounds.Width, frHeaderHorzClone.Bounds.Height);
							frHeaderHorzClone.ParentInt = this;
							this.Children.Insert(0, frHeaderHorzClone);
						}
					}
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override bool FindVertSplitPosContent(SplitParams p)
		{
			bool res = base.FindVertSplitPosContent(p);
			// The header logic applies only when the base found a split position and a vertical
			// header fragment is among the children.
			if (res && RenderObject.HeaderVert != null && this.HasChildren)
			{
				RenderFragment frHeaderVert = this.Children.FindByObject(RenderObject.HeaderVert);
				if (frHeaderVert != null)
				{
					if (FC.LEQ(frHeaderVert.Bounds.Bottom, p.ContentRealSplitPos))
					{
						// The split goes ahead if any non-header child starts before the split
						// position. The header's height is then recorded for reprinting. E.g.
						// header Top 0, Height 20, split at 100, another child at Top 30:
						// ReprintHeaderSize is 20.
						foreach (RenderFragment fr in this.Children)
						{
							if (!object.ReferenceEquals(fr, frHeaderVert))
							{
								if (FC.L(fr.Bounds.Top, p.ContentRealSplitPos))
								{
									p.ReprintHeaderSize = frHeaderVert.Bounds.Height;
									return true;
								}
							}
						}
						// special for header: if no children after header, don't split
						if (FC.LEQ(frHeaderVert.Bounds.Top, 0.0))
							return false;
						// Otherwise the split moves to the header's top, so the header goes whole
						// into the next part. E.g. header Top 40 gives a split at 40 and no
						// reprint.
						p.ContentRealSplitPos = frHeaderVert.Bounds.Top;
						p.ReprintHeaderSize = 0;
						return true;
					}
				}
			}
			return res;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override bool FindHorzSplitPosContent(SplitParams p)
		{
			// This is the horizontal mirror of FindVertSplitPosContent, using Right and Left in
			// place of Bottom and Top and Width as the reprint size.
			bool res = base.FindHorzSplitPosContent(p);
			if (res && RenderObject.HeaderHorz != null && this.HasChildren)
			{
				RenderFragment frHeaderHorz = this.Children.FindByObject(RenderObject.HeaderHorz);
				if (frHeaderHorz != null)
				{
					if (FC.LEQ(frHeaderHorz.Bounds.Right, p.ContentRealSplitPos))
					{
						foreach (RenderFragment fr in this.Children)
						{
							if (!object.ReferenceEquals(fr, frHeaderHorz))
							{
								if (FC.L(fr.Bounds.Left, p.ContentRealSplitPos))
								{
									p.ReprintHeaderSize = frHeaderHorz.Bounds.Width;
									return true;
								}
							}
						}
						// special for header: if no children after header, don't split
						if (FC.LEQ(frHeaderHorz.Bounds.Left, 0.0))
							return false;
						p.ContentRealSplitPos = frHeaderHorz.Bounds.Left;
						p.ReprintHeaderSize = 0;
						return true;
					}
				}
			}
			return res;
		}
		#endregion protected: virtual functions overrides

		#region public: properties

		/// <summary>
		/// Gets the <see cref="RenderArea"/> object.
		/// </summary>
		public RenderArea RenderObject
		{
			get
			{
				return (RenderArea)base.RenderObject;
			}
		}
		#endregion public: properties

		#region IAreaFragment Members

		/// <summary>
		/// These explicit members call the base implementations directly, bypassing this class's
		/// overrides that route through AreaUtils.
		/// </summary>
		void IAreaFragment.BaseCalcLength(RefDim dim)
		{
			base.CalcLength(dim);
		}

		void IAreaFragment.BaseResolveChildrenLayout(LengthBase width, LengthBase height)
		{
			base.ResolveChildrenLayout(width, height);
		}

		#endregion
	}
}
