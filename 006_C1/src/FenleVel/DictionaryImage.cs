using System;
using System.Drawing;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// A <see cref="DictionaryItem"/> that holds an image.
	/// </summary>
	[C1ClassSerialization(true)]
	public class DictionaryImage : DictionaryItem
	{
		private Image _image;

		/// <summary>
		/// Parameterless constructor used when loading.
		/// </summary>
		internal DictionaryImage()
		{
		}

		/// <summary>
		/// Initializes a new image item with the specified name and image.
		/// </summary>
		public DictionaryImage(string name, Image image)
			: base(name)
		{
			_image = image;
		}

		#region C1d serialization
		[XmlElement("Image")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1C1dOnlySerializable]
		private C1DImageData _imageData
		{
			get { return new C1DImageData(_image); }
			set { _image = value.Image; }
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeImage()
		{
			return _image != null;
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeOpenXmlImage()
		{
			return _image != null;
		}

		[XmlElement("OpenXmlImage")]
		[C1OpenXmlSerialization(true, "/images")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1OpenXmlOnlySerializable]
		private Image _openXmlImage
		{
			get { return _image; }
			set { _image = value; }
		}
		#endregion

		/// <summary>
		/// Gets or sets the image.
		/// </summary>
		public Image Image
		{
			get { return _image; }
			set { _image = value; }
		}

		/// <summary>
		/// Gets the image.
		/// </summary>
		public override object Data
		{
			get { return _image; }
		}
	}
}
