namespace C1.FenleVel
{
	/// <summary>
	/// A point of the document flow: the page column where the next block of the document body
	/// goes, and the position in it, in page coordinates.
	/// </summary>
	internal class DocPoint
	{
		private PageColumn _column;
		private double _x;
		private double _y;

		public DocPoint(PageColumn column, double x, double y)
		{
			_column = column;
			_x = x;
			_y = y;
		}

		/// <summary>Gets the column the point lies in.</summary>
		public PageColumn Column
		{
			get { return _column; }
		}

		/// <summary>Gets the page the point lies on.</summary>
		public C1Page Page
		{
			get { return _column.Page; }
		}

		public double X
		{
			get { return _x; }
		}

		public double Y
		{
			get { return _y; }
		}

		/// <summary>Gets the width left in the column to the right of the point.</summary>
		public double AvailWidth
		{
			get { return _column.Bounds.Right - _x; }
		}

		/// <summary>Gets the height left in the column below the point.</summary>
		public double AvailHeight
		{
			get { return _column.Bounds.Bottom - _y; }
		}
	}
}
