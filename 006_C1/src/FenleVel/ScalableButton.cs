/*
 * Owner-drawn button that paints through a PainterBase chosen by its FormsStyle, at a zoom factor
 * supplied together with its bounds. Mouse presses and an unmodified Space key track a pushed
 * flag, and each change repaints so that State reaches the painter; State combines the enabled,
 * focus, hover, pushed and default flags. The button subscribes to system user-preference changes
 * for its lifetime and passes them to subclasses through an empty virtual handler.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace C1.FenleVel
{
    [ToolboxItem(false)]
    class ScalableButton : Button, IScalableControl
    {
        private int _updateLockCount;
        private bool _pushed;
        private FormsStyleEnum _formsStyle;
        private double _zoomFactor = 1;

        public ScalableButton()
        {
            // SystemEvents is static and keeps a reference to this handler, so Dispose removes it;
            // a new delegate to the same method and instance compares equal, which lets the
            // removal match.
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += new Microsoft.Win32.UserPreferenceChangedEventHandler(OnUserPreferenceChanged);

            // UserPaint together with AllPaintingInWmPaint routes all drawing through OnPaint
            // instead of a separate background-erase step.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new Microsoft.Win32.UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
        }
        protected virtual void OnUserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
        {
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
            // Only a bare Space press gives the pushed look; with any modifier held, the key just
            // passes to the base handler.
            if (kevent.KeyData == System.Windows.Forms.Keys.Space && (int)kevent.Modifiers == 0)
            {
                _pushed = true;
                Invalidate();
            }
            base.OnKeyDown(kevent);
        }
        protected override void OnKeyUp(KeyEventArgs kevent)
        {
            if (kevent.KeyData == System.Windows.Forms.Keys.Space && (int)kevent.Modifiers == 0)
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

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // Colors still equal to the control defaults are passed as Color.Empty, so the painter
            // receives only colors that were changed.
            Painter.DrawButton(this.Handle, pevent.Graphics, ClientRectangle, this.State,
                this.BackColor == System.Windows.Forms.Control.DefaultBackColor ? Color.Empty : this.BackColor, 
                this.ForeColor == System.Windows.Forms.Control.DefaultForeColor ? Color.Empty : this.ForeColor,
                Text, this.Font, TextAlign, this.ZoomFactor);
        }

        protected void SetFormsStyle(FormsStyleEnum value)
        {
            _formsStyle = value;
            Invalidate();
            // Update after Invalidate repaints at once instead of waiting for the next paint
            // message.
            Update();
        }

        protected PainterBase Painter
        {
            get { return PainterBase.GetPainter(_formsStyle); }
        }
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
                return state;
            }
        }

        /// <summary>
        /// Skips the call when position, size and zoom are all unchanged, comparing zoom within
        /// 0.000001 to allow for rounding. The zoom is stored before the bounds are applied, so any
        /// painting caused by the resize already uses it.
        /// </summary>
        public virtual void SetBounds(int x, int y, int width, int height, double zoomFactor)
        {
            Rectangle rect = Bounds;
            if (x == rect.X && y == rect.Y && width == rect.Width && height == rect.Height && Math.Abs(zoomFactor - ZoomFactor) < 0.000001)
                return;
            _zoomFactor = zoomFactor;
            SetBounds(x, y, width, height);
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
        /// Measures through a temporary standard Button, disposed afterwards, so the result is a
        /// plain button's preferred size for that text and font.
        /// </summary>
        public static Size GetAutoSize(string text, Font font)
        {
            using (Button button = new Button())
            {
                button.Text = text;
                button.Font = font;
                return button.PreferredSize;
            }
        }
    }
}
