using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Util.Win;

namespace C1.FenleVel
{
	/// <summary>
	/// Base of the painters that draw the input controls of a document (buttons, check boxes,
	/// radio buttons, text boxes and combo boxes) in one of the <see cref="FormsStyleEnum"/> looks.
	/// The public methods take a Graphics, lay out the parts of the control for the zoom factor
	/// and call the protected per-part methods that each painter overrides.
	/// </summary>
	internal abstract class PainterBase
	{
		#region Constants
		/// <summary>
		/// Size in pixels (at zoom 1) of the check box square and of the radio button circle.
		/// </summary>
		protected const int c_CheckSize = 13;
		/// <summary>
		/// Gap in pixels (at zoom 1) between the check mark and the text.
		/// </summary>
		protected const int c_CheckTextGap = 3;

		private const uint DT_LEFT = 0x0000;
		private const uint DT_CENTER = 0x0001;
		private const uint DT_RIGHT = 0x0002;
		private const uint DT_VCENTER = 0x0004;
		private const uint DT_BOTTOM = 0x0008;
		private const uint DT_TOP = 0x0000;

		private const int DFCS_INACTIVE = 0x0100;
		private const int DFCS_PUSHED = 0x0200;
		private const int DFCS_CHECKED = 0x0400;
		private const int DFCS_HOT = 0x1000;
		#endregion

		#region Static painters
		private static PainterBase s_standardPainter;
		private static PainterBase s_acrobatPainter;
		private static PainterBase s_infoPathPainter;
		private static WinXpPainter s_winXpPainter;
		private static readonly object s_lock = new object();

		/// <summary>
		/// Gets the shared themed painter. Painters that swap their theme lock on it.
		/// </summary>
		public static WinXpPainter WinXpPainter
		{
			get
			{
				lock (s_lock)
				{
					if (s_winXpPainter == null)
						s_winXpPainter = new WinXpPainter();
					return s_winXpPainter;
				}
			}
		}

		/// <summary>
		/// Returns the shared painter of the forms style; each painter is created on first use.
		/// </summary>
		public static PainterBase GetPainter(FormsStyleEnum formsStyle)
		{
			switch (formsStyle)
			{
				case FormsStyleEnum.WinXp:
					return WinXpPainter;
				case FormsStyleEnum.InfoPath:
					lock (s_lock)
					{
						if (s_infoPathPainter == null)
							s_infoPathPainter = new InfoPathPainter();
						return s_infoPathPainter;
					}
				case FormsStyleEnum.Standard:
					lock (s_lock)
					{
						if (s_standardPainter == null)
							s_standardPainter = new StandardPainter();
						return s_standardPainter;
					}
				default:
					lock (s_lock)
					{
						if (s_acrobatPainter == null)
							s_acrobatPainter = new AcrobatPainter();
						return s_acrobatPainter;
					}
			}
		}
		#endregion

		#region System colors
		protected static Color COLOR_3DDKSHADOW
		{
			get { return SystemColors.ControlDarkDark; }
		}

		protected static Color COLOR_3DLIGHT
		{
			get { return SystemColors.ControlLight; }
		}

		protected static Color COLOR_BTNTEXT
		{
			get { return SystemColors.ControlText; }
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Shrinks bounds on every side by margin pixels scaled by the zoom factor.
		/// </summary>
		protected static Rectangle OffsetRect(Rectangle bounds, double zoomFactor, int margin)
		{
			int m = Utils.Round(margin * zoomFactor);
			Rectangle r = bounds;
			r.Inflate(-m, -m);
			if (r.Width < 0)
				r.Width = 0;
			if (r.Height < 0)
				r.Height = 0;
			return r;
		}

		/// <summary>
		/// Converts a content alignment to the DrawText horizontal and vertical format flags.
		/// </summary>
		protected static uint ContentAlignmentToDT(ContentAlignment alignment)
		{
			uint horz, vert;
			switch (alignment)
			{
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					horz = DT_CENTER;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					horz = DT_RIGHT;
					break;
				default:
					horz = DT_LEFT;
					break;
			}
			switch (alignment)
			{
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					vert = DT_VCENTER;
					break;
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					vert = DT_BOTTOM;
					break;
				default:
					vert = DT_TOP;
					break;
			}
			return horz | vert;
		}

		/// <summary>
		/// Converts the control state to the DrawFrameControl state flags.
		/// </summary>
		protected static int ControlStateToDFCS(ControlStateEnum state)
		{
			int result = 0;
			if ((state & ControlStateEnum.Disabled) != 0)
				result |= DFCS_INACTIVE;
			if ((state & ControlStateEnum.Pushed) != 0)
				result |= DFCS_PUSHED;
			if ((state & ControlStateEnum.Checked) != 0)
				result |= DFCS_CHECKED;
			if ((state & ControlStateEnum.Hot) != 0)
				result |= DFCS_HOT;
			return result;
		}

		/// <summary>
		/// Splits bounds into the rectangle of the check mark (placed by checkAlign) and the
		/// rectangle of the text (the rest, less a gap).
		/// </summary>
		protected static void LayoutCheck(Rectangle bounds, ContentAlignment checkAlign, double zoomFactor,
			out Rectangle checkBounds, out Rectangle textBounds)
		{
			int size = Math.Min(Utils.Round(c_CheckSize * zoomFactor), Math.Min(bounds.Width, bounds.Height));
			int gap = Utils.Round(c_CheckTextGap * zoomFactor);
			int x, y;
			switch (checkAlign)
			{
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					x = bounds.Left + (bounds.Width - size) / 2;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					x = bounds.Right - size;
					break;
				default:
					x = bounds.Left;
					break;
			}
			switch (checkAlign)
			{
				case ContentAlignment.TopLeft:
				case ContentAlignment.TopCenter:
				case ContentAlignment.TopRight:
					y = bounds.Top;
					break;
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					y = bounds.Bottom - size;
					break;
				default:
					y = bounds.Top + (bounds.Height - size) / 2;
					break;
			}
			checkBounds = new Rectangle(x, y, size, size);

			textBounds = bounds;
			switch (checkAlign)
			{
				case ContentAlignment.TopLeft:
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.BottomLeft:
					textBounds.X += size + gap;
					textBounds.Width -= size + gap;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					textBounds.Width -= size + gap;
					break;
				case ContentAlignment.TopCenter:
					textBounds.Y += size + gap;
					textBounds.Height -= size + gap;
					break;
				case ContentAlignment.BottomCenter:
					textBounds.Height -= size + gap;
					break;
			}
			if (textBounds.Width < 0)
				textBounds.Width = 0;
			if (textBounds.Height < 0)
				textBounds.Height = 0;
		}

		private static void FillParentBackground(GraphicsUtils.GdiDc dc, Rectangle bounds, Color parentBackColor)
		{
			if (!GraphicsUtils.IsColorEmpty(parentBackColor))
				dc.FillRect(bounds, parentBackColor);
		}
		#endregion

		#region Public drawing methods
		/// <summary>
		/// Gets the area of a text box inside its border.
		/// </summary>
		public abstract Rectangle GetTextBoxContentAreaBounds(Rectangle bounds, double zoomFactor);

		/// <summary>
		/// Gets the area of a text box where the edit control is placed: the content area less
		/// one more (zoomed) pixel on each side.
		/// </summary>
		public virtual Rectangle GetTextBoxEditAreaBounds(Rectangle bounds, double zoomFactor)
		{
			return OffsetRect(GetTextBoxContentAreaBounds(bounds, zoomFactor), zoomFactor, 1);
		}

		/// <summary>
		/// Gets the area of a combo box where the text (or the edit control) is placed; the drop
		/// down button is taken off by the caller.
		/// </summary>
		public virtual Rectangle GetComboBoxEditAreaBounds(Rectangle bounds, double zoomFactor)
		{
			return GetTextBoxEditAreaBounds(bounds, zoomFactor);
		}

		public void DrawButton(IntPtr controlHandle, Graphics graphics, Rectangle bounds, ControlStateEnum state,
			Color backColor, Color foreColor, string text, Font font, ContentAlignment textAlign, double zoomFactor)
		{
			using (GraphicsUtils.GdiDc dc = new GraphicsUtils.GdiDc(graphics, true))
			{
				PrepareButtonBackground(controlHandle, dc, bounds, state);
				DrawButton(controlHandle, dc, bounds, state, backColor, foreColor, text, font, textAlign);
			}
		}

		public void DrawCheckBox(IntPtr controlHandle, Graphics graphics, Rectangle bounds, ControlStateEnum state,
			Color backColor, Color foreColor, string text, Font font, Color parentBackColor,
			ContentAlignment textAlign, ContentAlignment checkAlign, CheckMarkStyleEnum checkMarkStyle, double zoomFactor)
		{
			Rectangle checkBounds, textBounds;
			LayoutCheck(bounds, checkAlign, zoomFactor, out checkBounds, out textBounds);
			using (GraphicsUtils.GdiDc dc = new GraphicsUtils.GdiDc(graphics, true))
			{
				FillParentBackground(dc, bounds, GraphicsUtils.IsColorEmpty(backColor) ? parentBackColor : backColor);
				if (checkMarkStyle == CheckMarkStyleEnum.RadioButton)
				{
					PrepareRadioButtonBackground(controlHandle, dc, checkBounds, state);
					DrawRadioButtonCheck(controlHandle, dc, checkBounds, state);
				}
				else
				{
					PrepareCheckBoxBackground(controlHandle, dc, checkBounds, state);
					DrawCheckBoxCheck(controlHandle, dc, checkBounds, state);
				}
				if (!string.IsNullOrEmpty(text))
					DrawCheckBoxText(controlHandle, dc, textBounds, state, foreColor, text, font, textAlign);
				if ((state & ControlStateEnum.Focused) != 0 && !string.IsNullOrEmpty(text))
					dc.DrawFocusRect(textBounds);
			}
		}

		public void DrawRadioButton(IntPtr controlHandle, Graphics graphics, Rectangle bounds, ControlStateEnum state,
			Color backColor, Color foreColor, string text, Font font, Color parentBackColor,
			ContentAlignment textAlign, ContentAlignment checkAlign, double zoomFactor)
		{
			Rectangle checkBounds, textBounds;
			LayoutCheck(bounds, checkAlign, zoomFactor, out checkBounds, out textBounds);
			using (GraphicsUtils.GdiDc dc = new GraphicsUtils.GdiDc(graphics, true))
			{
				FillParentBackground(dc, bounds, GraphicsUtils.IsColorEmpty(backColor) ? parentBackColor : backColor);
				PrepareRadioButtonBackground(controlHandle, dc, checkBounds, state);
				DrawRadioButtonCheck(controlHandle, dc, checkBounds, state);
				if (!string.IsNullOrEmpty(text))
					DrawRadioButtonText(controlHandle, dc, textBounds, state, foreColor, text, font, textAlign);
				if ((state & ControlStateEnum.Focused) != 0 && !string.IsNullOrEmpty(text))
					dc.DrawFocusRect(textBounds);
			}
		}

		public void DrawTextBox(IntPtr controlHandle, Graphics graphics, Rectangle bounds, ControlStateEnum state,
			Color backColor, Color foreColor, double zoomFactor)
		{
			using (GraphicsUtils.GdiDc dc = new GraphicsUtils.GdiDc(graphics, true))
			{
				PrepareTextBoxBackground(controlHandle, dc, bounds, state);
				DrawTextBox(controlHandle, dc, bounds, state, backColor, foreColor);
			}
		}

		public void DrawComboBox(IntPtr controlHandle, Graphics graphics, Rectangle bounds, ControlStateEnum state,
			Color backColor, Color foreColor, string text, Font font, Rectangle textBounds, bool drawText, double zoomFactor)
		{
			using (GraphicsUtils.GdiDc dc = new GraphicsUtils.GdiDc(graphics, true))
			{
				PrepareComboBoxBackground(controlHandle, dc, bounds, state);
				DrawComboBox(controlHandle, dc, bounds, state, backColor, foreColor, text, font, textBounds, drawText);
			}
		}

		public void DrawComboBoxButton(IntPtr controlHandle, Graphics graphics, Rectangle bounds, ControlStateEnum state, double zoomFactor)
		{
			using (GraphicsUtils.GdiDc dc = new GraphicsUtils.GdiDc(graphics, true))
			{
				PrepareComboBoxButtonBackground(controlHandle, dc, bounds, state);
				DrawComboBoxButton(controlHandle, dc, bounds, state);
			}
		}
		#endregion

		#region Per-part drawing
		/// <summary>
		/// Paints what shows through a partly transparent part before it is drawn; by default
		/// nothing, as the classic parts are opaque.
		/// </summary>
		protected virtual void PrepareTextBoxBackground(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
		}

		protected virtual void PrepareComboBoxButtonBackground(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
		}

		protected virtual void PrepareComboBoxBackground(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
		}

		protected virtual void PrepareButtonBackground(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
		}

		protected virtual void PrepareCheckBoxBackground(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
		}

		protected virtual void PrepareRadioButtonBackground(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state)
		{
		}

		protected abstract void DrawTextBox(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state, Color backColor, Color foreColor);

		protected abstract void DrawComboBoxButton(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state);

		protected abstract void DrawComboBox(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state,
			Color backColor, Color foreColor, string s, Font f, Rectangle textBounds, bool drawText);

		protected abstract void DrawButton(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state,
			Color backColor, Color foreColor, string s, Font f, ContentAlignment textAlign);

		protected abstract void DrawCheckBoxText(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state,
			Color foreColor, string s, Font f, ContentAlignment textAlign);

		protected abstract void DrawCheckBoxCheck(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state);

		protected abstract void DrawRadioButtonText(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state,
			Color foreColor, string s, Font f, ContentAlignment textAlign);

		protected abstract void DrawRadioButtonCheck(IntPtr controlHandle, GraphicsUtils.GdiDc dc, Rectangle bounds, ControlStateEnum state);
		#endregion
	}
}
