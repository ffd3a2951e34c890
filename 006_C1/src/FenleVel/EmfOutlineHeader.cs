using System.Drawing;

namespace C1.FenleVel
{
	/// <summary>
	/// An outline entry found in the comment records of a page metafile: the page, the outline
	/// level, the caption and the place of the entry on the page.
	/// </summary>
	public struct EmfOutlineHeader
	{
		private int _pageIndex;
		private int _level;
		private string _caption;
		private RectangleF _bounds;

		public EmfOutlineHeader(int pageIndex, int level, string caption, RectangleF bounds)
		{
			_pageIndex = pageIndex;
			_level = level;
			_caption = caption;
			_bounds = bounds;
		}

		/// <summary>Gets the index of the page of the entry.</summary>
		public int PageIndex
		{
			get { return _pageIndex; }
		}

		/// <summary>Gets the outline level of the entry.</summary>
		public int Level
		{
			get { return _level; }
		}

		/// <summary>Gets the caption of the entry.</summary>
		public string Caption
		{
			get { return _caption; }
		}

		/// <summary>Gets the place of the entry on the page.</summary>
		public RectangleF Bounds
		{
			get { return _bounds; }
		}
	}
}
