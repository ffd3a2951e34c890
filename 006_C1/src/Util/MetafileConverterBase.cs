/*
 * Plays an EMF metafile through GDI+ record enumeration and turns each GDI record into calls on
 * abstract drawing hooks that a derived class implements. Render first re-records non-EMF input as
 * plain EMF, then puts a reference device context into advanced graphics mode and enumerates the
 * records; MetafileCallback copies each record into a managed reader and dispatches it by type.
 * Transform, window, viewport and map-mode records are replayed on that reference DC, so
 * ConvertPoint can map logical coordinates to device units with LPtoDP and then to points scaled
 * by XFactor and YFactor. Pen, brush, font, text colors, current point and clip state live in
 * fields that carry over from one record to the next. MetaFont builds a GDI+ font from a LOGFONT
 * record.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace C1.Util
{
	/// <summary>
	/// Base for converters that redraw EMF content elsewhere: derived classes supply the
	/// XFactor/YFactor scale and the Emf* drawing hooks, while this class keeps the GDI drawing
	/// state between records. Render resets the handle table, colors, brush and pen at its start,
	/// so each call begins with black pen, black brush and transparent background.
	/// </summary>
	internal abstract class MetafileConverterBase : IDisposable
	{
		// Metafile callback is called for each metafile element
		private Graphics.EnumerateMetafileProc _callBack;
		/// <summary>
		/// Assigned after a record has been dispatched, so while any hook or CustomCallback runs it
		/// still holds the type of the record before the current one.
		/// </summary>
		protected EmfPlusRecordType _previousRecord;

		/// <summary>
		/// ExtTextOut option bits, tested against the fOptions field of text records; only OPAQUE
		/// and CLIPPED change behaviour in this class.
		/// </summary>
		protected const int ETO_OPAQUE = 0x0002;
		protected const int ETO_CLIPPED = 0x0004;
		protected const int ETO_PDY = 0x2000;
		protected const int ETO_GLYPH_INDEX = 0x0010;
		protected const int ETO_RTLREADING = 0x0080;
		protected const int ETO_NUMERICSLOCAL = 0x0400;
		protected const int ETO_NUMERICSLATIN = 0x0800;
		protected const int ETO_IGNORELANGUAGE = 0x1000;
		protected const int TRANSPARENT = 1;
		protected const int OPAQUE = 2;

		/// <summary>
		/// Text alignment values from GDI; EmfExtTextOut only tests the TA_UPDATECP bit, which
		/// makes text start at the current point instead of the record's reference point.
		/// </summary>
		protected const int TA_LEFT = 0;
		protected const int TA_RIGHT = 2;
		protected const int TA_CENTER = 6;

		protected const int TA_TOP = 0;
		protected const int TA_BOTTOM = 8;
		protected const int TA_BASELINE = 24;

		protected const int TA_NOUPDATECP = 0;
		protected const int TA_UPDATECP = 1;

		// Pen styles
		protected const int PS_SOLID = 0;
		protected const int PS_DASH = 1;
		protected const int PS_DOT = 2;
		protected const int PS_DASHDOT = 3;
		protected const int PS_DASHDOTDOT = 4;
		protected const int PS_NULL = 5;
		protected const int PS_USERSTYLE = 7;
		protected const int PS_STYLE_MASK = 0xF;
		protected const int BS_NULL = 1;
		/// <summary>
		/// End-cap styles occupy bits 8 to 11 of a pen style; because round is zero, a pen whose
		/// style has no cap bits set gets round caps in CreatePen.
		/// </summary>
		protected const int PS_ENDCAP_ROUND = 0x00000000;
		protected const int PS_ENDCAP_SQUARE = 0x00000100;
		protected const int PS_ENDCAP_FLAT = 0x00000200;
		protected const int PS_ENDCAP_MASK = 0x00000F00;

		/// <summary>
		/// Join styles occupy bits 12 to 15; as with caps, zero selects round joins.
		/// </summary>
		protected const int PS_JOIN_ROUND = 0x00000000;
		protected const int PS_JOIN_BEVEL = 0x00001000;
		protected const int PS_JOIN_MITER = 0x00002000;
		protected const int PS_JOIN_MASK = 0x0000F000;

		protected const int PS_COSMETIC = 0x00000000;
		protected const int PS_GEOMETRIC = 0x00010000;
		protected const int PS_TYPE_MASK = 0x000F0000;

		protected const int FW_BOLD = 700;

		// Graphics mode
		protected const int GM_COMPATIBLE = 1;
		protected const int GM_ADVANCED = 2;

		protected const int AD_COUNTERCLOCKWISE = 1;
		protected const int AD_CLOCKWISE = 2;

		protected const int ALTERNATE = 1;
		protected const int WINDING = 2;

		/// <summary>
		/// GDI raster operation codes; the blit handlers compare only PATCOPY, SRCCOPY and
		/// SRCPAINT, and records with any other code draw nothing.
		/// </summary>
		protected const int SRCCOPY = 0x00CC0020; /* dest = source                   */
		protected const int SRCPAINT = 0x00EE0086; /* dest = source OR dest           */
		protected const int SRCAND = 0x008800C6; /* dest = source AND dest          */
		protected const int SRCINVERT = 0x00660046; /* dest = source XOR dest          */
		protected const int SRCERASE = 0x00440328; /* dest = source AND (NOT dest )   */
		protected const int NOTSRCCOPY = 0x00330008; /* dest = (NOT source)             */
		protected const int NOTSRCERASE = 0x001100A6; /* dest = (NOT src) AND (NOT dest) */
		protected const int MERGECOPY = 0x00C000CA; /* dest = (source AND pattern)     */
		protected const int MERGEPAINT = 0x00BB0226; /* dest = (NOT source) OR dest     */
		protected const int PATCOPY = 0x00F00021; /* dest = pattern                  */
		protected const int PATPAINT = 0x00FB0A09; /* dest = DPSnoo                   */
		protected const int PATINVERT = 0x005A0049; /* dest = pattern XOR dest         */
		protected const int DSTINVERT = 0x00550009;  /* dest = (NOT dest)               */
		protected const int BLACKNESS = 0x00000042; /* dest = BLACK                    */
		protected const int WHITENESS = 0x00FF0062; /* dest = WHITE                    */

		/// <summary>
		/// False after construction; when set, text drawn in advanced graphics mode is clipped
		/// against the tracked clip state even if its record did not ask for clipping.
		/// </summary>
		protected bool _clipAllStrings;
		/// <summary>
		/// Six-element transform that ConvertPoint applies after LPtoDP; it is set only when the
		/// reference DC is not in advanced mode after a world-transform record, and a RestoreDC
		/// record clears it.
		/// </summary>
		protected float[] _xform9x;

		/// <summary>
		/// Metafile resolution in device units per inch, forced to 96 when the header reports zero;
		/// coordinates are divided by it and multiplied by 72, so 96 device units become 72 points.
		/// </summary>
		protected System.Drawing.PointF _dpi;
		protected System.Drawing.Imaging.Metafile _meta;
		protected ReferenceDC _refDC;

		/// <summary>
		/// RectangleF.Empty means no clip rectangle is in force; IntersectClipRect,
		/// ExtSelectClipRgn and RestoreDC records update it.
		/// </summary>
		protected System.Drawing.RectangleF _clipRect;
		/// <summary>
		/// Polygon outline built from a multi-rectangle clip region; it is null when the region has
		/// one rectangle or none.
		/// </summary>
		protected System.Drawing.PointF[] _clipRegion;
		/// <summary>
		/// Holds two entries per SaveDC, an object array of pen, brush, font and current point and
		/// then the clip rectangle, so RestoreDC pops them in reverse order; created on the first
		/// SaveDC.
		/// </summary>
		private Stack _clipStack;

		protected MetaFont _font;
		protected Pen _pen;
		protected Brush _brush;
		/// <summary>
		/// Maps the object index written in create records to the Brush, Pen or MetaFont built for
		/// it; Hashtable.Add throws if an index is created again without a delete record in
		/// between.
		/// </summary>
		private Hashtable _gdiHandles;

		protected int _textAlign;
		/// <summary>
		/// Color used for text; SetTextColor and RestoreDC records replace it with a new
		/// SolidBrush.
		/// </summary>
		protected SolidBrush _textBrush;
		/// <summary>
		/// Background color used to fill the opaque rectangle of text records; starts transparent
		/// on each Render.
		/// </summary>
		protected SolidBrush _bkBrush;

		/// <summary>
		/// Current position in points, moved by MoveToEx, LineTo and the poly-to records, and used
		/// as the first point of those records and of text drawn with TA_UPDATECP.
		/// </summary>
		protected PointF _currPoint;
		protected int _stretchBltMode;
		protected bool _clockWiseArcs;

		/// <summary>
		/// Font that the next font-creation record uses instead of building one from its LOGFONT;
		/// MetaFont clears it after one use.
		/// </summary>
		private Font _knownFont;

		/// <summary>
		/// Stock brushes, pens and fonts, built on first use by GetStockObject and disposed by
		/// DisposeObjects.
		/// </summary>
		private Hashtable _sysObjects;

		/// <summary>
		/// Scale applied after the conversion to points, on X and Y separately, by ConvertPoint and
		/// ReadDeviceRect.
		/// </summary>
		protected abstract float XFactor
		{ get; }
		protected abstract float YFactor
		{ get; }

		/// <summary>
		/// Drawing hooks that receive coordinates already converted to points; the state they draw
		/// with (_pen, _brush, _font, _textBrush, _bkBrush) is read from the protected fields.
		/// </summary>
		protected abstract void EmfSetFillMode(FillMode mode);
		protected abstract void EmfPathCommand(EmfPlusRecordType recordType);
		protected abstract void EmfGdiComment(RectangleF rc, string comment);
		protected abstract void EmfExtTextOut(PointF pt, RectangleF rc, RectangleF rcl, string text, int fOptions,
			int[] lpdx, PointF[] pscl);
		protected abstract void EmfStretchDIBBits(BinaryReader br, IntPtr data, RectangleF rcImage, RectangleF rcClip,
			int dwRop, int offBmiSrc, int cbBmiSrc, int offBitsSrc, int cbBitsSrc);
		protected abstract void EmfFillRectangle(RectangleF rc);
		protected abstract void EmfDrawLine(PointF pt1, PointF pt2);
		protected abstract void EmfDrawRectangle(RectangleF rc);
		protected abstract void EmfDrawEllipse(RectangleF rc);
		protected abstract void EmfDrawRoundRectangle(RectangleF rc, SizeF corner);
		protected abstract void EmfPieArc(RectangleF rc, PointF ptlStart, PointF ptlEnd, bool pie, bool fill);
		protected abstract void EmfPolygon(PointF[] points, bool close);
		protected abstract void EmfPolyPolygon(PointF[][] points, bool close);
		protected abstract void EmfPolyBezier(PointF[] points);

		protected MetafileConverterBase()
		{
			// The same delegate instance is handed to every EnumerateMetafile call, and this field
			// keeps a reference to it for the object's lifetime.
			_callBack = new Graphics.EnumerateMetafileProc(MetafileCallback);
			_clipAllStrings = false;
		}

		~MetafileConverterBase()
		{
			// The finalizer and Dispose take the same path, so the stock objects are released by
			// whichever of them runs first.
			Dispose();
		}

		/// <summary>
		/// Only the stock objects in _sysObjects are disposed here; brushes, pens and fonts created
		/// from records are left to the garbage collector.
		/// </summary>
		public virtual void Dispose()
		{
			DisposeObjects();
		}

		private void DisposeObjects()
		{
			if (_sysObjects != null)
			{
				foreach (object o in _sysObjects.Values)
				{
					IDisposable disposable = o as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}

				_sysObjects.Clear();
				_sysObjects = null;
			}
		}

		/// <summary>
		/// GDI functions run against the reference DC: the transform and mapping calls keep it in
		/// step with the metafile so LPtoDP gives the right device units, and the text-state calls
		/// let SaveDC and RestoreDC records round-trip text alignment and colors.
		/// </summary>
		[DllImport("GDI32.DLL")]
		static extern IntPtr SaveDC(IntPtr hdc);
		[DllImport("GDI32.DLL")]
		static extern IntPtr RestoreDC(IntPtr hdc, int nSavedDC);
		[DllImport("GDI32.DLL")]
		static extern int GetTextAlign(IntPtr hdc);
		[DllImport("GDI32.DLL")]
		static extern int GetTextColor(IntPtr hdc);
		[DllImport("GDI32.DLL")]
		static extern int GetBkColor(IntPtr hdc);

		[DllImport("GDI32.DLL")]
		static extern int SetTextAlign(IntPtr hdc, int ta);
		[DllImport("GDI32.DLL")]
		static extern int SetTextColor(IntPtr hdc, int color);
		[DllImport("GDI32.DLL")]
		static extern int SetBkColor(IntPtr hdc, int color);

		[DllImport("GDI32.DLL")]
		static extern IntPtr SetWorldTransform(IntPtr hdc, float[] xform);
		[DllImport("GDI32.DLL")]
		static extern IntPtr ModifyWorldTransform(IntPtr hdc, float[] xform, int iMode);

		[DllImport("GDI32.DLL")]
		static extern IntPtr SetGraphicsMode(IntPtr hdc, int iMode);
		[DllImport("GDI32.DLL")]
		static extern int GetGraphicsMode(IntPtr hdc);

		[DllImport("GDI32.DLL")]
		static extern IntPtr ScaleViewportExtEx(IntPtr hdc, int nXnum, int nXdenom, int nYnum, int nYdenom, IntPtr lpZero);
		[DllImport("GDI32.DLL")]
		static extern IntPtr ScaleWindowExtEx(IntPtr hdc, int nXnum, int nXdenom, int nYnum, int nYdenom, IntPtr lpZero);
		[DllImport("GDI32.DLL")]
		static extern IntPtr SetViewportExtEx(IntPtr hdc, int nX, int nY, IntPtr lpZero);
		[DllImport("GDI32.DLL")]
		static extern IntPtr SetWindowExtEx(IntPtr hdc, int nX, int nY, IntPtr lpZero);
		[DllImport("GDI32.DLL")]
		static extern IntPtr SetViewportOrgEx(IntPtr hdc, int nX, int nY, IntPtr lpZero);
		[DllImport("GDI32.DLL")]
		static extern IntPtr SetWindowOrgEx(IntPtr hdc, int nX, int nY, IntPtr lpZero);
		[DllImport("GDI32.DLL")]
		static extern IntPtr SetMapMode(IntPtr hdc, int nMapMode);
		[DllImport("GDI32.DLL")]
		static extern IntPtr LPtoDP(IntPtr hdc, ref Point lpPoint, int nCount);

		/// <summary>
		/// Uses the reference DC stored in _refDC when one is present; otherwise a temporary
		/// ReferenceDC is created and disposed once playback finishes.
		/// </summary>
		internal void Render(System.Drawing.Imaging.Metafile meta)
		{
			if (_refDC != null)
				Render(meta, _refDC);
			else
			{
				using (var refDC = new ReferenceDC(false))
					Render(meta, refDC);
			}
		}
		/// <summary>
		/// Resets drawing state, reads the resolution, converts the input to EMF, plays it against
		/// the reference DC, then releases stock objects and clears the handle table.
		/// </summary>
		private void Render(System.Drawing.Imaging.Metafile meta, ReferenceDC refDC)
		{
			_gdiHandles = new Hashtable();
			// The stock brushes of System.Drawing are SolidBrush instances, which is why these
			// casts succeed.
			_textBrush = (SolidBrush)Brushes.Black;
			_bkBrush = (SolidBrush)Brushes.Transparent;
			_brush = Brushes.Black;
			_pen = Pens.Black;
			_clockWiseArcs = true;

			_dpi = PointF.Empty;
			try
			{
				_dpi = new PointF(meta.HorizontalResolution, meta.VerticalResolution);
			}
			catch (Exception ex)
			{
				// Any failure reading the resolution is rethrown as an ApplicationException that
				// carries the original message.
				throw new ApplicationException("Cannot get metafile resolution: " + ex.Message);
			}
			if (_dpi.X == 0)
				_dpi.X = 96;
			if (_dpi.Y == 0)
				_dpi.Y = 96;

			// The converted metafile is kept in _meta; with EMF input it is the same object the
			// caller passed.
			_meta = ConvertToEmf(meta);
			_hdcXform = refDC.Hdc;

			// World-transform records only take effect on a DC in advanced graphics mode, so the
			// mode is switched before any record is replayed.
			SetGraphicsMode(_hdcXform, GM_ADVANCED);

			// Playback needs a Graphics as its target, and a single static bitmap serves every
			// instance, so the lock serialises renders. The callback never calls PlayRecord, so
			// nothing is drawn onto the bitmap itself.
			lock (_lockBitmap)
			{
				using (Graphics g = Graphics.FromImage(_lockBitmap))
					g.EnumerateMetafile(_meta, PointF.Empty, _callBack);
			}

			DisposeObjects();
			// The DC handle is dropped so that HdcXform reports zero outside Render.
			_hdcXform = IntPtr.Zero;
			_gdiHandles.Clear();
		}

		/// <summary>
		/// Only content whose header type is exactly EMF is returned unchanged; WMF and EMF+
		/// variants are re-recorded so that their records reach the callback as plain GDI records.
		/// </summary>
		private System.Drawing.Imaging.Metafile ConvertToEmf(System.Drawing.Imaging.Metafile img)
		{
			if (img.GetMetafileHeader().Type == MetafileType.Emf)
				return img;
			if (_refDC != null)
				return ConvertToEmf(img, _refDC);
			using (var refDC = new ReferenceDC(false))
				return ConvertToEmf(img, refDC);
		}
		private System.Drawing.Imaging.Metafile ConvertToEmf(System.Drawing.Imaging.Metafile img, ReferenceDC refDC)
		{
			if (img.GetMetafileHeader().Type != MetafileType.Emf)
			{
				// The new metafile frame is sized in points: a 960×480 pixel image at 96 dpi gives
				// a 720×360 point frame.
				SizeF szInPoints = GetImageSizeInPoints(img);
				RectangleF rc = new RectangleF(PointF.Empty, szInPoints);

				var meta = new System.Drawing.Imaging.Metafile(refDC.Hdc, rc, MetafileFrameUnit.Point, EmfType.EmfOnly);
				using (Graphics gr = Graphics.FromImage(meta))
				{
					rc = new RectangleF(PointF.Empty, img.Size);
					// With the page unit in pixels and a destination equal to the image's pixel
					// size, the source image fills the recorded frame exactly.
					gr.PageUnit = GraphicsUnit.Pixel;
					gr.DrawImage(img, rc);
				}
				img = meta;
			}
			return img;
		}

		/// <summary>
		/// One-shot override: the font given here is used by the next font-creation record in place
		/// of the font described by its LOGFONT.
		/// </summary>
		internal void SetKnownFont(Font font)
		{
			_knownFont = font;
		}

		/// <summary>
		/// Converts pixel dimensions to points, with zero resolution read as 96 dpi, and rounds to
		/// four decimals; for example 200 pixels at 144 dpi gives 200 × 72 / 144 = 100 points.
		/// </summary>
		internal static SizeF GetImageSizeInPoints(System.Drawing.Image img)
		{
			float hres = img.HorizontalResolution;
			float vres = img.VerticalResolution;
			if (hres == 0)
				hres = 96;
			if (vres == 0)
				vres = 96;

			float width = (float)Math.Round(img.Width * 72f / hres, 4);
			float height = (float)Math.Round(img.Height * 72f / vres, 4);

			return new SizeF(width, height);
		}

		/// <summary>
		/// Called for every record before the built-in handling, with br null when the record
		/// carries no data; its return value is ignored, so it can add to the default handling but
		/// cannot replace it.
		/// </summary>
		protected virtual bool CustomCallback(BinaryReader br, EmfPlusRecordType recordType, int flags)
		{
			return false;
		}

		/// <summary>
		/// Called after a MoveToEx record has updated _currPoint; the default implementation does
		/// nothing.
		/// </summary>
		protected virtual void EmfMoveTo(PointF pt)
		{
		}

		/// <summary>
		/// Enumeration callback for each record. The record bytes are copied into a managed buffer
		/// so that reads go through a BinaryReader, and reading past the end throws
		/// EndOfStreamException instead of touching unmanaged memory. Returning true keeps the
		/// enumeration going.
		/// </summary>
		private bool MetafileCallback(EmfPlusRecordType recordType, int flags, int dataSize, IntPtr data, PlayRecordCallback callbackData)
		{
			BinaryReader br = null;
			// Copy data into managed memory
			byte[] dataBytes = null;
			if (data != IntPtr.Zero)
			{
				dataBytes = new byte[dataSize];
				Marshal.Copy(data, dataBytes, 0, dataSize);
				br = new BinaryReader(new MemoryStream(dataBytes));
			}

			// The custom hook runs first, so it sees each record before the built-in handler has
			// changed any state.
			CustomCallback(br, recordType, flags);

			switch (recordType)
			{
				case EmfPlusRecordType.EmfGdiComment:
					{
						EmfGdiComment(br);
					}
					break;
				case EmfPlusRecordType.EmfIntersectClipRect:
					{
						// An empty clip rectangle stands for no clipping, so the first intersect
						// record simply adopts its rectangle.
						RectangleF rc = ReadRectangle(br);
						if (_clipRect != RectangleF.Empty)
							_clipRect = RectangleF.Intersect(_clipRect, rc);
						else
							_clipRect = rc;
						// A result lying wholly left of or above the origin, as well as a disjoint
						// intersection, ends up as Empty, which the rest of the code reads as no
						// clip rectangle.
						if (_clipRect.Bottom < 0 || _clipRect.Right < 0)
							_clipRect = RectangleF.Empty;
					}
					break;
				case EmfPlusRecordType.EmfExtSelectClipRgn:
					{
						int cbRgnData = br.ReadInt32();
						int iMode = br.ReadInt32();
						// A region record with no data resets clipping: both the rectangle and the
						// polygon outline are cleared.
						if (cbRgnData == 0)
						{
							_clipRect = RectangleF.Empty;
							_clipRegion = null;
						}
						else
						{
							const int RGN_AND = 1;
							const int RGN_OR = 2;
							const int RGN_COPY = 5;

							br.ReadInt32(); // Count
							br.ReadInt32(); // MaxCount
							// Number of rectangles in the region data; rcBound then gives their
							// bounding box, converted like any logical rectangle.
							int rdhCount = br.ReadInt32();
							br.ReadInt32(); // MemSize
							RectangleF rc = ReadRectangle(br); // rcBound

							_clipRegion = null;
							// Traces an outline down the left edges and back up the right edges. A
							// rectangle adds its top corners when its top is in the upper half and
							// its bottom corners when its bottom is in the lower half. Example
							// with bounds from y 0 to 10, so mid = 5, and rectangles (0,0)-(10,5)
							// and (0,5)-(20,10): left gets (0,0),(0,5),(0,10), and right gets
							// (10,0),(20,5),(20,10), which is appended in reverse to close the
							// shape.
							if (rdhCount > 1)
							{
								ArrayList left = new ArrayList();
								ArrayList right = new ArrayList();
								float mid = rc.Top + rc.Height / 2;
								for (int i = 0; i < rdhCount; i++)
								{
									RectangleF current = ReadRectangle(br);
									if (current.Top <= mid)
									{
										left.Add(new PointF(current.Left, current.Top));
										right.Add(new PointF(current.Right, current.Top));
									}
									if (current.Bottom > mid)
									{
										left.Add(new PointF(current.Left, current.Bottom));
										right.Add(new PointF(current.Right, current.Bottom));
									}
								}
								for (int i = right.Count - 1; i >= 0; i--)
									left.Add(right[i]);
								_clipRegion = (PointF[])left.ToArray(typeof(PointF));
							}

							// Only the bounding rectangle is combined with the current clip
							// rectangle; modes other than AND, OR and COPY leave it unchanged.
							switch (iMode)
							{
								case RGN_AND:
									_clipRect = _clipRect.IsEmpty ? rc : RectangleF.Intersect(rc, _clipRect);
									break;
								case RGN_OR:
									_clipRect = RectangleF.Union(rc, _clipRect);
									break;
								case RGN_COPY:
									_clipRect = rc;
									break;
							}
							if (_clipRect.Bottom < 0 || _clipRect.Right < 0)
								_clipRect = RectangleF.Empty;
						}
					}
					break;
				case EmfPlusRecordType.EmfExtTextOutA:
				case EmfPlusRecordType.EmfExtTextOutW:
					// The same parser handles both variants; the flag only decides whether the
					// string bytes are decoded as UTF-16 or with Encoding.Default.
					EmfExtTextOut(br, recordType == EmfPlusRecordType.EmfExtTextOutW);
					break;
				case EmfPlusRecordType.EmfSetStretchBltMode:
					// Stored for derived classes to use when they draw bitmaps; nothing in this
					// class reads it.
					_stretchBltMode = br.ReadInt32(); // StretchMode
					break;
				case EmfPlusRecordType.EmfStretchDIBits:
					{
						// Reads the record's bounds in device units, the destination point, then
						// skips the source point and source size.
						RectangleF rcClip = ReadDeviceRect(br);
						PointF ptDst = ReadPoint(br);
						ReadPoint(br);
						ReadSize(br);

						int offBmiSrc = br.ReadInt32();
						int cbBmiSrc = br.ReadInt32();
						int offBitsSrc = br.ReadInt32();
						int cbBitsSrc = br.ReadInt32();

						br.ReadInt32(); // ColorUsage
						int dwRop = br.ReadInt32();
						// The last size pair in the record, read here as szSrc, is what sizes the
						// destination rectangle together with ptDst.
						SizeF szSrc = ReadSize(br);

						RectangleF rcImage = new RectangleF(ptDst, szSrc);
						// The raw record pointer and the bitmap offsets are passed on unchanged;
						// elsewhere the code subtracts 8 from record offsets because the copied
						// data starts after the record's type and size fields.
						EmfStretchDIBBits(br, data, rcImage, rcClip, dwRop, offBmiSrc, cbBmiSrc, offBitsSrc, cbBitsSrc);
					}
					break;
				case EmfPlusRecordType.EmfStretchBlt:
					{
						RectangleF rcClip = ReadDeviceRect(br);
						PointF ptDst = ReadPoint(br);
						SizeF szDst = ReadSize(br);

						int dwRop = br.ReadInt32();
						ReadPoint(br); // ptSrc
						ReadTransform(br); // xformSrc
						br.ReadInt32(); // bkColorSrc
						br.ReadInt32(); // iUsageSrc
						int offBmiSrc = br.ReadInt32();
						int cbBmiSrc = br.ReadInt32();
						int offBitsSrc = br.ReadInt32();
						int cbBitsSrc = br.ReadInt32();
						ReadSize(br); // szSrc

						RectangleF rcImage = new RectangleF(ptDst, szDst);
						// A PATCOPY blit with no bitmap fills the rectangle with the current
						// brush; SRCCOPY and SRCPAINT draw the bitmap, and only when the record
						// has a bitmap header offset.
						if (dwRop == PATCOPY && cbBmiSrc == 0)
							EmfFillRectangle(rcImage);
						if (dwRop == SRCCOPY || dwRop == SRCPAINT)
						{
							if (offBmiSrc != 0)
								EmfStretchDIBBits(br, data, rcImage, rcClip, dwRop, offBmiSrc, cbBmiSrc, offBitsSrc, cbBitsSrc);
						}
					}
					break;
				case EmfPlusRecordType.EmfBitBlt:
					{
						RectangleF rcClip = ReadDeviceRect(br);
						PointF ptDst = ReadPoint(br);
						SizeF szDst = ReadSize(br);

						int dwRop = br.ReadInt32();
						ReadPoint(br); // ptSrc
						ReadTransform(br); // xformSrc
						br.ReadInt32(); // bkColorSrc

						br.ReadInt32(); // iUsageSrc
						br.ReadInt32(); // offBmiSrc
						int cbBmiSrc = br.ReadInt32();
						br.ReadInt32(); // offBitsSrc
						br.ReadInt32(); // cbBitsSrc

						RectangleF rcImage = new RectangleF(ptDst, szDst);
						// BitBlt records are honoured only as pattern fills, and the fill is
						// narrowed to the record's bounds when those bounds are not empty.
						if (dwRop == PATCOPY && cbBmiSrc == 0)
						{
							if (!rcClip.IsEmpty)
								rcImage = RectangleF.Intersect(rcClip, rcImage);
							EmfFillRectangle(rcImage);
						}
					}
					break;
				case EmfPlusRecordType.EmfCreateBrushIndirect:
					{
						int handle = br.ReadInt32();
						// The index is the object slot that later select, fill and delete records
						// refer to.
						_gdiHandles.Add(handle, ReadBrush(br));
					}
					break;
				case EmfPlusRecordType.EmfCreatePen:
					{
						int handle = br.ReadInt32();
						_gdiHandles.Add(handle, ReadPen(br));
					}
					break;
				case EmfPlusRecordType.EmfExtCreatePen:
					{
						int handle = br.ReadInt32();
						_gdiHandles.Add(handle, ReadExtPen(br));
					}
					break;
				case EmfPlusRecordType.EmfExtCreateFontIndirect:
					{
						int handle = br.ReadInt32();
						_gdiHandles.Add(handle, ReadFont(br));
					}
					break;
				case EmfPlusRecordType.EmfSelectObject:
					{
						int handle = br.ReadInt32();
						// Indexes with the high bit set name stock objects; any other index is
						// looked up in the table, and an unknown index gives null. Null matches
						// none of the type tests below, so the selection stays as it was. Stock
						// fonts are plain Font objects rather than MetaFont, so selecting one does
						// not change _font.
						object obj = ((handle & 0x80000000) == 0) ? _gdiHandles[handle] : GetStockObject(handle);
						if (obj is MetaFont)
							_font = (MetaFont)obj;
						if (obj is Brush)
							_brush = (Brush)obj;
						if (obj is Pen)
							_pen = (Pen)obj;
					}
					break;
				case EmfPlusRecordType.EmfDeleteObject:
					{
						int handle = br.ReadInt32();
						// Deleting only removes the table entry: the object is not disposed, and
						// if it is currently selected it stays in use.
						_gdiHandles.Remove(handle);
					}
					break;
				case EmfPlusRecordType.EmfCreateMonoBrush:
				case EmfPlusRecordType.EmfCreateDibPatternBrushPt:
					{
						int handle = br.ReadInt32();
						// Monochrome and DIB pattern brushes are not decoded; a gray brush is
						// stored in their slot so that selecting and filling with them still
						// works.
						_gdiHandles.Add(handle, Brushes.Gray);
					}
					break;
				case EmfPlusRecordType.EmfSetTextColor:
					{
						int rgb = br.ReadInt32();
						// The record holds a Win32 COLORREF, which ColorTranslator.FromWin32 turns
						// into a color.
						_textBrush = new SolidBrush(ColorTranslator.FromWin32(rgb));
					}
					break;
				case EmfPlusRecordType.EmfSetBkColor:
					{
						int rgb = br.ReadInt32();
						_bkBrush = new SolidBrush(ColorTranslator.FromWin32(rgb));
					}
					break;
				case EmfPlusRecordType.EmfSetTextAlign:
					// The whole alignment word is stored; EmfExtTextOut tests its TA_UPDATECP bit
					// and derived classes can read the rest.
					_textAlign = br.ReadInt32();
					break;
				case EmfPlusRecordType.EmfMoveToEx:
					_currPoint = ReadPoint(br);
					EmfMoveTo(_currPoint);
					break;
				case EmfPlusRecordType.EmfLineTo:
					{
						PointF pt = ReadPoint(br);
						// Draws from the current point and then moves the current point to the
						// line's end, so consecutive LineTo records form a connected polyline.
						EmfDrawLine(_currPoint, pt);
						_currPoint = pt;
					}
					break;
				case EmfPlusRecordType.EmfRectangle:
					{
						RectangleF rc = ReadRectangle(br);
						EmfDrawRectangle(rc);
					}
					break;
				case EmfPlusRecordType.EmfEllipse:
					{
						RectangleF rc = ReadRectangle(br);
						EmfDrawEllipse(rc);
					}
					break;
				case EmfPlusRecordType.EmfRoundRect:
					{
						RectangleF rc = ReadRectangle(br);
						SizeF corner = ReadSize(br);
						// The record's corner size is halved before it reaches the hook, so a
						// 20×10 corner arrives as 10×5.
						corner.Width /= 2;
						corner.Height /= 2;
						EmfDrawRoundRectangle(rc, corner);
					}
					break;
				case EmfPlusRecordType.EmfPie:
					// The two flags give pie (closed to the centre) and filled; chords are filled
					// without the centre lines, and the arc records are neither.
					EmfPieArc(br, true, true);
					break;
				case EmfPlusRecordType.EmfChord:
					EmfPieArc(br, false, true);
					break;
				case EmfPlusRecordType.EmfRoundArc:
				case EmfPlusRecordType.EmfArcTo:
					// Both records are drawn as open arcs; the current point is not moved here for
					// ArcTo.
					EmfPieArc(br, false, false);
					break;
				case EmfPlusRecordType.EmfSetArcDirection:
					{
						int ad = br.ReadInt32();
						// Any value other than AD_CLOCKWISE, including invalid ones, makes arcs
						// counterclockwise.
						_clockWiseArcs = (ad == AD_CLOCKWISE);
					}
					break;
				case EmfPlusRecordType.EmfBeginPath:
				case EmfPlusRecordType.EmfEndPath:
				case EmfPlusRecordType.EmfCloseFigure:
				case EmfPlusRecordType.EmfFillPath:
				case EmfPlusRecordType.EmfStrokeAndFillPath:
				case EmfPlusRecordType.EmfStrokePath:
				case EmfPlusRecordType.EmfSelectClipPath:
				case EmfPlusRecordType.EmfAbortPath:
					// Path records carry nothing this class needs to read; derived classes build
					// and apply the path from the drawing calls between begin and end.
					EmfPathCommand(recordType);
					break;
				case EmfPlusRecordType.EmfPolygon:
					// Arguments are: 16-bit points, close the figure, and start from the current
					// point.
					EmfPolygon(br, false, true, false);
					break;
				case EmfPlusRecordType.EmfPolyline:
					EmfPolygon(br, false, false, false);
					break;
				case EmfPlusRecordType.EmfPolyLineTo:
					EmfPolygon(br, false, false, true);
					break;
				case EmfPlusRecordType.EmfPolygon16:
					EmfPolygon(br, true, true, false);
					break;
				case EmfPlusRecordType.EmfPolyline16:
					EmfPolygon(br, true, false, false);
					break;
				case EmfPlusRecordType.EmfPolylineTo16:
					EmfPolygon(br, true, false, true);
					break;
				case EmfPlusRecordType.EmfPolyPolygon:
					EmfPolyPolygon(br, false, true);
					break;
				case EmfPlusRecordType.EmfPolyPolyline:
					EmfPolyPolygon(br, false, false);
					break;
				case EmfPlusRecordType.EmfPolyPolygon16:
					EmfPolyPolygon(br, true, true);
					break;
				case EmfPlusRecordType.EmfPolyPolyline16:
					EmfPolyPolygon(br, true, false);
					break;
				case EmfPlusRecordType.EmfPolyBezier:
					EmfPolyBezier(br, false, false);
					break;
				case EmfPlusRecordType.EmfPolyBezierTo:
					EmfPolyBezier(br, false, true);
					break;
				case EmfPlusRecordType.EmfPolyBezier16:
					EmfPolyBezier(br, true, false);
					break;
				case EmfPlusRecordType.EmfPolyBezierTo16:
					EmfPolyBezier(br, true, true);
					break;
				case EmfPlusRecordType.EmfSetPolyFillMode:
					// Any value other than ALTERNATE selects winding fill.
					FillMode fm = br.ReadInt32() == ALTERNATE ? FillMode.Alternate : FillMode.Winding;
					EmfSetFillMode(fm);
					break;
				case EmfPlusRecordType.EmfFillRgn:
					EmfFillRgn(br);
					break;
				case EmfPlusRecordType.EmfSaveDC:
				case EmfPlusRecordType.EmfRestoreDC:
					EmfPlusSaveRestoreDC(recordType, br);
					break;
				case EmfPlusRecordType.EmfSetWorldTransform:
				case EmfPlusRecordType.EmfModifyWorldTransform:
					EmfPlusWorldTransform(recordType, br);
					break;
				case EmfPlusRecordType.EmfSetWindowExtEx:
				case EmfPlusRecordType.EmfSetWindowOrgEx:
				case EmfPlusRecordType.EmfSetViewportExtEx:
				case EmfPlusRecordType.EmfSetViewportOrgEx:
				case EmfPlusRecordType.EmfScaleViewportExtEx:
				case EmfPlusRecordType.EmfScaleWindowExtEx:
					EmfPlusSetWindowViewPort(recordType, br);
					break;
				case EmfPlusRecordType.EmfSetMapMode:
					EmfSetMapMode(br);
					break;
			}
			_previousRecord = recordType;
			return true;
		}

		/// <summary>
		/// Only public comments are passed on, holding a rectangle and a UTF-16 string. Records
		/// shorter than the identifier, bounds and count are skipped. The string length is capped
		/// by the bytes left, so a count of 50 with 40 bytes left yields 20 characters.
		/// </summary>
		private void EmfGdiComment(BinaryReader br)
		{
			int size = br.ReadInt32();
			if (size < 20) // at least comment identifier with the bounds and count
				return;

			uint commentIdentifier = br.ReadUInt32();
			const uint commentPublic = 0x88880001;
			if (commentIdentifier != commentPublic)
				return;

			RectangleF rect = ReadRectangle(br);
			int countFO;
			countFO = br.ReadInt32(); // number of characters in the comment
			byte[] buff = br.ReadBytes((int)Math.Min(2L * countFO, BytesLeft(br)));
			string comment = Encoding.Unicode.GetString(buff);
			EmfGdiComment(rect, comment);
		}

		private void EmfExtTextOut(BinaryReader br, bool unicode)
		{
			// Bounds come in device units, while the reference point and the clip rectangle (rcl)
			// are logical coordinates that go through ConvertPoint.
			RectangleF rc = ReadDeviceRect(br); // rclBounds
			int iGraphicsMode = br.ReadInt32(); // iGraphicsMode
			br.ReadSingle(); // exScale
			br.ReadSingle(); // eyScale

			PointF pt = ReadPoint(br); // emrtext.ptlReference
			int cch = br.ReadInt32(); // emrtext.nChars
			int offString = br.ReadInt32(); // emrtext.offString
			int fOptions = br.ReadInt32(); // emrtext.fOptions
			RectangleF rcl = ReadRectangle(br); // emrtext.rcl
			int offDx = br.ReadInt32(); // emrtext.offDx

			// With TA_UPDATECP the text starts at the current point; the current point is not
			// advanced after the text is drawn.
			if ((_textAlign & TA_UPDATECP) == TA_UPDATECP)
				pt = _currPoint;

			int[] lpdx = null;
			// offDx counts from the start of the record while the buffer begins 8 bytes later. The
			// spacing array is read only if it lies wholly inside the buffer; for cch = 3 and
			// offDx = 76, 12 bytes are read starting at position 68.
			if (offDx > 8 && cch >= 0 && offDx - 8 + 4L * cch <= br.BaseStream.Length)
			{
				lpdx = new int[cch];
				br.BaseStream.Position = offDx - 8;
				for (int i = 0; i < cch; i++)
					lpdx[i] = br.ReadInt32();
			}

			// An opaque record fills its rectangle with the background color: _brush is swapped
			// for _bkBrush around the fill and then restored.
			if ((fOptions & ETO_OPAQUE) != 0)
			{
				Brush br1 = _brush;
				_brush = _bkBrush;
				EmfFillRectangle(rcl);
				_brush = br1;
			}

			if (cch == 0)
				return;

			PointF[] clipRgn = null;
			if ((fOptions & ETO_CLIPPED) != ETO_CLIPPED)
			{
				// Forced clipping: a record with no options is clipped to its bounds, then the
				// clip rectangle narrows it, and when the result is empty the region outline is
				// used.
				if (_clipAllStrings && iGraphicsMode == GM_ADVANCED)
				{
					if (fOptions == 0)
					{
						rcl = rc;
						fOptions |= ETO_CLIPPED;
					}
					if (_clipRect != RectangleF.Empty)
					{
						rcl = rcl.IsEmpty ? _clipRect : RectangleF.Intersect(rcl, _clipRect);
						fOptions |= ETO_CLIPPED;
					}
					if (rcl.IsEmpty && _clipRegion != null && _clipRegion.Length > 2)
					{
						clipRgn = _clipRegion;
						fOptions |= ETO_CLIPPED;
					}
				}
				else if (iGraphicsMode == GM_COMPATIBLE && fOptions == 0 && rcl.IsEmpty)
				{
					// MSO8 generates metafiles with empty rcl and no flags passed
					if (_clipRegion != null && _clipRegion.Length > 2)
					{
						clipRgn = _clipRegion;
						fOptions |= ETO_CLIPPED;
					}
					else if (_clipRect != RectangleF.Empty)
					{
						rcl = _clipRect;
						fOptions |= ETO_CLIPPED;
					}
				}
			}
			else
			{
				// When the record asks for clipping, bounds that contain its clip rectangle
				// replace it, and otherwise the two are intersected unless the bounds are empty.
				if (rc.Contains(rcl))
					rcl = rc;
				else if (!rc.IsEmpty)
					rcl = RectangleF.Intersect(rcl, rc);
			}

			// Without any rectangle or polygon to clip to, the flag is cleared so the hook does
			// not clip the text away entirely.
			if (rcl.IsEmpty && clipRgn == null)
				fOptions &= ~ETO_CLIPPED;

			// The string offset is also counted from the record start, so 8 is subtracted to get a
			// position in the buffer.
			br.BaseStream.Position = offString - 8;
			string text = string.Empty;
			if (unicode)
			{
				// Lengths are capped by the bytes left, so a count larger than the data yields a
				// shorter string instead of an exception.
				byte[] buff = br.ReadBytes((int)Math.Min(2L * cch, BytesLeft(br)));
				text = Encoding.Unicode.GetString(buff);
			}
			else
			{
				byte[] buff = br.ReadBytes((int)Math.Min((long)cch, BytesLeft(br)));
				text = Encoding.Default.GetString(buff);
			}
			// Whitespace-only text and text with no font selected are dropped; _font stays null
			// until a font record has been selected.
			if (text.Trim().Length == 0 || _font == null)
				return;

			EmfExtTextOut(pt, rc, rcl, text, fOptions, lpdx, clipRgn);
		}

		/// <summary>
		/// Reads the bounding rectangle and the start and end radial points, all converted to
		/// points, and hands them to the hook along with the pie and fill flags.
		/// </summary>
		private void EmfPieArc(BinaryReader br, bool pie, bool fill)
		{
			RectangleF rc = ReadRectangle(br);
			PointF ptlStart = ReadPoint(br);
			PointF ptlEnd = ReadPoint(br);

			EmfPieArc(rc, ptlStart, ptlEnd, pie, fill);
		}

		/// <summary>
		/// Reads a bounds rectangle, a count and the points. The count is rejected when negative or
		/// larger than the remaining bytes allow, for example 10 points of 16-bit data need 40
		/// bytes. The poly-to forms put the current point first and leave it on the last point.
		/// </summary>
		private void EmfPolygon(BinaryReader br, bool shortPoints, bool close, bool useCurrent)
		{
			ReadRectangle(br); // bounds
			int pointsCount = br.ReadInt32(); // count
			if (pointsCount < 0 || pointsCount > BytesLeft(br) / (shortPoints ? 4 : 8))
				return;
			if (useCurrent)
				pointsCount++;

			PointF[] points = new PointF[pointsCount];

			int start = 0;
			if (useCurrent)
				points[start++] = _currPoint;
			for (int i = start; i < pointsCount; i++)
				points[i] = shortPoints ? ReadPointShort(br) : ReadPoint(br);

			EmfPolygon(points, close);
			if (useCurrent)
				_currPoint = points[pointsCount - 1];
		}

		/// <summary>
		/// Reads all per-polygon counts before any points. A polygon count larger than the
		/// remaining bytes divided by four is rejected, and the running total of points is checked
		/// against the bytes left, so counts of 3 and 4 with 32-bit points need 56 bytes.
		/// </summary>
		private void EmfPolyPolygon(BinaryReader br, bool shortPoints, bool close)
		{
			ReadRectangle(br); // bounds
			int polyCount = br.ReadInt32(); // NumberOfPolygons
			br.ReadInt32(); // Count
			if (polyCount < 0 || polyCount > BytesLeft(br) / 4)
				return;

			// Each point takes 4 bytes in the 16-bit form and 8 bytes in the 32-bit form.
			long pointBytes = shortPoints ? 4 : 8;
			long totalPoints = 0;
			PointF[][] points = new PointF[polyCount][];
			for (int polyIdx = 0; polyIdx < polyCount; polyIdx++)
			{
				int cnt = br.ReadInt32();
				totalPoints += cnt;
				if (cnt < 0 || totalPoints > BytesLeft(br) / pointBytes)
					return;
				points[polyIdx] = new PointF[cnt];
			}
			for (int polyIdx = 0; polyIdx < polyCount; polyIdx++)
				for (int pt = 0; pt < points[polyIdx].Length; pt++)
					points[polyIdx][pt] = shortPoints ? ReadPointShort(br) : ReadPoint(br);

			EmfPolyPolygon(points, close);
		}

		/// <summary>
		/// Same layout and checks as EmfPolygon; the poly-to form adds the current point as the
		/// first control point and leaves the current point on the last point.
		/// </summary>
		private void EmfPolyBezier(BinaryReader br, bool shortPoints, bool useCurrent)
		{
			ReadRectangle(br); // bounds
			int pointsCount = br.ReadInt32(); // Count
			if (pointsCount < 0 || pointsCount > BytesLeft(br) / (shortPoints ? 4 : 8))
				return;
			if (useCurrent)
				pointsCount++;

			PointF[] points = new PointF[pointsCount];
			int start = 0;
			if (useCurrent)
				points[start++] = _currPoint;
			for (int i = start; i < points.Length; i++)
				points[i] = shortPoints ? ReadPointShort(br) : ReadPoint(br);

			EmfPolyBezier(points);
			if (useCurrent)
				_currPoint = points[points.Length - 1];
		}

		/// <summary>
		/// Reads the device-unit bounds, skips the region data size and takes the brush index; only
		/// solid brushes are used, and an unknown index yields null and draws nothing.
		/// </summary>
		private void EmfFillRgn(BinaryReader br)
		{
			RectangleF bounds = ReadDeviceRect(br);
			br.ReadInt32();
			int handle = br.ReadInt32();
			object obj = ((handle & 0x80000000) == 0) ? _gdiHandles[handle] : GetStockObject(handle);
			Brush brush = (Brush)obj;
			if (brush != null && brush is SolidBrush)
			{
				Brush br1 = _brush;
				_brush = brush;
				EmfFillRectangle(bounds); // WARNING: Rgn filled with rect
				_brush = br1;
			}
		}

		#region Reading methods
		/// <summary>
		/// Never negative, so the count checks above compare against zero when the position is at
		/// or past the end.
		/// </summary>
		private static long BytesLeft(BinaryReader br)
		{
			return Math.Max(0L, br.BaseStream.Length - br.BaseStream.Position);
		}

		/// <summary>
		/// Device-unit rectangles bypass LPtoDP; right and bottom are inclusive, hence the +1, so
		/// at 96 dpi with factor 1, left 0 and right 95 give a width of 72 points.
		/// </summary>
		internal RectangleF ReadDeviceRect(BinaryReader br)
		{
			float left = (float)br.ReadInt32() * 72 / _dpi.X * XFactor;
			float top = (float)br.ReadInt32() * 72 / _dpi.Y * YFactor;
			float right = (float)(br.ReadInt32() + 1) * 72 / _dpi.X * XFactor;
			float bottom = (float)(br.ReadInt32() + 1) * 72 / _dpi.Y * YFactor;

			return new RectangleF(left, top, right - left, bottom - top);
		}

		/// <summary>
		/// Both corners pass through ConvertPoint, so the width or height comes out negative when
		/// the mapping flips an axis.
		/// </summary>
		internal RectangleF ReadRectangle(BinaryReader br)
		{
			PointF pt1 = ReadPoint(br);
			PointF pt2 = ReadPoint(br);

			return new RectangleF(pt1.X, pt1.Y, pt2.X - pt1.X, pt2.Y - pt1.Y);
		}

		internal PointF ReadPoint(BinaryReader br)
		{
			Point pt = Point.Empty;

			pt.X = br.ReadInt32();
			pt.Y = br.ReadInt32();

			return ConvertPoint(pt);
		}

		/// <summary>
		/// Reads 16-bit coordinates, sign-extended to int, then converts them exactly like 32-bit
		/// points.
		/// </summary>
		internal PointF ReadPointShort(BinaryReader br)
		{
			Point pt = Point.Empty;

			pt.X = br.ReadInt16();
			pt.Y = br.ReadInt16();

			return ConvertPoint(pt);
		}

		/// <summary>
		/// Subtracting the converted origin removes the translation, leaving the scaled extent;
		/// unlike ConvertSize the result keeps its sign.
		/// </summary>
		internal SizeF ReadSize(BinaryReader br)
		{
			PointF pt0 = ConvertPoint(PointF.Empty);
			PointF pt1 = ReadPoint(br);

			return new SizeF(pt1.X - pt0.X, pt1.Y - pt0.Y);
		}

		/// <summary>
		/// Reads a LOGBRUSH; the hatch is ignored, so every style other than hollow becomes a solid
		/// brush of the record's color.
		/// </summary>
		private Brush ReadBrush(BinaryReader br)
		{
			const int BS_HOLLOW = 1;

			int Style = br.ReadInt32();
			int color = br.ReadInt32();
			br.ReadInt32(); // Hatch

			Color clr = (Style == BS_HOLLOW) ? Color.Transparent : ColorTranslator.FromWin32(color);

			return new SolidBrush(clr);
		}

		/// <summary>
		/// Reads a LOGPEN whose width is stored as a point; only the X component, converted to
		/// points, becomes the pen width.
		/// </summary>
		private Pen ReadPen(BinaryReader br)
		{
			int pen = br.ReadInt32();
			SizeF sz = ReadSize(br);
			int color = br.ReadInt32(); // Color

			return CreatePen(color, sz.Width, pen & PS_STYLE_MASK, new float[0]);
		}

		/// <summary>
		/// Reads the fixed part of an extended pen: the bitmap fields and the brush style are
		/// skipped, and the user dash entries are converted to points. A count larger than the
		/// remaining data throws EndOfStreamException.
		/// </summary>
		protected Pen ReadExtPen(BinaryReader br)
		{
			br.ReadInt32(); // offBmi
			br.ReadInt32(); // cbBmi
			br.ReadInt32(); // offBits
			br.ReadInt32(); // cbBits
			int style = br.ReadInt32(); // elpPenStyle
			int width = br.ReadInt32(); // elpWidth
			br.ReadInt32(); // elpBrushStyle
			int color = br.ReadInt32(); // elpColor
			br.ReadInt32(); // elpHatch
			int NumEntries1 = br.ReadInt32(); // elpNumEntries
			if (NumEntries1 < 0 || NumEntries1 > BytesLeft(br) / 4)
				throw new EndOfStreamException();
			float[] pattern = new float[NumEntries1];
			for (int idx = 0; idx < NumEntries1; idx++)
				pattern[idx] = ConvertSize(br.ReadInt32());

			return CreatePen(color, ConvertSize(width), style, pattern);
		}

		/// <summary>
		/// Builds a GDI+ pen from a Win32 color and style bits: the low four bits pick the dash,
		/// bits 8 to 11 the cap and bits 12 to 15 the join. Solid and other unlisted dash values
		/// keep the default solid line.
		/// </summary>
		protected Pen CreatePen(int color, float width, int style, float[] pattern)
		{
			Color clr = (style == PS_NULL) ? Color.Transparent : ColorTranslator.FromWin32(color);
			Pen pen = new Pen(clr, width);
			switch (style & PS_STYLE_MASK)
			{
				case PS_DASH:
					pen.DashStyle = DashStyle.Dash;
					break;
				case PS_DOT:
					pen.DashStyle = DashStyle.Dot;
					break;
				case PS_DASHDOT:
					pen.DashStyle = DashStyle.DashDot;
					break;
				case PS_DASHDOTDOT:
					pen.DashStyle = DashStyle.DashDotDot;
					break;
				case PS_USERSTYLE:
					pen.DashStyle = DashStyle.Custom;
					pen.DashPattern = pattern;
					break;
			}
		    
			switch (style & PS_ENDCAP_MASK)
			{
				case PS_ENDCAP_ROUND:
					pen.EndCap = pen.StartCap = LineCap.Round;
					// Round caps also round the dash ends; square and flat caps use flat dash
					// ends.
					pen.DashCap = DashCap.Round;
					break;
				case PS_ENDCAP_SQUARE:
					pen.EndCap = pen.StartCap = LineCap.Square;
					pen.DashCap = DashCap.Flat;
					break;
				case PS_ENDCAP_FLAT:
					pen.EndCap = pen.StartCap = LineCap.Flat;
					pen.DashCap = DashCap.Flat;
					break;
			}

			switch (style & PS_JOIN_MASK)
			{
				case PS_JOIN_ROUND:
					pen.LineJoin = LineJoin.Round;
					break;
				case PS_JOIN_BEVEL:
					pen.LineJoin = LineJoin.Bevel;
					break;
				case PS_JOIN_MITER:
					pen.LineJoin = LineJoin.Miter;
					break;
			}

			return pen;
		}

		/// <summary>
		/// The reader must be positioned at the LOGFONT that follows the object index; MetaFont
		/// reads it and resolves the face.
		/// </summary>
		protected MetaFont ReadFont(BinaryReader br)
		{
			return new MetaFont(this, br);
		}
		
		/// <summary>
		/// Reads an XFORM of six floats in the order eM11, eM12, eM21, eM22, eDx, eDy, which is the
		/// layout the transform calls expect.
		/// </summary>
		protected float[] ReadTransform(BinaryReader br)
		{
			float[] xform = new float[6];

			for (int i = 0; i < xform.Length; i++)
				xform[i] = br.ReadSingle();

			return xform;
		}
		#endregion

		/// <summary>
		/// Managed copy of the Win32 LOGFONT, with sequential layout so that Font.FromLogFont can
		/// read it; the face name is marshalled as a fixed field of 32 characters.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal class LOGFONT
		{
			internal const int LF_FACESIZE = 32;

			internal int lfHeight = 0;
			internal int lfWidth = 0;
			internal int lfEscapement = 0;
			internal int lfOrientation = 0;
			internal int lfWeight = 0;
			internal byte lfItalic = 0;
			internal byte lfUnderline = 0;
			internal byte lfStrikeOut = 0;
			internal byte lfCharSet = 0;
			internal byte lfOutPrecision = 0;
			internal byte lfClipPrecision = 0;
			internal byte lfQuality = 0;
			internal byte lfPitchAndFamily = 0;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = LF_FACESIZE)]
			internal string lfFaceName;
		}

		/// <summary>
		/// Handle of the reference DC, valid only while Render runs; ConvertPoint and font creation
		/// depend on it.
		/// </summary>
		private IntPtr _hdcXform;

		/// <summary>
		/// Builds the stock-object table on first call and returns the entry for a handle with the
		/// high bit set, after masking that bit off. Other handles and indexes missing from the
		/// table, such as 9, return null. Several indexes share the same two Font objects.
		/// </summary>
		private object GetStockObject(int handle)
		{
			if (_sysObjects == null)
			{
				Font fMono = new Font(FontFamily.GenericMonospace, 12);
				Font fSans = new Font(FontFamily.GenericSansSerif, 12);

				_sysObjects = new Hashtable();
				// IDs are the GDI stock object indexes
				_sysObjects.Add(0, new SolidBrush(Color.White)); // WHITE_BRUSH
				_sysObjects.Add(1, new SolidBrush(Color.LightGray)); //LTGRAY_BRUSH
				_sysObjects.Add(2, new SolidBrush(Color.Gray)); //GRAY_BRUSH 
				_sysObjects.Add(3, new SolidBrush(Color.DarkGray)); //DKGRAY_BRUSH
				_sysObjects.Add(4, new SolidBrush(Color.Black)); //BLACK_BRUSH
				_sysObjects.Add(5, new SolidBrush(Color.Transparent)); //NULL_BRUSH//HOLLOW_BRUSH);NULL_BRUSH
				_sysObjects.Add(6, new Pen(Color.White)); //WHITE_PEN
				_sysObjects.Add(7, new Pen(Color.Black)); //BLACK_PEN
				_sysObjects.Add(8, new Pen(Color.Transparent)); //NULL_PEN
				_sysObjects.Add(10, fMono); //OEM_FIXED_FONT
				_sysObjects.Add(11, fMono); //ANSI_FIXED_FONT
				_sysObjects.Add(12, fSans); //ANSI_VAR_FONT
				_sysObjects.Add(13, fSans); //SYSTEM_FONT
				_sysObjects.Add(14, fSans); //DEVICE_DEFAULT_FONT
				_sysObjects.Add(15, fSans); //DEFAULT_PALETTE
				_sysObjects.Add(16, fMono); //SYSTEM_FIXED_FONT
				_sysObjects.Add(17, fSans); //DEFAULT_GUI_FONT
				_sysObjects.Add(18, new SolidBrush(Color.White)); //DC_BRUSH
				_sysObjects.Add(19, new Pen(Color.White)); //DC_PEN
			}

			if ((handle & 0x80000000) != 0)
			{
				handle = handle & 0x7FFFFFFF;
				return _sysObjects[handle];
			}
			return null;
		}
		/// <summary>
		/// Exposes the reference DC so derived classes and MetaFont can measure or map coordinates
		/// with the same transforms.
		/// </summary>
		internal IntPtr HdcXform { get { return _hdcXform; } }

		#region Metafile records processing
		/// <summary>
		/// Save pushes text settings into the real DC and the managed state onto _clipStack;
		/// restore reads text settings back from the DC and pops one saved entry, whatever index
		/// the record carries. An empty stack clears the clip rectangle and leaves pen, brush and
		/// font unchanged.
		/// </summary>
		protected virtual void EmfPlusSaveRestoreDC(EmfPlusRecordType recordType, BinaryReader br)
		{
			IntPtr hdc = _hdcXform;

			switch (recordType)
			{
				case EmfPlusRecordType.EmfSaveDC:
					SetTextAlign(hdc, _textAlign);
					SetTextColor(hdc, ColorTranslator.ToWin32(_textBrush.Color));
					SetBkColor(hdc, ColorTranslator.ToWin32(_bkBrush.Color));
					// The text settings are pushed into the real DC before SaveDC so that
					// RestoreDC can later read them back. The clip rectangle and the selected
					// objects are kept on a separate managed stack, because they are tracked outside GDI.
					SaveDC(hdc);
					if (_clipStack == null)
						_clipStack = new Stack();
					_clipStack.Push(new object[] { _pen, _brush, _font, _currPoint });
					_clipStack.Push(_clipRect);
					break;
				case EmfPlusRecordType.EmfRestoreDC:
					// The record's saved-state index is passed straight to RestoreDC, so the DC's
					// transforms return to the saved level.
					RestoreDC(hdc, br.ReadInt32());
					_textAlign = GetTextAlign(hdc);
					_textBrush = new SolidBrush(ColorTranslator.FromWin32(GetTextColor(hdc)));
					_bkBrush = new SolidBrush(ColorTranslator.FromWin32(GetBkColor(hdc)));
					if (_clipStack != null && _clipStack.Count > 0)
					{
						_clipRect = (RectangleF)_clipStack.Pop();
						object[] state = (object[])_clipStack.Pop();
						_pen = (Pen)state[0];
						_brush = (Brush)state[1];
						_font = (MetaFont)state[2];
						_currPoint = (PointF)state[3];
					}
					else
						_clipRect = RectangleF.Empty;

					_xform9x = null;
					break;
			}
		}
		private void EmfPlusWorldTransform(EmfPlusRecordType recordType, BinaryReader br)
		{
			IntPtr hdc = _hdcXform;
			// The modify variant carries a mode after the transform, so it is read only in that
			// branch.
			float[] xform = ReadTransform(br);

			switch (recordType)
			{
				case EmfPlusRecordType.EmfSetWorldTransform:
					SetWorldTransform(hdc, xform);
					break;
				case EmfPlusRecordType.EmfModifyWorldTransform:
					int mode = br.ReadInt32();
					ModifyWorldTransform(hdc, xform, mode);
					break;
			}
			// When the DC is not in advanced mode the transform has no effect on LPtoDP, so it is
			// kept and applied by ConvertPoint instead.
			if (GetGraphicsMode(_hdcXform) != GM_ADVANCED)
				_xform9x = xform;
		}
		/// <summary>
		/// Replays window and viewport origin, extent and scale records on the reference DC, so
		/// later LPtoDP calls apply the same logical-to-device mapping as the metafile.
		/// </summary>
		private void EmfPlusSetWindowViewPort(EmfPlusRecordType recordType, BinaryReader br)
		{
			IntPtr hdc = _hdcXform;
			int xnum, xdenom, ynum, ydenom, x, y;
			switch (recordType)
			{
				case EmfPlusRecordType.EmfScaleViewportExtEx:
				case EmfPlusRecordType.EmfScaleWindowExtEx:
					xnum = br.ReadInt32();
					xdenom = br.ReadInt32();
					ynum = br.ReadInt32();
					ydenom = br.ReadInt32();
					if (recordType == EmfPlusRecordType.EmfScaleViewportExtEx)
						ScaleViewportExtEx(hdc, xnum, xdenom, ynum, ydenom, IntPtr.Zero);
					else
						ScaleWindowExtEx(hdc, xnum, xdenom, ynum, ydenom, IntPtr.Zero);
					break;
				case EmfPlusRecordType.EmfSetWindowExtEx:
				case EmfPlusRecordType.EmfSetViewportExtEx:
					x = br.ReadInt32();
					y = br.ReadInt32();
					if (recordType == EmfPlusRecordType.EmfSetViewportExtEx)
						SetViewportExtEx(hdc, x, y, IntPtr.Zero);
					else
						SetWindowExtEx(hdc, x, y, IntPtr.Zero);
					break;
				case EmfPlusRecordType.EmfSetWindowOrgEx:
				case EmfPlusRecordType.EmfSetViewportOrgEx:
					x = br.ReadInt32();
					y = br.ReadInt32();
					if (recordType == EmfPlusRecordType.EmfSetViewportOrgEx)
						SetViewportOrgEx(hdc, x, y, IntPtr.Zero);
					else
						SetWindowOrgEx(hdc, x, y, IntPtr.Zero);
					break;
			}
		}
		private void EmfSetMapMode(BinaryReader br)
		{
			// The map mode is set on the reference DC as well, since it decides how LPtoDP scales
			// later points.
			SetMapMode(_hdcXform, br.ReadInt32());
		}
		#endregion

		#region Coordinates conversion
        /// <summary>
        /// Rounds to whole logical units, maps them to device units through the reference DC,
        /// applies the fallback transform if one is set, then converts to points. With an identity
        /// mapping at 96 dpi and factor 1, logical (100, 50) becomes (75, 37.5).
        /// </summary>
        internal PointF ConvertPoint(PointF ptf)
        {
            Point pt = Point.Empty;
            pt = Point.Round(ptf);
            LPtoDP(_hdcXform, ref pt, 1);
            ptf.X = pt.X;
            ptf.Y = pt.Y;
 			if (_xform9x != null)
			{
				ptf.X = ptf.X*_xform9x[0] + ptf.X*_xform9x[1] + _xform9x[4];
				ptf.Y = ptf.X*_xform9x[2] + ptf.Y*_xform9x[3] + _xform9x[5];
			}
            ptf.X = ptf.X * 72 / _dpi.X * XFactor;
            ptf.Y = ptf.Y * 72 / _dpi.Y * YFactor;
            return ptf;
		}

		/// <summary>
		/// Converts both the origin and the far corner, so translations cancel and the absolute
		/// difference is the scaled size.
		/// </summary>
		internal SizeF ConvertSize(SizeF szf)
		{
			PointF pt1 = ConvertPoint(PointF.Empty);
			PointF pt2 = ConvertPoint(new PointF(szf.Width, szf.Height));
			return new SizeF(Math.Abs(pt2.X-pt1.X), Math.Abs(pt2.Y-pt1.Y));
		}

		/// <summary>
		/// Only the Y difference is returned, so font heights and pen widths follow the vertical
		/// scale.
		/// </summary>
		internal float ConvertSize(float size)
		{
			PointF pt1 = ConvertPoint(PointF.Empty);
			PointF pt2 = ConvertPoint(new PointF(size, size));
			return (float)Math.Abs(pt2.Y - pt1.Y);
		}

		#endregion

		/// <summary>
		/// Shared by all instances as the target of metafile enumeration; Render locks on it.
		/// </summary>
		private static Bitmap _lockBitmap = new Bitmap(10, 10);

		/// <summary>
		/// Holds a GDI+ font built from a LOGFONT record, together with the text angle and the
		/// width-to-height ratio that derived classes use when drawing text.
		/// </summary>
		internal class MetaFont
		{
			private Font _font;
			private float _angle;
			private float _widthCoeff;
			/// <summary>
			/// Static: once a font created for the face name System resolves to a real face, later
			/// System fonts in any instance use that face name.
			/// </summary>
			private static string _systemFaceName;
			internal MetaFont(MetafileConverterBase mf, BinaryReader br)
			{
				LOGFONT lf = new LOGFONT();
				lf.lfHeight = br.ReadInt32();
				lf.lfWidth = br.ReadInt32();
				lf.lfEscapement = br.ReadInt32();
				lf.lfOrientation = br.ReadInt32();
				lf.lfWeight = br.ReadInt32();
				lf.lfItalic = br.ReadByte();
				lf.lfUnderline = br.ReadByte();
				lf.lfStrikeOut = br.ReadByte();
				lf.lfCharSet = br.ReadByte();
				lf.lfOutPrecision = br.ReadByte();
				lf.lfClipPrecision = br.ReadByte();
				lf.lfQuality = br.ReadByte();
				lf.lfPitchAndFamily = br.ReadByte();
				// The face name takes 64 bytes, 32 UTF-16 characters, padded with NULs.
				byte[] buff = br.ReadBytes(2 * LOGFONT.LF_FACESIZE);
				lf.lfFaceName = Encoding.Unicode.GetString(buff, 0, buff.Length);

				// A font set through SetKnownFont takes precedence and is consumed, so only the
				// next font record uses it.
				if (mf._knownFont != null)
				{
					_font = mf._knownFont;
					mf._knownFont = null;
				}
				else
				{
					// get rid of string padding
					int idx = lf.lfFaceName.IndexOf((char)0);
					if (idx > -1)
						lf.lfFaceName = lf.lfFaceName.Substring(0, idx);
					try
					{
						// FromLogFont resolves style and character set against the reference DC;
						// the size is then converted to points and the font rebuilt with the
						// trimmed name. Any exception leaves _font null so that the fallback below
						// runs.
						using (Font font0 = System.Drawing.Font.FromLogFont(lf, mf._hdcXform))
						{
							// system font is present only in emf+ metafiles, any measurements in MSO8 are correct
							bool isSystemFont = lf.lfFaceName == "System";
							if (isSystemFont && _systemFaceName != null)
								lf.lfFaceName = _systemFaceName;
							float size = mf.ConvertSize(font0.Size);
							_font = new Font(lf.lfFaceName.TrimEnd('\0', ' '), size, font0.Style, font0.Unit,
								font0.GdiCharSet, font0.GdiVerticalFont);
							if (isSystemFont && _font != null)
								_systemFaceName = _font.Name;
						}
					}
					catch
					{
					}
				}

				if (_font == null)
				{
					// Fallback: the absolute LOGFONT height converted to points, at least half a
					// point, with weight 700 or more giving bold and the other flags giving their
					// styles.
					float height = mf.ConvertSize(Math.Abs(lf.lfHeight));
					if (height <= 0.5)
						height = .5f;
					FontStyle fs = FontStyle.Regular;
					if (lf.lfWeight >= FW_BOLD)
						fs |= FontStyle.Bold;
					if (lf.lfItalic != 0)
						fs |= FontStyle.Italic;
					if (lf.lfUnderline != 0)
						fs |= FontStyle.Underline;
					if (lf.lfStrikeOut != 0)
						fs |= FontStyle.Strikeout;
					_font = new Font(lf.lfFaceName, height, fs);
				}

				// We need positive angles in GDI+
				if (lf.lfEscapement != 0)
				{
					// If mapping a point 100 units down the logical Y axis gives a smaller device
					// Y than the origin, the axis points up, so the escapement sign is flipped.
					PointF pt0 = mf.ConvertPoint(PointF.Empty);
					PointF ptY = mf.ConvertPoint(new PointF(0, 100));
					if (ptY.Y < pt0.Y)
						lf.lfEscapement = -lf.lfEscapement;
				}

				// Some MSO renderers generate 0 in place of width
				_widthCoeff = 1;
				// A zero width or height leaves the coefficient at 1; otherwise width 6 with
				// height 12 gives 0.5.
				if (lf.lfWidth != 0 && lf.lfHeight != 0)
					_widthCoeff = (float)lf.lfWidth / (float)lf.lfHeight;
				// Escapement is in tenths of a degree and divided as an integer, so 455 becomes 45
				// degrees.
				_angle = lf.lfEscapement / 10;
			}
			internal Font Font
			{
				get { return _font; }
			}
			internal float FontAngle
			{
				get { return _angle; }
			}
			internal float WidthCoeff
			{
				get { return _widthCoeff; }
			}
			/// <summary>
			/// Allows a MetaFont to be passed wherever a Font is expected, handing over the wrapped
			/// font.
			/// </summary>
			public static implicit operator Font(MetaFont mf)
			{
				return mf.Font;
			}
		}

        /// <summary>
        /// GDI entry points that derived converters can use to draw bitmap records onto a device
        /// context.
        /// </summary>
        [DllImport("GDI32.DLL")]
        internal static extern int SetStretchBltMode(IntPtr hdc, int iStretchMode);

        [DllImport("GDI32.DLL")]
        internal static extern int StretchDIBits(IntPtr hdc, int XDest, int YDest, 
            int nDestWidth, int nDestHeight, int XSrc, int YSrc, int nSrcWidth, 
            int nSrcHeight, IntPtr lpBits, IntPtr lpBitsInfo, uint iUsage, int dwRop);

    }
}
