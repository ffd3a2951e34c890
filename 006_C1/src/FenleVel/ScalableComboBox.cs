/*
 * Implements a zoomable combo box that a painter draws, with a text box and a drop-down button
 * inside the control and a borderless topmost form holding an owner-drawn list box as the
 * drop-down list. Init creates the button and the drop-down form before the base initialization
 * runs. UpdateLayout splits the client area between the text box and the button, and
 * ShowDropDownForm places the popup on screen below or above the control. The list box owns the
 * items and the selected index. A lock counter on it keeps selection changes made in code from
 * writing back through UpdateValue. The Text and SelectedIndex setters raise OnValueChanged, and
 * so does UpdateValue in DropDownList style.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Util.Win;

namespace C1.FenleVel
{
	[ToolboxItem(false)]
	internal class ScalableComboBox : ScalableTextControl
	{
		private DropDownButton _button;
		private DropDownForm _dropDownForm;
		/// <summary>
		/// int.MinValue means no width was set, and the drop-down then uses the control's current
		/// width; a width that was set is unscaled and is multiplied by ZoomFactor when the
		/// drop-down is shown.
		/// </summary>
		private int _dropDownWidth = int.MinValue;
		/// <summary>
		/// Caps how many rows the drop-down shows before it scrolls; ShowDropDownForm still uses at
		/// least one row when there are no items.
		/// </summary>
		private int _maxDropDownItem = 8;
		private ComboBoxStyle _dropDownStyle = ComboBoxStyle.DropDown;

		public ScalableComboBox()
		{
		}

		/// <summary>
		/// The list box lives inside the drop-down form, so this can only be used once Init has
		/// created that form.
		/// </summary>
		private DropDownForm.DropDownListBox ListBox
		{
			get { return _dropDownForm.ListBox; }
		}

		/// <summary>
		/// The button width is the system vertical scroll bar width times ZoomFactor, rounded; the
		/// button takes the full height of the content area, flush with its right edge, and the
		/// edit area is narrowed by the same width. For example, a 17-pixel scroll bar at zoom 2
		/// gives a 34-pixel button.
		/// </summary>
		protected void GetRectangles(out Rectangle textBoxBounds, out Rectangle buttonBounds)
		{
			Rectangle r = Painter.GetTextBoxContentAreaBounds(ClientRectangle, ZoomFactor);

			buttonBounds = new Rectangle();
			buttonBounds.Width = Utils.Round(SystemInformation.VerticalScrollBarWidth * ZoomFactor);
			buttonBounds.Height = r.Height;
			buttonBounds.X = r.Right - buttonBounds.Width;
			buttonBounds.Y = r.Top;

			textBoxBounds = Painter.GetComboBoxEditAreaBounds(ClientRectangle, ZoomFactor);
			textBoxBounds.Width -= buttonBounds.Width;
		}

		/// <summary>
		/// BeginUpdate and EndUpdate bracket the whole setup, and base.Init runs last, so it finds
		/// the button and the drop-down form already created.
		/// </summary>
		protected override void Init()
		{
			BeginUpdate();
			try
			{
				_button = new DropDownButton(this);
				_button.Parent = this;
				RegisterControl(_button);

				_dropDownForm = new DropDownForm(this);

				base.Init();
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Unregisters and disposes the button, then disposes the drop-down form, which disposes
		/// its list box; the null checks let repeated calls pass.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (_button != null)
			{
				UnregisterControl(_button);

				_button.Dispose();
				_button = null;
			}
			if (_dropDownForm != null)
			{
				_dropDownForm.Dispose();
				_dropDownForm = null;
			}
		}

		/// <summary>
		/// Both the split from GetRectangles and the list row height depend on ZoomFactor and the
		/// font, so both are recomputed here.
		/// </summary>
		protected override void UpdateLayout()
		{
			Rectangle textBoxBounds;
			Rectangle buttonBounds;
			GetRectangles(out textBoxBounds, out buttonBounds);

			_button.SetBounds(buttonBounds.X, buttonBounds.Y, buttonBounds.Width, buttonBounds.Height);
			TextBox.SetBounds(textBoxBounds, ZoomFactor);
			ListBox.ItemHeight = ListBox.GetHeightOfItem();
			Refresh();
		}

		/// <summary>
		/// Alt+Up or Alt+Down toggles the drop-down; events already handled are ignored, and other
		/// keys are left alone.
		/// </summary>
		protected override void ProcessKeyDown(KeyEventArgs e)
		{
			if (e.Handled)
				return;
			
			if (e.Modifiers == Keys.Alt)
			{
				if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
				{
					e.Handled = true;
					if (_dropDownForm == null || !_dropDownForm.Visible)
						ShowDropDownForm();
					else
						CloseDropDownForm();
				}
			}
		}

		/// <summary>
		/// Colors equal to the defaults are passed as Color.Empty so the painter picks its own; the
		/// text drawn is the selected item's text, and the flag tells the painter whether the style
		/// is DropDownList.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle textBoxBounds;
			Rectangle buttonBounds;
			GetRectangles(out textBoxBounds, out buttonBounds);

			Painter.DrawComboBox(
				Handle, e.Graphics, ClientRectangle, State,
				BackColor == DefaultBackColor ? Color.Empty : BackColor,
				ForeColor == DefaultForeColor ? Color.Empty : ForeColor,
				SelectedIndexText, Font, textBoxBounds, _dropDownStyle == ComboBoxStyle.DropDownList, ZoomFactor);
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);

			if (ListBox != null)
				ListBox.BackColor = BackColor;
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);

			if (ListBox != null)
				ListBox.ForeColor = ForeColor;
		}

		/// <summary>
		/// In DropDownList style the text box is hidden, so a click anywhere on the control focuses
		/// it and opens the list.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (_dropDownStyle == ComboBoxStyle.DropDownList)
			{
				Focus();
				ShowDropDownForm();
			}
			base.OnMouseDown(e);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			_button.Enabled = Enabled;
			base.OnEnabledChanged(e);
		}

		protected override string GetValue()
		{
			return Text;
		}

		/// <summary>
		/// A non-string value becomes null, which matches no item and clears the selection through
		/// the Text setter.
		/// </summary>
		protected override void SetValue(object value)
		{
			Text = value as string;
		}

		/// <summary>
		/// Returns at once when ReadOnly. The height is the visible row count, clamped to between 1
		/// and MaxDropDownItem, times the row height plus 2 pixels; for example, 20 items,
		/// MaxDropDownItem 8 and 18-pixel rows give 8 * 18 + 2 = 146.
		/// </summary>
		internal void ShowDropDownForm()
		{
			if (ReadOnly)
				return;
			
			int dropDownFormWidth = _dropDownWidth == int.MinValue ?
				Size.Width : Utils.Round(_dropDownWidth * ZoomFactor);
			int x = Math.Max(1, Math.Min(MaxDropDownItem, Items.Count));
			int dropDownFormHeight = x * ListBox.GetHeightOfItem() + 2;

			// With more than one monitor, the whole virtual screen is the limit; otherwise the
			// primary working area is.
			Rectangle screen;
			if (SystemInformation.MonitorCount > 1)
				screen = SystemInformation.VirtualScreen;
			else
				screen = SystemInformation.WorkingArea;

			// Starts at the control's bottom-left corner, converted from parent to screen
			// coordinates.
			Point pt = new Point(Location.X, Bottom);
			pt = Parent.PointToScreen(pt);

			// On the right, the popup is shifted left by exactly the overflow. At the bottom, it
			// is moved above the control so that its bottom edge meets the control's top; for
			// example, a control bottom at Y 1000 with a 146-pixel popup on a 1040-pixel screen
			// puts the popup top at 1000 - Height - 146.
			if (pt.X + dropDownFormWidth > screen.Right)
				pt.X -= pt.X + dropDownFormWidth - screen.Right;
			if (pt.Y + dropDownFormHeight > screen.Bottom)
				pt.Y = pt.Y - Height - dropDownFormHeight;

			// In DropDown style, the first row whose text equals the typed text is preselected;
			// the lock keeps this from running UpdateValue. With no match, the previous selection
			// stays.
			ListBox.BeginUpdateSelectedIndex();
			try
			{
				if (_dropDownStyle == ComboBoxStyle.DropDown)
				{
					for (int i = 0; i < Items.Count; i++)
					{
						if (Items[i].ToString() == TextBox.Text)
						{
							ListBox.SelectedIndex = i;
							break;
						}
					}
				}
			}
			finally
			{
				ListBox.EndUpdateSelectedIndex();
			}

			_dropDownForm.SetBounds(pt.X, pt.Y, dropDownFormWidth, dropDownFormHeight);
			_dropDownForm.Show();

			// NOTE:
			// If scale is changed, size of the DropDownForm is changed too by Form.ApplyAutoScaling method.
			// Hence, we should re-calculate it.
			_dropDownForm.SetBounds(pt.X, pt.Y, dropDownFormWidth, dropDownFormHeight);

			// If the selected row lies beyond the first screenful, the list scrolls so that row is
			// the last one visible; with 8 rows and SelectedIndex 12, TopIndex becomes 5, showing
			// rows 5 to 12.
			if (ListBox.SelectedIndex >= 0 && ListBox.SelectedIndex >= x)
				ListBox.TopIndex = ListBox.SelectedIndex - x + 1;

			if (_dropDownStyle == ComboBoxStyle.DropDownList)
				Refresh();
		}

		/// <summary>
		/// The form is hidden, not disposed, so ShowDropDownForm can show it again; focus goes back
		/// to the text box.
		/// </summary>
		internal void CloseDropDownForm()
		{
			if (_dropDownForm == null)
				return;
			_dropDownForm.Hide();
			TextBox.Focus();
			Refresh();
		}

		/// <summary>
		/// Copies the selected item's text into the text box; only in DropDownList style does this
		/// method raise OnValueChanged itself.
		/// </summary>
		internal void UpdateValue()
		{
			if (ListBox.SelectedIndex >= 0 && ListBox.SelectedIndex < Items.Count)
			{
				TextBox.Text = Items[ListBox.SelectedIndex].ToString();
				if (_dropDownStyle == ComboBoxStyle.DropDownList)
					OnValueChanged();
				Refresh();
			}
		}

		/// <summary>
		/// Measures with throwaway standard controls. The height is a ComboBox's preferred height
		/// for the text and font. The width is a Fixed3D TextBox's preferred width plus the scroll
		/// bar width for the button, or 24 pixels plus that width when the text is null or empty.
		/// </summary>
		public static Size GetAutoSize(string text, Font font)
		{
			Size r = new Size();
			using (ComboBox comboBox = new ComboBox())
			{
				comboBox.Text = text;
				comboBox.Font = font;

				Size size = comboBox.PreferredSize;
				r.Height = size.Height;
			}

			if (text == null || text.Length <= 0)
				r.Width = 24 + SystemInformation.VerticalScrollBarWidth;
			else
			{
				using (TextBox textBox = new TextBox())
				{
					textBox.Text = text;
					textBox.Font = font;
					textBox.BorderStyle = BorderStyle.Fixed3D;
					r.Width = textBox.PreferredSize.Width + SystemInformation.VerticalScrollBarWidth;
				}
			}

			return r;
		}

		#region DropDownButton class

		/// <summary>
		/// Button that cannot be selected or tabbed to, drawn by the combo box's painter at its
		/// zoom; pressing it focuses the combo box, and clicking it opens the drop-down.
		/// </summary>
		private class DropDownButton : Button
		{
			private ScalableComboBox _comboBox;
			private bool _pushed;

			public DropDownButton(ScalableComboBox comboBox)
			{
				_comboBox = comboBox;
				base.TabStop = false;
				SetStyle(ControlStyles.Selectable, false);
				SetStyle(ControlStyles.UserPaint, true);
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				_comboBox.Painter.DrawComboBoxButton(Handle, e.Graphics, ClientRectangle, State, _comboBox.ZoomFactor);
			}

			protected override void OnClick(EventArgs e)
			{
				_comboBox.ShowDropDownForm();
				base.OnClick(e);
			}

			protected override void OnMouseDown(MouseEventArgs mevent)
			{
				_pushed = true;
				_comboBox.Focus();
				base.OnMouseDown(mevent);
			}

			protected override void OnMouseUp(MouseEventArgs mevent)
			{
				_pushed = false;
				base.OnMouseUp(mevent);
			}

			/// <summary>
			/// Without a window handle this reports Normal; otherwise it combines Pushed while the
			/// mouse is held, Hot while the cursor is over it and Disabled when disabled.
			/// </summary>
			protected ControlStateEnum State
			{
				get
				{
					if (!IsHandleCreated)
						return ControlStateEnum.Normal;

					ControlStateEnum state = ControlStateEnum.Normal;
					if (_pushed)
						state |= ControlStateEnum.Pushed;
					if (ScalableControlsUtils.IsControlUnderMouse(this))
						state |= ControlStateEnum.Hot;
					if (!Enabled)
						state |= ControlStateEnum.Disabled;

					return state;
				}
			}
		}

		#endregion

		#region DropDownForm class

		/// <summary>
		/// Borderless, topmost form kept out of the taskbar, which ShowDropDownForm places by hand.
		/// KeyPreview lets it see keys before the list box does, and losing activation closes it,
		/// so activating another window dismisses the list.
		/// </summary>
		private class DropDownForm : Form
		{
			private ScalableComboBox _comboBox;
			private DropDownListBox _listBox;

			public DropDownForm(ScalableComboBox comboBox)
			{
				_comboBox = comboBox;

				TopMost = true;
				FormBorderStyle = FormBorderStyle.None;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.Manual;
				KeyPreview = true;

				_listBox = new DropDownListBox(this);
				_listBox.Parent = this;
			}

			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);

				if (_listBox != null)
				{
					_listBox.Dispose();
					_listBox = null;
				}
			}

			protected override void OnActivated(EventArgs e)
			{
				if (_comboBox != null)
				{
					Form f = _comboBox.FindForm();
					Win32.SendMessage(f.Handle, 0x0086, (IntPtr)1, IntPtr.Zero);
				}
				base.OnActivated(e);
			}

			protected override void OnDeactivate(EventArgs e)
			{
				if (_comboBox != null)
				{
					_comboBox.CloseDropDownForm();
				}
				base.OnDeactivate(e);
			}

			/// <summary>
			/// The base handler runs first. Alt+Up, Alt+Down and Escape close the list without
			/// changing the value; Enter or Space first commits the highlighted row through
			/// UpdateValue and then closes.
			/// </summary>
			protected override void OnKeyDown(KeyEventArgs e)
			{
				base.OnKeyDown(e);

				if (e.Modifiers == Keys.Alt)
				{
					if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
					{
						e.Handled = true;
						if (_comboBox != null)
							_comboBox.CloseDropDownForm();
						return;
					}
				}

				if (e.Modifiers == Keys.None)
				{
					if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
					{
						e.Handled = true;
						if (_comboBox != null)
						{
							_comboBox.UpdateValue();
							_comboBox.CloseDropDownForm();
						}
						return;
					}
				}

				if (e.Modifiers == Keys.None && e.KeyCode == Keys.Escape)
				{
					e.Handled = true;
					if (_comboBox != null)
						_comboBox.CloseDropDownForm();
				}
			}

			public ScalableComboBox ComboBox
			{
				get { return _comboBox; }
			}

			public DropDownListBox ListBox
			{
				get { return _listBox; }
			}

			#region DropDownListBox class

			/// <summary>
			/// Owner-drawn list that fills the form. The lock counter separates selection set in
			/// code (hover tracking, preselection, the SelectedIndex and Text setters) from other
			/// changes, which go to UpdateValue.
			/// </summary>
			public class DropDownListBox : ListBox
			{
				private DropDownForm _owner;
				private int _updateSelectedIndexLockCount;

				public DropDownListBox(DropDownForm owner)
				{
					_owner = owner;
					BackColor = ComboBox.BackColor;
					ForeColor = ComboBox.ForeColor;
					BorderStyle = BorderStyle.FixedSingle;
					Dock = DockStyle.Fill;
					// Lets the list take exactly the height ShowDropDownForm computes instead of a
					// whole number of rows.
					IntegralHeight = false;
					DrawMode = DrawMode.OwnerDrawFixed;
					ItemHeight = GetHeightOfItem();
				}

				protected override void OnSelectedIndexChanged(EventArgs e)
				{
					if (UpdateSelectedItemLocked)
						return;
					ComboBox.UpdateValue();
					base.OnSelectedIndexChanged(e);
				}

				protected override void OnMouseUp(MouseEventArgs e)
				{
					ComboBox.CloseDropDownForm();
					base.OnMouseUp(e);
				}

				/// <summary>
				/// The row under the cursor is Y / row height + TopIndex; for example, Y 40 with
				/// 18-pixel rows and TopIndex 3 gives row 5. Rows out of range return before the
				/// base handler runs, and the lock keeps hovering from changing the value.
				/// </summary>
				protected override void OnMouseMove(MouseEventArgs e)
				{
					int i = e.Y / GetHeightOfItem() + TopIndex;
					if (i < 0 || i >= Items.Count)
						return;

					BeginUpdateSelectedIndex();
					try
					{
						SelectedIndex = i;
					}
					finally
					{
						EndUpdateSelectedIndex();
					}

					base.OnMouseMove(e);
				}

				/// <summary>
				/// The font size is the combo box's font size times ZoomFactor, so the rows match
				/// the zoomed control; text is indented 3 pixels and centered vertically in the
				/// row.
				/// </summary>
				protected override void OnDrawItem(DrawItemEventArgs e)
				{
					e.DrawBackground();

					using (SolidBrush foreBrush = new SolidBrush(e.ForeColor))
					{
						using (Font font = new Font(e.Font.FontFamily,
							(float)(ComboBox.Font.Size * ComboBox.ZoomFactor), e.Font.Style, e.Font.Unit, e.Font.GdiCharSet))
						{
							if (e.Index >= 0 && e.Index < Items.Count)
							{
								string text = Items[e.Index].ToString();
								SizeF stringSize = e.Graphics.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
								PointF pt = new PointF(e.Bounds.Left + 3, e.Bounds.Top + (e.Bounds.Height - stringSize.Height) / 2);
								e.Graphics.DrawString(text, font, foreBrush, pt);
							}
						}
					}

					base.OnDrawItem(e);
				}

				/// <summary>
				/// True while any BeginUpdateSelectedIndex lacks its matching End call; counting
				/// lets locks nest.
				/// </summary>
				protected bool UpdateSelectedItemLocked
				{
					get { return _updateSelectedIndexLockCount != 0; }
				}

				/// <summary>
				/// The typographic height of a sample string in the combo box font, times the zoom
				/// and rounded, plus 4 pixels of padding.
				/// </summary>
				internal int GetHeightOfItem()
				{
					using (Graphics g = CreateGraphics())
					{
						SizeF size = g.MeasureString("Wg", ComboBox.Font, PointF.Empty, StringFormat.GenericTypographic);
						return Utils.Round(size.Height * ComboBox.ZoomFactor) + 4;
					}
				}

				internal void BeginUpdateSelectedIndex()
				{
					_updateSelectedIndexLockCount++;
				}

				internal void EndUpdateSelectedIndex()
				{
					_updateSelectedIndexLockCount--;
				}

				public DropDownForm Owner
				{
					get { return _owner; }
				}

				public ScalableComboBox ComboBox
				{
					get { return _owner.ComboBox; }
				}
			}

			#endregion
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Focus on any part (text box, list or button) counts as focus of the combo box.
		/// </summary>
		public override bool Focused
		{
			get
			{
				if (base.Focused)
					return true;
				if (TextBox != null && TextBox.Focused)
					return true;
				if (ListBox != null && ListBox.Focused)
					return true;
				if (_button != null && _button.Focused)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Returns the set width unscaled, or the current control width when none is set.
		/// </summary>
		public int DropDownWidth
		{
			get
			{
				if (_dropDownWidth != int.MinValue)
					return _dropDownWidth;
				return Size.Width;
			}
			set { _dropDownWidth = value; }
		}

		public int MaxDropDownItem
		{
			get { return _maxDropDownItem; }
			set { _maxDropDownItem = value; }
		}

		/// <summary>
		/// Zero is replaced by DropDown. Only DropDownList makes the control itself selectable and
		/// hides the text box; in DropDown style, focus moves into the text box if the control had
		/// it.
		/// </summary>
		public ComboBoxStyle DropDownStyle
		{
			get { return _dropDownStyle; }
			set
			{
				if (value == 0) //0 is invalid value, so set to defalult value DropDown
					value = ComboBoxStyle.DropDown;

				if (_dropDownStyle == value)
					return;
				_dropDownStyle = value;

				SetStyle(ControlStyles.Selectable, _dropDownStyle == ComboBoxStyle.DropDownList);
				TextBox.Visible = _dropDownStyle == ComboBoxStyle.DropDown;
				if (TextBox.Visible && Focused)
					TextBox.Focus();

				Refresh();
			}
		}

		public ListBox.ObjectCollection Items
		{
			get { return ListBox.Items; }
		}

		/// <summary>
		/// An unchanged value returns before the range check; otherwise only -1 (no selection)
		/// through Items.Count - 1 is accepted. The lock stops UpdateValue, so DropDown style
		/// copies the text here, and ValueChanged is raised once in either style.
		/// </summary>
		public int SelectedIndex
		{
			get { return ListBox.SelectedIndex; }
			set
			{
				if (ListBox.SelectedIndex == value)
					return;
				if (value < -1 || value >= Items.Count)	
					throw new ArgumentOutOfRangeException("SelectedIndex");

				ListBox.BeginUpdateSelectedIndex();
				try
				{
					ListBox.SelectedIndex = value;
				}
				finally
				{
					ListBox.EndUpdateSelectedIndex();
				}

				if (_dropDownStyle == ComboBoxStyle.DropDown)
					TextBox.Text = SelectedIndexText;

				Refresh();
				OnValueChanged();
			}
		}

		/// <summary>
		/// Empty when nothing is selected.
		/// </summary>
		public string SelectedIndexText
		{
			get
			{
				if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
					return Items[SelectedIndex].ToString();
				return string.Empty;
			}
		}

		/// <summary>
		/// Setting selects the first item whose ToString equals the value, or clears the selection
		/// if none matches, yet always stores the value in the text box and raises ValueChanged; so
		/// in DropDownList style an unmatched value reads back as an empty string.
		/// </summary>
		public string Text
		{
			get
			{
				if (_dropDownStyle == ComboBoxStyle.DropDown)
					return TextBox.Text;
				return SelectedIndexText;
			}
			set
			{
				int index = -1;

				for (int i = 0; i < Items.Count; i++)
				{
					if (Items[i].ToString() == value)
					{
						index = i;
						break;
					}
				}

				ListBox.BeginUpdateSelectedIndex();
				try
				{
					ListBox.SelectedIndex = index;
				}
				finally
				{
					ListBox.EndUpdateSelectedIndex();
				}

				TextBox.Text = value;
				OnValueChanged();
			}
		}

		#endregion
	}
}
