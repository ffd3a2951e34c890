/*
 * Static helpers for the scalable controls: a hover test against the screen cursor, zoom scaling
 * of points and sizes, and a one-pixel rectangle outline.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.FenleVel
{
	internal static class ScalableControlsUtils
	{
		/// <summary>
		/// A control with no parent never counts as hovered.
		/// </summary>
		public static bool IsControlUnderMouse(System.Windows.Forms.Control control)
		{
			if (control.Parent == null) return false;
			System.Drawing.Point mousePos = System.Windows.Forms.Cursor.Position;
			return control.Parent.RectangleToScreen(control.Bounds).Contains(mousePos);
		}

		/// <summary>
		/// Math.Round rounds halves to even, so (3, 5) at zoom 0.5 gives (2, 2).
		/// </summary>
		public static System.Drawing.Point ScalePoint(
			System.Drawing.Point point, float zoomFactor)
		{
			return new System.Drawing.Point(
				(int)Math.Round(point.X * zoomFactor),
				(int)Math.Round(point.Y * zoomFactor));
		}

		public static System.Drawing.Size ScaleSize(
			System.Drawing.Size size, float zoomFactor)
		{
			return new System.Drawing.Size(
				(int)Math.Round(size.Width * zoomFactor),
				(int)Math.Round(size.Height * zoomFactor));
		}

		/// <summary>
		/// Four one-pixel strips drawn inside the rectangle keep the outline within exactly width
		/// by height pixels.
		/// </summary>
		public static void DrawBorder(Graphics graphics,
			int x, int y, int width, int height, System.Drawing.Color color)
		{
			using (System.Drawing.Brush brush = new SolidBrush(color))
			{
				graphics.FillRectangle(brush, x, y, 1, height); //left
				graphics.FillRectangle(brush, x, y, width, 1);  //top
				graphics.FillRectangle(brush, x + width - 1, y, 1, height); //right
				graphics.FillRectangle(brush, x, y + height - 1, width, 1); //bottom
			}
		}
	}
}
