/*
 * Holds the working values for splitting a fragment. These are the split position, minimum and
 * maximum spacing, border and padding, the sizes and offsets around the split, reprint header and
 * footer sizes, and per-child split parameters. Clone builds an instance of the runtime type by
 * reflection and then calls the virtual AssignFrom, so derived classes such as FieldSplitParams
 * also get their own fields copied. InnerMin and InnerMax add up the three inner components.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using C1.FenleVel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using System.Reflection;

namespace C1.FenleVel
{
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SplitParams
	{
		/// <exclude/>
		public Dictionary<RenderFragment, SplitParams> ChildrenSplitParams;

		/// <exclude/>
		public SplitPos SplitPos;

		/// <exclude/>
		public double SpacingMin;
		/// <exclude/>
		public double SpacingMax;
		/// <exclude/>
		public double PaddingMin;
		/// <exclude/>
		public double PaddingMax;
		/// <exclude/>
		public double BorderMin;
		/// <exclude/>
		public double BorderMax;

		/// <exclude/>
		public double SplitDimensionSize;
		/// <exclude/>
		public double NonSplitDimensionContentSize;

		/// <exclude/>
		public BordersSplitMode BordersSplitMode;

		/// <exclude/>
		public bool SplitVert;
		/// <exclude/>
		public bool ChildrenAlwaysCanSplit;

		/// <exclude/>
		public SplitContext SplitContext;

		/// <exclude/>
		public bool TopParentHardBreak;
		/// <exclude/>
		public double NewFragmentSize;

		/// <exclude/>
		public double ContentSplitOffset;
		/// <exclude/>
		public double ContentRealSplitPos;
		/// <exclude/>
		public double ChildrenSplitPosOffset;

		/// <exclude/>
		public double ReprintFooterSize;
		/// <exclude/>
		public double ReprintHeaderSize;

		/// <exclude/>
		public bool NeedReresolving;

		/// <exclude/>
		public bool AllChildrenSplitInSamePlace;

		/// <exclude/>
		public SplitParams()
		{
		}

		/// <exclude/>
		public SplitParams Clone()
		{
			// Finds the public parameterless constructor of the actual type. Every subclass needs
			// one; otherwise cons is null and the Invoke below fails.
			ConstructorInfo cons = this.GetType().GetConstructor(BindingFlags.Public | BindingFlags.Instance, null, new Type[0], null);
			SplitParams res = (SplitParams)cons.Invoke(new Object[0]);
			// Because AssignFrom is virtual, each subclass's override runs here and copies its
			// extra fields.
			res.AssignFrom(this);
			return res;
		}

		/// <exclude/>
		public virtual void AssignFrom(SplitParams source)
		{
			SplitPos = source.SplitPos;
			NewFragmentSize = source.NewFragmentSize;
			ContentSplitOffset = source.ContentSplitOffset;
			ContentRealSplitPos = source.ContentRealSplitPos;
			ChildrenSplitPosOffset = source.ChildrenSplitPosOffset;
			SpacingMin = source.SpacingMin;
			SpacingMax = source.SpacingMax;
			PaddingMin = source.PaddingMin;
			PaddingMax = source.PaddingMax;
			BorderMin = source.BorderMin;
			BorderMax = source.BorderMax;
			SplitDimensionSize = source.SplitDimensionSize;
			NonSplitDimensionContentSize = source.NonSplitDimensionContentSize;
			ReprintFooterSize = source.ReprintFooterSize;
			ReprintHeaderSize = source.ReprintHeaderSize;

			BordersSplitMode = source.BordersSplitMode;
			SplitVert = source.SplitVert;
			ChildrenAlwaysCanSplit = source.ChildrenAlwaysCanSplit;
			// The dictionary reference is shared rather than duplicated, so after Clone the source
			// and the copy point to the same child map.
			ChildrenSplitParams = source.ChildrenSplitParams;
			NeedReresolving = source.NeedReresolving;

			SplitContext = source.SplitContext;
			AllChildrenSplitInSamePlace = source.AllChildrenSplitInSamePlace;
			TopParentHardBreak = source.TopParentHardBreak;
		}

		/// <exclude/>
		public double InnerMin
		{
			get
			{
				// For example, spacing 2, border 1 and padding 3 give 6.
				return SpacingMin + BorderMin + PaddingMin;
			}
		}

		/// <exclude/>
		public double InnerMax
		{
			get
			{
				return SpacingMax + BorderMax + PaddingMax;
			}
		}

		/// <exclude/>
		public bool ExistSplittedChildren
		{
			get
			{
				// A null map and an empty map both give false.
				return ChildrenSplitParams != null && ChildrenSplitParams.Count > 0;
			}
		}
	}
}
