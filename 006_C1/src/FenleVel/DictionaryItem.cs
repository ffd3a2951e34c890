using System;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// The base class of the items of the document <see cref="Dictionary"/>: a piece of data
	/// identified by a name that is unique within the dictionary.
	/// </summary>
	[C1ClassSerialization(true)]
	public abstract class DictionaryItem : IOwnedCollectionItem
	{
		[XmlAttribute("Name")]
		private string _name;

		private Dictionary _owner;

		/// <summary>
		/// Parameterless constructor used when loading.
		/// </summary>
		protected DictionaryItem()
		{
		}

		/// <summary>
		/// Initializes a new item with the specified name.
		/// </summary>
		protected DictionaryItem(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException(Strings.DictionaryItem.Errors.NameCantBeNullOrEmpty);
			_name = name;
		}

		/// <summary>
		/// Gets or sets the name of the item. The name can't be empty and must be unique within
		/// the dictionary the item belongs to.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set
			{
				if (_name == value)
					return;
				if (_owner != null)
					_owner.CheckItemName(this, value);
				else if (string.IsNullOrEmpty(value))
					throw new ArgumentException(Strings.DictionaryItem.Errors.NameCantBeNullOrEmpty);
				_name = value;
			}
		}

		/// <summary>
		/// Gets the dictionary that contains the item, or null.
		/// </summary>
		[Browsable(false)]
		public Dictionary Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets the data of the item (an image or an icon).
		/// </summary>
		[Browsable(false)]
		public abstract object Data { get; }

		object IOwnedCollectionItem.Owner
		{
			get { return _owner; }
			set { _owner = (Dictionary)value; }
		}
	}
}
