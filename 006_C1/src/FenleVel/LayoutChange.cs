using System;
using System.Drawing.Printing;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
    #region ** LayoutChangeBase

	/// <summary>
	/// The LayoutChangeBase class is abstract base for LayoutChangeXxx classes.
    /// Those classes can be used to change layout of a subreport after database
    /// fetch (for example to display the report column-wise).
	/// </summary>
    [C1ClassSerialization(true)]
	public abstract class LayoutChangeBase : ICloneable
	{
        /// <summary>
        /// Hook for subclasses that need the owning document; the base keeps nothing.
        /// </summary>
        internal virtual void SetDocument(C1PrintDocument doc)
        {}

        /// <summary>
        /// Subclasses add any fonts they use to the collected set; the base uses none.
        /// </summary>
        internal virtual void GetFonts(C1PrintDocument.UniqueFonts fonts)
        {}

        /// <summary>
        /// Copies the contents from another object.
        /// </summary>
        /// <param name="source">The object to copy from.</param>
        public virtual void AssignFrom(LayoutChangeBase source)
        { }

        /// <summary>
        /// Creates a copy of this object.
        /// </summary>
        /// <returns>A copy of this object.</returns>
        public LayoutChangeBase Clone()
        {
            // Looks up a parameterless constructor of the runtime type, public or not, so every
            // subclass clones as its own type; a subclass without one leaves ctor null and the
            // Invoke below fails.
            ConstructorInfo ctor = GetType().GetConstructor(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Utils.EmptyTypeArray, null);

            // The fresh instance carries only default state; everything copied from the source
            // must come through AssignFrom, so subclasses with fields must override it.
            LayoutChangeBase obj = (LayoutChangeBase)ctor.Invoke(null);
            obj.AssignFrom(this);
            return obj;
        }

        #region ** ICloneable interface
        /// <summary>
        /// Explicit interface member so the public Clone can return the typed LayoutChangeBase.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        /// <summary>
        /// Subclasses drop any cached layout fragments here; the base has none to clear.
        /// </summary>
        internal virtual void ClearFragments()
        {}
    }
    #endregion

    #region ** LayoutChangeNewPage

    /// <summary>
    /// The LayoutChangeNewPage class causes an object it is attached to to
    /// start from a new page, optionally with a new page layout.
    /// </summary>
    public class LayoutChangeNewPage : LayoutChangeBase
    {
        [XmlElement("PageLayout")]
        [C1TypeSerialization(C1TypeSerializationEnum.None)]
        private PageLayout _pageLayout;
        [XmlAttribute("Nested")]
        private bool _nested;
        [XmlAttribute("Direction")]
        private PageDirectionEnum _direction = PageDirectionEnum.Default;
        private C1PrintDocument _document;

        /// <summary>
        /// Initializes a new instance of the LayoutChangeNewPage class.
        /// </summary>
        public LayoutChangeNewPage()
        {
        }

        /// <summary>
        /// Initializes a new instance of the LayoutChangeNewPage class
        /// with the page layout used by the new page.
        /// </summary>
        /// <param name="pageLayout">The page layout of the new page.</param>
        public LayoutChangeNewPage(PageLayout pageLayout)
        {
            PageLayout = pageLayout;
        }

        /// <summary>
        /// Returns true if a page break in the given direction goes down (a new page below),
        /// false if it goes to the right. The default direction follows the stacking of the
        /// container: left-to-right blocks break to the right, everything else down.
        /// </summary>
        internal static bool IsVerticalPage(PageDirectionEnum direction, StackingRulesEnum stacking)
        {
            switch (direction)
            {
                case PageDirectionEnum.Vertical:
                    return true;
                case PageDirectionEnum.Horizontal:
                    return false;
                default:
                    return stacking != StackingRulesEnum.BlockLeftToRight;
            }
        }

        internal override void SetDocument(C1PrintDocument doc)
        {
            _document = doc;
            if (_pageLayout != null)
                _pageLayout.SetDocument(doc);
        }

        internal override void GetFonts(C1PrintDocument.UniqueFonts fonts)
        {
            if (_pageLayout != null)
                fonts.AddPageLayout(_pageLayout);
        }

        internal override void ClearFragments()
        {
            if (_pageLayout != null)
                _pageLayout.ClearFragments();
        }

        /// <summary>
        /// Copies the contents from another object.
        /// </summary>
        /// <param name="source">The object to copy from.</param>
        public override void AssignFrom(LayoutChangeBase source)
        {
            LayoutChangeNewPage src = source as LayoutChangeNewPage;
            if (src == null)
                return;
            PageLayout = src._pageLayout == null ? null : src._pageLayout.Clone(false);
            _nested = src._nested;
            _direction = src._direction;
        }

        /// <summary>
        /// Gets or sets the page layout of the new page, or null to keep the current layout.
        /// </summary>
        public PageLayout PageLayout
        {
            get { return _pageLayout; }
            set
            {
                _pageLayout = value;
                if (_pageLayout != null && _document != null)
                    _pageLayout.SetDocument(_document);
            }
        }

        /// <summary>
        /// Gets or sets whether the page layout applies only to the object: when true, the layout
        /// in effect before the object is restored after it (with a new page).
        /// </summary>
        public bool Nested
        {
            get { return _nested; }
            set { _nested = value; }
        }

        /// <summary>
        /// Gets or sets the direction in which the new page is added.
        /// </summary>
        public PageDirectionEnum Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }
    }
    #endregion

    #region ** LayoutChangeNoBreak

    /// <summary>
    /// The LayoutChangeNoBreak class changes the page layout of the pages that follow
    /// without starting a new page.
    /// </summary>
    public class LayoutChangeNoBreak : LayoutChangeBase
    {
        [XmlElement("PageLayout")]
        [C1TypeSerialization(C1TypeSerializationEnum.None)]
        private PageLayout _pageLayout;
        private C1PrintDocument _document;

        /// <summary>
        /// Initializes a new instance of the LayoutChangeNoBreak class.
        /// </summary>
        public LayoutChangeNoBreak()
        {
        }

        internal override void SetDocument(C1PrintDocument doc)
        {
            _document = doc;
            if (_pageLayout != null)
                _pageLayout.SetDocument(doc);
        }

        internal override void GetFonts(C1PrintDocument.UniqueFonts fonts)
        {
            if (_pageLayout != null)
                fonts.AddPageLayout(_pageLayout);
        }

        internal override void ClearFragments()
        {
            if (_pageLayout != null)
                _pageLayout.ClearFragments();
        }

        /// <summary>
        /// Copies the contents from another object.
        /// </summary>
        /// <param name="source">The object to copy from.</param>
        public override void AssignFrom(LayoutChangeBase source)
        {
            LayoutChangeNoBreak src = source as LayoutChangeNoBreak;
            if (src == null)
                return;
            PageLayout = src._pageLayout == null ? null : src._pageLayout.Clone(false);
        }

        /// <summary>
        /// Gets or sets the page layout used from the next page on.
        /// </summary>
        public PageLayout PageLayout
        {
            get { return _pageLayout; }
            set
            {
                _pageLayout = value;
                if (_pageLayout != null && _document != null)
                    _pageLayout.SetDocument(_document);
            }
        }
    }
    #endregion

    #region ** LayoutChangeNewColumn

    /// <summary>
    /// The LayoutChangeNewColumn class causes an object it is attached to to
    /// start from a new column.
    /// </summary>
    public class LayoutChangeNewColumn : LayoutChangeBase
    {

    }
    #endregion

    #region ** LayoutChangeNewLine

    /// <summary>
    /// The LayoutChangeNewLine class causes an object it is attached to to
    /// start from a new line.
    /// </summary>
    public class LayoutChangeNewLine : LayoutChangeBase
    {

    }
    #endregion 

}
