/*
 * Base control for scaled child-hosting controls: it stores a zoom factor and forms style, picks a
 * painter from the style, and calls the overridable UpdateLayout whenever bounds, zoom, style or
 * system preferences change. Mouse events from registered child controls are re-raised on this
 * control in its own coordinates. A shared flag keeps enter and leave from firing twice as the
 * pointer moves between parent and children. Subclasses bracket batch changes with BeginUpdate and
 * EndUpdate and read UpdateLocked themselves.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;

namespace C1.FenleVel
{
	#region ScalableParentControl
	[ToolboxItem(false)]
	internal class ScalableParentControl : Control
	{
		#region Internal constants
		internal const FormsStyleEnum c_DefFormsStyle = FormsStyleEnum.Acrobat;
		#endregion

		#region Private members

		/// <summary>
		/// Nesting depth of BeginUpdate calls; each BeginUpdate needs a matching EndUpdate or
		/// UpdateLocked stays true.
		/// </summary>
		private int _updateLockCount;
		private FormsStyleEnum _formsStyle;
		/// <summary>
		/// True while the next enter should be raised; cleared once it is raised and set again only
		/// when a leave is raised.
		/// </summary>
		private bool _fireMouseEnter = true;
		private double _zoomFactor = 1;
		#endregion

		#region Construction/destruction
		public ScalableParentControl()
		{
			SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
		}
		
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// SystemEvents is static, so the handler must be removed or the event keeps this
			// control reachable.
			SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
		}
		#endregion

		#region Event handling

		protected virtual void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
			// Skips relayout before the window handle exists.
			if (IsHandleCreated)
				UpdateLayout();
		}
		#endregion

		#region Scoped services for child classes

		protected void BeginUpdate()
		{
			_updateLockCount++;
		}

		protected void EndUpdate()
		{
			_updateLockCount--;
		}

		#region Child control events handling

		protected void RegisterControl(Control control)
		{
			control.MouseDown += new MouseEventHandler(OnChildControlMouseDown);
			control.MouseUp += new MouseEventHandler(OnChildControlMouseUp);
			control.Click += new EventHandler(OnChildControlClick);
			control.MouseEnter += new EventHandler(OnChildControlMouseEnter);
			control.MouseLeave += new EventHandler(OnChildControlMouseLeave);
		}

		protected void UnregisterControl(Control control)
		{
			control.MouseDown -= new MouseEventHandler(OnChildControlMouseDown);
			control.MouseUp -= new MouseEventHandler(OnChildControlMouseUp);
			control.Click -= new EventHandler(OnChildControlClick);
			control.MouseEnter -= new EventHandler(OnChildControlMouseEnter);
			control.MouseLeave -= new EventHandler(OnChildControlMouseLeave);
		}

		protected virtual void OnChildControlMouseDown(object sender, MouseEventArgs e)
		{
			Control child = sender as Control;
			if (child != null)
				OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, child.Left + e.X, child.Top + e.Y, e.Delta));
		}
		
		protected virtual void OnChildControlMouseUp(object sender, MouseEventArgs e)
		{
			Control child = sender as Control;
			if (child != null)
				OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, child.Left + e.X, child.Top + e.Y, e.Delta));
		}

		protected virtual void OnChildControlClick(object sender, EventArgs e)
		{
			OnClick(e);
		}
		
		protected void OnChildControlMouseEnter(object sender, EventArgs e)
		{
			if (_fireMouseEnter)
			{
				OnMouseEnter(e);
				_fireMouseEnter = false;
			}
		}

		protected void OnChildControlMouseLeave(object sender, EventArgs e)
		{
			// Leave is raised only when IsControlUnderMouse reports the pointer off this control;
			// only then is the enter flag reset.
			if (!ScalableControlsUtils.IsControlUnderMouse(this))
			{
				_fireMouseEnter = true;
				OnMouseLeave(e);
			}
		}
		#endregion

		protected virtual void ProcessKeyDown(KeyEventArgs e)
		{
		}

		protected virtual void UpdateLayout()
		{
		}
		#endregion

		#region Control overrides

		protected override void OnMouseEnter(EventArgs e)
		{
			if (_fireMouseEnter)
			{
				_fireMouseEnter = false;
				base.OnMouseEnter(e);
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (!ScalableControlsUtils.IsControlUnderMouse(this))
			{
				_fireMouseEnter = true;
				base.OnMouseLeave(e);
			}
		}

		protected override void OnEnter(EventArgs e)
		{
			// Repaints at once on focus change because State, and so what the painter draws,
			// depends on Focused.
			Refresh();
			base.OnEnter(e);
		}

		protected override void OnLeave(EventArgs e)
		{
			Refresh();
			base.OnLeave(e);
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			ProcessKeyDown(e);
		}
		#endregion

		#region Properties

		protected bool UpdateLocked
		{
			get { return _updateLockCount != 0; }
		}

		protected PainterBase Painter
		{
			get { return PainterBase.GetPainter(_formsStyle); }
		}

		protected virtual ControlStateEnum State
		{
			get
			{
				ControlStateEnum controlState = ControlStateEnum.Normal;
				if (Focused)
					controlState |= ControlStateEnum.Focused;
				if (!Enabled)
					controlState |= ControlStateEnum.Disabled;
				if (ScalableControlsUtils.IsControlUnderMouse(this))
					controlState |= ControlStateEnum.Hot;

				return controlState;
			}
		}

		public virtual void SetBounds(int x, int y, int width, int height, double zoomFactor)
		{
			Rectangle bounds = Bounds;
			// Returns without relayout when nothing changed; zoom is compared with a 0.000001
			// tolerance because it is a double.
			if (x == bounds.X && y == bounds.Y && width == bounds.Width && height == bounds.Height && Math.Abs(zoomFactor - ZoomFactor) < 0.000001)
				return;

			// Stored before base.SetBounds so any resize handling during that call already reads
			// the new ZoomFactor.
			_zoomFactor = zoomFactor;
			base.SetBounds(x, y, width, height);

			UpdateLayout();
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
				_formsStyle = value;
				UpdateLayout();
			}
		}
		#endregion
	}
	#endregion
}
