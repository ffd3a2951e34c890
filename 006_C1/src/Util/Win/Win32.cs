/*
 * Declares the Windows API calls used by the document engine, with the constants, enums and
 * structures they need, and a few managed overloads that only cast an argument and forward the
 * call. Each structure uses sequential layout so its fields reach native code in declaration
 * order, so fields must not be reordered or removed. Most native resources follow a create, use
 * and release order: a DC from CreateIC goes to DeleteDC and one from GetDC goes to ReleaseDC,
 * fonts, pens, brushes and regions go to DeleteObject, and printers opened with OpenPrinter go to
 * ClosePrinter. FixFPU and FixFpu reset the floating point unit after native calls.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace C1.Util.Win
{
	/// <summary>
	/// Declarations of the Windows API used by the document engine: gdi32 (device contexts, fonts,
	/// drawing, regions, metafiles), user32 (windows, messages, text and frame drawing), kernel32,
	/// winspool, ole32, shlwapi, the GDI+ flat API and the C runtime. The calls work on Windows
	/// only.
	/// </summary>
	internal static class Win32
	{
		#region Constants

		internal const int S_OK = 0;
		/// <summary>
		/// unchecked is needed because 0x80004001 is above int.MaxValue; the cast keeps the bit
		/// pattern and gives a negative int, as failure HRESULTs have the high bit set, while S_OK
		/// is 0.
		/// </summary>
		internal const int E_NOTIMPL = unchecked((int)0x80004001);

		// GetDeviceCaps indexes
		internal const int RASTERCAPS = 38;
		internal const int LOGPIXELSX = 88;
		internal const int LOGPIXELSY = 90;
		/// <summary>
		/// RC_BITBLT is a bit of the RASTERCAPS result, tested as (GetDeviceCaps(hdc, RASTERCAPS)
		/// &amp; RC_BITBLT) != 0.
		/// </summary>
		internal const int RC_BITBLT = 1;

		// DeviceCapabilities capabilities
		internal const short PAGE_CODES = 2;	// DC_PAPERS
		/// <summary>
		/// Typed short to match the capability parameter of DeviceCapabilities below.
		/// </summary>
		internal const short PAGE_SIZES = 3;	// DC_PAPERSIZE

		// DEVMODE
		internal const int DM_ORIENTATION = 0x00000001;
		/// <summary>
		/// DM_ values are bits of DEVMODE.dmFields telling which fields hold valid data;
		/// DM_OUT_BUFFER belongs to the mode argument of DocumentProperties instead, so its value 2
		/// matches DM_PAPERSIZE only by coincidence.
		/// </summary>
		internal const int DM_PAPERSIZE = 0x00000002;
		internal const int DM_COLOR = 0x00000800;
		internal const int DM_OUT_BUFFER = 2;
		/// <summary>
		/// Compared with DEVMODE.dmOrientation and dmColor, hence short like those fields.
		/// </summary>
		internal const short DMORIENT_LANDSCAPE = 2;
		internal const short DMCOLOR_COLOR = 2;

		// EnumPrinters flags
		internal const int PRINTER_ENUM_LOCAL = 0x00000002;
		/// <summary>
		/// The flags are ORed: PRINTER_ENUM_LOCAL | PRINTER_ENUM_CONNECTIONS gives 6, listing local
		/// and connected printers together.
		/// </summary>
		internal const int PRINTER_ENUM_CONNECTIONS = 0x00000004;

		// pens, background, regions, text output
		internal const int PS_SOLID = 0;
		/// <summary>
		/// A PS_NULL pen draws no outline, so Rectangle, Ellipse and Polygon only fill with the
		/// selected brush.
		/// </summary>
		internal const int PS_NULL = 5;
		internal const int TRANSPARENT = 1;
		internal const int RGN_AND = 1;
		/// <summary>
		/// RGN_ values are modes for ExtSelectClipRgn: RGN_AND intersects with the current clip,
		/// RGN_DIFF removes the region from it, RGN_COPY replaces it.
		/// </summary>
		internal const int RGN_DIFF = 4;
		internal const int RGN_COPY = 5;
		/// <summary>
		/// uint to match the options parameter of ExtTextOut, where it makes the rect argument clip
		/// the text.
		/// </summary>
		internal const uint ETO_CLIPPED = 0x0004;
		internal const int TMPF_TRUETYPE = 0x04;

		// LOGFONT
		internal const int LF_FACESIZE = 32;

		// DrawText
		internal const int DT_LEFT = 0x00000000;
		/// <summary>
		/// These are int while the native DrawText takes uint; the int overload of DrawText casts
		/// them. DT_LEFT is 0, so ORing it in changes nothing.
		/// </summary>
		internal const int DT_VCENTER = 0x00000004;
		internal const int DT_BOTTOM = 0x00000008;
		internal const int DT_WORDBREAK = 0x00000010;
		/// <summary>
		/// With DT_CALCRECT DrawText draws nothing and only grows or shrinks the ref rect to the
		/// measured text.
		/// </summary>
		internal const int DT_CALCRECT = 0x00000400;
		internal const int DT_NOPREFIX = 0x00000800;

		// DrawEdge
		internal const int BDR_SUNKENOUTER = 0x0002;
		/// <summary>
		/// BDR_SUNKENOUTER | BDR_SUNKENINNER gives 0x000A, a two-line sunken edge; BF_ADJUST makes
		/// DrawEdge shrink the ref rect to the area inside the edge.
		/// </summary>
		internal const int BDR_SUNKENINNER = 0x0008;
		internal const int BF_RECT = 0x000F;
		internal const int BF_ADJUST = 0x2000;

		// DrawFrameControl
		internal const int DFC_SCROLL = 3;
		internal const int DFC_BUTTON = 4;
		/// <summary>
		/// DFCS_BUTTONCHECK is 0, so the checked check box state is just DFCS_CHECKED, 0x0400, and
		/// adding DFCS_FLAT gives 0x4400. DFCS_SCROLLCOMBOBOX goes with DFC_SCROLL, the others with
		/// DFC_BUTTON.
		/// </summary>
		internal const int DFCS_BUTTONCHECK = 0x0000;
		internal const int DFCS_BUTTONRADIO = 0x0004;
		internal const int DFCS_SCROLLCOMBOBOX = 0x0005;
		internal const int DFCS_CHECKED = 0x0400;
		internal const int DFCS_FLAT = 0x4000;

		// GetWindow
		internal const int GW_HWNDNEXT = 2;
		/// <summary>
		/// GW_CHILD gets the first child and GW_HWNDNEXT the following sibling, so children are
		/// walked until GetWindow returns IntPtr.Zero.
		/// </summary>
		internal const int GW_CHILD = 5;

		// WM_PRINT
		internal const int WM_PRINT = 0x0317;
		/// <summary>
		/// PRF_ flags are ORed into the lParam of WM_PRINT, with the target hdc as wParam;
		/// PRF_NONCLIENT | PRF_CLIENT | PRF_ERASEBKGND is 0x000E.
		/// </summary>
		internal const int PRF_NONCLIENT = 0x00000002;
		internal const int PRF_CLIENT = 0x00000004;
		internal const int PRF_ERASEBKGND = 0x00000008;
		internal const int PRF_OWNED = 0x00000020;

		#endregion

		#region Enums

		/// <summary>GetDeviceCaps indexes.</summary>
		internal enum GetDeviceCapsArrayIndex
		{
			/// <summary>
			/// Taken by the GetDeviceCaps overload, which casts it to int.
			/// </summary>
			LOGPIXELSX = 88,
			LOGPIXELSY = 90,
			PHYSICALOFFSETX = 112,
			PHYSICALOFFSETY = 113,
		}

		/// <summary>Rich edit messages.</summary>
		internal enum EM
		{
			/// <summary>
			/// Values from 0x0400 up are rich edit messages; they are cast to int for the msg
			/// argument of SendMessage.
			/// </summary>
			SETSEL = 0x00B1,
			EXLIMITTEXT = 0x0435,
			FORMATRANGE = 0x0439,
			STREAMIN = 0x0449,
			STREAMOUT = 0x044A,
			AUTOURLDETECT = 0x045B,
			GETAUTOURLDETECT = 0x045C,
		}

		/// <summary>Window and rich edit messages.</summary>
		internal enum WM
		{
			/// <summary>
			/// Mixes a plain window message with rich edit messages; all go through the int msg
			/// parameter of the SendMessage overloads.
			/// </summary>
			CLOSE = 0x0010,
			GETCHARFORMAT = 0x043A,
			SETBkgndCol = 0x0443,
			SETCHARFORMAT = 0x0444,
			SETOLECALLBACK = 0x0446,
			SETTEXTMODE = 0x0459,
		}

		/// <summary>Rich edit text modes.</summary>
		internal enum TM
		{
			/// <summary>
			/// Sent as the wParam of SETTEXTMODE.
			/// </summary>
			PLAINTEXT = 1,
		}

		/// <summary>Rich edit stream formats.</summary>
		internal static class SF
		{
			/// <summary>
			/// Kept as uint constants so they OR without casts: RTF | SELECTION is 0x8002 and
			/// streams only the selection as RTF.
			/// </summary>
			internal const uint TEXT = 0x0001;
			internal const uint RTF = 0x0002;
			internal const uint RTFNOOBJS = 0x0003;
			internal const uint SELECTION = 0x8000;
		}

		/// <summary>Structured storage modes.</summary>
		[Flags]
		internal enum STGM
		{
			/// <summary>
			/// DIRECT is 0, so it adds nothing when ORed; CREATE | READWRITE | SHARE_EXCLUSIVE
			/// gives 0x1012 for StgCreateDocfileOnILockBytes.
			/// </summary>
			DIRECT = 0x00000000,
			READWRITE = 0x00000002,
			SHARE_EXCLUSIVE = 0x00000010,
			CREATE = 0x00001000,
		}

		/// <summary>SetWindowPos flags.</summary>
		[Flags]
		internal enum SWPFLAGS
		{
			/// <summary>
			/// Cast to uint for the flags parameter of SetWindowPos.
			/// </summary>
			SWP_NOACTIVATE = 0x0010,
			SWP_SHOWWINDOW = 0x0040,
		}

		/// <summary>GetWindowLong indexes.</summary>
		internal enum GWL
		{
			/// <summary>
			/// A negative index selects the extended style word; it combines with WS_EX through
			/// GetWindowLong, OR and SetWindowLong.
			/// </summary>
			EXSTYLE = -20,
		}

		/// <summary>Extended window styles.</summary>
		[Flags]
		internal enum WS_EX
		{
			TRANSPARENT = 0x00000020,
		}

		/// <summary>Locale identifiers.</summary>
		internal enum LOCALE : uint
		{
			/// <summary>
			/// uint-based to match the locale parameter of GetLocaleInfo.
			/// </summary>
			LOCALE_SYSTEM_DEFAULT = 0x0800,
		}

		/// <summary>Font definitions.</summary>
		internal static class Win32Defs
		{
			/// <summary>
			/// Bits tested in TEXTMETRIC.tmPitchAndFamily with a bitwise AND.
			/// </summary>
			internal const int DEFAULT_CHARSET = 1;
			internal const int TMPF_FIXED_PITCH = 0x01;
			internal const int TMPF_TRUETYPE = 0x04;
		}

		#endregion

		#region Structures

		/// <summary>
		/// A rectangle by its edges; right and bottom are exclusive. Built from a Rectangle or
		/// from x, y, width and height.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct RECT
		{
			/// <summary>
			/// Native code reads these four ints in this order.
			/// </summary>
			internal int left;
			internal int top;
			internal int right;
			internal int bottom;

			/// <summary>
			/// Right and bottom come from the size: RECT(10, 20, 30, 40) gives left 10, top 20,
			/// right 40, bottom 60, and Width 30.
			/// </summary>
			internal RECT(int x, int y, int width, int height)
			{
				left = x;
				top = y;
				right = x + width;
				bottom = y + height;
			}

			internal RECT(System.Drawing.Rectangle r)
				: this(r.X, r.Y, r.Width, r.Height)
			{
			}

			internal static RECT FromRectangle(System.Drawing.Rectangle r)
			{
				return new RECT(r);
			}

			internal int Width
			{
				get { return right - left; }
			}

			internal int Height
			{
				get { return bottom - top; }
			}

			/// <summary>
			/// Replaces all four edges at once through the constructor.
			/// </summary>
			internal void CopyFrom(System.Drawing.Rectangle r)
			{
				this = new RECT(r);
			}

			internal void AssignTo(ref System.Drawing.Rectangle r)
			{
				r = ToRectangle();
			}

			/// <summary>
			/// FromLTRB turns the edges back into width and height, so RECT(r).ToRectangle() equals
			/// r.
			/// </summary>
			internal System.Drawing.Rectangle ToRectangle()
			{
				return System.Drawing.Rectangle.FromLTRB(left, top, right, bottom);
			}

			/// <summary>
			/// Both edges of an axis move together, so Width and Height stay the same. As RECT is a
			/// struct, calling this on a copy leaves the original unchanged.
			/// </summary>
			internal void Offset(int dx, int dy)
			{
				left += dx;
				right += dx;
				top += dy;
				bottom += dy;
			}

			/// <summary>
			/// Each side moves out by its amount, so Inflate(5, 0) on a width of 30 gives 40;
			/// negative values shrink it.
			/// </summary>
			internal void Inflate(int dx, int dy)
			{
				left -= dx;
				right += dx;
				top -= dy;
				bottom += dy;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct POINT
		{
			internal int x;
			internal int y;

			internal void CopyFrom(Point p)
			{
				x = p.X;
				y = p.Y;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct SIZE
		{
			internal int cx;
			internal int cy;
		}

		/// <summary>
		/// A class, so it is passed by reference; CharSet.Unicode makes the face name wide
		/// characters as CreateFontIndirect expects.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal class LOGFONT
		{
			internal int lfHeight;
			internal int lfWidth;
			internal int lfEscapement;
			internal int lfOrientation;
			internal int lfWeight;
			internal byte lfItalic;
			internal byte lfUnderline;
			internal byte lfStrikeOut;
			internal byte lfCharSet;
			internal byte lfOutPrecision;
			internal byte lfClipPrecision;
			internal byte lfQuality;
			internal byte lfPitchAndFamily;
			/// <summary>
			/// The name is stored inline in LF_FACESIZE, 32, characters including the terminator,
			/// so a face name must fit in 31.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = LF_FACESIZE)]
			internal string lfFaceName;
		}

		/// <summary>
		/// With CharSet.Unicode the char fields are two bytes each, as the wide character version
		/// of the structure needs.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct TEXTMETRIC
		{
			internal int tmHeight;
			internal int tmAscent;
			internal int tmDescent;
			internal int tmInternalLeading;
			internal int tmExternalLeading;
			internal int tmAveCharWidth;
			internal int tmMaxCharWidth;
			internal int tmWeight;
			internal int tmOverhang;
			internal int tmDigitizedAspectX;
			internal int tmDigitizedAspectY;
			internal char tmFirstChar;
			internal char tmLastChar;
			internal char tmDefaultChar;
			internal char tmBreakChar;
			internal byte tmItalic;
			internal byte tmUnderlined;
			internal byte tmStruckOut;
			internal byte tmPitchAndFamily;
			internal byte tmCharSet;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct PANOSE
		{
			internal byte bFamilyType;
			internal byte bSerifStyle;
			internal byte bWeight;
			internal byte bProportion;
			internal byte bContrast;
			internal byte bStrokeVariation;
			internal byte bArmStyle;
			internal byte bLetterform;
			internal byte bMidline;
			internal byte bXHeight;
		}

		/// <summary>
		/// Embeds TEXTMETRIC, so both must keep the same character set. The four name fields are
		/// IntPtr so the unmanaged size follows the process's pointer width.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct OUTLINETEXTMETRIC
		{
			internal uint otmSize;
			internal TEXTMETRIC otmTextMetrics;
			internal byte otmFiller;
			internal PANOSE otmPanoseNumber;
			internal uint otmfsSelection;
			internal uint otmfsType;
			internal int otmsCharSlopeRise;
			internal int otmsCharSlopeRun;
			internal int otmItalicAngle;
			internal uint otmEMSquare;
			internal int otmAscent;
			internal int otmDescent;
			internal uint otmLineGap;
			internal uint otmsCapEmHeight;
			internal uint otmsXHeight;
			internal RECT otmrcFontBox;
			internal int otmMacAscent;
			internal int otmMacDescent;
			internal uint otmMacLineGap;
			internal uint otmusMinimumPPEM;
			internal POINT otmptSubscriptSize;
			internal POINT otmptSubscriptOffset;
			internal POINT otmptSuperscriptSize;
			internal POINT otmptSuperscriptOffset;
			internal uint otmsStrikeoutSize;
			internal int otmsStrikeoutPosition;
			internal int otmsUnderscoreSize;
			internal int otmsUnderscorePosition;
			internal IntPtr otmpFamilyName;
			internal IntPtr otmpFaceName;
			internal IntPtr otmpStyleName;
			internal IntPtr otmpFullName;
		}

		/// <summary>Rich edit character format (CHARFORMATW).</summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct CHARFORMAT
		{
			/// <summary>
			/// cbSize must be set to the unmanaged size and dwMask to the fields to use before the
			/// message is sent. yHeight is in twips and crTextColor is a COLORREF.
			/// </summary>
			internal uint cbSize;
			internal uint dwMask;
			internal uint dwEffects;
			internal int yHeight;
			internal int yOffset;
			internal int crTextColor;
			internal byte bCharSet;
			internal byte bPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = LF_FACESIZE)]
			internal string szFaceName;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct CHARRANGE
		{
			/// <summary>
			/// In rich edit a range of cpMin 0 and cpMax -1 means the whole text.
			/// </summary>
			internal int cpMin;
			internal int cpMax;
		}

		/// <summary>Rich edit range to format or measure (EM_FORMATRANGE).</summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct FORMATRANGE
		{
			/// <summary>
			/// hdc receives the drawing and hdcTarget is used for measuring; rc and rcPage are in
			/// twips.
			/// </summary>
			internal IntPtr hdc;
			internal IntPtr hdcTarget;
			internal RECT rc;
			internal RECT rcPage;
			internal CHARRANGE chrg;
		}

		/// <summary>Rich edit stream callback.</summary>
		internal delegate uint EditStreamCallbackProc(IntPtr dwCookie, IntPtr buf, int cb, ref int pcb);

		/// <summary>Rich edit stream (EM_STREAMIN, EM_STREAMOUT).</summary>
		[StructLayout(LayoutKind.Sequential)]
		internal class EDITSTREAM
		{
			/// <summary>
			/// A class so the reference overload of SendMessage can copy dwError back through [In,
			/// Out]; callback stays reachable while the synchronous message runs, since this object
			/// is an argument.
			/// </summary>
			internal IntPtr dwCookie;
			internal uint dwError;
			internal EditStreamCallbackProc callback;
		}

		/// <summary>Device mode of a printer (DEVMODEW); read with Marshal.PtrToStructure.</summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal class DEVMODE
		{
			/// <summary>
			/// Fields such as dmOrientation or dmPaperSize only count when the matching DM_ bit is
			/// set in dmFields; dmDriverExtra bytes of driver data follow the dmSize bytes of this
			/// part.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			internal string dmDeviceName;
			internal short dmSpecVersion;
			internal short dmDriverVersion;
			internal short dmSize;
			internal short dmDriverExtra;
			internal int dmFields;
			internal short dmOrientation;
			internal short dmPaperSize;
			internal short dmPaperLength;
			internal short dmPaperWidth;
			internal short dmScale;
			internal short dmCopies;
			internal short dmDefaultSource;
			internal short dmPrintQuality;
			internal short dmColor;
			internal short dmDuplex;
			internal short dmYResolution;
			internal short dmTTOption;
			internal short dmCollate;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			internal string dmFormName;
			internal short dmLogPixels;
			internal int dmBitsPerPel;
			internal int dmPelsWidth;
			internal int dmPelsHeight;
			internal int dmDisplayFlags;
			internal int dmDisplayFrequency;
		}

		/// <summary>Printer information level 2; read with Marshal.PtrToStructure.</summary>
		[StructLayout(LayoutKind.Sequential)]
		internal class PRINTER_INFO_2
		{
			/// <summary>
			/// The string and pDevMode pointers point into the buffer filled by GetPrinter or
			/// EnumPrinters, so that buffer must stay allocated while they are read.
			/// </summary>
			internal IntPtr pServerName;
			internal IntPtr pPrinterName;
			internal IntPtr pShareName;
			internal IntPtr pPortName;
			internal IntPtr pDriverName;
			internal IntPtr pComment;
			internal IntPtr pLocation;
			internal IntPtr pDevMode;
			internal IntPtr pSepFile;
			internal IntPtr pPrintProcessor;
			internal IntPtr pDatatype;
			internal IntPtr pParameters;
			internal IntPtr pSecurityDescriptor;
			internal uint Attributes;
			internal uint Priority;
			internal uint DefaultPriority;
			internal uint StartTime;
			internal uint UntilTime;
			internal uint Status;
			internal uint cJobs;
			internal uint AveragePPM;
		}

		/// <summary>Header of a placeable Windows metafile.</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 2)]
		internal struct WMF_SPECIAL_HEADER
		{
			/// <summary>
			/// Pack = 2 keeps the size at 22 bytes, the length of this header; default packing
			/// would round it up to 24. Inch gives units per inch, so 1440 means the bounds are in
			/// twips.
			/// </summary>
			internal uint Key;
			internal ushort Handle;
			internal short Left;
			internal short Top;
			internal short Right;
			internal short Bottom;
			internal ushort Inch;
			internal uint Reserved;
			internal ushort Checksum;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct EMR
		{
			/// <summary>
			/// nSize is the byte size of the whole record including this header, so the next record
			/// starts nSize bytes further on.
			/// </summary>
			internal uint iType;
			internal uint nSize;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct EMRTEXT
		{
			internal POINT ptlReference;
			internal uint nChars;
			/// <summary>
			/// offString and offDx count bytes from the start of the enclosing record, and nChars
			/// counts UTF-16 characters.
			/// </summary>
			internal uint offString;
			internal uint fOptions;
			internal RECT rcl;
			internal uint offDx;
		}

		/// <summary>EMR_EXTTEXTOUTW metafile record.</summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct EMREXTTEXTOUTW
		{
			internal EMR emr;
			internal RECT rclBounds;
			internal uint iGraphicsMode;
			internal float exScale;
			internal float eyScale;
			internal EMRTEXT emrtext;
		}

		#endregion

		#region gdi32

		/// <summary>
		/// Releases DCs created with CreateIC; DCs from GetDC go to ReleaseDC.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern bool DeleteDC(IntPtr hdc);

		/// <summary>
		/// An object still selected into a DC should first be replaced by the handle SelectObject
		/// returned when it was selected.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern bool DeleteObject(IntPtr hObject);

		[DllImport("gdi32.dll")]
		internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);

		[DllImport("gdi32.dll")]
		internal static extern int GetDeviceCaps(IntPtr hdc, int index);

		internal static int GetDeviceCaps(IntPtr hdc, GetDeviceCapsArrayIndex index)
		{
			return GetDeviceCaps(hdc, (int)index);
		}

		/// <summary>
		/// An information context answers queries such as GetDeviceCaps and text metrics without
		/// drawing, and is freed with DeleteDC.
		/// </summary>
		[DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
		internal static extern IntPtr CreateIC(string driver, string device, IntPtr output, IntPtr initData);

		[DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
		internal static extern IntPtr CreateFontIndirect([In] LOGFONT lf);

		[DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
		internal static extern bool GetTextMetrics(IntPtr hdc, ref TEXTMETRIC tm);

		[DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetOutlineTextMetricsW")]
		private static extern uint GetOutlineTextMetrics(IntPtr hdc, uint cbData, ref OUTLINETEXTMETRIC otm);

		/// <summary>
		/// Fills otm for the font selected into hdc; returns 0 on failure.
		/// </summary>
		internal static uint GetOutlineTextMetrics(IntPtr hdc, ref OUTLINETEXTMETRIC otm)
		{
			// The native call reads otmSize as the structure size and takes the same value as
			// cbData; Marshal.SizeOf gives the unmanaged size, which changes with pointer width.
			otm.otmSize = (uint)Marshal.SizeOf(typeof(OUTLINETEXTMETRIC));
			return GetOutlineTextMetrics(hdc, otm.otmSize, ref otm);
		}

		/// <summary>
		/// count is in UTF-16 characters; System.Drawing.Size has two ints, matching the native
		/// SIZE.
		/// </summary>
		[DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
		internal static extern bool GetTextExtentPoint32(IntPtr hdc, string text, int count, ref Size size);

		/// <summary>
		/// fit receives how many characters fit in maxExtent, and dx, when not null, the cumulative
		/// extent of each character, so it needs room for count ints.
		/// </summary>
		[DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
		internal static extern unsafe bool GetTextExtentExPoint(IntPtr hdc, string text, int count, int maxExtent, int* fit, int* dx, ref Size size);

		/// <summary>
		/// rect may be null when options uses no rectangle; with ETO_CLIPPED the text is clipped to
		/// it. A null dx keeps the font's own spacing.
		/// </summary>
		[DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
		internal static extern unsafe bool ExtTextOut(IntPtr hdc, int x, int y, uint options, RECT* rect, string text, int count, int* dx);

		/// <summary>
		/// Returns the previous mode so the caller can restore it.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern int SetBkMode(IntPtr hdc, int mode);

		/// <summary>
		/// Colors here are COLORREF ints laid out 0x00BBGGRR, so pure red is 0x000000FF.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern int SetTextColor(IntPtr hdc, int color);

		[DllImport("gdi32.dll")]
		internal static extern int GetTextColor(IntPtr hdc);

		[DllImport("gdi32.dll")]
		internal static extern IntPtr CreatePen(int style, int width, int color);

		[DllImport("gdi32.dll")]
		internal static extern IntPtr CreateSolidBrush(int color);

		/// <summary>
		/// point receives the previous current position.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern bool MoveToEx(IntPtr hdc, int x, int y, ref POINT point);

		[DllImport("gdi32.dll")]
		internal static extern bool LineTo(IntPtr hdc, int x, int y);

		/// <summary>
		/// Draws a line from the current position to the start of the arc, then the arc, and moves
		/// the current position to the arc's end.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern bool ArcTo(IntPtr hdc, int left, int top, int right, int bottom, int xr1, int yr1, int xr2, int yr2);

		[DllImport("gdi32.dll")]
		internal static extern bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom);

		[DllImport("gdi32.dll")]
		internal static extern bool Ellipse(IntPtr hdc, int left, int top, int right, int bottom);

		/// <summary>
		/// count is the number of points; the figure closes by itself.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern bool Polygon(IntPtr hdc, POINT[] points, int count);

		/// <summary>
		/// Drawing calls between BeginPath and EndPath build a path instead of drawing;
		/// PathToRegion turns it into a region in device units.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern bool BeginPath(IntPtr hdc);

		[DllImport("gdi32.dll")]
		internal static extern bool EndPath(IntPtr hdc);

		[DllImport("gdi32.dll")]
		internal static extern bool CloseFigure(IntPtr hdc);

		[DllImport("gdi32.dll")]
		internal static extern IntPtr PathToRegion(IntPtr hdc);

		[DllImport("gdi32.dll")]
		internal static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

		/// <summary>
		/// hrgn must be an existing region, such as one from CreateRectRgn(0, 0, 0, 0), that
		/// receives a copy of the clip region; a return of 0 means the DC has no clip region.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern int GetClipRgn(IntPtr hdc, IntPtr hrgn);

		/// <summary>
		/// The DC keeps a copy of the region, so the caller still deletes hrgn.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern int ExtSelectClipRgn(IntPtr hdc, IntPtr hrgn, int mode);

		/// <summary>
		/// Embeds private data in the metafile being recorded on hdc; the overloads differ only in
		/// managed or unmanaged data.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern bool GdiComment(IntPtr hdc, uint size, byte[] data);

		[DllImport("gdi32.dll")]
		internal static extern bool GdiComment(IntPtr hdc, uint size, IntPtr data);

		[DllImport("gdi32.dll")]
		internal static extern IntPtr SetEnhMetaFileBits(uint size, byte[] data);

		/// <summary>
		/// With size 0 and a null buffer these return the needed byte count, so callers can
		/// allocate and call again.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern uint GetEnhMetaFileBits(IntPtr hemf, uint size, byte[] buffer);

		[DllImport("gdi32.dll")]
		internal static extern uint GetEnhMetaFileBits(IntPtr hemf, uint size, IntPtr buffer);

		[DllImport("gdi32.dll")]
		internal static extern bool DeleteEnhMetaFile(IntPtr hemf);

		[DllImport("gdi32.dll")]
		internal static extern uint GetMetaFileBitsEx(IntPtr hmf, uint size, byte[] buffer);

		[DllImport("gdi32.dll")]
		internal static extern uint GetMetaFileBitsEx(IntPtr hmf, uint size, IntPtr buffer);

		[DllImport("gdi32.dll")]
		internal static extern bool DeleteMetaFile(IntPtr hmf);

		/// <summary>
		/// Returns the number of fonts added, 0 on failure; each call is balanced by
		/// RemoveFontResource with the same file name.
		/// </summary>
		[DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
		internal static extern int AddFontResource(string fileName);

		[DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
		internal static extern bool RemoveFontResource(string fileName);

		/// <summary>
		/// fonts receives the count of fonts installed; they are private to the process until
		/// RemoveFontMemResourceEx releases the returned handle.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern IntPtr AddFontMemResourceEx(IntPtr font, int length, IntPtr reserved, ref int fonts);

		[DllImport("gdi32.dll")]
		internal static extern bool RemoveFontMemResourceEx(IntPtr handle);

		#endregion

		#region user32

		/// <summary>
		/// GetDC(IntPtr.Zero) returns the screen DC; each GetDC needs a ReleaseDC with the same
		/// window handle.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern IntPtr GetDC(IntPtr hwnd);

		[DllImport("user32.dll")]
		internal static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		internal static extern int DrawText(IntPtr hdc, string text, int count, ref RECT rect, uint format);

		/// <summary>
		/// Lets int DT_ flags be passed without a cast; the cast keeps the bits.
		/// </summary>
		internal static int DrawText(IntPtr hdc, string text, int count, ref RECT rect, int format)
		{
			return DrawText(hdc, text, count, ref rect, (uint)format);
		}

		[DllImport("user32.dll")]
		internal static extern bool DrawEdge(IntPtr hdc, ref RECT rect, int edge, int flags);

		[DllImport("user32.dll")]
		internal static extern bool DrawFrameControl(IntPtr hdc, ref RECT rect, int type, int state);

		[DllImport("user32.dll")]
		internal static extern bool DrawFocusRect(IntPtr hdc, ref RECT rect);

		/// <summary>
		/// The brush, for example from CreateSolidBrush, stays owned by the caller and is deleted
		/// after use.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern int FillRect(IntPtr hdc, ref RECT rect, IntPtr brush);

		[DllImport("user32.dll")]
		internal static extern int FrameRect(IntPtr hdc, ref RECT rect, IntPtr brush);

		[DllImport("user32.dll")]
		internal static extern int GetSysColor(int index);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		internal static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Overloads differ in lParam type; the last two give the entry point explicitly because
		/// their managed names differ from SendMessageW.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		internal static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, [In, Out] EDITSTREAM lParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "SendMessageW")]
		internal static extern IntPtr SendMessageFormatRange(IntPtr hwnd, int msg, IntPtr wParam, ref FORMATRANGE lParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "SendMessageW")]
		internal static extern IntPtr SendMessageSetCharFormat(IntPtr hwnd, int msg, IntPtr wParam, ref CHARFORMAT lParam);

		/// <summary>
		/// SetLastError lets Marshal.GetLastWin32Error report why a call returning IntPtr.Zero
		/// failed.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr CreateWindowEx(uint exStyle, string className, string windowName, uint style,
			int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		internal static extern int GetWindowLong(IntPtr hwnd, int index);

		/// <summary>
		/// Returns the previous value of the window long.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);

		[DllImport("user32.dll")]
		internal static extern bool SetWindowPos(IntPtr hwnd, IntPtr insertAfter, int x, int y, int width, int height, uint flags);

		/// <summary>
		/// GetWindowRect gives screen coordinates, while the GetClientRect result always has left
		/// and top 0.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern bool GetWindowRect(IntPtr hwnd, ref RECT rect);

		[DllImport("user32.dll")]
		internal static extern bool GetClientRect(IntPtr hwnd, ref RECT rect);

		/// <summary>
		/// Both convert the point in place through ref.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern bool ClientToScreen(IntPtr hwnd, ref POINT point);

		[DllImport("user32.dll")]
		internal static extern bool ScreenToClient(IntPtr hwnd, ref POINT point);

		[DllImport("user32.dll")]
		internal static extern IntPtr GetWindow(IntPtr hwnd, int cmd);

		[DllImport("user32.dll")]
		internal static extern bool IsWindowVisible(IntPtr hwnd);

		#endregion

		#region kernel32, ole32, shlwapi

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr LoadLibrary(string fileName);

		[DllImport("kernel32.dll")]
		internal static extern int GetLastError();

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
		internal static extern int GetLocaleInfo(LOCALE locale, uint type, string data, int count);

		/// <summary>
		/// IntPtr.Zero for hGlobal allocates new memory and deleteOnRelease frees it on release;
		/// the lock bytes then go to StgCreateDocfileOnILockBytes, and both return HRESULTs
		/// compared with S_OK.
		/// </summary>
		[DllImport("ole32.dll")]
		internal static extern int CreateILockBytesOnHGlobal(IntPtr hGlobal, bool deleteOnRelease, ref IntPtr lockBytes);

		[DllImport("ole32.dll")]
		internal static extern int StgCreateDocfileOnILockBytes(IntPtr lockBytes, STGM mode, uint reserved, ref IntPtr storage);

		/// <summary>
		/// outputLength is in characters: it gives the size of output and receives the length
		/// written or needed.
		/// </summary>
		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		internal static extern uint AssocQueryString(int flags, uint str, string assoc, string extra, StringBuilder output, ref uint outputLength);

		#endregion

		#region winspool

		/// <summary>
		/// A handle from OpenPrinter must be closed with ClosePrinter.
		/// </summary>
		[DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern bool OpenPrinter(string printerName, ref IntPtr printer, IntPtr defaults);

		[DllImport("winspool.drv", SetLastError = true)]
		internal static extern bool ClosePrinter(IntPtr printer);

		/// <summary>
		/// Called first with a zero size to get needed, then again with a buffer of that many
		/// bytes.
		/// </summary>
		[DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern bool GetPrinter(IntPtr printer, int level, IntPtr buffer, int bufferSize, ref int needed);

		[DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern bool EnumPrinters(int flags, string name, int level, IntPtr buffer, int bufferSize, out int needed, out int returned);

		/// <summary>
		/// With mode 0 this returns the DEVMODE size to allocate; DM_OUT_BUFFER makes it write the
		/// settings to devModeOutput.
		/// </summary>
		[DllImport("winspool.drv", CharSet = CharSet.Unicode)]
		internal static extern int DocumentProperties(IntPtr hwnd, IntPtr printer, string deviceName, IntPtr devModeOutput, IntPtr devModeInput, int mode);

		/// <summary>
		/// With output IntPtr.Zero this returns the number of entries, so the output array can be
		/// sized first.
		/// </summary>
		[DllImport("winspool.drv", CharSet = CharSet.Unicode)]
		internal static extern int DeviceCapabilities(string device, string port, short capability, IntPtr output, IntPtr devMode);

		#endregion

		#region C runtime

		[DllImport("msvcrt.dll", EntryPoint = "_fpreset", CallingConvention = CallingConvention.Cdecl)]
		private static extern void _fpreset();

		/// <summary>
		/// Resets the floating point unit, which printer drivers and other native code may leave
		/// in a state that makes managed floating point arithmetic fail.
		/// </summary>
		internal static void FixFPU()
		{
			_fpreset();
		}

		/// <summary>
		/// Resets the floating point unit when disposed: wrap native calls that may change it in
		/// a using block.
		/// </summary>
		internal sealed class FixFpu : IDisposable
		{
			/// <summary>
			/// A using block calls this in a finally, so the reset also runs when the wrapped code
			/// throws.
			/// </summary>
			public void Dispose()
			{
				FixFPU();
			}
		}

		#endregion

		#region GDI+ flat API

		/// <summary>
		/// These return a GDI+ status where 0 means success; HandleRef keeps the owning object
		/// alive during the call.
		/// </summary>
		internal static class Gdip
		{
			[DllImport("gdiplus.dll")]
			internal static extern int GdipNewPrivateFontCollection(out IntPtr fontCollection);

			[DllImport("gdiplus.dll")]
			internal static extern int GdipDeletePrivateFontCollection(out IntPtr fontCollection);

			[DllImport("gdiplus.dll")]
			internal static extern int GdipPrivateAddMemoryFont(HandleRef fontCollection, HandleRef memory, int length);

			/// <summary>
			/// The count sizes the families array for GdipGetFontCollectionFamilyList, whose
			/// numFound gives how many were filled.
			/// </summary>
			[DllImport("gdiplus.dll")]
			internal static extern int GdipGetFontCollectionFamilyCount(HandleRef fontCollection, out int numFound);

			[DllImport("gdiplus.dll")]
			internal static extern int GdipGetFontCollectionFamilyList(HandleRef fontCollection, int numSought, IntPtr[] families, out int numFound);

			[DllImport("gdiplus.dll")]
			internal static extern int GdipCloneFontFamily(HandleRef fontFamily, out IntPtr clonedFontFamily);
		}

		#endregion
	}
}
