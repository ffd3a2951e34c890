/*
 * Picks a writer for each kind of render fragment and gives the shared default behaviour. Content
 * is written by handing the fragment's children back to the page's ScanFragments, optionally
 * inside a clipping Canvas. Backgrounds and borders go to the markup writer, which holds the XPS
 * output and page context.
 */
using System;
using System.Xml;
using System.Drawing;
using C1.FenleVel.Util;
using C1.FenleVel.Scripting;
using System.Windows.Xps.Packaging;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace C1.FenleVel.Export.Xps
{
	internal class XpsRenderFragmentWriter
	{
		protected RenderFragment _rf;
		protected XpsC1MarkupWriter _xc1mw;

		/// <summary>
		/// The first matching fragment type wins. Line fragments are chosen by their render object,
		/// giving null for shapes other than lines and polygons. Any other fragment kind gets the
		/// fallback writer.
		/// </summary>
		public static XpsRenderFragmentWriter CreateFragmentWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
		{
			if (rf is RenderTextFragmentBase)
				return new XpsRenderTextFragmentWriter(rf, xc1mw);
			if (rf is RenderTableFragment)
				return new XpsRenderTableFragmentWriter(rf, xc1mw);
			if (rf is RenderImageFragment)
				return new XpsRenderImageFragmentWriter(rf, xc1mw);
			if (rf is RenderRectangleFragment)
				return new XpsRenderRectangleFragmentWriter(rf, xc1mw);
			if (rf is RenderLineFragment)
			{
				if (rf.RenderObject is RenderLine)
					return new XpsRenderLineFragmentWriter(rf, xc1mw);
				if (rf.RenderObject is RenderPolygon)
					return new XpsRenderPolygonFragmentWriter(rf, xc1mw);
				return null;
			}
			if (rf is RenderFieldFragment)
				return new XpsRenderFieldFragmentWriter(rf, xc1mw);
			if (rf is RenderSectionFragment)
				return new XpsRenderSectionFragmentWriter(rf, xc1mw);
			if (rf is RenderAreaFragment)
				return new XpsRenderAreaFragmentWriter(rf, xc1mw);
			if (rf is RenderEmptyFragment)
				return new XpsRenderEmptyFragmentWriter(rf, xc1mw);
			
			return new XpsRenderFragmentFallbackWriter(rf, xc1mw);
		}

		public XpsRenderFragmentWriter(RenderFragment rf, XpsC1MarkupWriter xc1mw)
		{
			_rf = rf;
			_xc1mw = xc1mw;
		}

		/// <summary>
		/// Only the clip is passed on; the children are placed by their own layout.
		/// </summary>
		protected void WriteChildren(Rectangle draw, Rectangle clip)
		{
			if (_rf.HasChildren)
				_xc1mw.XpsC1DocPage.ScanFragments(_rf.Children, clip);
		}
		protected void WriteChildren(Rectangle draw)
		{
			if (_rf.HasChildren)
				_xc1mw.XpsC1DocPage.ScanFragments(_rf.Children, Rectangle.Empty);
		}

		/// <summary>
		/// Has the shape of a FallbackPaintDelegate; it ignores the cookie and paints the
		/// fragment's content into rc.
		/// </summary>
		protected void ContentPainter(Graphics graphics, Rectangle rc, object cookie)
		{
			_rf.PaintContent(graphics, rc, Rectangle.Empty, true, false, IntPtr.Zero);
		}

		/// <summary>
		/// By default a fragment's content is just its children, with no clip.
		/// </summary>
		public virtual void WriteContent(Rectangle draw)
		{
			WriteChildren(draw, Rectangle.Empty);
		}
		/// <summary>
		/// Calls the virtual WriteContent(draw), so a subclass's content is wrapped in the clipping
		/// Canvas whenever the clip is not empty.
		/// </summary>
		public virtual void WriteContent(Rectangle draw, Rectangle clip)
		{
			if (!clip.IsEmpty)
			{
				_xc1mw.XmlWriter.WriteStartElement("Canvas");
				_xc1mw.WriteCanvasClip(clip);
			}
			WriteContent(draw);
			if (!clip.IsEmpty)
				_xc1mw.XmlWriter.WriteEndElement();
		}
		public virtual void WriteBackground(RectangleD draw, RoundRectangleD clip)
		{
			_xc1mw.WriteC1Background(_rf, draw, clip);
		}
		public virtual void WriteBorders(Rectangle bounds, OffsetsI borders)
		{
			_xc1mw.WriteC1Borders(_rf, bounds, borders);
		}
	}
}
