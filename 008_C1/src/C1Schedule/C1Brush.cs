using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Media;
using System.Windows;

namespace C1.C1Schedule
{
	/// <summary>
	/// The C1Brush class contains brush type and a couple of colors, 
	/// that are used to create a brush by specified brush type and colors.
	/// </summary>
	[Serializable]
	public class C1Brush : ISerializable
	{
		private C1BrushStyleEnum _style;
		private Color _backColor = ColorHelper.FromUint(0u);
		private Color _foreColor = ColorHelper.FromUint(0u);
		private Brush _brush;
		/// <summary>
		/// Initializes a new instance of the <see cref="C1Brush"/> class.
		/// </summary>
		public C1Brush()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="C1Brush"/> class.
		/// </summary>
		/// <param name="foreColor">Second color for advanced brushes</param>
		/// <param name="backColor">Background color</param>
		/// <param name="style">Brush style</param>
		public C1Brush(Color foreColor, Color backColor, C1BrushStyleEnum style)
		{
			_foreColor = foreColor;
			_backColor = backColor;
			_style = style;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="C1Brush"/> class.
		/// </summary>
		/// <param name="backColor">Background color</param>
		public C1Brush(Color backColor)
		{
			_backColor = backColor;
			_style = C1BrushStyleEnum.Solid;
		}

		/// <summary>
		/// Foreground color of the C1Brush.
		/// Applied only if C1Brush Style is C1BrushStyleEnum.Wave, 
		/// C1BrushStyleEnum.ZigZag, C1BrushStyleEnum.Cross, 
		/// C1BrushStyleEnum.DiagonalCross, 
		/// C1BrushStyleEnum.ForwardDiagonal, C1BrushStyleEnum.BackwardDiagonal, 
		/// C1BrushStyleEnum.Vertical, C1BrushStyleEnum.Horizontal
		/// </summary>
		public Color ForeColor
		{
			get { return _foreColor; }
			set
			{
				_foreColor = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Background color of the C1Brush.
		/// The background color can display even a style is C1BrushStyleEnum.Wave, C1BrushStyleEnum.ZigZag, 
		/// C1BrushStyleEnum.Cross, C1BrushStyleEnum.DiagonalCross, 
		/// C1BrushStyleEnum.ForwardDiagonal, C1BrushStyleEnum.BackwardDiagonal, 
		/// C1BrushStyleEnum.Vertical, C1BrushStyleEnum.Horizontal
		/// </summary>
		public Color BackColor
		{
			get { return _backColor; }
			set
			{
				_backColor = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// The C1BrushStyleEnum determines where to get attributes of the new C1Brush from.
		/// </summary>
		public C1BrushStyleEnum Style
		{
			get { return _style; }
			set
			{
				_style = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The System.Windows.Media.Brush of the C1Brush.
		/// A new brush is created using BackColor, ForeColor and Style properties.
		/// </summary>
		public Brush Brush
		{
			get { return GetWPFBrush(); }
		}
		private Brush GetWPFBrush()
		{
			// The built brush is cached until a colour or style setter clears it through
			// OnPropertyChanged.
			if (_brush == null)
			{
				switch (Style)
				{
					case C1BrushStyleEnum.Transparent:
						_brush = new SolidColorBrush(Colors.Transparent);
						break;
					case C1BrushStyleEnum.Solid:
						_brush = new SolidColorBrush(BackColor);
						break;
					// Absolute mapping with a 7-unit span gives a repeating stripe every 7 units
					// along the diagonal.
					case C1BrushStyleEnum.BackwardDiagonal:
						var brush = new LinearGradientBrush();
						brush.StartPoint = new Point(0, 0);
						brush.EndPoint = new Point(7, 7);
						FillGradientBrush(ref brush);
						_brush = brush;
						break;
					case C1BrushStyleEnum.ForwardDiagonal:
						var brush1 = new LinearGradientBrush();
						brush1.StartPoint = new Point(0, 7);
						brush1.EndPoint = new Point(7, 0);
						FillGradientBrush(ref brush1);
						_brush = brush1;
						break;
					case C1BrushStyleEnum.Vertical:
						var brush2 = new LinearGradientBrush();
						// The same y on both points makes a horizontal gradient, which draws
						// vertical stripes every 10 units; Horizontal below does the reverse with
						// a 12-unit period.
						brush2.StartPoint = new Point(0, 1);
						brush2.EndPoint = new Point(10, 1);
						FillGradientBrush(ref brush2);
						_brush = brush2;
						break;
					case C1BrushStyleEnum.Horizontal:
						var brush3 = new LinearGradientBrush();
						brush3.StartPoint = new Point(1, 0);
						brush3.EndPoint = new Point(1, 12);
						FillGradientBrush(ref brush3);
						_brush = brush3;
						break;
					default:
						// Every remaining style, Wave, ZigZag and Cross among them, is drawn as a
						// tiled hatch pattern.
						_brush = GetDrawingBrush();
						break;
				}
				// The cached brush is frozen so it can be cloned and shared across threads; each
				// caller gets its own frozen copy.
				if (_brush != null)
					_brush.Freeze();
			}
			var res = _brush.CloneCurrentValue();
			res.Freeze();
			return res;
		}
		private void FillGradientBrush(ref LinearGradientBrush brush)
		{
            // Paired stops at the same offset make hard edges: back colour up to 0.4, fore colour
            // from 0.4 to 0.45, back to 0.9, fore to 0.95, then back to 1, giving two thin lines
            // in each repeated period.
            var gsc = new GradientStopCollection();
			GradientStop gs = new GradientStop();
            gs.Offset = 0.1;
            gs.Color = BackColor;
            gsc.Add(gs);
			gs = new GradientStop();
            gs.Offset = 0.4;
            gs.Color = BackColor;
            gsc.Add(gs);
			gs = new GradientStop();
            gs.Offset = 0.4;
            gs.Color = ForeColor;
            gsc.Add(gs);
			gs = new GradientStop();
            gs.Offset = 0.45;
            gs.Color = ForeColor;
            gsc.Add(gs);
			gs = new GradientStop();
            gs.Offset = 0.45;
            gs.Color = BackColor;
            gsc.Add(gs);
			gs = new GradientStop();
            gs.Offset = 0.9;
            gs.Color = BackColor;
            gsc.Add(gs);
			gs = new GradientStop();
            gs.Offset = 0.9;
            gs.Color = ForeColor;
            gsc.Add(gs);
			gs = new GradientStop();
            gs.Offset = 0.95;
            gs.Color = ForeColor;
            gsc.Add(gs);
			gs = new GradientStop();
            gs.Offset = 0.95;
            gs.Color = BackColor;
            gsc.Add(gs);
			gs = new GradientStop();
            gs.Offset = 1;
            gs.Color = BackColor;
            gsc.Add(gs);
			brush.GradientStops = gsc;
            brush.SpreadMethod = GradientSpreadMethod.Repeat;
            brush.MappingMode = BrushMappingMode.Absolute;
		}

		private DrawingBrush GetDrawingBrush()
		{
			var drawingBrush = new DrawingBrush();
			drawingBrush.ViewportUnits = BrushMappingMode.Absolute;
			drawingBrush.TileMode = TileMode.Tile;
			drawingBrush.Stretch = Stretch.None;

			switch(Style)
			{
				case C1BrushStyleEnum.Wave:
				case C1BrushStyleEnum.ZigZag:
					// Wave and ZigZag tiles are half height, so their single line repeats every 3
					// units instead of 6.
					drawingBrush.Viewport = new Rect(0, 0, 6, 3);
					break;
				default:
					drawingBrush.Viewport = new Rect(0, 0, 6, 6);
					break;
			}
			var backDraw = GetBackgroundDrawing(drawingBrush);
			var hatchDraw = GetHatchDrawing(drawingBrush);
			var d = new DrawingGroup();
			// The background is added first so that the hatch lines are drawn on top of it.
			d.Children.Add(backDraw);
			d.Children.Add(hatchDraw);
			drawingBrush.Drawing = d;

			return drawingBrush;
		}
		private DrawingGroup GetBackgroundDrawing(DrawingBrush forBrush)
		{
			var dg = new DrawingGroup();
			var gd = new GeometryDrawing();
			
			gd.Brush = new SolidColorBrush(BackColor);

			var rg = new RectangleGeometry(forBrush.Viewport);
			gd.Geometry = rg;
			
			dg.Children.Add(gd);
			return dg;
		}
		private DrawingGroup GetHatchDrawing(DrawingBrush forBrush)
		{
			var dg = new DrawingGroup();
			var gd = new GeometryDrawing();

			// A half-unit pen keeps the hatch lines thin against the 6-unit tile.
			gd.Pen = new Pen(new SolidColorBrush(ForeColor), 0.5);

			Geometry geom = null;
			
			switch (Style)
			{
				case C1BrushStyleEnum.Cross:
					var gg = new GeometryGroup();
					gg.Children.Add(new LineGeometry(new Point(0, 1), new Point(forBrush.Viewport.Width, 1)));
					gg.Children.Add(new LineGeometry(new Point(1, 0), new Point(1, forBrush.Viewport.Height)));
					geom = gg;
					break;
				case C1BrushStyleEnum.DiagonalCross:
					var gg2 = new GeometryGroup();
					gg2.Children.Add(new LineGeometry(new Point(0, 0), new Point(forBrush.Viewport.Width, forBrush.Viewport.Height)));
					gg2.Children.Add(new LineGeometry(new Point(forBrush.Viewport.Width, 0), new Point(0, forBrush.Viewport.Height)));
					geom = gg2;
					break;
				default:
					// Wave, ZigZag and any other hatch style not listed here all draw the same
					// single horizontal line near the tile top.
					geom = new LineGeometry(new Point(0, 1), new Point(forBrush.Viewport.Width, 1));
					break;
			}
			gd.Geometry = geom;
			
			dg.Children.Add(gd);
			return dg;
		}
		private void OnPropertyChanged()
		{
			_brush = null;
		}

		#region ISerializable Members
		/// <summary>
		/// Used to specify the data that needs to be serialized for this object 
		/// when a formatter is used to serialize an object graph.
		/// </summary>
		/// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"></see> that contains contextual information about the source or destination.</param>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("style", _style, typeof(C1BrushStyleEnum));
			// Colours a style cannot show are not written; the deserializing constructor reads the
			// same fields under the same conditions, so both must change together.
			if (_style != C1BrushStyleEnum.Transparent)
			{
				info.AddValue("backColor", GetARGBstring(_backColor));
				if (_style != C1BrushStyleEnum.Solid)
				{
					info.AddValue("foreColor", GetARGBstring(_foreColor));
				}
			}
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="C1Brush"/> class.
		/// </summary>
		/// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"></see> that contains contextual information about the source or destination.</param>
		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		protected C1Brush(SerializationInfo info, StreamingContext context)
		{
			_style = (C1BrushStyleEnum)info.GetValue("style", typeof(C1BrushStyleEnum));
			if (_style != C1BrushStyleEnum.Transparent)
			{
				var s = info.GetString("backColor");
				_backColor = ColorHelper.GetColor(s);
				if (_style != C1BrushStyleEnum.Solid)
				{
					s = info.GetString("foreColor");
					_foreColor = ColorHelper.GetColor(s);
				}
			}
			// Clears any cached brush so that the first Brush read is built from the restored
			// values.
			OnPropertyChanged();
		}

		#endregion

		/// <summary>
		/// Gets hash code.
		/// </summary>
		/// <returns>Hash code</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		/// <summary>
		/// Returns a value indicating whether this instance is equal to a specified object.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}
        /// <summary>
        /// Returns ARGB string from a color.
        /// </summary>
        /// <param name="color">The color to use</param>
        /// <returns>The ARGB string</returns>
        static public string GetARGBstring(Color color)
		{
			// Writes "A, R, G, B" as decimal components; opaque red becomes "255, 255, 0, 0".
			return color.A + ", " + color.R + ", " + color.G + ", " + color.B;
		}
	}

}
