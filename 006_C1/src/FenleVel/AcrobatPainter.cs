/*
 * Paints form-field widgets (text boxes, combo boxes, push buttons, check boxes and radio buttons)
 * in a flat style by overriding the drawing hooks of StandardPainter. Instead of the base class's
 * 3D edges it uses one-pixel WindowFrame outlines and plain fills. Each method takes a GDI device
 * context wrapper, bounds and a ControlStateEnum flag set, and shrinks the bounds as it draws
 * border, fill, focus rectangle and text, so each layer sits inside the previous one. Empty colors
 * fall back to system colors, and the text box content margin is 1 rather than the base class's 2
 * to match the thinner border.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Util.Win;

namespace C1.FenleVel
{
    /// <summary>
    /// Represents a painter that paints active content (buttons, menus, check boxes,...)
    /// making controls to look similar to those used in Adobe Acrobat Reader 6.
    /// </summary>
    internal class AcrobatPainter : StandardPainter
    {
        public override Rectangle GetTextBoxContentAreaBounds(Rectangle bounds, double zoomFactor)
        {
            // Margin 1 matches the single-pixel frame drawn by DrawTextBox; StandardPainter passes
            // 2 for its two-layer sunken edge.
            return OffsetRect(bounds, zoomFactor, 1);
        }

        /// <summary>
        /// Draws a one-pixel WindowFrame outline filled with backColor, or with the system Window
        /// color when backColor is empty; state and foreColor do not affect the result.
        /// </summary>
        protected override void DrawTextBox(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color backColor, Color foreColor)
        {
            if (GraphicsUtils.IsColorEmpty(backColor))
            {
                dc.Rectangle(bounds, SystemColors.WindowFrame, SystemColors.Window);
            }
            else
            {
                dc.Rectangle(bounds, SystemColors.WindowFrame, backColor);
            }
        }

        protected override void DrawComboBoxButton(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
        {
            Win32.RECT rc = new Win32.RECT(bounds);
            // DFCS_FLAT gives the drop-down arrow a flat border in place of the 3D one drawn by
            // StandardPainter; the remaining flags are OR'ed in from ControlStateToDFCS for the
            // given state.
            Win32.DrawFrameControl(dc.Dc, ref rc, Win32.DFC_SCROLL, Win32.DFCS_SCROLLCOMBOBOX | Win32.DFCS_FLAT | ControlStateToDFCS(state));
        }

        protected override void DrawComboBox(IntPtr controlHandle, GraphicsUtils.GdiDc dc,
            Rectangle bounds,
            ControlStateEnum state,
            Color backColor, Color foreColor,
            string s, Font f,
            Rectangle textBounds, bool drawText)
        {
            // The outline and fill follow the same rule as DrawTextBox, so a combo box and a text
            // box with the same colors share the same frame.
            if (GraphicsUtils.IsColorEmpty(backColor))
            {
                dc.Rectangle(bounds, SystemColors.WindowFrame, SystemColors.Window);
            }
            else
            {
                dc.Rectangle(bounds, SystemColors.WindowFrame, backColor);
            }
            bounds.Inflate(-1, -1);
            if (drawText)
            {
                Color textBackColor = backColor;
                // Disabled takes precedence over Focused: with both flags set the text is GrayText
                // and textBackColor stays as backColor. foreColor falls back to WindowText only
                // when neither flag is set.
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

                // The highlight fill and focus rectangle are drawn before the text so the text
                // lands on top of them inside textBounds.
                if ((state & ControlStateEnum.Focused) != 0)
                {
                    dc.FillRect(textBounds, textBackColor);
                    dc.DrawFocusRect(textBounds);
                }
                // DT_NOPREFIX shows an '&' in the value literally instead of treating it as a
                // mnemonic underline.
                dc.DrawText(s, textBounds, f, foreColor, Win32.DT_NOPREFIX | Win32.DT_LEFT | Win32.DT_VCENTER);
            }
        }

        protected override void DrawButton(IntPtr handle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color backColor, Color foreColor, string s, Font f, ContentAlignment textAlign)
        {
            // A default button gets an extra outer frame and the body moves in one pixel. For
            // 80x24 bounds the frame covers 80x24, the body 78x22, and after the Inflate(-2, -2)
            // below the text area is 74x18.
            if ((state & ControlStateEnum.Default) != 0)
            {
                dc.FrameRect(bounds, SystemColors.WindowFrame);
                bounds.Inflate(-1, -1);
            }
            if (GraphicsUtils.IsColorEmpty(backColor))
            {
                dc.Rectangle(bounds, SystemColors.WindowFrame, SystemColors.ButtonFace);
            }
            else
            {
                dc.Rectangle(bounds, SystemColors.WindowFrame, backColor);
            }
            bounds.Inflate(-2, -2);
            if ((state & ControlStateEnum.Focused) != 0)
            {
                dc.DrawFocusRect(bounds);
            }
            // The pushed offset comes after the focus rectangle, so only the text shifts by one
            // pixel to suggest a pressed face.
            if ((state & ControlStateEnum.Pushed) != 0)
            {
                bounds.Offset(1, 1);
            }

            if (GraphicsUtils.IsColorEmpty(foreColor))
            {
                foreColor = COLOR_BTNTEXT;
            }
            // DrawDisabledText takes no color argument, so the resolved foreColor is used only for
            // enabled buttons.
            if ((state & ControlStateEnum.Disabled) != 0)
            {
                dc.DrawDisabledText(s, bounds, f, Win32.DT_WORDBREAK | (int)ContentAlignmentToDT(textAlign));
            }
            else
            {
                dc.DrawText(s, bounds, f, foreColor, Win32.DT_WORDBREAK | (int)ContentAlignmentToDT(textAlign));
            }
        }

        protected override void DrawCheckBoxText(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color foreColor, string s, Font f, ContentAlignment textAlign)
        {
            // Disabled text goes through DrawDisabledText; otherwise an empty foreColor falls back
            // to COLOR_BTNTEXT. Text wraps at word breaks and is aligned by textAlign.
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
            // The one-pixel frame is drawn on the full bounds and the fill goes one pixel inside
            // it, so the fill never covers the frame.
            dc.FrameRect(bounds, SystemColors.WindowFrame);
            bounds.Inflate(-1, -1);

            Color backColor, checkColor;
            // Colors are chosen in priority order Disabled, Indeterminate, Pushed, normal. For
            // example Disabled|Indeterminate gives a ButtonFace box with a ButtonShadow mark.
            if ((state & ControlStateEnum.Disabled) != 0)
            {
                backColor = SystemColors.ButtonFace;
                checkColor = SystemColors.ButtonShadow;
            }
            else if ((state & ControlStateEnum.Indeterminate) != 0)
            {
                backColor = SystemColors.ButtonHighlight;
                checkColor = SystemColors.ButtonShadow;
            }
            else if ((state & ControlStateEnum.Pushed) != 0)
            {
                backColor = SystemColors.ButtonFace;
                checkColor = SystemColors.WindowText;
            }
            else
            {
                backColor = SystemColors.Window;
                checkColor = SystemColors.WindowText;
            }

            dc.FillRect(bounds, backColor);
            // Indeterminate draws the same check mark as Checked, told apart only by the
            // ButtonShadow mark color and, when enabled, the ButtonHighlight fill.
            if ((state & ControlStateEnum.Checked) != 0 || (state & ControlStateEnum.Indeterminate) != 0)
            {
                dc.DrawCheck(bounds, checkColor);
            }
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
            // Nested ellipses draw the button. For 13x13 bounds the ring is 11x11 after this step,
            // and the dot drawn after Inflate(-3, -3) is 5x5.
            bounds.Inflate(-1, -1);

            Color backColor;
            // Disabled and Pushed both use ButtonFace, so the fill alone does not tell them apart.
            if ((state & ControlStateEnum.Disabled) != 0)
            {
                backColor = SystemColors.ButtonFace;
            }
            else if ((state & ControlStateEnum.Pushed) != 0)
            {
                backColor = SystemColors.ButtonFace;
            }
            else
            {
                backColor = SystemColors.Window;
            }

            dc.Ellipse(bounds, SystemColors.WindowText, backColor);
            bounds.Inflate(-3, -3);
            // Only the Checked flag draws the inner dot; Indeterminate has no effect on a radio
            // button here.
            if ((state & ControlStateEnum.Checked) != 0)
            {
                dc.Ellipse(bounds, SystemColors.WindowText, SystemColors.WindowText);
            }
        }
    }
}
