/*
 * Writes one page of the document into the open XPS package. Commit registers the page's anchors
 * and starts a page sized at 96 DPI. It then adds or reuses the fonts and images planned for this
 * page, recording new ones in the document-wide dictionaries. Finally it writes a Canvas whose
 * transform scales XpsDpi pixels to 96 DPI and emits the fragments inside it. ScanFragments
 * measures each visible fragment with FragmentRectangles and hands its background, content and
 * borders to a fragment writer that shares the markup writer made for this Commit. GetXpsFont and
 * MakeRoundBordersRectangle serve those writers and rely on the page lists that Commit fills
 * first.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Drawing;
using C1.FenleVel.Util;
using C1.FenleVel.Scripting;
using DRD = System.Drawing;
using WMI = System.Windows.Media.Imaging;

#endregion

namespace C1.FenleVel.Export.Xps
{
  internal class XpsC1DocPage
  {
    private XpsC1Doc _xpsC1Doc;
    private C1Page _page;
    /// <summary>
    /// Fonts usable on this page, both new and reused. Commit sets it before fragments are written,
    /// and GetXpsFont searches it.
    /// </summary>
    private List<EmbeddedFont> _pageFonts;
    private List<object> _pageImages;
    /// <summary>
    /// Exists only while Commit is writing fragments; it is null before and after.
    /// </summary>
    private XpsC1MarkupWriter _xc1mw;

    public XpsC1DocPage(XpsC1Doc xpsC1Doc, int pageIndex)
    {
      _xpsC1Doc = xpsC1Doc;
      _page = xpsC1Doc.Document.Pages[pageIndex];
    }

    public C1PrintDocument Document
    {
      get { return _xpsC1Doc.Document; }
    }

    public C1Page Page
    {
      get { return _page; }
    }
    
    public XpsC1Doc XpsC1Doc
    {
      get { return _xpsC1Doc; }
    }
    
    public float XpsDpi
    {
      get { return _xpsC1Doc.XpsDpi; }
    }

    /// <summary>
    /// Page size in pixels at XpsDpi, unlike the 96 DPI size that Commit passes to PageBegin.
    /// </summary>
    public SizeD XpsPageSize
    {
      get
      {
        double w = Document.ConvertUnit(_page.PageSettings.Width, UnitTypeEnum.Pixel, XpsDpi);
        double h = Document.ConvertUnit(_page.PageSettings.Height, UnitTypeEnum.Pixel, XpsDpi);
        return new SizeD(w, h);
      }
    }

    public double UnitToXpsPixel(Unit unit)
    {
      return _xpsC1Doc.UnitToXpsPixel(unit);
    }

    public double RuToXpsPixel(double ru)
    {
      return _xpsC1Doc.RuToXpsPixel(ru);
    }

    public void Commit()
    {
      _xpsC1Doc.XpsDoc.AddFixedPage();

      // Runs after AddFixedPage because it adds link targets to the page writer's list.
      _scanAnchors();

      // The page size is given at the 96 DPI XPS default; an 8.5 inch wide page, for example,
      // gives 816.
      _xpsC1Doc.XpsDoc.PageBegin(
        Document.ConvertUnit(_page.PageSettings.Width, UnitTypeEnum.Pixel, XpsUtil.XpsDefaultDpi),
        Document.ConvertUnit(_page.PageSettings.Height, UnitTypeEnum.Pixel, XpsUtil.XpsDefaultDpi));

      List<EmbeddedFont> newFonts, pageFonts;
      // Splits the page's fonts into those not yet in the package and those an earlier page
      // already added.
      _xpsC1Doc.XpsPagedFonts.GetPageFonts(_page.Index, out newFonts, out pageFonts);
      foreach (EmbeddedFont ef in newFonts)
      {
        // Dictionary.Add throws if a font is reported as new twice, so each font must be reported
        // as new only once across the document.
        _xpsC1Doc.Fonts.Add(ef,
          _xpsC1Doc.XpsDoc.AddPageFont(ef.ShouldObfuscate, ef.MustRestrict, ef.GetFontData()));
      }
      foreach (EmbeddedFont ef in pageFonts)
      {
        // Reused fonts are looked up by indexer, which throws KeyNotFoundException if no earlier
        // page added them.
        _xpsC1Doc.XpsDoc.ReusePageFont(_xpsC1Doc.Fonts[ef]);
      }
      _pageFonts = new List<EmbeddedFont>(newFonts.Count + pageFonts.Count);
      _pageFonts.AddRange(newFonts);
      _pageFonts.AddRange(pageFonts);

      {
        List<XpsPagedImages.PagedImage> newImages, reuseImages;
        _xpsC1Doc.XpsPagedImages.GetPageImages(_page.Index, out newImages, out reuseImages);
        _pageImages = new List<object>(newImages.Count + reuseImages.Count);
        foreach (XpsPagedImages.PagedImage pi in newImages)
        {
          XpsImageInfo ii = new XpsImageInfo(
            _xpsC1Doc.XpsDoc.AddPageImage(pi.XpsImageType, pi.ImageData),
            pi.XpsImageType, pi.ImageSize, pi.ImageDpiX, pi.ImageDpiY);
          // Images follow the same scheme: a new image is added with its type, size and DPI under
          // its image key, and a reused image must already be in the map.
          _xpsC1Doc.Images.Add(pi.ImageKey, ii);
          _pageImages.Add(pi.ImageKey);
        }
        foreach (XpsPagedImages.PagedImage pi in reuseImages)
        {
          _xpsC1Doc.XpsDoc.ReusePageImage(_xpsC1Doc.Images[pi.ImageKey].XpsImage);
          _pageImages.Add(pi.ImageKey);
        }
      }

      XmlWriter xrw = _xpsC1Doc.XpsDoc.XmlWriter;
      xrw.WriteStartElement("Canvas");

      // Both axes are scaled by 96 / XpsDpi. With an XpsDpi of 300 the transform is
      // 0.32,0,0,0.32,0,0, so coordinates inside are written at the document DPI.
      xrw.WriteAttributeString("RenderTransform",
        string.Format(CultureInfo.InvariantCulture,
          "{0},0,0,{1},0,0",
          (double)XpsUtil.XpsDefaultDpi / (double)XpsDpi,
          (double)XpsUtil.XpsDefaultDpi / (double)XpsDpi));

      // With ClipPage on, fragments are clipped to the resolved page bounds in pixels; an empty
      // rectangle means no page clip.
      Rectangle clipPageRect = Document.ClipPage
        ? Document.FromRU(_page.ResolvedPage.Bounds, XpsDpi, XpsDpi, false)
        : Rectangle.Empty;

      if (_page.HasFragments)
      {
        // The markup writer is used only for this scan and is cleared afterwards.
        _xc1mw = new XpsC1MarkupWriter(xrw, this);
        ScanFragments(_page.Fragments, clipPageRect);
        _xc1mw = null;
      }

      xrw.WriteEndElement(); // Canvas

      _xpsC1Doc.XpsDoc.PageEnd();

      _xpsC1Doc.XpsDoc.CommitFixedPage();
    }

    /// <summary>
    /// Makes two passes over the list. The first measures every visible fragment and notes whether
    /// any crosses parentClip; the second writes them.
    /// </summary>
    public void ScanFragments(RenderFragmentCollection fragments, Rectangle parentClip)
    {
      bool clipContent = false;

      List<FragmentRectangles> frags = new List<FragmentRectangles>(fragments.Count);

      // measure layout
      for (int f = 0; f < fragments.Count; f++)
      {
        // Invisible fragments get a null entry, so frags stays index-aligned with fragments.
        FragmentRectangles fr = null;
        RenderFragment rf = fragments[f];
        if (rf.RenderObject.Visibility == VisibilityEnum.Visible)
        {
          fr = new FragmentRectangles(rf, XpsDpi);
          if (!parentClip.IsEmpty)
            if (fr.ClippedBy(parentClip))
              clipContent = true;
        }
        frags.Add(fr);
      }

      // If any fragment crosses the parent clip, one clipped Canvas wraps the whole group instead.
      if (clipContent)
      {
        _xpsC1Doc.XpsDoc.XmlWriter.WriteStartElement("Canvas");
        _xc1mw.WriteCanvasClip((RectangleD)parentClip);
      }

      for (int f = 0; f < fragments.Count; f++)
      {
        RenderFragment rf = fragments[f];
        if (rf.RenderObject.Visibility == VisibilityEnum.Visible)
        {
          XpsRenderFragmentWriter fw = XpsRenderFragmentWriter.CreateFragmentWriter(rf, _xc1mw);

          // Background, then content, then borders, so borders paint over content and content
          // paints over the background.
          if (frags[f].HasBackground)
            fw.WriteBackground((RectangleD)frags[f].Background,
              MakeRoundBordersRectangle((RectangleD)frags[f].BackgroundClip, rf.RenderObject.Style, rf));

          // A fragment gets its own clip only if its render object asks for clipping or its clip
          // differs from its content rectangle; otherwise clipRect is empty.
          Rectangle clipRect = (rf.RenderObject.Clip || frags[f].SplitAsPicture) ?
            frags[f].Clip :
            Rectangle.Empty;
          // Without the wrapping Canvas, the parent clip is applied to each fragment by
          // intersection. An empty clipRect stays empty, so a fragment without its own clip gets
          // no clip here.
          if (!clipContent && !parentClip.IsEmpty)
            clipRect.Intersect(parentClip);
          fw.WriteContent(frags[f].InnerDraw, clipRect);

          if (frags[f].HasBorders)
            fw.WriteBorders(frags[f].Borders, frags[f].BordersThickness);
        }
      }

      if (clipContent)
        _xpsC1Doc.XpsDoc.XmlWriter.WriteEndElement(); // Canvas
    }

    /// <summary>
    /// Picks the closest match among this page's fonts only; with no match, every out value is
    /// cleared and null is returned. The bold and italic outs report the matched font's own style,
    /// which can differ from the request.
    /// </summary>
    public XpsFont GetXpsFont(
      string fontName,
      bool fontBold,
      bool fontItalic,
      out bool xpsFontBold,
      out bool xpsFontItalic,
      out FontInfo fontInfo)
    {
      EmbeddedFont ef = EmbeddedFontCollection.FindBestMatch(
        _pageFonts, fontName, int.MinValue, fontBold, fontItalic);

      if (ef == null)
      {
        xpsFontBold = xpsFontItalic = false;
        fontInfo = null;
        return null;
      }

      fontInfo = _xpsC1Doc.XpsPagedFonts.GetFontInfo(ef);
      XpsFont xpsFont = _xpsC1Doc.Fonts[ef];
      xpsFontBold = ef.Bold;
      xpsFontItalic = ef.Italic;
      return xpsFont;
    }

    /// <summary>
    /// Radii stay zero when the borders are not round. Each radius is max(radius, top border width)
    /// minus half that width: radius 10 with width 4 gives 8, and radius 1 with width 4 gives 2.
    /// Only the top border's width is used, for every corner.
    /// </summary>
    public RoundRectangleD MakeRoundBordersRectangle(RectangleD bounds, Style style, RenderFragment rf)
    {
      RoundRectangleD rr = new RoundRectangleD(bounds, 0, 0);

      if (!style.IsBorderRound(rf))
        return rr;

      LineDef bt = style.GetBorderTop(rf);
      LengthBase brx = style.GetBorderRadiusX(rf);
      LengthBase bry = style.GetBorderRadiusY(rf);

      double bordersThickness = bt != null ? _xpsC1Doc.UnitToXpsPixel(bt.Width) : 0;

      rr.RadiusX = Math.Max(_xpsC1Doc.UnitToXpsPixel((Unit)brx), bordersThickness) - bordersThickness / 2;
      rr.RadiusY = Math.Max(_xpsC1Doc.UnitToXpsPixel((Unit)bry), bordersThickness) - bordersThickness / 2;

      // Which corners are round comes from RoundCornerCalc, using the fragment's edge flags and
      // its split modes.
      rr.RoundCorners = RoundCornerCalc.GetFlags(
        rf.TopEdge, rf.RightEdge, rf.BottomEdge, rf.LeftEdge,
        rf.RenderObject.BordersSplitHorzMode, rf.RenderObject.BordersSplitVertMode);

      return rr;
    }

    /// <summary>
    /// Collects anchors from the whole fragment tree. It then records a normalized name for each in
    /// the document's AnchorMap and in this page's link target list.
    /// </summary>
    private void _scanAnchors()
    {
      Dictionary<string, C1Anchor> anchors = new Dictionary<string, C1Anchor>();
      if (_page.HasFragments)
      {
        foreach (RenderFragment rf in _page.Fragments)
        {
          _scanAnchors(anchors, rf);
        }
      }

      string xpsAnchorName;
      IList<string> xpsLinkTargets = _xpsC1Doc.XpsDoc.FixedPageWriter.LinkTargetStream;
      foreach (C1Anchor anchor in anchors.Values)
      {
        // proper names from c1 anchor names
        xpsAnchorName = XpsUtil.MakeNormalizedName(anchor.Name);
        _xpsC1Doc.AnchorMap.Add(anchor.Name, xpsAnchorName);
        xpsLinkTargets.Add(xpsAnchorName);
      }
    }

    private void _scanAnchors(Dictionary<string, C1Anchor> anchors, RenderFragment rf)
    {
      foreach (C1Anchor c1anchor in rf.RenderObject.Anchors)
      {
        // Only the render object's first fragment registers its anchors, so an object split into
        // several fragments adds them once. Names already seen on this page or on earlier pages
        // are skipped.
        if (rf == rf.RenderObject.FirstFragment 
          && !anchors.ContainsKey(c1anchor.Name)
          && !_xpsC1Doc.AnchorMap.ContainsKey(c1anchor.Name))
          anchors.Add(c1anchor.Name, c1anchor);
      }

      if (rf.HasChildren)
      {
        foreach (RenderFragment c in rf.Children)
        {
          _scanAnchors(anchors, c);
        }
      }
    }
  }
}
