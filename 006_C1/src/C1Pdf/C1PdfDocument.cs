using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;

namespace C1.C1Pdf
{
	/// <summary>
	/// A PDF document drawn like a GDI+ surface: coordinates in points from the top left corner
	/// of the current page. The document starts with one page.
	/// </summary>
	internal partial class C1PdfDocument : C1PdfDocumentBase
	{
		// rotation of the text written next, set by the metafile converter for rotated fonts
		internal float _textAngle;

		internal C1PdfDocument()
		{
		}

		#region ** pages

		internal int CurrentPage
		{
			get { return _currentPage; }
			set
			{
				if (value < 0 || value >= _pages.Count)
					throw new ArgumentOutOfRangeException("CurrentPage");
				_currentPage = value;
			}
		}

		/// <summary>
		/// Size of the current page in points. Setting it changes the current page and the pages
		/// added after it.
		/// </summary>
		internal SizeF PageSize
		{
			get { return Page._size; }
			set
			{
				_pageSize = value;
				Page._size = value;
			}
		}

		internal RectangleF PageRectangle
		{
			get { return new RectangleF(PointF.Empty, Page._size); }
		}

		internal void NewPage()
		{
			_pages.Add(new PdfPage(this, _pageSize));
			_currentPage = _pages.Count - 1;
		}

		PdfPage Page
		{
			get { return _pages[_currentPage]; }
		}

		StringBuilder Content
		{
			get { return Page._content; }
		}

		#endregion

		#region ** bookmarks, links, targets, fields

		/// <summary>
		/// Adds a bookmark to a page; y is measured from the top of the page.
		/// </summary>
		internal void AddBookmark(string text, int level, int pageIndex, float y)
		{
			PdfPage page = pageIndex >= 0 && pageIndex < _pages.Count ? _pages[pageIndex] : null;
			float top = page != null ? page._size.Height - y : y;
			_bookmarks.Add(new PdfBookmark(text, level, page, top));
		}

		/// <summary>
		/// Makes an area of the current page a link: "#name" goes to a target, other urls open.
		/// </summary>
		internal void AddLink(string url, RectangleF rc)
		{
			_annotations.Add(new PdfLink(url, Page, rc));
		}

		internal void AddTarget(string name, int pageIndex, RectangleF rc)
		{
			_annotations.Add(new PdfTarget(name, _pages[pageIndex], rc));
		}

		/// <summary>
		/// Places a form field on the current page.
		/// </summary>
		internal void AddField(PdfFieldBase field, RectangleF rc)
		{
			_acrofields.Add(new PdfAcrofield(field, Page, rc));
			// check marks are drawn with ZapfDingbats
			if (field is PdfRadioCheckBase)
				((PdfFont)_fonts[ZapfDingbatsIndex])._used = true;
		}

		#endregion

		#region ** text

		internal SizeF MeasureString(string text, Font font)
		{
			return C1PdfDocumentBase.MeasureString(text, font);
		}

		/// <summary>
		/// Draws text from a point: one line for each line break, no wrapping.
		/// </summary>
		internal void DrawString(string text, Font font, Brush brush, PointF pt)
		{
			if (string.IsNullOrEmpty(text))
				return;
			float lineSpacing = GetLineSpacing(font);
			float y = pt.Y;
			foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
			{
				DrawTextLine(line, font, brush, pt.X, y);
				y += lineSpacing;
			}
		}

		/// <summary>
		/// Draws text into a rectangle: wrapped at the width unless NoWrap, aligned by the format
		/// and clipped to the rectangle unless NoClip. An empty width or height is not limited.
		/// </summary>
		internal void DrawString(string text, Font font, Brush brush, RectangleF rc, StringFormat sf)
		{
			if (string.IsNullOrEmpty(text))
				return;
			if (sf == null)
				sf = StringFormat.GenericDefault;
			bool wrap = (sf.FormatFlags & StringFormatFlags.NoWrap) == 0 && rc.Width > 0;
			bool clip = (sf.FormatFlags & StringFormatFlags.NoClip) == 0 && rc.Width > 0 && rc.Height > 0;
			float lineSpacing = GetLineSpacing(font);

			ArrayList lines = new ArrayList();
			foreach (string para in text.Replace("\r\n", "\n").Split('\n'))
			{
				if (wrap)
					WrapLine(para, font, rc.Width, lines);
				else
					lines.Add(para);
			}

			float height = lines.Count * lineSpacing;
			float y = rc.Y;
			if (rc.Height > 0)
			{
				if (sf.LineAlignment == StringAlignment.Center)
					y += (rc.Height - height) / 2;
				else if (sf.LineAlignment == StringAlignment.Far)
					y += rc.Height - height;
			}

			if (clip)
				PushClip(rc);
			foreach (string line in lines)
			{
				float x = rc.X;
				if (rc.Width > 0 && sf.Alignment != StringAlignment.Near)
				{
					float w = MeasureString(line, font).Width;
					x += sf.Alignment == StringAlignment.Center ? (rc.Width - w) / 2 : rc.Width - w;
				}
				DrawTextLine(line, font, brush, x, y);
				y += lineSpacing;
			}
			if (clip)
				PopClip();
		}

		internal void DrawString(string text, Font font, Brush brush, RectangleF rc)
		{
			DrawString(text, font, brush, rc, StringFormat.GenericDefault);
		}

		// one line of text with its top left at x, y: runs of the fonts that show it, then
		// underline and strikeout
		void DrawTextLine(string text, Font font, Brush brush, float x, float y)
		{
			if (text.Length == 0)
				return;
			Color color = GetBrushColor(brush);
			if (color.A == 0)
				return;
			float size = font.SizeInPoints;
			float baseline = y + GetAscent(font);
			float h = Page._size.Height;
			SetFont(font);
			double angle = -_textAngle * Math.PI / 180;
			float cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
			float width = 0;
			foreach (object[] block in GetFontBlocks(text, null))
			{
				string run = (string)block[0];
				int index = (int)block[3];
				PdfFont pf = (PdfFont)_fonts[index];
				pf._used = true;
				float skew = pf.NeedItalicEmulation ? 0.2f : 0;
				Content.Append("BT\r\n");
				if (pf.NeedBoldEmulation)
					Content.AppendFormat("2 Tr {0} w {1} RG\r\n", FormatNumber(size / 30), FormatColor(color));
				Content.AppendFormat("/F{0} {1} Tf {2} rg\r\n", index, FormatNumber(size), FormatColor(color));
				// the baseline starts an ascent below the top left corner, across the text direction
				float rx = x - (baseline - y) * sin + width * cos, ry = y + (baseline - y) * cos + width * sin;
				Content.AppendFormat("{0} {1} {2} {3} {4} {5} Tm\r\n", FormatNumber(cos), FormatNumber(-sin),
					FormatNumber(cos * skew + sin), FormatNumber(cos - sin * skew), FormatNumber(rx), FormatNumber(h - ry));
				Content.AppendFormat("{0} Tj\r\nET\r\n", FmtTextBytes(pf, run));
				width += MeasureString(run, font).Width;
			}
			if (font.Underline || font.Strikeout)
			{
				using (Pen pen = new Pen(color, Math.Max(0.5f, size / 18)))
				{
					if (font.Underline)
						DrawLine(pen, x, baseline + size / 8, x + width, baseline + size / 8);
					if (font.Strikeout)
						DrawLine(pen, x, baseline - size / 4, x + width, baseline - size / 4);
				}
			}
		}

		#endregion

		#region ** graphics

		/// <summary>
		/// Draws an image stretched over a rectangle; the image is stored once however often it
		/// is drawn.
		/// </summary>
		internal void DrawImage(Image image, RectangleF rc)
		{
			int index = AddImage(new PdfImage(image));
			Content.AppendFormat("q {0} 0 0 {1} {2} {3} cm /I{4} Do Q\r\n", FormatNumber(rc.Width), FormatNumber(rc.Height),
				FormatNumber(rc.X), FormatNumber(Page._size.Height - rc.Bottom), index);
		}

		internal void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			if (!SetPen(pen))
				return;
			Content.AppendFormat("{0} {1} m {2} {3} l S\r\n", FormatNumber(x1), FormatNumber(Y(y1)), FormatNumber(x2), FormatNumber(Y(y2)));
		}

		internal void DrawRectangle(Pen pen, RectangleF rc)
		{
			if (!SetPen(pen))
				return;
			Content.AppendFormat("{0} re S\r\n", FmtRectOp(rc));
		}

		internal void FillRectangle(Brush brush, RectangleF rc)
		{
			if (!SetBrush(brush))
				return;
			Content.AppendFormat("{0} re f\r\n", FmtRectOp(rc));
		}

		internal void DrawPath(Pen pen, GraphicsPath path)
		{
			if (path.PointCount == 0 || !SetPen(pen))
				return;
			WritePath(path);
			Content.Append("S\r\n");
		}

		internal void FillPath(Brush brush, GraphicsPath path)
		{
			if (path.PointCount == 0 || !SetBrush(brush))
				return;
			WritePath(path);
			Content.Append(path.FillMode == FillMode.Alternate ? "f*\r\n" : "f\r\n");
		}

		/// <summary>
		/// Limits the drawing that follows to a rectangle, until PopClip.
		/// </summary>
		internal void PushClip(RectangleF rc)
		{
			Content.AppendFormat("q {0} re W n\r\n", FmtRectOp(rc));
		}

		internal void PushClip(GraphicsPath path)
		{
			Content.Append("q ");
			WritePath(path);
			Content.Append(path.FillMode == FillMode.Alternate ? "W* n\r\n" : "W n\r\n");
		}

		internal void PopClip()
		{
			Content.Append("Q\r\n");
		}

		/// <summary>
		/// Moves what is drawn until PopTransform by an offset (the metafile origin on the page).
		/// </summary>
		internal void PushTransform(float dx, float dy)
		{
			Content.AppendFormat("q 1 0 0 1 {0} {1} cm\r\n", FormatNumber(dx), FormatNumber(-dy));
		}

		internal void PopTransform()
		{
			Content.Append("Q\r\n");
		}

		// path points: start, line, bezier (three points), with the close flag
		void WritePath(GraphicsPath path)
		{
			PointF[] pts = path.PathPoints;
			byte[] types = path.PathTypes;
			for (int i = 0; i < pts.Length; i++)
			{
				int type = types[i] & 0x07;
				if (type == 0)
				{
					Content.AppendFormat("{0} {1} m\r\n", FormatNumber(pts[i].X), FormatNumber(Y(pts[i].Y)));
				}
				else if (type == 3 && i + 2 < pts.Length)
				{
					Content.AppendFormat("{0} {1} {2} {3} {4} {5} c\r\n", FormatNumber(pts[i].X), FormatNumber(Y(pts[i].Y)),
						FormatNumber(pts[i + 1].X), FormatNumber(Y(pts[i + 1].Y)), FormatNumber(pts[i + 2].X), FormatNumber(Y(pts[i + 2].Y)));
					i += 2;
				}
				else
				{
					Content.AppendFormat("{0} {1} l\r\n", FormatNumber(pts[i].X), FormatNumber(Y(pts[i].Y)));
				}
				if ((types[i] & 0x80) != 0)
					Content.Append("h\r\n");
			}
		}

		float Y(float y)
		{
			return Page._size.Height - y;
		}

		string FmtRectOp(RectangleF rc)
		{
			return string.Format("{0} {1} {2} {3}", FormatNumber(rc.X), FormatNumber(Page._size.Height - rc.Bottom), FormatNumber(rc.Width), FormatNumber(rc.Height));
		}

		// stroke color, width and dashes; false for an invisible pen
		bool SetPen(Pen pen)
		{
			if (pen == null)
				return false;
			Color color = GetBrushColor(pen.Brush);
			if (color.A == 0)
				return false;
			Content.AppendFormat("{0} RG {1} w ", FormatColor(color), FormatNumber(pen.Width));
			float w = Math.Max(pen.Width, 0.5f);
			switch (pen.DashStyle)
			{
				case DashStyle.Dash:
					Content.AppendFormat("[{0} {1}] 0 d\r\n", FormatNumber(3 * w), FormatNumber(w));
					break;
				case DashStyle.Dot:
					Content.AppendFormat("[{0}] 0 d\r\n", FormatNumber(w));
					break;
				case DashStyle.DashDot:
					Content.AppendFormat("[{0} {1} {1} {1}] 0 d\r\n", FormatNumber(3 * w), FormatNumber(w));
					break;
				case DashStyle.DashDotDot:
					Content.AppendFormat("[{0} {1} {1} {1} {1} {1}] 0 d\r\n", FormatNumber(3 * w), FormatNumber(w));
					break;
				default:
					Content.Append("[] 0 d\r\n");
					break;
			}
			return true;
		}

		bool SetBrush(Brush brush)
		{
			Color color = GetBrushColor(brush);
			if (color.A == 0)
				return false;
			Content.AppendFormat("{0} rg\r\n", FormatColor(color));
			return true;
		}

		/// <summary>
		/// The color a brush paints with; gradients and hatches give their first color.
		/// </summary>
		internal static Color GetBrushColor(Brush brush)
		{
			if (brush is SolidBrush)
				return ((SolidBrush)brush).Color;
			if (brush is LinearGradientBrush)
				return ((LinearGradientBrush)brush).LinearColors[0];
			if (brush is HatchBrush)
				return ((HatchBrush)brush).ForegroundColor;
			if (brush is PathGradientBrush)
				return ((PathGradientBrush)brush).CenterColor;
			return brush == null ? Color.Transparent : Color.Black;
		}

		#endregion
	}
}
