/*
 * Writes line, polygon and rectangle shape fragments as XPS vector paths. Resolved geometry is
 * scaled to XPS pixels and shifted by the draw rectangle's location, line width comes from the
 * style's shape line, and WritePolygon chooses between a solid fill, a linear gradient, a fallback
 * for other brushes, and an outline only.
 */
using System.Drawing;

namespace C1.FenleVel.Export.Xps
{
	internal abstract class XpsRenderShapeFragmentWriter : XpsRenderFragmentWriter
	{
		public XpsRenderShapeFragmentWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
			: base(rf, xc1mw)
		{ }
		/// <summary>
		/// Only X and Y get the offset; width and height are scaled alone, e.g. offset (100, 50)
		/// and a rectangle converting to (10, 20, 30, 40) gives (110, 70, 30, 40).
		/// </summary>
		protected RectangleD ResolvedRectangleToXpsPixels(RectangleD resolvedRc, PointD offset)
		{
			return new RectangleD(
				offset.X + _xc1mw.XpsC1DocPage.RuToXpsPixel(resolvedRc.X),
				offset.Y + _xc1mw.XpsC1DocPage.RuToXpsPixel(resolvedRc.Y),
				_xc1mw.XpsC1DocPage.RuToXpsPixel(resolvedRc.Width),
				_xc1mw.XpsC1DocPage.RuToXpsPixel(resolvedRc.Height));
		}
		protected PointD[] ResolvedPointsToXpsPixels(PointD[] resolvedPoints, PointD offset)
		{
			PointD[] pts = new PointD[resolvedPoints.Length];
			for (int i = 0; i < pts.Length; i++)
			{
				pts[i].X = offset.X + _xc1mw.XpsC1DocPage.RuToXpsPixel(resolvedPoints[i].X);
				pts[i].Y = offset.Y + _xc1mw.XpsC1DocPage.RuToXpsPixel(resolvedPoints[i].Y);
			}
			return pts;
		}
		protected double ShapeLineWidthToXpsPixel()
		{
			return _xc1mw.XpsC1DocPage.UnitToXpsPixel(
				_rf.RenderObject.Style.GetShapeLine(_rf).Width);
		}
		/// <summary>
		/// Only closed shapes are filled; open shapes, and closed ones with neither a fill color
		/// nor a fill brush, reach the outline-only path below.
		/// </summary>
		protected void WritePolygon(Rectangle draw, PointD[] points, bool closed)
		{
			bool polygonDrawn = false;
			if (closed)
			{
				System.Windows.Media.Color color = _rf.RenderObject.Style.GetShapeFillColor(_rf);
				if (!GraphicsUtils.IsColorEmpty(color))
				{
					// non-transparent fill
					_xc1mw.DrawFilledPolygon(
						points,
						_rf.RenderObject.Style.GetShapeLine(_rf).Color,
						ShapeLineWidthToXpsPixel(),
						XpsMarkupWriter.LineCap.Flat,
						color);
					polygonDrawn = true;
				}
				else
				{
					// check other polygon draw variants
					System.Windows.Media.Brush brush = _rf.RenderObject.Style.GetShapeFillBrush(_rf);
					if (brush != null)
					{
						System.Windows.Media.LinearGradientBrush linearGradientBrush = brush as System.Windows.Media.LinearGradientBrush;

						if (linearGradientBrush != null)
						{
							// The WPF gradient is converted to a GDI+ brush, disposed after
							// drawing, and draw is passed along with it.
							using (System.Drawing.Drawing2D.LinearGradientBrush br = (System.Drawing.Drawing2D.LinearGradientBrush)Utils.FromWpfBrush(linearGradientBrush))
							{
								// linear gradient
								_xc1mw.DrawFilledPolygon(
									points,
									_rf.RenderObject.Style.GetShapeLine(_rf).Color,
									ShapeLineWidthToXpsPixel(),
									XpsMarkupWriter.LineCap.Flat,
									br,
									draw
									);
								polygonDrawn = true;
							}
						}
						else
						{
							// fallback
							_xc1mw.FallbackWrite(draw, Rectangle.Empty, this.ContentPainter, null, null);
							polygonDrawn = true;
						}
					}
				}
			}
			if (!polygonDrawn)
			{
				// no fill at all
				_xc1mw.DrawPolygon(
					points,
					closed,
					_rf.RenderObject.Style.GetShapeLine(_rf).Color,
					ShapeLineWidthToXpsPixel(),
					XpsMarkupWriter.LineCap.Flat);
			}
		}
	}

	internal class XpsRenderLineFragmentWriter : XpsRenderShapeFragmentWriter
	{
		public XpsRenderLineFragmentWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
			: base(rf, xc1mw)
		{ }
		public override void WriteContent(Rectangle draw)
		{
			RenderLineFragment rlf = (RenderLineFragment)_rf;
			// Draws from the first to the second resolved point, so the line needs at least two
			// points; any further points are ignored.
			PointD[] pts = ResolvedPointsToXpsPixels(rlf.Line.ResolvedPoints, draw.Location);
			_xc1mw.DrawLine(pts[0], pts[1],
				rlf.RenderObject.Style.GetShapeLine(_rf).Color,
				ShapeLineWidthToXpsPixel(),
				XpsMarkupWriter.LineCap.Flat);
			WriteChildren(draw);
		}
	}

	internal class XpsRenderPolygonFragmentWriter : XpsRenderShapeFragmentWriter
	{
		public XpsRenderPolygonFragmentWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
			: base(rf, xc1mw)
		{ }
		public override void WriteContent(Rectangle draw)
		{
			RenderLineFragment rlf = (RenderLineFragment)_rf;
			PointD[] pts = ResolvedPointsToXpsPixels(rlf.Line.ResolvedPoints, draw.Location);
			// Closed comes from the polygon's own line definition and decides whether WritePolygon
			// may fill.
			bool closed = ((RenderPolygon)rlf.RenderObject).Line.Closed;
			WritePolygon(draw, pts, closed);
			WriteChildren(draw);
		}
	}

	internal class XpsRenderRectangleFragmentWriter : XpsRenderShapeFragmentWriter
	{
		public XpsRenderRectangleFragmentWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
			: base(rf, xc1mw)
		{ }
		public override void WriteContent(Rectangle draw)
		{
			RenderRectangleFragment rrf = (RenderRectangleFragment)_rf;
			RectangleD rc = ResolvedRectangleToXpsPixels(rrf.Rectangle.ResolvedBounds, draw.Location);
			// Corners run clockwise from the top left, and a rectangle is always treated as
			// closed, so it can be filled.
			PointD[] pts = new PointD[] { rc.TopLeft, rc.TopRight, rc.BottomRight, rc.BottomLeft };
			WritePolygon(draw, pts, true);
			WriteChildren(draw);
		}
	}

}
