/*
 * Holds Win32 declarations for font work: GDI pitch, family and character-set constants, imports
 * of GetOutlineTextMetrics, SelectObject and DeleteObject, the structures GetOutlineTextMetrics
 * fills, and helpers that pack and split the 16-bit halves of a 32-bit value. The structures carry
 * no layout attribute, so as C# structs they marshal sequentially, and their field order and sizes
 * must match the native definitions.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace C1.C1Rtf
{
	/// <summary>
	/// Skips the runtime's unmanaged-code permission demand on calls to these imports.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal class Win32
	{

		/// <summary>
		/// FIXED_PITCH is a pitch bit and the FF_ values a family field in bits 4 to 7; they
		/// combine with OR, so FF_MODERN | FIXED_PITCH is 0x31.
		/// </summary>
		internal const int FIXED_PITCH = 0x1;
		internal const int FF_DONTCARE = 0x0;
		internal const int FF_ROMAN = 0x10;
		internal const int FF_SWISS = 0x20;
		internal const int FF_MODERN = 0x30;
		internal const int FF_SCRIPT = 0x40;
		internal const int FF_DECORATIVE = 0x50;

		/// <summary>
		/// Character-set codes as GDI reports them, for example in TEXTMETRIC.tmCharSet.
		/// </summary>
		internal const int ANSI_CHARSET = 0;
		internal const int DEFAULT_CHARSET = 1;
		internal const int SYMBOL_CHARSET = 2;
		internal const int MAC_CHARSET = 77;
		internal const int SHIFTJIS_CHARSET = 128;
		internal const int HANGEUL_CHARSET = 129;
		internal const int JOHAB_CHARSET = 130;
		internal const int GB2312_CHARSET = 134;
		internal const int CHINESEBIG5_CHARSET = 136;
		internal const int GREEK_CHARSET = 161;
		internal const int TURKISH_CHARSET = 162;
		internal const int HEBREW_CHARSET = 177;
		internal const int ARABIC_CHARSET = 178;
		internal const int BALTIC_CHARSET = 186;
		internal const int VIETNAMESE_CHARSET = 163;
		internal const int RUSSIAN_CHARSET = 204;
		internal const int THAI_CHARSET = 222;
		internal const int EASTEUROPE_CHARSET = 238;
		internal const int OEM_CHARSET = 255;

		internal const int OTMSIZE = 212;

		/// <summary>
		/// Fills tm for the font selected into hDC; cbData is the byte size of the buffer passed as
		/// tm.
		/// </summary>
		[DllImport("GDI32.DLL")]
		internal static extern int GetOutlineTextMetrics(IntPtr hDC, int cbData, ref OUTLINETEXTMETRIC tm);

		/// <summary>
		/// Returns the object previously selected into hDC, which a caller puts back before
		/// deleting its own.
		/// </summary>
		[DllImport("GDI32.DLL")]
		internal static extern IntPtr SelectObject(IntPtr hDC, IntPtr obj);

		[DllImport("GDI32.DLL")]
		internal static extern int DeleteObject(IntPtr obj);

        #region RECT
        internal struct RECT
		{
			internal int left;
			internal int top;
			internal int right;
			internal int bottom;

			internal RECT(int left, int top, int right, int bottom)
			{
				this.left = left;
				this.top = top;
				this.right = right;
				this.bottom = bottom;
			}

			/// <summary>
			/// Turns width and height into edges: Rectangle(10, 20, 30, 40) gives right 40 and
			/// bottom 60.
			/// </summary>
			internal RECT(Rectangle r)
			{
				this.left = r.Left;
				this.top = r.Top;
				this.right = r.Left + r.Width;
				this.bottom = r.Top + r.Height;
			}

			internal static RECT FromXYWH(int x, int y, int width, int height)
			{
				return new RECT(x, y, x + width, y + height);
			}

			internal int Width
			{
				get
				{
					return right - left;
				}
			}
			internal int Height
			{
				get
				{
					return bottom - top;
				}
			}
			/// <summary>
			/// Moves both edges on each axis, so Width and Height are unchanged.
			/// </summary>
			internal void Offset(int dx, int dy)
			{
				left += dx;
				right += dx;
				top += dy;
				bottom += dy;
			}						
		}
        #endregion

        #region OUTLINETEXTMETRIC
        /// <summary>
        /// Nests TEXTMETRIC, PANOSE and RECT by value in native order; the four IntPtr fields at
        /// the end hold the native name fields as raw values, not strings.
        /// </summary>
        internal struct OUTLINETEXTMETRIC
        {
            internal int otmSize;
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
            internal Point otmptSubscriptSize;
            internal Point otmptSubscriptOffset;
            internal Point otmptSuperscriptSize;
            internal Point otmptSuperscriptOffset;
            internal uint otmsStrikeoutSize;
            internal int otmsStrikeoutPosition;
            internal int otmsUnderscoreSize;
            internal int otmsUnderscorePosition;
            internal IntPtr otmpFamilyName;
            internal IntPtr otmpFaceName;
            internal IntPtr otmpStyleName;
            internal IntPtr otmpFullName;
        }
        #endregion

        #region PANOSE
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
        #endregion

        #region TEXTMETRIC
        /// <summary>
        /// The one-byte character fields match the ANSI form of the structure, which an import with
        /// the default character set binds to.
        /// </summary>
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
            internal byte tmFirschar;
            internal byte tmLaschar;
            internal byte tmDefaulchar;
            internal byte tmBreakChar;
            internal byte tmItalic;
            internal byte tmUnderlined;
            internal byte tmStruckOut;
            internal byte tmPitchAndFamily;
            internal byte tmCharSet;
        }
        #endregion

		#region Macros

		internal static IntPtr IntPtrFromPoint(Point pt)
		{
			// X goes in the low 16 bits and Y in the high 16: (3, 2) gives 0x00020003.
			return (IntPtr)(pt.X | (pt.Y << 16));
		}

		internal static Point PointFromIntPtr(IntPtr intPtr)
		{
			// Y comes from an arithmetic shift and keeps its sign; X is masked to 0 to 65535.
			return new Point((int)intPtr & 0xffff, (int)intPtr >> 16);
		}

		internal static int HIWORD(int n)
		{
			// Masking after the shift keeps the result in 0 to 65535 even for negative input:
			// 0xFFFF0001 gives 65535.
			return (n >> 16) & 0xffff;
		}

		internal static int HIWORD(IntPtr n)
		{
			return HIWORD((int)n);
		}

		internal static int LOWORD(int n)
		{
			// Keeps the low 16 bits: 0x00020003 gives 3.
			return n & 0xffff;
		}

		internal static int LOWORD(IntPtr n)
		{
			return LOWORD((int)n);
		}

		#endregion Macros
		
	}
}
