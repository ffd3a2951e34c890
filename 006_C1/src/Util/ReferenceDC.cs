using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;

namespace C1.Util
{
	/// <summary>
	/// The reference device that metafiles are recorded against and lengths are measured on: the
	/// default printer, obtained through the .NET printing support (for high resolution), or the
	/// screen. When no printer can be used the screen is taken.
	/// </summary>
	internal class ReferenceDC : IDisposable
	{
		private Graphics _graphics;
		private IntPtr _hdc;
		private Point _dpi;

		/// <summary>
		/// Initializes a reference device on the default printer (or the screen without one).
		/// </summary>
		public ReferenceDC()
			: this(true)
		{
		}

		/// <summary>
		/// Initializes a reference device on the default printer when usePrinterResolution is set
		/// and a printer can be used, else on the screen.
		/// </summary>
		public ReferenceDC(bool usePrinterResolution)
		{
			if (usePrinterResolution)
			{
				try
				{
					PrinterSettings settings = new PrinterSettings();
					if (settings.IsValid)
						_graphics = settings.CreateMeasurementGraphics();
				}
				catch (Exception)
				{
					_graphics = null;
				}
			}
			if (_graphics == null)
				_graphics = Graphics.FromHwnd(IntPtr.Zero);
			_dpi = new Point((int)Math.Round(_graphics.DpiX), (int)Math.Round(_graphics.DpiY));
			_hdc = _graphics.GetHdc();
		}

		/// <summary>
		/// Gets the device context handle.
		/// </summary>
		public IntPtr Hdc
		{
			get { return _hdc; }
		}

		/// <summary>
		/// Gets the horizontal (X) and vertical (Y) resolution of the device.
		/// </summary>
		public Point Dpi
		{
			get { return _dpi; }
		}

		/// <summary>
		/// Records a new metafile into stream, with this device as its reference.
		/// </summary>
		public Metafile CreateMetafile(Stream stream, Size size, MetafileFrameUnit frameUnit, EmfType emfType)
		{
			return new Metafile(stream, _hdc, new Rectangle(Point.Empty, size), frameUnit, emfType);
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
