using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a node of the document outline tree (<see cref="C1PrintDocument.Outlines"/>):
	/// a caption, an optional icon and the location in the document the node leads to.
	/// </summary>
	[C1ClassSerialization(true)]
	public class OutlineNode : ICollectionOwner, IOwnedCollectionItem
	{
		[XmlAttribute("Caption")]
		private string _caption;

		[XmlAttribute("Location")]
		[C1Reference]
		private IDocumentLocation _location;

		[XmlElement("Icon")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private DictionaryIconLink _iconLink;

		[XmlAttribute("Generated")]
		[DefaultValue(false)]
		private bool _generated;

		[XmlElement("Children")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1CollectionSerialization(false, true)]
		private OutlineNodeCollection _children;

		private OutlineNodeCollection _owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="OutlineNode"/> class.
		/// </summary>
		public OutlineNode()
		{
		}

		/// <summary>
		/// Initializes a new node with the specified caption and location.
		/// </summary>
		/// <param name="caption">The text of the node.</param>
		/// <param name="location">The location in the document the node leads to, or null.</param>
		public OutlineNode(string caption, IDocumentLocation location)
		{
			_caption = caption;
			_location = location;
		}

		/// <summary>
		/// Initializes a new node with the specified caption, location and icon.
		/// </summary>
		/// <param name="caption">The text of the node.</param>
		/// <param name="location">The location in the document the node leads to, or null.</param>
		/// <param name="icon">The icon shown beside the caption.</param>
		public OutlineNode(string caption, IDocumentLocation location, Icon icon)
			: this(caption, location)
		{
			Icon = icon;
		}

		/// <summary>
		/// Gets or sets the caption of the node.
		/// </summary>
		public string Caption
		{
			get { return _caption == null ? string.Empty : _caption; }
			set { _caption = value; }
		}

		/// <summary>
		/// Gets or sets the location in the document the node leads to.
		/// </summary>
		public IDocumentLocation Location
		{
			get { return _location; }
			set { _location = value; }
		}

		/// <summary>
		/// Gets or sets the icon of the node.
		/// </summary>
		public Icon Icon
		{
			get { return _iconLink == null ? null : _iconLink.Icon; }
			set
			{
				if (value == null)
				{
					_iconLink = null;
					return;
				}
				if (_iconLink == null)
					_iconLink = new DictionaryIconLink();
				_iconLink.Icon = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the node was generated (by data binding); generated nodes are
		/// removed when the document is generated again.
		/// </summary>
		public bool Generated
		{
			get { return _generated; }
			set { _generated = value; }
		}

		/// <summary>
		/// Gets the child nodes.
		/// </summary>
		public OutlineNodeCollection Children
		{
			get
			{
				if (_children == null)
					_children = new OutlineNodeCollection(this);
				else if (_children.Owner == null)
					_children.SetOwner(this);	// a loaded collection is created without its owner
				return _children;
			}
		}

		/// <summary>
		/// Gets whether the node has child nodes.
		/// </summary>
		public bool HasChildren
		{
			get { return _children != null && _children.Count > 0; }
		}

		/// <summary>
		/// Gets the collection that contains the node, or null.
		/// </summary>
		public OutlineNodeCollection Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets the parent node, or null for a top level node.
		/// </summary>
		public OutlineNode Parent
		{
			get { return _owner == null ? null : _owner.Owner as OutlineNode; }
		}

		/// <summary>
		/// Gets the depth of the node: 0 for a top level node, 1 for its children and so on.
		/// </summary>
		public int Level
		{
			get
			{
				int level = 0;
				for (OutlineNode node = Parent; node != null; node = node.Parent)
					level++;
				return level;
			}
		}

		#region IOwnedCollectionItem
		object IOwnedCollectionItem.Owner
		{
			get { return _owner; }
			set { _owner = (OutlineNodeCollection)value; }
		}
		#endregion

		#region ICollectionOwner
		// A node only owns its children collection so that the children can find their parent;
		// it has nothing to do when the collection changes.
		void ICollectionOwner.OnClear(object sender)
		{
		}

		void ICollectionOwner.OnClearComplete(object sender)
		{
		}

		void ICollectionOwner.OnInsert(object sender, int index, object item)
		{
		}

		void ICollectionOwner.OnInsertComplete(object sender, int index, object item)
		{
		}

		void ICollectionOwner.OnRemove(object sender, int index, object item)
		{
		}

		void ICollectionOwner.OnRemoveComplete(object sender, int index, object item)
		{
		}

		void ICollectionOwner.OnSet(object sender, int index, object oldValue, object newValue)
		{
		}

		void ICollectionOwner.OnSetComplete(object sender, int index, object oldValue, object newValue)
		{
		}
		#endregion
	}
}
