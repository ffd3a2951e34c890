/*
 * Records each page of a PrintDocument as an enhanced metafile in a list supplied by the caller,
 * so no printer output is produced. MakePageImageList swaps this controller in, calls Print and
 * then puts the previous controller back. Print then drives OnStartPrint, OnStartPage and
 * OnEndPage for each page, and finally OnEndPrint. OnStartPrint picks one reference device context
 * for the whole job, with its DPI and physical offset. That context is a printer information
 * context if PrinterUtil finds a printer, otherwise the screen DC, and every page metafile is
 * created against it until OnEndPrint releases it.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Util.Win;

namespace C1.FenleVel
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class C1PrintController : PreviewPrintController
	{
		/// <summary>
		/// Receives each finished page metafile in print order; it is cleared at the start of every
		/// job.
		/// </summary>
		private IList		_pages; 
		private Metafile	_currentPage;
		private Graphics	_g;
		private bool		_adjustForPrinterPhysicalOffset;
		/// <summary>
		/// Shared by every page of a job and valid only between OnStartPrint and OnEndPrint.
		/// </summary>
		private IntPtr		_refDC = IntPtr.Zero;
		/// <summary>
		/// Printer physical offset in device pixels; it is zero for the screen fallback or when
		/// offsets are not adjusted.
		/// </summary>
		private Point		_refOffset = Point.Empty;
		private PointF		_refDpi = PointF.Empty;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1PrintController(IList pages, bool adjustForPrinterPhysicalOffset)
		{
			_adjustForPrinterPhysicalOffset = adjustForPrinterPhysicalOffset;
			_pages = pages;
			 
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void OnStartPrint(PrintDocument document,PrintEventArgs e)
		{
			try
			{
				base.OnStartPrint (document, e);
			} catch {}
			// Clearing here means the list holds only the pages of the current job.
			_pages.Clear();

			_refDC = CreateBestReferenceDC(ref _refOffset, ref _refDpi);
			if (!_adjustForPrinterPhysicalOffset)
				_refOffset = Point.Empty;
		}

		[DllImport("user32.dll")]
		private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void OnEndPrint(PrintDocument document,PrintEventArgs e)
		{
			// A screen DC from GetDC is released; a printer information context is deleted.
			if (ReleaseDC(IntPtr.Zero, _refDC) == 0)
				Win32.DeleteDC(_refDC);
			_refDC = IntPtr.Zero;
			base.OnEndPrint (document, e);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Graphics OnStartPage(PrintDocument document,PrintPageEventArgs e)
		{
			// PageBounds is in hundredths of an inch, so it is divided by 100 and multiplied by
			// DPI to get pixels, e.g. a width of 850 at 300 DPI gives 2550.
			RectangleF bounds = new RectangleF(0, 0, e.PageBounds.Width/100.0f*_refDpi.X, e.PageBounds.Height/100.0f*_refDpi.Y);
			// With an offset of (50,50), the frame starts at (-50,-50), so the unprintable margin
			// is left out of the page origin.
			bounds.Offset(-_refOffset.X, -_refOffset.Y);

			_currentPage = new Metafile(_refDC, bounds, MetafileFrameUnit.Pixel, EmfType.EmfOnly);
			_g = Graphics.FromImage(_currentPage);
			return _g;
		}

		bool OffsetCallback(EmfPlusRecordType recordType, int flags, int dataSize, IntPtr data, PlayRecordCallback callbackData)
		{
			byte[] dataArray = new byte[dataSize];
			if (dataSize != 0)
				Marshal.Copy(data, dataArray, 0, dataSize);
			_currentPage.PlayRecord(recordType, flags, dataSize, dataArray);
			return true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void OnEndPage(PrintDocument document, PrintPageEventArgs e)
		{
			// Disposing the Graphics ends recording, so this must happen before the metafile is
			// stored.
			_g.Dispose();

			_pages.Add(_currentPage);
			_currentPage = null;
			// Lets the UI process pending messages between pages.
			Application.DoEvents();
		}

		
		private static IntPtr CreateBestReferenceDC(ref Point printerPhysicalOffset, ref PointF dpi)
		{
			IntPtr refDC;

			string printerName = PrinterUtil.FindBestPrinter(300);
			// An empty name means no printer was found, so the code falls through to the screen
			// DC.
			if (printerName != string.Empty)
			{
				refDC = PrinterUtil.CreatePrinterIC(printerName);
				if (refDC != IntPtr.Zero)
				{
					printerPhysicalOffset.X = Win32.GetDeviceCaps(refDC, Win32.GetDeviceCapsArrayIndex.PHYSICALOFFSETX);
					printerPhysicalOffset.Y = Win32.GetDeviceCaps(refDC, Win32.GetDeviceCapsArrayIndex.PHYSICALOFFSETY);

					dpi.X = Win32.GetDeviceCaps(refDC, Win32.GetDeviceCapsArrayIndex.LOGPIXELSX);
					dpi.Y = Win32.GetDeviceCaps(refDC, Win32.GetDeviceCapsArrayIndex.LOGPIXELSY);
					return refDC;
				}
			}

			// Fallback: no offset, screen DPI, and the screen DC, which OnEndPrint frees with
			// ReleaseDC.
			printerPhysicalOffset = Point.Empty;
			dpi.X = GraphicsUtils.ScreenDpiX ;
			dpi.Y = GraphicsUtils.ScreenDpiY;
			
			refDC = Win32.GetDC(IntPtr.Zero);
			return refDC;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ArrayList MakePageImageList(PrintDocument doc)
		{
			ArrayList list = new ArrayList();
			// Physical offsets are kept only when the document also implements IBindingList.
			bool adjustOffsets = doc is IBindingList;

			PrintController controller = new C1PrintController(list, adjustOffsets);
			PrintController prevPrintController = doc.PrintController;
			doc.PrintController = controller;
			doc.Print();
			doc.PrintController = prevPrintController;
			return list;
		}


	}
}
