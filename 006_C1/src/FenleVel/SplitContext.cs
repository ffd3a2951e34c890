/*
 * Mutable state carried through page splitting: the current page area, the current left and top
 * position, and a collection of preset split positions walked by index. GetState and SetState
 * snapshot and restore that position, cloning the split collection each way. Three lists of render
 * objects record objects marked split-if-large, objects marked split-to-new-page, and objects
 * already handled; the Reset methods move marked objects into the handled list. GetSplitPos
 * returns the next preset split while it lies within the allowed maximum, and otherwise the
 * maximum itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.FenleVel
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SplitContext
	{
		internal struct State
		{
			public PageAreaBase CurPageArea;
			public double CurLeft;
			public double CurTop;
			public SplitCollection Splits;
			public int CurSplitIndex;
			public Split CurSplit;
		}

		internal State GetState()
		{
			State state = new State();
			state.CurLeft = CurLeft;
			state.CurTop = CurTop;
			state.CurPageArea = CurPageArea;
			state.CurSplitIndex = CurSplitIndex;

			// With no splits, CurSplit is copied as is; otherwise it is mapped by index to the
			// matching element of the clone, so the snapshot points only into its own collection.
			if (Splits == null || Splits.Count == 0)
			{
				state.Splits = null;
				state.CurSplit = CurSplit;
			}
			else
			{
				state.Splits = Splits.Clone();
				state.CurSplit = CurSplit == null ? null : state.Splits[Splits.IndexOf(CurSplit)];
			}

			return state;
		}

		internal void SetState(State state)
		{
			CurLeft = state.CurLeft;
			CurTop = state.CurTop;
			CurPageArea = state.CurPageArea;
			CurSplitIndex = state.CurSplitIndex;

			if (state.Splits == null || state.Splits.Count == 0)
			{
				Splits = null;
				CurSplit = state.CurSplit;
			}
			else
			{
				// The collection is cloned again on restore, so later changes to the context leave
				// the saved State intact and it can be restored more than once.
				Splits = state.Splits.Clone();
				CurSplit = state.CurSplit == null ? null : Splits[state.Splits.IndexOf(state.CurSplit)];
			}
		}

		List<RenderObject> _splitIfLargeObjects;
		List<RenderObject> _splitNewPageObjects;
		List<RenderObject> _processedObjects;

		public bool ColumnStarted;
		public bool IsPageAreaEmpty;

		public PageAreaBase CurPageArea;

		public double CurLeft;
		public double CurTop;

		public Hashtable SaveResolvedInfo;

		internal Split CurSplit;
		internal int CurSplitIndex;
		internal SplitCollection Splits;

		public int CountOfSplitNewPage()
		{
			if (_splitNewPageObjects != null)
				return _splitNewPageObjects.Count;
			else
				return 0;
		}

		public bool ContainsSplitIfLarge()
		{
			return _splitIfLargeObjects != null && _splitIfLargeObjects.Count > 0;
		}

		public bool ContainsSplitNewPage()
		{
			return _splitNewPageObjects != null && _splitNewPageObjects.Count > 0;
		}

		public void ResetSplitIfLarge()
		{
			if (_processedObjects == null)
				_processedObjects = new List<RenderObject>();

			// Each Reset method expects its marked list to exist already, which means at least one
			// Add call first; the moved objects are appended without a duplicate check.
			_processedObjects.AddRange(_splitIfLargeObjects);
			_splitIfLargeObjects.Clear();
		}

		public void ResetSplitNewPage()
		{
			if (_processedObjects == null)
				_processedObjects = new List<RenderObject>();

			_processedObjects.AddRange(_splitNewPageObjects);
			_splitNewPageObjects.Clear();
		}

		public bool IsAllSplitIfLargeFitVert(RenderFragment rf, PageAreaBase pageArea, double top, Utils.FC FC)
		{
			if (IsSplitIfLarge(rf.RenderObject))
			{
				// A marked fragment fails when its top is below zero, or when its bottom plus top
				// passes the area bottom. For example, with top 100, bottom 650 and area bottom
				// 700, the sum of 750 fails. Children are checked recursively, so one failing
				// descendant fails the whole tree.
				RectangleD rFragment = rf.BoundsOnPage;
				if (FC.L(rFragment.Top, 0) || FC.G(rFragment.Bottom + top, pageArea.Bounds.Bottom))
					return false;
			}

			if (rf.HasChildren)
			{
				foreach (RenderFragment rfChild in rf.Children)
				{
					if (!IsAllSplitIfLargeFitVert(rfChild, pageArea, top, FC))
						return false;
				}
			}

			return true;
		}

		public bool IsAllSplitIfLargeFitHorz(RenderFragment rf, PageAreaBase pageArea, double left, Utils.FC FC)
		{
			if (IsSplitIfLarge(rf.RenderObject))
			{
				RectangleD rFragment = rf.BoundsOnPage;
				// This is the same test along the horizontal axis, using left offsets and the
				// area's right edge.
				if (FC.L(rFragment.Left, 0) || FC.G(rFragment.Right + left, pageArea.Bounds.Right))
					return false;
			}

			if (rf.HasChildren)
			{
				foreach (RenderFragment rfChild in rf.Children)
				{
					if (!IsAllSplitIfLargeFitHorz(rfChild, pageArea, left, FC))
						return false;
				}
			}

			return true;
		}

		public bool IsSplitIfLarge(RenderObject ro)
		{
			return _splitIfLargeObjects != null && _splitIfLargeObjects.Contains(ro);
		}

		public bool IsSplitNewPage(RenderObject ro)
		{
			return _splitNewPageObjects != null && _splitNewPageObjects.Contains(ro);
		}

		public bool IsProcessed(RenderObject ro)
		{
			return _processedObjects != null && _processedObjects.Contains(ro);
		}

		public void AddAsSplitIfLarge(RenderObject ro)
		{
			if (_splitIfLargeObjects == null)
				_splitIfLargeObjects = new List<RenderObject>();

			_splitIfLargeObjects.Add(ro);
		}

		public void AddAsSplitNewPage(RenderObject ro)
		{
			if (_splitNewPageObjects == null)
				_splitNewPageObjects = new List<RenderObject>();

			_splitNewPageObjects.Add(ro);
		}

		public void AddAsProcessed(RenderObject ro)
		{
			if (_processedObjects == null)
				_processedObjects = new List<RenderObject>();
			else
			{
				// Unlike the other Add methods, this one ignores an object that is already in the
				// list.
				if (_processedObjects.Contains(ro))
					return;
			}

			_processedObjects.Add(ro);
		}

		public void ResetSplit()
		{
			// Rewinds to the first preset split and clears the current one.
			CurSplitIndex = 0;
			CurSplit = null;
		}

		public void GetSplitPos(ref SplitPos pos, double maxPossibleSplitPos, Utils.FC FC)
		{
			// With splits at 200 and 500 and a maximum of 400, the first call gives Pos 200, a
			// hard break, 200 of spare space, and moves the index to 1. The next call finds 500
			// past 400, so it returns Pos 400, no hard break, and a null CurSplit, and the index
			// stays at 1.
			if (Splits == null || CurSplitIndex >= Splits.Count || FC.G(Splits[CurSplitIndex].PositionInTopParent, maxPossibleSplitPos))
			{
				pos.Pos = maxPossibleSplitPos;
				pos.HardBreak = false;
				pos.SpaceForHardBreak = 0;
				CurSplit = null;
			}
			else
			{
				CurSplit = Splits[CurSplitIndex];
				pos.Pos = CurSplit.PositionInTopParent;
				pos.HardBreak = true;
				pos.SpaceForHardBreak = maxPossibleSplitPos - CurSplit.PositionInTopParent;
				++CurSplitIndex;
			}
		}
	}
}
