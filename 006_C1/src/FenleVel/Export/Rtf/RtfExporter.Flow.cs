using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;
using C1.C1Rtf;
using C1.C1Rtf.Object;
using C1.FenleVel.Scripting;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// The flowing export of a <see cref="C1PrintDocument"/> (<see cref="ComplexExporter.Paginated"/>
	/// false): the render objects of the body become paragraphs with styled runs, tables and pictures,
	/// on pages sized by the document's page layout, with the page layouts' headers and footers. Rich
	/// text joins as the paragraphs and tables the RTF reader makes of it; containers with a
	/// background or borders become one-cell tables, and objects laid out side by side the cells of
	/// a one-row table. Objects with no text form (graphics, bar codes,
	/// shapes, input controls) and, with <see cref="ComplexExporter.FixedPositioning"/>, objects placed
	/// at a given X or Y are drawn from their fragment: as shapes on a drawing canvas when
	/// <see cref="RtfExporter.UseDrawingCanvas"/> is set (RTF only), else as in-line pictures.
	/// </summary>
	public partial class RtfExporter
	{
		#region ** fields
		private C1PrintDocument _flowDoc;
		// Index of the last page whose bookmark has been written.
		private int _bookmarkedPage;
		private bool _flowCanvases;
		// Set while the page header or footer is written: page tags become page fields.
		private bool _inHeaderFooter;
		// The link of the object being written or, where it has none, of the nearest container that has one.
		private C1Hyperlink _link;
		// The fonts of the runs by their look, and the drawings made; disposed when the document is saved.
		private Dictionary<string, Font> _flowFonts = new Dictionary<string, Font>();
		private List<Image> _flowImages = new List<Image>();
		#endregion

		#region ** document
		private void ExportFlow()
		{
			_flowDoc = Utils.AsC1PrintDocument(Document);
			// The fragments give the objects' pages, bounds and pictures.
			EnsureGeneratedDocument();
			_flowCanvases = UseDrawingCanvas && !OpenXmlDocument;
			_bookmarkedPage = -1;
			_link = null;
			PageIndex = 0;
			try
			{
				SetFlowPageSettings();
				WriteHeadersFooters();
				// The nag of an unlicensed document, an overlay on its pages, heads the flow.
				RenderParagraph nag = _flowDoc.NagParagraph;
				if (nag != null)
					WriteParagraph(_rtf, nag);
				WriteChildren(_rtf, _flowDoc.Body.Children);
				// Pages that no object starts on still get the bookmark links may point to.
				MarkPages(_rtf, _flowDoc.Pages.Count - 1);
			}
			finally
			{
				_flowDoc = null;
			}
		}

		/// <summary>
		/// Disposes the fonts and drawings that the written document held until it was saved.
		/// </summary>
		private void DisposeFlowResources()
		{
			foreach (Font font in _flowFonts.Values)
				font.Dispose();
			_flowFonts.Clear();
			foreach (Image image in _flowImages)
				image.Dispose();
			_flowImages.Clear();
		}

		/// <summary>
		/// The page size and margins of the document's default page layout (else of its first page),
		/// in points (the unit of <see cref="C1RtfDocument"/>); nothing is set the empty document
		/// does not already have.
		/// </summary>
		private void SetFlowPageSettings()
		{
			PageLayout pl = _flowDoc.PageLayout;
			C1PageSettings ps = pl != null ? pl.PageSettings : null;
			// A layout with no settings of its own lays out on the settings its pages were given.
			if (ps == null && _flowDoc.Pages.Count > 0)
				ps = _flowDoc.Pages[0].PageSettings;
			if (ps == null)
				return;
			float width = (float)GetUnitValue(ps.Width, 0);
			float height = (float)GetUnitValue(ps.Height, 0);
			if (width > 0 && height > 0)
				_rtf.PageSize = new SizeF(width, height);
			_rtf.LeftMargin = (float)GetUnitValue(ps.LeftMargin, _rtf.LeftMargin);
			_rtf.TopMargin = (float)GetUnitValue(ps.TopMargin, _rtf.TopMargin);
			_rtf.RightMargin = (float)GetUnitValue(ps.RightMargin, _rtf.RightMargin);
			_rtf.BottomMargin = (float)GetUnitValue(ps.BottomMargin, _rtf.BottomMargin);
		}

		/// <summary>
		/// The page headers and footers as the document's page layouts give them (a layout's own
		/// over the default layout's): the odd pages' as the section's header and footer and, where
		/// they differ from those, the first page's (none where the document prints none there)
		/// and the even pages'. The last page's layout has no counterpart in the format.
		/// </summary>
		private void WriteHeadersFooters()
		{
			DocumentPageLayouts layouts = _flowDoc.PageLayouts;
			PageLayout def = layouts.Default;
			// The first page takes the odd pages' layout when it has none of its own.
			PageLayout first = layouts.FirstPage ?? layouts.OddPages;
			RenderObject oddHeader = GetLayoutPart(layouts.OddPages, def, true);
			RenderObject oddFooter = GetLayoutPart(layouts.OddPages, def, false);
			RenderObject firstHeader = layouts.PrintHeaderOnFirstPage ? GetLayoutPart(first, def, true) : null;
			RenderObject firstFooter = layouts.PrintFooterOnFirstPage ? GetLayoutPart(first, def, false) : null;
			RenderObject evenHeader = GetLayoutPart(layouts.EvenPages, def, true);
			RenderObject evenFooter = GetLayoutPart(layouts.EvenPages, def, false);
			RtfSection section = _rtf.MainSection;
			WriteHeaderFooter(section.Header, oddHeader);
			WriteHeaderFooter(section.Footer, oddFooter);
			if (firstHeader != oddHeader || firstFooter != oddFooter)
			{
				section.TitlePage = true;
				WriteHeaderFooter(section.HeaderFirst, firstHeader);
				WriteHeaderFooter(section.FooterFirst, firstFooter);
			}
			if (evenHeader != oddHeader || evenFooter != oddFooter)
			{
				section.FacingPages = true;
				WriteHeaderFooter(section.HeaderLeft, evenHeader);
				WriteHeaderFooter(section.FooterLeft, evenFooter);
			}
		}

		/// <summary>
		/// The page header or footer of a layout, else of the default layout, as the document
		/// mixes them for a page.
		/// </summary>
		private static RenderObject GetLayoutPart(PageLayout layout, PageLayout def, bool header)
		{
			RenderObject ro = layout == null ? null : header ? layout.PageHeader : layout.PageFooter;
			if (ro == null && def != null)
				ro = header ? def.PageHeader : def.PageFooter;
			return ro;
		}

		/// <summary>
		/// A page header or footer, written into the section's header or footer, with fields for
		/// the page number and count.
		/// </summary>
		private void WriteHeaderFooter(IRtfContent content, RenderObject ro)
		{
			if (ro == null)
				return;
			_inHeaderFooter = true;
			try
			{
				WriteWithCopies(content, ro);
			}
			finally
			{
				_inHeaderFooter = false;
			}
		}

		/// <summary>
		/// Writes the bookmarks of the pages up to <paramref name="pageIndex"/> that have none yet,
		/// so page links (<see cref="ComplexExporter.BuildLinkURL"/>) land where the page's content
		/// starts.
		/// </summary>
		private void MarkPages(IRtfContent content, int pageIndex)
		{
			while (_bookmarkedPage < pageIndex)
			{
				_bookmarkedPage++;
				AddBookmark(content, GetNewPageBookmark(_flowDoc.Pages[_bookmarkedPage].PageNo, _bookmarkedPage));
			}
		}

		private static void AddBookmark(IRtfContent content, string name)
		{
			content.Add(new RtfBookmarkStart(name));
			content.Add(new RtfBookmarkEnd(name));
		}
		#endregion

		#region ** render objects
		/// <summary>
		/// The children in their order. Without <see cref="ComplexExporter.FixedPositioning"/>,
		/// children laid out beside each other (stacked left to right, or placed on one line) go side
		/// by side, in the cells of a borderless one-row table.
		/// </summary>
		private void WriteChildren(IRtfContent content, RenderObjectCollection children)
		{
			List<RenderObject> list = new List<RenderObject>();
			foreach (RenderObject child in children)
				list.AddRange(WithCopies(child));
			int i = 0;
			while (i < list.Count)
			{
				int end = FixedPositioning ? i + 1 : GetLineEnd(list, i);
				if (end - i < 2 || !WriteLine(content, list.GetRange(i, end - i)))
				{
					for (int j = i; j < end; j++)
						WriteObject(content, list[j]);
				}
				i = end;
			}
		}

		/// <summary>
		/// The end (exclusive) of the line of objects that starts at <paramref name="start"/>: the
		/// objects after it whose first fragments lie in its page (and page column) and share a band
		/// of height with the line, and those between them that write nothing.
		/// </summary>
		private int GetLineEnd(List<RenderObject> list, int start)
		{
			if (!IsWritten(list[start]))
				return start + 1;
			RenderFragment first = list[start].FirstFragment;
			double top = first.Bounds.Top, bottom = first.Bounds.Bottom;
			int end = start + 1;
			for (; end < list.Count; end++)
			{
				RenderObject ro = list[end];
				if (!IsWritten(ro))
					continue;
				// Objects in another page column are not beside these.
				if (ro.FirstFragment.PageIndex != first.PageIndex || ro.FirstFragment.PageArea != first.PageArea)
					break;
				RectangleD b = ro.FirstFragment.Bounds;
				if (b.Top >= bottom || b.Bottom <= top)
					break;
				top = Math.Min(top, b.Top);
				bottom = Math.Max(bottom, b.Bottom);
			}
			return end;
		}

		/// <summary>
		/// Objects beside each other as the cells of a borderless one-row table, left to right, each
		/// cell as wide as its object and the gaps before them as empty cells; false when objects
		/// overlap, which a row cannot show.
		/// </summary>
		private bool WriteLine(IRtfContent content, List<RenderObject> line)
		{
			line.RemoveAll(delegate(RenderObject ro) { return !IsWritten(ro); });
			if (line.Count < 2)
				return false;
			line.Sort(delegate(RenderObject a, RenderObject b) { return a.FirstFragment.Bounds.Left.CompareTo(b.FirstFragment.Bounds.Left); });
			List<float> widths = new List<float>();
			List<RenderObject> objects = new List<RenderObject>();
			double right = 0;
			foreach (RenderObject ro in line)
			{
				RectangleD b = ro.FirstFragment.Bounds;
				float gap = (float)GetUnitValue(b.Left - right);
				if (gap < -0.5f)
					return false;
				if (gap >= 1f)
				{
					widths.Add(gap);
					objects.Add(null);
				}
				widths.Add(Math.Max((float)GetUnitValue(b.Width), 1f));
				objects.Add(ro);
				right = b.Right;
			}
			RtfTable rt = new RtfTable(1, widths.Count);
			AddTable(content, rt);
			for (int c = 0; c < widths.Count; c++)
			{
				RtfCell rc = rt[0, c];
				rc.Width = widths[c];
				if (objects[c] != null)
					WriteObject(rc.Content, objects[c]);
			}
			return true;
		}

		/// <summary>
		/// An object with data-bound copies is written as its copies, as the fragments are built.
		/// </summary>
		private void WriteWithCopies(IRtfContent content, RenderObject ro)
		{
			foreach (RenderObject copy in WithCopies(ro))
				WriteObject(content, copy);
		}

		/// <summary>
		/// Whether the object writes anything: empty objects, objects not laid out, hidden ones, those
		/// off the output range and the watermark and overlay write nothing.
		/// </summary>
		private bool IsWritten(RenderObject ro)
		{
			return InPage(ro) && ro.Visibility == VisibilityEnum.Visible && InRange(ro) && !IsWatermarkOverlay(ro.FirstFragment);
		}

		private void WriteObject(IRtfContent content, RenderObject ro)
		{
			if (!IsWritten(ro))
				return;
			RenderFragment rf = ro.FirstFragment;

			if (ro.BreakBefore == BreakEnum.Page && content == _rtf)
				_rtf.PageBreak();
			if (!_inHeaderFooter)
				MarkPages(content, rf.PageIndex);
			PageIndex = rf.PageIndex;
			if (ro.HasAnchors && !_inHeaderFooter)
			{
				foreach (C1Anchor anchor in ro.Anchors)
					AddBookmark(content, anchor.Name);
			}
			C1Hyperlink outerLink = _link;
			if (ro.Hyperlink != null)
				_link = ro.Hyperlink;
			try
			{
				WriteObjectContent(content, ro, rf);
			}
			finally
			{
				_link = outerLink;
			}
			if (ro.BreakAfter == BreakEnum.Page && content == _rtf)
				_rtf.PageBreak();
		}

		private void WriteObjectContent(IRtfContent content, RenderObject ro, RenderFragment rf)
		{
			if (FixedPositioning && (!ro.X.IsAuto || !ro.Y.IsAuto))
			{
				// Placed content keeps its place only as a drawing; its children are in the drawing.
				WriteFragmentDrawing(content, ro, true);
				return;
			}
			RenderField field = ro as RenderField;
			if (ro is RenderTable)
				WriteTable(content, (RenderTable)ro);
			else if (ro is RenderParagraph)
				WriteParagraph(content, (RenderParagraph)ro);
			else if (ro is RenderText)
				WriteText(content, ro, ((RenderText)ro).GetRenderedText(), ro.Style.GetTextAlignHorz(ro));
			else if (ro is RenderImage)
				WriteImage(content, ro, ((RenderImage)ro).Image);
			else if (ro is RenderRichText)
			{
				if (!WriteRichText(content, ((RenderRichText)ro).Rtf))
				{
					WriteFragmentDrawing(content, ro, false);
					return;
				}
			}
			else if (field != null)
			{
				if (WriteField(content, field, rf))
					return;
			}
			else if (ro is RenderArea && !(ro is RenderC1Printable))
			{
				// A container has no content of its own: its children follow in their order.
				WriteArea(content, ro);
				return;
			}
			else
			{
				// No text form: the fragment is drawn, children included.
				WriteFragmentDrawing(content, ro, false);
				return;
			}
			if (!(ro is RenderTable) && ro.HasChildren)
				WriteChildren(content, ro.Children);
		}

		/// <summary>
		/// Returns true when the field is drawn from its fragment, which holds its children.
		/// </summary>
		private bool WriteField(IRtfContent content, RenderField field, RenderFragment rf)
		{
			if (field.GetLineSlant() != null)
			{
				WriteFragmentDrawing(content, field, false);
				return true;
			}
			switch (field.ContentType)
			{
				case RenderField.ContentTypeEnum.Text:
				case RenderField.ContentTypeEnum.CheckBox:
					AlignHorzEnum horz;
					AlignVertEnum vert;
					field.GetRenderedTextAlignment(rf, out horz, out vert);
					WriteText(content, field, field.GetRenderedText(rf), horz);
					break;
				case RenderField.ContentTypeEnum.Image:
					WriteImage(content, field, field.GetRenderedImage());
					break;
				case RenderField.ContentTypeEnum.Rtf:
					if (WriteRichText(content, field.GetRenderedText(rf)))
						break;
					WriteFragmentDrawing(content, field, false);
					return true;
			}
			return false;
		}

		private void WriteText(IRtfContent content, RenderObject ro, string text, AlignHorzEnum align)
		{
			RtfParagraph para = NewParagraph(content, ro, align, true);
			IRtfContent target = AddLink(para, _link);
			AddRuns(target, text, ro.Style, ro, _link, Color.Transparent);
		}

		/// <summary>
		/// RTF text read by the tree's RTF reader into paragraphs, runs and tables, which join the
		/// content in place; false when the reader cannot take the text.
		/// </summary>
		private bool WriteRichText(IRtfContent content, string rtf)
		{
			if (string.IsNullOrEmpty(rtf))
				return true;
			// Text that is not a whole RTF group is wrapped in one, as the rich text objects do.
			int i = rtf.Length - 1;
			while (i >= 0 && rtf[i] <= ' ')
				i--;
			if (!rtf.StartsWith(@"{\rtf") || i < 0 || rtf[i] != '}')
				rtf = @"{\rtf1 " + rtf + "}";
			C1RtfDocument part = new C1RtfDocument();
			try
			{
				part.ParseRtfText(rtf);
			}
			catch (FormatException)
			{
				return false;
			}
			if (part.MainSection.Count == 0)
				return false;
			_rtf.Merging(part, content);
			return true;
		}

		/// <summary>
		/// A container's children, in a one-cell table that carries the container's background,
		/// borders and padding where it has any (in a table cell, the cell carries them).
		/// </summary>
		private void WriteArea(IRtfContent content, RenderObject ro)
		{
			Style style = ro.Style;
			Color back = Utils.FromWpfColor(style.GetBackColor(ro));
			if (ro.TableCell == null && (back.A != 0 || HasBorder(style, ro)))
			{
				RtfTable box = new RtfTable(1, 1);
				AddTable(content, box);
				RtfCell cell = box[0, 0];
				RectangleD bounds = GetRenderBounds(ro, ro.FirstFragment.PageIndex);
				cell.Width = bounds.Width > 0 ? (float)bounds.Width : _rtf.ClientRectangle.Width;
				if (back.A != 0)
					cell.BackFilling = back;
				SetBorders(cell, style, ro);
				cell.LeftPadding = GetLength(style.GetPaddingLeft(ro), style, ro);
				cell.TopPadding = GetLength(style.GetPaddingTop(ro), style, ro);
				cell.RightPadding = GetLength(style.GetPaddingRight(ro), style, ro);
				cell.BottomPadding = GetLength(style.GetPaddingBottom(ro), style, ro);
				content = cell.Content;
			}
			WriteChildren(content, ro.Children);
		}

		/// <summary>
		/// The runs of the paragraph, each with its own style, link and in-line images; a link of the
		/// whole paragraph holds the runs that have none of their own.
		/// </summary>
		private void WriteParagraph(IRtfContent content, RenderParagraph rp)
		{
			RtfParagraph para = NewParagraph(content, rp, rp.Style.GetTextAlignHorz(rp), true);
			// The paragraph's link, opened again after each run with a link of its own, so the runs
			// keep their order.
			IRtfContent paraTarget = null;
			Color paraBack = Utils.FromWpfColor(rp.Style.GetBackColor(rp));
			foreach (ParagraphObject po in rp.Content)
			{
				IRtfContent target;
				if (po.Hyperlink != null)
				{
					target = AddLink(para, po.Hyperlink);
					paraTarget = null;
				}
				else
				{
					if (paraTarget == null)
						paraTarget = AddLink(para, _link);
					target = paraTarget;
				}
				ParagraphText pt = po as ParagraphText;
				if (pt != null)
				{
					AddRuns(target, pt.GetRenderedText(), po.Style, rp, po.Hyperlink ?? _link, paraBack);
					continue;
				}
				ParagraphImage pi = po as ParagraphImage;
				if (pi != null && pi.Image != null)
					target.Add(new RtfPicture(OwnerOf(target), pi.Image));
			}
		}

		private void WriteImage(IRtfContent content, RenderObject ro, Image image)
		{
			if (image == null)
				return;
			// Sized as drawn: stretched or scaled by the image alignment within the box inside the
			// padding and borders (which the paragraph carries), and cut to that box.
			RenderFragment rf = ro.FirstFragment;
			RectangleD inner = rf.InnerBounds;
			RectangleF box = new RectangleF(0, 0, (float)GetUnitValue(inner.Width), (float)GetUnitValue(inner.Height));
			SizeF size = GraphicsUtils.AlignImage(RtfPicture.GetImageSizeInPoints(image), ro.Style.GetImageAlign(rf), box).ImageSize;
			WritePicture(content, ro, image, new SizeF(Math.Min(size.Width, box.Width), Math.Min(size.Height, box.Height)), false);
		}

		/// <summary>
		/// A picture in a paragraph of its own, sized to the object's bounds and linked as the object is.
		/// </summary>
		private void WritePicture(IRtfContent content, RenderObject ro, Image image, SizeF size, bool drawn)
		{
			// A drawing of the fragment holds the object's borders, background and padding itself.
			RtfParagraph para = NewParagraph(content, ro, drawn ? AlignHorzEnum.Left : ro.Style.GetTextAlignHorz(ro), !drawn);
			IRtfContent target = AddLink(para, _link);
			RtfPicture picture = new RtfPicture(OwnerOf(target), image);
			if (size.Width > 0 && size.Height > 0)
			{
				picture.Width = size.Width;
				picture.Height = size.Height;
			}
			target.Add(picture);
		}
		#endregion

		#region ** tables
		/// <summary>
		/// The table's grid with its column widths; a cell spanning several rows or columns is
		/// merged over them; grid lines and the cell objects' borders and backgrounds become cell
		/// borders and shading; each cell's object is written into the cell.
		/// </summary>
		private void WriteTable(IRtfContent content, RenderTable table)
		{
			bool[,] flags;
			List<TableCell> cells = table.Cells.BuildVisibleCellsList(out flags);
			int rows = table.Rows.Count, cols = table.Cols.Count;
			foreach (TableCell cell in cells)
			{
				rows = Math.Max(rows, cell.LastRow + 1);
				cols = Math.Max(cols, cell.LastCol + 1);
			}
			if (rows == 0 || cols == 0)
				return;

			RtfTable rt = new RtfTable(rows, cols);
			// Added first, so that all it holds belongs to the document.
			AddTable(content, rt);
			SetBorders(rt, table.Style, table);
			float[] widths = GetColumnWidths(table, cols);
			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < cols; c++)
				{
					RtfCell rc = rt[r, c];
					rc.Width = widths[c];
					SetBorder(rc, c == 0 ? table.Style.GetGridLineLeft(table) : table.Style.GetGridLineVert(table), Side.Left);
					SetBorder(rc, r == 0 ? table.Style.GetGridLineTop(table) : table.Style.GetGridLineHorz(table), Side.Top);
					SetBorder(rc, c == cols - 1 ? table.Style.GetGridLineRight(table) : table.Style.GetGridLineVert(table), Side.Right);
					SetBorder(rc, r == rows - 1 ? table.Style.GetGridLineBottom(table) : table.Style.GetGridLineHorz(table), Side.Bottom);
				}
			}
			foreach (TableCell cell in cells)
			{
				RtfCell rc = rt[cell.Row, cell.Col];
				if (cell.SpanRows > 1 || cell.SpanCols > 1)
					rc.SetMerged(Math.Min(cell.SpanRows, rows - cell.Row), Math.Min(cell.SpanCols, cols - cell.Col));
				// The backgrounds of the row, the column and the cell paint over each other in
				// that order, as the table draws them, and the cell object's own over them.
				TableRow row = table.Rows.FindRow(cell.Row);
				TableCol col = table.Cols.FindCol(cell.Col);
				RenderObject ro = cell.RenderObject;
				Style[] styles = { row != null ? row.Style : null, col != null ? col.Style : null, cell.Style, ro != null ? ro.Style : null };
				for (int i = 0; i < styles.Length; i++)
				{
					if (styles[i] == null)
						continue;
					Color back = Utils.FromWpfColor(styles[i].GetBackColor(i == 3 ? (IScriptContext)ro : table));
					if (back.A != 0)
						rc.BackFilling = back;
				}
				if (ro == null)
					continue;
				SetBorders(rc, ro.Style, ro);
				WriteWithCopies(rc.Content, ro);
			}
		}

		/// <summary>
		/// Column widths in points: as laid out (on the first page that has the column), else as set
		/// on the column, else an equal share of what is left of the page width.
		/// </summary>
		private float[] GetColumnWidths(RenderTable table, int cols)
		{
			float[] widths = new float[cols];
			List<int> ordinals = new List<int>();
			Dictionary<int, double> sizes = new Dictionary<int, double>();
			GetTableVectors(table.Fragments, false, ordinals, sizes);
			foreach (int col in ordinals)
			{
				if (col >= 0 && col < cols)
					widths[col] = (float)sizes[col];
			}
			float used = 0;
			int unset = 0;
			for (int c = 0; c < cols; c++)
			{
				if (widths[c] <= 0)
				{
					TableCol col = table.Cols.FindCol(c);
					if (col != null)
						widths[c] = (float)GetUnitValue(col.Width, 0);
				}
				if (widths[c] > 0)
					used += widths[c];
				else
					unset++;
			}
			if (unset > 0)
			{
				float share = Math.Max(_rtf.ClientRectangle.Width - used, 0) / unset;
				for (int c = 0; c < cols; c++)
				{
					if (widths[c] <= 0)
						widths[c] = Math.Max(share, 1f);
				}
			}
			return widths;
		}
		#endregion

		#region ** drawings
		/// <summary>
		/// Draws the object's fragment (with its children) into a metafile: on a drawing canvas when
		/// canvases are used, else as an in-line picture. A placed object's canvas keeps its offset
		/// in its container.
		/// </summary>
		private void WriteFragmentDrawing(IRtfContent content, RenderObject ro, bool placed)
		{
			RenderFragment rf = ro.FirstFragment;
			Metafile image = MakeFragmentImage(rf);
			if (image == null)
				return;
			RectangleD bounds = GetRenderBounds(ro, rf.PageIndex);
			SizeF size = new SizeF((float)bounds.Width, (float)bounds.Height);
			if (!_flowCanvases)
			{
				WritePicture(content, ro, image, size, true);
				return;
			}
			RectangleF client = _rtf.ClientRectangle;
			RectangleF rc = new RectangleF(client.Left, client.Top, size.Width, size.Height);
			if (placed)
				rc.Offset((float)bounds.Left, (float)bounds.Top);
			_rtf.Hyperlink = GetLinkUrl(_link) ?? string.Empty;
			try
			{
				if (_rtf.MetafileToCanvas(image, rc, size, RtfPicture.GetImageSizeInPoints(image)))
					content.Add(_rtf.CurrentCanvas);
			}
			finally
			{
				_rtf.Hyperlink = string.Empty;
			}
		}

		/// <summary>
		/// The fragment drawn as on the page, at the creation resolution of the document, in a
		/// metafile the size of the fragment's bounds; null for an empty fragment.
		/// </summary>
		private Metafile MakeFragmentImage(RenderFragment rf)
		{
			Graphics gCreation = _flowDoc.CreationGraphics;
			Rectangle bounds = _flowDoc.FromRU(rf.Bounds, gCreation.DpiX, gCreation.DpiY);
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return null;
			Rectangle rc = new Rectangle(0, 0, bounds.Width, bounds.Height);
			Metafile image;
			IntPtr hdc = gCreation.GetHdc();
			try { image = new Metafile(hdc, rc, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual); }
			finally { gCreation.ReleaseHdc(hdc); }
			_flowImages.Add(image);
			using (Graphics g = Graphics.FromImage(image))
			{
				g.PageUnit = GraphicsUnit.Pixel;
				rf.Draw(g, rc, rc, true, true);
			}
			return image;
		}
		#endregion

		#region ** paragraphs and runs
		/// <summary>
		/// A paragraph added to <paramref name="content"/> with the alignment given and, when
		/// <paramref name="styled"/>, the object's padding (as indents and spacing), borders and
		/// background.
		/// </summary>
		private RtfParagraph NewParagraph(IRtfContent content, RenderObject ro, AlignHorzEnum align, bool styled)
		{
			RtfParagraph para = new RtfParagraph(OwnerOf(content));
			content.Add(para);
			switch (align)
			{
				case AlignHorzEnum.Center:
					para.Alignment = RtfAlignmentEnum.Center;
					break;
				case AlignHorzEnum.Right:
					para.Alignment = RtfAlignmentEnum.Right;
					break;
				case AlignHorzEnum.Justify:
					para.Alignment = RtfAlignmentEnum.Justify;
					break;
				default:
					para.Alignment = RtfAlignmentEnum.Left;
					break;
			}
			if (!styled)
				return para;
			Style style = ro.Style;
			para.LeftIndent = GetLength(style.GetPaddingLeft(ro), style, ro);
			para.RightIndent = GetLength(style.GetPaddingRight(ro), style, ro);
			para.FirstLineIndent = para.LeftIndent;
			para.SpacesBefore = GetLength(style.GetPaddingTop(ro), style, ro);
			para.SpacesAfter = GetLength(style.GetPaddingBottom(ro), style, ro);
			// The borders and shading of a cell's object are the cell's.
			if (ro.TableCell == null)
			{
				SetBorders(para, style, ro);
				Color back = Utils.FromWpfColor(style.GetBackColor(ro));
				if (back.A != 0)
					para.BackFilling = back;
			}
			return para;
		}

		/// <summary>
		/// A link target holding the runs that follow, added to the paragraph; without a link (or
		/// with one that leads nowhere) the paragraph itself.
		/// </summary>
		private IRtfContent AddLink(RtfParagraph para, C1Hyperlink hyperlink)
		{
			string url = GetLinkUrl(hyperlink);
			if (url == null || url == "#")
				return para;
			RtfHyperlink link;
			if (url.StartsWith("#"))
			{
				link = new RtfHyperlink(url.Substring(1));
				link.Bookmark = true;
			}
			else
				link = new RtfHyperlink(url);
			para.Add(link);
			return link;
		}

		/// <summary>
		/// The text, its page tags replaced, as runs in the style's font, colour and position; line
		/// ends become line breaks. The background is the run's only where it differs from the
		/// paragraph's.
		/// </summary>
		private void AddRuns(IRtfContent target, string text, Style style, IScriptContext context, C1Hyperlink link, Color paraBack)
		{
			if (string.IsNullOrEmpty(text))
				return;
			if (_inHeaderFooter)
			{
				// The page number and count tags become fields, which show each page's own.
				string tagPageNo = _flowDoc.TagOpenParen + "PageNo" + _flowDoc.TagCloseParen;
				string tagPageCount = _flowDoc.TagOpenParen + "PageCount" + _flowDoc.TagCloseParen;
				int iNo = text.IndexOf(tagPageNo, StringComparison.Ordinal);
				int iCount = text.IndexOf(tagPageCount, StringComparison.Ordinal);
				int i = iNo < 0 || (iCount >= 0 && iCount < iNo) ? iCount : iNo;
				if (i >= 0)
				{
					// The text before the first tag holds none.
					string tag = i == iNo ? tagPageNo : tagPageCount;
					AddRuns(target, text.Substring(0, i), style, context, link, paraBack);
					RtfObject fieldOwner = OwnerOf(target);
					target.Add(i == iNo ? (RtfObject)new RtfPageField(fieldOwner) : new RtfNumPagesField(fieldOwner));
					AddRuns(target, text.Substring(i + tag.Length), style, context, link, paraBack);
					return;
				}
			}
			StringBuilder sb = new StringBuilder(text);
			TextReplaces(sb, link);
			string[] lines = sb.ToString().Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			Font font;
			using (Style.FontRef fontRef = style.GetFont(context))
				font = GetRunFont(fontRef.Font);
			Color color = Utils.FromWpfColor(style.GetTextColor(context));
			Color back = Utils.FromWpfColor(style.GetBackColor(context));
			TextPositionEnum position = style.GetTextPosition(context);
			RtfObject owner = OwnerOf(target);
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0)
					target.Add(new RtfLineBreak(owner));
				if (lines[i].Length == 0)
					continue;
				RtfString str = new RtfString(lines[i], font);
				if (color.A != 0)
					str.ForeColor = color;
				if (back.A != 0 && back != paraBack)
					str.BackColor = back;
				str.Subscript = position == TextPositionEnum.Subscript;
				str.Superscript = position == TextPositionEnum.Superscript;
				target.Add(str);
			}
		}

		/// <summary>
		/// One font object for each look the runs use, kept until the document is saved.
		/// </summary>
		private Font GetRunFont(Font source)
		{
			string key = string.Join("|", source.Name, source.Size.ToString("R", CultureInfo.InvariantCulture),
				source.Style, source.Unit, source.GdiCharSet, source.GdiVerticalFont);
			Font font;
			if (!_flowFonts.TryGetValue(key, out font))
			{
				font = (Font)source.Clone();
				_flowFonts.Add(key, font);
			}
			return font;
		}

		/// <summary>
		/// Adds a table; right after another table an empty paragraph comes first, or RTF and DOCX
		/// readers take the two for one table.
		/// </summary>
		private void AddTable(IRtfContent content, RtfTable table)
		{
			if (content.Count > 0 && content.Current is RtfTable)
				content.Add(new RtfParagraph(OwnerOf(content)));
			content.Add(table);
		}

		/// <summary>
		/// The object that owns what is added to the content: a document adds to its current section.
		/// </summary>
		private RtfObject OwnerOf(IRtfContent content)
		{
			return content == _rtf ? _rtf.CurrentSection : (RtfObject)content;
		}
		#endregion

		#region ** lengths and borders
		private enum Side { Left, Top, Right, Bottom }

		/// <summary>
		/// A length of the style in points.
		/// </summary>
		private float GetLength(LengthAbs length, Style style, IScriptContext context)
		{
			if (length == null || length.IsEmpty)
				return 0;
			return (float)GetUnitValue(_flowDoc.GetLengthAbsValue(length, style, context));
		}

		private static bool HasBorder(Style style, IScriptContext context)
		{
			LineDef[] lines = { style.GetBorderLeft(context), style.GetBorderTop(context), style.GetBorderRight(context), style.GetBorderBottom(context) };
			foreach (LineDef line in lines)
			{
				if (line != null && !line.IsEmpty())
					return true;
			}
			return false;
		}

		private void SetBorders(RtfBorderObject obj, Style style, IScriptContext context)
		{
			SetBorder(obj, style.GetBorderLeft(context), Side.Left);
			SetBorder(obj, style.GetBorderTop(context), Side.Top);
			SetBorder(obj, style.GetBorderRight(context), Side.Right);
			SetBorder(obj, style.GetBorderBottom(context), Side.Bottom);
		}

		/// <summary>
		/// One border side from a line: its width in points, colour and dash style; an empty line
		/// leaves the side as it is.
		/// </summary>
		private void SetBorder(RtfBorderObject obj, LineDef line, Side side)
		{
			if (line == null || line.IsEmpty())
				return;
			float width = (float)GetUnitValue(line.Width, 0);
			if (width <= 0)
				return;
			Color color = Utils.FromWpfColor(line.Color);
			RtfBorderStyleEnum borderStyle;
			switch (line.DashStyle)
			{
				case DashStyle.Dot:
					borderStyle = RtfBorderStyleEnum.Dotted;
					break;
				case DashStyle.Dash:
					borderStyle = RtfBorderStyleEnum.Dashed;
					break;
				case DashStyle.DashDot:
					borderStyle = RtfBorderStyleEnum.DotDash;
					break;
				case DashStyle.DashDotDot:
					borderStyle = RtfBorderStyleEnum.DotDotDash;
					break;
				default:
					borderStyle = RtfBorderStyleEnum.Single;
					break;
			}
			switch (side)
			{
				case Side.Left:
					obj.LeftBorderWidth = width;
					obj.LeftBorderColor = color;
					obj.LeftBorderStyle = borderStyle;
					break;
				case Side.Top:
					obj.TopBorderWidth = width;
					obj.TopBorderColor = color;
					obj.TopBorderStyle = borderStyle;
					break;
				case Side.Right:
					obj.RightBorderWidth = width;
					obj.RightBorderColor = color;
					obj.RightBorderStyle = borderStyle;
					break;
				case Side.Bottom:
					obj.BottomBorderWidth = width;
					obj.BottomBorderColor = color;
					obj.BottomBorderStyle = borderStyle;
					break;
			}
		}
		#endregion
	}
}
