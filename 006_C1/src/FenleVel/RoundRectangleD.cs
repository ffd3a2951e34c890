using System;

namespace C1.FenleVel
{
	/// <summary>
	/// A rectangle in double coordinates whose corners may be rounded with the radii RadiusX and
	/// RadiusY; RoundCorners tells which corners are rounded (all by default).
	/// </summary>
	public struct RoundRectangleD
	{
		private RectangleD _rectangle;
		private double _radiusX;
		private double _radiusY;
		private RectangleCornerFlags _roundCorners;

		/// <summary>
		/// Represents a RoundRectangleD with an empty rectangle and no rounding.
		/// </summary>
		public static readonly RoundRectangleD Empty = new RoundRectangleD();

		public RoundRectangleD(RectangleD rectangle, double radiusX, double radiusY)
		{
			_rectangle = rectangle;
			_radiusX = radiusX;
			_radiusY = radiusY;
			_roundCorners = RectangleCornerFlags.All;
		}

		/// <summary>
		/// Gets the bounding rectangle.
		/// </summary>
		public RectangleD Rectangle
		{
			get { return _rectangle; }
		}

		public double RadiusX
		{
			get { return _radiusX; }
			set { _radiusX = value; }
		}

		public double RadiusY
		{
			get { return _radiusY; }
			set { _radiusY = value; }
		}

		/// <summary>
		/// Gets or sets the corners that are rounded.
		/// </summary>
		internal RectangleCornerFlags RoundCorners
		{
			get { return _roundCorners; }
			set { _roundCorners = value; }
		}

		public double Left
		{
			get { return _rectangle.Left; }
		}

		public double Top
		{
			get { return _rectangle.Top; }
		}

		public double Right
		{
			get { return _rectangle.Right; }
		}

		public double Bottom
		{
			get { return _rectangle.Bottom; }
		}

		public bool RoundTopLeft
		{
			get { return IsRound && (_roundCorners & RectangleCornerFlags.TopLeft) != 0; }
		}

		public bool RoundTopRight
		{
			get { return IsRound && (_roundCorners & RectangleCornerFlags.TopRight) != 0; }
		}

		public bool RoundBottomRight
		{
			get { return IsRound && (_roundCorners & RectangleCornerFlags.BottomRight) != 0; }
		}

		public bool RoundBottomLeft
		{
			get { return IsRound && (_roundCorners & RectangleCornerFlags.BottomLeft) != 0; }
		}

		/// <summary>
		/// Gets whether any corner is rounded: both radii are positive and a corner is selected.
		/// </summary>
		public bool IsRound
		{
			get { return _radiusX > 0 && _radiusY > 0 && _roundCorners != RectangleCornerFlags.None; }
		}

		/// <summary>
		/// Gets whether the rectangle is empty.
		/// </summary>
		public bool IsEmpty
		{
			get { return _rectangle.IsEmpty; }
		}

		/// <summary>
		/// Reduces the rectangle to its intersection with rect; the rounding is kept.
		/// </summary>
		public void Intersect(RectangleD rect)
		{
			_rectangle.Intersect(rect);
		}
	}
}
