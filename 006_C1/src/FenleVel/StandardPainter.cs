/*
 * Paints form-field widgets with the classic raised and sunken Windows look, and is the base class
 * whose protected drawing hooks AcrobatPainter overrides. Text boxes and combo boxes get a
 * two-layer sunken edge from Win32 DrawEdge, check boxes, radio buttons and the combo arrow come
 * from DrawFrameControl, and push buttons are built from nested frames. Each hook takes a GDI
 * device context wrapper, bounds and a ControlStateEnum flag set, and empty colors fall back to
 * system colors. GetTextBoxContentAreaBounds gives callers the inner area that matches the drawn
 * edge.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Util.Win;

namespace C1.FenleVel
{
    /// <summary>
    /// Represents a painter that paints active content (buttons, menus, check boxes,...)
    /// using standard Windows user interface.
    /// </summary>
    internal class StandardPainter : PainterBase
    {
        /// <summary>
        /// Margin passed with the zoom factor to OffsetRect; it equals the two-pixel width of the
        /// sunken inner plus outer edge drawn by DrawTextBox.
        /// </summary>
        public const int c_TextBoxContentAreaMargin = 2;

        public override Rectangle GetTextBoxContentAreaBounds(Rectangle bounds, double zoomFactor)
        {
            return OffsetRect(bounds, zoomFactor, c_TextBoxContentAreaMargin);
        }

        protected override void DrawTextBox(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color backColor, Color foreColor)
        {
            Win32.RECT rc = new Win32.RECT(bounds);
            // BF_ADJUST makes DrawEdge shrink rc to the area inside the edge, so the FillRect that
            // follows paints only the interior and leaves the border intact.
            Win32.DrawEdge(dc.Dc, ref rc, Win32.BDR_SUNKENINNER | Win32.BDR_SUNKENOUTER, Win32.BF_RECT | Win32.BF_ADJUST);
            if (GraphicsUtils.IsColorEmpty(backColor))
            {
                dc.FillRect(rc, SystemColors.Window);
            }
            else
            {
                dc.FillRect(rc, backColor);
            }
        }

        protected override void DrawComboBoxButton(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
        {
            Win32.RECT rc = new Win32.RECT(bounds);
            // Without DFCS_FLAT the arrow button keeps the 3D border; AcrobatPainter adds that
            // flag for its flat look.
            Win32.DrawFrameControl(dc.Dc, ref rc, Win32.DFC_SCROLL, Win32.DFCS_SCROLLCOMBOBOX | ControlStateToDFCS(state));
        }

        protected override void DrawComboBox(IntPtr controlHandle, GraphicsUtils.GdiDc dc,
            Rectangle bounds,
            ControlStateEnum state,
            Color backColor, Color foreColor,
            string s, Font f,
            Rectangle textBounds, bool drawText)
        {
            // backColor is resolved here, before the edge is drawn, so textBackColor below also
            // inherits the Window color when no color was given.
            if (GraphicsUtils.IsColorEmpty(backColor))
            {
                backColor = SystemColors.Window;
            }

            Win32.RECT rc = new Win32.RECT(bounds);
            // As in DrawTextBox, BF_ADJUST leaves rc as the interior for the fill.
            Win32.DrawEdge(dc.Dc, ref rc, Win32.BDR_SUNKENINNER | Win32.BDR_SUNKENOUTER, Win32.BF_RECT | Win32.BF_ADJUST);
            if (GraphicsUtils.IsColorEmpty(backColor))
            {
                dc.FillRect(rc, SystemColors.Window);
            }
            else
            {
                dc.FillRect(rc, backColor);
            }
            if (drawText)
            {
                Color textBackColor = backColor;
                // Disabled takes precedence over Focused; with neither flag an empty foreColor
                // becomes WindowText.
                if ((state & ControlStateEnum.Disabled) != 0)
                {
                    foreColor = SystemColors.GrayText;
                }
                else if ((state & ControlStateEnum.Focused) != 0)
                {
                    foreColor = SystemColors.HighlightText;
                    textBackColor = SystemColors.Highlight;
                }
                else if (GraphicsUtils.IsColorEmpty(foreColor))
                {
                    foreColor = SystemColors.WindowText;
                }
                if ((state & ControlStateEnum.Focused) != 0)
                {
                    dc.FillRect(textBounds, textBackColor);
                    dc.DrawFocusRect(textBounds);
                }
                // The text uses textBounds rather than the adjusted rc, so the caller decides
                // where the text sits within the box.
                dc.DrawText(s, textBounds, f, foreColor, Win32.DT_NOPREFIX | Win32.DT_LEFT | Win32.DT_VCENTER);
            }
        }

        protected override void DrawButton(IntPtr handle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color backColor, Color foreColor, string s, Font f, ContentAlignment textAlign)
        {
            Win32.RECT rc = new Win32.RECT(bounds);
            // A raised button gets an optional black frame when Default is set, then an outer
            // bevel (ButtonHighlight over 3D dark shadow) and an inner bevel (3D light over
            // ButtonShadow). A pushed button always gets the black frame plus a flat ButtonShadow
            // ring, whatever the Default flag.
            if ((state & ControlStateEnum.Pushed) == 0)
            {
                if ((state & ControlStateEnum.Default) != 0)
                {
                    dc.DrawFrameRectangle(rc, Color.Black);
                    rc.Inflate(-1, -1);
                }
                dc.DrawComplexFrame(rc, SystemColors.ButtonHighlight, COLOR_3DDKSHADOW);
                rc.Inflate(-1, -1);
                dc.DrawComplexFrame(rc, COLOR_3DLIGHT, SystemColors.ButtonShadow);
                rc.Inflate(-1, -1);
            }
            else
            {
                dc.DrawFrameRectangle(rc, Color.Black);
                rc.Inflate(-1, -1);
                dc.DrawComplexFrame(rc, SystemColors.ButtonShadow, SystemColors.ButtonShadow);
                rc.Inflate(-1, -1);
            }
            // The fill covers what is left inside the frames, so its size depends on how many
            // rings were drawn above.
            if (GraphicsUtils.IsColorEmpty(backColor))
            {
                backColor = SystemColors.ButtonFace;
            }
            dc.FillRect(rc, backColor);
            rc.Inflate(-1, -1);
            // The focus rectangle and text sit one step inside the fill so the dotted outline
            // never touches the bevel.
            if ((state & ControlStateEnum.Focused) != 0)
            {
                dc.DrawFocusRect(rc);
            }
            // Shifting only the text rectangle by one pixel after the focus rectangle gives the
            // pressed look without moving the frames.
            if ((state & ControlStateEnum.Pushed) != 0)
            {
                rc.Offset(1, 1);
            }
            if (GraphicsUtils.IsColorEmpty(foreColor))
            {
                foreColor = COLOR_BTNTEXT;
            }
            if ((state & ControlStateEnum.Disabled) != 0)
            {
                dc.DrawDisabledText(s, rc, f, Win32.DT_WORDBREAK | ContentAlignmentToDT(textAlign));
            }
            else
            {
                dc.DrawText(s, rc, f, foreColor, Win32.DT_WORDBREAK | ContentAlignmentToDT(textAlign));
            }
        }

        protected override void DrawCheckBoxText(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color foreColor, string s, Font f, ContentAlignment textAlign)
        {
            // Same rules as DrawRadioButtonText: disabled text goes through DrawDisabledText,
            // otherwise an empty foreColor becomes COLOR_BTNTEXT.
            if ((state & ControlStateEnum.Disabled) != 0)
            {
                dc.DrawDisabledText(s, bounds, f, Win32.DT_WORDBREAK | (int)ContentAlignmentToDT(textAlign));
            }
            else
            {
                if (GraphicsUtils.IsColorEmpty(foreColor))
                {
                    foreColor = COLOR_BTNTEXT;
                }
                dc.DrawText(s, bounds, f, foreColor, Win32.DT_WORDBREAK | (int)ContentAlignmentToDT(textAlign));
            }
        }

        protected override void DrawCheckBoxCheck(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
        {
            Win32.RECT rc = new Win32.RECT(bounds);
            // An Indeterminate state adds DFCS_CHECKED here so the check mark appears; the other
            // state flags come from ControlStateToDFCS.
            Win32.DrawFrameControl(dc.Dc, ref rc,
                Win32.DFC_BUTTON,
                Win32.DFCS_BUTTONCHECK | ((state & ControlStateEnum.Indeterminate) != 0 ? Win32.DFCS_CHECKED : 0) | ControlStateToDFCS(state));
        }

        protected override void DrawRadioButtonText(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color foreColor, string s, Font f, ContentAlignment textAlign)
        {
            if ((state & ControlStateEnum.Disabled) != 0)
            {
                dc.DrawDisabledText(s, bounds, f, Win32.DT_WORDBREAK | (int)ContentAlignmentToDT(textAlign));
            }
            else
            {
                if (GraphicsUtils.IsColorEmpty(foreColor))
                {
                    foreColor = COLOR_BTNTEXT;
                }
                dc.DrawText(s, bounds, f, foreColor, Win32.DT_WORDBREAK | (int)ContentAlignmentToDT(textAlign));
            }
        }

        protected override void DrawRadioButtonCheck(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
        {
            Win32.RECT rc = new Win32.RECT(bounds);
            // The radio glyph comes entirely from DrawFrameControl, with the state flags supplied
            // by ControlStateToDFCS.
            Win32.DrawFrameControl(dc.Dc, ref rc, Win32.DFC_BUTTON, Win32.DFCS_BUTTONRADIO | ControlStateToDFCS(state));
        }
    }
}
