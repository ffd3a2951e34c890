using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Windows.Design.PropertyEditing;

namespace C1.WPF.C1DataGrid.Design
{
	/// <summary>
	/// Puts a property into a category of the designer's property window.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class CategoryTagAttribute : CategoryAttribute
	{
		public CategoryTagAttribute(string category)
			: base(category)
		{
		}
	}

	/// <summary>
	/// The editor that the grid's metadata names for the grid as a whole (EditorAttribute on
	/// C1DataGrid).
	/// </summary>
	public class DataGridEditor
	{
	}

	/// <summary>
	/// Inline editor of the grid's Theme: an editable box bound to the property's value text (the
	/// theme's name).
	/// </summary>
	public class ThemesPropertyEditor : PropertyValueEditor
	{
		public ThemesPropertyEditor()
		{
			InlineEditorTemplate = GridStyleEditor.CreateComboTemplate();
		}
	}

	/// <summary>
	/// Inline editor of the grid's Style and ChildGridStyle: an editable box bound to the property's
	/// value text (a resource reference such as a style key).
	/// </summary>
	public class GridStyleEditor : PropertyValueEditor
	{
		public GridStyleEditor()
		{
			InlineEditorTemplate = CreateComboTemplate();
		}

		/// <summary>
		/// An editable combo box whose text is the edited PropertyValue's StringValue.
		/// </summary>
		internal static DataTemplate CreateComboTemplate()
		{
			FrameworkElementFactory combo = new FrameworkElementFactory(typeof(ComboBox));
			combo.SetValue(ComboBox.IsEditableProperty, true);
			Binding binding = new Binding("StringValue");
			binding.Mode = BindingMode.TwoWay;
			binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
			combo.SetBinding(ComboBox.TextProperty, binding);
			DataTemplate template = new DataTemplate();
			template.VisualTree = combo;
			return template;
		}
	}
}
