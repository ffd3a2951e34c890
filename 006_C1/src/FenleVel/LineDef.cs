using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml.Serialization;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;

namespace C1.FenleVel
{
	/// <summary>
	/// Describes a line (a border, a grid line or the outline of a shape): its width, colour,
	/// dash style or dash pattern, and the colour drawn in the gaps of a dashed line.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(LineDef.TypeConverter))]
	public class LineDef
	{
		[XmlAttribute("Width")]
		private Unit _width;
		[XmlAttribute("Color")]
		private Color _color;
		[XmlAttribute("BackColor")]
		private Color _backColor;
		[XmlAttribute("DashStyle")]
		private DashStyle _dashStyle;
		[XmlAttribute("DashPattern")]
		private float[] _dashPattern;

		/// <summary>
		/// Initializes a new instance of the LineDef class: a thin black solid line.
		/// </summary>
		public LineDef()
			: this(Unit.LineWidth, Colors.Black)
		{
		}

		/// <summary>
		/// Initializes a new instance of the LineDef class: a solid line.
		/// </summary>
		public LineDef(Unit width, Color color)
			: this(width, color, DashStyle.Solid)
		{
		}

		/// <summary>
		/// Initializes a new instance of the LineDef class with a dash style.
		/// </summary>
		public LineDef(Unit width, Color color, DashStyle dashStyle)
		{
			_width = width;
			_color = color;
			_backColor = Colors.Transparent;
			_dashStyle = dashStyle;
		}

		/// <summary>
		/// Initializes a new instance of the LineDef class with a dash pattern: lengths of dashes
		/// and gaps, in multiples of the line width.
		/// </summary>
		public LineDef(Unit width, Color color, float[] dashPattern)
			: this(width, color, dashPattern == null ? DashStyle.Solid : DashStyle.Custom)
		{
			_dashPattern = dashPattern;
		}

		/// <summary>
		/// Gets an empty line: zero width, transparent; nothing is drawn for it.
		/// </summary>
		public static LineDef Empty
		{
			get { return new LineDef(Unit.Empty, Colors.Transparent); }
		}

		/// <summary>
		/// Gets the default line: a thin black solid line.
		/// </summary>
		public static LineDef Default
		{
			get { return new LineDef(Unit.LineWidth, Colors.Black); }
		}

		/// <summary>
		/// Gets the width of the line.
		/// </summary>
		public Unit Width
		{
			get { return _width; }
		}

		/// <summary>
		/// Gets the colour of the line.
		/// </summary>
		public Color Color
		{
			get { return _color; }
		}

		/// <summary>
		/// Gets the colour of the gaps of a dashed line; transparent gaps are not drawn.
		/// </summary>
		public Color BackColor
		{
			get { return _backColor; }
		}

		/// <summary>
		/// Gets the dash style; Custom when a dash pattern is given.
		/// </summary>
		public DashStyle DashStyle
		{
			get { return _dashStyle; }
		}

		/// <summary>
		/// Gets the dash pattern of a Custom dash style, or null.
		/// </summary>
		public float[] DashPattern
		{
			get { return _dashPattern; }
		}

		/// <summary>
		/// Whether nothing is drawn for the line: its width is zero or its colours are transparent.
		/// </summary>
		public bool IsEmpty()
		{
			return _width.AsUnit.IsEmpty || (_color.A == 0 && _backColor.A == 0);
		}

		/// <summary>
		/// Whether other looks the same apart from the width: same colours and dashes.
		/// </summary>
		public bool IsSameStyle(LineDef other)
		{
			return other != null && other._color == _color && other._backColor == _backColor &&
				other._dashStyle == _dashStyle && Utils.IsArraysEqual(other._dashPattern, _dashPattern);
		}

		public override bool Equals(object obj)
		{
			LineDef other = obj as LineDef;
			return other != null && other._width == _width && IsSameStyle(other);
		}

		public override int GetHashCode()
		{
			return _width.GetHashCode() ^ _color.GetHashCode() ^ ((int)_dashStyle << 8);
		}

		/// <summary>
		/// The text the type converter reads back: width, colour and, for dashed lines, the dash
		/// style or pattern, separated by commas (e.g. "1pt,#FF000000,Dash").
		/// </summary>
		public override string ToString()
		{
			string s = _width.ToString() + "," + _color.ToString(CultureInfo.InvariantCulture);
			if (_dashStyle == DashStyle.Custom && _dashPattern != null)
			{
				string[] items = new string[_dashPattern.Length];
				for (int i = 0; i < items.Length; i++)
					items[i] = _dashPattern[i].ToString(CultureInfo.InvariantCulture);
				s += "," + string.Join(" ", items);
			}
			else if (_dashStyle != DashStyle.Solid)
				s += "," + _dashStyle.ToString();
			return s;
		}

		#region Drawing

		/// <summary>
		/// Creates the GDI+ pen of the line, width pixels wide. With useDashStyle the dash style
		/// or pattern is applied; with roundJoins the corners of paths are rounded.
		/// </summary>
		internal Pen CreatePen(float width, bool useDashStyle, bool roundJoins)
		{
			return CreatePen(Utils.FromWpfColor(_color), width, useDashStyle, roundJoins);
		}

		private Pen CreatePen(System.Drawing.Color color, float width, bool useDashStyle, bool roundJoins)
		{
			Pen pen = new Pen(color, width);
			if (useDashStyle && _dashStyle != DashStyle.Solid)
			{
				if (_dashStyle == DashStyle.Custom)
				{
					if (_dashPattern != null && _dashPattern.Length > 1)
						pen.DashPattern = _dashPattern;
				}
				else
					pen.DashStyle = _dashStyle;
			}
			if (roundJoins)
				pen.LineJoin = LineJoin.Round;
			return pen;
		}

		private bool IsDashed
		{
			get { return _dashStyle != DashStyle.Solid && (_dashStyle != DashStyle.Custom || _dashPattern != null); }
		}

		/// <summary>
		/// Draws with color and gapColor in place of the line's colours: for a dashed line the
		/// gaps are first filled with gapColor (unless transparent), then the dashes are drawn.
		/// </summary>
		private void Draw(Graphics g, float width, Color color, Color gapColor, bool useDashStyle, bool roundJoins, Action<Pen> draw)
		{
			if (useDashStyle && IsDashed && gapColor.A != 0)
			{
				using (Pen gapPen = CreatePen(Utils.FromWpfColor(gapColor), width, false, roundJoins))
					draw(gapPen);
			}
			if (color.A != 0)
			{
				using (Pen pen = CreatePen(Utils.FromWpfColor(color), width, useDashStyle, roundJoins))
					draw(pen);
			}
		}

		internal void DrawPath(Graphics g, float width, GraphicsPath path)
		{
			DrawPath(g, width, _color, _backColor, path, true, true);
		}

		internal void DrawPath(Graphics g, float width, Color color, Color backColor, GraphicsPath path, bool useDashStyle, bool roundJoins)
		{
			Draw(g, width, color, backColor, useDashStyle, roundJoins, pen => g.DrawPath(pen, path));
		}

		internal void DrawLine(Graphics g, float width, float x1, float y1, float x2, float y2)
		{
			DrawLine(g, width, _color, _backColor, x1, y1, x2, y2);
		}

		internal void DrawLine(Graphics g, float width, Color color, Color backColor, float x1, float y1, float x2, float y2)
		{
			Draw(g, width, color, backColor, true, false, pen => g.DrawLine(pen, x1, y1, x2, y2));
		}

		internal void DrawRectangle(Graphics g, float width, float x, float y, float w, float h)
		{
			DrawRectangle(g, width, _color, _backColor, x, y, w, h);
		}

		internal void DrawRectangle(Graphics g, float width, Color color, Color backColor, float x, float y, float w, float h)
		{
			Draw(g, width, color, backColor, true, false, pen => g.DrawRectangle(pen, x, y, w, h));
		}

		internal void DrawEllipse(Graphics g, float width, float x, float y, float w, float h)
		{
			DrawEllipse(g, width, _color, _backColor, x, y, w, h);
		}

		internal void DrawEllipse(Graphics g, float width, Color color, Color backColor, float x, float y, float w, float h)
		{
			Draw(g, width, color, backColor, true, false, pen => g.DrawEllipse(pen, x, y, w, h));
		}

		internal void DrawArc(Graphics g, float width, RectangleF rect, float startAngle, float sweepAngle)
		{
			DrawArc(g, width, _color, _backColor, rect, startAngle, sweepAngle);
		}

		internal void DrawArc(Graphics g, float width, Color color, Color backColor, RectangleF rect, float startAngle, float sweepAngle)
		{
			Draw(g, width, color, backColor, true, false, pen => g.DrawArc(pen, rect, startAngle, sweepAngle));
		}

		internal void DrawPie(Graphics g, float width, RectangleF rect, float startAngle, float sweepAngle)
		{
			DrawPie(g, width, _color, _backColor, rect, startAngle, sweepAngle);
		}

		internal void DrawPie(Graphics g, float width, Color color, Color backColor, RectangleF rect, float startAngle, float sweepAngle)
		{
			Draw(g, width, color, backColor, true, true, pen => g.DrawPie(pen, rect, startAngle, sweepAngle));
		}

		#endregion

		//*************************************************************************
		#region Class TypeConverter

		public class TypeConverter : TypeConverterBase
		{
			/// <summary>
			/// Reads "width[,colour[,dash]]": the width is a Unit, the colour any text WPF colours
			/// parse ("Red", "#FF0000"), the dash a DashStyle name or dash lengths separated by spaces.
			/// </summary>
			protected override object ObjFromString(string str)
			{
				string[] parts = str.Split(',');
				Unit width = new Unit(parts[0].Trim());
				Color color = parts.Length > 1
					? (Color)System.Windows.Media.ColorConverter.ConvertFromString(parts[1].Trim())
					: Colors.Black;
				if (parts.Length < 3)
					return new LineDef(width, color);
				string dash = parts[2].Trim();
				DashStyle dashStyle;
				if (Enum.TryParse(dash, true, out dashStyle))
					return new LineDef(width, color, dashStyle);
				string[] items = dash.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				float[] pattern = new float[items.Length];
				for (int i = 0; i < items.Length; i++)
					pattern[i] = float.Parse(items[i], CultureInfo.InvariantCulture);
				return new LineDef(width, color, pattern);
			}

			protected override string StringFromObj(object o)
			{
				return o.ToString();
			}
		}

		#endregion
	}
}
