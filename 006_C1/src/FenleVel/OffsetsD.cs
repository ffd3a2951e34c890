using System;
using System.Globalization;

namespace C1.FenleVel
{
	/// <summary>
	/// Resolved offsets (spacing, borders, padding) of the four sides of a rectangle, in double units.
	/// </summary>
	[Serializable]
	[System.ComponentModel.TypeConverter(typeof(OffsetsD.TypeConverter))]
	public struct OffsetsD
	{
		private double _left;
		private double _top;
		private double _right;
		private double _bottom;

		public OffsetsD(double left, double top, double right, double bottom)
		{
			_left = left;
			_top = top;
			_right = right;
			_bottom = bottom;
		}

		public double Left
		{
			get { return _left; }
			set { _left = value; }
		}

		public double Top
		{
			get { return _top; }
			set { _top = value; }
		}

		public double Right
		{
			get { return _right; }
			set { _right = value; }
		}

		public double Bottom
		{
			get { return _bottom; }
			set { _bottom = value; }
		}

		/// <summary>
		/// Gets a value indicating whether all four offsets are zero.
		/// </summary>
		public bool IsEmpty
		{
			get { return _left == 0 && _top == 0 && _right == 0 && _bottom == 0; }
		}

		public override string ToString()
		{
			return string.Format("{{Left={0},Top={1},Right={2},Bottom={3}}}", _left, _top, _right, _bottom);
		}

		/// <summary>
		/// Converts an OffsetsD to and from the text "left,top,right,bottom" (invariant culture), the
		/// form it is saved in as an attribute.
		/// </summary>
		public class TypeConverter : TypeConverterBase
		{
			protected override object ObjFromString(string str)
			{
				string[] v = str.Split(',');
				return new OffsetsD(double.Parse(v[0], CultureInfo.InvariantCulture), double.Parse(v[1], CultureInfo.InvariantCulture),
					double.Parse(v[2], CultureInfo.InvariantCulture), double.Parse(v[3], CultureInfo.InvariantCulture));
			}

			protected override string StringFromObj(object o)
			{
				OffsetsD r = (OffsetsD)o;
				return string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R},{3:R}", r._left, r._top, r._right, r._bottom);
			}
		}
	}

	/// <summary>
	/// Offsets of the four sides of a rectangle in integer (device) units.
	/// </summary>
	[Serializable]
	public struct OffsetsI
	{
		private int _left;
		private int _top;
		private int _right;
		private int _bottom;

		public OffsetsI(int left, int top, int right, int bottom)
		{
			_left = left;
			_top = top;
			_right = right;
			_bottom = bottom;
		}

		public int Left
		{
			get { return _left; }
			set { _left = value; }
		}

		public int Top
		{
			get { return _top; }
			set { _top = value; }
		}

		public int Right
		{
			get { return _right; }
			set { _right = value; }
		}

		public int Bottom
		{
			get { return _bottom; }
			set { _bottom = value; }
		}

		public bool IsEmpty
		{
			get { return _left == 0 && _top == 0 && _right == 0 && _bottom == 0; }
		}

		public override string ToString()
		{
			return string.Format("{{Left={0},Top={1},Right={2},Bottom={3}}}", _left, _top, _right, _bottom);
		}
	}
}
