using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Media;
using System.Xml;

namespace C1.C1Schedule
{
	/// <summary>
	/// The base class for all objects kept in the storages: it carries the Id and Index keys,
	/// the edit (transaction) mode and property change notification.
	/// </summary>
	[Serializable]
	public abstract class BasePersistableObject : INotifyPropertyChanged, ISerializable
	{
		/// <summary>
		/// The object identifier.
		/// </summary>
		protected Guid id;
		private int _index;
		[NonSerialized]
		private bool _isEdit;
		[NonSerialized]
		private bool _changedInEdit;
		[NonSerialized]
		private PropertyChangedEventHandler _propertyChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="BasePersistableObject"/> class with a new Id.
		/// </summary>
		protected BasePersistableObject()
		{
			id = Guid.NewGuid();
			_index = -1;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BasePersistableObject"/> class from serialized data.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		protected BasePersistableObject(SerializationInfo info, StreamingContext context)
		{
			id = (Guid)info.GetValue("id", typeof(Guid));
			_index = info.GetInt32("index");
		}

		/// <summary>
		/// Fills <paramref name="info"/> with the data needed to serialize this object.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("id", id, typeof(Guid));
			info.AddValue("index", _index);
		}

		/// <summary>
		/// Gets or sets the unique identifier of the object.
		/// </summary>
		[Browsable(false)]
		public Guid Id
		{
			get { return id; }
			set
			{
				if (id != value)
				{
					id = value;
					OnPropertyChanged("Id");
				}
			}
		}

		/// <summary>
		/// Gets or sets the integer key of the object (used when the data source maps an Index field).
		/// </summary>
		[Browsable(false)]
		public int Index
		{
			get { return _index; }
			set
			{
				if (_index != value)
				{
					_index = value;
					OnPropertyChanged("Index");
				}
			}
		}

		internal void SetId(Guid value)
		{
			id = value;
		}

		internal void SetIndex(int value)
		{
			_index = value;
		}

		/// <summary>
		/// Returns an empty string for null.
		/// </summary>
		internal static string ToSafeString(string value)
		{
			return value ?? string.Empty;
		}

		#region edit mode
		/// <summary>
		/// Gets a value indicating whether the object is in edit mode.
		/// </summary>
		[Browsable(false)]
		public bool IsEdit
		{
			get { return _isEdit; }
		}

		internal void BeginEditInternal()
		{
			_isEdit = true;
			_changedInEdit = false;
		}

		/// <summary>
		/// Puts the object in edit mode: the owning collection is not told of changes until <see cref="EndEdit()"/>.
		/// </summary>
		public virtual void BeginEdit()
		{
			if (!_isEdit)
				BeginEditInternal();
		}

		/// <summary>
		/// Ends edit mode and notifies the owner of the changes made.
		/// </summary>
		public void EndEdit()
		{
			EndEdit(true);
		}

		/// <summary>
		/// Ends edit mode; with <paramref name="canRaiseChangeNotification"/> a change made in edit
		/// mode is reported as a change of all properties.
		/// </summary>
		protected virtual void EndEdit(bool canRaiseChangeNotification)
		{
			if (!_isEdit)
				return;
			_isEdit = false;
			bool changed = _changedInEdit;
			_changedInEdit = false;
			if (canRaiseChangeNotification && changed)
				OnPropertyChanged(string.Empty);
		}
		#endregion

		#region INotifyPropertyChanged
		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event; in edit mode the change is remembered for EndEdit.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (_isEdit)
				_changedInEdit = true;
			if (_propertyChanged != null)
				_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region XML
		/// <summary>
		/// Reads the object from an XML node.
		/// </summary>
		/// <returns>True if the object is changed.</returns>
		public virtual bool FromXml(XmlNode node)
		{
			using (TextReader tr = new StringReader(node.OuterXml))
			using (XmlReader reader = XmlReader.Create(tr, ScheduleXmlHelper.ReaderSettings))
			{
				return FromXml(reader);
			}
		}

		/// <summary>
		/// Reads the object from an XML reader.
		/// </summary>
		/// <returns>True if the object is changed.</returns>
		public abstract bool FromXml(XmlReader reader);

		/// <summary>
		/// Writes the object to an XML writer.
		/// </summary>
		public abstract void ToXml(XmlWriter writer);
		#endregion
	}

	/// <summary>
	/// The base class for labels, statuses, categories, resources and contacts: a text, a menu
	/// caption, a color and a brush.
	/// </summary>
	[Serializable]
	[DefaultProperty("Text")]
	public class BaseObject : BasePersistableObject
	{
		private string _text;
		private string _menuCaption;
		private Color _color;
		private C1Brush _brush;

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseObject"/> class.
		/// </summary>
		public BaseObject()
			: this(ColorHelper.FromUint(0u), string.Empty, string.Empty, new C1Brush())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseObject"/> class with the text.
		/// </summary>
		public BaseObject(string text)
			: this(ColorHelper.FromUint(0u), text, text, new C1Brush())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseObject"/> class with the text and menu caption.
		/// </summary>
		public BaseObject(string text, string menuCaption)
			: this(ColorHelper.FromUint(0u), text, menuCaption, new C1Brush())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseObject"/> class with the color, text
		/// and menu caption; the brush is a solid brush of the color.
		/// </summary>
		public BaseObject(Color color, string text, string menuCaption)
			: this(color, text, menuCaption, new C1Brush(color))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseObject"/> class.
		/// </summary>
		public BaseObject(Color color, string text, string menuCaption, C1Brush brush)
		{
			_color = color;
			_text = ToSafeString(text);
			_menuCaption = ToSafeString(menuCaption);
			_brush = brush ?? new C1Brush();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseObject"/> class from serialized data.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		protected BaseObject(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_text = ToSafeString(info.GetString("text"));
			_menuCaption = ToSafeString(info.GetString("menuCaption"));
			_color = ColorHelper.GetColor(info.GetString("color"));
			_brush = (C1Brush)info.GetValue("brush", typeof(C1Brush)) ?? new C1Brush();
		}

		/// <summary>
		/// Fills <paramref name="info"/> with the data needed to serialize this object.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("text", _text);
			info.AddValue("menuCaption", _menuCaption);
			info.AddValue("color", C1Brush.GetARGBstring(_color));
			info.AddValue("brush", _brush, typeof(C1Brush));
		}

		/// <summary>
		/// Gets or sets the text of the object.
		/// </summary>
		[DefaultValue("")]
		public string Text
		{
			get { return _text; }
			set
			{
				value = ToSafeString(value);
				if (_text != value)
				{
					_text = value;
					OnPropertyChanged("Text");
				}
			}
		}

		/// <summary>
		/// Gets or sets the caption used for menu items.
		/// </summary>
		[DefaultValue("")]
		public string MenuCaption
		{
			get { return _menuCaption; }
			set
			{
				value = ToSafeString(value);
				if (_menuCaption != value)
				{
					_menuCaption = value;
					OnPropertyChanged("MenuCaption");
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the object.
		/// </summary>
		public Color Color
		{
			get { return _color; }
			set
			{
				if (_color != value)
				{
					_color = value;
					OnPropertyChanged("Color");
				}
			}
		}

		/// <summary>
		/// Gets or sets the brush of the object.
		/// </summary>
		public C1Brush Brush
		{
			get { return _brush; }
			set
			{
				if (_brush != value)
				{
					_brush = value ?? new C1Brush();
					OnPropertyChanged("Brush");
				}
			}
		}

		/// <summary>
		/// Sets the color; returns true if it changed.
		/// </summary>
		internal virtual bool SetColor(Color value)
		{
			if (_color != value)
			{
				Color = value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the text of the object.
		/// </summary>
		public override string ToString()
		{
			return _text;
		}

		/// <summary>
		/// Reads the object from XML written by <see cref="ToXml"/>.
		/// </summary>
		/// <returns>True if the object is changed.</returns>
		public override bool FromXml(XmlReader reader)
		{
			if (!(reader.Read() && reader.IsStartElement() && reader.HasAttributes))
				return false;
			bool changed = false;
			bool startEdit = !IsEdit;
			if (startEdit)
				BeginEditInternal();
			try
			{
				Guid newId = new Guid(reader.GetAttribute("Id"));
				int newIndex = int.Parse(reader.GetAttribute("Index"), CultureInfo.InvariantCulture);
				if (newId != Id || newIndex != Index)
				{
					SetId(newId);
					SetIndex(newIndex);
					changed = true;
				}
				string text = string.Empty, caption = string.Empty;
				Color color = _color;
				C1Brush brush = null;
				while (reader.Read() && reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.Name)
					{
						case "Text":
							text = ScheduleXmlHelper.ReadContent(reader);
							break;
						case "MenuCaption":
							caption = ScheduleXmlHelper.ReadContent(reader);
							break;
						case "Color":
							color = ColorHelper.GetColor(ScheduleXmlHelper.ReadString(reader));
							break;
						case "Brush":
							brush = new C1Brush(ColorHelper.GetColor(reader.GetAttribute("ForeColor")),
								ColorHelper.GetColor(reader.GetAttribute("BackColor")),
								(C1BrushStyleEnum)Enum.Parse(typeof(C1BrushStyleEnum), reader.GetAttribute("Style")));
							ScheduleXmlHelper.ReadContent(reader);
							break;
					}
				}
				if (text != _text) { Text = text; changed = true; }
				if (caption != _menuCaption) { MenuCaption = caption; changed = true; }
				if (color != _color) { Color = color; changed = true; }
				if (brush != null && (brush.Style != _brush.Style || brush.BackColor != _brush.BackColor || brush.ForeColor != _brush.ForeColor))
				{
					Brush = brush;
					changed = true;
				}
			}
			finally
			{
				if (startEdit)
					EndEdit();
			}
			return changed;
		}

		/// <summary>
		/// Writes the object to an XML writer as an element named after its type.
		/// </summary>
		public override void ToXml(XmlWriter writer)
		{
			writer.WriteStartElement(GetType().Name);
			writer.WriteAttributeString("Id", "" + Id);
			writer.WriteAttributeString("Index", Index.ToString(CultureInfo.InvariantCulture));
			if (!string.IsNullOrEmpty(_text))
				writer.WriteElementString("Text", _text);
			if (!string.IsNullOrEmpty(_menuCaption))
				writer.WriteElementString("MenuCaption", _menuCaption);
			writer.WriteElementString("Color", C1Brush.GetARGBstring(_color));
			writer.WriteStartElement("Brush");
			writer.WriteAttributeString("Style", _brush.Style.ToString());
			writer.WriteAttributeString("BackColor", C1Brush.GetARGBstring(_brush.BackColor));
			writer.WriteAttributeString("ForeColor", C1Brush.GetARGBstring(_brush.ForeColor));
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Represents a category of appointments.
	/// </summary>
	[Serializable]
	[DefaultProperty("Text")]
	public class Category : BaseObject
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Category"/> class.
		/// </summary>
		public Category()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Category"/> class with the text.
		/// </summary>
		public Category(string text)
			: base(text)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Category"/> class from serialized data.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		protected Category(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Converts numbers and "A, R, G, B" strings to colors.
	/// </summary>
	internal static class ColorHelper
	{
		/// <summary>
		/// Makes a color from 0xAARRGGBB.
		/// </summary>
		internal static Color FromUint(uint argb)
		{
			return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
		}

		/// <summary>
		/// Parses the "A, R, G, B" form written by <see cref="C1Brush.GetARGBstring"/>; a string of
		/// three parts is read as opaque "R, G, B". Anything else gives a transparent color.
		/// </summary>
		internal static Color GetColor(string argb)
		{
			if (string.IsNullOrEmpty(argb))
				return FromUint(0u);
			string[] parts = argb.Split(',');
			byte[] values = new byte[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				if (!byte.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]))
					return FromUint(0u);
			}
			if (values.Length == 4)
				return Color.FromArgb(values[0], values[1], values[2], values[3]);
			if (values.Length == 3)
				return Color.FromArgb(255, values[0], values[1], values[2]);
			return FromUint(0u);
		}
	}
}
