using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace C1.Win.C1BarCode {
	/// <summary>
	/// Base for symbology encoders; it renders to a metafile, and subclasses supply the bar pattern
	/// through Draw.
	/// </summary>
	internal abstract class EncoderBase {

		// barcode renderning variables (passed as parameters)
		protected int			_barHeight;
		protected int			_barWidthNarrow;
		protected int			_barWidthWide;

		// barcode rendering variables (calculated as we go)
		protected Point			_cursor;		// where to draw next bar
		protected int			_totalWidth;	// total barcode width

		protected BarDirectionEnum _barDirection;
		/// <summary>
		/// Shared by all encoders: centred horizontally and placed at the bottom of the rectangle,
		/// with no clipping.
		/// </summary>
		protected static StringFormat _fmt;
		protected C1BarCode _ctl;
		Exception				_exception;

		static EncoderBase() {
			_fmt = new StringFormat(StringFormat.GenericTypographic);
			_fmt.Alignment = StringAlignment.Center;
			_fmt.LineAlignment = StringAlignment.Far;
			_fmt.FormatFlags |= StringFormatFlags.NoClip;
		}
		/// <summary>
		/// Creates an instance of the BarCode encoder.
		/// </summary>
		internal EncoderBase(C1BarCode ctl) {
			_ctl = ctl;
			_cursor = Point.Empty;		// where to draw next bar
			_totalWidth = 0;			// total barcode width
			_barWidthNarrow = ctl.BarNarrow;
			_barWidthWide = ctl.BarWide;
			_barHeight = ctl.BarHeight;
			_barDirection = ctl.BarDirection;
		}

		/// <summary>
		/// Gets a Metafile image that represents a barcode for a text with the
		/// provided rendering parameters.
		/// </summary>
		/// <param name="text">String to encode.</param>
		/// <returns>Returns an image object representing the encoded string.</returns>
		public Image GetImage(string text, Color color, Font font) {
			// Locks on the control so only one image is built for that control at a time.
			lock(_ctl) {
				// This is a measuring pass; a zero width means encoding failed, and the error is
				// stored in EncodingException.
				int len = GetBarSize(text).Width;
				if (len == 0)
					return null;

				// create bar image
				Rectangle r = new Rectangle(0, 0, len, _barHeight);
				Metafile img = null;

				// use a control graphics object to create the metafile
				// (this is important to preserve the image fidelity!)
				using (Graphics g = _ctl.CreateGraphics()) {
					IntPtr hdc = g.GetHdc();
					img = new Metafile(hdc, r, MetafileFrameUnit.Pixel);
					g.ReleaseHdc(hdc);
				}

				// fill result image
				if (img != null) {
					try {
						using (Brush br = new SolidBrush(color)) {
							using (Graphics g = Graphics.FromImage(img)) {
								// The text goes first because DrawTextBase excludes its rectangle
								// from the clip, so the bars drawn next leave the text area clear.
								if (font != null && font.Height > 1 && text != null && text.Length > 0)
									DrawText(g, text, font, br, r);
								g.PageUnit = GraphicsUnit.Pixel;
								Draw(g, br, text);
							}
						}
					} catch (Exception e) { e.ToString(); }
					// rotate images (90/-90 only, for now)
					if (img != null && _barDirection != BarDirectionEnum.Normal) {
						Image imgC = img;
						// Width and height swap for a quarter turn; e.g. a 120x40 image becomes
						// 40x120.
						r = new Rectangle(0, 0, r.Height, r.Width);

						// use a control graphics object to create the metafile
						// (this is important to preserve the image fidelity!)
						using (Graphics g = _ctl.CreateGraphics()) {
							IntPtr hdc = g.GetHdc();
							img = new Metafile(hdc, r, MetafileFrameUnit.Pixel);
							g.ReleaseHdc(hdc);
						}
						using (Graphics g = Graphics.FromImage(img)) {
							using (Matrix m = new Matrix()) {
								if (_barDirection == BarDirectionEnum.Down) {
									m.Rotate(90);
									// Rotation about the origin moves the image to negative x;
									// this translation brings it back into the rectangle.
									m.Translate(0, -r.Width);
								} else {
									m.Rotate(-90);
									m.Translate(-r.Height, 0);
								}
								g.Transform = m;		// rotate & flip
								g.DrawImageUnscaled(imgC, 0, 0);
							}
						}
					}
					return img;
				}
				return null;
			}
		}

		/// <summary>Draws the bars into the specified graphics object and returns the barcode width.</summary>
		/// <param name="g">Graphics object to use for drawing.</param>
		/// <param name="br">Brush to use when drawing the bars.</param>
		/// <param name="text">Text to encode.</param>
		protected abstract int Draw(Graphics g, Brush br, string text);
		/// <summary>Draws the bars text under the barcode.</summary>
		/// <param name="g">Graphics object to use for drawing.</param>
		/// <param name="text">Text to show under the bars.</param>
		/// <param name="font">Font to use when drawing the text.</param>
		/// <param name="br">Brush to use when drawing the text and the bars.</param>
		/// <param name="rc">Rectangle object that defines the drawing area.</param>
		protected virtual void DrawText(Graphics g, string text, Font font, Brush br, Rectangle rc) {
			DrawTextBase(g, text, font, br, rc);
		}
		protected void DrawTextBase(Graphics g, string text, Font font, Brush br, Rectangle rc) {
			Rectangle r = rc;
			r.Size = Size.Ceiling(g.MeasureString(text, font, PointF.Empty, _fmt));
			// Two pixels of padding on each side keep the bars clear of the characters.
			r.Inflate(2, 0);
			int x = Math.Max(0, (rc.Width  - r.Width) / 2);
			// The text sits at the bottom edge; if it is taller than the bars it is held at the
			// top.
			int y = Math.Max(0, rc.Height - r.Height + 1);
			r.Offset(x, y);
			// A white box always sits behind the text, whatever BackColor is.
			g.FillRectangle(Brushes.White, r);
			g.DrawString(text, font, br, r, _fmt);
			g.ExcludeClip(r);
		}

		protected Size GetBarSize(string text) {
			_exception = null;
			try {
				// Measuring through Draw means an invalid character fails here, so the bad input
				// is caught before any metafile is created.
				int cx = Draw(null, null, text);
				return new Size(cx, _barHeight);
			} catch(Exception e) {
				_exception = e;
			}
			return Size.Empty;
		}
		public Exception EncodingException {
			get { return _exception; }
		}
		/// <summary>
		/// Draws one bar (or leaves one space) of the given width at the cursor and moves it on;
		/// a null Graphics only measures.
		/// </summary>
		protected void DrawBar(Graphics g, Brush br, int width, bool bar) {
			if (bar && g != null)
				g.FillRectangle(br, _cursor.X, _cursor.Y, width, _barHeight);
			_cursor.X += width;
			_totalWidth += width;
		}
		public void ThrowInvalidCharacterException(string encoding, char badChar) {
			String msg = String.Format("Cannot encode character '{0}' using encoding {1}.",
				badChar, encoding);
			throw new System.ArgumentException(msg);
		}
	}
}
