/*
 * A layout and drawing fragment for an image render object. Auto-sizing and drawing are delegated
 * to ImageUtils, which is given the image of the owning RenderImage.
 */
using System.Drawing;
using C1.FenleVel.Util;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a fragment of <see cref="RenderImage"/>.
	/// </summary>
	public class RenderImageFragment : RenderFragment
	{
		internal RenderImageFragment()
			: base()
		{
		}

		internal RenderImageFragment(RenderObject ro)
			: base(ro)
		{
		}

		/// <summary>
		/// Gets the corresponding <see cref="RenderObject"/>.
		/// </summary>
		public new RenderImage RenderObject
		{
			get
			{
				// The cast throws InvalidCastException if the fragment's render object is not a
				// RenderImage.
				return (RenderImage)base.RenderObject;
			}
		}

		protected internal override void GetContentAutoWidth(double height, ref double width)
		{
			width = ImageUtils.GetContentAutoWidth(this, RenderObject.Image, height);
		}

		protected internal override void GetContentAutoHeight(double width, ref double height)
		{
			height = ImageUtils.GetContentAutoHeight(this, RenderObject.Image, width);
		}

		protected internal override void GetContentAutoSize(ref double width, ref double height)
		{
			ImageUtils.GetContentAutoSize(this, RenderObject.Image, ref width, ref height);
		}

		protected override DrawingFlagsEnum GetDrawingFlags(bool renderInputControls)
		{
			// BeginHyperlink is always set, and ContentIsEmpty is added only when there is no
			// image.
			DrawingFlagsEnum flags = DrawingFlagsEnum.BeginHyperlink;

			if (RenderObject.Image == null)
				flags |= DrawingFlagsEnum.ContentIsEmpty;

			return flags;
		}
		
		protected override void InternalDraw(Graphics graphics, Rectangle boundsRect, Rectangle drawingBoundsRect, bool renderInputControls, bool renderChildren)
		{
			// The last argument is true only when a document is attached and its EmfType is
			// EmfOnly.
			ImageUtils.Draw(this, RenderObject.Image, graphics, boundsRect, drawingBoundsRect, Document != null && Document.EmfType == System.Drawing.Imaging.EmfType.EmfOnly ? true : false);
		}
	}
}
