/*
 * Converts metafile drawing records into calls on an XlsMetaBook, so a page drawn as a metafile is
 * rebuilt as spreadsheet fields and shapes. The base converter reads the records and calls the
 * overrides here, which forward shapes, text, images and path commands to the book using the pen,
 * brush, font and text brush state the base class keeps. Scale factors come from the book. GDI
 * comments leave a pending hyperlink or bookmark on the book, and the next text output takes it
 * up. Path records must come in order: BeginPath resets the close-figure flag, CloseFigure sets
 * it, and stroke or fill records apply it.
 */
using System;
using C1.FenleVel;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace C1.FenleVel.Export.Xls
{
	class XlsMetafileConverter : C1.Util.MetafileConverterBase
	{
		internal XlsMetaBook Book
		{
			get { return _book; }
			set { _book = value; }
		}
		private XlsMetaBook _book;

		// Path drawing
		private bool _closeFigure;

		public XlsMetafileConverter(XlsMetaBook book)
		{
			_book = book;
		}

		protected override float XFactor
		{
			get { return _book.XFactor; }
		}

		protected override float YFactor
		{
			get { return _book.YFactor; }
		}

		/// <summary>
		/// When the book has a callback, it decides whether the record is handled. The stream is
		/// then rewound to 0, so whatever the callback read does not move the position the base
		/// reader relies on. Without a callback this returns false.
		/// </summary>
		protected override bool CustomCallback(BinaryReader br, EmfPlusRecordType recordType, int flags)
		{
			bool res = false;
			if (_book._customCallback != null)
			{
				res = _book._customCallback(_book, this, recordType, flags, br);

				if (br != null) br.BaseStream.Position = 0;
			}
			return res;
		}

		/// <summary>
		/// Fill mode records are accepted and ignored, so the book never receives a fill mode.
		/// </summary>
		protected override void EmfSetFillMode(FillMode mode)
		{
		}

		protected override void EmfPathCommand(EmfPlusRecordType recordType)
		{
			switch (recordType)
			{
				case EmfPlusRecordType.EmfBeginPath: 
					// Resetting here stops a CloseFigure from an earlier path carrying over into
					// this one.
					_closeFigure = false; 
					_book.BeginPath(_pen, _brush); 
					break;
				case EmfPlusRecordType.EmfEndPath:
					_book.EndPath();
					break;
				case EmfPlusRecordType.EmfCloseFigure: 
					// Only a flag is set here; it takes effect when a stroke or fill record
					// arrives, and it stays set until the next BeginPath.
					_closeFigure = true; 
					break;
				case EmfPlusRecordType.EmfStrokePath:
					// The last two arguments choose fill and stroke to match the record type; the
					// close flag goes with both.
					_book.FillStroke(_closeFigure, false, true);
					break;
				case EmfPlusRecordType.EmfFillPath:
					_book.FillStroke(_closeFigure, true, false);
					break;
				case EmfPlusRecordType.EmfStrokeAndFillPath:
					_book.FillStroke(_closeFigure, true, true);
					break;
			}
		}

		protected override void EmfGdiComment(RectangleF rc, string comment)
		{
			if (comment.StartsWith("Link|") || comment.StartsWith("%PDFLink|"))
			{
				string[] parts = comment.Split('|');
				// The text between the first and second bars becomes the link, so "Link|abc|x"
				// gives "abc" and "Link|" gives an empty string.
				_book.Hyperlink = (parts.Length > 1) ? parts[1]: string.Empty;
			}
			else if (comment.StartsWith("Name|") || comment.StartsWith("%PDFName|"))
			{
				string[] parts = comment.Split('|');
				_book._bookmark = (parts.Length > 1) ? parts[1] : string.Empty;
				// A named anchor clears the current link, so the text that follows is not linked.
				_book.Hyperlink = null;
			}
		}


		protected override void EmfExtTextOut(PointF pt, RectangleF rc, RectangleF rcl, 
			string text, int fOptions, int[] lpdx, PointF[] pscl)
		{
			SizeF ts = XlsMetaBook.MeasureString(text, _font);
			
			// Bit 0x4 of the options is ETO_CLIPPED, which makes rcl the clip box.
			bool clipping = (fOptions & 0x4) != 0;
			// A nonzero angle within 5 degrees of 90 or 270 counts as vertical text; other nonzero
			// angles use rc as it is.
			bool angle90 = (this._font.FontAngle != 0) && (Math.Abs(this._font.FontAngle - 90) < 5);
			bool angle270 = (this._font.FontAngle != 0) && (Math.Abs(this._font.FontAngle - 270) < 5);;

			RectangleF br;
			if (rc.Contains(pt) || (this._font.FontAngle != 0 && !angle90 && !angle270))
			{
				br = rc;
			}	    
			else if (angle90)
			{
				// Vertical text swaps the measured width and height. With pt (10,100) and a size
				// of 50x12, 90-degree text gets (10,50,12,50), running up from pt.
				br = new RectangleF(pt.X, pt.Y - ts.Width, ts.Height, ts.Width);
			}
			else if (angle270)
			{
				br = new RectangleF(pt.X - ts.Height, pt.Y, ts.Height, ts.Width);
			}
			else
			{
				br = new RectangleF(pt.X, pt.Y, ts.Width, ts.Height);
			}

			if (clipping)
			{
				//rcl contains coordinates of the clipping rectangle
				if (rcl.IsEmpty || rc.Contains(rcl)) rcl = rc;
				// After the substitution above, rcl is empty only when rc is too. A box that is
				// clipped away completely produces no field.
				if (!rcl.IsEmpty)
				{
					br = RectangleF.Intersect(br, rcl);
					if (br == RectangleF.Empty) return;
				}
			}

			_book.SetFont(_font);
			_book.SetBrush(_textBrush);
			XlsField field = (XlsField)_book.DrawString(text, br);
			// The link stays on the book, so each following field gets it until a Name comment
			// clears it, while the bookmark is used once.
			field.Hyperlink = _book.Hyperlink;
			if (_book._bookmark != null && _book._bookmark.Length > 0)
			{
				field.Bookmark = _book._bookmark;
				_book._bookmark = null;
			}

			//word wrap
			bool needWrap = false;
			// Wrapping is turned on when any punctuation or whitespace is present: "Total" does
			// not wrap, "a b" does.
			for (int i = 0; i < text.Length; i++)
			{
				if (char.IsPunctuation(text, i) || char.IsWhiteSpace(text, i))
				{
					needWrap = true;
					break;
				}
			}
			field.WordWrap = needWrap;

			//align
			XlsFieldAlignEnum excelAlign=XlsFieldAlignEnum.General;
			// In GDI text alignment, 0x18 is baseline and 0x08 is bottom, so either one selects
			// the bottom variants. Center (0x6) is tested before right (0x2) because the center
			// value includes the right bit.
			if ((_textAlign & 0x0018) != 0)
			{
				if ((_textAlign & 0x0006) == 0x0006)
					excelAlign = XlsFieldAlignEnum.CenterBottom;
				else if ((_textAlign & 0x0002) == 0x0002)
					excelAlign = XlsFieldAlignEnum.RightBottom;
			}
			else
			{
				if ((_textAlign & 0x0006) == 0x0006)
					excelAlign = XlsFieldAlignEnum.CenterMiddle;
				else if ((_textAlign & 0x0002) == 0x0002)
					excelAlign = XlsFieldAlignEnum.RightMiddle;
			}

			//justification
			int w = 0; int ws = 0;
			// ws is the widest space advance and w is the sum of the other advances. For "a b c"
			// with advances [10,40,10,40,10], ws is 40 and w is 30, and 40*2/30 ≈ 2.67 > 0.5, so
			// JustTop is chosen. When the loop is skipped, 0/0 gives NaN and the test fails.
			int words = text.Trim().Split(' ').Length;
			if (words > 1 && lpdx != null && excelAlign == XlsFieldAlignEnum.General && lpdx.Length == text.Length)
			{
				for (int i = 0; i < text.Length; i++)
				{
					if (text[i] == ' ') ws = Math.Max(lpdx[i], ws);
					else w += lpdx[i];
				}
			}
			if (((float)ws*(text.Length-words))/w > 0.5) excelAlign = XlsFieldAlignEnum.JustTop;

			field.Align = excelAlign;

			//field.Angle     
			if (this._font.FontAngle != 0)
			{
				field.Angle = _font.FontAngle;
			}
		}

		protected override void EmfStretchDIBBits(BinaryReader br, 
			IntPtr data,
			RectangleF rcImage, RectangleF rcClip, int dwRop,
			int offBmiSrc, int cbBmiSrc, int offBitsSrc, int cbBitsSrc)
		{
			// The data pointer is offset by -8, which puts offsets 8 bytes before the data start;
			// reading at offBmiSrc - 4 skips the header's first 4-byte field and lands on width,
			// then height.
			br.BaseStream.Position = offBmiSrc - 4;
			int width = br.ReadInt32();
			int height = br.ReadInt32();

			bool flipV = false;
			bool flipH = false;

			// A negative extent means a mirrored image. The rectangle is normalised, for example
			// top 100 with height -50 becomes top 50 with height 50, and the bitmap is flipped to
			// match.
			if (rcImage.Height < 0)
			{
				rcImage = new RectangleF(rcImage.Left, rcImage.Top + rcImage.Height, rcImage.Width, -rcImage.Height);
				flipV = true;
			}

			if (rcImage.Width < 0)
			{
				rcImage = new RectangleF(rcImage.Left + rcImage.Width, rcImage.Top, -rcImage.Width, rcImage.Height);
				flipH = true;
			}

			// The bits are rendered at their native size, and the book then places the bitmap in
			// rcImage.
			Bitmap bitmap = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				IntPtr hdc = g.GetHdc();
				SetStretchBltMode(hdc, _stretchBltMode);
				StretchDIBits(hdc, 
					0, 0, width, height,
					0, 0, width, height,
					new IntPtr(data.ToInt64() + offBitsSrc - 8),
					new IntPtr(data.ToInt64() + offBmiSrc - 8),
					0, dwRop);
				g.ReleaseHdc(hdc);
			}
			if (flipH)
			{
				bitmap.RotateFlip(RotateFlipType.RotateNoneFlipX);
			}
			if (flipV)
			{
				// Rotating by 180 and then flipping along X gives a vertical flip.
				bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
			}

			_book.DrawImage(bitmap, rcImage, rcClip);
		}

		protected override void EmfFillRectangle(RectangleF rc)
		{
			_book.FillRectangle(_brush, rc);
		}

		protected override void EmfDrawLine(PointF pt1, PointF pt2)
		{
			_book.DrawLine(_pen, pt1, pt2);
		}

		protected override void EmfDrawRectangle(RectangleF rc)
		{
			// The fill goes first so the outline is drawn on top of it.
			_book.FillRectangle(_brush, rc);
			_book.DrawRectangle(_pen, rc);
		}

		/// <summary>
		/// Ellipses and rounded rectangles produce no output.
		/// </summary>
		protected override void EmfDrawEllipse(RectangleF rc)
		{
		}

		protected override void EmfDrawRoundRectangle(RectangleF rc, SizeF corner)
		{
		}

		protected override void EmfPieArc(RectangleF rc, PointF ptlStart, PointF ptlEnd,
			bool pie, bool fill)
		{
			float radiusX = rc.Width / 2;
			float radiusY = rc.Height / 2;
			float centerX = rc.X + radiusX;
			float centerY = rc.Y + radiusY;
			// Scaling x by ry/rx measures angles as if on a circle. For rc (0,0,200,100), the
			// start point (200,50) gives 0°, and the end point (100,0) gives -90°.
			float edge = radiusY > 0 ? radiusY / radiusX : 1;

			float startAngle = (float)System.Math.Atan2(ptlStart.Y - centerY, edge * (ptlStart.X - centerX));
			float sweepAngle = (float)System.Math.Atan2(ptlEnd.Y - centerY, edge * (ptlEnd.X - centerX));
			startAngle = (float)System.Math.Round(startAngle * 180 / Math.PI, 2);
			sweepAngle = (float)System.Math.Round(sweepAngle * 180 / Math.PI, 2);

			// Continuing that example, counterclockwise turns -90 into 270 for a 270° sweep, while
			// clockwise keeps -90 for a -90° sweep.
			if (_clockWiseArcs)
			{
				while (sweepAngle > startAngle) sweepAngle -= 360;
			}
			else
			{
				while (sweepAngle < startAngle) sweepAngle += 360;
			}

			if (pie)
			{
				if (fill) _book.FillPie(_brush, rc, startAngle, sweepAngle-startAngle);
				_book.DrawPie(_pen, rc, startAngle, sweepAngle-startAngle);
			}
			else
			{
				if (fill) _book.FillArc(_brush, rc, startAngle, sweepAngle-startAngle);
				_book.DrawArc(_pen, rc, startAngle, sweepAngle-startAngle);
			}
		}

		protected override void EmfPolygon(PointF[] points, bool close)
		{
			// Closed shapes that form axis-aligned rectangles are drawn as rectangles; other
			// closed shapes become polygons, and open two-point shapes become lines.
			if (close)
			{
				// check rectangle
				RectangleF r;
				if (IsRectangle(points, out r))
				{
					_book.FillRectangle(_brush, r);
					_book.DrawRectangle(_pen, r);
				}
				else
				{
					_book.FillPolygon(_brush, points);
					_book.DrawPolygon(_pen, points);
				}
			}
			else
			{
				if (points.Length == 2)
				{
					_book.DrawLine(_pen, points[0], points[1]);
				}
				else
				{
					_book.DrawPolyline(_pen, points);
				}
			}
		}

		/// <summary>
		/// Takes 4 points, or 5 when the last repeats the first. Each of the first three edges must
		/// be horizontal or vertical, and the bounds come from the first three points. For example,
		/// (0,0),(10,0),(10,5),(0,5) gives (0,0,10,5).
		/// </summary>
		private bool IsRectangle(PointF[] pts, out RectangleF r)
		{
			r = RectangleF.Empty;
			if (pts.Length < 4 || pts.Length > 5)
				return false;
			if (pts.Length == 5 && pts[0] != pts[4])
				return false;
			float l, t, w, h;
			l = t = w = h = -1;
			for (int i = 0; i < 3; i++)
			{
				if (pts[i].X != pts[i + 1].X && pts[i].Y != pts[i + 1].Y)
					return false;
				if (pts[i].X < l || l == -1)
					l = pts[i].X;
				if (pts[i].X > w)
					w = pts[i].X;
				if (pts[i].Y < t || t == -1)
					t = pts[i].Y;
				if (pts[i].Y > h)
					h = pts[i].Y;
			}
			r = new RectangleF(l, t, w - l, h - t);
			return true;
		}

		protected override void EmfPolyPolygon(PointF[][] points, bool close)
		{
			// Each subpolygon is handled the same way as in EmfPolygon.
			for (int row = 0; row < points.GetLength(0); row++)
			{
				if (close)
				{
					// check rectangle
					RectangleF r;
					if (IsRectangle(points[row], out r))
					{
						_book.FillRectangle(_brush, r);
						_book.DrawRectangle(_pen, r);
					}
					else
					{
						_book.FillPolygon(_brush, points[row]);
						_book.DrawPolygon(_pen, points[row]);
					}
				}
				else
				{
					if (points[row].Length == 2)
					{
						_book.DrawLine(_pen, points[row][0], points[row][1]);
					}
					else
					{
						_book.DrawPolyline(_pen, points[row]);
					}
				}
			}
		}

		protected override void EmfPolyBezier(PointF[] points)
		{
			// A curve whose first point equals its last is filled and then outlined; an open curve
			// is only outlined.
			bool closed = points[0].X == points[points.Length - 1].X &&
				points[0].Y == points[points.Length - 1].Y;
			if (closed)
			{
				_book.FillBeziers(_brush, points);
				_book.DrawBeziers(_pen, points);
			}
			else
			{
				_book.DrawBeziers(_pen, points);
			}
		}
	} // of class XlsMetafileConverter
}
