/*
 * Hands the whole fragment content to FallbackWrite through its ContentPainter, then writes child
 * fragments on top.
 */
using System.Drawing;

namespace C1.FenleVel.Export.Xps
{
	internal class XpsRenderFragmentFallbackWriter : XpsRenderFragmentWriter
	{
		public XpsRenderFragmentFallbackWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
			: base(rf, xc1mw)
		{ }
		public override void WriteContent(Rectangle draw, Rectangle clip)
		{
			_xc1mw.FallbackWrite(draw, clip, this.ContentPainter, null, null);
			WriteChildren(draw, clip);
		}
	}
}
