using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing;
using System.Windows.Forms;


#if !NOXP
namespace C1.Util.Win
{
    /// <summary>
    /// Provides drawing service methods for drawing Windows XP themed controls.
    /// </summary>
    internal class XPTheme : IDisposable
    {
        #region Public API

        /// <summary>
        /// Returns true if Windows XP visual styles are available on client system and
        /// visual styles are enabled for the win form.
        /// </summary>
		internal static bool Available
		{
			get
			{
                try
                {
                    return s_available && IsAppThemed() && IsThemeActive();
                }
                catch
                {
                    return false;
                }    
			}
		}
        
        /// <summary>
        /// Returns the color scheme name of the current theme.
        /// </summary>
        internal static string ThemeName
        {
            get
            {
                if (Available)
                {
                    StringBuilder thisName = new StringBuilder(512);
                    GetCurrentThemeName(null, 0, thisName, thisName.Capacity, null, 0);
                    return thisName.ToString();
                }
                return String.Empty;
            }
        }

        #region Making internal calls, passing control info telling how to paint a control in its current state.
        /// <summary>
        /// Returns true if XP theme is defined for the control.
        /// </summary>
        internal bool IsThemePartDefined(C1.Util.Win.CLASSES controlName, int btnPart, int btnState)
        {
            IntPtr hTheme = GetThemeHandle(controlName);
            return IsThemePartDefined(hTheme, btnPart, btnState);
        }

        /// <summary>
        /// Returns the part background's content rect.
        /// </summary>
        internal Rectangle GetBackgroundContentRect(
            C1.Util.Win.CLASSES controlClass,
            IntPtr dc,
            int iPartId,
            int iStateId, //how to paint a control in its current state
            Rectangle bounds)
        {
            IntPtr hTheme = this.GetThemeHandle(controlClass);
            Win32.RECT r = new Win32.RECT(bounds);
            Win32.RECT outRect = new Win32.RECT();
            GetThemeBackgroundContentRect(hTheme,
                dc,
                iPartId,
                iStateId,
                ref r,
                ref outRect);
            return outRect.ToRectangle();
        }

        internal void DrawBackground(
            C1.Util.Win.CLASSES controlClass,
            IntPtr dc,
            int iPartId,
            int iStateId, //how to paint a control in its current state
            Rectangle bounds)
        {
            IntPtr hTheme = this.GetThemeHandle(controlClass);
            Win32.RECT r = new Win32.RECT(bounds);

            DrawThemeBackground(hTheme,
                dc,
                iPartId,
                iStateId,
                ref r,
                ref r);
        }

        /// <summary>
        /// Draws a themed part into the given context.
        /// </summary>
        internal void DrawClipBackground(
            C1.Util.Win.CLASSES controlClass,
            IntPtr dc,
            int iPartId,
            int iStateId,   // how to paint a control in its current state
            Rectangle bounds,// a rect of control that we draw into
            Rectangle clip)  // clip rect - specifies the location within the rect specified by the bounds parameter.
        {
            IntPtr hTheme = this.GetThemeHandle(controlClass);
            Win32.RECT r = new Win32.RECT(bounds);
            Win32.RECT c = new Win32.RECT(clip);
            DrawThemeBackground(hTheme,
                dc,
                iPartId,
                iStateId,
                ref r,
                ref c);
        }

        /// <summary>
        /// Draws themed text into the given device context.
        /// </summary>
        internal void DrawText(
            C1.Util.Win.CLASSES controlName,

            IntPtr dc,
            int iPartId,
            int iStateId, //how to paint a control in its current state
			string s,
			int dwTextFlags,
            Rectangle bounds)
        {
            IntPtr hTheme = this.GetThemeHandle(controlName);
            Win32.RECT r = new Win32.RECT(bounds);
            
            DrawThemeText(
                hTheme,
                dc,
                iPartId,
                iStateId,
                s,
                s.Length,
                dwTextFlags,
                0, 
                ref r);
        }

        /// <summary>
        /// Draws the parent's background.
        /// </summary>
        internal static void DrawParentBackground(IntPtr hwnd, IntPtr dc, Rectangle bounds)
        {
            Win32.RECT r = new Win32.RECT(bounds);
            DrawThemeParentBackground(hwnd, dc, ref r);
        }

        /// <summary>
        /// Returns true if the theme background is partially transparent.
        /// </summary>
        internal bool IsThemeBackgroundPartiallyTransparent(
            int btnPart,
            int btnState,
            C1.Util.Win.CLASSES className)
        {
            if (!s_available)
            {
                return false;
            }
            IntPtr hTheme = this.GetThemeHandle(className);
            return IsThemeBackgroundPartiallyTransparent(hTheme, btnPart, btnState);
        }

        #region button specific idioms

        /// <summary>
        /// Gets the size of a part
        /// </summary>
		internal Size GetPartSize(
            Graphics g, 
            int btnPart, 
            int btnState,
            C1.Util.Win.CLASSES controlName)
        {
            if (!s_available)
                return Size.Empty;

            _hdc = g.GetHdc();

            Size s = Size.Empty;
            try
            {
                IntPtr hTheme = this.GetThemeHandle(controlName);
                Win32.SIZE size;
                size.cx = 0;
                size.cy = 0;
                GetThemePartSize(hTheme, _hdc, btnPart, btnState, IntPtr.Zero, 1, ref size);
                s = new Size(size.cx, size.cy);

            }
            finally
            {
                g.ReleaseHdc(_hdc);
            }

            return s;
        }

        /// <summary>
        /// Draws a themed part into the given window.
		/// </summary>
        internal void DrawPartState(
            Graphics g, 
            Rectangle r, 
            int btnPart, 
            int btnState, 
            C1.Util.Win.CLASSES controlName)
        {
            if (!s_available)
                return;            
            
            _hdc = g.GetHdc();
            try
            {
                this.DrawBackground(controlName, _hdc, btnPart, btnState, r);
            }
            finally
            {
                g.ReleaseHdc(_hdc);
            }
        }

        /// <summary>
        /// Draws a clip themed part into the given window.
        /// </summary>
        /// <param name="g">The window's graphics object</param>
        /// <param name="r">The rectangle to draw into.</param>
        /// <param name="clip">The clip rectangle.</param>
        /// <param name="btnPart">Specifies the part of themed control to draw.</param>
        /// <param name="btnState">Specifies the painting state of the part defined by </param>
        internal void DrawClipPartState(
            Graphics g, 
            Rectangle r, 
            Rectangle clip, 
            int btnPart, 
            int btnState, 
            C1.Util.Win.CLASSES controlName)
        {
            if (!s_available)
                return;            
            
            _hdc = g.GetHdc();
            try
            {
                this.DrawClipBackground(controlName, _hdc, btnPart, btnState, r, clip);
            }
            finally
            {
                g.ReleaseHdc(_hdc);
            }
        }
        /// <summary>
        /// Draws an edge.
        /// </summary>
        /// <param name="g">Graphics object.</param>
        /// <param name="r">Rectangle.</param>
        /// <param name="edge">Specifies a combination of flags indicating the type of edge to draw.</param>
        /// <param name="flags">Specifies a combination of flags indicating the type of edge to draw.</param>
        /// <param name="btnPart">Specifies the part of themed control to draw.</param>
        /// <param name="btnState">Specifies the painting state of the part defined by </param>
        internal void DrawEdge(
            Graphics g,
            Rectangle r,
            int btnPart,
            int btnState,
            uint edge,
            uint flags,
            C1.Util.Win.CLASSES controlName)
        {
            if (!s_available)
                return;

            _hdc = g.GetHdc();
            try
            {
                IntPtr hTheme = this.GetThemeHandle(controlName);
                Win32.RECT wr = new Win32.RECT(r);
                DrawThemeEdge(hTheme, _hdc, btnPart, btnState, ref wr, edge, flags, ref wr);
            }
            finally
            {
                g.ReleaseHdc(_hdc);
            }
        }

        #endregion button specific idioms

        #endregion
        #endregion

        #region implicit members
		
		/// <summary>
        /// Returns the system color of the specified display element.
		/// This is a wrapper of the GetSysColor Win32 function.
        /// </summary>
        internal static Color GetSystemColor(int index)
        {
            return ColorTranslator.FromWin32(Win32.GetSysColor(index));
        }

        /// <summary>
        /// Gets a color from current Theme.
        /// </summary>
        /// <param name="part">Part of themed control to draw.</param>
        /// <param name="state">Painting state of the part defined by </param>
        /// <param name="prop">Propertie.</param>
        /// <returns>Color</returns>
		internal Color GetColorFromTheme(int part, int state, int prop, C1.Util.Win.CLASSES controlName)
		{
			int rgb = 0;

            IntPtr hTheme = this.GetThemeHandle(controlName);

			GetThemeColor(hTheme, part, state, prop, ref rgb);

			return ColorTranslator.FromWin32(rgb);
		}
        #endregion

        #region internals
		#region Import Dll

		#region Extended theme API functions
		[DllImportAttribute("UxTheme.dll", EntryPoint = "IsThemeActive", ExactSpelling = true, CharSet = CharSet.Unicode)]
		internal static extern bool IsThemeActive();   // Is there an active theme

		[DllImportAttribute("UxTheme.dll", EntryPoint = "IsAppThemed", ExactSpelling = true, CharSet = CharSet.Unicode)]
		internal static extern bool IsAppThemed();      // Are the app and theme active

		[DllImportAttribute("UxTheme.dll", EntryPoint = "GetCurrentThemeName", ExactSpelling = true, CharSet = CharSet.Unicode)]
		public static extern int GetCurrentThemeName(StringBuilder pszThemeFileName,
			int dwMaxNameChars, StringBuilder pszColorBuff,
			int dwMaxColorChars, StringBuilder pszSizeBuff,
			int cchMaxSizeChars);
		#endregion

		#region Handling Themed Parts
		/// <summary>
		/// Opens the theme data for a window and its associated class.
		/// </summary>
		/// <param name="hwnd">The window handle to get theme info for</param>
		/// <returns>The theme handle to the window's class theme data.</returns>
		[DllImportAttribute("UxTheme.dll", EntryPoint = "OpenThemeData", ExactSpelling = true, CharSet = CharSet.Unicode)]
		internal static extern IntPtr OpenThemeData(IntPtr hwnd, string pszClassList);
		
		/// <summary>
		///  Closes the theme data handle. 
		/// </summary>
		/// <param name="hTheme">An HTHEME handle to the theme data of interest.</param>
		[DllImportAttribute("UxTheme.dll", EntryPoint = "CloseThemeData", ExactSpelling = true, CharSet = CharSet.Unicode)]
		internal static extern IntPtr CloseThemeData(IntPtr hTheme);
		#endregion

		#region Theme API drawing functions
		[DllImport("UxTheme.dll", EntryPoint = "IsThemePartDefined", ExactSpelling = true, CharSet = CharSet.Unicode)]
		internal static extern bool IsThemePartDefined(
			IntPtr hTheme,
			int iPartId,
			int iStateId);

		

		//
		// Draws the edges for the specified part.
		//
		// hTheme - Handle to an open theme.
		// hDC - handle of device context
		// iPartId - part identifier
		// iStateID - state identifier
		// pRect - rectangle area where the border is to be drawn
		// uEdge - Specifies a combination of flags indicating the type of edge to draw.
		// uFlags - Specifies a combination of flags indicating the type of edge to draw.
		// pContentRect - OPTIONAL bounding box for the content of the region. 
		//
		[DllImport("UxTheme.dll", EntryPoint = "DrawThemeEdge", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern bool DrawThemeEdge(IntPtr hTheme,
			IntPtr hDC, 
			int iPartId, 
			int iStateId, 
			ref Win32.RECT pRect, 
			uint edge,
            uint flags,
			ref Win32.RECT pContentRect);

		[DllImport("UxTheme.dll", EntryPoint = "GetThemeBackgroundContentRect", CharSet = CharSet.Unicode)]
		internal static extern int GetThemeBackgroundContentRect(
			IntPtr hTheme,
			IntPtr hDC,
			int iPartId,
			int iStateId,
			[In] ref Win32.RECT pBoundingRect,
			ref Win32.RECT pContentRect);

		/// <summary>
		/// Gets RGB value of the color to be drawn for a theme element part.
		/// </summary>
		[DllImport("UxTheme.dll", EntryPoint="GetThemeColor")]
		internal static extern int GetThemeColor(
			IntPtr hTheme,			// theme handle
			int iPartId,			// theme part id
			int iStateId,			// theme state id
			int iPropId,			// property id
            ref int ColorRef);		// receives RGB COLORREF

		[DllImport("UxTheme.dll", EntryPoint = "DrawThemeParentBackground", ExactSpelling = true, CharSet = CharSet.Unicode)]
		internal static extern IntPtr DrawThemeParentBackground(IntPtr hwnd, IntPtr hdc, ref Win32.RECT pRect);

		[DllImportAttribute("UxTheme.dll", EntryPoint = "DrawThemeBackground", ExactSpelling = true, CharSet = CharSet.Unicode)]
		internal extern static IntPtr DrawThemeBackground(
			IntPtr hTheme,
			IntPtr hdc,
			int iPartId,
			int iStateId,
			ref Win32.RECT pRect,
			ref Win32.RECT pClipRect);

		[DllImport("UxTheme.dll", EntryPoint = "IsThemeBackgroundPartiallyTransparent", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern bool IsThemeBackgroundPartiallyTransparent(IntPtr hTheme, int iPartId, int iStateId);

		[DllImportAttribute("UxTheme.dll", EntryPoint = "GetThemePartSize", ExactSpelling = true, CharSet = CharSet.Unicode)]
		internal static extern IntPtr GetThemePartSize(
			IntPtr hTheme,
			IntPtr hdc, 
			int iPartId, 
			int iStateId, 
			IntPtr zero, 
			int eSize, 
			ref Win32.SIZE size);

		[DllImportAttribute("UxTheme.dll", EntryPoint = "DrawThemeText", ExactSpelling = true, CharSet = CharSet.Unicode)]
		internal static extern int DrawThemeText(
			IntPtr hTheme,
			IntPtr hDC,
			int iPartId,
			int iStateId,
			string pszText,
			int iCharCount,
			int dwTextFlag,
			int dwTextFlags2,
			ref Win32.RECT pRect);

		/// <summary>
		/// tmschema.h enum WINDOWREGIONTYPE 
		/// </summary>
		[DllImport("UxTheme.dll", EntryPoint = "GetThemeBackgroundRegion")]
		internal static extern int GetThemeBackgroundRegion(
			[In] IntPtr hTheme, [In] IntPtr hdc,
			[In] int iPartId, [In] int iStateId,
			[In] ref Win32.RECT pRect, out IntPtr region);
		
		#endregion
        #endregion
		#endregion

		#region privates

		static XPTheme()
		{
            try
            {
                s_available = OSFeature.Feature.IsPresent(OSFeature.Themes);
            }
            catch
            {
                s_available = false;
            }    
		}

		IntPtr GetThemeHandle(C1.Util.Win.CLASSES controlName)
		{
			//helper method
			if (_themeHandles.ContainsKey(controlName))
				return (IntPtr)_themeHandles[controlName];

			IntPtr hTheme = OpenThemeData(IntPtr.Zero, controlName.ToString());
			_themeHandles.Add(controlName, hTheme);
			return hTheme;
		}

		static int Encode(int alpha, int red, int green, int blue)
		{
			return red << 16 | green << 8 | blue | alpha << 24;
		}
		
		void IDisposable.Dispose()
		{
			foreach(DictionaryEntry handle in _themeHandles)
			{
				CloseThemeData((IntPtr)handle.Value);
			}
			_themeHandles.Clear();
		}
        #endregion

        #region Fields and Props
		private static bool s_available;
        private IntPtr _hdc = IntPtr.Zero;
        private Hashtable _themeHandles = new Hashtable();		
        #endregion
    }
}
#endif
