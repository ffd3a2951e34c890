// Stand-in for Visual Studio's WPF designer API (assembly Microsoft.Windows.Design), which cannot be had here:
// the metadata registration of Microsoft.Windows.Design.Metadata (IRegisterMetadata, AttributeTableBuilder,
// AttributeCallbackBuilder, AttributeTable, MetadataStore), only the members the design parts call.
// The tables keep the attributes they are given; MetadataStore adds them to the types through TypeDescriptor.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Microsoft.Windows.Design.Metadata
{
	/// <summary>
	/// Implemented by a design assembly's class that registers its metadata.
	/// </summary>
	public interface IRegisterMetadata
	{
		void Register();
	}

	/// <summary>
	/// Gives the attributes of one type when the designer first asks for them.
	/// </summary>
	public delegate void AttributeCallback(AttributeCallbackBuilder builder);

	/// <summary>
	/// Attributes of one type: on the type itself (member name null) and on its members by name.
	/// </summary>
	internal sealed class TypeAttributes
	{
		internal readonly Dictionary<string, List<Attribute>> Members = new Dictionary<string, List<Attribute>>();
		internal readonly List<AttributeCallback> Callbacks = new List<AttributeCallback>();

		internal void Add(string memberName, Attribute[] attributes)
		{
			List<Attribute> list;
			if (!Members.TryGetValue(memberName ?? string.Empty, out list))
				Members[memberName ?? string.Empty] = list = new List<Attribute>();
			list.AddRange(attributes);
		}
	}

	/// <summary>
	/// Collects attributes for types and their members; CreateTable gives them as an AttributeTable.
	/// </summary>
	public class AttributeTableBuilder
	{
		private Dictionary<Type, TypeAttributes> _types = new Dictionary<Type, TypeAttributes>();

		private TypeAttributes Get(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			TypeAttributes ta;
			if (!_types.TryGetValue(type, out ta))
				_types[type] = ta = new TypeAttributes();
			return ta;
		}

		public void AddCustomAttributes(Type type, params Attribute[] attributes)
		{
			Get(type).Add(null, attributes);
		}

		public void AddCustomAttributes(Type ownerType, string memberName, params Attribute[] attributes)
		{
			Get(ownerType).Add(memberName, attributes);
		}

		public void AddCustomAttributes(Type ownerType, DependencyProperty dp, params Attribute[] attributes)
		{
			Get(ownerType).Add(dp.Name, attributes);
		}

		public void AddCallback(Type type, AttributeCallback callback)
		{
			Get(type).Callbacks.Add(callback);
		}

		public AttributeTable CreateTable()
		{
			AttributeTable table = new AttributeTable(_types);
			_types = new Dictionary<Type, TypeAttributes>();
			return table;
		}
	}

	/// <summary>
	/// Given to an AttributeCallback: adds attributes to the callback's type and its members.
	/// </summary>
	public sealed class AttributeCallbackBuilder
	{
		private TypeAttributes _target;

		internal AttributeCallbackBuilder(TypeAttributes target)
		{
			_target = target;
		}

		public void AddCustomAttributes(params Attribute[] attributes)
		{
			_target.Add(null, attributes);
		}

		public void AddCustomAttributes(string memberName, params Attribute[] attributes)
		{
			_target.Add(memberName, attributes);
		}

		public void AddCustomAttributes(DependencyProperty dp, params Attribute[] attributes)
		{
			_target.Add(dp.Name, attributes);
		}
	}

	/// <summary>
	/// The attributes made by an AttributeTableBuilder. Callbacks run the first time a type's attributes are asked for.
	/// </summary>
	public sealed class AttributeTable
	{
		private Dictionary<Type, TypeAttributes> _types;

		internal AttributeTable(Dictionary<Type, TypeAttributes> types)
		{
			_types = types;
		}

		/// <summary>The types this table has attributes for.</summary>
		public IEnumerable<Type> AttributedTypes
		{
			get { return _types.Keys; }
		}

		private TypeAttributes Resolve(Type type)
		{
			TypeAttributes ta;
			if (!_types.TryGetValue(type, out ta))
				return null;
			lock (ta)
			{
				if (ta.Callbacks.Count > 0)
				{
					AttributeCallback[] callbacks = ta.Callbacks.ToArray();
					ta.Callbacks.Clear();
					AttributeCallbackBuilder cb = new AttributeCallbackBuilder(ta);
					foreach (AttributeCallback callback in callbacks)
						callback(cb);
				}
			}
			return ta;
		}

		/// <summary>The attributes given to the type itself.</summary>
		public IEnumerable<object> GetCustomAttributes(Type type)
		{
			return GetCustomAttributes(type, null);
		}

		/// <summary>The attributes given to a member of the type.</summary>
		public IEnumerable<object> GetCustomAttributes(Type ownerType, string memberName)
		{
			TypeAttributes ta = Resolve(ownerType);
			List<Attribute> list;
			if (ta != null && ta.Members.TryGetValue(memberName ?? string.Empty, out list))
				return list.ToArray();
			return new object[0];
		}
	}

	/// <summary>
	/// Holds the registered attribute tables and adds their attributes to the types through TypeDescriptor.
	/// </summary>
	public static class MetadataStore
	{
		private static readonly List<AttributeTable> _tables = new List<AttributeTable>();

		public static void AddAttributeTable(AttributeTable table)
		{
			if (table == null)
				throw new ArgumentNullException("table");
			lock (_tables)
				_tables.Add(table);
			foreach (Type type in table.AttributedTypes)
				TypeDescriptor.AddProvider(new TableProvider(TypeDescriptor.GetProvider(type), table), type);
		}

		/// <summary>
		/// Adds one table's attributes to the descriptions of a type and of its properties. TypeDescriptor asks the
		/// provider of a base type for its derived types too; what is registered on a base type applies to them.
		/// </summary>
		private sealed class TableProvider : TypeDescriptionProvider
		{
			private AttributeTable _table;

			public TableProvider(TypeDescriptionProvider parent, AttributeTable table)
				: base(parent)
			{
				_table = table;
			}

			public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
			{
				return new TableDescriptor(base.GetTypeDescriptor(objectType, instance), _table, objectType);
			}
		}

		private sealed class TableDescriptor : CustomTypeDescriptor
		{
			private AttributeTable _table;
			private Type _type;

			public TableDescriptor(ICustomTypeDescriptor parent, AttributeTable table, Type type)
				: base(parent)
			{
				_table = table;
				_type = type;
			}

			public override AttributeCollection GetAttributes()
			{
				List<Attribute> attrs = new List<Attribute>();
				for (Type t = _type; t != null; t = t.BaseType)
					foreach (Attribute a in _table.GetCustomAttributes(t))
						attrs.Add(a);
				return AttributeCollection.FromExisting(base.GetAttributes(), attrs.ToArray());
			}

			public override PropertyDescriptorCollection GetProperties()
			{
				return Merge(base.GetProperties());
			}

			public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
			{
				return Merge(base.GetProperties(attributes));
			}

			private PropertyDescriptorCollection Merge(PropertyDescriptorCollection props)
			{
				PropertyDescriptor[] result = new PropertyDescriptor[props.Count];
				for (int i = 0; i < props.Count; i++)
				{
					List<Attribute> attrs = new List<Attribute>();
					for (Type t = _type; t != null; t = t.BaseType)
						foreach (Attribute a in _table.GetCustomAttributes(t, props[i].Name))
							attrs.Add(a);
					result[i] = attrs.Count == 0 ? props[i] : TypeDescriptor.CreateProperty(_type, props[i], attrs.ToArray());
				}
				return new PropertyDescriptorCollection(result);
			}
		}
	}
}
