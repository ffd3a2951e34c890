using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;
using C1.FenleVel.Util;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents an image placed inline in the text of a <see cref="RenderParagraph"/>. It takes
	/// one character in the paragraph text and is drawn at its natural size. The image is held
	/// by the item (<see cref="Image"/>) or taken by name from the document dictionary
	/// (<see cref="ImageName"/>).
	/// </summary>
	[C1ClassSerialization(true)]
	public class ParagraphImage : ParagraphObject, IDictionaryItemLinkOwner, IC1TextInlineObject
	{
		/// <summary>
		/// Resolution used to measure the image when the item is not in a document.
		/// </summary>
		private const float c_DefaultDpi = 96f;

		[XmlElement("Image")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private DictionaryImageLink _image;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ParagraphImage"/> class.
		/// </summary>
		public ParagraphImage()
		{
		}

		/// <summary>
		/// Initializes a new inline image with the specified image.
		/// </summary>
		public ParagraphImage(Image image)
		{
			Image = image;
		}

		/// <summary>
		/// Initializes a new inline image showing the dictionary image of the specified name.
		/// </summary>
		public ParagraphImage(string imageName)
		{
			ImageName = imageName;
		}

		/// <summary>
		/// Initializes a new inline image with the specified image and style.
		/// </summary>
		public ParagraphImage(Image image, Style style)
			: base(style)
		{
			Image = image;
		}
		#endregion

		#region Private
		private DictionaryImageLink ImageLink
		{
			get
			{
				if (_image == null)
					_image = new DictionaryImageLink(this);
				return _image;
			}
		}

		/// <summary>
		/// Gets how many units of the graphics' page unit one unit of the corners is. The GDI+
		/// text engine draws in GDI+ Document units and gives the corners in them; the GDI engine
		/// gives them in <see cref="UnitTypeEnum.Document"/> units, which Utils.ConvertUnits takes
		/// as inches.
		/// </summary>
		private static void GetPageUnitsPerDocumentUnit(Graphics graphics, out float kx, out float ky)
		{
			switch (graphics.PageUnit)
			{
				case GraphicsUnit.Document:
				case GraphicsUnit.Inch:
					kx = ky = 1f;
					break;
				case GraphicsUnit.Millimeter:
					kx = ky = 25.4f;
					break;
				case GraphicsUnit.Point:
					kx = ky = 72f;
					break;
				default:
					kx = graphics.DpiX;
					ky = graphics.DpiY;
					break;
			}
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets the image. When <see cref="ImageName"/> is set, the image is the
		/// dictionary image of that name.
		/// </summary>
		public Image Image
		{
			get { return _image == null ? null : _image.Image; }
			set
			{
				if (value == null && _image == null)
					return;
				ImageLink.Image = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the image in the document dictionary.
		/// </summary>
		public string ImageName
		{
			get { return _image == null ? null : _image.ItemName; }
			set
			{
				if (string.IsNullOrEmpty(value) && _image == null)
					return;
				ImageLink.ItemName = value;
			}
		}

		/// <summary>
		/// An inline image takes one character of the paragraph text.
		/// </summary>
		public override int TextLength
		{
			get { return 1; }
		}
		#endregion

		#region Overrides
		protected override void AssignFrom(ParagraphObject source)
		{
			base.AssignFrom(source);
			ParagraphImage src = source as ParagraphImage;
			if (src != null)
			{
				if (src._image == null)
					_image = null;
				else
					ImageLink.AssignFrom(src._image);
			}
		}
		#endregion

		#region IDictionaryItemLinkOwner
		Dictionary IDictionaryItemLinkOwner.Dictionary
		{
			get
			{
				C1PrintDocument document = Document;
				return document == null ? null : document.Dictionary;
			}
		}
		#endregion

		#region IC1TextInlineObject
		/// <summary>
		/// The natural size of the image in Document units, measured at the resolution the
		/// document is created for.
		/// </summary>
		SizeD IC1TextInlineObject.GetSize()
		{
			Image image = Image;
			if (image == null)
				return new SizeD(0, 0);
			C1PrintDocument document = Document;
			float dpi = document == null ? c_DefaultDpi : document.CreationDpi;
			SizeF size = GraphicsUtils.GetImageSize(image, UnitTypeEnum.Document, dpi, dpi);
			return new SizeD(size.Width, size.Height);
		}

		/// <summary>
		/// Draws the image into the quadrilateral of the corners (see
		/// <see cref="GetPageUnitsPerDocumentUnit"/>), so that it follows the rotation of the text.
		/// </summary>
		void IC1TextInlineObject.Draw(Graphics graphics, PointD topLeft, PointD topRight, PointD bottomRight, PointD bottomLeft)
		{
			Image image = Image;
			if (image == null)
				return;
			float kx, ky;
			GetPageUnitsPerDocumentUnit(graphics, out kx, out ky);
			PointF[] destPoints = new PointF[]
			{
				new PointF((float)topLeft.X * kx, (float)topLeft.Y * ky),
				new PointF((float)topRight.X * kx, (float)topRight.Y * ky),
				new PointF((float)bottomLeft.X * kx, (float)bottomLeft.Y * ky),
			};
			graphics.DrawImage(image, destPoints);
		}
		#endregion
	}
}
