namespace C1.FenleVel
{
	/// <summary>
	/// A part of the document (body, page header, footer ...) that lays out render objects on the pages.
	/// </summary>
	internal interface IDocumentPart
	{
		ResolvingStack ResolvingStack { get; set; }
		ResolvedPage CurrentPage { get; }
		PageAreaBase CurrentColumn { get; }
		void GetChildAutoPos(RenderFragment rf, ref PageAreaBase pageArea, ref double x, ref double y,
			out bool newAreaStarted, out bool curPageAreaWidthChanged);
		void AcceptFragment(RenderFragment rf);
		void DoPageActions(PageActions pageActions, PageAreaBase curPageArea, out PageAreaBase pageArea, out bool curPageAreaSizeChanged);
		PageArea GetPagePart(ResolvedPage resolvedPage);
		ResolvedPage GetPageByPageNo(int pageNo);
		ResolvedPage GetPageByPageIndex(int pageIndex);
	}

	/// <summary>
	/// An object that holds render objects: a render object with children, or a document part.
	/// </summary>
	internal interface IRenderObjectContainer
	{
		/// <summary>Gets the document part the objects are laid out in.</summary>
		IDocumentPart DocumentPart { get; }
		/// <summary>Gets the render object that holds the objects, or null.</summary>
		RenderObject RenderObject { get; }
		int RenderObjectCount { get; }
		RenderObject this[int index] { get; }
		int IndexOfRenderObject(RenderObject ro);
		/// <summary>Throws if newName can not be given to ro within this container.</summary>
		void CheckRenderObjectName(RenderObject ro, string newName);
	}
}
