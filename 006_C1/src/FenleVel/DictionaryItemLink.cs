using System.Collections.Generic;
using System.ComponentModel;
using C1.FenleVel.Export;

namespace C1.FenleVel
{
#region ** DictionaryImageLink

	///<summary>
	///<p>The DictionaryImageLink class contains an image and present a source document as a link. 
	///When created, the link is added to a Dictionary object of a given document and it gets the unique key, 
	///which name is used during building a document.</p>
	///<p>In addition to the Data property, inherited from the DictionaryItemLink class, the DictionaryImageLink 
	///class exposes the Image property.</p>
	///</summary>
	[C1.FenleVel.Serialization.C1ClassSerialization(true)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DictionaryImageLink : DictionaryItemLink
	{
		/// <summary>
		/// Parameterless constructor used when loading; the owner is not set here.
		/// </summary>
		internal DictionaryImageLink() {}
		///<summary>
		///<p>Constructor of the DictionaryImageLink class.</p>
		///</summary>
		///<param name="owner">
		///<p>An object of IDictionaryItemLinkOwner type, which holds the DictionaryImageLink object.</p>
		///</param>
		public DictionaryImageLink(IDictionaryItemLinkOwner owner)
			: base(owner){ }

		#region C1dSerilization


		[System.Reflection.Obfuscation(Exclude=true)]
		protected bool ShouldSerializeImage()
		{
			// Image and Metafile elements are mutually exclusive: byte[] data writes only
			// Metafile, an Image instance writes only Image, and other types write neither.
			return DataInt is System.Drawing.Image;
		}

		[System.Xml.Serialization.XmlElement("Image")]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		[C1.FenleVel.Serialization.C1C1dOnlySerializable]
		private C1.FenleVel.Serialization.C1DImageData _image
		{
			get
			{
				// Only reached when ShouldSerializeImage is true, so the cast cannot fail during
				// saving.
				return new C1.FenleVel.Serialization.C1DImageData((System.Drawing.Image)DataInt);
			}
			set
			{
				DataInt = value.Image;
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		protected bool ShouldSerializeMetafile()
		{
			return DataInt is byte[];
		}

		[System.Xml.Serialization.XmlElement("Metafile")]
		[C1.FenleVel.Serialization.C1C1dOnlySerializable]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		private C1.FenleVel.Serialization.C1DData _metafile
		{
			get
			{
				return new C1.FenleVel.Serialization.C1DData((byte[])DataInt);
			}
			set
			{
				DataInt = value.Data;
			}
		}

		#endregion

		[System.Reflection.Obfuscation(Exclude=true)]
		protected bool ShouldSerializeOpenXmlMetafile()
		{
			// Mirrors ShouldSerializeMetafile for the Open XML format, where the bytes are stored
			// as a part under "/images".
			return DataInt is byte[];
		}

		[System.Xml.Serialization.XmlElement("OpenXmlMetafile")]
		[C1.FenleVel.Serialization.C1OpenXmlSerialization(true, "/images")]
		[C1.FenleVel.Serialization.C1OpenXmlOnlySerializable]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		private C1.FenleVel.Serialization.Serializer.MetafileData _openXmlMetafile
		{
			get
			{
				return new C1.FenleVel.Serialization.Serializer.MetafileData((byte[])DataInt);
			}
			set
			{
				DataInt = value.Data;
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		protected bool ShouldSerializeOpenXmlImage()
		{
			// Mirrors ShouldSerializeImage for the Open XML format; the image is written as a
			// separate part under "/images".
			return DataInt is System.Drawing.Image;
		}

		[System.Xml.Serialization.XmlElement("OpenXmlImage")]
		[C1.FenleVel.Serialization.C1OpenXmlSerialization(true, "/images")]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		[C1.FenleVel.Serialization.C1OpenXmlOnlySerializable]
		private System.Drawing.Image _openXmlImage
		{
			get
			{
				return (System.Drawing.Image)DataInt;
			}
			set
			{
				DataInt = value;
			}
		}

		protected override object GetItemData()
		{
			// Unlike the icon link, Owner is not checked for null here, so this throws if the link
			// has no owner; a missing or non-image dictionary entry yields null.
			DictionaryImage im = Owner.Dictionary[ItemName] as DictionaryImage;
			if (im != null)
				return im.Image;
			return null;
		}

		///<summary>
		///<p>Presents data of the class as an object of the Image type.</p>
		///</summary>
		public System.Drawing.Image Image
		{
			get
			{
				System.Drawing.Imaging.Metafile mtf = Metafile;
				// A metafile takes precedence: when Data holds metafile bytes or a Metafile, that
				// is returned; otherwise Data is returned only if it is an Image, else null.
				return mtf != null ? mtf : (Data as System.Drawing.Image);
			}
			set
			{
				Data = value;
			}
		}

		///<summary>
		///<p>Presents data of the class as an object Metafile type.</p>
		///</summary>
		internal System.Drawing.Imaging.Metafile Metafile
		{
			get
			{
				object data = Data;
				// Metafiles are kept as raw bytes, so each read builds a new Metafile object from
				// memory rather than returning a shared instance.
				if (data is byte[])
					return GraphicsUtils.ReadMetafileFromMemory((byte[])data);
				return data as System.Drawing.Imaging.Metafile;
			}
			set
			{
				// A non-null metafile is stored as bytes, which makes the image serializers choose
				// the Metafile elements rather than the Image ones; null clears the data.
				if(value != null)
					Data = GraphicsUtils.WriteMetafileToMemory(value);
				else
                    Data = value;
			}
		}
	}
#endregion

#region ** DictionaryIconLink

	///<summary>
	///<p>The DictionaryIconLink class contains an icon and present a source document as a link. 
	///When created, the link is added to a Dictionary object of a given document and it gets the unique key, 
	///which name is used during building a document.</p>
	///<p>In addition to the Data property, inherited from the DictionaryItemLink class, the DictionaryIconLink 
	///class exposes the Icon property.</p>
	///</summary>
	[C1.FenleVel.Serialization.C1ClassSerialization(true)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DictionaryIconLink : DictionaryItemLink
	{
		internal DictionaryIconLink() {}
		///<summary>
		///<p>Constructor of the DictionaryIconLink class.</p>
		///</summary>
		///<param name="owner">
		///<p>An object of IDictionaryItemLinkOwner type, holding the DictionatyIconLink object.</p>
		///</param>
		public DictionaryIconLink(IDictionaryItemLinkOwner owner)
			: base(owner){}

		#region C1dSerilization

		[System.Reflection.Obfuscation(Exclude=true)]
		protected bool ShouldSerializeIcon()
		{
			// Any non-null data is written as an icon, so DataInt must hold a System.Drawing.Icon
			// or the cast in the getter throws.
			return DataInt != null;
		}

		[System.Xml.Serialization.XmlElement("Icon")]
		[C1.FenleVel.Serialization.C1C1dOnlySerializable]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		private C1.FenleVel.Serialization.C1DIconData _icon
		{
			get
			{
				return new C1.FenleVel.Serialization.C1DIconData((System.Drawing.Icon)DataInt);
			}
			set
			{
				DataInt = value.Icon;
			}
		}

		#endregion


		[System.Reflection.Obfuscation(Exclude=true)]
		protected bool ShouldSerializeOpenXmlIcon()
		{
			return DataInt != null;
		}

		[System.Xml.Serialization.XmlElement("OpenXmlIcon")]
		[C1.FenleVel.Serialization.C1OpenXmlSerialization(true, "/icons")]
		[C1.FenleVel.Serialization.C1TypeSerialization(C1.FenleVel.Serialization.C1TypeSerializationEnum.None)]
		[C1.FenleVel.Serialization.C1OpenXmlOnlySerializable]
		private System.Drawing.Icon _openXmlIcon
		{
			get
			{
				return (System.Drawing.Icon)DataInt;
			}
			set
			{
				DataInt = value;
			}
		}

		protected override object GetItemData()
		{
			// A link with no owner has no dictionary to look up, so it yields no data instead of
			// throwing.
			if (Owner == null) return null;
			// A missing entry or one that is not a DictionaryIcon yields null.
			DictionaryIcon icn = Owner.Dictionary[ItemName] as DictionaryIcon;
			if (icn != null)
				return icn.Icon;
			return null;
		}

		/// <summary>
		/// Presents data of the class as an object of System.Drawing.Icon type.
		/// </summary>
		public System.Drawing.Icon Icon
		{
			get
			{
				// Direct cast: null passes through, but data of any other type throws
				// InvalidCastException.
				return (System.Drawing.Icon)Data;
			}
			set
			{
				Data = value;
			}
		}

	}
#endregion

}

namespace C1.FenleVel
{
#region ** DictionaryItemLink

	///<summary>
	///<p>The base class of the links to items of a document <see cref="Dictionary"/>. A link
	///either holds its data itself or names a dictionary item (<see cref="ItemName"/>), in which
	///case the data is taken from the dictionary of the owner.</p>
	///</summary>
	[C1.FenleVel.Serialization.C1ClassSerialization(true)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class DictionaryItemLink
	{
		[C1.FenleVel.Serialization.C1ParentReference]
		private IDictionaryItemLinkOwner _owner;

		[System.Xml.Serialization.XmlAttribute("ItemName")]
		private string _itemName;

		private object _data;

		/// <summary>
		/// Parameterless constructor used when loading; the owner is set by the loader.
		/// </summary>
		internal DictionaryItemLink()
		{
		}

		internal DictionaryItemLink(IDictionaryItemLinkOwner owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Gets the data of the dictionary item named by <see cref="ItemName"/>.
		/// </summary>
		protected abstract object GetItemData();

		/// <summary>
		/// Gets the object that holds the link.
		/// </summary>
		internal IDictionaryItemLinkOwner Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets or sets the data held by the link itself, without a lookup in the dictionary.
		/// </summary>
		internal object DataInt
		{
			get { return _data; }
			set { _data = value; }
		}

		/// <summary>
		/// Gets or sets the name of the dictionary item the link refers to. Setting a name drops
		/// the data held by the link.
		/// </summary>
		public string ItemName
		{
			get { return _itemName; }
			set
			{
				_itemName = value;
				if (!string.IsNullOrEmpty(value))
					_data = null;
			}
		}

		/// <summary>
		/// Gets or sets the data of the link: the data of the named dictionary item when
		/// <see cref="ItemName"/> is set, otherwise the data held by the link. Setting data drops
		/// the item name.
		/// </summary>
		public object Data
		{
			get
			{
				if (!string.IsNullOrEmpty(_itemName))
					return GetItemData();
				return _data;
			}
			set
			{
				_data = value;
				_itemName = null;
			}
		}

		/// <summary>
		/// Copies the item name and the data of another link; the owner stays.
		/// </summary>
		public void AssignFrom(DictionaryItemLink source)
		{
			_itemName = source._itemName;
			_data = source._data;
		}
	}
#endregion
}
