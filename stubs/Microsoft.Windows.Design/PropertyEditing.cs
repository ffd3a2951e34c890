// Stand-in for Visual Studio's WPF designer API (assembly Microsoft.Windows.Design), which cannot be had here:
// the property window types of Microsoft.Windows.Design.PropertyEditing (PropertyOrder, PropertyOrderAttribute,
// NewItemTypesAttribute, PropertyValueEditor, ExtendedPropertyValueEditor, PropertyValue, PropertyEntry,
// CategoryEditor), only the members the design parts call. The designer implements the abstract classes.
using System;
using System.Windows;

namespace Microsoft.Windows.Design.PropertyEditing
{
	/// <summary>
	/// A place in the property window's order, relative to another place.
	/// </summary>
	public sealed class PropertyOrder
	{
		private PropertyOrder _reference;
		private int _offset;

		private PropertyOrder(PropertyOrder reference, int offset)
		{
			_reference = reference;
			_offset = offset;
		}

		public static readonly PropertyOrder Early = new PropertyOrder(null, -1);
		public static readonly PropertyOrder Default = new PropertyOrder(null, 0);

		public static PropertyOrder CreateBefore(PropertyOrder reference)
		{
			return new PropertyOrder(reference, -1);
		}

		public static PropertyOrder CreateAfter(PropertyOrder reference)
		{
			return new PropertyOrder(reference, 1);
		}
	}

	/// <summary>
	/// Gives a property its place in the property window.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public sealed class PropertyOrderAttribute : Attribute
	{
		private PropertyOrder _order;

		public PropertyOrderAttribute(PropertyOrder order)
		{
			_order = order;
		}

		public PropertyOrder Order
		{
			get { return _order; }
		}
	}

	/// <summary>
	/// The types the property window offers for new items of a collection property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true)]
	public sealed class NewItemTypesAttribute : Attribute
	{
		private Type[] _types;

		public NewItemTypesAttribute(params Type[] types)
		{
			_types = types;
		}

		public Type[] Types
		{
			get { return _types; }
		}
	}

	/// <summary>
	/// An editor of a property value, shown inline in the property window.
	/// </summary>
	public class PropertyValueEditor
	{
		public DataTemplate InlineEditorTemplate { get; set; }
	}

	/// <summary>
	/// A property value editor with an extended (popup or pinned) view besides the inline one.
	/// </summary>
	public class ExtendedPropertyValueEditor : PropertyValueEditor
	{
	}

	/// <summary>
	/// The value of a property, as the property window edits it.
	/// </summary>
	public abstract class PropertyValue
	{
		public abstract object Value { get; set; }
		public abstract string StringValue { get; set; }
	}

	/// <summary>
	/// A property shown in the property window.
	/// </summary>
	public abstract class PropertyEntry
	{
		public abstract PropertyValue PropertyValue { get; }
	}

	/// <summary>
	/// An editor of a whole category of the property window.
	/// </summary>
	public abstract class CategoryEditor
	{
		public abstract bool ConsumesProperty(PropertyEntry propertyEntry);
		public abstract DataTemplate EditorTemplate { get; }
		public abstract object GetImage(Size desiredSize);
		public abstract string TargetCategory { get; }
	}
}
