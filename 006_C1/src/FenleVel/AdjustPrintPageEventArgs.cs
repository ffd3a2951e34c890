using System.Drawing;
using System.Drawing.Printing;

namespace C1.FenleVel
{
	/// <summary>
	/// Provides information necessary to adjust the current page or to adjust the printable area.
	/// </summary>
	public class AdjustPrintPageEventArgs
	{
		/// <summary>
		/// Holds what the AdjustPrintPage handler sees and may change; only PrintableArea and
		/// Handled are writable.
		/// </summary>
		bool _handled;
		C1PrintManager _printManager;
		Image _pageImage;
		PrintPageEventArgs _printPageEventArgs;
		RectangleF _printableArea = RectangleF.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdjustPrintPageEventArgs"/> class.
		/// </summary>
		public AdjustPrintPageEventArgs()
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdjustPrintPageEventArgs"/> class.
		/// </summary>
		/// <param name="printManager">A <see cref="C1PrintManager"/> performing the print operation.</param>
		/// <param name="pageImage">An <see cref="Image"/> containing the page being printed.</param>
		/// <param name="printableArea">The printable area for the page image.</param>
		/// <param name="printPageEventArgs">A <see cref="PrintPageEventArgs"/> object used by <see cref="PrintManager"/> for printing.</param>
		public AdjustPrintPageEventArgs(C1PrintManager printManager, Image pageImage, RectangleF printableArea, PrintPageEventArgs printPageEventArgs)
		{
			_printManager = printManager;
			_pageImage = pageImage;
			_printPageEventArgs = printPageEventArgs;
			// The print manager reads PrintableArea back after the handler returns, so a changed
			// value applies to this page's drawing and bounds.
			_printableArea = printableArea;
		}

		/// <summary>
		/// A <see cref="C1PrintManager"/> performing the print operation.
		/// </summary>
		public C1PrintManager PrintManager
		{
			get {
				return _printManager;
			}
		}

		/// <summary>
		/// An <see cref="Image"/> containing the metafile of the page being printed.
		/// </summary>
		public Image PageImage
		{
			// The metafile is set to null after the page prints, so handlers should not keep it
			// for later pages.
			get	{
				return _pageImage;
			}
		}

		/// <summary>
		/// A <see cref="System.Drawing.Printing.PrintPageEventArgs"/> object used by <see cref="C1PrintManager"/> for printing.
		/// </summary>
		public PrintPageEventArgs PrintPageEventArgs
		{
			get {
				return _printPageEventArgs;
			}
		}

		/// <summary>
		/// The printable area for the page image.
		/// </summary>
		public RectangleF PrintableArea
		{
			get {
				return _printableArea;
			}
			set {
				_printableArea = value;
			}
		}

		/// <summary>
		/// True if event is handled, false otherwise.
		/// Set this to true when page image is adjusted inside <see cref="C1PrintManager.AdjustPrintPage"/> event.
		/// </summary>
		public bool Handled
		{
			// Stays false unless a handler sets it; false means the print manager still draws the
			// page itself.
			get {
				return _handled;
			}
			set {
				_handled = value;
			}
		}
	}
}
