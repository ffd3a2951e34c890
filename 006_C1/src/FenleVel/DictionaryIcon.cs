using System;
using System.Drawing;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// A <see cref="DictionaryItem"/> that holds an icon.
	/// </summary>
	[C1ClassSerialization(true)]
	public class DictionaryIcon : DictionaryItem
	{
		private Icon _icon;

		/// <summary>
		/// Parameterless constructor used when loading.
		/// </summary>
		internal DictionaryIcon()
		{
		}

		/// <summary>
		/// Initializes a new icon item with the specified name and icon.
		/// </summary>
		public DictionaryIcon(string name, Icon icon)
			: base(name)
		{
			_icon = icon;
		}

		#region C1d serialization
		[XmlElement("Icon")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1C1dOnlySerializable]
		private C1DIconData _iconData
		{
			get { return new C1DIconData(_icon); }
			set { _icon = value.Icon; }
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeIcon()
		{
			return _icon != null;
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeOpenXmlIcon()
		{
			return _icon != null;
		}

		[XmlElement("OpenXmlIcon")]
		[C1OpenXmlSerialization(true, "/icons")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1OpenXmlOnlySerializable]
		private Icon _openXmlIcon
		{
			get { return _icon; }
			set { _icon = value; }
		}
		#endregion

		/// <summary>
		/// Gets or sets the icon.
		/// </summary>
		public Icon Icon
		{
			get { return _icon; }
			set { _icon = value; }
		}

		/// <summary>
		/// Gets the icon.
		/// </summary>
		public override object Data
		{
			get { return _icon; }
		}
	}
}
