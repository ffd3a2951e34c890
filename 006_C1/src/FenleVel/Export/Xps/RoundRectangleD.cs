using System;

namespace C1.FenleVel
{
	/// <summary>
	/// A rectangle with elliptic corners of radii <see cref="RadiusX"/> and
	/// <see cref="RadiusY"/>, rounded only at the corners named by <see cref="RoundCorners"/>
	/// (all four by default). Zero radii give a plain rectangle.
	/// </summary>
	internal struct RoundRectangleD
	{
		public static readonly RoundRectangleD Empty = new RoundRectangleD();

		private RectangleD _rectangle;
		private double _radiusX;
		private double _radiusY;
		private RectangleCornerFlags _roundCorners;

		public RoundRectangleD(RectangleD rectangle, double radiusX, double radiusY)
		{
			_rectangle = rectangle;
			_radiusX = radiusX;
			_radiusY = radiusY;
			_roundCorners = RectangleCornerFlags.All;
		}

		public RectangleD Rectangle
		{
			get { return _rectangle; }
			set { _rectangle = value; }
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
		public RectangleCornerFlags RoundCorners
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

		/// <summary>
		/// Gets whether any corner is drawn round: both radii positive and at least one corner
		/// flagged.
		/// </summary>
		public bool IsRound
		{
			get { return _radiusX > 0 && _radiusY > 0 && _roundCorners != RectangleCornerFlags.None; }
		}

		public bool RoundTopLeft
		{
			get { return IsRound && (_roundCorners & RectangleCornerFlags.TopLeft) != 0; }
		}

		public bool RoundTopRight
		{
			get { return IsRound && (_roundCorners & RectangleCornerFlags.TopRight) != 0; }
		}

		public bool RoundBottomLeft
		{
			get { return IsRound && (_roundCorners & RectangleCornerFlags.BottomLeft) != 0; }
		}

		public bool RoundBottomRight
		{
			get { return IsRound && (_roundCorners & RectangleCornerFlags.BottomRight) != 0; }
		}

		/// <summary>
		/// Gets whether the rectangle has no area.
		/// </summary>
		public bool IsEmpty
		{
			get { return _rectangle.IsEmpty; }
		}

		/// <summary>
		/// Clips the rectangle to <paramref name="rect"/>; the radii are kept.
		/// </summary>
		public void Intersect(RectangleD rect)
		{
			_rectangle.Intersect(rect);
		}
	}
}
