using System;
using System.Drawing;
using System.Drawing.Printing;

#pragma warning disable 1591

namespace C1.FenleVel
{
    /// <summary>
    /// <c cref="C1.FenleVel.PrintingUtil">PrintingUtil</c> contains Utility methods 
    /// for <c cref="C1.FenleVel.C1PrintDocument">C1PrintDocument</c> class under printing purpose.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class PrintingUtil
    {
        const string c_errValidAnglesAre90and270 = "Valid values are 90 & 270.";

        /// <summary>
        /// Performs layout of the page when printed with the given settings.
        /// </summary>
        /// <param name="paperSize">Size of the paper.</param>
        /// <param name="printableArea">Printable area (see PrinterResolution, PrinterResolutionKind)</param>
        /// <param name="landscapeAngle">The angle (clockwise), in degrees that the page image must be rotated to be printed on portrait or landscape.
        /// See <c cref="PrinterSettings.LandscapeAngle">C1PrintOptions LandscapeAngle</c></param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageContent">the content of page.</param>
        /// <param name="printOptions"><c cref="C1.FenleVel.C1PrintOptions">C1.FenleVel.C1PrintOptions</c> object.</param>
        /// <param name="pageLocation">Zoomed location of the page.</param>
        /// <param name="pageZoom">Zoom ratio.</param>
        /// <param name="rotate">Whether rotate paper size or not.</param>
        public static void LayoutPrintPage(
            SizeF paperSize, RectangleF printableArea, int landscapeAngle,
            SizeF pageSize, RectangleF pageContent, C1PrintOptions printOptions,
            out PointF pageLocation, out double pageZoom, out bool rotate)
        {
            // C1.Win.TalleRen compability: always set Document Landscape property,
            // so scroll-device will draw some pages rotated, others not (on some
            // printer drivers they can be different from PageSettings.Landscape).
            if (printOptions.AutoRotate && ShouldRotate(paperSize, pageSize))
            {
                // Correct paperSize & printableArea so make page fits landscape page
                // relative portrati margins:
                rotate = true;
                // The page is rotated by the landscape angle, so the paper is turned the opposite
                // way (90 becomes 270 and back) to lay the page in its frame.
                RotatePaper(PaperRotationAngle(landscapeAngle), ref paperSize, ref printableArea);
            }
            else
            {
                // Without rotation the paper size and printable area are used unchanged.
                rotate = false;
            }

            // None keeps zoom at 1 and skips the printable-area correction below, so the page
            // may overflow the paper.
            if (printOptions.PageScaling == PageScalingEnum.None)
            {
                // We don't need to scale page because it may be split to multiple printer pages.
                // However, we center page on paper (ignoring printable area) if requested.
                if (printOptions.CenterPage)
                    pageLocation = DrawingUtil.CenterRect(pageSize,
                        new RectangleF(PointF.Empty, paperSize)).Location;
                else
                    pageLocation = PointF.Empty;
                pageZoom = 1.0;
                return;
            }

            // Kept before zooming because the final location is computed from the unscaled size
            // times the final zoom.
            SizeF unpaperedPageSize = pageSize;

            // Compute paper zoom ratio, so whole page fits entirely (see PageScaling property).
            double zoomX = paperSize.Width / pageSize.Width;
            double zoomY = paperSize.Height / pageSize.Height;
            // The smaller ratio makes the whole page fit; e.g. paper 850x1100 and page 1000x1000
            // give 0.85 and 1.1, so zoom is 0.85.
            pageZoom = Math.Min(zoomX, zoomY);
            // ReduceToPaper only shrinks: a page smaller than the paper keeps zoom 1 rather than
            // being enlarged.
            if (printOptions.PageScaling == PageScalingEnum.ReduceToPaper)
                pageZoom = Math.Min(pageZoom, 1.0);
            pageSize = DrawingUtil.ZoomSize(pageSize, pageZoom);
            pageContent = DrawingUtil.ZoomRect(pageContent, pageZoom);
            pageContent.Offset((paperSize.Width - pageSize.Width) / 2,
                (paperSize.Height - pageSize.Height) / 2);

            // Compute zoom ratio, so page fits printable area (see PageScaling property).
            //
            // Current implementation calculates zoomX as max possible zoom
            // ratio so paper zoomed left and right margins fits printable
            // area's left and right margins respectively. By the same way
            // calculates zoomY. And finally choose the minimal between them.
            //
            // We want content rectangle to be inside of printable area, 
            // but paper can have white(uncovered) margins on right or
            // bottom edges (printable area shifted left or up).
            //
            // So this formula is  so-so for printableArea other than printable area:
            // in some cases result will be less than possible
            // (but not incorrect: result paper area will be inside printable area)
            double zoomY2 = 1.0;

            // Each side shrinks the zoom about the paper centre until that content edge reaches
            // the printable edge; e.g. paper width 800, printable left 40, content left 20 give
            // (400-40)/(400-20) = 0.947.
            if (pageContent.Left < printableArea.Left)
                zoomY2 = ((paperSize.Width / 2 - printableArea.Left) /
                    (paperSize.Width / 2 - pageContent.Left));
            if (pageContent.Right > printableArea.Right)
                zoomY2 = Math.Min(zoomY2, ((printableArea.Right - paperSize.Width / 2) /
                    (pageContent.Right - paperSize.Width / 2)));
            if (pageContent.Top < printableArea.Top)
                zoomY2 = Math.Min(zoomY2, ((paperSize.Height / 2 - printableArea.Top) /
                    (paperSize.Height / 2 - pageContent.Top)));
            if (pageContent.Bottom > printableArea.Bottom)
                zoomY2 = Math.Min(zoomY2, ((printableArea.Bottom - paperSize.Height / 2) /
                    (pageContent.Bottom - paperSize.Height / 2)));

            // Correct PageZoom to make paper fit into printable area
            pageZoom *= zoomY2;

            // Compute location of zoomed page, so it is centered on the paper
            double zoomedPageWidth = unpaperedPageSize.Width * pageZoom;
            // Centring on the whole paper, not the printable area, matches the centre-based
            // factors above.
            double zoomedPageHeight = unpaperedPageSize.Height * pageZoom;
            pageLocation = new PointF(
                (float)((paperSize.Width - zoomedPageWidth) / 2),
                (float)((paperSize.Height - zoomedPageHeight) / 2));
        }

        /// <summary>
        /// Sizes are compared in units of 10 after truncation, so 2100 and 2109 match but 2099 and
        /// 2100 do not.
        /// </summary>
        public static bool SamePaperSizes(SizeF size1, SizeF size2)
        {
            return ((int)(size1.Width / 10f) == (int)(size2.Width / 10f))
                && ((int)(size1.Height / 10f) == (int)(size2.Height / 10f));
        }

        /// <summary>
        /// Returns the size of the page and its content evaluating sizes to external units.
        /// </summary>
        /// <param name="rpage">Resolved page.</param>
        /// <param name="units">External units of measurement.</param>
        /// <param name="dpiX">Resolution of the X axis.</param>
        /// <param name="dpiY">Resolution of the Y axis.</param>
        /// <param name="pageSize">Returns the size of the page.</param>
        /// <param name="content">Returns the bound rect of page content.</param>
        public static void LayoutPage(ResolvedPage rpage, UnitTypeEnum units, float dpiX, float dpiY,
            out SizeF pageSize, out RectangleF content)
        {
            pageSize = SizeF.Empty;
            content = RectangleF.Empty;

            // compute sizes of page
            C1PageSettings ps = rpage.PageSettings;
            // Output values are reset again before they are filled; both assignments happen before
            // any read.
            pageSize = SizeF.Empty;
            content = RectangleF.Empty;
            C1PrintDocument document = rpage.Document;
            
            // evaluate page sizes
            pageSize.Width = (float)document.ConvertUnit(ps.Width, units, dpiX);
            pageSize.Height = (float)document.ConvertUnit(ps.Height, units, dpiY);

            // evaluate page content
            content.X = (float)document.ConvertUnit(ps.LeftMargin, units, dpiX);
            content.Y = (float)document.ConvertUnit(ps.TopMargin, units, dpiY);
            // Content width is page width minus both margins; it goes negative if the margins
            // exceed the page.
            content.Width = pageSize.Width - content.X -
                (float)document.ConvertUnit(ps.RightMargin, units, dpiX);
            content.Height = pageSize.Height - content.Y -
                (float)document.ConvertUnit(ps.BottomMargin, units, dpiY);
        }

        /// <summary>
        /// Returns the size of the page and its content evaluating sizes to external units.
        /// </summary>
        /// <param name="page">An image that contains page.</param>
        /// <param name="pageSettings">
        /// A <see cref="PageSettings"/> object that contains margins.
        /// If null, all margins are considered as zero.
        /// </param>
        /// <param name="units">External units of measurement.</param>
        /// <param name="dpiX">Resolution of the X axis.</param>
        /// <param name="dpiY">Resolution of the Y axis.</param>
        /// <param name="pageSize">Returns the size of the page.</param>
        /// <param name="content">Returns the bound rect of page content.</param>
        public static void LayoutPage(
            Image page, PageSettings pageSettings, UnitTypeEnum units, float dpiX, float dpiY,
            out SizeF pageSize, out RectangleF content)
        {
            pageSize = SizeF.Empty;

            // compute sizes of page
            SizeF physicalDimension = page.PhysicalDimension;
            pageSize = SizeF.Empty;
            // Metafile PhysicalDimension is in hundredths of a millimetre, hence the division by
            // 100; other images report pixels and use their own resolution.
            if (page is System.Drawing.Imaging.Metafile)
            {
                pageSize.Width = (float)Utils.ConvertUnits(physicalDimension.Width / 100,
                    UnitTypeEnum.Mm, units, 0, dpiX);
                pageSize.Height = (float)Utils.ConvertUnits(physicalDimension.Height / 100,
                    UnitTypeEnum.Mm, units, 0, dpiY);
            }
            else
            {
                pageSize.Width = (float)Utils.ConvertUnits(physicalDimension.Width,
                    UnitTypeEnum.Pixel, units, page.HorizontalResolution, dpiX);
                pageSize.Height = (float)Utils.ConvertUnits(physicalDimension.Height,
                    UnitTypeEnum.Pixel, units, page.VerticalResolution, dpiY);
            }

            // evaluate page content
            content = new RectangleF(PointF.Empty, pageSize);
            // Margins from PageSettings are in hundredths of an inch; a null PageSettings leaves
            // the content equal to the whole page.
            if (pageSettings != null)
            {
                float left = (float)Utils.ConvertUnits(pageSettings.Margins.Left,
                    UnitTypeEnum.InHs, units, 0, dpiX);
                float top = (float)Utils.ConvertUnits(pageSettings.Margins.Top,
                    UnitTypeEnum.InHs, units, 0, dpiY);
                float right = (float)Utils.ConvertUnits(pageSettings.Margins.Right,
                    UnitTypeEnum.InHs, units, 0, dpiX);
                float bottom = (float)Utils.ConvertUnits(pageSettings.Margins.Bottom,
                    UnitTypeEnum.InHs, units, 0, dpiY);

                content.X += left;
                content.Y += top;
                content.Width -= left + right;
                content.Height -= top + bottom;
            }
        }

        /// <summary>
        /// True when exactly one of paper and page is landscape; a square size counts as portrait.
        /// </summary>
        public static bool ShouldRotate(SizeF paperSize, SizeF pageSize)
        {
            return !(paperSize.Width > paperSize.Height ==
                pageSize.Width > pageSize.Height);
        }

        /// <summary>
        /// Only 0, 90 and 270 are accepted; 0 leaves both values as they are, any other angle
        /// throws.
        /// </summary>
        public static void RotatePaper(int angle, ref SizeF paperSize, ref RectangleF printableArea)
        {
            if (angle == 90)
            {
                // For 90 degrees the new left is the old top and the new top is the distance from
                // the old right edge to the paper's right edge.
                printableArea = new RectangleF(
                    printableArea.Top,
                    paperSize.Width - printableArea.Right,
                    printableArea.Height,
                    printableArea.Width);
                paperSize = DrawingUtil.RotateSize(paperSize);
            }
            else if (angle == 270)
            {
                // For 270 degrees the new left is the distance from the old bottom edge to the
                // paper bottom and the new top is the old left.
                printableArea = new RectangleF(
                    paperSize.Height - printableArea.Bottom,
                    printableArea.Left,
                    printableArea.Height,
                    printableArea.Width);
                paperSize = DrawingUtil.RotateSize(paperSize);
            }
            else if (angle != 0)
                throw new ArgumentOutOfRangeException(c_errValidAnglesAre90and270);
        }

        /// <summary>
        /// Maps a page rotation angle to the opposite paper rotation; angles other than 0, 90 and
        /// 270 throw.
        /// </summary>
        public static int PaperRotationAngle(int pageRotationAngle)
        {
            if (pageRotationAngle == 90) return 270;
            if (pageRotationAngle == 270) return 90;
            if (pageRotationAngle == 0) return 0;
            throw new ArgumentOutOfRangeException(c_errValidAnglesAre90and270);
        }

        /// <summary>
        /// Adjust paper size if PageSettings.Koind is PaperKind.Custom.
        /// </summary>
        /// <returns>True if paper size changed.</returns>
        public static bool AdjustPaperSize(PageSettings pageSettings, PrinterSettings printerSettings)
        {
            // Only custom paper is matched against the printer's list, using the coarse
            // SamePaperSizes comparison; the first match wins.
            if (pageSettings.PaperSize.Kind != PaperKind.Custom)
                return false;
            PaperSize paperSize = pageSettings.PaperSize;
            SizeF size = new SizeF(paperSize.Width, paperSize.Height);
            foreach (PaperSize ps in printerSettings.PaperSizes)
            {
                if (SamePaperSizes(new SizeF(ps.Width, ps.Height), size))
                {
                    pageSettings.PaperSize = ps;
                    return true;
                }
            }
            return false;
        }

        // MS advises to relay on PageBounds and PrintableBounds that must give correct
        // values but they do not: in some cases they returns values with more then 0.8" margins,
        // but physical margins is less then 0.1".
        // So we need to calculate true print margins manually...
        public static void GetPhysOffset(IntPtr hdc, out double left, out double top)
        {
            // get physical offsets of the printable area (in device units)
            double pageWidth = C1.Util.Win.Win32.GetDeviceCaps(hdc, 112);
            double pageHeight = C1.Util.Win.Win32.GetDeviceCaps(hdc, 113);
            // get resolution of printer
            double dpiX = C1.Util.Win.Win32.GetDeviceCaps(hdc, 88);
            double dpiY = C1.Util.Win.Win32.GetDeviceCaps(hdc, 90);

            // Device offsets divided by dpi give inches, times 100 gives hundredths of an inch;
            // e.g. offset 30 at 600 dpi gives 5.
            left = pageWidth / dpiX * 100;   // physical margins that cannot be changed
            top  = pageHeight / dpiY * 100;
        }

        public static void GetPhysOffset(Graphics g, out double left, out double top)
        {
            // The HDC is released after the call; an exception inside GetPhysOffset would skip the
            // release.
            IntPtr hdc = g.GetHdc();
            GetPhysOffset(hdc, out left, out top);
            g.ReleaseHdc(hdc);
        }

        public static int LandscapeAngle(PrinterSettings printerSettings)
        {
            if (printerSettings != null && printerSettings.IsValid)
                return printerSettings.LandscapeAngle;
            // 270 is returned when no usable printer settings exist.
            return 270; // recommended even if unknown
        }
    }
}
