/*
 * Holds a PDF document's viewer preferences and writes them while the document is being saved.
 * WriteDictionary emits a separate ViewerPreferences object only when at least one of the four
 * window flags is set, and records its object id. WriteRootEntries then adds PageLayout, PageMode
 * and a reference to that object as entries of the dictionary being built. WriteDictionary must
 * run first, or no reference is written.
 */
using System;

namespace C1.C1Pdf
{
    /// <summary>
    /// Viewer preferences of a PDF document.
    /// </summary>
	internal class PdfViewerPreferences
	{
		private PageLayoutEnum	_pageLayout;
		private PageModeEnum	_pageMode;
		private bool			_hideToolbar;
		private bool			_hideMenubar;
		private bool			_fitWindow;
		private bool			_centerWindow;

		/// <summary>
		/// -1 means no ViewerPreferences object exists; WriteDictionary sets this id and
		/// WriteRootEntries reads it.
		/// </summary>
		private int				_objID = -1;

		internal PdfViewerPreferences()
		{
			_pageLayout = PageLayoutEnum.ViewerDefault;
			_pageMode = PageModeEnum.Automatic;
		}
		public PageModeEnum PageMode
		{
			get
			{
				return _pageMode;
			}
			set
			{
				_pageMode = value;
			}
		}
		public PageLayoutEnum PageLayout
		{
			get
			{
				return _pageLayout;
			}
			set
			{
				_pageLayout = value;
			}
		}
		public bool HideToolBar
		{
			get
			{
				return _hideToolbar;
			}
			set
			{
				_hideToolbar = value;
			}
		}
		public bool HideMenuBar
		{
			get
			{
				return _hideMenubar;
			}
			set
			{
				_hideMenubar = value;
			}
		}
		public bool FitWindow
		{
			get
			{
				return _fitWindow;
			}
			set
			{
				_fitWindow = value;
			}
		}
		public bool CenterWindow
		{
			get
			{
				return _centerWindow;
			}
			set
			{
				_centerWindow = value;
			}
		}

		internal void WriteDictionary(C1PdfDocumentBase doc)
		{
			// With all four flags false, nothing is written and the id is reset to -1, so an id
			// from an earlier save is not referenced.
			if (!HideToolBar && !HideMenuBar && !FitWindow && !CenterWindow)
			{
				_objID = -1;
				return;
			}
			_objID = doc.BeginObj("ViewerPreferences");
			doc.BeginDict();
			doc.AddDictEntry("Type", "/ViewerPreferences");
			if (HideToolBar)
			{
				doc.AddDictEntry("HideToolbar", "true");
			}
			if (HideMenuBar)
			{
				doc.AddDictEntry("HideMenubar", "true");
			}
			if (FitWindow)
			{
				doc.AddDictEntry("FitWindow", "true");
			}
			if (CenterWindow)
			{
				doc.AddDictEntry("CenterWindow", "true");
			}
			doc.EndDict();
			doc.EndObj();
		}

		internal void WriteRootEntries(C1PdfDocumentBase doc)
		{
			string sLayout = string.Empty;
			switch (PageLayout)
			{
				case PageLayoutEnum.SinglePage:
					sLayout = "/SinglePage";
					break;
				case PageLayoutEnum.OneColumn:
					sLayout = "/OneColumn";
					break;
				case PageLayoutEnum.TwoColumnLeft:
					sLayout = "/TwoColumnLeft";
					break;
				case PageLayoutEnum.TwoColumnRight:
					sLayout = "/TwoColumnRight";
					break;
			}
			// ViewerDefault matches no case, leaving sLayout empty, so no PageLayout entry is
			// written and the viewer uses its own layout.
			if (sLayout.Length > 0)
			{
				doc.AddDictEntry("PageLayout", sLayout);
			}
			string pageMode = string.Empty;
			switch (PageMode)
			{
				case PageModeEnum.Automatic:
					// Automatic opens the outline pane only when valid bookmarks exist; with zero
					// bookmarks no PageMode entry is written.
					if (doc._bookmarks._valid.Count > 0)
					{
						pageMode = "/UseOutlines";
					}
					break;
				case PageModeEnum.FullScreen:
					pageMode = "/FullScreen";
					break;
				case PageModeEnum.UseOutlines:
					pageMode = "/UseOutlines";
					break;
				case PageModeEnum.UseThumbs:
					pageMode = "/UseThumbs";
					break;
			}
			if (pageMode.Length > 0)
			{
				doc.AddDictEntry("PageMode", pageMode);
			}
			if (_objID > -1)
			{
				doc.AddDictEntry("ViewerPreferences", doc.FmtReference(_objID));
			}
		}
	}
}
