using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Windows.Documents;
using C1.TalleRen;
using C1.FenleVel;
using C1.FenleVel.Localization;
using C1.TalleRen.Design;
using C1.TalleRen.Util;

namespace C1.TalleRen
{
	/// <summary>
	/// Represents a re-useable template for a TalleRen.
	/// </summary>
	/// <remarks>
	/// <para>A <see cref="TalleRen"/> object represents a re-useable template that determines
	/// the layout and content of the generated report. The generated report is available through 
	/// the <see cref="TalleRen.C1Document"/> property and may be converted to one of
	/// several file formats (PDF, RTF, HTML, etc) through the <see cref="TalleRen.RenderToFile"/> 
	/// method.</para>
	/// 
	/// <para>If required, an existing report can be configured through the <see cref="TalleRen.Load(XmlDocument,string)"/> 
	/// method and be made to act as a subreport of another report.</para>
	/// </remarks>
	[
	ToolboxBitmap(typeof(C1PrintDocument), "TalleRen.TalleRen.png"),
	DefaultProperty("ReportName"),
	ClassInterface(ClassInterfaceType.AutoDual),
	Guid("0483DF21-24A7-4227-85AA-EE344E25173F"),
	Designer(typeof(ReportDesigner)),
	LicenseProvider()
	]
	public class TalleRen : Component, ISupportInitialize, IFontOwner
	{
		internal string _name;
		internal object _tag;

		internal ArrayList _groups;
		internal ArrayList _sections;
		internal ArrayList _fields;
		internal DataSource _dataSource;

		internal Layout _layout;
		internal FontHolder _font;
		internal int _maxPages;
		internal bool _doEvents;
		internal bool _usePrinterRes = true;

		internal string _onOpen;
		internal string _onClose;
		internal string _onNoData;
		internal string _onPage;
		internal string _onError;

		internal bool _isDirty;
		internal int _outlineRootLevel;
		internal int _labelOffset;
		internal GrowShrinkModeEnum _gsMode;

		internal bool _ignoreScriptErrors;
		internal bool _exposeScriptObjects;
		internal ReportScript _script;

		internal TalleRen _ownerReport;
		internal ArrayList _sortedFields;
		internal bool _cancel;
		internal bool _cancelSR;
		internal bool _isRendering;

		internal PrintDoc _printDoc;
		internal bool _initComplete;

		internal ExportFilter _exportFilter;
		internal ReportInfo _reportInfo;
		internal int _recordsPerPage;
		private TalleRen[] _reportList;
		/// <summary>
		/// Builds a new instance of the <see cref="TalleRen"/> class.
		/// </summary>
		public TalleRen()
		{
			C1.WPF.TalleRen.ProviderInfoWPF.Validate(typeof(TalleRen), this);
			Initialize();
			// The watermark flag lives on the layout document, which exists only after Initialize.
			this._layout._doc._addNagWatermark = !C1.WPF.TalleRen.ProviderInfoWPF.IsLicensed;
		}

		/// <summary>
		/// Builds a new instance of the <see cref="TalleRen"/> class.
		/// </summary>
		/// <param name="runtimeKey"></param>
		[ EditorBrowsableAttribute(EditorBrowsableState.Never)]
		protected TalleRen(string runtimeKey)
		{
			// check runtime license
			C1.Util.Licensing.LicenseInfo licenseInfo = C1.Util.Licensing.ProviderInfo.Validate(
				typeof(C1PrintDocument), this, Assembly.GetCallingAssembly(), runtimeKey);

			// initialize object
			Initialize();
			_layout._doc._addNagWatermark = licenseInfo.ShouldNag;
		}

		private void Initialize()
		{
			// initialize child objects
			_dataSource = new DataSource(this);
			_layout = new Layout(this);
			_script = new ReportScript(this);
			_printDoc = new PrintDoc(this);
			_reportInfo = new ReportInfo();

			// initialize defaults
			_doEvents = true;
			_ignoreScriptErrors = true;
			_exposeScriptObjects = false;

			// initialize this object as the font owner
			_font = new FontHolder(this);

			// mark us as completely initialized
			_initComplete = true;

			// and initialize everything else
			Clear();
		}

		//  --- private ---
		private Field CreateField(XmlNode node)
		{
			// check for a custom field first
			XmlNode cfn = node.SelectSingleNode("CustomField");
			if (cfn != null)
			{
				XmlNode cfasm = cfn.Attributes["asm"];
				XmlNode cfcls = cfn.Attributes["class"];
                if (cfasm != null && cfcls != null)
				{
                    string asm = cfasm.InnerText;
                    string cls = cfcls.InnerText;

                    // Assembly and class names stored under the old namespace are mapped to the
                    // names used here, so older definitions with custom fields still load. The
                    // assembly name is compared without regard to case; the class names are
                    // compared with case.
                    if (string.Compare(asm, "C1.Win.TalleRen.CustomFields.2", true) == 0)
                    {
                       asm = "C1.TalleRen.CustomFields.2";	
                    }
                    if (string.Compare(cls, "C1.Win.TalleRen.CustomFields.Chart") == 0)
                    {
                        cls = "C1.TalleRen.CustomFields.Chart";
                    }
                    if (string.Compare(cls, "C1.Win.TalleRen.CustomFields.Gradient") == 0)
                    {
                        cls = "C1.TalleRen.CustomFields.Gradient";
                    }

                    Field fld = null;
					try
					{
                        Assembly asmCustom = Assembly.LoadWithPartialName(asm);
						fld = (Field)asmCustom.CreateInstance(cls, true);
						fld._ownerReport = this;
					}
					catch (Exception ex)
					{
						string msg = string.Format(TalleRenStrings.FailedToCreateCustomField, cls, asm);
						throw new Exception(msg, ex);
					}
					// The generic persisted properties are applied before the field's own Load, so
					// the custom data can rely on them, or override them.
					TblPersister.Load(fld, cfn);
					fld.Load(cfn.ChildNodes);
					return fld;
				}
			}

			// if no luck so far, return regular field
			return new Field();
		}
		private void RenderDoc()
		{
			// no sections?
			if (_sections.Count == 0)
				return;

			// get reference group (only used by group formatting)
			Group refGroup = null;
			// The first group that has a visible header or footer section drives the rendering,
			// and groups without either are skipped. If no group has one, the report is rendered
			// as a flat list of detail records.
			for (int i = 0; i < _groups.Count; i++)
			{
				refGroup = (Group)_groups[i];
				if (refGroup.GetHeaderSection(false) != null || refGroup.GetFooterSection(false) != null)
					break;
				refGroup = null;
			}

			// ready to render
			_dataSource.MoveFirst();
			if (refGroup != null)
			{
				// group formatting
				while (!_dataSource.EOF() && !Cancel)
				{
					refGroup.Render();
				}
			}
			else
			{
				Section detail = Sections.Detail;

				// if rendering full page of labels, skip initial labels
				if (_layout.ColumnLayout == ColumnLayoutEnum.Labels)
				{
					// Each skipped label only moves the layout position by one detail height.
					// Nothing is drawn, so the first record lands on the first free label.
					for (int i = 0; i < _labelOffset; i++)
					{
						double xl, yl; // dummies
						_layout.GetSectionPosition(detail, out xl, out yl);
						_layout.UpdateSectionPosition(yl, detail.Height);
					}
				}

				// initialize _dataSource bookmark to spot first record
				_dataSource.GetBookmark();

				// render sections with pagination
				int count = 0;
				// With RecordsPerPage at 0, count never equals records after the increment. In
				// that case there are no forced page breaks and the blank-label block below is
				// skipped, since count is never below 0.
				int records = RecordsPerPage;
				while (!Cancel && !_dataSource.EOF())
				{
					detail.Render();
					count++;
					_dataSource.MoveNext();
					// Example: with records = 3 and 7 data rows, a new page starts after rows 3
					// and 6. That leaves count = 1, and the block below renders 2 blank details.
					if (count == records)
					{
						_layout.NewPage();
						count = 0;
					}
				}

				// display the blank labels on the last page
				if (count < records)
				{
					int bmk = _dataSource.GetBookmark();
					// The bookmark is moved past the last record so the padding details render
					// without data. The saved position is restored afterwards so the MovePrevious
					// below still works from the real end.
					_dataSource.SetBookmark(int.MaxValue);
					for (int i = count; i < records && !Cancel; i++)
					{
						detail.Render();
					}
					_dataSource.SetBookmark(bmk);
				}
			}

			// unbound reports should always include a detail section (bug# 17669)
			if (_dataSource.Recordset == null)
			{
				Section detail = Sections.Detail;
				detail.Render();
			}

			// clear _dataSource position
			_dataSource.MovePrevious();
		}
		private void Cleanup()
		{
			// cleanup
			_sortedFields = null;
			_isRendering = false;
			_exportFilter = null;
			_labelOffset = 0;

			// cleanup data source (for subreports, wait until main report is closing)
			if (!IsSubreport())
			{
				CloseDataSources();
			}
		}
		private void CloseDataSources()
		{
			// main _dataSource belongs to this object
			if (_dataSource != null)
			{
				_dataSource.Close();
			}

			// close data sources in subreports
			if (Fields != null)
			{
				foreach (Field f in Fields)
				{
					if (f.Subreport != null)
					{
						f.Subreport.CloseDataSources();
					}
				}
			}

			// for clarity, clear the reference to the owner report
			_ownerReport = null;

			// clear overlays referencing this report
			if (_layout != null && _layout._overlayReplacements != null)
			{
				_layout._overlayReplacements.Clear();
			}
		}

		static private string _editExpression(TalleRen report, string expression)
		{
			using (ScriptEditorForm editor = new ScriptEditorForm(report))
			{
				editor.Expression = expression;
				editor.ShowDialog();
                if (editor.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					expression = editor.Expression;
				}
			}
			return expression;
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
            // cleanup
            Cleanup();
            if (this.Layout != null) 
            {
                this.Layout.Dispose();
            }
			// cleanup base
			base.Dispose(disposing);
		}

		//--------------------------------------------------------------------------	
		#region ** events

		/// <summary>
		/// Fired when the control starts rendering the report.
		/// </summary>
		[C1Description(typeof(TalleRenStrings), "TalleRen.StartReport", "Fired when the control starts rendering the report.")]
		public event System.EventHandler StartReport;

		/// <summary>
		/// Fired when the control finishes rendering the report.
		/// </summary>
		[C1Description(typeof(TalleRenStrings), "TalleRen.EndReport", "Fired when the control finishes rendering the report.")]
		public event System.EventHandler EndReport;

		/// <summary>
		/// Fired when the control starts rendering a report and the data source is empty.
		/// </summary>
		[C1Description(typeof(TalleRenStrings), "TalleRen.NoData", "Fired when the control starts rendering a report and the data source is empty.")]
		public event System.EventHandler NoData;

		/// <summary>
		/// Fired when the control starts rendering each page.
		/// </summary>
		[C1Description(typeof(TalleRenStrings), "TalleRen.StartPage", "Fired when the control starts rendering each page.")]
		public event ReportEventHandler StartPage;

		/// <summary>
		/// Fired when the control finishes rendering each page.
		/// </summary>
		[C1Description(typeof(TalleRenStrings), "TalleRen.EndPage", "Fired when the control finishes rendering each page.")]
		public event ReportEventHandler EndPage;

		/// <summary>
		/// Fired before each section is formatted. 
		/// </summary>
		/// <remarks>
		/// The Section object can be accessed through the <see cref="ReportEventArgs.Section"/> property.
		/// </remarks>
		[C1Description(typeof(TalleRenStrings), "TalleRen.StartSection", "Fired before each section is formatted.")]
		public event ReportEventHandler StartSection;

		/// <summary>
		/// Fired before each section is printed.
		/// </summary>
		/// <remarks>
		/// The Section object can be accessed through the <see cref="ReportEventArgs.Section"/> property.
		/// </remarks>
		[C1Description(typeof(TalleRenStrings), "TalleRen.PrintSection", "Fired before each section is printed.")]
		public event ReportEventHandler PrintSection;

		/// <summary>
		/// Fired when the control finishes rendering each section.
		/// </summary>
		/// <remarks>
		/// The Section object can be accessed through the <see cref="ReportEventArgs.Section"/> property.
		/// </remarks>
		[C1Description(typeof(TalleRenStrings), "TalleRen.EndSection", "Fired when the control finishes rendering each section.")]
		public event ReportEventHandler EndSection;

		/// <summary>
		/// Fired when an error occurs while rendering a report.
		/// </summary>
		/// <remarks>
		/// You can access the exception object through the <see cref="ReportEventArgs.Exception"/> property.
		/// </remarks>
		[C1Description(typeof(TalleRenStrings), "TalleRen.ReportError", "Fired when an error occurs while rendering a report.")]
		public event ReportEventHandler ReportError;

		/// <summary>
		/// Fired before the control displays the Report Parameters dialog.
		/// </summary>
		[C1Description(typeof(TalleRenStrings), "TalleRen.InitializeParametersDialog", "Fired before the control displays the Report Parameters dialog.")]
		public event DialogEventHandler InitializeParametersDialog;

		/// <summary>
		/// Fired before the control adds an outline entry to the report.
		/// </summary>
		[C1Description(typeof(TalleRenStrings), "TalleRen.AddOutlineEntry", "Fired before the control adds an outline entry to the report.")]
		public event AddOutlineEntryHandler AddOutlineEntry;
		#endregion

		protected void OnStartReport(System.EventArgs e)
		{
			if (this.StartReport != null)
				this.StartReport(this, e);
		}
		protected void OnEndReport(System.EventArgs e)
		{
			if (this.EndReport != null)
				this.EndReport(this, e);
		}
		protected void OnNoReportData(System.EventArgs e)
		{
			if (this.NoData != null)
				this.NoData(this, e);
		}
		protected void OnStartPage(ReportEventArgs e)
		{
			if (this.StartPage != null)
				this.StartPage(this, e);
		}
		protected void OnEndPage(ReportEventArgs e)
		{
			if (this.EndPage != null)
				this.EndPage(this, e);
		}
		protected void OnStartSection(ReportEventArgs e)
		{
			if (this.StartSection != null)
				this.StartSection(this, e);
		}
		protected void OnPrintSection(ReportEventArgs e)
		{
			if (this.PrintSection != null)
				this.PrintSection(this, e);
		}
		protected void OnEndSection(ReportEventArgs e)
		{
			if (this.EndSection != null)
				this.EndSection(this, e);
		}
		protected void OnReportError(ReportEventArgs e)
		{
			if (this.ReportError != null)
				this.ReportError(this, e);
		}
		internal protected void OnInitializeParametersDialog(DialogEventArgs e)
		{
			if (this.InitializeParametersDialog != null)
				this.InitializeParametersDialog(this, e);
		}
		internal protected void OnAddOutlineEntry(ReportEventArgs e)
		{
			if (this.AddOutlineEntry != null)
				AddOutlineEntry(this, e);
		}
		internal bool IsReportOrAnySubReportDirty()
		{
			if (this.IsDirty)
				return true;
			foreach (Field f in Fields)
			{
				if (f.Subreport != null && f.Subreport.IsReportOrAnySubReportDirty())
				{
					return true;
				}
			}
			return false;
		}
        internal void FireStartReport()
        {
            // Pumping messages here lets UI code run in the middle of a render. That is why Load
            // and RenderReportInternal reject calls while _isRendering is set.
            if (_doEvents)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            this.OnStartReport(System.EventArgs.Empty);
        }
        internal void FireEndReport()
        {
            this.OnEndReport(System.EventArgs.Empty);
            _script.Execute(_onClose);
        }
        internal void FireNoData()
        {
            this.OnNoReportData(System.EventArgs.Empty);
            _script.Execute(_onNoData);
        }
        internal void FireStartPage()
        {
            if (_doEvents)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            this.OnStartPage(new ReportEventArgs(this.GetLayout()._currPage));
            _script.Execute(_onPage);
        }
        internal void FireEndPage()
        {
            if (_doEvents)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            this.OnEndPage(new ReportEventArgs(this.GetLayout()._currPage));
        }
        internal void FireStartSection(int section)
        {
            if (_doEvents)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            Section sec = (Section)_sections[section];
            this.OnStartSection(new ReportEventArgs(this.GetLayout()._currPage, section));
            _script.Execute(sec._onFormat);
        }
        internal void FirePrintSection(int section)
        {
            if (_doEvents)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            Section sec = (Section)_sections[section];
            this.OnPrintSection(new ReportEventArgs(this.GetLayout()._currPage, section));
            _script.Execute(sec._onPrint);
        }
        internal void FireEndSection(int section)
        {
            if (_doEvents)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            this.OnEndSection(new ReportEventArgs(this.GetLayout()._currPage, section));
        }
        internal void FireReportError(Exception exception, bool fatal)
        {
            // always climb up the tree and fire the event at the main report (bug ##17500)
            if (_ownerReport != null)
            {
                _ownerReport.FireReportError(exception, fatal);
                return;
            }

            // handle the error event at the main report
            ReportEventArgs e = new ReportEventArgs(GetLayout()._currPage, exception, fatal);
            this.OnReportError(e);

            // throw the exception if unhandled
            if (!e.Handled)
            {
                throw exception;
            }

            // execute the OnError script if it was handled
            _script.Execute(_onError, false);
        }
        internal string FireAddOutlineTag(string tagText, int section)
        {
            if (this._doEvents)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            ReportEventArgs e = new ReportEventArgs(this.GetLayout()._currPage, section, tagText);
            this.OnAddOutlineEntry(e);
            // When a handler sets Handled, null is returned and no outline entry is made.
            // Otherwise the text, possibly changed by the handler, is used.
            if (!e.Handled)
            {
                return e.Text;
            }
            return null;
        }
		internal void Load(XmlNode report)
		{
			// start clean
			Clear();

			// load and build object hierarchy
			TblPersister.Load(this, xszReportProps, report);

			// discover file format build number
			string reportBuildNo = string.Empty;
			XmlAttribute xmlVersion = report.Attributes["version"];
			if (xmlVersion != null)
			{
				reportBuildNo = xmlVersion.InnerText;
			}

			// find out if this report definition has 2.6-style fields or not
			// (bug #16565)
			bool usesControls = (report.SelectSingleNode("Fields/Field/BackStyle") != null);

			// groups
			_groups = new ArrayList();
			XmlNodeList nodes = report.SelectNodes("Groups/Group");
			for (int i = 0; i < nodes.Count; i++)
			{
				Group g = new Group(this);
				TblPersister.Load(g, xszGroupProps, nodes[i]);
				_groups.Add(g);
			}

			// sections (preserve section type, bug# 18208)
			_sections = new ArrayList();
			nodes = report.SelectNodes("Sections/Section");
			for (int i = 0; i < nodes.Count; i++)
			{
				// load section
				Section s = new Section(this);
				TblPersister.Load(s, xszSectionProps, nodes[i]);

				// expand section array if required
				int n = i;
				XmlNode typeNode = nodes[i].SelectSingleNode("Type");
				if (typeNode != null)
				{
					try
					{
						n = int.Parse(typeNode.InnerText, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
					}
					catch
					{
					}
				}
				// types outside the range of known sections fall back to the section position
				int maxSections = Math.Max(nodes.Count, 5 + 2 * _groups.Count);
				if (n < 0 || n >= maxSections) n = i;
				// Pad with placeholder sections so the slot at index n exists before it is
				// assigned. Slots skipped here keep an unnamed placeholder; Normalize only names
				// the sections it appends itself.
				while (_sections.Count <= n)
				{
					_sections.Add(new Section(this));
				}

				// store it
				_sections[n] = s;
			}

			// fields
			_fields = new ArrayList();
			nodes = report.SelectNodes("Fields/Field");
			for (int i = 0; i < nodes.Count; i++)
			{
				// create field object
				XmlNode nodeField = nodes[i];
				Field f = CreateField(nodeField);
				f._ownerReport = this; // belongs to us

				// check for the XML <Font> element
				XmlNodeList fonts = nodes[i].SelectNodes("Font");
				// The font holder has to exist before the properties are persisted; otherwise the
				// Font values loaded below would be lost.
				if (fonts.Count > 0)
				{
					// has a font definition - create the font holder now
					// before assigning properties, or we could loose the font
					f.Font = new FontHolder(this);
				}

				// load its props
				TblPersister.Load(f, xszFieldProps, nodeField);

				// detect incompatible field line spacing (bug# 19836 / TFS 7814, part 2) 
				Build build = Build.ParseFromString(reportBuildNo);
				// A missing or malformed version attribute gives a null build, which is treated
				// like an older build, so LineSpacing is forced to 100 for that field.
				if (build == null || Build.Compare(build, s_LineSpacingBuild) < 0)
				{
					f.LineSpacing = 100d;
				}

				// fix transparency in fields without <BackStyle>...</BackStyle> element (for backwards
				// compatibility with versions before 2.7, when we introduced this property)
                if (usesControls &&
                    f.BackColor != Utils.TransparentColor &&
                    nodeField.SelectSingleNode("BackStyle") == null)
                {
                    f.BackColor = Utils.TransparentColor;
                }

				// done
				_fields.Add(f);
			}

			// normalize
			Normalize();

			// report is dirty
			IsDirty = true;
		}
		internal Encoding GetEncoding()
		{
			foreach (Field f in Fields)
			{
				string s = f.Text;
				// The loop scans each field's text from the end. Any character above 0xff makes
				// the file UTF-8; otherwise the system default ANSI encoding is used. A null Text
				// counts as empty.
				for (int i = s == null ? 0 : s.Length; i-- > 0; )
				{
					if (s[i] > 0xff)
					{
						return Encoding.UTF8;
					}
				}
			}
			return Encoding.Default;
		}
		internal Section GetSection(SectionTypeEnum st, bool onlyIfVisible)
		{
			// A section type beyond the current list returns null instead of throwing. Invisible
			// sections also return null when onlyIfVisible is true.
			if ((int)st >= _sections.Count)
				return null;
			Section s = (Section)_sections[(int)st];
			return (onlyIfVisible && !s._visible) ? null : s;
		}
		internal Section GetSection(SectionTypeEnum st)
		{
			return GetSection(st, true);
		}
		internal Layout GetLayout()
		{
			// walk up until you find the root report
			TalleRen c = this;
			while (c._ownerReport != null)
			{
				c = c._ownerReport;
			}

			// return root layout
			return c.Layout;
		}
		internal ExportFilter GetExportFilter()
		{
			TalleRen c = this;
			while (c._ownerReport != null)
			{
				c = c._ownerReport;
			}
			return c._exportFilter;
		}
		internal bool IsSubreport()
		{
			return _ownerReport != null;
		}
		internal void RenderReport()
		{
			try
			{
				RenderReportInternal();
			}
			finally
			{
				// cleanup after generating
				try
				{
					// don't throw errors here, preventing throw of renderinternal error
					Cleanup();
				}
				catch
				{ }
			}
		}
        internal void RenderReport(ExportFilter filter, bool reuse)
        {
			try
			{
				// The upper-cased, trimmed RecordSource is used only to detect the PARAMETERS
				// prefix below. A null RecordSource becomes an empty string so StartsWith is safe.
				string RecordSourceUpper = this.DataSource.RecordSource;
				if (RecordSourceUpper == null)
				{ // field not set it eq to string.Empty
					RecordSourceUpper = string.Empty;
				}
				else
				{
					RecordSourceUpper = RecordSourceUpper.Trim().ToUpper();
				}

				// SSRS compat - dirty parameter handling, otherwise reused instance generates same results (bug#19377)
				if (_isDirty)
				{
					_exportFilter = filter;
                    // render into shared surface
					RenderReportInternal();

					// keep report dirty unless a paged image filter is used
                    if (!filter.IsPaged() || !filter.UsesImages())
					{
						IsDirty = true;
                    }
				}
				else
				{
					// don't reset layout if PARAMETERS (bug#20602) and surface can be reused (as in SSRS)
					if (!RecordSourceUpper.StartsWith("PARAMETERS") && filter.UsesImages() && filter.IsPaged())
					{
						filter.StartReport(this);
						filter.EndReport();
						return;
					}

					// Rendering goes into a fresh document so the layout's current document, which
					// may still be in use for display, is not overwritten. The old document is put
					// back once rendering finishes.
					C1PrintDocument prevDoc = this._layout._doc;
					this._layout._doc = new C1PrintDocument("LICENSE_KEY_PLACEHOLDER");

					_exportFilter = filter;
					RenderReportInternal();

					// restore document owned by layout
					// needed in ssrs surface export
					this._layout._doc = prevDoc;
					// reset _isDirty so that we can call RenderReport multiple times with the same output in export filters
					IsDirty = false;
				}
			}
			finally
			{
				// cleanup after generating
				try
				{
					// don't throw errors here, preventing throw of renderinternal error
					Cleanup();
				}
				catch
				{ }
			}
		}
		internal void RenderReportInternal()
		{
			// validate
			if (_isRendering)
				throw new Exception(TalleRenStrings.Busy);

			// initialization
			this._layout._doc.Clear();
			Normalize();
			SortFields(false);
			_cancel = _cancelSR = false;
			_script.Reset();

			// no sections, quit
			if (_sections.Count == 0)
				return;

			// fire the "report start" event in the main report
			FireStartReport();

			// asked to stop?
			if (Cancel)
				return;

			// open _dataSource
			// only recreate the _dataSource if it's not been opened in an event or script
			if (_dataSource.Recordset == null)
			{
				_dataSource.Open(IsSubreport());
			}
			
			// see if the _dataSource has queried for cancellation
			if (_dataSource.Cancel())
			{
				Cancel = true;
				return;
			}

			// execute the OnOpen script
			_script.Execute(_onOpen);

			// asked to stop?
			if (Cancel)
				return;

			// sort and filter _dataSource
			_dataSource.SortAndFilter(false);

			// see if the _dataSource has queried for cancellation again
			// (one more time because script may have changed sort/filter)
			if (_dataSource.Cancel())
			{
				Cancel = true;
				return;
			}

			// fire the "NoData" event if _dataSource is empty
			if (!_dataSource.HasData())
			{
				FireNoData();

				// abort rendering if requested
				if (Cancel)
					return;
			}

			// ready to go
			_isRendering = true;
			_dataSource.MoveFirst();
			try
			{
				this._layout.StartDoc();

				// abort rendering if requested
				if (Cancel)
					return;

				// fill document with pages
				RenderDoc();
				this._layout.EndDoc();

				// fire the "end report" event
				FireEndReport();

				// reset 'dirty' flag
				IsDirty = false;
			}
			finally
			{
				// cleanup the drawing layer if the report failed
                if (!IsSubreport() && this._layout._doc.BusyState == BusyStateEnum.Generating)
				{
                    this._layout._doc.EndDoc();
				}
			}
		}
		internal void Normalize()
		{
			// make sure we have all the predefined sections
			string[] predefinedSectionNames = { 
				"Detail", "Header", "Footer", "PageHeader", "PageFooter"
			};
			int cc = _sections.Count;
			// The list always holds Detail, Header, Footer, PageHeader and PageFooter, followed by
			// a header/footer pair for each group. For example, index 5 is "GroupHeader0", index 6
			// "GroupFooter0" and index 7 "GroupHeader1". Appended sections start hidden.
			int expected = 5 + 2 * _groups.Count;
			for (int i = cc; i < expected; i++)
			{
				Section section = new Section(this);
				section.Name = (i < 5) ? predefinedSectionNames[i] :
					string.Format(System.Globalization.CultureInfo.CurrentCulture, 
						"Group{0}{1}", ((i % 2 == 0) ? "Footer" : "Header"), ((i - 5) / 2));
				section._visible = false;
				_sections.Add(section);
			}

			// make sure all objects have the right parents
			_dataSource._ownerReport = this;
			_layout._ownerReport = this;
			_layout._layoutDirty = true;

			// with groups
			for (int i = 0; i < _groups.Count; i++) 
			{
				Group g = (Group)_groups[i];
				g._ownerReport = this;
				g._index = i;
				if (g._groupByExpr == null)
				{
					g.UpdateExpression();
				}
				// Group page counts are reset only on the main report; a subreport keeps the
				// counts it collected.
				if (_ownerReport == null)
				{
					g._pageCounts.Clear();
				}
			}

			// with sections
			for (int i = 0; i < _sections.Count; i++) 
			{
				Section s = (Section)_sections[i];
				s._ownerReport = this;
				s._index = i;
			}

			// with fields
			for (int i = 0; i < _fields.Count; i++) 
			{
				Field f = (Field)_fields[i];
				// Area's assignment of the _ownerReport
				// is made after creating by Area._addInternal(...) method
				// and remain equal to zero.
				// Therefore this's assigned in Normalize()
				f._ownerReport = this;
				f._index = i;
				// just to get other fonts set correctly
				f.Font = f.Font;
				// if no expression, or old expression, update it
				if (f._expr == null)
				{
					f.UpdateExpression();
				}
			}
		}
		internal void SortFields(bool mainList)
		{
			if (mainList)
			{
				_fields.Sort(new FieldComparer());
				return;
			}

			// create a copy of the field list and sort it,
			// so we can access evenly spread sibling fields 
			// without breaking stacking order.
			_sortedFields = new ArrayList(_fields);
			_sortedFields.Sort(new FieldComparer());
		}

		//--------------------------------------------------------------------------	
		#region ** public interface

		internal bool IsDirty
		{
			get { return _isDirty; }
			set { _isDirty = value; }
		}
		/// <exclude/>
		public void BeginInit()
		{
			_initComplete = false;
		}
		/// <exclude/>
		public void EndInit()
		{
			_initComplete = true;
		}

		/// <summary>
		/// Gets an array of strings containing the names of all the reports defined
		/// in a report definition file.
		/// </summary>
		/// <param name="fileName">Name of the file containing the report definition.</param>
		/// <returns>A string array containing the available report names.</returns>
		/// <remarks>
		/// <para>You may use any number of report definitions within a single report definition file.</para>
		/// 
		/// <para>To load a particular report from the file returned by this method, use
		/// the <see cref="TalleRen.Load(String,String)"/> method.</para>
		/// </remarks>
		static public string[] GetReportList(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			// No external resolver, so DTDs and external entities in the file are not fetched.
			doc.XmlResolver = null;
			doc.PreserveWhitespace = true;
			doc.Load(fileName);
			return GetReportList(doc);
		}
		/// <summary>
		/// Gets an array of strings containing the names of all the reports defined
		/// in a report definition file.
		/// </summary>
		/// <param name="doc">An <see cref="XmlDocument"/> containing the report definition.</param>
		/// <returns>A string array containing the available report names.</returns>
		/// <remarks>
		/// <para>You may use any number of report definitions within a single report definition.</para>
		/// 
		/// <para>To load a particular report from the <see cref="XmlDocument"/> returned by this method, 
		/// use the <see cref="TalleRen.Load(XmlDocument,String)"/> method.</para>
		/// </remarks>
		static public string[] GetReportList(XmlDocument doc)
		{
			XmlNodeList nodes = doc.SelectNodes("Reports/Report/Name");
			// Returns null, not an empty array, when the document holds no reports; callers check
			// both.
			if (nodes.Count < 1)
				return null;

			string[] names = (string[])Array.CreateInstance(typeof(string), nodes.Count);
			for (int i = 0; i < nodes.Count; i++)
			{
				names[i] = nodes[i].InnerText;
			}
			return names;
		}
		/// <summary>
		/// Gets an array of strings containing the names of all the reports defined
		/// in a report definition file.
		/// </summary>
		/// <param name="fileName">Name of the file containing the report definition.</param>
		/// <returns>A string array containing the available report names.</returns>
		/// <remarks>
		/// <para>You may use any number of report definitions within a single report definition file.</para>
		/// 
		/// <para>To load a particular report from the file returned by this method, use
		/// the <see cref="TalleRen.Load(String,String)"/> method.</para>
		/// </remarks>
		public string[] GetReportInfo(string fileName)
		{
			return GetReportList(fileName);
		}
		/// <summary>
		/// Gets an array of strings containing the names of all the reports defined
		/// in a report definition file.
		/// </summary>
		/// <param name="doc">An <see cref="XmlDocument"/> containing the report definition.</param>
		/// <returns>A string array containing the available report names.</returns>
		/// <remarks>
		/// <para>You may use any number of report definitions within a single report definition.</para>
		/// 
		/// <para>To load a particular report from the <see cref="XmlDocument"/> returned by this method, 
		/// use the <see cref="TalleRen.Load(XmlDocument,String)"/> method.</para>
		/// </remarks>
		public string[] GetReportInfo(XmlDocument doc)
		{
			return GetReportList(doc);
		}
		/// <summary>
		/// Loads a report definition from a file.
		/// </summary>
		/// <param name="fileName">File name.</param>
		/// <param name="reportName">Name of the report within the file.</param>
		/// <remarks>
		/// Report definition files are plain text and may contain more than one report 
		/// definition. Use the <see cref="TalleRen.GetReportList(string)"/> static method to get a list of
		/// the reports available in a file.
		/// </remarks>
		public void Load(string fileName, string reportName)
		{
			if (_isRendering)
			{
				throw new Exception(TalleRenStrings.Busy);
			}
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.PreserveWhitespace = true;
			doc.Load(fileName);
			Load(doc, reportName);
		}
		/// <summary>
		/// Loads a report definition stored in an XmlDocument.
		/// </summary>
		/// <param name="doc">XmlDocument containing the report.</param>
		/// <param name="reportName">Name of the report within the document.</param>
		/// <remarks>
		/// A single XML report definition file may contain more than one report 
		/// definition. Use the <see cref="TalleRen.GetReportList(XmlDocument)"/> static method to get a list of
		/// the reports available in an XML document.
		/// </remarks>
		public void Load(XmlDocument doc, string reportName)
		{
			// make sure we can do this
			if (_isRendering)
			{
				throw new Exception(TalleRenStrings.Busy);
			}

			// detect origin
			string baseURI = doc.BaseURI;
			// Only a file URI is reduced to a plain path. An empty BaseURI, as for a document
			// loaded from a string, leaves the picture path unchanged below.
			if (baseURI.StartsWith("file:///"))
				baseURI = baseURI.Substring(8);

			// validate before loading
			string[] names = GetReportInfo(doc);
			if (names == null || names.Length == 0)
				throw new ArgumentException(string.Format(TalleRenStrings.NoReportDefinitions, baseURI));

			foreach (string name in names)
			{
				// Report names are matched without regard to case, and ReportName takes the
				// spelling stored in the file.
				if (string.Compare(name, reportName, true, System.Globalization.CultureInfo.CurrentCulture) == 0)
				{
					ReportName = name;
					break;
				}
			}

			// load into this report
			XmlNode repNode = null;
			foreach (XmlNode n in doc.SelectNodes("Reports/Report/Name"))
			{
				if (string.Compare(n.InnerText, reportName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					repNode = n.ParentNode;
					break;
				}
			}
			// An unknown name throws after the stored name has been checked, and the current
			// definition is left untouched.
			if (repNode == null)
				throw new ArgumentException(string.Format(TalleRenStrings.ReportNotFound, reportName, baseURI));

			// patch image path for bug#19121 - report-relative path support
			if (baseURI.Length > 0)
			{
				PictureHolder.SetDefaultPath(baseURI);
			}

			// load report definition
			Load(repNode);
		}
		/// <summary>
		/// Persists the report data to an XML file.
		/// </summary>
		/// <param name="fileName">Name of the file to create.</param>
		/// <remarks>
		/// The report definition consists of the list of section, groups, and fields,
		/// plus a few other properties that define the report layout, data source,
		/// and behavior. The report definition does not contain the data source 
		/// contents, nor the recordset to be used.
		/// </remarks>
		public void Save(string fileName)
		{
			Save(fileName, false);
		}
		/// <summary>
		/// Persists the report data to an XML file.
		/// </summary>
		/// <param name="fileName">Name of the file to create.</param>
		/// <param name="embedAll">Indicates whether to embed any images used by the report,
		/// including subreports.</param>
		/// <remarks>
		/// The report definition consists of the list of section, groups, and fields,
		/// plus a few other properties that define the report layout, data source,
		/// and behavior. The report definition does not contain the data source 
		/// contents, nor the recordset to be used.
		/// </remarks>
		public void Save(string fileName, bool embedAll)
		{
			Save(fileName, embedAll, embedAll);
		}
		/// <summary>
		/// Persists the report data to an XML file.
		/// </summary>
		/// <param name="fileName">Name of the file to create.</param>
		/// <param name="embedPics">Indicates whether to embed any images used by the report definition.</param>
		/// <param name="embedSubs">Indicates whether to embed any subreports defined in this report definition.</param>
		/// <remarks>
		/// <para>If subreports are not embedded, then the report definition is incomplete
		/// and should not be persisted without the accompanying subreport definitions.</para>
		/// 
		/// <para>The report definition consists of the list of section, groups, and fields,
		/// plus a few other properties that define the report layout, data source,
		/// and behavior. The report definition does not contain the data source 
		/// contents, nor the recordset to be used.</para>
		/// </remarks>
		public void Save(string fileName, bool embedPics, bool embedSubs)
		{
			XmlTextWriter writer = null;
			try 
			{
				// create the text writer
				writer = new XmlTextWriter(fileName, GetEncoding());
				writer.Formatting = Formatting.Indented;
				writer.Indentation = 2;

				// start the document
				writer.WriteStartDocument();
				writer.WriteStartElement("Reports");
				Save(writer, embedPics, embedSubs);
				writer.WriteEndElement();
			}
			finally
			{
				// close the file
				if (writer != null)
				{
					writer.Close();
				}
			}
		}
		/// <summary>
		/// Persists the report data to an <see cref="XmlWriter"/>.
		/// </summary>
		/// <param name="writer"><see cref="XmlWriter"/> to save to.</param>
		public void Save(XmlTextWriter writer)
		{
			Save(writer, false, false);
		}
		/// <summary>
		/// Persists the report data to an <see cref="XmlWriter"/>.
		/// </summary>
		/// <param name="writer"><see cref="XmlWriter"/> to save to.</param>
		/// <param name="embed">Indicates whether to embed resources (images, subreports) into the report definition.</param>
		public void Save(XmlTextWriter writer, bool embed)
		{
			Save(writer, embed, embed);
		}
		/// <summary>
		/// Persists the report data to an <see cref="XmlWriter"/>.
		/// </summary>
		/// <param name="writer"><see cref="XmlWriter"/> to save to.</param>
		/// <param name="embedPics">Indicates whether to embed any images used by the report definition.</param>
		/// <param name="embedSubs">Indicates whether to embed any subreports defined in this report definition.</param>
		public void Save(XmlTextWriter writer, bool embedPics, bool embedSubs)
		{
			// get report name to use as comment
			string name = ReportName;
			if (name == null || name.Length == 0)
				name = "Unnamed Report";

			// save report version (store assembly version)
			string buildNumber = this.GetType().Assembly.GetName().Version.ToString();

			// save report props
			writer.WriteComment("Report *** " + name + " ***");
			writer.WriteStartElement("Report");
			// This version attribute is read back by Load to decide whether older line-spacing
			// rules apply.
			writer.WriteAttributeString("version", buildNumber);
			TblPersister.Save(this, xszReportProps, writer, embedPics, embedSubs);

			// save groups
			writer.WriteStartElement("Groups");
			foreach (Group g in Groups)
			{
				writer.WriteStartElement("Group");
				TblPersister.Save(g, xszGroupProps, writer, embedPics, embedSubs);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			// save sections
			writer.WriteStartElement("Sections");
			foreach (Section s in Sections)
			{
				writer.WriteStartElement("Section");
				TblPersister.Save(s, xszSectionProps, writer, embedPics, embedSubs);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			// save controls (handle TArea subclasses, bug# 17987)
			writer.WriteStartElement("Fields");
			foreach (Field f in Fields)
			{
				writer.WriteStartElement("Field");
				TblPersister.Save(f, xszFieldProps, writer, embedPics, embedSubs);
				// Only subclasses of Field write a CustomField element. It records the assembly
				// and class that CreateField uses to rebuild the same type on load.
				if (f.GetType() != typeof(Field))
				{
					// save custom field authoring information
					writer.WriteStartElement("CustomField");
					Type t = f.GetType();
					writer.WriteAttributeString("asm", t.Assembly.GetName().Name);
					writer.WriteAttributeString("class", t.FullName);
					TblPersister.Save(f, writer, embedPics, embedSubs);
					f.Save(writer);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			// end document
			writer.WriteEndElement();
		}
		/// <summary>
		/// Clears the report definition.
		/// </summary>
		public void Clear()
		{
			_name = null;
			_groups = new ArrayList();
			_sections = new ArrayList();
			_fields = new ArrayList();
			_dataSource = new DataSource(this);
			_maxPages = 0;
			_recordsPerPage = 0;
			_onOpen = null;
			_onClose = null;
			_onNoData =null;
			_onPage = null;
			_onError = null;
			_outlineRootLevel = 0;
			_labelOffset = 0;
			_font = new FontHolder(this);
			_gsMode = GrowShrinkModeEnum.TalleRen;
			_layout.Clear();
			_reportInfo.Clear();
			_sortedFields = null;
			_cancel = false;
			_cancelSR = false;
			_isRendering = false;
			_isDirty = false;
			Normalize();
		}
		/// <summary>
		/// Evaluates (computes the value of) an expression defined in TalleRen's simple scripting language.
		/// </summary>
		/// <param name="expression">Expression to compile.</param>
		/// <returns>The value of the expression.</returns>
		/// <remarks>
		/// This method is useful for testing scripts without having to rely on 
		/// actual events taking place in the component.
		/// </remarks>
		public object Evaluate(string expression)
		{
			return _script.Evaluate(expression);
		}
		/// <summary>
		/// Executes a statement defined in TalleRen's simple scripting language.
		/// </summary>
		/// <param name="statement">Statement to execute.</param>
		/// <remarks>
		/// This method is useful for testing scripts without having to rely on 
		/// actual events taking place in the component.
		/// </remarks>
		public void Execute(string statement)
		{
			_script.Execute(statement);
		}
		/// <summary>
		/// Checks for syntax errors in an expression defined in TalleRen's simple scripting language.
		/// </summary>
		/// <param name="expression">Expression to check.</param>
		/// <returns>A C# Exception object if the script could not be parsed, or null if the script is valid.</returns>
		/// <remarks>
		/// Note that this method does not return <b>error values</b>, such as a <b>runtime</b> errors 
		/// (division by zero, etc), it only checks for <b>syntax</b> errors such as unknown symbols or
		/// unbalanced parentheses.
		/// </remarks>
		public Exception ParseExpression(string expression)
		{
			try
			{
				_script.ParseExpression(expression);
			}
			catch (Exception e)
			{
				return e;
			}
			return null;
		}
		/// <summary>
		/// Checks for syntax errors in a statement defined in TalleRen's simple scripting language.
		/// </summary>
		/// <param name="statement">Statement to check.</param>
		/// <returns>A C# Exception object if the script could not be parsed, or null if the script is valid.</returns>
		/// <remarks>
		/// Note that this method does not return <b>error values</b>, such as a <b>runtime</b> errors 
		/// (division by zero, etc), it only checks for <b>syntax</b> errors such as unknown symbols or
		/// unbalanced parentheses.
		/// </remarks>
		public Exception ParseStatement(string statement)
		{
			try
			{
				_script.ParseStatement(statement);
			}
			catch (Exception e)
			{
				return e;
			}
			return null;
		}
		/// <summary>
		/// Renders the report (generates and fills the <see cref="TalleRen.C1Document"/> object).
		/// </summary>
		/// <remarks>
		/// If you want to print the report or export it to a file, follow this call
		/// to <b>Render</b> with a call to the <see cref="C1PrintDocument.Print()"/> method or the
		/// <see cref="C1PrintDocument.Export(ExportProvider, Stream)"/> method.
		/// </remarks>
		public void Render()
		{
			RenderReport();
		}
		/// <overload>Exports the report preview to a file or stream.</overload>
		/// <summary>
		/// Renders the report generating a file in one of the supported file formats.
		/// </summary>
		/// <param name="stream">Destination stream.</param>
		/// <param name="fmt">Determines the output format (PDF, HTML, TEXT, etc).</param>
		public void RenderToStream(Stream stream, FileFormatEnum fmt)
		{
			RenderToStream(stream, fmt, null, null);
		}
		/// <summary>
		/// Renders the report generating a file in one of the supported file formats.
		/// </summary>
		/// <param name="stream">Destination stream.</param>
		/// <param name="fmt">Determines the output format (PDF, HTML, TEXT, etc).</param>
		/// <param name="idPrefix">Optional prefix used to avoid ID conflicts in the export file.</param>
		/// <param name="fileName">Optional file name used in paged HTML or XML reports.</param>
		public void RenderToStream(Stream stream, FileFormatEnum fmt, string idPrefix, string fileName)
		{
			// Directory.Exists returns false for null, so a missing fileName passes through
			// unchanged.
			if (Directory.Exists(fileName))
			{ // check for directory exists (bug #17859)
				fileName = Path.Combine(fileName, "temp.xml");
			}
			ExportFilter ff = null;
			switch (fmt)
			{
				case FileFormatEnum.HTMLDrillDown: ff = new HtmlFilter(stream, false, true, idPrefix, fileName); break;
                case FileFormatEnum.HTMLPaged: ff = new HtmlFilter(stream, true, false, idPrefix, fileName); break;
                case FileFormatEnum.HTML: ff = new HtmlFilter(stream, false, false, idPrefix, fileName); break;
                case FileFormatEnum.PDFEmbedFonts: ff = new PdfFilter(stream, true, false); break;
                case FileFormatEnum.PDF: ff = new PdfFilter(stream, false, false); break;
                case FileFormatEnum.PDFProtected: ff = new PdfFilter(stream, true, true); break;
				case FileFormatEnum.RTF: ff = new RtfFilter(stream); break;
                case FileFormatEnum.RTFLabels: ff = new RtfLabelFilter(stream); break;
				case FileFormatEnum.Text: ff = new TextFilter(stream); break;
                case FileFormatEnum.TextSinglePage: ff = new TextFilter(stream); ((TextFilter)ff).Paged = false; break;
				case FileFormatEnum.TIFF: ff = new TiffFilter(stream); break;
				case FileFormatEnum.Excel: ff = new XlsFilter(stream); break;
                case FileFormatEnum.OpenXml: ff = new XlsFilter(stream); ((XlsFilter)ff).OpenXml = true; break;

				// all other formats are not supported
				default: throw new NotSupportedException(string.Format(TalleRenStrings.CannotRenderIntoStreams, fmt));
			}
			if (ff != null)
			{
				RenderReport(ff, true);
			}
		}
		/// <summary>
		/// Renders the report generating a file in one of the supported file formats.
		/// </summary>
		/// <param name="fileName">Name of the output file to generate.</param>
		/// <param name="fmt">Determines the output format (PDF, HTML, TEXT, etc).</param>
		public void RenderToFile(string fileName, FileFormatEnum fmt)
		{			
			ExportFilter ff = null;
			switch (fmt)
			{
                // --- exports that work only with filenames ---
                case FileFormatEnum.HTMLDrillDown: ff = new HtmlFilter(fileName, false, true); break;
                case FileFormatEnum.HTMLPaged: ff = new HtmlFilter(fileName, true, false); break;
                case FileFormatEnum.HTML: ff = new HtmlFilter(fileName, false, false); break;
                case FileFormatEnum.PDFEmbedFonts: ff = new PdfFilter(fileName, true, false); break;
                case FileFormatEnum.PDF: ff = new PdfFilter(fileName, false, false); break;
                case FileFormatEnum.PDFProtected: ff = new PdfFilter(fileName, true, true); break;
                case FileFormatEnum.PDFPrintUtil: ff = new PdfFilter(fileName, false, false); break;
                case FileFormatEnum.RTF: ff = new RtfFilter(fileName); break;
                case FileFormatEnum.RTFLabels: ff = new RtfLabelFilter(fileName); break;
                case FileFormatEnum.Text: ff = new TextFilter(fileName); break;
                case FileFormatEnum.TextSinglePage: ff = new TextFilter(fileName); ((TextFilter)ff).Paged = false; break;
                case FileFormatEnum.Metafile: ff = new MetafileFilter(fileName); break;
                case FileFormatEnum.Excel: ff = new XlsFilter(fileName); break;
                case FileFormatEnum.OpenXml: ff = new XlsFilter(fileName); ((XlsFilter)ff).OpenXml = true; break;
                case FileFormatEnum.TIFF: ff = new TiffFilter(fileName); break;
				// all other formats are not supported
			}
			if (ff != null)
			{
				RenderReport(ff, true);
			}
		}
		/// <summary>
		/// Renders the report sending the output to a specific filter.
		/// </summary>
		/// <param name="filter">Filter to receive the previewer (RTF, PDF, etc).</param>
		/// <remarks>
		/// <para>You may use this method to export the document to any file format or object
		/// for which an <see cref="ExportFilter"/> class is available.</para>
		/// </remarks>
		public void RenderToFilter(ExportFilter filter)
		{
			// A filter that has already been disposed is rejected before any rendering starts.
			if (filter._disposed)
			{
				throw new System.ApplicationException(TalleRenStrings.FilterDisposed);
			}
			RenderReport(filter, false);
		}
		/// <summary>
		/// Clears all report properties and loads a report definition from another report.
		/// </summary>
		/// <param name="sourceReport">Source report to get definition from.</param>
		public void CopyFrom(TalleRen sourceReport)
		{
			// start clean
			Clear();

			// copy report info
			TblPersister.Copy(this, sourceReport, xszReportProps);

			// copy groups
			_groups = new ArrayList();
			foreach (Group gSource in sourceReport.Groups)
			{
				Group gDest = new Group(this);
				TblPersister.Copy(gDest, gSource, xszGroupProps);
				_groups.Add(gDest);
			}

			// copy sections
			_sections = new ArrayList();
			foreach (Section oldSection in sourceReport.Sections)
			{
				Section newSection = new Section(this);
				TblPersister.Copy(newSection, oldSection, xszSectionProps);
				_sections.Add(newSection);
			}

			// copy fields
			_fields = new ArrayList();
			foreach (Field oldField in sourceReport.Fields)
			{
				// Fields are cloned, while groups and sections are copied property by property.
				// The data object and recordset are shared with the source, not copied.
				Field newField = (Field)((ICloneable)oldField).Clone();
				newField._ownerReport = this;
				_fields.Add(newField);
			}

			// copy data source properties
			DataSource.DataObject = sourceReport.DataSource.DataObject;
			DataSource.Recordset = sourceReport.DataSource.Recordset;

			// finalize
			Normalize();
			IsDirty = true;
		}
		/// <summary>
		/// Exposes a script variable.
		/// </summary>
		/// <param name="name">Name of the variable within scripts.</param>
		/// <param name="value">Value of the variable.</param>
		public void AddScriptObject(string name, object value)
		{
			_script.AddScriptObject(name, value);
		}
		/// <summary>
		/// Exposes a script variable.
		/// </summary>
		/// <param name="name">Name of the variable within scripts.</param>
		/// <param name="value">Value of the variable.</param>
		/// <param name="addToSubreports">Indicates whether to add the object to subreports. Deprecated.</param>
		public void AddScriptObject(string name, object value, bool addToSubreports)
		{
			_script.AddScriptObject(name, value);
			if (addToSubreports)
			{
				foreach (Field f in Fields)
				{
					if (f.Subreport != null)
					{
						f.Subreport.AddScriptObject(name, value, true);
					}
				}
			}
		}
		#endregion

		//------------------------------------------------------------------
		#region ** Wpf Interop
		/// <summary>
		/// Gets the <see cref="FixedDocumentSequence"/> of the rendered report.
		/// </summary>
		/// <remarks>
		/// <para>This property gets the FixedDocumentSequence property of the
		/// C1PrintDocument object. You may use it to plug the report into a
		/// WPF Print/PrintPreview dialog.</para>
		/// </remarks>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public FixedDocumentSequence FixedDocumentSequence
		{
			get
			{
				return C1Document.FixedDocumentSequence;
			}
		}
		#endregion

		//------------------------------------------------------------------
		#region ** Public property interface
		//-----------------------------------
		/// <summary>
		/// Gets or sets the report name.
		/// </summary>
		[ 
		RefreshProperties(RefreshProperties.All),
		DefaultValue(null),
		MergableProperty(false),
		ParenthesizePropertyName(true),
		C1Category(typeof(TalleRenStrings), "Design"),
		C1Description(typeof(TalleRenStrings), "TalleRen.Name", "Gets or sets the report name.")
		]
		public string ReportName
		{
			get { return _name; }
			set { _name = value; }
		}
		/// <summary>
		/// Gets an object with report metadata (author, keywords, etc).
		/// </summary>
		[
        C1Category(typeof(TalleRenStrings), "Design"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		TypeConverter(typeof(ExpandableObjectConverter)),
		C1Description(typeof(TalleRenStrings), "TalleRen.ReportInfo", "Gets an object with report metadata (author, keywords, etc).")
		]
		public ReportInfo ReportInfo
		{
			get { return _reportInfo; }
			set { _reportInfo = value; }
		}
		/// <summary>
		/// Gets a <see cref="DataSource"/> object that represents the data source for the report.
		/// </summary>
		[
		C1Category(typeof(TalleRenStrings), "Data"),
		C1Description(typeof(TalleRenStrings), "TalleRen.DataSource", "Specifies the data source for the report."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public DataSource DataSource
		{
			get { return _dataSource; }
		}
		/// <summary>
		/// Gets a <see cref="Layout"/> object that defines the report page size and style.
		/// </summary>
		[
		C1Category(typeof(TalleRenStrings), "Layout"),
		C1Description(typeof(TalleRenStrings), "TalleRen.Layout", "Specifies the page layout for the report."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Layout Layout
		{
			get { return _layout; }
			// The setter ignores the value, so the layout object is always the one created in
			// Initialize.
			set {}
		}
		/// <summary>
		/// Gets the report's default font.
		/// </summary>
		/// <remarks>
		/// <para>This font is used if a field does not define its own font.</para>
		/// </remarks>
		/// <seealso cref="GridFieldBase.Font"/>
		[
		C1Category(typeof(TalleRenStrings), "Appearance"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		C1Description(typeof(TalleRenStrings), "TalleRen.Font", "Specifies the default font for the report.")
		]
		public FontHolder Font
		{
			get { return _font; }
			set
			{
				// A null font, or a holder without a font, is ignored. Otherwise the font is
				// copied into a new holder owned by this report.
				if (value != null && value.Font != null)
					_font = new FontHolder(this, value._font);
			}
		}
		/// <summary>
		/// Gets or sets the maximum number of pages to render.
		/// </summary>
		/// <remarks>
		/// <para>Use this property if you don't want to render the entire report.</para>
		/// </remarks>
		[
		C1Category(typeof(TalleRenStrings), "Behavior"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		C1Description(typeof(TalleRenStrings), "TalleRen.MaxPages", "Gets or sets the maximum number of pages to render."),
		DefaultValue(0)
		]
		public int MaxPages
		{
			get { return _maxPages; }
			set { _maxPages = value; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether to process messages while rendering the report.
		/// </summary>
		[
		C1Category(typeof(TalleRenStrings), "Behavior"),
		C1Description(typeof(TalleRenStrings), "TalleRen.DoEvents", "Specifies whether to process messages while rendering the report."),
		DefaultValue(true)
		]
		public bool DoEvents
		{
			get { return _doEvents; }
			set { _doEvents = value; }
		}
		/// <summary>
		/// Gets or sets the script executed when the report starts rendering.
		/// </summary>
		[
		C1Category(typeof(TalleRenStrings), "Script"),
		C1Description(typeof(TalleRenStrings), "TalleRen.OnOpen", "Gets or sets the script executed when the report starts rendering."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(null),
		Editor(typeof(StatementEditor), typeof(System.Drawing.Design.UITypeEditor))
		]
		public string OnOpen
		{
			get { return _onOpen; }
			set { _onOpen = value; }
		}
		/// <summary>
		/// Gets or sets the script executed when the report finishes rendering.
		/// </summary>
		[
		C1Category(typeof(TalleRenStrings), "Script"),
		C1Description(typeof(TalleRenStrings), "TalleRen.OnClose", "Gets or sets the script executed when the report finishes rendering."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(null),
		Editor(typeof(StatementEditor), typeof(System.Drawing.Design.UITypeEditor))
		]
		public string OnClose
		{
			get { return _onClose; }
			set { _onClose = value; }
		}
		/// <summary>
		/// Gets or sets the script executed when the report has no data.
		/// </summary>
		[
		C1Category(typeof(TalleRenStrings), "Script"),
		C1Description(typeof(TalleRenStrings), "TalleRen.OnNoData", "Gets or sets the script executed when the report has no data."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(null),
		Editor(typeof(StatementEditor), typeof(System.Drawing.Design.UITypeEditor))
		]
		public string OnNoData
		{
			get { return _onNoData; }
			set { _onNoData = value; }
		}
		/// <summary>
		/// Gets or sets the script executed when a new page is created.
		/// </summary>
		[
		C1Category(typeof(TalleRenStrings), "Script"),
		C1Description(typeof(TalleRenStrings), "TalleRen.OnPage", "Gets or sets the script executed when a new page is created."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(null),
		Editor(typeof(StatementEditor), typeof(System.Drawing.Design.UITypeEditor))
		]
		public string OnPage
		{
			get { return _onPage; }
			set { _onPage = value; }
		}
		/// <summary>
		/// Gets or sets the script executed when an error occurs.
		/// </summary>
		[
		C1Category(typeof(TalleRenStrings), "Script"),
		C1Description(typeof(TalleRenStrings), "TalleRen.OnError", "Gets or sets the script executed when an error occurs."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(null),
		Editor(typeof(StatementEditor), typeof(System.Drawing.Design.UITypeEditor))
		]
		public string OnError
		{
			get { return _onError; }
			set { _onError = value; }
		}
		/// <summary>
		/// Gets or sets the value of the 'Page' variable (available in expressions and scripts).
		/// </summary>
		/// <remarks>
		/// Setting this property does not change the <see cref="TalleRen.C1Document"/> object.
		/// Instead, it changes the value of the 'Page' variable that may be used by formulas and scripts.
		/// </remarks>
		[
		Browsable(false),
		C1Category(typeof(TalleRenStrings), "Data"),
		C1Description(typeof(TalleRenStrings), "TalleRen.Page", "Gets or sets the value of the 'Page' variable (available in expressions and scripts)."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int Page
		{
			get { return this.GetLayout()._currPageScript; }
			set { this.GetLayout()._currPageScript = value; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether to cancel generation of the current report.
		/// </summary>
		/// <remarks>
		/// <para>You may use this property in scripts.</para>
		/// </remarks>
		[
		Browsable(false),
		C1Category(typeof(TalleRenStrings), "Behavior"),
		C1Description(typeof(TalleRenStrings), "TalleRen.Cancel", "Specifies whether to cancel generation of the current report."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool Cancel
		{
			get
			{
				// A subreport takes over cancellation from its owner, but cancelling a subreport
				// never cancels the owner. The setter changes only _cancel, so _cancelSR stays set
				// once inherited.
				if (!_cancel && _ownerReport != null)
				{
					_cancel = _ownerReport._cancel;
				}
				if (!_cancelSR && _ownerReport != null)
				{
					_cancelSR = _ownerReport._cancelSR;
				}
				return _cancel || _cancelSR;
			}
			set
			{
				_cancel = value;
			}
		}
		/// <summary>
		/// Determines whether the component is currently generating a report.
		/// </summary>
		[
		Browsable(false),
		C1Category(typeof(TalleRenStrings), "Behavior"),
		C1Description(typeof(TalleRenStrings), "TalleRen.IsBusy", "Determines whether the component is currently generating a report."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool IsBusy
		{
			get { return _isRendering; }
		}
		/// <summary>
		/// Gets or sets user-defined data associated with the Report.
		/// </summary>
		[
		C1Category(typeof(TalleRenStrings), "Design"),
		C1Description(typeof(TalleRenStrings), "TalleRen.Tag", "Gets or sets user-defined data associated with the Report."),
		DefaultValue(null),
		TypeConverter(typeof(StringConverter)),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public object Tag
		{
			get { return _tag; }
			set
			{
				if (_tag != value)
				{
					_tag = value;
					IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Gets the main report that contains this subreport (null for main reports).
		/// </summary>
		[
		C1Category(typeof(TalleRenStrings), "Design"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false),
		C1Description(typeof(TalleRenStrings), "TalleRen.ParentReport", "Gets the main report that contains this subreport (null for main reports).")
		]
		public TalleRen ParentReport
		{
			get { return _ownerReport; }
		}
		/// <summary>
		/// Gets a .NET <see cref="PrintDocument"/> object that represents the rendered report.
		/// </summary>
		/// <remarks>
		/// Use this property if you wish to send the report output to a different <see cref="PrintDocument"/>
		/// (such as those provided by the .NET PageSetupDialog).
		/// </remarks>
		[
		Browsable(false)
		] 
		public PrintDocument Document
		{
			get
			{
				_printDoc.UpdatePrintDocFromLayout();
				return _printDoc;
			}
		}

		/// <summary>
		/// Gets an <see cref="ArrayList"/> of <see cref="Image"/> objects that represents the rendered report pages.
		/// </summary>
		[
		Browsable(false)
		]
		public ArrayList PageImages
		{
			get
			{
				return GetLayout().CreatePageImages();
			}
		}
		/// <summary>
		/// Gets a reference to the <see cref="C1PrintDocument"/> that contains the rendered report.
		/// </summary>
		[
		Browsable(false)
		]
		public C1PrintDocument C1Document
		{
			get
			{
				RenderIfEmpty();
				// For a subreport this returns the main report's document, since subreports render
				// into it.
				return GetLayout()._ownerReport.Layout._doc;
			}
		}
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public void RenderIfEmpty()
		{
			if (this.IsEmptyOrDirty)
			{
				GetLayout()._ownerReport.Render();
			}
		}
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsEmptyOrDirty
		{
			get
			{
				TalleRen r = GetLayout()._ownerReport;
				C1PrintDocument doc = r.Layout._doc;
				// A missing or empty document, or a dirty report anywhere in the subreport tree,
				// triggers a new render from C1Document.
				return (doc == null || doc.Pages == null || doc.Pages.Count <= 0 || r.IsReportOrAnySubReportDirty());
			}
		}
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public C1PrintDocument C1DocumentInternal
		{
			get { return this.Layout._doc; }
		}
		/// <summary>
		/// Gets a <see cref="GroupCollection"/> object that represents the report groups.
		/// </summary>
		[
		Browsable(false)
		]
		public GroupCollection Groups
		{
			// Each access builds a new collection wrapper over the internal lists; the wrapper
			// holds no state of its own.
			get { return new GroupCollection(this); }
		}

		/// <summary>
		/// Gets a <see cref="SectionCollection"/> object that represents the report sections.
		/// </summary>
		[
		Browsable(false)
		]
		public SectionCollection Sections
		{
			get { return new SectionCollection(this); }
		}
		/// <summary>
		/// Gets a <see cref="FieldCollection"/> object that represents the report fields.
		/// </summary>
		[
		Browsable(false)
		]
		public FieldCollection Fields
		{
			get { return new FieldCollection(this); }
		}
		/// <summary>
		/// Gets or sets the report definition as an XML string.
		/// </summary> 
		[
		Browsable(false),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(null)
		]
		public string ReportDefinition
		{
			get
			{
				StringWriter str = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
				XmlTextWriter xml = new XmlTextWriter(str);
				// Pictures and subreports are embedded, so the string is a complete definition on
				// its own.
				Save(xml, true);
				str.Close();
				return str.ToString();
			}
			set
			{
				// save data source (report definitions should not overwrite the data source)
				object dataObject= DataSource.DataObject;

				// load new definition or clear if not there
				Clear();
				if (value == null || value.Length == 0) 
				{
					// restore data source
					DataSource.DataObject = dataObject;
					return;
				}
				try
				{
					// load new definition
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(value);
					// The string must have Report as its root element. With a Reports wrapper,
					// this lookup finds nothing.
					XmlNode root = doc.SelectSingleNode("Report");
					Load(root);
				}
				finally
				{
					// re-initialize report
					Normalize();

					// restore data source
					DataSource.DataObject = dataObject;
				}
			}
		}
		/// <summary>
		/// Gets or sets the root level used when generating outline entries in the PDF file.
		/// </summary>
		[
		Browsable(false),
		C1Category(typeof(TalleRenStrings), "Behavior"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int OutlineRootLevel
		{
			get { return _outlineRootLevel; }
			set { _outlineRootLevel = value; }
		}
		/// <summary>
		/// Sets the number of labels to skip before starting to render a report in which the 
		/// Layout.ColumnLayout property is set to ColumnLayoutEnum.Labels.
		/// </summary>
		/// <remarks>
		/// <para>This property is useful for printing on labels where several sheets have been
		/// used already, but the last one has a few labels left.</para>
		/// </remarks>
		[
		Browsable(false),
		C1Category(typeof(TalleRenStrings), "Behavior"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int LabelOffset
		{
			get { return _labelOffset; }
			set
			{
				if (_labelOffset != value)
				{
					// Negative values are rejected only when the value actually changes.
					if (value < 0)
					{
						throw new ArgumentException(TalleRenStrings.LabelOffsetCannotBeNegative);
					}
					_labelOffset = value;
					this.IsDirty = true;
				}
			}
		}
		/// <summary>
		/// Gets or sets a value determining how fields with BrowseMode set to CanGrow or CanShrink should be resized.
		/// </summary>
		/// <remarks>
		/// <para>TalleRen text flow mechanism supports <see cref="FieldDesc.Alignment"/> of <see cref="FieldAlignEnum.VerticalCenter"/>, 
		/// but does not support <see cref="FieldDesc.Alignment"/> of <see cref="FieldAlignEnum.Bottom"/>.
		/// To create a grow/shrink field which expands upwards when text grows, use <see cref="FieldAlignEnum.Bottom"/>, 
		/// set GrowShrinkMode to WordReporting and font to TrueType font.</para>
		/// </remarks>
		[
		C1Category(typeof(TalleRenStrings), "Behavior"),
		C1Description(typeof(TalleRenStrings), "TalleRen.GrowShrinkMode", "Gets or sets the method used to process CanGrow/CanShrink fields."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(GrowShrinkModeEnum.TalleRen)
		]
		public GrowShrinkModeEnum GrowShrinkMode
		{
			get { return _gsMode; }
			set
			{
				if (_gsMode != value)
				{
					_gsMode = value;
					IsDirty = true;
				}
			}
		}

        /// <summary>
        /// Gets or sets whether the component should use the .NET printing support to 
        /// obtain high resolution graphics.
        /// </summary>
        [
        C1Category(typeof(TalleRenStrings), "Behavior"),
        C1Description(typeof(TalleRenStrings), "TalleRen.UsePrinterResolution", "Specifies whether the component should use the .NET printing support to obtain high-resolution graphics."),
        DefaultValue(true)
        ]
        public bool UsePrinterResolution
        {
            get { return _usePrinterRes; }
            set
            {
                if (value != _usePrinterRes)
                {
                    _usePrinterRes = value;
                    // The reference device context is rebuilt so measurements follow the new
                    // resolution setting.
                    this._layout._refDC = new C1.Util.ReferenceDC(_usePrinterRes);
                }
            }
        }
		
		/// <summary>
		/// Gets or sets a value indicating whether the component should ignore script errors by default.
		/// </summary>
		[
		C1Category(typeof(TalleRenStrings), "Behavior"),
		C1Description(typeof(TalleRenStrings), "TalleRen.IgnoreScriptErrors", "Specifies whether the component should ignore script errors by default."),
		DefaultValue(true)
		]
		public bool IgnoreScriptErrors
		{
			get { return _ignoreScriptErrors; }
			set { _ignoreScriptErrors = value; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether to expose script objects to subreports.
		/// </summary>
		[
		C1Category(typeof(TalleRenStrings), "Behavior"),
		C1Description(typeof(TalleRenStrings), "TalleRen.ExposeScriptObjects", "Specifies whether script objects should be exposed to subreports."),
		DefaultValue(false)
		]
		public bool ExposeScriptObjects
		{
			get { return _exposeScriptObjects; }
			set { _exposeScriptObjects = value; }
		}
		/// <summary>
		/// Gets or sets the number of detail records to render per page or group.
		/// </summary>
		[
		C1Category(typeof(TalleRenStrings), "Behavior"),
		C1Description(typeof(TalleRenStrings), "TalleRen.RecordsPerPage", "Gets or sets the number of detail records to render per page or group."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(0)
		]
		public int RecordsPerPage
		{
			get { return _recordsPerPage; }
			set
			{
				if (_recordsPerPage != value)
				{
					_recordsPerPage = value;
					this.IsDirty = true;
				}
			}
		}
		//-----------------------------------

		[EditorBrowsableAttribute(EditorBrowsableState.Never)][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TalleRen[] ReportList
		{
			get { return _reportList; }
			set { _reportList = value; }
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)][Browsable(false)]
		public delegate string EditExpressionDelegate(TalleRen report, string expression);

		[EditorBrowsableAttribute(EditorBrowsableState.Never)][Browsable(false)]
		public delegate DialogResult EditDataSourceDelegate(TalleRen report);

		[EditorBrowsableAttribute(EditorBrowsableState.Never)][Browsable(false)]
		public EditDataSourceDelegate EditDataSource;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)][Browsable(false)]
		public EditExpressionDelegate EditExpression = new EditExpressionDelegate(_editExpression);
		[EditorBrowsableAttribute(EditorBrowsableState.Never)][Browsable(false)]
		public EditExpressionDelegate EditStatement = new EditExpressionDelegate(_editExpression);
		#endregion

		void IFontOwner.OnFontChanged()
		{
			// A font change makes the next C1Document access render again.
			IsDirty = true;
		}

		//------------------------------------------------------------------
		internal static C1.TalleRen.Util.TblPersister.PropDesc[] xszDataSourceProps = new C1.TalleRen.Util.TblPersister.PropDesc[]
		{
			new C1.TalleRen.Util.TblPersister.PropDesc("ConnectionString"),
			new C1.TalleRen.Util.TblPersister.PropDesc("RecordSource"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Filter"),
			new C1.TalleRen.Util.TblPersister.PropDesc("MaxRecords"),
			new C1.TalleRen.Util.TblPersister.PropDesc("MinRecords"),
			new C1.TalleRen.Util.TblPersister.PropDesc("CommandTimeOut")
		};
		internal static C1.TalleRen.Util.TblPersister.PropDesc[] xszLayoutProps = new C1.TalleRen.Util.TblPersister.PropDesc[]
		{
			new C1.TalleRen.Util.TblPersister.PropDesc("Width"),
			new C1.TalleRen.Util.TblPersister.PropDesc("MarginLeft"),
			new C1.TalleRen.Util.TblPersister.PropDesc("MarginTop"),
			new C1.TalleRen.Util.TblPersister.PropDesc("MarginRight"),
			new C1.TalleRen.Util.TblPersister.PropDesc("MarginBottom"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Orientation"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Columns"),
			new C1.TalleRen.Util.TblPersister.PropDesc("ColumnLayout"),
			new C1.TalleRen.Util.TblPersister.PropDesc("PaperSize"),
			new C1.TalleRen.Util.TblPersister.PropDesc("CustomWidth"),
			new C1.TalleRen.Util.TblPersister.PropDesc("CustomHeight"),
			new C1.TalleRen.Util.TblPersister.PropDesc("PageHeader"),
			new C1.TalleRen.Util.TblPersister.PropDesc("PageFooter"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Picture"),
			new C1.TalleRen.Util.TblPersister.PropDesc("PictureAlign"),
			new C1.TalleRen.Util.TblPersister.PropDesc("PictureScale"),
			new C1.TalleRen.Util.TblPersister.PropDesc("PictureShow"),
			new C1.TalleRen.Util.TblPersister.PropDesc("LabelSpacingX"),
			new C1.TalleRen.Util.TblPersister.PropDesc("LabelSpacingY")
		};
		internal static C1.TalleRen.Util.TblPersister.PropDesc[] xszFontProps = new C1.TalleRen.Util.TblPersister.PropDesc[]
		{
			new C1.TalleRen.Util.TblPersister.PropDesc("Bold"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Italic"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Underline"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Strikethrough"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Name"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Size")
		};
		internal static C1.TalleRen.Util.TblPersister.PropDesc[] xszGroupProps = new C1.TalleRen.Util.TblPersister.PropDesc[]
		{
			new C1.TalleRen.Util.TblPersister.PropDesc("Name"),
			new C1.TalleRen.Util.TblPersister.PropDesc("GroupBy"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Sort"),
			new C1.TalleRen.Util.TblPersister.PropDesc("KeepTogether"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Tag")
		};
		internal static C1.TalleRen.Util.TblPersister.PropDesc[] xszSectionProps = new C1.TalleRen.Util.TblPersister.PropDesc[]
		{
			new C1.TalleRen.Util.TblPersister.PropDesc("Name"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Type"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Height"),
			new C1.TalleRen.Util.TblPersister.PropDesc("KeepTogether"),
			new C1.TalleRen.Util.TblPersister.PropDesc("ForcePageBreak"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Visible"),
			new C1.TalleRen.Util.TblPersister.PropDesc("CanGrow"),
			new C1.TalleRen.Util.TblPersister.PropDesc("CanShrink"),
			new C1.TalleRen.Util.TblPersister.PropDesc("BackColor"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Repeat"),
			new C1.TalleRen.Util.TblPersister.PropDesc("OnFormat"),
			new C1.TalleRen.Util.TblPersister.PropDesc("OnPrint"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Tag")
		};
		internal static C1.TalleRen.Util.TblPersister.PropDesc[] xszFieldProps = new C1.TalleRen.Util.TblPersister.PropDesc[]
		{
			new C1.TalleRen.Util.TblPersister.PropDesc("Name"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Section"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Text"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Calculated"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Format"),
			new C1.TalleRen.Util.TblPersister.PropDesc("BarCode"),
			new C1.TalleRen.Util.TblPersister.PropDesc("CheckBox"),
			new C1.TalleRen.Util.TblPersister.PropDesc("RTF"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Left"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Top"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Width"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Height"),
			new C1.TalleRen.Util.TblPersister.PropDesc("ZOrder"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Align"),
			new C1.TalleRen.Util.TblPersister.PropDesc("BackColor"),
			new C1.TalleRen.Util.TblPersister.PropDesc("BackStyle"),
			new C1.TalleRen.Util.TblPersister.PropDesc("ForeColor"),
			new C1.TalleRen.Util.TblPersister.PropDesc("BorderStyle"),
			new C1.TalleRen.Util.TblPersister.PropDesc("LineWidth"),
			new C1.TalleRen.Util.TblPersister.PropDesc("BorderColor"),
			new C1.TalleRen.Util.TblPersister.PropDesc("LineSlant"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Picture"),
			new C1.TalleRen.Util.TblPersister.PropDesc("PictureAlign"),
			new C1.TalleRen.Util.TblPersister.PropDesc("PictureScale"),
			new C1.TalleRen.Util.TblPersister.PropDesc("MarginLeft"),
			new C1.TalleRen.Util.TblPersister.PropDesc("MarginTop"),
			new C1.TalleRen.Util.TblPersister.PropDesc("MarginRight"),
			new C1.TalleRen.Util.TblPersister.PropDesc("MarginBottom"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Visible"),
			new C1.TalleRen.Util.TblPersister.PropDesc("HideDuplicates"),
			new C1.TalleRen.Util.TblPersister.PropDesc("RunningSum"),
			new C1.TalleRen.Util.TblPersister.PropDesc("ForcePageBreak"),
			new C1.TalleRen.Util.TblPersister.PropDesc("WordWrap"),
			new C1.TalleRen.Util.TblPersister.PropDesc("LineSpacing"),
			new C1.TalleRen.Util.TblPersister.PropDesc("CanGrow"),
			new C1.TalleRen.Util.TblPersister.PropDesc("CanShrink"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Anchor"),
			new C1.TalleRen.Util.TblPersister.PropDesc("TextDirection"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Font", null, xszFontProps),
			new C1.TalleRen.Util.TblPersister.PropDesc("Subreport"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Tag"),
			new C1.TalleRen.Util.TblPersister.PropDesc("LinkTarget"),
			new C1.TalleRen.Util.TblPersister.PropDesc("KeepTogether")
		};
		internal static C1.TalleRen.Util.TblPersister.PropDesc[] xszReportInfoProps = new C1.TalleRen.Util.TblPersister.PropDesc[]
		{
			new C1.TalleRen.Util.TblPersister.PropDesc("Author"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Title"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Subject"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Keywords"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Creator")
		};
		/// <summary>
		/// These tables list the persisted property names and the XML element for each, in the
		/// order they are written. Each name must match a public property.
		/// </summary>
		internal static C1.TalleRen.Util.TblPersister.PropDesc[] xszReportProps = new C1.TalleRen.Util.TblPersister.PropDesc[]
		{
			new C1.TalleRen.Util.TblPersister.PropDesc("ReportName", "Name", null),
			new C1.TalleRen.Util.TblPersister.PropDesc("ReportInfo", null, xszReportInfoProps),
			new C1.TalleRen.Util.TblPersister.PropDesc("DataSource", null, xszDataSourceProps),
			new C1.TalleRen.Util.TblPersister.PropDesc("Layout", null, xszLayoutProps),
			new C1.TalleRen.Util.TblPersister.PropDesc("Font", null, xszFontProps),
			new C1.TalleRen.Util.TblPersister.PropDesc("OnOpen"),
			new C1.TalleRen.Util.TblPersister.PropDesc("OnClose"),
			new C1.TalleRen.Util.TblPersister.PropDesc("OnNoData"),
			new C1.TalleRen.Util.TblPersister.PropDesc("OnPage"),
			new C1.TalleRen.Util.TblPersister.PropDesc("OnError"),
			new C1.TalleRen.Util.TblPersister.PropDesc("MaxPages"),
			new C1.TalleRen.Util.TblPersister.PropDesc("DoEvents"),
			new C1.TalleRen.Util.TblPersister.PropDesc("Tag"),
			new C1.TalleRen.Util.TblPersister.PropDesc("GrowShrinkMode"),
			new C1.TalleRen.Util.TblPersister.PropDesc("IgnoreScriptErrors"),
			new C1.TalleRen.Util.TblPersister.PropDesc("ExposeScriptObjects"),
			new C1.TalleRen.Util.TblPersister.PropDesc("RecordsPerPage")
		};

		private class Build
		{
			private int _major = 0;
			private int _minor = 0;
			private int _year = 0;
			private int _version = 0;
			private int _buildnum = 0;

			public static int IntParse(string s, int defValue)
			{
				int result;
				if (int.TryParse(s, out result))
				{
					return result;
				}
				return defValue;
			}

			public static Build ParseFromString(string buildString)
			{
				string[] parts = buildString.Split('.');
				if (parts.Length != 4 || parts[2].Length < 5)
				{
					return null;
				}
				return new Build
				{
					_major = IntParse(parts[0], 0),
					_minor = IntParse(parts[1], 0),
					_year = IntParse(parts[2].Substring(0, 4), 0),
					_version = IntParse(parts[2].Substring(4), 0),
					_buildnum = IntParse(parts[3], 0)
				};
			}
			/// <summary>
			/// Fields are compared in order (major, minor, year, version, build), and the first
			/// difference decides. The sign of the result follows string.Compare: negative when a
			/// is older than b.
			/// </summary>
			public static int Compare(Build a, Build b)
			{
				int comp;
				if ((comp = a._major - b._major) != 0) return comp;
				if ((comp = a._minor - b._minor) != 0) return comp;
				if ((comp = a._year - b._year) != 0) return comp;
				if ((comp = a._version - b._version) != 0) return comp;
				return a._buildnum - b._buildnum;
			}
			public override string ToString() {
				return string.Format("{0}.{1}.{2}{3}.{4}", _major, _minor, _year, _version, _buildnum);
			}

			public int Major
			{
				get { return _major; }
			}
			public int Minor
			{
				get { return _minor; }
			}
			public int Year
			{
				get { return _year; }
			}
			public int Version
			{
				get { return _version; }
			}
			public int Buildnum
			{
				get { return _buildnum; }
			}
		}
		private static Build s_LineSpacingBuild = Build.ParseFromString("3.6.20091.52011");
	}
}
