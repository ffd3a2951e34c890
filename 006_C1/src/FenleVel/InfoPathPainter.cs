/*
 * Draws text boxes as a one-pixel frame colored by control state around a filled interior, with a
 * one-unit content margin; all other painting comes from WinXpPainter.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace C1.FenleVel
{
	#region InfoPathPainter
	internal class InfoPathPainter : WinXpPainter
	{
		#region Public constants

		public const int c_TextBoxContentAreaMargin = 1;
		#endregion

		#region PainterBase overrides

		public override Rectangle GetTextBoxContentAreaBounds(Rectangle bounds, double zoomFactor)
		{
			return OffsetRect(bounds, zoomFactor, c_TextBoxContentAreaMargin);
		}

		protected override void DrawTextBox(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color backColor, Color foreColor)
		{
			if (GraphicsUtils.IsColorEmpty(backColor))
				backColor = SystemColors.Window;

			Color color;
			// Disabled is tested first, so it wins over Focused and Hot, and it also replaces any
			// caller back color with ButtonFace.
			if ((state & ControlStateEnum.Disabled) != 0)
			{
				color = SystemColors.ControlLight;
				backColor = SystemColors.ButtonFace;
			}
			else if ((state & ControlStateEnum.Focused) != 0)
				color = SystemColors.ActiveCaption;
			else if ((state & ControlStateEnum.Hot) != 0)
				color = ControlPaint.Dark(SystemColors.ActiveCaption);
			else
				color = SystemColors.ControlLight;
			dc.DrawFrameRectangle(bounds, color);
			// Shrinks by one pixel per side so the fill keeps the frame: 100x20 at (0,0) becomes
			// 98x18 at (1,1).
			bounds.Inflate(-1, -1);
			dc.FillRect(bounds, backColor);
		}
		#endregion
	}
	#endregion
}
