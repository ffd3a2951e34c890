/*
 * Design-time editor for a picture property. It offers a drop-down of the report's data fields,
 * headed by an "(Open...)" entry, or it goes straight to a file dialog when the report has no
 * fields. GetEditStyle both chooses the style and refills the shared list box, so EditValue calls
 * it first to get a current list. The list box and the editor service are static, so every
 * instance shows the same control, and the handlers close whichever drop-down was opened last.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using C1.Util.Localization;

namespace C1.TalleRen.Design
{
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PictureHolderEditor : UITypeEditor
	{
		/// <summary>
		/// Set by EditValue just before the drop-down opens; the list box handlers use it to close
		/// that drop-down.
		/// </summary>
		private static IWindowsFormsEditorService  _edSvc;
		/// <summary>
		/// Shared by all instances, as is _edSvc; the handlers are wired once, by whichever
		/// instance first built the list box, and close the service of the current drop-down.
		/// </summary>
		private static ListBox _listBox;

		public PictureHolderEditor()
		{
			// Only the first instance builds the list box and hooks its handlers, so they are
			// attached once however many editors exist.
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

			// Entry 0 is always the open-file item, so field names start at index 1; for fields
			// {"Photo","Logo"} the list is "(Open...)", "Photo", "Logo" and the style is DropDown.
			string[] fields = report._dataSource.GetDBFieldList(false);
			_listBox.Items.Clear();
			_listBox.Items.Add("(Open...)");
			if (fields != null && fields.Length > 0)
			{
				foreach (string name in fields)
					_listBox.Items.Add(name);
			}

			return (fields != null && fields.Length > 0) ? UITypeEditorEditStyle.DropDown : UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext ctx, IServiceProvider provider, object value)
		{
			if (ctx == null || ctx.Instance == null || provider == null)
				return value;

			// With no fields the result is Modal and the file dialog opens directly; a cancelled
			// dialog keeps the old value.
			UITypeEditorEditStyle style = GetEditStyle(ctx);
			if (style == UITypeEditorEditStyle.Modal)
			{
				string filename = this.GetPictureFileName();
				if (filename == null)
					return value;
				return filename;
			}
			else if (style == UITypeEditorEditStyle.DropDown)
			{
				_edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (_edSvc != null) 
				{
					// Blocks until a handler closes the drop-down; index 0 opens the file dialog,
					// a field index returns that field's name (index 2 above gives "Logo"), and -1
					// after Escape falls through to keep the value.
					_edSvc.DropDownControl(_listBox);
					if (_listBox.SelectedIndex == 0)
					{
						string filename = this.GetPictureFileName();
						if (filename == null)
							return value;
						return filename;
					}
					else if (_listBox.SelectedIndex > 0)
						return _listBox.Text;
				}
			}
			return value;
		}

		/// <summary>
		/// Display a File Open dialog to the user, so the user can select a
		/// picture.
		/// </summary>
		private string GetPictureFileName()
		{
			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				ofd.DereferenceLinks = true;    
				ofd.Title = C1Localizer.GetString("Select Unbound Image");
				ofd.Filter = C1Localizer.GetString("All Image Files|*.bmp;*.png;*.gif;*.jpg;*.dib;*.ico;*.cur;*.wmf;*.emf|Bitmaps (*.bmp;*.dib)|*.bmp;*.dib|Icons & Cursors (*.ico;*.cur)|*.ico;*.cur|Web Images (*.gif;*.jpg;*.png)|*.gif;*.jpg;*.png|Metafiles (*.wmf;*.emf)|*.wmf;*.emf|All Files (*.*)|*.*");
				// Returns null on cancel, which the callers treat as leaving the value unchanged.
				return (ofd.ShowDialog() == DialogResult.OK) ? ofd.FileName : null;
			}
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
					// Clearing the selection makes EditValue return the original value.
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
