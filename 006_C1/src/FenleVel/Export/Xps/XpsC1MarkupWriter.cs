/*
 * Writes XPS page markup for a print document's fragments: backgrounds, text runs, images,
 * borders, and hyperlink and anchor targets. Coordinates come in as document units and are
 * converted to XPS pixels with the page's XpsDpi. Some things cannot be written as native markup,
 * such as non-gradient brushes, dashed borders and text runs that are not written as glyphs. For
 * these, FallbackWrite runs a GDI+ paint callback into an EMF metafile, turns it into a PNG page
 * image and fills a rectangle with it. Link data travels in a LinksInfo: each drawn layer calls
 * PopLink once, and WriteC1Background writes any links still left as linked paths.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using System.Xml.Linq;
using System.Collections.Generic;

using C1.FenleVel.Scripting;
using C1.FenleVel.Util;

using Color = System.Windows.Media.Color;
using Brush = System.Drawing.Brush;
using LinearGradientBrush = System.Drawing.Drawing2D.LinearGradientBrush;

namespace C1.FenleVel.Export.Xps
{
	internal class XpsC1MarkupWriter : XpsMarkupWriter
	{
		/// <summary>
		/// Alignment presets passed to FillRectangle; they differ only in the fifth constructor
		/// argument. FallbackWrite uses StretchFill to place its rasterized PNG.
		/// </summary>
		public static readonly ImageAlign ImageAlign_StretchSquare = new ImageAlign(ImageAlignHorzEnum.Left, ImageAlignVertEnum.Top, true, true, true, false, false);
		public static readonly ImageAlign ImageAlign_StretchFill = new ImageAlign(ImageAlignHorzEnum.Left, ImageAlignVertEnum.Top, true, true, false, false, false);

		protected XpsC1DocPage _xpsC1DocPage;
        /// <summary>
        /// Built once in the constructor as "&lt;sequence uri&gt;#{0}". The doubled braces survive
        /// the first Format, so GetHyperlinkTargetUri can later put an anchor name or page number
        /// in, e.g. page 3 gives "&lt;sequence uri&gt;#3".
        /// </summary>
        protected string _fdseqLinkTargetFmt = String.Empty;

		public XpsC1MarkupWriter(XmlWriter xmlWriter, XpsC1DocPage xpsC1DocPage) : 
			base(xmlWriter)
		{
			_xpsC1DocPage = xpsC1DocPage;
            _fdseqLinkTargetFmt = String.Format("{0}#{{0}}", _xpsC1DocPage.XpsC1Doc.XpsDoc.FixedDocumentSequenceWriter.Uri);
    	}

		public C1PrintDocument Document
		{
			get { return _xpsC1DocPage.Document; }
		}
		public XpsC1DocPage XpsC1DocPage
		{
			get { return _xpsC1DocPage; }
		}

		/// <summary>
		/// Paint callback for FallbackWrite; the cookie must be an XpsStyleCookie, and rc is filled
		/// with that style's background.
		/// </summary>
		private void BackgroundPainter(Graphics graphics, Rectangle rc, object cookie)
		{
			XpsStyleCookie sc = (XpsStyleCookie)cookie;
			GraphicsUtils.FillRect(graphics, sc.Style, sc.Context, rc.Left, rc.Top, rc.Width, rc.Height);
		}

		/// <summary>
		/// Receives a pixel-unit Graphics over the metafile and the rectangle where the content
		/// belongs, already shifted by the captured margins.
		/// </summary>
		public delegate void FallbackPaintDelegate(Graphics graphics, Rectangle rc, object cookie);

		/// <summary>
		/// Captures content that may spill outside draw by adding margins on each side. Each margin
		/// starts as the distance to the page edge, is narrowed to the clip's extent when a clip is
		/// given, and is then capped. With clip equal to draw, as the text path passes, all margins
		/// become 0 and the metafile is exactly draw's size.
		/// </summary>
		public void FallbackWrite(Rectangle draw, Rectangle clip, FallbackPaintDelegate fpd, object cookie, LinksInfo li)
		{
			int offLeft = draw.Left, offTop = draw.Top;
			SizeD pageSize = XpsC1DocPage.XpsPageSize;
			int offRight = (int) pageSize.Width - draw.Right, offBottom = (int) pageSize.Height - draw.Bottom;
			if (!clip.IsEmpty)
			{
				offLeft = Math.Min(offLeft, draw.Left - clip.Left);
				offTop = Math.Min(offTop, draw.Top - clip.Top);
				offRight = Math.Min(offRight, clip.Right - draw.Right);
				offBottom = Math.Min(offBottom, clip.Bottom - draw.Bottom);
			}
			// keep the metafile from growing bigger than the XPS page
			int xpsPageDpi = (int) XpsC1DocPage.XpsDpi;
			// Caps each margin at XpsDpi pixels, i.e. one inch at page resolution. Example:
			// draw.Left 50 and XpsDpi 96 keeps 50, while a right margin of 666 drops to 96.
			offLeft = Math.Min(offLeft, xpsPageDpi);
			offTop = Math.Min(offTop, xpsPageDpi);
			offRight = Math.Min(offRight, xpsPageDpi);
			offBottom = Math.Min(offBottom, xpsPageDpi);

			Rectangle rcMet = new Rectangle(0, 0, draw.Width + offLeft + offRight, draw.Height + offTop + offBottom);
			// A clip lying inside draw gives negative margins that shrink the metafile; if nothing
			// is left, nothing is written.
			if (rcMet.Width <= 0 || rcMet.Height <= 0)
				return;

			Metafile met;
			Graphics gCreation = Document.CreationGraphics;
			// The metafile needs a reference HDC from the document's creation Graphics. The
			// finally block releases it even if the Metafile constructor throws, since that
			// Graphics cannot be used while its HDC is held.
			IntPtr hdc = gCreation.GetHdc();
			try { met = new Metafile(hdc, rcMet, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual); }
			finally { gCreation.ReleaseHdc(hdc); }
			using (Graphics g = Graphics.FromImage(met))
			{
				g.PageUnit = GraphicsUnit.Pixel;
				// Painting is offset by the left and top margins, so spill-over to the left and
				// top still lands inside the metafile.
				fpd(g, new Rectangle(offLeft, offTop, draw.Width, draw.Height), cookie);
			}

			// convert to PNG
			Bitmap bmp = new Bitmap(met.Width, met.Height);
			// The bitmap takes the metafile's resolution, so its pixel size and the XpsImageInfo
			// resolution match what is drawn.
			bmp.SetResolution(met.HorizontalResolution, met.VerticalResolution);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.DrawImageUnscaled(met, 0, 0);
			}
			using (MemoryStream mem = new MemoryStream())
			{
				bmp.Save(mem, ImageFormat.Png);
				mem.Seek(0, SeekOrigin.Begin);

				// The PNG bytes become an image resource of the XPS document, referenced by the
				// XpsImageInfo below.
				XpsImage xpsImage = XpsC1DocPage.XpsC1Doc.XpsDoc.AddPageImage(XpsImageType.PngImageType, mem.GetBuffer());
				XpsImageInfo ii = new XpsImageInfo(xpsImage, XpsImageType.PngImageType, rcMet.Size, met.HorizontalResolution, met.VerticalResolution);
				// Placed back at draw's origin minus the margins, so the painted content lines up
				// with draw on the page.
				RectangleD rcmd = new RectangleD(draw.X - offLeft, draw.Y - offTop, rcMet.Width, rcMet.Height);
				FillRectangle(rcmd, ii, ImageAlign_StretchFill, XpsC1DocPage.XpsDpi, li);
			}
		}

		/// <summary>
		/// Uses the fragment's own style and builds its LinksInfo from the render object's
		/// hyperlink and non-text anchors.
		/// </summary>
		public void WriteC1Background(RenderFragment rf, RectangleD bounds, RoundRectangleD clip)
		{
			LinksInfo li = MakeLinksInfo(rf);
			Style style = rf.RenderObject.Style;
			WriteC1Background(bounds, clip, style, rf, li);
		}

		public void WriteC1Background(RectangleD draw, RoundRectangleD clip, Style style, IScriptContext context, LinksInfo li)
		{
			WriteC1Background(draw, clip, 0, style, context, li);
		}

		/// <summary>
		/// Layers are written in order: a solid colour or, failing that, a brush; then a background
		/// image; then any links still in li. Each layer that is drawn pops one link.
		/// </summary>
		public void WriteC1Background(RectangleD draw, RoundRectangleD clip, double angle, Style style, IScriptContext context, LinksInfo li)
		{
			// Clipping is needed only when the clip is not empty and either differs from draw or
			// has rounded corners.
			bool needClip = !clip.IsEmpty && (!clip.Rectangle.Equals(draw) || clip.IsRound);
			Color color = (Color)style.GetPropValue(Style.c_propBackColor, context);
			if (!GraphicsUtils.IsColorEmpty(color))
			{
				// A solid fill is clipped by geometry rather than a Canvas: it takes the round
				// clip shape itself, or draw intersected with the rectangular clip.
				RoundRectangleD rrd = new RoundRectangleD(draw, 0, 0);
				if (needClip)
				{
					if (clip.IsRound)
						rrd = clip;
					else
						rrd.Intersect(clip.Rectangle);
				}
				FillRectangle(rrd, angle, color, li);
				if (li != null)
					li.PopLink(true, true);
			}
			else
			{
				object brushObj = style.GetPropValue(Style.c_propBrush, context);
				if (brushObj != null)
				{
					using (Brush brush = Utils.FromWpfBrush((System.Windows.Media.Brush)brushObj))
					{
						SolidBrush sb = brush as SolidBrush;
						if (sb == null || !GraphicsUtils.IsColorEmpty(sb.Color)) // don't write transparent brush (workaround for SL5)
						{
							LinearGradientBrush lgBrush = brush as LinearGradientBrush; // if we ever support hatch backgrounds we will need an specific case for them
							if (lgBrush != null)
							{
								// Gradients fill all of draw, so clipping is done by wrapping them
								// in a Canvas with a clip.
								if (needClip)
								{
									XmlWriter.WriteStartElement("Canvas");
									WriteCanvasClip(clip);
								}
								FillRectangle(draw, angle, lgBrush, li);
								if (needClip)
									XmlWriter.WriteEndElement();
								if (li != null)
									li.PopLink(true, true);
							}
							else
							{
								// Other brush types are rasterized, using the clip's bounding
								// rectangle to limit the captured margins.
								FallbackWrite(draw.ToRectangle(), clip.Rectangle.ToRectangle(), BackgroundPainter, new XpsStyleCookie(style, context), li);
							}
						}
					}
				}
			}
			// The background image is drawn over the fill, inside its own clip Canvas when needed.
			DictionaryImageLink link = (DictionaryImageLink)style.GetPropValue(Style.c_propBackgroundImage, context);
			if (link != null && link.Image != null)
			{
				if (needClip)
				{
					XmlWriter.WriteStartElement("Canvas");
					WriteCanvasClip(clip);
				}
				ImageAlign imageAlign = style.GetBackgroundImageAlign(context);
				WriteC1Image(draw, angle, link.Image, link.ItemName, imageAlign, li);
				if (needClip)
					XmlWriter.WriteEndElement();
				if (li != null)
					li.PopLink(true, true);
			}
			// Links not used by a drawn layer, e.g. when the style has neither fill nor image, are
			// each written as a linked path over the drawn area, which is first cut to the clip
			// rectangle.
			if (li != null && !li.IsEmpty)
			{
				if (needClip)
					draw.Intersect(clip.Rectangle);
				while (!li.IsEmpty)
				{
					AddLinkedPath(draw, li);
					if (li != null)
						li.PopLink(true, true);
				}
			}
		}

		public void WriteC1Text(RenderFragment rf, Rectangle bounds, C1TextBase c1text, Rectangle clip)
		{
			// A Canvas is added only when a clip is given and the text itself reports that it
			// needs clipping.
			bool needClip = !clip.IsEmpty && c1text.ClippingNeeded;
			if (needClip)
			{
				XmlWriter.WriteStartElement("Canvas");
				WriteCanvasClip(clip);
			}
			WriteC1Text(rf, bounds, c1text);
			if (needClip)
				XmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Names one line fragment for TextPainter; -1 marks an unset index.
		/// </summary>
		private class FragDrawInfo
		{
			public C1TextBase C1Text;
			public int LineIndex = -1, FragIndex = -1;
			public FragDrawInfo(C1TextBase c1text, int lineIndex, int fragIndex)
			{
				C1Text = c1text; LineIndex = lineIndex; FragIndex = fragIndex;
			}
		}
		/// <summary>
		/// Result of the page's font lookup for one text fragment, filled through GetXpsFont's out
		/// parameters.
		/// </summary>
		private class FragFontInfo
		{
			public XpsFont XpsFont;
			public bool XpsFontBold, XpsFontItalic;
			public FontInfo FontInfo;
		}

		/// <summary>
		/// The cookie is either a FragDrawInfo, to draw one fragment, or the C1TextBase itself, to
		/// draw the whole text.
		/// </summary>
		private void TextPainter(Graphics graphics, Rectangle rc, object cookie)
		{
			FragDrawInfo fdi = cookie as FragDrawInfo;
			if (fdi != null)
				fdi.C1Text.DrawLineFragment(graphics, rc.X, rc.Y, fdi.LineIndex, fdi.FragIndex);
			else
				((C1TextBase) cookie).Draw(graphics, rc.X, rc.Y, false, rc);
		}

		/// <summary>
		/// The first pass looks up an XPS font for each text fragment and decides on a mode. In
		/// per-fragment mode each fragment is placed in XPS pixels and written as glyphs, as a
		/// raster image, or as an embedded image. Otherwise the whole text becomes one raster
		/// image. Text anchors are then written as named paths at their own rectangles.
		/// </summary>
		public void WriteC1Text(RenderFragment rf, Rectangle bounds, C1TextBase c1text)
		{
			if (c1text.Lines == null || c1text.Lines.Count == 0)
				return;

			// Jagged array indexed [line][fragment], kept for the second pass; entries for
			// non-text items stay null.
			FragFontInfo[][] ffis = new FragFontInfo[c1text.Lines.Count][];
			bool needFallbackText = false;
			for (int lineIndex = 0; lineIndex < c1text.Lines.Count; ++lineIndex)
			{
				C1TextBase.LineBase lim = c1text.Lines[lineIndex];
				ffis[lineIndex] = new FragFontInfo[lim.Count];
				for (int lineFragIdx = 0; lineFragIdx < lim.Count; ++lineFragIdx)
				{
					C1TextBase.LineRangeBase lfr = lim[lineFragIdx];
					if (lfr.Item.Hyperlink != null)
						needFallbackText = true;
					C1TextBase.TextItemBase ti = lfr.Item as C1TextBase.TextItemBase;
					if (ti != null)
					{
						FragFontInfo ffi = new FragFontInfo();
						ffi.XpsFont = XpsC1DocPage.GetXpsFont(ti.FontFamilyName, (ti.FontStyle & FontStyle.Bold) != 0, (ti.FontStyle & FontStyle.Italic) != 0, out ffi.XpsFontBold, out ffi.XpsFontItalic, out ffi.FontInfo);
						ffis[lineIndex][lineFragIdx] = ffi;
						if (ffi.XpsFont != null)
							needFallbackText = true;
					}
					else
					{
						ffis[lineIndex][lineFragIdx] = null;
						needFallbackText = true;
					}
				}
			}
			// Per-fragment writing is chosen when any fragment has a hyperlink, is not a text
			// item, or got an XPS font.
			if (needFallbackText)
			{
				// NormalAngle is in degrees, so 90 becomes π/2 radians.
				double angle = c1text.NormalAngle * Math.PI / 180;
				for (int lineIx = 0; lineIx < c1text.Lines.Count; ++lineIx)
				{
					C1TextBase.LineBase editLine = c1text.Lines[lineIx];
					for (int lfrIx = 0; lfrIx < editLine.Count; ++lfrIx)
					{
						C1TextBase.LineRangeBase lfr = editLine[lfrIx];
						if (lfr.Length == 0)	//Handle empty lines
							continue;
						FragFontInfo ffi = ffis[lineIx][lfrIx];
						// Each fragment gets its own LinksInfo that holds only its own hyperlink
						// target, with no anchor names.
						LinksInfo li = new LinksInfo(GetHyperlinkTargetUri(lfr, rf), null);
						PointD posDip; double w, h;
						c1text.GetLineFragmentPos(lineIx, lfrIx, out posDip, out w, out h);
						// The fragment position is in document units at CreationDpi. It becomes
						// pixels at XpsDpi and is then shifted by bounds, which are already in XPS
						// pixels.
						RectangleD rcFragDev = Utils.ConvertUnits(new RectangleD(posDip.X, posDip.Y, w, h), Document.ResolvedUnit, UnitTypeEnum.Pixel,
							Document.CreationDpi, Document.CreationDpi, XpsC1DocPage.XpsDpi, XpsC1DocPage.XpsDpi);
						rcFragDev.Offset(bounds.Location);
						// Only fragments whose style differs from the text's own style get their
						// own background; the text's background is written elsewhere.
						if (lfr.Item.Style != c1text.Style)
						{
							WriteC1Background(rcFragDev, RoundRectangleD.Empty, angle, lfr.Item.Style, rf, null);
						}

						if (lfr.Item is C1TextBase.TextItemBase)
						{
							string fragStr; double[] fragWidths;
							c1text.GetLineFragmentInfo(lineIx, lfrIx, out fragStr, out fragWidths);

							if (ffi.XpsFont != null)
							{
								using (Style.FontRef fontRef = ((C1TextBase.TextItemBase)(object)lfr.Item).GetFont())
								{
									// Points to pixels: 12 pt at 96 dpi gives 12 × 96 / 72 = 16
									// px.
									double sizeInPixels = fontRef.Font.SizeInPoints * XpsC1DocPage.XpsDpi / 72;
									if (lfr.Item.Style.TextPosition == TextPositionEnum.Subscript)
										sizeInPixels *= ffi.FontInfo.SubscriptQuotient; // no need to calculate their effect on width and space between characters - it is already taken into account by c1text
									else if (lfr.Item.Style.TextPosition == TextPositionEnum.Superscript)
										sizeInPixels *= ffi.FontInfo.SuperscriptQuotient;

									// The ascent is converted to XPS pixels so WriteGlyphs can
									// place the baseline relative to the fragment's top-left.
									double fragAscent = Utils.ConvertUnits(c1text.GetLineRangeAscent(lfr), Document.ResolvedUnit, UnitTypeEnum.Pixel, Document.CreationDpi, XpsC1DocPage.XpsDpi);

									WriteGlyphs(fragStr, fragWidths, ffi.XpsFont, ffi.XpsFontBold, ffi.XpsFontItalic, sizeInPixels,
										fontRef.Font.Bold, fontRef.Font.Italic, fontRef.Font.Underline, fontRef.Font.Strikeout, ffi.FontInfo,
										fragAscent, rcFragDev.TopLeft, rcFragDev.Width, angle, (Color)lfr.Item.Style.GetPropValue(Style.c_propTextColor, rf),
										li);
								}
							}
							else
							{
								li.ExtraData = fragStr;
								RectangleD rdDev = Utils.ConvertUnits(c1text.GetLineFragmentRectangle(lineIx, lfrIx), Document.ResolvedUnit, UnitTypeEnum.Pixel,
									Document.CreationDpi, Document.CreationDpi, XpsC1DocPage.XpsDpi, XpsC1DocPage.XpsDpi);
								rdDev.Offset(bounds.Location);
								var rc = rdDev.ToRectangle();
								// Draw and clip are both the fragment rectangle, so FallbackWrite
								// adds no margins and the image covers exactly this fragment.
								FallbackWrite(rc, rc, TextPainter, new FragDrawInfo(c1text, lineIx, lfrIx), li);
							}
						}
						else if (lfr.Item is C1TextBase.ObjectItemBase)
						{
							// Only ParagraphImage objects are written; other embedded objects
							// produce no markup here.
							ParagraphImage pi = ((C1TextBase.ObjectItemBase)(object)lfr.Item).Object as ParagraphImage;
							if (pi != null)
								WriteC1Image(rcFragDev, angle, pi.Image, null, ImageAlign.Default, li);
						}
					}
				}
			}
			else
			{
				LinksInfo li = new LinksInfo(null, null);
				li.ExtraData = c1text.Text.ToString();
				// The whole text is rasterized into bounds with no link information.
				FallbackWrite(bounds, bounds, TextPainter, c1text, null);
			}
			foreach (C1Anchor anchor in rf.RenderObject.Anchors)
			{
				if (!(anchor is C1AnchorText))
					continue;
				// PopAnchor gives the path name for the anchor; an empty result means there is
				// nothing to write for it.
				string path = _xpsC1DocPage.XpsC1Doc.PopAnchor(anchor.Name);
				if (String.IsNullOrEmpty(path))
					continue;
				RectangleD rcAnchor = RectangleD.Empty;
				bool found = false;
				rf.GetAnchorRect(anchor, ref rcAnchor, ref found);
				if (found)
				{
					rcAnchor = Utils.ConvertUnits(rcAnchor, Document.ResolvedUnit, UnitTypeEnum.Pixel,
								Document.CreationDpi, Document.CreationDpi, XpsC1DocPage.XpsDpi, XpsC1DocPage.XpsDpi);
					rcAnchor.Offset(bounds.Location);
					AddNamedPath(rcAnchor, path);
				}
			}
		}

		/// <summary>
		/// Collects path names for the non-text anchors only, since WriteC1Text writes text anchors
		/// at their own rectangles. Anchors for which PopAnchor gives no path are skipped, and
		/// names stays null when the object has no anchors.
		/// </summary>
		protected LinksInfo MakeLinksInfo(RenderFragment rf)
		{
			List<string> names = null;
			if (rf.RenderObject.Anchors != null && rf.RenderObject.Anchors.Count > 0)
			{
				names = new List<string>();
				foreach (C1Anchor anchor in rf.RenderObject.Anchors)
				{
					if (anchor is C1AnchorText)
						continue;
					string path = _xpsC1DocPage.XpsC1Doc.PopAnchor(anchor.Name);
					if (!String.IsNullOrEmpty(path))
						names.Add(path);
				}
			}
			return new LinksInfo(GetHyperlinkTargetUri(rf), names);
		}

		public string GetHyperlinkTargetUri(RenderFragment rf)
		{
			if (rf.RenderObject.Hyperlink == null)
				return null;
			return GetHyperlinkTargetUri(rf.RenderObject.Hyperlink.LinkTarget, rf);
		}
		public string GetHyperlinkTargetUri(C1TextBase.LineRangeBase lf, RenderFragment rf)
		{
			if (lf.Item.Hyperlink == null)
				return null;
			return GetHyperlinkTargetUri(lf.Item.Hyperlink.LinkTarget, rf);
		}
 
		/// <summary>
		/// In-document anchors map to "&lt;sequence uri&gt;#&lt;normalized name&gt;" and page
		/// targets to "&lt;sequence uri&gt;#&lt;page number&gt;". File targets give URL if it is
		/// well formed, or else PdfURL. Every other target kind, and a page target with no
		/// fragment, gives null.
		/// </summary>
		public string GetHyperlinkTargetUri(C1LinkTarget tgt, RenderFragment frag)
		{
			if (tgt == null)
				return null;

			if (tgt is C1LinkTargetAnchor)
			{
				return String.Format(CultureInfo.InvariantCulture, _fdseqLinkTargetFmt, XpsUtil.MakeNormalizedName(((C1LinkTargetAnchor)tgt).AnchorName));
			}
			if (tgt is C1LinkTargetDocumentLocation)
			{
				return null;
			}
			if (tgt is C1LinkTargetExternalAnchor)
			{
				return null;
			}
			if (tgt is C1LinkTargetFile)
			{
				if (Uri.IsWellFormedUriString(tgt.URL, UriKind.RelativeOrAbsolute))
					return tgt.URL;
				if (Uri.IsWellFormedUriString(tgt.PdfURL, UriKind.RelativeOrAbsolute))
					return tgt.PdfURL; 
				return null;
			}
			if (tgt is C1LinkTargetPage)
			{
				if (frag == null)
					return null;
				C1LinkTargetPage lt = (C1LinkTargetPage)tgt;
				int r;
				// Page.Index is 0-based and the page numbers written are 1-based. For Index 4
				// (page 5), Next gives 6, Previous gives 4, and Relative with PageNo -2 gives 3.
				switch (lt.PageJumpType)
				{
					case PageJumpTypeEnum.Absolute: r = lt.PageNo; break;
					case PageJumpTypeEnum.First: r = 1; break;
					case PageJumpTypeEnum.Last: r = frag.Page.PageCount; break;
					case PageJumpTypeEnum.Next: r = frag.Page.Index + 2; break;
					case PageJumpTypeEnum.Previous: r = frag.Page.Index; break;
					case PageJumpTypeEnum.Relative: r = frag.Page.Index + 1 + lt.PageNo; break;
					default: return null;
				}
				return String.Format(CultureInfo.InvariantCulture, _fdseqLinkTargetFmt, r);
			}
			if (tgt is C1LinkTargetUser)
			{
				return null;
			}
			return null;
		}

		public void WriteC1Image(RectangleD bounds, Image image, string imageName, IImageAlign imageAlign, LinksInfo li)
		{
			WriteC1Image(bounds, 0, image, imageName, imageAlign, li);
		}

		public void WriteC1Image(RectangleD bounds, double angle, Image image, string imageName, IImageAlign imageAlign, LinksInfo li) 
		{
			if (image == null)
				return;
			object key = XpsPagedImages.PagedImage.MakeKey(image, imageName); 
			XpsImageInfo imageInfo = _xpsC1DocPage.XpsC1Doc.Images[key]; 
			FillRectangle(bounds, angle, imageInfo, imageAlign, _xpsC1DocPage.XpsDpi, li);
		}

		/// <summary>
		/// Gives LineDef.Empty for an edge not flagged on this fragment when the matching split
		/// mode is None. It also does so for an unknown property, a null value or a zero width, so
		/// callers can test with IsEmpty alone.
		/// </summary>
		private LineDef _getBorder(RenderFragment rf, int style_prop)
		{
			switch (style_prop)
			{
				case Style.c_propBorderLeft:
					if (!rf.LeftEdge && rf.RenderObject.BordersSplitHorzMode == BordersSplitMode.None)
						return LineDef.Empty;
					break;
				case Style.c_propBorderTop:
					if (!rf.TopEdge && rf.RenderObject.BordersSplitVertMode == BordersSplitMode.None)
						return LineDef.Empty;
					break;
				case Style.c_propBorderRight:
					if (!rf.RightEdge && rf.RenderObject.BordersSplitHorzMode == BordersSplitMode.None)
						return LineDef.Empty;
					break;
				case Style.c_propBorderBottom:
					if (!rf.BottomEdge && rf.RenderObject.BordersSplitVertMode == BordersSplitMode.None)
						return LineDef.Empty;
					break;
				default:
					return LineDef.Empty;
			}
			LineDef def = (LineDef)(rf.RenderObject.Style.GetPropValue(style_prop, rf) ?? LineDef.Empty);
			if (def.Width.Value == 0)
				return LineDef.Empty;
			return def;
		}

		/// <summary>
		/// Carries the fragment and border widths to BordersPainter through FallbackWrite's untyped
		/// cookie.
		/// </summary>
		private class BordersPainterCookie
		{
			public RenderFragment RenderFragment;
			public Rectangle Borders;
			public OffsetsI BordersOffsets;
			public BordersPainterCookie(RenderFragment rf, Rectangle rcBorder, OffsetsI bordersOffsets)
			{ RenderFragment = rf; Borders = rcBorder; BordersOffsets = bordersOffsets; }
		}

		private void BordersPainter(Graphics graphics, Rectangle rc, object cookie)
		{
			BordersPainterCookie bpc = (BordersPainterCookie)cookie;
			bpc.RenderFragment.PaintBorders(graphics, rc, bpc.BordersOffsets);
		}

		/// <summary>
		/// Insets the outer bounds by half of each border width, so a stroke of that width centred
		/// on the path covers the border band. Integer halving: a left border of 3 moves X by 1.
		/// </summary>
		private RoundRectangleD GetRoundBordersMidRectangle(RectangleD outerBounds, OffsetsI borders, Style style, RenderFragment rf)
		{
			outerBounds.X += borders.Left / 2;
			outerBounds.Y += borders.Top / 2;
			outerBounds.Width -= borders.Left / 2 + borders.Right / 2;
			outerBounds.Height -= borders.Top / 2 + borders.Bottom / 2;
						
			return XpsC1DocPage.MakeRoundBordersRectangle(outerBounds, style, rf);
		}

		/// <summary>
		/// A run of the round outline from From to To in one colour. Top spans 11→2, right 2→5,
		/// bottom 5→8 and left 8→11, wrapping around at 11.
		/// </summary>
		private class BorderFragDesc
		{
			public int From, To;
			public Color Color;
			public double Thickness;
			public BorderFragDesc(int from, int to, Color color, double thickness) { From = from; To = to; Color = color; Thickness = thickness; }
		}

		/// <summary>
		/// Borders are written in one of four ways. Any non-solid dash style is rasterized whole.
		/// Four identical non-empty sides become one rectangle stroke. Round borders become merged
		/// colour runs. Anything else becomes four straight lines.
		/// </summary>
		public void WriteC1Borders(RenderFragment rf, Rectangle bounds, OffsetsI borders)
		{
			Style s = rf.RenderObject.Style;
			LineDef bl = _getBorder(rf, Style.c_propBorderLeft),
				bt = _getBorder(rf, Style.c_propBorderTop),
				br = _getBorder(rf, Style.c_propBorderRight),
				bb = _getBorder(rf, Style.c_propBorderBottom);

			if (bl.DashStyle != System.Drawing.Drawing2D.DashStyle.Solid || bt.DashStyle != System.Drawing.Drawing2D.DashStyle.Solid || br.DashStyle != System.Drawing.Drawing2D.DashStyle.Solid || bb.DashStyle != System.Drawing.Drawing2D.DashStyle.Solid)
			{
				FallbackWrite(bounds, Rectangle.Empty, BordersPainter, new BordersPainterCookie(rf, bounds, borders), null);
			}
			else if (!bl.IsEmpty() && bl.Equals(bt) && bl.Equals(br) && bl.Equals(bb))
			{
				var drw = this.GetRoundBordersMidRectangle((RectangleD)bounds, borders, s, rf);
				// All sides are equal here, so the top width stands for every side.
				this.DrawRectangle(drw, bt.Color, (double) borders.Top);
			}
			else if (s.IsBorderRound(rf))
			{
				var drw = this.GetRoundBordersMidRectangle((RectangleD)bounds, borders, s, rf);
				List<BorderFragDesc> bfds = new List<BorderFragDesc>();
				// Next sides of the same colour are merged into one run. Example: red top and
				// right, blue bottom, red left gives [11→5 red], [5→8 blue], [8→11 red]. The last
				// run then joins the first, giving [8→5 red] and [5→8 blue].
				if (!bt.IsEmpty())
					bfds.Add(new BorderFragDesc(11, 2, bt.Color, borders.Top));
				if (!br.IsEmpty() && br.Color == bt.Color)
					bfds[bfds.Count - 1].To = 5;
				else
					bfds.Add(new BorderFragDesc(2, 5, br.Color, borders.Right));
				if (!bb.IsEmpty() && bb.Color == br.Color)
					bfds[bfds.Count - 1].To = 8;
				else
					bfds.Add(new BorderFragDesc(5, 8, bb.Color, borders.Bottom));
				if (!bl.IsEmpty() && bl.Color == bb.Color)
					bfds[bfds.Count - 1].To = 11;
				else
					bfds.Add(new BorderFragDesc(8, 11, bl.Color, borders.Left));
				if (bfds.Count > 1 && !bl.IsEmpty() && bl.Color == bt.Color)
				{
					bfds[0].From = bfds[bfds.Count - 1].From;
					bfds.RemoveAt(bfds.Count - 1);
				}
				foreach (BorderFragDesc bfd in bfds)
					this.DrawRoundRectangleFragment(drw, bfd.From, bfd.To, bfd.Color, bfd.Thickness, LineCap.Flat);
			}
			else
			{
				// Lines are centred half a border width in from the edge. Vertical sides run only
				// between the inner edges of the top and bottom borders, so the full-width
				// horizontal sides own the corners.
				if (!bl.IsEmpty())
					DrawLine(new PointD(bounds.Left + borders.Left / 2, bounds.Top + borders.Top), new PointD(bounds.Left + borders.Left / 2, bounds.Bottom - borders.Bottom), bl.Color, borders.Left, LineCap.Flat);
				if (!br.IsEmpty())
					DrawLine(new PointD(bounds.Right - borders.Right / 2, bounds.Top + borders.Top), new PointD(bounds.Right - borders.Right / 2, bounds.Bottom - borders.Bottom), br.Color, borders.Right, LineCap.Flat);
				if (!bt.IsEmpty())
					DrawLine(new PointD(bounds.Left, bounds.Top + borders.Top / 2), new PointD(bounds.Right, bounds.Top + borders.Top / 2), bt.Color, borders.Top, LineCap.Flat);
				if (!bb.IsEmpty())
					DrawLine(new PointD(bounds.Left, bounds.Bottom - borders.Bottom / 2), new PointD(bounds.Right, bounds.Bottom - borders.Bottom / 2), bb.Color, borders.Bottom, LineCap.Flat);
			}
		}
	}
}
