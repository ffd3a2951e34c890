using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;

namespace C1.Util
{
	/// <summary>
	/// A device context that text is measured and metafiles are recorded against: the default
	/// printer's when asked for and a printer is installed, else the screen's. Dispose releases it.
	/// </summary>
	internal class ReferenceDC : IDisposable
	{
		private Graphics _graphics;
		private IntPtr _hdc;
		private PointF _dpi;

		public ReferenceDC()
			: this(false)
		{
		}

		public ReferenceDC(bool usePrinter)
		{
			if (usePrinter)
			{
				PrinterSettings ps = new PrinterSettings();
				if (ps.IsValid)
					_graphics = ps.CreateMeasurementGraphics();
			}
			if (_graphics == null)
				_graphics = Graphics.FromHwnd(IntPtr.Zero);
			_dpi = new PointF(_graphics.DpiX, _graphics.DpiY);
			_hdc = _graphics.GetHdc();
		}

		/// <summary>
		/// The device context handle.
		/// </summary>
		public IntPtr Hdc
		{
			get { return _hdc; }
		}

		/// <summary>
		/// Horizontal (X) and vertical (Y) resolution of the device, in dots per inch.
		/// </summary>
		public PointF Dpi
		{
			get { return _dpi; }
		}

		/// <summary>
		/// Creates a metafile of the given size recorded against this device into the stream.
		/// </summary>
		public Metafile CreateMetafile(Stream stream, Size size, MetafileFrameUnit unit, EmfType type)
		{
			return new Metafile(stream, _hdc, new Rectangle(Point.Empty, size), unit, type);
		}

		public void Dispose()
		{
			if (_graphics != null)
			{
				_graphics.ReleaseHdc(_hdc);
				_graphics.Dispose();
				_graphics = null;
				_hdc = IntPtr.Zero;
			}
		}
	}
}
