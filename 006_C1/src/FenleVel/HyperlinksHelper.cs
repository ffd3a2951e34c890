/*
 * Writes hyperlink, anchor and metafile-info markers into GDI metafiles as GDI comment records,
 * and later replays a metafile to turn those markers into page areas and points. Each marker holds
 * a tag and an optional rectangle in device pixels, and is passed to GdiComment on the device
 * context. A link's start record is paired with an end record around the drawing it covers.
 * MetafileHyperlinksHelper walks the records; when a marker has no rectangle, it takes the bounds
 * of the text or shape records that follow. Its fields carry this state from one callback call to
 * the next during a single enumeration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using C1.Util.Win;

namespace C1.FenleVel
{
	internal static partial class HyperlinksHelper
	{
		/// <summary>
		/// Members after TalleRenLink take 2 through 6 in declaration order, so inserting a member
		/// renumbers the ones after it.
		/// </summary>
		public enum CommentRecordTypeEnum
		{
			Unknown = 0, //must be zero
			TalleRenLink = 1,
			TalleRenAnchor,
			TalleRenOutline,
			C1DocumentLinkBegin,
			C1DocumentLinkEnd,
			C1MetafileInfo,
		}
		/// <summary>
		/// The layout is a leading uint constant (distinct from the anchor and end markers), the
		/// four rectangle edges as int32, the tag length in characters, and then the tag as UTF-16
		/// bytes, which is twice that length.
		/// </summary>
		private static byte[] EncodeStartOfHyperlink(C1Hyperlink hyperlink, Rectangle hyperlinkMetafileRect, float dpiX, float dpiY)
		{
			string tag = hyperlink.ToMetafileTag();
			byte[] tagBytes = Encoding.Unicode.GetBytes(tag);

			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);
			writer.Write(0x88880002u);
			writer.Write(hyperlinkMetafileRect.Left);
			writer.Write(hyperlinkMetafileRect.Top);
			writer.Write(hyperlinkMetafileRect.Right);
			writer.Write(hyperlinkMetafileRect.Bottom);
			writer.Write((uint)tag.Length);
			writer.Write(tagBytes);
			writer.Flush();
			return ms.ToArray();
		}

		/// <summary>
		/// The record holds only its leading uint constant, with no tag or rectangle.
		/// </summary>
		private static byte[] EncodeEndOfHyperlink()
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);
			writer.Write(0x88880003u);
			writer.Flush();
			return ms.ToArray();
		}

		/// <summary>
		/// Each component is converted on its own, so width and height scale as lengths, and every
		/// value truncates toward zero.
		/// </summary>
		static Rectangle ConvertFromCoord(RectangleF graphicsRect, float dpiX, float dpiY, GraphicsUnit unit)
		{
			return new Rectangle(
			  ConvertFromCoord(graphicsRect.X, dpiX, unit),
			  ConvertFromCoord(graphicsRect.Y, dpiY, unit),
			  ConvertFromCoord(graphicsRect.Width, dpiX, unit),
			  ConvertFromCoord(graphicsRect.Height, dpiY, unit));
		}
		/// <summary>
		/// Converts a length in the page unit to device pixels. For example, 36 points at 96 dpi
		/// gives 36 * 96 / 72 = 48, and 10 mm at 96 dpi gives 37.79, cut to 37. World and any other
		/// unit throw.
		/// </summary>
		static int ConvertFromCoord(float coord, float dpi, GraphicsUnit unit)
		{
			switch (unit)
			{
				case GraphicsUnit.Display:
					// 75 dpi
					return (int)(coord * dpi / 75);
				case GraphicsUnit.Document:
					// 300 dpi
					return (int)(coord * dpi / 300);
				case GraphicsUnit.Inch:
					return (int)(coord * dpi);
				case GraphicsUnit.Millimeter:
					return (int)(coord * dpi / 25.4f);
				case GraphicsUnit.Pixel:
					return (int)coord;
				case GraphicsUnit.Point:
					return (int)(coord * dpi / 72);
				default:
					throw new Exception("Can not draw hyperlink on this Graphics.");
			}
		}
		/// <summary>
		/// Inverse of ConvertFromCoord, without rounding: 48 px at 96 dpi in Point gives 48 / 96 *
		/// 72 = 36. The int is promoted to float, so fractions survive the division.
		/// </summary>
		static float ConvertToCoord(int coordPx, float dpi, GraphicsUnit unit)
		{
			switch (unit)
			{
				case GraphicsUnit.Display:
					// 75 dpi
					return (coordPx / dpi * 75);
				case GraphicsUnit.Document:
					// 300 dpi
					return (coordPx / dpi * 300);
				case GraphicsUnit.Inch:
					return (coordPx / dpi);
				case GraphicsUnit.Millimeter:
					return (coordPx / dpi * 25.4f);
				case GraphicsUnit.Pixel:
					return coordPx;
				case GraphicsUnit.Point:
					return (coordPx / dpi * 72);
				default:
					throw new Exception("Can not draw hyperlink on this Graphics.");
			}
		}
		/// <summary>
		/// Accepts only tags with the prefix that EncodeAnchor writes and returns the name after
		/// the 9-character prefix; any other tag yields null.
		/// </summary>
		internal static C1Anchor CreateAnchorFromTag(string tag)
		{
			if (tag.StartsWith("%PDFName|"))
			{
				return new C1Anchor(tag.Substring(9));
			}
			else
				return null;
		}

		internal static C1Hyperlink CreateHyperlinkFromLinkTag(string tag)
		{
			if (!tag.StartsWith("%PDFLink|"))
				return null;
			// Once the prefix has matched, Split yields at least two parts. A value starting with
			// '#' becomes a hyperlink from that string, anything else a file target, and text
			// after a second '|' is dropped.
			string[] parts = tag.Split('|');
			if (parts.Length < 1)
				return null;
			if (parts[1].StartsWith("#"))
				return new C1Hyperlink(parts[1]);
			else
				return new C1Hyperlink(new C1LinkTargetFile(parts[1]));
		}

		/// <summary>
		/// Any exception from FromMetafileTag becomes null, and the enumeration callback then skips
		/// the record.
		/// </summary>
		internal static C1Hyperlink CreateHyperlinkFromBeginTag(string tag)
		{
			try
			{
				return C1Hyperlink.FromMetafileTag(tag);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Rectangle.Empty means the marker has no area, so the reader takes the area from the
		/// drawing records that follow.
		/// </summary>
		public static void BeginWriteHyperlinkToMetafile(Graphics graphics, C1Hyperlink hyperlink)
		{
			BeginWriteHyperlinkToMetafile(graphics, hyperlink, Rectangle.Empty);
		}
		public static void BeginWriteHyperlinkToMetafile(Graphics graphics, C1Hyperlink hyperlink, RectangleF hyperlinkGraphicsRect)
		{
			// Converts page units to device pixels, so callers can pass the same coordinates they
			// draw with.
			Rectangle hyperlinkMetafileRect = ConvertFromCoord(hyperlinkGraphicsRect, graphics.DpiX, graphics.DpiY, graphics.PageUnit);
			BeginWriteHyperlinkToMetafile(graphics, hyperlink, hyperlinkMetafileRect);
		}
		public static void BeginWriteHyperlinkToMetafile(Graphics graphics, C1Hyperlink hyperlink, Rectangle hyperlinkMetafileRect)
		{
			// The Graphics cannot be used while its HDC is held, so the HDC is released right
			// after the comment is written.
			IntPtr hdc = graphics.GetHdc();
			BeginWriteHyperlinkToMetafile(hdc, hyperlink, hyperlinkMetafileRect);
			graphics.ReleaseHdc(hdc);
		}
		public static void BeginWriteHyperlinkToMetafile(IntPtr hdc, C1Hyperlink hyperlink)
		{
			BeginWriteHyperlinkToMetafile(hdc, hyperlink, Rectangle.Empty);
		}
		public static unsafe void BeginWriteHyperlinkToMetafile(IntPtr hdc, C1Hyperlink hyperlink, Rectangle hyperlinkMetafileRect)
		{
			byte[] data = EncodeStartOfHyperlink(hyperlink, hyperlinkMetafileRect, Win32.GetDeviceCaps(hdc, Win32.LOGPIXELSX), Win32.GetDeviceCaps(hdc, Win32.LOGPIXELSY));
			// fixed pins the array so the collector cannot move it while GdiComment reads from the
			// pointer.
			fixed (byte* ptrData = data)
			{
				Win32.GdiComment(hdc, (uint)data.Length, (IntPtr)ptrData);
			}
		}
		/// <summary>
		/// Each Begin call needs a matching end on the same device context, or the reader never
		/// stores the open link.
		/// </summary>
		public static void EndWriteHyperlinkToMetafile(Graphics graphics)
		{
			IntPtr hdc = graphics.GetHdc();
			EndWriteHyperlinkToMetafile(hdc);
			graphics.ReleaseHdc(hdc);
		}
		public static unsafe void EndWriteHyperlinkToMetafile(IntPtr hdc)
		{
			byte[] data = EncodeEndOfHyperlink();
			fixed (byte* ptrData = data)
			{
				Win32.GdiComment(hdc, (uint)data.Length, (IntPtr)ptrData);
			}
		}

		/// <summary>
		/// Uses the same layout as EncodeStartOfHyperlink, with its own leading constant and a tag
		/// that CreateAnchorFromTag strips back to the name.
		/// </summary>
		private static byte[] EncodeAnchor(string anchorName, Rectangle anchorMetafileRect)
		{
			string tag = "%PDFName|" + anchorName;
			byte[] tagBytes = Encoding.Unicode.GetBytes(tag);
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);
			writer.Write(0x88880001u);
			writer.Write(anchorMetafileRect.Left);
			writer.Write(anchorMetafileRect.Top);
			writer.Write(anchorMetafileRect.Right);
			writer.Write(anchorMetafileRect.Bottom);
			writer.Write((uint)tag.Length);
			writer.Write(tagBytes);
			writer.Flush();
			return ms.ToArray();
		}

		public static void WriteAnchorToMetafile(Graphics graphics, string anchorName, RectangleF anchorGraphicsRect)
		{
			Rectangle anchorMetafileRect = ConvertFromCoord(anchorGraphicsRect, graphics.DpiX, graphics.DpiY, graphics.PageUnit);
			WriteAnchorToMetafile(graphics, anchorName, anchorMetafileRect);
		}

		/// <summary>
		/// With no rectangle, the reader keeps the anchor open and takes its point from the
		/// top-left of the next text record's bounds.
		/// </summary>
		public static void WriteAnchorToMetafile(Graphics graphics, string anchorName)
		{
			WriteAnchorToMetafile(graphics, anchorName, Rectangle.Empty);
		}

		public static void WriteAnchorToMetafile(Graphics graphics, string anchorName, Rectangle anchorMetafileRect)
		{
			IntPtr hdc = graphics.GetHdc();
			WriteAnchorToMetafile(hdc, anchorName, anchorMetafileRect);
			graphics.ReleaseHdc(hdc);
		}

		public static void WriteAnchorToMetafile(IntPtr hdc, string anchorName)
		{
			WriteAnchorToMetafile(hdc, anchorName, Rectangle.Empty);
		}
		public static unsafe void WriteAnchorToMetafile(IntPtr hdc, string anchorName, Rectangle anchorMetafileRect)
		{
			byte[] data = EncodeAnchor(anchorName, anchorMetafileRect);
			fixed (byte* ptrData = data)
			{
				Win32.GdiComment(hdc, (uint)data.Length, (IntPtr)ptrData);
			}
		}

		/// <summary>
		/// Draws through GDI ExtTextOut on the raw HDC, so a single text record falls between the
		/// start and end comments; since no rectangle is given, the reader uses that text's bounds
		/// as the link area.
		/// </summary>
		public static unsafe SizeF DrawHyperlinkText(Graphics graphics, string text, Font font, Color textColor, float x, float y, C1Hyperlink hyperlink)
		{
			// convert to px
			int x1 = ConvertFromCoord(x, graphics.DpiX, graphics.PageUnit);
			// Example: x = 1 with PageUnit Inch at 96 dpi gives x1 = 96.
			int y1 = ConvertFromCoord(y, graphics.DpiY, graphics.PageUnit);


			Win32.LOGFONT lf = new Win32.LOGFONT();
			GraphicsUtils.ToLogFont(font, lf);
			IntPtr hdc = graphics.GetHdc();
			// The GDI font is built from a LOGFONT copy of the managed Font and selected, and the
			// old font is kept so it can be restored.
			IntPtr hfont = Win32.CreateFontIndirect(lf);
			IntPtr hfontOld = Win32.SelectObject(hdc, hfont);
			int oldColor = Win32.GetTextColor(hdc);
			Win32.SetTextColor(hdc, ColorTranslator.ToWin32(textColor));

			BeginWriteHyperlinkToMetafile(hdc, hyperlink);
			Win32.ExtTextOut(hdc, x1, y1, 0, (Win32.RECT*)null, text, text.Length, null);
			EndWriteHyperlinkToMetafile(hdc);

			Size textSize = new Size();
			// The text is measured while the new font is still selected, so the extent matches the
			// drawn text.
			Win32.GetTextExtentPoint32(hdc, text, text.Length, ref textSize);
			Win32.SetTextColor(hdc, oldColor);
			// The old font is selected back before DeleteObject, because a GDI object still
			// selected into a DC is not deleted.
			Win32.SelectObject(hdc, hfontOld);
			Win32.DeleteObject(hfont);

			graphics.ReleaseHdc(hdc);

			return new SizeF(
			ConvertToCoord(textSize.Width, graphics.DpiX, graphics.PageUnit),
			ConvertToCoord(textSize.Height, graphics.DpiY, graphics.PageUnit));
		}

		/// <summary>
		/// Advances y by the drawn height only when incY is set, which lets callers stack lines.
		/// </summary>
		public static SizeF DrawHyperlinkText(Graphics graphics, string text, Font font, Color textColor, float x, ref float y, C1Hyperlink hyperlink, bool incY)
		{
			SizeF retVal = DrawHyperlinkText(graphics, text, font, textColor, x, y, hyperlink);
			if (incY)
				y += retVal.Height;
			return retVal;
		}
		/// <summary>
		/// Sets up and measures the font as DrawHyperlinkText does, but draws nothing and writes no
		/// comments.
		/// </summary>
		public static SizeF CalcHyperlinkText(Graphics graphics, string text, Font font)
		{
			Win32.LOGFONT lf = new Win32.LOGFONT();
			GraphicsUtils.ToLogFont(font, lf);
			IntPtr hdc = graphics.GetHdc();
			IntPtr hfont = Win32.CreateFontIndirect(lf);
			IntPtr hfontOld = Win32.SelectObject(hdc, hfont);
			Size textSize = new Size();
			Win32.GetTextExtentPoint32(hdc, text, text.Length, ref textSize);
			Win32.SelectObject(hdc, hfontOld);
			Win32.DeleteObject(hfont);
			graphics.ReleaseHdc(hdc);

			return new SizeF(
			ConvertToCoord(textSize.Width, graphics.DpiX, graphics.PageUnit),
			ConvertToCoord(textSize.Height, graphics.DpiY, graphics.PageUnit));
		}
		/// <summary>
		/// Only builds a C1MetafileInfo from the millimetre size and resolution and has it write
		/// itself.
		/// </summary>
		public static void WriteMetafileInfo(Graphics g, float widthMm, float heightMm, float dpiX, float dpiY)
		{
			C1MetafileInfo newinfo = new C1MetafileInfo(widthMm, heightMm, dpiX, dpiY);
			newinfo.WriteToMetafile(g);
		}
		public static void WriteMetafileInfo(IntPtr hdc, float widthMm, float heightMm, float dpiX, float dpiY)
		{
			C1MetafileInfo newinfo = new C1MetafileInfo(widthMm, heightMm, dpiX, dpiY);
			newinfo.WriteToMetafile(hdc);
		}
	}
	/// <summary>
	/// Helper's class, not intended for other uses.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class MetafileHyperlinksHelper
	{
		private Metafile _metafile;
		/// <summary>
		/// VSLinkStarted and VSAnchorStarted end at the next suitable record, while
		/// C1HyperlinkStarted gathers areas until its end comment.
		/// </summary>
		internal enum EnumMetafileStateEnum { None, VSLinkStarted, VSAnchorStarted, C1HyperlinkStarted };
		private EnumMetafileStateEnum _state;
		private C1HyperlinkInfo _hyperlinkInfo;
		private C1AnchorInfo _anchorInfo;
		/// <summary>
		/// True when the open marker carried its own rectangle, in which case drawing records add
		/// no areas.
		/// </summary>
		private bool _areaSpecified;
		private int _pageIndex;
		/// <summary>
		/// Collections lent for one enumeration; a null collection makes that kind of record be
		/// ignored.
		/// </summary>
		private C1HyperlinkInfoCollection _hyperlinks;
		private C1AnchorInfoCollection _anchors;
		private List<EmfOutlineHeader> _outlines;


		private float _koefX, _koefY;
		void CalcKoeffs(float dpiX, float dpiY)
		{
			// Some archived report got bad DpiX and DpiY while draw to the memory Metafile (dimensions were about 2x more)
			// We must correct it... 
			if (Math.Round(_metafile.HorizontalResolution) != Math.Round(GraphicsUtils.RealDpiX)
				|| Math.Round(_metafile.VerticalResolution) != Math.Round(GraphicsUtils.RealDpiY))
			{
				// Example: dpiX 96 with HorizontalResolution 192 gives 0.5, which halves every
				// coordinate. When the metafile resolution matches the screen, the factors are 1.
				_koefX = dpiX / _metafile.HorizontalResolution;
				_koefY = dpiY / _metafile.VerticalResolution;
			}
			else
				_koefX = _koefY = 1;
		}
		Rectangle ScaleRect(Rectangle rect)
		{
			return new Rectangle(
				Utils.Round(rect.X * _koefX),
				Utils.Round(rect.Y * _koefY),
				Utils.Round(rect.Width * _koefX),
				Utils.Round(rect.Height * _koefY));
		}
		Point ScalePoint(Point point)
		{
			return new Point(
				Utils.Round(point.X * _koefX),
				Utils.Round(point.Y * _koefY));
		}

		/// <summary>
		/// EnumerateMetafile calls this for each record in order. Returning true keeps the
		/// enumeration going to the last record.
		/// </summary>
		private unsafe bool EnumMetafileCallback(EmfPlusRecordType recordType,
		  int flags,
		  int dataSize,
		  IntPtr data,
		  PlayRecordCallback callbackData)
		{
			if (recordType == EmfPlusRecordType.EmfGdiComment || recordType == EmfPlusRecordType.Comment)
			{
				HyperlinksHelper.CommentRecordTypeEnum type;
				string tag;
				Rectangle linkMetafileRect;
				if (HyperlinksHelper.ParseCommentRecord(data, dataSize, recordType, out type, out tag, out linkMetafileRect))
				{
					switch (type)
					{
						// An anchor with a rectangle is stored at once at its scaled top-left
						// corner; without one it stays open until a text record supplies the
						// point.
						case HyperlinksHelper.CommentRecordTypeEnum.TalleRenAnchor:
							if (_anchors == null)
								break;
							_areaSpecified = linkMetafileRect != Rectangle.Empty;
							C1Anchor anchor = HyperlinksHelper.CreateAnchorFromTag(tag);
							if (anchor == null)
								break;
							if (_areaSpecified)
							{
								_anchorInfo = new C1AnchorInfo(anchor, _pageIndex, (PointD)ScalePoint(linkMetafileRect.Location));
								_anchors.Add(_anchorInfo);
								_anchorInfo = null;
							}
							else
							{
								_anchorInfo = new C1AnchorInfo(anchor, _pageIndex, (PointD)ScalePoint(linkMetafileRect.Location));
								_state = EnumMetafileStateEnum.VSAnchorStarted;
							}
							break;

						// A link with a rectangle gets one area and is stored at once; otherwise
						// the next text or shape record supplies its area.
						case HyperlinksHelper.CommentRecordTypeEnum.TalleRenLink:
							if (_hyperlinks == null)
								break;
							_areaSpecified = linkMetafileRect != Rectangle.Empty;
							C1Hyperlink link = HyperlinksHelper.CreateHyperlinkFromLinkTag(tag);
							if (link == null)
								break;
							if (_areaSpecified)
							{
								_hyperlinkInfo = new C1HyperlinkInfo(link);
								_hyperlinkInfo.Areas.Add(new C1HyperlinkInfo.Area(_pageIndex, ScaleRect(linkMetafileRect)));
								_hyperlinks.Add(_hyperlinkInfo);
								_hyperlinkInfo = null;
							}
							else
							{
								_hyperlinkInfo = new C1HyperlinkInfo(link);
								_state = EnumMetafileStateEnum.VSLinkStarted;
							}
							break;
						// A begin marker keeps the link open across any number of records, and
						// each one adds an area when no rectangle was given.
						case HyperlinksHelper.CommentRecordTypeEnum.C1DocumentLinkBegin:
							if (_hyperlinks == null)
								break;
							_areaSpecified = linkMetafileRect != Rectangle.Empty;
							C1Hyperlink hyperlink = HyperlinksHelper.CreateHyperlinkFromBeginTag(tag);
							if (hyperlink == null)
								break;
							_hyperlinkInfo = new C1HyperlinkInfo(hyperlink);
							if (_areaSpecified)
							{
								_hyperlinkInfo.Areas.Add(new C1HyperlinkInfo.Area(_pageIndex, ScaleRect(linkMetafileRect)));
							}
							_state = EnumMetafileStateEnum.C1HyperlinkStarted;
							break;
						case HyperlinksHelper.CommentRecordTypeEnum.C1DocumentLinkEnd:
							if (_hyperlinks == null)
								break;
							// A link that gathered no area is dropped, and an end record with no
							// open link only resets the state.
							if (_hyperlinkInfo != null && _hyperlinkInfo.Areas.Count > 0)
							{
								_hyperlinks.Add(_hyperlinkInfo);
							}
							_state = EnumMetafileStateEnum.None;
							_areaSpecified = false;
							_hyperlinkInfo = null;
							break;
						case HyperlinksHelper.CommentRecordTypeEnum.TalleRenOutline:
							if (_outlines == null)
								break;
							// Skips an 8-character prefix and splits only once, so the title in
							// parts[1] may contain '|'. parts[0] is read with int.Parse.
							string[] parts = tag.Substring(8).Split(new char[] { '|' }, 2);
							if (parts.Length < 2)
								break;
							_outlines.Add(new EmfOutlineHeader(_pageIndex, int.Parse(parts[0]), parts[1], linkMetafileRect));
							break;
					}
				}
			}
			else if (recordType == EmfPlusRecordType.EmfExtTextOutW)
			{
				if (_state != EnumMetafileStateEnum.None)
				{
					if (!_areaSpecified)
					{
						// rclBounds is the bounding rectangle of the drawn text.
						Win32.EMREXTTEXTOUTW* text = (Win32.EMREXTTEXTOUTW*)data.ToPointer();
						if (_hyperlinkInfo != null)
						{
							_hyperlinkInfo.Areas.Add(new C1HyperlinkInfo.Area(_pageIndex, ScaleRect(text->rclBounds.ToRectangle())));
						}
						else if (_anchorInfo != null)
						{
							_anchorInfo.Point = (PointD)ScalePoint(new Point(text->rclBounds.left, text->rclBounds.top));
						}
					}
					// A link or anchor opened without a C1 begin record closes after this single
					// text record; a C1 link stays open.
					if (_state == EnumMetafileStateEnum.VSLinkStarted)
					{
						if (_hyperlinkInfo.Areas.Count > 0)
						{
							_hyperlinks.Add(_hyperlinkInfo);
						}
						_state = EnumMetafileStateEnum.None;
						_areaSpecified = false;
						_hyperlinkInfo = null;
					}
					else if (_state == EnumMetafileStateEnum.VSAnchorStarted)
					{
						_anchors.Add(_anchorInfo);
						_state = EnumMetafileStateEnum.None;
						_areaSpecified = false;
						_hyperlinkInfo = null;
					}
				}
			}
			else
			{
				// Other records add areas only to an open link, never an anchor. GetEmfRecordRect
				// decides which record types give bounds.
				if (_state != EnumMetafileStateEnum.None && !_areaSpecified)
				{
					Rectangle r = Rectangle.Empty;
					if (_hyperlinkInfo != null && HyperlinksHelper.GetEmfRecordRect(recordType, data, ref r))
					{
						_hyperlinkInfo.Areas.Add(new C1HyperlinkInfo.Area(_pageIndex, ScaleRect(r)));
						if (_state == EnumMetafileStateEnum.VSLinkStarted)
						{
							_hyperlinks.Add(_hyperlinkInfo);
							_state = EnumMetafileStateEnum.None;
							_hyperlinkInfo = null;
						}
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Helper method
		/// </summary>
		public void GetHyperlinksAndAnchors(Metafile metafile, int pageIndex, C1HyperlinkInfoCollection hyperlinks, C1AnchorInfoCollection anchors, float dpiX, float dpiY)
		{
			// The 1x1 bitmap only supplies a Graphics to drive EnumerateMetafile, which runs the
			// callback before returning. Fields are set before the walk and cleared after it, so
			// calls on one instance must not overlap.
			using (Bitmap bmp = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				_hyperlinks = hyperlinks;
				_anchors = anchors;
				_pageIndex = pageIndex;
				_metafile = metafile;
				CalcKoeffs(dpiX, dpiY);
				g.EnumerateMetafile(_metafile, PointF.Empty, new Graphics.EnumerateMetafileProc(EnumMetafileCallback));
				_hyperlinks = null;
				_anchors = null;
				_metafile = null;
				_hyperlinkInfo = null;
			}
		}
		/// <summary>
		/// Helper method
		/// </summary>
		public List<EmfOutlineHeader> GetOutlines(Metafile metafile, int pageIndex, float dpiX, float dpiY)
		{
			// Link and anchor records are skipped here, because _hyperlinks and _anchors are null
			// outside GetHyperlinksAndAnchors.
			List<EmfOutlineHeader> outlines = new List<EmfOutlineHeader>();
			using (Bitmap bmp = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				_outlines = outlines;
				_metafile = metafile;
				_pageIndex = pageIndex;
				CalcKoeffs(dpiX, dpiY);
				g.EnumerateMetafile(_metafile, PointF.Empty, new Graphics.EnumerateMetafileProc(EnumMetafileCallback));
				_outlines = null;
				_metafile = null;
			}
			return outlines;
		}
	}
}
