using System;
using System.Drawing;
using System.ComponentModel;

using C1.FenleVel.Localization;

namespace C1.FenleVel
{
	/// <summary>
	/// Defines options for printing <see cref="C1PrintDocument"/> document.
	/// </summary>
	[ToolboxItem(false)]
	public class C1PrintOptions : INotifyPropertyChanged, IComponent, IDisposable
	{
#pragma warning disable 1591
		/// <summary>
		/// These constants mirror the field initializers and DefaultValue attributes below; all
		/// three must change together.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const bool def_autoPaperSource = false;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const PageScalingEnum def_pageScaling = PageScalingEnum.ReduceToPaper;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const bool def_centerPage = true;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const bool def_autoRotate = true;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const bool def_printAsBitmap = false;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const bool def_drawPrintableAreaBounds = false;
#pragma warning restore 1591

		/// <summary>
		/// Site and Disposed are implemented only to satisfy IComponent so the options can be
		/// edited as a component.
		/// </summary>
		private ISite _site;
		private EventHandler _disposedHandlers;
		bool _autoPaperSource = false;
		bool _printAsBitmap = false;
		bool _drawPrintableAreaBounds = false;
		Pen _printableAreaBoundsPen = null;
		private event PropertyChangedEventHandler _propertyChangedEvent;

		private event EventHandler _disposed
		{
			add { _disposedHandlers += value; }
			remove { _disposedHandlers -= value; }
		}

		event EventHandler IComponent.Disposed
		{
			add { _disposedHandlers += value; }
			remove { _disposedHandlers -= value; }
		}

		ISite IComponent.Site
		{
			get {
				return _site;
			}
			set {
				_site = value;
			}
		}

		/// <summary>
		/// Dispose only raises Disposed; the pen in PrintableAreaBoundsPen is not disposed here.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (_disposedHandlers != null ) {
				_disposedHandlers(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _propertyChangedEvent += value; }
			remove { _propertyChangedEvent -= value; }
		}

		/// <summary>
		/// Every setter raises PropertyChanged, even when the new value equals the old one.
		/// </summary>
		private void _onPropertyChanged(string propName)
		{
			if (_propertyChangedEvent != null)
				_propertyChangedEvent(this, new PropertyChangedEventArgs(propName));
		}

		/// <summary>
		/// Gets or sets a value indicating whether the paper source is selected automatically.
		/// </summary>
		[C1Description(typeof(Strings),"C1PrintOptions.AutoPaperSource", "Gets or sets a value indicating whether the paper source is selected automatically."), DefaultValue(false)]
		public bool AutoPaperSource
		{
			get {
				return _autoPaperSource;
			}
			set {
				_autoPaperSource = value;
				_onPropertyChanged("AutoPaperSource");
			}
		}

		private PageScalingEnum _pageScaling = PageScalingEnum.ReduceToPaper;
		/// <summary>
		/// Gets or sets the value indicating the manner in which pages are scaled during printing.
		/// </summary>
		[C1Description(typeof(Strings),"C1PrintOptions.PageScaling", "Gets or sets the value indicating the manner in which pages are scaled during printing."), DefaultValue(PageScalingEnum.ReduceToPaper)]
		public PageScalingEnum PageScaling
		{
			get {
				return _pageScaling;
			}
			set {
				_pageScaling = value;
				_onPropertyChanged("PageScaling");
			}
		}

		private bool _centerPage = true;
		/// <summary>
		/// Gets or sets a value indicating whether the page should be centered on paper during printing.
		/// </summary>
		[C1Description(typeof(Strings),"C1PrintOptions.CenterPage", "Gets or sets a value indicating whether the page should be centered on paper during printing."), DefaultValue(true)]
		public bool CenterPage
		{
			get {
				return _centerPage;
			}
			set {
				_centerPage = value;
				_onPropertyChanged("CenterPage");
			}
		}

		private bool _autoRotate = true;
		/// <summary>
		/// Gets or sets a value indicating whether pages should be auto-rotated to better fit the paper during printing.
		/// </summary>
		[C1Description(typeof(Strings),"C1PrintOptions.AutoRotate", "Gets or sets a value indicating whether pages should be auto-rotated to better fit the paper during printing."), DefaultValue(true)]
		public bool AutoRotate
		{
			get {
				return _autoRotate;
			}
			set {
				_autoRotate = value;
				_onPropertyChanged("AutoRotate");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether page metafiles should be converted to bitmaps and clipped to printer's hard margins prior to printing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[C1Description(typeof(Strings),"C1PrintOptions.PrintAsBitmap", "Gets or sets a value indicating whether page metafiles should be converted to bitmaps and clipped to printer's hard margins prior to printing."), DefaultValue(false)]
		public bool PrintAsBitmap
		{
			get {
				return _printAsBitmap;
			}
			set {
				_printAsBitmap = value;
				_onPropertyChanged("PrintAsBitmap");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether a line is drawn around the printable area of the page.
		/// </summary>
		[C1Description(typeof(Strings),"C1PrintOptions.DrawPrintableAreaBounds", "Gets or sets a value indicating whether a line is drawn around the printable area of the page."), DefaultValue(false)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool DrawPrintableAreaBounds
		{
			get {
				return _drawPrintableAreaBounds;
			}
			set {
				_drawPrintableAreaBounds = value;
				_onPropertyChanged("DrawPrintableAreaBounds");
			}
		}

		/// <summary>
		/// Gets or sets the pen used to draw printable area bounds if DrawPrintableAreaBounds true.
		/// </summary>
		[C1Description(typeof(Strings),"C1PrintOptions.PrintableAreaBoundsPen", "Gets or sets the pen used to draw printable area bounds if DrawPrintableAreaBounds true.")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DefaultValue(null)]
		public Pen PrintableAreaBoundsPen
		{
			get {
				return _printableAreaBoundsPen;
			}
			set {
				_printableAreaBoundsPen = value;
				_onPropertyChanged("PrintableAreaBoundsPen");
			}
		}
	}
}
