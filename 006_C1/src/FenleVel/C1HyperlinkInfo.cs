using System;
using System.ComponentModel;
using System.Drawing;

namespace C1.FenleVel
{
	/// <summary>
	/// Information about hyperlink. There are hyperlink itself and hyperlink areas with page indexes.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class C1HyperlinkInfo
	{
		private C1Hyperlink _hyperlink;
		/// <summary>
		/// Starts empty; the metafile reader adds one Area per rectangle the link covers, possibly
		/// on several pages.
		/// </summary>
		private AreaCollection _areas = new AreaCollection();

		public C1HyperlinkInfo(C1Hyperlink hyperlink)
		{
			_hyperlink = hyperlink;
		}

		/// <summary>
		/// Link itself
		/// </summary>
		public C1Hyperlink Hyperlink
		{
			get { return _hyperlink; }
		}

		/// <summary>
		/// The collection of areas with corresponding page indexes. 
		/// </summary>
		public AreaCollection Areas
		{
			get { return _areas; }
		}

		/// <summary>
		/// The area of the page. Corresponds to one hyperlink rectangle (several neighbour strings, continued on next page, will be threated as several such area).
		/// </summary>
		public class Area : IDisposable
		{
			private int _pageIndex;
			private Region _region;

			/// <summary>
			/// The Area takes ownership of the region and disposes it in Dispose or the finaliser.
			/// </summary>
			public Area(int pageIndex, Region region)
			{
				_pageIndex = pageIndex;
				_region = region;
			}
			public Area(int pageIndex, RectangleD rect)
				: this(pageIndex, new Region(rect.ToRectangleF()))
			{
			}
			public Area(int pageIndex, Rectangle rect)
				: this(pageIndex, new Region(rect))
			{
			}
			/// <summary>
			/// The finaliser releases the GDI+ region if Dispose was never called.
			/// </summary>
			~Area()
			{
				Dispose();
			}

			/// <summary>
			/// Dispose the region field
			/// </summary>
			public void Dispose()
			{
				if (_region != null)
				{
					_region.Dispose();
					// Nulling the field makes a second Dispose a no-op; after disposal Region
					// returns null.
					_region = null;
				}
			}

			/// <summary>
			/// Region with hyperlink area
			/// </summary>
			public Region Region
			{
				get { return _region; }
			}

			/// <summary>
			/// Page index for hyperlink area
			/// </summary>
			public int PageIndex
			{
				get { return _pageIndex; }
			}
		}

		/// <summary>
		/// The collection of areas with corresponding page indexes. 
		/// </summary>
		public class AreaCollection : System.Collections.CollectionBase
		{
			public int Add(Area area)
			{
				return InnerList.Add(area);
			}

			public Area this[int index]
			{
				get { return (Area)InnerList[index]; }
			}
		}
	}

	/// <summary>
	/// Information about anchor. There are anchor itself with its pageIndex and anchor point.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class C1AnchorInfo
	{
		private C1Anchor _anchor;
		private int _pageIndex;
		private PointD _point;

		public C1AnchorInfo(C1Anchor anchor, int pageIndex, PointD point)
		{
			_anchor = anchor;
			_pageIndex = pageIndex;
			_point = point;
		}

		/// <summary>
		/// The anchor object
		/// </summary>
		public C1Anchor Anchor { get { return _anchor; } }

		/// <summary>
		/// The page index where anchor point is
		/// </summary>
		public Int32 PageIndex { get { return _pageIndex; } }

		/// <summary>
		/// The anchor point coordinates
		/// </summary>
		public PointD Point
		{
			get { return _point; }
			// Settable because the reader may fill in the point only when the following text
			// record arrives.
			set { _point = value; }
		}
	}

	/// <summary>
	/// The collection of <see cref="C1HyperlinkInfo"/> objects
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class C1HyperlinkInfoCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Looks for a link specified by pageIndex and pt
		/// </summary>
		/// <param name="pageIndex">The index of the page where to look for a link</param>
		/// <param name="pt">Link position</param>
		/// <returns>A <see cref="C1HyperlinkInfo"/> object that has a pageIndex and pt as a part of its area</returns>
		public C1HyperlinkInfo FindHyperlink(int pageIndex, PointD pt)
		{
			PointF ptf = pt.ToPointF();
			// Searches from the end, so where areas overlap the most recently added link wins.
			// Returns null when no area on that page contains the point.
			for (int i = Count - 1; i >= 0; i--)
			{
				C1HyperlinkInfo el = this[i];
				foreach (C1HyperlinkInfo.Area area in el.Areas)
				{
					if (area.PageIndex == pageIndex && area.Region.IsVisible(ptf))
						return el;
				}
			}
			return null;
		}

		public int Add(C1HyperlinkInfo hyperlinkInfo)
		{
			return InnerList.Add(hyperlinkInfo);
		}
		public C1HyperlinkInfo this[int index]
		{
			get { return (C1HyperlinkInfo)InnerList[index]; }
		}
	}

	/// <summary>
	/// The collection of <see cref="C1AnchorInfo"/> objects
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public class C1AnchorInfoCollection : System.Collections.CollectionBase
	{
		public int Add(C1AnchorInfo anchorInfo)
		{
			return InnerList.Add(anchorInfo);
		}

		public C1AnchorInfo this[int index]
		{
			get { return (C1AnchorInfo)InnerList[index]; }
		}
	}
}
