/*
 * Writes a field fragment to XPS markup: a diagonal, horizontal or vertical line when the render
 * object defines a line slant, otherwise its image, RTF, text or check box content followed by its
 * children. A drawn slant line replaces all other content, children included.
 */
using System.Drawing;
using C1.FenleVel.Util;

namespace C1.FenleVel.Export.Xps
{
	internal class XpsRenderFieldFragmentWriter : XpsRenderFragmentWriter
	{
		public XpsRenderFieldFragmentWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
			: base(rf, xc1mw)
		{ }
		bool _drawLineSlant(Rectangle draw, Rectangle clip)
		{
			LineDef slantLine = ((RenderFieldFragment)_rf).RenderObject.GetLineSlant();
			if (slantLine == null)
			{
				return false;
			}
			// The line width is converted from its absolute length at the XPS DPI; a width that
			// comes out as 0 draws nothing and lets normal content be written instead.
			int thickness = _xc1mw.Document.FromRU(_xc1mw.Document.GetLengthAbsValue((LengthAbs)slantLine.Width.AsUnit, _rf.RenderObject.Style, _rf), _xc1mw.XpsC1DocPage.XpsDpi, false);
			if (thickness == 0)
			{
				return false;
			}
			PointD p1, p2;
			switch (((RenderFieldFragment)_rf).RenderObject.LineSlant)
			{
				case C1.TalleRen.LineSlantEnum.Down:
					p1 = new PointD(draw.Left, draw.Top);
					p2 = new PointD(draw.Right, draw.Bottom);
					break;
				case C1.TalleRen.LineSlantEnum.NoSlant:
					// Horizontal along the top edge when _rf.FC.G(width, height) holds, otherwise
					// vertical along the left edge.
					if (_rf.FC.G(draw.Width, draw.Height))
					{
						p1 = new PointD(draw.Left, draw.Top);
						p2 = new PointD(draw.Right, draw.Top);
					}
					else
					{
						p1 = new PointD(draw.Left, draw.Top);
						p2 = new PointD(draw.Left, draw.Bottom);
					}
					break;
				case C1.TalleRen.LineSlantEnum.Up:
					p1 = new PointD(draw.Left, draw.Bottom);
					p2 = new PointD(draw.Right, draw.Top);
					break;
				default:
					return false;
			}
			// A non-empty clip wraps the line in a clipped Canvas, whose end element below must
			// match this start.
			if (!clip.IsEmpty)
			{
				_xc1mw.XmlWriter.WriteStartElement("Canvas");
				_xc1mw.WriteCanvasClip(clip);
			}
			_xc1mw.DrawLine(p1, p2, slantLine.Color, thickness,
				XpsMarkupWriter.LineCap.Flat);
			if (!clip.IsEmpty)
			{
				_xc1mw.XmlWriter.WriteEndElement();
			}
			return true;
		}
		public override void WriteContent(Rectangle draw, Rectangle clip)
		{
			if (_drawLineSlant(draw, clip))
			{
				return;
			}
			// Every content case jumps to default by goto, so children are written after the
			// content in all cases.
			switch (((RenderFieldFragment)_rf).ContentType)
			{
				case RenderField.ContentTypeEnum.Image:
					ImageAlign ia = _rf.RenderObject.Style.GetImageAlign(_rf);
					_xc1mw.WriteC1Image(draw, ((RenderFieldFragment)_rf).RenderObject.GetRenderedImage(), null, ia, null);
					goto default;
				case RenderField.ContentTypeEnum.Rtf:
					_xc1mw.FallbackWrite(draw, clip, this.ContentPainter, null, null);
					goto default;
				case RenderField.ContentTypeEnum.Text:
				case RenderField.ContentTypeEnum.CheckBox:
					IRenderTextFragment rtf = (IRenderTextFragment)_rf;
					using (C1TextBase c1t = rtf.BuildC1Text(true))
					{
						// Text is laid out within the fragment's inner width and height before
						// writing, and the C1Text is disposed afterwards.
						c1t.Measure(_rf.Document, _rf.InnerWidth, _rf.InnerHeight, false, false);
						_xc1mw.WriteC1Text(_rf, draw, c1t, clip);
					}
					goto default;
				case RenderField.ContentTypeEnum.Empty:
				default:
					WriteChildren(draw, clip);
					break;
			}
		}
	}
}
