using System;
using System.Drawing;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents an ordered pair of double X and Y coordinates.
	/// </summary>
	[Serializable]
	public struct PointD
	{
		private double _x;
		private double _y;

		/// <summary>
		/// Represents a PointD with X and Y set to zero.
		/// </summary>
		public static readonly PointD Empty = new PointD();

		/// <summary>
		/// Initializes a new instance of the PointD structure.
		/// </summary>
		public PointD(double x, double y)
		{
			_x = x;
			_y = y;
		}

		/// <summary>
		/// Gets or sets the X coordinate.
		/// </summary>
		public double X
		{
			get { return _x; }
			set { _x = value; }
		}

		/// <summary>
		/// Gets or sets the Y coordinate.
		/// </summary>
		public double Y
		{
			get { return _y; }
			set { _y = value; }
		}

		/// <summary>
		/// Gets a value indicating whether both coordinates are zero.
		/// </summary>
		public bool IsEmpty
		{
			get { return _x == 0 && _y == 0; }
		}

		/// <summary>
		/// Translates the point by the specified amounts.
		/// </summary>
		public void Offset(double dx, double dy)
		{
			_x += dx;
			_y += dy;
		}

		/// <summary>
		/// Converts this PointD to a PointF.
		/// </summary>
		public PointF ToPointF()
		{
			return new PointF((float)_x, (float)_y);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is PointD))
				return false;
			PointD p = (PointD)obj;
			return p._x == _x && p._y == _y;
		}

		public override int GetHashCode()
		{
			return _x.GetHashCode() ^ (_y.GetHashCode() << 1);
		}

		public override string ToString()
		{
			return string.Format("{{X={0},Y={1}}}", _x, _y);
		}

		public static bool operator ==(PointD p1, PointD p2)
		{
			return p1._x == p2._x && p1._y == p2._y;
		}

		public static bool operator !=(PointD p1, PointD p2)
		{
			return !(p1 == p2);
		}

		public static implicit operator PointD(PointF p)
		{
			return new PointD(p.X, p.Y);
		}

		public static implicit operator PointD(Point p)
		{
			return new PointD(p.X, p.Y);
		}
	}

	/// <summary>
	/// Stores an ordered pair of doubles, the width and height of a rectangle.
	/// </summary>
	[Serializable]
	public struct SizeD
	{
		private double _width;
		private double _height;

		/// <summary>
		/// Represents a SizeD with zero width and height.
		/// </summary>
		public static readonly SizeD Empty = new SizeD();

		/// <summary>
		/// Initializes a new instance of the SizeD structure.
		/// </summary>
		public SizeD(double width, double height)
		{
			_width = width;
			_height = height;
		}

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		public double Width
		{
			get { return _width; }
			set { _width = value; }
		}

		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		public double Height
		{
			get { return _height; }
			set { _height = value; }
		}

		/// <summary>
		/// Gets a value indicating whether both dimensions are zero.
		/// </summary>
		public bool IsEmpty
		{
			get { return _width == 0 && _height == 0; }
		}

		public override string ToString()
		{
			return string.Format("{{Width={0},Height={1}}}", _width, _height);
		}
	}
}
