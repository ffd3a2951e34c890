/*
 * Owner-painted radio button drawn by a painter chosen by FormsStyle, at a zoom factor that comes
 * with its bounds. Automatic checking is off: a click checks it only when it is not ReadOnly, and
 * nothing in this class unchecks other buttons. Every change of Checked raises ValueChanged, which
 * also backs the IValueProvider view of the control as a boolean.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace C1.FenleVel
{
	[ToolboxItem(false)]
	internal class ScalableRadioButton : RadioButton, IValueProvider, IScalableControl
	{
		int _updateLockCount;
		bool _pushed;
		FormsStyleEnum _formsStyle;
		bool _readOnly;
		EventHandler _valueChanged;
		/// <summary>
		/// Changed only by the SetBounds overload that takes a zoom factor.
		/// </summary>
		private double _zoomFactor = 1d;
		private int _groupIndex = -1;

		public ScalableRadioButton()
		{
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			TabStop = true;
			// From here on, Checked changes only through OnClick or the Checked and Value setters.
			base.AutoCheck = false;
		}

		protected void BeginUpdate()
		{
			_updateLockCount++;
		}

		protected void EndUpdate()
		{
			_updateLockCount--;
		}

		protected virtual void OnValueChanged()
		{
			if (_valueChanged != null)
				_valueChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises ValueChanged after the base event, for clicks and for changes made in code alike.
		/// </summary>
		protected override void OnCheckedChanged(EventArgs e)
		{
			base.OnCheckedChanged(e);
			OnValueChanged();
		}

		#region Override mouse and keyboard methods

		/// <summary>
		/// Space pressed with no modifiers shows the pushed look until the key is released.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs kevent)
		{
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

		protected override void OnClick(EventArgs e)
		{
			if (!ReadOnly)
				Checked = true;
			base.OnClick(e);
		}

		#endregion

		/// <summary>
		/// Default colors are passed as Color.Empty so the painter picks its own; the parent's
		/// background color is passed as well.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pevent)
		{
			Painter.DrawRadioButton(Handle, pevent.Graphics,
				ClientRectangle, State,
				BackColor == DefaultBackColor ? Color.Empty : BackColor,
				ForeColor == DefaultForeColor ? Color.Empty : ForeColor,
				Text, Font, Parent.BackColor, TextAlign, CheckAlign, ZoomFactor);
		}

		protected void SetFormsStyle(FormsStyleEnum value)
		{
			_formsStyle = value;
			Invalidate();
			Update();
		}

		protected PainterBase Painter
		{
			get { return PainterBase.GetPainter(_formsStyle); }
		}

		/// <summary>
		/// The flags combine freely, and exactly one of Checked or Unchecked is always set.
		/// </summary>
		protected ControlStateEnum State
		{
			get
			{
				ControlStateEnum state = ControlStateEnum.Normal;

				if (!Enabled)
					state |= ControlStateEnum.Disabled;
				if (Focused)
					state |= ControlStateEnum.Focused;

				if (ScalableControlsUtils.IsControlUnderMouse(this))
					state |= ControlStateEnum.Hot;

				if (_pushed)
					state |= ControlStateEnum.Pushed;
				if (IsDefault)
					state |= ControlStateEnum.Default;

				if (Checked)
					state |= ControlStateEnum.Checked;
				else
					state |= ControlStateEnum.Unchecked;

				return state;
			}
		}

		/// <summary>
		/// Returns when the bounds are the same and the zoom is within 1e-6 of the current one.
		/// Otherwise the zoom is stored before resizing, so painting after the resize uses the new
		/// value.
		/// </summary>
		public virtual void SetBounds(int x, int y, int width, int height, double zoomFactor)
		{
			Rectangle r = Bounds;
			if (x == r.X && y == r.Y && width == r.Width && height == r.Height && Math.Abs(zoomFactor - ZoomFactor) < 0.000001)
				return;
			_zoomFactor = zoomFactor;
			SetBounds(x, y, width, height);
		}

		/// <summary>
		/// Unscaled size taken from a throwaway standard RadioButton with the same text, font and
		/// alignments.
		/// </summary>
		public static Size GetAutoSize(string text, Font font, ContentAlignment textAlign, ContentAlignment checkAlign)
		{
			using (RadioButton radioButton = new RadioButton())
			{
				radioButton.Text = text;
				radioButton.Font = font;
				radioButton.TextAlign = textAlign;
				radioButton.CheckAlign = checkAlign;

				return radioButton.PreferredSize;
			}
		}

		#region Public properties

		public bool ReadOnly
		{
			get { return _readOnly; }
			set { _readOnly = value; }
		}

		public double ZoomFactor
		{
			get { return _zoomFactor; }
		}

		public FormsStyleEnum FormsStyle
		{
			get { return _formsStyle; }
			set
			{
				if (_formsStyle == value)
					return;
				SetFormsStyle(value);
			}
		}

		/// <summary>
		/// Hides the base AutoCheck: it always reads false, and assignments made through this type
		/// are ignored.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool AutoCheck
		{
			get { return false; }
			set { ;}
		}

		public int GroupIndex
		{
			get { return _groupIndex; }
			set
			{
				if (_groupIndex != value)
				{
					_groupIndex = value;
					Invalidate();
				}
			}
		}

		public event EventHandler ValueChanged
		{
			add { _valueChanged += value; }
			remove { _valueChanged -= value; }
		}

		#endregion

		#region IValueProvider implementation

		/// <summary>
		/// The value is the Checked flag as a boxed bool; setting anything other than a bool throws
		/// on the cast.
		/// </summary>
		object IValueProvider.Value
		{
			get { return Checked; }
			set { Checked = (bool)value; }
		}

		/// <summary>
		/// Uses the same handler list as the public ValueChanged event.
		/// </summary>
		event EventHandler IValueProvider.ValueChanged
		{
			add { _valueChanged += value; }
			remove { _valueChanged -= value; }
		}

		#endregion
	}
}
