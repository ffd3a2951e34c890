using System;
using System.Reflection;
using System.Xml.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Position and size of a rectangular shape (rectangle, ellipse, arc, pie) within the block
	/// of its render object. By default the shape fills the block.
	/// </summary>
	public class RectangleProps : ShapeProps
	{
		public RectangleProps()
		{
			_x = Unit.Empty;
			_y = Unit.Empty;
			_width = s_DefWidth;
			_height = s_DefHeight;
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeWidth()
		{
			return !_width.Equals(s_DefWidth);
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeHeight()
		{
			return !_height.Equals(s_DefHeight);
		}

		public override void AssignFrom(ShapeProps source)
		{
			base.AssignFrom(source);
			RectangleProps prps = source as RectangleProps;
			if (prps != null)
			{
				_x = prps._x;
				_y = prps._y;
				_width = prps._width;
				_height = prps._height;
				_resolvedBounds = prps._resolvedBounds;
			}
		}

		/// <summary>
		/// Gets or sets the left of the shape, relative to the block of the render object.
		/// </summary>
		public Unit X
		{
			get { return _x; }
			set
			{
				CheckCoord(value.AsUnit, s_PossibleLengthTypes);
				_x = value;
			}
		}

		/// <summary>
		/// Gets or sets the top of the shape, relative to the block of the render object.
		/// </summary>
		public Unit Y
		{
			get { return _y; }
			set
			{
				CheckCoord(value.AsUnit, s_PossibleLengthTypes);
				_y = value;
			}
		}

		/// <summary>
		/// Gets or sets the width of the shape.
		/// </summary>
		public Unit Width
		{
			get { return _width; }
			set
			{
				CheckCoord(value.AsUnit, s_PossibleLengthTypes);
				_width = value;
			}
		}

		/// <summary>
		/// Gets or sets the height of the shape.
		/// </summary>
		public Unit Height
		{
			get { return _height; }
			set
			{
				CheckCoord(value.AsUnit, s_PossibleLengthTypes);
				_height = value;
			}
		}

		/// <summary>
		/// The bounds resolved from X, Y, Width and Height when the fragment was laid out.
		/// </summary>
		internal RectangleD ResolvedBounds
		{
			get { return _resolvedBounds; }
			set { _resolvedBounds = value; }
		}

		[XmlAttribute("X")]
		private Unit _x;
		[XmlAttribute("Y")]
		private Unit _y;
		[XmlAttribute("Width")]
		private Unit _width;
		[XmlAttribute("Height")]
		private Unit _height;
		[XmlElement("ResolvedBounds")]
		private RectangleD _resolvedBounds;

		internal static Unit s_DefWidth = new Unit(LengthRef.Predefined.SelfWidth);
		internal static Unit s_DefHeight = new Unit(LengthRef.Predefined.SelfHeight);
		internal static Type[] s_PossibleLengthTypes = new Type[] { typeof(LengthAbs), typeof(LengthRef), typeof(LengthExp) };
	}
}
