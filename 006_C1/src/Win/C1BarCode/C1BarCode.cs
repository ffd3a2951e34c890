/*
 * A Windows Forms control that turns its Text into a barcode image and paints it. Each property
 * setter that changes the barcode's content or look calls SetDirty, which flags the cached image
 * and repaints. The next read of Image, from OnPaint, GetImage or EncodingException, builds a
 * fresh encoder for CodeType and asks it for a new image. The encoder copies bar sizes and
 * direction from the control when it is built. SizeMode only changes how OnPaint places the cached
 * image, so it never triggers a rebuild.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Design;

namespace C1.Win.C1BarCode {
	internal class C1BarCode : Control {

		const int BARHEIGHT	= 40;
		const int NARROW	= 1;
		const int WIDE		= 2;

		CodeTypeEnum	_codeType;
		EncoderBase		_encoder;
		Image			_img;
		int				_barHeight;
		int				_barWidthNarrow;
		int				_barWidthWide;
		BarDirectionEnum _barDirection;
		PictureBoxSizeMode _sizeMode;
		bool			_showText;
		bool			_dirty;

		/// <summary>
		/// Create a BarCodeControl  object.
		/// </summary>
		public C1BarCode() {

			// ResizeRedraw repaints the whole control on every resize, which the Stretch, Center
			// and Zoom modes need because their placement depends on the client size.
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);

			// initialize
			_barDirection = BarDirectionEnum.Normal;
			_barHeight = BARHEIGHT;
			_barWidthNarrow = NARROW; 
			_barWidthWide = WIDE;
			_sizeMode = PictureBoxSizeMode.Normal;
			CodeType = CodeTypeEnum.Code39;
			Text = string.Empty;
			// Base BackColor starts as a system color, so this assignment differs and calls
			// SetDirty; that guarantees the first Image read builds an encoder.
			BackColor = Color.White;
			ForeColor = Color.Black;
			Font = new Font("Courier New", 8);
		}

#region ** object model

		// override base properties

		[ DefaultValue(typeof(Color), "White") ]
		public override Color BackColor {
			get { return base.BackColor; }
			set { if (base.BackColor != value) { base.BackColor = value; SetDirty(); } }
		}
		[ DefaultValue(typeof(Color), "Black") ]
		public override Color ForeColor {
			get { return base.ForeColor; }
			set { if (base.ForeColor != value) { base.ForeColor = value; SetDirty(); } }
		}
		[ Description("Gets or sets the Font used to show the Text if ShowText is set to true."), DefaultValue(typeof(Font), "Courier New, 8pt") ]
		public override Font Font {
			get { return base.Font; }
			set { if (Font != value) { base.Font = value; SetDirty(); } }
		}

		// extended properties

		[ Description("Gets or sets whether the value of the Text property should be displayed along with the barcode image."), DefaultValue(false)]
		public bool ShowText {
			get { return _showText; }
			set { if (_showText != value) { _showText = value; SetDirty(); } }
		}
		[ Description("Gets or sets the value that is encoded as a barcode image."), DefaultValue("")]
		public override string Text {
			get { return base.Text; }
			set { if (base.Text != value) { base.Text = value; SetDirty(); } }
		}
		[ DefaultValue(CodeTypeEnum.Code39), Description("Gets or sets the type of encoding to use when generating the barcode image.") ]
		public CodeTypeEnum CodeType {
			get { return _codeType; }
			set {
				if (_codeType != value) {
					_codeType = value;
					SetDirty();
				}
			}
		}
		[ Description("Gets or sets the width of the narrow bars in screen pixels."), DefaultValue(NARROW) ]
		public int BarNarrow {
			get { return _barWidthNarrow; }
			set {
				if (_barWidthNarrow != value) {
					// The check runs only when the value changes, and the stored width stays
					// positive from the default of 1 onward.
					if (value <= 0) throw new ArgumentException("BarNarrow must be > 0.");
					_barWidthNarrow = value;
					SetDirty();
				}
			}
		}
		[ DefaultValue(WIDE), Description("Gets or sets the width of the wide bars in screen pixels.") ]
		public int BarWide {
			get { return _barWidthWide; }
			set {
				if (_barWidthWide != value) {
					if (value <= 0) throw new ArgumentException("BarWide must be > 0.");
					_barWidthWide = value;
					SetDirty();
				}
			}
		}
		[ Description("Gets or sets the height of the bars in screen pixels."), DefaultValue(BARHEIGHT)]
		public int BarHeight {
			get { return _barHeight; }
			set {
				if (_barHeight != value) {
					if (value <= 0) throw new ArgumentException("BarHeight must be > 0.");
					_barHeight = value;
					SetDirty();
				}
			}
		}
		[ Description("Gets or sets how the barcode image is displayed within the control."), DefaultValue(PictureBoxSizeMode.Normal) ]
		public PictureBoxSizeMode SizeMode {
			get { return _sizeMode; }
			set {
				if (_sizeMode != value) {
					_sizeMode = value;
					// Layout-only change: the cached image stays valid, so the dirty flag is left
					// alone.
					Invalidate();
				}
			}
		}
		[ DefaultValue(BarDirectionEnum.Normal), Description("Gets or sets the direction of the barcode.") ]
		public BarDirectionEnum BarDirection {
			get { return _barDirection; }
			set {
				if (_barDirection != value) {
					_barDirection = value;
					SetDirty();
				}
			}
		}
		[ Browsable(false), Description("Gets an image of the barcode that represents the value in the Text property.") ]
		public Image Image {
			get {
				// The encoder is recreated rather than reused because it snapshots BarNarrow,
				// BarWide, BarHeight and BarDirection in its constructor. UpdateEncoder must run
				// before UpdateImage.
				if (_dirty) {
					UpdateEncoder();
					UpdateImage();
					_dirty = false;
				}
				return _img;
			}
		}

		public Image GetImage(ImageFormat format) {
			Image img = this.Image;
			return img != null ? GetImage(format, img.Width, img.Height) : null;
		}
		public Image GetImage(ImageFormat format, int width, int height) {
			Image img = this.Image;
			// Metafile formats get the cached metafile back unchanged. Any other format gets a
			// Bitmap of the requested size with the barcode stretched over a BackColor fill,
			// because the encoder never paints a background. The format is not used to encode the
			// bitmap.
			if (img != null && !format.Equals(ImageFormat.Emf) && !format.Equals(ImageFormat.Wmf)) {
				// For example, GetImage(ImageFormat.Png, 200, 50) yields a 200x50 bitmap whatever
				// the barcode's natural size.
				Bitmap bmp = new Bitmap(width, height);
				Rectangle rc = new Rectangle(0,0,width,height);
				using (Graphics g = Graphics.FromImage(bmp)) {
					using (Brush br = new SolidBrush(this.BackColor)) {
						g.FillRectangle(br, rc);
						g.DrawImage(img, rc);
					}
				}
				img = bmp;
			}
			return img;
		}
		[ Browsable(false) ]
		public Exception EncodingException {
			get {
				// Reading Image rebuilds the encoder when it is dirty, even if the control is
				// hidden or has no handle, so the error reflects the current properties.
				Update();
				Image img = this.Image;
				// Null until an encoder has been built; otherwise it is the error from the latest
				// measuring pass, or null if that pass succeeded.
				return _encoder != null ? _encoder.EncodingException : null;
			}
		}
#endregion

		/// <summary>
		/// Invalidate the barcode image.
		/// </summary>
		void SetDirty() {
			_dirty = true;
			// The repaint reads Image, so the rebuild happens lazily during OnPaint rather than on
			// every property change.
			Invalidate();
		}
		void UpdateEncoder() {
			// A CodeType value not matched here leaves the previous encoder in place.
			switch(_codeType) {
				case CodeTypeEnum.Code39:
					_encoder = new Encoder39(this);
					break;
				case CodeTypeEnum.Code93:
					_encoder = new Encoder93(this);
					break;
				case CodeTypeEnum.Code128:
					_encoder = new Encoder128(this);
					break;
				case CodeTypeEnum.CodeI2of5:
					_encoder = new EncoderI2of5(this);
					break;
				case CodeTypeEnum.Codabar:
					_encoder = new EncoderCodabar(this);
					break;
				case CodeTypeEnum.PostNet:
					_encoder = new EncoderPostNet(this);
					break;
				case CodeTypeEnum.Ean13:
					_encoder = new EncoderEan13(this);
					break;
				case CodeTypeEnum.Ean8:
					_encoder = new EncoderEan8(this);
					break;
				case CodeTypeEnum.UpcA:
					_encoder = new EncoderUpcA(this);
					break;
				case CodeTypeEnum.UpcE:
					_encoder = new EncoderUpcE(this);
					break;
			}
		}
		void UpdateImage() {
			_img = null;
			// Empty text gives a null image, so OnPaint draws nothing. The font is passed only
			// when ShowText is set, and a null font tells the encoder to skip the caption.
			if (Text != null && Text.Length > 0 && _encoder != null)
				_img = _encoder.GetImage(Text, this.ForeColor, (_showText) ? this.Font : null);
		}
		protected override void OnPaint(PaintEventArgs e) {
			Image img = this.Image;
			// The encoder returns null when the measured width is zero or encoding throws, and the
			// zero-size checks keep the zoom division from dividing by zero.
			if (img != null && img.Width >= 1 && img.Height >= 1) {
				Rectangle rc = ClientRectangle;
				if (rc.Width >= 1 && rc.Height >= 1) {
					Graphics g = e.Graphics;
					switch (_sizeMode) {
						case PictureBoxSizeMode.AutoSize:
							// Setting ClientSize here resizes the control inside its own paint.
							// With ResizeRedraw, that queues a further repaint, which finds the
							// sizes already equal.
							if (ClientSize != img.Size)
								ClientSize = img.Size;
							goto case PictureBoxSizeMode.Normal;
						case PictureBoxSizeMode.Normal:
							g.DrawImageUnscaled(img, 0, 0);
							break;
						case PictureBoxSizeMode.StretchImage:
							g.DrawImage(img, rc);
							break;
						case PictureBoxSizeMode.CenterImage:
							// Offsets go negative when the image is larger than the client area,
							// cropping both sides equally; a 140-pixel image in a 100-pixel
							// control starts at x = -20.
							int x = (rc.Width - img.Width) / 2;
							int y = (rc.Height - img.Height) / 2;
							g.DrawImageUnscaled(img, x, y);
							break;
						case PictureBoxSizeMode.Zoom:
							// For a 200x100 client and a 100x40 image, zoom is min(2, 2.5) = 2,
							// giving a 200x80 rectangle offset by (0, 10).
							float zoom = Math.Min((float)rc.Width / img.Width,  (float)rc.Height / img.Height);
							RectangleF rcZoom = new RectangleF(0, 0, img.Width * zoom, img.Height * zoom);
							rcZoom.Offset((rc.Width - rcZoom.Width) / 2, (rc.Height - rcZoom.Height) / 2);
							g.DrawImage(img, rcZoom);
							break;
					}
				}
			}
			// Called after the barcode is drawn, so Paint event handlers draw on top of it.
			base.OnPaint(e);
		}
	}
}
