/*
 * Models a drawing canvas that is written to RTF as a SHAPE field. It holds a collection of
 * shapes, builds them from geometry through find-or-create methods, renders them to a GDI+
 * metafile, and reads and writes the field's RTF. Reset must run first, because it creates the
 * shape collection and takes a new identifier from a static counter. The first shape added always
 * brings in a group frame at index 0 that spans the group bounds. Write later refreshes that frame
 * from the group bounds and numbers every shape after the canvas identifier. Polyline, polygon,
 * curve and pie requests go through GetPolyShape, which finds or creates a free-form shape, and
 * then GetPoly, which stores its vertices and segment codes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Drawing.Imaging;
using System.Security;
using System.Xml;

using C1.C1Rtf.Canvas;

namespace C1.C1Rtf.Object
{
	/// <summary>
	/// class RtfDrawingCanvas
	/// </summary>
	internal class RtfDrawingCanvas : RtfField, IDocumentContent, IContent
	{
		/// <summary>
		/// Counter shared by every canvas; each Reset adds one to it and takes the result, so the
		/// first canvas gets 1025.
		/// </summary>
		internal static int ShapeIdentifier = 1024;

		/// <summary>
		/// Stays at -1 until Reset assigns an identifier from ShapeIdentifier; Write numbers the
		/// shapes upward from this value.
		/// </summary>
		int _id = -1;
		/// <summary>
		/// Set by the constructor and cleared when a noproof keyword is read.
		/// </summary>
		bool _proof;
		bool _lockAspectRatio = true;
		RtfShapeCollection _shapes;
		RtfCanvasRelationEnum _posRelHoriz = RtfCanvasRelationEnum.Column;
		RtfCanvasRelationEnum _posRelVert = RtfCanvasRelationEnum.Column;
		bool _allowOverlap = true;
		bool _pseudoInline = true;
		bool _layoutInCell = true;
		bool _lockPosition = true;
		bool _lockRotation = true;
        RtfCanvasFlowEnum _canvasFlow = RtfCanvasFlowEnum.Default;

		/// <summary>
		/// Canvas bounds, written as shpleft, shptop, shpright and shpbottom; Width and Height are
		/// derived from them.
		/// </summary>
		float _left, _top, _right, _bottom;
		/// <summary>
		/// Group bounds, which the Parameters setter reads in after dividing by 20; Write copies
		/// them into the group frame at index 0.
		/// </summary>
		float _groupLeft, _groupTop, _groupRight, _groupBottom;
		bool _flipHorizontal;
		bool _flipVertical;
		float _posHorizontal;
		float _posVertical;
		bool _behindDocument;

		/// <summary>
		/// The shape collection is not created here; Reset creates it, and AddShape and Write both
		/// need it.
		/// </summary>
		internal RtfDrawingCanvas(RtfObject owner):base(owner)
		{
			_proof = true;
		}

		#region object model

		/// <summary>
		/// Gets the identifier for the Canvas.
		/// </summary>
		internal int Id
		{
			get { return _id; }
            set { _id = value; }
		}
		/// <summary>
		/// Gets the x-coordinate of the upper-left corner of the canvas.
		/// </summary>
		internal float Left
		{
			get { return _left; }
			set { _left = value; }
		}
		/// <summary>
		/// Gets the y-coordinate of the upper-left corner of the canvas.
		/// </summary>
		internal float Top
		{
			get { return _top; }
			set { _top = value; }
		}
		/// <summary>
		/// Gets the x-coordinate of the right corner of the canvas.
		/// </summary>
		internal float Right
		{
			get { return _right; }
			set { _right = value; }
		}
		/// <summary>
		/// Gets the y-coordinate of the bottom corner of the canvas.
		/// </summary>
		internal float Bottom
		{
			get { return _bottom; }
			set { _bottom = value; }
		}
		/// <summary>
		/// Gets the shape collection for the canvas.
		/// </summary>
		internal RtfShapeCollection Shapes
		{
			get { return _shapes; }
		}
		/// <summary>
		/// Gets the width of the canvas.
		/// </summary>
		internal float Width
		{
			// Right minus left, so a canvas from 10 to 110 is 100 wide; nothing keeps this from
			// going negative.
			get { return _right - _left; }
		}
		/// <summary>
		/// Gets the height of the canvas.
		/// </summary>
		internal float Height
		{
			get { return _bottom - _top; }
		}
		/// <summary>
		/// Gets the x-coordinate of the left corner of a group of shape.
		/// </summary>
		internal float GroupLeft
		{
			get { return _groupLeft; }
			set { _groupLeft = value; }
		}
		/// <summary>
		/// Gets the y-coordinate of the top corner of a group of shape.
		/// </summary>
		internal float GroupTop
		{
			get { return _groupTop; }
			set { _groupTop = value; }
		}
		/// <summary>
		/// Gets the x-coordinate of the right corner of a group of shape.
		/// </summary>
		internal float GroupRight
		{
			get { return _groupRight; }
			set { _groupRight = value; }
		}
		/// <summary>
		/// Gets the y-coordinate of the bottom corner of a group of shape.
		/// </summary>
		internal float GroupBottom
		{
			get { return _groupBottom; }
			set { _groupBottom = value; }
		}
		/// <summary>
		/// Gets a value indicating whether the canvas is flipped on its horizontal axis.
		/// </summary>
		internal bool IsFlipHorizontal
		{
			get { return _flipHorizontal; }
			set{ _flipHorizontal = value; }
		}
		/// <summary>
		/// Gets a value indicating whether the canvas is flipped on its vertical axis.
		/// </summary>
		internal bool IsFlipVertical
		{
			get { return _flipVertical; }
            set { _flipVertical = value; }
		}
		/// <summary>
		/// Gets a value indicating whether the canvas must keep its original aspect ration.
		/// </summary>
		internal bool IsLockAspectRatio
		{
			get { return _lockAspectRatio; }
			set { _lockAspectRatio = value; }
		}
		/// <summary>
		/// Gets or sets the horizontal position for the canvas.
		/// </summary>
		internal float HorizontalPosition
		{
			get { return _posHorizontal; }
			set { _posHorizontal = value; }
		}
		/// <summary>
		/// Gets or sets the horizontal relation for the canvas.
		/// </summary>
		internal RtfCanvasRelationEnum HorizontalPositionRelation
		{
			get { return _posRelHoriz; }
			set { _posRelHoriz = value; }
		}
		/// <summary>
		/// Gets or sets the vertical position for the canvas.
		/// </summary>
		internal float VerticalPosition
		{
			get { return _posVertical; }
			set { _posVertical = value; }
		}
		/// <summary>
		/// Gets or sets the vertical relation for the canvas.
		/// </summary>
		internal RtfCanvasRelationEnum VerticalPositionRelation
		{
			get { return _posRelVert; }
			set { _posRelVert = value; }
		}
		/// <summary>
		///  Gets a value indicating whether to allow content overlap with an object on the page.
		/// </summary>
		internal bool IsAllowOverlap
		{
			get { return _allowOverlap; }
			set { _allowOverlap = value; }
		}
		/// <summary>
		/// Gets a value indicating whether the object must layout behind the text or in front.
		/// </summary>
		internal bool IsBehindDocument
		{
			get { return _behindDocument; }
			set { _behindDocument = value; }
		}
		/// <summary>
		/// Gets a value indicating where to layout the object Pseudo-inline or inline with text.
		/// </summary>
		internal bool IsPseudoInline
		{
			get { return _pseudoInline; }
			set { _pseudoInline = value; }
		}
		/// <summary>
		/// Gets a value indicating whether to layout inside a table cell.
		/// </summary>
		internal bool IsLayoutInCell
		{
			get { return _layoutInCell; }
			set { _layoutInCell = value; }
		}
		/// <summary>
		/// Gets a value indicating whether to lock the anchor of the canvas.
		/// </summary>
		internal bool IsLockPosition
		{
			get { return _lockPosition; }
			set { _lockPosition = value; }
		}
		/// <summary>
		/// Gets a value indicating whether to lock the rotation of the canvas.
		/// </summary>
		internal bool IsLockRotation
		{
			get { return _lockRotation; }
            set { _lockRotation = value; }
		}
		/// <summary>
		/// Gets or sets how text wraps around the canvas.
		/// </summary>
		internal RtfCanvasFlowEnum CanvasFlow
		{
			get  { return _canvasFlow; }
            set { _canvasFlow = value; }
		}
		public Metafile ToMetafile()
		{
			Metafile metafile = null;
			// Width and Height are truncated to whole pixels for the frame, so a 99.7 wide canvas
			// gives a 99 pixel frame.
			Rectangle frame = new Rectangle(0, 0, (int)Width, (int)Height);
			// A Graphics for the screen supplies the reference device context that the metafile is
			// created against; the DC is released before the block ends.
			using (Graphics sysGraph = Graphics.FromHwnd(IntPtr.Zero))
			{
				IntPtr dc = sysGraph.GetHdc();
				metafile = new Metafile(dc,	frame, MetafileFrameUnit.Pixel);
				sysGraph.ReleaseHdc(dc);
			}

			// Every shape is drawn in its own coordinates, and no offset from the canvas or group
			// origin is applied.
			using (Graphics graph = Graphics.FromImage(metafile))
			{
				try
				{
					// Any exception thrown while drawing is caught and discarded, so the metafile
					// returned holds whatever was drawn before it.
					foreach (RtfShape shape in _shapes)
					{
						switch (shape.ShapeType)
						{
							
							// A line runs from the top-left to the bottom-right of the shape's
							// box, and its flip flags are not consulted here.
							case ShapeType.Line:
								using (Pen pen = new Pen(shape.LineColor , (float)shape.LineWidth))
									graph.DrawLine(pen , shape.Left , shape.Top , shape.Right , shape.Bottom);
								break;
							case ShapeType.Rectangle:
								if (shape.IsFilled)
								{
									// FillOpacity is divided by 256 to get an alpha byte, capped
									// at 255.
									byte alpha = (byte)Math.Min(255 , shape.FillOpacity / 256);
									Color color = shape.FillColor;
									color = Color.FromArgb(alpha , color.R , color.G , color.B);
									using (SolidBrush brush = new SolidBrush(color))
										graph.FillRectangle(brush , shape.Left , shape.Top , shape.Right - shape.Left , shape.Bottom - shape.Top);
								}
								if (shape.IsLine)
								{
									using (Pen pen = new Pen(shape.LineColor , (float)shape.LineWidth))
										graph.DrawRectangle(pen , shape.Left , shape.Top , shape.Right - shape.Left , shape.Bottom - shape.Top);
								}
								break;
							case ShapeType.Ellipse:
								if (shape.IsFilled)
								{
									byte alpha = (byte)Math.Min(255 , shape.FillOpacity / 256);
									Color color = shape.FillColor;
									color = Color.FromArgb(alpha , color.R , color.G , color.B);
									using (SolidBrush brush = new SolidBrush(color))
										graph.FillEllipse(brush , shape.Left , shape.Top , shape.Right - shape.Left , shape.Bottom - shape.Top);
								}
								if (shape.IsLine)
								{
									using (Pen pen = new Pen(shape.LineColor , (float)shape.LineWidth))
										graph.DrawEllipse(pen , shape.Left , shape.Top , shape.Right - shape.Left , shape.Bottom - shape.Top);
								}
								break;
							// The eight points sit on the box edges, each inset by the adjust
							// value from a corner, and AddClosedCurve passes a smooth closed curve
							// through them, which rounds the corners.
							case ShapeType.RoundRectangle:
								float adjust = shape.AdjustValue;
								PointF[] pts = new PointF[8];
								pts[0] = new PointF(shape.Left + adjust , shape.Top);
								pts[1] = new PointF(shape.Right - adjust , shape.Top);
								pts[2] = new PointF(shape.Right , shape.Top + adjust);
								pts[3] = new PointF(shape.Right , shape.Bottom - adjust);
								pts[4] = new PointF(shape.Right - adjust , shape.Bottom);
								pts[5] = new PointF(shape.Left + adjust , shape.Bottom);
								pts[6] = new PointF(shape.Left , shape.Bottom - adjust);
								pts[7] = new PointF(shape.Left , shape.Top + adjust);
								System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
								path.AddClosedCurve(pts);
								if (shape.IsFilled)
								{
									byte alpha = (byte)Math.Min(255 , shape.FillOpacity / 256);
									Color color = shape.FillColor;
									color = Color.FromArgb(alpha , color.R , color.G , color.B);
									using (SolidBrush brush = new SolidBrush(color))
										graph.FillPath(brush , path);
								}
								if (shape.IsLine)
								{
									using (Pen pen = new Pen(shape.LineColor , (float)shape.LineWidth))
										graph.DrawPath(pen , path);
								}
								break;
							// Text boxes, and any type not listed, draw nothing into the metafile.
							case ShapeType.TextBox:
								break;
						}
					}
				}
				catch (Exception)
				{
				}
			}

			return metafile;
		}

		/// <summary>
		/// Creates a shape of the given type owned by this canvas and passes it to the overload
		/// below.
		/// </summary>
		internal RtfShape AddShape(ShapeType type)
		{
			RtfShape shape = new RtfShape(this, type);
			return AddShape(shape);
		}
		internal RtfShape AddShape(RtfShape shape)
		{
			// When the collection is empty, a PictureFrame spanning the group bounds is inserted
			// first. Write depends on that frame staying at index 0, and a canvas with any shape
			// holds at least two entries.
			if (_shapes.Count == 0)
			{
				RtfShape group = new RtfShape(this, ShapeType.PictureFrame);
				group.Left = this.GroupLeft;
				group.Top = this.GroupTop;
				group.Right = this.GroupRight;
				group.Bottom = GroupBottom;
				group.IsLockText = true;
				group.IsShadow = true;
				group.Is3D = true;
				group.IsConsistOfLines = true;
				group.IsFill = true;
				group.IsNoFillHitTest = true;
				group.IsLine = false;
				group.IsPreferRelativeResize = false;

				_shapes.Add(group);
			}

			// Text boxes and picture frames are always stored with their outline turned off.
			if (shape.ShapeType == ShapeType.TextBox || shape.ShapeType == ShapeType.PictureFrame)
			{
				shape.IsLine = false;
			}
			_shapes.Add(shape);
			return shape;
		}

		/// <summary>
		/// Finds or creates a free-form shape whose bounds are those of the given points.
		/// </summary>
		internal RtfShape GetPolyShape(PointF[] pts)
		{
			return GetPolyShape(null , pts);
		}
		/// <summary>
		/// The bounds start at -1 as an empty marker. When the given shape already has a non-empty
		/// rectangle, the box starts from that rectangle instead, so the points can only widen it.
		/// </summary>
		internal RtfShape GetPolyShape(RtfShape shape , PointF[] pts)
		{
			float left = -1;
			float top = -1;
			float right = -1;
			float bottom = -1;
			if (shape != null)
			{
				if (!shape.Rectangle.IsEmpty)
				{
					left = shape.Left;
					top = shape.Top;
					right = shape.Right;
					bottom = shape.Bottom;
				}
			}
			// Left and top take the first point because of the -1 marker; right and bottom start
			// at -1 and grow. For example, points (5,8) and (2,12) give left 2, top 8, right 5,
			// bottom 12.
			for (int i = 0; i < pts.Length; i++)
			{
				if (pts[i].X < left || left == -1)
					left = pts[i].X;
				if (pts[i].X > right)
					right = pts[i].X;
				if (pts[i].Y < top || top == -1)
					top = pts[i].Y;
				if (pts[i].Y > bottom)
					bottom = pts[i].Y;
			}
			// An existing free-form shape with the same box is reused rather than duplicated. If a
			// shape was passed in, its line width is merged by taking the larger one, and its
			// colours, fill image and hyperlink are copied over where they are set.
			for (int i = 0; i < _shapes.Count; i++)
			{
				if (_shapes[i].ShapeType == ShapeType.None)
				{
					if (_shapes[i].IsRectangleEqual(left , top , right , bottom))
					{
						if (shape != null)
						{
							_shapes[i].LineWidth = Math.Max(_shapes[i].LineWidth , shape.LineWidth);
							if (shape.LineColor != Color.Transparent)
								_shapes[i].LineColor = shape.LineColor;
							if (shape.FillColor != Color.Transparent)
								_shapes[i].FillColor = shape.FillColor;
							if (shape.FillImage != null)
								_shapes[i].FillImage = shape.FillImage;
							if (shape.Hyperlink.Length > 0)
								_shapes[i].Hyperlink = shape.Hyperlink;
						}
						return _shapes[i];
					}
				}
			}
			// With no match, the passed shape is added, or a new one is created, and then given
			// the computed box. GeoRight and GeoBottom hold its width and height.
			if (shape == null)
			{
				shape = AddShape(ShapeType.None);
			}
			else
			{
				AddShape(shape);
			}
			shape.Left = left;
			shape.Top = top;
			shape.Right = right;
			shape.Bottom = bottom;
			shape.GeoBottom = bottom - top;
			shape.GeoRight = right - left;
			// Marks the shape as using a free-form path, so that Vertices and SegmentInfo apply
			// to it.
			shape.ShapePath = 4;

			return shape;
		}

		/// <summary>
		/// Converts a path of points into a free-form shape. Each point after the first that is
		/// flagged Curve counts toward curveCount, and an empty path adds nothing.
		/// </summary>
		internal void AddPolyShape(RtfShape shape , RtfPolyPath[] polyPath , bool closed)
		{
			if (polyPath.Length == 0)
				return;

			int curveCount = 0;
			PointF[] pts = new PointF[polyPath.Length];
			for (int i = 0; i < pts.Length; i++)
			{
				if (i > 0 && polyPath[i].Curve)
					curveCount++;
				pts[i] = new PointF(polyPath[i].X , polyPath[i].Y);
			}
			shape = GetPolyShape(shape , pts);

			// Sizes the segment array. For 4 straight points, curveCount is 0 and count is 0 + (4
			// - 1 - 1) = 2, which gives 7 slots for an open path. For 4 points with the last three
			// flagged Curve, count is 3/3 + (4 - 3 - 1) = 1, which gives 5 slots.
			int count = curveCount / 3 + (pts.Length - Math.Max(1 , curveCount) - 1);
			int[] segments = new int[2 * count + (closed ? 4 : 3)];

			int k = 0;
			// The array holds one opening code, then a pair of codes for each segment, then a
			// trailing code, an extra code only when the path is closed, and an ending code.
			segments[k++] = 0x4000;
			int j = 1;
			// A Curve flag consumes three points and a plain point consumes one. The loop stops
			// before the last point, whose segment is emitted after the loop.
			while (j < pts.Length - 1)
			{
				if (polyPath[j].Curve)
				{
					segments[k++] = 0xaD00;
					segments[k++] = 0x2001;
					j += 3;
				}
				else
				{
					segments[k++] = 0xAC00;
					segments[k++] = 0x0001;
					j++;
				}
			}
			segments[k++] = 0xAC00;
			if (closed)
				segments[k++] = 0x6001;
			segments[k++] = 0x8000;


			// The shape returned by GetPolyShape is passed in again, so the second lookup finds
			// the shape already stored and then receives the vertices and segment codes.
			GetPoly(shape , pts , segments);
		}

		private RtfShape GetPoly(PointF[] pts , int[] segments)
		{
			return GetPoly(null , pts , segments);
		}
		/// <summary>
		/// Vertices are stored relative to the shape's top-left and scaled by 20. For example, X
		/// 12.5 with Left 10 becomes round(2.5 * 20) = 50.
		/// </summary>
		private RtfShape GetPoly(RtfShape shape , PointF[] pts , int[] segments)
		{
			shape = GetPolyShape(shape , pts);
			int[,] p = new int[pts.Length , 2];
			for (int i = 0; i < pts.Length; i++)
			{
				p[i , 0] = (int)Math.Round((pts[i].X - shape.Left) * 20f);
				p[i , 1] = (int)Math.Round((pts[i].Y - shape.Top) * 20f);
			}
			shape.Vertices = p;
			shape.SegmentInfo = segments;
			return shape;
		}

		/// <summary>
		/// Builds segment codes with one pair per segment. A polyline of 3 points has 2 segments
		/// and 7 codes, and a curve of 7 points has (7 - 1) / 3 = 2 segments.
		/// </summary>
		private RtfShape GetPoly(PointF[] pts , bool closed , bool curve)
		{
			int k = 0;
			int count = Math.Abs( curve ? (pts.Length - 1) / 3  : pts.Length - 1 );
			int[] segments = new int[2 * count + (closed ? 4 : 3)];
			segments[k++] = 0x4000;
			for (int i = 0; i < count; i++)
			{
				segments[k++] = curve ? 0xAD00 : 0xAC00;
				segments[k++] = curve ? 0x2001 : 0x0001;
			}
			segments[k++] = 0xAC00;
			if (closed)
				segments[k++] = 0x6001;
			segments[k++] = 0x8000;

			return GetPoly(pts , segments);
		}
		internal RtfShape GetPolyline(PointF[] pts)
		{
			return GetPoly(pts , false , false);
		}
		internal RtfShape GetPolygon(PointF[] pts)
		{
			return GetPoly(pts , true , false);
		}
		internal RtfShape GetCurve(PointF[] pts)
		{
			// A curve counts as closed when its first and last points are exactly equal.
			bool closed = pts[0].X == pts[pts.Length - 1].X && pts[0].Y == pts[pts.Length - 1].Y;
			return GetPoly(pts , closed , true);
		}
		/// <summary>
		/// Angles come in degrees and are turned into radians. A negative sweep is handled by
		/// swapping start and end, so the arc is always walked from the smaller angle up. When
		/// clockwise is false, the Y offsets are mirrored.
		/// </summary>
		internal RtfShape GetPie(RectangleF rc , float startAngle , float sweepAngle , bool clockwise)
		{
			float centerX = (rc.Left + rc.Right) / 2, centerY = (rc.Top + rc.Bottom) / 2, width = rc.Width / 2, height = rc.Height / 2;
			startAngle = (float)(startAngle / 180 * Math.PI);
			sweepAngle = (float)(sweepAngle / 180 * Math.PI);

			float endAngle = startAngle + sweepAngle;
			if (endAngle < startAngle)
			{
				float tmp = startAngle;
				startAngle = endAngle;
				endAngle = tmp;
			}
			float sign = clockwise ? 1 : -1;

			ArrayList list = new ArrayList();
			ArrayList segment = new ArrayList();

			segment.Add(0x4000);

			// The path starts at the centre, and the first pair of codes covers the straight run
			// from the centre to the rim.
			list.Add(new PointF(centerX , centerY));
			segment.Add(0xAC00);
			segment.Add(0x1);


			int interval = 0;
			bool isFinished = false;
			// Points are sampled every 6 degrees, and the last one is clamped to the end angle.
			// For a sweep of 20 degrees, samples fall at 0, 6, 12 and 18, and then 24 is clamped
			// to 20, which gives 5 rim points.
			for (float i = startAngle; ; i += 6.0f / 180.0f * (float)Math.PI)
			{
				if (i > endAngle)
				{
					i = endAngle;
					isFinished = true;
				}

				list.Add(new PointF(centerX + (float)(width * Math.Cos(i)) , centerY + (float)(height * Math.Sin((double)i) * sign)));
				// A curve pair is added for every third sample, at intervals 0, 3, 6 and so on, so
				// each curve pair covers three rim points.
				if (interval % 3 == 0)
				{
					segment.Add(0xAD00);
					segment.Add(0x2001);
				}
				interval++;
				if (isFinished)
					break;
			}
			// The last pair added is overwritten with straight codes; in the 20 degree example,
			// the second of the two curve pairs is replaced.
			segment[segment.Count - 2] = 0xAC00;
			segment[segment.Count - 1] = 0x1;

			// The path returns to the centre and closes, which completes the wedge.
			list.Add(new PointF(centerX , centerY));
			segment.Add(0xAC00);
			segment.Add(0x6001);

			segment.Add(0x8000);

			PointF[] pts = (PointF[])list.ToArray(typeof(PointF));
			int[] segInfo = (int[])segment.ToArray(typeof(int));

			return GetPoly(pts , segInfo);
		}
		/// <summary>
		/// Finds or creates an Arc shape whose box is spanned by the arc's two end points only; the
		/// points between them are not considered.
		/// </summary>
		internal RtfShape GetArc(RectangleF rc , float startAngle , float sweepAngle , bool clockwise)
		{
			float centerX = (rc.Left + rc.Right) / 2, centerY = (rc.Top + rc.Bottom) / 2, width = rc.Width / 2, height = rc.Height / 2;
			startAngle = (float)(startAngle / 180 * Math.PI);
			sweepAngle = (float)(sweepAngle / 180 * Math.PI);
			float endAngle = startAngle + sweepAngle;
			if (endAngle < startAngle)
			{
				float tmp = startAngle;
				startAngle = endAngle;
				endAngle = tmp;
			}
			float sign = clockwise ? 1 : -1;

			// For rc (0,0,100,100), a start of 0 and a sweep of 90 clockwise, ps is (100,50) and
			// pe is about (50,100). That gives the box (50,50)-(100,100), with IsFlipHorizontal
			// false and IsFlipVertical true.
			PointF ps = new PointF(centerX + (float)(width * Math.Cos(startAngle)) , centerY + (float)(height * Math.Sin((double)startAngle) * sign));
			PointF pe = new PointF(centerX + (float)(width * Math.Cos(endAngle)) , centerY + (float)(height * Math.Sin((double)endAngle) * sign));

			float left = Math.Min(ps.X , pe.X);
			float top = Math.Min(ps.Y , pe.Y);
			float right = Math.Max(ps.X , pe.X);
			float bottom = Math.Max(ps.Y , pe.Y);
			// The horizontal flip comes from the Y order of the end points, and the vertical flip
			// from their X order.
			bool isFlipHorizontal = pe.Y < ps.Y;
			bool isFlipVertical = pe.X < ps.X;
			RtfShape shape;
			// An arc is reused only when its box and both flip flags match.
			for (int i = 0; i < _shapes.Count; i++)
			{
				shape = _shapes[i];
				if (shape.ShapeType == ShapeType.Arc
					&& shape.IsRectangleEqual(left , top , right , bottom)
					&& shape.IsFlipHorizontal == isFlipHorizontal
					&& shape.IsFlipVertical == isFlipVertical)
				{
					return shape;
				}
			}
			shape = AddShape(ShapeType.Arc);
			shape.Rectangle = new RectangleF(left , top , right - left , bottom - top);
			shape.IsFlipHorizontal = isFlipHorizontal;
			shape.IsFlipVertical = isFlipVertical;
			return shape;
		}
		/// <summary>
		/// The box is normalised, and the direction is kept in the flip flags. For example, (10,20)
		/// to (0,5) gives the box (0,5,10,15) with both flips set.
		/// </summary>
		internal RtfShape GetLine(float x1 , float y1 , float x2 , float y2)
		{
			RectangleF rc = new RectangleF(Math.Min(x1 , x2) , Math.Min(y1 , y2) , Math.Abs(x2 - x1) , Math.Abs(y2 - y1));
			bool isFlipHorizontal = x1 > x2;
			bool isFlipVertical = y1 > y2;
			RtfShape shape;
			for (int i = 0; i < _shapes.Count; i++)
			{
				shape = _shapes[i];
				if (shape.ShapeType == ShapeType.Line
					&& shape.IsRectangleEqual(rc)
					&& shape.IsFlipHorizontal == isFlipHorizontal
					&& shape.IsFlipVertical == isFlipVertical)
				{
					return shape;
				}
			}
			shape = AddShape(ShapeType.Line);
			shape.IsFlipHorizontal = isFlipHorizontal;
			shape.IsFlipVertical = isFlipVertical;
			shape.Rectangle = rc;
			return shape;
		}

		/// <summary>
		/// Returns the existing Rectangle shape with an equal box, or else adds one, so repeated
		/// calls with the same box share one shape.
		/// </summary>
		internal RtfShape GetRectangle(RectangleF rc)
		{
			RtfShape shape;
			for (int i = 0; i < _shapes.Count; i++)
			{
				shape = _shapes[i];
				if (shape.ShapeType == ShapeType.Rectangle && shape.IsRectangleEqual(rc))
				{
					return shape;
				}
			}
			shape = AddShape(ShapeType.Rectangle);
			shape.Rectangle = rc;
			return shape;
		}
		/// <summary>
		/// The match is made on the box alone, so a later call with a different adjust value gets
		/// back the first shape with its original adjust value.
		/// </summary>
		internal RtfShape GetRoundRectangle(RectangleF rc , float adjust)
		{
			RtfShape shape;
			for (int i = 0; i < _shapes.Count; i++)
			{
				shape = _shapes[i];
				if (shape.ShapeType == ShapeType.RoundRectangle)
				{
					if (shape.IsRectangleEqual(rc))
						return shape;
				}
			}
			shape = AddShape(ShapeType.RoundRectangle);
			shape.Rectangle = rc;
			shape.AdjustValue = adjust;
			return shape;
		}
		/// <summary>
		/// Returns the existing Ellipse shape with an equal box, or else adds one.
		/// </summary>
		internal RtfShape GetEllipse(RectangleF rc)
		{
			RtfShape shape;
			for (int i = 0; i < _shapes.Count; i++)
			{
				shape = _shapes[i];
				if (shape.ShapeType == ShapeType.Ellipse && shape.IsRectangleEqual(rc))
				{
					return shape;
				}
			}
			shape = AddShape(ShapeType.Ellipse);
			shape.Rectangle = rc;
			return shape;
		}
		/// <summary>
		/// Returns the existing text box with an equal box, or else adds one with its outline off.
		/// </summary>
		internal RtfShape GetText(RectangleF rc)
		{
			RtfShape shape;
			for (int i = 0; i < _shapes.Count; i++)
			{
				shape = _shapes[i];
				if (shape.ShapeType == ShapeType.TextBox && shape.IsRectangleEqual(rc))
				{
					return shape;
				}
			}
			shape = AddShape(ShapeType.TextBox);
			shape.Rectangle = rc;
			return shape;
		}
		/// <summary>
		/// Only picture frames whose Picture is already set can be matched, so a new frame is added
		/// whenever no such frame has an equal box.
		/// </summary>
		internal RtfShape GetImage(RectangleF rc)
		{
			RtfShape shape;
			for (int i = 0; i < _shapes.Count; i++)
			{
				shape = _shapes[i];
				if (shape.ShapeType == ShapeType.PictureFrame && shape.Picture != null)
				{
					if (shape.IsRectangleEqual(rc))
						return shape;
				}
			}
			shape = AddShape(ShapeType.PictureFrame);
			shape.Rectangle = rc;
			return shape;
		}

		#endregion

		#region reader

		
		/// <summary>
		/// Maps a position relation and an axis to the RTF keyword written after shpinst. For
		/// Column, the vertical axis uses the same keyword as Para.
		/// </summary>
		private string GetRelationName(RtfCanvasRelationEnum relation, bool vertical)
		{
			switch (relation)
			{
				case RtfCanvasRelationEnum.Margin:
					if (vertical)
						return "shpbymargin";
					return "shpbxmargin";
				case RtfCanvasRelationEnum.Page:
					if (vertical)
						return "shpbypage";
					return "shpbxpage";
				case RtfCanvasRelationEnum.Para:
					if (vertical)
						return "shpbypara";
					return "shpbxpara";
				case RtfCanvasRelationEnum.Column:
					if (vertical)
						return "shpbypara";
					return "shpbxcolumn";
				default:
					return "";
			}
		}

		/// <summary>
		/// Reads the parameter block that follows an sp keyword into a collection owned by this
		/// canvas.
		/// </summary>
		internal RtfParamCollection ReadParameters(RtfReader reader)
		{
			RtfParamCollection param = new RtfParamCollection(this);
			param.Read(reader);
			return param;
		}
		/// <summary>
		/// Consumes elements until it reaches a closed group at a depth lower than the one it
		/// started at. Keywords it does not handle go to RtfInnerDocument.RtfFormat.
		/// </summary>
		internal override void Read(RtfReader reader)
		{
			int depth = reader.Depth;
			while (reader.Read())
			{
				switch (reader.ElementType)
				{
					case RtfElementType.TextAttribute:
						if (reader.Value != "")
						{
						}
						break;
					case RtfElementType.NameAttribute:
						switch (reader.Name)
						{
							case "noproof":
								_proof = false;
								break;
							// The parameters read here are applied through the Parameters setter,
							// which sets the group bounds, positions and flags.
							case "sp":
								this.Parameters = ReadParameters(reader);
								break;
							default:
								RtfInnerDocument.RtfFormat(reader);
								break;
						}
						break;
					case RtfElementType.NumberAttribute:
						RtfNumberElement num = (RtfNumberElement)reader.Element;
						string name = reader.Name;
						RtfInnerDocument.RtfFormat(reader);
						break;
					case RtfElementType.OrdinaryGroup:
						RtfGroupElement elem = (RtfGroupElement)reader.Element;
						if (depth > reader.Depth && elem.Closed)
							return;
						break;
					case RtfElementType.SpecificGroup:
						break;
					case RtfElementType.NewLine:
						break;
					default:
						RtfInnerDocument.RtfFormat(reader);
						break;
				}
			}
		}
		/// <summary>
		/// Writes the canvas as a locked SHAPE field. The field instruction and the field result
		/// each form their own group, and the result holds the shpgrp group with the canvas bounds,
		/// position keywords, wrap settings, parameters and shapes.
		/// </summary>
		internal override void Write(RtfWriter writer)
		{
			writer.WriteStartGroup();
			writer.WriteName("field");
			writer.WriteName("fldedit");
			writer.WriteName("fldlock");
			writer.WriteStartSpecificGroup();
			writer.WriteName("fldinst");
			writer.WriteText(" SHAPE");
			writer.WriteText(" ");
			writer.WriteStartGroup();
			writer.WriteNumber("insrsid" , Code);
			writer.WriteSpace();
			writer.WriteName("hich");
			writer.WriteNumber("af" , 0);
			writer.WriteName("dbch");
			writer.WriteNumber("af" , 13);
			writer.WriteNumber("f" , 0);

			writer.WriteText("SHAPE  \\* MERGEFORMAT");
			writer.WriteEndGroup();
			writer.WriteEndGroup();
			writer.WriteStartGroup();
			writer.WriteName("fldrslt");
			writer.WriteSpace();
			writer.WriteStartGroup();
			writer.WriteNumber("lang" , Document.CurrentCulture.TextInfo.LCID);
			writer.WriteNumber("langfe" , Document.CurrentCulture.TextInfo.LCID);
			writer.WriteName("noproof");
			writer.WriteNumber("insrsid" , Code);
			writer.WriteStartGroup();
			writer.WriteName("shpgrp");
			writer.WriteStartSpecificGroup();
			writer.WriteName("shpinst");
			writer.WriteNumber("shpleft" , Left);
			writer.WriteNumber("shptop" , Top);
			writer.WriteNumber("shpright" , Right);
			writer.WriteNumber("shpbottom" , Bottom);
			writer.WriteNumber("shpfhdr" , 0);
			writer.WriteName(GetRelationName(HorizontalPositionRelation , false));
			writer.WriteName("shpbxignore");
			writer.WriteName(GetRelationName(VerticalPositionRelation , true));
			writer.WriteName("shpbyignore");
			// InText has no direct wrap value of its own. It is written as the Default value with
			// shpwrk set to 1, and every other flow is written as its own value with shpwrk 0.
			writer.WriteNumber("shpwr" , (int)(CanvasFlow == RtfCanvasFlowEnum.InText ? RtfCanvasFlowEnum.Default : CanvasFlow));
			writer.WriteNumber("shpwrk" , (CanvasFlow == RtfCanvasFlowEnum.InText ? 1 : 0));
			writer.WriteNumber("shpfblwtxt" , IsBehindDocument ? 1 : 0);
			writer.WriteName("shplockanchor");
			writer.WriteNumber("shplid" , Id);

			// Parameters builds a new collection from the current properties each time it is read.
			Parameters.Write(writer);
			// Writes to the first entry, so at least one shape must have been added. That entry is
			// the group frame, and its bounds are refreshed here in case the group bounds changed
			// after it was created.
			_shapes[0].Left = GroupLeft;
			_shapes[0].Top = GroupTop;
			_shapes[0].Right = GroupRight;
			_shapes[0].Bottom = GroupBottom;

			// Shapes are numbered in collection order, starting one above the canvas identifier. A
			// canvas with Id 1025 gives its shapes 1026, 1027 and so on, and writing again
			// renumbers them in the same way.
			int n = _id;
			for (int i = 0; i < _shapes.Count; i++)
			{
				_shapes[i].Id = ++n;
			}
			_shapes.Write(writer);
			writer.WriteEndGroup();
			writer.WriteEndGroup();
			writer.WriteEndGroup();
			writer.WriteEndGroup();
			writer.WriteEndGroup();
		}

		internal override void Read(System.Xml.XmlReader reader)
		{
		}
		internal override void Write(System.Xml.XmlWriter writer)
		{
		}

		/// <summary>
		/// True when Reset has not yet created the collection or when no shape has been added.
		/// </summary>
		public override bool IsEmpty
		{
			get { return _shapes == null || _shapes.Count == 0; }
		}
		/// <summary>
		/// Gives the canvas a fresh identifier and an empty shape collection. Any shapes held
		/// before are dropped, so the group frame is created again by the next AddShape.
		/// </summary>
		internal override void Reset()
		{
			base.Reset();
			this._id = RtfDrawingCanvas.ShapeIdentifier += 1;
			_shapes = new RtfShapeCollection(this);
		}
		/// <summary>
		/// The getter lists the canvas properties under the names used in the shape parameter
		/// block. The setter reads back whichever of those names are present.
		/// </summary>
		private RtfParamCollection Parameters
		{
			get
			{
				RtfParamCollection param = new RtfParamCollection(this);
				param["groupLeft"] = this.GroupLeft;
				param["groupTop"] = this.GroupTop;
				param["groupRight"] = this.GroupRight;
				param["groupBottom"] = this.GroupBottom;

				param["fFlipH"] = IsFlipHorizontal;
				param["fFlipV"] = IsFlipVertical;
				param["fLockRotation"] = IsLockRotation;
				param["fLockAspectRatio"] = IsLockAspectRatio;
				param["fLockPosition"] = IsLockPosition;

				param["posh"] = this.HorizontalPosition;
				param["posrelh"] = HorizontalPositionRelation;
				param["posv"] = this.VerticalPosition;
				param["posrelv"] = VerticalPositionRelation;

				param["fLayoutInCell"] = IsLayoutInCell;
				param["fAllowOverlap"] = IsAllowOverlap;
				param["fBehindDocument"] = IsBehindDocument;
				param["dgmt"] = 0;
				param["fPseudoInline"] = IsPseudoInline;

				// These later assignments replace the earlier entries, so fLockPosition and
				// fLockRotation are always written as true, whatever the properties hold.
				param["fLayoutInCell"] = IsLayoutInCell;
				param["fLockPosition"] = true;
				param["fLockRotation"] = true;

				return param;
			}
			set
			{
				// A null or empty collection leaves every property unchanged, and each key is
				// applied only when it is present.
				if (value == null || value.IsEmpty)
					return;

				if (value.Contains("groupLeft"))
					this.GroupLeft = (float)value["groupLeft"] / 20;
				if (value.Contains("groupTop"))
					this.GroupTop = (float)value["groupTop"] / 20;
				if (value.Contains("groupRight"))
					this.GroupRight = (float)value["groupRight"] / 20;
				if (value.Contains("groupBottom"))
					this.GroupBottom = (float)value["groupBottom"] / 20;
				if (value.Contains("fFlipH"))
					this.IsFlipHorizontal = (bool)value["fFlipH"];
				if (value.Contains("fFlipV"))
					this.IsFlipVertical = (bool)value["fFlipV"];
				if (value.Contains("fLockRotation"))
					this.IsLockRotation = (bool)value["fLockRotation"];
				if (value.Contains("fLockAspectRatio"))
					this.IsLockAspectRatio = (bool)value["fLockAspectRatio"];
				if (value.Contains("fLockPosition"))
					this.IsLockPosition = (bool)value["fLockPosition"];

				if (value.Contains("posh"))
					this.HorizontalPosition = (float)value["posh"] / 20;
				if (value.Contains("posrelh"))
					this.HorizontalPositionRelation = (RtfCanvasRelationEnum)value["posrelh"];
				if (value.Contains("posv"))
					this.VerticalPosition = (float)value["posv"] / 20;
				if (value.Contains("posrelv"))
					this.VerticalPositionRelation = (RtfCanvasRelationEnum)value["posrelv"];

				if (value.Contains("fLayoutInCell"))
					this.IsLayoutInCell = (bool)value["fLayoutInCell"];
				if (value.Contains("fAllowOverlap"))
					this.IsAllowOverlap = (bool)value["fAllowOverlap"];
				if (value.Contains("fBehindDocument"))
					this.IsBehindDocument = (bool)value["fBehindDocument"];
				if (value.Contains("fPseudoInline"))
					this.IsPseudoInline = (bool)value["fPseudoInline"];
				if (value.Contains("fLayoutInCell"))
					this.IsLayoutInCell = (bool)value["fLayoutInCell"];
			}
		}
		#endregion
	}
}
