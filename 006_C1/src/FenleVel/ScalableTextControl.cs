/*
 * A composite text-editing control that hosts an inner text box as a child and forwards key, font,
 * color, enabled and cursor changes to it. It paints its own text-box frame through Painter,
 * scaled by ZoomFactor, and places the inner box inside the edit area that frame leaves. The text
 * is also exposed as a value through IValueProvider, and ValueChanged is raised when the inner
 * text changes while no update lock is held. The constructor runs Init before UpdateLayout because
 * layout needs the inner box to exist.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

using System.Windows.Forms;

namespace C1.FenleVel
{
	[ToolboxItem(false)]
	internal class ScalableTextControl : ScalableParentControl, IValueProvider
	{
		/// <summary>
		/// Owned by this control: created in Init, and disposed and set to null in Dispose; Text,
		/// ReadOnly and PasswordChar all read and write it directly.
		/// </summary>
		private InnerTextBox _textBox;

		private bool _acceptsReturn;

		public ScalableTextControl()
		{
			Init();
			UpdateLayout();
		}

		protected virtual void Init()
		{
			// EndUpdate sits in finally so the update bracket is closed even if setup throws.
			BeginUpdate();
			try
			{
				_textBox = new InnerTextBox();
				_textBox.Parent = this;
				_textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(OnTextBoxKeyDown);
				_textBox.TextChanged += new EventHandler(OnTextBoxTextChanged);
				// The inner box gets the colors the control has at this moment, before BackColor
				// is changed to the window color below.
				_textBox.BackColor = BackColor;
				_textBox.ForeColor = ForeColor;
				RegisterControl(_textBox);
				BackColor = SystemColors.Window;
				TabStop = true;
				// The outer control is not selectable itself; OnEnter hands focus to the inner box
				// instead.
				SetStyle(ControlStyles.Selectable, false);
				SetStyle(ControlStyles.UserPaint, true);
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			}
			finally
			{
				EndUpdate();
			}
		}

		#region event handling
		private EventHandler _valueChanged;
		public event System.EventHandler ValueChanged
		{
			add { _valueChanged += value; }
			remove { _valueChanged -= value; }
		}

		event EventHandler IValueProvider.ValueChanged
		{
			// Forwards to the public event so both routes share one delegate list.
			add { ValueChanged += value; }
			remove { ValueChanged -= value; }
		}

		protected virtual void OnValueChanged()
		{
			if ( _valueChanged != null )
			{
				_valueChanged(this, EventArgs.Empty);
			}
		}
		#endregion

		#region overrides
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			ProcessKeyDown(e);
		}

		protected void OnTextBoxKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			ProcessKeyDown(e);
		}

		protected void OnTextBoxTextChanged(object sender, EventArgs e)
		{
			// Text changes made while updates are locked do not raise ValueChanged.
			if ( UpdateLocked )
			{
				return;
			}
			OnValueChanged();
		}

		protected virtual string GetValue()
		{
			return Text;
		}

		protected virtual void SetValue(object value)
		{
			// The as-cast yields null for any non-string value, so the text is set to null in that
			// case.
			Text = value as string;
		}
		
		protected override void OnEnter(System.EventArgs e)
		{
			_textBox.Focus();
			base.OnEnter( e );
		}
		
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			if ( _textBox != null )
			{
				this.UnregisterControl(_textBox);
				_textBox.KeyDown -= new System.Windows.Forms.KeyEventHandler(this.OnTextBoxKeyDown);
				_textBox.KeyUp -= new System.Windows.Forms.KeyEventHandler(OnTextBoxTextChanged);
				_textBox.Dispose();
				_textBox = null;
			}
		}
		
		protected override void OnFontChanged(System.EventArgs e)
		{
			// While locked, the font is neither copied to the inner box nor passed to the base
			// handler.
			if ( UpdateLocked )
			{
				return;
			}
			_textBox.Font = Font;
			base.OnFontChanged (e);
		}
		
		protected override void OnForeColorChanged(EventArgs e)
		{
			if ( UpdateLocked )
			{
				return;
			}
			_textBox.ForeColor = ForeColor;
			base.OnForeColorChanged (e);
		}
		
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);
			// A disabled control shows GrayText whatever its ForeColor is; re-enabling restores
			// ForeColor.
			if ( Enabled )
			{
				_textBox.ForeColor = ForeColor;
			}
			else
			{
				_textBox.ForeColor = SystemColors.GrayText;
			}
		}

		protected override void OnCursorChanged(System.EventArgs e)
		{
			_textBox.Cursor = Cursor;
			base.OnCursorChanged (e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Colors equal to the defaults are passed as Color.Empty, so that case is
			// distinguished from an explicitly set color.
			Painter.DrawTextBox(Handle, e.Graphics, ClientRectangle, State
				, BackColor == DefaultBackColor ? Color.Empty : BackColor
				, ForeColor == DefaultForeColor ? Color.Empty : ForeColor
				, ZoomFactor);
		}

		protected override void UpdateLayout()
		{
			System.Drawing.Rectangle rc = Painter.GetTextBoxEditAreaBounds(ClientRectangle, ZoomFactor);
			_textBox.SetBounds(rc, ZoomFactor);
			Refresh();
		}

		protected override ControlStateEnum State
		{
			get
			{
				ControlStateEnum state = base.State;
				// Adds the ReadOnly flag to the base state, so the frame is painted with the
				// read-only state.
				if ( ReadOnly )
				{
					state |= ControlStateEnum.ReadOnly;
				}
				return state;
			}
		}
		#endregion

		#region public
		protected InnerTextBox TextBox
		{
			get { return _textBox; }
		}

		public override bool Focused
		{
			get
			{
				// True when either the outer control or the inner box has focus, since focus
				// normally sits on the inner box.
				if ( base.Focused )
				{
					return true;
				}
				if ( _textBox != null && _textBox.Focused )
				{
					return true;
				}
				return false;
			}
		}

		public string Text
		{
			get { return _textBox.Text; }
			set { _textBox.Text = value; }
		}

		public bool ReadOnly
		{
			get { return _textBox.ReadOnly; }
			set
			{
				// A refresh happens only on a real change.
				if ( _textBox.ReadOnly == value )
				{
					return;
				}
				_textBox.ReadOnly = value;
				Refresh();
			}
		}

		public char PasswordChar
		{
			get { return _textBox.PasswordChar; }
			set { _textBox.PasswordChar = value; }
		}

		public bool AcceptsReturn
		{
			get { return _acceptsReturn; }
			set { _acceptsReturn = value; }
		}

		#endregion

		#region IValueProvider Members

		object IValueProvider.Value
		{
			get { return GetValue(); }
			set { SetValue(value); }
		}

		#endregion
	}
}
