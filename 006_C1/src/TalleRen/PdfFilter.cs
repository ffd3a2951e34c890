using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Text;

using C1.C1Pdf;
using C1.FenleVel;

namespace C1.TalleRen
{
	/// <summary>Filter that generates PDF output.</summary>
	public class PdfFilter : ExportFilter
	{
		TalleRen _ownerReport;
		string _fileName;
		Stream _stream;
		bool _embedFonts;
		bool _outline;

		PdfSecurityOptions _pdfSecurityOptions;
		PdfViewerOptions _pdfViewerOptions;

		/// <summary>
		/// Create a PdfFilter given a file name.
		/// </summary>
		/// <param name="fileName">File to save the PDF to.</param>
		public PdfFilter(string fileName)
		{
			_fileName = fileName;
			_outline = true;
		}

		/// <summary>
		/// Create a PdfFilter given a stream.
		/// </summary>
		/// <param name="stream">Stream to save the PDF to.</param>
		public PdfFilter(Stream stream)
		{
			_stream = stream;
			_outline = true;
		}

		/// <summary>
		/// Shared by the internal overloads. When protect is set, 16 random bytes become a Base64
		/// owner password (24 characters) that is never returned to the caller, so editing the
		/// content and annotations stays locked.
		/// </summary>
		internal PdfFilter(string fileName, Stream stream, bool embedFonts, bool protect, bool outline)
		{
			_fileName = fileName;
			_stream = stream;
			_embedFonts = embedFonts;
			_outline = outline;

			// Protect pdf document
			if (protect)
			{
				byte[] bytes = new byte[16];
				using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
					rng.GetBytes(bytes);
				// Going through the Password setter creates PdfSecurityOptions as a side effect,
				// so EndReport copies its flags into the document as well.
				Password = Convert.ToBase64String(bytes);
			}
		}
		/// <summary>
		/// Create a PdfFilter given a file.
		/// </summary>
		/// <param name="fileName">File to save the PDF to.</param>
		/// <param name="embedFonts">Specifies whether the fonts should be embedded in the PDF.</param>
		/// <param name="protect">Specifies whether the document should be protected.</param>
		internal PdfFilter(string fileName, bool embedFonts, bool protect) :
			this(fileName, null, embedFonts, protect, true)
		{
		}

		/// <summary>
		/// Create a PdfFilter given a stream.
		/// </summary>
		/// <param name="stream">Stream to save the PDF to.</param>
		/// <param name="embedFonts">Specifies whether the fonts should be embedded in the PDF.</param>
		/// <param name="protect">Specifies whether the document should be protected.</param>
		internal PdfFilter(Stream stream, bool embedFonts, bool protect) :
			this(null, stream, embedFonts, protect, true)
		{
		}

		/// <summary>Gets or sets a value determining whether the fonts are to be embedded in the PDF file.</summary>
		public bool EmbedFonts
		{
			get { return _embedFonts; }
			set { _embedFonts = value; }
		}

		/// <summary>Gets or sets a password required to open the document (using this Premium version of the product provides encryption and permissions support).</summary>
		public string Password
		{
			get
			{
				if (_pdfSecurityOptions == null)
				{
					return String.Empty;
				}
				else
				{

					return _pdfSecurityOptions.OwnerPassword;
				}
			}
			// Reading PdfSecurityOptions here creates the options object, so even setting an empty
			// password makes EndReport apply the security block. A non-empty value turns off
			// content and annotation editing, and an empty or null one turns them back on.
			set
			{
				PdfSecurityOptions ps = this.PdfSecurityOptions;
				ps.OwnerPassword = value;
				ps.AllowEditAnnotations = ps.AllowEditContent = IsNullOrEmpty(value);
			}
		}

		/// <summary>Specifies whether the PDF should contain an outline that can be displayed on a PDF viewer's left pane.</summary>
		public bool Outline
		{
			get { return _outline; }
			set { _outline = value; }
		}

		/// <summary>Options for setting PDF Security Settings.</summary>
		public PdfSecurityOptions PdfSecurityOptions
		{
			get 
			{
				if (_pdfSecurityOptions == null)
				{
					_pdfSecurityOptions = new PdfSecurityOptions();
				}
				return _pdfSecurityOptions; 
			}
		}

		/// <summary>Options for setting PDF Viewer Preferences.</summary>
		public PdfViewerOptions PdfViewerOptions
		{
			get
			{
				if (_pdfViewerOptions == null)
				{
					_pdfViewerOptions = new PdfViewerOptions();
				}
				return _pdfViewerOptions; 
			}
		}

		/// <summary>
		/// The document is built only in EndReport; this call just records the report whose page
		/// images will be drawn.
		/// </summary>
		public override void StartReport(TalleRen report)
		{
			// mimic standard behavior, while we're here
			_disposed = true;

			// initialize data
			_ownerReport = report;
		}
		public override void EndReport()
		{
			// render images in pdf file
			C1PdfDocument doc = new C1PdfDocument();
			doc._refDC = _ownerReport.Layout._refDC;

			// setup doc
			if (_embedFonts)
				doc.FontType = C1.C1Pdf.FontTypeEnum.Embedded;
			// The fixed lockdown is applied before the security options block, so when options
			// exist their flags overwrite these two values.
			if (!IsNullOrEmpty(Password))
			{
				PdfSecurity ps = doc.Security;
				ps.OwnerPassword = Password;
				ps.AllowEditAnnotations = false;
				ps.AllowEditContent = false;
			}
			PdfDocumentInfo di = doc.DocumentInfo;
			ReportInfo ri = _ownerReport.ReportInfo;
			di.Title = ri.Title;
			di.Author = ri.Author;
			di.Subject = ri.Subject;
			di.Keywords = ri.Keywords;
			di.Creator = ri.Creator;
			di.Producer = "VelteNor TalleRen";
			// Falls back to the report name when the title is null or empty, so the PDF always
			// carries some title.
			if (di.Title == null || di.Title.Length == 0)
				di.Title = _ownerReport.ReportName;

			// PDF Security Options
			if  (_pdfSecurityOptions != null)
			{
				PdfSecurity pdfSecurity = doc.Security;
				PdfSecurityOptions opt  = _pdfSecurityOptions;
				pdfSecurity.AllowCopyContent    = opt.AllowCopyContent;
				pdfSecurity.AllowEditAnnotations = opt.AllowEditAnnotations;
				pdfSecurity.AllowEditContent    = opt.AllowEditContent;
				pdfSecurity.AllowPrint          = opt.AllowPrint;
				pdfSecurity.OwnerPassword       = opt.OwnerPassword;
				pdfSecurity.UserPassword        = opt.UserPassword;
			}

			// PDF Viewer Options
			if (_pdfViewerOptions != null)
			{
				PdfViewerPreferences viewerPreferences = doc.ViewerPreferences;
				PdfViewerOptions opt = _pdfViewerOptions;
				viewerPreferences.CenterWindow = opt.CenterWindow;
				viewerPreferences.FitWindow    = opt.FitWindow;
				viewerPreferences.HideMenuBar  = opt.HideMenuBar;
				viewerPreferences.HideToolBar  = opt.HideToolBar;
				// The casts assume the viewer enum values match the C1Pdf enums one to one.
				viewerPreferences.PageLayout   = (C1.C1Pdf.PageLayoutEnum)opt.PageLayout;
				viewerPreferences.PageMode     = (C1.C1Pdf.PageModeEnum)opt.PageMode;
			}

			// convert page size from twips to inches
			SizeF sz = _ownerReport._layout._pageSize;
			// There are 20 twips to a point. For example, 12240 x 15840 twips becomes 612 x 792.
			sz.Width /= 20f;
			sz.Height /= 20f;
			doc.PageSize = sz;

			// get metafiles
			ArrayList mfs = _ownerReport.PageImages;
			// Entries that are not Metafile are skipped without adding a page. The first drawn
			// image uses the page the document starts with, so NewPage is called only for i > 0.
			for (int i = 0; i < mfs.Count; i++)
			{
				Metafile mf = mfs[i] as Metafile;
				if (mf != null)
				{
					if (i > 0) doc.NewPage();
					// Each metafile is stretched over the full page rectangle; no margins are
					// applied.
					doc.DrawImage(mf, doc.PageRectangle);
				}
			}

			// get rid of the Bookmarks if needed
			if (!Outline) doc.Bookmarks.Clear();

			// save to file if no stream...
			if (_stream != null)
				doc.Save(_stream);
			else
				doc.Save(_fileName);
		}

		#region Helpers
		bool IsNullOrEmpty(string s)
		{
			return s == null || s.Length == 0;
		}
		#endregion
	}

	/// <summary>Options when the document has PDF Security Settings.</summary>
	public class PdfSecurityOptions
	{
		// private members
		bool   _allowCopyContent      = true;
		bool   _allowEditAnnotations  = true;
		bool   _allowEditContent      = true;
		bool   _allowPrint            = true;
		string _ownerPassword         = string.Empty;
		string _userPassword          = string.Empty;

		/// <summary>
		/// Gets or sets a flag specifying whether text and graphics can be extracted.
		/// </summary>
		public bool AllowCopyContent
		{
			get { return _allowCopyContent; }
			set	{ _allowCopyContent = value; }
		}

		/// <summary>
		/// Gets or sets a flag specifying whether annotations can be added to the document.
		/// </summary>
		public bool AllowEditAnnotations
		{
			get { return _allowEditAnnotations; }
			set	{ _allowEditAnnotations = value; }
		}

		/// <summary>
		/// Gets or sets a flag specifying whether the document contents can be assembled.
		/// </summary>
		public bool AllowEditContent
		{
			get { return _allowEditContent;	}
			set	{ _allowEditContent = value; }
		}

		/// <summary>
		/// Gets or sets a flag specifying whether the document can be printed.
		/// </summary>
		public bool AllowPrint
		{
			get { return _allowPrint; }
			set { _allowPrint = value; }
		}

		/// <summary>
		/// Gets or sets a password required for changing the security option.
		/// </summary>
		public string OwnerPassword
		{
			get { return _ownerPassword; }
			set { _ownerPassword = value; }
		}

		/// <summary>
		/// Gets or sets a password required to open the document.
		/// </summary>
		public string UserPassword
		{
			get { return _userPassword; }
			set { _userPassword = value; }
		}
	}

	/// <summary>Options when the document has PDF Viewer Preferences.</summary>
	public class PdfViewerOptions
	{
		// private members
		bool   _centerWindow = false;
		bool   _fitWindow    = false;
		bool   _hideMenuBar  = false;
		bool   _hideToolBar  = false;
		PageLayoutEnum _pageLayout   = PageLayoutEnum.OneColumn;
		PageModeEnum   _pageMode;

		/// <summary>
		/// Gets or sets a flag specifying whether to position the document's window
		/// in the center of the display.
		/// </summary>
		public bool CenterWindow
		{
			get { return _centerWindow; }
			set { _centerWindow = value; }
		}

		/// <summary>
		/// Gets or sets a flag specifying whether to resize the document's window to fit the
		/// size of first displayed page.
		/// </summary>
		public bool FitWindow
		{
			get { return _fitWindow; }
			set { _fitWindow = value; }
		}

		/// <summary>
		/// Gets or sets a flag specifying whether to hide the PDF viewer's menu bar when the document is active.
		/// </summary>
		public bool HideMenuBar
		{
			get { return _hideMenuBar; }
			set { _hideMenuBar = value; }
		}

		/// <summary>
		/// Gets or sets a flag specifying whether to hide the PDF viewer's tool bars when the document is active.
		/// </summary>
		public bool HideToolBar
		{
			get { return _hideToolBar; }
			set { _hideToolBar = value; }
		}

		/// <summary>
		/// Gets or sets a PDF file's page layout: which determines
		/// how pages are displayed on the screen.
		/// </summary>
		public PageLayoutEnum PageLayout
		{
			get { return _pageLayout; }
			set { _pageLayout = value; }
		}

		/// <summary>
		/// Gets or sets a PDF file's page mode: which determines how the document should be displayed.
		/// </summary>
		public PageModeEnum PageMode
		{
			get { return _pageMode; }
			set { _pageMode = value; }
		}
	}
}
