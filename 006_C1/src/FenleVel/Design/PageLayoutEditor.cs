using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace C1.FenleVel.Design
{
	/// <summary>
	/// Drop-down of a page layout property: "(none)" clears the property (the document's default
	/// layout applies), "(new)" assigns a new page layout, whose settings are then edited as the
	/// property's sub-properties. An existing layout is kept when "(new)" is chosen again.
	/// </summary>
	internal class PageLayoutListControl : DropDownEditorControlBase
	{
		internal const string c_None = "(none)";
		internal const string c_New = "(new)";

		private readonly ListBox _list;
		private object _value;

		public PageLayoutListControl()
		{
			_list = new ListBox();
			_list.Dock = DockStyle.Fill;
			_list.BorderStyle = BorderStyle.None;
			_list.IntegralHeight = false;
			_list.Items.Add(c_None);
			_list.Items.Add(c_New);
			_list.Click += new EventHandler(list_Click);
			_list.KeyDown += new KeyEventHandler(list_KeyDown);
			Controls.Add(_list);
			Height = 2 * _list.ItemHeight + 4;
		}

		public override object Value
		{
			get { return _value; }
			set
			{
				_value = value;
				BeginUpdate();
				try
				{
					_list.SelectedIndex = value == null ? 0 : 1;
				}
				finally
				{
					EndUpdate();
				}
			}
		}

		private void Accept()
		{
			if (UpdateLocked || _list.SelectedIndex < 0)
				return;
			if (_list.SelectedIndex == 0)
			{
				_value = null;
			}
			else if (_value == null)
			{
				// The new layout is of the property's own type.
				PropertyDescriptor pd = TypeDescriptorContext != null ? TypeDescriptorContext.PropertyDescriptor : null;
				if (pd != null)
					_value = Activator.CreateInstance(pd.PropertyType);
			}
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
	/// Editor of the page layout properties of a document (FirstPage, LastPage, EvenPages,
	/// OddPages, PageLayout): sets a new layout or clears it.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PageLayoutEditor : DropDownEditorBase
	{
		protected override Type GetControlType()
		{
			return typeof(PageLayoutListControl);
		}
	}
}
