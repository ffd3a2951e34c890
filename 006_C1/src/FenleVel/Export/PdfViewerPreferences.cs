using System;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Preferences about how the Viewer appears. These preferences should be used by Viewer good enough.
	/// However, if an application has its own UI for viewing documents, it also better knows how the document should appear.
	/// </summary>
	/// <remarks>
	/// When the Viewer imports document it also imports these preferences.
	/// </remarks>
	public class PdfViewerPreferences : ICloneable
	{
		#region Constants

		/// <summary>
		/// These defaults are not assigned in the constructor; a new instance starts from the enum
		/// and bool default values.
		/// </summary>
		internal const PageLayoutEnum c_DefPageLayout = PageLayoutEnum.ViewerDefault;
		internal const PageModeEnum c_DefPageMode = PageModeEnum.Automatic;
		internal const bool c_DefHideToolbar = false;
		internal const bool c_DefHideMenubar = false;
		internal const bool c_DefFitWindow = false;
		internal const bool c_DefCenterWindow = false;
		#endregion

		#region Fields
		
		PageLayoutEnum _pageLayout;
		PageModeEnum _pageMode;
		bool _hideToolbar;
		bool _hideMenubar;
		bool _fitWindow;
		bool _centerWindow;
		#endregion
	
		#region Constructors

		public PdfViewerPreferences()
		{
		}
		#endregion

		#region Internal

		/// <summary>
		/// The enums are cast by numeric value to the PDF library's enums, so both enums must keep
		/// the same member values.
		/// </summary>
		internal void CopyTo(C1.C1Pdf.PdfViewerPreferences dest)
		{
			dest.PageLayout = (C1.C1Pdf.PageLayoutEnum)_pageLayout;
			dest.PageMode = (C1.C1Pdf.PageModeEnum)_pageMode;
			dest.HideToolBar = _hideToolbar;
			dest.HideMenuBar = _hideMenubar;
			dest.FitWindow = _fitWindow;
			dest.CenterWindow = _centerWindow;
		}
		#endregion

		#region Public

		/// <summary>
		/// A memberwise copy through AssignFrom; every field is a value type, so the clone is
		/// independent of the original.
		/// </summary>
		public PdfViewerPreferences Clone()
		{
			PdfViewerPreferences result = new PdfViewerPreferences();
			result.AssignFrom(this);
			return result;
		}

		public void AssignFrom(PdfViewerPreferences source)
		{
			_pageLayout = source._pageLayout;
			_pageMode = source._pageMode;
			_hideToolbar = source._hideToolbar;
			_hideMenubar = source._hideMenubar;
			_fitWindow = source._fitWindow;
			_centerWindow = source._centerWindow;
		}
		#endregion

		#region Properties

		public PageModeEnum PageMode
		{
			get { return _pageMode; }
			set { _pageMode = value; }
		}

		public PageLayoutEnum PageLayout
		{
			get { return _pageLayout; }
			set	{ _pageLayout = value; }
		}

		public bool HideToolBar
		{
			get { return _hideToolbar; }
			set	{ _hideToolbar = value; }
		}

		public bool HideMenuBar
		{
			get { return _hideMenubar; }
			set	{ _hideMenubar = value; }
		}

		public bool FitWindow
		{
			get	{ return _fitWindow; }
			set	{ _fitWindow = value; }
		}

		public bool CenterWindow
		{
			get	{ return _centerWindow; }
			set	{ _centerWindow = value; }
		}
		#endregion

		#region ICloneable Members
		
		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion
	}
}
