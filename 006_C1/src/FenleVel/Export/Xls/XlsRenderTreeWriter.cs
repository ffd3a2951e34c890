using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using C1.C1Excel;
using C1.FenleVel.Scripting;

namespace C1.FenleVel.Export.Xls
{
	/// <summary>
	/// Writes the body of a <see cref="C1PrintDocument"/> into one sheet by walking its render
	/// object tree; used by <see cref="XlsExporter"/> when the output is not paginated.
	/// </summary>
	/// <remarks>
	/// Objects that lie side by side in the layout (same page, same top) share a sheet row, every
	/// table row gets a sheet row, and the sheet columns are cut at the left and right edges of
	/// all objects and table columns, so each object or cell covers a (merged) range of cells.
	/// Text goes into the cells with its style, images and objects without a text form become
	/// pictures, hyperlinks become cell links.
	/// </remarks>
	internal class XlsRenderTreeWriter
	{
		#region ** nested types

		/// <summary>
		/// An object or table cell placed in the sheet: the rows it covers (as band indexes) and
		/// its horizontal extent on the page, in points.
		/// </summary>
		private class Item
		{
			public RenderObject Ro;
			public RenderFragment Rf;
			public RenderTable Table;
			public TableCell Cell;
			public int Row, Col;	// table row and column ordinals of the item (cells only)
			public int Band, BandSpan;
			public double X1, X2;
			public bool FirstRow, LastRow, FirstCol, LastCol;
		}

		/// <summary>
		/// A border of a cell range.
		/// </summary>
		private struct Border
		{
			public XLLineStyleEnum Style;
			public Color Color;
		}

		#endregion

		#region ** fields

		private const double c_EdgeTolerance = 0.75;	// edges closer than this (points) are one
		private const int c_MaxColumns = 256;			// sheet columns in the .xls format
		private const int c_MaxRowHeight = 409 * XlsMetaBook.PointToTwips;
		private const int c_MaxPicturePixels = 4000;

		private XlsExporter _exporter;
		private C1PrintDocument _doc;
		private XLSheet _sheet;
		private List<double> _bands = new List<double>();	// band (sheet row) heights, in points
		private List<Item> _items = new List<Item>();
		private List<Item> _areas = new List<Item>();		// containers with children, outer first
		private List<double> _edges = new List<double>();	// column edges, in points
		private HashSet<long> _used = new HashSet<long>();
		private Dictionary<string, int> _pageRows = new Dictionary<string, int>();
		private List<object[]> _links = new List<object[]>();
		private int _lastPageIndex = -1;
		private Dictionary<string, Font> _fonts = new Dictionary<string, Font>();
		private List<Image> _pictures = new List<Image>();	// pictures made here, freed after saving

		#endregion

		internal XlsRenderTreeWriter(XlsExporter exporter, C1PrintDocument doc, XLSheet sheet)
		{
			_exporter = exporter;
			_doc = doc;
			_sheet = sheet;
		}

		/// <summary>
		/// Lays out the document body and fills the sheet.
		/// </summary>
		internal void Write()
		{
			// The nag of an unlicensed document, an overlay on its pages, heads the sheet.
			RenderParagraph nag = _doc.NagParagraph;
			if (nag != null)
			{
				_bands.Add(0);
				_sheet[0, 0].Value = nag.Text.Replace("\r\n", " ");
			}
			WalkChildren(_doc.Body.Children);
			if (_items.Count == 0)
				return;

			BuildEdges();
			for (int i = 0; i + 1 < _edges.Count; i++)
				_sheet.Columns[i].Width = Twips(_edges[i + 1] - _edges[i]);
			for (int i = 0; i < _bands.Count; i++)
				_sheet.Rows[i].Height = _bands[i] > 0 ? Math.Min(c_MaxRowHeight, Twips(_bands[i])) : -1;

			// the page bookmarks are made before any link asks for one
			foreach (Item item in _items)
				RecordPage(item);
			foreach (Item item in _items)
				Place(item);
			// inner areas first: a cell keeps the background and borders nearest to it
			for (int i = _areas.Count - 1; i >= 0; i--)
				PlaceArea(_areas[i]);

			foreach (object[] link in _links)
			{
				string url = SheetLink((string)link[0]);
				if (url != null)
					_sheet[(int)link[1], (int)link[2]].Hyperlink = url;
			}
		}

		/// <summary>
		/// A link into the document goes to the first row of the target page; null for a page that
		/// has no row.
		/// </summary>
		private string SheetLink(string url)
		{
			if (url == null || !url.StartsWith("#"))
				return url;
			int row;
			if (!_pageRows.TryGetValue(url.Substring(1), out row))
				return null;
			return "#" + _sheet.Name + "!A" + (row + 1).ToString(CultureInfo.InvariantCulture);
		}

		#region ** layout

		/// <summary>
		/// Whether an object goes to the sheet: it has fragments, is visible, lies on a page of
		/// the output range and is not a page watermark or overlay.
		/// </summary>
		private bool IsExported(RenderObject ro)
		{
			if (!_exporter.InPage(ro) || ro.Visibility != VisibilityEnum.Visible)
				return false;
			return _exporter.InRange(ro) && !_exporter.IsWatermarkOverlay(ro.FirstFragment);
		}

		/// <summary>
		/// Frees the fonts and pictures made for the sheet; called once the book is saved.
		/// </summary>
		internal void Dispose()
		{
			foreach (Font font in _fonts.Values)
				font.Dispose();
			_fonts.Clear();
			foreach (Image image in _pictures)
				image.Dispose();
			_pictures.Clear();
		}

		/// <summary>
		/// Whether a container has a child that goes to the sheet.
		/// </summary>
		private bool HasExportedChildren(RenderObject ro)
		{
			foreach (RenderObject child in ro.Children)
			{
				foreach (RenderObject copy in ComplexExporter.WithCopies(child))
				{
					if (IsExported(copy))
						return true;
				}
			}
			return false;
		}

		private static bool IsContainer(RenderObject ro)
		{
			if (ro is RenderArea)
				return true;
			RenderField field = ro as RenderField;
			return field != null && field.HasChildren && field.ContentType == RenderField.ContentTypeEnum.Empty;
		}

		/// <summary>
		/// Places the children in layout order: containers are walked, tables get a row per table
		/// row, other objects with the same page and top share a row.
		/// </summary>
		private void WalkChildren(RenderObjectCollection children)
		{
			List<RenderObject> list = new List<RenderObject>();
			foreach (RenderObject child in children)
			{
				// an object with data-bound copies is laid out as its copies
				foreach (RenderObject ro in ComplexExporter.WithCopies(child))
				{
					if (IsExported(ro))
						list.Add(ro);
				}
			}
			// by page, then top, then left, then collection order
			List<int> order = new List<int>();
			for (int i = 0; i < list.Count; i++)
				order.Add(i);
			order.Sort(delegate(int a, int b)
			{
				RenderFragment fa = list[a].FirstFragment, fb = list[b].FirstFragment;
				int cmp = fa.PageIndex.CompareTo(fb.PageIndex);
				if (cmp == 0)
					cmp = fa.BoundsOnPage.Top.CompareTo(fb.BoundsOnPage.Top);
				if (cmp == 0)
					cmp = fa.BoundsOnPage.Left.CompareTo(fb.BoundsOnPage.Left);
				return cmp != 0 ? cmp : a.CompareTo(b);
			});

			List<RenderObject> line = new List<RenderObject>();
			foreach (int i in order)
			{
				RenderObject ro = list[i];
				// a container without children to export is placed like other objects, so its
				// background and borders still show
				if (ro is RenderTable || (IsContainer(ro) && HasExportedChildren(ro)))
				{
					AddLine(line);
					if (ro is RenderTable)
						AddTable((RenderTable)ro);
					else
						AddArea(ro);
					continue;
				}
				if (line.Count > 0)
				{
					RenderFragment first = line[0].FirstFragment, rf = ro.FirstFragment;
					if (first.PageIndex != rf.PageIndex || Math.Abs(Pt(first.BoundsOnPage.Top - rf.BoundsOnPage.Top)) >= c_EdgeTolerance)
						AddLine(line);
				}
				line.Add(ro);
			}
			AddLine(line);
		}

		/// <summary>
		/// Adds one row holding the objects of a line; its height is that of the tallest object
		/// (all fragments of an object that runs over pages).
		/// </summary>
		private void AddLine(List<RenderObject> line)
		{
			if (line.Count == 0)
				return;
			double height = 0;
			foreach (RenderObject ro in line)
			{
				double h = 0;
				foreach (RenderFragment rf in ro.Fragments)
					h += rf.Bounds.Height;
				height = Math.Max(height, Pt(h));

				Item item = new Item();
				item.Ro = ro;
				item.Rf = ro.FirstFragment;
				item.Band = _bands.Count;
				item.BandSpan = 1;
				RectangleD bounds = item.Rf.BoundsOnPage;
				item.X1 = Pt(bounds.Left);
				item.X2 = Pt(bounds.Right);
				_items.Add(item);
			}
			_bands.Add(height);
			line.Clear();
		}

		/// <summary>
		/// Walks the children of a container; the rows they fill and the container's horizontal
		/// extent are noted, to carry its background and outer borders onto those cells.
		/// </summary>
		private void AddArea(RenderObject ro)
		{
			Item area = new Item();
			area.Ro = ro;
			area.Rf = ro.FirstFragment;
			area.Band = _bands.Count;
			RectangleD bounds = area.Rf.BoundsOnPage;
			area.X1 = Pt(bounds.Left);
			area.X2 = Pt(bounds.Right);
			_areas.Add(area);
			WalkChildren(ro.Children);
			area.BandSpan = _bands.Count - area.Band;
		}

		/// <summary>
		/// Adds a row per rendered table row; the columns come from the table fragments (a row
		/// or column repeated on several pages is taken once), each cell covers its spans.
		/// </summary>
		private void AddTable(RenderTable table)
		{
			List<int> rowOrds = new List<int>(), colOrds = new List<int>();
			Dictionary<int, double> rows = new Dictionary<int, double>(), cols = new Dictionary<int, double>();
			RenderTableFragment first = _exporter.GetTableVectors(table.Fragments, true, rowOrds, rows);
			_exporter.GetTableVectors(table.Fragments, false, colOrds, cols);
			if (rowOrds.Count == 0 || colOrds.Count == 0)
				return;
			rowOrds.Sort();
			colOrds.Sort();

			int firstBand = _bands.Count;
			foreach (int r in rowOrds)
				_bands.Add(rows[r]);
			double[] colX = new double[colOrds.Count + 1];
			colX[0] = Pt(first.InnerBoundsOnPage.Left);
			for (int i = 0; i < colOrds.Count; i++)
				colX[i + 1] = colX[i] + cols[colOrds[i]];

			bool[,] covered = new bool[rowOrds.Count, colOrds.Count];
			foreach (TableCell cell in table.Cells)
			{
				int r1, r2, c1, c2;
				if (!ComplexExporter.FindRange(rowOrds, cell.Row, cell.LastRow, out r1, out r2) || !ComplexExporter.FindRange(colOrds, cell.Col, cell.LastCol, out c1, out c2))
					continue;
				for (int r = r1; r <= r2; r++)
					for (int c = c1; c <= c2; c++)
						covered[r, c] = true;
				RenderObject ro = cell.RenderObject;
				if (ro != null && ro.Visibility != VisibilityEnum.Visible)
					ro = null;
				AddCell(table, cell, ro, cell.Row, cell.Col, firstBand, rowOrds.Count, colOrds.Count, colX, r1, r2, c1, c2);
			}
			// positions without a cell still carry the grid lines and the row/column styles
			for (int r = 0; r < rowOrds.Count; r++)
				for (int c = 0; c < colOrds.Count; c++)
				{
					if (!covered[r, c])
						AddCell(table, null, null, rowOrds[r], colOrds[c], firstBand, rowOrds.Count, colOrds.Count, colX, r, r, c, c);
				}
		}

		private void AddCell(RenderTable table, TableCell cell, RenderObject ro, int row, int col, int firstBand, int rowCount, int colCount, double[] colX, int r1, int r2, int c1, int c2)
		{
			Item item = new Item();
			item.Table = table;
			item.Cell = cell;
			item.Ro = ro;
			item.Rf = ro != null ? ro.FirstFragment : null;
			item.Row = row;
			item.Col = col;
			item.Band = firstBand + r1;
			item.BandSpan = r2 - r1 + 1;
			item.X1 = colX[c1];
			item.X2 = colX[c2 + 1];
			item.FirstRow = r1 == 0;
			item.LastRow = r2 == rowCount - 1;
			item.FirstCol = c1 == 0;
			item.LastCol = c2 == colCount - 1;
			_items.Add(item);
		}

		/// <summary>
		/// Builds the column edges from the objects' extents; when there are more columns than a
		/// sheet holds, close edges are joined with a growing tolerance.
		/// </summary>
		private void BuildEdges()
		{
			List<double> all = new List<double>();
			foreach (Item item in _items)
			{
				all.Add(item.X1);
				all.Add(item.X2);
			}
			foreach (Item area in _areas)
			{
				if (area.BandSpan > 0)
				{
					all.Add(area.X1);
					all.Add(area.X2);
				}
			}
			all.Sort();
			double tolerance = c_EdgeTolerance;
			do
			{
				_edges.Clear();
				foreach (double x in all)
				{
					if (_edges.Count == 0 || x - _edges[_edges.Count - 1] >= tolerance)
						_edges.Add(x);
				}
				tolerance *= 2;
			}
			while (_edges.Count - 1 > c_MaxColumns);
			// objects without width still get a column
			if (_edges.Count < 2)
				_edges.Add(_edges[0] + _sheet.DefaultColumnWidth / (double)XlsMetaBook.PointToTwips);
		}

		/// <summary>
		/// The index of the edge nearest to a position.
		/// </summary>
		private int EdgeIndex(double x)
		{
			int best = 0;
			for (int i = 1; i < _edges.Count; i++)
			{
				if (Math.Abs(_edges[i] - x) < Math.Abs(_edges[best] - x))
					best = i;
			}
			return best;
		}

		#endregion

		#region ** output

		/// <summary>
		/// Writes an item into its cell range: merges the range, sets value, style and link, and
		/// adds its pictures. A range that would overlap cells already used is cut back.
		/// </summary>
		private void Place(Item item)
		{
			int r1 = item.Band, r2 = item.Band + item.BandSpan - 1;
			int c1 = EdgeIndex(item.X1), c2 = EdgeIndex(item.X2) - 1;
			if (c2 < c1)
				c2 = c1;
			if (c1 >= _edges.Count - 1)
				c1 = c2 = Math.Max(0, _edges.Count - 2);
			while (c1 < c2 && IsUsed(r1, c1))
				c1++;
			if (IsUsed(r1, c1))
				return;
			if (!IsFree(r1, r2, c1, c2))
			{
				r2 = r1;
				int c = c1;
				while (c < c2 && !IsUsed(r1, c + 1))
					c++;
				c2 = c;
			}
			for (int r = r1; r <= r2; r++)
				for (int c = c1; c <= c2; c++)
					_used.Add(Key(r, c));
			if (r2 > r1 || c2 > c1)
				_sheet.MergedCells.Add(r1, c1, r2 - r1 + 1, c2 - c1 + 1);

			IScriptContext context = GetContext(item);
			if (item.Rf != null)
				_exporter.PageIndex = Math.Max(0, item.Rf.PageIndex);

			Border[] borders;
			XLStyle style = BuildStyle(item, context, out borders);
			string link = null;
			if (item.Ro != null)
				link = WriteContent(item, context, r1, c1, Width(c1, c2), Height(r1, r2), style);
			ApplyStyle(style, borders, r1, r2, c1, c2);
			// a link on a cell without text would show its address over the pictures
			if (!string.IsNullOrEmpty(link) && _sheet[r1, c1].Value != null)
				_links.Add(new object[] { link, r1, c1 });
		}

		/// <summary>
		/// Carries a container's background onto the cells of its range that have none, and its
		/// borders onto the range's outer edges where the cells have none.
		/// </summary>
		private void PlaceArea(Item area)
		{
			if (area.BandSpan <= 0)
				return;
			int r1 = area.Band, r2 = area.Band + area.BandSpan - 1;
			int c1 = Math.Min(EdgeIndex(area.X1), _edges.Count - 2), c2 = Math.Max(c1, EdgeIndex(area.X2) - 1);
			Style style = area.Ro.Style;
			Color back = Utils.FromWpfColor(style.GetBackColor(area.Rf));
			Border[] borders = new Border[4];
			SetBorder(ref borders[0], style.GetBorderLeft(area.Rf));
			SetBorder(ref borders[1], style.GetBorderTop(area.Rf));
			SetBorder(ref borders[2], style.GetBorderRight(area.Rf));
			SetBorder(ref borders[3], style.GetBorderBottom(area.Rf));
			for (int r = r1; r <= r2; r++)
				for (int c = c1; c <= c2; c++)
				{
					XLCell cell = _sheet[r, c];
					XLStyle st = cell.Style != null ? (XLStyle)cell.Style.Clone() : new XLStyle(_sheet.Book);
					if (back.A != 0 && st.BackPattern == XLPatternEnum.None)
						st.BackColor = back;
					if (c == c1 && borders[0].Style != XLLineStyleEnum.None && st.BorderLeft == XLLineStyleEnum.None)
					{
						st.BorderLeft = borders[0].Style;
						st.BorderColorLeft = borders[0].Color;
					}
					if (r == r1 && borders[1].Style != XLLineStyleEnum.None && st.BorderTop == XLLineStyleEnum.None)
					{
						st.BorderTop = borders[1].Style;
						st.BorderColorTop = borders[1].Color;
					}
					if (c == c2 && borders[2].Style != XLLineStyleEnum.None && st.BorderRight == XLLineStyleEnum.None)
					{
						st.BorderRight = borders[2].Style;
						st.BorderColorRight = borders[2].Color;
					}
					if (r == r2 && borders[3].Style != XLLineStyleEnum.None && st.BorderBottom == XLLineStyleEnum.None)
					{
						st.BorderBottom = borders[3].Style;
						st.BorderColorBottom = borders[3].Color;
					}
					cell.Style = st;
				}
		}

		private bool IsUsed(int row, int col)
		{
			return _used.Contains(Key(row, col));
		}

		private bool IsFree(int r1, int r2, int c1, int c2)
		{
			for (int r = r1; r <= r2; r++)
				for (int c = c1; c <= c2; c++)
				{
					if (IsUsed(r, c))
						return false;
				}
			return true;
		}

		private static long Key(int row, int col)
		{
			return ((long)row << 32) | (uint)col;
		}

		/// <summary>
		/// Notes the first row of each page, the target of links into the document (table cells
		/// come in cell order, not row order, so the lowest row is kept).
		/// </summary>
		private void RecordPage(Item item)
		{
			if (item.Rf == null || item.Rf.PageIndex < 0 || item.Rf.PageIndex == _lastPageIndex || item.Rf.PageIndex >= _doc.Pages.Count)
				return;
			_lastPageIndex = item.Rf.PageIndex;
			string key = _exporter.NewPageBookmark(_doc.Pages[_lastPageIndex].PageNo, _lastPageIndex);
			int row;
			if (!_pageRows.TryGetValue(key, out row) || item.Band < row)
				_pageRows[key] = item.Band;
		}

		private static IScriptContext GetContext(Item item)
		{
			if (item.Rf != null)
				return item.Rf;
			if (item.Ro != null)
				return item.Ro;
			if (item.Cell != null)
				return item.Cell;
			return item.Table;
		}

		/// <summary>
		/// Sets the value of the cell (text, typed value) or adds pictures; returns the link URL
		/// of the content, if any.
		/// </summary>
		private string WriteContent(Item item, IScriptContext context, int row, int col, double width, double height, XLStyle style)
		{
			RenderObject ro = item.Ro;
			C1Hyperlink hyperlink = ro.Hyperlink;

			if (ro is RenderText)
			{
				SetText(row, col, style, ReplaceTags(Format(((RenderText)ro).GetRenderedText(), context), hyperlink), true);
			}
			else if (ro is RenderParagraph)
			{
				StringBuilder sb = new StringBuilder();
				double x = 0;
				foreach (ParagraphObject po in ((RenderParagraph)ro).Content)
				{
					if (hyperlink == null)
						hyperlink = po.Hyperlink;
					ParagraphText pt = po as ParagraphText;
					if (pt != null)
					{
						sb.Append(pt.GetRenderedText(context));
						continue;
					}
					ParagraphImage pi = po as ParagraphImage;
					if (pi != null && pi.Image != null)
					{
						SizeF size = XlsMetaBook.GetImageSizeInPoints(pi.Image);
						x += AddPicture(pi.Image, row, col, x, 0, Math.Max(0, width - x), height, size.Width, size.Height, hyperlink);
					}
				}
				if (ro is RenderTocItem)
					AppendTocPageNumber(sb, (RenderTocItem)ro, context);
				string text = ReplaceTags(sb.ToString(), hyperlink);
				if (text.Length > 0)
					SetText(row, col, style, text, false);
			}
			else if (ro is RenderField)
			{
				WriteField((RenderField)ro, context, row, col, width, height, style, hyperlink);
			}
			else if (ro is RenderImage)
			{
				Image image = ((RenderImage)ro).Image;
				if (image != null)
				{
					SizeF size = XlsMetaBook.GetImageSizeInPoints(image);
					AddPicture(image, row, col, 0, 0, width, height, size.Width, size.Height, hyperlink);
				}
			}
			else if (item.Cell != null && (ro is RenderTable || IsContainer(ro)))
			{
				// a table cell holding other objects gets their text, one object per line
				StringBuilder sb = new StringBuilder();
				AppendText(sb, ro);
				SetText(row, col, style, sb.ToString(), false);
			}
			else if (ro is RenderArea)
			{
				// a container without children: its background and borders are in the style
			}
			else if (item.Rf != null)
			{
				// no text form: a picture of the object as it is drawn
				AddFragmentPicture(item.Rf, row, col, width, height, hyperlink);
			}
			return _exporter.GetLinkUrl(hyperlink);
		}

		/// <summary>
		/// Adds the page number that the table of contents draws after an entry: the page of the
		/// entry's link target, else the page number tag evaluated in the entry's context.
		/// </summary>
		private void AppendTocPageNumber(StringBuilder sb, RenderTocItem item, IScriptContext context)
		{
			RenderToc toc = item.RenderToc;
			if (toc == null || !toc.ShowPageNumbers)
				return;
			string pageNo = null;
			RenderFragment rf = context as RenderFragment;
			if (item.Hyperlink != null && item.Hyperlink.LinkTarget != null)
				pageNo = item.Hyperlink.LinkTarget.GetPageNoCaption(rf != null ? rf.Page : null, _doc);
			if (pageNo == null)
				pageNo = Format(item.PageNumberTag, context);
			// a cell has no tab stops: a number placed at the right follows the text after a space
			sb.Append(' ').Append(pageNo);
		}

		/// <summary>
		/// A report field: its value when it is a number or date, its text, its image, or a picture
		/// of its rich text or line.
		/// </summary>
		private void WriteField(RenderField field, IScriptContext context, int row, int col, double width, double height, XLStyle style, C1Hyperlink hyperlink)
		{
			// a line field is drawn as it is
			if (field.GetLineSlant() != null && field.FirstFragment != null)
			{
				AddFragmentPicture(field.FirstFragment, row, col, width, height, hyperlink);
				return;
			}
			switch (field.ContentType)
			{
				case RenderField.ContentTypeEnum.Text:
				case RenderField.ContentTypeEnum.CheckBox:
					// an unformatted number or date goes as it is; a formatted one is read back from
					// its text, which carries the currency, percent or date form
					object value = string.IsNullOrEmpty(field.Format) ? field.GetRenderedValue(context) : null;
					if (value is DateTime || (value != null && Utils.IsNumber(value)))
					{
						_sheet[row, col].Value = value is DateTime ? value : Utils.AsNumber(value);
						if (value is DateTime)
							style.Format = XLStyle.FormatDotNetToXL(DateTimeFormatInfo.CurrentInfo.ShortDatePattern, typeof(DateTime));
						break;
					}
					SetText(row, col, style, ReplaceTags(field.GetRenderedText(context), hyperlink), true);
					break;
				case RenderField.ContentTypeEnum.Image:
					Image image = field.GetRenderedImage();
					if (image != null)
					{
						SizeF size = XlsMetaBook.GetImageSizeInPoints(image);
						AddPicture(image, row, col, 0, 0, width, height, size.Width, size.Height, hyperlink);
					}
					break;
				case RenderField.ContentTypeEnum.Rtf:
					if (field.FirstFragment != null)
						AddFragmentPicture(field.FirstFragment, row, col, width, height, hyperlink);
					break;
			}
		}

		/// <summary>
		/// Collects the text of the text objects under an object, a line each.
		/// </summary>
		private void AppendText(StringBuilder sb, RenderObject ro)
		{
			string text = null;
			if (ro is RenderText)
				text = Format(((RenderText)ro).GetRenderedText(), ro.FirstFragment);
			else if (ro is RenderParagraph)
			{
				StringBuilder psb = new StringBuilder(Format(((RenderParagraph)ro).Text, ro.FirstFragment));
				if (ro is RenderTocItem)
					AppendTocPageNumber(psb, (RenderTocItem)ro, ro.FirstFragment);
				text = psb.ToString();
			}
			else if (ro is RenderField)
				text = ((RenderField)ro).GetRenderedText(ro);
			if (!string.IsNullOrEmpty(text))
			{
				if (sb.Length > 0)
					sb.Append('\n');
				sb.Append(ReplaceTags(text, ro.Hyperlink));
			}
			if (ro.HasChildren && !(ro is RenderText) && !(ro is RenderParagraph))
			{
				foreach (RenderObject child in ro.Children)
				{
					foreach (RenderObject copy in ComplexExporter.WithCopies(child))
					{
						if (copy.Visibility == VisibilityEnum.Visible && !(copy is RenderEmpty))
							AppendText(sb, copy);
					}
				}
			}
		}

		/// <summary>
		/// Evaluates the expressions left in a text in the context of its fragment.
		/// </summary>
		private string Format(string text, IScriptContext context)
		{
			if (string.IsNullOrEmpty(text) || !(context is RenderFragment))
				return text ?? string.Empty;
			string result;
			DependenciesEnum dependencies;
			bool hasExpressions;
			_doc.ScriptEngine.Format(text, context, out result, out dependencies, out hasExpressions);
			return hasExpressions ? result : text;
		}

		private string ReplaceTags(string text, C1Hyperlink hyperlink)
		{
			StringBuilder sb = new StringBuilder(text);
			_exporter.TextReplaces(sb, hyperlink);
			return sb.ToString();
		}

		/// <summary>
		/// Sets a text value; a single-line text that reads as a number, currency, percentage or
		/// date is stored typed, with its number format, as the page images' cells are.
		/// </summary>
		private void SetText(int row, int col, XLStyle style, string text, bool detectType)
		{
			XlsField field = new XlsField(null);
			field.Value = text;
			string format = XlsMetaBook.TranslateFormat(field, detectType && text.IndexOf('\n') < 0);
			_sheet[row, col].Value = field.Value;
			if (format != null)
				style.Format = format;
			else if (text.IndexOf('\n') >= 0)
				style.WordWrap = true;
		}

		#endregion

		#region ** pictures

		/// <summary>
		/// Adds a picture at an offset within a cell range of the given size (points), scaled down
		/// to fit with its aspect ratio kept; returns the picture width.
		/// </summary>
		private double AddPicture(Image image, int row, int col, double x, double y, double boxWidth, double boxHeight, double width, double height, C1Hyperlink hyperlink)
		{
			if (width <= 0 || height <= 0 || boxWidth <= 0 || boxHeight <= 0)
				return 0;
			double scale = Math.Min(1, Math.Min(boxWidth / width, boxHeight / height));
			width *= scale;
			height *= scale;
			XLPictureShape picture = new XLPictureShape(image, Twips(x), Twips(y), Twips(width), Twips(height));
			picture._row = row;
			picture._col = col;
			string url = SheetLink(_exporter.GetLinkUrl(hyperlink));
			if (!string.IsNullOrEmpty(url))
				picture.Hyperlink = url;
			_sheet.Shapes.Add(picture);
			return width;
		}

		/// <summary>
		/// Adds a picture of a fragment as it is drawn (with its background, borders and
		/// children).
		/// </summary>
		private void AddFragmentPicture(RenderFragment rf, int row, int col, double boxWidth, double boxHeight, C1Hyperlink hyperlink)
		{
			double width = Pt(rf.Bounds.Width), height = Pt(rf.Bounds.Height);
			int pxWidth = Math.Min(c_MaxPicturePixels, (int)Math.Ceiling(width * 96 / 72));
			int pxHeight = Math.Min(c_MaxPicturePixels, (int)Math.Ceiling(height * 96 / 72));
			if (pxWidth <= 0 || pxHeight <= 0)
				return;
			Bitmap bmp = new Bitmap(pxWidth, pxHeight);
			bmp.SetResolution(96, 96);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.PageUnit = GraphicsUnit.Pixel;
				Rectangle bounds = new Rectangle(0, 0, pxWidth, pxHeight);
				rf.Draw(g, bounds, bounds, false, true);
			}
			_pictures.Add(bmp);
			AddPicture(bmp, row, col, 0, 0, boxWidth, boxHeight, width, height, hyperlink);
		}

		#endregion

		#region ** styles

		/// <summary>
		/// Builds the cell style of an item: font (with the font scaling), colours, alignment,
		/// word wrap, rotation and the borders of its range (table grid lines, table borders and
		/// the object's own borders).
		/// </summary>
		private XLStyle BuildStyle(Item item, IScriptContext context, out Border[] borders)
		{
			XLStyle st = new XLStyle(_sheet.Book);
			borders = new Border[4];	// left, top, right, bottom
			Style style = item.Ro != null ? item.Ro.Style : null;
			Style cellStyle = null;
			IScriptContext cellContext = null;
			if (item.Table != null)
			{
				cellStyle = item.Table.GetCellStyle(item.Row, item.Col);
				cellContext = item.Cell != null ? (IScriptContext)item.Cell : item.Table;
				Style ts = item.Table.Style;
				SetBorder(ref borders[0], item.FirstCol ? ts.GetGridLineLeft(item.Table) : ts.GetGridLineVert(item.Table));
				SetBorder(ref borders[1], item.FirstRow ? ts.GetGridLineTop(item.Table) : ts.GetGridLineHorz(item.Table));
				SetBorder(ref borders[2], item.LastCol ? ts.GetGridLineRight(item.Table) : ts.GetGridLineVert(item.Table));
				SetBorder(ref borders[3], item.LastRow ? ts.GetGridLineBottom(item.Table) : ts.GetGridLineHorz(item.Table));
				if (item.FirstCol)
					SetBorder(ref borders[0], ts.GetBorderLeft(item.Table));
				if (item.FirstRow)
					SetBorder(ref borders[1], ts.GetBorderTop(item.Table));
				if (item.LastCol)
					SetBorder(ref borders[2], ts.GetBorderRight(item.Table));
				if (item.LastRow)
					SetBorder(ref borders[3], ts.GetBorderBottom(item.Table));
			}
			Style textStyle = style ?? cellStyle;
			IScriptContext textContext = style != null ? context : cellContext;
			if (textStyle == null)
				return st;

			using (Style.FontRef fr = textStyle.GetFont(textContext))
			{
				Font font = fr.Font;
				if (font != null)
				{
					int size = Math.Max(1, (int)(font.SizeInPoints + _exporter.FontScaling));
					string key = font.FontFamily.Name + "|" + size.ToString(CultureInfo.InvariantCulture) + "|" + ((int)font.Style).ToString(CultureInfo.InvariantCulture);
					Font cellFont;
					if (!_fonts.TryGetValue(key, out cellFont))
					{
						cellFont = new Font(font.FontFamily, size, font.Style);
						_fonts.Add(key, cellFont);
					}
					st.Font = cellFont;
				}
			}
			Color color = Utils.FromWpfColor(textStyle.GetTextColor(textContext));
			if (color.A != 0)
				st.ForeColor = color;
			color = style != null ? Utils.FromWpfColor(style.GetBackColor(context)) : Color.Transparent;
			if (color.A == 0 && cellStyle != null)
				color = Utils.FromWpfColor(cellStyle.GetBackColor(cellContext));
			if (color.A != 0)
				st.BackColor = color;

			AlignHorzEnum horz;
			AlignVertEnum vert;
			RenderField field = item.Ro as RenderField;
			if (field != null)
			{
				field.GetRenderedTextAlignment(textContext, out horz, out vert);
			}
			else
			{
				horz = textStyle.GetTextAlignHorz(textContext);
				vert = textStyle.GetTextAlignVert(textContext);
			}
			switch (horz)
			{
				case AlignHorzEnum.Center: st.AlignHorz = XLAlignHorzEnum.Center; break;
				case AlignHorzEnum.Right: st.AlignHorz = XLAlignHorzEnum.Right; break;
				case AlignHorzEnum.Justify: st.AlignHorz = XLAlignHorzEnum.Justify; break;
				default: st.AlignHorz = XLAlignHorzEnum.Left; break;
			}
			switch (vert)
			{
				case AlignVertEnum.Center: st.AlignVert = XLAlignVertEnum.Center; break;
				case AlignVertEnum.Bottom: st.AlignVert = XLAlignVertEnum.Bottom; break;
				default: st.AlignVert = XLAlignVertEnum.Top; break;
			}
			// fixed positioning keeps the text on its lines
			st.WordWrap = !_exporter.FixedPositioning && textStyle.GetWordWrap(textContext);

			// Excel turns text by 0..90 degrees up, or by 91..180 for 1..90 degrees down
			int angle = (int)Math.Round(textStyle.GetTextAngle(textContext)) % 360;
			if (angle < 0)
				angle += 360;
			if (angle > 0 && angle <= 90)
				st.Rotation = angle;
			else if (angle >= 270)
				st.Rotation = 450 - angle;

			if (style != null)
			{
				SetBorder(ref borders[0], style.GetBorderLeft(context));
				SetBorder(ref borders[1], style.GetBorderTop(context));
				SetBorder(ref borders[2], style.GetBorderRight(context));
				SetBorder(ref borders[3], style.GetBorderBottom(context));
			}
			return st;
		}

		/// <summary>
		/// Takes a line as a border unless it is empty; the line width gives the border weight.
		/// </summary>
		private void SetBorder(ref Border border, LineDef line)
		{
			if (line == null || line.IsEmpty())
				return;
			double width = _exporter.GetUnitValue(line.Width, 0);
			if (width > 2)
				border.Style = XLLineStyleEnum.Thick;
			else if (width > 1)
				border.Style = XLLineStyleEnum.Medium;
			else
				border.Style = XLLineStyleEnum.Thin;
			border.Color = Utils.FromWpfColor(line.Color);
		}

		/// <summary>
		/// Gives every cell of a range the style, with the borders on the range's outer edges.
		/// </summary>
		private void ApplyStyle(XLStyle style, Border[] borders, int r1, int r2, int c1, int c2)
		{
			for (int r = r1; r <= r2; r++)
				for (int c = c1; c <= c2; c++)
				{
					XLStyle st = (XLStyle)style.Clone();
					if (c == c1 && borders[0].Style != XLLineStyleEnum.None)
					{
						st.BorderLeft = borders[0].Style;
						st.BorderColorLeft = borders[0].Color;
					}
					if (r == r1 && borders[1].Style != XLLineStyleEnum.None)
					{
						st.BorderTop = borders[1].Style;
						st.BorderColorTop = borders[1].Color;
					}
					if (c == c2 && borders[2].Style != XLLineStyleEnum.None)
					{
						st.BorderRight = borders[2].Style;
						st.BorderColorRight = borders[2].Color;
					}
					if (r == r2 && borders[3].Style != XLLineStyleEnum.None)
					{
						st.BorderBottom = borders[3].Style;
						st.BorderColorBottom = borders[3].Color;
					}
					_sheet[r, c].Style = st;
				}
		}

		#endregion

		#region ** units

		/// <summary>
		/// A length in document (resolved) units, in points.
		/// </summary>
		private double Pt(double value)
		{
			return _exporter.GetUnitValue(value);
		}

		private static int Twips(double points)
		{
			return (int)Math.Round(points * XlsMetaBook.PointToTwips);
		}

		/// <summary>
		/// The width of a column range, in points.
		/// </summary>
		private double Width(int c1, int c2)
		{
			return _edges[c2 + 1] - _edges[c1];
		}

		/// <summary>
		/// The height of a row range as Excel shows it (rows are at most 409 points), in points.
		/// </summary>
		private double Height(int r1, int r2)
		{
			double height = 0;
			for (int i = r1; i <= r2; i++)
				height += Math.Min(_bands[i], 409);
			return height;
		}

		#endregion
	}
}
