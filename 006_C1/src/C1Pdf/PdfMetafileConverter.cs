using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using C1.Util;

namespace C1.C1Pdf
{
	/// <summary>
	/// Turns the records of a metafile into drawing on the current page of a C1PdfDocument.
	/// Coordinates come in points from the metafile's top left corner, scaled by the factors
	/// that stretch the metafile over its rectangle. Between BeginPath and EndPath the shapes
	/// are gathered into a path that the stroke and fill records then draw.
	/// </summary>
	internal class PdfMetafileConverter : MetafileConverterBase
	{
		C1PdfDocument _doc;
		PointF _origin;
		float _xFactor;
		float _yFactor;
		FillMode _fillMode;
		GraphicsPath _path;
		bool _inPath;

		/// <summary>
		/// Images drawn inside this rectangle are skipped: an exporter sets it where it puts a
		/// form field over the field's static picture.
		/// </summary>
		internal RectangleF _rcSkipImage;

		internal PdfMetafileConverter(C1PdfDocument doc, PointF origin, float xFactor, float yFactor)
			: base()
		{
			_doc = doc;
			_origin = origin;
			_xFactor = xFactor;
			_yFactor = yFactor;
			_fillMode = FillMode.Alternate;
			_refDC = doc._refDC;
		}

		protected override float XFactor
		{
			get { return _xFactor; }
		}
		protected override float YFactor
		{
			get { return _yFactor; }
		}

		/// <summary>
		/// A rectangle of the metafile as a rectangle of the page: the drawing itself is moved to
		/// the metafile's place by the document, areas handed to it (links, fields) are moved here.
		/// </summary>
		internal RectangleF ApplyTransform(RectangleF rc)
		{
			rc.Offset(_origin);
			return rc;
		}

		protected override bool CustomCallback(BinaryReader br, EmfPlusRecordType recordType, int flags)
		{
			bool cancel = false;
			if (_doc._customCallback != null)
			{
				cancel = _doc._customCallback(_doc, this, recordType, flags, br);
				// the callback reads the record; the converter reads it again from the start
				if (br != null)
					br.BaseStream.Position = 0;
			}
			return cancel;
		}

		protected override void EmfSetFillMode(FillMode mode)
		{
			_fillMode = mode;
		}

		protected override void EmfPathCommand(EmfPlusRecordType recordType)
		{
			switch (recordType)
			{
				case EmfPlusRecordType.EmfBeginPath:
					_path = new GraphicsPath(_fillMode);
					_inPath = true;
					break;
				case EmfPlusRecordType.EmfEndPath:
					_inPath = false;
					break;
				case EmfPlusRecordType.EmfCloseFigure:
					if (_path != null)
						_path.CloseFigure();
					break;
				case EmfPlusRecordType.EmfStrokePath:
					if (_path != null)
						_doc.DrawPath(_pen, _path);
					break;
				case EmfPlusRecordType.EmfFillPath:
					if (_path != null)
						_doc.FillPath(_brush, PathWithFillMode());
					break;
				case EmfPlusRecordType.EmfStrokeAndFillPath:
					if (_path != null)
					{
						_doc.FillPath(_brush, PathWithFillMode());
						_doc.DrawPath(_pen, _path);
					}
					break;
			}
		}

		GraphicsPath PathWithFillMode()
		{
			_path.FillMode = _fillMode;
			return _path;
		}

		protected override void EmfMoveTo(PointF pt)
		{
			if (_inPath)
				_path.StartFigure();
		}

		/// <summary>
		/// Link and target comments: "Link|url" makes the area a link, "Name|name" a target.
		/// </summary>
		protected override void EmfGdiComment(RectangleF rc, string comment)
		{
			string[] parts = comment.Split('|');
			if (parts.Length < 2 || parts[1].Length == 0)
				return;
			if (parts[0] == "Link" || parts[0] == "%PDFLink")
				_doc.AddLink(parts[1], ApplyTransform(rc));
			else if (parts[0] == "Name" || parts[0] == "%PDFName")
				_doc.AddTarget(parts[1], _doc.CurrentPage, ApplyTransform(rc));
		}

		protected override void EmfExtTextOut(PointF pt, RectangleF rc, RectangleF rcl, string text, int fOptions, int[] lpdx, PointF[] pscl)
		{
			if (string.IsNullOrEmpty(text) || _font == null)
				return;
			Font font = _font;
			SizeF size = _doc.MeasureString(text, font);
			float width = size.Width;
			if (lpdx != null && lpdx.Length == text.Length)
			{
				// the advances the metafile gives are the text's real width
				width = 0;
				foreach (int dx in lpdx)
					width += ConvertSize(new SizeF(dx, 0)).Width;
			}

			// reference point: left, right or centre; top, baseline or bottom
			float x = pt.X, y = pt.Y;
			if ((_textAlign & TA_CENTER) == TA_CENTER)
				x -= width / 2;
			else if ((_textAlign & TA_RIGHT) == TA_RIGHT)
				x -= width;
			if ((_textAlign & TA_BASELINE) == TA_BASELINE)
				y -= C1PdfDocumentBase.GetAscent(font);
			else if ((_textAlign & TA_BOTTOM) == TA_BOTTOM)
				y -= size.Height;

			bool clipped = false;
			if ((fOptions & ETO_CLIPPED) != 0)
			{
				if (!rcl.IsEmpty)
				{
					_doc.PushClip(rcl);
					clipped = true;
				}
				else if (pscl != null && pscl.Length > 2)
				{
					GraphicsPath clip = new GraphicsPath();
					clip.AddPolygon(pscl);
					_doc.PushClip(clip);
					clipped = true;
				}
			}
			_doc._textAngle = _font.FontAngle;
			_doc.DrawString(text, font, _textBrush, new PointF(x, y));
			_doc._textAngle = 0;
			if (clipped)
				_doc.PopClip();
		}

		/// <summary>
		/// Draws a device independent bitmap of the record: the bitmap info and bits are put
		/// behind a bitmap file header and read as a bitmap.
		/// </summary>
		protected override void EmfStretchDIBBits(BinaryReader br, IntPtr data, RectangleF rcImage, RectangleF rcClip,
			int dwRop, int offBmiSrc, int cbBmiSrc, int offBitsSrc, int cbBitsSrc)
		{
			if (cbBmiSrc <= 0 || cbBitsSrc <= 0)
				return;
			byte[] record = ((MemoryStream)br.BaseStream).ToArray();
			// offsets count from the start of the record, the data from after its 8-byte header
			int bmi = offBmiSrc - 8, bits = offBitsSrc - 8;
			if (bmi < 0 || bits < 0 || bmi + cbBmiSrc > record.Length || bits + cbBitsSrc > record.Length)
				return;
			// 1 bpp masks combined by AND or OR carry no picture of their own
			int bitCount = BitConverter.ToInt16(record, bmi + 14);
			if (bitCount == 1 && (dwRop == SRCAND || dwRop == SRCPAINT))
				return;

			bool flipX = rcImage.Width < 0, flipY = rcImage.Height < 0;
			if (flipX)
				rcImage = new RectangleF(rcImage.Right, rcImage.Top, -rcImage.Width, rcImage.Height);
			if (flipY)
				rcImage = new RectangleF(rcImage.Left, rcImage.Bottom, rcImage.Width, -rcImage.Height);
			if (!_rcSkipImage.IsEmpty && RectangleF.Inflate(_rcSkipImage, 1, 1).Contains(rcImage))
				return;

			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write((byte)'B');
			bw.Write((byte)'M');
			bw.Write(14 + cbBmiSrc + cbBitsSrc);
			bw.Write(0);
			bw.Write(14 + cbBmiSrc);
			bw.Write(record, bmi, cbBmiSrc);
			bw.Write(record, bits, cbBitsSrc);
			bw.Flush();
			ms.Position = 0;
			Bitmap image = new Bitmap(ms);
			if (flipX)
				image.RotateFlip(RotateFlipType.RotateNoneFlipX);
			if (flipY)
				image.RotateFlip(RotateFlipType.RotateNoneFlipY);

			bool clipped = !rcClip.IsEmpty && !rcClip.Contains(rcImage);
			if (clipped)
				_doc.PushClip(rcClip);
			_doc.DrawImage(image, rcImage);
			if (clipped)
				_doc.PopClip();
		}

		protected override void EmfFillRectangle(RectangleF rc)
		{
			if (_inPath)
				_path.AddRectangle(rc);
			else
				_doc.FillRectangle(_brush, rc);
		}

		protected override void EmfDrawLine(PointF pt1, PointF pt2)
		{
			if (_inPath)
				_path.AddLine(pt1, pt2);
			else
				_doc.DrawLine(_pen, pt1.X, pt1.Y, pt2.X, pt2.Y);
		}

		protected override void EmfDrawRectangle(RectangleF rc)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(rc);
			Shape(path, true);
		}

		protected override void EmfDrawEllipse(RectangleF rc)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddEllipse(rc);
			Shape(path, true);
		}

		protected override void EmfDrawRoundRectangle(RectangleF rc, SizeF corner)
		{
			float w = Math.Min(Math.Abs(corner.Width), rc.Width), h = Math.Min(Math.Abs(corner.Height), rc.Height);
			GraphicsPath path = new GraphicsPath();
			if (w <= 0 || h <= 0)
			{
				path.AddRectangle(rc);
			}
			else
			{
				path.AddArc(rc.Left, rc.Top, w, h, 180, 90);
				path.AddArc(rc.Right - w, rc.Top, w, h, 270, 90);
				path.AddArc(rc.Right - w, rc.Bottom - h, w, h, 0, 90);
				path.AddArc(rc.Left, rc.Bottom - h, w, h, 90, 90);
				path.CloseFigure();
			}
			Shape(path, true);
		}

		/// <summary>
		/// Arc, chord or pie from the start to the end radial, in the direction the metafile set
		/// (counterclockwise on the page unless clockwise arcs are on).
		/// </summary>
		protected override void EmfPieArc(RectangleF rc, PointF ptlStart, PointF ptlEnd, bool pie, bool fill)
		{
			if (rc.Width <= 0 || rc.Height <= 0)
				return;
			PointF c = new PointF(rc.X + rc.Width / 2, rc.Y + rc.Height / 2);
			float a1 = (float)(Math.Atan2(ptlStart.Y - c.Y, ptlStart.X - c.X) * 180 / Math.PI);
			float a2 = (float)(Math.Atan2(ptlEnd.Y - c.Y, ptlEnd.X - c.X) * 180 / Math.PI);
			float sweep = a2 - a1;
			if (_clockWiseArcs)
			{
				if (sweep <= 0)
					sweep += 360;
			}
			else if (sweep >= 0)
			{
				sweep -= 360;
			}
			GraphicsPath path = new GraphicsPath();
			if (pie)
				path.AddPie(rc.X, rc.Y, rc.Width, rc.Height, a1, sweep);
			else
				path.AddArc(rc, a1, sweep);
			if (fill && !pie)
				path.CloseFigure();
			Shape(path, fill);
		}

		protected override void EmfPolygon(PointF[] points, bool close)
		{
			if (points.Length < 2)
				return;
			GraphicsPath path = new GraphicsPath(_fillMode);
			path.AddLines(points);
			if (close)
				path.CloseFigure();
			Shape(path, close);
		}

		protected override void EmfPolyPolygon(PointF[][] points, bool close)
		{
			GraphicsPath path = new GraphicsPath(_fillMode);
			foreach (PointF[] polygon in points)
			{
				if (polygon.Length < 2)
					continue;
				path.StartFigure();
				path.AddLines(polygon);
				if (close)
					path.CloseFigure();
			}
			Shape(path, close);
		}

		protected override void EmfPolyBezier(PointF[] points)
		{
			// a start point and three points for each curve
			int count = (points.Length - 1) / 3 * 3 + 1;
			if (count < 4)
				return;
			PointF[] pts = new PointF[count];
			Array.Copy(points, pts, count);
			GraphicsPath path = new GraphicsPath();
			path.AddBeziers(pts);
			Shape(path, false);
		}

		// inside a path bracket the shape joins the path (open lines and curves continue its
		// figure); otherwise it is filled with the brush (closed shapes) and outlined with the pen
		void Shape(GraphicsPath path, bool fill)
		{
			if (_inPath)
			{
				_path.AddPath(path, !fill);
				return;
			}
			if (fill)
				_doc.FillPath(_brush, path);
			_doc.DrawPath(_pen, path);
		}

		public override void Dispose()
		{
			if (_path != null)
			{
				_path.Dispose();
				_path = null;
			}
			base.Dispose();
		}
	}
}
