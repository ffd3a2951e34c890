using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace C1.TalleRen.Design
{
	/// <summary>
	/// Opens a dialog with a property grid on the edited object (the report's
	/// <see cref="DataSource"/> or <see cref="Layout"/>); changes apply as they are made.
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class ObjectEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext ctx)
		{
			return (ctx != null && ctx.Instance != null) ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
		}

		public override object EditValue(ITypeDescriptorContext ctx, IServiceProvider provider, object value)
		{
			if (value == null || ctx == null)
				return value;

			ctx.OnComponentChanging();
			using (Form dlg = new Form())
			using (PropertyGrid grid = new PropertyGrid())
			using (Button btnClose = new Button())
			{
				dlg.Text = ctx.PropertyDescriptor != null ? ctx.PropertyDescriptor.DisplayName : value.GetType().Name;
				dlg.FormBorderStyle = FormBorderStyle.SizableToolWindow;
				dlg.StartPosition = FormStartPosition.CenterParent;
				dlg.ShowInTaskbar = false;
				dlg.ClientSize = new Size(360, 420);

				btnClose.Text = "Close";
				btnClose.DialogResult = DialogResult.OK;
				btnClose.Dock = DockStyle.Bottom;
				grid.Dock = DockStyle.Fill;
				grid.SelectedObject = value;
				dlg.Controls.Add(grid);
				dlg.Controls.Add(btnClose);
				dlg.AcceptButton = btnClose;
				dlg.CancelButton = btnClose;
				dlg.ShowDialog();
			}
			ctx.OnComponentChanged();
			return value;
		}
	}

	/// <summary>
	/// Edits the report's <see cref="DataSource"/> (connection string, record source, filter...).
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class DataSourceEditor : ObjectEditor
	{
	}

	/// <summary>
	/// Edits the report's <see cref="Layout"/> (paper, margins, columns...).
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class LayoutEditor : ObjectEditor
	{
	}
}
