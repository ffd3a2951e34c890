using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;

namespace C1.FenleVel.Design
{
	/// <summary>
	/// Drop-down list of the form classes a string property can name: "(none)" and every
	/// non-abstract class, found by the designer's type discovery, that derives from the base form
	/// class given by <see cref="DropDownFormClassNameEditor.GetBaseFormClassNameEx"/>.
	/// </summary>
	internal class FormClassNameListControl : DropDownEditorControlBase
	{
		private readonly ListBox _list;
		private string _value;

		public FormClassNameListControl()
		{
			_list = new ListBox();
			_list.Dock = DockStyle.Fill;
			_list.BorderStyle = BorderStyle.None;
			_list.IntegralHeight = false;
			_list.Click += new EventHandler(list_Click);
			_list.KeyDown += new KeyEventHandler(list_KeyDown);
			Controls.Add(_list);
			Height = 120;
		}

		/// <summary>
		/// Fills the list with the classes derived from the base class the property's editor
		/// names; the current name is selected.
		/// </summary>
		private void Fill()
		{
			PropertyDescriptor pd = TypeDescriptorContext != null ? TypeDescriptorContext.PropertyDescriptor : null;
			DropDownFormClassNameEditor editor = pd != null ? pd.GetEditor(typeof(UITypeEditor)) as DropDownFormClassNameEditor : null;
			string baseClassName = editor != null ? editor.GetBaseFormClassName(TypeDescriptorContext, ServiceProvider) : null;
			BeginUpdate();
			try
			{
				_list.Items.Clear();
				_list.Items.Add(DropDownFormClassNameEditor.c_None);
				foreach (string name in DropDownFormClassNameEditor.GetFormClassNames(ServiceProvider, baseClassName))
					_list.Items.Add(name);
				int index = string.IsNullOrEmpty(_value) ? 0 : _list.Items.IndexOf(_value);
				if (index < 0)
					index = _list.Items.Add(_value);
				_list.SelectedIndex = index;
			}
			finally
			{
				EndUpdate();
			}
		}

		public override object Value
		{
			get { return _value; }
			set
			{
				_value = value as string;
				// The base editor sets the services and the context before the value.
				Fill();
			}
		}

		private void Accept()
		{
			if (UpdateLocked || _list.SelectedIndex < 0)
				return;
			_value = _list.SelectedIndex == 0 ? string.Empty : (string)_list.SelectedItem;
			CloseDropDown();
		}

		private void list_Click(object sender, EventArgs e)
		{
			Accept();
		}

		private void list_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
				Accept();
		}
	}

	/// <summary>
	/// Editor of a property that holds the name of a form class: a drop-down list of the classes
	/// derived from the base form class of the property.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class DropDownFormClassNameEditor : DropDownEditorBase
	{
		internal const string c_None = "(none)";

		protected override Type GetControlType()
		{
			return typeof(FormClassNameListControl);
		}

		/// <summary>
		/// Returns the full name of the class the listed form classes must derive from.
		/// </summary>
		protected abstract string GetBaseFormClassNameEx(ITypeDescriptorContext context, IServiceProvider provider, object instance);

		/// <summary>
		/// The base class of the edited property, for the drop-down list.
		/// </summary>
		internal string GetBaseFormClassName(ITypeDescriptorContext context, IServiceProvider provider)
		{
			return GetBaseFormClassNameEx(context, provider, context != null ? context.Instance : null);
		}

		/// <summary>
		/// Lists the full names, sorted, of the non-abstract classes known to the designer that
		/// derive from the named base class (the base class itself included when it is not
		/// abstract).
		/// </summary>
		internal static List<string> GetFormClassNames(IServiceProvider provider, string baseClassName)
		{
			List<string> result = new List<string>();
			if (provider == null || string.IsNullOrEmpty(baseClassName))
				return result;
			ITypeDiscoveryService discovery = provider.GetService(typeof(ITypeDiscoveryService)) as ITypeDiscoveryService;
			if (discovery == null)
				return result;
			ICollection types = discovery.GetTypes(typeof(Form), false);
			Type baseType = null;
			foreach (Type t in types)
			{
				if (t.FullName == baseClassName)
				{
					baseType = t;
					break;
				}
			}
			if (baseType == null)
				baseType = Type.GetType(baseClassName, false);
			if (baseType == null)
				return result;
			foreach (Type t in types)
			{
				if (!t.IsAbstract && baseType.IsAssignableFrom(t) && !result.Contains(t.FullName))
					result.Add(t.FullName);
			}
			result.Sort(StringComparer.Ordinal);
			return result;
		}
	}
}
