/*
 * Wraps a hidden Win32 RichEdit window so that RTF or plain text can be loaded, read back,
 * measured and drawn onto device contexts. The static constructor loads the first RichEdit DLL it
 * can and captures a default character format, and each instance then creates a window whose class
 * matches that DLL. Loading and reading go through EM_STREAMIN and EM_STREAMOUT, which call back
 * into SetRtfCallback and GetRtfCallback; those callbacks share the _readWriteStream field, which
 * is set just before each message. Every load refreshes _textLength, which PerformDrawOrMeasure
 * compares against the EM_FORMATRANGE result to decide whether all characters fitted. Measuring
 * and drawing convert caller units to twips, format the range in the window, and convert the
 * result back.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using C1.Util.Win;
using System.Windows.Forms;
using System.IO;
namespace C1.FenleVel
{
	/// <summary>
	/// Instances own one native window, which Dispose or the finalizer closes; all public members
	/// send messages to it.
	/// </summary>
	internal class C1RichText : IDisposable
    {
        /// <summary>
        /// Measure passes this in place of a negative width or height so that direction is
        /// unbounded; a measured size still equal to it is reported as 0.
        /// </summary>
        public const int InfiniteWidthTw = 1000000;
        public const int InfiniteHeightTw = 1000000;

        /// <summary>
        /// Class name used only when neither DLL in s_RtfDlls could be loaded.
        /// </summary>
        const string cDefWindowClass = "RICHEDIT";
        /// <summary>
        /// Initial window size passed to CreateWindowEx; the window is never shown.
        /// </summary>
        const int cDefWindowWidth    = 5000;
        const int cDefWindowHeight   = 5000;

        /// <summary>
        /// Version labels paired with a DLL and window class in s_RtfVersions; the constructor
        /// matches entries by DllName only.
        /// </summary>
        public enum RtfVersionEnum
        {
            Rtf3_09x,
            Rtf3_0,
            Rtf4_1
        }
        public struct RtfVersionInfo
        {
            public RtfVersionEnum Version;
            public string         DllName;
            public string         WindowClassName;

            public RtfVersionInfo(RtfVersionEnum version, string dllName, string windowClassName)
            {
                Version         = version;
                DllName         = dllName;
                WindowClassName = windowClassName;
            }
        }

        /// <summary>
        /// Filled once by the static constructor and applied to every new window with
        /// SETCHARFORMAT.
        /// </summary>
        static Win32.CHARFORMAT s_DefaultCharFormat = new Win32.CHARFORMAT();
        /// <summary>
        /// A single callback object shared by the windows of all instances.
        /// </summary>
        static object s_OleCallback = null;
        static IntPtr s_RtfDllHandle = IntPtr.Zero;
        static string s_LoadedRtfDll = null;
        /// <summary>
        /// Tried in order; the first DLL that loads is kept in s_RtfDllHandle and its name in
        /// s_LoadedRtfDll, which selects the window classes used later.
        /// </summary>
        static string[] s_RtfDlls = new string[2] { "msftedit.dll", "riched20.dll" };
        // !!! NOTE: must be in order Rtf4.1 - Rtf3.0 - Rtf3.0A
        static RtfVersionInfo[] s_RtfVersions = new RtfVersionInfo[]
            {
                new RtfVersionInfo(RtfVersionEnum.Rtf4_1, "msftedit.dll", "RICHEDIT50W"),
                new RtfVersionInfo(RtfVersionEnum.Rtf3_0, "riched20.dll", "RichEdit20W"),
                new RtfVersionInfo(RtfVersionEnum.Rtf3_09x, "riched20.dll", "RichEdit20A"),
            };

        /// <summary>
        /// Runs once, before any instance is made, so the DLL choice and the default format are
        /// fixed for all windows.
        /// </summary>
        static C1RichText()
        {
            s_RtfDllHandle = IntPtr.Zero;
            foreach (string rtfDll in s_RtfDlls)
            {
                s_RtfDllHandle = Win32.LoadLibrary(rtfDll);
                if (s_RtfDllHandle != IntPtr.Zero)
                {
                    s_LoadedRtfDll = rtfDll;
                    break;
                }
            }

            try
            {
                // A temporary RichTextBox exists only so its character format can be read with
                // GETCHARFORMAT; if creating it or sending the message throws, the catch block
                // fills fixed values instead.
                using (RichTextBox rtb = new RichTextBox())
                {
                    s_DefaultCharFormat.cbSize = (uint)Marshal.SizeOf(typeof(Win32.CHARFORMAT));
                    s_DefaultCharFormat.dwMask = 0xF800003F;
                    Win32.SendMessageSetCharFormat(rtb.Handle, (int)Win32.WM.GETCHARFORMAT, IntPtr.Zero, ref s_DefaultCharFormat);
                }
            }
            catch
            {
                s_DefaultCharFormat.bCharSet = 1; // DEFAULT_CHARSET
                s_DefaultCharFormat.bPitchAndFamily = 0; // DEFAULT_PITCH | FF_DONTCARE
                s_DefaultCharFormat.crTextColor = 0;
                s_DefaultCharFormat.szFaceName = "Microsoft Sans Serif";
                s_DefaultCharFormat.yHeight = 165; // 8.25pt in twips
                s_DefaultCharFormat.yOffset = 0;
                s_DefaultCharFormat.dwEffects = 0;
                // cbSize is set on both paths so the structure sent with SETCHARFORMAT carries its
                // size.
                s_DefaultCharFormat.cbSize = (uint)Marshal.SizeOf(typeof(Win32.CHARFORMAT));
            }

            s_OleCallback = new RichEditOleCallback();
        }

		/// <summary>
		/// Zero before creation and after Dispose.
		/// </summary>
		IntPtr _rtfHwnd = IntPtr.Zero;

		/// <summary>
		/// Chooses the window class from the loaded DLL, creates the window, then applies the
		/// default format, the OLE callback, a white background, rich text mode, URL detection off
		/// and an unlimited text size. If riched20.dll was loaded, RichEdit20W is tried first and
		/// RichEdit20A only if that fails.
		/// </summary>
		public C1RichText()
		{
            string className = String.Empty;
            if (s_LoadedRtfDll == null)
            {
                className = cDefWindowClass;
                _rtfHwnd = Win32.CreateWindowEx(
                                            0,
                                            className,
                                            "",
                                            // WS_HSCROLL | WS_VSCROLL | ES_SAVESEL | ES_NOHIDESEL | ES_AUTOVSCROLL | ES_MULTILINE
                                            0x308144u,
                                            0, 0, cDefWindowWidth, cDefWindowHeight, 
                                            IntPtr.Zero, 
                                            IntPtr.Zero, 
                                            IntPtr.Zero, 
                                            IntPtr.Zero);
            }
            else
            {
                // Entries are tried in array order, so for a DLL shared by two entries the earlier
                // class wins when its window can be created.
                foreach (RtfVersionInfo ri in s_RtfVersions)
                {
                    if (ri.DllName == s_LoadedRtfDll)
                    {
                        className = ri.WindowClassName;
                        _rtfHwnd = Win32.CreateWindowEx(
                                                    0,
                                                    className,
                                                    "",
                                                    // WS_HSCROLL | WS_VSCROLL | ES_SAVESEL | ES_NOHIDESEL | ES_AUTOVSCROLL | ES_MULTILINE
                                                    0x308144u,
                                                    0, 0, cDefWindowWidth, cDefWindowHeight, 
                                                    IntPtr.Zero, 
                                                    IntPtr.Zero, 
                                                    IntPtr.Zero, 
                                                    IntPtr.Zero);
                        if (_rtfHwnd != IntPtr.Zero)
                            break;
            }
                }
            }
            // The message names the last class tried and the last Win32 error code.
            if (_rtfHwnd == IntPtr.Zero)
                throw new Exception(string.Format("Error while create the RichEdit window, WindowClass = [{0}], GetLastError = [{1}]", className, Win32.GetLastError()));

            // Text that carries no formatting of its own uses this format.
            Win32.SendMessageSetCharFormat(
                _rtfHwnd, (int)Win32.WM.SETCHARFORMAT,
                IntPtr.Zero,
                ref s_DefaultCharFormat);

            IntPtr intDocOleCallback;
            Guid guidDocOleCallback;
            // GetIUnknownForObject and QueryInterface each add a reference to the callback; the
            // two Release calls below drop those local references after the window has received
            // the interface pointer.
            if (s_OleCallback != null)
            {
                intDocOleCallback = Marshal.GetIUnknownForObject(s_OleCallback);
                // Same interface ID as the GuidAttribute on IRichEditOleCallback.
                guidDocOleCallback = new Guid("00020D03-0000-0000-C000-000000000046");
                IntPtr plhdr = IntPtr.Zero;
                Marshal.QueryInterface(intDocOleCallback, ref guidDocOleCallback, out plhdr);
                Win32.SendMessage(_rtfHwnd, (int)Win32.WM.SETOLECALLBACK, IntPtr.Zero, plhdr);
                Marshal.Release(plhdr);
                Marshal.Release(intDocOleCallback);
            }

            // The background colour is passed as a Win32 COLORREF.
            Win32.SendMessage(_rtfHwnd, (int)Win32.WM.SETBkgndCol, IntPtr.Zero, new IntPtr(ColorTranslator.ToWin32(Color.White)));

            // TM_RICHTEXT (2) keeps the window in rich text mode.
            Win32.SendMessage(_rtfHwnd, (int)Win32.WM.SETTEXTMODE, (IntPtr)2, IntPtr.Zero);
            // URL detection starts off; DetectUrls can switch it on later.
            Win32.SendMessage(_rtfHwnd, (int)Win32.EM.AUTOURLDETECT, (IntPtr)(0), IntPtr.Zero);
            // Raising the limit to Int32.MaxValue keeps long streamed-in content from being cut at
            // the control's default text limit.
            Win32.SendMessage(_rtfHwnd, (int)Win32.EM.EXLIMITTEXT, (IntPtr)0, (IntPtr)Int32.MaxValue);
		}

		/// <summary>
		/// Closes the window if Dispose was not called.
		/// </summary>
		~C1RichText()
		{
			Dispose();
		}

		/// <summary>
		/// EM_STREAMIN callback that copies up to cb bytes from _readWriteStream into the control's
		/// buffer and reports the count in pcb. When the stream is exhausted, Read gives 0, which
		/// tells the control the input has ended; returning 0 lets streaming continue.
		/// </summary>
		uint SetRtfCallback(IntPtr dwCookie, IntPtr buf, int cb, ref int pcb)
		{
			byte[] buffer = new byte[cb];
			pcb = _readWriteStream.Read(buffer, 0, cb);
			Marshal.Copy(buffer, 0, buf, pcb);
			return 0;
		}

		/// <summary>
		/// EM_STREAMOUT callback that copies all cb bytes from the control's buffer, appends them
		/// to _readWriteStream and reports them all as taken.
		/// </summary>
		uint GetRtfCallback(IntPtr dwCookie, IntPtr buf, int cb, ref int pcb)
		{
			byte[] buffer = new byte[cb];
			Marshal.Copy(buf, buffer, 0, buffer.Length);
			pcb = cb;
			_readWriteStream.Write(buffer, 0, buffer.Length);
			return 0;
		}

		/// <summary>
		/// Core of measuring and drawing: rc and rcPage both get the twip bounds, and the range
		/// runs from startIndex for length characters. EM_FORMATRANGE renders when wParam is 1 and
		/// only measures when it is 0; its result is the index of the first character that did not
		/// fit. For startIndex 10 and a result of 25, FittedCharsCount is 15, and AllCharsFitted is
		/// true when 25 is at least _textLength.
		/// </summary>
		protected void PerformDrawOrMeasure(IntPtr drawDc,
			IntPtr measureDc,
			Rectangle boundsRectTwips,
			int startIndex, int length,
			bool performDrawing,
			ref Rectangle measuredRectTwips,
            ref int fittedCharsCount,
			ref bool allCharsFitted)
		{
		    // With no measuring DC given, the screen DC is used and released at the end.
		    IntPtr measureDcTemp = measureDc == IntPtr.Zero ? Win32.GetDC(IntPtr.Zero) : measureDc;
			Win32.FORMATRANGE formatRange = new Win32.FORMATRANGE();

			formatRange.hdc = drawDc;
			formatRange.hdcTarget = measureDcTemp;

			formatRange.rc.CopyFrom(boundsRectTwips);
			formatRange.rcPage = formatRange.rc;
			formatRange.chrg.cpMin = startIndex;
			// A length of 0 or less gives cpMax -1, meaning up to the end of the text; start 5
			// with length 20 gives the range 5 to 25.
			formatRange.chrg.cpMax = length > 0 ? startIndex + length : -1;

			int nextCharsIndex = Win32.SendMessageFormatRange(_rtfHwnd, (int)Win32.EM.FORMATRANGE, (IntPtr)(performDrawing ? 1 : 0), ref formatRange).ToInt32();

			// rc as left by the control becomes the measured rectangle; a size still equal to an
			// infinite sentinel is reported as 0.
			formatRange.rc.AssignTo(ref measuredRectTwips);
			if (measuredRectTwips.Width == InfiniteWidthTw)
				measuredRectTwips.Width = 0;
			if (measuredRectTwips.Height == InfiniteHeightTw)
				measuredRectTwips.Height = 0;

			fittedCharsCount = nextCharsIndex - startIndex;
            allCharsFitted = nextCharsIndex >= _textLength;

			// EM_FORMATRANGE with a zero lParam lets the control free the formatting data it
			// cached for the device.
			Win32.SendMessage(_rtfHwnd, (int)Win32.EM.FORMATRANGE, IntPtr.Zero, IntPtr.Zero);

            // Only the DC fetched here is released; a caller's DC stays untouched.
            if (measureDc == IntPtr.Zero)
                Win32.ReleaseDC(IntPtr.Zero, measureDcTemp);
		}

		/// <summary>
		/// Graphics overload that turns Graphics objects into HDCs for the core overload. With no
		/// measuring Graphics, a screen Graphics from FromHwnd(IntPtr.Zero) is made and disposed
		/// afterwards. A separate draw HDC is taken only when drawing onto a different Graphics;
		/// otherwise the measuring HDC serves as both, which is why Measure can pass null for
		/// drawGraphics. The finally block releases exactly the HDCs taken.
		/// </summary>
		protected void PerformDrawOrMeasure(Graphics drawGraphics,
			Graphics measureGraphics,
			Rectangle boundsRectTwips,
			int startIndex, int length,
			bool performDrawing, 
			ref Rectangle measuredRectTwips,
			ref int fittedCharsCount,
			ref bool allCharsFitted)
		{
		    Graphics measureGraphicsTemp = (measureGraphics == null)
			                                   ? Graphics.FromHwnd(IntPtr.Zero)
			                                   : measureGraphics;

			IntPtr measureDc = measureGraphicsTemp.GetHdc();
			IntPtr drawDc;

			if (performDrawing && measureGraphics != drawGraphics)
				drawDc = drawGraphics.GetHdc();
			else
				drawDc = measureDc;

			try
			{
				PerformDrawOrMeasure(drawDc, measureDc,
					boundsRectTwips, startIndex, length,
					performDrawing, ref measuredRectTwips,
					ref fittedCharsCount, ref allCharsFitted);
			}
			finally
			{
				measureGraphicsTemp.ReleaseHdc(measureDc);
				if (measureGraphics == null)
					measureGraphicsTemp.Dispose();

				if (performDrawing && measureGraphics != drawGraphics)
					drawGraphics.ReleaseHdc(drawDc);
			}
		}

		/// <summary>
		/// Streams the window's content out with the given SF flags into a fresh MemoryStream and
		/// decodes it with Encoding.Default, the system ANSI code page. With includeCrLf false,
		/// each CRLF becomes a single LF.
		/// </summary>
		protected string GetContent(uint flags, bool includeCrLf)
		{
			Win32.EDITSTREAM streamInfo = new Win32.EDITSTREAM();
			string result = string.Empty;

			using (_readWriteStream = new MemoryStream())
			{
				streamInfo.callback = new Win32.EditStreamCallbackProc(GetRtfCallback);
				Win32.SendMessage(_rtfHwnd, (int)Win32.EM.STREAMOUT, (IntPtr)flags, streamInfo);
				byte[] bytes = new byte[_readWriteStream.Length];
				_readWriteStream.Position = 0;
				_readWriteStream.Read(bytes, 0, bytes.Length);
				result = System.Text.Encoding.Default.GetString(bytes);
                if (!includeCrLf)
                    result = result.Replace("\r\n", "\n");
            }

			return result;
		}

		/// <summary>
		/// Closes the window and clears the handle, so calling this more than once does nothing
		/// more.
		/// </summary>
		public void Dispose()
		{
			if (_rtfHwnd != IntPtr.Zero)
			{
				Win32.SendMessage(_rtfHwnd, (int)Win32.WM.CLOSE, IntPtr.Zero, IntPtr.Zero);
				_rtfHwnd = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Encodes the string with Encoding.Default, streams it in as RTF, then recounts the text
		/// length.
		/// </summary>
		public void SetRtf(string rtf)
		{
			Win32.EDITSTREAM streamInfo = new Win32.EDITSTREAM();
			using (_readWriteStream = new MemoryStream())
			{
				byte[] bytes = Encoding.Default.GetBytes(rtf);
				_readWriteStream.Write(bytes, 0, bytes.Length);
				_readWriteStream.Position = 0;
				streamInfo.callback = new Win32.EditStreamCallbackProc(SetRtfCallback);
				Win32.SendMessage(_rtfHwnd, (int)Win32.EM.STREAMIN, (IntPtr)Win32.SF.RTF, streamInfo);
			}
			// TextLength counts line breaks as one character, because GetText turns CRLF into LF;
			// "a\r\nb" gives 3. It must be refreshed after every load, since PerformDrawOrMeasure
			// compares against it.
			string s = GetText();
			_textLength = s.Length;
		}

		public string GetRtf()
		{
			return GetContent(Win32.SF.RTF, true);
		}

		/// <summary>
		/// Covers only the range set by SetSelection.
		/// </summary>
		public string GetSelectedRtf()
		{
			return GetContent(Win32.SF.SELECTION | Win32.SF.RTF, true);
		}

		public string GetText()
		{
            return GetContent(Win32.SF.TEXT, false);
		}

		/// <summary>
		/// Converts the bounds to twips (1/1440 inch) using the DPI of measureGraphics, or of the
		/// screen when it is null. A negative width or height becomes the infinite sentinel so the
		/// text is laid out without a limit in that direction. The measured twip rectangle is
		/// converted back to the caller's units with the same DPI.
		/// </summary>
		public MeasureInfo Measure(Graphics measureGraphics, RectangleD boundsRect, UnitTypeEnum unitType, int startIndex, int length)
		{
		    float dpiXMeasure = (measureGraphics == null) ? GraphicsUtils.ScreenDpiX : measureGraphics.DpiX;
		    float dpiYMeasure = (measureGraphics == null) ? GraphicsUtils.ScreenDpiY : measureGraphics.DpiY;

		    Rectangle boundsRectTwips = new Rectangle(
				Utils.Round(Utils.ConvertUnits(boundsRect.Left, unitType, UnitTypeEnum.Twip, dpiXMeasure, dpiXMeasure)),
				Utils.Round(Utils.ConvertUnits(boundsRect.Top, unitType, UnitTypeEnum.Twip, dpiYMeasure, dpiYMeasure)),
				boundsRect.Width < 0 ? InfiniteWidthTw : Utils.Round(Utils.ConvertUnits(boundsRect.Width, unitType, UnitTypeEnum.Twip, dpiXMeasure, dpiXMeasure)),
				boundsRect.Height < 0 ? InfiniteHeightTw : Utils.Round(Utils.ConvertUnits(boundsRect.Height, unitType, UnitTypeEnum.Twip, dpiYMeasure, dpiYMeasure)));
			
			Rectangle measuredRectTwips = new Rectangle();
            int fittedCharsCount = 0;
			bool allCharsFitted = false;

			// performDrawing is false, so nothing is rendered.
			PerformDrawOrMeasure(null, measureGraphics, boundsRectTwips, startIndex, length, false, ref measuredRectTwips, ref fittedCharsCount, ref allCharsFitted);

			return new MeasureInfo
			{
				BoundsRect = new RectangleD(
					Utils.ConvertUnits(measuredRectTwips.X, UnitTypeEnum.Twip, unitType, dpiXMeasure, dpiXMeasure),
					Utils.ConvertUnits(measuredRectTwips.Y, UnitTypeEnum.Twip, unitType, dpiYMeasure, dpiYMeasure),
					Utils.ConvertUnits(measuredRectTwips.Width, UnitTypeEnum.Twip, unitType, dpiXMeasure, dpiXMeasure),
					Utils.ConvertUnits(measuredRectTwips.Height, UnitTypeEnum.Twip, unitType, dpiYMeasure, dpiYMeasure)),
				FittedCharsCount = fittedCharsCount,
				AllCharsFitted = allCharsFitted
			};
		}

		/// <summary>
		/// Renders the range into drawGraphics. Unlike Measure, a negative size is not replaced by
		/// the sentinel, and twip conversion uses the measuring DPI even for drawing coordinates.
		/// </summary>
		public MeasureInfo Draw(Graphics drawGraphics, Graphics measureGraphics, RectangleD boundsRect, UnitTypeEnum unitType, int startIndex, int length)
		{
            float dpiXMeasure = (measureGraphics == null) ? GraphicsUtils.ScreenDpiX : measureGraphics.DpiX;
            float dpiYMeasure = (measureGraphics == null) ? GraphicsUtils.ScreenDpiY : measureGraphics.DpiY;

            Rectangle boundsRectTwips = new Rectangle(
				Utils.Round(Utils.ConvertUnits(boundsRect.Left, unitType, UnitTypeEnum.Twip, dpiXMeasure, dpiXMeasure)),
				Utils.Round(Utils.ConvertUnits(boundsRect.Top, unitType, UnitTypeEnum.Twip, dpiYMeasure, dpiYMeasure)),
				Utils.Round(Utils.ConvertUnits(boundsRect.Width, unitType, UnitTypeEnum.Twip, dpiXMeasure, dpiXMeasure)),
				Utils.Round(Utils.ConvertUnits(boundsRect.Height, unitType, UnitTypeEnum.Twip, dpiYMeasure, dpiYMeasure)));


			Rectangle measuredRectTwips = new Rectangle();
            int fittedCharsCount = 0;
			bool allCharsFitted = false;

			PerformDrawOrMeasure(drawGraphics, measureGraphics, boundsRectTwips, startIndex, length, true, ref measuredRectTwips, ref fittedCharsCount, ref allCharsFitted);

			return new MeasureInfo
			{
				BoundsRect = new RectangleD(
					Utils.ConvertUnits(measuredRectTwips.X, UnitTypeEnum.Twip, unitType, dpiXMeasure, dpiXMeasure),
					Utils.ConvertUnits(measuredRectTwips.Y, UnitTypeEnum.Twip, unitType, dpiYMeasure, dpiYMeasure),
					Utils.ConvertUnits(measuredRectTwips.Width, UnitTypeEnum.Twip, unitType, dpiXMeasure, dpiXMeasure),
					Utils.ConvertUnits(measuredRectTwips.Height, UnitTypeEnum.Twip, unitType, dpiYMeasure, dpiYMeasure)),
				FittedCharsCount = fittedCharsCount,
				AllCharsFitted = allCharsFitted
			};
		}

		/// <summary>
		/// DC overload of Draw; the DPI is read from measureDc when one is given, otherwise the
		/// screen DPI is used.
		/// </summary>
		public MeasureInfo Draw(IntPtr drawDc, IntPtr measureDc, Rectangle boundsRect, UnitTypeEnum unitType, int startIndex, int length)
		{
            float dpiXMeasure = (measureDc == IntPtr.Zero) ? GraphicsUtils.ScreenDpiX : GraphicsUtils.GetDcDpiX(measureDc);
            float dpiYMeasure = (measureDc == IntPtr.Zero) ? GraphicsUtils.ScreenDpiY : GraphicsUtils.GetDcDpiY(measureDc);

            Rectangle boundsRectTwips = new Rectangle(
				Utils.Round(Utils.ConvertUnits(boundsRect.Left, unitType, UnitTypeEnum.Twip, dpiXMeasure, dpiXMeasure)),
				Utils.Round(Utils.ConvertUnits(boundsRect.Top, unitType, UnitTypeEnum.Twip, dpiYMeasure, dpiYMeasure)),
				Utils.Round(Utils.ConvertUnits(boundsRect.Width, unitType, UnitTypeEnum.Twip, dpiXMeasure, dpiXMeasure)),
				Utils.Round(Utils.ConvertUnits(boundsRect.Height, unitType, UnitTypeEnum.Twip, dpiYMeasure, dpiYMeasure)));


			Rectangle measuredRectTwips = new Rectangle();
            int fittedCharsCount = 0;
			bool allCharsFitted = false;

			PerformDrawOrMeasure(drawDc, measureDc, boundsRectTwips, startIndex, length, true, ref measuredRectTwips, ref fittedCharsCount, ref allCharsFitted);

			return new MeasureInfo
			{
				BoundsRect = new RectangleD(
					Utils.ConvertUnits(measuredRectTwips.X, UnitTypeEnum.Twip, unitType, dpiXMeasure, dpiXMeasure),
					Utils.ConvertUnits(measuredRectTwips.Y, UnitTypeEnum.Twip, unitType, dpiYMeasure, dpiYMeasure),
					Utils.ConvertUnits(measuredRectTwips.Width, UnitTypeEnum.Twip, unitType, dpiXMeasure, dpiXMeasure),
					Utils.ConvertUnits(measuredRectTwips.Height, UnitTypeEnum.Twip, unitType, dpiYMeasure, dpiYMeasure)),
				FittedCharsCount = fittedCharsCount,
				AllCharsFitted = allCharsFitted
			};
		}

		/// <summary>
		/// The file is opened read-only, allows other readers, and is closed after loading.
		/// </summary>
		public void Load(string fileName, RichTextBoxStreamType streamType)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				Load(stream, streamType);
		}

		/// <summary>
		/// Maps the stream type to SF flags, treating unknown types as plain text. The caller's
		/// stream is borrowed: it is read from its current position, is neither rewound nor
		/// disposed, and the field is cleared in finally.
		/// </summary>
		public void Load(Stream stream, RichTextBoxStreamType streamType)
		{
			Win32.EDITSTREAM streamInfo = new Win32.EDITSTREAM();
			uint flags;
			switch (streamType)
			{
				case RichTextBoxStreamType.PlainText: flags = Win32.SF.TEXT; break;
				case RichTextBoxStreamType.RichNoOleObjs: flags = Win32.SF.RTFNOOBJS; break;
				case RichTextBoxStreamType.RichText: flags = Win32.SF.RTF; break;
                case RichTextBoxStreamType.UnicodePlainText: flags = 0x11; break; // SF_TEXT | SF_UNICODE
				default: flags = Win32.SF.TEXT; break;
			}

			_readWriteStream = stream;
			try
			{
				streamInfo.callback = new Win32.EditStreamCallbackProc(SetRtfCallback);
				Win32.SendMessage(_rtfHwnd, (int)Win32.EM.STREAMIN, (IntPtr)flags, streamInfo);
			}
			finally
			{
				_readWriteStream = null;
			}

			string s = GetText();
            _textLength = s.Length;
        }

		/// <summary>
		/// Streams the source window's RTF out into a memory stream through this instance's
		/// callback, rewinds it and streams it into this window. The text length and the
		/// URL-detection setting are then copied as well.
		/// </summary>
		public void CopyFrom(C1RichText source)
		{
			Win32.EDITSTREAM streamInfo = new Win32.EDITSTREAM();
			using (_readWriteStream = new MemoryStream())
			{
				streamInfo.callback = new Win32.EditStreamCallbackProc(GetRtfCallback);
				Win32.SendMessage(source.Handle, (int)Win32.EM.STREAMOUT, (IntPtr)Win32.SF.RTF, streamInfo);
				_readWriteStream.Position = 0;
				streamInfo.callback = new Win32.EditStreamCallbackProc(SetRtfCallback);
				Win32.SendMessage(_rtfHwnd, (int)Win32.EM.STREAMIN, (IntPtr)Win32.SF.RTF, streamInfo);
			}
			_textLength = GetText().Length;
            DetectUrls = source.DetectUrls;
		}

		/// <summary>
		/// A length of -1 is passed straight through as the end, which EM_SETSEL treats as the end
		/// of the text; start 4 with length 3 selects 4 to 7.
		/// </summary>
		public void SetSelection(int selectionStart, int selectionLength)
		{
			if (selectionLength == -1)
				Win32.SendMessage(_rtfHwnd, (int)Win32.EM.SETSEL, (IntPtr)selectionStart, (IntPtr)selectionLength);
			else
				Win32.SendMessage(_rtfHwnd, (int)Win32.EM.SETSEL, (IntPtr)selectionStart, (IntPtr)(selectionStart + selectionLength));
		}
		
		/// <summary>
		/// Reads and updates only the WS_EX_TRANSPARENT bit, keeping the other extended style bits.
		/// </summary>
		public bool Transparent
		{
			get
			{
			    int flag = Win32.GetWindowLong(_rtfHwnd, (int)Win32.GWL.EXSTYLE);
				return ((flag & (int)Win32.WS_EX.TRANSPARENT) != 0);
			}
			set
			{
			    int flag = Win32.GetWindowLong(_rtfHwnd, (int)Win32.GWL.EXSTYLE);
				if (value)
					Win32.SetWindowLong(_rtfHwnd, (int)Win32.GWL.EXSTYLE, flag | (int)Win32.WS_EX.TRANSPARENT);
				else
					Win32.SetWindowLong(_rtfHwnd, (int)Win32.GWL.EXSTYLE, flag & ~(int)Win32.WS_EX.TRANSPARENT);
			}
		}

        /// <summary>
        /// The value cached by the last load, not a query to the window.
        /// </summary>
        public int TextLength
        {
            get
            {
                return _textLength;
            }
        }

		/// <summary>
		/// Unlike TextLength, this value is queried from the window on every read.
		/// </summary>
		public bool DetectUrls
		{
			get
			{
				return Win32.SendMessage(_rtfHwnd, (int)Win32.EM.GETAUTOURLDETECT, IntPtr.Zero, IntPtr.Zero) != IntPtr.Zero;
			}
			set
			{
				Win32.SendMessage(_rtfHwnd, (int)Win32.EM.AUTOURLDETECT, (IntPtr)(value ? 1 : 0), IntPtr.Zero);
			}
		}

		public IntPtr Handle
		{
			get {return _rtfHwnd;}
		}

		/// <summary>
		/// Set by each streaming method just before EM_STREAMIN or EM_STREAMOUT and read by the
		/// callbacks, so it only has meaning during one of those calls.
		/// </summary>
		private Stream _readWriteStream;
        private int _textLength;

		/// <summary>
		/// BoundsRect is in the caller's units; FittedCharsCount counts from the start index.
		/// </summary>
		public struct MeasureInfo
		{
			public RectangleD BoundsRect;
			public int FittedCharsCount;
			public bool AllCharsFitted;
		}

        /// <summary>
        /// Only GetNewStorage does real work, giving the control storage for embedded OLE objects.
        /// The query methods return S_OK, so insertions and data are accepted; the rest return
        /// E_NOTIMPL.
        /// </summary>
        private class RichEditOleCallback : IRichEditOleCallback
        {
            public int GetNewStorage(out IntPtr stg)
            {
                IntPtr plkbyt = IntPtr.Zero;

                // create ILockBytes
                stg = IntPtr.Zero;
                // The ILockBytes is backed by memory the call allocates and frees on final
                // release; the docfile is built on it, and the local reference is then released.
                Win32.CreateILockBytesOnHGlobal(IntPtr.Zero, true, ref plkbyt);
                Win32.STGM grfMode = Win32.STGM.DIRECT | Win32.STGM.CREATE | Win32.STGM.READWRITE | Win32.STGM.SHARE_EXCLUSIVE;
                Win32.StgCreateDocfileOnILockBytes(plkbyt, grfMode, 0, ref stg);
                Marshal.Release(plkbyt);

                return Win32.S_OK;
            }

            public int GetInPlaceContext(IntPtr frame, IntPtr doc, IntPtr lpFrameInfo)
            {
                return Win32.E_NOTIMPL;
            }

            public int ShowContainerUI(int fShow)
            {
                return Win32.E_NOTIMPL;
            }

            public int QueryInsertObject(ref Guid lpclsid, IntPtr lpstg, int cp)
            {
                return Win32.S_OK;
            }

            public int DeleteObject(IntPtr lpoleobj)
            {
                return Win32.S_OK;
            }

            public int QueryAcceptData(IntPtr lpdataobj, IntPtr lpcfFormat, int reco, int fReally, IntPtr hMetaPict)
            {
                return Win32.S_OK;
            }

            public int ContextSensitiveHelp(int fEnterMode)
            {
                return Win32.S_OK;
            }

            public int GetClipboardData(IntPtr lpchrg, int reco, IntPtr lplpdataobj)
            {
                return Win32.E_NOTIMPL;
            }

            public int GetDragDropEffect(bool fDrag, int grfKeyState, ref int pdwEffect)
            {
                return Win32.E_NOTIMPL;
            }

            public int GetContextMenu(short seltype, IntPtr lpoleobj, IntPtr lpchrg, out IntPtr hmenu)
            {
                hmenu = IntPtr.Zero;
                return Win32.E_NOTIMPL;
            }
        }

        #region RichEditOleCallback
        /// <summary>
        /// COM interface bound to IRichEditOleCallback; PreserveSig returns HRESULTs as ints
        /// instead of throwing. Methods map to the vtable by their order, so they must not be
        /// reordered.
        /// </summary>
        [ComImportAttribute()]
        [GuidAttribute("00020D03-0000-0000-C000-000000000046")]
        [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IRichEditOleCallback
        {
            [PreserveSig]
            int GetNewStorage(out IntPtr stg);
            [PreserveSig]
            int GetInPlaceContext(
                IntPtr frame,
                IntPtr doc,
                IntPtr lpFrameInfo);

            [PreserveSig]
            int ShowContainerUI(
                int fShow);

            [PreserveSig]
            int QueryInsertObject(
                ref Guid lpclsid,
                IntPtr lpstg,
                int cp);

            [PreserveSig]
            int DeleteObject(
                IntPtr lpoleobj);

            [PreserveSig]
            int QueryAcceptData(
                IntPtr lpdataobj,
                IntPtr lpcfFormat,
                int reco,
                int fReally,
                IntPtr hMetaPict);

            [PreserveSig]
            int ContextSensitiveHelp(
                int fEnterMode);

            [PreserveSig]
            int GetClipboardData(
                IntPtr lpchrg,
                int reco,
                IntPtr lplpdataobj);

            [PreserveSig]
            int GetDragDropEffect(
                bool fDrag,
                int grfKeyState,
                ref int pdwEffect);

            [PreserveSig]
            int GetContextMenu(
                short seltype,
                IntPtr lpoleobj,
                IntPtr lpchrg,
                out IntPtr hmenu);
        }
        #endregion
    }
}
