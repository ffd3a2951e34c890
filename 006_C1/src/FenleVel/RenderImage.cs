using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents an image in a <see cref="C1PrintDocument"/>. The image is held by the object
	/// itself (<see cref="Image"/>) or taken by name from the document dictionary
	/// (<see cref="ImageName"/>); it is aligned in the object by the style's image alignment.
	/// </summary>
	[C1ClassSerialization(true)]
	public class RenderImage : RenderObject, IDictionaryItemLinkOwner
	{
		[XmlElement("Image")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private DictionaryImageLink _image;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderImage"/> class.
		/// </summary>
		public RenderImage()
			: this((C1PrintDocument)null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderImage"/> class.
		/// </summary>
		/// <param name="document">The document of the object.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderImage(C1PrintDocument document)
			: base(document)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderImage"/> class with an image.
		/// </summary>
		/// <param name="image">The image to show.</param>
		public RenderImage(Image image)
			: this((C1PrintDocument)null, image)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderImage"/> class with an image.
		/// </summary>
		/// <param name="document">The document of the object.</param>
		/// <param name="image">The image to show.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderImage(C1PrintDocument document, Image image)
			: this(document)
		{
			Image = image;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderImage"/> class with an image and a style.
		/// </summary>
		/// <param name="image">The image to show.</param>
		/// <param name="style">The style whose own (not inherited) properties are copied.</param>
		public RenderImage(Image image, Style style)
			: this((C1PrintDocument)null, image)
		{
			if (style != null)
				Style.AssignNonInheritedFrom(style);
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
		#endregion

		#region Overrides
		internal override RenderFragment InternalBuildFragment()
		{
			RenderImageFragment fragment = new RenderImageFragment(this);
			BuildMainFragmentProcessChildren(fragment);
			return fragment;
		}

		/// <summary>
		/// Copies the properties of another render object to this one, with the image (or image
		/// name) of a source image.
		/// </summary>
		public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren,
			bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderImage src = source as RenderImage;
			if (src != null)
			{
				if (src._image == null)
					_image = null;
				else
					ImageLink.AssignFrom(src._image);
			}
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets the image shown by the object. When <see cref="ImageName"/> is set, the
		/// image is the dictionary image of that name.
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
		/// Gets or sets the name of the image in the document <see cref="C1PrintDocument.Dictionary"/>
		/// shown by the object.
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
		/// Sets the image as a metafile; it is kept as metafile data.
		/// </summary>
		internal Metafile Metafile
		{
			get { return _image == null ? null : _image.Metafile; }
			set { ImageLink.Metafile = value; }
		}
		#endregion

		#region IDictionaryItemLinkOwner
		Dictionary IDictionaryItemLinkOwner.Dictionary
		{
			get { return Document == null ? null : Document.Dictionary; }
		}
		#endregion
	}
}
