using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

using C1.FenleVel.Scripting;
using C1.FenleVel.Util;

using WpfColor = System.Windows.Media.Color;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// The export of a <see cref="C1PrintDocument"/> that is not paginated: the render objects of the
	/// document body are written as HTML (text as styled runs, tables as tables, images as image
	/// files), objects without a text form as pictures of their fragments. The content comes from the
	/// fragments of the generated document, so the text is the laid-out text with its tags resolved.
	/// With <see cref="ComplexExporter.FixedPositioning"/> every page is a block of the page size and
	/// each fragment is placed on it at its position on the page, its text in the lines of the layout.
	/// </summary>
	public partial class HtmlExporter
	{
		#region ** fields
		private const float c_Dpi = 96f;
		private Dictionary<string, string> _cssClasses;
		private StringBuilder _css;
		private Dictionary<Image, string> _images;
		private HashSet<string> _anchors;
		private int _imageCount;
		private int _lastBookmarkIdx;
		private int _linkDepth;
		#endregion

		#region ** document

		/// <summary>
		/// Writes the body of the document into _body; the style classes it uses go to _css.
		/// </summary>
		private void WriteDocument(C1PrintDocument doc)
		{
			_cssClasses = new Dictionary<string, string>();
			_css = new StringBuilder();
			_images = new Dictionary<Image, string>();
			_anchors = new HashSet<string>();
			_imageCount = 0;
			_lastBookmarkIdx = -1;
			_linkDepth = 0;

			// The nag of an unlicensed document, an overlay on its pages, heads the flow.
			RenderParagraph nag = doc.NagParagraph;
			if (nag != null)
				_body.AppendFormat("<p>{0}</p>", WebUtility.HtmlEncode(nag.Text).Replace("\r\n", "<br>")).AppendLine();
			if (FixedPositioning)
			{
				for (int pageIdx = 0; pageIdx < doc.Pages.Count; pageIdx++)
				{
					if (!IsPageInRange(pageIdx))
						continue;
					PageIndex = pageIdx;
					C1Page page = doc.Pages[pageIdx];
					double width = doc.ConvertUnit(page.PageSettings.Width, UnitTypeEnum.Pixel, c_Dpi);
					double height = doc.ConvertUnit(page.PageSettings.Height, UnitTypeEnum.Pixel, c_Dpi);
					_body.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"page\" style=\"width: {0}px; height: {1}px;\">", Px(width), Px(height)).AppendLine();
					_body.AppendFormat("<a id=\"{0}\" name=\"{0}\"></a>", GetNewPageBookmark(page.PageNo, pageIdx)).AppendLine();
					// The page header and footer of each page are placed from their fragments on it.
					RenderObject header = GetPageTitle(page, true);
					if (header != null)
						WritePlaced(header, null, pageIdx);
					foreach (RenderObject ro in doc.Body.Children)
						foreach (RenderObject roCopy in WithCopies(ro))
							WriteTopObject(roCopy, pageIdx);
					RenderObject footer = GetPageTitle(page, false);
					if (footer != null)
						WritePlaced(footer, null, pageIdx);
					_body.AppendLine("</div>");
				}
			}
			else
			{
				// The flow has the page header once at its top (as laid out on the first page of the
				// output range that has one) and the page footer once at its end (from the last).
				for (int pageIdx = 0; pageIdx < doc.Pages.Count; pageIdx++)
				{
					RenderObject header = IsPageInRange(pageIdx) ? GetPageTitle(doc.Pages[pageIdx], true) : null;
					if (header != null)
					{
						WriteFlow(header, pageIdx);
						break;
					}
				}
				foreach (RenderObject ro in doc.Body.Children)
					foreach (RenderObject roCopy in WithCopies(ro))
						WriteTopObject(roCopy, -1);
				// Pages with no body content still get their bookmark, so links to them resolve.
				WritePageBookmarks(doc, doc.Pages.Count - 1);
				for (int pageIdx = doc.Pages.Count - 1; pageIdx >= 0; pageIdx--)
				{
					RenderObject footer = IsPageInRange(pageIdx) ? GetPageTitle(doc.Pages[pageIdx], false) : null;
					if (footer != null)
					{
						WriteFlow(footer, pageIdx);
						break;
					}
				}
			}
		}

		/// <summary>
		/// The object laid out in the page header (header true) or page footer of a page, or null.
		/// Each page has its own (data-bound) copy of the page layout's header and footer.
		/// </summary>
		private static RenderObject GetPageTitle(C1Page page, bool header)
		{
			if (!page.HasFragments)
				return null;
			foreach (RenderFragment rf in page.Fragments)
			{
				if (header ? rf.IsInPageHeader : rf.IsInPageFooter)
					return rf.RenderObject;
			}
			return null;
		}

		/// <summary>
		/// Gets the style classes collected while the body was written.
		/// </summary>
		private string FlowCss
		{
			get { return _css == null ? string.Empty : _css.ToString(); }
		}

		/// <summary>
		/// Writes an object of the body; watermarks and overlays are not part of the flow. With
		/// pageIdx (fixed positioning) the object is placed on that page.
		/// </summary>
		private void WriteTopObject(RenderObject ro, int pageIdx)
		{
			if (!InPage(ro, pageIdx >= 0) || IsWatermarkOverlay(ro.FirstFragment))
				return;
			if (pageIdx >= 0)
				WritePlaced(ro, null, pageIdx);
			else
				WriteFlow(ro, -1);
		}

		/// <summary>
		/// Writes the bookmarks of the pages up to lastPageIdx that have none yet.
		/// </summary>
		private void WritePageBookmarks(C1PrintDocument doc, int lastPageIdx)
		{
			for (int i = _lastBookmarkIdx + 1; i <= lastPageIdx && i < doc.Pages.Count; i++)
			{
				if (IsPageInRange(i))
					WriteTarget(GetNewPageBookmark(doc.Pages[i].PageNo, i));
				_lastBookmarkIdx = i;
			}
		}

		#endregion

		#region ** render objects

		/// <summary>
		/// The fragments of ro that are written: those on page pageIdx, or with pageIdx -1 those
		/// on the pages of the output range.
		/// </summary>
		private List<RenderFragment> GetFragments(RenderObject ro, int pageIdx)
		{
			List<RenderFragment> list = new List<RenderFragment>();
			if (ro.HasFragments)
			{
				foreach (RenderFragment rf in ro.Fragments)
				{
					if (pageIdx >= 0 ? rf.PageIndex == pageIdx : IsPageInRange(rf.PageIndex))
						list.Add(rf);
				}
			}
			return list;
		}

		/// <summary>
		/// Writes a render object in the flow: one block holding the content of its fragments and
		/// its children. Children that the layout places themselves (a position of their own, or
		/// stacking other than top to bottom) are placed in a block of the parent's laid-out height
		/// per fragment.
		/// </summary>
		private void WriteFlow(RenderObject ro, int pageIdx)
		{
			if (ro is RenderEmpty || ro.Visibility != VisibilityEnum.Visible)
				return;
			List<RenderFragment> frags = GetFragments(ro, pageIdx);
			if (frags.Count == 0)
				return;

			if (pageIdx < 0)
				WritePageBookmarks(ro.Document, frags[0].PageIndex);
			PageIndex = frags[0].PageIndex;
			WriteAnchors(ro);

			string url = ro.Hyperlink != null && _linkDepth == 0 ? GetLinkUrl(ro.Hyperlink) : null;
			bool text = IsText(ro, frags[0]);
			StringBuilder blockCss = new StringBuilder(BoxCss(frags[0], true));
			// The object's width includes its spacing, which the block has as margin.
			double width = GetUnitValue(ro.Width, -1);
			if (width >= 0)
				blockCss.AppendFormat(CultureInfo.InvariantCulture, "width: {0}px; ",
					Px(Math.Max(0, width - GetUnitValue(frags[0].Spacing.Left + frags[0].Spacing.Right))));
			if (text)
				blockCss.Append(TextCss(ro.Style, frags[0]));
			OpenLink(url);
			if (ro is RenderTable)
			{
				WriteTable((RenderTable)ro, frags, blockCss.ToString(), false);
			}
			else if (HasPlacedChildren(ro))
			{
				foreach (RenderFragment rf in frags)
				{
					PageIndex = rf.PageIndex;
					double height = GetUnitValue(rf.Bounds.Height - rf.Spacing.Top - rf.Spacing.Bottom);
					_body.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"{0}\">",
						GetCssClass(blockCss.ToString() + "position: relative; height: " + Px(height) + "px; "));
					WriteContent(ro, rf, false);
					foreach (RenderObject child in ro.Children)
						foreach (RenderObject roCopy in WithCopies(child))
							WritePlaced(roCopy, rf, rf.PageIndex);
					_body.AppendLine("</div>");
				}
			}
			else
			{
				_body.AppendFormat("<div class=\"{0}\">", GetCssClass(blockCss.ToString()));
				// The text keeps its spaces and line breaks; the children follow outside it.
				if (text)
					_body.AppendFormat("<div class=\"{0}\">", GetCssClass("white-space: pre-wrap; "));
				int textStart = _body.Length;
				foreach (RenderFragment rf in frags)
				{
					PageIndex = rf.PageIndex;
					WriteContent(ro, rf, false);
				}
				if (text)
				{
					// An empty text keeps the height of one line, as in the layout.
					if (_body.Length == textStart)
						_body.Append("<br>");
					_body.Append("</div>");
				}
				if (ro.HasChildren)
				{
					foreach (RenderObject child in ro.Children)
						foreach (RenderObject roCopy in WithCopies(child))
							WriteFlow(roCopy, pageIdx);
				}
				_body.AppendLine("</div>");
			}
			CloseLink(url);
		}

		/// <summary>
		/// Whether the layout places the children of ro itself rather than stacking them top to
		/// bottom.
		/// </summary>
		private static bool HasPlacedChildren(RenderObject ro)
		{
			if (!ro.HasChildren)
				return false;
			if (ro.Stacking != StackingRulesEnum.BlockTopToBottom)
				return true;
			foreach (RenderObject child in ro.Children)
			{
				if (!child.X.IsAuto || !child.Y.IsAuto)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Writes the fragments of a render object that lie on page pageIdx inside parent (on the
		/// page itself when parent is null) as blocks at their laid-out position and size, each with
		/// the fragments of its children placed inside it. The text keeps the lines of the layout.
		/// </summary>
		private void WritePlaced(RenderObject ro, RenderFragment parent, int pageIdx)
		{
			if (ro is RenderEmpty || ro.Visibility != VisibilityEnum.Visible)
				return;
			List<RenderFragment> frags = GetFragments(ro, pageIdx);
			frags.RemoveAll(rf => rf.Parent != parent);
			if (frags.Count == 0)
				return;

			PageIndex = pageIdx;
			WriteAnchors(ro);
			string url = ro.Hyperlink != null && _linkDepth == 0 ? GetLinkUrl(ro.Hyperlink) : null;
			bool text = IsText(ro, frags[0]);
			// A child's bounds are relative to the content of its parent, which lies inside the
			// parent's padding; the block itself begins after the spacing.
			double offsetX = parent == null ? 0 : parent.Padding.Left;
			double offsetY = parent == null ? 0 : parent.Padding.Top;
			foreach (RenderFragment rf in frags)
			{
				RectangleD b = rf.Bounds;
				StringBuilder css = new StringBuilder();
				css.AppendFormat(CultureInfo.InvariantCulture, "position: absolute; left: {0}px; top: {1}px; width: {2}px; height: {3}px; ",
					Px(GetUnitValue(b.Left + rf.Spacing.Left + offsetX)), Px(GetUnitValue(b.Top + rf.Spacing.Top + offsetY)),
					Px(GetUnitValue(b.Width - rf.Spacing.Left - rf.Spacing.Right)), Px(GetUnitValue(b.Height - rf.Spacing.Top - rf.Spacing.Bottom)));
				css.Append(BoxCss(rf, false));
				if (ro.Clip)
					css.Append("overflow: hidden; ");
				// Text aligned to the centre or bottom of the block goes in a box that the block
				// (a column) moves there.
				string alignVert = null;
				if (text)
				{
					css.Append(TextCss(ro.Style, rf)).Append("white-space: pre; ");
					switch (ro.Style.GetTextAlignVert(rf))
					{
						case AlignVertEnum.Center:
							alignVert = "center";
							break;
						case AlignVertEnum.Bottom:
							alignVert = "flex-end";
							break;
					}
					if (alignVert != null)
						css.Append("display: flex; flex-direction: column; justify-content: ").Append(alignVert).Append("; ");
				}
				OpenLink(url);
				_body.AppendFormat("<div class=\"{0}\">", GetCssClass(css.ToString()));
				if (alignVert != null)
					_body.Append("<div>");
				WriteContent(ro, rf, true);
				if (alignVert != null)
					_body.Append("</div>");
				if (!(ro is RenderTable) && ro.HasChildren)
				{
					foreach (RenderObject child in ro.Children)
						foreach (RenderObject roCopy in WithCopies(child))
							WritePlaced(roCopy, rf, pageIdx);
				}
				_body.AppendLine("</div>");
				CloseLink(url);
			}
		}

		private static bool IsText(RenderObject ro, RenderFragment rf)
		{
			return ro is RenderTextBase || (ro is RenderField && IsFieldText(rf));
		}

		private static bool IsFieldText(RenderFragment rf)
		{
			RenderFieldFragment ff = rf as RenderFieldFragment;
			if (ff == null || ff.RenderObject.GetLineSlant() != null)
				return false;
			return ff.ContentType == RenderField.ContentTypeEnum.Text || ff.ContentType == RenderField.ContentTypeEnum.CheckBox;
		}

		/// <summary>
		/// Writes the content of one fragment: text, table, image, nothing for an area, or a picture
		/// of the fragment for the objects that have no text form.
		/// </summary>
		private void WriteContent(RenderObject ro, RenderFragment rf, bool lines)
		{
			RenderFieldFragment ff = rf as RenderFieldFragment;
			if (IsText(ro, rf))
			{
				WriteText(rf, lines);
			}
			else if (ro is RenderTable)
			{
				List<RenderFragment> frags = new List<RenderFragment>();
				frags.Add(rf);
				WriteTable((RenderTable)ro, frags, "width: 100%; ", true);
			}
			else if (ro is RenderImage)
			{
				WriteImage(((RenderImage)ro).Image, rf);
			}
			else if (ff != null && ff.ContentType == RenderField.ContentTypeEnum.Image && ff.RenderObject.GetLineSlant() == null)
			{
				WriteImage(ff.RenderObject.GetRenderedImage(), rf);
			}
			else if (ro is RenderArea || (ff != null && ff.ContentType == RenderField.ContentTypeEnum.Empty && ff.RenderObject.GetLineSlant() == null))
			{
				// an area has no content of its own, only its children
			}
			else
			{
				WritePicture(rf);
			}
		}

		/// <summary>
		/// Writes the anchors of an object as link targets, each name once.
		/// </summary>
		private void WriteAnchors(RenderObject ro)
		{
			if (!ro.HasAnchors)
				return;
			foreach (C1Anchor anchor in ro.Anchors)
			{
				if (string.IsNullOrEmpty(anchor.Name) || !_anchors.Add(anchor.Name))
					continue;
				WriteTarget(WebUtility.HtmlEncode(anchor.Name));
			}
		}

		/// <summary>
		/// Writes a link target; inside a link, where an a element cannot stand, as a span with the id.
		/// </summary>
		private void WriteTarget(string name)
		{
			if (_linkDepth > 0)
				_body.AppendFormat("<span id=\"{0}\"></span>", name);
			else
				_body.AppendFormat("<a id=\"{0}\" name=\"{0}\"></a>", name);
		}

		private void OpenLink(string url)
		{
			if (url == null)
				return;
			_body.AppendFormat("<a href=\"{0}\">", WebUtility.HtmlEncode(url));
			_linkDepth++;
		}

		private void CloseLink(string url)
		{
			if (url == null)
				return;
			_body.Append("</a>");
			_linkDepth--;
		}

		#endregion

		#region ** text

		/// <summary>
		/// Writes the text of a text fragment as runs in the styles of its parts, with their links
		/// and inline images. With lines the text keeps the line breaks of the layout.
		/// </summary>
		private void WriteText(RenderFragment rf, bool lines)
		{
			RenderTextFragmentBase tfb = rf as RenderTextFragmentBase;
			using (C1TextBase c1t = lines && tfb != null ? tfb.PrepareForGetCharMethods() : ((IRenderTextFragment)rf).BuildC1Text(false))
			{
				string blockFont = TextCss(rf.RenderObject.Style, rf);
				if (!lines)
				{
					foreach (C1TextBase.ItemBase item in c1t.Items)
					{
						if (item is C1TextBase.TextItemBase)
							WriteRun(c1t.Text.Substring(item.From, item.Length), item, rf, blockFont);
						else
							WriteInlineObject(item, -1, -1);
					}
					return;
				}

				if (tfb == null)
					c1t.Measure(rf.Document, rf.DrawInnerWidth, rf.DrawInnerHeight, false, false);
				for (int lineIdx = 0; lineIdx < c1t.Lines.Count; lineIdx++)
				{
					if (lineIdx > 0)
						_body.Append("<br>");
					C1TextBase.LineBase line = c1t.Lines[lineIdx];
					for (int rangeIdx = 0; rangeIdx < line.Count; rangeIdx++)
					{
						C1TextBase.LineRangeBase range = line[rangeIdx];
						if (range.Length == 0)
							continue;
						if (range.Item is C1TextBase.TextItemBase)
						{
							string rangeText;
							double[] charWidths;
							c1t.GetLineFragmentInfo(lineIdx, rangeIdx, out rangeText, out charWidths);
							WriteRun(rangeText, range.Item, rf, blockFont);
						}
						else
						{
							PointD pos;
							double w, h;
							c1t.GetLineFragmentPos(lineIdx, rangeIdx, out pos, out w, out h);
							WriteInlineObject(range.Item, GetUnitValue(w), GetUnitValue(h));
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes one run of text: the page tags replaced, in a span where its style differs from
		/// the block's, in a link where it has one.
		/// </summary>
		private void WriteRun(string text, C1TextBase.ItemBase item, RenderFragment rf, string blockFont)
		{
			if (string.IsNullOrEmpty(text))
				return;
			StringBuilder sb = new StringBuilder(text);
			TextReplaces(sb, item.Hyperlink);
			string s = WebUtility.HtmlEncode(sb.Replace("\r\n", "\n").Replace('\r', '\n').ToString());

			string url = _linkDepth == 0 ? GetLinkUrl(item.Hyperlink) : null;
			string css = TextCss(item.Style, rf);
			OpenLink(url);
			if (css != blockFont)
				_body.AppendFormat("<span class=\"{0}\">{1}</span>", GetCssClass(css), s);
			else
				_body.Append(s);
			CloseLink(url);
		}

		/// <summary>
		/// Writes an inline image of a paragraph; without a laid-out size it takes the image's own.
		/// </summary>
		private void WriteInlineObject(C1TextBase.ItemBase item, double width, double height)
		{
			C1TextBase.ObjectItemBase oi = item as C1TextBase.ObjectItemBase;
			ParagraphImage pi = oi == null ? null : oi.Object as ParagraphImage;
			if (pi == null || pi.Image == null)
				return;
			if (width < 0)
			{
				width = pi.Image.Width * c_Dpi / pi.Image.HorizontalResolution;
				height = pi.Image.Height * c_Dpi / pi.Image.VerticalResolution;
			}
			string url = _linkDepth == 0 ? GetLinkUrl(item.Hyperlink) : null;
			OpenLink(url);
			WriteImg(SaveImage(pi.Image), width, height);
			CloseLink(url);
		}

		#endregion

		#region ** tables

		/// <summary>
		/// Writes a table: the rows and columns laid out in the given fragments (repeated header
		/// rows once), the column widths of the layout, cells with their spans. With rowHeights the
		/// rows keep the heights of the layout (one fragment, fixed positioning).
		/// </summary>
		private void WriteTable(RenderTable table, List<RenderFragment> frags, string blockCss, bool rowHeights)
		{
			List<int> rows = new List<int>();
			List<int> cols = new List<int>();
			Dictionary<int, double> rowSizes = new Dictionary<int, double>();
			Dictionary<int, double> colSizes = new Dictionary<int, double>();
			GetTableVectors(frags, true, rows, rowSizes);
			GetTableVectors(frags, false, cols, colSizes);
			if (!rowHeights)
			{
				rows.Sort();
				cols.Sort();
			}
			if (rows.Count == 0 || cols.Count == 0)
				return;

			// Each cell starts at the first of its rows and columns that is written here and spans
			// those that follow it. Spanning cells go first: they cover the cells under their span,
			// whatever the order of the cells in the collection.
			TableCell[,] origins = new TableCell[rows.Count, cols.Count];
			int[,] spans = new int[rows.Count, cols.Count * 2];
			bool[,] covered = new bool[rows.Count, cols.Count];
			List<TableCell> cells = new List<TableCell>();
			foreach (TableCell cell in table.Cells)
				if (cell.SpanRows > 1 || cell.SpanCols > 1)
					cells.Add(cell);
			foreach (TableCell cell in table.Cells)
				if (cell.SpanRows == 1 && cell.SpanCols == 1)
					cells.Add(cell);
			foreach (TableCell cell in cells)
			{
				int r0, r1, c0, c1;
				if (!FindRange(rows, cell.Row, cell.LastRow, out r0, out r1) || !FindRange(cols, cell.Col, cell.LastCol, out c0, out c1)
					|| covered[r0, c0] || origins[r0, c0] != null)
					continue;
				int rowSpan = r1 - r0 + 1;
				int colSpan = c1 - c0 + 1;
				origins[r0, c0] = cell;
				spans[r0, c0 * 2] = rowSpan;
				spans[r0, c0 * 2 + 1] = colSpan;
				for (int r = r0; r < r0 + rowSpan; r++)
					for (int c = c0; c < c0 + colSpan; c++)
						if (r != r0 || c != c0)
							covered[r, c] = true;
			}

			RenderFragment ctx = frags[0];
			Style ts = table.Style;
			double tableWidth = 0;
			foreach (int c in cols)
				tableWidth += colSizes[c];
			StringBuilder tcss = new StringBuilder(blockCss);
			tcss.Append("border-collapse: collapse; table-layout: fixed; ");
			if (blockCss.IndexOf("width:", StringComparison.Ordinal) < 0)
				tcss.AppendFormat(CultureInfo.InvariantCulture, "width: {0}px; ", Px(tableWidth));
			_body.AppendFormat("<table class=\"{0}\">", GetCssClass(tcss.ToString())).AppendLine();
			_body.Append("<colgroup>");
			foreach (int c in cols)
				_body.AppendFormat(CultureInfo.InvariantCulture, "<col style=\"width: {0}px;\">", Px(colSizes[c]));
			_body.AppendLine("</colgroup>");

			for (int r = 0; r < rows.Count; r++)
			{
				if (rowHeights)
					_body.AppendFormat(CultureInfo.InvariantCulture, "<tr style=\"height: {0}px;\">", Px(rowSizes[rows[r]]));
				else
					_body.Append("<tr>");
				for (int c = 0; c < cols.Count; c++)
				{
					if (covered[r, c])
						continue;
					TableCell cell = origins[r, c];
					int rowSpan = cell == null ? 1 : spans[r, c * 2];
					int colSpan = cell == null ? 1 : spans[r, c * 2 + 1];
					StringBuilder ccss = new StringBuilder(CellAlignCss(cell, ctx) + "padding: 0; ");
					ccss.Append(BorderCss("left", c == 0 ? ts.GetGridLineLeft(ctx) : ts.GetGridLineVert(ctx)));
					ccss.Append(BorderCss("top", r == 0 ? ts.GetGridLineTop(ctx) : ts.GetGridLineHorz(ctx)));
					ccss.Append(BorderCss("right", c + colSpan == cols.Count ? ts.GetGridLineRight(ctx) : ts.GetGridLineVert(ctx)));
					ccss.Append(BorderCss("bottom", r + rowSpan == rows.Count ? ts.GetGridLineBottom(ctx) : ts.GetGridLineHorz(ctx)));
					if (cell != null)
						ccss.Append(ColorCss("background-color", cell.Style.GetBackColor(ctx)));
					_body.AppendFormat("<td class=\"{0}\"", GetCssClass(ccss.ToString()));
					if (rowSpan > 1)
						_body.AppendFormat(CultureInfo.InvariantCulture, " rowspan=\"{0}\"", rowSpan);
					if (colSpan > 1)
						_body.AppendFormat(CultureInfo.InvariantCulture, " colspan=\"{0}\"", colSpan);
					_body.Append(">");
					if (cell != null && cell.RenderObject != null)
					{
						int pageIdx = rowHeights ? ctx.PageIndex : -1;
						foreach (RenderObject ro in WithCopies(cell.RenderObject))
							WriteFlow(ro, pageIdx);
					}
					_body.AppendLine("</td>");
				}
				_body.AppendLine("</tr>");
			}
			_body.AppendLine("</table>");
		}

		/// <summary>
		/// The vertical alignment of a cell: that of the text the cell holds, otherwise top.
		/// </summary>
		private static string CellAlignCss(TableCell cell, RenderFragment ctx)
		{
			if (cell != null && cell.RenderObject is RenderTextBase)
			{
				switch (cell.RenderObject.Style.GetTextAlignVert(ctx))
				{
					case AlignVertEnum.Center:
						return "vertical-align: middle; ";
					case AlignVertEnum.Bottom:
						return "vertical-align: bottom; ";
				}
			}
			return "vertical-align: top; ";
		}

		#endregion

		#region ** images

		/// <summary>
		/// Writes an image in the fragment's content as its image alignment sizes and places it
		/// there (a tiled image is written once).
		/// </summary>
		private void WriteImage(Image image, RenderFragment rf)
		{
			if (image == null)
				return;
			Rectangle inner = GetInnerDraw(rf);
			GraphicsUtils.ImageAlignInfo ai = GraphicsUtils.AlignImage(GraphicsUtils.GetImageSize(image, UnitTypeEnum.Pixel, c_Dpi, c_Dpi),
				rf.RenderObject.Style.GetImageAlign(rf), new RectangleF(0, 0, inner.Width, inner.Height));
			_body.AppendFormat(CultureInfo.InvariantCulture, "<img src=\"{0}\" width=\"{1}\" height=\"{2}\" alt=\"\" style=\"border: 0; display: block; margin: {3}px 0 0 {4}px;\">",
				SaveImage(image), Px(ai.ImageSize.Width), Px(ai.ImageSize.Height), Px(ai.OffsetY), Px(ai.OffsetX));
		}

		private void WriteImg(string src, double width, double height)
		{
			_body.AppendFormat(CultureInfo.InvariantCulture, "<img src=\"{0}\" width=\"{1}\" height=\"{2}\" alt=\"\" style=\"border: 0;\">",
				src, Px(width), Px(height));
		}

		/// <summary>
		/// The rectangle of the fragment's content in pixels, relative to the fragment.
		/// </summary>
		private static Rectangle GetInnerDraw(RenderFragment rf)
		{
			Rectangle bounds = rf.Document.FromRU(rf.Bounds, c_Dpi, c_Dpi, false);
			bounds.Location = Point.Empty;
			Rectangle spacing, borders, padding, clip, inner, background, backgroundClip;
			OffsetsI bordersThickness;
			rf.GetDrawRects(c_Dpi, c_Dpi, bounds, out spacing, out borders, out padding, out clip, out inner, out background,
				out bordersThickness, out backgroundClip);
			return inner;
		}

		/// <summary>
		/// Writes the content of a fragment with no text form (graphics, bar codes, shapes, rich
		/// text, input controls) as a picture; its background and borders come from the block.
		/// </summary>
		private void WritePicture(RenderFragment rf)
		{
			Rectangle inner = GetInnerDraw(rf);
			if (inner.Width <= 0 || inner.Height <= 0)
				return;
			string src;
			using (Bitmap bmp = new Bitmap(inner.Width, inner.Height))
			{
				bmp.SetResolution(c_Dpi, c_Dpi);
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.PageUnit = GraphicsUnit.Pixel;
					rf.PaintContent(g, new Rectangle(0, 0, inner.Width, inner.Height), Rectangle.Empty, true, false, IntPtr.Zero);
				}
				src = SaveBitmap(bmp);
			}
			WriteImg(src, inner.Width, inner.Height);
		}

		/// <summary>
		/// Saves an image into the images folder once and returns its address relative to the page;
		/// metafiles are drawn into a bitmap at screen resolution.
		/// </summary>
		private string SaveImage(Image image)
		{
			string src;
			if (_images.TryGetValue(image, out src))
				return src;
			Metafile mf = image as Metafile;
			if (mf != null)
			{
				int width = Math.Max(1, (int)Math.Round(mf.Width * c_Dpi / mf.HorizontalResolution));
				int height = Math.Max(1, (int)Math.Round(mf.Height * c_Dpi / mf.VerticalResolution));
				using (Bitmap bmp = new Bitmap(width, height))
				{
					bmp.SetResolution(c_Dpi, c_Dpi);
					using (Graphics g = Graphics.FromImage(bmp))
						g.DrawImage(mf, 0, 0, width, height);
					src = SaveBitmap(bmp);
				}
			}
			else
			{
				src = SaveBitmap(image);
			}
			_images.Add(image, src);
			return src;
		}

		private string SaveBitmap(Image image)
		{
			_imageCount++;
			string imageName = string.Format(CultureInfo.InvariantCulture, "image{0}.png", _imageCount);
			string imagePath = Path.Combine(Path.Combine(_outputDir, _imagesFolder), imageName);
			image.Save(imagePath, ImageFormat.Png);
			OutputFiles.Add(imagePath);
			return Uri.EscapeUriString(_imagesFolder) + "/" + imageName;
		}

		#endregion

		#region ** styles

		/// <summary>
		/// Returns the name of the style class with the given declarations, adding it when new.
		/// </summary>
		private string GetCssClass(string css)
		{
			string name;
			if (!_cssClasses.TryGetValue(css, out name))
			{
				name = "s" + (_cssClasses.Count + 1).ToString(CultureInfo.InvariantCulture);
				_cssClasses.Add(css, name);
				_css.AppendFormat(".{0} {{ {1}}}", name, css).AppendLine();
			}
			return name;
		}

		/// <summary>
		/// Spacing (as margin, in the flow only), borders, padding and background of a fragment.
		/// </summary>
		private string BoxCss(RenderFragment rf, bool margin)
		{
			Style s = rf.RenderObject.Style;
			StringBuilder sb = new StringBuilder("box-sizing: border-box; ");
			if (margin)
				sb.AppendFormat(CultureInfo.InvariantCulture, "margin: {0}px {1}px {2}px {3}px; ",
					Px(GetUnitValue(rf.Spacing.Top)), Px(GetUnitValue(rf.Spacing.Right)), Px(GetUnitValue(rf.Spacing.Bottom)), Px(GetUnitValue(rf.Spacing.Left)));
			sb.Append(BorderCss("left", GetUnitValue(rf.Borders.Left), s.GetBorderLeft(rf)));
			sb.Append(BorderCss("top", GetUnitValue(rf.Borders.Top), s.GetBorderTop(rf)));
			sb.Append(BorderCss("right", GetUnitValue(rf.Borders.Right), s.GetBorderRight(rf)));
			sb.Append(BorderCss("bottom", GetUnitValue(rf.Borders.Bottom), s.GetBorderBottom(rf)));
			sb.AppendFormat(CultureInfo.InvariantCulture, "padding: {0}px {1}px {2}px {3}px; ",
				Px(GetUnitValue(rf.Padding.Top)), Px(GetUnitValue(rf.Padding.Right)), Px(GetUnitValue(rf.Padding.Bottom)), Px(GetUnitValue(rf.Padding.Left)));
			sb.Append(ColorCss("background-color", s.GetBackColor(rf)));
			return sb.ToString();
		}

		/// <summary>
		/// Font, text colour, position and horizontal alignment of a style.
		/// </summary>
		private static string TextCss(Style style, IScriptContext context)
		{
			StringBuilder sb = new StringBuilder();
			using (Style.FontRef fontRef = style.GetFont(context))
			{
				Font font = fontRef.Font;
				sb.AppendFormat(CultureInfo.InvariantCulture, "font-family: '{0}'; font-size: {1}pt; ", font.Name.Replace("'", string.Empty), font.SizeInPoints);
				sb.Append(font.Bold ? "font-weight: bold; " : "font-weight: normal; ");
				sb.Append(font.Italic ? "font-style: italic; " : "font-style: normal; ");
				if (font.Underline || font.Strikeout)
					sb.AppendFormat("text-decoration:{0}{1}; ", font.Underline ? " underline" : string.Empty, font.Strikeout ? " line-through" : string.Empty);
			}
			sb.Append(ColorCss("color", style.GetTextColor(context)));
			switch (style.GetTextPosition(context))
			{
				case TextPositionEnum.Superscript:
					sb.Append("vertical-align: super; ");
					break;
				case TextPositionEnum.Subscript:
					sb.Append("vertical-align: sub; ");
					break;
			}
			switch (style.GetTextAlignHorz(context))
			{
				case AlignHorzEnum.Center:
					sb.Append("text-align: center; ");
					break;
				case AlignHorzEnum.Right:
					sb.Append("text-align: right; ");
					break;
				case AlignHorzEnum.Justify:
					sb.Append("text-align: justify; ");
					break;
				default:
					sb.Append("text-align: left; ");
					break;
			}
			return sb.ToString();
		}

		/// <summary>
		/// A border side of a grid line, its width taken from the line.
		/// </summary>
		private string BorderCss(string side, LineDef line)
		{
			if (line == null || line.IsEmpty())
				return string.Empty;
			return BorderCss(side, Math.Max(1, GetUnitValue(line.Width, 0)), line);
		}

		private static string BorderCss(string side, double width, LineDef line)
		{
			if (width <= 0 || line == null || line.IsEmpty() || line.Color.A == 0)
				return string.Empty;
			string dash;
			switch (line.DashStyle)
			{
				case DashStyle.Solid:
					dash = "solid";
					break;
				case DashStyle.Dot:
					dash = "dotted";
					break;
				default:
					dash = "dashed";
					break;
			}
			return string.Format(CultureInfo.InvariantCulture, "border-{0}: {1}px {2} {3}; ", side, Px(Math.Max(1, width)), dash, CssColor(line.Color));
		}

		private static string ColorCss(string property, WpfColor color)
		{
			if (color.A == 0)
				return string.Empty;
			return property + ": " + CssColor(color) + "; ";
		}

		private static string CssColor(WpfColor color)
		{
			if (color.A == 255)
				return string.Format(CultureInfo.InvariantCulture, "#{0:x2}{1:x2}{2:x2}", color.R, color.G, color.B);
			return string.Format(CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3:0.###})", color.R, color.G, color.B, color.A / 255.0);
		}

		private static string Px(double value)
		{
			return Math.Round(value, 2).ToString(CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
