/*
 * Actions that a DocumentBody runs to move layout to a new page, column or line, or to change the
 * page layout. Each Execute takes the current page area, where null means the body's current
 * document point, and passes back the area in which layout continues. New-page actions apply a
 * layout first, by mixing or restoring it, so the page they create or re-resolve picks it up. They
 * then return the first body area of that resolved page, or null if generation was stopped. The
 * plain and save variants reuse an empty current page instead of adding one, while the Always and
 * restore variants always call NewPage.
 */
namespace C1.FenleVel
{
	internal class PageActionNewPage : PageActionBase
	{
		private PageDirectionEnum _direction;
		private PageLayout _pageLayout;

		public PageActionNewPage(PageDirectionEnum direction, PageLayout pageLayout)
		{
			_direction = direction;
			_pageLayout = pageLayout;
		}

		public override void Execute(DocumentBody body, PageAreaBase curPageArea, out PageAreaBase pageArea)
		{
			C1Page fromPage = ((curPageArea == null) ? body.CurDocPoint.Page : curPageArea.Page);

			// The layout is mixed before the page is re-resolved or created, so that page uses it.
			body.Document.MixWithRenderObjectPageLayout(_pageLayout, null);

			// An empty page is re-resolved in place rather than leaving it blank; the flag is true
			// when the page came from the current document point.
			if (fromPage.IsEmpty)
			{
				body.ReresolvePage(fromPage, (curPageArea == null));
			}
			else
			{
				// NewPage replaces fromPage with the page it created.
				body.NewPage(_direction, ((curPageArea == null) ? null : curPageArea.Page), out fromPage);
				// A null pageArea tells the caller that generation has stopped.
				if (body.Document.GenerationStopped)
				{
					pageArea = null;
					return;
				}
			}

			// Layout continues in the first body area of the resolved page.
			pageArea = fromPage.ResolvedPage.Body[0];
		}
		public PageDirectionEnum Direction
		{
			get { return _direction; }
		}
		public PageLayout PageLayout
		{
			get { return _pageLayout; }
		}
	}

	/// <summary>
	/// Always adds a page, even when the current page is still empty.
	/// </summary>
	internal class PageActionNewPageAlways : PageActionNewPage
	{
		public PageActionNewPageAlways(PageDirectionEnum direction, PageLayout pageLayout) : base(direction, pageLayout)
		{ }

		public override void Execute(DocumentBody body, PageAreaBase curPageArea, out PageAreaBase pageArea)
		{
			body.Document.MixWithRenderObjectPageLayout(this.PageLayout, null);

			C1Page fromPage;
			body.NewPage(this.Direction, ((curPageArea == null) ? null : curPageArea.Page), out fromPage);
			if (body.Document.GenerationStopped)
			{
				pageArea = null;
				return;
			}

			pageArea = fromPage.ResolvedPage.Body[0];
		}
	}

	internal class PageActionSaveAndNewPage : PageActionNewPage
	{
		/// <summary>
		/// Passed as the key when this layout is mixed in.
		/// </summary>
		private RenderObject _pageLayoutKey;
		
		public PageActionSaveAndNewPage(PageDirectionEnum direction, PageLayout pageLayout, RenderObject pageLayoutKey) : base(direction, pageLayout)
		{
			_pageLayoutKey = pageLayoutKey;
		}

		public override void Execute(DocumentBody body, PageAreaBase curPageArea, out PageAreaBase pageArea)
		{
			C1Page fromPage = ((curPageArea == null) ? body.CurDocPoint.Page : curPageArea.Page);

			body.Document.MixWithRenderObjectPageLayout(this.PageLayout, _pageLayoutKey);

			if (fromPage.IsEmpty)
			{
				body.ReresolvePage(fromPage, (curPageArea == null));
			}
			else
			{
				body.NewPage(this.Direction, ((curPageArea == null) ? null : curPageArea.Page), out fromPage);
				if (body.Document.GenerationStopped)
				{
					pageArea = null;
					return;
				}
			}

			pageArea = fromPage.ResolvedPage.Body[0];
		}
	}

	internal class PageActionRestorePageLayout: PageActionBase
	{
		private RenderObject _pageLayoutKey;

		public PageActionRestorePageLayout(RenderObject pageLayoutKey)
		{
			_pageLayoutKey = pageLayoutKey;
		}

		public override void Execute(DocumentBody body, PageAreaBase curPageArea, out PageAreaBase pageArea)
		{
			// The area is unchanged; only the document's page layout is restored for this key.
			pageArea = curPageArea;
			body.Document.RestoreRenderObjectPageLayout(_pageLayoutKey);
		}
		public RenderObject PageLayoutKey
		{
			get { return _pageLayoutKey; }
		}
	}

	internal class PageActionRestorePageLayoutAndNewPage: PageActionRestorePageLayout
	{
		PageDirectionEnum _direction;

		public PageActionRestorePageLayoutAndNewPage(RenderObject pageLayoutKey, PageDirectionEnum direction) : base(pageLayoutKey)
		{
			_direction = direction;
		}

		public override void Execute(DocumentBody body, PageAreaBase curPageArea, out PageAreaBase pageArea)
		{
			// The layout is restored before NewPage, so the new page is created with it.
			body.Document.RestoreRenderObjectPageLayout(this.PageLayoutKey);

			C1Page fromPage;
			body.NewPage(_direction, ((curPageArea == null) ? null : curPageArea.Page), out fromPage);

			if (body.Document.GenerationStopped)
			{
				pageArea = null;
				return;
			}

			pageArea = fromPage.ResolvedPage.Body[0];
		}
	}

	internal class PageActionChangePageLayout : PageActionBase
	{
		private PageLayout _pageLayout;

		public PageActionChangePageLayout(PageLayout pageLayout)
		{
			_pageLayout = pageLayout;
		}

		public override void Execute(DocumentBody body, PageAreaBase curPageArea, out PageAreaBase pageArea)
		{
			// No page or column change happens; only the document layout is altered, and layout
			// continues in the current area.
			pageArea = ((curPageArea == null) ? body.CurDocPoint.Column : curPageArea);
			body.Document.MixWithRenderObjectPageLayout(_pageLayout, null);
		}
	}	// class PageActionChangePageLayout

	internal class PageActionNewColumn : PageActionBase
	{
		public PageActionNewColumn()
		{}

		public override void Execute(DocumentBody body, PageAreaBase curPageArea, out PageAreaBase pageArea)
		{
			PageColumn curPageAreaAsColumn;
			// curPageArea must be a PageColumn or null, because any other type fails this cast.
			body.NewColumn((PageColumn)curPageArea, out curPageAreaAsColumn);
			pageArea = curPageAreaAsColumn;
		}
	}

	internal class PageActionNewLine : PageActionBase
	{
		public PageActionNewLine()
		{}

		public override void Execute(DocumentBody body, PageAreaBase curPageArea, out PageAreaBase pageArea)
		{
			pageArea = ((curPageArea == null) ? body.CurDocPoint.Column : curPageArea);

			// Line breaks apply only to inline left-to-right stacking; in other cases a warning is
			// added and the area stays as it was.
			if (body.Document.Stacking != StackingRulesEnum.InlineLeftToRight)
			{
                body.Document.AddWarning(GenerateErrorEnum.LayoutChange, null, string.Format(Strings.DocumentBody.Errors.NewInlineLineCanBeUsedOnlyInInlineFlow, body.Document.Stacking));
				return;
			}

			body.NewLine();
		}
	}




}
