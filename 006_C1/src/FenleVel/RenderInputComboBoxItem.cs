using System;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents an item of the drop down list of a <see cref="RenderInputComboBox"/>.
	/// </summary>
	[C1ClassSerialization(true)]
	public class RenderInputComboBoxItem : IOwnedCollectionItem, ICloneable
	{
		[XmlAttribute("Text")]
		private string _text;

		private RenderInputComboBoxItemCollection _owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderInputComboBoxItem"/> class.
		/// </summary>
		public RenderInputComboBoxItem()
		{
		}

		/// <summary>
		/// Initializes a new item with the specified text.
		/// </summary>
		public RenderInputComboBoxItem(string text)
		{
			_text = text;
		}

		/// <summary>
		/// Gets or sets the text of the item.
		/// </summary>
		public string Text
		{
			get { return _text == null ? string.Empty : _text; }
			set { _text = value; }
		}

		/// <summary>
		/// Gets the collection that contains the item, or null.
		/// </summary>
		public RenderInputComboBoxItemCollection Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// Returns the text of the item.
		/// </summary>
		public override string ToString()
		{
			return Text;
		}

		object ICloneable.Clone()
		{
			return new RenderInputComboBoxItem(_text);
		}

		object IOwnedCollectionItem.Owner
		{
			get { return _owner; }
			set { _owner = (RenderInputComboBoxItemCollection)value; }
		}
	}

	/// <summary>
	/// The collection of the items of a <see cref="RenderInputComboBox"/>.
	/// </summary>
	public class RenderInputComboBoxItemCollection : OwnedCollection
	{
		internal RenderInputComboBoxItemCollection()
		{
		}

		internal RenderInputComboBoxItemCollection(ICollectionOwner owner)
			: base(owner)
		{
		}

		protected override Type GetItemType()
		{
			return typeof(RenderInputComboBoxItem);
		}

		/// <summary>
		/// Adds an item.
		/// </summary>
		public int Add(RenderInputComboBoxItem item)
		{
			return AddInt(item);
		}

		/// <summary>
		/// Creates an item with the text and adds it.
		/// </summary>
		public RenderInputComboBoxItem Add(string text)
		{
			RenderInputComboBoxItem item = new RenderInputComboBoxItem(text);
			AddInt(item);
			return item;
		}

		/// <summary>
		/// Inserts an item at the specified index.
		/// </summary>
		public void Insert(int index, RenderInputComboBoxItem item)
		{
			InsertInt(index, item);
		}

		/// <summary>
		/// Removes an item.
		/// </summary>
		public void Remove(RenderInputComboBoxItem item)
		{
			RemoveInt(item);
		}

		/// <summary>
		/// Gets or sets the item at the specified index.
		/// </summary>
		public RenderInputComboBoxItem this[int index]
		{
			get { return (RenderInputComboBoxItem)GetByIndex(index); }
			set { SetByIndex(index, value); }
		}
	}
}
