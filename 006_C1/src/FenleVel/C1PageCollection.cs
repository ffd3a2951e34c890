using System;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represent collection of <see cref="C1Page"/> objects
	/// </summary>
	public class C1PageCollection : OwnedCollection
	{
		internal C1PageCollection(C1PrintDocument document) : base(document)
		{
		}

		#region Proceed pages
		/// <summary>
		/// Unlinks the fragment and all its descendants from their render objects. This includes
		/// clearing the main-fragment reference, so a removed page leaves no stale links.
		/// </summary>
		private void RemoveFragmentFromRenderObject(RenderFragment rf)
		{
			RenderObject ro = rf.RenderObject;
			if (ro != null)
			{
				if (ro.MainFragmentInt == rf)
					ro.MainFragmentInt = null;
				ro.Fragments.Remove(rf);
			}
			if (rf.HasChildren)
			{
				for (int i = 0; i < rf.Children.Count; i++)
					RemoveFragmentFromRenderObject(rf.Children[i]);
			}
		}
		#endregion

		#region Overrides methods
		/// <summary>
		/// Keeps the grid compact after a removal. If other pages remain in the removed page's row,
		/// those to its right move one column left. If the row is now empty, every lower row moves
		/// up one.
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			C1Page page = value as C1Page;
			if (page != null)
			{
				int x = page.X, y = page.Y;
				bool renumbered = false;
				for (int i = 0; i < InnerList.Count; i++)
				{
					C1Page page1 = this[i];
					// correct pages to the right in the same row
					if (page1.Y == y)
					{
						renumbered = true;
						if (page1.X > x) page1.X--;
					}
				}
				// shift all following rows up by one
				if (!renumbered)
				{
					for (int i = 0; i < Count; i++)
					{
						C1Page page2 = this[i];
						if (page2.Y > y) page2.Y--;
					}
				}
				// remove link from target renderobjects
				if (page.HasFragments)
					foreach (RenderFragment rf in page.Fragments)
						RemoveFragmentFromRenderObject(rf);
			}
			base.OnRemoveComplete (index, value);
		}
		#endregion

		#region Methods
		internal int Add(C1Page page)
		{
			return AddInt(page);
		}
		#endregion

        #region Find methods
        /// <summary>
        /// Find <see cref="C1Page"/> by X and Y position on FormatEngine grid
        /// </summary>
        /// <param name="pageX">X position in page collection</param>
        /// <param name="pageY">Y position in page collection</param>
        /// <returns><see cref="C1Page"/> or <c>null</c> if not found</returns>
        public C1Page Find(int pageX, int pageY)
		{
			foreach (C1Page p in InnerList)
				if (p.X == pageX && p.Y == pageY)
					return p;
			return null;
		}

        /// <summary>
        /// Find <see cref="C1Page"/> by real (0-based) page number
        /// </summary>
        /// <param name="pageNo">Page number</param>
        /// <returns><see cref="C1Page"/> or <c>null</c> if not found</returns>
        public C1Page Find(int pageNo)
		{
			foreach (C1Page p in InnerList)
				if (p.PageNo == pageNo)
					return p;
			return null;
		}
		#endregion Find methods

        /// <summary>
        /// Gets owner document
        /// </summary>
        public C1PrintDocument Document
		{
			get { return (C1PrintDocument)this.Owner; }
		}

        /// <summary>
        /// Gets or sets <see cref="C1Page"/> with specified index
        /// </summary>
        public C1Page this[int index]
		{
			get { return (C1Page)InnerList[index]; }
            set { InnerList[index] = value; }
		}

        /// <summary>
        /// Gets min page number (0-based) or 0 if collection is empty
        /// </summary>
        public int MinPageNo
		{
			get
			{
				// The Count check makes an empty collection return 0 rather than int.MaxValue.
				if (Count <= 0) return 0;
				int minPN = int.MaxValue;
				foreach (C1Page page in InnerList)
					minPN = Math.Min(minPN, page.PageNo);
				return minPN;
			}
		}

        /// <summary>
        /// Gets max page number (0-based) or 0 if collection is empty
        /// </summary>
        public int MaxPageNo
		{
			get
			{
				// Starting at 0 means an empty collection returns 0, and so do negative numbers.
				int maxPN = 0;
				foreach (C1Page page in InnerList)
					maxPN = Math.Max(maxPN, page.PageNo);
				return maxPN;
			}
		}

        /// <summary>
        /// Gets max X page position on grid or 0 if collection is empty
        /// </summary>
        public int MaxPageX
		{
			get
			{
				int maxX = 0;
				foreach (C1Page page in InnerList)
					maxX = Math.Max(maxX, page.X);
				return maxX;
			}
		}

        /// <summary>
        /// Gets max Y page position on grid or 0 if collection is empty
        /// </summary>
        public int MaxPageY
		{
			get
			{
				int maxY = 0;
				foreach (C1Page page in InnerList)
					maxY = Math.Max(maxY, page.Y);
				return maxY;
			}
		}
	}
}
