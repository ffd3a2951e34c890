/*
 * Writes a table fragment by letting the table draw itself at the XPS DPI on both axes and routing
 * each drawing step to a callback that emits XPS markup. The cell callback creates the writer
 * matching each cell fragment, so cell content reuses the other fragment writers.
 */
using System.Drawing;
using C1.FenleVel.Scripting;

namespace C1.FenleVel.Export.Xps
{
	internal class XpsRenderTableFragmentWriter : XpsRenderFragmentWriter
	{
		public XpsRenderTableFragmentWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
			: base(rf, xc1mw)
		{ }
		public override void WriteContent(Rectangle draw, Rectangle clip)
		{
			((RenderTableFragment)_rf).DrawTableFragment(
				draw,
				clip,
				_xc1mw.XpsC1DocPage.XpsDpi, _xc1mw.XpsC1DocPage.XpsDpi,
				true,
				_fillRectangleCallback,
				_drawCellCallback,
				_drawLineCallback,
				_drawRectangleCallback,
				null,
				true);
		}
		void _fillRectangleCallback(object cookie, Rectangle rc, Style style, IScriptContext context)
		{
			// Table fills get no rounded clip.
			_xc1mw.WriteC1Background(rc, RoundRectangleD.Empty, style, context, null);
		}
		void _drawCellCallback(object cookie, RenderFragment rf, Rectangle drawRc, Rectangle clipRc, bool renderInputControls, bool renderChildren)
		{
			// The background is written first, then content inside the inner rectangle clipped to
			// clipRc, then borders, so borders lie on top of content.
			FragmentRectangles fr = new FragmentRectangles(rf, _xc1mw.XpsC1DocPage.XpsDpi, drawRc);
			XpsRenderFragmentWriter rfw = XpsRenderFragmentWriter.CreateFragmentWriter(rf, _xc1mw);
			if (fr.HasBackground)
			{
				rfw.WriteBackground(
					fr.Background,
					_xc1mw.XpsC1DocPage.MakeRoundBordersRectangle(fr.BackgroundClip, rf.RenderObject.Style, rf)
					);
			}
			rfw.WriteContent(fr.InnerDraw, clipRc);
			if (fr.HasBorders)
			{
				rfw.WriteBorders(fr.Borders, fr.BordersThickness);
			}
		}
		void _drawLineCallback(object cookie, Point p1, Point p2, LineDef lineDef, float lineWidth)
		{
			_xc1mw.DrawLine(p1, p2, lineDef.Color, lineWidth, XpsMarkupWriter.LineCap.Flat);
		}
		void _drawRectangleCallback(object cookie, Rectangle rc, LineDef lineDef, float lineWidth)
		{
			_xc1mw.DrawRectangle(rc, lineDef.Color, lineWidth);
		}
	}
}
