/*
 * Turns drawing primitives into XPS FixedPage markup on a wrapped XmlWriter. Each drawing method
 * opens a Path or Glyphs element, writes its attributes first (link target, name, transform,
 * stroke), then writes child property elements for fill and geometry, and closes the element, so
 * the writer ends at the nesting level where it started. Shape methods share helpers that turn
 * rectangles, point lists and rounded rectangles into PathGeometry; rounded corners come from a
 * ring of twelve points. Numbers are formatted with the invariant culture. LinksInfo carries the
 * hyperlink target and the anchor names that become NavigateUri and Name attributes.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml;
using System.Windows.Media;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Xps.Packaging;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using C1.FenleVel.Util;

namespace C1.FenleVel.Export.Xps
{
	/// <summary>
	/// Provides functionality for writing PageMarkup XML component.
	/// </summary>
	/// <remarks>
	/// http://msdn.microsoft.com/en-us/library/ee118275.aspx
	/// </remarks>
	internal class XpsMarkupWriter
	{
		/// <summary>
		/// All markup goes to this writer at its current position; the class only starts and ends
		/// elements on it and never flushes or closes it, so the caller keeps ownership.
		/// </summary>
		private XmlWriter _xmlWriter;

		/// <summary>
		/// Defines line cap style.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
		public enum LineCap
		{
			/// <summary>
			/// The member names are written verbatim through ToString into StrokeStartLineCap and
			/// StrokeEndLineCap, so renaming a member changes the markup.
			/// </summary>
			Flat, Square, Round, Triangle
		}

		public XpsMarkupWriter(XmlWriter xmlWriter)
		{
			_xmlWriter = xmlWriter;
		}

		/// <summary>
		/// Exposes the writer so callers can put their own elements, such as a Canvas, around the
		/// paths written here.
		/// </summary>
		public XmlWriter XmlWriter
		{
			get { return _xmlWriter; }
		}

		#region Writing graphic primitives

		/// <summary>
		/// Writes one Glyphs run whose origin is on the baseline, then optional underline and
		/// strikethrough paths of the same length. The text must be non-empty because its first
		/// character is read. The pt argument is the top of the run and is moved down by ascent.
		/// </summary>
		public void WriteGlyphs(string text, double[] charsWidth, XpsFont xpsFont, bool xpsFontBold, bool xpsFontItalic,
			double emSize, bool bold, bool italic, bool underline, bool strikethrough, FontInfo fontInfo,
			double ascent, PointD pt, double length, double angle, System.Windows.Media.Color color, LinksInfo li)
		{
			_xmlWriter.WriteStartElement("Glyphs");

			WriteHyperlinkUri(li);
			WriteName(li);

			_xmlWriter.WriteAttributeString("Fill", XpsUtil.ColorToXpsColor(color));
			_xmlWriter.WriteAttributeString("FontUri", xpsFont.Uri.ToString());
			_xmlWriter.WriteAttributeString("FontRenderingEmSize", XpsUtil.NumberToString(emSize));
			double sin, cos;
			if (angle != 0)
			{
				// Sin and cos are rounded to four places so right angles give exact 0 and 1 in the
				// matrix instead of values near 1e-17.
				sin = Math.Round(Math.Sin(angle), 4);
				cos = Math.Round(Math.Cos(angle), 4);
				_xmlWriter.WriteAttributeString("OriginX", "0");
				_xmlWriter.WriteAttributeString("OriginY", "0");
				// The ascent offset is rotated with the text. For angle π/2, pt (10,20) and ascent
				// 8, pt becomes (18,20) and the transform is "0,-1,1,0,18,20", which rotates a
				// glyph origin at 0,0 and moves it to pt.
				pt.X += ascent * sin;
				pt.Y += ascent * cos;
				_xmlWriter.WriteAttributeString("RenderTransform", string.Format(CultureInfo.InvariantCulture, 
					"{0},{1},{2},{3},{4},{5}", cos, -sin, sin, cos, pt.X, pt.Y));
			}
			else
			{
				sin = 0;
				cos = 1;
				pt.Y += ascent;
				_xmlWriter.WriteAttributeString("OriginX", XpsUtil.NumberToString(pt.X));
				_xmlWriter.WriteAttributeString("OriginY", XpsUtil.NumberToString(pt.Y));
			}

			// A style is simulated only when it is requested and the chosen font face lacks it.
			bool boldSimulation = bold && !xpsFontBold;
			bool italicSimulation = italic && !xpsFontItalic;
			if (boldSimulation && italicSimulation)
				_xmlWriter.WriteAttributeString("StyleSimulations", "BoldItalicSimulation");
			else if (boldSimulation)
				_xmlWriter.WriteAttributeString("StyleSimulations", "BoldSimulation");
			else if (italicSimulation)
				_xmlWriter.WriteAttributeString("StyleSimulations", "ItalicSimulation");

			_xmlWriter.WriteStartAttribute("UnicodeString");
			// A value that starts with "{" would be read as a markup extension, so the "{}" escape
			// goes in front of the text.
			if (text[0] == '{')
				_xmlWriter.WriteValue("{}");	//Add bracket for differentiating string beginning with { from MarkupExtension
			_xmlWriter.WriteValue(text);
			_xmlWriter.WriteEndAttribute();

			if ((charsWidth != null) && (charsWidth.Length > 0))
			{
				_xmlWriter.WriteStartAttribute("Indices");
				
				StringBuilder sb = new StringBuilder();
	
				// Each width becomes an empty glyph index followed by an advance (",w;"), and NaN
				// becomes a bare ";". For example, widths {5.5, NaN, 6} give ",5.5;;,6;", which
				// the trim below turns into ",5.5;;,6".
				foreach (double widthItem in charsWidth)
				{
					double indent = widthItem;
					if (Double.IsNaN(indent))
					{
						sb.Append(';'); // new group
					}
					else
					{
						sb.AppendFormat(CultureInfo.InvariantCulture, ",{0};", indent);
					}
				}
				
				// remove useless tailings 
				_xmlWriter.WriteValue(sb.ToString().TrimEnd(new char[] { ';' })); 

				_xmlWriter.WriteEndAttribute();
			}
			
			_xmlWriter.WriteEndElement();

			if (underline || strikethrough)
			{
				// Font metrics are in font design units and are scaled to emSize. The positions
				// are negated because font metrics grow upward while page Y grows downward. With
				// emSize 12, font EmSize 2048 and UnderscorePosition -200, the line sits about
				// 1.17 below the baseline.
				double scale = emSize/fontInfo.EmSize;
				double thickness = fontInfo.UnderscoreThickness*scale;
				double[] parameters = new double[] {underline? - fontInfo.UnderscorePosition * scale : double.NaN,
					strikethrough? - fontInfo.StrikeoutPosition * scale : double.NaN};
				// NaN marks a decoration that was not requested and is skipped.
				foreach (double param in parameters)
				{
					if (Double.IsNaN(param))
						continue;
					_xmlWriter.WriteStartElement("Path");
					_xmlWriter.WriteAttributeString("Stroke", XpsUtil.ColorToXpsColor(color));
					_xmlWriter.WriteAttributeString("StrokeThickness", XpsUtil.NumberToString(thickness));
					_xmlWriter.WriteAttributeString("StrokeStartLineCap", "Flat");
					_xmlWriter.WriteAttributeString("StrokeEndLineCap", "Flat");
					// The offset moves perpendicular to the baseline, and the length runs along
					// (cos, -sin), the same direction the glyph transform gives the text's x axis.
					// At angle 0 the line goes from (pt.X, pt.Y+param) to (pt.X+length,
					// pt.Y+param).
					PointD start = new PointD(pt.X + param * sin, pt.Y + param * cos);
					PointD end = new PointD(pt.X + param * sin + length * cos, pt.Y + param * cos - length * sin);
					WritePathData(start, end);
					_xmlWriter.WriteEndElement();
				}
			}
		}

		#region Big elements
		/// <summary>
		/// Writes a path with geometry but no Fill or Stroke, so it marks a hyperlink area or
		/// anchor without painting anything.
		/// </summary>
		public void AddLinkedPath(RectangleD rc, LinksInfo li)
		{
			_xmlWriter.WriteStartElement("Path");
			WriteName(li);
			WriteHyperlinkUri(li);
			WritePathData(rc);
			_xmlWriter.WriteEndElement();
		}

		public void AddNamedPath(RectangleD rc, string name)
		{
			_xmlWriter.WriteStartElement("Path");
			WriteName(name);
			WritePathData(rc);
			_xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// RotateAroundTopLeft writes an attribute, so it must run before WritePathFill opens a
		/// child element; XmlWriter cannot add attributes once a child has started.
		/// </summary>
		public void FillRectangle(RoundRectangleD rc, double angle, System.Windows.Media.Color color, LinksInfo li)
		{
			_xmlWriter.WriteStartElement("Path");
			WriteName(li);
			WriteHyperlinkUri(li);
			RotateAroundTopLeft(rc.Rectangle, angle);
			WritePathFill(color);
			WritePathData(rc);
			_xmlWriter.WriteEndElement();
		}

		public void FillRectangle(RectangleD rc, double angle, System.Drawing.Drawing2D.LinearGradientBrush brush, LinksInfo li)
		{
			_xmlWriter.WriteStartElement("Path");
			WriteName(li);
			WriteHyperlinkUri(li);
			RotateAroundTopLeft(rc, angle);
			WritePathFill(brush, rc);
			WritePathData(rc);
			_xmlWriter.WriteEndElement();
		}

		public void FillRectangle(RectangleD rc, XpsImageInfo xpsImageInfo, IImageAlign imageAlign, float xpsDpi, LinksInfo li)
		{
			FillRectangle(rc, 0, xpsImageInfo, imageAlign, xpsDpi, li);
		}

		/// <summary>
		/// Image size in XPS units is pixels × xpsDpi / image DPI. For example, 300 px at 150 DPI
		/// with xpsDpi 96 gives 192. AlignImage then gives the offset, the drawn size and the
		/// repeat counts within rc.
		/// </summary>
		public void FillRectangle(RectangleD rc, double angle, XpsImageInfo xpsImageInfo, IImageAlign imageAlign, float xpsDpi, LinksInfo li)
		{
			System.Drawing.SizeF imageSize = new System.Drawing.SizeF(xpsImageInfo.Size.Width * xpsDpi / xpsImageInfo.DpiX,
			                                                          xpsImageInfo.Size.Height * xpsDpi / xpsImageInfo.DpiY);

			GraphicsUtils.ImageAlignInfo alignInfo = GraphicsUtils.AlignImage(imageSize, imageAlign, rc.ToRectangleF());

			_xmlWriter.WriteStartElement("Path");
			WriteName(li);
			WriteHyperlinkUri(li);
			// Only images carry ExtraData, which is written as the accessible name.
			if (li != null)
				WriteAutomationPropertiesName(li.ExtraData);

			RotateAroundTopLeft(rc, angle);
			_xmlWriter.WriteStartElement("Path.Fill");
			_xmlWriter.WriteStartElement("ImageBrush");
			_xmlWriter.WriteAttributeString("ImageSource", xpsImageInfo.XpsImage.Uri.ToString());	//Resource path fix

			_xmlWriter.WriteAttributeString("Viewbox", RectangleToValueString(
				xpsImageInfo.GetXpsViewbox()));

			// The viewport is one image tile at its aligned position. It is built from the rc
			// passed in, before the adjustments below change it.
			System.Drawing.RectangleF viewport = new System.Drawing.RectangleF(
				(float)(rc.Left + alignInfo.OffsetX), (float)(rc.Top + alignInfo.OffsetY),
				(float)alignInfo.ImageSize.Width, (float)alignInfo.ImageSize.Height);
			// On an axis where the image is not repeated, the path shrinks to the image's extent
			// on that axis so nothing outside the picture is filled. On a repeated axis the path
			// keeps the full rectangle and the tiles fill it.
			if (alignInfo.RepeatX == 1)
			{
				rc.X += alignInfo.OffsetX;
				rc.Width = alignInfo.ImageSize.Width;
			}
			if (alignInfo.RepeatY == 1)
			{
				rc.Y += alignInfo.OffsetY;
				rc.Height = alignInfo.ImageSize.Height;
			}
			_xmlWriter.WriteAttributeString("Viewport", RectangleToValueString(viewport));
			// Tiling is turned on when either axis repeats; one TileMode value covers both axes.
			if (alignInfo.RepeatX > 1 || alignInfo.RepeatY > 1)
				_xmlWriter.WriteAttributeString("TileMode", "Tile");
			else
				_xmlWriter.WriteAttributeString("TileMode", "None");
			_xmlWriter.WriteAttributeString("ViewboxUnits", "Absolute");
			_xmlWriter.WriteAttributeString("ViewportUnits", "Absolute");

			_xmlWriter.WriteEndElement();
			_xmlWriter.WriteEndElement();

			WritePathData(rc);
			_xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Square caps with a miter join of limit 2 keep the corners of a closed rectangle sharp.
		/// </summary>
		public void DrawRectangle(RectangleD rc, System.Windows.Media.Color color, double thickness)
		{
			_xmlWriter.WriteStartElement("Path");

			_xmlWriter.WriteAttributeString("Stroke", XpsUtil.ColorToXpsColor(color));
			_xmlWriter.WriteAttributeString("StrokeThickness", XpsUtil.NumberToString(thickness));
			_xmlWriter.WriteAttributeString("StrokeLineJoin", "Miter");
			_xmlWriter.WriteAttributeString("StrokeMiterLimit", "2.0");
			_xmlWriter.WriteAttributeString("StrokeStartLineCap", "Square");
			_xmlWriter.WriteAttributeString("StrokeEndLineCap", "Square");

			WritePathData(rc);
			_xmlWriter.WriteEndElement();
		}

		public void DrawRectangle(RoundRectangleD rrc, System.Windows.Media.Color color, double thickness)
		{
			_xmlWriter.WriteStartElement("Path");

			_xmlWriter.WriteAttributeString("Stroke", XpsUtil.ColorToXpsColor(color));
			_xmlWriter.WriteAttributeString("StrokeThickness", XpsUtil.NumberToString(thickness));
			_xmlWriter.WriteAttributeString("StrokeLineJoin", "Miter");
			_xmlWriter.WriteAttributeString("StrokeMiterLimit", "2.0");
			_xmlWriter.WriteAttributeString("StrokeStartLineCap", "Square");
			_xmlWriter.WriteAttributeString("StrokeEndLineCap", "Square");

			WritePathData(rrc);
			_xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// A line uses only caps and no join attributes, since it has a single segment.
		/// </summary>
		public void DrawLine(PointD start, PointD end, System.Windows.Media.Color color, double thickness, LineCap endcaps)
		{
			_xmlWriter.WriteStartElement("Path");
			WriteStrokeAttributes(color, thickness, true, false, endcaps);
			WritePathData(start, end);
			_xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Strokes the part of a rounded rectangle between two of its twelve ring points. See
		/// WritePathGeometry with indices for how the indices map.
		/// </summary>
		public void DrawRoundRectangleFragment(RoundRectangleD rrc, int startPtIdx, int endPtIdx,
												System.Windows.Media.Color color, double thickness, LineCap endcaps)
		{
			_xmlWriter.WriteStartElement("Path");
			WriteStrokeAttributes(color, thickness, true, false, endcaps);
			WritePathData(rrc, startPtIdx, endPtIdx);
			_xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// The endcaps and join flags choose whether the cap attributes and the miter attributes
		/// (limit 10) are written. All of these are attributes, so this must be called before any
		/// child element of the open Path.
		/// </summary>
		public void WriteStrokeAttributes(System.Windows.Media.Color color, double thickness, bool endcaps, bool join, LineCap endcapsStyle)
		{
			_xmlWriter.WriteAttributeString("Stroke", XpsUtil.ColorToXpsColor(color));
			_xmlWriter.WriteAttributeString("StrokeThickness", XpsUtil.NumberToString(thickness));
			if (endcaps)
			{
				_xmlWriter.WriteAttributeString("StrokeStartLineCap", endcapsStyle.ToString());
				_xmlWriter.WriteAttributeString("StrokeEndLineCap", endcapsStyle.ToString());
			}
			if (join)
			{
				_xmlWriter.WriteAttributeString("StrokeLineJoin", "Miter");
				_xmlWriter.WriteAttributeString("StrokeMiterLimit", "10");
			}
		}

		/// <summary>
		/// The geometry helper reads points[0] and points[1], so at least two points are needed.
		/// </summary>
		public void DrawPolygon(PointD[] points, bool closed, System.Windows.Media.Color color, double thickness, LineCap endcaps)
		{
			_xmlWriter.WriteStartElement("Path");
			WriteStrokeAttributes(color, thickness, true, true, endcaps);
			WritePathData(points, closed);
			_xmlWriter.WriteEndElement();
		}		

		public void DrawFilledPolygon(PointD[] points, System.Windows.Media.Color color, double thickness, LineCap endcaps,
										System.Windows.Media.Color fillColor)
		{
			_xmlWriter.WriteStartElement("Path");
			WriteStrokeAttributes(color, thickness, true, true, endcaps);
			WritePathFill(fillColor);
			WritePathData(points, true);
			_xmlWriter.WriteEndElement();
		}

		public void DrawFilledPolygon(PointD[] points, System.Windows.Media.Color color, double thickness, LineCap endcaps,
										System.Drawing.Drawing2D.LinearGradientBrush fillBrush, RectangleD fillBrushRc)
		{
			_xmlWriter.WriteStartElement("Path");
			WriteStrokeAttributes(color, thickness, true, true, endcaps);
			WritePathFill(fillBrush, fillBrushRc);
			WritePathData(points, true);
			_xmlWriter.WriteEndElement();
		}
		#endregion

		#region Writing small parts
		public void WritePathFill(System.Windows.Media.Color color)
		{
			_xmlWriter.WriteStartElement("Path.Fill");
			_xmlWriter.WriteStartElement("SolidColorBrush");
			_xmlWriter.WriteAttributeString("Color", XpsUtil.ColorToXpsColor(color));
			_xmlWriter.WriteEndElement();
			_xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// The brush angle picks the start corner and the axis signs by quadrant, then is reduced
		/// to an angle within that quadrant. Length is w·sinθ + h·cosθ, the rectangle's extent
		/// along the gradient direction, so the gradient spans the whole rectangle. For a 100×50
		/// rectangle at brush angle π/4, the length is about 106.07 and the end point is 75,75 from
		/// the top-left.
		/// </summary>
		public void WritePathFill(System.Drawing.Drawing2D.LinearGradientBrush brush, RectangleD rc)
		{
			double angle = GraphicsUtils.GetAngleFromLinearGradientBrush(brush);
			PointD start;
			double x, y;
			if (angle < Math.PI / 2)
			{
				angle = Math.PI / 2 - angle;
				start = rc.TopLeft;
				x = y = 1;
			}
			else if (angle < Math.PI)
			{
				angle -= Math.PI / 2;
				start = rc.TopRight;
				x = -1;
				y = 1;
			}
			else if (angle < 1.5 * Math.PI)
			{
				angle = 1.5 * Math.PI - angle;
				start = rc.BottomRight;
				x = y = -1;
			}
			else
			{
				angle -= 1.5 * Math.PI;
				start = rc.BottomLeft;
				x = 1;
				y = -1;
			}
			// At brush angle 0, θ is π/2. Tan and cos nearly cancel, the length comes out about
			// equal to the width, and the gradient runs from the left edge to the right edge.
			double length = (rc.Width * Math.Tan(angle) + rc.Height) * Math.Cos(angle);

			PointD stop = new PointD(start.X + length * Math.Sin((float) angle)*x, start.Y + length * Math.Cos((float) angle)*y);
			_xmlWriter.WriteStartElement("Path.Fill");
			_xmlWriter.WriteStartElement("LinearGradientBrush");
			_xmlWriter.WriteAttributeString("MappingMode", "Absolute");
			_xmlWriter.WriteAttributeString("StartPoint", PointToValueString(start));
			_xmlWriter.WriteAttributeString("EndPoint", PointToValueString(stop));
			
			// Every tiling wrap mode maps to Repeat. Clamp writes no SpreadMethod, leaving the XPS
			// default.
			switch (brush.WrapMode)
			{
				case WrapMode.Tile:
					_xmlWriter.WriteAttributeString("SpreadMethod", "Repeat");
					break;
				case WrapMode.TileFlipXY:
					_xmlWriter.WriteAttributeString("SpreadMethod", "Repeat");
					break;
				case WrapMode.TileFlipX:
				case WrapMode.TileFlipY:
					_xmlWriter.WriteAttributeString("SpreadMethod", "Repeat");
					break;
				case WrapMode.Clamp:
				default:
					break;
			}
			
			_xmlWriter.WriteStartElement("LinearGradientBrush.GradientStops");

			// Interpolation colors give one stop per color at its own position. Otherwise the two
			// linear colors become stops at offsets 0 and 1.
			if (GraphicsUtils.IsLinearGradientBrushHasInterpolationColors(brush))
			{
				ColorBlend colorBlend = brush.InterpolationColors;
				for (int i = 0; i < colorBlend.Colors.Length; ++i)
				{
					WriteGradientStop(colorBlend.Colors[i], colorBlend.Positions[i]);
				}
			}
			else
			{
				WriteGradientStop(brush.LinearColors[0], 0);
				WriteGradientStop(brush.LinearColors[1], 1);
			}

			_xmlWriter.WriteEndElement();

			_xmlWriter.WriteEndElement();
			_xmlWriter.WriteEndElement();

		}

		protected string RectangleToValueString(RectangleD rc)
		{
			return RectangleToValueString(rc.X, rc.Y, rc.Width, rc.Height);
		}

		protected string RectangleToValueString(double x, double y, double width, double height)
		{
            // Invariant culture keeps a period as the decimal mark whatever the thread culture,
            // because XPS values use commas between components.
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", x, y, width, height);
		}

		protected string PointToValueString(double x, double y)
		{
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", x, y);
		}

		protected string PointToValueString(PointD pt)
		{
			return PointToValueString(pt.X, pt.Y);
		}

		protected void WritePathData(RectangleD rc)
		{
			_xmlWriter.WriteStartElement("Path.Data");
			WritePathGeometry(rc);
			_xmlWriter.WriteEndElement();
		}

		protected void WritePathData(RoundRectangleD rrc)
		{
			_xmlWriter.WriteStartElement("Path.Data");
			WritePathGeometry(rrc);
			_xmlWriter.WriteEndElement();
		}

		protected void WritePathClip(RectangleD rc)
		{
			_xmlWriter.WriteStartElement("Path.Clip");
			WritePathGeometry(rc);
			_xmlWriter.WriteEndElement();
		}

		protected void WritePathClip(RoundRectangleD rrc)
		{
			_xmlWriter.WriteStartElement("Path.Clip");
			WritePathGeometry(rrc);
			_xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes a clip property element into whatever element is open, so the caller must have a
		/// Canvas started and must not yet have closed it.
		/// </summary>
		public void WriteCanvasClip(RectangleD rc)
		{
			_xmlWriter.WriteStartElement("Canvas.Clip");
			WritePathGeometry(rc);
			_xmlWriter.WriteEndElement();
		}

		public void WriteCanvasClip(RoundRectangleD rrc)
		{
			_xmlWriter.WriteStartElement("Canvas.Clip");
			WritePathGeometry(rrc);
			_xmlWriter.WriteEndElement();
		}

		protected void WritePathGeometry(RectangleD rc)
		{
			_xmlWriter.WriteStartElement("PathGeometry");
			_xmlWriter.WriteStartElement("PathFigure");
			// The figure runs clockwise from the top-left through top-right and bottom-right to
			// bottom-left, and IsClosed adds the final edge back to the start.
			_xmlWriter.WriteAttributeString("StartPoint", PointToValueString(rc.TopLeft));
			_xmlWriter.WriteAttributeString("IsClosed", "true");
			
			_xmlWriter.WriteStartElement("PolyLineSegment");
			_xmlWriter.WriteAttributeString("Points", string.Format("{0} {1} {2}", PointToValueString(rc.Right, rc.Top), 
									PointToValueString(rc.Right, rc.Bottom), PointToValueString(rc.Left, rc.Bottom)));
			_xmlWriter.WriteEndElement();

			_xmlWriter.WriteEndElement();	//PathFigure
			_xmlWriter.WriteEndElement();	//PathGeometry
		}

		/// <summary>
		/// Equal start and end index RR_TOP give a full closed ring starting at the top edge.
		/// Rectangles without rounding use the plain four-point figure.
		/// </summary>
		protected void WritePathGeometry(RoundRectangleD rrc)
		{
			if (rrc.IsRound)
				WritePathGeometry(rrc, RR_TOP, RR_TOP);
			else
				WritePathGeometry(rrc.Rectangle);
		}

		protected void WritePathData(PointD start, PointD end)
		{	// WriteLine
			_xmlWriter.WriteStartElement("Path.Data");
			_xmlWriter.WriteStartElement("PathGeometry");
			_xmlWriter.WriteStartElement("PathFigure");
			_xmlWriter.WriteAttributeString("StartPoint", PointToValueString(start));

			_xmlWriter.WriteStartElement("PolyLineSegment");
			_xmlWriter.WriteAttributeString("Points", PointToValueString(end));
			_xmlWriter.WriteEndElement();

			_xmlWriter.WriteEndElement(); //PathFigure
			_xmlWriter.WriteEndElement(); //PathGeometry
			_xmlWriter.WriteEndElement(); //Path.Data
		}

		protected void WritePathData(RoundRectangleD shape, int startPtIdx, int endPtIdx)
		{
			_xmlWriter.WriteStartElement("Path.Data");
			WritePathGeometry(shape, startPtIdx, endPtIdx);
			_xmlWriter.WriteEndElement();
		}

		// Represents rounded rectangle fragment as indexes of its points, describing this round rectangle
		// Allows to draw round rectangle subparts
		protected void WritePathGeometry(RoundRectangleD shape, int startPtIdx, int endPtIdx)
		{
			_xmlWriter.WriteStartElement("PathGeometry");
			_xmlWriter.WriteStartElement("PathFigure");
			if (startPtIdx == endPtIdx)
				_xmlWriter.WriteAttributeString("IsClosed", "true");

			PointD[] pts = GetRoundRectanglePoints(shape);

			_xmlWriter.WriteAttributeString("StartPoint", PointToValueString(pts[startPtIdx]));
			int ptIdx;
			for (ptIdx = startPtIdx; ;)
			{
				int nextPtIdx = NextPtIdx(ptIdx);
				// Consecutive equal points, such as the three copies of a sharp corner, are
				// skipped so no empty segment is written.
				if (!pts[nextPtIdx].Equals(pts[ptIdx]))
				{
					if (IsArc(ptIdx))
					{
						// An arc that reaches a corner's middle point is not written yet. The next
						// step writes one ArcSegment from the last emitted point to the corner's
						// end, unless the fragment ends at the middle point.
						if (!IsMidArc(nextPtIdx) || nextPtIdx == endPtIdx)
						{
							_xmlWriter.WriteStartElement("ArcSegment");
							_xmlWriter.WriteAttributeString("Size", PointToValueString(shape.RadiusX, shape.RadiusY));
							_xmlWriter.WriteAttributeString("RotationAngle", "0");
							_xmlWriter.WriteAttributeString("IsLargeArc", "false"); //XAML is ok with bools in lowercase
							// The points go clockwise on screen in Y-down coordinates, and each
							// corner covers at most a quarter of an ellipse, so the arc is a
							// small, clockwise one.
							_xmlWriter.WriteAttributeString("SweepDirection", "Clockwise");
							_xmlWriter.WriteAttributeString("Point", PointToValueString(pts[nextPtIdx]));
							_xmlWriter.WriteEndElement();
						}
					}
					else
					{
						_xmlWriter.WriteStartElement("PolyLineSegment");
						_xmlWriter.WriteAttributeString("Points", PointToValueString(pts[nextPtIdx]));
						_xmlWriter.WriteEndElement();
					}
				}

				ptIdx = nextPtIdx;
				if (ptIdx == endPtIdx)
					break;
			}

			_xmlWriter.WriteEndElement();	//PathFigure
			_xmlWriter.WriteEndElement();	//PathGeometry
		}

        const int RR_TOP = 0;

        private int NextPtIdx(int ptIdx)
        {
            // Wraps the ring index from 11 back to 0.
            return ((ptIdx + 1) != 12) ? ptIdx + 1 : 0;
        }

        private bool IsArc(int startPtIdx)
        {
            // True for indices whose next segment lies on a corner; 0, 3, 6 and 9 begin the
            // straight edges.
            return !(startPtIdx == 0 || startPtIdx == 3 || startPtIdx == 6 || startPtIdx == 9);
        }

        private bool IsMidArc(int startPtIdx)
        {
            // These are the 45° middle points of the four corners, in the order top-right,
            // bottom-right, bottom-left, top-left.
            return (startPtIdx == 2 || startPtIdx == 5 || startPtIdx == 8 || startPtIdx == 11);
        }

        private PointD[] GetRoundRectanglePoints(RoundRectangleD rr)
        {
            // Holds three points per side in clockwise order: the start and end of each straight
            // edge, then the middle of the corner that follows. An unrounded corner puts the
            // rectangle corner itself in all three slots.
            PointD[] v = new PointD[12];
            v[0].X = rr.Left + (rr.RoundTopLeft ? rr.RadiusX : 0); v[0].Y = rr.Top;
            v[1].X = rr.Right - (rr.RoundTopRight ? rr.RadiusX : 0); v[1].Y = rr.Top;
            v[2] = rr.RoundTopRight ? GetEllipsePoint(rr.Right - rr.RadiusX, rr.Top + rr.RadiusY, rr.RadiusX, rr.RadiusY, 45) : rr.Rectangle.TopRight;
            v[3].X = rr.Right; v[3].Y = rr.Top + (rr.RoundTopRight ? rr.RadiusY : 0);
            v[4].X = rr.Right; v[4].Y = rr.Bottom - (rr.RoundBottomRight ? rr.RadiusY : 0);
            v[5] = rr.RoundBottomRight ? GetEllipsePoint(rr.Right - rr.RadiusX, rr.Bottom - rr.RadiusY, rr.RadiusX, rr.RadiusY, -45) : rr.Rectangle.BottomRight;
            v[6].X = rr.Right - (rr.RoundBottomRight ? rr.RadiusX : 0); v[6].Y = rr.Bottom;
            v[7].X = rr.Left + (rr.RoundBottomLeft ? rr.RadiusX : 0); v[7].Y = rr.Bottom;
            v[8] = rr.RoundBottomLeft ? GetEllipsePoint(rr.Left + rr.RadiusX, rr.Bottom - rr.RadiusY, rr.RadiusX, rr.RadiusY, -135) : rr.Rectangle.BottomLeft;
            v[9].X = rr.Left; v[9].Y = rr.Bottom - (rr.RoundBottomLeft ? rr.RadiusY : 0);
            v[10].X = rr.Left; v[10].Y = rr.Top + (rr.RoundTopLeft ? rr.RadiusY : 0);
            v[11] = rr.RoundTopLeft ? GetEllipsePoint(rr.Left + rr.RadiusX, rr.Top + rr.RadiusY, rr.RadiusX, rr.RadiusY, 135) : rr.Rectangle.TopLeft;
            return v;
        }

        private PointD GetEllipsePoint(double ellipseCtrX, double ellipseCtrY,
            double radx, double rady, double angle)
        {
            // Y is subtracted because page Y grows downward. With center (90,10), radii 10 and
            // angle 45, the point is about (97.07, 2.93), up and to the right of the center.
            double radang = angle * Math.PI / 180;
            return new PointD(ellipseCtrX + radx * Math.Cos(radang), ellipseCtrY - rady * Math.Sin(radang));
        }

		protected void WritePathData(PointD[] points, bool closed)
		{
			_xmlWriter.WriteStartElement("Path.Data");
			WritePathGeometry(points, closed);
			_xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Points after the first go into one PolyLineSegment separated by spaces. The closed flag
		/// decides whether the last point joins back to the first.
		/// </summary>
		protected void WritePathGeometry(PointD[] points, bool closed)
		{
			_xmlWriter.WriteStartElement("PathGeometry");
			_xmlWriter.WriteStartElement("PathFigure");
			_xmlWriter.WriteAttributeString("StartPoint", PointToValueString(points[0]));
			_xmlWriter.WriteAttributeString("IsClosed", (closed) ? "true" : "false");
			_xmlWriter.WriteStartElement("PolyLineSegment");
			StringBuilder sb = new StringBuilder(PointToValueString(points[1]));
			for (int i = 2; i < points.Length; ++i)
			{
				sb.Append(' ');
				sb.Append(PointToValueString(points[i]));
			}

			_xmlWriter.WriteAttributeString("Points",sb.ToString());
			_xmlWriter.WriteEndElement();
			_xmlWriter.WriteEndElement();
			_xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes hyperlink URI as attribute if exists that makes text spot clickable.
		/// </summary>
		protected void WriteHyperlinkUri(LinksInfo li)
		{
			if (li != null && !string.IsNullOrEmpty(li.HyperlinkTarget))
			{
				_xmlWriter.WriteAttributeString("FixedPage.NavigateUri", li.HyperlinkTarget);
			}
		}

		/// <summary>
		/// Writes anchor name, that makes hyperlink spot.
		/// </summary>
		protected void WriteName(LinksInfo li)
		{
			// Only the first anchor is written, since an element can carry one Name. PopLink
			// removes that anchor so the next one becomes current.
			if (li != null && li.Anchors != null && li.Anchors.Count > 0 && !string.IsNullOrEmpty(li.Anchors[0]))
			{
				_xmlWriter.WriteAttributeString("Name", li.Anchors[0]);
			}
		}

		protected void WriteName(string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				_xmlWriter.WriteAttributeString("Name", name);
			}
		}

		protected void WriteAutomationPropertiesName( string automationPropertiesName )
		{
			if ( !string.IsNullOrEmpty( automationPropertiesName ) )
				_xmlWriter.WriteAttributeString( "AutomationProperties.Name", automationPropertiesName );
		}

		/// <summary>
		/// Contains hyperlink information
		/// </summary>
		public class LinksInfo
		{
			/// <summary>
			/// HyperlinkTarget becomes FixedPage.NavigateUri, and the first entry of Anchors
			/// becomes Name. ExtraData is set separately from the constructor.
			/// </summary>
			public string HyperlinkTarget;
			public List<string> Anchors;
			public string ExtraData;

			public LinksInfo(string hyperlinkTarget, List<string> anchors)
			{
				HyperlinkTarget = hyperlinkTarget;
				Anchors = anchors;
			}

			/// <summary>
			/// Clears current hyperlink parameter and points to parent's one.
			/// </summary>
			public void PopLink(bool hyperlinkTarget, bool anchor)
			{
				if (hyperlinkTarget)
				{
					HyperlinkTarget = null;
				}
				if (anchor && Anchors != null && Anchors.Count > 0)
				{
					// The list is changed in place, so every holder of the same list sees the
					// removal.
					Anchors.RemoveAt(0);
				}
			}

			public bool IsEmpty
			{
				get
				{
					// The link counts as empty when there is neither a target nor any anchor;
					// ExtraData does not count.
					return (string.IsNullOrEmpty(HyperlinkTarget) && (Anchors == null || Anchors.Count == 0));
				}
			}
		}

		private void WriteGradientStop(System.Drawing.Color color, float position)
		{
			_xmlWriter.WriteStartElement("GradientStop");
			_xmlWriter.WriteAttributeString("Color", XpsUtil.ColorToXpsColor(color));
			_xmlWriter.WriteAttributeString("Offset", XpsUtil.NumberToString(position));
			_xmlWriter.WriteEndElement();
		}

		private void RotateAroundTopLeft(RectangleD rc, double angle)
		{
			// With angle 0 no RenderTransform attribute is written at all.
			if (angle == 0) return;
			double sin = Math.Round(Math.Sin(angle), 4);
			double cos = Math.Round(Math.Cos(angle), 4);

			// TL still be TL after rotation
			// Because of rotation canvas it's TL point
			// should be consider as rotating at some angle.
			double a = Math.Atan2(rc.Top, rc.Left);
			double c = Math.Sqrt(rc.Top*rc.Top + rc.Left*rc.Left);

			// The rotation matrix alone would move the top-left corner to (c·cos(a−angle),
			// c·sin(a−angle)), and the translation moves it back. For top-left (10,0) at angle π/2
			// that point is (0,-10), so the translation is (10,10) and the corner stays at (10,0).
			double rcLeft = c*Math.Cos(a - angle);
			double rcTop = c*Math.Sin(a - angle);

			_xmlWriter.WriteAttributeString("RenderTransform", string.Format(CultureInfo.InvariantCulture,
                        "{0},{1},{2},{3},{4},{5}", cos, -sin, sin, cos, rc.Left - rcLeft, rc.Top - rcTop));
		}

		#endregion
		#endregion
	}
}
