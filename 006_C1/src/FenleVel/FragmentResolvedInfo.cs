using System;
using System.ComponentModel;

namespace C1.FenleVel
{
	/// <summary>
	/// Contains information about size and position of a render object evaluated at time of
	/// document creation: every resolved dimension (<see cref="RefDim"/>) with the page area the
	/// coordinates belong to, the current point used to place children, and the page actions and
	/// splits gathered for the object.
	/// </summary>
	/// <remarks>
	/// The low bits of <see cref="Flags"/> hold one bit per resolved dimension (the
	/// <see cref="RefDim"/> value itself); derived classes keep their own flags from bit 30 up.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FragmentResolvedInfo
	{
		// state bits kept apart from the dimension bits of _flags
		private const int c_stAutoLeft = 1;
		private const int c_stAutoTop = 2;
		private const int c_stAutoWidthResolving = 4;
		private const int c_stAutoHeightResolving = 8;
		private const int c_stPageActionsBeforeProcessed = 16;
		private const int c_stNeedFullReresolving = 32;

		private const int c_DimCount = 28;

		private long _flags;
		private int _state;
		private double[] _values = new double[c_DimCount];
		private PageAreaBase _leftTopPageArea;
		private PageAreaBase _rightBottomPageArea;
		private double _maxHeight;
		private PageActions _pageActionsBefore;
		private PageActions _pageActionsAfter;
		private SplitCollection _vertSplits;
		private SplitCollection _horzSplits;

		/// <summary>
		/// The current point where the next auto-positioned child is placed, relative to the
		/// content area. A field, so its coordinates can be changed in place.
		/// </summary>
		internal PointD CurPoint;

		/// <summary>
		/// Initializes a new instance of the <see cref="FragmentResolvedInfo"/> class.
		/// </summary>
		public FragmentResolvedInfo()
		{
		}

		#region flags
		/// <summary>
		/// Gets the flags: the bits of the resolved dimensions and the flags of derived classes.
		/// </summary>
		internal long Flags
		{
			get { return _flags; }
		}

		protected bool GetFlag(long flagMask)
		{
			return (_flags & flagMask) != 0;
		}

		protected void SetFlag(long flagMask, bool value)
		{
			if (value)
				_flags |= flagMask;
			else
				_flags &= ~flagMask;
		}

		private bool GetState(int mask)
		{
			return (_state & mask) != 0;
		}

		private void SetState(int mask, bool value)
		{
			if (value)
				_state |= mask;
			else
				_state &= ~mask;
		}

		private static int DimIndex(RefDim dim)
		{
			int v = (int)dim;
			if (v == 0 || (v & (v - 1)) != 0)
				throw new ArgumentException(string.Format("Single dimension expected: {0}", dim), "dim");
			int index = 0;
			while ((v & 1) == 0)
			{
				v >>= 1;
				index++;
			}
			return index;
		}

		private bool IsStored(RefDim dim)
		{
			return (_flags & (long)dim) != 0;
		}
		#endregion

		#region dimensions
		/// <summary>
		/// Returns true if the dimension is resolved. Right, bottom, the relative right and bottom
		/// and the children extents also count as resolved when the values they are made of are.
		/// </summary>
		internal bool HasDim(RefDim dim)
		{
			if (IsStored(dim))
				return true;
			switch (dim)
			{
				case RefDim.Right:
					return IsStored(RefDim.Left) && IsStored(RefDim.Width);
				case RefDim.Bottom:
					return IsStored(RefDim.Top) && IsStored(RefDim.Height);
				case RefDim.RelRight:
					return IsStored(RefDim.RelLeft) && IsStored(RefDim.Width);
				case RefDim.RelBottom:
					return IsStored(RefDim.RelTop) && IsStored(RefDim.Height);
				case RefDim.ChildRight:
					return IsStored(RefDim.Width);
				case RefDim.ChildBottom:
					return IsStored(RefDim.Height);
			}
			return false;
		}

		/// <summary>
		/// Returns the value of the dimension; an unresolved dimension gives 0.
		/// </summary>
		internal double GetDim(RefDim dim)
		{
			if (IsStored(dim))
				return _values[DimIndex(dim)];
			switch (dim)
			{
				case RefDim.Right:
					return GetDim(RefDim.Left) + GetDim(RefDim.Width);
				case RefDim.Bottom:
					return GetDim(RefDim.Top) + GetDim(RefDim.Height);
				case RefDim.RelRight:
					return GetDim(RefDim.RelLeft) + GetDim(RefDim.Width);
				case RefDim.RelBottom:
					return GetDim(RefDim.RelTop) + GetDim(RefDim.Height);
				case RefDim.ChildRight:
					return ChildWidth;
				case RefDim.ChildBottom:
					return ChildHeight;
			}
			return 0;
		}

		/// <summary>
		/// Returns the value of the dimension together with the page area its coordinate belongs
		/// to (for left/top and right/bottom; null for sizes and relative values).
		/// </summary>
		internal void GetDim(RefDim dim, out PageAreaBase pageArea, out double value)
		{
			value = GetDim(dim);
			switch (dim)
			{
				case RefDim.Left:
				case RefDim.Top:
					pageArea = _leftTopPageArea;
					break;
				case RefDim.Right:
				case RefDim.Bottom:
					pageArea = IsStored(dim) ? _rightBottomPageArea : _leftTopPageArea;
					break;
				default:
					pageArea = null;
					break;
			}
		}

		internal void SetDim(RefDim dim, double value)
		{
			int index = DimIndex(dim);
			_values[index] = value;
			_flags |= (long)dim;
			// A size found while the auto size is being resolved is the auto value that
			// expressions using "auto" refer to.
			if (dim == RefDim.Width && IsAutoWidthResolving)
				SetDim(RefDim.AutoWidth, value);
			else if (dim == RefDim.Height && IsAutoHeightResolving)
				SetDim(RefDim.AutoHeight, value);
		}

		internal void SetDim(RefDim dim, PageAreaBase pageArea, double value)
		{
			switch (dim)
			{
				case RefDim.Left:
				case RefDim.Top:
					_leftTopPageArea = pageArea;
					break;
				case RefDim.Right:
				case RefDim.Bottom:
					_rightBottomPageArea = pageArea;
					break;
			}
			SetDim(dim, value);
		}

		/// <summary>
		/// Marks the given dimensions (any combination of flags) as not resolved.
		/// </summary>
		internal void ResetDim(RefDim dims)
		{
			long mask = (long)dims & ((1L << c_DimCount) - 1);
			_flags &= ~mask;
			for (int i = 0; i < c_DimCount; i++)
				if ((mask & (1L << i)) != 0)
					_values[i] = 0;
			if (!IsStored(RefDim.Left) && !IsStored(RefDim.Top))
				_leftTopPageArea = null;
			if (!IsStored(RefDim.Right) && !IsStored(RefDim.Bottom))
				_rightBottomPageArea = null;
		}

		internal void SetLeftTop(PageAreaBase pageArea, double left, double top)
		{
			SetDim(RefDim.Left, pageArea, left);
			SetDim(RefDim.Top, pageArea, top);
		}

		internal void GetLeftTop(out PageAreaBase pageArea, out double left, out double top)
		{
			pageArea = _leftTopPageArea;
			left = GetDim(RefDim.Left);
			top = GetDim(RefDim.Top);
		}

		internal void SetRightBottom(PageAreaBase pageArea, double right, double bottom)
		{
			SetDim(RefDim.Right, pageArea, right);
			SetDim(RefDim.Bottom, pageArea, bottom);
		}

		internal void GetRightBottom(out PageAreaBase pageArea, out double right, out double bottom)
		{
			pageArea = IsStored(RefDim.Right) ? _rightBottomPageArea : _leftTopPageArea;
			right = GetDim(RefDim.Right);
			bottom = GetDim(RefDim.Bottom);
		}
		#endregion

		#region properties
		/// <summary>
		/// Gets the page area (page, column, header...) the left/top coordinates belong to.
		/// </summary>
		internal PageAreaBase LeftTopPageArea
		{
			get { return _leftTopPageArea; }
		}

		internal double Left
		{
			get { return GetDim(RefDim.Left); }
		}

		internal double Top
		{
			get { return GetDim(RefDim.Top); }
		}

		internal double Width
		{
			get { return GetDim(RefDim.Width); }
			set { SetDim(RefDim.Width, value); }
		}

		internal double Height
		{
			get { return GetDim(RefDim.Height); }
			set { SetDim(RefDim.Height, value); }
		}

		internal double RelLeft
		{
			get { return GetDim(RefDim.RelLeft); }
		}

		internal double RelTop
		{
			get { return GetDim(RefDim.RelTop); }
		}

		internal double RelRight
		{
			get { return GetDim(RefDim.RelRight); }
		}

		internal double RelBottom
		{
			get { return GetDim(RefDim.RelBottom); }
		}

		/// <summary>
		/// Spacing, border and padding on the left side.
		/// </summary>
		internal double LeftOffset
		{
			get { return GetDim(RefDim.SpacingLeft) + GetDim(RefDim.BorderLeft) + GetDim(RefDim.PaddingLeft); }
		}

		internal double TopOffset
		{
			get { return GetDim(RefDim.SpacingTop) + GetDim(RefDim.BorderTop) + GetDim(RefDim.PaddingTop); }
		}

		internal double RightOffset
		{
			get { return GetDim(RefDim.SpacingRight) + GetDim(RefDim.BorderRight) + GetDim(RefDim.PaddingRight); }
		}

		internal double BottomOffset
		{
			get { return GetDim(RefDim.SpacingBottom) + GetDim(RefDim.BorderBottom) + GetDim(RefDim.PaddingBottom); }
		}

		/// <summary>
		/// Width of the content area: the width less the left and right offsets.
		/// </summary>
		internal double ChildWidth
		{
			get { return Width - LeftOffset - RightOffset; }
		}

		/// <summary>
		/// Height of the content area: the height less the top and bottom offsets.
		/// </summary>
		internal double ChildHeight
		{
			get { return Height - TopOffset - BottomOffset; }
		}

		/// <summary>
		/// Height of the tallest child on the current line of children.
		/// </summary>
		internal double MaxHeight
		{
			get { return _maxHeight; }
			set { _maxHeight = value; }
		}

		internal bool IsAutoLeft
		{
			get { return GetState(c_stAutoLeft); }
			set { SetState(c_stAutoLeft, value); }
		}

		internal bool IsAutoTop
		{
			get { return GetState(c_stAutoTop); }
			set { SetState(c_stAutoTop, value); }
		}

		/// <summary>
		/// Gets whether the object is placed by the flow (its left or top is auto).
		/// </summary>
		internal bool IsAutoPos
		{
			get { return IsAutoLeft || IsAutoTop; }
		}

		internal bool IsAutoWidthResolving
		{
			get { return GetState(c_stAutoWidthResolving); }
			set { SetState(c_stAutoWidthResolving, value); }
		}

		internal bool IsAutoHeightResolving
		{
			get { return GetState(c_stAutoHeightResolving); }
			set { SetState(c_stAutoHeightResolving, value); }
		}

		internal bool PageActionsBeforeProcessed
		{
			get { return GetState(c_stPageActionsBeforeProcessed); }
			set { SetState(c_stPageActionsBeforeProcessed, value); }
		}

		internal bool NeedFullReresolving
		{
			get { return GetState(c_stNeedFullReresolving); }
			set { SetState(c_stNeedFullReresolving, value); }
		}

		internal PageActions PageActionsBefore
		{
			get { return _pageActionsBefore; }
			set { _pageActionsBefore = value; }
		}

		internal PageActions PageActionsAfter
		{
			get { return _pageActionsAfter; }
			set { _pageActionsAfter = value; }
		}

		internal SplitCollection VertSplits
		{
			get { return _vertSplits; }
			set { _vertSplits = value; }
		}

		internal SplitCollection HorzSplits
		{
			get { return _horzSplits; }
			set { _horzSplits = value; }
		}
		#endregion
	}
}
