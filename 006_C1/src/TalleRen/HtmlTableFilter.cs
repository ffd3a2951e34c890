/*
 * Exports a report as HTML in which each section's fields become rows of HTML tables rather than
 * absolutely positioned elements. StartReport sets up a table writer and one map from CSS
 * declaration text to generated class names. StartSection and RenderField open tables, RenderField
 * builds one cell per field, and GetNewCell uses each cell's rectangle to decide whether it joins
 * the current row, starts a row, or starts a new table. Tables go to the stream when they are
 * closed, which happens when a new table opens, at each page end and at report end. The style
 * block written by CreateStyleSheet holds only a placeholder, which CloseReport registers for
 * replacement with the collected classes.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;

using System.Drawing;
using System.Globalization;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using C1.FenleVel;


namespace C1.TalleRen
{
	public class HtmlTableFilter: HtmlFilter
	{
		/// <summary>
		/// Written inside the style block; CloseReport maps it to the generated class definitions
		/// through the layout's OverlayReplacements.
		/// </summary>
		const string STR_CSS_REPLACEMENT = "<!-- \x08#CSS\x08 -->";
		private int _cellSpacing = 1;
		public int CellSpacing
		{
			get { return _cellSpacing; }
			set { _cellSpacing = value; }
		}
		private int _cellPadding = 1;
		public int CellPadding 
		{ 
			get { return _cellPadding; }
			set { _cellPadding = value; }
		}


		/// <summary>
		/// Compared by reference, so repeated StartSection calls for the same section do not open
		/// another table.
		/// </summary>
		private Section _lastSection;
		/// <summary>
		/// Margin-relative rectangle of the previously added cell. GetNewCell groups cells into
		/// rows against it, and GetTableStyle uses its bottom for a new table's top margin.
		/// </summary>
		private Rectangle _lastCell;
		/// <summary>
		/// First cell of the current row, used to detect that a new row's left or right edge has
		/// moved.
		/// </summary>
		private Rectangle _firstCell;
		/// <summary>
		/// Table being filled, or null when none is open; CloseTable renders it and clears this
		/// field.
		/// </summary>
		private System.Web.UI.HtmlControls.HtmlTable _table;
		private HtmlTextWriter _tw;
		/// <summary>
		/// Shared by cell, spacer and table styles: the key is the CSS declaration text and the
		/// value is the generated class name, so identical styles reuse one class.
		/// </summary>
		private ListDictionary _css;

		#region Constructors

		public HtmlTableFilter(string fileName) : base(fileName)
		{
		}

		public HtmlTableFilter(Stream stream) : base(stream)
		{
		}

		public HtmlTableFilter(Stream stream, string idPrefix, string fileName) : base(stream, idPrefix, fileName)
		{
		}
		#endregion

		#region AbstractReportDevice implementation
		public override void StartReport(TalleRen report)
		{
			base.StartReport (report);
			// The table writer wraps the base stream writer, so rendered tables land in the same
			// output as the base class's HTML.
			_tw		= new HtmlTextWriter( HtmlStreamWriter );
			_css	= new ListDictionary();
		}

		public override void EndReport()
		{
			// Nothing happens without an output stream; otherwise the last table and the CSS
			// replacement are finished before the base class ends the report.
			if (HtmlStreamWriter != null)
			{
				CloseReport();
				base.EndReport();
			}
		}

		public override void StartSection(Section section, double x, double y)
		{
			if (HtmlStreamWriter != null &&
				!object.ReferenceEquals(section, _lastSection))
			{
				_lastSection = section;
				// create new table
				int top = (int)( y- OwnerReport.Layout.MarginTop );
				OpenTable(top);
			}			
		}

		public override void EndSection(Section section)
		{
		}

		public override void RenderField(Field field, Rectangle rc, string text, Image img)
		{
			if (HtmlStreamWriter != null)
			{
				// do not render empty fields overlaped by other fields
				if ((text == null || text.Length == 0) && img == null)
				{
					// An empty field with no image is not rendered when its bounds enclose any
					// other field of its section.
					RectangleF r = field.Bounds;
					foreach (Field f in field.ParentSection.Fields)
					{
						if (!object.ReferenceEquals(f, field) && r.Contains(f.Bounds)) return;
					}
				}

				Layout layout = OwnerReport.Layout;
				// Cell rectangles become margin-relative; if no table is open yet, one is opened
				// at this cell's top.
				rc.X -= (int)layout.MarginLeft;
				rc.Y -= (int)layout.MarginTop;
				if (_table == null)
				{
					OpenTable(rc.Y);
				}

				HtmlTableCell td = GetNewCell(field, rc);

				// td CSS класс
				string style = GetCellStyleName(field, text);
				td.Attributes.Add("class", style);

				if (img != null)
				{
					string html = GetHtmlFieldPicture(field, img, false);
					if (html.Length > 0) td.InnerHtml = html;
				}
				else if (text != null && text.Length > 0)
				{
					string html = GetHtmlPlainText(field, text);
					// With EncodeHtml set, the text is passed through StyleSheet.EncodeString;
					// otherwise it is inserted unchanged.
					if (EncodeHtml)
					{
						td.InnerHtml = StyleSheet.EncodeString(html);
					}
					else
					{
						td.InnerHtml = html;
					}
				}	
				else
				{
					td.InnerHtml = "&nbsp;";
				}
				
				string anchor = GetHtmlFieldLink(field);
				// The prefix from GetHtmlFieldLink wraps the cell's content, and the closing tag
				// is appended here.
				if (anchor.Length > 0)
				{
					td.InnerHtml = String.Format("{0}{1}</a>", anchor, td.InnerHtml);
				}
			}
		}
		#endregion

		#region Abstract methods overriden

		protected override void CreateStyleSheet()
		{
			// The real class list is not known until every field has been rendered, so only the
			// placeholder is written now.
			HtmlStreamWriter.WriteLine(@"<style type=""text/css"">");
			HtmlStreamWriter.WriteLine( STR_CSS_REPLACEMENT);
			HtmlStreamWriter.WriteLine("</style>");
		}

		protected override void SaveStyleSheet(StreamWriter sw, bool startCollapsed)
		{
			foreach (string style in _css.Keys)
			{
				sw.WriteLine(".{0}\t{{{1}}}", _css[style], style);
			}
		}

		protected override void StartPage()
		{
			// do nothing!
		}

		protected override void EndPage()
		{
			// Closing the table at every page end means no table spans two pages.
			CloseTable();
		}

		#endregion

		#region Layout private methods
		private void CloseReport()
		{
			CloseTable();
			// update report css
			StringBuilder sb = new StringBuilder();
			foreach (string style in _css.Keys)
			{
				// Same '.name {declarations}' format as SaveStyleSheet, with CRLF line ends.
				sb.AppendFormat(".{0}\t{{{1}}}\r\n", _css[style], style);
			}
			Layout l = OwnerReport.Layout;
			l.OverlayReplacements.Add(STR_CSS_REPLACEMENT, sb.ToString());
		}

		private void OpenTable(int top)
		{
			// Any open table is rendered first, so at most one table is open at a time.
			CloseTable();

			_table = new System.Web.UI.HtmlControls.HtmlTable();
			_table.CellSpacing = CellSpacing;
			_table.CellPadding = CellPadding;

			// The table style goes inline rather than into a class.
			string style = GetTableStyle(_lastSection, top);
			if (style.Length > 0)
			{
				_table.Attributes.Add("style", style);
			}
		}

		private void CloseTable()
		{
			// Tables without rows are dropped with no output.
			if (_table != null && _table.Rows.Count > 0)
			{
				_table.RenderControl(_tw);
			}

			_table = null;
		}

		/// <summary>
		/// A cell stays in the last row when it overlaps the previous cell vertically and starts no
		/// more than 60 units left of that cell's right edge. Otherwise a row is added, and a new
		/// table is opened first if either edge differs from the previous row's first cell by more
		/// than 100. A gap wider than 160 (8pt) becomes a spacer cell. Example: previous right edge
		/// 1000 and Y 500–700; a cell at X 1300, Y 520 joins the row after a 15pt spacer.
		/// </summary>
		private HtmlTableCell GetNewCell(Field field, Rectangle rc)
		{
			HtmlTableCell retVal = new HtmlTableCell();

			Size size = new Size(rc.X - _lastCell.Right, rc.Y - _lastCell.Y);

			HtmlTableRow tr = _table.Rows.Count > 0? _table.Rows[_table.Rows.Count-1] : null;
			HtmlTableRow tr1 = null;
			if (tr != null && size.Width >= -3 * 20 && rc.Y < _lastCell.Bottom && rc.Bottom > _lastCell.Y)
			{
				// same tr
				tr1 = tr;
			}
			else 
			{
				// new row
				if (tr != null) 
				{
					if (Math.Abs(rc.X - _firstCell.X) > 5 * 20 || Math.Abs(rc.Right - _firstCell.Right) > 5 * 20)
					{// column layout changed, start new table
						OpenTable(rc.Y);
					}
				}
				tr1 = new HtmlTableRow();
				_table.Rows.Add(tr1);

 				// track column layout
				_firstCell = rc;
				// In a new row the gap is measured from the left margin, which is the cell's own
				// X.
				size.Width = rc.X;
			}

			if (size.Width > 8 * 20)
			{
				HtmlTableCell td = new HtmlTableCell();
				string sp = GetSpacerStyleName(size.Width);
				td.Attributes.Add("class", sp);
				tr1.Cells.Add(td);
			}
			tr1.Cells.Add(retVal);

			_lastCell = rc;

			return retVal;
		}

		/// <summary>
		/// New classes are named 's{n}_{prefix}', where n is the entry count, which stays unique
		/// because entries are only added.
		/// </summary>
		private string GetCellStyleName(Field field, string content)
		{
			string stl = GetCellStyle(field, content);
			if (!_css.Contains(stl))
			{
				_css[stl] = string.Format("s{0}_{1}", _css.Count, StylePrefix);
			}
			return (string)_css[stl];
		}

		/// <summary>
		/// Declarations are built in a fixed order, so fields with equal settings produce identical
		/// keys in _css.
		/// </summary>
		private string GetCellStyle(Field field, string content)
		{
			StringBuilder sb = new StringBuilder();

			// Black text and transparent backgrounds are left out; a transparent field falls back
			// to its section's background.
			if (!ColorUtil.IsColorBlack(field.ForeColor))
			{
				sb.AppendFormat("color:{0};", EncodeColor(field.ForeColor));
			}
			if (!ColorUtil.IsColorTransparent(field.BackColor))
			{
				sb.AppendFormat("background:{0};", EncodeColor(field.BackColor));
			}
			else if (field.ParentSection != null && !ColorUtil.IsColorTransparent(field.ParentSection.BackColor))
			{
				sb.AppendFormat("background:{0};", EncodeColor(field.ParentSection.BackColor));
			}

			switch (field.Align)
			{
				case FieldAlignEnum.CenterTop:
				case FieldAlignEnum.CenterBottom:
				case FieldAlignEnum.CenterMiddle:
					sb.Append("text-align:center;");
					break;
				case FieldAlignEnum.RightTop:
				case FieldAlignEnum.RightBottom:
				case FieldAlignEnum.RightMiddle:
					sb.Append("text-align:right;");
					break;
				case FieldAlignEnum.JustTop:
				case FieldAlignEnum.JustBottom:
				case FieldAlignEnum.JustMiddle:
					sb.Append("text-align:justify;");
					break;
				case FieldAlignEnum.General:
				{
					double dummy;
					// General alignment right-aligns text that parses as a number under the
					// current UI culture.
					if (double.TryParse(content, NumberStyles.Any, CultureInfo.CurrentUICulture, out dummy))
					{
						sb.Append("text-align:right;");
					}
					break;
				}
			}

			switch (field.Align)
			{
				case FieldAlignEnum.LeftBottom:
				case FieldAlignEnum.CenterBottom:
				case FieldAlignEnum.RightBottom:
				case FieldAlignEnum.JustBottom:
					sb.Append("vertical-align:bottom;");
					break;
				case FieldAlignEnum.LeftMiddle:
				case FieldAlignEnum.CenterMiddle:
				case FieldAlignEnum.RightMiddle:
				case FieldAlignEnum.JustMiddle:
					sb.Append("vertical-align:middle;");
					break;
			}

			// margins
			if (field.MarginTop != 0 || field.MarginLeft != 0)
			{
				// Only the top and left margins are emitted, as the two-value padding shorthand.
				sb.AppendFormat("padding:{0} {1};", EncodePtSize(field.MarginTop/20), EncodePtSize(field.MarginLeft/20));
			}

			// border
			bool hasBorder = field.BorderStyle != BorderStyleEnum.Transparent && !ColorUtil.IsColorTransparent(field.BorderColor);
			if (hasBorder)
			{
				// Slanted lines larger than 20 in both directions get no border. Thinner ones get
				// one border, on top when wider than tall, else on the left; for example, width
				// 2000 and height 10 gives border-top.
				switch (field.LineSlant)
				{
					case LineSlantEnum.Up:
					case LineSlantEnum.Down:
						if ((field.Width>20)&&(field.Height>20)) hasBorder = false;
						break;
				}
			}
			if (hasBorder)
			{
				string dir = string.Empty;				
				if (field.LineSlant != LineSlantEnum.NoLine) dir = (field.Width >= field.Height)?"-top":"-left";
				sb.AppendFormat("border{0}:{1} {2} {3};", dir, EncodeBorderStyle(field.BorderStyle),
					EncodeColor(field.BorderColor), EncodePtSize(Math.Max(field.LineWidth/20, 0.10f)));
			}
			// size
			double width = field.Width, height = field.Height;
			if (hasBorder)
			{
				// A bordered cell is at least as wide and tall as its line width.
				width = Math.Max(width, field.LineWidth);
				height = Math.Max(height, field.LineWidth);
			}
			if (!field.CanGrow && !field.CanShrink)
			{
				// Height is fixed only when the field can neither grow nor shrink.
				sb.AppendFormat("height:{0};", EncodePtSize(height/20));
			}
			sb.AppendFormat("width:{0};", EncodePtSize(width/20));
									
			// font
			Font f = (Font)field.Font;
			float size = f.Size;
			if (hasBorder || !ColorUtil.IsColorTransparent(field.BackColor))
			{
				// Empty cells that show a border or background get a 0.1pt font.
				if (content == null || content.Length == 0)
				{
					size = 0.1f;
				}
			}
			sb.AppendFormat("font-family:{0};font-size:{1};", f.Name, EncodePtSize(size));
			if (f.Bold)
				sb.Append("font-weight:bold;");
			if (f.Italic)
				sb.Append("font-style:italic;");
			if (f.Underline)
				sb.Append("text-decoration:underline;");

			return sb.ToString();
		}

		private string GetTableStyleName(Section section, int top)
		{
			string stl = GetTableStyle(section, top);
			if (!_css.Contains(stl))
			{
				_css[stl] = string.Format("s{0}_{1}", _css.Count, StylePrefix);
			}
			return (string)_css[stl];
		}

		private string GetTableStyle(Section section, int top)
		{
			StringBuilder sb = new StringBuilder();

			Layout layout = section.ParentReport.Layout;

			// margin
			double mt = (double)(top - _lastCell.Bottom)/20;
			if (mt > 5) sb.AppendFormat("margin-top:{0};", EncodePtSize(mt));

			// White and transparent section backgrounds are left out.
			if (section != null && !ColorUtil.IsColorTransparent(section.BackColor) && !ColorUtil.IsColorWhite(section.BackColor))
			{
				sb.AppendFormat("background:{0}", EncodeColor(section.BackColor));
			}
			return sb.ToString();
		}

		private string GetSpacerStyleName(int widthTwips)
		{
			// Spacer classes are keyed by a width-only declaration; for example, 3210 becomes
			// 'width:160.5pt;'.
			string stl = string.Format(CultureInfo.InvariantCulture, "width:{0:0.##}pt;", (double)widthTwips/20);
			if (!_css.Contains(stl))
			{
				_css[stl] = string.Format("s{0}_{1}", _css.Count, StylePrefix);
			}
			return (string)_css[stl];
		}
		#endregion

		#region Encoders
		static string EncodeColor(Color c)
		{
			string retValue = System.Drawing.ColorTranslator.ToHtml(c);
			if (retValue.Length == 0)
                retValue = "Black"; // odd, but possible on export.
			return retValue;
		}
		/// <summary>
		/// WPF colors are converted to System.Drawing colors and then encoded the same way.
		/// </summary>
		static string EncodeColor(System.Windows.Media.Color c)
		{
			return EncodeColor(FenleVel.Utils.FromWpfColor(c));
		}

		static string EncodePtSize(double size)
		{
			// Invariant culture keeps a dot as decimal separator, with at most two decimals: 10.5
			// gives '10.5pt' and 7 gives '7pt'.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}pt", size);
		}

		static string EncodeBorderStyle(BorderStyleEnum style)
		{			
			// Every dash variant maps to dashed, and unlisted styles fall back to solid.
			switch (style)
			{
				case BorderStyleEnum.Dash:
				case BorderStyleEnum.DashDot:
				case BorderStyleEnum.DashDotDot:
					return "dashed";
				case BorderStyleEnum.Dot:
					return "dotted";
				case BorderStyleEnum.Transparent:
					return "none";
				case BorderStyleEnum.Solid:
					return "solid";
				default:
					return "solid";
			}
		}
		#endregion
	}
}
