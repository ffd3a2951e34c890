using System;
using System.Drawing;

namespace C1.C1Rtf.Canvas
{
	/// <summary>
	/// The parent of the single shape into the picture.
	/// </summary>
	internal abstract class DrawingShape
	{
		/// <summary>
		/// Container the shape belongs to; may be null when the shape is created without one.
		/// </summary>
		private IShapeContainer _owner;
		/// <summary>
		/// -1 means no ID assigned yet; only internal code can set it.
		/// </summary>
		private int _id = -1;
		private Point _start;
		private Point _end;
		private float _rotation;
		private float _lineWidth;
		private Color _lineColor = Color.Black;
		private string _hyperlink;
		private ShapeFlags _options;
		private ShapeLineStyle _lineStyle;
		private ShapeDashedLineStyle _dashedLineStyle;
		private DrawingExtrusion _extrusion;
		private DrawingShadow _shadow;
		private object _tag;

		#region Constructor
		internal DrawingShape()
		{
		}

		internal DrawingShape(IShapeContainer container)
		{
			_owner = container;
		}
		#endregion

		#region DrawingShape Members
		/// <summary>
		/// Gets or sets an integer value that specifies a unique ID for this shape.
		/// </summary>
		public int Id
		{
			get
			{
				return _id;
			}
			internal set
			{
				_id = value;
			}
		}

		public System.Drawing.Point StartPoint
		{
			get
			{
				return _start;
			}
			set
			{
				_start = value;
			}
		}

		public System.Drawing.Point EndPoint
		{
			get
			{
				return _end;
			}
			set
			{
				_end = value;
			}
		}

		/// <summary>
		/// Setting normalizes the points: start becomes the top-left and end the bottom-right
		/// corner, e.g. (10,20,30,40) gives start (10,20) and end (40,60).
		/// </summary>
		public System.Drawing.Rectangle Rectangle
		{
			get
			{
				return new Rectangle(Left, Top, Width, Height);
			}
			set
			{
				// Equal rectangles are skipped so flipped start and end points are kept.
				if (value != Rectangle)
				{
					_start = value.Location;
					_end = new Point(value.Right, value.Bottom);
				}
			}
		}

		/// <summary>
		/// Edges come from whichever point is smaller or larger, so start and end may be in either
		/// order.
		/// </summary>
		public int Left
		{
			get
			{
				return Math.Min(_start.X, _end.X);
			}
		}

		public int Right
		{
			get
			{
				return Math.Max(_start.X, _end.X);
			}
		}

		public int Top
		{
			get
			{
				return Math.Min(_start.Y, _end.Y);
			}
		}

		public int Bottom
		{
			get
			{
				return Math.Max(_start.Y, _end.Y);
			}
		}

		public int Width
		{
			get
			{
				// Always non-negative; start (10,5) and end (4,5) give width 6.
				return Math.Abs(_start.X - _end.X);
			}
		}

		public int Height
		{
			get
			{
				return Math.Abs(_start.Y - _end.Y);
			}
		}
		
		/// <summary>
		/// Gets or sets value that specifies the clockwise 
		/// rotation in degrees.
		/// </summary>
		public float Rotation
		{
			get
			{
				return _rotation;
			}
			set
			{
				_rotation = value;
			}
		}

		/// <summary>
		/// Specifies whether the shape has a shadow.
		/// </summary>
		public bool IsShadow
		{
			get
			{
				return _shadow != null;
			}
			set
			{
				if (value != IsShadow)
				{
					// A new shadow is created only on a false-to-true change, so setting true
					// again keeps existing shadow settings.
					_shadow = value ? new DrawingShadow(this) : null;
				}
			}
		}

		public DrawingShadow Shadow
		{
			get
			{
				return _shadow;
			}
			internal set
			{
				_shadow = value;
			}
		}
		
		/// <summary>
		/// Use this action element to specifies whether the shape has an extrusion.
		/// </summary>
		public bool IsExtrusion
		{
			get
			{
				return _extrusion != null;
			}
			set
			{
				if (value != IsExtrusion)
				{
					// Same rule as IsShadow: turning it off discards the extrusion and its
					// settings.
					_extrusion = value ? new DrawingExtrusion(this) : null;
				}
			}
		}

		public DrawingExtrusion Extrusion
		{
			get
			{
				return _extrusion;
			}
			internal set
			{
				_extrusion = value;
			}
		}

		/// <summary>
		/// Specifies the width of the line.
		/// </summary>
		public float LineWidth
		{
			get
			{
				return _lineWidth;
			}
			set
			{
				_lineWidth = value;
			}
		}

		public System.Drawing.Color LineColor
		{
			get
			{
				return _lineColor;
			}
			set
			{
				_lineColor = value;
			}
		}

		public ShapeLineStyle LineStyle
		{
			get
			{
				return _lineStyle;
			}
			set
			{
				_lineStyle = value;
			}
		}

		public ShapeDashedLineStyle DashedLineStyle
		{
			get
			{
				return _dashedLineStyle;
			}
			set
			{
				_dashedLineStyle = value;
			}
		}

		#region RTF specified properties
		public string Hyperlink
		{
			get
			{
				// Never returns null; an unset hyperlink reads as an empty string.
				if (_hyperlink == null)
					return string.Empty;
				return _hyperlink;
			}
			set
			{
				_hyperlink = value;
			}
		}
		#endregion
		#endregion

		#region Internal members
		/// <summary>
		/// Obtains the shape type. Differentiates subclasses of the DrawingShape.
		/// </summary>
		internal abstract ShapeType ShapeType
		{
			get; 
		}

		/// <summary>
		/// Obtains the how the shape are placed into the shape parent.
		/// </summary>
		internal abstract AnchorType AnchorType
		{
			get;
		}

		/// <summary>
		/// Obtains the parent of the current shape.
		/// </summary>
		public IShapeContainer Owner
		{
			get
			{
				return _owner;
			}
			internal set
			{
				_owner = value;
			}
		}

		internal object Tag
		{
			get
			{
				return _tag;
			}
			set
			{
				_tag = value;
			}
		}

		/// <summary>
		/// Obtains the shape options. Used to write in the RTF.
		/// </summary>
		internal ShapeFlags Options
		{
			get
			{
				return _options;
			}
			set
			{
				_options = value;
			}
		}
		#endregion

		public DrawingShape Clone()
		{
			// MemberwiseClone shares references, so extrusion and shadow are cloned and given the
			// copy as owner; other references such as Tag stay shared.
			DrawingShape shape = (DrawingShape)this.MemberwiseClone();
			if (IsExtrusion)
				shape._extrusion = _extrusion.Clone(shape);
			if (IsShadow)
				shape._shadow = _shadow.Clone(shape);
			return shape;
		}
	}
}
