namespace C1.FenleVel
{
	/// <summary>
	/// The current position while the document body is laid out: a page column and a point in it
	/// (in page coordinates).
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

		/// <summary>
		/// Gets the column the position is in.
		/// </summary>
		public PageColumn Column
		{
			get { return _column; }
		}

		/// <summary>
		/// Gets the page the position is on.
		/// </summary>
		public C1Page Page
		{
			get { return _column.Page; }
		}

		public double X
		{
			get { return _x; }
			set { _x = value; }
		}

		public double Y
		{
			get { return _y; }
			set { _y = value; }
		}

		/// <summary>
		/// Gets the width left in the column to the right of the position.
		/// </summary>
		public double AvailWidth
		{
			get { return _column.Bounds.Right - _x; }
		}

		/// <summary>
		/// Gets the height left in the column below the position.
		/// </summary>
		public double AvailHeight
		{
			get { return _column.Bounds.Bottom - _y; }
		}
	}
}
