/*
 * Turns metafile playback into drawing calls on a C1RtfDocument by overriding
 * MetafileConverterBase hooks for paths, text, bitmaps and shapes. The hooks use the pen, brushes,
 * font and clip rectangle held by the base. Text records become text shapes whose justification,
 * wrapping and fitting are chosen from glyph advance widths, and _previousJustify carries that
 * choice to the next text record. Bitmap records are bounds-checked, then rendered through RtfDib
 * or native StretchDIBits. Lines are clipped against _clipRect through the static Factor1 and
 * Factor2, which DrawLine resets before each clip.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Collections;
using C1.C1Rtf.Object;
using C1.Util;
using C1.TalleRen;

namespace C1.C1Rtf
{
    class RtfMetafileConverter : MetafileConverterBase
    {
        private C1RtfDocument _document;
        /// <summary>
        /// True when the last text record produced a justified paragraph; it lowers the
        /// stretched-space threshold for the next record.
        /// </summary>
        bool _previousJustify;
        /// <summary>
        /// Set by a close-figure record and passed to EndPath and to the fill and stroke calls. It
        /// is cleared only when a new path begins.
        /// </summary>
        bool _closeFigure;

        /// <summary>
        /// Entry and exit fractions along the line being clipped, from 0 at its first point to 1 at
        /// its second. Because they are static, every instance shares them, and they rely on
        /// DrawLine setting them before each use.
        /// </summary>
        static float Factor1, Factor2;

        public RtfMetafileConverter(C1RtfDocument document)
            : base()
        {
            _document = document;
            _refDC = null;
        }
        internal C1RtfDocument Document
        {
            get
            {
                return _document;
            }
            set
            {
                _document = value;
            }
        }
        protected override float XFactor
        {
            get
            {
                return _document.XFactor;
            }
        }
        protected override float YFactor
        {
            get
            {
                return _document.YFactor;
            }
        }

        /// <summary>
        /// The document's callback may read the record through br and returns whether to cancel it.
        /// The stream is then rewound to 0, so later reading starts at the beginning of the record
        /// data. With no callback, nothing is cancelled.
        /// </summary>
        protected override bool CustomCallback(BinaryReader br, EmfPlusRecordType recordType, int flags)
        {
            bool cancel = false;
            if (_document._customCallback != null)
            {
                cancel = _document._customCallback(_document, this, recordType, flags, br);
                if (br != null)
                {
                    br.BaseStream.Position = 0;
                }
            }
            return cancel;
        }

        protected override void EmfSetFillMode(FillMode mode)
        {
            _document.SetFillMode(mode);
        }

        protected override void EmfPathCommand(EmfPlusRecordType recordType)
        {
			switch (recordType)
			{
				// Starting a path clears the clip rectangle, resets the close flag and passes the
				// current pen and brush to the document.
				case EmfPlusRecordType.EmfBeginPath:
					_closeFigure = false;
					_clipRect = RectangleF.Empty;
					_document.BeginPath(_pen, _brush);
					break;
				case EmfPlusRecordType.EmfEndPath:
					_document.EndPath(_closeFigure);
					break;
				case EmfPlusRecordType.EmfCloseFigure:
					_closeFigure = true;
					break;
				case EmfPlusRecordType.EmfStrokePath:
					_document.FillStroke(_closeFigure, false, true);
					break;
				case EmfPlusRecordType.EmfFillPath:
					_document.FillStroke(_closeFigure, true, false);
					break;
				case EmfPlusRecordType.EmfStrokeAndFillPath:
					_document.FillStroke(_closeFigure, true, true);
					break;
				default:
					break;
			}
        }

        /// <summary>
        /// A comment "Link|target" sets the hyperlink used by later text, and "Name|label" adds a
        /// bookmark and clears the hyperlink. Only the text between the first and second bar is
        /// used, so "Link|a|b" gives "a", and a comment with nothing after the marker gives an
        /// empty string.
        /// </summary>
        protected override void EmfGdiComment(RectangleF rc, string comment)
        {
            if (comment.StartsWith("Link|") || comment.StartsWith("%PDFLink|"))
            {
                string[] commentParts = comment.Split('|');
                _document.Hyperlink = commentParts.Length > 1 ? commentParts[1] : string.Empty;
            }
            else if (comment.StartsWith("Name|") || comment.StartsWith("%PDFName|"))
            {
                string[] commentParts = comment.Split('|');
                string name = commentParts.Length > 1 ? commentParts[1] : string.Empty;
                _document.AddBookmark(name);
                _document.Hyperlink = null;
            }
        }
        protected override void EmfExtTextOut(PointF pt, RectangleF rc, RectangleF rcl, string text, int fOptions, int[] lpdx, PointF[] pscl)
        {
            // Horizontal alignment comes from the text-align flags, with center taking precedence
            // over right.
            StringAlignment stringAlignment = StringAlignment.Near;
            if ((_textAlign & TA_CENTER) == TA_CENTER)
            {
                stringAlignment = StringAlignment.Center;
            }
            else if ((_textAlign & TA_RIGHT) == TA_RIGHT)
            {
                stringAlignment = StringAlignment.Far;
            }
            bool bClipped = ((fOptions & ETO_CLIPPED) != 0);
            bool topTextAlignment = ((_textAlign & TA_BASELINE) != 0);

            StringFormat formatSF = new StringFormat();
            formatSF.Alignment = stringAlignment;

            RectangleF rect;
            SizeF size = _document.MeasureString(text, _font);

            bool isRotateLeft = _font.FontAngle != 0 && Math.Abs(_font.FontAngle - 90) < 10;
            bool isRotateRight = _font.FontAngle != 0 && Math.Abs(_font.FontAngle - 270) < 10;
            // When the point lies inside rc, with 1 unit of slack, rc is used. If rc is taller
            // than the font, vertical alignment depends on where the text top falls. Take top 0,
            // height 30 and font size 10, without the baseline flag. A point at y 25 gives a text
            // top of 15, which is more than 10 from each edge, so Center. A point at y 30 gives a
            // top of 20, only 10 from the bottom, so Far.
            if (RectangleF.Inflate(rc, 1, 1).Contains(pt))
            {
                rect = rc;
                if (rect.Height > _font.Font.Size)
                {
                    var top = topTextAlignment ? pt.Y : pt.Y - _font.Font.Size;
                    if (top - rect.Top > rect.Height/3)
                    {
                        if (rect.Bottom - top > rect.Height/3)
                        {
                            formatSF.LineAlignment = StringAlignment.Center;
                        }
                        else
                        {
                            formatSF.LineAlignment = StringAlignment.Far;
                        }
                    }
                }
            }
            else if (isRotateLeft || isRotateRight)
            {
                // Text turned within 10 degrees of 90 or 270 gets a rectangle with the measured
                // width and height swapped, extending upward from the point.
                rect = new RectangleF(pt.X, pt.Y - size.Width, size.Height, size.Width);
            }
            else
            {
                rect = new RectangleF(pt.X, pt.Y, size.Width, size.Height);
            }

            // When clipping is requested, an empty clip or one lying inside rc is replaced by rc.
            // Text whose rectangle does not meet the clip is dropped without adding a shape.
            if (bClipped)
            {
                if (rcl.IsEmpty || rc.Contains(rcl))
                {
                    rcl = rc;
                }
                if (!rcl.IsEmpty)
                {
                    rect = RectangleF.Intersect(rect, rcl);
                    if (rect == RectangleF.Empty)
                        return;
                }
            }

            _document.SetFont(_font);
            _document.SetBrush(_textBrush);

            float charSpacing = 0;
            // For character set 1 with CJK text, the gap between the measured width and the width
            // in SimSun at the same size is spread over the characters and doubled. A width of 100
            // against 90 over 5 characters gives 2 * 10 / 5 = 4.
            if (_font.Font.GdiCharSet == 1 && RtfString.IsCJK(text))
            {
                SizeF szRealSize = _document.MeasureString(text, new Font("SimSun", _font.Font.Size));
                charSpacing = 2 * (size.Width - szRealSize.Width) / text.Length;
            }
            RtfParagraph para = _document.GetParagraph(text, formatSF, charSpacing);
            IRtfContent content = para;
            // When a hyperlink from an earlier GDI comment is active, the paragraph is wrapped in
            // it before the text shape is added.
            if (_document.Hyperlink.Length > 0)
            {
                content = new RtfHyperlink(_document.Hyperlink) { para };
            }
            _document.AddTextShape(rect, content);
            // Without advance widths, the rectangle width stands for the width the glyphs occupy.
            float charsWidth = rect.Width;
            #region proportional
            {
                int nSpaceCount = 0;
                int nLeftSpaceCount = 0;
                int nTemp;
                int nTempSpaceCount;

                // lpdx holds one advance per character, and the loop reads text with the same
                // index. A space counts as stretched when its advance exceeds (sum of non-space
                // advances so far + smallest advance) / (non-space count + 1). That limit is
                // scaled by 0.9 after a justified record and halved after another space. For "a b"
                // with advances 10 and 12, the limit at the space is (10 + 10) / 2 = 10, and 12
                // exceeds it.
                if (lpdx != null)
                {
                    nTempSpaceCount = 0;
                    int nTempCharWidth = 0;
                    int nMin = int.MaxValue;

                    char preChar = '\0';
                    charsWidth = 0;
                    for (int i = 0; i < lpdx.Length; i++)
                    {
                        int nPartialWidth = lpdx[i];
                        nMin = Math.Min(nPartialWidth, nMin);
                        charsWidth += ConvertSize(new SizeF(nPartialWidth, 0)).Width;
                        if (Char.IsWhiteSpace(text, i))
                        {
                            float whiteSpaceAdjust = _previousJustify ? 0.9f : 1f;
                            whiteSpaceAdjust *= Char.IsWhiteSpace(preChar) ? 0.5f : 1f;
                            if (nPartialWidth > whiteSpaceAdjust * (nTempCharWidth + nMin) / (nTempSpaceCount + 1))
                            {
                                nSpaceCount++;
                            }
                            nLeftSpaceCount++;
                        }
                        else
                        {
                            nTempCharWidth += nPartialWidth;
                            nTempSpaceCount++;
                        }
                        preChar = text[i];
                    }
                }

                // Estimates how much of the measured width the text really takes: 0.93, plus 0.07
                // for bold, 0.01 for italic, and a tenth of the share of uppercase letters. Bold
                // text with no capitals and a measured width of 100 gives an estimate of 100.
                float fRate = 0.93f;
                if (_font.Font.Bold)
                {
                    fRate += 0.07f;
                }
                if (_font.Font.Italic)
                {
                    fRate += 0.01f;
                }
                int nUpperCount = 0;
                int nActualSpaceCount = 0;
                for (nTemp = 0; nTemp < text.Length; nTemp++)
                {
                    if (Char.IsUpper(text, nTemp))
                    {
                        nUpperCount++;
                    }
                    if (Char.IsWhiteSpace(text, nTemp))
                    {
                        nActualSpaceCount++;
                    }
                }
                fRate += ((float)nUpperCount) / text.Length * 0.1f;
                float fCalibration = fRate * size.Width;

                // Clipped text whose advances overflow the rectangle by more than 0.3, and whose
                // estimate also overflows it, is wrapped rather than justified.
                if (bClipped && charsWidth > rect.Width + 0.3f && fCalibration > rect.Width)
                {
                    _document.CurrentShape.IsWrapText = true;
                    _previousJustify = false;
                }
                else
                {
                    // Otherwise the estimate is cut by a further 6 percent. Justification is used
                    // only when the rectangle is wider than both the advances and the estimate and
                    // at least one stretched space was found. The bold estimate of 100 becomes 94,
                    // so a 120-wide rectangle with advances of 110 and one stretched space is
                    // justified.
                    fCalibration *= 0.94f;
                    if (rect.Width > charsWidth
                        && rect.Width > fCalibration
                        && nSpaceCount > 0)
                    {
                        para.Alignment = RtfAlignmentEnum.Justify;
                        // A space and 32 dots are appended, colored like their own background so
                        // they do not show. The shape then wraps and keeps its size.
                        RtfString justifySpacer = new RtfString(" " + new string('.', 32));
                        justifySpacer.ForeColor = justifySpacer.BackColor;
                        para.Add(justifySpacer);
                        _document.CurrentShape.IsFitShapeToText = false;
                        _document.CurrentShape.IsWrapText = true;
                        _previousJustify = true;
                    }
                    else
                    {
                        // Non-justified text fits its shape only when the document's
                        // FitShapesToText setting is on.
                        _document.CurrentShape.IsFitShapeToText = _document.FitShapesToText;
                        _previousJustify = false;
                    }
                }
            }
            #endregion
            // Rotated text flows vertically and its shape keeps its size, overriding the fitting
            // chosen above.
            if (isRotateLeft)
            {
                _document.CurrentShape.TextFlow = RtfTextFlowEnum.BottomToTop;
                _document.CurrentShape.IsFitShapeToText = false;
            }
            else if (isRotateRight)
            {
                _document.CurrentShape.TextFlow = RtfTextFlowEnum.TopToBottom;
                _document.CurrentShape.IsFitShapeToText = false;
            }
        }

        protected override void EmfStretchDIBBits(BinaryReader br, IntPtr data, RectangleF rcImage,
                                                    RectangleF rcClip, int dwRop, int offBmiSrc,
                                                    int cbBmiSrc, int offBitsSrc, int cbBitsSrc)
        {
            Bitmap image;
            bool flippedX = false;
            bool flippedY = false;
            // The cast requires the record to be read from a MemoryStream. The header is parsed
            // before the bounds check, which uses the same 8-byte shift of the offsets as RtfDib.
            byte[] dibData = ((MemoryStream)br.BaseStream).ToArray();
            RtfDib dib = new RtfDib(br, dibData, offBmiSrc, cbBmiSrc, offBitsSrc, cbBitsSrc);
            if (!IsDibInBounds(dib._bmi, dibData, offBmiSrc - 8, cbBmiSrc, offBitsSrc - 8, cbBitsSrc))
            {
                return;
            }
            // Bitmaps that RtfDib cannot build are drawn through native StretchDIBits instead.
            // Monochrome bitmaps drawn with SRCAND or SRCPAINT are skipped.
            if (!dib.IsValid)
            {
                RtfDib.BitmapInfo bmi = dib._bmi;
                int dibWidth = bmi.biWidth;
                int dibHeight = bmi.biHeight;
                if (bmi.biBitCount == 1 && (dwRop == SRCAND || dwRop == SRCPAINT))
                    return;

                int cutLeft = 0;
                int cutTop = 0;
                int cutRight = 0;
                int cutBottom = 0;
                // Negative destination extents are made positive, and the flips are remembered and
                // applied to the finished image.
                if (rcImage.Height < 0)
                {
                    rcImage = new RectangleF(rcImage.Left, rcImage.Top + rcImage.Height, rcImage.Width, -rcImage.Height);
                    flippedY = true;
                }
                if (rcImage.Width < 0)
                {
                    rcImage = new RectangleF(rcImage.Left + rcImage.Width, rcImage.Top, -rcImage.Width, rcImage.Height);
                    flippedX = true;
                }
                // When the clip cuts into the destination, the hidden margins are converted to
                // source pixels by dividing by the destination size of one pixel. With rcImage at
                // x 10, width 100 and a 50-pixel bitmap, xFrac is 2, so a visible left edge at 30
                // cuts (30 - 10) / 2 = 10 pixels. Right and bottom cuts allow half a unit of
                // tolerance.
                if (!rcClip.IsEmpty && rcClip != rcImage && RectangleF.Union(rcClip, rcImage) != rcClip)
                {
                    float xFrac = rcImage.Width / dibWidth;
                    float yFrac = rcImage.Height / dibHeight;
                    RectangleF rcVisible = RectangleF.Intersect(rcClip, rcImage);
                    if (rcVisible.Left > rcImage.Left && rcImage.Left > 0)
                    {
                        cutLeft = (int)((rcVisible.Left - rcImage.Left) / xFrac);
                    }
                    if (rcVisible.Right < rcImage.Right - 0.5f && rcImage.Right > 0)
                    {
                        cutRight = (int)((rcImage.Right - rcVisible.Right - 0.5f) / xFrac);
                    }
                    if (rcVisible.Top > rcImage.Top && rcImage.Top > 0)
                    {
                        cutTop = (int)((rcVisible.Top - rcImage.Top) / yFrac);
                    }
                    if (rcVisible.Bottom < rcImage.Bottom - 0.5f && rcImage.Bottom > 0)
                    {
                        cutBottom = (int)((rcImage.Bottom - rcVisible.Bottom - 0.5f) / yFrac);
                    }
                }

                image = new Bitmap(dibWidth, dibHeight);
                using (Graphics gr = Graphics.FromImage(image))
                {
                    IntPtr hdc = gr.GetHdc();
                    SetStretchBltMode(hdc, _stretchBltMode);
                    // The source y of a bottom-up DIB counts from its bottom row, so the visible rows
                    // start cutBottom rows up.
                    StretchDIBits(hdc, 0, 0, dibWidth - cutRight - cutLeft, dibHeight - cutBottom - cutTop,
                                        cutLeft, cutBottom, dibWidth - cutRight - cutLeft, dibHeight - cutBottom - cutTop,
                                        new IntPtr(data.ToInt64() + offBitsSrc - 8), new IntPtr(data.ToInt64() + offBmiSrc - 8),
                                        (UInt32)DIB.DIB_RGB_COLORS, dwRop);
                    gr.ReleaseHdc(hdc);
                }

                // For 4-bit and 8-bit bitmaps the pixels are painted again from the palette. Rows
                // are read bottom-up, so image row 0 is the last stored row. With 4 bits, even
                // columns use the high nibble and odd columns the low one. Palette entries equal
                // to 0xFFFFFF keep the StretchDIBits result.
                if (bmi.bmiColors.Length > 0 && (bmi.biBitCount == 4 || bmi.biBitCount == 8))
                {
                    bool halfByte = bmi.biBitCount == 4;
                    int biHeight = Math.Abs(bmi.biHeight);
                    int bytesPerRow = bmi.biSizeImage / biHeight;
                    for (int nRow = cutTop; nRow < biHeight - cutBottom; nRow++)
                    {
                        for (int nCol = cutLeft; nCol < bmi.biWidth - cutRight; nCol++)
                        {
                            int iRow = biHeight - nRow - 1;
                            int index = iRow * bytesPerRow + (halfByte ? nCol / 2 : nCol);
                            byte valColDesired = dibData[offBitsSrc - 8 + index];
                            if (halfByte)
                            {
                                if ((nCol % 2) == 0)
                                {
                                    valColDesired = (byte)((valColDesired >> 4) & 0xf);
                                }
                                else
                                {
                                    valColDesired &= (byte)0xf;
                                }
                            }
                            Int32 color = bmi.bmiColors[valColDesired];
                            if (color != 0xFFFFFF)
                            {
                                Color c = Color.FromArgb((byte)((color >> 16) & 0xFF), (byte)((color >> 8) & 0xFF), (byte)(color & 0xFF));
                                image.SetPixel(nCol - cutLeft, nRow - cutTop, c);
                            }
                        }
                    }
                }
            }
            else
            {
                image = (Bitmap)dib.GetImage();
            }

            if (flippedX)
            {
                image.RotateFlip(RotateFlipType.RotateNoneFlipX);
            }
            if (flippedY)
            {
                // Rotate180FlipX is the same as a vertical flip, undoing the negative height.
                image.RotateFlip(RotateFlipType.Rotate180FlipX);
            }
 
            // The image is drawn into the normalized destination rectangle with the original clip.
            _document.DrawImage(image, rcImage, rcClip);
        }

        /// <summary>
        /// Rejects negative offsets or sizes and any range running past the buffer, adding in 64
        /// bits so the sums cannot overflow. It then requires a positive width, a nonzero height
        /// and a header no longer than its range.
        /// </summary>
        private static bool IsDibInBounds(RtfDib.BitmapInfo bmi, byte[] dibData, int offBmi, int cbBmi, int offBits, int cbBits)
        {
            if (bmi == null || offBmi < 0 || cbBmi < 0 || offBits < 0 || cbBits < 0)
                return false;
            if ((long)offBmi + cbBmi > dibData.Length || (long)offBits + cbBits > dibData.Length)
                return false;
            if (bmi.biWidth <= 0 || bmi.biHeight == 0 || bmi.biSize < 0 || bmi.biSize > cbBmi)
                return false;

            long headerSize = bmi.biSize;
            // The color table follows the header. For 1 to 8 bits it adds 4 bytes per color, at
            // most 2 to the power of the bit count, so an 8-bit bitmap with biClrUsed 0 needs 40 +
            // 1024 bytes. Compression 3 with a 40-byte header adds 12 bytes.
            if (bmi.biBitCount >= 1 && bmi.biBitCount <= 8)
            {
                long maxColors = 1L << bmi.biBitCount;
                long colors = bmi.biClrUsed > 0 ? Math.Min((long)bmi.biClrUsed, maxColors) : maxColors;
                headerSize += colors * 4;
            }
            else if (bmi.biCompression == 3 && bmi.biSize == 40)
            {
                headerSize += 12;
            }
            if (headerSize > cbBmi)
                return false;

            long sizeImage;
            // For other compressions, the size is read from byte 20 of the raw header, where
            // biSizeImage sits. BitmapInfo has already replaced its own copy with a computed size.
            if (bmi.biCompression == (int)BI.BI_RGB || bmi.biCompression == 3)
            {
                long bytesPerRow = ((long)bmi.biBitCount * bmi.biWidth + 31) / 32 * 4;
                sizeImage = bytesPerRow * Math.Abs((long)bmi.biHeight);
            }
            else
            {
                sizeImage = BitConverter.ToInt32(dibData, offBmi + 20);
            }
            return sizeImage >= 0 && sizeImage <= cbBits;
        }

		protected override void EmfFillRectangle(RectangleF rc)
		{
			_document.FillRectangle(_brush, rc);
		}

        protected override void EmfDrawLine(PointF pt1, PointF pt2)
        {
            DrawLine(pt1, pt2);
        }

        /// <summary>
        /// The fill is drawn before the outline so the outline stays visible; the round rectangle
        /// below uses the same order.
        /// </summary>
        protected override void EmfDrawRectangle(RectangleF rc)
        {
            _document.FillRectangle(_brush, rc);
            _document.DrawRectangle(_pen, rc);
        }

        protected override void EmfDrawEllipse(RectangleF rc)
        {
            _document.FillEllipse(_brush, rc);
            _document.DrawEllipse(_pen, rc);
        }

        protected override void EmfDrawRoundRectangle(RectangleF rc, SizeF corner)
        {
            _document.FillRectangle(_brush, rc, corner);
            _document.DrawRectangle(_pen, rc, corner);
        }

        /// <summary>
        /// Angles run from the center to the start and end points, with x scaled by height / width
        /// for the ellipse's shape, and are rounded to hundredths of a degree. The end angle moves
        /// by whole turns so the sweep follows the arc direction. Counterclockwise, 90 to 0 becomes
        /// 90 to 360, a sweep of 270. Clockwise, 0 to 90 becomes 0 to -270, a sweep of -270.
        /// </summary>
        protected override void EmfPieArc(RectangleF rc, PointF ptlStart, PointF ptlEnd, bool pie, bool fill)
        {
            float width = rc.Width / 2;
            float height = rc.Height / 2;
            float cx = rc.X + width;
            float cy = rc.Y + height;

            float factorY = height > 0 ? height / width : 1;

            float ang1 = (float)(Math.Atan2(ptlStart.Y - cy, factorY * (ptlStart.X - cx)));
            float ang2 = (float)(Math.Atan2(ptlEnd.Y - cy, factorY * (ptlEnd.X - cx)));
            ang1 = (float)Math.Round(ang1 * 180f / Math.PI, 2);
            ang2 = (float)Math.Round(ang2 * 180f / Math.PI, 2);
            if (_clockWiseArcs)
            {
                while (ang2 > ang1)
                {
                    ang2 -= 360;
                }
            }
            else
            {
                while (ang2 < ang1)
                {
                    ang2 += 360;
                }                
            }

            // A pie is always outlined and filled only when fill is set; an arc is only stroked.
            if (pie)
            {
                if (fill)
                {
                    _document.FillPie(_brush, rc, ang1, ang2 - ang1);
                }
                _document.DrawPie(_pen, rc, ang1, ang2 - ang1);
            }
            else
            {
                _document.DrawArc(_pen, rc, ang1, ang2 - ang1);
            }
        }

        protected override void EmfPolygon(PointF[] points, bool close)
        {
            RectangleF rc;
			// A closed four-point shape forming an axis-aligned rectangle uses the rectangle
			// calls. An open two-point shape goes through DrawLine, so it is clipped against
			// _clipRect.
			if (close)
			{
				if (IsRectangle(points, out rc))
				{
					_document.FillRectangle(_brush, rc);
					_document.DrawRectangle(_pen, rc);
				}
				else
				{
					_document.FillPolygon(_brush, points);
					_document.DrawPolygon(_pen, points);
				}
			}
			else
			{
				if (points.Length == 2)
					DrawLine(points[0], points[1]);
				else
					_document.DrawPolyline(_pen, points);
			}
        }

        /// <summary>
        /// Four points count as a rectangle when the boxes spanned by the diagonals 0-2 and 1-3 are
        /// equal and not empty. (0,0),(10,0),(10,5),(0,5) gives (0,0,10,5) for both. A diamond has
        /// a zero-width diagonal box and is rejected.
        /// </summary>
        bool IsRectangle(PointF[] pts, out RectangleF rc)
        {
            rc = RectangleF.Empty;
            if (pts.Length != 4)
                return false;
            RectangleF rect1 = new RectangleF(Math.Min(pts[0].X, pts[2].X), Math.Min(pts[0].Y, pts[2].Y), Math.Abs(pts[0].X - pts[2].X), Math.Abs(pts[0].Y - pts[2].Y));
            RectangleF rect2 = new RectangleF(Math.Min(pts[1].X, pts[3].X), Math.Min(pts[1].Y, pts[3].Y), Math.Abs(pts[1].X - pts[3].X), Math.Abs(pts[1].Y - pts[3].Y));
            if (rect1.IsEmpty || !rect1.Equals(rect2))
                return false;
            rc = rect1;
            return true;
        }

        /// <summary>
        /// x1 tracks the smallest X, y1 the largest X, x2 the smallest Y and y2 the largest Y, so
        /// the result spans all the points.
        /// </summary>
        RectangleF GetBounds(PointF[] pts)
        {
            float x1 = float.MaxValue;
            float x2 = float.MaxValue;
            float y1 = float.MinValue;
            float y2 = float.MinValue;
            for (int i = 0; i < pts.Length; i++)
            {
                if (x1 > pts[i].X)
                    x1 = pts[i].X;
                if (y1 < pts[i].X)
                    y1 = pts[i].X;
                if (x2 > pts[i].Y)
                    x2 = pts[i].Y;
                if (y2 < pts[i].Y)
                    y2 = pts[i].Y;
            }
            return new RectangleF(x1, x2, y1 - x1, y2 - x2);
        }

        protected override void EmfPolyPolygon(PointF[][] points, bool close)
        {
			if (close)
			{
				RectangleF rect;
				ArrayList polygons = new ArrayList();
				// A polygon whose bounds lie inside another polygon's bounds is set aside as a
				// hole. After all outer polygons are filled with the current brush, each hole is
				// painted with the background brush over them and outlined.
				for (int i = 0; i < points.GetLength(0); i++)
				{
					bool bDechainee = false;
					rect = GetBounds(points[i]);
					for (int j = 0; j < points.GetLength(0); j++)
					{
						if (j != i)
						{
							RectangleF rect2 = GetBounds(points[j]);
							if (rect2.Contains(rect))
							{
								polygons.Add(points[i]);
								bDechainee = true;
								break;
							}
						}
					}

					if (!bDechainee)
					{
						if (IsRectangle(points[i], out rect))
						{
							_document.FillRectangle(_brush, rect);
							_document.DrawRectangle(_pen, rect);
						}
						else
						{
							_document.FillPolygon(_brush, points[i]);
							_document.DrawPolygon(_pen, points[i]);
						}
					}
				}

				for (int i = 0; i < polygons.Count; i++)
				{
					PointF[] pts = (PointF[])polygons[i];
					if (IsRectangle(pts, out rect))
					{
						_document.FillRectangle(_bkBrush, rect);
						_document.DrawRectangle(_pen, rect);
					}
					else
					{
						_document.FillPolygon(_bkBrush, pts);
						_document.DrawPolygon(_pen, pts);
					}
				}
			}
			else
			{
				// Open parts are drawn one at a time: two-point parts as clipped lines, the others
				// as polylines.
				for (int i = 0; i < points.GetLength(0); i++)
				{
					if (points[i].Length == 2)
						DrawLine(points[i][0], points[i][1]);
					else
						_document.DrawPolyline(_pen, points[i]);
				}
			}
        }

        protected override void EmfPolyBezier(PointF[] points)
        {
			// The path counts as closed when its first and last points coincide, and only then is
			// it filled before stroking. The array must hold at least one point.
			bool bClosed = ((points[0].X == points[points.Length - 1].X && points[0].Y == points[points.Length - 1].Y));
			if (bClosed)
			{
				_document.FillBeziers(_brush, points);
				_document.DrawBeziers(_pen, points);
			}
			else
				_document.DrawBeziers(_pen, points);
		}

        private void DrawLine(PointF pt1, PointF pt2)
        {
            DrawLine(pt1.X, pt1.Y, pt2.X, pt2.Y);
        }

        /// <summary>
        /// Clips the segment to _clipRect with the Liang–Barsky method, calling IsLineAccept once
        /// each for the left, right, top and bottom edges. Nothing is drawn when an edge rejects
        /// the line, and an empty clip rectangle draws the line as given.
        /// </summary>
        private void DrawLine(float x1, float y1, float x2, float y2)
        {
            bool accept = true;
            if (!_clipRect.IsEmpty)
            {
                accept = false;
                Factor1 = 0;
                Factor2 = 1;
                float delta = x2 - x1;
                if (IsLineAccept(-delta, x1 - _clipRect.Left))
                {
                    if (IsLineAccept(delta, _clipRect.Right - x1))
                    {
                        float delta2 = y2 - y1;
                        if (IsLineAccept(-delta2, y1 - _clipRect.Top))
                        {
                            if (IsLineAccept(delta2, _clipRect.Bottom - y1))
                            {
                                // The end point moves first because both moves start from the
                                // original x1 and y1. With clip x from 0 to 10, a line from x -5
                                // to 5 gets Factor1 0.5 at the left edge, so x1 becomes -5 + 0.5 *
                                // 10 = 0.
                                if (Factor2 < 1)
                                {
                                    x2 = x1 + Factor2 * delta;
                                    y2 = y1 + Factor2 * delta2;
                                }
                                if (Factor1 > 0)
                                {
                                    x1 = x1 + Factor1 * delta;
                                    y1 = y1 + Factor1 * delta2;
                                }
                                accept = true;
                            }
                        }
                    }
                }
            }
            if (accept)
            {
                _document.DrawLine(_pen, x1, y1, x2, y2);
            }
        }

        /// <summary>
        /// p is the line's signed extent toward an edge, q is the start point's distance inside
        /// that edge, and t = q / p is where the line crosses it. Entering crossings (p &lt; 0)
        /// raise Factor1, leaving ones (p &gt; 0) lower Factor2, and the line is rejected once
        /// entry passes exit. A line parallel to the edge (p = 0) is rejected only when it starts
        /// outside (q &lt; 0).
        /// </summary>
        static bool IsLineAccept(float p, float q)
        {
            bool accept = true;
            if (p == 0) // parallel line, p = 0
            {
                if (q < 0)
                {
                    accept = false;
                }
            }
            else
            {
                float t = q / p;
                if (p < 0)
                {
                    if (t > Factor2)
                    {
                        accept = false;
                    }
                    else if (t > Factor1)
                    {
                        Factor1 = t;
                    }
                }
                else
                {
                    if (t < Factor1)
                    {
                        accept = false;
                    }
                    else if (t < Factor2)
                    {
                        Factor2 = t;
                    }
                }
            }
            return accept;
        }
	}
}
