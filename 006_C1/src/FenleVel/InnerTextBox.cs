/*
 * Single-line, borderless RichTextBox used as an inner editor. It keeps its own password character
 * and sends it to the native control when the handle exists, reapplying it together with the
 * enabled colour whenever the handle is created. It paints WM_PRINTCLIENT itself with GDI, masking
 * the text with the password character. SetBounds records a zoom factor and passes a clamped copy
 * to the RichTextBox zoom.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using C1.Util.Win;
using GraphicsUtils = C1.FenleVel.GraphicsUtils;

namespace C1.FenleVel
{
	[ToolboxItem(false)]
	internal class InnerTextBox : RichTextBox
	{
		#region Fields

		// Constants
		private const float c_Delta = 0.0015625f;
		private const float c_MinRichEditZoom = 0.015625f;
		private const float c_MaxRichEditZoom = 64f;
		
		/// <summary>
		/// Nesting counter raised by BeginUpdate and lowered by EndUpdate; UpdateLocked is true
		/// while it is non-zero.
		/// </summary>
		private int _updateLockCount;
		private char _passwordChar;
		private double _zoomFactor = 1;

		#endregion

		public InnerTextBox()
		{
			this.Multiline = false;
			this.BorderStyle = BorderStyle.None;
		}

		private void SetPasswordChar()
		{
			Win32.SendMessage(this.Handle, 0xCC, (IntPtr)_passwordChar, IntPtr.Zero);
		}

		private void SetEnabled()
		{
			if (this.Enabled)
			{
				this.ForeColor = SystemColors.WindowText;
			}
			else
			{
				this.ForeColor = SystemColors.GrayText;
			}
		}

		protected void BeginUpdate()
		{
			_updateLockCount++;
		}

		protected void EndUpdate()
		{
			_updateLockCount--;
		}
		
		/// <summary>
		/// Password character and colour are applied here because the native window is rebuilt with
		/// each new handle, and the PasswordChar setter skips sending when no handle exists.
		/// </summary>
		protected override void CreateHandle()
		{
			base.CreateHandle();

			this.SetEnabled();
			this.SetPasswordChar();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			this.SetEnabled();
			base.OnEnabledChanged(e);
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 0x0317 /*WM_PRINTCLIENT*/)
			{
				// Empty text draws nothing and the message is not forwarded to the base control.
				string text = this.Text;
				if (text != null && text.Length > 0)
				{
					if (this.PasswordChar != '\0')
					{
						text = new string(PasswordChar, text.Length);
					}

					using (GraphicsUtils.GdiDc dc = new GraphicsUtils.GdiDc(m.WParam, false))
					{
						// The background is filled with the parent's colour when there is a
						// parent, then the text is drawn vertically centred on one line, grey when
						// disabled.
						dc.FillRect(this.ClientRectangle, this.Parent == null ? this.BackColor : this.Parent.BackColor);
						dc.DrawText(text, this.ClientRectangle, this.Font,
							this.Enabled ? this.ForeColor :SystemColors.GrayText,
							GraphicsUtils.GdiDc.DT_VCENTER | GraphicsUtils.GdiDc.DT_SINGLELINE);
					}
				}
			}
			else
			{
				base.WndProc(ref m);
			}
		}

		protected bool UpdateLocked
		{
			get
			{
				return !(_updateLockCount == 0);
			}
		}
		
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ExStyle = cp.ExStyle | 0x00000020 /*WS_EX_TRANSPARENT*/;
				return cp;
			}
		}

		public void SetBounds(Rectangle bounds, double zoomFactor)
		{
			this.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height, zoomFactor);
		}

		public void SetBounds(int x, int y, int width, int height, double zoomFactor)
		{
			_zoomFactor = zoomFactor;
			base.SetBounds(x, y, width, height);

			// Only the value given to the RichTextBox is clamped, to [0.0171875, 63.9984375]; for
			// example 0.01 becomes 0.0171875, while ZoomFactor still returns 0.01.
			float zf = (float)_zoomFactor;
			if (zf < c_MinRichEditZoom + c_Delta)
				zf = c_MinRichEditZoom + c_Delta;
			else if (zf > c_MaxRichEditZoom - c_Delta)
				zf = c_MaxRichEditZoom - c_Delta;
			
			base.ZoomFactor = zf;

		}

		/// <summary>
		/// Hides RichTextBox.ZoomFactor and returns the unclamped value last passed to SetBounds, 1
		/// by default.
		/// </summary>
		public double ZoomFactor
		{
			get { return _zoomFactor; }
		}

		public char PasswordChar
		{
			get
			{
				return _passwordChar;
			}
			set
			{
				if (_passwordChar != value)
				{
					_passwordChar = value;
					if (this.IsHandleCreated)
					{
						SetPasswordChar();
					}
				}
			}
		}
    }
}
