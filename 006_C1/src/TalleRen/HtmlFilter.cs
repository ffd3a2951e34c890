using System;
using System.Text;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Collections;
using System.Reflection;
using System.Globalization;
using System.Text.RegularExpressions;
using C1.TalleRen.Util;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Windows.Media;
using C1.FenleVel;

namespace C1.TalleRen {
	/// <summary>
	/// The HTML Filter provides the ability to export TalleRen objects to HTML pages.
	/// </summary>
	public class HtmlFilter : ExportFilter {
		string _fileTitle;
		string _subPath;
		string _stylePrefix;
		bool _paged;
		bool _multiFile;
		bool _drillDown;
		bool _startCollapsed;
		bool _encodeHtml;
		int _pageCount;
		int _pics;
		Hashtable _imgSources;
		StyleSheet _css;
		double _marginLeft;
		double _marginTop;

		Section _breakSection;
		double _breakX;
		int _parentSectionY;
		int _pendingID;
		Section _pendingSection;
		string _pendingLine;
		IDictionary _imgTable;

		TalleRen _ownerReport;
		ExportStream _exportStream;
		StreamWriter _sw;
		bool _jisEncoding;
        bool _pathCreated;

		const string STR_HTMLPAGEBREAK = "<hr /><!-- page break -->";

		static string _jsScript;
		static string _navBarTemplate;

		static Regex _rxFileChars = new Regex(@"[:\\\.""]", RegexOptions.Compiled);

		static HtmlFilter() {
			// retrieve scripting code from the resources
			Assembly asm = Assembly.GetExecutingAssembly();

			foreach (string rsrc in asm.GetManifestResourceNames()) {
				// cleanup JavaScript before using.
				if (rsrc.EndsWith(@"HtmlScript.js")) {
					using (Stream str = asm.GetManifestResourceStream(rsrc))
					using (StreamReader sr = new StreamReader(str)) {
						StringBuilder sb = new StringBuilder();
						while (true) {
							string line = sr.ReadLine();
							if (line == null) {
								break;
							}
							line = line.Trim();
							if (!line.StartsWith("//")) {
								sb.AppendFormat("{0}\r\n", line);
							}
						}
						_jsScript = sb.ToString();
					}
				} else if (rsrc.EndsWith(@"HtmlNavbar.htm")) {
					using (Stream str = asm.GetManifestResourceStream(rsrc)) {
						StreamReader sr = new StreamReader(str);
						_navBarTemplate = sr.ReadToEnd();
						sr.Close();
					}
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlFilter"/> class.
		/// </summary>
		/// <param name="fileName">Specifies the name of the file where the Html stream is going to be saved.</param>
		public HtmlFilter(string fileName) {
			Init(new ExportStream(fileName), false, true, fileName, null);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlFilter"/> class.
		/// </summary>
		/// <param name="stream">Specifies the stream where the Html stream is going to be saved.</param>
		public HtmlFilter(Stream stream) {
			Init(new ExportStream(stream), false, true, null, null);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlFilter"/> class.
		/// </summary>
		/// <param name="stream">Specifies the stream where the Html stream is going to be saved.</param>
		/// <param name="idPrefix">Specifies the prefix used to identify the HTML styles.</param>
		/// <param name="fileName">Specifies the name of the file where the Html stream is going to be saved.</param>
		public HtmlFilter(Stream stream, string idPrefix, string fileName) {
			Init(new ExportStream(stream), false, true, fileName, idPrefix);
		}

		internal HtmlFilter(string fileName, bool paged, bool drillDown) {
			Init(new ExportStream(fileName), paged, drillDown, fileName, null);
		}

		internal HtmlFilter(Stream stream, bool paged, bool drillDown, string idPrefix, string fileName) {
			Init(new ExportStream(stream), paged, drillDown, fileName, idPrefix);
		}

		void Init(ExportStream stream, bool paged, bool drillDown, string fileName, string idPrefix) {
			_exportStream = stream;
			_sw = _exportStream.GetStreamWriter();

			_imgSources = new Hashtable();
			_pageCount = 1;
			_paged = paged;
			_multiFile = paged;
			_drillDown = drillDown;
			_startCollapsed = false;
			_encodeHtml = true;

			// Cultures starting with "ja" write UTF-8; all others use the system default code
			// page. BreakPages follows the same choice so split pages match the source file.
			_jisEncoding = CultureInfo.CurrentCulture.Name.StartsWith("ja");
			_exportStream.Encoding = _jisEncoding ? Encoding.UTF8 : Encoding.Default;

			if (idPrefix != null) {
				// Non-word characters become underscores and a leading digit gets an underscore
				// prefix, since the prefix is appended to CSS class names. Example: "9-a b"
				// becomes "_9_a_b".
				idPrefix = Regex.Replace(idPrefix, @"\W", "_");
				if (idPrefix.Length > 0 && Char.IsDigit(idPrefix[0])) {
					idPrefix = "_" + idPrefix;
				}
			}

			_fileTitle = null;
			_subPath = null;
			_stylePrefix = idPrefix;
			if (fileName != null && fileName.Length > 0) {
				string dir = Path.GetDirectoryName(fileName);
				// A bare file name has no directory, so image and style files go under the
				// application startup folder.
				if (dir.Length == 0) {
					dir = Application.StartupPath;
				}
				_fileTitle = Path.GetFileNameWithoutExtension(fileName);
				char separator = Path.DirectorySeparatorChar;
				// Example: "C:\out\Sales.htm" gives "C:\out\Sales_files\" as the image and
				// stylesheet folder.
				_subPath = String.Format("{0}{1}{2}_files{1}", dir, separator, _fileTitle);
				_stylePrefix = idPrefix;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether tables adjust page breaks.
		/// </summary>
		public bool Paged {
			get { return _paged; }
			set { if (!_disposed) _paged = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the output stream is separated in multiple html files.
		/// </summary>
		public bool MultiFile {
			get { return _multiFile; }
			set { if (!_disposed) _multiFile = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether drill down navigation is enabled.
		/// </summary>
		public bool DrillDown {
			get { return _drillDown; }
			set { if (!_disposed) _drillDown = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether drill down navigation starts with details collapsed.
		/// </summary>
		public bool StartCollapsed {
			get { return _startCollapsed; }
			set { if (!_disposed) _startCollapsed = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to encode HTML shared characters like '&lt;' into '&amp;lt;'.
		/// </summary>
		public bool EncodeHtml {
			get { return _encodeHtml; }
			set { if (!_disposed) _encodeHtml = value; }
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IDictionary ImageTable {
			get { return _imgTable; }
			set { _imgTable = value; }
		}

		#region implementation

		public override void StartReport(TalleRen report) {
			// Options such as Paged or DrillDown must therefore be set before StartReport; later
			// assignments are silently ignored.
			_disposed = true;		// assume that nothing will work!
			_ownerReport = report;
			_marginLeft = report.Layout.MarginLeft;			// record margins (only used in paged documents)
			_marginTop = report.Layout.MarginTop;

			// write HTML header
			if (_exportStream.FileName != null) {
				_sw.WriteLine(@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">");
				_sw.WriteLine("<html>");
				_sw.WriteLine("<head>");
				string title = _ownerReport.ReportName;
				if (title != null && title.Length > 0) {
					_sw.WriteLine("  <title>{0}</title>", StyleSheet.EncodeString(title));
				}
				if (_jisEncoding) {
					_sw.WriteLine(@"  <meta http-equiv=""Content-Type"" content=""text/html;charset=Shift_JIS"" />");
				}
				_sw.WriteLine("</head>");
			}
			CreateStyleSheet();
			if (_exportStream.FileName != null) {
				_sw.WriteLine("<body>");
			}

			// start first page
			StartPage();
		}

		public override bool IsPaged() {
			return _paged;
		}

		public override bool UsesImages() {
			return false;
		}

		public override void NewPage() {
			if (!_paged) {
				return;
			}

			EndPage();
			_sw.WriteLine(STR_HTMLPAGEBREAK);
			_pageCount++;
			StartPage();
		}

		public override void StartSection(Section section, double x, double y) {
			if (_sw == null) {
				return;
			}

			if (_paged) {
				// paged documents draw background only (where possible)
				if (section.BackColor != Colors.White) {
					double w = StyleSheet.GetSectionWidth(section);
					if (section.Type == SectionTypeEnum.Detail) {
						_breakSection = null;
						Layout lo = _ownerReport.Layout;
						double h;
						// A detail band taller than the space left on the page is clipped here;
						// StartPage draws the rest on the next page from _breakSection.
						if (section._heightCG > lo.GetSpaceLeft()) {
							h = lo.GetSpaceLeft();
						} else {
							h = section._heightCG;
						}
						string style = String.Format(
							"position:absolute;left:{0};top:{1};width:{2};height:{3};background:{4}",
							StyleSheet.EncodePtSize((x - _marginLeft) / 20.0),
							StyleSheet.EncodePtSize((y - _marginTop) / 20.0),
							StyleSheet.EncodePtSize(w / 20.0),
							StyleSheet.EncodePtSize(h / 20.0 + 0.5),				// round up
							StyleSheet.EncodeColor(C1.FenleVel.Utils.FromWpfColor(section.BackColor)));
						_sw.WriteLine(@"<span style=""{0}""></span>", style);
						_breakX = x - _marginLeft;
						_breakSection = section;
					} else {
						string style = String.Format(
							"position:absolute;left:{0};top:{1};width:{2};height:{3};background:{4}",
							StyleSheet.EncodePtSize((x - _marginLeft) / 20.0),
							StyleSheet.EncodePtSize((y - _marginTop) / 20.0),
							StyleSheet.EncodePtSize(w / 20.0),
							StyleSheet.EncodePtSize(section.RenderHeight / 20.0 + 0.5),	// round up
							StyleSheet.EncodeColor(C1.FenleVel.Utils.FromWpfColor(section.BackColor)));
						_sw.WriteLine(@"<span style=""{0}""></span>", style);
					}
				}
				return;
			}

			// skip subreports unless they are on the first page
			if (section._ownerReport.IsSubreport()) {
				return;
			}
			// Subreport fields rendered next are offset by this section's top in RenderField.
			_parentSectionY = (int)y;

			// scrollable documents need all sections
			string startTag = BuildStartSectionTag(section, section.RenderHeight);
			if (section.CanGrow || section.CanShrink) {
				foreach (Field fld in section.Fields) {
					if (fld.Subreport != null) {
						// The SID comment makes the tag text unique so EndSection can find and
						// replace this exact line once the section's final rendered height is
						// known after its subreport has grown or shrunk.
						startTag += String.Format(" <!-- SID:{0} -->", _pendingID++);
						_pendingSection = section;
						_pendingLine = startTag;
						break;
					}
				}
			}
			_sw.WriteLine(startTag);
		}

		public override void EndSection(Section section) {
			// paged documents use the graphics only
			if (_paged) {
				if (section == _breakSection) {
					_breakSection = null;
				}
				return;
			}

			// skip subreports unless they are on the first page
			if (section._ownerReport.IsSubreport()) {
				return;
			}

			// end of scrollable section
			_sw.WriteLine("</div>");

			// update section if necessary
			if (section == _pendingSection) {
				_pendingSection = null;
				string subreportID = _pendingLine;
				string pendingSection = BuildStartSectionTag(section, section.RenderHeight);
				// Rewrites the earlier start tag inside the export stream with one built from the
				// now-final RenderHeight; this only works because _pendingLine holds the exact
				// text written above.
				_exportStream.Replace(subreportID, pendingSection);
			}
		}

		public override void RenderField(Field field, Rectangle rc, string text, Image img) {
			if (_sw == null) {
				return;
			}
			if (!field.Visible)
				return;
			// write field contents as a positioned span
			int iStyle = _css.GetStyleIndex(field);
			_sw.Write(@"<span class=""f{0}_{1}""", iStyle, _stylePrefix);

			// adjust for the section position
			if (_paged) {
				// Paged output positions fields relative to the page div, which starts inside the
				// margins.
				rc.X -= (int)_marginLeft;
				rc.Y -= (int)_marginTop;
			} else if (field._ownerReport.IsSubreport()) {
				rc.X -= (int)_marginLeft;
				rc.Y -= _parentSectionY;
			} else {
				// Scrollable output uses the field's own position because each field sits inside
				// its section div.
				rc.X = (int)field.Left;
				rc.Y = (int)field.RenderTop;
			}

			// adjust for border
			int cx = 0, cy = 0;
			if (field.BorderStyle != BorderStyleEnum.Transparent) {
				// The border is counted on both sides, hence twice the line width, and the result
				// is clamped at zero so small fields do not get negative sizes.
				cx = cy = (int)field.LineWidth * 2;
			}
			cx += (int)(field.MarginLeft + field.MarginRight);
			cy += (int)(field.MarginTop + field.MarginBottom);
			rc.Width = Math.Max(0, rc.Width - cx);
			rc.Height = Math.Max(0, rc.Height - cy);

			// write more style information
			string style = _css.GetStyle(field, rc.X, rc.Y, rc.Height, rc.Width);
			if (field.PictureScale == PictureScaleEnum.Tile) {
				string bkgndPicture = GetHtmlFieldBackgroundPicture(field, img);
				if (style.Length > 0 && !style.EndsWith(";")) {
					style += @";";
				}
				style += bkgndPicture;
			}
			if (field.Align == FieldAlignEnum.General) {
				if (style.Length > 0 && !style.EndsWith(";")) {
					style += @";";
				}
				double d;
				// General alignment right-aligns text that parses as a number under invariant
				// culture and left-aligns everything else.
				style += Double.TryParse(text, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out d) ? "text-align:right" : "text-align:left";
			}

			if (style.Length > 0) {
				_sw.Write(@" style=""{0}""", style);
			}
			_sw.Write(">");

			// write link markup
			string link = GetHtmlFieldLink(field);
			if (link.Length > 0) {
				_sw.Write(link);
			}
			// render picture
			if (img != null) {
				string pictureTag = GetHtmlFieldPicture(field, img, true);
				if (pictureTag.Length > 0) {
					_sw.Write(pictureTag);
					if (link.Length > 0) {
						_sw.Write(@"</a>");
					}
					_sw.WriteLine("</span>");
					return;
				}
			}
			// clear undrawable line
			if (field.LineSlant != LineSlantEnum.NoLine) {
				// Slanted line fields cannot be drawn in HTML, so their text is blanked and only
				// the span remains.
				text = String.Empty;
			}
			// write field contents
			text = GetHtmlPlainText(field, text);
			if (EncodeHtml) {
				text = StyleSheet.EncodeString(text);
				// Pairs of spaces keep their width because browsers would otherwise collapse them
				// into one.
				text = text.Replace(@"  ", @"&nbsp; ");
			}
			_sw.Write(text);
            
			// An empty span is given a non-breaking space so the browser still renders it with its
			// styled size and background.
			if (text != null && text.Length == 0) {
                _sw.Write("&nbsp;");
            }
            
			if (link.Length > 0) {
				_sw.Write(@"</a>");
			}
			_sw.WriteLine("</span>");
		}

		public override void StartOverlays() {
			EndReport();
		}

		public override void EndReport() {
			// A null writer means the report was already ended, which makes repeated EndReport or
			// Dispose calls do nothing.
			if (_sw == null) {
				return;
			}

			EndPage();

			if (_exportStream.FileName != null) {
				_sw.WriteLine("</body>");
				_sw.WriteLine("</html>");
			}
			// Closing with the overlay replacements lets page-count style values that were unknown
			// while rendering be substituted into the written text.
			Layout lo = _ownerReport.GetLayout();
			_exportStream.Close(lo.OverlayReplacements);
			_sw = null;

			// Splitting happens only after the stream is closed, because BreakPages rereads the
			// finished file from disk; stream output with no file name is never split.
			if (_paged && _pageCount > 1 && _multiFile && _exportStream.FileName != null) {
				BreakPages(_exportStream.FileName);
			}

			_imgSources = null;
		}

		public override void Dispose() {
			EndReport();
		}

		#endregion

		#region helper functions

		string CreateSubPath() {
			// The flag is set before the attempt so a failed creation is reported only once per
			// export instead of on every image.
			if (!_pathCreated && !Directory.Exists(_subPath)) {
				try {
					_pathCreated = true;
					Directory.CreateDirectory(_subPath);
				} catch (Exception ex) {
					string msg;
					if (_subPath != null && _subPath.Length > 0) {
						msg = String.Format(C1.FenleVel.TalleRenStrings.HtmlFilter.FailedToCreateImagesDirectory, _subPath);
					} else {
						msg = C1.FenleVel.TalleRenStrings.HtmlFilter.DirectoryRequired;
					}
					ex = new DirectoryNotFoundException(msg, ex);
					// Failures are routed through the report's error event rather than thrown;
					// callers then check Directory.Exists before writing.
					_ownerReport.FireReportError(ex, Environment.UserInteractive);
				}
			}
			return _subPath;
		}

		string GetNavigationBar(int page) {
			string html = _navBarTemplate;

			// update page numbers
			html = html.Replace("{{page}}", page.ToString());
			html = html.Replace("{{pages}}", _pageCount.ToString());

			// update first & previous links
			string link = @" href=""" + _fileTitle + "[{0}].htm\"";
			string first = String.Empty;
			string prev = String.Empty;
			// On the first page, first and previous placeholders become empty, leaving those
			// anchors without an href; the last page does the same for next and last.
			if (page > 1) {
				first = String.Format(link, 1);
				prev = String.Format(link, page - 1);
			}
			html = html.Replace("{{first}}", first);
			html = html.Replace("{{prev}}", prev);

			// update next & last links
			string next = String.Empty;
			string last = String.Empty;
			if (page < _pageCount) {
				last = String.Format(link, _pageCount);
				next = String.Format(link, page + 1);
			}
			html = html.Replace("{{last}}", last);
			html = html.Replace("{{next}}", next);

			// done!
			return html;
		}

		string GetImageSource(Field fld, Image img) {
			if (fld.PictureScale == PictureScaleEnum.Hide) {
				return null;
			}
			PictureHolder pic = fld.Picture as PictureHolder;
			if (pic != null && pic.Url != null) {
				return pic.Url;
			}
			if (img == null && pic != null) {
				img = pic.Image;
			}
			if (img == null) {
				return null;
			}

			string hashCode;
			using (MemoryStream ms = new MemoryStream()) {
				// Images are deduplicated by the SHA-256 of their PNG encoding, so the same
				// picture used by many fields or rows is saved and referenced once.
				img.Save(ms, ImageFormat.Png);
				using (SHA256 sha = SHA256.Create()) {
					hashCode = Convert.ToBase64String(sha.ComputeHash(ms.ToArray()));
				}
			}
			string src = _imgSources[hashCode] as string;
			if (src != null) {
				return src;
			}

			string fileTitle = _ownerReport.ReportName;
			if (fileTitle == null || fileTitle.Length == 0) {
				fileTitle = _fileTitle;
			}
			// A field with no name cannot produce a file name, so its picture is not exported;
			// note this check comes after the cache lookup, so a cached source is still returned.
			if (fld.Name == null || fld.Name.Length == 0) {
				return null;
			}
			fileTitle = _rxFileChars.Replace(fileTitle, String.Empty);
			string fldName = _rxFileChars.Replace(fld.Name, String.Empty);
			string ext = PictureHolder.GetExtension(img);
			// Example: subpath "C:\out\Sales_files\", report "Sales", field "Logo", counter 3 and
			// extension "png" give "C:\out\Sales_files\Sales_Logo_pic3.png"; the counter keeps
			// names distinct when the same field shows different images.
			string file = String.Format("{0}{1}_{2}_pic{3}.{4}", _subPath, fileTitle, fldName, _pics++, ext);
			src = _fileTitle + "_files/" + Path.GetFileName(file);

			// Save picture in GeneratedImages hashtable
			if (_imgTable != null) {
				// With a caller image table, no file is written; the returned source is a key into
				// that table and the caller resolves it.
				src = String.Format("c1wrImg({0})", img.GetHashCode());	// use unique id
				_imgTable[src] = img;
			}
			// Save picture in HD files
			else {
				string subpath = CreateSubPath();
				if (Directory.Exists(subpath)) {
					try {
						if (img.RawFormat.Equals(ImageFormat.Jpeg)) {
							img.Save(file, ImageFormat.Jpeg);
						} else if (img.RawFormat.Equals(ImageFormat.Gif)) {
							img.Save(file, ImageFormat.Gif);
						} else if (img.RawFormat.Equals(ImageFormat.Emf)) {
							img.Save(file, ImageFormat.Png);
						} else {
							img.Save(file);
						}
					} catch (Exception ex) {
						_ownerReport.FireReportError(ex, Environment.UserInteractive);
					}
				}
			}

			_imgSources[hashCode] = src;
			return src;
		}

		Field GetParentField(Section section) {
			TalleRen c1r = section._ownerReport._ownerReport;
			if (c1r != null) {
				foreach (Field fld in c1r.Fields) {
					if (fld._subreport == section._ownerReport) {
						return fld;
					}
				}
			}
			return null;
		}

		string BuildStartSectionTag(Section section, double height) {
			StringBuilder sb = new StringBuilder();

			// add CSS class
			int iStyle = _css.GetStyleIndex(section);
			sb.AppendFormat(@"<div class=""s{0}_{1}""", iStyle, _stylePrefix);

			// position of subreport sections is that of the subreport host field
			double left = -1, top = -1;
			Field fld = GetParentField(section);
			if (fld != null) {
				left = fld.Left;
				top = fld.RenderTop;
			}

			// add style attribute
			string style = _css.GetStyle(section, left, top, height);
			if (style.Length > 0) {
				sb.AppendFormat(@" style=""{0}""", style);
			}

			// add JavaScript for drill down sections
			int secType = (int)section.Type;
			// Section types from 5 upward alternate header/footer, so odd values at 5 or above are
			// group headers; only those get the click handler that toggles the following details.
			if (_drillDown && (secType >= 5 && secType % 2 == 1)) {
				sb.Append(@" onclick=""c1r_showHide(event)""");
			}

			// done
			sb.Append(@">");
			return sb.ToString();
		}
		
		bool HasVisibleGroupHeaders(TalleRen report) {
			// Starts at index 5 and steps by 2 to visit group headers only, matching the type test
			// used for the drill-down click handler.
			for (int i = 5; i < report.Sections.Count; i += 2) {
				if (report.Sections[i].Visible) { return true; }
			}

			return false;
		}
		#endregion

		#region extensibility

		/// <summary>
		/// Gets a reference to the report to export.
		/// </summary>
		protected TalleRen OwnerReport {
			get { return _ownerReport; }
		}

		/// <summary>
		/// Gets the <see cref="StreamWriter"/> that is being used for drawing.
		/// </summary>
		protected StreamWriter HtmlStreamWriter {
			get { return _sw; }
		}

		/// <summary>
		/// Gets a prefix used for Html generated styles identification.
		/// </summary>
		protected string StylePrefix {
			get { return (_stylePrefix == null) ? string.Empty : _stylePrefix; }
		}

		/// <summary>
		/// Creates a style sheet for the current report.
		/// </summary>
		protected virtual void CreateStyleSheet() {
			// no sense in start collapsed if all groups are hidden
			bool startCollapsed = DrillDown && StartCollapsed;
			// Starting collapsed makes no sense when every group header is hidden, because nothing
			// would be left to click to expand.
			if (startCollapsed) {
				if (!HasVisibleGroupHeaders(_ownerReport)) {
					startCollapsed = false;
				}
			}

			// create style sheet for the current report
			_css = new StyleSheet(_ownerReport, _stylePrefix);
			_sw.WriteLine("<style type=\"text/css\">");
			SaveStyleSheet(_sw, startCollapsed);
			_sw.WriteLine("</style>");

			// write drill-down script before each report
			if (_drillDown) {
				_sw.WriteLine(_jsScript);
			}
		}

		/// <summary>
		/// Writes a style sheet for the current report.
		/// </summary>
		protected virtual void SaveStyleSheet(StreamWriter sw, bool startCollapsed) {
			_css.Render(sw, startCollapsed);
		}

		/// <summary>
		/// Starts a new page in the report.
		/// </summary>
		protected virtual void StartPage() {
			if (!_paged) {
				return;
			}

			// position div _height from the top of the page
			Layout lo = _ownerReport.Layout;
			// The page div height is the page height minus top and bottom margins, in twips
			// converted to points.
			double _height = (lo.PageSize.Height - (lo.MarginTop + lo.MarginBottom));
			_pendingLine = String.Format(@"<div style=""position:relative;height:{0}"">", StyleSheet.EncodePtSize(_height / 20.0));
			_sw.WriteLine(_pendingLine);

			// adjust height for page footer
			if (_paged && _breakSection != null) {
				Section footer = _ownerReport.GetSection(SectionTypeEnum.PageFooter);
				if (lo._currPage == 1) {
					// On the first page the footer is not subtracted when the layout hides it on
					// the report-header page.
					if (lo.PageFooter == HdrFtrEnum.NotWithReportHdr ||
						lo.PageFooter == HdrFtrEnum.NotWithReportHdrFtr) {
						footer = null;
					}
				}
				if (footer != null) {
					_height -= footer._height;
				}

				// output break section on all pages
				if (_breakSection.BackColor != Colors.White) {
					double w = StyleSheet.GetSectionWidth(_breakSection);
					double top = _ownerReport.Sections[SectionTypeEnum.PageHeader].Visible ? _ownerReport.Sections[SectionTypeEnum.PageHeader].Height : 0;
					_height -= top;
					// Draws only what still fits on this page; the rest goes to later pages.
					double h = _breakSection._remainder > _height ? _height : _breakSection._remainder;
					string style = String.Format(
						"position:absolute;left:{0};top:{1};width:{2};height:{3};background:{4}",
						StyleSheet.EncodePtSize(_breakX / 20.0),
						StyleSheet.EncodePtSize(top / 20.0),
						StyleSheet.EncodePtSize(w / 20.0),
						StyleSheet.EncodePtSize(h / 20.0 + 0.5),         // round up
						StyleSheet.EncodeColor(C1.FenleVel.Utils.FromWpfColor(_breakSection.BackColor)));
					_sw.WriteLine(@"<span style=""{0}""></span>", style);
				}
			}
		}

		/// <summary>
		/// Ends the current page in the report.
		/// </summary>
		protected virtual void EndPage() {
			if (!_paged) {
				return;
			}
			_sw.WriteLine("</div>");
		}

		/// <summary>
		/// Breaks a report into separate HTML pages.
		/// </summary>
		/// <param name="fileName">HTML filename to be broken up</param>
		/// <returns>whether the report is broken up or not</returns>
		protected bool BreakPages(string fileName) {
			// save style sheet
			string cssFileName = CreateSubPath() + _fileTitle + ".css";
			using (StreamWriter sw = new StreamWriter(cssFileName)) {
				SaveStyleSheet(sw, DrillDown && StartCollapsed);
			}

			// open source file
			StreamReader sr = new StreamReader(fileName);
			string line = String.Empty;

			// skip to body
			line = sr.ReadLine();
			while (line != null) {
				if (line.IndexOf("<body>") > -1) {
					break;
				}
				line = sr.ReadLine();
			}
			// A file with no body tag is left as it is and reported as not split.
			if (line == null) {
				sr.Close();
				return false;
			}

			// create writer
			Encoding encode = Encoding.Default;
			if (_jisEncoding) {
				encode = new UTF8Encoding(true);
			}

			// break page into many files
			string path = Path.GetDirectoryName(fileName);
			if (path.Length > 0) path += Path.DirectorySeparatorChar;
			// Produces files named like "Report[1].htm", "Report[2].htm" beside the source file;
			// GetNavigationBar builds links with this same pattern, so both must change together.
			for (int page = 1; line != null; page++) {
				string newName = String.Format(@"{0}{1}[{2}].htm", path, _fileTitle, page);
				using (StreamWriter sw = new StreamWriter(newName, false, encode)) {
					// write page header
					sw.WriteLine(@"<html>");
					sw.WriteLine(@"<head>");
					string title = _ownerReport.ReportName;
					if (title != null && title.Length > 0) {
						sw.WriteLine("  <title>{0}</title>", StyleSheet.EncodeString(title));
					}
					if (_jisEncoding) {
						sw.WriteLine(@"  <meta http-equiv=""Content-Type"" content=""text/html;charset=Shift_JIS"" />");
					}
					sw.WriteLine(@"</head>");
					sw.WriteLine(@"<link rel=""stylesheet"" type=""text/css"" href=""{0}_files/{0}.css"" />", _fileTitle);

					// include script
					if (_drillDown) {
						sw.WriteLine(_jsScript);
					}

					// add body and navigation bar
					sw.WriteLine(@"<body>");
					string navBar = GetNavigationBar(page);
					if (navBar.Length > 0) {
						sw.WriteLine(navBar);
					}

					// copy from src to dst
					line = sr.ReadLine();
					while (line != null) {
						// The page-break marker written by NewPage splits the single file; the
						// marker line itself is dropped and the next page starts with the
						// following line.
						if (line.IndexOf(STR_HTMLPAGEBREAK) > -1) break;
						// Reaching the closing body tag ends the whole loop by setting line to
						// null, so no empty trailing page is created.
						if (line.IndexOf("</body>") > -1) {
							line = null;
							break;
						}
						sw.WriteLine(line);
						line = sr.ReadLine();
					}

					// clean up
					if (navBar.Length > 0) {
						sw.WriteLine(navBar);
					}
					sw.WriteLine("</body>");
					sw.WriteLine("</html>");
				}
			}

			// clean up
			sr.Close();
			return true;
		}

		/// <summary>
		/// Generates markup for a given picture that's going to be used as a field background.
		/// </summary>
		/// <param name="field">Target <see cref="C1.TalleRen.Field"/>.</param>
		/// <param name="img"><see cref="Image"/> to process.</param>
		/// <returns>A <see cref="String"/> representing a picture HTML markup.</returns>
		protected string GetHtmlFieldBackgroundPicture(Field field, Image img) {
			string imgSrc = GetImageSource(field, img);
			if (imgSrc == null) {
				return String.Empty;
			}
			RectangleF rcImg = RectangleF.Empty;
			using (Graphics grfx = Graphics.FromHwnd(IntPtr.Zero)) {
				// Converts pixel size to twips (1440 per inch) at screen DPI. Example: a
				// 96-pixel-wide image at 96 DPI is 1440 twips, one inch.
				rcImg = new RectangleF(0, 0, img.Width * 1440 / grfx.DpiX, img.Height * 1440 / grfx.DpiY);
			}

			// Tiling is only emitted when the field is larger than the image in some direction;
			// otherwise the background is left empty.
			if (field.Width > rcImg.Width || field.Height > rcImg.Height) {
				return String.Format(@"background-image:url({0});background-repeat:repeat", imgSrc);
			} else {
				return string.Empty;
			}
		}

		/// <summary>
		/// Generates markup for a given picture and field.
		/// </summary>
		/// <param name="field">Target <see cref="C1.TalleRen.Field"/>.</param>
		/// <param name="img"><see cref="Image"/> to process.</param>
		/// <param name="absolutePositioning">
		///		Whether the generated markup has an <see cref="System.Web.UI.HtmlTextWriterStyle.Position">absolute positioning style</see>.
		/// </param>
		/// <returns>A <see cref="String"/> representing a picture HTML markup.</returns>
		protected string GetHtmlFieldPicture(Field field, Image img, bool absolutePositioning) {
			string imgSrc = GetImageSource(field, img);
			if (imgSrc == null) {
				return string.Empty;
			}

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(@"<img src=""{0}"" alt=""{1}""", imgSrc, field.Name);

			RectangleF rcImg = RectangleF.Empty;
			using (Graphics grfx = Graphics.FromHwnd(IntPtr.Zero)) {
				rcImg = new RectangleF(0, 0, img.Width * 1440 / grfx.DpiX, img.Height * 1440 / grfx.DpiY);
			}

			if (field.PictureScale == PictureScaleEnum.Stretch) {
				// Stretch fills the field in both directions and needs no position, so it returns
				// before alignment is computed.
				sb.Append(@" width=100% height=100% />");
				return sb.ToString();
			}

			string zoomPrefix = string.Empty;
			if (field.PictureScale == PictureScaleEnum.Scale) {
				// Scale mode keeps aspect ratio by using the smaller of the two ratios. Example:
				// field 2880x1440 twips, image 1440x1440 gives 200% and 100%, so 100% zoom.
				int percentW = (int)(field.Width * 100 / rcImg.Width);
				int percentH = (int)(field.Height * 100 / rcImg.Height);
				int percent = percentW < percentH ? percentW : percentH;
				zoomPrefix = String.Format("zoom:{0}%;", percent);
				rcImg.Width = rcImg.Width * percent / 100;
				rcImg.Height = rcImg.Height * percent / 100;
			}

			if (field.PictureScale != PictureScaleEnum.Tile) {
				// align the image inside the field
				if (field.PictureAlign == PictureAlignEnum.RightTop || field.PictureAlign == PictureAlignEnum.RightMiddle || field.PictureAlign == PictureAlignEnum.RightBottom) {
					rcImg.X = (float)field.Width - rcImg.Width;
				}
				if (field.PictureAlign == PictureAlignEnum.CenterTop || field.PictureAlign == PictureAlignEnum.CenterMiddle || field.PictureAlign == PictureAlignEnum.CenterBottom) {
					rcImg.X = (float)(field.Width - rcImg.Width) / 2;
				}
				if (field.PictureAlign == PictureAlignEnum.LeftBottom || field.PictureAlign == PictureAlignEnum.CenterBottom || field.PictureAlign == PictureAlignEnum.RightBottom) {
					rcImg.Y = (float)field.Height - rcImg.Height;
				}
				if (field.PictureAlign == PictureAlignEnum.LeftMiddle || field.PictureAlign == PictureAlignEnum.CenterMiddle || field.PictureAlign == PictureAlignEnum.RightMiddle) {
					rcImg.Y = (float)(field.Height - rcImg.Height) / 2;
				}
			} 

			sb.AppendFormat(@" style=""{0}{1}left:{2};top:{3};"" />",
				absolutePositioning ? "position:absolute;" : string.Empty,
				zoomPrefix,
				StyleSheet.EncodePtSize(rcImg.X / 20.0),
				StyleSheet.EncodePtSize(rcImg.Y / 20.0));

			return sb.ToString();
		}

		/// <summary>
		/// Generates markup for a given hyperlink field.
		/// </summary>
		/// <param name="field">Target <see cref="C1.TalleRen.Field"/>.</param>
		/// <returns>A <see cref="String"/> representing a HTML markup for a hyperlink.</returns>
		protected string GetHtmlFieldLink(Field field) {
			if (field.LinkValue != null && field.LinkValue.Length > 0) {
				string link = field.LinkValue;
				// JavaScript links go into onclick with double quotes swapped for single so they
				// cannot end the attribute early; other links are HTML-encoded into href.
				if (link.ToLower().StartsWith("javascript:")) {
					// handle JavaScript links
					link = link.Replace('"', '\'');
					return String.Format(@"<a href=# onclick=""{0}"">", link);
				} else {
					// regular hyperlinks
					link = StyleSheet.EncodeString(link);
					return String.Format(@"<a href=""{0}"">", link);
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Processes a given field text to understand simple rich-text formating.
		/// </summary>
		/// <param name="field">Target <see cref="C1.TalleRen.Field"/>.</param>
		/// <param name="text">Text to process.</param>
		/// <returns>The resulting <see cref="String"/>.</returns>
		protected string GetHtmlPlainText(Field field, string text) {
			if (field.RTF) {
				text = RtfUtil.RtfToPlainText(text);
			}

			// map characters to symbols
			text = text.Replace(Char.ConvertFromUtf32(0xF0FE), "þ");
			text = text.Replace(Char.ConvertFromUtf32(0xF0FD), "ý");
			text = text.Replace(Char.ConvertFromUtf32(0xF0A8), "¨");
			text = text.Replace(Char.ConvertFromUtf32(0xF0A4), "¤");
			text = text.Replace(Char.ConvertFromUtf32(0xF0A1), "¡");

			// done
			return text;
		}

		#endregion
	}
}
