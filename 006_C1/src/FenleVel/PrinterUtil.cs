/*
 * Queries Windows printer drivers through Win32 spooler and GDI calls for details that
 * PrinterSettings does not expose. The printer search lists printer names, either from
 * EnumPrinters or from PrinterSettings.InstalledPrinters. It then opens an information context for
 * each one with CreatePrinterIC, checks its raster capabilities and DPI, and picks a printer by
 * the minimum-DPI rule. GetPrinterParams opens a printer and reads its default DEVMODE using a
 * size-then-fill pair of calls. It falls back to GetPrinterPaperSize when the paper code is not a
 * known PaperKind. Unmanaged buffers come from the COM task allocator, and DCs, handles and
 * buffers are freed in finally blocks or right after their last use.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using C1.Util.Win;
using System.Collections;
using Win32 = C1.Util.Win.Win32;
using System.ComponentModel;

namespace C1.FenleVel
{
    /// <summary>
    /// Provides access to specific printer settings, not available via the PrinterSettings class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class PrinterUtil
    {
        /// <summary>
        /// Calls EnumPrinters twice: first with no buffer to learn the byte count, then into a
        /// buffer of that size. It reads the name pointer at the start of each fixed-size record.
        /// It returns null rather than an empty list when no bytes are needed, when the second call
        /// fails, or when the count is zero.
        /// </summary>
        static List<string> GetPrinters(int mask)
        {
            int flags;
            int structSize;
            // structSize is the stride between records and must match the record layout selected
            // by flags, or names are read from the wrong offsets. On 64-bit NT it is 8*2+4+4 = 24,
            // with four padding bytes after the Int32; on 32-bit NT it is 4*2+4 = 12; on other
            // 32-bit platforms it is 4*2+4*3 = 20.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                flags = 4;
                if (IntPtr.Size == 8) structSize = IntPtr.Size * 2 + Marshal.SizeOf(typeof(Int32)) + 4;
	    		else structSize = IntPtr.Size * 2 + Marshal.SizeOf(typeof(Int32));
            }
            else
            {
                flags = 5;
                structSize = IntPtr.Size * 2 + Marshal.SizeOf(typeof(Int32)) * 3;
            }
            IntPtr pInfos = IntPtr.Zero;
            try
            {
                Int32 cbBuf;
                Int32 count;
                // This sizing call passes an empty buffer, so only the reported cbBuf is used and
                // its return value is ignored.
                Win32.EnumPrinters(mask, null, flags, IntPtr.Zero, 0, out cbBuf, out count);
                if (cbBuf <= 0) return null;

                pInfos = Marshal.AllocCoTaskMem(cbBuf);
                if (!Win32.EnumPrinters(mask, null, flags, pInfos, cbBuf, out cbBuf, out count))
                    return null;
                if (count <= 0) return null;

                List<string> printers = new List<string>();

                for (int i = 0; i < count; i++)
                {
                    // The name strings are stored inside the same buffer, so PtrToStringAuto
                    // copies them into managed strings before the finally block frees pInfos.
                    IntPtr pString = Marshal.ReadIntPtr(pInfos + i * structSize); //first field is LPTSTR
                    printers.Add(Marshal.PtrToStringAuto(pString));
                }
                return printers;
            }
            finally
            {
                // FreeCoTaskMem ignores IntPtr.Zero, so the early returns that happen before
                // allocation pass through here without harm.
                Marshal.FreeCoTaskMem(pInfos);
            }
        }

        // find acceptable printer, according to specified DPI requirement:
        // choose the printer with the highest printout resolution and 
        // no less than minimum requested resolution (except case when minDpi = 0)
        // To be eligible printer should have 1:1 DPI proportion
        private static string FindBestPrinter(IEnumerable printers, float minDpi, out float bestPrinterDpi)
        {
            // When minDpi is nonzero, the first eligible printer whose DPI reaches minDpi is taken
            // and the loop stops, so enumeration order decides the result. When minDpi is 0, the
            // largest square DPI is kept. Example with printers at 300x300, 600x600 and 1200x600:
            // minDpi 0 yields 600, while minDpi 200 yields 300.
            string bestPrinterName = null;
            bestPrinterDpi = 0;
            if (printers == null) return null;
            try
            {
                foreach (string printerName in printers)
                {
                    IntPtr hdcPrinter = CreatePrinterIC(printerName);
                    if(hdcPrinter == IntPtr.Zero) continue;
                    {
                        int rast = Win32.GetDeviceCaps(hdcPrinter, Win32.RASTERCAPS);
                        // The DC is deleted before continue so that skipped printers do not keep
                        // their information context open.
                        if ((rast & Win32.RC_BITBLT) == 0)  //only printers supporting BitBlt are eligible
                        {
                            Win32.DeleteDC(hdcPrinter);
                            continue;
                        }
                        PointF dpi = GetDcDpi(hdcPrinter);
                        Win32.DeleteDC(hdcPrinter);

                        // PointF.Empty means the DPI could not be read and both values are 0.
                        // Non-square resolutions are excluded, and the strict comparison means a
                        // tie keeps the earlier printer.
                        if (dpi != PointF.Empty && dpi.X == dpi.Y && dpi.X > bestPrinterDpi)
                        {							
                            if (minDpi == 0 || dpi.X >= minDpi)
                            {
                                bestPrinterName = printerName;
                                bestPrinterDpi = dpi.X;
                                if (minDpi != 0)
                                    break;
                            }
                        } 
                    }
                }
            } catch 
            {
                // Any exception thrown during the enumeration or the GDI calls discards a partial
                // result, so the caller sees null and 0 instead of a half-searched winner.
                bestPrinterName = null;
                bestPrinterDpi = 0;
            }
            return bestPrinterName;
        }

        // try to read paper size from printer
        private static bool GetPrinterPaperSize(string printerName, IntPtr printerHandle, IntPtr devMode, int paperSize, ref PaperKind paperKind, ref int paperHeight, ref int paperWidth)
        {
            int cbNeeded = 0;
            // This sizing call for level-2 printer information only fills cbNeeded; a result of
            // zero means the information is unavailable.
            Win32.GetPrinter(printerHandle, 2, IntPtr.Zero, 0, ref cbNeeded);
            if (cbNeeded == 0) return false;

            IntPtr pAddr = Marshal.AllocCoTaskMem(cbNeeded);
            try
            {
                if (!Win32.GetPrinter(printerHandle, 2, pAddr, cbNeeded, ref cbNeeded))
                    return false;

                Win32.PRINTER_INFO_2 printerInfo = new Win32.PRINTER_INFO_2();
                // The copied record holds pointers into pAddr, so the port name is read while
                // pAddr is still allocated.
                Marshal.PtrToStructure(pAddr, printerInfo);

                string portName = Marshal.PtrToStringAuto(printerInfo.pPortName);
                // The returned count sizes both arrays: 2 bytes per paper code and 8 bytes per
                // size entry, which holds two Int32 values.
                int count = Win32.DeviceCapabilities(printerName, portName, Win32.PAGE_CODES,
                                     IntPtr.Zero, devMode);
                if (count <= 0) return false;
                IntPtr pCodes = Marshal.AllocCoTaskMem(count * 2);
                IntPtr pPapers = Marshal.AllocCoTaskMem(count * 8);

                try
                {
                    Win32.DeviceCapabilities(printerName, portName, Win32.PAGE_CODES,
                                             pCodes, devMode);
                    Win32.DeviceCapabilities(printerName, portName, Win32.PAGE_SIZES,
                                             pPapers, devMode);
                    // Codes and sizes are parallel arrays. For a match at i = 3, the width is read
                    // at byte offset 24 and the height at offset 28.
                    for (int i = 0; i < count; i++)
                    {
                        int paperCode = Marshal.ReadInt16(pCodes, i * 2);
                        if (paperCode == paperSize)
                        {
                            paperWidth = Marshal.ReadInt32(pPapers, i * 8);
                            paperHeight = Marshal.ReadInt32(pPapers, i * 8 + 4);
                            return true;
                        }
                    }
                }
                finally
                {
                    Marshal.FreeCoTaskMem(pCodes);
                    Marshal.FreeCoTaskMem(pPapers);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(pAddr);
            }
            // Reached when paperSize is not among the codes the driver reports; in that case
            // paperWidth and paperHeight are left unchanged.
            return false;
        }

        // get parameters for printerName printer:
        // paperKind, height, width and landscape
        internal static bool GetPrinterParams(string printerName, 
            ref bool color, ref PaperKind paperKind, ref int paperHeight, ref int paperWidth, ref bool landscape)
        {
            // Returns true after filling the outputs from the printer's DEVMODE. It returns false
            // when OpenPrinter fails or DocumentProperties reports a non-positive size, and the
            // outputs then keep the values the caller passed in.
            IntPtr hPrinter = IntPtr.Zero;
            IntPtr pDevMode = IntPtr.Zero;
            try
            {
                if (Win32.OpenPrinter(printerName, ref hPrinter, IntPtr.Zero))
                {
                    // With a mode of 0, DocumentProperties returns the full buffer size, which
                    // includes driver-private data beyond the public DEVMODE fields. That is why
                    // the allocation uses this size.
                    int structSize = Win32.DocumentProperties(IntPtr.Zero, hPrinter,
                                                   printerName, IntPtr.Zero, IntPtr.Zero, 0);
                    if (structSize > 0)
                    {
                        pDevMode = Marshal.AllocCoTaskMem(structSize);
                        structSize = Win32.DocumentProperties(IntPtr.Zero, hPrinter,
                                                   printerName, pDevMode, IntPtr.Zero, Win32.DM_OUT_BUFFER);
                        if (structSize > 0)
                        {
                            Win32.DEVMODE devMode = new Win32.DEVMODE();
                            Marshal.PtrToStructure(pDevMode, devMode);

                            // A DEVMODE field is trusted only when its dmFields bit is set;
                            // otherwise color and landscape become false.
                            color = (devMode.dmFields & Win32.DM_COLOR) != 0 && devMode.dmColor == Win32.DMCOLOR_COLOR;
                            landscape = (devMode.dmFields & Win32.DM_ORIENTATION) != 0 && devMode.dmOrientation == Win32.DMORIENT_LANDSCAPE;

                            if ((devMode.dmFields & Win32.DM_PAPERSIZE) == 0)
                            { //printer doesn't define papersize....
                                paperKind = PaperKind.Custom;
                                paperHeight = devMode.dmPaperLength;
                                paperWidth = devMode.dmPaperWidth;
                            }
                            else if (C1PageSettings.PaperByKind((PaperKind)devMode.dmPaperSize) == null)
                            {//paper size unknown, read it from the printer
                                // This call's result becomes the method's result. The finally
                                // block still closes hPrinter and frees pDevMode after
                                // GetPrinterPaperSize has used them.
                                return GetPrinterPaperSize(printerName, hPrinter, pDevMode, devMode.dmPaperSize, ref paperKind, ref paperHeight, ref paperWidth);
                            }
                            else
                            { //standard paper size
                                paperKind = (PaperKind)devMode.dmPaperSize;
                                // A value of -1 tells the caller to take the dimensions from the
                                // paper kind rather than from the printer.
                                paperHeight = -1;
                                paperWidth = -1;
                            }

                            return true;
                        }
                    }
                }
                return false;
            }
            finally
            {
                // Runs on every return path, including the return inside the unknown-paper branch.
                if (hPrinter != IntPtr.Zero) Win32.ClosePrinter(hPrinter);
                if (pDevMode != IntPtr.Zero) Marshal.FreeCoTaskMem(pDevMode);
            }
        }

        /// <summary>
        /// Create DC for printer printerName
        /// </summary>
        /// <param name="printerName"></param>
        /// <returns></returns>
        public static IntPtr CreatePrinterIC(string printerName)
        {
			// Returns IntPtr.Zero when no information context can be created; otherwise the caller
			// must release the handle with DeleteDC. CreateIC runs inside a Win32.FixFpu using
			// scope, which is disposed as the return leaves it.
			using(new Win32.FixFpu())
				return Win32.CreateIC("WINSPOOL", printerName, IntPtr.Zero, IntPtr.Zero);
        }
        /// <summary>
        /// Returns printer DPI or PointF.Empty if printer is unknown
        /// </summary>
        /// <param name="printerName"></param>
        /// <returns></returns>
        public static PointF GetPrinterDpi(string printerName)
        {
            // Reads logical pixels per inch along each axis. The finally block deletes the DC even
            // if a GetDeviceCaps call throws.
            PointF result = PointF.Empty;
            IntPtr hdc = CreatePrinterIC(printerName);
            if (hdc == IntPtr.Zero)
                return PointF.Empty;

            try
            {
                result.X = Win32.GetDeviceCaps(hdc, Win32.LOGPIXELSX);
                result.Y = Win32.GetDeviceCaps(hdc, Win32.LOGPIXELSY);
            } finally
            {
                Win32.DeleteDC(hdc);
            }
            return result;
        }

        /// <summary>
        /// Returns DPI for DC dc
        /// </summary>
        /// <param name="dc"></param>
        /// <returns></returns>
        public static PointF GetDcDpi(IntPtr dc)
        {
            // A 600x600 printer gives (600, 600). The dc is not released here because the caller
            // still owns it.
            return new PointF(
                    Win32.GetDeviceCaps(dc, Win32.LOGPIXELSX),
                    Win32.GetDeviceCaps(dc, Win32.LOGPIXELSY));
        }
        /// <summary>
        /// Check that printer printerName is valid
        /// </summary>
        /// <param name="printerName"></param>
        /// <returns></returns>
        public static bool IsPrinterValid(string printerName)
        {
            // A printer counts as valid only if an information context can be created for it; that
            // context is released at once.
            IntPtr hdc = CreatePrinterIC(printerName);
            if (hdc == IntPtr.Zero)
                return false;
            Win32.DeleteDC(hdc);
            return true;
        }

        /// <summary>
        /// Find nearest printer
        /// </summary>
        /// <param name="minDpi">minimal requested DPI</param>
        /// <param name="bestPrinterDpi">printer DPI</param>
        /// <returns></returns>
        public static string FindBestPrinter(float minDpi, out float bestPrinterDpi)
        {
            // PlatformID values below Win32NT use the framework's installed-printer list. All
            // other values search the spooler's local printers first, then its connections only if
            // no local printer qualified. The second search overwrites bestPrinterDpi through its
            // out parameter.
            if (Environment.OSVersion.Platform < PlatformID.Win32NT)
            {
                return FindBestPrinter(PrinterSettings.InstalledPrinters, minDpi, out bestPrinterDpi);
            }
            else 
            {
                string printerName = FindBestPrinter(GetPrinters(Win32.PRINTER_ENUM_LOCAL), minDpi, out bestPrinterDpi);
                if (printerName != null) return printerName;
                return FindBestPrinter(GetPrinters(Win32.PRINTER_ENUM_CONNECTIONS), minDpi, out bestPrinterDpi);
            }
        }
        /// <summary>
        /// Find nearest printer
        /// </summary>
        /// <param name="minDpi">minimal requested DPI</param>
        /// <returns>Printer name</returns>
        public static string FindBestPrinter(float minDpi)
        {
            // Same search, with the matched DPI discarded.
            float dpi;
            return FindBestPrinter(minDpi, out dpi);
        }
    }
}
