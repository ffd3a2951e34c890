/*
 * Holds split points of render fragments. It converts each split's position from its owner
 * fragment's coordinates into coordinates of the topmost fragment, and can binary-search splits by
 * that converted position. The search relies on the list being ordered by PositionInTopParent.
 */
using System.Collections.Generic;

namespace C1.FenleVel
{
    internal class SplitCollection : List<Split>
    {
        /// <summary>
        /// Walks each split's ancestor chain, adding the owner's inner top offset and then, at each
        /// step up, the fragment's top bound plus the parent's inner top. For example, position 10,
        /// owner InnerTop 2, owner Bounds.Top 50 and a root parent with InnerTop 3 give 10 + 2 + 50
        /// + 3 = 65.
        /// </summary>
        public void UpdatePositionInTopParentVert()
        {
            RenderFragment renderFragment;
            foreach (Split split in this)
            {
                renderFragment = split.Owner;
                split.PositionInTopParent = split.Position + renderFragment.InnerTop;
                while (renderFragment.Parent != null)
                {
                    split.PositionInTopParent += renderFragment.Bounds.Top;
                    renderFragment = renderFragment.Parent;
                    split.PositionInTopParent += renderFragment.InnerTop;
                }
            }
        }

        /// <summary>
        /// Same ancestor walk as the vertical version, using left bounds and inner left offsets.
        /// </summary>
        public void UpdatePositionInTopParentHorz()
        {
            RenderFragment renderFragment;
            foreach (Split split in this)
            {
                renderFragment = split.Owner;
                split.PositionInTopParent = split.Position + renderFragment.InnerLeft;
                while (renderFragment.Parent != null)
                {
                    split.PositionInTopParent += renderFragment.Bounds.Left;
                    renderFragment = renderFragment.Parent;
                    split.PositionInTopParent += renderFragment.InnerLeft;
                }
            }
        }

        /// <summary>
        /// Binary search that uses FC.EQ as the tolerance for a match. On a match it returns true
        /// with the index. Otherwise it returns false with index set to the insertion point: for
        /// positions 0, 100 and 200, searching 150 tests index 1, then index 2, and ends with index
        /// 2. An empty list gives index 0.
        /// </summary>
        public bool FindSplitByPositionInTopParent(Utils.FC FC, double positionInTopParent, out int index)
        {
            if (Count == 0)
            {
                index = 0;
                return false;
            }
            int minIndex = 0;
            int maxIndex = Count - 1;

            do
            {
                index = (maxIndex - minIndex) / 2 + minIndex;
                if (FC.EQ(this[index].PositionInTopParent, positionInTopParent))
                {
                    return true;
                }

                int sign = System.Math.Sign(this[index].PositionInTopParent - positionInTopParent);
                if (sign < 0)
                    minIndex = index + 1;
                else
                    maxIndex = index - 1;
            }
            while (minIndex <= maxIndex);

            index = minIndex;

            return false;
        }

        /// <summary>
        /// Deep copy: each split is cloned, so changing positions in the copy leaves this list
        /// untouched.
        /// </summary>
        public SplitCollection Clone()
        {
            SplitCollection res = new SplitCollection();
            foreach (Split s in this)
            {
                res.Add(s.Clone());
            }
            return res;
        }
    }
}
