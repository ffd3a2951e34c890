/*
 * Lets a property grid edit an alignment value through a drop-down grid of buttons. Each concrete
 * editor supplies a static table of rows, and the base EditValue turns every entry into a
 * fixed-size button at its row and column, highlighting the one equal to the current value. A
 * click stores the button's Tag as the result and closes the drop-down; closing it any other way
 * returns the incoming value unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace C1.TalleRen.Design
{
	/// <summary>
	/// Drop-down editor showing the values of an alignment enumeration as a grid of buttons laid
	/// out like the positions they stand for; a click picks the value.
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class AlignEditorBase : UITypeEditor
	{
		/// <summary>
		/// The rows of values shown in the grid.
		/// </summary>
		internal abstract object[][] Rows { get; }

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext ctx)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext ctx, IServiceProvider provider, object value)
		{
			// Without the editor service there is no drop-down to host the panel, so the value is
			// returned as it came.
			IWindowsFormsEditorService edSvc = provider == null ? null
				: (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc == null)
				return value;

			object[][] rows = Rows;
			const int w = 84, h = 24;
			// Starts as the current value so that dismissing the drop-down without a click keeps
			// it.
			object result = value;
			using (Panel panel = new Panel())
			{
				int cols = 0;
				for (int r = 0; r < rows.Length; r++)
				{
					// Rows may differ in length, so the panel width follows the longest one; the
					// text table's rows of 4, 4, 4 and 1 give 4 columns, a 336 by 96 pixel panel.
					cols = Math.Max(cols, rows[r].Length);
					for (int c = 0; c < rows[r].Length; c++)
					{
						Button btn = new Button();
						btn.Text = rows[r][c].ToString();
						btn.Tag = rows[r][c];
						btn.Bounds = new Rectangle(c * w, r * h, w, h);
						btn.FlatStyle = FlatStyle.Flat;
						if (rows[r][c].Equals(value))
							btn.BackColor = SystemColors.Highlight;
						btn.Click += delegate(object sender, EventArgs e)
						{
							result = ((Button)sender).Tag;
							edSvc.CloseDropDown();
						};
						panel.Controls.Add(btn);
					}
				}
				panel.Size = new Size(cols * w, rows.Length * h);
				// DropDownControl returns only after the drop-down closes, so result already holds
				// any clicked value here.
				edSvc.DropDownControl(panel);
			}
			return result;
		}
	}

	/// <summary>
	/// Edits a <see cref="FieldAlignEnum"/> value.
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class TextAlignEditor : AlignEditorBase
	{
		/// <summary>
		/// The last row holds the single value that is not a position.
		/// </summary>
		static object[][] _rows = new object[][]
		{
			new object[] { FieldAlignEnum.LeftTop, FieldAlignEnum.CenterTop, FieldAlignEnum.RightTop, FieldAlignEnum.JustTop },
			new object[] { FieldAlignEnum.LeftMiddle, FieldAlignEnum.CenterMiddle, FieldAlignEnum.RightMiddle, FieldAlignEnum.JustMiddle },
			new object[] { FieldAlignEnum.LeftBottom, FieldAlignEnum.CenterBottom, FieldAlignEnum.RightBottom, FieldAlignEnum.JustBottom },
			new object[] { FieldAlignEnum.General },
		};

		internal override object[][] Rows
		{
			get { return _rows; }
		}
	}

	/// <summary>
	/// Edits a <see cref="PictureAlignEnum"/> value.
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PictureAlignEditor : AlignEditorBase
	{
		/// <summary>
		/// The last row holds the modes that are not positions.
		/// </summary>
		static object[][] _rows = new object[][]
		{
			new object[] { PictureAlignEnum.LeftTop, PictureAlignEnum.CenterTop, PictureAlignEnum.RightTop },
			new object[] { PictureAlignEnum.LeftMiddle, PictureAlignEnum.CenterMiddle, PictureAlignEnum.RightMiddle },
			new object[] { PictureAlignEnum.LeftBottom, PictureAlignEnum.CenterBottom, PictureAlignEnum.RightBottom },
			new object[] { PictureAlignEnum.Clip, PictureAlignEnum.Zoom, PictureAlignEnum.Stretch, PictureAlignEnum.Tile },
		};

		internal override object[][] Rows
		{
			get { return _rows; }
		}
	}
}
