/*
 * Writes no content of its own for the fragment, only its child fragments through WriteChildren.
 */
using System.Drawing;

namespace C1.FenleVel.Export.Xps
{
	internal class XpsRenderEmptyFragmentWriter : XpsRenderFragmentWriter
	{
		public XpsRenderEmptyFragmentWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
			: base(rf, xc1mw)
		{ }
		public override void WriteContent(Rectangle draw, Rectangle clip)
		{
			WriteChildren(draw, clip);
		}
	}
}
