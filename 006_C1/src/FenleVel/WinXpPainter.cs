/*
 * Paints text boxes, combo boxes, push buttons, check boxes and radio buttons with the current
 * visual-style theme through an XPTheme wrapper, falling back to StandardPainter drawing whenever
 * XPTheme.Available is false. Each draw method maps the ControlStateEnum flags to a theme state
 * id. It then either lets the theme draw the whole background, or fills the content area with the
 * caller's back color, removes that area from the clip region and lets the theme draw only the
 * border around it. The Prepare methods paint the parent's background first where the themed part
 * is partially transparent. The theme object is rebuilt when the system visual style changes and
 * released on Dispose.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using C1.Util;
using C1.Util.Win;

namespace C1.FenleVel
{
	#region WinXpPainter
	internal class WinXpPainter : StandardPainter, IDisposable
	{
		/// <summary>
		/// Theme handle wrapper; replaced by RecreateTheme and set to null by Dispose.
		/// </summary>
		private XPTheme _xpTheme;

		#region Construction/destruction
		public WinXpPainter()
		{
			_xpTheme = new XPTheme();

			SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
		}

		~WinXpPainter()
		{
			Dispose();
		}

		private void RecreateTheme()
		{
			// Swaps the theme while holding the lock on PainterBase.WinXpPainter, so dispose and
			// replace happen as one step for anything that locks that object too.
			lock (PainterBase.WinXpPainter)
			{
				((IDisposable)_xpTheme).Dispose();
				_xpTheme = new XPTheme();
			}
		}
		#endregion

		#region Event handling

		private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
			// Only a visual-style change rebuilds the theme; other preference categories leave it
			// as is.
			if (e.Category == UserPreferenceCategory.VisualStyle)
				RecreateTheme();
		}
		#endregion

		#region State converting methods

		private static EDITTEXT ControlStateToEditState(ControlStateEnum state)
		{
			// Priority is Focused, Disabled, Hot, ReadOnly: a focused disabled box maps to
			// ETS_FOCUSED, and ReadOnly is used only when none of the other three flags is set.
			if ((state & ControlStateEnum.Focused) != 0)
				return EDITTEXT.ETS_FOCUSED;
			if ((state & ControlStateEnum.Disabled) != 0)
				return EDITTEXT.ETS_DISABLED;
			if ((state & ControlStateEnum.Hot) != 0)
				return EDITTEXT.ETS_HOT;
			if ((state & ControlStateEnum.ReadOnly) != 0)
				return EDITTEXT.ETS_READONLY;

			return EDITTEXT.ETS_NORMAL;
		}

		private static COMBOBOX ControlStateToComboBoxState(ControlStateEnum state)
		{
			// Priority is Disabled, Pushed, Hot; Focused does not affect the combo button.
			if ((state & ControlStateEnum.Disabled) != 0)
				return COMBOBOX.CBXS_DISABLED;
			if ((state & ControlStateEnum.Pushed) != 0)
				return COMBOBOX.CBXS_PRESSED;
			if ((state & ControlStateEnum.Hot) != 0)
				return COMBOBOX.CBXS_HOT;

			return COMBOBOX.CBXS_NORMAL;
		}

		private static PUSHBUTTON ControlStateToPushButtonState(ControlStateEnum state)
		{
			if ((state & ControlStateEnum.Disabled) != 0)
				return PUSHBUTTON.PBS_DISABLED;
			if ((state & ControlStateEnum.Pushed) != 0)
				return PUSHBUTTON.PBS_PRESSED;
			if ((state & ControlStateEnum.Hot) != 0)
				return PUSHBUTTON.PBS_HOT;
			// Default is checked last, so a default button shows pressed or hot while those flags
			// are set.
			if ((state & ControlStateEnum.Default) != 0)
				return PUSHBUTTON.PBS_DEFAULTED;
			return PUSHBUTTON.PBS_NORMAL;
		}

		private static CHECKBOX CheckBoxSelect(ControlStateEnum state, CHECKBOX checkedState, CHECKBOX uncheckedState, CHECKBOX indeterminateState)
		{
			// Checked wins if both flags are set; neither flag gives the mixed state.
			if ((state & ControlStateEnum.Checked) != 0)
				return checkedState;
			if ((state & ControlStateEnum.Unchecked) != 0)
				return uncheckedState;
			return indeterminateState;
		}

		private static CHECKBOX ControlStateToCheckBoxState(ControlStateEnum state)
		{
			// The interaction state (Disabled, Pushed, Hot, then normal) picks the group and
			// CheckBoxSelect picks checked, unchecked or mixed inside it; e.g. Hot plus Unchecked
			// gives CBS_UNCHECKEDHOT.
			if ((state & ControlStateEnum.Disabled) != 0)
				return CheckBoxSelect(state, CHECKBOX.CBS_CHECKEDDISABLED, CHECKBOX.CBS_UNCHECKEDDISABLED, CHECKBOX.CBS_MIXEDDISABLED);
			if ((state & ControlStateEnum.Pushed) != 0)
				return CheckBoxSelect(state, CHECKBOX.CBS_CHECKEDPRESSED, CHECKBOX.CBS_UNCHECKEDPRESSED, CHECKBOX.CBS_MIXEDPRESSED);
			if ((state & ControlStateEnum.Hot) != 0)
				return CheckBoxSelect(state, CHECKBOX.CBS_CHECKEDHOT, CHECKBOX.CBS_UNCHECKEDHOT, CHECKBOX.CBS_MIXEDHOT);
			return CheckBoxSelect(state, CHECKBOX.CBS_CHECKEDNORMAL, CHECKBOX.CBS_UNCHECKEDNORMAL, CHECKBOX.CBS_MIXEDNORMAL);
		}

		private static RADIOBUTTON RadioButtonSelect(ControlStateEnum state, RADIOBUTTON checkedState, RADIOBUTTON uncheckedState)
		{
			// Radio buttons have no mixed state, so anything not flagged Checked draws unchecked.
			if ((state & ControlStateEnum.Checked) != 0)
				return checkedState;
			return uncheckedState;
		}

		private static RADIOBUTTON ControlStateToRadioButtonState(ControlStateEnum state)
		{
			if ((state & ControlStateEnum.Disabled) != 0)
				return RadioButtonSelect(state, RADIOBUTTON.RBS_CHECKEDDISABLED, RADIOBUTTON.RBS_UNCHECKEDDISABLED);
			if ((state & ControlStateEnum.Pushed) != 0)
				return RadioButtonSelect(state, RADIOBUTTON.RBS_CHECKEDPRESSED, RADIOBUTTON.RBS_UNCHECKEDPRESSED);
			if ((state & ControlStateEnum.Hot) != 0)
				return RadioButtonSelect(state, RADIOBUTTON.RBS_CHECKEDHOT, RADIOBUTTON.RBS_UNCHECKEDHOT);
			return RadioButtonSelect(state, RADIOBUTTON.RBS_CHECKEDNORMAL, RADIOBUTTON.RBS_UNCHECKEDNORMAL);
		}
		#endregion

		#region Other methods

		private void DrawText(IntPtr dc, Win32.RECT rc, string s, Font f, Color color, uint formatFlags, CLASSES controlClass, int iPartId, int iStateId, ControlStateEnum state)
		{
			// Null or empty text draws nothing and creates no GDI objects.
			if ((s == null) || (s.Length <= 0))
				return;
			Win32.LOGFONT l = new Win32.LOGFONT();

			GraphicsUtils.ToLogFont(f, l);
			// Builds a GDI font from the .NET font and selects it into the DC, keeping the
			// previous font to restore later.
			IntPtr hfont = Win32.CreateFontIndirect(l);
			IntPtr oldFont = Win32.SelectObject(dc, hfont);
			// Transparent mode keeps the already painted background behind the glyphs.
			int oldBkMode = Win32.SetBkMode(dc, Win32.TRANSPARENT);
			// Lets GdiDc.AdjustTextRect adjust rc for this text and these flags before drawing.
			GraphicsUtils.GdiDc.AdjustTextRect(dc, s, ref rc, formatFlags);

			// An empty color means the theme's own text color for this class, part and state;
			// otherwise plain GDI DrawText uses the given color, and the old text color is
			// restored afterwards.
			if (GraphicsUtils.IsColorEmpty(color))
			{
				_xpTheme.DrawText(controlClass, dc, iPartId, iStateId, s, (int)formatFlags, rc.ToRectangle());
			}
			else
			{
				int oldColor = Win32.SetTextColor(dc, ColorTranslator.ToWin32(color));
				Win32.DrawText(dc, s, s.Length, ref rc, formatFlags);
				Win32.SetTextColor(dc, oldColor);
			}

			// Restores the DC before deleting the font, because a GDI font must not be deleted
			// while still selected into a DC.
			Win32.SetBkMode(dc, oldBkMode);
			Win32.SelectObject(dc, oldFont);
			Win32.DeleteObject(hfont);
		}

		private void DrawText(IntPtr dc, Rectangle bounds, string s, Font f, Color color, uint formatFlags, CLASSES controlClass, int iPartId, int iStateId, ControlStateEnum state)
		{
			DrawText(dc, new Win32.RECT(bounds), s, f, color, formatFlags, controlClass, iPartId, iStateId, state);
		}
		#endregion

		#region IDisposable implementation

		public void Dispose()
		{
			// The null check makes a second Dispose skip the theme release.
			if (_xpTheme != null)
			{
				((IDisposable)_xpTheme).Dispose();
				_xpTheme = null;
			}
			SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
		}
		#endregion

		#region IPainter implementation

		public override Rectangle GetTextBoxContentAreaBounds(Rectangle bounds, double zoomFactor)
		{
			Rectangle r;
			if (XPTheme.Available)
			{
				// Measures against a screen DC, released in finally even if the theme call throws.
				IntPtr dc = Win32.GetDC(IntPtr.Zero);
				try
				{
					// The theme's content rect is taken at unzoomed size and only its margins are
					// scaled: bounds (0,0,100,20) with content (2,2,96,16) at zoom 1.5 gives
					// (3,3,94,14).
					r = _xpTheme.GetBackgroundContentRect(CLASSES.EDIT, dc, 1, 1, bounds);
					r = new Rectangle(
						bounds.Left + Utils.Round((r.Left - bounds.Left) * zoomFactor),
						bounds.Top + Utils.Round((r.Top - bounds.Top) * zoomFactor),
						bounds.Width - Utils.Round((bounds.Width - r.Width) * zoomFactor),
						bounds.Height - Utils.Round((bounds.Height - r.Height) * zoomFactor) );
				}
				finally
				{
					Win32.ReleaseDC(IntPtr.Zero, dc);
				}

			}
			else
				return base.GetTextBoxContentAreaBounds(bounds, zoomFactor);

			return r;
		}

		protected override void PrepareTextBoxBackground(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
			// Paints the parent behind the edit part only if the theme reports that part partially
			// transparent for this state, so see-through edges show the parent.
			if (_xpTheme.IsThemeBackgroundPartiallyTransparent(1, (int)ControlStateToEditState(state), CLASSES.EDIT))
				XPTheme.DrawParentBackground(controlHandle, dc.Dc, bounds);
		}

		protected override void DrawTextBox(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color backColor, Color foreColor)
		{
			if (XPTheme.Available)
			{
				int iStateId = (int)ControlStateToEditState(state);
				// Without a custom back color the theme draws the whole box, interior included.
				if (GraphicsUtils.IsColorEmpty(backColor))
				{
					_xpTheme.DrawBackground(CLASSES.EDIT, dc.Dc, 1, iStateId, bounds);
					return;
				}

				// Fills the content area with backColor, removes it from the clip region with
				// RGN_DIFF, then lets the theme draw, which now only touches the border outside
				// it.
				Rectangle contentRect = _xpTheme.GetBackgroundContentRect(CLASSES.EDIT, dc.Dc, 1, iStateId, bounds);
				dc.FillRect(contentRect, backColor);
				dc.SetClipRegion(contentRect, Win32.RGN_DIFF);
				_xpTheme.DrawBackground(CLASSES.EDIT, dc.Dc, 1, iStateId, bounds);
			}
			else
				base.DrawTextBox(controlHandle, dc, bounds, state, backColor, foreColor);
		}

		protected override void PrepareComboBoxButtonBackground(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
			// Same check as for the text box, but with the combo box class and its button states.
			if (_xpTheme.IsThemeBackgroundPartiallyTransparent(1, (int)ControlStateToComboBoxState(state), CLASSES.COMBOBOX))
				XPTheme.DrawParentBackground(controlHandle, dc.Dc, bounds);
		}

		protected override void DrawComboBoxButton(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
			if (XPTheme.Available)
			{
				int iStateId = (int)ControlStateToComboBoxState(state);
				_xpTheme.DrawBackground(CLASSES.COMBOBOX, dc.Dc, 1, iStateId, bounds);
			}
			else
				base.DrawComboBoxButton(controlHandle, dc, bounds, state);
		}

		protected override void PrepareComboBoxBackground(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
			// Uses the EDIT class and edit states, matching how DrawComboBox paints its body.
			if (_xpTheme.IsThemeBackgroundPartiallyTransparent(1, (int)ControlStateToEditState(state), CLASSES.EDIT))
				XPTheme.DrawParentBackground(controlHandle, dc.Dc, bounds);
		}
		protected override void DrawComboBox(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color backColor, Color foreColor, string s, Font f, Rectangle textBounds, bool drawText)
		{
			if (XPTheme.Available)
			{
				int iStateId = (int)ControlStateToEditState(state);
				// Focused text is drawn first on a Highlight fill with a focus rectangle, then
				// removed from the clip so the later background drawing leaves it intact.
				if (drawText && ((state & ControlStateEnum.Focused) != 0))
				{
					dc.FillRect(textBounds, SystemColors.Highlight);
					dc.DrawFocusRect(textBounds);
					DrawText(dc.Dc, textBounds, s, f, foreColor, (uint)DrawTextFormatFlags.DT_VCENTER, CLASSES.EDIT, 1, (int)ControlStateToEditState(state), state);
					dc.SetClipRegion(textBounds, Win32.RGN_DIFF);
				}
				if (GraphicsUtils.IsColorEmpty(backColor))
				{
					_xpTheme.DrawBackground(CLASSES.EDIT, dc.Dc, 1, iStateId, bounds);
					// Unfocused text goes over the themed background, since drawing it earlier
					// would be covered.
					if (drawText && ((state & ControlStateEnum.Focused) == 0))
					{
						DrawText(dc.Dc, textBounds, s, f, foreColor, (uint)DrawTextFormatFlags.DT_VCENTER, CLASSES.EDIT, 1, (int)ControlStateToEditState(state), state);
					}
				}
				else
				{
					// Custom back color: fill the content area, draw unfocused text on it, then
					// remove that area from the clip so the theme only paints the border.
					Rectangle contentRect = _xpTheme.GetBackgroundContentRect(CLASSES.EDIT, dc.Dc, 1, iStateId, bounds);
					dc.FillRect(contentRect, backColor);
					if (drawText)
					{
						if ((state & ControlStateEnum.Focused) == 0)
							DrawText(dc.Dc, textBounds, s, f, foreColor, (uint)DrawTextFormatFlags.DT_VCENTER, CLASSES.EDIT, 1, (int)ControlStateToEditState(state), state);
					}
					dc.SetClipRegion(contentRect, Win32.RGN_DIFF);
					_xpTheme.DrawBackground(CLASSES.EDIT, dc.Dc, 1, iStateId, bounds);
				}
			}
			else
				base.DrawComboBox(controlHandle, dc, bounds, state, backColor, foreColor, s, f, textBounds, drawText);
		}

		protected override void PrepareButtonBackground(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
			if (_xpTheme.IsThemeBackgroundPartiallyTransparent(1, (int)ControlStateToPushButtonState(state), CLASSES.BUTTON))
				XPTheme.DrawParentBackground(controlHandle, dc.Dc, bounds);
		}

		protected override void DrawButton(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color backColor, Color foreColor, string s, Font f, ContentAlignment textAlign)
		{
			if (XPTheme.Available)
			{
				int iStateId = (int)ControlStateToPushButtonState(state);
				Rectangle contentRect = _xpTheme.GetBackgroundContentRect(CLASSES.BUTTON, dc.Dc, 1, iStateId, bounds);
				// With a custom back color the interior is filled and given its text before the
				// theme draws, and is then clipped out so the theme paints only the frame around
				// it.
				if (!GraphicsUtils.IsColorEmpty(backColor))
				{
					dc.FillRect(contentRect, backColor);
					// Keeps text and focus rectangle one pixel inside the content area.
					contentRect.Inflate(-1, -1);
					DrawText(dc.Dc, contentRect, s, f, foreColor, (uint)DrawTextFormatFlags.DT_WORDBREAK | ContentAlignmentToDT(textAlign), CLASSES.BUTTON, 1, iStateId, state);
					if ((state & ControlStateEnum.Focused) != 0)
						dc.DrawFocusRect(contentRect);
					dc.SetClipRegion(contentRect, Win32.RGN_DIFF);
				}
				_xpTheme.DrawBackground(CLASSES.BUTTON, dc.Dc, 1, iStateId, bounds);
				// Without a custom back color the theme paints the full button first, and the text
				// and focus rectangle go on top.
				if (GraphicsUtils.IsColorEmpty(backColor))
				{
					contentRect.Inflate(-1, -1);
					DrawText(dc.Dc, contentRect, s, f, foreColor, (uint)DrawTextFormatFlags.DT_WORDBREAK | ContentAlignmentToDT(textAlign), CLASSES.BUTTON, 1, iStateId, state);
					if ((state & ControlStateEnum.Focused) != 0)
						dc.DrawFocusRect(contentRect);
				}
			}
			else
				base.DrawButton(controlHandle, dc, bounds, state, backColor, foreColor, s, f, textAlign);
		}

		protected override void PrepareCheckBoxBackground(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
			// Check boxes use the BP_CHECKBOX part instead of part 1, with state ids from
			// ControlStateToCheckBoxState.
			if (_xpTheme.IsThemeBackgroundPartiallyTransparent((int)BUTTON_PARTS.BP_CHECKBOX, (int)ControlStateToCheckBoxState(state), CLASSES.BUTTON))
				XPTheme.DrawParentBackground(controlHandle, dc.Dc, bounds);
		}

		protected override void DrawCheckBoxText(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color foreColor, string s, Font f, ContentAlignment textAlign)
		{
			// Passing the checkbox part and state lets an empty foreColor take the theme's text
			// color for that state.
			if (XPTheme.Available)
				DrawText(
					dc.Dc,
					bounds,
					s,
					f,
					foreColor,
					(uint)DrawTextFormatFlags.DT_WORDBREAK | ContentAlignmentToDT(textAlign),
					CLASSES.BUTTON,
					(int)BUTTON_PARTS.BP_CHECKBOX,
					(int)ControlStateToCheckBoxState(state),
					state);
			else
				base.DrawCheckBoxText(controlHandle, dc, bounds, state, foreColor, s, f, textAlign);
		}

		protected override void DrawCheckBoxCheck(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
			// Draws the check glyph alone as the themed BP_CHECKBOX background for this state.
			if (XPTheme.Available)
				_xpTheme.DrawBackground(CLASSES.BUTTON, dc.Dc, (int)BUTTON_PARTS.BP_CHECKBOX, (int)ControlStateToCheckBoxState(state), bounds);
			else
				base.DrawCheckBoxCheck(controlHandle, dc, bounds, state);
		}

		protected override void PrepareRadioButtonBackground(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
			// Same as the check box, with the BP_RADIOBUTTON part and radio state ids.
			if (_xpTheme.IsThemeBackgroundPartiallyTransparent((int)BUTTON_PARTS.BP_RADIOBUTTON, (int)ControlStateToRadioButtonState(state), CLASSES.BUTTON))
				XPTheme.DrawParentBackground(controlHandle, dc.Dc, bounds);
		}

		protected override void DrawRadioButtonText(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color foreColor, string s, Font f, ContentAlignment textAlign)
		{
			if (XPTheme.Available)
				DrawText(
					dc.Dc, 
					bounds, 
					s, 
					f, 
					foreColor, 
					(uint)DrawTextFormatFlags.DT_WORDBREAK | ContentAlignmentToDT(textAlign), 
					CLASSES.BUTTON, 
					(int)BUTTON_PARTS.BP_RADIOBUTTON, 
					(int)ControlStateToRadioButtonState(state),
					state);
			else
				base.DrawRadioButtonText(controlHandle, dc, bounds, state, foreColor, s, f, textAlign);
		}

		protected override void DrawRadioButtonCheck(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
			// Draws the radio glyph alone as the themed BP_RADIOBUTTON background for this state.
			if (XPTheme.Available)
				_xpTheme.DrawBackground(CLASSES.BUTTON, dc.Dc, (int)BUTTON_PARTS.BP_RADIOBUTTON, (int)ControlStateToRadioButtonState(state), bounds);
			else
				base.DrawRadioButtonCheck(controlHandle, dc, bounds, state);
		}
		#endregion
	}
	#endregion
}
