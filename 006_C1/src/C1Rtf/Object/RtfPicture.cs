using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;

namespace C1.C1Rtf.Object
{
	/// <summary>
	/// Contains picture with all information about it.
	/// </summary>
	internal class RtfPicture : RtfBorderObject, IDocumentContent, IParagraphContent, IContent
	{
		#region Perporty Fields

		Image _image;
		float _width, _height;
		float _clipLeft, _clipTop, _clipRight, _clipBottom;
		int _horzScale, _vertScale;
		bool _proportionalScale;
		RtfAlignmentEnum _align;

		#endregion Perporty Fields

		/// <summary>
		/// Initializes a new instance of the <see cref="RtfPicture"/> class.
		/// </summary>
		/// <param name="img">Image.</param>
		public RtfPicture(Image img)
			: this(null, img)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RtfPicture"/> class.
		/// </summary>
		/// <param name="owner">Owner of the picture.</param>
		internal RtfPicture(RtfObject owner)
			: this(owner, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RtfPicture"/> class.
		/// </summary>
		/// <param name="owner">Owner of the picture.</param>
		/// <param name="img">Image.</param>
		internal RtfPicture(RtfObject owner, Image img)
			: base(owner)
		{
			this._image = img;
			this._horzScale = 100;
			this._vertScale = 100;
		}

		/// <summary>
		/// Gets the image.
		/// </summary>
		/// <value>The image.</value>
		public Image Image
		{
			get
			{
				return this._image;
			}
		}

		/// <summary>
		/// Gets or sets the alignment of the picture in the row.
		/// </summary>
		public RtfAlignmentEnum Alignment
		{
			get
			{
				return (this._align == RtfAlignmentEnum.Undefined) ? RtfAlignmentEnum.Left : this._align;
			}
			set
			{
				// Setting the alignment also becomes the document's current alignment; Document
				// must be set.
				this.Document.CurrentAlignment = this._align = value;
			}
		}

		/// <summary>
		/// Gets the real width.
		/// </summary>
		internal float RealWidth
		{
			get
			{
				// Width in points, taken from the image when no goal width is set, less left and
				// right crop. Example: 200 px at 96 dpi is 150 pt; with 10 pt crops on both sides
				// it gives 130 pt.
				return (this._width == 0 ? GetImageSizeInPoints(this._image).Width : this._width) - this._clipLeft - _clipRight;
			}
		}

		/// <summary>
		/// Gets the real height.
		/// </summary>
		internal float RealHeight
		{
			get
			{
				return ((this._height == 0 ? GetImageSizeInPoints(this._image).Height : this._height)
					 - this._clipTop - this._clipBottom);
			}
		}

		/// <summary>
		/// Get width in the points, which specified in the RTF tags <i>&lt;picwgoal&gt;</i>. If was
		/// not specified, take in the points width of the image.
		/// </summary>
		internal float Width
		{
			get
			{
				return (this._width == 0) ? GetImageSizeInPoints(this._image).Width : this._width;
			}
			set
			{
				this._width = value;
				// Aspect correction runs only after both sides are known, so setting the first
				// side alone never changes the other.
				if (this._height > 0 && this._proportionalScale)
					CorrectGoalSize();
			}
		}

		/// <summary>
		/// Get height in the points, which specified in the RTF tags <i>&lt;pichgoal&gt;</i>. If was
		/// not specified, take in the points height of the image.
		/// </summary>
		internal float Height
		{
			get
			{
				return (this._height == 0) ? GetImageSizeInPoints(this._image).Height : this._height;
			}
			set
			{
				this._height = value;
				if (this._width > 0 && this._proportionalScale)
					CorrectGoalSize();
			}
		}

		/// <summary>
		/// Determines whether keep the aspect ratio during resize of the picture.
		/// </summary>
		internal bool ProportionalScale
		{
			get
			{
				return this._proportionalScale;
			}
			set
			{
				this._proportionalScale = value;
			}
		}

		/// <summary>
		/// Get or sets left clip of the picture in the points.
		/// </summary>
		internal float ClipLeft
		{
			get { return this._clipLeft; }
			set { this._clipLeft = value; }
		}

		/// <summary>
		/// Get or sets top clip of the picture in the points.
		/// </summary>
		internal float ClipTop
		{
			get { return this._clipTop; }
			set { this._clipTop = value; }
		}

		/// <summary>
		/// Get or sets right clip of the picture in the points.
		/// </summary>
		internal float ClipRight
		{
			get { return this._clipRight; }
			set { this._clipRight = value; }
		}

		/// <summary>
		/// Get or sets bottom clip of the picture in the points.
		/// </summary>
		internal float ClipBottom
		{
			get { return this._clipBottom; }
			set { this._clipBottom = value; }
		}

		/// <summary>
		/// Gets or sets scale in horizontal direction in percentage.
		/// </summary>
		internal int HorizontalScale
		{
			get
			{
				return this._horzScale;
			}
			set
			{
				this._horzScale = value;
			}
		}

		/// <summary>
		/// Gets or sets scale in vertical direction in percentage.
		/// </summary>
		internal int VerticalScale
		{
			get
			{
				return this._vertScale;
			}
			set
			{
				this._vertScale = value;
			}
		}

		/// <summary>
		/// Gets image format of the picture in the RTF.
		/// </summary>
		internal ImageFormat ImageFormat
		{
			get
			{
				if (this._image != null)
				{
					// Any metafile is written as EMF; a JPEG is matched by reference and then by
					// GUID; every other raster format falls back to PNG.
					if (this._image as Metafile != null)
						return ImageFormat.Emf;
					if (this._image.RawFormat == ImageFormat.Jpeg)
						return ImageFormat.Jpeg;
					if (this._image.RawFormat == ImageFormat.Png)
						return ImageFormat.Png;
					if (this._image.RawFormat.Guid.Equals(ImageFormat.Jpeg.Guid))
						return ImageFormat.Jpeg;
				}
				return ImageFormat.Png;
			}
		}

		/// <summary>
		/// A metafile that is not pure EMF is redrawn into a new EMF-only metafile of the same size
		/// in points, using the screen device context as reference.
		/// </summary>
		private Metafile ConvertToEmf(Metafile meta)
		{
			if (meta.GetMetafileHeader().Type == MetafileType.Emf)
				return meta;
			SizeF imageSize = GetImageSizeInPoints(meta);
			RectangleF framRect = new RectangleF(PointF.Empty, imageSize);
			using (Graphics measuringGraphics = Graphics.FromHwnd(IntPtr.Zero))
			{
				var oldhdc = measuringGraphics.GetHdc();
				Metafile newMeta = new Metafile(
					oldhdc,
					framRect,
					MetafileFrameUnit.Point,
					EmfType.EmfOnly);
				using (Graphics graph = Graphics.FromImage(newMeta))
				{
					graph.DrawImageUnscaled(meta, 0, 0);
				}
				meta = newMeta;
				// The device context is released only after drawing finishes, because the new
				// metafile was created against it.
				measuringGraphics.ReleaseHdc(oldhdc);
			}
			return meta;
		}

		#region Reading

		/// <summary>
		/// Reads object from RTF format.
		/// </summary>
		/// <param name="reader">RTF reader.</param>
		internal override void Read(RtfReader reader)
		{
			// Set by blipuid so the next text run, the identifier, is not added to the hex image
			// data.
			bool knowsTheNecessity = false;
			float picGoalWidth = 0;
			float picGoalHeight = 0;
			int depth = reader.Depth;
			ImageFormat imgfmt = ImageFormat.Bmp;
			StringBuilder data = new StringBuilder();
			while (reader.Read())
			{
				switch (reader.ElementType)
				{
					case RtfElementType.TextAttribute:
						if (!knowsTheNecessity && reader.Value != "")
							data.Append(reader.Value);
						knowsTheNecessity = false;
						break;
					case RtfElementType.NameAttribute:
						switch (reader.Name)
						{
							case "pict":
								break;
							case "brdrt":
							case "brdrl":
							case "brdrb":
							case "brdrr":
								this.ReadBorder(reader, reader.Name);
								break;
							case "bmpblip":
								imgfmt = ImageFormat.Bmp;
								break;
							case "emfblip":
								imgfmt = ImageFormat.Emf;
								break;
							case "jpegblip":
								imgfmt = ImageFormat.Jpeg;
								break;
							case "pngblip":
								imgfmt = ImageFormat.Png;
								break;
							case "blipuid":
								knowsTheNecessity = true;
								break;
							default:
								RtfInnerDocument.RtfFormat(reader);
								break;
						}
						break;
					case RtfElementType.NumberAttribute:
						RtfNumberElement num = (RtfNumberElement)reader.Element;
						switch (reader.Name)
						{
							case "picscalex":
								break;
							case "picscaley":
								break;
							case "wmetafile":
								// Only wmetafile 8 is accepted; any other value throws, and the
								// data is then loaded as a metafile.
								if (num.Number != 8)
									throw new NotSupportedException("Not support not 8 bit metafiles.");
								imgfmt = ImageFormat.Emf;
								break;
							case "picw":
								break;
							case "pich":
								break;
							case "picwgoal":
								// Goal and crop values arrive in twips; dividing by 20 gives
								// points, so 2880 twips is 144 pt.
								picGoalWidth = num.Number / 20f;
								break;
							case "pichgoal":
								picGoalHeight = num.Number / 20f;
								break;
							case "piccropl":
								this.ClipLeft = num.Number / 20f;
								break;
							case "piccropr":
								this.ClipRight = num.Number / 20f;
								break;
							case "piccropt":
								this.ClipTop = num.Number / 20f;
								break;
							case "piccropb":
								this.ClipBottom = num.Number / 20f;
								break;
							default:
								RtfInnerDocument.RtfFormat(reader);
								break;
						}
						break;
					case RtfElementType.OrdinaryGroup:
						RtfGroupElement group = (RtfGroupElement)reader.Element;
						// Only the closing of the pict group itself ends reading; nested groups
						// are ignored here.
						if ((depth <= reader.Depth) || (!group.Closed))
							break;
						// The text holds two hex digits per byte; an odd trailing digit is dropped
						// by the integer division.
						byte[] imageData = new byte[data.Length / 2];
						for (int i = 0; i < imageData.Length; i++)
							imageData[i] = Convert.ToByte(data.ToString(i * 2, 2), 16);
						// The stream stays open for the life of the image, as GDI+ reads from it later.
						MemoryStream stream = new MemoryStream(imageData);
						if (imgfmt == ImageFormat.Emf)
							this._image = new Metafile(stream);
						else
							this._image = new Bitmap(stream);
						// Goal sizes are stored directly, without CorrectGoalSize, so the file's
						// aspect ratio is kept as written.
						this._height = picGoalHeight;
						this._width = picGoalWidth;
						return;
					case RtfElementType.NewLine:
						break;
					case RtfElementType.SpecificGroup:
						break;
					default:
						RtfInnerDocument.RtfFormat(reader);
						break;
				}
			}
		}

		#endregion

		#region Writing

		/// <summary>
		/// Writes object to RTF format.
		/// </summary>
		/// <param name="writer">RTF writer.</param>
		internal override void Write(RtfWriter writer)
		{
			// The paragraph alignment is written before the pict group; left alignment writes
			// nothing.
			switch (this.Alignment)
			{
				case RtfAlignmentEnum.Center:
					writer.WriteName("qc");
					break;
				case RtfAlignmentEnum.Right:
					writer.WriteName("qr");
					break;
				case RtfAlignmentEnum.Justify:
					writer.WriteName("qj");
					break;
				default:
					break;
			}

			writer.WriteStartGroup();
			writer.WriteName("pict");
			base.Write(writer);

			var format = this.ImageFormat;
			this.WriteAttributes(writer, format);
			this.WriteData(writer, format);
			writer.WriteEndGroup();
		}

		internal void WriteAttributes(RtfWriter writer, ImageFormat imgf)
		{
			SizeF imageSize = GetImageSizeInPoints(this._image);
			var height = this.Height;
			var width = this.Width;

			if (imgf == ImageFormat.Emf)
				writer.WriteNumber("wmetafile", 8);
			else if (imgf == ImageFormat.Jpeg)
				writer.WriteName("jpegblip");
			else if (imgf == ImageFormat.Bmp)
				writer.WriteName("bmpblip");
			else
				writer.WriteName("pngblip");

			// picw and pich are given in points, and scale keywords are written only for raster
			// images and only when not 100 percent.
			if (imgf != ImageFormat.Emf)
			{
				writer.WriteNumber("picw", imageSize.Width);
				writer.WriteNumber("pich", imageSize.Height);
			}
			writer.WriteNumber("picwgoal", width);
			writer.WriteNumber("pichgoal", height);

			if (imgf != ImageFormat.Emf)
			{
				if (this.HorizontalScale != 100)
					writer.WriteNumber("picscalex", this.HorizontalScale);
				if (this.VerticalScale != 100)
					writer.WriteNumber("picscaley", this.VerticalScale);
			}
			writer.WriteNumber("piccropl", this.ClipLeft);
			writer.WriteNumber("piccropr", this.ClipRight);
			writer.WriteNumber("piccropt", this.ClipTop);
			writer.WriteNumber("piccropb", this.ClipBottom);
		}

		internal void WriteData(RtfWriter writer, ImageFormat imgf)
		{
			byte[] data;
			using (MemoryStream destination = new MemoryStream())
			{
				SaveImage(destination, this._image, imgf);
				data = destination.ToArray();
			}

			int count = 0;
			StringBuilder str = new StringBuilder();
			// Each byte becomes two uppercase hex digits, the form Read parses back.
			for (int i = count; i < data.Length; i++)
				str.Append(data[i].ToString("X2"));

			writer.WriteText(str.ToString());

		}
		#endregion Writing

		#region Reading

		/// <summary>
		/// Reads object from XML format.
		/// </summary>
		/// <param name="reader">XML reader.</param>
		internal override void Read(XmlReader reader)
		{
		}

		/// <summary>
		/// Writes object to XML format.
		/// </summary>
		/// <param name="writer">XML writer.</param>
		internal override void Write(System.Xml.XmlWriter writer)
		{
		}
		#endregion Reading

		#region Public

		/// <summary>
		/// Indicates whether object has no real data.
		/// </summary>
		public override bool IsEmpty
		{
			get
			{
				return (this._image == null);
			}
		}

		#endregion Public

		#region Common

		/// <summary>
		/// Return to the initial state.
		/// </summary>
		internal override void Reset()
		{
			base.Reset();
			this._align = RtfAlignmentEnum.Undefined;
			this._image = null;
		}

		/// <summary>
		/// Sets depended values before output.
		/// </summary>
		/// <param name="document">Document to write with.</param>
		internal override void BeforeWrite(C1RtfDocument document)
		{
			// A missing goal size is taken from the image and limited to the page client area,
			// then the other side is adjusted to keep the image aspect ratio.
			if (this._width == 0 || this._height == 0)
			{
				if (this._width == 0)
					this._width = Math.Min(this.Width, document.ClientRectangle.Width);
				if (this._height == 0)
					this._height = Math.Min(this.Height, document.ClientRectangle.Height);
				CorrectGoalSize();
			}
			base.BeforeWrite(document);
		}

		#endregion Common

		#region Private

		private void CorrectGoalSize()
		{
			if (this._image != null)
			{
				SizeF realImageSize = GetImageSizeInPoints(this._image);
				float k = realImageSize.Width;
				float m = realImageSize.Height;
				// Whichever side shrinks most sets the scale. Example: a 400x200 pt image with a
				// 200x200 goal has a width ratio of 2 against a height ratio of 1, so the height
				// becomes 100.
				if (k > _width && k / _width > m / _height)
					_height = _width / k * m;
				else if (m > _height)
					_width = _height / m * k;
			}
		}

		#endregion Private

		#region Static


		/// <summary>
		/// Pixels are turned into points at 72 per inch, taking 96 dpi when no resolution is
		/// reported, and rounded to four decimals.
		/// </summary>
		internal static SizeF GetImageSizeInPoints(Image img)
		{
			float horzRes = img.HorizontalResolution;
			float vertRes = img.VerticalResolution;
			if (horzRes == 0)
				horzRes = 96;
			if (vertRes == 0)
				vertRes = 96;
			float width = (float)Math.Round(img.Width * 72.0f / horzRes, 4);
			float height = (float)Math.Round(img.Height * 72.0f / vertRes, 4);
			return new SizeF(width, height);
		}

		/// <summary>
		/// Formats are matched by reference and by GUID, because RawFormat instances may differ
		/// from the static ones. WMF maps to EMF, and MemoryBmp maps to BMP.
		/// </summary>
		internal static ImageFormat GetBaseImageFormat(ImageFormat format)
		{
			if (format == ImageFormat.Emf || format.Guid.Equals(ImageFormat.Emf.Guid))
				return ImageFormat.Emf;
			if (format == ImageFormat.Wmf || format.Guid.Equals(ImageFormat.Wmf.Guid))
				return ImageFormat.Emf;
			if (format == ImageFormat.Jpeg || format.Guid.Equals(ImageFormat.Jpeg.Guid))
				return ImageFormat.Jpeg;
			if (format == ImageFormat.Png || format.Guid.Equals(ImageFormat.Png.Guid))
				return ImageFormat.Png;
			if (format == ImageFormat.Gif || format.Guid.Equals(ImageFormat.Gif.Guid))
				return ImageFormat.Gif;
			if (format == ImageFormat.Bmp || format.Guid.Equals(ImageFormat.Bmp.Guid) ||
				format.Guid.Equals(ImageFormat.MemoryBmp.Guid))
				return ImageFormat.Bmp;
			if (format == ImageFormat.Tiff || format.Guid.Equals(ImageFormat.Tiff.Guid))
				return ImageFormat.Tiff;
			if (format == ImageFormat.Icon || format.Guid.Equals(ImageFormat.Icon.Guid))
				return ImageFormat.Icon;
			return format;
		}

		internal static void SaveMetafile(Stream stream, System.Drawing.Imaging.Metafile mf)
		{
			using (Graphics measuringGraphics = Graphics.FromHwnd(IntPtr.Zero))
			{
				IntPtr oldhdc = measuringGraphics.GetHdc();
				// The frame uses the metafile's pixel size, with Pixel as the frame unit.
				RectangleF framRect = new RectangleF(0, 0, mf.Width, mf.Height);
				System.Drawing.Imaging.Metafile newMeta = new System.Drawing.Imaging.Metafile(stream,
					oldhdc,
					framRect,
					System.Drawing.Imaging.MetafileFrameUnit.Pixel,
					System.Drawing.Imaging.EmfType.EmfOnly);
				using (Graphics graph = Graphics.FromImage(newMeta))
				{
					graph.DrawImage(mf, 0, 0);
				}
				measuringGraphics.ReleaseHdc(oldhdc);
				stream.Flush();
			}
		}

		internal static void SaveImage(Stream stream, Image img, ImageFormat imgf)
		{
			imgf = GetBaseImageFormat(imgf);
			if (imgf == ImageFormat.Emf || imgf == ImageFormat.Wmf)
				SaveMetafile(stream, img as System.Drawing.Imaging.Metafile);
			else
				try
				{
					img.Save(stream, imgf);
				}
				catch (Exception)
				{
					Bitmap bmp = new Bitmap(img);
					bmp.Save(stream, imgf);
				}
		}

		#endregion Static
	}
}
