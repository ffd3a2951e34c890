using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Reflection;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Drawing;
using System.Runtime.Versioning;
using C1.FenleVel.Forms;
using Win = System.Windows.Forms;
using System;
using C1.Util;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Provides API to implement a document exporter.
	/// </summary>
	public abstract class Exporter
	{
		/// <summary>
		/// Constructs a new Exporter object.
		/// </summary>
		public Exporter()
		{
		}

		/// <summary>
		/// The result is cached per provider DefaultExtension in a static dictionary shared by all
		/// exporters, so the first answer is reused for the whole process. If the probe throws,
		/// false is cached and returned.
		/// </summary>
		internal bool CanPreview
		{
			get
			{
				if (String.IsNullOrEmpty(OutputFileName))
				{
					return false;
				}

				if (!_canPreviews.ContainsKey(ExportProvider.DefaultExtension))
				{
					try
					{
						bool canPreview = CanPreviewOutputFile();
						_canPreviews.Add(ExportProvider.DefaultExtension, canPreview);
						return canPreview;
					}
					catch
					{
						_canPreviews.Add(ExportProvider.DefaultExtension, false);
					}
				}

				return _canPreviews[ExportProvider.DefaultExtension];
			}
		}

		/// <summary>
		/// Override this method to setup permissions for the assembly when Native methods are used (i.e. AssocQueryString)
		/// </summary>
		protected virtual bool CanPreviewOutputFile()
		{
			// AssocQueryString is called with a null buffer, so a registered "open" executable for
			// the extension is reported as S_FALSE together with the required length. Any other
			// result means no association. If the native call cannot be made at all, preview is
			// still allowed.
			try
			{
				uint pcchOut = 0;

				const int ASSOCF_INIT_DEFAULTTOSTAR = 0x00000004;

				const uint ASSOCSTR_EXECUTABLE = 2;

				const uint S_FALSE = 1;

				const string c_verb = "open";

				string ext = System.IO.Path.GetExtension(OutputFileName);
				uint hr = C1.Util.Win.Win32.AssocQueryString(ASSOCF_INIT_DEFAULTTOSTAR, ASSOCSTR_EXECUTABLE, ext, c_verb, null, ref pcchOut);
				
				return hr == S_FALSE;
			}
			catch
			{
				return true;
			}
		}

		/// <summary>
		/// Override this method to setup permissions for the assembly when Native methods are used (i.e. ShellExecuteEx)
		/// </summary>
		protected virtual void PreviewOutputFile()
		{
			System.Diagnostics.Process.Start(OutputFiles[0]);
		}

		/// <summary>
		/// When the page is converted to EMF, the converted copy is owned and disposed here, while
		/// the caller's metafile is left alone. Progress is reported as the number of processed
		/// pages divided by _range.PageCount. For example, 3 of 12 pages gives 0.25.
		/// </summary>
		private void ExportPage(Metafile pageMetafile, int logicalPageNo, bool firstPage)
		{
			if (pageMetafile == null)
			{
				return;
			}

			Metafile metafile;
			if (ConvertEmfPlusToEmfOnly())
			{
				metafile = GraphicsUtils.ConvertToEmf(pageMetafile, _referenceGraphics);
			}
			else
			{
				metafile = pageMetafile;
			}

			C1MetafileInfo metafileInfo;
			using (C1MetafileInfoReader reader = new C1MetafileInfoReader())
			{
				metafileInfo = reader.ReadMetafileInfo(metafile);
			}

			ProcessPage(metafile, metafileInfo, logicalPageNo, firstPage);

			if (pageMetafile != metafile)
			{
				metafile.Dispose();
			}

			if (_longOperation != null)
			{
				_longOperation(this, new LongOperationEventArgs((double)(++_progressPageIdx) / (double)_range.PageCount, false));
			}
		}

		/// <summary>
		/// This method will be called for each exported page.
		/// </summary>
		/// <param name="pageImage">Page image.</param>
		/// <param name="metafileInfo">Metafile info.</param>
		/// <param name="pageNo">Page number.</param>
		/// <param name="firstPage">true if the page is the first in the document, false otherwise.</param>
		protected abstract void ProcessPage(Metafile pageImage, C1MetafileInfo metafileInfo, int pageNo, bool firstPage);
		
		/// <summary>
		/// This method will be called after exporting all the pages.
		/// </summary>
		protected abstract void InternalExport();

		/// <summary>
		/// Gets corresponding provider.
		/// </summary>
		public abstract ExportProvider ExportProvider {get;}

		#region Methods

		/// <summary>
		/// With OutputFileName "out\rep.html" and pageNo 3 this builds "out\rep_page3.html". With a
		/// bare "rep.html" it builds "rep_page3.html".
		/// </summary>
		protected string GetPageFileName(int pageNo)
		{
			string outputDir = Path.GetDirectoryName(OutputFileName);

			// We use hardcoded "page" to avoid writing a new string to the resource manager in all languages.
			const string pageStr = "page";
			if (outputDir.Length == 0)
			{
				return string.Format("{0}_{1}{2}{3}", Path.GetFileNameWithoutExtension(OutputFileName), pageStr, pageNo, Path.GetExtension(OutputFileName));
			}
			return string.Format("{0}\\{1}_{2}{3}{4}", outputDir, Path.GetFileNameWithoutExtension(OutputFileName), pageStr, pageNo, Path.GetExtension(OutputFileName));
		}

		protected virtual void Reset()
		{
			OutputFiles.Clear();
			_progressPageIdx = 0;
		}

		protected virtual void Clear()
		{
			Reset();

			DocumentInfo = null;
			Document = null;
			Preview = false;
			ShowOptions = true;
			Range = OutputRange.All;
			ReferenceGraphics = null;
			OptionsFormClass = null;
			OptionsFormClassName = string.Empty;
			DocumentInfoFormClass = null;
			RangeFormClass = null;

			_bookmarks.Clear();

			_longOperation = null;
		}

		/// <summary>
		/// Takes a clone of the document's info only when none was set before, so info the caller
		/// set explicitly is never overwritten by assigning a document.
		/// </summary>
		protected virtual void OnDocumentChanged()
		{
			if (_documentInfo == null && Utils.IsC1PrintDocument(_document))
			{
				C1PrintDocument c1doc = Utils.AsC1PrintDocument(_document);
				if (c1doc.DocumentInfo != null)
				{
					_documentInfo = c1doc.DocumentInfo.Clone();
				}
			}
		}

		/// <summary>
		/// The fast path walks the document's own page collection and applies only to an All range
		/// on a C1PrintDocument. Every other case goes through the range enumeration.
		/// </summary>
		protected void EnumeratePages()
		{
			if (_range.Type == OutputRangeTypeEnum.All && Utils.IsC1PrintDocument(_document))
			{
				_enumeratePagesAll();
			}
			else
			{
				_enumeratePagesInRange();
			}
		}

		private void _enumeratePagesAll()
		{
			C1PrintDocument doc = Utils.AsC1PrintDocument(_document);
			if (doc == null)
			{
				return;
			}

			if (!_range.Inverted)
			{
				for (int pageIdx = 0; pageIdx < doc.Pages.Count; ++pageIdx)
				{
					Metafile pageMetafile = ExportUtil.GetPageMetafile(doc, pageIdx);
					ExportPage(pageMetafile, doc.Pages[pageIdx].PageNo, pageIdx == 0);
				}
			}
			else
			{
				// Inverted order of pages
				for (int pageIdx = doc.Pages.Count - 1; pageIdx >= 0; --pageIdx)
				{
					Metafile pageMetafile = ExportUtil.GetPageMetafile(doc, pageIdx);
					// In inverted order the last page is exported first, so that page is the one
					// flagged as firstPage.
					ExportPage(pageMetafile, doc.Pages[pageIdx].PageNo, pageIdx == doc.Pages.Count - 1);
				}
			}
		}

		private void _enumeratePagesInRange()
		{
			int total;
			IList pages = ExportUtil.GetPages(_document, out total);
			bool firstPage = true;

			// MaxPageNumber caps the range to the real page count only while enumerating, and is
			// reset to int.MaxValue afterwards. An exception during export leaves the cap in
			// place.
			_range.MaxPageNumber = total;
			Metafile pageMetafile;
			foreach (int pageNo in _range)
			{
				pageMetafile = ExportUtil.GetPageMetafile(pageNo, pages, _document);
				ExportPage(pageMetafile, pageNo, firstPage);
				firstPage = false;
			}
			_range.MaxPageNumber = int.MaxValue;
		}

		protected virtual bool ConvertEmfPlusToEmfOnly()
		{
			return false;
		}

		/// <summary>
		/// If document is a generated C1PrintDocument, there are nothing todo.
		/// If document is a not generated single-page C1PrintDocument, need to generate it.
		/// If document is a TalleRen, need to render it.
		/// </summary>
		protected void EnsureGeneratedDocument()
		{
			C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
			if (doc == null)
			{
				return;
			}

			// A document with several pages, or one page that already has fragments, counts as
			// generated. Only an empty document, or a single page without fragments, is rendered
			// or generated here.
			if (doc.Pages.Count > 1 || (doc.Pages.Count == 1 && doc.Pages[0].HasFragments))
			{
				return;
			}

			C1.TalleRen.TalleRen talleren = Document as C1.TalleRen.TalleRen;
			if (talleren != null)
			{
				talleren.Render();
			}
			else
			{
				doc.Generate();
			}
		}

		protected virtual void CopyPropertiesToOptionsForm(ExportOptionsFormBase f)
		{
			// The preview checkbox starts ticked only if preview was requested and the output type
			// can actually be previewed.
			f.Preview = _preview && CanPreview;
			
			if (_range != null)
			{
				f.Range = _range.Clone();
			}
			if (_documentInfo != null)
			{
				f.DocumentInfo = _documentInfo.Clone();
			}
			// do not copy fileName from here
		}
		
		protected virtual void CopyPropertiesFromOptionsForm(ExportOptionsFormBase f)
		{
			_preview = f.Preview;

			if (f.DocumentInfo != null)
			{
				if (_documentInfo != null)
				{
					// When info already exists, the form's values are assigned into that object
					// rather than replacing it, so references held elsewhere see the change.
					_documentInfo.AssignFrom(f.DocumentInfo);
				}
				else
				{
					_documentInfo = f.DocumentInfo.Clone();
				}
			}
			if (f.Range != null)
			{
				_range = f.Range.Clone();
			}
			// do not copy fileName from here
		}

		#endregion

		#region Properties

		// Either one of two is always not null, while another is always null.
		protected string OutputFileName { get { return _outputFileName; } }
		protected Stream OutputStream { get { return _outputStream; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected LongOperationEventHandler m_LongOperation { get { return _longOperation; } }
		
		/// <summary>
		/// Since in many formats, bookmarks console doesn;t show, we use special text contents in such cases that help end user come to that page.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected string GetExistPageBookmark(int pageNo, int pageIdx)
		{
			// Within a single export the first page index to use a given pageNo keeps the key
			// "pageN". Later pages with the same number get "pageN_idx". A negative pageIdx always
			// gets the plain key.
			string pageKey = string.Format("page{0}", pageNo);

			// if there is was no such pageKey before, this the first page getting the key.
			if (!_bookmarks.ContainsKey(pageKey))
			{
				_bookmarks.Add(pageKey, pageIdx);
				return pageKey;
			}

			// if there was such pageKey before, we should compare it with index of the current page,
			// if they are are same (it means the current page was declared as bookmark) we can return 'pageKey' value,
			// otherwise we should generate a new unique pageKey
			// NOTE: pageIdx is a page's index which was wrote to the export. In contrary to this pageNo is a real
			//       page's index which was defined by the user.
			if (pageIdx >= 0 && _bookmarks[pageKey] != pageIdx)
			{
				return string.Format("page{0}_{1}", pageNo, pageIdx);
			}
			return pageKey;
		}

		/// <summary>
		/// This method should be called by exporter only if corresponding destination page is declared to generate
		/// bookmarks.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected string GetNewPageBookmark(int pageNo, int pageIdx)
		{
			string pageKey = string.Format("page{0}", pageNo);

			// if there was such pageKey before from another page , we should compare it with index of the current page,
			// if they index are not same, it means there are 2 or more pages which have the same bookmarks. It will
			// lead to troubles for destination Viewer. So we should generate new unique key for such page.
			if (pageIdx >= 0 && _bookmarks.ContainsKey(pageKey) && _bookmarks[pageKey] >= 0 && _bookmarks[pageKey] != pageIdx)
			{
				return string.Format("page{0}_{1}", pageNo, pageIdx);
			}

			// if there were no such pageKey before, or only a link asked for it (index -1), or index of page
			// coincides, the page takes pageKey.
			if (!_bookmarks.ContainsKey(pageKey) || _bookmarks[pageKey] < 0)
			{
				_bookmarks[pageKey] = pageIdx;
			}
			return pageKey;
		}

		#endregion

		#region Members

		private bool _showOptions = true;
		
		private DocumentInfo _documentInfo;
		private OutputRange _range = OutputRange.All;

		private object _document;
		private bool _preview;
		private System.IO.Stream _outputStream;
		private string _outputFileName;
		private List<string> _outputFiles = new List<string>();
		private Dictionary<string, int> _bookmarks = new Dictionary<string, int>();

		private System.Type _optionsFormClass;
		private System.Type _documentInfoFormClass;
		private System.Type _rangeFormClass;

		private Graphics _referenceGraphics;
		private static Dictionary<string, bool> _canPreviews = new Dictionary<string, bool>();

		private LongOperationEventHandler _longOperation;

		private double _progressPageIdx;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets a list of files that the exporter has created in the last <see cref="Export(string)"/> call.
		/// </summary>
		public List<string> OutputFiles { get { return _outputFiles; } }

		/// <summary>
		/// Gets or sets the document info to embed in the generated file.
		/// </summary>
		public DocumentInfo DocumentInfo
		{
			get { return _documentInfo; }
			set { _documentInfo = value; }
		}

		/// <summary>
		/// Gets or sets the document to export.
		/// </summary>
		public object Document
		{
			get { return _document; }
			set
			{
				_document = value;

				OnDocumentChanged();
			}
		}

		/// <summary>
		/// Gets or sets a flag indicating if the exporter should preview the exported document.
		/// </summary>
		public bool Preview
		{
			get { return _preview; }
			set { _preview = value; }
		}

		/// <summary>
		/// Gets or sets a flag indicating if the exporter should show the options form before exporting.
		/// </summary>
		public bool ShowOptions
		{
			get { return _showOptions; }
			set { _showOptions = value; }
		}

		/// <summary>
		/// Gets or sets the range of pages to export.
		/// </summary>
		public OutputRange Range
		{
			get { return _range; }
			set { _range = value; }
		}

		/// <summary>
		/// This is the graphics object that exporter may use to calculate text sizes. Initially, the caller passes its own
		/// graphics object, however if the export option form is shown, a different graphics object may be used from the form.
		/// Therefore, the exporter in its own code should always use the graphics object returned by this property.
		/// </summary>
		public Graphics ReferenceGraphics
		{
			get { return _referenceGraphics; }
			set { _referenceGraphics = value; }
		}

		/// <summary>
		/// Gets or sets the form to show when options dialog is shown.
		/// </summary>
		public Type OptionsFormClass
		{
			get { return _optionsFormClass; }
			set
			{
				// Only subclasses of the provider's default options form are accepted. Null clears
				// the choice, so the default form is used.
				if (value != null && !ExportProvider.DefaultOptionsFormClass.IsAssignableFrom(value))
				{
					throw new System.Exception(string.Format(Strings.InvalidClass, value, ExportProvider.DefaultOptionsFormClass));
				}
				_optionsFormClass = value;
			}
		}
		public string OptionsFormClassName
		{
			get
			{
				if (_optionsFormClass != null)
				{
					return _optionsFormClass.Name;
				}
				return string.Empty;
			}
			set
			{
				// An empty name clears the class. Otherwise the type found by name still has to
				// pass the OptionsFormClass check.
				if (value == null || value.Length == 0)
				{
					_optionsFormClass = null;
				}
				else
				{
					OptionsFormClass = Utils.FindType(value);
				}
			}
		}
		/// <summary>
		/// Gets or sets the form to show when DocumentInfo dialog is shown.
		/// </summary>
		public Type DocumentInfoFormClass
		{
			get { return _documentInfoFormClass; }
			set
			{
				if (value != null && !typeof(C1.FenleVel.Forms.DocumentInfoForm).IsAssignableFrom(value))
				{
					throw new System.Exception(string.Format(Strings.InvalidClass, value, typeof(C1.FenleVel.Forms.DocumentInfoForm)));
				}
				_documentInfoFormClass = value;
			}
		}
		/// <summary>
		/// Gets or sets the form to show when Range dialog is shown.
		/// </summary>
		public Type RangeFormClass
		{
			get { return _rangeFormClass; }
			set
			{
				if (value != null && !typeof(C1.FenleVel.Forms.OutputRangeForm).IsAssignableFrom(value))
				{
					throw new System.Exception(string.Format(Strings.InvalidClass, value, typeof(C1.FenleVel.Forms.OutputRangeForm)));
				}
				_rangeFormClass = value;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Exports the document to the file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		public void Export(string fileName)
		{
			// Progress 0 is raised before generation and before the options dialog. If the dialog
			// is cancelled, the method returns without raising progress 1, and _outputFileName
			// stays set.
			Reset();

			if (_longOperation != null)
			{
				_longOperation(this, new LongOperationEventArgs(0, false));
			}
			if (ExportProvider.ShouldEnsureGeneratedDocument)
			{
				EnsureGeneratedDocument();
			}

			_outputFileName = fileName;
			_outputStream = null;
			if (!_testShowOptionsDialog())
			{
				return;
			}

			try
			{
				InternalExport();

				// Preview runs only for an interactive session, and only when the first output
				// file was really written.
				if (_preview && CanPreview && C1PrintDocument.IsUserInteractive && OutputFiles.Count > 0 && File.Exists(OutputFiles[0]))
				{
					PreviewOutputFile();
				}
			}
			finally
			{
				if (_longOperation != null)
				{
					_longOperation(this, new LongOperationEventArgs(1, false));
				}
				// Cleared in finally so that OutputFileName is non-null only during a file export.
				_outputFileName = null;
			}
		}

		/// <summary>
		/// Exports the document to the stream.
		/// </summary>
		/// <param name="stream">Target stream.</param>
		public void Export(Stream stream)
		{
			Reset();

			if (_longOperation != null)
			{
				_longOperation(this, new LongOperationEventArgs(0, false));
			}
			if (ExportProvider.ShouldEnsureGeneratedDocument)
			{
				EnsureGeneratedDocument();
			}

			_outputFileName = null;
			_outputStream = stream;
			if (!_testShowOptionsDialog())
			{
				return;
			}

			try
			{
				InternalExport();
			}
			finally
			{
				if (_longOperation != null)
				{
					_longOperation(this, new LongOperationEventArgs(1, false));
				}
				_outputStream = null;
			}
		}

		/// <summary>
		/// Shows a dialog to let user specify export options.
		/// </summary>
		/// <returns>true, if user selects OK, false otherwise.</returns>
		public virtual bool ShowOptionsDialog()
		{
			if (!ExportProvider.CanShowOptions)
			{
				return false;
			}

			using (ExportOptionsFormBase f = ExportOptionsFormBase.CreateForm(this, _optionsFormClass, ExportProvider.DefaultOptionsFormClass))
			{
				CopyPropertiesToOptionsForm(f);
				if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				{
					return false;
				}
				CopyPropertiesFromOptionsForm(f);

				return true;
			}
		}

		/// <summary>
		/// Occurs during the export of long documents. This allows progress to be displayed.
		/// </summary>
		public event LongOperationEventHandler LongOperation
		{
			add { _longOperation += value; }
			remove { _longOperation -= value; }
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Returns false only when the user cancels the dialog. With no user interaction, or when
		/// options are disabled, export goes ahead with the current settings.
		/// </summary>
		private bool _testShowOptionsDialog()
		{
			// show dialog if required
			if (!C1PrintDocument.IsUserInteractive)
			{
				return true;
			}
			if (!ExportProvider.CanShowOptions || !ShowOptions)
			{
				return true;
			}

			if (!ShowOptionsDialog())
			{
				return false;
			}

			// update doc info now in case the exporter doesn't
			C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
			// The edited info is pushed into the document only when the format stores at least
			// some document info fields.
			if (doc != null && _documentInfo != null && ExportProvider.SupportedDocumentInfoFields != DocumentInfoFields.None)
			{
				doc.DocumentInfo = _documentInfo.Clone();
			}
			return true;
		}
		#endregion
	} // class Exporter

	/// <summary>
	/// Provides API to save documents on C1dx format.
	/// </summary>
	public abstract class C1dExporterBase : Exporter
	{
		/// <summary>
		/// Gets the document format of C1dx file.
		/// </summary>
		public abstract C1DocumentFormatEnum C1DocumentFormat { get; }

		#region Private methods
		private const bool c_fallbackEmbedTrueTypeFonts = false;

		private static readonly string s_WinPreviewAsmbName = "C1.Win.TalleRen.2";
		private static readonly string s_WinPreviewTypeName = "C1.Win.FenleVel.C1PrintPreviewDialog";

		#endregion

		#region Overridden methods
		/// <summary>
		/// Falls back to the built-in preview dialog when the shell has no "open" handler for the
		/// extension. Being able to create that dialog is enough to allow preview.
		/// </summary>
		protected override bool CanPreviewOutputFile()
		{
			if (base.CanPreviewOutputFile())
			{
				return true;
			}

			try
			{
				// Try to create C1PrintPreviewDialog to preview the file
				ObjectHandle oh = AppDomain.CurrentDomain.CreateInstance(s_WinPreviewAsmbName, s_WinPreviewTypeName);
				if (oh != null)
				{
					return true;
				}
			}
			catch
			{
			}

			return false;
		}

		protected override void PreviewOutputFile()
		{
			if (base.CanPreviewOutputFile())
			{
				base.PreviewOutputFile();
				return;
			}

			try
			{
				// The dialog is driven through reflection, so this assembly has no compile-time
				// reference to the WinForms viewer assembly. Any failure here means no preview is
				// shown, without an error.
				object o = AppDomain.CurrentDomain.CreateInstanceAndUnwrap(s_WinPreviewAsmbName, s_WinPreviewTypeName);
				if (o == null)
				{
					return;
				}

				string path = Path.GetFullPath(OutputFileName);

				PropertyInfo pif = o.GetType().GetProperty("PreviewPane");
				object viewerControl = pif.GetValue(o, null);
				MethodInfo fileOpenMth = viewerControl.GetType().GetMethod("FileOpen", new Type[] { typeof(string) });
				fileOpenMth.Invoke(viewerControl, new object[] { path });

				PropertyInfo textPf = o.GetType().GetProperty("Text");
				if (textPf != null)
				{
					textPf.SetValue(o, path, null);
				}

				MethodInfo showMth = o.GetType().GetMethod("Show", Type.EmptyTypes);
				showMth.Invoke(o, null);
			}
			catch
			{
			}
		}

		protected override void ProcessPage(Metafile pageImage, C1MetafileInfo metafileInfo, int pageNo, bool firstPage)
		{
			// The whole document is saved at once in InternalExport.
		}

		protected override void Reset()
		{
			base.Reset();
		}

		protected override void Clear()
		{
			base.Clear();

			_embedTrueTypeFonts = null;
		}

		protected override void CopyPropertiesToOptionsForm(ExportOptionsFormBase f)
		{
			base.CopyPropertiesToOptionsForm(f);

			C1dOptionsForm c1f = (C1dOptionsForm)f;
			c1f.EmbedTrueTypeFonts = EmbedTrueTypeFonts;
			c1f.EmbedTrueTypeFontsEnabled = CanChangeFontEmbedding;
		}

		protected override void CopyPropertiesFromOptionsForm(ExportOptionsFormBase f)
		{
			base.CopyPropertiesFromOptionsForm(f);

			C1dOptionsForm c1f = (C1dOptionsForm)f;
			if (CanChangeFontEmbedding && EmbedTrueTypeFonts != c1f.EmbedTrueTypeFonts)
			{
				EmbedTrueTypeFonts = c1f.EmbedTrueTypeFonts;
			}
		}

		/// <summary>
		/// When the requested font handling differs from the document's, a clone with the new
		/// handling is generated and saved, leaving the caller's document untouched. Document then
		/// points to the clone. The progress handler is moved across, so it is removed in finally
		/// from whichever document is current.
		/// </summary>
		protected override void InternalExport()
		{
			C1PrintDocument c1doc = Utils.AsC1PrintDocument(Document);

			if (m_LongOperation != null)
			{
				c1doc.LongOperation += m_LongOperation;
			}
			try
			{
				FontHandling fontHandling = FontHandling;
				if (CanChangeFontEmbedding && fontHandling != c1doc.FontHandling)
				{
					C1PrintDocument dupdoc = Utils.CloneC1PrintDocument(c1doc);
					if (m_LongOperation != null)
					{
						c1doc.LongOperation -= m_LongOperation;
					}
					c1doc = dupdoc;
					if (m_LongOperation != null)
					{
						c1doc.LongOperation += m_LongOperation;
					}
					c1doc.FontHandling = fontHandling;
					Document = c1doc;
					c1doc.Generate();
				}

				if (OutputStream != null)
				{
					c1doc.Save(OutputStream, C1DocumentFormat);
				}
				else
				{
					OutputFiles.Add(OutputFileName);
					c1doc.Save(OutputFileName, C1DocumentFormat);
				}
			}
			finally
			{
				if (m_LongOperation != null)
				{
					c1doc.LongOperation -= m_LongOperation;
				}
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a value indicating if the font should be embedded or not.
		/// This flag has effect only if the document is not generated yet.
		/// </summary>
		public bool EmbedTrueTypeFonts
		{
			// An explicit setting wins. Otherwise the value follows whether the document already
			// embeds fonts.
			get
			{
				if (_embedTrueTypeFonts != null)
				{
					return (bool)_embedTrueTypeFonts;
				}

				return EmbedTrueTypeFontsAuto;
			}
			set
			{
				// Can only be set for a reflowable C1PrintDocument that allows user reflow. In
				// every other case setting it throws.
				if (!CanChangeFontEmbedding)
				{
					throw new InvalidOperationException();
				}

				_embedTrueTypeFonts = value;
			}
		}

		private bool EmbedTrueTypeFontsAuto
		{
			get
			{
				C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
				if (doc == null)
				{
					return false;
				}

				return doc.FontHandling == FontHandling.EmbedFonts ||
					doc.FontHandling == FontHandling.EmbedActualFonts;
			}
		}
		
		/// <summary>
		/// Gets a value indicating if this export provide can change font embedding.
		/// </summary>
		public bool CanChangeFontEmbedding
		{
			get
			{
				if (Document is C1.TalleRen.TalleRen)
				{
					// for TalleRen, the flag can only be set on External Destination, otherwise ignore silently.
					return false;
				}

				C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
				return doc != null && doc.Reflowable && !doc.DisableUserReflow;
			}
		}

		/// <summary>
		/// Gets final FontHandling based on EmbedTrueTypeFonts.
		/// </summary>
		public C1.FenleVel.FontHandling FontHandling
		{
			get
			{
				C1PrintDocument doc = Utils.AsC1PrintDocument(Document);
				if (doc == null)
				{
					return FontHandling.None;
				}

				// The "actual" handling modes keep their family when fonts are embedded. With
				// embedding off, every mode maps to None.
				switch (doc.FontHandling)
				{
					case FontHandling.None:
					case FontHandling.BuildDocumentFonts:
					case FontHandling.EmbedFonts:
						return EmbedTrueTypeFonts ? FontHandling.EmbedFonts : FontHandling.None;

					case FontHandling.BuildActualDocumentFonts:
					case FontHandling.EmbedActualFonts:
						return EmbedTrueTypeFonts ? FontHandling.EmbedActualFonts : FontHandling.None;
				}

				return FontHandling.None;
			}
		}

		#endregion

		#region Members
		private bool? _embedTrueTypeFonts = null;
		#endregion
	} // C1dExporter

	/// <summary>
	/// Provides API to register new format.
	/// </summary>
	/// <example>
	/// <code>
	/// [Serializable]
	/// public class RtfExportProvider : ExportProvider
	/// {
	/// 	public override bool CanExportObject(object obj)
	/// 	{
	/// 		return Utils.IsC1PrintDocument(obj);
	/// 	}
	/// 
	/// 	public override bool CanExportType(Type documentType)
	/// 	{
	/// 		return Utils.IsC1PrintDocumentType(documentType);
	/// 	}
	/// 
	/// 	public override Exporter NewExporter()
	/// 	{
	/// 		return new RtfExporter();
	/// 	}
	/// 
	/// 	public override string FormatName
	/// 	{
	/// 		get { return RtfPreviewRes.FormatName; }
	/// 	}
	/// 
	/// 	public override string DefaultExtension
	/// 	{
	/// 		get { return "rtf"; }
	/// 	}
	/// 
	/// 	public override int PreferredOrdinal
	/// 	{
	/// 		get { return 50; }
	/// 	}
	/// }
	/// </code>
	/// </example>
	public abstract class ExportProvider
	{
		/// <summary>
		/// Constructs a new ExportProvider object.
		/// </summary>
		protected ExportProvider()
		{
		}

		/// <summary>
		/// Returns if this export provider can export the specified object.
		/// </summary>
		/// <param name="obj">Object to be exported.</param>
		/// <returns>A boolean value indicating if this export provider can export the specified object.</returns>
		public abstract bool CanExportObject(object obj);
		
		/// <summary>
		/// Returns if this export provider can export the specified document type.
		/// </summary>
		/// <param name="documentType">Document type.</param>
		/// <returns>A boolean value indicating if this export provider can export the specified document type.</returns>
		public abstract bool CanExportType(Type documentType);
		
		/// <summary>
		/// Returns if this export provider can export the specified range.
		/// </summary>
		/// <param name="range">Range.</param>
		/// <returns>A boolean value indicating if this export provider can export the specified range.</returns>
		public virtual bool CanExportRange(OutputRangeTypeEnum range)
		{
			return range == OutputRangeTypeEnum.All;
		}

		/// <summary>
		/// Creates a new exporter instance.
		/// </summary>
		/// <returns></returns>
		public abstract Exporter NewExporter();

		/// <summary>
		/// Gets the format name. 
		/// For example, "PDF Format".
		/// </summary>
		public abstract string FormatName
		{ get; }

		/// <summary>
		/// Gets the format key.
		/// Default implementation returns type name.
		/// </summary>
		public virtual string FormatKey
		{
			get { return this.GetType().Name; }
		}

		/// <summary>
		/// Gets the default extension for target file if cann't guess it from the target file name.
		/// </summary>
		public abstract string DefaultExtension
		{ get; }

		/// <summary>
		/// Gets the ordinal to sort export formats.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual int PreferredOrdinal
		{
			get { return int.MaxValue; }
		}

		/// <summary>
		/// Gets if this export provider is possible of exporting to a Stream.
		/// </summary>
		public virtual bool CanExportToStream
		{
			get { return false; }
		}

		/// <summary>
		/// Gets value indicating if the exporter supports showing options form.
		/// </summary>
		public virtual bool CanShowOptions
		{
			get { return true; }
		}

		/// <summary>
		/// Gets the default options form for export.
		/// Default implementation returns typeof(DefaultExportOptionsForm).
		/// </summary>
		public virtual Type DefaultOptionsFormClass
		{
			get { return typeof(DefaultExportOptionsForm); }
		}

		/// <summary>
		/// Determines what document info fields are supported.
		/// </summary>
		public virtual DocumentInfoFields SupportedDocumentInfoFields
		{
			get { return DocumentInfoFields.None; }
		}

		/// <summary>
		/// Gets a value indicating whether the output file is previewed by default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool PreviewOutputFileByDefault
		{
			get { return true; }
		}

		/// <summary>
		/// Gets corresponding TalleRen FileFormat of C1.TalleRen.FileFormatEnum type if this exporter supports 
		/// exporting TalleRen; Gets null otherwise.
		/// </summary>
		public virtual C1.TalleRen.FileFormatEnum? TalleRenFileFormat
		{
			get { return null; }
		}

		/// <summary>
		/// Determines whether to ensure the document has generated before exporting.
		/// </summary>
		protected internal abstract bool ShouldEnsureGeneratedDocument { get; }
	} // class ExportProvider

	/// <summary>
	/// Provides API to save documents in C1dx format.
	/// </summary>
	public class C1dxExportProvider : ExportProvider
	{
		#region Overridden methods

		public override bool CanExportObject(object obj)
		{
			return Utils.IsC1PrintDocument(obj);
		}

		public override bool CanExportType(Type documentType)
		{
			return Utils.IsC1PrintDocumentType(documentType);
		}

		public override Exporter NewExporter()
		{
			return new C1dxExporter();
		}

		public override int PreferredOrdinal
		{
			get { return 0; }
		}

		public override string FormatName
		{
			get { return Strings.Export.C1dxFormatName; }
		}

		public override string DefaultExtension
		{
			get { return "c1dx"; }
		}

		public override bool CanExportToStream
		{
			get { return true; }
		}

		public override Type DefaultOptionsFormClass
		{
			get { return typeof(C1dOptionsForm); }
		}

		public override DocumentInfoFields SupportedDocumentInfoFields
		{
			get { return DocumentInfoFields.All; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool PreviewOutputFileByDefault
		{
			get { return false; }
		}

		protected internal override bool ShouldEnsureGeneratedDocument
		{
			get { return false; }
		}
		#endregion
	} // class C1dxExportProvider

	/// <summary>
	/// Provides C1dx export capabalities. 
	/// The file is in XML format and contains the document structure and document rendering information. 
	/// </summary>
	public class C1dxExporter : C1dExporterBase
	{
		#region Overridden Methods
		protected override void CopyPropertiesToOptionsForm(ExportOptionsFormBase f)
		{
			base.CopyPropertiesToOptionsForm(f);

			C1dOptionsForm c1f = (C1dOptionsForm)f;
			c1f.Text = Strings.C1dxExporter.FormCaption;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the document format of C1dx file.
		/// </summary>
		public override C1DocumentFormatEnum C1DocumentFormat
		{
			get { return C1DocumentFormatEnum.C1dx; }
		}

		/// <summary>
		/// Gets the corresponding Provider used to create this exporter.
		/// </summary>
		public override ExportProvider ExportProvider
		{
			get { return ExportProviders.C1dxExportProvider; }
		}
		#endregion
	} // class C1dxExporter

	/// <summary>
	/// Provides API to save TalleRens in native file formats.
	/// </summary>
	public abstract class TalleRenExportProvider : ExportProvider
	{
		private readonly C1.TalleRen.FileFormatEnum _fileFormat;
		private readonly string _defaultExtension;
		private readonly string _formatName;
		private readonly int _preferredOrdinal;

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected Type m_replacesProvider = null;

		internal TalleRenExportProvider(C1.TalleRen.FileFormatEnum fileFormat, string defaultExtension, string formatName, int preferredOrdinal)
		{
			_fileFormat = fileFormat;
			_defaultExtension = defaultExtension;
			_formatName = formatName;
			_preferredOrdinal = preferredOrdinal;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public Type ReplacesProvider
		{
			get { return m_replacesProvider; }
		}

		public override Exporter NewExporter()
		{
			return new TalleRenExporter(FileFormat);
		}

		public C1.TalleRen.FileFormatEnum FileFormat
		{
			get { return _fileFormat; }
		}

		public override string DefaultExtension
		{
			get { return _defaultExtension; }
		}

		public override string FormatName
		{
			get { return _formatName; }
		}

		public override int PreferredOrdinal
		{
			get { return _preferredOrdinal; }
		}

		public override bool CanExportObject(object obj)
		{
			return obj is C1.TalleRen.TalleRen;
		}

		public override bool CanExportType(Type documentType)
		{
			return typeof(C1.TalleRen.TalleRen).IsAssignableFrom(documentType);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override bool ShouldEnsureGeneratedDocument
		{
			get { return false; }
		}

		public override C1.TalleRen.FileFormatEnum? TalleRenFileFormat
		{
			get { return _fileFormat; }
		}
	} // class TalleRenExportProvider

	[Obsolete("Use ReportHTMLExportProvider instead.")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ReportHTMLDrillDownExportProvider : TalleRenExportProvider
	{
		public ReportHTMLDrillDownExportProvider()
			: base(C1.TalleRen.FileFormatEnum.HTMLDrillDown, "htm", TalleRenStrings.Exporters.HTMLDrillDownFormatName, -1)
		{
			// Tells callers that HtmlExportProvider should be used in place of this provider.
			m_replacesProvider = typeof(HtmlExportProvider);
		}
	} // class ReportHTMLDrillDownExportProvider
} // namespace C1.FenleVel.Export
