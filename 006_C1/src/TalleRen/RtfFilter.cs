using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using C1.FenleVel;

namespace C1.TalleRen
{
	/// <summary>
	/// Filter that generates RTF output.
	/// </summary>
	public class RtfFilter : ExportFilter
	{
		#region Fields
		TalleRen _ownerReport;
		ExportStream _exportStream;
		StreamWriter _sw;
		int _pageCount;
		//
		int _marginLeft, _marginRight;
		int _marginTop, _marginBottom;
		int _pageHeight, _pageWidth;
		// font table
		SortedList _slFonts;
		// color table
		ArrayList _alColors;
		// embed pics?
		bool _embedPics;
		// page buffering
		PageBuffer _pageBuffer;
		// the RTF writer's target: portable (openoffice, sun, etc) or MS-Word only
		RtfTargetEnum _rtfTarget;

		// current font/size/style info...
		internal string _currentFont = string.Empty;
		// paragraph formatting...
		internal string _currentTabs = string.Empty;
		#endregion
		#region Constructor
		/// <summary>
		/// Create a RtfFilter given a file name.
		/// </summary>
		/// <param name="fileName">File to save the RTF to.</param>
		public RtfFilter(string fileName)
		{
			_exportStream = new ExportStream(fileName);
			_embedPics = true;
			_rtfTarget = RtfTargetEnum.Portable;
		}
		/// <summary>
		/// Create a RtfFilter given a stream.
		/// </summary>
		/// <param name="stream">Stream to save the RTF to.</param>
		public RtfFilter(Stream stream)
		{
			_exportStream = new ExportStream(stream);
			_embedPics = true;
			_rtfTarget = RtfTargetEnum.Portable;
		}
		#endregion
		#region Object Model
		/// <summary>
        /// Specifies whether the pictures are to be displayed in the RTF file 
        /// (where the program presenting the RTF file is able to display them at all).
        /// </summary>
        /// <remarks>If set to false, then the fields will be displayed as text;
        /// if set to true, default value, then the pictures get embedded in RTF file.</remarks>
        public bool EmbedPictures
		{
			get { return _embedPics; }
			set { _embedPics = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating the runtime type for the RTF format.
		/// Each type is optimized for different users and Word processors:  
		/// <see cref="RtfTargetEnum.Portable"/> for OpenOffice, StarOffice, etc;  while 
		/// <see cref="RtfTargetEnum.MicrosoftWord"/> only for optimal Microsoft Word reports.
		/// </summary>
		public RtfTargetEnum RtfTarget
		{
			get { return _rtfTarget; }
			set { _rtfTarget = value; }
		}
		#endregion
		#region Overrides
		/// <summary>
		/// Init writes the RTF header at once, so the fonts, colours and layout must be complete by
		/// the time StartReport runs.
		/// </summary>
		public override void StartReport(TalleRen report)
		{
			// mimic standard behavior, while we're here
			_disposed = true;

			// initialize data
			_ownerReport = report;
			Init();
		}
		public override bool IsPaged()
		{
			// the RTF filter overrides the new page client area
			// to make a grid of multiple lines and columns.
			return true;
		}
		public override bool UsesImages()
		{
			// the RTF filter overrides the rectangle fill to
			// support transparent fields having borders, since
			// there is no such thing as a rectangle in RTF.
			return false;
		}
		/// <summary>
		/// Nothing is written directly. Fields are buffered and only written on NewPage or
		/// EndReport. Calls made before StartReport or after EndReport are ignored because _sw is
		/// null.
		/// </summary>
		public override void RenderField(Field field, Rectangle rc, string text, Image img)
		{
			// add data to page buffer...
			if (_sw != null)
			{
				// remove left margin (new page region is not clipped as in other renderers)
				rc.X = rc.X - _marginLeft;

				// draw images what can be paged easily, i.e. have constant point size for each cell
				if (img != null && _embedPics)
					_pageBuffer.Add(field, rc.X, rc.Y, img);
				else
				// may not add text without string content
				if (text == null || text.Length == 0)
				{
					// only on non-transparent fill or visible borders...
					if (
						!ColorUtil.IsColorTransparent(field.BackColor)
						|| field.BorderStyle != BorderStyleEnum.Transparent
						)
					{
						// draw the bitmap
						int wid = Math.Max(1, (int)Math.Round(Utils.ConvertUnits(rc.Width, UnitTypeEnum.Twip, UnitTypeEnum.Pixel, 96, 96)));
						int hei = Math.Max(1, (int)Math.Round(Utils.ConvertUnits(rc.Height, UnitTypeEnum.Twip, UnitTypeEnum.Pixel, 96, 96)));
						Bitmap bmp = new Bitmap(wid, hei);
						using (Graphics g = Graphics.FromImage(bmp))
						{
							// fill area...
							using (SolidBrush br = new SolidBrush(ColorUtil.ColorToWinColor(field.BackColor)))
								g.FillRectangle(br, 0, 0, wid, hei);

							// draw border...
							if (field.BorderStyle != BorderStyleEnum.Transparent)
							{
								using (Pen pen = new Pen(ColorUtil.ColorToWinColor(field.BorderColor), 1))
								{
									switch (field.BorderStyle)
									{
										case BorderStyleEnum.Dash:
											pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
											break;
										case BorderStyleEnum.DashDot:
											pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
											break;
										case BorderStyleEnum.DashDotDot:
											pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
											break;
										// Dot uses the Dash pattern as well.
										case BorderStyleEnum.Dot:
											pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
											break;
										case BorderStyleEnum.Solid:
											pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
											break;
									}

									// Drawing at wid by hei puts the right and bottom edges one
									// pixel outside the bitmap, so only the top and left edges
									// show.
									g.DrawRectangle(pen, 0, 0, wid, hei);
								}
							}
						}

						// add fake image to page buffer...                            
						_pageBuffer.Add(field, rc.X, rc.Y, bmp);
					}
				}
				else
				{
					// add text to page buffer
					_pageBuffer.Add(field, rc.X, rc.Y, text);
				}
			}
		}

		/// <summary>
		/// Assumes StartReport already ran, since _sw and _pageBuffer are created in Init.
		/// </summary>
		public override void NewPage()
		{
			// flush and write \page
			_pageBuffer.Flush();
			_sw.WriteLine("\\page");

			// count written pages
			_pageCount++;
		}
		public override void StartOverlays()
		{
			// we don't do overlays, just finish the report
			EndReport();
		}
		/// <summary>
		/// Returns early when _sw is null, so a second call from StartOverlays or Dispose does
		/// nothing.
		/// </summary>
		public override void EndReport()
		{
			// working?
			if (_sw == null)
				return;

			// flush rest of buffer
			_pageBuffer.Flush();

			// close RTF document
			_sw.WriteLine("}");
			_sw.Flush();

			// get layout and overlays
			Layout layout = _ownerReport.GetLayout();

			// close export
			_exportStream.Close(layout.OverlayReplacements);
			// Clearing _sw marks the export finished and makes RenderField ignore any later calls.
			_sw = null;
		}
		// handle ESC
		public override void Dispose()
		{
			EndReport();
		}
		#endregion
		#region Implementation
		// comparer to create color table
		static ColorComparer _clrComparer = new ColorComparer();
		//----------------------------------------------------------------------------------
		// initialize report
		void Init()
		{
			// create file and stream writer, initialize members
			_sw = _exportStream.GetStreamWriter();
			// Starts at 1 because the page being rendered already counts as written.
			_pageCount = 1;
			_pageBuffer = new PageBuffer(this);

			// create and sort font table
			_slFonts = new SortedList();
			AddFonts(_ownerReport);

			// create and sort color table
			_alColors = new ArrayList();
			// White and black are always in the table. After sorting by OLE value, black (0) comes
			// first.
			_alColors.Add(Color.White);
			_alColors.Add(Color.Black);
			AddColors(_ownerReport);
			// Sorting sets the colour indexes. GetRTFFont must use this same sorted list and add
			// 1, because index 0 in \colortbl is the empty auto entry.
			_alColors.Sort(_clrComparer);

			// get/convert layout sizes too
			Layout layout = _ownerReport.Layout;
			_pageHeight = (int)layout.PageSize.Height;
			_pageWidth = (int)layout.PageSize.Width;
			_marginLeft = (int)layout.MarginLeft;
			_marginRight = (int)layout.MarginRight;
			_marginTop = (int)layout.MarginTop;
			_marginBottom = (int)layout.MarginBottom;

			// write RTF header with fonts...
			_sw.Write("{\\rtf1\\ansi\\deff0");

			// Paper size `NOTE: only once
			if (_pageHeight > 100 && _pageWidth > 100)
			{
			   _sw.Write("\\paperh{0}\\paperw{1}", _pageHeight, _pageWidth);
			}

			_sw.WriteLine("\\margl{0}\\margr{1}\\margt{2}\\margb{3}", _marginLeft, _marginRight, _marginTop, _marginBottom);
			_sw.WriteLine("{\\fonttbl");

			// write font table (optimized for printing)
			byte systemCharSet = Control.DefaultFont.GdiCharSet;
			// The font index i is the font's position in the SortedList, and GetRTFFont uses
			// IndexOfKey on the same list.
			for (int i = 0; i < _slFonts.Count; i++)
			{
				Font f = (Font)_slFonts.GetByIndex(i);
				// GDI charset 1 is DEFAULT_CHARSET, so it is replaced with the system default
				// font's actual charset.
				byte charSet = (f.GdiCharSet == 1) ? systemCharSet : f.GdiCharSet;
				string fontName = RtfUtil.EscapeRtf(f.Name);
				_sw.WriteLine(@"{{\f{0}\fcharset{1}\fnil {2};}}", i, charSet, fontName);
			}
			_sw.WriteLine("}");

			// write color table
			_sw.WriteLine("{\\colortbl;");
			for (int i = 0; i < _alColors.Count; i++)
			{
				Color c;
				// Section colours may be System.Drawing or WPF colours; both are converted to RGB
				// here.
				if(_alColors[i] is Color)
				{
					c = (Color)_alColors[i];
				}
				else
				{
					System.Windows.Media.Color wpfColor = (System.Windows.Media.Color)_alColors[i];
					c = ColorUtil.ColorToWinColor(wpfColor);
				}
				_sw.WriteLine(@"\red{0}\green{1}\blue{2};", c.R, c.G, c.B);
			}
			_sw.WriteLine("}");

			// document info
			DateTime now = DateTime.Now;
			_sw.WriteLine("{\\info");
			_sw.WriteLine(@"  {{\creatim\yr{0}\mo{1}\dy{2}\hr{3}\min{4}}}",
				now.Year, now.Month, now.Day, now.Hour, now.Minute);
			ReportInfo ri = _ownerReport.ReportInfo;
			WriteInfo("title", ri.Title);
			WriteInfo("subject", ri.Subject);
			WriteInfo("author", ri.Author);
			WriteInfo("keywords", ri.Keywords);
			_sw.WriteLine("}");
		}
		// write tag to RTF document info
		void WriteInfo(string tag, string info)
		{
			if (info != null && info.Length > 0)
			{
				info = RtfUtil.EscapeRtf(info);
				_sw.WriteLine(@"  {{\{0} {1}}}", tag, info);
			}
		}
		void AddFonts(TalleRen report)
		{
			// add fonts from this report
			foreach (Field fld in report.Fields)
			{
				// Keyed by font name only, so the first Font object seen for a name stands in for
				// every size and style of that family.
				if (!_slFonts.Contains(fld.Font.Name))
				{
					_slFonts.Add(fld.Font.Name, fld.Font.Font);
				}

				// look into subreport (if any)
				if (fld.Subreport != null)
				{
					AddFonts(fld.Subreport);
				}
			}
		}
		/// <summary>
		/// Recurses into subreports so their colours get table entries too; otherwise IndexOf would
		/// return -1 and write colour 0.
		/// </summary>
		void AddColors(TalleRen report)
		{
			// add colors from this report
			foreach (Section section in report.Sections)
			{
				// Converted, as the fields' colours below, for GetRTFFont's fallback to it.
				if (!_alColors.Contains(Utils.FromWpfColor(section.BackColor)))
				{
					_alColors.Add(Utils.FromWpfColor(section.BackColor));
				}
			}
			foreach (Field fld in report.Fields)
			{
				// The converted colour is what gets stored, which matches the lookups in
				// GetRTFFont.
				if (!_alColors.Contains(Utils.FromWpfColor(fld.ForeColor)))
				{
					_alColors.Add(Utils.FromWpfColor(fld.ForeColor));
				}
				if (!_alColors.Contains(Utils.FromWpfColor(fld.BackColor)))
				{
					_alColors.Add(Utils.FromWpfColor(fld.BackColor));
				}
				if (!_alColors.Contains(Utils.FromWpfColor(fld.BorderColor)))
				{
					_alColors.Add(Utils.FromWpfColor(fld.BorderColor));
				}

				// look into subreport (if any)
				if (fld.Subreport != null)
				{
					AddColors(fld.Subreport);
				}
			}
		}
		#endregion
		#region Grid-Buffering for new pages
		class PageBuffer 
		{
			RtfFilter _owner;
			ArrayList _lines;

			// initialize
			internal PageBuffer(RtfFilter owner)
			{
				_owner = owner;
				_lines = new ArrayList();
			}

			// add data to the page buffer:  build grid and individual lines
			// used for regular RTF text and Field type RTF text)
			internal void Add(Field field, double x, double y, string text)
			{
				// Raw RTF and images are not wrapped. They take one grid line sized from the font
				// height (points times 20 gives twips).
				if (field.RTF) // raw RTF!
				{
					// add data to the page buffer if has rtf content, and the unicode encoded chars
					int hei = (int)(field.Font.Size * 20);
					LineBuffer lb = FindClosestLine(y, hei);
					lb.Add(field, x, y, RtfUtil.EncodeUnicodeChars(text), true);
				}
				else // regular word-wrapped text
				{
					// split in paragraphs
					text = text.Replace("\r\n", "\n");
					string[] paragraphs = text.Split('\n');

					// add paragraph by paragraph, little by little
					foreach(string p in paragraphs)
						 y += AddParagraph(field, x, y, p);
				}
			}
			// adds multi-line text, respecting the field's width
			internal int AddParagraph(Field field, double x, double y, string text)
			{
				// measure
				int lineHeight = (int)(field.Font.Size * 20); 
				using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
				{
					// font dpi adjust for non-medium resolution
					int availW = (int)Math.Round(field.Width / 1440d * g.DpiX) + 2; 
					if ( g.MeasureString(text, field.Font.Font).Width <= availW)
					{
						// fits in one line
						AddSingleLine(field, x, y, text);
						return lineHeight;
					}

					// 1. find a word boundary that fits the available width
					int wrapPosition = -1;
					string breakers = " ,.:;?-()" + '\t';
					// A break at index 0 would leave the line empty (and keep a leading parenthesis
					// in the rest), so the search starts at the second character.
					for (int i = 1; i < text.Length; i++)
					{
						// is this a possible break position?
						if (breakers.IndexOf(text[i]) >= 0)
						{
							// candidate: does not fit anymore?
							if (g.MeasureString(text.Substring(0, i), field.Font.Font).Width <= availW)
								wrapPosition = i; // fits!
							else
							{
								// did not fit...
								if (wrapPosition < 0) // no word can fit at all
									wrapPosition = i;
								// When no earlier break fits, wrapPosition is this first breaker
								// even though it overflows, so each pass still consumes text and
								// the recursion ends.
								char c = text[wrapPosition];

								// 2. draw the line
								AddSingleLine(field, x, y, 
									text.Substring(0, wrapPosition + (c == ' ' || c == '(' || c == ')' ?  0 : 1)));

								// 3. recurse to add the next line (and further ones) 
								//    to finish the paragraph...
								return lineHeight + AddParagraph(field, x, y + lineHeight,
									text.Substring(wrapPosition + (c == '(' || c == ')' ? 0 : 1)));
							}
						}
					}

					// one more line, here:
					AddSingleLine(field, x, y, text);

					// use method row height to account for the proper vertical spacings
					return lineHeight;
				}
			}
			internal void AddSingleLine(Field field, double x, double y, string text)
			{
				int lineHeight = (int)(field.Font.Size * 20);
				LineBuffer lb = FindClosestLine(y, lineHeight);
				lb.Add(field, x, y, text, false);
			}
			// add data to the page buffer:  build grid and individual lines
			// used for images
			internal void Add(Field field, double x, double y, Image img)
			{
				int hei = (int)(field.Font.Size * 20);
				LineBuffer lb = FindClosestLine(y, hei);
				double w = Utils.ConvertUnits(img.Width, UnitTypeEnum.Pixel, UnitTypeEnum.Twip, 96, 96);
				double h = Utils.ConvertUnits(img.Height, UnitTypeEnum.Pixel, UnitTypeEnum.Twip, 96, 96);
				string txt = RtfUtil.ImageToRTF(field, img, w, h, _owner._rtfTarget);
				lb.Add(field, x, y, txt, true);
			}
			// find line at approximately the given position
			// if not avail, create new one
			LineBuffer FindClosestLine(double y, double hei)
			{
				LineBuffer slot = null;
				// Lines are matched by their vertical centres. A fragment joins an existing line
				// when the centres are less than half its own height apart; otherwise it starts a
				// new line.
				int yc = (int)(y + hei / 2);
				int D = 0;
				// find closest slot to requested line
				foreach (LineBuffer lb in _lines)
				{
					int d = Math.Abs(lb._top + lb._height / 2 - yc);
					if (d < hei / 2 && (slot == null || d < D))
					{
						slot = lb;
						D = d;
					}
				}
				// did not find it? create new one
				if (slot == null)
				{
					slot = new LineBuffer(_owner, (int)y, (int)hei);
					_lines.Add(slot);
				}
				return slot;
			}

			// comparer for sorting lines by top coordinate
			static LineBufferComparer _lbComparer = new LineBufferComparer();
			// render a complete page and clear buffer
			internal void Flush()
			{
				// sort lines bottom to top
				_lines.Sort(_lbComparer);
				// This is the lowest y a line may end at.
				int ymax = _owner._pageHeight - _owner._marginTop - _owner._marginBottom;

				// start right on the top margin... Note: ALWAYS use page-coordinates!
				int lastBottom = _owner._marginTop; 

				// output all lines, finding out the required white space at each position
				foreach (LineBuffer lb in _lines)
				{
					// The gap comes from the layout. Because lines are sorted by top, overlapping
					// lines give negative values, which are dropped by the check below.
					int sb = lb._top - lastBottom; // theoretical 'space before'

					// adjust space if outside of printable area...
					if( sb + lastBottom + lb._height > ymax)
						sb = ymax - lastBottom - lb._height; 

					// adjust points to twips
					sb = (int)(sb * 0.7);

					// absolute impossible/unhandy modes descarted earlier:
					// don't, however insert negative amounts or rely on having \par at the end of the line...
					// just ignore the space.
					if (sb > 100)
						_owner._sw.WriteLine(@"{{\fs2\sb{0}\par}}", sb - 1); // force next line to occur

					// don't even bother emitting RTF:
					// empty lines are taken care of before, and just consume space...

					// remember top for next round
					lastBottom = lb._top + lb._height;

					// render line
					lb.Render();
				}

				// clear buffer
				_lines.Clear();
			}
		}
		class LineBuffer
		{
			RtfFilter _owner;
			ArrayList _fields;
			internal int _top, _height;
			// ctor
			internal LineBuffer(RtfFilter owner, int y, int height)
			{
				_owner = owner;
				_fields = new ArrayList();
				_top = y;
				_height = height;
			}
			// add field buffers to line
			internal void Add(Field field, double x, double y, string text, bool raw)
			{
				// if on line with larger font, the whole line has to be aligned BELOW
				_height = (int)Math.Max(_height, field.Font.Size * 20);
				FieldBuffer fb = new FieldBuffer(_owner, field, x, text, raw);
				_fields.Add(fb);
			}
			// comparer for sorting fields by left coordinate
			static FieldBufferComparer _fbComparer = new FieldBufferComparer();
			// render the complete line and clear buffer
			internal void Render()
			{
				// sort fields left to right
				_fields.Sort(_fbComparer);

				// use tab stops for writing all lines at least a bit like
				// the report shows it...
				string tabs = "";
				foreach (FieldBuffer fb in _fields)
				{
					tabs += fb.GetRtfTab();
				}

				// do we need to alter tab stop settings?
				if (tabs != _owner._currentTabs)
				{
					_owner._sw.WriteLine(@"\pard{0}", tabs);
					_owner._currentTabs = tabs;
				}

				// render fields
				foreach (FieldBuffer fb in _fields)
				{
					fb.Render();
				}

				// and next line
				_owner._sw.WriteLine(@"\par");
			}
		}
		class FieldBuffer
		{
			internal RtfFilter _owner;
			internal string _strFont;
			internal string _text;
			internal string _linkValue;
			internal int _left, _right;
			internal FieldAlignEnum _align;
			internal bool _tab;
			internal FieldBuffer(RtfFilter owner,Field field, double x, string text, bool raw)
			{
				_owner = owner;
				_left = (int)x;
				_right = (int)(x + field.Width);
				_align = field.Align;
				_strFont = owner.GetRTFFont(field);
				_linkValue = field.LinkValue;
				// Raw RTF and image markup is passed through as is; only plain text is escaped.
				_text = raw ? text : RtfUtil.EscapeRtf(text);
				_tab = false;
			}
			// try to emulate the text alignment using left/right/center tab stops
			internal string GetRtfTab()
			{
				string tab = "";

				// use tab stops...
				switch (_align)
				{
                    case FieldAlignEnum.General:
                        if (Util.Types.IsNumeric(_text))
                        {
                            if (_right > 0)
                            {
                                tab = string.Format(@"\tqr\tx{0}", _right);
                            }
                        }
                        else
                        {
                            if (_left > 0)
                            {
                                tab = string.Format(@"\tql\tx{0}", _left);
                            }
                        }
                        break;

                    case FieldAlignEnum.CenterTop:
                    case FieldAlignEnum.CenterBottom:
                    case FieldAlignEnum.CenterMiddle:
                        if (_left + _right > 0)
                        {
                            tab = string.Format(@"\tqc\tx{0}", (_left + _right) / 2);
                        }
                        break;

                    case FieldAlignEnum.RightTop:
                    case FieldAlignEnum.RightBottom:
                    case FieldAlignEnum.RightMiddle:
                        if (_right > 0)
                        {
                            tab = string.Format(@"\tqr\tx{0}", _right);
                        }
                        break;

                    default: //FieldAlignEnum.LeftTop:
                        if (_left > 0)
                        {
                            tab = string.Format(@"\tql\tx{0}", _left);
                        }
                        break;
				}

				// any significant tabs used?
				if (tab.Length > 0)
				{
					// Render emits \tab only for fields that got a tab stop here, keeping them
					// matched to the \pard stop list.
					_tab = true;
				}

				// return tab stop command
				return tab;
			}
			// render the field buffer as RTF
			internal void Render()
			{
				// move to this field's tab stop
				if (_tab)
					_owner._sw.Write(@"\tab");

				// indicate font and write line
				if (_text.Length > 0)
				{
					_owner._sw.Write("{{{0} ", _strFont);

					// As hyperlinks only work on real text...
					// hyperlinks are also indicated through the text decoration...
					if (_linkValue != null && _linkValue.Length > 0)
					{
						// some RTF Viewers are incapable of
						// recognizing URLs when they contain backslashes...
						// while, on the other side, it seems that links that
						// refer to files need ... Intersting, if one thinks about it twice:
						// http family: http:// and https://, are known also as moniker strings
						// and the other things are just filenames. What a mess!
						string obsLink = _linkValue.Replace('\\', '/');
						// A quote in the link is escaped for the field code (\"), then the whole
						// link is escaped as RTF text.
						string hyperlinkField = @"{\field{\*\fldinst{HYPERLINK """ + RtfUtil.EscapeRtf(obsLink.Replace("\"", "\\\"")) + @"""}}{\fldrslt{";
						_owner._sw.Write(hyperlinkField);
					}
					_owner._sw.Write(_text);
					if (_linkValue != null && _linkValue.Length > 0)
					{
						// Closes the fldrslt group, the inner text group and the field group
						// opened above.
						_owner._sw.Write("}}}");
					}

					_owner._sw.Write("}");
				}
			}
		}
		class ColorComparer : IComparer
		{
			#region IComparer Members

			int IComparer.Compare(object x, object y)
			{
				int ox = x is Color ? ColorTranslator.ToOle((Color)x) : ColorTranslator.ToOle(ColorUtil.ColorToWinColor((System.Windows.Media.Color)x));
				int oy = y is Color ? ColorTranslator.ToOle((Color)y) : ColorTranslator.ToOle(ColorUtil.ColorToWinColor((System.Windows.Media.Color)y));
				// Subtracting OLE values cannot overflow, because they fit in 24 bits.
				return ox - oy;
			}
			#endregion
		}
		class LineBufferComparer : IComparer
		{
			#region IComparer Members

			int IComparer.Compare(object x, object y)
			{
				return ((LineBuffer)x)._top - ((LineBuffer)y)._top;
			}
			#endregion
		}
		class FieldBufferComparer : IComparer
		{
			#region IComparer Members

			int IComparer.Compare(object x, object y)
			{
				return ((FieldBuffer)x)._left - ((FieldBuffer)y)._left;
			}
			#endregion
		}

		protected StreamWriter StreamWriter
		{
			get { return _sw; }
		}
		protected int MarginLeft
		{
			get { return _marginLeft;	}
		}
		protected int MarginTop
		{
			get { return _marginTop; }
		}
		#endregion

		#region ** protected/intenal utils
		protected string GetRTFFont(Field field)
		{
			Font f = (Font)field.Font;

			// font name
			int idx = _slFonts.IndexOfKey(f.Name);
			if (idx < 0)
			{
				idx = 0;
			}

			// font size (twips)
			string rtf = string.Format(@"\f{0}\fs{1}", idx, (int)(f.Size * 2));

			// font style ('0' turns them off)
			rtf += string.Format(
				@"\b{0}\i{1}\ul{2}\strike{3}",
				f.Bold ? "" : "0",
				f.Italic ? "" : "0",
				f.Underline ? "" : "0",
				f.Strikeout ? "" : "0");

			// fore color
			idx = _alColors.IndexOf(Utils.FromWpfColor(field.ForeColor));
			// The +1 skips the empty auto entry at \colortbl index 0. A colour missing from the
			// table gives -1, which becomes 0 (auto).
			rtf += string.Format(@"\cf{0}", idx + 1);

			// back color (highlight), ignore if section has back color with none transparency
			// NOTE: RTF colors range 1-n, 0 is black in the color table!
			Color cr = Utils.FromWpfColor(field.BackColor);
			
			// A transparent field takes its section's background colour, so text still gets a
			// highlight against a coloured section.
			if (cr == Color.Transparent)
				cr = Utils.FromWpfColor(field._ownerReport.Sections[field.Section].BackColor);

			if (cr != Color.Transparent )
			{
				if ( cr != Color.White){  // Note: Highlight WHITE seems to break (some) RTF Viewers
					idx = _alColors.IndexOf(cr);
					rtf += string.Format(@"\highlight{0}", idx + 1);
				}
			}
			return rtf;
		}
		#endregion
	}
}
