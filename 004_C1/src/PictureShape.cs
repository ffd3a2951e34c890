/*
 * Models a picture placed on a sheet and sized in twips computed from the image's pixels and
 * resolution, with crop edges kept as fractions of the picture size and two scale factors.
 * Constructors given -1 for width or height fall back to the image's natural size, and one
 * constructor fits and aligns the image inside a box. ReadProperties and WriteProperties map these
 * fields to numeric property ids, turning fractions into 16-bit fixed values and the picture into
 * a 1-based workbook image index.
 */
using System;
using System.Collections;
using System.Drawing;
using C1.C1Excel;

internal class PictureShape : Shape
{
	internal System.Drawing.Image Picture;

	private AlignmentMode frameStyle;

	private string alternativeText;

	private float horizontalScale;

	private float verticalScale;

	/// <summary>
	/// Each crop field is a fraction of the picture size, and the setters cap it at 1.0.
	/// </summary>
	internal float cropLeft;

	internal float cropTop;

	internal float cropRight;

	internal float cropBottom;

	public PictureShape(System.Drawing.Image image, int x, int y)
		: this(null, image, x, y, -1, -1)
	{
	}

	public PictureShape(System.Drawing.Image image, int x, int y, int width, int height)
		: this(null, image, x, y, width, height)
	{
	}

	public PictureShape(System.Drawing.Image image, Rectangle bounds)
		: this(null, image, bounds.X, bounds.Y, bounds.Width, bounds.Height)
	{
	}

	public PictureShape(System.Drawing.Image image)
		: this(null, image, 0, 0, -1, -1)
	{
	}

	/// <summary>
	/// Xlsx stretches the picture to size, Xls scales it uniformly to fit, and Tsv keeps the
	/// natural size and crops whatever overflows. The bounds set by the chained constructor are
	/// replaced at the end.
	/// </summary>
	public PictureShape(System.Drawing.Image image, Size size, ContentAlignment alignment, ExportFormat mode)
		: this(null, image, 0, 0, -1, -1)
	{
		Size pictureSize = GetImageSize(image);
		float scale;
		Rectangle bounds;
		switch (mode)
		{
		case ExportFormat.Xlsx:
			pictureSize = size;
			break;
		case ExportFormat.Xls:
			// Taking the smaller ratio makes both sides fit: a 200x100 picture in a 100x100 box
			// gets scale 0.5 and becomes 100x50.
			scale = Math.Min((float)size.Width / (float)pictureSize.Width, (float)size.Height / (float)pictureSize.Height);
			pictureSize.Width = (int)Math.Round((double)((float)pictureSize.Width * scale));
			pictureSize.Height = (int)Math.Round((double)((float)pictureSize.Height * scale));
			break;
		case ExportFormat.Tsv:
			break;
		}
		bounds = new Rectangle(Point.Empty, pictureSize);
		// Two separate switches apply the vertical and then the horizontal offset; top and left
		// need none. The 100x50 picture above, with MiddleCenter, moves down 25.
		switch (alignment)
		{
		case ContentAlignment.BottomLeft:
		case ContentAlignment.BottomCenter:
		case ContentAlignment.BottomRight:
			bounds.Offset(0, size.Height - pictureSize.Height);
			break;
		case ContentAlignment.MiddleLeft:
		case ContentAlignment.MiddleCenter:
		case ContentAlignment.MiddleRight:
			bounds.Offset(0, (size.Height - pictureSize.Height) / 2);
			break;
		}
		switch (alignment)
		{
		case ContentAlignment.TopCenter:
		case ContentAlignment.MiddleCenter:
		case ContentAlignment.BottomCenter:
			bounds.Offset((size.Width - pictureSize.Width) / 2, 0);
			break;
		case ContentAlignment.TopRight:
		case ContentAlignment.MiddleRight:
		case ContentAlignment.BottomRight:
			bounds.Offset(size.Width - pictureSize.Width, 0);
			break;
		}
		// Overflow becomes crop. A picture 2000 high centred in a 1000 box starts at Y -500, so
		// cropTop is 500/2000, Y becomes 0 and the height 1500. The bottom at 1500 then exceeds
		// 1000, so cropBottom is also 0.25 and the height becomes 1000.
		if (mode == ExportFormat.Tsv)
		{
			if (bounds.Y < 0)
			{
				this.SetCropTop(-bounds.Y);
				bounds.Height += bounds.Y;
				bounds.Y = 0;
			}
			if (bounds.X < 0)
			{
				this.SetCropLeft(-bounds.X);
				bounds.Width += bounds.X;
				bounds.X = 0;
			}
			if (bounds.Right > size.Width)
			{
				this.SetCropRight(bounds.Right - size.Width);
				bounds.Width = size.Width - bounds.X;
			}
			if (bounds.Bottom > size.Height)
			{
				this.SetCropBottom(bounds.Bottom - size.Height);
				bounds.Height = size.Height - bounds.Y;
			}
		}
		SetBounds(bounds);
	}

	public PictureShape(Worksheet sheet, System.Drawing.Image image, int x, int y, int width, int height)
		: this(sheet, image)
	{
		// A negative side takes the image's natural size; with no image it stays negative.
		if (image != null && (width < 0 || height < 0))
		{
			Size imageSize = GetImageSize(image);
			if (width < 0)
			{
				width = imageSize.Width;
			}
			if (height < 0)
			{
				height = imageSize.Height;
			}
		}
		SetBounds(new Rectangle(x, y, width, height));
	}

	internal PictureShape(Worksheet sheet, System.Drawing.Image image)
		: base(sheet)
	{
		// Both scales start at 0.5, the value WriteProperties treats as the default and leaves
		// out.
		horizontalScale = 0.5f;
		verticalScale = 0.5f;
		Picture = image;
	}

	public override bool IsEmpty()
	{
		return Picture == null;
	}

	public System.Drawing.Image GetPicture()
	{
		return Picture;
	}

	public AlignmentMode GetFrameStyle()
	{
		return frameStyle;
	}

	public void SetFrameStyle(AlignmentMode style)
	{
		frameStyle = style;
	}

	public float GetHorizontalScale()
	{
		return horizontalScale;
	}

	public void SetHorizontalScale(float value)
	{
		horizontalScale = value;
	}

	public float GetVerticalScale()
	{
		return verticalScale;
	}

	public void SetVerticalScale(float value)
	{
		verticalScale = value;
	}

	public int GetCropLeft()
	{
		return (int)Math.Round((double)(cropLeft * (float)this.GetPictureSize().Width));
	}

	public void SetCropLeft(int value)
	{
		cropLeft = (float)Math.Min(1.0, (float)value / (float)this.GetPictureSize().Width);
	}

	public int GetCropRight()
	{
		return (int)Math.Round((double)(cropRight * (float)this.GetPictureSize().Width));
	}

	public void SetCropRight(int value)
	{
		cropRight = (float)Math.Min(1.0, (float)value / (float)this.GetPictureSize().Width);
	}

	public int GetCropTop()
	{
		return (int)Math.Round((double)(cropTop * (float)this.GetPictureSize().Height));
	}

	public void SetCropTop(int value)
	{
		cropTop = (float)Math.Min(1.0, (float)value / (float)this.GetPictureSize().Height);
	}

	public int GetCropBottom()
	{
		return (int)Math.Round((double)(cropBottom * (float)this.GetPictureSize().Height));
	}

	public void SetCropBottom(int value)
	{
		cropBottom = (float)Math.Min(1.0, (float)value / (float)this.GetPictureSize().Height);
	}

	public Size GetPictureSize()
	{
		if (Picture == null)
		{
			// With no picture, the bounds size is used instead, so the crop conversions still have
			// a base.
			return this.GetBounds().Size;
		}
		return GetImageSize(Picture);
	}

	public string GetAlternativeText()
	{
		if (alternativeText == null)
		{
			return string.Empty;
		}
		return alternativeText;
	}

	public void SetAlternativeText(string text)
	{
		alternativeText = text;
	}

	internal override ShapeType GetShapeType()
	{
		return ShapeType.PictureFrame;
	}

	internal override AnchorType GetAnchorType()
	{
		return AnchorType.Picture;
	}

	internal override bool HasTextFrame()
	{
		return false;
	}

	protected internal override void ReadProperties(IDictionary properties)
	{
		// The base reads first. Masking with 0x3FFF clears the top two bits of each id, so flagged
		// forms of an id reach the same case. Every value must be a boxed int or the unboxing
		// throws.
		base.ReadProperties(properties);
		foreach (ushort key in properties.Keys)
		{
			int value = (int)properties[key];
			switch (key & 0x3FFF)
			{
			case 256:
				cropTop = (float)Math.Min(1.0, (float)value / 65535f);
				break;
			case 257:
				cropBottom = (float)Math.Min(1.0, (float)value / 65535f);
				break;
			case 258:
				cropLeft = (float)Math.Min(1.0, (float)value / 65535f);
				break;
			case 259:
				cropRight = (float)Math.Min(1.0, (float)value / 65535f);
				break;
			case 260:
				// The value is a 1-based index into the workbook's images; 0 or an out-of-range
				// value leaves Picture unchanged.
				if (value > 0 && value <= this.GetWorkbook().Images.Count)
				{
					Picture = (System.Drawing.Image)this.GetWorkbook().Images[value - 1];
				}
				break;
			case 264:
				verticalScale = DecodeScale(value);
				break;
			case 265:
				// The value is an offset from 0.5 in units of 1/65536, so 0.75 round-trips as
				// 16384.
				horizontalScale = 0.5f + (float)value / 65536f;
				break;
			case 319:
				// A low byte of 4 or 6 sets Center or End, and continue moves on to the next key,
				// skipping the Start assignment; any other low byte gives Start.
				switch ((uint)value & 0xFFu)
				{
				case 4u:
					frameStyle = AlignmentMode.Center;
					continue;
				case 6u:
					frameStyle = AlignmentMode.End;
					continue;
				case 0u:
				case 5u:
					break;
				}
				frameStyle = AlignmentMode.Start;
				break;
			case 261:
			case 262:
			case 263:
				break;
			}
		}
	}

	protected internal override void WriteProperties(IDictionary properties)
	{
		// The index is always written, and a picture missing from the workbook's images gives
		// IndexOf -1 and so 0. The other values are written only when they differ from their
		// defaults.
		properties.Add((ushort)260, 1 + this.GetWorkbook().Images.IndexOf(Picture));
		if (cropTop > 0f)
		{
			properties.Add((ushort)256, (int)Math.Round((double)(cropTop * 65535f)));
		}
		if (cropBottom > 0f)
		{
			properties.Add((ushort)257, (int)Math.Round((double)(cropBottom * 65535f)));
		}
		if (cropLeft > 0f)
		{
			properties.Add((ushort)258, (int)Math.Round((double)(cropLeft * 65535f)));
		}
		if (cropRight > 0f)
		{
			properties.Add((ushort)259, (int)Math.Round((double)(cropRight * 65535f)));
		}
		if (verticalScale != 0.5f)
		{
			properties.Add((ushort)264, EncodeScale(verticalScale));
		}
		if (horizontalScale != 0.5f)
		{
			properties.Add((ushort)265, (int)Math.Round((double)((horizontalScale - 0.5f) * 65536f), 0));
		}
		if (frameStyle != 0)
		{
			// The low bits 4 and 6 match the ones ReadProperties checks; any other style keeps a
			// zero low byte, which reads back as Start.
			int style = 393216;
			if (frameStyle == AlignmentMode.Center)
			{
				style |= 0x4;
			}
			else if (frameStyle == AlignmentMode.End)
			{
				style |= 6;
			}
			properties.Add((ushort)319, style);
		}
		base.WriteProperties(properties);
	}

	/// <summary>
	/// Converts pixels to twips at 1440 per inch, using 96 dpi for a zero resolution; a
	/// 192-pixel-wide image at 96 dpi comes out 2880 wide.
	/// </summary>
	internal static Size GetImageSize(System.Drawing.Image image)
	{
		float dpiX = image.HorizontalResolution;
		float dpiY = image.VerticalResolution;
		if (dpiX == 0f)
		{
			dpiX = 96f;
		}
		if (dpiY == 0f)
		{
			dpiY = 96f;
		}
		int width = (int)Math.Round((double)((float)image.Width * 1440f / dpiX));
		int height = (int)Math.Round((double)((float)image.Height * 1440f / dpiY));
		return new Size(width, height);
	}

	/// <summary>
	/// The value is read as a ratio over 65536. Exactly 1 gives 0.5, a ratio below 1 is halved
	/// (32768 gives 0.25), and a ratio above 1 becomes 0.5 plus ratio/131072; EncodeScale runs
	/// these steps in reverse.
	/// </summary>
	internal static float DecodeScale(int value)
	{
		float scale = (float)value / 65536f;
		if (scale == 1f)
		{
			scale = 0.5f;
		}
		else if (scale > 1f)
		{
			scale = 0.5f + scale / 131072f;
		}
		else if (scale < 1f)
		{
			scale /= 2f;
		}
		return scale;
	}

	internal static int EncodeScale(float value)
	{
		float scale = value;
		if (scale == 0.5f)
		{
			scale = 1f;
		}
		else if (scale > 0.5f)
		{
			scale = (scale - 0.5f) * 131072f;
		}
		else if (scale < 0.5f)
		{
			scale *= 2f;
		}
		return (int)Math.Round((double)(scale * 65536f));
	}
}
