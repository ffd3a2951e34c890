/*
 * Holds the page layouts of one C1PrintDocument: a Default layout plus optional FirstPage,
 * LastPage, EvenPages and OddPages layouts, with flags for headers and footers on the first and
 * last pages and for an empty last page. Every layout setter first runs CheckPageLayout, then
 * detaches the old layout from the owner and attaches the new one through SetDocument. A layout is
 * rejected if its header, footer, overlay or watermark belongs to another document, or is the same
 * object as a part of a layout in another slot. The indexer maps a PageLayoutKindEnum to its slot,
 * and the nested enumerator walks the slots through it. GetRenderObjectCount and
 * ClearGeneratedInfo go over the same five slots and skip the empty ones.
 */
using System;
using System.ComponentModel;
using C1.FenleVel.Design;
using System.Xml.Serialization;
using System.Collections;
using C1.FenleVel.Serialization;
using System.Windows.Forms;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents the page layouts of the <see cref="C1PrintDocument">C1PrintDocument</see>.
	/// </summary>
	[C1ClassSerialization(true)]	
	public class DocumentPageLayouts : IEnumerable
	{
		#region Defaults
		/// <summary>
		/// These constants serve three purposes: they are the field initializers, the values named
		/// in the DefaultValue attributes, and the values Clear restores, so changing one changes
		/// all three.
		/// </summary>
		internal const bool c_DefPrintHeaderOnLastPage = true;
		internal const bool c_DefPrintFooterOnLastPage = true;
		internal const bool c_DefPrintFooterOnFirstPage = true;
		internal const bool c_DefPrintHeaderOnFirstPage = true;
		internal const bool c_DefSuppressEmptyLastPage = false;
		#endregion

		#region Private variables
		private C1PrintDocument _owner = null;
		private bool _printFooterOnFirstPage = DocumentPageLayouts.c_DefPrintFooterOnFirstPage;
		private bool _printHeaderOnFirstPage = DocumentPageLayouts.c_DefPrintHeaderOnFirstPage;
		private bool _printFooterOnLastPage = DocumentPageLayouts.c_DefPrintFooterOnLastPage;
		private bool _printHeaderOnLastPage = DocumentPageLayouts.c_DefPrintHeaderOnLastPage;
		/// <summary>
		/// Has no initializer; C# starts it at false, which matches c_DefSuppressEmptyLastPage.
		/// </summary>
		private bool _suppressEmptyLastPage;

		/// <summary>
		/// Slot fields. Code in this class assigns them through the property setters, apart from
		/// Clear, which nulls the first four directly.
		/// </summary>
		private PageLayout _firstPage;
		private PageLayout _evenPages;
		private PageLayout _oddPages;
		private PageLayout _lastPage;
		private PageLayout _default;

		#endregion //Private variables

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentPageLayouts"/> class.
		/// </summary>		
		public DocumentPageLayouts(C1PrintDocument owner)
		{
			// _owner must be set before the property assignments below, because each setter
			// compares parts with _owner and passes it to SetDocument.
			_owner = owner;
			
			// For null, CheckPageLayout returns at once, and the field is still null, so no
			// SetDocument call happens.
			FirstPage = null;
			EvenPages = null;
			OddPages = null;
			LastPage = null;
			// Going through the Default setter gives the new layout default page settings if it
			// has none and attaches it to the owner.
			Default = new PageLayout();
		}
		#endregion //Constructor

		#region Checkers
		/// <summary>
		/// Throws ArgumentException when the layout about to go into slot kind would share a render
		/// object with another document or with another slot; null passes.
		/// </summary>
		private void CheckPageLayout(PageLayout pageLayout, PageLayoutKindEnum kind)
		{
			if (pageLayout == null) return;

			// A part with no document yet, or already in _owner, is accepted; only a part of some
			// other document is refused.
			if (pageLayout.PageHeader != null && pageLayout.PageHeader.Document != null
				&& pageLayout.PageHeader.Document != _owner)
				throw new ArgumentException(Strings.PageLayout.Errors.ObjectAlreadyAddedToDocument);
			if (pageLayout.PageFooter != null && pageLayout.PageFooter.Document != null
				&& pageLayout.PageFooter.Document != _owner)
				throw new ArgumentException(Strings.PageLayout.Errors.ObjectAlreadyAddedToDocument);
			if (pageLayout.Overlay != null && pageLayout.Overlay.Document != null
				&& pageLayout.Overlay.Document != _owner)
				throw new ArgumentException(Strings.PageLayout.Errors.ObjectAlreadyAddedToDocument);
			if (pageLayout.Watermark != null && pageLayout.Watermark.Document != null
				&& pageLayout.Watermark.Document != _owner)
				throw new ArgumentException(Strings.PageLayout.Errors.ObjectAlreadyAddedToDocument);

			
			// Goes over every enum value, including None; the indexer returns null for any kind it
			// does not map, so that pass is skipped.
			foreach (PageLayoutKindEnum val in Enum.GetValues(typeof(PageLayoutKindEnum)))
			{
				// The slot being replaced is skipped, so putting a layout back into its own slot
				// does not collide with itself.
				if (val == kind) continue;

				PageLayout pageLayout1 = this[val];
				if (pageLayout1 == null) continue;

				// For each non-null part, all four parts of the other layout are compared by
				// reference. Example: if Default.PageHeader is H and the new FirstPage layout uses
				// H as its Watermark, the Watermark check throws.
				if (pageLayout.PageHeader != null)
				{
					if (pageLayout.PageHeader == pageLayout1.PageHeader ||
						pageLayout.PageHeader == pageLayout1.PageFooter ||
						pageLayout.PageHeader == pageLayout1.Overlay ||
						pageLayout.PageHeader == pageLayout1.Watermark)
						throw new ArgumentException(Strings.PageLayout.Errors.ObjectAlreadyAddedToDocument);
				}
				if (pageLayout.PageFooter != null)
				{
					if (pageLayout.PageFooter == pageLayout1.PageHeader ||
						pageLayout.PageFooter == pageLayout1.PageFooter ||
						pageLayout.PageFooter == pageLayout1.Overlay ||
						pageLayout.PageFooter == pageLayout1.Watermark)
						throw new ArgumentException(Strings.PageLayout.Errors.ObjectAlreadyAddedToDocument);
				}
				if (pageLayout.Overlay != null)
				{
					if (pageLayout.Overlay == pageLayout1.PageHeader ||
						pageLayout.Overlay == pageLayout1.PageFooter ||
						pageLayout.Overlay == pageLayout1.Overlay ||
						pageLayout.Overlay == pageLayout1.Watermark)
						throw new ArgumentException(Strings.PageLayout.Errors.ObjectAlreadyAddedToDocument);
				}
				if (pageLayout.Watermark != null)
				{
					if (pageLayout.Watermark == pageLayout1.PageHeader ||
						pageLayout.Watermark == pageLayout1.PageFooter ||
						pageLayout.Watermark == pageLayout1.Overlay ||
						pageLayout.Watermark == pageLayout1.Watermark)
						throw new ArgumentException(Strings.PageLayout.Errors.ObjectAlreadyAddedToDocument);
				}
			}
		}
		#endregion //Checkers

		#region Internal


		/// <summary>
		/// Sums GetOwnedObjectCount over the non-null slots; with all slots empty it returns 0.
		/// Example: a Default of 2 objects and a FirstPage of 1 gives 3.
		/// </summary>
		internal int GetRenderObjectCount()
		{
			int count = 0;
			if (_firstPage != null)
				count += _firstPage.GetOwnedObjectCount();
			if (_evenPages != null)
				count += _evenPages.GetOwnedObjectCount();
			if (_oddPages != null)
				count += _oddPages.GetOwnedObjectCount();
			if (_default != null)
				count += _default.GetOwnedObjectCount();
			if (_lastPage != null)
				count += _lastPage.GetOwnedObjectCount();
			return count;
		}
		#endregion //Internal

		#region Public
		/// <summary>
		/// Removes all layouts.
		/// </summary>
		public void Clear()
		{
			// Restores each flag to its constant default, including SuppressEmptyLastPage.
			_printFooterOnFirstPage = DocumentPageLayouts.c_DefPrintFooterOnFirstPage;
			_printHeaderOnFirstPage = DocumentPageLayouts.c_DefPrintHeaderOnFirstPage;
			_printFooterOnLastPage = DocumentPageLayouts.c_DefPrintFooterOnLastPage;
			_printHeaderOnLastPage = DocumentPageLayouts.c_DefPrintHeaderOnLastPage;
			_suppressEmptyLastPage = DocumentPageLayouts.c_DefSuppressEmptyLastPage;

			_firstPage = null;
			_evenPages = null;
			_oddPages = null;
			_lastPage = null;
			// The Default setter detaches the old default before a fresh one with default page
			// settings is attached.
			Default = new PageLayout();
		}

		/// <summary>
		/// Gets the <see cref="C1PrintDocument">C1PrintDocument</see> object.
		/// </summary>
		public C1PrintDocument Owner { get { return _owner; } }

		/// <summary>
		/// Gets the <see cref="PageLayout">PageLayout</see> object by specified indexer.
		/// </summary>
		/// <param name="kind">The kind of indexer.</param>
		/// <value><see cref="PageLayout">PageLayout</see> object such <paramref name="kind">kind</paramref></value>
		/// <remarks>
		/// Returns the corresponding layout object depending on the kind passed as an argument to the method. 
		/// Returns null if no corresponding layouts object defined.
		/// </remarks>		
		public PageLayout this[PageLayoutKindEnum kind]
		{
			get { 
				// Any kind not listed here, such as None, falls through to null.
				switch(kind)
				{
					case PageLayoutKindEnum.Default:
						return _default;
					case PageLayoutKindEnum.EvenPages:
						return _evenPages;
					case PageLayoutKindEnum.FirstPage:
						return _firstPage;
					case PageLayoutKindEnum.LastPage:						
						return _lastPage;
					case PageLayoutKindEnum.OddPages:
						return _oddPages;
				}
				return null;
			}			
		}

		/// <summary>
		/// Gets or sets FirstPage <see cref="PageLayout">PageLayout</see> object. 
		/// </summary>    
		[TypeConverter(typeof(ExpandableObjectConverter))]
        [Editor(typeof(C1.FenleVel.Design.PageLayoutEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DefaultValue(null)]
        [C1OpenXmlSerialization("documentpagelayouts/firstpage.xml")]
		public PageLayout FirstPage
		{
			get 
            { 
                return _firstPage; 
            }
			set 
            {
				// The check runs before anything changes, so if it throws, the current layout
				// stays in place and stays attached.
				CheckPageLayout(value, PageLayoutKindEnum.FirstPage);

				// The outgoing layout is detached from the document before the slot is
				// overwritten.
				if (_firstPage!=null) _firstPage.SetDocument(null);
				_firstPage = value;
				if (_firstPage!=null) _firstPage.SetDocument(_owner);
			}			
		}
		
		/// <summary>
		/// Gets or sets LastPage <see cref="PageLayout">PageLayout</see> object. 
		/// </summary>  
		[TypeConverter(typeof(ExpandableObjectConverter))]
        [Editor(typeof(C1.FenleVel.Design.PageLayoutEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DefaultValue(null)]
        [C1OpenXmlSerialization("documentpagelayouts/lastpage.xml")]
		public PageLayout LastPage
		{
			get 
            { 
                return _lastPage; 
            }
			set 
            {
				// Same check, detach, then attach sequence as FirstPage.
				CheckPageLayout(value, PageLayoutKindEnum.LastPage);

				if (_lastPage!=null) _lastPage.SetDocument(null);
				_lastPage = value;
				if (_lastPage!=null) _lastPage.SetDocument(_owner);
			}			
		}
		
		/// <summary>
		/// Gets or sets EvenPages <see cref="PageLayout">PageLayout</see> object.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
        [System.ComponentModel.DefaultValue(null)]
        [Editor(typeof(C1.FenleVel.Design.PageLayoutEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [C1OpenXmlSerialization("documentpagelayouts/evenpages.xml")]
        public PageLayout EvenPages
		{
			get 
            { 
                return _evenPages; 
            }
			set 
            {
				// Same check, detach, then attach sequence as FirstPage.
				CheckPageLayout(value, PageLayoutKindEnum.EvenPages);

				if (_evenPages!=null) _evenPages.SetDocument(null);
				_evenPages = value;
				if (_evenPages!=null) _evenPages.SetDocument(_owner);
			}			
		}
		
		/// <summary>
		/// Gets or sets OddPages <see cref="PageLayout">PageLayout</see> object. 
		/// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Editor(typeof(C1.FenleVel.Design.PageLayoutEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DefaultValue(null)]
        [C1OpenXmlSerialization("documentpagelayouts/oddpages.xml")]
		public PageLayout OddPages
		{
			get 
            { 
                return _oddPages; 
            }
			set 
            {
				// Same check, detach, then attach sequence as FirstPage.
				CheckPageLayout(value, PageLayoutKindEnum.OddPages);

				if (_oddPages!=null) _oddPages.SetDocument(null);
				_oddPages = value;
				if (_oddPages!=null) _oddPages.SetDocument(_owner);
			}			
		}
		
		/// <summary>
		/// Gets or sets Default <see cref="PageLayout">PageLayout</see> object. 
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(typeof(C1.FenleVel.Design.PageLayoutEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [System.ComponentModel.DefaultValue(null)]
        [C1OpenXmlSerialization("documentpagelayouts/default.xml")]
		public PageLayout Default
		{
			get 
            { 
                return _default; 
            }
			set 
            {
				// Null is accepted here, so Default can be left empty, and the indexer and
				// enumerator then find no default layout.
				CheckPageLayout(value, PageLayoutKindEnum.Default);

				if (_default!=null) _default.SetDocument(null);
				_default = value;
				if (_default!=null) 
				{				
					// A default layout always carries page settings once assigned; missing ones
					// are filled from C1PageSettings.CreateDefaultPageSettings before it is
					// attached.
					if (_default.PageSettings == null) 
						_default.PageSettings = C1PageSettings.CreateDefaultPageSettings();
					_default.SetDocument(_owner);
				}
			}			
		}

		/// <summary>
		/// Indicates whether to print header on first page or not.
		/// </summary>		
		/// <remarks>PrintHeaderOnFirstPage is True by default.</remarks>
        [System.Xml.Serialization.XmlAttribute("PrintHeaderOnFirstPage")]
		[DefaultValue(DocumentPageLayouts.c_DefPrintHeaderOnFirstPage)]
		public bool PrintHeaderOnFirstPage
		{
			get 
            { 
                return _printHeaderOnFirstPage; 
            }
			set 
            { 
                _printHeaderOnFirstPage = value; 
            }
		}

		/// <summary>
		/// Indicates whether to print footer on first page or not.
		/// </summary>		
		/// <remarks>PrintFooterOnFirstPage is True by default.</remarks>
        [System.Xml.Serialization.XmlAttribute("PrintFooterOnFirstPage")]
		[DefaultValue(DocumentPageLayouts.c_DefPrintFooterOnFirstPage)]
		public bool PrintFooterOnFirstPage
		{
			get 
            { 
                return _printFooterOnFirstPage;
            }
			set 
            { 
                _printFooterOnFirstPage = value; 
            }
		}

		/// <summary>
		/// Indicates whether to print header on last page or not.
		/// </summary>
		/// <remarks>PrintHeaderOnLastPage is True by default.</remarks>
        [System.Xml.Serialization.XmlAttribute("PrintHeaderOnLastPage")]
		[DefaultValue(DocumentPageLayouts.c_DefPrintHeaderOnLastPage)]
		public bool PrintHeaderOnLastPage
		{
			get 
            { 
                return _printHeaderOnLastPage; 
            }
			set 
            { 
                _printHeaderOnLastPage = value; 
            }
		}

		/// <summary>
		/// Indicates whether to print footer on last page or not.
		/// </summary>
		/// <remarks>PrintFooterOnLastPage is True by default.</remarks>
        [System.Xml.Serialization.XmlAttribute("PrintFooterOnLastPage")]
		[DefaultValue(DocumentPageLayouts.c_DefPrintFooterOnLastPage)]
		public bool PrintFooterOnLastPage
		{
			get 
            { 
                return _printFooterOnLastPage; 
            }
			set 
            { 
                _printFooterOnLastPage = value; 
            }
		}

		/// <summary>
		/// Indicates whether to print last page if it is empty or not.
		/// </summary>
		/// <remarks>SuppressEmptyLastPage is False by default. If this property is True and the last page appeared
		/// to be empty, it won't be printed.
		/// </remarks>
        [System.Xml.Serialization.XmlAttribute("SuppressEmptyLastPage")]
		[DefaultValue(DocumentPageLayouts.c_DefSuppressEmptyLastPage)]
		public bool SuppressEmptyLastPage
		{
			get 
            { 
                return _suppressEmptyLastPage; 
            }
			set 
            { 
                _suppressEmptyLastPage = value; 
            }
		}

		#endregion //Public

		#region IEnumerable Members

		/// <summary>
		/// Each call returns a new Enumerator over the live slots, so changes to the slots show up
		/// while enumerating.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new Enumerator(this);
		}

		#endregion //IEnumerable Members

		#region Enumerator class

		/// <summary>
		/// Moves through the kinds by integer value and yields only the slots that hold a layout.
		/// It depends on OddPages being the highest kind it needs to visit.
		/// </summary>
		class Enumerator : IEnumerator
		{
			/// <summary>
			/// Starts at the enum's zero value when created, since the constructor does not call
			/// Reset.
			/// </summary>
			public PageLayoutKindEnum CurrentKind;
			
			public DocumentPageLayouts DocumentPageLayouts;

			public Enumerator(DocumentPageLayouts documentPageLayouts)
			{
				DocumentPageLayouts = documentPageLayouts;
			}

			#region Private

			/// <summary>
			/// Steps kind forward one value at a time until it reaches a non-null slot or OddPages,
			/// and returns that slot's layout. It returns null when kind is already OddPages, or
			/// when OddPages is reached and holds no layout.
			/// </summary>
			private PageLayout GetNext(ref PageLayoutKindEnum kind)
			{
				if (kind == PageLayoutKindEnum.OddPages)
					return null;

				PageLayout pageLayout = null;
				while(true)
				{
					// Cast arithmetic relies on the enum values being consecutive integers up to
					// OddPages. A kind the indexer does not map yields null here and is stepped
					// over.
					kind = (PageLayoutKindEnum)((int)kind + 1);
                    PageLayout layout = DocumentPageLayouts[kind];
					pageLayout = layout;
                    // OddPages ends the scan even when its slot is empty, so the loop cannot run
                    // past the last kind.
                    if (layout != null || kind == PageLayoutKindEnum.OddPages)
						break;
				}

				return pageLayout;
			}
			#endregion //Private
			
			#region IEnumerator Members

			public object Current
			{
				// Reads the slot live through the indexer, so it reflects the layout held now
				// rather than when MoveNext ran.
				get { return DocumentPageLayouts[CurrentKind]; }
			}

			public bool MoveNext()
			{
				// Enumeration ends when GetNext returns null. This happens once OddPages has been
				// passed, or when the scan reaches an empty OddPages slot.
				return GetNext(ref CurrentKind) != null;
			}

			public void Reset()
			{
				// Starts from None and runs GetNext once, so CurrentKind lands on the first kind
				// after None that holds a layout, or on OddPages.
				CurrentKind = PageLayoutKindEnum.None;
				GetNext(ref CurrentKind);
			}

			#endregion //IEnumerator Members
		}
		#endregion //Enumerator class

		/// <summary>
		/// Passes both flags on to every render object of all five slots, with Default handled
		/// first.
		/// </summary>
		internal void ClearGeneratedInfo(bool clearCopies, bool clearCalculatedValues)
		{
			ClearGeneratedInfo(_default, clearCopies, clearCalculatedValues);
			ClearGeneratedInfo(_firstPage, clearCopies, clearCalculatedValues);
			ClearGeneratedInfo(_evenPages, clearCopies, clearCalculatedValues);
			ClearGeneratedInfo(_oddPages, clearCopies, clearCalculatedValues);
			ClearGeneratedInfo(_lastPage, clearCopies, clearCalculatedValues);
		}
		/// <summary>
		/// Skips a null layout and each null part. Otherwise it calls ClearGeneratedInfo on the
		/// header, footer, overlay and watermark in that order.
		/// </summary>
		void ClearGeneratedInfo(PageLayout pageLayout, bool clearCopies, bool clearCalculatedValues)
		{
			if (pageLayout != null)
			{
				if (pageLayout.PageHeader != null)
					pageLayout.PageHeader.ClearGeneratedInfo(clearCopies, clearCalculatedValues);
				if (pageLayout.PageFooter != null)
					pageLayout.PageFooter.ClearGeneratedInfo(clearCopies, clearCalculatedValues);
				if (pageLayout.Overlay != null)
					pageLayout.Overlay.ClearGeneratedInfo(clearCopies, clearCalculatedValues);
				if (pageLayout.Watermark != null)
					pageLayout.Watermark.ClearGeneratedInfo(clearCopies, clearCalculatedValues);
			}
		}
	}
}
