// Stand-in for Visual Studio's WPF designer API (assembly Microsoft.Windows.Design), which cannot be had here:
// the editing model of Microsoft.Windows.Design.Model (ModelItem, ModelProperty, ModelPropertyCollection,
// ModelItemCollection, DefaultInitializer), only the members the design parts call. The designer implements
// the abstract model classes.
using System;

namespace Microsoft.Windows.Design.Model
{
	/// <summary>
	/// An object of the designed document, as the designer's model sees it.
	/// </summary>
	public abstract class ModelItem
	{
		/// <summary>The view (live instance) of the item.</summary>
		public abstract object View { get; }

		/// <summary>The item's properties by name.</summary>
		public abstract ModelPropertyCollection Properties { get; }

		/// <summary>The current value of the item: the live object it stands for.</summary>
		public abstract object GetCurrentValue();
	}

	/// <summary>
	/// The properties of a ModelItem.
	/// </summary>
	public abstract class ModelPropertyCollection
	{
		public abstract ModelProperty this[string propertyName] { get; }
	}

	/// <summary>
	/// A property of a ModelItem; setting it writes the document.
	/// </summary>
	public abstract class ModelProperty
	{
		/// <summary>Sets the property to a value, in the document.</summary>
		public abstract ModelItem SetValue(object value);

		/// <summary>The property's value as a collection of items.</summary>
		public abstract ModelItemCollection Collection { get; }
	}

	/// <summary>
	/// A collection-valued property's items.
	/// </summary>
	public abstract class ModelItemCollection
	{
		/// <summary>Adds a value to the collection, in the document.</summary>
		public abstract ModelItem Add(object value);
	}

	/// <summary>
	/// A feature that gives a newly placed item its default values.
	/// </summary>
	public abstract class DefaultInitializer
	{
		public abstract void InitializeDefaults(ModelItem item);
	}
}
