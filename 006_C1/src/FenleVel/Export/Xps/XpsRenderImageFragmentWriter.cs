/*
 * Writes an image fragment's image inside the draw rectangle, aligned by the style's ImageAlign
 * and passed along with its ImageName, then writes the fragment's children.
 */
using System.Drawing;

namespace C1.FenleVel.Export.Xps
{
	internal class XpsRenderImageFragmentWriter : XpsRenderFragmentWriter
	{
		public XpsRenderImageFragmentWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
			: base(rf, xc1mw)
		{ }
		public override void WriteContent(Rectangle draw)
		{
			RenderImageFragment rif = (RenderImageFragment)_rf;
			ImageAlign ia = rif.RenderObject.Style.GetImageAlign(rif);
			_xc1mw.WriteC1Image(draw, rif.RenderObject.Image, rif.RenderObject.ImageName, ia, null);

			WriteChildren(draw);
		}
	}
}
