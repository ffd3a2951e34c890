namespace C1.FenleVel
{
	/// <summary>
	/// Represents the full set of page boundaries in report document coordinates.
	/// </summary>
	public class PageResolvedInfo
	{
		/// <summary>
		/// All values are read live from the resolved page, so they track later changes to it.
		/// </summary>
		ResolvedPage _resolvedPage;

		internal PageResolvedInfo(ResolvedPage resolvedPage)
		{
			_resolvedPage = resolvedPage;
		}

		/// <summary>
		/// The origin page of the resolved page.
		/// </summary>
		public C1Page Page
		{
			get { return _resolvedPage.Page; }
		}

		/// <summary>
		/// The size of the entire page, including non-printable margins.
		/// </summary>
		public SizeD PageSize
		{
			get { return new SizeD(_resolvedPage.FullWidth, _resolvedPage.FullHeight); }
		}

		/// <summary>
		/// The full boundary of the page (PageSize - PageMargins).
		/// </summary>
		public RectangleD PageBounds
		{
			get { return _resolvedPage.Bounds; }
		}

		/// <summary>
		/// The non-printable margins of the page.
		/// </summary>
		public OffsetsD PageMargins
		{
			get
			{
				OffsetsD offsets = new OffsetsD();
				offsets.Left = _resolvedPage.Bounds.Left;
				offsets.Top = _resolvedPage.Bounds.Top;
				// Right and bottom margins are what remains of the full size past the bounds; a
				// 100-wide page with bounds ending at 90 gives a right margin of 10.
				offsets.Right = _resolvedPage.FullWidth - _resolvedPage.Bounds.Right;
				offsets.Bottom = _resolvedPage.FullHeight - _resolvedPage.Bounds.Bottom;
				return offsets;
			}
		}

		/// <summary>
		/// The number of columns in the page.
		/// </summary>
		public int ColumnCount
		{
			get { return _resolvedPage.Body.ColumnCount; }
		}

		/// <summary>
		/// Returns the bounds of the designated column, relative to the left edge of the page.
		/// </summary>
		public RectangleD[] ColumnBounds
		{
			get
			{
				// A new array is built on each read, so changing it does not affect the page.
				RectangleD[] array = new RectangleD[_resolvedPage.Body.ColumnCount];
				for (int i = 0; i < array.Length; i++)
					array[i] = _resolvedPage.Body[i].Bounds;
				return array;
			}
		}
		
		/// <summary>
		/// Returns the bounds of the page header, relative to the left edge of the page.
		/// </summary>
		public RectangleD PageHeaderBounds
		{
			get { return _resolvedPage.Header.Bounds; }
		}

		/// <summary>
		/// Returns the bounds of the page footer, relative to the left edge of the page.
		/// </summary>
		public RectangleD PageFooterBounds
		{
			get { return _resolvedPage.Footer.Bounds; }
		}
	}
}
