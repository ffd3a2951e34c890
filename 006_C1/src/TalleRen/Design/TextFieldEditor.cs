/*
 * Design-time editor for a field's text. It shows a drop-down of data-field names headed by
 * "(Script Editor...)", or the report's expression dialog directly when there are no fields.
 * GetEditStyle refills the shared static list box and EditValue calls it first. A chosen name
 * replaces the text, while the first entry hands the current text to EditExpression.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace C1.TalleRen.Design
{
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class TextFieldEditor : UITypeEditor
	{
		// static instances
		private static IWindowsFormsEditorService _edSvc;
		private static ListBox _listBox;

		public TextFieldEditor()
		{
			if (_listBox == null)
			{
				_listBox = new ListBox();
				_listBox.BorderStyle = BorderStyle.None;
				_listBox.Click += new EventHandler(_listBox_Click);
				//changed from keydown to keypress because Toolbox window was 
				//grabbing the trapped keys
				_listBox.KeyPress += new KeyPressEventHandler(_listBox_KeyPress);
			}
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext ctx)
		{
			TalleRen report = Util.GetReport(ctx);
			if (report == null)
				return UITypeEditorEditStyle.None;
			// Index 0 is the script-editor entry, so field k of the list lands at index k+1.
			string[] fields = report._dataSource.GetDBFieldList(true);
			_listBox.Items.Clear();
			_listBox.Items.Add("(Script Editor...)");
			if (fields != null && fields.Length > 0)
			{
				foreach (string name in fields)
					_listBox.Items.Add(name);
			}
			return (fields != null && fields.Length > 0) ? UITypeEditorEditStyle.DropDown : UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext ctx, IServiceProvider provider, object value)
		{
			if (provider == null)
				return value;
			TalleRen report = Util.GetReport(ctx);
			if (report == null)
				return value;
			UITypeEditorEditStyle style = GetEditStyle(ctx);
			if (style == UITypeEditorEditStyle.Modal)
			{
				//call ExpressionDialog
				return report.EditExpression(report, value as string);
			}
			else if (style == UITypeEditorEditStyle.DropDown)
			{
				_edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (_edSvc != null) 
				{
					_edSvc.DropDownControl(_listBox);
					// Cleared once the drop-down has closed, so list box events from then on close
					// nothing.
					_edSvc = null;
					// Index 0 goes to the expression dialog, an index above 0 takes the field
					// name, and -1 (after Escape) keeps the value.
					if (_listBox.SelectedIndex == 0)
						return report.EditExpression(report, value as string);
					else if (_listBox.SelectedIndex > 0)
						value = _listBox.Text;
				}
			}
			return value;
		}

		private void _listBox_Click(object sender, EventArgs e)
		{
			if (_edSvc != null)
				_edSvc.CloseDropDown();
		}

		private void _listBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			switch (e.KeyChar)
			{
				case (char)(int)Keys.Escape:
					// With no selection, EditValue returns the value unchanged.
					_listBox.SelectedIndex = -1;
					if (_edSvc != null)
						_edSvc.CloseDropDown();
					break;
				case (char)(int)Keys.Return:
					if (_edSvc != null)
						_edSvc.CloseDropDown();
					break;
				default:
					break;
			}
		}
	}
}
