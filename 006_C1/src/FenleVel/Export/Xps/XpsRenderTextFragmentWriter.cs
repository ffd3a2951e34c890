/*
 * Writes a text fragment through WriteC1Text using the C1Text the fragment prepares, disposing it
 * right after, then writes child fragments.
 */
using System.Drawing;
using C1.FenleVel.Util;

namespace C1.FenleVel.Export.Xps
{
	internal class XpsRenderTextFragmentWriter : XpsRenderFragmentWriter
	{
		public XpsRenderTextFragmentWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
			: base(rf, xc1mw)
		{ }
		public override void WriteContent(Rectangle draw, Rectangle clip)
		{
			using (C1TextBase c1t = ((RenderTextFragmentBase)_rf).PrepareForGetCharMethods())
			{
				_xc1mw.WriteC1Text(_rf, draw, c1t, clip);
			}
			WriteChildren(draw, clip);
		}
	}
}
