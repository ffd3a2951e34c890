using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace C1.FenleVel
{
	/// <summary>
	/// An input control whose value can be read and watched.
	/// </summary>
	internal interface IValueProvider
	{
		object Value { get; set; }
		event EventHandler ValueChanged;
	}

	/// <summary>
	/// An input control that is placed and sized for a zoom factor.
	/// </summary>
	internal interface IScalableControl
	{
		void SetBounds(int x, int y, int width, int height, double zoomFactor);
	}

	/// <summary>
	/// Draws a metafile itself (used for EMF+ metafiles that Graphics.DrawImage renders badly).
	/// </summary>
	public interface IMetafilePainter
	{
		void DrawMetafile(Graphics graphics, Metafile metafile, float x, float y, float width, float height);
	}
}
