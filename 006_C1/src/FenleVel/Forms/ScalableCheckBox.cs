/*
 * A Windows Forms check box that draws itself through a painter chosen by its forms style and
 * scales by a zoom factor. It exposes its checked state as a generic value. Mouse presses and a
 * held Space key set a pushed flag, which joins focus, hover, enabled and check state in the State
 * flags handed to the painter on each paint. Clicks toggle Checked in OnClick unless ReadOnly is
 * set, and each change of Checked raises ValueChanged, which the IValueProvider event forwards to.
 * SetBounds with a zoom factor stores the factor before resizing so later paints use it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.FenleVel.Forms
{
	[ToolboxItem(false)]
	internal class ScalableCheckBox : CheckBox, IValueProvider, IScalableControl
	{
		int _updateLockCount = 0;

		bool _pushed = false;

		FormsStyleEnum _formsStyle;
		CheckMarkStyleEnum _checkMarkStyle;
		bool _readOnly;
		double _zoomFactor = 1;

		public ScalableCheckBox()
			: base()
		{
			// UserPaint with AllPaintingInWmPaint makes OnPaint do all of the drawing, with no
			// separate background erase step.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			// Built-in toggling is off because OnClick toggles Checked itself, which is what lets
			// ReadOnly block a change.
			AutoCheck = false;
		}

		protected void BeginUpdate()
		{
			_updateLockCount++;
		}

		protected void EndUpdate()
		{
			_updateLockCount--;
		}

		protected override void OnKeyDown(KeyEventArgs kevent)
		{
			// KeyData carries the key together with its modifiers, so a match on Keys.Space alone
			// is only a bare Space press; the pushed look lasts while the key is held.
			if (kevent.KeyData == Keys.Space && kevent.Modifiers == Keys.None)
			{
				_pushed = true;
				Invalidate();
			}

			base.OnKeyDown(kevent);
		}

		protected override void OnKeyUp(KeyEventArgs kevent)
		{
			if (kevent.KeyData == Keys.Space && kevent.Modifiers == Keys.None)
			{
				_pushed = false;
				Invalidate();
			}

			base.OnKeyUp(kevent);
		}

		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			// Any mouse button sets the pushed look and its release clears it; Invalidate repaints
			// with the Pushed flag updated.
			_pushed = true;
			Invalidate();

			base.OnMouseDown(mevent);
		}

		protected override void OnMouseUp(MouseEventArgs mevent)
		{
			_pushed = false;
			Invalidate();

			base.OnMouseUp(mevent);
		}

		#region forms styled painter
		protected void SetFormsStyle(FormsStyleEnum value)
		{
			_formsStyle = value;
			Invalidate();
			// Update repaints at once instead of waiting for the next paint message.
			Update();
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			// Colors left at their defaults are passed as Color.Empty, so the painter uses its own
			// style colors and only explicitly set colors override them.
			Painter.DrawCheckBox(Handle, pevent.Graphics, ClientRectangle, State,
				BackColor == DefaultBackColor ? Color.Empty : BackColor,
				ForeColor == DefaultForeColor ? Color.Empty : ForeColor,
				Text, Font, Parent.BackColor, TextAlign, CheckAlign, CheckMarkStyle, ZoomFactor);
		}

		protected virtual void OnValueChanged()
		{
			if (_valueChanged != null)
				_valueChanged(this, EventArgs.Empty);
		}

		protected override void OnCheckedChanged(EventArgs e)
		{
			base.OnCheckedChanged(e);

			OnValueChanged();
		}

		protected override void OnClick(EventArgs e)
		{
			// Checked flips before base.OnClick, so Click handlers already see the new value; in
			// read-only mode Click still fires but the value stays.
			if (!ReadOnly)
			{
				Checked = !Checked;
			}

			base.OnClick(e);
		}

		protected PainterBase Painter
		{
			// The painter is looked up from the current style on every access, so a style change
			// takes effect on the next paint.
			get { return PainterBase.GetPainter(_formsStyle); }
		}

		protected ControlStateEnum State
		{
			get
			{
				// Flags are ORed together; for example, a focused, checked box under the mouse
				// yields Focused | Hot | Checked, with Normal as the starting value.
				ControlStateEnum state = ControlStateEnum.Normal;

				if (!Enabled) state |= ControlStateEnum.Disabled;  
				if (Focused) state |= ControlStateEnum.Focused;
				if (ScalableControlsUtils.IsControlUnderMouse(this)) state |= ControlStateEnum.Hot;
				if (_pushed) state |= ControlStateEnum.Pushed;
				if (IsDefault) state |= ControlStateEnum.Default;

				switch (CheckState)
				{
					case CheckState.Checked:
						state |= ControlStateEnum.Checked;
						break;

					case CheckState.Unchecked:
						state |= ControlStateEnum.Unchecked;
						break;

					case CheckState.Indeterminate:
						state |= ControlStateEnum.Indeterminate;
						break;
				}

				return state;
			}
		}

		public virtual void SetBounds(int x, int y, int width, int height, double zoomFactor)
		{
			Rectangle rect = Bounds;
			// Zoom is compared within 1e-6 so rounding noise does not count as a change; the call
			// does nothing when position, size and zoom all match.
			if (x == rect.X && y == rect.Y
				&& width == rect.Width && height == rect.Height
				&& Math.Abs(zoomFactor - ZoomFactor) < 1e-6)
			{
				return;
			}

			// The zoom is stored before the base SetBounds so any layout or paint that the resize
			// triggers already uses the new factor.
			_zoomFactor = zoomFactor;

			SetBounds(x, y, width, height);
		}

		public static Size GetAutoSize(string text, Font font, ContentAlignment textAlign, ContentAlignment checkAlign)
		{
			// Size is measured with a throwaway standard CheckBox, so the result ignores this
			// control's style and zoom; the using block disposes it.
			using (CheckBox cb = new CheckBox())
			{
				cb.Text = text;
				cb.Font = font;
				cb.TextAlign = textAlign;
				cb.CheckAlign = checkAlign;

				return cb.PreferredSize;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return _readOnly;
			}
			set
			{
				_readOnly = value;
			}
		}

		public double ZoomFactor
		{
			get
			{
				return _zoomFactor;
			}
		}

		public CheckMarkStyleEnum CheckMarkStyle
		{
			get
			{
				return _checkMarkStyle;
			}
			set
			{
				// Setting the same value returns early and skips the forced repaint.
				if (_checkMarkStyle == value)
					return;

				_checkMarkStyle = value;

				Invalidate();
				Update();
			}
		}

		public FormsStyleEnum FormsStyle
		{
			get
			{
				return _formsStyle;
			}
			set
			{
				if (_formsStyle == value)
					return;

				SetFormsStyle(value);
			}
		}
		#endregion

		/// <summary>
		/// Backing delegate for ValueChanged; OnValueChanged invokes it when it is not null.
		/// </summary>
		private EventHandler _valueChanged;

		public event EventHandler ValueChanged
		{
			add
			{
				_valueChanged += value;
			}
			remove
			{
				_valueChanged -= value;
			}
		}

		#region IValueProvider Members

		object IValueProvider.Value
		{
			get
			{
				return Checked;
			}
			set
			{
				// The cast unboxes, so a value that is not a bool throws InvalidCastException and
				// null throws NullReferenceException.
				Checked = (bool)value;
			}
		}

		/// <summary>
		/// Forwarding to the public event means both subscription paths share one handler list.
		/// </summary>
		event EventHandler IValueProvider.ValueChanged
		{
			add
			{
				ValueChanged += value;
			}
			remove
			{
				ValueChanged -= value;
			}
		}

		#endregion

	}

}
