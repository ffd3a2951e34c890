using System;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Describes the layout of a page: page settings, page columns, page header and footer,
	/// watermark and overlay. Each of them may be left unset (null, or no columns), in which case
	/// a layout mixed over another one (<see cref="MixWith"/>) keeps the other's value.
	/// </summary>
	[C1ClassSerialization(true)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class PageLayout
	{
		[XmlElement("PageSettings")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private C1PageSettings _pageSettings;
		[XmlElement("Columns")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private PageColumnDefCollection _columns;
		[XmlElement("PageHeader")]
		private RenderObject _pageHeader;
		[XmlElement("PageFooter")]
		private RenderObject _pageFooter;
		[XmlElement("Watermark")]
		private RenderObject _watermark;
		[XmlElement("Overlay")]
		private RenderObject _overlay;
		private C1PrintDocument _document;

		/// <summary>
		/// Initializes a new instance of the <see cref="PageLayout"/> class with nothing set.
		/// </summary>
		public PageLayout()
		{
		}

		#region internal
		/// <summary>
		/// Attaches the layout and its header, footer, watermark and overlay to a document, or
		/// detaches them when doc is null. Each part is owned by the matching document part, which
		/// lays it out on every page.
		/// </summary>
		internal void SetDocument(C1PrintDocument doc)
		{
			_document = doc;
			AttachPart(_pageHeader, doc == null ? null : doc.Header);
			AttachPart(_pageFooter, doc == null ? null : doc.Footer);
			AttachPart(_watermark, doc == null ? null : doc.WaterMark);
			AttachPart(_overlay, doc == null ? null : doc.Overlay);
		}

		private void AttachPart(RenderObject part, DocumentPart documentPart)
		{
			if (part == null)
				return;
			part.SetDocument(_document);
			part.OwnerInt = documentPart;
		}

		/// <summary>
		/// Sets every value that is set in pageLayout over the values of this layout. A null
		/// layout changes nothing.
		/// </summary>
		internal void MixWith(PageLayout pageLayout)
		{
			if (pageLayout == null)
				return;
			if (pageLayout._pageSettings != null)
				PageSettings = pageLayout._pageSettings.Clone();
			if (pageLayout._columns != null && pageLayout._columns.Count > 0)
				CopyColumns(pageLayout._columns);
			if (pageLayout._pageHeader != null)
				PageHeader = pageLayout._pageHeader;
			if (pageLayout._pageFooter != null)
				PageFooter = pageLayout._pageFooter;
			if (pageLayout._watermark != null)
				Watermark = pageLayout._watermark;
			if (pageLayout._overlay != null)
				Overlay = pageLayout._overlay;
		}

		/// <summary>
		/// Makes this layout a copy of source. Page settings and columns are always copied by
		/// value; the header, footer, watermark and overlay are shared with source unless
		/// cloneRenderObjects is true. When setDocument is true the layout is also attached to the
		/// document of source.
		/// </summary>
		internal void AssignFrom(PageLayout source, bool cloneRenderObjects, bool setDocument)
		{
			if (setDocument)
				_document = source._document;
			PageSettings = source._pageSettings == null ? null : source._pageSettings.Clone();
			_columns = null;
			if (source._columns != null && source._columns.Count > 0)
				CopyColumns(source._columns);
			PageHeader = CopyPart(source._pageHeader, cloneRenderObjects);
			PageFooter = CopyPart(source._pageFooter, cloneRenderObjects);
			Watermark = CopyPart(source._watermark, cloneRenderObjects);
			Overlay = CopyPart(source._overlay, cloneRenderObjects);
		}

		private static RenderObject CopyPart(RenderObject part, bool clone)
		{
			if (part == null || !clone)
				return part;
			return (RenderObject)part.Clone();
		}

		private void CopyColumns(PageColumnDefCollection columns)
		{
			_columns = new PageColumnDefCollection();
			foreach (PageColumnDef columnDef in columns)
				_columns.Add((PageColumnDef)columnDef.Clone());
		}

		/// <summary>
		/// Creates a copy of the layout, attached to the same document.
		/// </summary>
		internal PageLayout Clone(bool cloneRenderObjects)
		{
			PageLayout result = new PageLayout();
			result.AssignFrom(this, cloneRenderObjects, true);
			return result;
		}

		/// <summary>
		/// Returns true if the two layouts give the same pages: the same header, footer,
		/// watermark and overlay objects, equal page settings and equal columns.
		/// </summary>
		internal bool Compare(PageLayout other)
		{
			if (other == null)
				return false;
			if (_pageHeader != other._pageHeader || _pageFooter != other._pageFooter ||
				_watermark != other._watermark || _overlay != other._overlay)
				return false;
			if (!C1PageSettings.Compare(_pageSettings, other._pageSettings))
				return false;
			int count = _columns == null ? 0 : _columns.Count;
			int otherCount = other._columns == null ? 0 : other._columns.Count;
			if (count != otherCount)
				return false;
			return count == 0 || _columns.Compare(other._columns);
		}

		/// <summary>
		/// Returns true if this layout holds any value that was taken from pageLayout (a value
		/// that pageLayout sets and this layout has too).
		/// </summary>
		internal bool HasFieldsFrom(PageLayout pageLayout)
		{
			if (pageLayout == null)
				return false;
			if (pageLayout._pageHeader != null && pageLayout._pageHeader == _pageHeader)
				return true;
			if (pageLayout._pageFooter != null && pageLayout._pageFooter == _pageFooter)
				return true;
			if (pageLayout._watermark != null && pageLayout._watermark == _watermark)
				return true;
			if (pageLayout._overlay != null && pageLayout._overlay == _overlay)
				return true;
			if (pageLayout._pageSettings != null && pageLayout._pageSettings.Compare(_pageSettings))
				return true;
			if (pageLayout._columns != null && pageLayout._columns.Count > 0 && _columns != null && _columns.Compare(pageLayout._columns))
				return true;
			return false;
		}

		/// <summary>
		/// Returns the number of render objects the layout holds: each part and everything it owns.
		/// </summary>
		internal int GetOwnedObjectCount()
		{
			int count = 0;
			if (_pageHeader != null)
				count += 1 + _pageHeader.GetOwnedObjectCount();
			if (_pageFooter != null)
				count += 1 + _pageFooter.GetOwnedObjectCount();
			if (_watermark != null)
				count += 1 + _watermark.GetOwnedObjectCount();
			if (_overlay != null)
				count += 1 + _overlay.GetOwnedObjectCount();
			return count;
		}

		/// <summary>
		/// Drops the fragments built for the parts of the layout.
		/// </summary>
		internal void ClearFragments()
		{
			if (_pageHeader != null)
				_pageHeader.ClearFragments();
			if (_pageFooter != null)
				_pageFooter.ClearFragments();
			if (_watermark != null)
				_watermark.ClearFragments();
			if (_overlay != null)
				_overlay.ClearFragments();
		}

		/// <summary>
		/// Unsets every value of the layout.
		/// </summary>
		internal void Clear()
		{
			PageSettings = null;
			_columns = null;
			_pageHeader = null;
			_pageFooter = null;
			_watermark = null;
			_overlay = null;
		}
		#endregion

		#region public properties
		/// <summary>
		/// Gets the document the layout is attached to.
		/// </summary>
		[Browsable(false)]
		public C1PrintDocument Document
		{
			get { return _document; }
		}

		/// <summary>
		/// Gets or sets the page settings, or null to keep those of the layout below.
		/// </summary>
		public C1PageSettings PageSettings
		{
			get { return _pageSettings; }
			set
			{
				if (_pageSettings != null && _pageSettings.PageLayout == this)
					_pageSettings.SetPageLayout(null);
				_pageSettings = value;
				if (_pageSettings != null)
					_pageSettings.SetPageLayout(this);
			}
		}

		/// <summary>
		/// Gets the page column definitions; an empty collection keeps the columns of the layout
		/// below.
		/// </summary>
		public PageColumnDefCollection Columns
		{
			get
			{
				if (_columns == null)
					_columns = new PageColumnDefCollection();
				return _columns;
			}
		}

		/// <summary>
		/// Gets or sets the render object printed at the top of each page.
		/// </summary>
		public RenderObject PageHeader
		{
			get { return _pageHeader; }
			set
			{
				_pageHeader = value;
				if (_document != null)
					AttachPart(_pageHeader, _document.Header);
			}
		}

		/// <summary>
		/// Gets or sets the render object printed at the bottom of each page.
		/// </summary>
		public RenderObject PageFooter
		{
			get { return _pageFooter; }
			set
			{
				_pageFooter = value;
				if (_document != null)
					AttachPart(_pageFooter, _document.Footer);
			}
		}

		/// <summary>
		/// Gets or sets the render object drawn under the content of each page.
		/// </summary>
		public RenderObject Watermark
		{
			get { return _watermark; }
			set
			{
				_watermark = value;
				if (_document != null)
					AttachPart(_watermark, _document.WaterMark);
			}
		}

		/// <summary>
		/// Gets or sets the render object drawn over the content of each page.
		/// </summary>
		public RenderObject Overlay
		{
			get { return _overlay; }
			set
			{
				_overlay = value;
				if (_document != null)
					AttachPart(_overlay, _document.Overlay);
			}
		}
		#endregion
	}
}
