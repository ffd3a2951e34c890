using System;
using System.Drawing;

namespace C1.C1Rtf.Canvas
{
	/// <summary>
	/// How a shape is anchored (the values of the drawing anchor types).
	/// </summary>
	internal enum AnchorType
	{
		Default = 0,
		Picture = 2,
	}

	/// <summary>
	/// Marks what shapes belong to (a drawing canvas or group).
	/// </summary>
	internal interface IShapeContainer
	{
	}

	/// <summary>
	/// Text options of a shape, kept as bits in <see cref="DrawingShape.Options"/>.
	/// </summary>
	[Flags]
	internal enum ShapeFlags
	{
		fWrapText = 0x1,
		fAutoTextMargin = 0x2,
		fFitTextToShape = 0x4,
	}

	/// <summary>
	/// Compound line style of a shape's outline (lineStyle property); Simple is a single line.
	/// </summary>
	internal enum ShapeLineStyle
	{
		Simple = 0,
	}

	/// <summary>
	/// Dash style of a shape's outline (lineDashing property); Solid is no dashing.
	/// </summary>
	internal enum ShapeDashedLineStyle
	{
		Solid = 0,
	}

	/// <summary>
	/// Kind of a shape's fill; the values are those of the fillType shape property.
	/// </summary>
	internal enum FillType : byte
	{
		Solid = 0,
		Picture = 3,
	}

	/// <summary>
	/// How a picture is fitted to the cell it is placed in.
	/// </summary>
	internal enum ImageScaling
	{
		Clip,
		Stretch,
		Scale,
	}

	/// <summary>
	/// How a picture shape shows its picture; Normal shows it as it is.
	/// </summary>
	internal enum PictureViewType
	{
		Normal = 0,
	}

	/// <summary>
	/// Fill of a filled shape: its kind, picture and opacity (16.16 fixed point, 65536 = opaque).
	/// </summary>
	internal class DrawingFill
	{
		private FilledShape _owner;
		private FillType _fillType = FillType.Solid;
		private Image _image;
		private int _opacity = 65536;

		internal DrawingFill(FilledShape owner)
		{
			_owner = owner;
		}

		public FilledShape Owner
		{
			get { return _owner; }
		}

		public FillType FillType
		{
			get { return _fillType; }
			set { _fillType = value; }
		}

		public Image Image
		{
			get { return _image; }
			set { _image = value; }
		}

		public int Opacity
		{
			get { return _opacity; }
			set { _opacity = value; }
		}
	}

	/// <summary>
	/// Shadow of a shape.
	/// </summary>
	internal class DrawingShadow
	{
		private DrawingShape _owner;

		internal DrawingShadow(DrawingShape owner)
		{
			_owner = owner;
		}

		public DrawingShape Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// A copy of this shadow that belongs to the given shape.
		/// </summary>
		internal DrawingShadow Clone(DrawingShape owner)
		{
			DrawingShadow shadow = (DrawingShadow)MemberwiseClone();
			shadow._owner = owner;
			return shadow;
		}
	}

	/// <summary>
	/// 3-D extrusion of a shape.
	/// </summary>
	internal class DrawingExtrusion
	{
		private DrawingShape _owner;

		internal DrawingExtrusion(DrawingShape owner)
		{
			_owner = owner;
		}

		public DrawingShape Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// A copy of this extrusion that belongs to the given shape.
		/// </summary>
		internal DrawingExtrusion Clone(DrawingShape owner)
		{
			DrawingExtrusion extrusion = (DrawingExtrusion)MemberwiseClone();
			extrusion._owner = owner;
			return extrusion;
		}
	}
}
