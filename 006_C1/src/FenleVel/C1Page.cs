/*
 * Models one page of a print document: its position on a page grid, its numbering, its own copy of
 * the page settings, its top-level render fragments and the resolved layout built from them.
 * Resolve builds the resolved page first, then places the header and footer fragments into their
 * page areas and resolves the watermark and overlay against this page. Draw and AsMetafile read
 * the resolved page, so they rely on Resolve having run. Changes to the page number, page count or
 * fragment collection are reported to the owning document. PrepareForReresolving drops the
 * resolved state and the fragments so that Resolve can rebuild them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a single page of a <see cref="C1PrintDocument"/>
	/// </summary>
	[C1ClassSerialization(true)]
	public class C1Page : IOwnedCollectionItem, ICollectionOwner, IDocumentLocation, C1.FenleVel.Scripting.IScriptContext
	{
		#region State
		/// <summary>
		/// Set through IOwnedCollectionItem.Owner when the page joins a collection; Document and
		/// Index are derived from it and give null and -1 while the page is detached.
		/// </summary>
		[C1ParentReference]
		private C1PageCollection _owner;
		/// <summary>
		/// Column and row on the page grid; C1PageCollection shifts these when another page is
		/// removed.
		/// </summary>
		[XmlAttribute("X")]
		private int _x;
		[XmlAttribute("Y")]
		private int _y;
		[XmlAttribute("PageNo")]
		private int _pageNo;
		[XmlAttribute("PageCount")]
		private int _pageCount;
		/// <summary>
		/// Never null: both constructors allocate a private instance, so AssignFrom changes only
		/// this page.
		/// </summary>
		[XmlElement("PageSettings")]
		private C1PageSettings _pageSettings;
		/// <summary>
		/// Created on demand by the Fragments getter and set back to null by PrepareForReresolving.
		/// </summary>
		[C1CollectionSerialization(false, true)]
		[XmlElement("Fragments")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private RenderFragmentCollection _fragments;
		[C1ReferenceDest]
		[XmlElement("ResolvedPage")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private ResolvedPage _resolvedPage;
		/// <summary>
		/// Built lazily by ResolvedInfo; whether it is still null is what SubstituteDependedValues
		/// reports.
		/// </summary>
		private PageResolvedInfo _resolvedInfo;
		#endregion

		#region Constructors
		/// <summary>
		/// Leaves position and numbers at zero but still allocates settings, keeping _pageSettings
		/// non-null.
		/// </summary>
		private C1Page()
		{
			_pageSettings = new C1PageSettings();
		}

		/// <summary>
		/// Settings are copied with AssignFrom instead of keeping the caller's instance.
		/// </summary>
		internal C1Page(int x, int y, C1PageSettings pageSettings, int pageNo, int pageCount)
		{
			_pageSettings = new C1PageSettings();
			_pageSettings.AssignFrom(pageSettings);
			_x = x;
			_y = y;
			_pageNo = pageNo;
			_pageCount = pageCount;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Walks the outline tree depth first; level is 1 at the roots and grows by one per
		/// nesting. A node with no Location is skipped together with its whole subtree, because the
		/// continue also skips the recursion.
		/// </summary>
		private void WriteOutlines(OutlineNodeCollection outlines, Graphics graphics, int level)
		{
			foreach (OutlineNode node in outlines)
			{
				if (node.Location == null)
					continue;
				if (node.Location.Page == this)
				{
					string header = string.Format(CultureInfo.InvariantCulture, "%PDFHdr|{0}|{1}", level, node.Caption);
					// Converts the node location from its own unit and dpi to device pixels at the
					// target dpi, then rounds it to integers.
					Rectangle bounds = Utils.Round(Utils.ConvertUnits(node.Location.Location, node.Location.LocationUnit, UnitTypeEnum.Pixel,
						node.Location.LocationDpi, node.Location.LocationDpi, graphics.DpiX, graphics.DpiY));
					using (MemoryStream ms = new MemoryStream())
					using (BinaryWriter bw = new BinaryWriter(ms))
					{
						// Record layout: a fixed 32-bit marker, left, top, right and bottom, the
						// header length in chars, then the UTF-16 bytes. For level 2 and caption
						// "A", the header is "%PDFHdr|2|A": 11 chars, written as 22 bytes.
						bw.Write(0x88880001u);
						bw.Write(bounds.X);
						bw.Write(bounds.Y);
						bw.Write(bounds.Right);
						bw.Write(bounds.Bottom);
						bw.Write((uint)header.Length);
						bw.Write(Encoding.Unicode.GetBytes(header));
						// Closing flushes the writer; MemoryStream.ToArray still returns the data
						// after the stream is closed.
						bw.Close();
						graphics.AddMetafileComment(ms.ToArray());
					}
				}
				if (node.HasChildren)
					WriteOutlines(node.Children, graphics, level + 1);
			}
		}

		/// <summary>
		/// Depth first, with each parent tested before its children; returns the first accept
		/// button found, or null.
		/// </summary>
		private RenderInputButton GetAcceptButton(RenderFragmentCollection fragments)
		{
			foreach (RenderFragment rf in fragments)
			{
				RenderInputButton button = rf.RenderObject as RenderInputButton;
				if (button != null && button.AcceptButton)
					return button;
				if (rf.HasChildren)
				{
					button = GetAcceptButton(rf.Children);
					if (button != null)
						return button;
				}
			}
			return null;
		}

		/// <summary>
		/// Collects in document order with parents before children, so input fragments nested
		/// inside other input fragments are collected as well.
		/// </summary>
		private void GetInputFragments(RenderFragmentCollection fragments, ArrayList list)
		{
			foreach (RenderFragment rf in fragments)
			{
				if (rf is RenderInputFragment)
					list.Add(rf);
				if (rf.HasChildren)
					GetInputFragments(rf.Children, list);
			}
		}

		/// <summary>
		/// A null fragment means this page has no header or footer to place. Otherwise the
		/// fragment's resolved box is stretched to the exact bounds of the title's area on this
		/// page.
		/// </summary>
		private void ProcessDocumentTitle(DocumentTitle documentTitle, RenderFragment titleFragment)
		{
			if (titleFragment == null)
				return;
			PageAreaBase pageArea = documentTitle.GetPagePart(this);
			FragmentResolvedInfo fri = titleFragment.RenderObject.ResolvedInfo;
			fri.SetLeftTop(pageArea, pageArea.Bounds.Left, pageArea.Bounds.Top);
			fri.SetRightBottom(pageArea, pageArea.Bounds.Right, pageArea.Bounds.Bottom);
			fri.Width = pageArea.Bounds.Width;
			fri.Height = pageArea.Bounds.Height;
			// CurrentPage must be set before Resolve so the fragment resolves against this page.
			documentTitle.CurrentPage = this.ResolvedPage;
			titleFragment.Resolve();
		}

		/// <summary>
		/// Nothing is built when the layer has no content.
		/// </summary>
		private void ProcessDocumentLayer(DocumentLayer documentLayer)
		{
			RenderObject content = documentLayer.Content;
			if (content == null)
				return;
			RenderFragment rf = documentLayer.BuildFragmentOfContent();
			documentLayer.CurrentPage = this.ResolvedPage;
			rf.Resolve();
		}

		/// <summary>
		/// Works in two phases: the reference device context sizes a pixel-framed metafile to the
		/// full resolved page, then the page is drawn into it.
		/// </summary>
		private Metafile InternalAsMetafile(Graphics referenceGraphics, EmfType emfType, bool whiten, bool renderInputControls, SmoothingMode smoothingMode)
		{
			// Without reference graphics, a screen graphics is created and disposed in the finally
			// block; a caller's graphics is never disposed.
			Graphics refGraphics = referenceGraphics == null ? Graphics.FromHwnd(IntPtr.Zero) : referenceGraphics;
			Metafile metafile;
			C1MetafileInfo metafileInfo;
			RectangleF frame;
			try
			{
				float dpiX = refGraphics.DpiX;
				float dpiY = refGraphics.DpiY;
				IntPtr hdc = refGraphics.GetHdc();
				try
				{
					frame = new RectangleF(0f, 0f,
						(float)Document.FromRU(this.ResolvedPage.FullWidth, UnitTypeEnum.Pixel, dpiX),
						(float)Document.FromRU(this.ResolvedPage.FullHeight, UnitTypeEnum.Pixel, dpiY));
					metafile = new Metafile(hdc, frame, MetafileFrameUnit.Pixel, emfType);
					// The last argument flags whether the reference dpi differs from
					// GraphicsUtils.RealDpi; both sides are truncated, so 96.4 and 96 count as
					// equal.
					metafileInfo = new C1MetafileInfo(
						(float)Document.FromRU(this.ResolvedPage.FullWidth, UnitTypeEnum.Mm, dpiX),
						(float)Document.FromRU(this.ResolvedPage.FullHeight, UnitTypeEnum.Mm, dpiY),
						dpiX, dpiY,
						(int)dpiX != (int)GraphicsUtils.RealDpiX || (int)dpiY != (int)GraphicsUtils.RealDpiY);
				}
				finally
				{
					// The HDC is released before the Graphics is disposed or drawn on.
					refGraphics.ReleaseHdc(hdc);
				}
			}
			finally
			{
				if (referenceGraphics == null)
					refGraphics.Dispose();
			}

			using (Graphics g = Graphics.FromImage(metafile))
			{
				// The metafile info is written before anything is drawn. When whiten is set, the
				// white fill comes first so that uncovered areas are white.
				metafileInfo.WriteToMetafile(g);
				g.PageUnit = GraphicsUnit.Pixel;
				if (whiten)
					g.FillRectangle(Brushes.White, frame);
				g.SmoothingMode = smoothingMode;
				Draw(g, renderInputControls);
			}
			return metafile;
		}
		#endregion

		#region Internal methods
		/// <summary>
		/// Requires that Resolve has already run, because it dereferences _resolvedPage directly.
		/// </summary>
		internal void ClearTemporaryInfo()
		{
			_resolvedPage.ClearTemporaryInfo();
		}

		/// <summary>
		/// An existing ResolvedPage is reused; to rebuild from scratch, call PrepareForReresolving
		/// first. The order is header, footer, watermark, then overlay.
		/// </summary>
		internal void Resolve()
		{
			if (_resolvedPage == null)
				_resolvedPage = new ResolvedPage(this);
			RenderFragment headerFragment, footerFragment;
			_resolvedPage.Resolve(out headerFragment, out footerFragment);
			ProcessDocumentTitle(Document.Header, headerFragment);
			ProcessDocumentTitle(Document.Footer, footerFragment);
			ProcessDocumentLayer(Document.WaterMark);
			ProcessDocumentLayer(Document.Overlay);
		}

		/// <summary>
		/// A null pageSettings keeps the current settings. Each top-level fragment is detached
		/// before the collection is dropped; afterwards Fragments yields a new, empty collection.
		/// </summary>
		internal void PrepareForReresolving(C1PageSettings pageSettings)
		{
			_resolvedPage = null;
			_resolvedInfo = null;
			if (pageSettings != null)
				_pageSettings.AssignFrom(pageSettings);
			if (HasFragments)
			{
				foreach (RenderFragment rf in _fragments)
					rf.DetachFromRenderObject();
			}
			_fragments = null;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Draws the page on the specified <see cref="Graphics"/>
		/// </summary>
		/// <param name="graphics">Target graphics</param>
		/// <param name="renderInputControls">Whether input controls are rendered</param>
		public void Draw(Graphics graphics, bool renderInputControls)
		{
			// With no fragments, nothing is drawn and no outline records are written either.
			if (!HasFragments)
				return;
			graphics.PageUnit = GraphicsUnit.Pixel;
			foreach (RenderFragment rf in _fragments)
			{
				Rectangle bounds;
				// With ClipPage, each fragment gets its own page-area bounds; otherwise every
				// fragment gets the full page rectangle, converted to pixels.
				if (Document.ClipPage)
					bounds = Document.FromRU(rf.PageArea.Bounds, graphics.DpiX, graphics.DpiY, false);
				else
					bounds = Document.FromRU(new RectangleD(0d, 0d, this.ResolvedPage.FullWidth, this.ResolvedPage.FullHeight), graphics.DpiX, graphics.DpiY, false);
				rf.Draw(graphics, bounds, renderInputControls);
			}
			// Outline records follow all fragment drawing and start at level 1.
			WriteOutlines(Document.Outlines, graphics, 1);
		}

		/// <summary>
		/// Returns the page as a <see cref="Metafile"/>
		/// </summary>
		public Metafile AsMetafile()
		{
			// Uses the document's EmfType with whitening, its CreationGraphics, and renders input
			// controls.
			return AsMetafile(Document.EmfType, true);
		}

		public Metafile AsMetafile(bool renderInputControls)
		{
			return AsMetafile(Document.CreationGraphics, Document.EmfType, true, renderInputControls);
		}

		public Metafile AsMetafile(EmfType emfType, bool whiten)
		{
			return AsMetafile(Document.CreationGraphics, emfType, whiten, true);
		}

		public Metafile AsMetafile(Graphics referenceGraphics, EmfType emfType, bool whiten, bool renderInputControls)
		{
			// These overloads default smoothing to SmoothingMode.Default.
			return InternalAsMetafile(referenceGraphics, emfType, whiten, renderInputControls, SmoothingMode.Default);
		}

		public Metafile AsMetafile(Graphics referenceGraphics, EmfType emfType, bool whiten, bool renderInputControls, SmoothingMode smoothingMode)
		{
			return InternalAsMetafile(referenceGraphics, emfType, whiten, renderInputControls, smoothingMode);
		}

		/// <summary>
		/// Finds the hyperlink at the specified point on the page
		/// </summary>
		public C1HyperlinkInfo FindHyperlink(PointD ptPage)
		{
			RenderFragment rf = FindFragment(ptPage);
			if (rf == null)
				return null;
			// Converts the page point to fragment-local coordinates. For example, point (100,50),
			// a fragment at (20,10) with InnerLeft 5 and InnerTop 3 gives (75,37).
			return rf.FindHyperlink(new PointD(ptPage.X - rf.Bounds.X - rf.InnerLeft, ptPage.Y - rf.Bounds.Y - rf.InnerTop));
		}

		/// <summary>
		/// Finds the fragment at the specified point on the page
		/// </summary>
		public RenderFragment FindFragment(PointD ptPage)
		{
			if (!HasFragments)
				return null;
			return Fragments.FindByPosition(ptPage);
		}

		/// <summary>
		/// Gets all hyperlinks on the page or <c>null</c> if there are none
		/// </summary>
		public C1HyperlinkInfoCollection GetHyperlinks()
		{
			if (!HasFragments)
				return null;
			C1HyperlinkInfoCollection hyperlinks = new C1HyperlinkInfoCollection();
			// Iterates from the last fragment to the first. Returns null rather than an empty
			// collection when no hyperlinks are found.
			for (int i = _fragments.Count - 1; i >= 0; i--)
				_fragments[i].GetHyperlinks(hyperlinks);
			if (hyperlinks.Count != 0)
				return hyperlinks;
			return null;
		}

		/// <summary>
		/// Gets the input fragments of the page, optionally sorted in tab order
		/// </summary>
		public RenderInputFragment[] GetInputFragments(bool sort)
		{
			// Returns an empty array, not null, when there are no fragments, unlike GetHyperlinks.
			if (!HasFragments)
				return new RenderInputFragment[0];
			ArrayList list = new ArrayList();
			GetInputFragments(Fragments, list);
			// Sorts top to bottom, then left to right within a row; see TabOrderComparer.
			if (sort)
				list.Sort(TabOrderComparer.Instance);
			return (RenderInputFragment[])list.ToArray(typeof(RenderInputFragment));
		}
		#endregion

		#region Public properties
		public C1PageCollection Owner
		{
			get { return _owner; }
		}

		public RenderInputButton AcceptButton
		{
			get
			{
				if (!HasFragments)
					return null;
				return GetAcceptButton(Fragments);
			}
		}

		/// <summary>
		/// Settable only within the assembly, for example by the collection when it renumbers after
		/// a removal.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public int X
		{
			get { return _x; }
			internal set { _x = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public int Y
		{
			get { return _y; }
			internal set { _y = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ResolvedPage ResolvedPage
		{
			get { return _resolvedPage; }
		}

		/// <summary>
		/// Null until the page is resolved; built once and reset by PrepareForReresolving.
		/// </summary>
		public PageResolvedInfo ResolvedInfo
		{
			get
			{
				if (_resolvedInfo == null && _resolvedPage != null)
					_resolvedInfo = new PageResolvedInfo(_resolvedPage);
				return _resolvedInfo;
			}
		}

		public C1PageSettings PageSettings
		{
			get { return _pageSettings; }
		}

		public int PageNo
		{
			get { return _pageNo; }
			// Notifies the document only when the value actually changes and the page belongs to a
			// document; PageCount behaves the same way.
			set
			{
				if (_pageNo == value)
					return;
				_pageNo = value;
				if (Document != null)
					Document.OnPageChangedInt(this);
			}
		}

		public int PageCount
		{
			get { return _pageCount; }
			set
			{
				if (_pageCount == value)
					return;
				_pageCount = value;
				if (Document != null)
					Document.OnPageChangedInt(this);
			}
		}

		public C1PrintDocument Document
		{
			get
			{
				if (_owner != null)
					return _owner.Document;
				return null;
			}
		}

		public bool HasFragments
		{
			// False for both a null and an empty collection.
			get { return _fragments != null && _fragments.Count > 0; }
		}

		public RenderFragmentCollection Fragments
		{
			get
			{
				// Reading Fragments on an empty page allocates a collection, but HasFragments
				// stays false.
				if (_fragments == null)
					_fragments = new RenderFragmentCollection(this);
				return _fragments;
			}
		}

		public int Index
		{
			get
			{
				if (_owner != null)
					return _owner.IndexOf(this);
				return -1;
			}
		}

		/// <summary>
		/// True unless some top-level fragment belongs to the document body, so a page holding only
		/// non-body fragments counts as empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				if (!HasFragments)
					return true;
				foreach (RenderFragment rf in _fragments)
				{
					if (rf.RenderObject.DocumentPart == Document.Body)
						return false;
				}
				return true;
			}
		}
		#endregion

		#region IOwnedCollectionItem Members
		object IOwnedCollectionItem.Owner
		{
			get { return _owner; }
			set { _owner = (C1PageCollection)value; }
		}
		#endregion

		#region ICollectionOwner Members
		void ICollectionOwner.OnClear(object sender)
		{
		}

		void ICollectionOwner.OnClearComplete(object sender)
		{
		}

		void ICollectionOwner.OnInsert(object sender, int index, object item)
		{
		}

		/// <summary>
		/// Only completed inserts, removals and sets on this page's own fragment collection notify
		/// the document; the pre-change hooks do nothing.
		/// </summary>
		void ICollectionOwner.OnInsertComplete(object sender, int index, object item)
		{
			if (sender == _fragments && Document != null)
				Document.OnPageChangedInt(this);
		}

		void ICollectionOwner.OnRemove(object sender, int index, object item)
		{
		}

		void ICollectionOwner.OnRemoveComplete(object sender, int index, object item)
		{
			if (sender == _fragments && Document != null)
				Document.OnPageChangedInt(this);
		}

		void ICollectionOwner.OnSet(object sender, int index, object oldValue, object newValue)
		{
		}

		void ICollectionOwner.OnSetComplete(object sender, int index, object oldValue, object newValue)
		{
			if (sender == _fragments && Document != null)
				Document.OnPageChangedInt(this);
		}
		#endregion

		#region IDocumentLocation Members
		C1Page IDocumentLocation.Page
		{
			get
			{
				// The IDocumentLocation Page and Location members throw until Resolve has created
				// the resolved page.
				if (_resolvedPage == null)
					throw new Exception(Strings.Page.Errors.PageIsNotResolved);
				return this;
			}
		}

		RectangleD IDocumentLocation.Location
		{
			get
			{
				if (_resolvedPage == null)
					throw new Exception(Strings.Page.Errors.PageIsNotResolved);
				return _resolvedPage.Bounds;
			}
		}

		string IDocumentLocation.Description
		{
			get { return string.Format(Strings.DocumentLocation.Page, Index); }
		}

		UnitTypeEnum IDocumentLocation.LocationUnit
		{
			get { return Document.ResolvedUnit; }
		}

		float IDocumentLocation.LocationDpi
		{
			get { return Document.CreationDpi; }
		}
		#endregion

		#region IScriptContext Members
		C1PrintDocument C1.FenleVel.Scripting.IScriptContext.Document
		{
			get { return Document; }
		}

		bool C1.FenleVel.Scripting.IScriptContext.SubstituteDependedValues
		{
			// True until ResolvedInfo is first read after resolving.
			get { return _resolvedInfo == null; }
		}

		C1Page C1.FenleVel.Scripting.IScriptContext.Page
		{
			get { return this; }
		}

		C1.FenleVel.DataBinding.C1DataBinding C1.FenleVel.Scripting.IScriptContext.GetActiveDataBinding()
		{
			return null;
		}

		C1Hyperlink C1.FenleVel.Scripting.IScriptContext.Hyperlink
		{
			get { return null; }
		}
		#endregion

		#region Nested types
		private class TabOrderComparer : IComparer
		{
			public static TabOrderComparer Instance = new TabOrderComparer();

			/// <summary>
			/// When FC.EQ treats the tops as equal, order by X; otherwise by Y. For example,
			/// (50,10) against (20,10) gives +1, so (20,10) comes first. Math.Sign avoids casting
			/// double differences to int.
			/// </summary>
			int IComparer.Compare(object x, object y)
			{
				RenderInputFragment fx = (RenderInputFragment)x;
				RenderInputFragment fy = (RenderInputFragment)y;
				if (fx.FC.EQ(fx.InnerBoundsOnPage.Y, fy.InnerBoundsOnPage.Y))
					return Math.Sign(fx.InnerBoundsOnPage.X - fy.InnerBoundsOnPage.X);
				return Math.Sign(fx.InnerBoundsOnPage.Y - fy.InnerBoundsOnPage.Y);
			}
		}
		#endregion
	}
}
