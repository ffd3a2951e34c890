using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using C1.Util.Localization;

namespace C1.C1Schedule
{
	/// <summary>
	/// A storage that belongs to a <see cref="C1ScheduleStorage"/>.
	/// </summary>
	internal interface IStorageOwner
	{
		C1ScheduleStorage ScheduleStorage { get; }
	}

	/// <summary>
	/// Connects a property of a storage object with a field of the data source.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class MappingInfo
	{
		private string _propertyName;
		private string _mappingName;
		private bool _required;
		internal EventHandler Changed;

		internal MappingInfo(string propertyName, bool required)
		{
			_propertyName = propertyName;
			_required = required;
			_mappingName = string.Empty;
		}

		/// <summary>
		/// Gets the name of the object property this mapping fills.
		/// </summary>
		[Browsable(false)]
		public string PropertyName
		{
			get { return _propertyName; }
		}

		/// <summary>
		/// Gets or sets the name of the data source field bound to the property.
		/// </summary>
		[DefaultValue("")]
		public string MappingName
		{
			get { return _mappingName; }
			set
			{
				value = value ?? string.Empty;
				if (_mappingName != value)
				{
					_mappingName = value;
					if (Changed != null)
						Changed(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property must be mapped for the storage to bind.
		/// </summary>
		[Browsable(false)]
		public bool Required
		{
			get { return _required; }
		}

		/// <summary>
		/// Gets a value indicating whether a data source field is set.
		/// </summary>
		[Browsable(false)]
		public bool IsMapped
		{
			get { return _mappingName.Length > 0; }
		}

		/// <summary>
		/// Returns the mapping name.
		/// </summary>
		public override string ToString()
		{
			return _mappingName;
		}
	}

	/// <summary>
	/// The set of mappings of a storage; every storage maps the Id or Index key.
	/// </summary>
	/// <typeparam name="T">The type of the storage objects.</typeparam>
	public class MappingCollectionBase<T> : Collection<MappingInfo>
		where T : BasePersistableObject
	{
		private MappingInfo _idMapping;
		private MappingInfo _indexMapping;

		/// <summary>
		/// Initializes a new instance of the <see cref="MappingCollectionBase{T}"/> class.
		/// </summary>
		public MappingCollectionBase()
		{
			_idMapping = AddMapping("Id", false);
			_indexMapping = AddMapping("Index", false);
		}

		internal MappingInfo AddMapping(string propertyName, bool required)
		{
			MappingInfo mi = new MappingInfo(propertyName, required);
			mi.Changed += delegate(object sender, EventArgs e)
			{
				if (MappingsChanged != null)
					MappingsChanged(this, e);
			};
			Add(mi);
			return mi;
		}

		/// <summary>
		/// Occurs when a mapping name changes.
		/// </summary>
		internal event EventHandler MappingsChanged;

		/// <summary>
		/// Gets the mapping of the <see cref="BasePersistableObject.Id"/> property (a Guid field).
		/// </summary>
		[LocalizedDescription("Mappings.IdMapping", "Mapping for the Id property (Guid field).")]
		public MappingInfo IdMapping
		{
			get { return _idMapping; }
		}

		/// <summary>
		/// Gets the mapping of the <see cref="BasePersistableObject.Index"/> property (an integer field).
		/// </summary>
		[LocalizedDescription("Mappings.IndexMapping", "Mapping for the Index property (integer field).")]
		public MappingInfo IndexMapping
		{
			get { return _indexMapping; }
		}

		/// <summary>
		/// Gets a value indicating whether the storage can be bound: the Id or the Index key and
		/// every required property is mapped.
		/// </summary>
		internal bool IsValid
		{
			get
			{
				if (!_idMapping.IsMapped && !_indexMapping.IsMapped)
					return false;
				foreach (MappingInfo mi in this)
				{
					if (mi.Required && !mi.IsMapped)
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Copies the mapped fields of a data source item into the object.
		/// </summary>
		internal virtual void ReadObject(T obj, object row, PropertyDescriptorCollection fields)
		{
			object value;
			if (TryGet(_idMapping, row, fields, out value))
				obj.SetId(ToGuid(value));
			if (TryGet(_indexMapping, row, fields, out value))
				obj.SetIndex(Convert.ToInt32(value, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Copies the object into the mapped fields of a data source item.
		/// </summary>
		internal virtual void WriteObject(T obj, object row, PropertyDescriptorCollection fields)
		{
			Set(_idMapping, row, fields, obj.Id);
			// A data source that generates the Index key keeps it.
			if (obj.Index >= 0)
				Set(_indexMapping, row, fields, obj.Index);
		}

		internal static bool TryGet(MappingInfo mi, object row, PropertyDescriptorCollection fields, out object value)
		{
			value = null;
			if (!mi.IsMapped)
				return false;
			PropertyDescriptor pd = fields.Find(mi.MappingName, true);
			if (pd == null)
				return false;
			value = pd.GetValue(row);
			return value != null && value != DBNull.Value;
		}

		internal static void Set(MappingInfo mi, object row, PropertyDescriptorCollection fields, object value)
		{
			if (!mi.IsMapped)
				return;
			PropertyDescriptor pd = fields.Find(mi.MappingName, true);
			if (pd == null || pd.IsReadOnly)
				return;
			Type type = Nullable.GetUnderlyingType(pd.PropertyType) ?? pd.PropertyType;
			if (value != null && !type.IsInstanceOfType(value))
			{
				if (type == typeof(Guid))
					value = ToGuid(value);
				else if (type == typeof(string))
					value = Convert.ToString(value, CultureInfo.InvariantCulture);
				else if (typeof(IConvertible).IsAssignableFrom(type) && value is IConvertible)
					value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			object old = pd.GetValue(row);
			if (!object.Equals(old, value))
				pd.SetValue(row, value);
		}

		internal static Guid ToGuid(object value)
		{
			if (value is Guid)
				return (Guid)value;
			if (value is byte[])
				return new Guid((byte[])value);
			return new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// The mappings of labels, statuses, resources and contacts: text, menu caption and color.
	/// </summary>
	/// <typeparam name="T">The type of the storage objects.</typeparam>
	public class BaseObjectMappingCollection<T> : MappingCollectionBase<T>
		where T : BaseObject
	{
		private MappingInfo _textMapping;
		private MappingInfo _captionMapping;
		private MappingInfo _colorMapping;

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseObjectMappingCollection{T}"/> class.
		/// </summary>
		public BaseObjectMappingCollection()
		{
			_textMapping = AddMapping("Text", true);
			_captionMapping = AddMapping("MenuCaption", false);
			_colorMapping = AddMapping("Color", false);
		}

		/// <summary>
		/// Gets the mapping of the Text property (a string field).
		/// </summary>
		[LocalizedDescription("Mappings.TextMapping", "Mapping for the Text property (string field).")]
		public MappingInfo TextMapping
		{
			get { return _textMapping; }
		}

		/// <summary>
		/// Gets the mapping of the MenuCaption property (a string field).
		/// </summary>
		[LocalizedDescription("Mappings.CaptionMapping", "Mapping for the MenuCaption property (string field).")]
		public MappingInfo CaptionMapping
		{
			get { return _captionMapping; }
		}

		/// <summary>
		/// Gets the mapping of the Color property (a string field in "A, R, G, B" form, or an integer ARGB field).
		/// </summary>
		[LocalizedDescription("Mappings.ColorMapping", "Mapping for the Color property.")]
		public MappingInfo ColorMapping
		{
			get { return _colorMapping; }
		}

		internal override void ReadObject(T obj, object row, PropertyDescriptorCollection fields)
		{
			base.ReadObject(obj, row, fields);
			object value;
			if (TryGet(_textMapping, row, fields, out value))
				obj.Text = Convert.ToString(value, CultureInfo.InvariantCulture);
			if (TryGet(_captionMapping, row, fields, out value))
				obj.MenuCaption = Convert.ToString(value, CultureInfo.InvariantCulture);
			if (TryGet(_colorMapping, row, fields, out value))
			{
				string s = value as string;
				obj.SetColor(s != null ? ColorHelper.GetColor(s) : ColorHelper.FromUint(unchecked((uint)Convert.ToInt64(value, CultureInfo.InvariantCulture))));
			}
		}

		internal override void WriteObject(T obj, object row, PropertyDescriptorCollection fields)
		{
			base.WriteObject(obj, row, fields);
			Set(_textMapping, row, fields, obj.Text);
			Set(_captionMapping, row, fields, obj.MenuCaption);
			if (_colorMapping.IsMapped)
			{
				PropertyDescriptor pd = fields.Find(_colorMapping.MappingName, true);
				if (pd != null && pd.PropertyType == typeof(string))
					Set(_colorMapping, row, fields, C1Brush.GetARGBstring(obj.Color));
				else
					Set(_colorMapping, row, fields, (int)(((uint)obj.Color.A << 24) | ((uint)obj.Color.R << 16) | ((uint)obj.Color.G << 8) | obj.Color.B));
			}
		}
	}

	/// <summary>
	/// The mappings of categories.
	/// </summary>
	public class CategoryMappingCollection : BaseObjectMappingCollection<Category>
	{
	}

	/// <summary>
	/// The mappings of appointments: subject, body, location, start, end, all-day flag and the
	/// other properties kept as XML in one field.
	/// </summary>
	public class AppointmentMappingCollection : MappingCollectionBase<Appointment>
	{
		private MappingInfo _subject;
		private MappingInfo _body;
		private MappingInfo _location;
		private MappingInfo _start;
		private MappingInfo _end;
		private MappingInfo _allDay;
		private MappingInfo _properties;

		/// <summary>
		/// Initializes a new instance of the <see cref="AppointmentMappingCollection"/> class.
		/// </summary>
		public AppointmentMappingCollection()
		{
			_subject = AddMapping("Subject", false);
			_body = AddMapping("Body", false);
			_location = AddMapping("Location", false);
			_start = AddMapping("Start", true);
			_end = AddMapping("End", true);
			_allDay = AddMapping("AllDayEvent", false);
			_properties = AddMapping("AppointmentProperties", false);
		}

		/// <summary>
		/// Gets the mapping of the Subject property (a string field).
		/// </summary>
		public MappingInfo Subject { get { return _subject; } }
		/// <summary>
		/// Gets the mapping of the Body property (a string field).
		/// </summary>
		public MappingInfo Body { get { return _body; } }
		/// <summary>
		/// Gets the mapping of the Location property (a string field).
		/// </summary>
		public MappingInfo Location { get { return _location; } }
		/// <summary>
		/// Gets the mapping of the Start property (a DateTime field).
		/// </summary>
		public MappingInfo Start { get { return _start; } }
		/// <summary>
		/// Gets the mapping of the End property (a DateTime field).
		/// </summary>
		public MappingInfo End { get { return _end; } }
		/// <summary>
		/// Gets the mapping of the AllDayEvent property (a bool field).
		/// </summary>
		public MappingInfo AllDayEvent { get { return _allDay; } }
		/// <summary>
		/// Gets the mapping of the other appointment properties (a string field holding XML).
		/// </summary>
		public MappingInfo AppointmentProperties { get { return _properties; } }

		internal override void ReadObject(Appointment app, object row, PropertyDescriptorCollection fields)
		{
			base.ReadObject(app, row, fields);
			object value;
			if (TryGet(_properties, row, fields, out value))
			{
				string xml = Convert.ToString(value, CultureInfo.InvariantCulture);
				if (xml.Length > 0)
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(xml);
					app.ReadPropsFromNode(doc.DocumentElement);
				}
			}
			if (TryGet(_subject, row, fields, out value))
				app.SetSubjectIfChanged(Convert.ToString(value, CultureInfo.InvariantCulture));
			if (TryGet(_body, row, fields, out value))
				app.SetBodyIfChanged(Convert.ToString(value, CultureInfo.InvariantCulture));
			if (TryGet(_location, row, fields, out value))
				app.SetLocationIfChanged(Convert.ToString(value, CultureInfo.InvariantCulture));
			CalendarInfo info = app.ParentCollection != null ? app.ParentCollection.CalendarInfo : null;
			DateTime start = app.Start;
			if (TryGet(_start, row, fields, out value))
			{
				start = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
				if (info != null && info.DateTimeKind == DateTimeKind.Utc)
					start = DateTime.SpecifyKind(start, DateTimeKind.Utc).ToLocalTime();
				app.SetStartIfChanged(start);
			}
			if (TryGet(_end, row, fields, out value))
			{
				DateTime end = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
				if (info != null && info.DateTimeKind == DateTimeKind.Utc)
					end = DateTime.SpecifyKind(end, DateTimeKind.Utc).ToLocalTime();
				if (end >= start)
					app.SetEndIfChanged(end);
			}
			if (TryGet(_allDay, row, fields, out value) && Convert.ToBoolean(value, CultureInfo.InvariantCulture) != app.AllDayEvent)
				app.AllDayEvent = !app.AllDayEvent;
		}

		internal override void WriteObject(Appointment app, object row, PropertyDescriptorCollection fields)
		{
			base.WriteObject(app, row, fields);
			Set(_subject, row, fields, app.Subject);
			Set(_body, row, fields, app.Body);
			Set(_location, row, fields, app.Location);
			CalendarInfo info = app.ParentCollection != null ? app.ParentCollection.CalendarInfo : null;
			bool utc = info != null && info.DateTimeKind == DateTimeKind.Utc;
			Set(_start, row, fields, utc ? info.ConvertToUtcTime(app.Start) : app.Start);
			Set(_end, row, fields, utc ? info.ConvertToUtcTime(app.End) : app.End);
			Set(_allDay, row, fields, app.AllDayEvent);
			if (_properties.IsMapped)
			{
				StringBuilder sb = new StringBuilder();
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
				using (XmlWriter writer = XmlWriter.Create(sb, settings))
					app.WritePropsToXml(writer);
				Set(_properties, row, fields, sb.ToString());
			}
		}
	}

	/// <summary>
	/// The base class for the storages: keeps a collection of objects and, when a data source is
	/// set, binds it to that source through the mappings.
	/// </summary>
	/// <typeparam name="T">The type of the storage objects.</typeparam>
	/// <typeparam name="M">The type of the mapping collection.</typeparam>
	[DesignerCategory("Data")]
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	public class BaseStorage<T, M> : Component, IStorageOwner
		where T : BasePersistableObject, new()
		where M : MappingCollectionBase<T>, new()
	{
		private C1ScheduleStorage _scheduleStorage;
		private BaseCollection<T> _objects;
		private M _mappings;
		private object _dataSource;
		private string _dataMember;
		private IList _list;
		private PropertyDescriptorCollection _fields;
		private RowCollectionAdapter _adapter;
		private bool _syncing;

		internal BaseStorage(C1ScheduleStorage scheduleStorage)
		{
			_scheduleStorage = scheduleStorage;
			_mappings = new M();
			// Mappings set after the data source bind it then.
			_mappings.MappingsChanged += delegate
			{
				if (_dataSource != null)
					Bind();
			};
			_dataMember = string.Empty;
			_adapter = new RowCollectionAdapter();
		}

		/// <summary>
		/// Gets the <see cref="C1ScheduleStorage"/> that owns this storage.
		/// </summary>
		[Browsable(false)]
		public C1ScheduleStorage ScheduleStorage
		{
			get { return _scheduleStorage; }
		}

		/// <summary>
		/// Gets the collection of objects of the storage.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal BaseCollection<T> Objects
		{
			get { return _objects; }
			set
			{
				if (_objects != null)
					_objects.CollectionChanged -= objects_CollectionChanged;
				_objects = value;
				if (_objects != null)
					_objects.CollectionChanged += objects_CollectionChanged;
			}
		}

		/// <summary>
		/// Gets the mappings between object properties and data source fields.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[LocalizedDescription("Storage.Mappings", "The mappings between object properties and data source fields.")]
		public M Mappings
		{
			get { return _mappings; }
		}

		/// <summary>
		/// Gets or sets the data source the storage is bound to.
		/// </summary>
		[DefaultValue(null)]
		[AttributeProvider(typeof(IListSource))]
		[LocalizedDescription("Storage.DataSource", "The data source the storage is bound to.")]
		public object DataSource
		{
			get { return _dataSource; }
			set
			{
				if (_dataSource != value)
				{
					_dataSource = value;
					Bind();
				}
			}
		}

		/// <summary>
		/// Gets or sets the list of the data source the storage is bound to.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Storage.DataMember", "The list of the data source the storage is bound to.")]
		public string DataMember
		{
			get { return _dataMember; }
			set
			{
				value = value ?? string.Empty;
				if (_dataMember != value)
				{
					_dataMember = value;
					Bind();
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the storage is bound to a data source.
		/// </summary>
		[Browsable(false)]
		public bool BoundMode
		{
			get { return _list != null; }
		}

		/// <summary>
		/// Occurs when a change of the storage has been written to the data source.
		/// </summary>
		internal event DataSourceItemSynchronizedEventHandler ItemSynchronized;

		/// <summary>
		/// Reloads the objects from the data source.
		/// </summary>
		/// <param name="metadataChanged">True if the fields of the data source changed.</param>
		public void ResetBindings(bool metadataChanged)
		{
			if (metadataChanged || _list == null)
				Bind();
			else
				Reload();
		}

		private void Bind()
		{
			IBindingList old = _list as IBindingList;
			if (old != null)
				old.ListChanged -= list_ListChanged;
			else if (_list is INotifyCollectionChanged)
				((INotifyCollectionChanged)_list).CollectionChanged -= list_CollectionChanged;
			_list = null;
			_fields = null;
			IList list = ResolveList(_dataSource, _dataMember);
			if (list == null || !_mappings.IsValid)
			{
				_adapter.LoadRows(null);
				return;
			}
			_list = list;
			ITypedList typed = list as ITypedList;
			_fields = typed != null ? typed.GetItemProperties(null) : TypeDescriptor.GetProperties(ListItemType(list));
			IBindingList bl = list as IBindingList;
			if (bl != null)
				bl.ListChanged += list_ListChanged;
			else if (list is INotifyCollectionChanged)
				((INotifyCollectionChanged)list).CollectionChanged += list_CollectionChanged;
			Reload();
		}

		private static IList ResolveList(object source, string member)
		{
			IListSource ls = source as IListSource;
			IList list = ls != null ? ls.GetList() : source as IList;
			if (list == null)
				return null;
			if (member.Length > 0)
			{
				ITypedList typed = list as ITypedList;
				PropertyDescriptor pd = typed != null ? typed.GetItemProperties(null).Find(member, true) : null;
				if (pd == null || list.Count == 0)
					return null;
				return pd.GetValue(list[0]) as IList;
			}
			return list;
		}

		private void Reload()
		{
			if (_list == null || _objects == null)
				return;
			_syncing = true;
			try
			{
				_objects.Clear();
				_adapter.LoadRows(_list);
				List<T> items = new List<T>();
				for (int i = 0; i < _list.Count; i++)
				{
					T obj = CreateObject(_list[i]);
					_adapter.AssignItem(obj, _adapter.GetRow(i));
					items.Add(obj);
				}
				_objects.AddRange(items.ToArray());
			}
			finally
			{
				_syncing = false;
			}
		}

		private T CreateObject(object row)
		{
			T obj = new T();
			Appointment app = obj as Appointment;
			if (app != null)
				app.ParentCollection = _objects as AppointmentCollection;
			obj.BeginEdit();
			_mappings.ReadObject(obj, row, _fields);
			obj.EndEdit();
			return obj;
		}

		private void list_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (_syncing)
				return;
			if (e.ListChangedType == ListChangedType.Reset || e.ListChangedType == ListChangedType.PropertyDescriptorChanged
				|| e.ListChangedType == ListChangedType.PropertyDescriptorAdded || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted)
			{
				if (e.ListChangedType != ListChangedType.Reset)
					_fields = ((ITypedList)_list).GetItemProperties(null);
				Reload();
				return;
			}
			_syncing = true;
			try
			{
				bool onlyAdd;
				CollectionItemRow row = _adapter.ApplyListChange(e, _list, out onlyAdd);
				if (row == null)
					return;
				switch (e.ListChangedType)
				{
					case ListChangedType.ItemAdded:
						if (row.GetItem() == null)
						{
							T added = CreateObject(_list[e.NewIndex]);
							_adapter.AssignItem(added, row);
							_objects.Add(added);
						}
						break;
					case ListChangedType.ItemChanged:
						T changed = (T)row.GetItem();
						if (changed == null)
						{
							changed = CreateObject(_list[e.NewIndex]);
							_adapter.AssignItem(changed, row);
							_objects.Add(changed);
						}
						else
						{
							changed.BeginEdit();
							_mappings.ReadObject(changed, _list[e.NewIndex], _fields);
							Appointment app = changed as Appointment;
							if (app != null)
								app.MarkNeedsCommit();
							changed.EndEdit();
						}
						break;
					case ListChangedType.ItemDeleted:
						T deleted = (T)row.GetItem();
						if (deleted != null)
							_objects.Remove(deleted);
						break;
				}
			}
			finally
			{
				_syncing = false;
			}
		}

		// A list that reports its changes only as collection changes is read again.
		private void list_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (!_syncing)
				Reload();
		}

		private void objects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (_syncing || _list == null)
				return;
			_syncing = true;
			try
			{
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
						foreach (T obj in e.NewItems)
							AddToSource(obj);
						break;
					case NotifyCollectionChangedAction.Remove:
						foreach (T obj in e.OldItems)
							RemoveFromSource(obj);
						break;
					case NotifyCollectionChangedAction.Replace:
						foreach (T obj in e.OldItems)
						{
							if (!e.NewItems.Contains(obj))
								RemoveFromSource(obj);
						}
						foreach (T obj in e.NewItems)
						{
							int index = FindRow(obj);
							if (index < 0)
								AddToSource(obj);
							else
							{
								WriteRow(obj, _list[index]);
								OnItemSynchronized(obj, SynchronizationActionEnum.Changed);
							}
						}
						break;
					case NotifyCollectionChangedAction.Reset:
						while (_list.Count > 0)
							_list.RemoveAt(_list.Count - 1);
						_adapter.LoadRows(null);
						foreach (T obj in _objects)
							AddToSource(obj);
						break;
				}
			}
			finally
			{
				_syncing = false;
			}
		}

		private int FindRow(T obj)
		{
			for (int i = 0; i < _list.Count; i++)
			{
				CollectionItemRow row = _adapter.GetRow(i);
				if (row != null && row.GetItem() == obj)
					return i;
			}
			return -1;
		}

		private void AddToSource(T obj)
		{
			IBindingList bl = _list as IBindingList;
			object item;
			if (bl != null && bl.AllowNew)
				item = bl.AddNew();
			else
			{
				item = Activator.CreateInstance(ListItemType(_list));
				_list.Add(item);
			}
			WriteRow(obj, item);
			// A key the data source generates is taken back.
			object key;
			if (obj.Index < 0 && MappingCollectionBase<T>.TryGet(_mappings.IndexMapping, item, _fields, out key))
				obj.SetIndex(Convert.ToInt32(key, CultureInfo.InvariantCulture));
			int index = _list.IndexOf(item);
			if (index >= 0)
				_adapter.AssignItem(obj, _adapter.ApplyListChange(new ListChangedEventArgs(ListChangedType.ItemAdded, index), _list));
			OnItemSynchronized(obj, SynchronizationActionEnum.Added);
		}

		private static Type ListItemType(IList list)
		{
			foreach (Type it in list.GetType().GetInterfaces())
			{
				if (it.IsGenericType && it.GetGenericTypeDefinition() == typeof(IList<>))
					return it.GetGenericArguments()[0];
			}
			return list.Count > 0 ? list[0].GetType() : typeof(object);
		}

		private void RemoveFromSource(T obj)
		{
			int index = FindRow(obj);
			if (index < 0)
				return;
			_list.RemoveAt(index);
			_adapter.ApplyListChange(new ListChangedEventArgs(ListChangedType.ItemDeleted, index), _list);
			OnItemSynchronized(obj, SynchronizationActionEnum.Deleted);
		}

		private void WriteRow(T obj, object item)
		{
			IEditableObject editable = item as IEditableObject;
			if (editable != null)
				editable.BeginEdit();
			_mappings.WriteObject(obj, item, _fields);
			if (editable != null)
				editable.EndEdit();
		}

		private void OnItemSynchronized(T obj, SynchronizationActionEnum action)
		{
			if (ItemSynchronized != null)
				ItemSynchronized(this, new ItemSynchronizedEventArgs(obj, action));
		}

		/// <summary>
		/// Releases the data source and the objects.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				IBindingList bl = _list as IBindingList;
				if (bl != null)
					bl.ListChanged -= list_ListChanged;
				else if (_list is INotifyCollectionChanged)
					((INotifyCollectionChanged)_list).CollectionChanged -= list_CollectionChanged;
				_list = null;
				_dataSource = null;
				Objects = null;
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Provides data for the event raised when a change has been written to the data source.
	/// </summary>
	public class ItemSynchronizedEventArgs : EventArgs
	{
		private object _item;
		private SynchronizationActionEnum _action;

		/// <summary>
		/// Initializes a new instance of the <see cref="ItemSynchronizedEventArgs"/> class.
		/// </summary>
		public ItemSynchronizedEventArgs(object item, SynchronizationActionEnum action)
		{
			_item = item;
			_action = action;
		}

		/// <summary>
		/// Gets the storage object that was written.
		/// </summary>
		public object Item
		{
			get { return _item; }
		}

		/// <summary>
		/// Gets the action written to the data source.
		/// </summary>
		public SynchronizationActionEnum Action
		{
			get { return _action; }
		}
	}

	/// <summary>
	/// Represents a storage used for appointments.
	/// </summary>
	public class AppointmentStorage : BaseStorage<Appointment, AppointmentMappingCollection>
	{
		internal AppointmentStorage(C1ScheduleStorage storage, ReminderCollection reminders, StatusCollection statuses,
			LabelCollection labels, CategoryCollection categories, ResourceCollection resources,
			ContactCollection contacts, CalendarInfo info, ActionCollection actions)
			: base(storage)
		{
			// The cast in Appointments depends on this AppointmentCollection.
			this.Objects = new AppointmentCollection(this, reminders, statuses, labels, categories, resources, contacts, info, actions);
		}

		/// <summary>
		/// Gets the AppointmentCollection object containing all appointments.
		/// </summary>
		[LocalizedDescription("Storage.Appointments", "The collection of appointments.")]
		[ParenthesizePropertyName(true)]
		public AppointmentCollection Appointments
		{
			get { return (AppointmentCollection)Objects; }
		}
	}
}
