using System.Drawing;

namespace C1.FenleVel
{
	/// <summary>
	/// An outline entry (bookmark) read back from the comment records of a page metafile: the
	/// page, the nesting level, the caption and the bounds of the outlined content.
	/// </summary>
	public struct EmfOutlineHeader
	{
		private int _pageIndex;
		private int _level;
		private string _caption;
		private Rectangle _bounds;

		/// <summary>
		/// Initializes a new instance of the <see cref="EmfOutlineHeader"/> structure.
		/// </summary>
		/// <param name="pageIndex">Index of the page holding the entry.</param>
		/// <param name="level">Nesting level, 1 for top-level entries.</param>
		/// <param name="caption">The caption of the entry.</param>
		/// <param name="bounds">Bounds of the outlined content on the page, in pixels.</param>
		public EmfOutlineHeader(int pageIndex, int level, string caption, Rectangle bounds)
		{
			_pageIndex = pageIndex;
			_level = level;
			_caption = caption;
			_bounds = bounds;
		}

		/// <summary>Gets the index of the page holding the entry.</summary>
		public int PageIndex { get { return _pageIndex; } }

		/// <summary>Gets the nesting level of the entry, 1 for top-level entries.</summary>
		public int Level { get { return _level; } }

		/// <summary>Gets the caption of the entry.</summary>
		public string Caption { get { return _caption; } }

		/// <summary>Gets the bounds of the outlined content on the page, in pixels.</summary>
		public Rectangle Bounds { get { return _bounds; } }
	}
}
