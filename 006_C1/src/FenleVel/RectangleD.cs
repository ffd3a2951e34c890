using System;
using System.Drawing;
using System.Globalization;

namespace C1.FenleVel
{
	/// <summary>
	/// Stores the location and size of a rectangle in double coordinates.
	/// </summary>
	[Serializable]
	[System.ComponentModel.TypeConverter(typeof(RectangleD.TypeConverter))]
	public struct RectangleD
	{
		private double _x;
		private double _y;
		private double _width;
		private double _height;

		/// <summary>
		/// Represents a RectangleD with all values set to zero.
		/// </summary>
		public static readonly RectangleD Empty = new RectangleD();

		/// <summary>
		/// Initializes a new instance of the RectangleD structure.
		/// </summary>
		public RectangleD(double x, double y, double width, double height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		/// <summary>
		/// Initializes a new instance of the RectangleD structure.
		/// </summary>
		public RectangleD(PointD location, SizeD size)
			: this(location.X, location.Y, size.Width, size.Height)
		{
		}

		/// <summary>
		/// Creates a RectangleD from its edges.
		/// </summary>
		public static RectangleD FromLTRB(double left, double top, double right, double bottom)
		{
			return new RectangleD(left, top, right - left, bottom - top);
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

		public double Width
		{
			get { return _width; }
			set { _width = value; }
		}

		public double Height
		{
			get { return _height; }
			set { _height = value; }
		}

		public double Left
		{
			get { return _x; }
		}

		public double Top
		{
			get { return _y; }
		}

		public double Right
		{
			get { return _x + _width; }
		}

		public double Bottom
		{
			get { return _y + _height; }
		}

		public PointD Location
		{
			get { return new PointD(_x, _y); }
			set { _x = value.X; _y = value.Y; }
		}

		public SizeD Size
		{
			get { return new SizeD(_width, _height); }
			set { _width = value.Width; _height = value.Height; }
		}

		public PointD TopLeft
		{
			get { return new PointD(Left, Top); }
		}

		public PointD TopRight
		{
			get { return new PointD(Right, Top); }
		}

		public PointD BottomLeft
		{
			get { return new PointD(Left, Bottom); }
		}

		public PointD BottomRight
		{
			get { return new PointD(Right, Bottom); }
		}

		/// <summary>
		/// Gets a value indicating whether the width or the height is not positive.
		/// </summary>
		public bool IsEmpty
		{
			get { return _width <= 0 || _height <= 0; }
		}

		public void Offset(double dx, double dy)
		{
			_x += dx;
			_y += dy;
		}

		public void Offset(PointD pos)
		{
			Offset(pos.X, pos.Y);
		}

		public void Inflate(double dx, double dy)
		{
			_x -= dx;
			_y -= dy;
			_width += 2 * dx;
			_height += 2 * dy;
		}

		/// <summary>
		/// Determines whether rect lies entirely within this rectangle.
		/// </summary>
		public bool Contains(RectangleD rect)
		{
			return _x <= rect._x && rect.Right <= Right && _y <= rect._y && rect.Bottom <= Bottom;
		}

		/// <summary>
		/// Determines whether the point lies within this rectangle.
		/// </summary>
		public bool Contains(PointD pt)
		{
			return _x <= pt.X && pt.X < Right && _y <= pt.Y && pt.Y < Bottom;
		}

		/// <summary>
		/// Determines whether this rectangle intersects with rect, comparing with the precision of fc.
		/// </summary>
		internal bool IntersectsWith(Utils.FC fc, RectangleD rect)
		{
			return fc.L(rect._x, Right) && fc.L(_x, rect.Right) && fc.L(rect._y, Bottom) && fc.L(_y, rect.Bottom);
		}

		/// <summary>
		/// Determines whether this rectangle intersects with rect.
		/// </summary>
		public bool IntersectsWith(RectangleD rect)
		{
			return rect._x < Right && _x < rect.Right && rect._y < Bottom && _y < rect.Bottom;
		}

		/// <summary>
		/// Replaces this rectangle with its intersection with rect, or with Empty if they do not intersect.
		/// </summary>
		public void Intersect(RectangleD rect)
		{
			this = Intersect(this, rect);
		}

		/// <summary>
		/// Returns the intersection of a and b, or Empty if they do not intersect.
		/// </summary>
		public static RectangleD Intersect(RectangleD a, RectangleD b)
		{
			double x1 = Math.Max(a._x, b._x);
			double x2 = Math.Min(a.Right, b.Right);
			double y1 = Math.Max(a._y, b._y);
			double y2 = Math.Min(a.Bottom, b.Bottom);
			if (x2 >= x1 && y2 >= y1)
				return new RectangleD(x1, y1, x2 - x1, y2 - y1);
			return Empty;
		}

		public RectangleF ToRectangleF()
		{
			return new RectangleF((float)_x, (float)_y, (float)_width, (float)_height);
		}

		/// <summary>
		/// Converts to an integer Rectangle, rounding the edges.
		/// </summary>
		public Rectangle ToRectangle()
		{
			int left = Utils.Round(_x);
			int top = Utils.Round(_y);
			return new Rectangle(left, top, Utils.Round(Right) - left, Utils.Round(Bottom) - top);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is RectangleD))
				return false;
			return this == (RectangleD)obj;
		}

		public override int GetHashCode()
		{
			return _x.GetHashCode() ^ (_y.GetHashCode() << 1) ^ (_width.GetHashCode() << 2) ^ (_height.GetHashCode() << 3);
		}

		public override string ToString()
		{
			return string.Format("{{X={0},Y={1},Width={2},Height={3}}}", _x, _y, _width, _height);
		}

		public static bool operator ==(RectangleD r1, RectangleD r2)
		{
			return r1._x == r2._x && r1._y == r2._y && r1._width == r2._width && r1._height == r2._height;
		}

		public static bool operator !=(RectangleD r1, RectangleD r2)
		{
			return !(r1 == r2);
		}

		public static implicit operator RectangleD(RectangleF r)
		{
			return new RectangleD(r.X, r.Y, r.Width, r.Height);
		}

		public static implicit operator RectangleD(Rectangle r)
		{
			return new RectangleD(r.X, r.Y, r.Width, r.Height);
		}

		/// <summary>
		/// Converts a RectangleD to and from the text "x,y,width,height" (invariant culture), the form
		/// it is saved in as an attribute.
		/// </summary>
		public class TypeConverter : TypeConverterBase
		{
			protected override object ObjFromString(string str)
			{
				string[] v = str.Split(',');
				return new RectangleD(double.Parse(v[0], CultureInfo.InvariantCulture), double.Parse(v[1], CultureInfo.InvariantCulture),
					double.Parse(v[2], CultureInfo.InvariantCulture), double.Parse(v[3], CultureInfo.InvariantCulture));
			}

			protected override string StringFromObj(object o)
			{
				RectangleD r = (RectangleD)o;
				return string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R},{3:R}", r._x, r._y, r._width, r._height);
			}
		}
	}
}
