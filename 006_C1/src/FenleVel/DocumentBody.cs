using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// The body of a <see cref="C1PrintDocument"/>: the render objects that make up the content of
	/// the document, and the engine that lays them out into the columns and pages of the
	/// document. Objects that do not fit into the rest of a column are split (or moved) into the
	/// next column or page, objects wider than a page continue on the pages to the right, and
	/// the page breaks and page layout changes of the objects are carried out on the way.
	/// </summary>
	[C1ClassSerialization(true)]
	public class DocumentBody : ICollectionOwner, IDocumentPart, IDocumentTreeNode
	{
		#region nested types
		/// <summary>
		/// The paragraph that collects the inline objects while an inline flow is open.
		/// </summary>
		internal class InlineInfo
		{
			public RenderParagraph Paragraph;

			public InlineInfo(RenderParagraph paragraph)
			{
				Paragraph = paragraph;
			}
		}
		#endregion

		#region data members
		[C1ParentReference]
		private C1PrintDocument _document;
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[XmlElement("Children")]
		[C1CollectionSerialization(false, true)]
		private RenderObjectCollection _children;
		private ResolvingStack _resolvingStack;
		private DocPoint _curDocPoint;
		// the height of the tallest object on the current line of an inline flow
		private double _lineHeight;
		private InlineInfo _inlineInfo;
		private RenderGraphics _blockGraphics;
		private RenderGraphics _directGraphics;
		#endregion

		internal DocumentBody(C1PrintDocument document)
		{
			_document = document;
		}

		#region public properties
		/// <summary>
		/// Gets the document this body belongs to.
		/// </summary>
		public C1PrintDocument Document
		{
			get { return _document; }
		}

		/// <summary>
		/// Gets the render objects of the body.
		/// </summary>
		public RenderObjectCollection Children
		{
			get
			{
				if (_children == null)
					_children = new RenderObjectCollection(this);
				return _children;
			}
		}

		/// <summary>
		/// Gets whether the body holds any render objects.
		/// </summary>
		public bool HasChildren
		{
			get { return _children != null && _children.Count > 0; }
		}
		#endregion

		#region internal properties
		/// <summary>
		/// Gets the point of the document flow where the next object goes, or null while the
		/// document is not being generated.
		/// </summary>
		internal DocPoint CurDocPoint
		{
			get { return _curDocPoint; }
		}

		internal InlineInfo CurrentInlineInfo
		{
			get { return _inlineInfo; }
		}

		internal RenderParagraph CurrentInlineParagraph
		{
			get { return _inlineInfo == null ? null : _inlineInfo.Paragraph; }
		}

		internal RenderGraphics CurrentBlockRenderGraphics
		{
			get { return _blockGraphics; }
		}

		internal Graphics CurrentBlockGraphics
		{
			get { return _blockGraphics == null ? null : _blockGraphics.Graphics; }
		}

		internal RenderGraphics CurrentDirectRenderGraphics
		{
			get { return _directGraphics; }
		}

		internal Graphics CurrentDirectGraphics
		{
			get { return _directGraphics == null ? null : _directGraphics.Graphics; }
		}

		private Utils.FC FC
		{
			get { return _document.FC; }
		}
		#endregion

		#region generating
		/// <summary>
		/// Removes all render objects from the body.
		/// </summary>
		internal void Clear()
		{
			if (_children != null)
				_children.Clear();
		}

		/// <summary>
		/// Drops everything kept while the document was being generated.
		/// </summary>
		internal void ClearTemporaryInfo()
		{
			_resolvingStack = null;
			_curDocPoint = null;
			_lineHeight = 0;
			_inlineInfo = null;
			_blockGraphics = null;
			_directGraphics = null;
			if (HasChildren)
			{
				foreach (RenderObject ro in _children)
					ro.ClearTemporaryInfo();
			}
		}

		private void SetStartPoint(C1Page page)
		{
			PageColumn column = page.ResolvedPage.Body[0];
			SetCurDocPoint(new DocPoint(column, column.Bounds.Left, column.Bounds.Top));
		}

		private void SetCurDocPoint(DocPoint docPoint)
		{
			_curDocPoint = docPoint;
			_lineHeight = 0;
		}

		/// <summary>
		/// Lays out all objects of the body, starting at the top of the first page.
		/// </summary>
		internal void Generate(C1Page firstPage)
		{
			SetStartPoint(firstPage);
			if (!HasChildren)
				return;
			// Data binding may add copies to the body while it is being laid out, so the objects
			// to generate are taken before the first one is resolved.
			RenderObject[] objects = new RenderObject[_children.Count];
			for (int i = 0; i < objects.Length; i++)
				objects[i] = _children[i];
			foreach (RenderObject ro in objects)
			{
				ro.Resolve();
				if (_document.GenerationStopped)
					break;
			}
		}

		/// <summary>
		/// Lays out again the given objects (which have already been generated once and prepared
		/// for re-resolving), starting at startPoint.
		/// </summary>
		internal void Generate(DocPoint startPoint, IEnumerable objects)
		{
			SetCurDocPoint(startPoint);
			foreach (RenderObject ro in objects)
			{
				ro.MainFragment.Resolve();
				if (_document.GenerationStopped)
					break;
			}
		}

		/// <summary>
		/// Starts the imperative generation (RenderBlock..., RenderDirect..., RenderInline...): the
		/// body then holds what is rendered until EndDoc.
		/// </summary>
		internal void StartDoc(C1Page firstPage)
		{
			Clear();
			_inlineInfo = null;
			_blockGraphics = null;
			_directGraphics = null;
			SetStartPoint(firstPage);
		}

		/// <summary>
		/// Ends the imperative generation: renders what is still open.
		/// </summary>
		internal void EndDoc()
		{
			RenderInlineEnd();
			RenderBlockGraphicsEnd();
			RenderDirectGraphicsEnd();
		}

		/// <summary>
		/// Adds the object to the body and lays it out at the current point of the flow. Returns
		/// false if generation has stopped.
		/// </summary>
		internal bool RenderBlock(RenderObject ro)
		{
			Children.Add(ro);
			ro.Resolve();
			return !_document.GenerationStopped;
		}

		/// <summary>
		/// Adds the object (whose position the caller has set) to the body and lays it out.
		/// Returns false if generation has stopped.
		/// </summary>
		internal bool RenderDirect(RenderObject ro)
		{
			return RenderBlock(ro);
		}

		/// <summary>
		/// Opens an inline flow collecting into the given paragraph.
		/// </summary>
		internal bool RenderInlineBegin(RenderParagraph paragraph)
		{
			_inlineInfo = new InlineInfo(paragraph);
			return true;
		}

		/// <summary>
		/// Adds an inline object to the paragraph of the open inline flow.
		/// </summary>
		internal bool RenderInline(ParagraphObject po)
		{
			CurrentInlineParagraph.Content.Add(po);
			return true;
		}

		/// <summary>
		/// Closes the inline flow and renders its paragraph as a block, if it got any content.
		/// </summary>
		internal bool RenderInlineEnd()
		{
			if (_inlineInfo == null)
				return false;
			RenderParagraph rp = _inlineInfo.Paragraph;
			_inlineInfo = null;
			if (!rp.HasContent)
				return false;
			return RenderBlock(rp);
		}

		/// <summary>
		/// Starts a graphics block drawn through <see cref="CurrentBlockGraphics"/>.
		/// </summary>
		internal bool RenderBlockGraphicsBegin()
		{
			_blockGraphics = new RenderGraphics(_document);
			return true;
		}

		/// <summary>
		/// Renders the open graphics block at the current point of the flow.
		/// </summary>
		internal bool RenderBlockGraphicsEnd()
		{
			if (_blockGraphics == null)
				return false;
			RenderGraphics rg = _blockGraphics;
			_blockGraphics = null;
			return RenderBlock(rg);
		}

		/// <summary>
		/// Starts a graphics object placed at the given position.
		/// </summary>
		internal void RenderDirectGraphicsBegin(Unit x, Unit y)
		{
			RenderGraphics rg = new RenderGraphics(_document);
			rg.X = x;
			rg.Y = y;
			_directGraphics = rg;
		}

		/// <summary>
		/// Renders the open graphics object at its position.
		/// </summary>
		internal void RenderDirectGraphicsEnd()
		{
			if (_directGraphics == null)
				return;
			RenderGraphics rg = _directGraphics;
			_directGraphics = null;
			RenderDirect(rg);
		}

		/// <summary>
		/// Adds an anchor at the current point of the flow.
		/// </summary>
		internal void AddAnchor(string name, string description, object userData)
		{
			RenderEmpty re = new RenderEmpty(_document);
			re.Anchors.Add(new C1Anchor(name, description, userData));
			RenderBlock(re);
		}
		#endregion

		#region pages, columns and lines
		/// <summary>
		/// Adds (or finds) the page next to fromPage in the given direction: below it for a
		/// vertical break, to its right for a horizontal one. With fromPage null the page of the
		/// current point is used and the flow moves to the top of the new page. The page is null
		/// when no more pages may be added.
		/// </summary>
		internal void NewPage(PageDirectionEnum direction, C1Page fromPage, out C1Page page)
		{
			bool moveFlow = fromPage == null;
			if (fromPage == null)
				fromPage = _curDocPoint.Page;
			if (LayoutChangeNewPage.IsVerticalPage(direction, _document.Stacking))
				page = _document.AddPage(fromPage.X, fromPage.Y + 1);
			else
				page = _document.AddPage(fromPage.X + 1, fromPage.Y);
			if (page != null && moveFlow)
				SetStartPoint(page);
		}

		/// <summary>
		/// Moves to the column after the given one, on a new page after the last column. With
		/// column null the column of the current point is used and the flow moves to the top of
		/// the new column. The new column is null when no more pages may be added.
		/// </summary>
		internal void NewColumn(PageColumn column, out PageColumn newColumn)
		{
			bool moveFlow = column == null;
			if (column == null)
				column = _curDocPoint.Column;
			newColumn = column.Next;
			if (newColumn == null)
			{
				C1Page page;
				NewPage(PageDirectionEnum.Vertical, column.Page, out page);
				if (page == null)
					return;
				newColumn = page.ResolvedPage.Body[0];
			}
			if (moveFlow)
				SetCurDocPoint(new DocPoint(newColumn, newColumn.Bounds.Left, newColumn.Bounds.Top));
		}

		/// <summary>
		/// Starts a new line of an inline flow below the tallest object of the current line.
		/// </summary>
		internal void NewLine()
		{
			DocPoint dp = _curDocPoint;
			SetCurDocPoint(new DocPoint(dp.Column, dp.Column.Bounds.Left, dp.Y + _lineHeight));
		}

		/// <summary>
		/// Resolves an (empty) page again, under the current page layout. The flow moves to the
		/// top of the page if asked to, or if it was on that page.
		/// </summary>
		internal void ReresolvePage(C1Page page, bool updateCurDocPoint)
		{
			bool flowOnPage = _curDocPoint != null && _curDocPoint.Page == page;
			_document.RebuildCurrentPageLayout();
			page.PrepareForReresolving(_document.CurrentPageLayout.PageSettings);
			page.Resolve();
			if (updateCurDocPoint || flowOnPage)
				SetStartPoint(page);
		}

		/// <summary>
		/// Returns the area of page that corresponds to pageArea (an area of another page): the
		/// column with the same index (or the last one), the body or the page itself.
		/// </summary>
		private static PageAreaBase GetSameArea(C1Page page, PageAreaBase pageArea)
		{
			ResolvedPage rp = page.ResolvedPage;
			PageColumn column = pageArea as PageColumn;
			if (column != null)
				return rp.Body[Math.Min(column.Index, rp.Body.ColumnCount - 1)];
			if (pageArea is PageAreaBody)
				return rp.Body;
			if (pageArea is ResolvedPage)
				return rp;
			return rp.Body[0];
		}

		/// <summary>
		/// Returns the area where the content continues below pageArea: the next column, or the
		/// same area of the next page. Null when no more pages may be added.
		/// </summary>
		private PageAreaBase GetNextArea(PageAreaBase pageArea)
		{
			PageColumn column = pageArea as PageColumn;
			if (column != null)
			{
				PageColumn next;
				NewColumn(column, out next);
				return next;
			}
			C1Page page;
			NewPage(PageDirectionEnum.Vertical, pageArea.Page, out page);
			if (page == null)
				return null;
			return GetSameArea(page, pageArea);
		}
		#endregion

		#region placing fragments
		/// <summary>
		/// Places a fragment and its children on the page, in page coordinates; children are
		/// offset by the position and the inner left and top of their parent.
		/// </summary>
		private void PutFragment(RenderFragment rf, PageAreaBase pageArea, double left, double top, double width, double height)
		{
			RenderObject ro = rf.RenderObject;
			FragmentResolvedInfo fri = ro.ResolvedInfo;
			ro.Fragments.Add(rf);
			rf.PageArea = pageArea;
			if (rf.Parent == null)
			{
				rf.Bounds = new RectangleD(left, top, width, height);
				pageArea.Page.Fragments.Add(rf);
			}
			fri.SetLeftTop(pageArea, left, top);
			fri.SetRightBottom(pageArea, left + width, top + height);
			// A numbering change takes effect on the page where the object starts.
			if (ro.PageNumberingChange != null && ro.Fragments.Count == 1)
				_document.ChangePageNumbering(pageArea.Page.Index, ro.PageNumberingChange);
			if (rf.HasChildren)
			{
				double childLeft = rf.InnerLeft;
				double childTop = rf.InnerTop;
				foreach (RenderFragment child in rf.Children)
				{
					PutFragment(child, pageArea,
						left + child.Bounds.Left + childLeft, top + child.Bounds.Top + childTop, child.Bounds.Width, child.Bounds.Height);
				}
			}
			rf.ResolvingFinished();
			if (rf.Parent == null)
				_document.OnPutFragment(rf);
		}

		/// <summary>
		/// Lays out again the part of a fragment left after a split, when the split changed what
		/// it holds (reprinted headers, borders, children split at different places).
		/// </summary>
		private void ReresolveRest(RenderFragment rest, SplitParams p)
		{
			Hashtable saveList = rest.PrepareForReresolving(p, false);
			try
			{
				rest.ResolveChildrenLayout();
				rest.PrepareLayout(rest.Bounds.Left, rest.Bounds.Top);
			}
			finally
			{
				rest.RestoreAfterReresolving(saveList);
			}
		}

		/// <summary>
		/// Places a fragment at the given position; if it is wider than the rest of the area, it
		/// is split and continues on the pages to the right. Returns the area and position of the
		/// last part placed.
		/// </summary>
		private void PlaceHorz(RenderFragment rf, ref PageAreaBase pageArea, ref double x, double y, bool autoPos)
		{
			FragmentResolvedInfo ri = rf.RenderObject.ResolvedInfo;
			SplitContext context = new SplitContext();
			context.Splits = ri.HorzSplits;
			context.ResetSplit();
			while (!_document.GenerationStopped)
			{
				double avail = GetLimitArea(pageArea, autoPos).Bounds.Right - x;
				bool hardSplit = context.Splits != null && context.CurSplitIndex < context.Splits.Count;
				if (!hardSplit && FC.LEQ(rf.Bounds.Width, avail))
					break;
				SplitPos pos = new SplitPos();
				context.CurPageArea = pageArea;
				context.CurLeft = x;
				context.CurTop = y;
				context.IsPageAreaEmpty = FC.LEQ(x, GetLimitArea(pageArea, autoPos).Bounds.Left);
				context.GetSplitPos(ref pos, avail, FC);
				SplitParams p;
				if (!rf.FindSplitPos(false, pos, context, out p))
				{
					if (pos.HardBreak)
						continue;
					if (context.ContainsSplitIfLarge() || context.ContainsSplitNewPage())
					{
						if (context.ContainsSplitIfLarge())
							context.ResetSplitIfLarge();
						if (context.ContainsSplitNewPage())
							context.ResetSplitNewPage();
						continue;
					}
					// Cannot be split: it is drawn as it is, clipped by the page.
					break;
				}
				RenderFragment head = rf.Split(p);
				PutFragment(head, pageArea, x, y, head.Bounds.Width, head.Bounds.Height);
				// The rest continues on the page to the right, or where the actions of a break
				// inside the object lead.
				PageAreaBase next;
				if (pos.HardBreak && context.CurSplit != null && context.CurSplit.PageActions != null && context.CurSplit.PageActions.Count > 0)
				{
					bool sizeChanged;
					DoPageActions(context.CurSplit.PageActions, pageArea, out next, out sizeChanged);
				}
				else
				{
					C1Page page;
					NewPage(PageDirectionEnum.Horizontal, pageArea.Page, out page);
					next = page == null ? null : GetSameArea(page, pageArea);
				}
				if (next == null || _document.GenerationStopped)
					return;
				x = next.Bounds.Left;
				pageArea = next;
				if (p.NeedReresolving)
					ReresolveRest(rf, p);
			}
			if (_document.GenerationStopped)
				return;
			PutFragment(rf, pageArea, x, y, rf.Bounds.Width, rf.Bounds.Height);
		}

		/// <summary>
		/// Places a resolved top-level fragment of the body. It goes to the position resolved for
		/// it; when it does not fit into the rest of the column (or has breaks inside), it is
		/// split, and the rest continues at the top of the next column or page. A fragment that
		/// cannot be split there moves to the next column as a whole, or, in an empty column, is
		/// placed as it is. Then the flow moves past the fragment and its page actions after run.
		/// An object placed at a position of its own is bounded by the printable area of the page
		/// and continues on the next page; it does not move the flow.
		/// </summary>
		internal void AcceptFragment(RenderFragment rf)
		{
			RenderObject ro = rf.RenderObject;
			FragmentResolvedInfo ri = ro.ResolvedInfo;
			bool autoPos = ri.IsAutoPos;
			rf.PrepareLayout(0, 0);

			PageAreaBase pageArea = ri.LeftTopPageArea;
			if (pageArea == null)
				pageArea = _curDocPoint.Column;
			double x = ri.Left;
			double y = ri.Top;

			SplitContext context = new SplitContext();
			context.Splits = ri.VertSplits;
			context.ResetSplit();
			while (true)
			{
				if (_document.GenerationStopped)
					return;
				PageAreaBase limitArea = GetLimitArea(pageArea, autoPos);
				double avail = limitArea.Bounds.Bottom - y;
				bool hardSplit = context.Splits != null && context.CurSplitIndex < context.Splits.Count;
				if (!hardSplit && FC.LEQ(rf.Bounds.Height, avail))
					break;
				bool areaEmpty = FC.LEQ(y, limitArea.Bounds.Top);
				SplitPos pos = new SplitPos();
				context.CurPageArea = pageArea;
				context.CurLeft = x;
				context.CurTop = y;
				context.IsPageAreaEmpty = areaEmpty;
				context.GetSplitPos(ref pos, avail, FC);
				// Column headers and footers of tables are reprinted when the rest goes on in the
				// next column of the same page, page headers and footers when it goes to a new page.
				context.ColumnStarted = ContinuesInNextColumn(pageArea, pos.HardBreak ? context.CurSplit : null);
				SplitParams p;
				if (!rf.FindSplitPos(true, pos, context, out p))
				{
					// A break that cannot be made where it is asked for is dropped.
					if (pos.HardBreak)
						continue;
					// Objects that split only when they do not fit onto a whole column (or page)
					// first move there; in an empty column they may split.
					if (context.ContainsSplitIfLarge() || context.ContainsSplitNewPage())
					{
						if (!areaEmpty)
						{
							if (!MoveToNextArea(ref pageArea, ref x, ref y, autoPos))
								return;
							continue;
						}
						if (context.ContainsSplitIfLarge())
							context.ResetSplitIfLarge();
						if (context.ContainsSplitNewPage())
							context.ResetSplitNewPage();
						continue;
					}
					if (!areaEmpty)
					{
						if (!MoveToNextArea(ref pageArea, ref x, ref y, autoPos))
							return;
						continue;
					}
					// Not even an empty column can take a part of it: it is placed as it is.
					break;
				}

				RenderFragment head = rf.Split(p);
				PageAreaBase headArea = pageArea;
				double headX = x;
				PlaceHorz(head, ref headArea, ref headX, y, autoPos);
				if (_document.GenerationStopped)
					return;

				// After a break inside the object its page actions run (new page, new column,
				// page layout change); otherwise the rest goes to the next column.
				PageAreaBase next;
				if (pos.HardBreak && context.CurSplit != null && context.CurSplit.PageActions != null && context.CurSplit.PageActions.Count > 0)
				{
					bool sizeChanged;
					DoPageActions(context.CurSplit.PageActions, pageArea, out next, out sizeChanged);
				}
				else
				{
					pageArea = GetLimitArea(pageArea, autoPos);
					next = GetNextArea(pageArea);
				}
				if (next == null || _document.GenerationStopped)
					return;
				x = GetContinuationX(next, pageArea, x, autoPos);
				y = next.Bounds.Top;
				pageArea = next;
				if (autoPos && pageArea is PageColumn)
					SetCurDocPoint(new DocPoint((PageColumn)pageArea, pageArea.Bounds.Left, y));
				if (p.NeedReresolving)
					ReresolveRest(rf, p);
			}

			PlaceHorz(rf, ref pageArea, ref x, y, autoPos);
			if (_document.GenerationStopped)
				return;
			ro.ResolvingFinished();

			if (autoPos)
				MoveFlowPast(rf, x, y, rf.Bounds.Width, rf.Bounds.Height);
			if (ri.PageActionsAfter != null && ri.PageActionsAfter.Count > 0)
			{
				PageAreaBase pa;
				bool sizeChanged;
				DoPageActions(ri.PageActionsAfter, null, out pa, out sizeChanged);
			}
		}

		/// <summary>
		/// Returns true if content split in pageArea goes on in the next column of the same page:
		/// at a soft split when there is a next column, at a break only if the break just starts
		/// a new column.
		/// </summary>
		private static bool ContinuesInNextColumn(PageAreaBase pageArea, Split hardSplit)
		{
			PageColumn column = pageArea as PageColumn;
			if (column == null || column.Next == null)
				return false;
			if (hardSplit == null)
				return true;
			if (hardSplit.PageActions == null)
				return false;
			foreach (PageActionBase action in hardSplit.PageActions)
			{
				if (!(action is PageActionNewColumn))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Moves a fragment that does not fit to the top of the next column (or the same area of
		/// the next page). Returns false when no more pages may be added.
		/// </summary>
		private bool MoveToNextArea(ref PageAreaBase pageArea, ref double x, ref double y, bool autoPos)
		{
			pageArea = GetLimitArea(pageArea, autoPos);
			PageAreaBase next = GetNextArea(pageArea);
			if (next == null || _document.GenerationStopped)
				return false;
			x = GetContinuationX(next, pageArea, x, autoPos);
			y = next.Bounds.Top;
			pageArea = next;
			if (autoPos && pageArea is PageColumn)
				SetCurDocPoint(new DocPoint((PageColumn)pageArea, pageArea.Bounds.Left, y));
			return true;
		}

		/// <summary>
		/// Returns the area that bounds a fragment in pageArea: the area itself for an object of
		/// the flow, the printable area of the page for an object placed at a position of its own.
		/// </summary>
		private static PageAreaBase GetLimitArea(PageAreaBase pageArea, bool autoPos)
		{
			return autoPos ? pageArea : pageArea.Page.ResolvedPage;
		}

		/// <summary>
		/// Returns the left of a fragment continued in the area next: in a line flow it starts the
		/// line, otherwise it keeps its offset from the left of the area.
		/// </summary>
		private double GetContinuationX(PageAreaBase next, PageAreaBase pageArea, double x, bool autoPos)
		{
			if (autoPos && _document.Stacking != StackingRulesEnum.BlockTopToBottom)
				return next.Bounds.Left;
			return next.Bounds.Left + (x - pageArea.Bounds.Left);
		}

		/// <summary>
		/// Moves the current point of the flow past the last part of a fragment just placed at
		/// (x, top).
		/// </summary>
		private void MoveFlowPast(RenderFragment rf, double x, double top, double width, double height)
		{
			PageColumn column = _curDocPoint.Column;
			PageColumn fragmentColumn = rf.PageArea as PageColumn;
			// The flow stays on the main page: when the last part went to a page on the right,
			// the line of the flow is full.
			bool onFlowPage = fragmentColumn != null && fragmentColumn.Page == column.Page;
			if (onFlowPage)
				column = fragmentColumn;
			double right = onFlowPage ? x + width : column.Bounds.Right;
			switch (_document.Stacking)
			{
				case StackingRulesEnum.InlineLeftToRight:
					{
						bool sameLine = _curDocPoint.Column == column && FC.EQ(_curDocPoint.Y, top);
						double lineHeight = sameLine ? Math.Max(_lineHeight, height) : height;
						_curDocPoint = new DocPoint(column, right, top);
						_lineHeight = lineHeight;
						break;
					}
				case StackingRulesEnum.BlockLeftToRight:
					_curDocPoint = new DocPoint(column, right, _curDocPoint.Y);
					break;
				default:
					SetCurDocPoint(new DocPoint(column, column.Bounds.Left, top + height));
					break;
			}
		}
		#endregion

		#region IDocumentPart
		ResolvingStack IDocumentPart.ResolvingStack
		{
			get { return _resolvingStack; }
			set { _resolvingStack = value; }
		}

		ResolvedPage IDocumentPart.CurrentPage
		{
			get { return _curDocPoint == null ? null : _curDocPoint.Page.ResolvedPage; }
		}

		PageAreaBase IDocumentPart.CurrentColumn
		{
			get { return _curDocPoint == null ? null : _curDocPoint.Column; }
		}

		/// <summary>
		/// Returns the position of the current point of the flow for a top-level object. In an
		/// inline or left-to-right flow an object that does not fit into the rest of the line
		/// starts a new line (column); an object at the end of a full column starts the next
		/// column. The position is aligned within the column as the object's flow alignment says.
		/// </summary>
		void IDocumentPart.GetChildAutoPos(RenderFragment rf, ref PageAreaBase pageArea, ref double x, ref double y,
			out bool newAreaStarted, out bool curPageAreaWidthChanged)
		{
			newAreaStarted = false;
			curPageAreaWidthChanged = false;
			FragmentResolvedInfo ri = rf.RenderObject.ResolvedInfo;
			double width = ri.Width;
			double height = ri.Height;
			PageColumn column = _curDocPoint.Column;
			switch (_document.Stacking)
			{
				case StackingRulesEnum.InlineLeftToRight:
					if (FC.G(_curDocPoint.X, column.Bounds.Left) && FC.G(_curDocPoint.X + width, column.Bounds.Right))
						NewLine();
					break;
				case StackingRulesEnum.BlockLeftToRight:
					if (FC.G(_curDocPoint.X, column.Bounds.Left) && FC.G(_curDocPoint.X + width, column.Bounds.Right))
					{
						PageColumn newColumn;
						NewColumn(null, out newColumn);
						if (newColumn == null)
							break;
						newAreaStarted = true;
					}
					break;
			}
			if (!newAreaStarted && FC.LEQ(_curDocPoint.AvailHeight, 0) && FC.G(_curDocPoint.Y, column.Bounds.Top))
			{
				PageColumn newColumn;
				NewColumn(null, out newColumn);
				if (newColumn != null)
					newAreaStarted = true;
			}
			if (newAreaStarted)
				curPageAreaWidthChanged = !FC.EQ(column.Bounds.Width, _curDocPoint.Column.Bounds.Width);

			column = _curDocPoint.Column;
			pageArea = column;
			x = _curDocPoint.X;
			y = _curDocPoint.Y;
			switch (_document.Stacking)
			{
				case StackingRulesEnum.BlockTopToBottom:
					rf.DoFlowAlignment(ref x, width, column.Bounds.Width);
					break;
				case StackingRulesEnum.BlockLeftToRight:
					rf.DoFlowAlignment(ref y, height, column.Bounds.Height);
					break;
			}
		}

		void IDocumentPart.AcceptFragment(RenderFragment rf)
		{
			AcceptFragment(rf);
		}

		/// <summary>
		/// Runs page actions in order. With curPageArea null they act on the current point of the
		/// flow; otherwise each acts on the area left by the one before. Reports the resulting
		/// area and whether its size differs from that of the area the actions started in.
		/// </summary>
		internal void DoPageActions(PageActions pageActions, PageAreaBase curPageArea, out PageAreaBase pageArea, out bool curPageAreaSizeChanged)
		{
			PageAreaBase start = curPageArea;
			if (start == null && _curDocPoint != null)
				start = _curDocPoint.Column;
			PageAreaBase pa = curPageArea;
			foreach (PageActionBase action in pageActions)
			{
				action.Execute(this, curPageArea == null ? null : pa, out pa);
				if (pa == null || _document.GenerationStopped)
					break;
			}
			if (curPageArea == null && pa == null && !_document.GenerationStopped && _curDocPoint != null)
				pa = _curDocPoint.Column;
			pageArea = pa;
			curPageAreaSizeChanged = start != null && pa != null &&
				(!FC.EQ(start.Bounds.Width, pa.Bounds.Width) || !FC.EQ(start.Bounds.Height, pa.Bounds.Height));
		}

		void IDocumentPart.DoPageActions(PageActions pageActions, PageAreaBase curPageArea, out PageAreaBase pageArea, out bool curPageAreaSizeChanged)
		{
			DoPageActions(pageActions, curPageArea, out pageArea, out curPageAreaSizeChanged);
		}

		PageArea IDocumentPart.GetPagePart(ResolvedPage resolvedPage)
		{
			return resolvedPage.Body;
		}

		ResolvedPage IDocumentPart.GetPageByPageNo(int pageNo)
		{
			C1Page page = _document.FindPageByPageNo(pageNo);
			return page == null ? null : page.ResolvedPage;
		}

		ResolvedPage IDocumentPart.GetPageByPageIndex(int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= _document.Pages.Count)
				return null;
			return _document.Pages[pageIndex].ResolvedPage;
		}
		#endregion

		#region IDocumentTreeNode
		IDocumentTreeNode IDocumentTreeNode.Parent
		{
			get { return null; }
		}

		IDocumentTreeNode IDocumentTreeNode.Next
		{
			get { return null; }
		}

		IDocumentTreeNode IDocumentTreeNode.Prev
		{
			get { return null; }
		}

		IDocumentTreeNode IDocumentTreeNode.GetChildByName(string childName)
		{
			if (!HasChildren || string.IsNullOrEmpty(childName))
				return null;
			foreach (RenderObject ro in _children)
			{
				// The name match ignores case.
				if (string.Compare(ro.Name, childName, true) == 0)
					return ro.MainFragment;
			}
			return null;
		}

		IDocumentTreeNode IDocumentTreeNode.GetChildById(int childId)
		{
			if (!HasChildren)
				return null;
			foreach (RenderObject ro in _children)
			{
				if (ro.Id == childId)
					return ro.MainFragment;
			}
			return null;
		}
		#endregion

		#region ICollectionOwner
		void ICollectionOwner.OnClear(object sender)
		{
		}

		void ICollectionOwner.OnClearComplete(object sender)
		{
		}

		void ICollectionOwner.OnInsert(object sender, int index, object item)
		{
		}

		void ICollectionOwner.OnInsertComplete(object sender, int index, object item)
		{
			// Objects added to the body belong to its document.
			if (sender == _children)
				((RenderObject)item).SetDocument(_document);
		}

		void ICollectionOwner.OnRemove(object sender, int index, object item)
		{
		}

		void ICollectionOwner.OnRemoveComplete(object sender, int index, object item)
		{
		}

		void ICollectionOwner.OnSet(object sender, int index, object oldValue, object newValue)
		{
		}

		void ICollectionOwner.OnSetComplete(object sender, int index, object oldValue, object newValue)
		{
			if (sender == _children)
				((RenderObject)newValue).SetDocument(_document);
		}
		#endregion
	}
}
