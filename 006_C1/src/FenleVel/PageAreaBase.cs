using System;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Base class of the areas of a page (the page itself, its header, body, footer and columns):
	/// a rectangle in the coordinates of the page.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class PageAreaBase
	{
		[XmlAttribute("Bounds")]
		private RectangleD _bounds;

		internal PageAreaBase()
		{ }

		/// <summary>
		/// Gets the C1Page this area belongs to.
		/// </summary>
		public abstract C1Page Page
		{
			get;
		}

		/// <summary>
		/// Gets the document of the page.
		/// </summary>
		public C1PrintDocument Document
		{
			get { return Page.Document; }
		}

		/// <summary>
		/// Gets the bounds of the area, in page coordinates.
		/// </summary>
		public RectangleD Bounds
		{
			get { return _bounds; }
		}

		internal void SetBounds(double left, double top, double width, double height)
		{
			_bounds = new RectangleD(left, top, width, height);
		}

		/// <summary>
		/// Drops what was cached while the document was being generated.
		/// </summary>
		internal void ClearTemporaryInfo()
		{
			InternalClearTemporaryInfo();
		}

		/// <summary>
		/// Drops the cached information of the derived area; the base area caches nothing.
		/// </summary>
		internal virtual void InternalClearTemporaryInfo()
		{
		}
	}

	/// <summary>
	/// Represents an area of an origin page
	/// that is to be copied or positioned onto a page.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class PageArea : PageAreaBase
	{
		internal PageArea()
		{ }

		/// <summary>
		/// Gets the number of columns the area contains.
		/// </summary>
		public virtual int ColumnCount
		{
			// The base area has no columns; subclasses with columns override both members.
			get { return 0; }
		}

		/// <summary>
		/// Gets the Column with the specified column number.
		/// </summary>
		public virtual PageColumn this[int index]
		{
			get { throw new ArgumentException("index"); }
		}
	}

	/// <summary>
	/// Represents an area of an origin page
	/// that is to be copied or positioned onto a page.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ChildPageArea : PageArea
	{
		[C1ParentReference]
		private PageArea _parent;

		internal ChildPageArea() 
		{ }

		/// <summary>
		/// Initializes a new instance of the ChildPageArea class.
		/// </summary>
		/// <param name="parent">The parent on which this ChildPageArea is based.</param>
		public ChildPageArea(PageArea parent)
		{
			_parent = parent;
		}

		/// <summary>
		/// Gets a reference to the ResolvedPage on which this ChildPageArea is based.
		/// </summary>
		public ResolvedPage ResolvedPage
		{
			// Walks up through nested child areas until a ResolvedPage is found; returns null if
			// the chain ends at another kind of area.
			get
			{
				ResolvedPage page = _parent as ResolvedPage;
				if (page != null)
					return page;
				ChildPageArea area = _parent as ChildPageArea;
				if (area == null)
					return null;
				return area.ResolvedPage;
			}
		}

		/// <summary>
		/// Gets a reference to the C1Page this ChildPageArea is based on.
		/// </summary>
		public override C1Page Page
		{
			// Throws if no ResolvedPage is found up the parent chain.
			get { return ResolvedPage.Page; }
		}

		/// <summary>
		/// Gets the parent PageArea of this ChildPageArea.
		/// </summary>
		public PageArea Parent
		{
			get { return _parent; }
		}
	}
}
