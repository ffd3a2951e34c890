/*
 * Represents one laid-out piece of a render object and carries it through three stages: resolving,
 * splitting and drawing. Resolving starts at ResolveLayout or Resolve, which size children through
 * ResolveChildrenLayout and route each coordinate or size through ResolveLength; results go into
 * the render object's ResolvedInfo, a ResolvingStack kept on the document part catches cyclic
 * references, and PrepareLayout later copies the results into this fragment's bounds and offsets.
 * Splitting has two steps: FindSplitPos checks and adjusts a cut position and fills a SplitParams,
 * including per-child parameters, and Split then moves the content before the cut into a new
 * fragment of the same runtime type while this one keeps the rest. Drawing goes through Draw,
 * which paints shadow, background, content and borders in that order and restores every clip it
 * narrows. Children form a tree through _parent and Children, and every fragment's bounds are
 * relative to its parent's inner area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.ComponentModel;
using C1.FenleVel.DataBinding;
using C1.FenleVel.Scripting;
using C1.FenleVel.Serialization;
using System.Xml.Serialization;

namespace C1.FenleVel
{
    /// <summary>
    /// Абстрактный класс фрагмента контента.
    /// </summary>
    [C1ClassSerialization(true)]
    public abstract class RenderFragment : IDocumentTreeNode, LengthExp.IExecuteContext, IDocumentLocation, IScriptContext
    {
        /// <summary>
        /// Pairs a page area with a numeric value, the same two pieces of information that the
        /// CalcLength family returns through its out parameters.
        /// </summary>
        internal class ResItem
        {
            public PageAreaBase PageArea;
            public double Value;

            /// <summary>
            /// Stores both arguments as given; neither is checked, so a null page area is kept as
            /// null.
            /// </summary>
            public ResItem(PageAreaBase pageArea, double value)
            {
                PageArea = pageArea;
                Value = value;
            }
        }

        //flags
		internal const int c_flgVisible = 1;
        /// <summary>
        /// Bit masks kept in _flags. Each edge bit says this fragment draws that side of its
        /// object's outline; Split clears the bit on the side where a piece was cut off, and
        /// GetRoundBorderParams reads the bits to decide which corners may be rounded.
        /// </summary>
        internal const int c_flgLeftEdge = 2;
        internal const int c_flgTopEdge = 4;
        internal const int c_flgRightEdge = 8;
        internal const int c_flgBottomEdge = 16;
		/// <summary>
		/// The first bit above the ones used here: c_flgBottomEdge is 16, so c_flgMax is 32.
		/// </summary>
		internal const int c_flgMax = c_flgBottomEdge * 2;
        #region data members

        /// <summary>
        /// The object this fragment lays out. Several fragments can share one object, because Split
        /// and Clone hand the same RenderObject to the new instance, and resolved dimensions are
        /// kept on the object's ResolvedInfo rather than on the fragment.
        /// </summary>
        [XmlAttribute("RenderObject")]
        [C1Reference]
        private RenderObject _renderObject;
        /// <summary>
        /// Enclosing fragment, or null for a top-level fragment. Code that resolves coordinates
        /// switches between relative (RelLeft/RelTop) and absolute (Left/Top) dimensions on whether
        /// this is null.
        /// </summary>
        [C1Reference]
        [XmlAttribute("Parent")]
        private RenderFragment _parent;
        /// <summary>
        /// Position and outer size in resolved units. The position is relative to the parent's
        /// inner area, which is why BoundsOnPage adds each ancestor's Bounds.Left + InnerLeft and
        /// Bounds.Top + InnerTop while walking up.
        /// </summary>
        [XmlAttribute("Bounds")]
        private RectangleD _bounds;
        /// <summary>
        /// Page area or column where the fragment was placed. Page, PageIndex, the script context
        /// and the hyperlink code all read it; some of them dereference it without a null check.
        /// </summary>
        [XmlAttribute("PageArea")]
        [C1Reference]
        private PageAreaBase _pageArea;

        /// <summary>
        /// Outermost of the three offset layers. Spacing, then borders, then padding are summed per
        /// side into InnerLeft, InnerTop, InnerRight and InnerBottom.
        /// </summary>
        [XmlAttribute("Spacing")]
		private OffsetsD _spacing = new OffsetsD();
        [XmlAttribute("Borders")]
		private OffsetsD _borders = new OffsetsD();
        [XmlAttribute("Padding")]
		private OffsetsD _padding = new OffsetsD();
        /// <summary>
        /// Extra inset of drawn content inside the inner area. SplitVertContent and
        /// SplitHorzContent make it negative on the cut side, which stretches the drawing rectangle
        /// beyond the visible inner area so each piece shows only its part of the content.
        /// </summary>
        [XmlAttribute("DrawInner")]
		private OffsetsD _drawInner = new OffsetsD();

        /// <summary>
        /// Corner radii in resolved units. PrepareLayout loads them from ResolvedInfo, and
        /// GetRoundBorderParams caps them at half of the drawn inner size before converting them to
        /// pixels.
        /// </summary>
        [XmlAttribute("BorderRadiusX")]
        [DefaultValue(0)]
        private double _borderRadiusX = 0.0;
        [XmlAttribute("BorderRadiusY")]
        [DefaultValue(0)]
        private double _borderRadiusY = 0.0;

        /// <summary>
        /// Holds the c_flg* bits and is changed only through GetFlag and SetFlag.
        /// </summary>
        [XmlAttribute("Flags")]
		private int _flags;

        /// <summary>
        /// Created on first use by the Children getter. HasChildren checks both null and count, so
        /// members that touch _children directly do so only after HasChildren returned true.
        /// </summary>
        [XmlElement("Children")]
        [C1TypeSerialization(C1TypeSerializationEnum.None)]
        [C1CollectionSerialization(false, true)]
        private RenderFragmentCollection _children;
        #endregion

        #region initializing

        /// <summary>
        /// Leaves every reference null and _flags at zero, so a fragment built this way owns no
        /// edge and is not Visible until its fields are assigned.
        /// </summary>
        internal RenderFragment()
        {
        }
        /// <summary>
        /// Создает новый экземпляр класса <see cref="RenderFragment"/>.
        /// </summary>
        /// <param name="ro">Объект содержимого контента.</param>
        internal RenderFragment(RenderObject ro)
        {
            _renderObject = ro;
            // A new fragment owns all four edges: 2 | 4 | 8 | 16 gives 30. The Visible bit (1) is
            // not set here.
            _flags = c_flgLeftEdge | c_flgTopEdge | c_flgRightEdge | c_flgBottomEdge;
        }
        #endregion

        #region ShouldSerialize

        /// <summary>
        /// Each offset block is written only when it holds a nonzero side, so fragments without
        /// spacing, borders, padding or draw-inner offsets carry no such attribute.
        /// </summary>
        protected bool ShouldSerializeSpacing()
        {
            return !_spacing.IsEmpty;
        }

        protected bool ShouldSerializeBorders()
        {
            return !_borders.IsEmpty;
        }

        protected bool ShouldSerializePadding()
        {
            return !_padding.IsEmpty;
        }

        protected bool ShouldSerializeDrawInner()
        {
            return !_drawInner.IsEmpty;
        }
        #endregion

        /// <summary>
        /// Writes one metafile anchor rectangle per anchor of the render object. The rectangle
        /// comes from GetAnchorRect in fragment-local coordinates and is moved to page coordinates
        /// before being converted to pixels.
        /// </summary>
        private void WriteAnchors(Graphics graphics)
        {
            // Returns before touching the Anchors collection when the object has none.
            if (!RenderObject.HasAnchors)
                return;
            RectangleD r;
            bool anchorVisible;
            foreach (C1Anchor an in RenderObject.Anchors)
            {
                // Both locals are passed by ref and an override may leave them untouched, so they
                // are reset for every anchor to keep one anchor's result from leaking into the
                // next.
                r = RectangleD.Empty;
                anchorVisible = false;
                GetAnchorRect(an, ref r, ref anchorVisible);
                // Anchors that GetAnchorRect reports as not visible produce no metafile entry.
                if (!anchorVisible)
                    continue;
                // The walk starts with this fragment itself: each fragment on the chain, this one
                // included, adds its Bounds origin plus its inner left and top offsets. For
                // example, a fragment at (10, 20) with inner offsets of 3 inside a top-level
                // parent at (100, 200) with inner offsets of 5 moves the rectangle by (13, 23) and
                // then by (105, 205).
                RenderFragment rf = this;
                do
                {
                    RectangleD cbr = rf.Bounds;
                    r.Offset(cbr.Left + rf.InnerLeft, rf.Bounds.Top + rf.InnerTop);
                    rf = rf.Parent;
                } while (rf != null);

                // Converts from resolved units to device pixels with the DPI of the target
                // graphics.
                Rectangle rr = Document.FromRU(r, graphics.DpiX, graphics.DpiY, true);
                HyperlinksHelper.WriteAnchorToMetafile(graphics, an.Name, rr);
            }
        }

        #region misc
        /// <summary>
        /// Both flag helpers forward to Utils with the _flags field; SetFlag takes it by ref so the
        /// change lands on this instance.
        /// </summary>
        protected bool GetFlag(int flagMask)
        {
            return Utils.GetFlag(_flags, flagMask);
        }

        protected void SetFlag(int flagMask, bool value)
        {
            Utils.SetFlag(ref _flags, flagMask, value);
        }
        #endregion

        #region reresolving
        /// <summary>
        /// Изменяет размеры фрагемнта контента.
        /// </summary>
        /// <param name="x">Абсолютная координата X левого верхнего угла фрагемнта.</param>
        /// <param name="y">Абсолютная координата Y левого верхнего угла фрагемнта.</param>
        /// <param name="width">Ширина фрагемента.</param>
        /// <param name="height">Высота фрагемента.</param>
        protected internal virtual void ChangeResolvedDimensions(double x, double y, double width, double height)
        {
            // Clears earlier layout dimensions first, because ResolveLength returns at once for
            // any dimension that is already set and would otherwise keep stale values.
            RenderObject.ResetLayoutDimensions();
            // The four dimensions set next act as fixed inputs: ResolveLayout finds them with
            // HasDim and resolves only what depends on them.
            FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
            ri.SetDim(RefDim.RelLeft, x);
            ri.SetDim(RefDim.RelTop, y);
            ri.SetDim(RefDim.Width, width);
            ri.SetDim(RefDim.Height, height);
            // Recomputes children and size, then reports this fragment to its parent, or resolves
            // page splits when it is top-level.
            ResolveLayout();
        }

        /// <summary>
        /// Результат функции определяет, требуется ли перессчитать заново положение фрагмента контента (например, при перемещении страницы отчета).
        /// </summary>
        /// <param name="pageArea">Область страницы.</param>
        /// <param name="left">Координата X левого верхнего угла фрагмента.</param>
        /// <param name="top">Координата Y левого верхнего угла фрагмента.</param>
        /// <param name="width">Ширина фрагмента.</param>
        /// <param name="height">Высота фрагмента.</param>
        protected internal virtual bool IsReresolvingNeeded(PageAreaBase pageArea, double left, double top, double width, double height)
        {
            // The base version never asks for re-resolving; only an override can make a move of
            // the page trigger a new layout.
            return false;
        }
        #endregion//reresolving

        #region resolving

        #region default implementation

        /// <summary>
        /// Converts an absolute length against a style. The fragment's own style is used when
        /// computing a custom object dimension, the parent object's style for a child, and the
        /// document style for a top-level object.
        /// </summary>
        protected virtual void CalcLengthAbs(RefDim dim, LengthAbs length, bool customObjectDimension, 
            out PageAreaBase pageArea, out double value)
        {
            if (customObjectDimension)
                value = Document.GetLengthAbsValue(length, RenderObject.Style, this);
			else if (RenderObject.Parent == null)
				value = Document.GetLengthAbsValue(length, Document.Style, this);
			else
				value = Document.GetLengthAbsValue(length, RenderObject.Parent.Style, this);
			// Only Left and Top are tied to a page area (the current column); every other
			// dimension, including RelLeft, RelTop and sizes, is returned with a null page area.
			if (dim == RefDim.Left || dim == RefDim.Top)
                pageArea = DocumentPart.CurrentColumn;
            else
                pageArea = null;
        }

        /// <summary>
        /// Picks the column a reference points at. A column number of zero or less means the
        /// current column, and other numbers are 1-based indexes into the page's body part.
        /// </summary>
        private object GetReferencedColumn(RefDim dim, LengthRef length, int colNo, ResolvedPage page)
        {
            if (colNo <= 0)
			{
                // If there is no current column, a warning is added and the whole page part is
                // returned in its place.
                PageAreaBase column = DocumentPart.CurrentColumn;
                if (column == null)
                {
                    Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, String.Format(Strings.RenderFragment.Errors.CurrentColumnIsNull, dim, length));
                    return DocumentPart.GetPagePart(page);
                }
                return column;
			}
            // The page part is looked up for the given page, which lets a page reference combine
            // with a column number on another page.
            PageArea pagePart = DocumentPart.GetPagePart(page);
            // A column number beyond the page's column count adds a warning and falls back to the
            // last column: with 3 columns, a request for column 5 returns pagePart[2].
            if (colNo > pagePart.ColumnCount)
			{
                Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, String.Format(Strings.RenderFragment.Errors.ColumnNoIsInvalid, dim, length));
				return pagePart[pagePart.ColumnCount - 1]; //действие по умолчанию - берем последнюю колонку текущей страницы
			}
            // Converts the 1-based number to an index: column 2 is pagePart[1].
            return pagePart[colNo - 1];
		}

        /// <summary>
        /// Resolves what a reference length points at. The first element decides the kind: Column,
        /// Page and PageIndex return page areas, and anything else is treated as a path walked
        /// element by element through the document tree, starting at this fragment.
        /// </summary>
        protected virtual object GetReferencedObject(RefDim dim, LengthRef length)
        {
            LengthRef.UnitRefElem ue = length.Elements[0];
            // A column reference always applies to the current page.
            if (ue.Source == ReferenceEnum.Column)
            {
                return GetReferencedColumn(dim, length, ue.SourceNo, DocumentPart.CurrentPage);
            }
            if (ue.Source == ReferenceEnum.Page)
            {
                ResolvedPage refPage = null;
                // For page numbers, zero or less means the current page. PageIndex below uses a
                // strict less-than-zero test because index 0 names a real page.
                if (ue.SourceNo <= 0)
                    return DocumentPart.CurrentPage;
                refPage = DocumentPart.GetPageByPageNo(ue.SourceNo);
				// An unknown page number adds a warning and falls back to the current page; any
				// column element that follows is then ignored.
				if (refPage == null)
				{
                    Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, String.Format(Strings.RenderFragment.Errors.PageNoIsInvalid, dim, length));
                    return DocumentPart.CurrentPage;
				}
				// A single element refers to the page itself; a second element's SourceNo is taken
				// as a column number on that page.
				if (length.Elements.Length == 1)
					return refPage;
				return GetReferencedColumn(dim, length, length.Elements[1].SourceNo, refPage);
            }
            if (ue.Source == ReferenceEnum.PageIndex)
            {
                ResolvedPage refPage = null;
                // Only a negative index means the current page, so index 0 addresses the first
                // page.
                if (ue.SourceNo < 0)
                    return DocumentPart.CurrentPage;
                refPage = DocumentPart.GetPageByPageIndex(ue.SourceNo);
				if (refPage == null)
				{
                    Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, String.Format(Strings.RenderFragment.Errors.PageIndexIsInvalid, dim, length));
                    return DocumentPart.CurrentPage;
				}
                if (length.Elements.Length == 1)
                    return refPage;
                return GetReferencedColumn(dim, length, length.Elements[1].SourceNo, refPage);
            }
            // Path walk: refObj starts at this fragment and each element moves it through the
            // tree; the loop stops early on a warning.
            IDocumentTreeNode refObj = this;
            IDocumentTreeNode o;
            for (int i = 0; i < length.Elements.Length; i++)
            {
                LengthRef.UnitRefElem e = length.Elements[i];
                bool stop = false;
                switch (e.Source)
                {
                    // Ids are looked up in three places in turn: among siblings (the parent's
                    // children), then among this node's own children, then among the grandparent's
                    // children. If all three fail, refObj becomes null and the check after the
                    // switch reports it.
                    case ReferenceEnum.Id:
                        o = null;
                        if (refObj.Parent != null)
                            o = refObj.Parent.GetChildById(e.SourceNo);
                        if (o == null)
                            o = refObj.GetChildById(e.SourceNo);
                        if (o == null && refObj.Parent != null && refObj.Parent.Parent != null)
                            o = refObj.Parent.Parent.GetChildById(e.SourceNo);
                        refObj = o;
                        break;
                    // Names are looked up only among siblings and then among this node's children.
                    // A missing name adds a warning and stops the walk without changing refObj, so
                    // the object reached by the previous elements is returned instead of null.
                    case ReferenceEnum.Name:
                        {
                            o = null;
                            if (refObj.Parent != null)
                                o = refObj.Parent.GetChildByName(e.SourceName);
                            if (o == null)
                                o = refObj.GetChildByName(e.SourceName);
                            if (o == null)
                            {
                                Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, String.Format(Strings.RenderFragment.Errors.NameNotFound, dim, length, e.SourceName));
                                stop = true;
                            }
                            else
                                refObj = o;
                        }
                        break;
                    // Uses the IDocumentTreeNode parent, which for a top-level fragment is the
                    // document part rather than null.
                    case ReferenceEnum.Parent:
                        refObj = refObj.Parent;
                        break;
                    // Next and Prev move to the neighboring object's main fragment and may resolve
                    // data binding on it first; see the IDocumentTreeNode members below.
                    case ReferenceEnum.Next:
                        refObj = refObj.Next;
                        break;
                    case ReferenceEnum.Prev:
                        refObj = refObj.Prev;
                        break;
                    case ReferenceEnum.Self:
                        break;
                    // An unsupported source kind adds a warning and ends the walk at the current
                    // object.
                    default:
                        Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, String.Format(Strings.RenderFragment.Errors.InvalidReference, dim, length));
                        stop = true;
                        break;
                }
                if (stop)
                    break;
                // A step that lands on null adds a warning and leaves refObj null. CalcLengthRef
                // treats a null result as the column of the body's current point with value 0.
                if (refObj == null)
                {
                    Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, String.Format(Strings.RenderFragment.Errors.InvalidReference, dim, length));
                    break;
                }
            }
            // A path ending on a document part is turned into that part's current column, so the
            // caller receives a page area rather than the part itself.
            if (null != (refObj as IDocumentPart))
                return ((IDocumentPart)refObj).CurrentColumn;
            return refObj;
        }

        /// <summary>
        /// Chooses which dimension of the referenced fragment to read so that its value is in this
        /// fragment's coordinate system. It returns the sentinel -2 when the reference should be
        /// skipped without a warning, and -1 when it cannot be expressed.
        /// </summary>
        private RefDim GetCoord(RenderFragment refFragment, RefDim normal, RefDim rel, RefDim child,
            bool customObjectDimension)
        {
            // A self-reference reads the child dimension when a custom object dimension is being
            // computed, the absolute dimension for a top-level fragment, and the relative
            // dimension otherwise.
            if (refFragment == this)
			{
                if (customObjectDimension)
					return child;
                if (Parent == null)
                    return normal;
                return rel;
			}
            // A top-level fragment can read absolute coordinates of any fragment that is not one
            // of its descendants; a descendant falls through to -1.
            if (Parent == null)
            {
                if (!IsParentFor(refFragment))
					return normal;
            }
			else
			{
                // When the reference is this fragment's parent, the child dimension (for example
                // ChildRight) is used, so the value is in the parent's inner coordinates.
                if (Parent == refFragment)
                    return child;
                // Sibling fragments share a coordinate system, so their relative dimension is read
                // directly.
                if (refFragment.Parent == Parent)
					return rel;
                // Objects that are siblings but whose fragments have different parents, such as
                // pieces on different pages, return -2, which CalcLengthRef turns into a silent
                // value of 0.
                if (refFragment.RenderObject.Parent == RenderObject.Parent)
                    return (RefDim)(-2);
			}
			// Any other relation cannot be referenced and is reported by the caller.
			return (RefDim)(-1);
		}

        /// <summary>
        /// Chooses which size dimension of the referenced fragment to read. A width or height of an
        /// ancestor, or of this fragment when computing a custom object dimension, means its child
        /// area extent (ChildRight or ChildBottom); any other fragment gives its plain Width or
        /// Height.
        /// </summary>
        private RefDim GetSize(RenderFragment refFragment, RefDim normal, RefDim child,
			bool customObjectDimension)
        {
            if (refFragment == this)
            {
                if (customObjectDimension)
                    return child;
                return normal;
            }
            if (refFragment.IsParentFor(this))
                return child;
            return normal;
        }

        /// <summary>
        /// Computes the value of a reference length without storing it. A page area is read
        /// straight from its Bounds; a fragment is first asked to compute the chosen dimension and
        /// the value is then read from its ResolvedInfo.
        /// </summary>
        protected virtual void CalcLengthRef(RefDim dim, LengthRef length, bool customObjectDimension,
            out PageAreaBase pageArea, out double value)
        {
            var ri = RenderObject.ResolvedInfo;
            pageArea = null;
            value = 0;
            // On return, pageArea and value start as null and 0, and the early returns below keep
            // those defaults unless they set something else.
            object refObj = GetReferencedObject(dim, length);
            // An unresolved reference falls back to the column of the body's current point with
            // value 0.
            if (refObj == null)
            {
                pageArea = Document.Body.CurDocPoint.Column;
                value = 0;
                return;
            }
            // For a page area, the page area itself becomes the result's page area and the value
            // is one of its bound edges or sizes.
            if (refObj is PageAreaBase)
            {
                pageArea = (PageAreaBase)refObj;
                value = 0;
                DimensionEnum de = length.Dimension;
                // A Default dimension is taken from the requested dimension, with ChildRight and
                // ChildBottom mapped to Width and Height. Any other requested dimension, such as
                // RelLeft, returns here with value 0.
                if (de == DimensionEnum.Default)
                {
                    switch (dim)
                    {
                        case RefDim.Left:
                            de = DimensionEnum.Left;
                            break;
                        case RefDim.Top:
                            de = DimensionEnum.Top;
                            break;
                        case RefDim.Right:
                            de = DimensionEnum.Right;
                            break;
                        case RefDim.Bottom:
                            de = DimensionEnum.Bottom;
                            break;
                        case RefDim.Width:
                        case RefDim.ChildRight:
                            de = DimensionEnum.Width;
                            break;
                        case RefDim.Height:
                        case RefDim.ChildBottom:
                            de = DimensionEnum.Height;
                            break;
                        default:
                            return;
                    }
                }
                switch (de)
                {
                    case DimensionEnum.Left:
                        value = pageArea.Bounds.Left;
                        break;
                    case DimensionEnum.Top:
                        value = pageArea.Bounds.Top;
                        break;
                    case DimensionEnum.Right:
                        // Right and Bottom are computed from position plus size: a column with
                        // Left 10 and Width 100 gives Right 110.
                        value = pageArea.Bounds.Left + pageArea.Bounds.Width;
                        break;
                    case DimensionEnum.Bottom:
                        value = pageArea.Bounds.Top + pageArea.Bounds.Height;
                        break;
                    case DimensionEnum.Width:
                        value = pageArea.Bounds.Width;
                        break;
                    case DimensionEnum.Height:
                        value = pageArea.Bounds.Height;
                        break;
                }
            }
            else if (refObj is RenderFragment)
            {
                RenderFragment refFragment = (RenderFragment)refObj;
                // Starts at the "cannot be referenced" sentinel, so any combination the switches
                // below do not cover ends in the warning.
                RefDim refRd = (RefDim)(-1);
                switch (length.Dimension)
                {
                    // With a Default dimension, the requested dimension decides what is read;
                    // RelRight, RelBottom and the child dimensions are not listed and end in the
                    // warning.
                    case DimensionEnum.Default:
                        switch (dim)
                        {
                            case RefDim.Left:
                            case RefDim.RelLeft:
                                refRd = GetCoord(refFragment, RefDim.Left, RefDim.RelLeft, RefDim.None, customObjectDimension);
                                break;
                            case RefDim.Top:
                            case RefDim.RelTop:
                                refRd = GetCoord(refFragment, RefDim.Top, RefDim.RelTop, RefDim.None, customObjectDimension);
                                break;
                            case RefDim.Right:
                                refRd = GetCoord(refFragment, RefDim.Right, RefDim.RelRight, RefDim.ChildRight, customObjectDimension);
                                break;
                            case RefDim.Bottom:
                                refRd = GetCoord(refFragment, RefDim.Bottom, RefDim.RelBottom, RefDim.ChildBottom, customObjectDimension);
                                break;
                            case RefDim.Width:
                                refRd = GetSize(refFragment, RefDim.Width, RefDim.ChildRight, customObjectDimension);
                                break;
                            case RefDim.Height:
                                refRd = GetSize(refFragment, RefDim.Height, RefDim.ChildBottom, customObjectDimension);
                                break;
                        }
                        break;
                    case DimensionEnum.Left:
                        refRd = GetCoord(refFragment, RefDim.Left, RefDim.RelLeft, RefDim.None, customObjectDimension);
                        break;
                    case DimensionEnum.Top:
                        refRd = GetCoord(refFragment, RefDim.Top, RefDim.RelTop, RefDim.None, customObjectDimension);
                        break;
                    case DimensionEnum.Right:
                        refRd = GetCoord(refFragment, RefDim.Right, RefDim.RelRight, RefDim.ChildRight, customObjectDimension);
                        break;
                    case DimensionEnum.Bottom:
                        refRd = GetCoord(refFragment, RefDim.Bottom, RefDim.RelBottom, RefDim.ChildBottom, customObjectDimension);
                        break;
                    case DimensionEnum.Width:
                        refRd = GetSize(refFragment, RefDim.Width, RefDim.ChildRight, customObjectDimension);
                        break;
                    case DimensionEnum.Height:
                        refRd = GetSize(refFragment, RefDim.Height, RefDim.ChildBottom, customObjectDimension);
                        break;
                }
                // Adds a warning and returns with pageArea null and value 0.
                if(refRd == (RefDim)(-1))
                {
                    Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, String.Format(Strings.RenderFragment.Errors.DimensionCantBeReferenced, dim, length, length.Dimension, refFragment));
                    return;
                }
                // The -2 sentinel from GetCoord skips the reference silently, leaving value 0.
                if (refRd == (RefDim)(-2))
                    return;
                // Makes sure the referenced fragment has the dimension before it is read;
                // CalcLength returns at once when it is already set.
                refFragment.CalcLength(refRd);
                refFragment.RenderObject.ResolvedInfo.GetDim(refRd, out pageArea, out value);
            }
        }

        /// <summary>
        /// Carries the requested dimension and the custom object flag through
        /// LengthExp.Compiler.Execute to the IExecuteContext callbacks, which cast their
        /// callbackData argument back to this type.
        /// </summary>
        private class LengthExpCallback
        {
            public RefDim Dimension;
            public bool CustomObjectDimension;
            public LengthExpCallback(RefDim dimension, bool customObjectDimension)
            {
                Dimension = dimension;
                CustomObjectDimension = customObjectDimension;
            }
        }

        protected virtual void CalcLengthExp(RefDim dim, LengthExp length, bool customObjectDimension,
            out PageAreaBase pageArea, out double value)
        {
            string errorText;
            // On failure, a warning that includes the compiler's error text is added; pageArea and
            // value keep whatever Execute set.
            if (!LengthExp.Compiler.Execute(this, length.Elements, new LengthExpCallback(dim, customObjectDimension), out pageArea, out value, out errorText))
            {
                Document.AddWarning(GenerateErrorEnum.ResolvingDimension, this, String.Format(Strings.RenderFragment.Errors.InvalidExpression, dim, length, errorText));
            }
        }

        /// <summary>
        /// The ResolveLength* methods compute a value with the matching CalcLength* method and then
        /// store it, together with its page area, in the object's ResolvedInfo.
        /// </summary>
        protected virtual void ResolveLengthAbs(RefDim dim, LengthAbs length)
        {
            PageAreaBase pageArea;
            double value;
            CalcLengthAbs(dim, length, false, out pageArea, out value);
            RenderObject.ResolvedInfo.SetDim(dim, pageArea, value);
        }

        /// <summary>
        /// Resolves an automatic length. Positions come from the document part (top-level) or the
        /// parent's cursor (child); sizes come from the content through the GetContentAuto*
        /// overrides.
        /// </summary>
        protected virtual void ResolveLengthAuto(RefDim dim, LengthAuto length)
		{
            // Left and Top are used by top-level fragments and are placed by the document part.
            FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
            switch (dim)
            {
                case RefDim.Left:
                case RefDim.Top:
                    {
                        PageAreaBase pa = null;
                        bool skipped = false;
                        bool skipBefore = false;
                        bool skipAfter = false;
                        // The flag is set before the actions run, so the pending page actions
                        // before this object run at most once even if resolving re-enters this
                        // branch.
                        if (!ri.PageActionsBeforeProcessed)
                        {
                            ri.PageActionsBeforeProcessed = true;
                            if (ri.PageActionsBefore != null && ri.PageActionsBefore.Count > 0)
                            {
                                DocumentPart.DoPageActions(ri.PageActionsBefore, null, out pa, out skipped);
                            }
                        }
                        double x = 0;
                        double y = 0;

						// Cleared before the call because GetChildAutoPos takes pa by ref; the
						// page area returned by DoPageActions is not passed on.
						pa = null;
                        DocumentPart.GetChildAutoPos(this, ref pa, ref x, ref y, out skipAfter, out skipBefore);

                        // If page actions were skipped or the document part asks for it, layout
                        // dimensions are cleared and laid out again, since the space available to
                        // the object may have changed.
                        if (skipped || skipBefore)
                        {
                            RenderObject.ResetLayoutDimensions();
                            ResolveLayout();
                        }
						// GetChildAutoPos returns both coordinates at once, so resolving one also
						// fills the other when it is automatic and not yet set, which avoids
						// asking for a second position.
						if (dim == RefDim.Left)
						{
							ri.SetDim(dim, pa, x);
							ri.IsAutoLeft = true;
							if (!ri.HasDim(RefDim.Top) && RenderObject.Y.AsUnit.IsAuto)
							{
								ri.SetDim(RefDim.Top, pa, y);
								ri.IsAutoTop = true;
							}
						}
						else
						{
							ri.SetDim(dim, pa, y);
							ri.IsAutoTop = true;
							if (!ri.HasDim(RefDim.Left) && RenderObject.X.AsUnit.IsAuto)
							{
								ri.SetDim(RefDim.Left, pa, x);
								ri.IsAutoLeft = true;
							}
						}
						break;
                    }
                // Relative positions are used by child fragments and come from the parent's layout
                // cursor.
                case RefDim.RelLeft:
                case RefDim.RelTop:
                    {
                        // The parent first applies this object's LayoutChangeBefore;
                        // DoLayoutChange acts only on a new line, which moves the cursor to the
                        // start of the next row.
                        Parent.DoLayoutChange(RenderObject.LayoutChangeBefore, this);
                        double x = 0;
                        double y = 0;
                        Parent.GetChildAutoPos(this, ref x, ref y);
						if (dim == RefDim.RelLeft)
						{
							ri.SetDim(dim, x);
							ri.IsAutoLeft = true;
							if (!ri.HasDim(RefDim.RelTop) && RenderObject.Y.AsUnit.IsAuto)
							{
								ri.SetDim(RefDim.RelTop, y);
								ri.IsAutoTop = true;
							}
						}
						else
						{
							ri.SetDim(dim, y);
							ri.IsAutoTop = true;
							if (!ri.HasDim(RefDim.RelLeft) && RenderObject.X.AsUnit.IsAuto)
							{
								ri.SetDim(RefDim.RelLeft, x);
								ri.IsAutoLeft = true;
							}
						}
						break;
                    }
                // Automatic sizes: offsets are resolved first because content sizes exclude
                // spacing, borders and padding, which are added back before storing.
                case RefDim.Width: 
                case RefDim.Height: 
                    {
                        ResolveOffsets();
                        // Width is treated as automatic when it is the dimension requested, or
                        // when Height is requested but the object's width is also automatic and
                        // not yet set.
                        if (dim == RefDim.Width || (RenderObject.ActualWidth.AsUnit.IsAuto && !ri.HasDim(RefDim.Width)))
                        {
                            // When both sizes are automatic they come from one call to
                            // GetContentAutoSize and are stored together.
                            if (dim == RefDim.Height || (RenderObject.ActualHeight.AsUnit.IsAuto && !ri.HasDim(RefDim.Height)))
                            {
                                double w = 0;
                                double h = 0;
                                GetContentAutoSize(ref w, ref h);
                                // Adds the offsets back so the stored values are outer sizes: a
                                // content size of 80 x 40 with 5 per side of offsets becomes 90 x
                                // 50.
                                w += ri.LeftOffset + ri.RightOffset;
                                h += ri.TopOffset + ri.BottomOffset;
                                ri.SetDim(RefDim.Width, w);
                                ri.SetDim(RefDim.Height, h);
                            }
                            else
                            {
                                // Width is automatic but height is not, so the height is resolved
                                // first and the content width is computed for it.
                                ResolveLength(RefDim.Height, RenderObject.ActualHeight.AsUnit);
                                // Content height is the outer height minus the offsets and the
                                // draw-inner top and bottom: 100 - 10 - 0 gives 90.
                                double h = ri.Height - ri.TopOffset - ri.BottomOffset - _drawInner.Top - _drawInner.Bottom;
                                double w = 0;
                                GetContentAutoWidth(h, ref w);
                                w += ri.LeftOffset + ri.RightOffset;
                                ri.SetDim(RefDim.Width, w);
                            }
                        }
                        else
                        {
                            // Height is automatic and width is not: the width is resolved first
                            // and the content height is computed for it. When neither is automatic
                            // nothing is stored here.
                            if (dim == RefDim.Height || (RenderObject.ActualHeight.AsUnit.IsAuto && !ri.HasDim(RefDim.Height)))
                            {
                                ResolveLength(RefDim.Width, RenderObject.ActualWidth.AsUnit);
                                // Content width, for example an outer width of 100 with offsets of
                                // 5 on each side and no draw-inner inset, gives 90 for
                                // GetContentAutoHeight.
                                double w = ri.Width - ri.LeftOffset - ri.RightOffset - _drawInner.Left - _drawInner.Right;
                                double h = 0;
                                GetContentAutoHeight(w, ref h);
                                h += ri.TopOffset + ri.BottomOffset;
                                ri.SetDim(RefDim.Height, h);
                            }
                        }
                        break;
                    }
            }
		}

        protected virtual void ResolveLengthRef(RefDim dim, LengthRef length)
		{
            PageAreaBase pageArea;
            double value;
            CalcLengthRef(dim, length, false, out pageArea, out value);
            RenderObject.ResolvedInfo.SetDim(dim, pageArea, value);
        }

        protected virtual void ResolveLengthExp(RefDim dim, LengthExp length)
        {
            PageAreaBase pageArea;
            double value;
            CalcLengthExp(dim, length, false, out pageArea, out value);
            RenderObject.ResolvedInfo.SetDim(dim, pageArea, value);
        }
        #endregion

        #region common

        protected internal virtual void ResolveLength(RefDim dim, LengthBase length)
        {
            // Entry point for resolving one dimension. It does nothing when the dimension already
            // exists, which makes repeated and recursive requests cheap.
            FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
            if (ri.HasDim(dim))
                return;
            // The stack lives on the document part and records every (fragment, dimension) pair
            // currently being resolved; nested calls reach it through DocumentPart.
            ResolvingStack rs = DocumentPart.ResolvingStack;
            if (rs == null)
            {
                rs = new ResolvingStack();
                DocumentPart.ResolvingStack = rs;
            }
            else if (rs.HasDim(this, dim))
            {
                // Finding the pair already on the stack means a cyclic reference: after the
                // warning, a fallback value is stored so the caller can continue.
                Document.AddWarning(GenerateErrorEnum.CyclicReference, this, String.Format(Strings.RenderFragment.Errors.CyclicReference, dim, length));
                // A top-level object's Left or Top falls back to the current column's left or top
                // edge; every other dimension becomes 0 with no page area.
                if (RenderObject.Parent == null && dim == RefDim.Left)
                {
                    ri.SetDim(dim, DocumentPart.CurrentColumn, DocumentPart.CurrentColumn.Bounds.Left);
                    return;
                }
                if (RenderObject.Parent == null && dim == RefDim.Top)
                {
                    ri.SetDim(dim, DocumentPart.CurrentColumn, DocumentPart.CurrentColumn.Bounds.Top);
                    return;
                }
                ri.SetDim(dim, null, 0);
                return;
            }
            // The entry is pushed before dispatching and popped in finally, so an exception cannot
            // leave a stale entry that would later be reported as a cycle.
            rs.PushDim(this, dim);
            try
            {
                // Dispatches on the runtime length kind; a length of any other kind stores
                // nothing.
                if (length is LengthAbs)
                    ResolveLengthAbs(dim, (LengthAbs)length);
                else if (length is LengthAuto)
                    ResolveLengthAuto(dim, (LengthAuto)length);
                else if (length is LengthRef)
                    ResolveLengthRef(dim, (LengthRef)length);
                else if (length is LengthExp)
                    ResolveLengthExp(dim, (LengthExp)length);
            }
            finally
            {
                rs.PopDim();
            }
        }
        #endregion

        #region direct calculations
        /// <summary>
        /// Прямое вычисление абсолютной координаты или размера измерения на заданном объекте.
        /// </summary>
        /// <param name="dim">Координатой и размер заданного объекта.</param>
        /// <param name="length">Измерение заданного объекта, к которому обращается вызывающий объект.</param>
        /// <param name="customObjectDimension">Определяет, является ли рассчитываемый заданный объект пользовательским объектом контента.</param>
        /// <param name="pageArea">Соответствующая область страницы или колонка при разрешении ссылки. Если нет области страницы (например, при расчете области страницы), null.</param>
        /// <param name="value">Значение измерение.</param>
        protected internal virtual void CalcLength(RefDim dim, LengthBase length, bool customObjectDimension,
            out PageAreaBase pageArea, out double value)
        {
            // Computes a value without storing it. Unlike ResolveLength, an automatic length is
            // not handled and yields a null page area and 0.
            LengthAbs la = length as LengthAbs;
            if (la != null)
                CalcLengthAbs(dim, la, customObjectDimension, out pageArea, out value);
            else
            {
                LengthRef lr = length as LengthRef;
                if (lr != null)
                    CalcLengthRef(dim, lr, customObjectDimension, out pageArea, out value);
                else
                {
                    LengthExp le = length as LengthExp;
                    if (le != null)
                        CalcLengthExp(dim, le, customObjectDimension, out pageArea, out value);
                    else
                    {
                        pageArea = null;
                        value = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Прямое вычисление абсолютной координаты или размера измерения на текушем объекте.
        /// </summary>
        /// <param name="dim">Координатой и размер заданного объекта.</param>
        protected internal virtual void CalcLength(RefDim dim)
        {
            // Makes sure this fragment has the given dimension by running the resolution that
            // produces it; already-set dimensions return at once.
            if (RenderObject.ResolvedInfo.HasDim(dim))
                return;
            switch (dim)
            {
                // RefDim.None is what GetCoord returns as the child dimension for Left and Top, so
                // such a request is reported as a warning.
                case RefDim.None:
                    Document.AddWarning(GenerateErrorEnum.CyclicReference, this, String.Format(Strings.RenderFragment.Errors.ChildCoordOrSizeRequested, dim));
                    break;
                // Coordinates need the full Resolve, which for a top-level fragment also computes
                // absolute Left and Top.
                case RefDim.Left:
                case RefDim.Top:
                case RefDim.Right:
                case RefDim.Bottom:
                case RefDim.RelLeft:
                case RefDim.RelTop:
                case RefDim.RelRight:
                case RefDim.RelBottom:
                    Resolve();
                    break;
                // Sizes and child extents need only ResolveChildrenLayout.
                case RefDim.Width:
                case RefDim.Height:
                case RefDim.ChildRight:
                case RefDim.ChildBottom:
                    ResolveChildrenLayout();
                    break;
            }
        }
        #endregion

        #region content resolving

        /// <summary>
        /// Hook called by PrepareForReresolving with the new and the previous resolved info. The
        /// base version does nothing; setting forceChildrenReresolving makes children reset their
        /// sizes as well.
        /// </summary>
        protected virtual void InternalPrepareForReresolving(FragmentResolvedInfo newResolvedInfo, FragmentResolvedInfo oldResolvedInfo,
            SplitParams p, ReresolvingModeEnum reresolvingMode, ref bool forceChildrenReresolving)
        {
        }
        /// <summary>
        /// Функция возвращает прямоугольник внутреннего содержимого контента.
        /// </summary>
        /// <param name="dpiX">Горизонтальное разрешение устройства.</param>
        /// <param name="dpiY">Вертикальное разрешение устройства.</param>
        /// <param name="innerRect">Внутренний прямоугольник.</param>
        /// <param name="drawInnerRect">Прямоугольник внутреннего содержимого контента.</param>
        protected internal void GetDrawInnerRect(float dpiX, float dpiY, Rectangle innerRect, out Rectangle drawInnerRect)
        {
            // Shrinks the inner rectangle by the draw-inner offsets in pixels. A negative offset
            // grows it instead: with inner (10, 10, 100, 50) and draw-inner top -20, the result is
            // (10, -10, 100, 70).
            OffsetsI pixelDrawInner = Document.FromRU(_drawInner, dpiX, dpiY, false);
            drawInnerRect = new Rectangle(innerRect.Left + pixelDrawInner.Left, innerRect.Top + pixelDrawInner.Top,
                innerRect.Width - pixelDrawInner.Left - pixelDrawInner.Right, innerRect.Height - pixelDrawInner.Top - pixelDrawInner.Bottom);
        }

        /// <summary>
        /// Определяет прямоугольники области рисования.
        /// </summary>
        /// <param name="graphics">Объект графики.</param>
        /// <param name="boundsPx">Граничный контур.</param>
        /// <param name="spacingRect">Прямоугольник области без отступов.</param>
        /// <param name="bordersRect">Прямоугольник области в границах.</param>
        /// <param name="paddingRect">Прямоугольник области рисования с учетом отступов.</param>
        /// <param name="innerRect">Прямоугольник области рисования внутренних объектов контента.</param>
        /// <param name="drawInnerRect">Внутренний прямоугольник.</param>
        /// <param name="drawBordersRect">Прямоугольник области рисования границ.</param>
        /// <param name="borders">Ширина границ.</param>
        /// <param name="backgroundClip">Прямоугольник области отсечения фона.</param>
        protected internal void GetDrawRects(Graphics graphics, Rectangle boundsPx,
            out Rectangle spacingRect, out Rectangle bordersRect, out Rectangle paddingRect,
            out Rectangle innerRect, out Rectangle drawInnerRect, out Rectangle drawBordersRect,
                out OffsetsI borders, out Rectangle backgroundClip)
        {
            // Uses the DPI of the given graphics; the value returned through drawBordersRect is
            // what the other overload computes as backgroundRect.
            GetDrawRects(graphics.DpiX, graphics.DpiY, boundsPx, out spacingRect, out bordersRect, out paddingRect,
                out innerRect, out drawInnerRect, out drawBordersRect, out borders, out backgroundClip);
        }

        internal void GetDrawRects(float dpiX, float dpiY, Rectangle boundsPx,
            out Rectangle spacingRect, out Rectangle bordersRect, out Rectangle paddingRect,
            out Rectangle innerRect, out Rectangle drawInnerRect, out Rectangle backgroundRect,
                out OffsetsI borders, out Rectangle backgroundClip)
        {
            // Each rectangle is the previous one shrunk by one offset layer. For bounds (0, 0,
            // 200, 100), spacing 2, border 4 and padding 3 on each side, bordersRect is (2, 2,
            // 196, 96), paddingRect (6, 6, 188, 88) and innerRect (9, 9, 182, 82).
            OffsetsI pixelBorders = Document.FromRU(Borders, dpiX, dpiY, true);
            OffsetsI pixelSpacing = Document.FromRU(Spacing, dpiX, dpiY, true);
            OffsetsI pixelPadding = Document.FromRU(Padding, dpiX, dpiY, true);
            OffsetsI pixelDrawInner = Document.FromRU(_drawInner, dpiX, dpiY, false);
            // The returned border widths are the drawn line widths from GetDrawBorderWidth, which
            // are kept apart from the layout widths in pixelBorders.
            borders = Document.GetDrawBorderWidth(Borders, dpiX, dpiY);

            spacingRect = boundsPx;
            bordersRect = new Rectangle(boundsPx.Left + pixelSpacing.Left, boundsPx.Top + pixelSpacing.Top,
                boundsPx.Width - pixelSpacing.Left - pixelSpacing.Right, boundsPx.Height - pixelSpacing.Top - pixelSpacing.Bottom);
            paddingRect = new Rectangle(bordersRect.Left + pixelBorders.Left, bordersRect.Top + pixelBorders.Top,
                bordersRect.Width - pixelBorders.Left - pixelBorders.Right, bordersRect.Height - pixelBorders.Top - pixelBorders.Bottom);
            innerRect = new Rectangle(paddingRect.Left + pixelPadding.Left, paddingRect.Top + pixelPadding.Top,
                paddingRect.Width - pixelPadding.Left - pixelPadding.Right, paddingRect.Height - pixelPadding.Top - pixelPadding.Bottom);
            // The background clip reaches only half of each border into the border area, using
            // integer division: a 4 px border insets it by 2 and a 5 px border also by 2. With
            // bordersRect (2, 2, 196, 96) and 4 px borders it is (4, 4, 192, 92).
            backgroundClip = new Rectangle(bordersRect.Left + pixelBorders.Left / 2, bordersRect.Top + pixelBorders.Top / 2,
                bordersRect.Width - pixelBorders.Right/2 - pixelBorders.Left/2, bordersRect.Height - pixelBorders.Bottom/2 - pixelBorders.Top/2);
            // The background rectangle is the background clip shrunk by the draw-inner offsets, so
            // it moves with the content of a split piece.
            backgroundRect = new Rectangle(backgroundClip.Left + pixelDrawInner.Left, backgroundClip.Top + pixelDrawInner.Top,
                backgroundClip.Width - pixelDrawInner.Left - pixelDrawInner.Right, backgroundClip.Height - pixelDrawInner.Top - pixelDrawInner.Bottom);
            // The content rectangle uses the same draw-inner offsets applied to the inner
            // rectangle.
            GetDrawInnerRect(dpiX, dpiY, innerRect, out drawInnerRect);
        }

        /// <summary>
        /// Вычисляет автоматически ширину области рисования по заданной высоте.
        /// </summary>
        /// <param name="height">Высота области рисования контента.</param>
        /// <param name="width">Вычисленная автоматически ширина.</param>
        protected internal virtual void GetContentAutoWidth(double height, ref double width)
        {
            // The three base GetContentAuto* methods only add a warning and leave the ref
            // arguments unchanged, so a fragment type that does not override them gets a content
            // size of 0.
            Document.AddWarning(GenerateErrorEnum.AutoWidthNotSupproted, this, String.Empty);
        }

        /// <summary>
        /// Вычисляет автоматически высоту области рисования по заданной ширине.
        /// </summary>
        /// <param name="width">Ширина области рисования.</param>
        /// <param name="height">Вычисленная автоматически высота.</param>
        protected internal virtual void GetContentAutoHeight(double width, ref double height)
        {
            Document.AddWarning(GenerateErrorEnum.AutoHeightNotSupproted, this, String.Empty);
        }

        /// <summary>
        /// Вычисляет ширину и высоту области рисования.
        /// </summary>
        /// <param name="width">Вычисленная ширина области рисования.</param>
        /// <param name="height">Вычисленная высота области рисования.</param>
        protected internal virtual void GetContentAutoSize(ref double width, ref double height)
        {
            Document.AddWarning(GenerateErrorEnum.AutoSizeNotSupported, this, String.Empty);
        }
        #endregion

        #region layout resolving

        internal void ResolveChildrenLayout()
        {
            // Offsets are resolved first because both passes below need them.
            ResolveOffsets();
            LengthBase aWidth = ((Unit)(RenderObject.ActualWidth)).AsUnit;
            LengthBase aHeight = ((Unit)(RenderObject.ActualHeight)).AsUnit;
            FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
            // A size needs the extra pass only when its unit depends on an automatic size and the
            // dimension has not been set yet.
            bool widthAutoComplete = aWidth.DependsOnAuto && !ri.HasDim(RefDim.Width);
            bool heightAutoComplete = aHeight.DependsOnAuto && !ri.HasDim(RefDim.Height);
            // First pass: the dependent sizes are resolved as plain Auto and the IsAuto*Resolving
            // flags stay set for the duration of the pass, where the rest of the resolving code
            // can read them.
            if (widthAutoComplete || heightAutoComplete)
            {
                if (widthAutoComplete)
                {
                    aWidth = LengthBase.Auto;
                    ri.IsAutoWidthResolving = true;
                }
                if (heightAutoComplete)
                {
                    aHeight = LengthBase.Auto;
                    ri.IsAutoHeightResolving = true;
                }
                ResolveChildrenLayout(aWidth, aHeight);
                ri.IsAutoWidthResolving = false;
                ri.IsAutoHeightResolving = false;
                // The actual units are read again for the second pass.
                aWidth = ((Unit)(RenderObject.ActualWidth)).AsUnit;
                aHeight = ((Unit)(RenderObject.ActualHeight)).AsUnit;
                // RefDim values are combined here with |=, so only the width and height dimensions
                // that took part in the first pass are cleared; everything else resolved there is
                // kept.
                RefDim rd = RefDim.None;
                if (heightAutoComplete)
                    rd |= RefDim.Height;
                if (widthAutoComplete)
                    rd |= RefDim.Width;
                RenderObject.ResetLayoutDimensions(rd);
            }
            // Second pass, or the only pass when nothing depends on an automatic size.
            ResolveChildrenLayout(aWidth, aHeight);
        }

        /// <summary>
        /// Возвращает макетные ограничительные размеры и координаты дочерних объектов контента, устанавливает структуру вычисления ограничительных размеров дочерних объектов контента.
        /// </summary>
        /// <param name="width">Максимальная ширина области проецирования содержимого отчета.</param>
        /// <param name="height">Максимальная высота области проецирования содержимого отчета.</param>
        protected virtual void ResolveChildrenLayout(LengthBase width, LengthBase height)
        {
            // The own size is resolved before the children, because they can refer to it and
            // inline stacking compares against it.
            ResolveLength(RefDim.Width, width);
            ResolveLength(RefDim.Height, height);
            if (HasChildren)
            {
                FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
                // The cursor and row height are reset before the children run, since the same
                // ResolvedInfo is used for both passes and AcceptFragment advances the cursor for
                // each child.
                ri.CurPoint.X = 0;
                ri.CurPoint.Y = 0;
                ri.MaxHeight = 0;
                // Each child resolves its size and position and then calls AcceptFragment on this
                // fragment, so the order of Children is the stacking order.
                foreach (RenderFragment ch in Children)
                    ch.ResolveLayout();
            }
        }
        #endregion
        #endregion

        #region drawing

        /// <summary>
        /// Возвращает результат функции определяющий флаги рисования.
        /// </summary>
        /// <param name="renderInputControls">Определяет, рисовать ли (true) входные элементы управления или нет.</param>
        protected virtual DrawingFlagsEnum GetDrawingFlags(bool renderInputControls)
        {
            // The base flags ask only for hyperlink markers around the drawing; no clipping, no
            // GDI path, and children are drawn by DrawContent.
            return DrawingFlagsEnum.BeginHyperlink;
        }

        /// <summary>
        /// Заполняет внутренний прямоугольник.
        /// </summary>
        /// <param name="graphics">Объект графики.</param>
        /// <param name="left">Левая координата прямоугольника.</param>
        /// <param name="top">Верхняя координата прямоугольника.</param>
        /// <param name="right">Правая координата прямоугольника.</param>
        /// <param name="bottom">Нижняя координата прямоугольника.</param>
        /// <param name="style">Style прямоугольника.</param>
        /// <param name="context">IContextScript.</param>
        protected virtual void FillRect(Graphics graphics, int left, int top, int right, int bottom, Style style, IScriptContext context)
        {
            // Right and bottom are exclusive: width is right - left, so (10, 10, 30, 20) fills 20
            // x 10 pixels.
            GraphicsUtils.FillRect(graphics, style, context, left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Заполняет внутренний прямоугольник.
        /// </summary>
        /// <param name="graphics">Объект графики.</param>
        /// <param name="rect">Прямоугольник.</param>
        /// <param name="style">Style прямоугольника.</param>
        /// <param name="context">IContextScript.</param>
        protected virtual void FillRect(Graphics graphics, Rectangle rect, Style style, IScriptContext context)
        {
            GraphicsUtils.FillRect(graphics, style, context, rect.Left, rect.Top, rect.Width, rect.Height);
        }

        /// <summary>
        /// Рисование фона фрагемнта контента.
        /// </summary>
        /// <param name="graphics">Объект графики.</param>
        /// <param name="backgroundRect">Прямоугольник фона.</param>
        protected virtual void DrawBackground(Graphics graphics, Rectangle backgroundRect)
        {
            // Fills with the object's style and passes this fragment as the script context for
            // style values.
            FillRect(graphics, backgroundRect, RenderObject.Style, this);
        }

        /// <summary>
        /// One side of the outline. The four sides form a circular list in which Next runs left,
        /// top, right, bottom and back to left, and Processed marks sides already drawn as part of
        /// a joined run.
        /// </summary>
        private abstract class Border
        {
            /// <summary>
            /// Neighbors in clockwise order; the corner handling in every AddPath looks at both of
            /// them.
            /// </summary>
            public Border Next, Prev;
            public bool Processed;
            public LineDef Line;
            /// <summary>
            /// Line width in pixels; DrawBorder skips sides whose width is zero or less.
            /// </summary>
            public int Width;

            public abstract void AddPath(GraphicsPath gp, Rectangle r, GraphicsUtils.RoundRectangle rr);

            /// <summary>
            /// DrawBorders links all four sides with this before any path is built.
            /// </summary>
            public void Init(Border prev, Border next, LineDef line, int width)
            {
                Prev = prev;
                Next = next;
                Line = line;
                Width = width;
            }

            /// <summary>
            /// Sides match only with equal widths. Two lines are compared with LineDef.IsSameStyle;
            /// if either side has no line, they match only when both are empty.
            /// </summary>
            public bool IsSameStyle(Border brd)
            {
                if (Width != brd.Width)
                    return false;
                if (Line != null && brd.Line != null)
                    return Line.IsSameStyle(brd.Line);
                return IsEmpty() && brd.IsEmpty();
            }

            public bool IsEmpty()
            {
                return Line == null || Line.IsEmpty();
            }
        }

        private class LeftBorder : Border
        {
            /// <summary>
            /// The left side runs from bottom to top; with the other sides it builds a clockwise
            /// outline, so joined runs connect end to start.
            /// </summary>
            public override void AddPath(GraphicsPath gp, Rectangle r, GraphicsUtils.RoundRectangle rr)
            {
                //special case to fix incorrect rendering with Split line
                Point p8;
                // When the bottom side looks different and the corner is square, the line stops
                // short by the bottom side's width: a 3 px bottom border ends the left line at
                // r.Bottom - 3, leaving the corner to the horizontal side.
                if (IsSameStyle(Prev) || rr.P7 != rr.P8)
                    p8 = rr.P8;
                else
                    p8 = new Point(rr.P8.X, r.Bottom - Prev.Width);
                Point p1;
                if (IsSameStyle(Next) || rr.P1 != rr.P2)
                    p1 = rr.P1;
                else
                    p1 = new Point(rr.P1.X, r.Top + Next.Width);
                // On rounded corners the vertical sides take half of each arc: 135 to 180 degrees
                // at the bottom left and 180 to 225 at the top left.
                if (rr.P7 != rr.P8)
                    gp.AddArc(rr.BLE, 135, 45);
                gp.AddLine(p8, p1);
                if (rr.P1 != rr.P2)
                    gp.AddArc(rr.TLE, 180, 45);
            }
        }

        private class TopBorder : Border
        {
            /// <summary>
            /// The top side runs from left to right.
            /// </summary>
            public override void AddPath(GraphicsPath gp, Rectangle r, GraphicsUtils.RoundRectangle rr)
            {
                //special case to fix incorrect rendering with Split line
                Point p1;
                // Unlike the vertical sides, a mismatched square corner is extended to the outer
                // edge (r.Left), so horizontal sides own square corners.
                if (IsSameStyle(Prev) || rr.P1 != rr.P2)
                    p1 = rr.P2;
                else
                    p1 = new Point(r.Left, rr.P2.Y);
                Point p2;
                if (IsSameStyle(Next) || rr.P3 != rr.P4)
                    p2 = rr.P3;
                else
                    p2 = new Point(r.Right, rr.P3.Y);
                if (rr.P1 != rr.P2)
                {
                    // A rounded corner gets the other half of the arc when the neighbor matches or
                    // is empty, and the whole 90 degrees (180 to 270) when a differently styled
                    // neighbor is drawn, so that corner is painted in this side's style.
                    if (IsSameStyle(Prev) || Prev.IsEmpty())
                        gp.AddArc(rr.TLE, 225, 45);
                    else
                        gp.AddArc(rr.TLE, 180, 90);
                }
                gp.AddLine(p1, p2);
                if (rr.P3 != rr.P4)
                {
                    if (IsSameStyle(Next) || Next.IsEmpty())
                        gp.AddArc(rr.TRE, 270, 45);
                    else
                        gp.AddArc(rr.TRE, 270, 90);
                }
            }
        }

        private class RightBorder : Border
        {
            /// <summary>
            /// The right side runs from top to bottom and, like the left side, stops short of a
            /// mismatched square corner by the neighbor's width.
            /// </summary>
            public override void AddPath(GraphicsPath gp, Rectangle r, GraphicsUtils.RoundRectangle rr)
            {
                //special case to fix incorrect rendering with Split line
                Point p4;
                if (IsSameStyle(Prev) || rr.P3 != rr.P4)
                    p4 = rr.P4;
                else
                    p4 = new Point(rr.P4.X, r.Top + Prev.Width);
                Point p5;
                if (IsSameStyle(Next) || rr.P5 != rr.P6)
                    p5 = rr.P5;
                else
                    p5 = new Point(rr.P5.X, r.Bottom - Next.Width);
                if (rr.P3 != rr.P4)
                    gp.AddArc(rr.TRE, 315, 45);
                gp.AddLine(p4, p5);
                // At the bottom right the right side takes the whole arc when the bottom side has
                // a different, non-empty style.
                if (rr.P5 != rr.P6)
                {
                    if (IsSameStyle(Next) || Next.IsEmpty())
                        gp.AddArc(rr.BRE, 0, 45);
                    else
                        gp.AddArc(rr.BRE, 0, 90);
                }
            }
        }

        private class BottomBorder : Border
        {
            /// <summary>
            /// The bottom side runs from right to left and extends to the outer edges on mismatched
            /// square corners.
            /// </summary>
            public override void AddPath(GraphicsPath gp, Rectangle r, GraphicsUtils.RoundRectangle rr)
            {
                //special case to fix incorrect rendering with Split line
                Point p8;
                if (IsSameStyle(Prev) || rr.P5 != rr.P6)
                    p8 = rr.P6;
                else
                    p8 = new Point(r.Right, rr.P6.Y);
                Point p1;
                if (IsSameStyle(Next) || rr.P7 != rr.P8)
                    p1 = rr.P7;
                else
                    p1 = new Point(r.Left, rr.P7.Y);
                if (rr.P5 != rr.P6)
                    gp.AddArc(rr.BRE, 45, 45);
                gp.AddLine(p8, p1);
                // The bottom left corner follows the same rule, comparing with the left side.
                if (rr.P7 != rr.P8)
                {
                    if (IsSameStyle(Next) || Next.IsEmpty())
                        gp.AddArc(rr.BLE, 90, 45);
                    else
                        gp.AddArc(rr.BLE, 90, 90);
                }
            }
        }

        /// <summary>
        /// Draws the run of matching sides that contains brd as one path with one pen, so joins
        /// between them are continuous.
        /// </summary>
        private void DrawBorder(Graphics g, Border brd, Rectangle r, GraphicsUtils.RoundRectangle rr)
        {
            // Sides that are already part of a drawn run, or have no width, are skipped.
            if (brd.Processed || brd.Width <= 0)
                return;

            // Walks forward while the next side is unprocessed and matches; the stop at the side
            // before brd keeps the walk inside the four-side ring. start ends as the last side of
            // the run.
            Border start = brd;
            for (; start.Next != brd; start = start.Next)
                if (start.Next.Processed || !start.IsSameStyle(start.Next))
                    break;
            // Walks backward from brd toward start; end is the first side of the run. For matching
            // top and right with different left and bottom, starting at top gives end = top and
            // start = right.
            Border end = brd;
            for (; end.Prev != start; end = end.Prev)
                if (end.Prev.Processed || !end.IsSameStyle(end.Prev))
                    break;

            using (GraphicsPath gp = new GraphicsPath())
            {
                brd = end;
                while (true)
                {
                    // Adds each side from end forward to start and marks it processed, so later
                    // calls for these sides return at once.
                    brd.AddPath(gp, r, rr);
                    brd.Processed = true;
                    if (brd == start) break;
                    else brd = brd.Next;
                }
                // start.Next equals end only when the run covers all four sides, and then the
                // figure is closed into a ring.
                if (start.Next == end) gp.CloseFigure();

                // brd is start here; its line and width stand for the whole run because every side
                // in it matched.
                brd.Line.DrawPath(g, brd.Width, gp);
            }
        }

        private void DrawBorders(
            Graphics graphics,
            Rectangle outerRect,
            OffsetsI borders,
            int radiusX, int radiusY,
            bool roundTopLeft, bool roundTopRight,
            bool roundBottomRight, bool roundBottomLeft,
            LineDef left, LineDef top, LineDef right, LineDef bottom)
        {
            // Fast path for four equal lines of equal width and no rounding: a single rectangle is
            // stroked.
            if (borders.Top > 0 && top.Equals(left) && top.Equals(right) && top.Equals(bottom) &&
                borders.Top == borders.Left && borders.Top == borders.Right && borders.Top == borders.Bottom &&
                    !roundTopLeft && !roundTopRight && !roundBottomLeft && !roundBottomRight)
            {
                // The pen is centered on the outline: a 4 px border is drawn at X + 2, Y + 2 with
                // width and height reduced by 4, keeping the stroke inside outerRect.
                int d = borders.Top;
                int dt = d / 2;
                top.DrawRectangle(
                    graphics,
                    d,
                    outerRect.X + dt,
                    outerRect.Y + dt,
                    outerRect.Width - d,
                    outerRect.Height - d);
            }
            else
            {
                GraphicsUtils.RoundRectangle rr;
                // The corner points and arcs are computed once and shared by all four sides.
                GraphicsUtils.GetRoundRectanglePoints(outerRect, borders.Left, borders.Top, borders.Right, borders.Bottom,
                    radiusX, radiusY,
                    roundTopLeft, roundTopRight, roundBottomRight, roundBottomLeft, out rr);

                Border left_brd = new LeftBorder();
                Border top_brd = new TopBorder();
                Border right_brd = new RightBorder();
                Border bottom_brd = new BottomBorder();

                // Links the ring in clockwise order: left follows bottom and precedes top.
                left_brd.Init(bottom_brd, top_brd, left, borders.Left);
                top_brd.Init(left_brd, right_brd, top, borders.Top);
                right_brd.Init(top_brd, bottom_brd, right, borders.Right);
                bottom_brd.Init(right_brd, left_brd, bottom, borders.Bottom);

                // Empty sides are skipped; a side already drawn as part of a neighbor's run
                // returns at once inside DrawBorder.
                if (!top_brd.IsEmpty())
                    DrawBorder(graphics, top_brd, outerRect, rr);
                if (!right_brd.IsEmpty())
                    DrawBorder(graphics, right_brd, outerRect, rr);
                if (!bottom_brd.IsEmpty())
                    DrawBorder(graphics, bottom_brd, outerRect, rr);
                if (!left_brd.IsEmpty())
                    DrawBorder(graphics, left_brd, outerRect, rr);
            }
        }

        private void GetRoundBorderParams(Graphics graphics, OffsetsI borders, out int radiusX, out int radiusY,
            out bool roundTopLeft, out bool roundTopRight, out bool roundBottomRight, out bool roundBottomLeft)
        {
            // The horizontal radius is capped at half the drawn inner width when FC.G(r, maxr)
            // holds, then converted to pixels; the vertical radius uses the drawn inner height.
            double maxr = DrawInnerWidth / 2;
            double r = _borderRadiusX;
            radiusX = Document.FromRU(!FC.G(r, maxr) ? _borderRadiusX : maxr, graphics.DpiX, true);
            maxr = DrawInnerHeight / 2;
            r = _borderRadiusY;
            radiusY = Document.FromRU(!FC.G(r, maxr) ? _borderRadiusY : maxr, graphics.DpiY, true);
            // Corners are rounded only when both radii are positive.
            if (radiusX > 0 && radiusY > 0)
            {
                // An edge counts as rounded when this piece owns it or the object asks for rounded
                // split borders in that direction; after a vertical split the continuing piece has
                // TopEdge false, so its top corners stay square unless BordersSplitVertMode is
                // Round.
                var lEdge = LeftEdge || RenderObject.BordersSplitHorzMode == BordersSplitMode.Round;
                var tEdge = TopEdge || RenderObject.BordersSplitVertMode == BordersSplitMode.Round;
                var bEdge = BottomEdge || RenderObject.BordersSplitVertMode == BordersSplitMode.Round;
                var rEdge = RightEdge || RenderObject.BordersSplitHorzMode == BordersSplitMode.Round;
                // A corner is rounded only when both edges that meet there count as rounded.
                roundTopLeft = lEdge && tEdge;
                roundTopRight = rEdge && tEdge;
                roundBottomRight = rEdge && bEdge;
                roundBottomLeft = lEdge && bEdge;
            }
            else
            {
                roundTopLeft = false;
                roundTopRight = false;
                roundBottomRight = false;
                roundBottomLeft = false;
            }
        }

        /// <summary>
        /// Возвращает clip-область для рисования границ контента.
        /// </summary>
        /// <param name="graphics">Объект графики.</param>
        /// <param name="outerRect">Прямоугольник.</param>
        /// <param name="borders">Границы.</param>
        /// <param name="useGdiDrawing">Определяет, следует ли подготовить коллекцию битов Rgn.</param>
        /// <param name="clipPath">Путь clip-области.</param>
        /// <param name="clipRegion">Clip-регион.</param>
        protected void GetRoundBorderClipping(Graphics graphics, Rectangle outerRect, OffsetsI borders, bool useGdiDrawing,
            out GraphicsPath clipPath, out IntPtr clipRegion)
        {
            // Returns a null path and a zero region when no corner is rounded, which callers use
            // to skip clipping.
            int radiusX, radiusY;
            bool roundTopLeft, roundTopRight, roundBottomRight, roundBottomLeft;
            GetRoundBorderParams(graphics, borders, out radiusX, out radiusY, out roundTopLeft, out roundTopRight, out roundBottomRight, out roundBottomLeft);
            if (!roundTopLeft && !roundTopRight && !roundBottomLeft && !roundBottomRight)
            {
                clipPath = null;
                clipRegion = IntPtr.Zero;

            }
            else
            {
                // The path is always built for rounded corners; the caller owns it and must
                // dispose it.
                clipPath = GraphicsUtils.CreateRoundClipPath(outerRect, new Size(radiusX, radiusY), borders.Left, borders.Top,
                    borders.Right, borders.Bottom, roundTopLeft, roundTopRight, roundBottomRight, roundBottomLeft);
                // A GDI region is created only for GDI drawing, with the device context borrowed
                // from the graphics and released in finally. The caller must delete the region
                // with DeleteObject.
                if (useGdiDrawing)
                {
                    IntPtr hdc = graphics.GetHdc();
                    try
                    {
                        clipRegion = GraphicsUtils.CreateRoundClipRegion(hdc, outerRect, new Size(radiusX, radiusY), borders.Left, borders.Top,
                            borders.Right, borders.Bottom, roundTopLeft, roundTopRight, roundBottomRight, roundBottomLeft);
                    }
                    finally
                    {
                        graphics.ReleaseHdc();
                    }
                }
                else
                    clipRegion = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Рисование границ фрагемента контента.
        /// </summary>
        /// <param name="graphics">Объект графики.</param>
        /// <param name="outerRect">Внешний прямоугольник.</param>
        /// <param name="borders">Границы для рисования.</param>
        protected virtual void DrawBorders(Graphics graphics, Rectangle outerRect, OffsetsI borders)
        {
            // Reads all four border lines from the object's style, with this fragment as the
            // script context.
            Style style = RenderObject.Style;
            LineDef left = (LineDef)style.GetPropValue(Style.c_propBorderLeft, this);
            LineDef top = (LineDef)style.GetPropValue(Style.c_propBorderTop, this);
            LineDef right = (LineDef)style.GetPropValue(Style.c_propBorderRight, this);
            LineDef bottom = (LineDef)style.GetPropValue(Style.c_propBorderBottom, this);
            int radiusX, radiusY;
            bool roundTopLeft, roundTopRight, roundBottomRight, roundBottomLeft;
            // Uses the same radius and corner rules as the clipping path, so the drawn outline
            // matches the clipped background.
            GetRoundBorderParams(graphics, borders, out radiusX, out radiusY, out roundTopLeft, out roundTopRight, out roundBottomRight, out roundBottomLeft);
            DrawBorders(graphics, outerRect, borders, radiusX, radiusY, roundTopLeft, roundTopRight, roundBottomRight, roundBottomLeft, left, top, right, bottom);
        }

        /// <summary>
        /// Рисование контента фрагмента контента.
        /// </summary>
        /// <param name="graphics">Объект графики.</param>
        /// <param name="clipRect">Прямоугольник отсечения.</param>
        /// <param name="drawRect">Прямоугольник рисования.</param>
        protected virtual void InternalDraw(Graphics graphics, Rectangle clipRect, Rectangle drawRect, bool renderInputControls, bool renderChildren)
        {
        }

        /// <summary>
        /// Рисование контента фрагмента контента GDI.
        /// </summary>
        /// <param name="dc">Контент отображения устройств.</param>
        /// <param name="clipRect">Прямоугольник отсечения.</param>
        /// <param name="drawRect">Прямоугольник рисования.</param>
        protected virtual void InternalDraw(GraphicsUtils.GdiDc dc, Rectangle clipRect, Rectangle drawRect, bool renderInputControls, bool renderChildren)
        {
        }

        /// <summary>
        /// Рисования содержимого фрагмента контента.
        /// </summary>
        /// <param name="graphics">Объект графики.</param>
        /// <param name="innerBoundsPx">Граница внутреннего прямоугольника.</param>
        /// <param name="parentContentBoundsPx">Границы родительского объекта.</param>
        /// <param name="renderInputControls">Определяет, рисовать ли входные элементы управления.</param>
        /// <param name="renderChildren">Определяет, рисовать ли дочерние фрагменты.</param>
        /// <param name="borderClipRegion">Регион отсечения для скругленных границ.</param>
        protected virtual void DrawContent(Graphics graphics, Rectangle innerBoundsPx, Rectangle parentContentBoundsPx,
            bool renderInputControls, bool renderChildren, IntPtr borderClipRegion)
        {
            // Draws this fragment's content and, unless the fragment draws them itself, its
            // children, inside a clip that is narrowed only when needed.
            Rectangle drawInnerBoundsPx;
            GetDrawInnerRect(graphics.DpiX, graphics.DpiY, innerBoundsPx, out drawInnerBoundsPx);
            DrawingFlagsEnum flags = GetDrawingFlags(renderInputControls);
            var pcbr = parentContentBoundsPx;
            // The parent bounds are grown by one pixel, so an overhang of up to one pixel does not
            // by itself trigger clipping.
            pcbr.Inflate(1, 1);

            Rectangle cb = innerBoundsPx;
            // Clipping is needed when the drawing flags ask for it or when the draw-inner offsets
            // differ from zero, as on split pieces where content extends past the visible part.
            bool clip = (flags & DrawingFlagsEnum.SetClipping) != 0 || drawInnerBoundsPx != innerBoundsPx;
            // A fragment that sticks out of a clipping parent's content area is clipped to the
            // intersection of its inner rectangle and that area.
            if (ClipParent && !parentContentBoundsPx.IsEmpty && !pcbr.Contains(innerBoundsPx))
            {
                clip = true;
                cb = Rectangle.Intersect(cb, parentContentBoundsPx);
            }
            Region savedClip = null;
            if (clip)
            {
                // The current clip is saved and put back in finally; the saved Region is disposed
                // after being reassigned.
                savedClip = graphics.Clip;
                graphics.SetClip(cb, CombineMode.Intersect);
            }
            try
            {
                // Content drawing is skipped entirely when the flags report empty content;
                // children are still drawn.
                if ((flags & DrawingFlagsEnum.ContentIsEmpty) == 0) //рисуем контент, если он НЕ пуст
                {
                    // On the GDI path the same clip rectangle is applied to the device context and
                    // then ANDed with the rounded border region, so GDI content respects rounded
                    // corners.
                    if ((flags & DrawingFlagsEnum.UseGdiDrawing) != 0)
                    {
                        using (GraphicsUtils.GdiDc gdi = new GraphicsUtils.GdiDc(graphics, true))
                        {
                            if (clip)
                                gdi.SetClipRegion(cb);
                            if (borderClipRegion != IntPtr.Zero)
                                gdi.SetClipRegion(borderClipRegion, global::C1.Util.Win.Win32.RGN_AND);
                            InternalDraw(gdi, cb, drawInnerBoundsPx, renderInputControls, renderChildren);
                        }
                    }
                    else
                        InternalDraw(graphics, cb, drawInnerBoundsPx, renderInputControls, renderChildren);
                }

                // Children are drawn here unless the flags say this fragment draws them itself.
                if (renderChildren && HasChildren && (flags & DrawingFlagsEnum.OwnsChildDrawing) == 0)
                {
                    foreach (RenderFragment ch in Children)
                    {
                        // Child bounds are relative to this fragment's inner area, so they are
                        // offset by the inner rectangle's origin in pixels.
                        Rectangle r = Document.FromRU(ch._bounds, graphics.DpiX, graphics.DpiY);
                        r.Offset(innerBoundsPx.Left, innerBoundsPx.Top);
                        // Children entirely outside the clip are skipped, unless this object does
                        // not clip, in which case every child is drawn.
                        if (r.IntersectsWith(cb) || !RenderObject.Clip)
                            ch.Draw(graphics, r, cb, renderInputControls, renderChildren);
                    }
                }
            }
            finally
            {
                if (clip)
                {
                    graphics.Clip = savedClip;
                    if (savedClip != null)
                        savedClip.Dispose();
                }
            }
        }
        #endregion

        #region splitting

        /// <summary>
        /// Определяет список вертикальных разрывов страницы, находящихся внутри контента.
        /// </summary>
        /// <param name="splits">Список вертикальных разрывов страницы, находящихся внутри контента.</param>
        protected virtual void GetHorzSplits(List<double> splits)
        {
        }

        /// <summary>
        /// Определяет список горизонтальных разрывов страницы, находящихся внутри контента.
        /// </summary>
        /// <param name="splits">Список горизонтальных разрывов страницы, находящихся внутри контента.</param>
        protected virtual void GetVertSplits(List<double> splits)
        {
        }

        /// <summary>
        /// Создает новый экземпляр класса <see cref="C1.FenleVel.SplitParams"/>.
        /// </summary>
        /// <returns>Новый экземпляр класса <see cref="C1.FenleVel.SplitParams"/>.</returns>
        protected virtual SplitParams CreateSplitParams()
        {
            // Factory for the split parameters; a fragment type that needs extra fields returns
            // its own SplitParams subclass.
            return new SplitParams();
        }

        /// <summary>
        /// Определяет экземпляр класса <see cref="C1.FenleVel.SplitParams"/>.
        /// </summary>
        /// <param name="splitVert">Вертикальный разрыв страницы контента (true), горизонтальный разрыв страницы (false).</param>
        /// <param name="pos">Позиция страницы, где происходит разделение содержимого.</param>
        /// <param name="splitContext">Контекст разбиения страницы на области контента.</param>
        /// <returns>Определенный экземпляр класса <see cref="C1.FenleVel.SplitParams"/>.</returns>
        protected virtual SplitParams InitializeSplitParams(bool splitVert, SplitPos pos, SplitContext splitContext)
        {
            // Fills the parameters for one split attempt. The Min and Max fields hold the leading
            // and trailing sides along the cut direction.
            SplitParams p = CreateSplitParams();
            p.SplitContext = splitContext;
            p.SplitPos = pos;
            p.SplitVert = splitVert;
            p.ReprintHeaderSize = 0;
            p.ReprintFooterSize = 0;
            p.ChildrenSplitPosOffset = 0;
            // A vertical split cuts across the height, so top is the leading side and bottom the
            // trailing one; a horizontal split uses left and right.
            if (splitVert)
            {
                p.SpacingMin = _spacing.Top;
                p.SpacingMax = _spacing.Bottom;
                p.PaddingMin = _padding.Top;
                p.PaddingMax = _padding.Bottom;
                p.BorderMin = _borders.Top;
                p.BorderMax = _borders.Bottom;
                // Size along the cut and content size across it: bounds 200 x 300 with inner left
                // and right of 5 give 300 and 190.
                p.SplitDimensionSize = _bounds.Height;
                p.NonSplitDimensionContentSize = _bounds.Width - InnerLeft - InnerRight;
                p.BordersSplitMode = RenderObject.BordersSplitVertMode;
                p.ChildrenAlwaysCanSplit = ChildrenAlwaysCanSplitVert;
            }
            else
            {
                p.SpacingMin = _spacing.Left;
                p.SpacingMax = _spacing.Right;
                p.PaddingMin = _padding.Left;
                p.PaddingMax = _padding.Right;
                p.BorderMin = _borders.Left;
                p.BorderMax = _borders.Right;
                p.SplitDimensionSize = _bounds.Width;
                p.NonSplitDimensionContentSize = _bounds.Height - InnerTop - InnerBottom;
                p.BordersSplitMode = RenderObject.BordersSplitHorzMode;
                p.ChildrenAlwaysCanSplit = ChildrenAlwaysCanSplitHorz;
            }
            return p;
        }

        protected virtual bool FindVertSplitPosContent(SplitParams p)
        {
            // The base accepts any position. An override may move ContentRealSplitPos to a valid
            // break point; FindSplitPos rejects a moved position on a hard break.
            return true;
        }

        /// <summary>
        /// Разделяет по вертикали область контента. Создает разделенную область <paramref name="newFragment" />.
        /// </summary>
        /// <param name="newFragment">Разделенная область рисования контента.</param>
        /// <param name="p">Параметры разделения.</param>
        protected virtual void SplitVertContent(RenderFragment newFragment, SplitParams p)
        {
            // Both pieces keep the whole content and show different parts of it. The new leading
            // piece gets a negative bottom inset equal to the content that moves on, and this
            // piece gets a negative top inset equal to the content already shown.
            newFragment._drawInner.Left = _drawInner.Left;
            newFragment._drawInner.Right = _drawInner.Right;
            newFragment._drawInner.Top = _drawInner.Top;
            // For an inner height of 300 cut at 120 with no earlier insets, the bottom inset
            // becomes -180, so once the leading piece's inner height is 120 its drawing area is
            // still 300 high and DrawContent clips it.
            newFragment._drawInner.Bottom = _drawInner.Bottom - (_bounds.Height - InnerTop - InnerBottom - p.ContentRealSplitPos);
            // This piece then starts its drawing 120 above its inner top, so its visible part
            // begins where the leading piece stopped.
            _drawInner.Top = _drawInner.Top - p.ContentRealSplitPos;
        }

        protected virtual bool FindHorzSplitPosContent(SplitParams p)
        {
            // Same base rule as FindVertSplitPosContent, for horizontal cuts.
            return true;
        }

        /// <summary>
        /// Разделяет по горизонтали область контента. Создает разделенную область <paramref name="newFragment" />.
        /// </summary>
        /// <param name="newFragment">Разделенная область рисования контента.</param>
        /// <param name="p">Параметры разделения.</param>
        protected virtual void SplitHorzContent(RenderFragment newFragment, SplitParams p)
        {
            // Horizontal counterpart of SplitVertContent using left and right insets: a cut at 120
            // in an inner width of 300 gives the leading piece a right inset of -180 and this
            // piece a left inset of -120.
            newFragment._drawInner.Top = _drawInner.Top;
            newFragment._drawInner.Bottom = _drawInner.Bottom;
            newFragment._drawInner.Left = _drawInner.Left;
            newFragment._drawInner.Right = _drawInner.Right - (_bounds.Width - InnerLeft - InnerRight - p.ContentRealSplitPos);
            _drawInner.Left = _drawInner.Left - p.ContentRealSplitPos;
        }

        /// <summary>
        /// Разделяет дочерние области содержимого.
        /// </summary>
        /// <param name="newFragment">Разделенный экземпляр класса <see cref="C1.FenleVel.RenderFragment"/>.</param>
        /// <param name="p">Параметры разделения.</param>
        /// <param name="splitPos">Позиция.</param>
        /// <param name="nonSplitOffset">Смещение.</param>
        /// <param name="splitOffset">Смещение.</param>
        protected void SplitChildren(RenderFragment newFragment, SplitParams p, double splitPos, double nonSplitOffset, double splitOffset)
        {
            // Moves children between the two pieces. Each child falls into one of four cases:
            // wholly before the cut, wholly after it, straddling with Cut behavior, or straddling
            // and either copied or split.
            int pos = 0;
            // The index moves on only when the child stays; RemoveAt shifts the next child into
            // the same position.
            while (pos < Children.Count)
            {
                RenderFragment ch = Children[pos];
                double chbefore, chafter;
				CellSplitBehaviorEnum bhv = CellSplitBehaviorEnum.Split;
                if (p.SplitVert)
                {
                    chbefore = ch._bounds.Top;
                    chafter = ch._bounds.Bottom;
                    if (ch.RenderObject.TableCellInt != null)
                        bhv = ch.RenderObject.TableCellInt.VertSplitBehavior;
                }
                else
                {
                    chbefore = ch._bounds.Left;
                    chafter = ch._bounds.Right;
                    if (ch.RenderObject.TableCellInt != null)
                        bhv = ch.RenderObject.TableCellInt.HorzSplitBehavior;
                }
                // A child ending at or before the cut moves to the leading piece unchanged.
                if (Document.FC.LEQ(chafter, splitPos))
                {
                    ch.ParentInt = newFragment;
                    newFragment.Children.Add(ch);
                    Children.RemoveAt(pos);
                }
                else if (Document.FC.GEQ(chbefore, splitPos))
                {
                    if (p.SplitVert)
                        ch._bounds.Offset(0, -nonSplitOffset);
                    else
                        ch._bounds.Offset(-nonSplitOffset, 0);
                    pos++;
                }
                else if (bhv == CellSplitBehaviorEnum.Cut)
                {
                    // A straddling Cut child moves to the leading piece and is truncated at the
                    // cut, so the remainder does not show it.
                    ch.ParentInt = newFragment;
                    if (p.SplitVert)
                        ch._bounds.Height = splitPos - ch._bounds.Top;
                    else
                        ch._bounds.Width = splitPos - ch._bounds.Left;
                    newFragment.Children.Add(ch);
                    Children.RemoveAt(pos);
                }
                else
                {
                    // A straddling Copy child is cloned into the leading piece, truncated at the
                    // cut, and the child itself starts at splitOffset with the cloned part
                    // removed: for a cut at 100 and a child at 80..130, the clone spans 80..100
                    // and the child keeps height 30.
                    if (bhv == CellSplitBehaviorEnum.Copy)
                    {
                        RenderFragment newCloneFragment = ch.Clone();
                        newCloneFragment.ParentInt = newFragment;
                        newFragment.Children.Add(newCloneFragment);
                        if (p.SplitVert)
                        {
                            newCloneFragment._bounds.Height = splitPos - ch._bounds.Top;
                            ch._bounds.Y = splitOffset;
                            ch._bounds.Height = ch._bounds.Height - newCloneFragment._bounds.Height;
                        }
                        else
                        {
                            newCloneFragment._bounds.Width = splitPos - ch._bounds.Left;
                            ch._bounds.X = splitOffset;
                            ch._bounds.Width = ch._bounds.Width - newCloneFragment._bounds.Width;
                        }
                    }
                    else
                    {
                        // Any other straddling child is split recursively with the parameters
                        // FindSplitPos recorded. The dictionary indexer throws when a straddling
                        // child has no entry, so FindSplitPos must have recorded one for it.
                        RenderFragment newChFragment = ch.Split(p.ChildrenSplitParams[ch]);
                        // Split places the new child piece at 0,0, so it is moved to the child's
                        // current position inside the leading piece.
                        newChFragment._bounds.Offset(ch._bounds.Left, ch._bounds.Top);
                        newChFragment.ParentInt = newFragment;
                        newFragment.Children.Add(newChFragment);
                        // The child itself continues at splitOffset, which is the size of any
                        // reprinted header.
                        if (p.SplitVert)
                            ch._bounds.Y = splitOffset;
                        else
                            ch._bounds.X = splitOffset;
                    }
                    pos++;
                }
            }
        }

        protected virtual void CalcNeedReresolving(SplitParams p)
        {
            // Without split children there is nothing to lay out again.
            if (p.ChildrenSplitParams == null || p.ChildrenSplitParams.Count == 0)
            {
                p.NeedReresolving = false;
                return;
            }
            foreach (SplitParams cp in p.ChildrenSplitParams.Values)
            {
                // A child whose pieces each got their own leading border or padding has changed
                // size.
                if (cp.BordersSplitMode != BordersSplitMode.Keep && (!FC.EQ(cp.BorderMin, 0) || !FC.EQ(cp.PaddingMin, 0)))
                {
                    p.NeedReresolving = true;
                    return;
                }
                // A child that reprints a header has also grown.
                if (!FC.EQ(cp.ReprintHeaderSize, 0))
                {
                    p.NeedReresolving = true;
                    return;
                }
                if (cp.NeedReresolving)
                {
                    p.NeedReresolving = true;
                    return;
                }
            }
            // Otherwise re-layout is needed only when the children were not all cut at the same
            // position.
            p.NeedReresolving = !p.AllChildrenSplitInSamePlace;
        }

        /// <summary>
        /// Разделяет содержимое контента.
        /// </summary>
        /// <param name="newFragment">Разделенный экземпляр класса <see cref="C1.FenleVel.RenderFragment"/>.</param>
        /// <param name="p">Параметры разделения.</param>
        protected virtual void Split(RenderFragment newFragment, SplitParams p)
        {
            //border radius
            newFragment._borderRadiusY = _borderRadiusY;
            newFragment._borderRadiusX = _borderRadiusX;
            //copy common properties
            newFragment._bounds.X = 0;
            // The leading piece starts at 0,0; SplitChildren moves it to its place when it becomes
            // a child piece, and its leading offsets are copied because it keeps the leading
            // edges.
            newFragment._bounds.Y = 0;
            newFragment._spacing.Left = _spacing.Left;
            newFragment._borders.Left = _borders.Left;
            newFragment._padding.Left = _padding.Left;
            newFragment._spacing.Top = _spacing.Top;
            newFragment._borders.Top = _borders.Top;
            newFragment._padding.Top = _padding.Top;

            //copy specific properties
            if (p.SplitVert)
            {
                // Across the cut, the leading piece keeps the full width and the right side
                // offsets.
                newFragment._bounds.Width = _bounds.Width;
                newFragment._spacing.Right = _spacing.Right;
                newFragment._borders.Right = _borders.Right;
                newFragment._padding.Right = _padding.Right;
                // When borders are not kept open, the leading piece closes with its own bottom
                // border and padding but no spacing, and this piece loses only its top spacing, so
                // each piece shows a full frame.
                if (p.BordersSplitMode != BordersSplitMode.Keep)
                {
                    newFragment._spacing.Bottom = 0;
                    newFragment._borders.Bottom = _borders.Bottom;
                    newFragment._padding.Bottom = _padding.Bottom;
                    _spacing.Top = 0;
                }
                else
                {
                    // With BordersSplitMode.Keep, both sides of the cut lose all offsets, leaving
                    // the frame open where the pieces meet.
                    newFragment._spacing.Bottom = 0;
                    newFragment._borders.Bottom = 0;
                    newFragment._padding.Bottom = 0;
                    _spacing.Top = 0;
                    _borders.Top = 0;
                    _padding.Top = 0;
                }
                // The leading piece keeps the top edge and gives up the bottom one; this piece
                // gives up the top edge.
                newFragment.TopEdge = TopEdge;
                newFragment.LeftEdge = LeftEdge;
                newFragment.RightEdge = RightEdge;
                newFragment.BottomEdge = false;
                TopEdge = false;
                
                SplitVertContent(newFragment, p);

                // The leading piece's size along the cut is the one FindSplitPos computed.
                newFragment._bounds.Height = p.NewFragmentSize;
                // This piece shrinks by the consumed part: height 300, leading inner top 10, cut
                // at 120, own inner top 10 and no header give 300 - 10 - 120 + 10 = 180.
                _bounds.Height = _bounds.Height - newFragment.InnerTop - p.ContentRealSplitPos + InnerTop + p.ReprintHeaderSize;
            }
            else
            {	//Horz
                // Horizontal counterpart: the leading piece keeps the height and bottom offsets,
                // left and right take the roles of top and bottom, and LeftEdge moves to the
                // leading piece.
                newFragment._bounds.Height = _bounds.Height;
                newFragment._spacing.Bottom = _spacing.Bottom;
                newFragment._borders.Bottom = _borders.Bottom;
                newFragment._padding.Bottom = _padding.Bottom;
                if (p.BordersSplitMode != BordersSplitMode.Keep)
                {
                    newFragment._spacing.Right = 0;
                    newFragment._borders.Right = _borders.Right;
                    newFragment._padding.Right = _padding.Right;
                    _spacing.Left = 0;
                }
                else
                {
                    newFragment._spacing.Right = 0;
                    newFragment._borders.Right = 0;
                    newFragment._padding.Right = 0;
                    _spacing.Left = 0;
                    _borders.Left = 0;
                    _padding.Left = 0;
                }

                newFragment.TopEdge = TopEdge;
                newFragment.LeftEdge = LeftEdge;
                newFragment.BottomEdge = BottomEdge;
                newFragment.RightEdge = false;
                LeftEdge = false;

				SplitHorzContent(newFragment, p);

                newFragment._bounds.Width = p.NewFragmentSize;
                // Same arithmetic as the vertical case, with inner left offsets.
                _bounds.Width = _bounds.Width - newFragment.InnerLeft - p.ContentRealSplitPos + InnerLeft + p.ReprintHeaderSize;
            }
            if (HasChildren)
            {
                // Children are cut at the content position plus the children offset; those after
                // the cut move back by the cut minus the header size, and straddling ones continue
                // at the header size.
                SplitChildren(newFragment, p, p.ContentRealSplitPos + p.ChildrenSplitPosOffset, p.ContentRealSplitPos - p.ReprintHeaderSize, p.ReprintHeaderSize);
            }

			if (p.SplitContext.Splits != null)
			{
				foreach (Split sp in p.SplitContext.Splits)
				{
					// Recorded splits owned by this fragment that lie after the cut move back by
					// the same amount as the children, so they stay aligned with the remaining
					// content.
					if (sp.Owner == this && FC.GEQ(sp.Position, p.ContentRealSplitPos))
						sp.Position -= p.ContentRealSplitPos - p.ReprintHeaderSize;
				}
                // For a top-level fragment the positions of all splits relative to the top parent
                // are recalculated after the shift.
                if (Parent == null)
                {
                    if (p.SplitVert)
                        p.SplitContext.Splits.UpdatePositionInTopParentVert();
                    else
                        p.SplitContext.Splits.UpdatePositionInTopParentHorz();
                }
			}

            // Runs last, because it reads the ChildrenSplitParams that FindSplitPos set and that
            // are used above.
            CalcNeedReresolving(p);
        }

        /// <summary>
        /// When an override returns true, FindSplitPos treats every child as splittable in that
        /// direction, whatever its own split behavior.
        /// </summary>
        protected virtual bool ChildrenAlwaysCanSplitHorz
        {
            get { return false; }
        }

        protected virtual bool ChildrenAlwaysCanSplitVert
        {
            get { return false; }
        }
        #endregion

        #region tools

        /// <summary>
        /// Removes this fragment and all its descendants from their objects' fragment lists; the
        /// fragments themselves and their tree links are left unchanged.
        /// </summary>
        internal void DetachFromRenderObject()
        {
            if (RenderObject != null && RenderObject.HasFragments)
                RenderObject.Fragments.Remove(this);
            if (HasChildren)
            {
                foreach (RenderFragment ch in Children)
                    ch.DetachFromRenderObject();
            }
        }

        /// <summary>
        /// The three Paint* methods give internal callers access to the protected virtual drawing
        /// steps.
        /// </summary>
        internal void PaintBackground(Graphics graphics, Rectangle backgroundRect)
        {
            DrawBackground(graphics, backgroundRect);
        }

        internal void PaintBorders(Graphics graphics, Rectangle outerRect, OffsetsI borders)
        {
            DrawBorders(graphics, outerRect, borders);
        }

        internal void PaintContent(Graphics graphics, Rectangle innerBoundsPx, Rectangle parentContentBoundsPx,
            bool renderInputControls, bool renderChildren, IntPtr borderClipRegion)
        {
            DrawContent(graphics, innerBoundsPx, parentContentBoundsPx, renderInputControls, renderChildren, borderClipRegion);
        }

        /// <summary>
        /// Moves coord across the stacking direction according to flow alignment; Near and Default
        /// leave it unchanged.
        /// </summary>
        internal void DoFlowAlignment(ref double coord, double objectSize, double parentAreaSize)
		{
            FlowAlignEnum fa = RenderObject.Style.GetFlowAlign(this);
            // A Default alignment on the object's own style falls back to the children alignment
            // of the parent object's style, or of the document style for a top-level object.
            if (fa == FlowAlignEnum.Default)
            {
                Style style = RenderObject.Parent == null ? Document.Style : RenderObject.Parent.Style;
                fa = style.GetFlowAlignChildren(this);
            }
            switch (fa)
            {
                case FlowAlignEnum.Center:
                    // Alignment applies only when FC.GEQ(objectSize, parentAreaSize) is false. For
                    // parent 100, object 60 and coord 0, Center gives 20 and Far gives 40.
                    if (!FC.GEQ(objectSize, parentAreaSize))
                        coord += (parentAreaSize - objectSize) / 2;
                    break;
                case FlowAlignEnum.Far:
                    if (!FC.GEQ(objectSize, parentAreaSize))
                        coord += (parentAreaSize - objectSize);
                    break;
            }
        }

        /// <summary>
        /// Override point for fragment types that need a subclass of FragmentResolvedInfo.
        /// </summary>
        internal virtual FragmentResolvedInfo CreateFragmentResolvedInfo()
        {
            return new FragmentResolvedInfo();
        }

        /// <summary>
        /// Starts a re-resolving pass and returns the saved resolved info that
        /// RestoreAfterReresolving needs; the mode follows the split direction.
        /// </summary>
        internal Hashtable PrepareForReresolving(SplitParams p, bool forceReresolving)
        {
            Hashtable saveList = new Hashtable();
            PrepareForReresolving(saveList, p, forceReresolving, p.SplitVert ? ReresolvingModeEnum.SplitVert : ReresolvingModeEnum.SplitHorz);
            return saveList;
        }

        /// <summary>
        /// Saves the object's resolved info in the list and gives the object a fresh one seeded
        /// from this fragment's current offsets, radii and, where allowed, sizes; then does the
        /// same for all descendants.
        /// </summary>
        internal void PrepareForReresolving(Hashtable list, SplitParams p,
            bool forceReresolving, ReresolvingModeEnum reresolvingMode)
        {
            FragmentResolvedInfo oldResolvedInfo = RenderObject.ResolvedInfo;
            // Hashtable.Add throws on a duplicate key, so each render object must appear only once
            // in the subtree being prepared.
            list.Add(RenderObject, RenderObject.ResolvedInfoInt);
            RenderObject.ResolvedInfoInt = RenderObject.CreateResolvedInfo();
            FragmentResolvedInfo newResolvedInfo = RenderObject.ResolvedInfoInt;
            // Offsets and radii are copied from the laid-out fragment, so the new pass keeps the
            // values this piece already has after splitting.
            newResolvedInfo.SetDim(RefDim.SpacingLeft, _spacing.Left);
            newResolvedInfo.SetDim(RefDim.SpacingTop, _spacing.Top);
            newResolvedInfo.SetDim(RefDim.SpacingRight, _spacing.Right);
            newResolvedInfo.SetDim(RefDim.SpacingBottom, _spacing.Bottom);
            newResolvedInfo.SetDim(RefDim.BorderLeft, _borders.Left);
            newResolvedInfo.SetDim(RefDim.BorderTop, _borders.Top);
            newResolvedInfo.SetDim(RefDim.BorderRight, _borders.Right);
            newResolvedInfo.SetDim(RefDim.BorderBottom, _borders.Bottom);
            newResolvedInfo.SetDim(RefDim.PaddingLeft, _padding.Left);
            newResolvedInfo.SetDim(RefDim.PaddingTop, _padding.Top);
            newResolvedInfo.SetDim(RefDim.PaddingRight, _padding.Right);
            newResolvedInfo.SetDim(RefDim.PaddingBottom, _padding.Bottom);

            newResolvedInfo.SetDim(RefDim.RadiusX, _borderRadiusX);
            newResolvedInfo.SetDim(RefDim.RadiusY, _borderRadiusY);

            // For a split or a forced pass, a size is kept only when it is not automatic and the
            // mode includes that split direction; otherwise it is cleared and computed again.
            if (p != null || forceReresolving)
            {
                // In SplitVert mode a fixed-size object keeps its Height from _bounds and has its
                // Width cleared, since the horizontal-split bit is not set.
                if (((Unit)RenderObject.ActualWidth).IsAuto || (reresolvingMode & ReresolvingModeEnum.SplitHorz) == 0)
                    newResolvedInfo.ResetDim(RefDim.Width);
                else
                    newResolvedInfo.SetDim(RefDim.Width, _bounds.Width);
                if (((Unit)RenderObject.ActualHeight).IsAuto || (reresolvingMode & ReresolvingModeEnum.SplitVert) == 0)
                    newResolvedInfo.ResetDim(RefDim.Height);
                else
                    newResolvedInfo.SetDim(RefDim.Height, _bounds.Height);
            }
            else
            {
                // Fragments that were not split and are not forced keep both current sizes.
                newResolvedInfo.SetDim(RefDim.Width, _bounds.Width);
                newResolvedInfo.SetDim(RefDim.Height, _bounds.Height);
            }
            // Relative positions are always cleared, so children are placed again by the new pass.
            newResolvedInfo.ResetDim(RefDim.RelLeft);
            newResolvedInfo.ResetDim(RefDim.RelTop);

            bool forceChildrenReresolving = false;
            InternalPrepareForReresolving(newResolvedInfo, oldResolvedInfo, p, reresolvingMode, ref forceChildrenReresolving);

            if (HasChildren)
            {
                // A request from the hook to force children is added to the inherited flag before
                // recursing.
                forceReresolving |= forceChildrenReresolving;
                // Children without their own split parameters get null, so unless forced they keep
                // their sizes.
                if (p == null || p.ChildrenSplitParams == null)
                {
                    foreach (RenderFragment ch in _children)
                        ch.PrepareForReresolving(list, null, forceReresolving, reresolvingMode);
                }
                else
                {
                    foreach (RenderFragment ch in _children)
                    {
                        if (!p.ChildrenSplitParams.TryGetValue(ch, out SplitParams chp))
                            chp = null;
                        ch.PrepareForReresolving(list, chp, forceReresolving, reresolvingMode);
                    }
                }
            }
        }

        /// <summary>
        /// Puts back the resolved info saved by PrepareForReresolving, carrying over the absolute
        /// corners computed in the new pass so positions found there are kept.
        /// </summary>
        internal void RestoreAfterReresolving(Hashtable saveList)
        {
            // The entry is removed after reading; a missing entry gives null, in which case the
            // corners are not carried over and the object's resolved info becomes null.
            FragmentResolvedInfo ri = (FragmentResolvedInfo)saveList[RenderObject];
            saveList.Remove(RenderObject);
            if (RenderObject.ResolvedInfoInt != null)
            {
                FragmentResolvedInfo resInfo = RenderObject.ResolvedInfoInt;
                // The right-bottom and left-top corners are copied together with their page area,
                // and only when both coordinates of a corner exist.
                if (resInfo.HasDim(RefDim.Right) && resInfo.HasDim(RefDim.Bottom))
                {
                    resInfo.GetRightBottom(out PageAreaBase pa, out double xRight, out double yBottom);
                    if (ri != null)
                    {
                        ri.SetRightBottom(pa, xRight, yBottom);
                    }
                }
                if (resInfo.HasDim(RefDim.Left) && resInfo.HasDim(RefDim.Top))
                {
                    resInfo.GetLeftTop(out PageAreaBase pa, out double xLeft, out double yTop);
                    if (ri != null)
                    {
                        ri.SetLeftTop(pa, xLeft, yTop);
                    }
                }
            }
            RenderObject.ResolvedInfoInt = ri;
            if (HasChildren)
            {
                foreach (RenderFragment ch in _children)
                    ch.RestoreAfterReresolving(saveList);
            }
        }

        /// <summary>
        /// Reports whether this fragment is any ancestor of rfc, not only its direct parent, by
        /// walking up from rfc. A fragment without children returns false at once.
        /// </summary>
        internal bool IsParentFor(RenderFragment rfc)
        {
            if (!HasChildren)
                return false;
            while (rfc.Parent != null)
            {
                if (this == rfc.Parent)
                    return true;
                rfc = rfc.Parent;
            }
            return false;
        }

        /// <summary>
        /// Visits every descendant; this level holds nothing of its own to clear.
        /// </summary>
        internal void ClearTemporaryInfo()
        {
            if (HasChildren)
            {
                foreach (RenderFragment ch in _children)
                    ch.ClearTemporaryInfo();
            }
        }

        /// <summary>
        /// Определяет ограничительные размеры и макетное размещение для область рисования контента.
        /// </summary>
        /// <param name="boundsLeft">Координата X области рисования.</param>
        /// <param name="boundsTop">Координата Y области рисования.</param>
        internal void PrepareLayout(double boundsLeft, double boundsTop)
        {
            // Copies resolved values into the fragment's fields. It must run after resolving,
            // because it reads dimensions from ResolvedInfo without checking that they exist.
            FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
            _bounds.X = boundsLeft;
            _bounds.Y = boundsTop;
            _bounds.Width = ri.Width;
            _bounds.Height = ri.Height;
            // New offset objects are built from the resolved spacing, border and padding values.
            _spacing = new OffsetsD(ri.GetDim(RefDim.SpacingLeft), ri.GetDim(RefDim.SpacingTop),
                ri.GetDim(RefDim.SpacingRight), ri.GetDim(RefDim.SpacingBottom));
            _borders = new OffsetsD(ri.GetDim(RefDim.BorderLeft), ri.GetDim(RefDim.BorderTop),
                ri.GetDim(RefDim.BorderRight), ri.GetDim(RefDim.BorderBottom));
            _padding = new OffsetsD(ri.GetDim(RefDim.PaddingLeft), ri.GetDim(RefDim.PaddingTop),
                ri.GetDim(RefDim.PaddingRight), ri.GetDim(RefDim.PaddingBottom));
            _borderRadiusX = ri.GetDim(RefDim.RadiusX);
            _borderRadiusY = ri.GetDim(RefDim.RadiusY);
            if (HasChildren)
            {
                foreach (RenderFragment ch in _children)
                {
                    FragmentResolvedInfo childRi = ch.RenderObject.ResolvedInfo;
                    // Children are placed at their resolved relative positions, which are relative
                    // to this fragment's inner area.
                    ch.PrepareLayout(childRi.RelLeft, childRi.RelTop);
                }
            }
        }

        /// <summary>
        /// Returns the layout cursor for the next automatically placed child and applies flow
        /// alignment across the stacking direction.
        /// </summary>
        internal void GetChildAutoPos(RenderFragment rfc, ref double x, ref double y)
        {
            FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
            // In inline stacking a child that would overflow the content width wraps: with content
            // width 100, cursor at 70 and a child 40 wide, the cursor moves to x 0 and down by the
            // row's tallest child.
            if (RenderObject.Stacking == StackingRulesEnum.InlineLeftToRight && ri.HasDim(RefDim.Width)
                && FC.G(ri.CurPoint.X + rfc.RenderObject.ResolvedInfo.Width, ri.Width - ri.LeftOffset - ri.RightOffset))
            {
                ri.CurPoint.X = 0;
                ri.CurPoint.Y += ri.MaxHeight;
                ri.MaxHeight = 0;
            }
            x = ri.CurPoint.X;
            y = ri.CurPoint.Y;

            // Block stacking aligns the child across the stacking direction: left-to-right aligns
            // y within the child area height, top-to-bottom aligns x within its width.
            switch (RenderObject.Stacking)
            {
                case StackingRulesEnum.BlockLeftToRight:
                    // The own height is computed first so the child area height used for alignment
                    // exists.
                    CalcLength(RefDim.Height);
					rfc.DoFlowAlignment(ref y, rfc.RenderObject.ResolvedInfo.Height, ri.ChildHeight);
                    break;
                case StackingRulesEnum.BlockTopToBottom:
                    CalcLength(RefDim.Width);
					rfc.DoFlowAlignment(ref x, rfc.RenderObject.ResolvedInfo.Width, ri.ChildWidth);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resolves one spacing or padding side from the style; a missing style value becomes 0
        /// with no page area.
        /// </summary>
        internal void ResolveOffset(RefDim dim, int stylePropIndex)
        {
            FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
            if (ri.HasDim(dim))
                return;
            LengthAbs value = (LengthAbs)RenderObject.Style.
                                                GetPropValue(stylePropIndex, this);
            if (value == null)
                RenderObject.ResolvedInfo.SetDim(dim, null, 0);
            else
                ResolveLengthAbs(dim, value);
        }

        /// <summary>
        /// Resolves one border width from the style's line; a side without a line gets the
        /// predefined empty length.
        /// </summary>
        internal void ResolveBorder(RefDim dim, int stylePropIndex)
        {
            FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
            if (ri.HasDim(dim))
                return;
            LengthAbs l;
            LineDef ld = (LineDef)RenderObject.Style.
                                            GetPropValue(stylePropIndex, this);
            if (ld == null)
                l = LengthAbs.Predefined.Empty;
            else
                l = (LengthAbs)ld.Width.AsUnit;
            ResolveLengthAbs(dim, l);
        }

        /// <summary>
        /// Resolves one corner radius from the style; a missing value gets the predefined empty
        /// length.
        /// </summary>
        internal void ResolveRound(RefDim dim, int stylePropIndex)
        {
            FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
            if (ri.HasDim(dim))
                return;
            LengthAbs l = (LengthAbs)RenderObject.Style.
                                            GetPropValue(stylePropIndex, this);
            if (l == null)
                l = LengthAbs.Predefined.Empty;
            ResolveLengthAbs(dim, l);
        }

        /// <summary>
        /// Spacing and padding are always resolved; borders and radii are skipped when every bit of
        /// the mask below is already set in the resolved flags.
        /// </summary>
        internal void ResolveOffsets()
        {
            ResolveOffset(RefDim.SpacingLeft, Style.c_propSpacingLeft);
            ResolveOffset(RefDim.SpacingTop, Style.c_propSpacingTop);
            ResolveOffset(RefDim.SpacingRight, Style.c_propSpacingRight);
            ResolveOffset(RefDim.SpacingBottom, Style.c_propSpacingBottom);
            ResolveOffset(RefDim.PaddingLeft, Style.c_propPaddingLeft);
            ResolveOffset(RefDim.PaddingTop, Style.c_propPaddingTop);
            ResolveOffset(RefDim.PaddingRight, Style.c_propPaddingRight);
            ResolveOffset(RefDim.PaddingBottom, Style.c_propPaddingBottom);
			const long resolvingBorders = 0xC0F000L;
			FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
			if ((ri.Flags & resolvingBorders) == resolvingBorders)
				return;

            // Radii are resolved before borders because rounded corners change how border widths
            // are filled in.
            ResolveRound(RefDim.RadiusX, Style.c_propBorderRadiusX);
            ResolveRound(RefDim.RadiusY, Style.c_propBorderRadiusY);
            // Rounding is used only when both radii are nonzero by the FC.EQ test; otherwise both
            // are set to 0.
            bool radiusOk = !FC.EQ(ri.GetDim(RefDim.RadiusX), 0) && !FC.EQ(ri.GetDim(RefDim.RadiusY), 0);
            if (!radiusOk)
            {
                ri.SetDim(RefDim.RadiusX, 0);
                ri.SetDim(RefDim.RadiusY, 0);
            }
            ResolveBorder(RefDim.BorderTop, Style.c_propBorderTop);
            // With rounded corners, the top border width is given to every side that has no value
            // yet.
            if (radiusOk)
            {
                double v = ri.GetDim(RefDim.BorderTop);
                if (!ri.HasDim(RefDim.BorderLeft))
                    ri.SetDim(RefDim.BorderLeft, v);
                if (!ri.HasDim(RefDim.BorderRight))
                    ri.SetDim(RefDim.BorderRight, v);
                if (!ri.HasDim(RefDim.BorderBottom))
                    ri.SetDim(RefDim.BorderBottom, v);
                // Each radius is replaced by the border width when FC.G(v, radius) holds.
                if (FC.G(v, ri.GetDim(RefDim.RadiusX)))
                    ri.SetDim(RefDim.RadiusX, v);
                if (FC.G(v, ri.GetDim(RefDim.RadiusY)))
                    ri.SetDim(RefDim.RadiusY, v);
            }
            else
            {
				// Without rounding, each remaining side is resolved from its own style line.
				ResolveBorder(RefDim.BorderLeft, Style.c_propBorderLeft);
				ResolveBorder(RefDim.BorderRight, Style.c_propBorderRight);
				ResolveBorder(RefDim.BorderBottom, Style.c_propBorderBottom);
            }
        }

        /// <summary>
        /// Returns the page action list of the split at a given position in owner's content,
        /// creating and inserting the split when none exists there.
        /// </summary>
        private PageActions GetSplit(SplitCollection splits, RenderFragment owner,
            double position, RefDim coordDim, RefDim spacingDim, RefDim borderDim, RefDim paddingDim)
        {
            RenderFragment fr = owner;
            // Converts the position to top-parent coordinates: owner's leading offsets are added
            // first, then for each level the child's relative coordinate plus the parent's leading
            // offsets. Position 10 with own offsets 2, relative top 50 and parent offsets 5 gives
            // 67.
            double topParentPosition = position + fr.RenderObject.ResolvedInfo.GetDim(spacingDim) +
                fr.RenderObject.ResolvedInfo.GetDim(borderDim) +
                    fr.RenderObject.ResolvedInfo.GetDim(paddingDim);
            while (fr.Parent != null)
			{
                topParentPosition += fr.RenderObject.ResolvedInfo.GetDim(coordDim);
                fr = fr.Parent;
                topParentPosition += fr.RenderObject.ResolvedInfo.GetDim(spacingDim) +
                    fr.RenderObject.ResolvedInfo.GetDim(borderDim) +
                        fr.RenderObject.ResolvedInfo.GetDim(paddingDim);
            }
            Split split;
            int pos;
            // When no split exists at that position, FindSplitByPositionInTopParent reports the
            // index where a new one keeps the collection ordered.
            if (splits.FindSplitByPositionInTopParent(FC, topParentPosition, out pos))
			{
                split = splits[pos];
			}
            else
            {
                split = new Split(owner, position, topParentPosition);
                splits.Insert(pos, split);
            }
            // Every request that resolves to the same position shares one action list.
            return split.PageActions;
        }

		/// <summary>
		/// Handles a break at or before the start of owner. It climbs while the position stays at
		/// or before 0, using the child's relative coordinate as the new position; owner and
		/// position are updated through ref.
		/// </summary>
		private PageActions GetSplitPositionUp(ref RenderFragment owner, ref double position, RefDim coordDim)
		{
            if (FC.LEQ(position, 0))
            {
                // A top-level owner with such a position takes the actions that run before the
                // whole object.
                if (owner.Parent == null)
                {
                    return owner.RenderObject.ResolvedInfo.PageActionsBefore;
                }
                else
                {
                    do
                    {
                        position = owner.RenderObject.ResolvedInfo.GetDim(coordDim);
                        owner = owner.Parent;
                    } while (owner.Parent != null && FC.LEQ(position, 0));

                    // Reaching the top still at or before 0 also returns the before-list;
                    // otherwise null tells the caller to record a split at the updated owner and
                    // position.
                    if (owner.Parent == null && FC.LEQ(position, 0))
                    {
                        return owner.RenderObject.ResolvedInfo.PageActionsBefore;
                    }
                }
            }
            // A position inside owner needs an ordinary split, which the caller creates.
            return null;
		}

        /// <summary>
        /// Mirror of GetSplitPositionUp for a break at or after owner's end: the position becomes
        /// the child's relative end coordinate and is compared with the parent's child area extent,
        /// and the top-level result is the after-list.
        /// </summary>
        private PageActions GetSplitPositionDown(ref RenderFragment owner, ref double position, RefDim coordDim, RefDim widthDim)
        {
            if (FC.GEQ(position, owner.RenderObject.ResolvedInfo.GetDim(widthDim)))
            {
                if (owner.Parent == null)
                {
                    return owner.RenderObject.ResolvedInfo.PageActionsAfter;
                }
                else
                {
                    do
                    {
                        position = owner.RenderObject.ResolvedInfo.GetDim(coordDim);
                        owner = owner.Parent;
                    } while (owner.Parent != null && FC.GEQ(position, owner.RenderObject.ResolvedInfo.GetDim(widthDim)));

                    if (owner.Parent == null && FC.GEQ(position, owner.RenderObject.ResolvedInfo.GetDim(widthDim)))
                    {
                        return owner.RenderObject.ResolvedInfo.PageActionsAfter;
                    }
                }
            }
            return null;
        }

		/// <summary>
		/// Records a vertical page action at a position in owner's content, either in the before or
		/// after lists of a top-level object or in a split of the collection.
		/// </summary>
		private void AddSplitVert(SplitCollection splits, RenderFragment owner,
            double position, PageActionBase pageAction, bool goUp)
        {
            PageActions pageActions;
            if (goUp)
                pageActions = GetSplitPositionUp(ref owner, ref position, RefDim.RelTop);
            else
                pageActions = GetSplitPositionDown(ref owner, ref position, RefDim.RelBottom, RefDim.ChildBottom);

			// null means the position is inside some fragment, so a split at that position holds
			// the action.
			if (pageActions == null)
			{
                pageActions = GetSplit(splits, owner, position, RefDim.RelTop, RefDim.SpacingTop, RefDim.BorderTop, RefDim.PaddingTop);
			}
			else
			{
				// When the action ends up in a top-level list and owner is the body's last child,
				// the restore-and-new-page action becomes a plain restore, so no extra page
				// follows the last object.
				if (pageAction is PageActionRestorePageLayoutAndNewPage && owner.RenderObject == owner.Document.Body.Children[owner.Document.Body.Children.Count - 1])
				{
					pageAction = new PageActionRestorePageLayout(((PageActionRestorePageLayoutAndNewPage)pageAction).PageLayoutKey);
				}
			}
            // Actions at a start are inserted at the front so they run before ones already listed;
            // actions at an end are appended.
            if (goUp)
                pageActions.Insert(0, pageAction);
            else
                pageActions.Add(pageAction);
		}

		/// <summary>
		/// Horizontal counterpart of AddSplitVert, using left and right coordinates and the
		/// horizontal offset dimensions.
		/// </summary>
		private void AddSplitHorz(SplitCollection splits, RenderFragment owner,
			double position, PageActionBase pageAction, bool goUp)
		{
			PageActions pageActions;
			if (goUp)
				pageActions = GetSplitPositionUp(ref owner, ref position, RefDim.RelLeft);
			else
				pageActions = GetSplitPositionDown(ref owner, ref position, RefDim.RelRight, RefDim.ChildRight);

			if (pageActions == null)
			{
				pageActions = GetSplit(splits, owner, position, RefDim.RelLeft, RefDim.SpacingLeft, RefDim.BorderLeft, RefDim.PaddingLeft);
			}
			else
			{
				if (pageAction is PageActionRestorePageLayoutAndNewPage && owner.RenderObject == owner.Document.Body.Children[owner.Document.Body.Children.Count - 1])
				{
					pageAction = new PageActionRestorePageLayout(((PageActionRestorePageLayoutAndNewPage)pageAction).PageLayoutKey);
				}
			}
			if (goUp)
				pageActions.Insert(0, pageAction);
			else
				pageActions.Add(pageAction);
		}

		/// <summary>
		/// Internal horizontal breaks start a new horizontal page at each position.
		/// </summary>
		private void AddInternalSplitsHorz(SplitCollection splits, RenderFragment owner, List<double> internalSplits)
        {
            for (int i = 0; i < internalSplits.Count; i++)
                AddSplitHorz(splits, owner, internalSplits[i], new PageActionNewPage(PageDirectionEnum.Horizontal, null), true);
        }

        /// <summary>
        /// Internal vertical breaks start a new column at each position.
        /// </summary>
        private void AddInternalSplitsVert(SplitCollection splits, RenderFragment owner, List<double> internalSplits)
        {
            for (int i = 0; i < internalSplits.Count; i++)
                AddSplitVert(splits, owner, internalSplits[i], new PageActionNewColumn(), true);
        }
        /// <summary>
		/// Собирает разрывы страниц фрагмента и его дочерних фрагментов.
		/// </summary>
		/// <param name="vertsplits">Вертикальные разрывы.</param>
		/// <param name="horzSplits">Горизонтальные разрывы.</param>
        private void ResolveChildrenSplits(SplitCollection vertsplits, SplitCollection horzSplits)
        {
            // Children are handled first, so their splits enter the collections before this
            // fragment's own ones.
            if (HasChildren)
            {
                foreach (RenderFragment ch in Children)
                    ch.ResolveChildrenSplits(vertsplits, horzSplits);
            }
            {
                // Positions come from the GetVertSplits and GetHorzSplits overrides and are in
                // this fragment's content coordinates.
                List<double> splits = new List<double>();
                GetVertSplits(splits);
                AddInternalSplitsVert(vertsplits, this, splits);
                splits.Clear();
                GetHorzSplits(splits);
                AddInternalSplitsHorz(horzSplits, this, splits);
                LayoutChangeNewPage ln;
                // Layout changes before the object are applied only by its first fragment, so a
                // split object does not repeat them on every piece.
                if (null == RenderObject.FirstFragment || RenderObject.FirstFragment == this)
                {
                    ln = RenderObject.LayoutChangeBefore as LayoutChangeNewPage;
					if (ln != null)
					{
						// This method runs only on children, so Parent is set; the direction of a
						// new page is judged against the parent's stacking.
						if (LayoutChangeNewPage.IsVerticalPage(ln.Direction, Parent.RenderObject.Stacking))
						{
							// A nested new page saves the layout and breaks at the object's start,
							// then restores and breaks again at its end.
							if (ln.Nested)
							{
								AddSplitVert(vertsplits, Parent, RenderObject.ResolvedInfo.RelTop, new PageActionSaveAndNewPage(PageDirectionEnum.Vertical, ln.PageLayout, RenderObject), true);
								AddSplitVert(vertsplits, Parent, RenderObject.ResolvedInfo.RelBottom, new PageActionRestorePageLayoutAndNewPage(RenderObject, PageDirectionEnum.Vertical), false);
							}
							else
							{
								AddSplitVert(vertsplits, Parent, RenderObject.ResolvedInfo.RelTop, new PageActionNewPage(PageDirectionEnum.Vertical, ln.PageLayout), true);
							}
						}
						else
						{
							if (ln.Nested) 
							{
								AddSplitHorz(horzSplits, Parent, RenderObject.ResolvedInfo.RelLeft, new PageActionSaveAndNewPage(PageDirectionEnum.Horizontal, ln.PageLayout, RenderObject), true);
								AddSplitHorz(horzSplits, Parent, RenderObject.ResolvedInfo.RelRight, new PageActionRestorePageLayoutAndNewPage(RenderObject, PageDirectionEnum.Horizontal), false);
							}
							else
							{
								AddSplitHorz(horzSplits, Parent, RenderObject.ResolvedInfo.RelLeft, new PageActionNewPage(PageDirectionEnum.Horizontal, ln.PageLayout), true);
							}
						}
					}
                    else if (RenderObject.LayoutChangeBefore is LayoutChangeNewColumn)
                    {
						// A new column before the object becomes a column break at its relative
						// top in the parent.
						AddSplitVert(vertsplits, Parent, RenderObject.ResolvedInfo.RelTop, new PageActionNewColumn(), true);
                    }
                }

                // Layout changes after the object are applied by every fragment at its relative
                // end in the parent.
                ln = RenderObject.LayoutChangeAfter as LayoutChangeNewPage;
                if (ln != null)
                {
					if (LayoutChangeNewPage.IsVerticalPage(ln.Direction, Parent.RenderObject.Stacking))
					{
						if (ln.Nested)
						{
							AddSplitVert(vertsplits, Parent, RenderObject.ResolvedInfo.RelBottom, new PageActionNewPage(PageDirectionEnum.Vertical, ln.PageLayout), false);
						}
						else
						{
							AddSplitVert(vertsplits, Parent, RenderObject.ResolvedInfo.RelBottom, new PageActionNewPage(PageDirectionEnum.Vertical, ln.PageLayout), false);
						}
					}
					else
					{
						if (ln.Nested)
						{
							AddSplitHorz(horzSplits, Parent, RenderObject.ResolvedInfo.RelRight, new PageActionNewPage(PageDirectionEnum.Horizontal, ln.PageLayout), false);
						}
						else
						{
							AddSplitHorz(horzSplits, Parent, RenderObject.ResolvedInfo.RelRight, new PageActionNewPage(PageDirectionEnum.Horizontal, ln.PageLayout), false);
						}
					}
				}
                else if (RenderObject.LayoutChangeAfter is LayoutChangeNewColumn)
                {
					// A new column after the object breaks at its relative bottom.
					AddSplitVert(vertsplits, Parent, RenderObject.ResolvedInfo.RelBottom, new PageActionNewColumn(), false);
                }
            }
        }

        /// <summary>
        /// Collects all page actions and splits for a top-level fragment; ResolveLayout calls it
        /// only when Parent is null.
        /// </summary>
        private void ResolveSplits()
        {
			// Fresh lists replace any left from an earlier pass.
			RenderObject.ResolvedInfo.PageActionsBefore = new PageActions();
			RenderObject.ResolvedInfo.PageActionsAfter = new PageActions();
			RenderObject.ResolvedInfo.VertSplits = new SplitCollection();
			RenderObject.ResolvedInfo.HorzSplits = new SplitCollection();
            // Children's splits are gathered into the object's own collections.
            if (HasChildren)
            {
                foreach (RenderFragment ch in Children)
                    ch.ResolveChildrenSplits(RenderObject.ResolvedInfo.VertSplits, RenderObject.ResolvedInfo.HorzSplits);
            }
            {
                List<double> splits = new List<double>();
                GetVertSplits(splits);
                AddInternalSplitsVert(RenderObject.ResolvedInfo.VertSplits, this, splits);
                splits.Clear();
                GetHorzSplits(splits);
                AddInternalSplitsHorz(RenderObject.ResolvedInfo.HorzSplits, this, splits);
                // For a top-level object, layout changes go directly into the before and after
                // lists rather than into splits.
                LayoutChangeNewPage ln = RenderObject.LayoutChangeBefore as LayoutChangeNewPage;
                if (ln != null)
                {
					// The direction of a new page is judged against the document's stacking.
					PageDirectionEnum direction = LayoutChangeNewPage.IsVerticalPage(ln.Direction, Document.Stacking)
						? PageDirectionEnum.Vertical
						: PageDirectionEnum.Horizontal;
                    if (ln.Nested)
                    {
                        RenderObject.ResolvedInfo.PageActionsBefore.Add(new PageActionSaveAndNewPage(direction, ln.PageLayout, RenderObject));
                        // A nested page for the body's last object is closed with a plain restore;
                        // any other object restores and starts a new page.
                        if (Document.Body.Children[Document.Body.Children.Count - 1] == RenderObject)
                        {
                            RenderObject.ResolvedInfo.PageActionsAfter.Add(new PageActionRestorePageLayout(RenderObject));
                        }
                        else
                        {
                            RenderObject.ResolvedInfo.PageActionsAfter.Add(new PageActionRestorePageLayoutAndNewPage(RenderObject, direction));
                        }
                    }
                    else
                    {
                        RenderObject.ResolvedInfo.PageActionsBefore.Add(new PageActionNewPage(direction, ln.PageLayout));
                    }
                }
                else if (RenderObject.LayoutChangeBefore is LayoutChangeNewColumn)
                {
                    RenderObject.ResolvedInfo.PageActionsBefore.Add(new PageActionNewColumn());
                }
                else if (RenderObject.LayoutChangeBefore is LayoutChangeNewLine)
                {
                    RenderObject.ResolvedInfo.PageActionsBefore.Add(new PageActionNewLine());
                }
                else if (RenderObject.LayoutChangeBefore is LayoutChangeNoBreak)
                {
                    RenderObject.ResolvedInfo.PageActionsBefore.Add(new PageActionChangePageLayout(((LayoutChangeNoBreak)RenderObject.LayoutChangeBefore).PageLayout));
                }

                ln = RenderObject.LayoutChangeAfter as LayoutChangeNewPage;
                if (ln != null)
                {
					PageDirectionEnum direction = LayoutChangeNewPage.IsVerticalPage(ln.Direction, Document.Stacking)
						? PageDirectionEnum.Vertical
						: PageDirectionEnum.Horizontal;
                    if (ln.Nested)
                    {
                        RenderObject.ResolvedInfo.PageActionsAfter.Add(new PageActionNewPage(direction, ln.PageLayout));
                    }
                    else
                    {
						RenderObject.ResolvedInfo.PageActionsAfter.Add(new PageActionNewPage(direction, ln.PageLayout));
                    }
                }
                else if (RenderObject.LayoutChangeAfter is LayoutChangeNewColumn)
                {
                    RenderObject.ResolvedInfo.PageActionsAfter.Add(new PageActionNewColumn());
                }
                else if (RenderObject.LayoutChangeAfter is LayoutChangeNewLine)
                {
                    RenderObject.ResolvedInfo.PageActionsAfter.Add(new PageActionNewLine());
                }
                else if (RenderObject.LayoutChangeAfter is LayoutChangeNoBreak)
                {
                    RenderObject.ResolvedInfo.PageActionsAfter.Add(new PageActionChangePageLayout(((LayoutChangeNoBreak)RenderObject.LayoutChangeAfter).PageLayout));
                }

                // Empty lists are replaced by null, so other code tests for null rather than for a
                // count.
                if (RenderObject.ResolvedInfo.PageActionsBefore.Count <= 0)
                    RenderObject.ResolvedInfo.PageActionsBefore = null;
                if (RenderObject.ResolvedInfo.PageActionsAfter.Count <= 0)
                    RenderObject.ResolvedInfo.PageActionsAfter = null;
                if (RenderObject.ResolvedInfo.VertSplits.Count <= 0)
                    RenderObject.ResolvedInfo.VertSplits = null;
                if (RenderObject.ResolvedInfo.HorzSplits.Count <= 0)
                    RenderObject.ResolvedInfo.HorzSplits = null;
            }
        }

        /// <summary>
        /// Lays out this fragment's children and size, then either places it inside its parent or,
        /// for a top-level fragment, collects its page splits.
        /// </summary>
        internal void ResolveLayout()
        {
			ResolveChildrenLayout();
            if (Parent != null)
            {
                // A child's relative position is resolved after its size, because automatic
                // placement needs the size.
                ResolveLength(RefDim.RelLeft, RenderObject.X.AsUnit);
                ResolveLength(RefDim.RelTop, RenderObject.Y.AsUnit);
                // The parent moves its layout cursor past this child.
                Parent.AcceptFragment(this);
            }
            else
            {
                ResolveSplits();
            }
        }


        /// <summary>
        /// Full resolution: layout, and for a top-level fragment also the absolute position and
        /// placement into the document part.
        /// </summary>
        internal void Resolve()
        {
            ResolveLayout();

            // Children stop here; their absolute position follows from the parent.
            if (Parent != null)
                return;

            ResolveLength(RefDim.Left, RenderObject.X.AsUnit);
            ResolveLength(RefDim.Top, RenderObject.Y.AsUnit);
            // Placement runs only when the fragment is not already on a page.
            if (PageArea == null || Page.Fragments.IndexOf(this) == -1)
            {
                FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
                // An explicitly positioned body object runs its pending before-actions here,
                // because the automatic path in ResolveLengthAuto does not run for it.
                if (!ri.IsAutoPos && RenderObject.DocumentPart is DocumentBody
                    && RenderObject.ResolvedInfo.PageActionsBefore != null && RenderObject.ResolvedInfo.PageActionsBefore.Count > 0)
                {
                    PageAreaBase pa;
                    bool skipAfter;
                    PageAreaBase split = ri.LeftTopPageArea;
                    // split is the page area of the left-top corner before the actions run; pa is
                    // where they lead.
                    DocumentPart.DoPageActions(RenderObject.ResolvedInfo.PageActionsBefore, split, out pa, out skipAfter);
                    C1Page page = pa.Page;
                    PageColumn colNew = split as PageColumn;
                    // The left-top corner is moved to the matching area on the new page: the same
                    // column index when it exists there, otherwise the body, otherwise the whole
                    // page.
                    if (colNew != null && colNew.Index < page.ResolvedPage.Body.ColumnCount)
                    {
                        ri.SetLeftTop(page.ResolvedPage.Body[colNew.Index], ri.Left, ri.Top);
                    }
                    else
                    {
                        PageAreaBody splb = split as PageAreaBody;
                        if (splb != null)
                        {
                            ri.SetLeftTop(page.ResolvedPage.Body, ri.Left, ri.Top);
                        }
                        else
                        {
                            ri.SetLeftTop(page.ResolvedPage, ri.Left, ri.Top);
                        }
                    }
                }
                DocumentPart.AcceptFragment(this);
            }
        }

		/// <summary>
		/// Only a new line changes the cursor: it returns to x 0 and moves down by the tallest
		/// child of the current row, which then resets.
		/// </summary>
		internal void DoLayoutChange(LayoutChangeBase layoutChange, RenderFragment rfChild)
        {
            if (layoutChange is LayoutChangeNewLine)
            {
                FragmentResolvedInfo resInfo = RenderObject.ResolvedInfo;
                resInfo.CurPoint.X = 0;
                resInfo.CurPoint.Y += resInfo.MaxHeight;
                resInfo.MaxHeight = 0;
            }
		}
	
        /// <summary>
        /// Advances the layout cursor past a child; explicitly positioned children are ignored.
        /// </summary>
        internal void AcceptFragment(RenderFragment rf)
        {
            if (!rf.RenderObject.ResolvedInfo.IsAutoPos)
                return;
            FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
            FragmentResolvedInfo rffri = rf.RenderObject.ResolvedInfo;
            // Tracks the tallest child of the current row for line wraps.
            if (ri.MaxHeight < rffri.Height)
                ri.MaxHeight = rffri.Height;
            // Left-to-right stacking moves x by the child's width; top-to-bottom moves y by its
            // height, so children of height 20 and 30 leave the cursor at y 50.
            switch (RenderObject.Stacking)
            {
                case StackingRulesEnum.InlineLeftToRight:
                    ri.CurPoint.X += rffri.Width;
                    break;
                case StackingRulesEnum.BlockLeftToRight:
                    ri.CurPoint.X += rffri.Width;
                    break;
                case StackingRulesEnum.BlockTopToBottom:
                    ri.CurPoint.Y += rffri.Height;
                    break;
            }
            // The child's after-change is applied to the cursor last.
            DoLayoutChange(rf.RenderObject.LayoutChangeAfter, rf);
        }
        #endregion

        #region splitting

        /// <summary>
        /// Entry point for finding a split position. For a hard break recorded by a descendant,
        /// that descendant and every fragment up to this one are split first, carrying the position
        /// up into this fragment's coordinates.
        /// </summary>
        internal bool FindSplitPos(bool splitVert, SplitPos pos, SplitContext splitContext, out SplitParams p)
        {
            p = null;

            // A hard break owned by this fragment, or no current split, goes straight to the
            // common search at the end.
            if (pos.HardBreak && splitContext.CurSplit != null && splitContext.CurSplit.Owner != this)
            {
                RenderFragment owner = splitContext.CurSplit.Owner;
                // The split position is moved from the owner's content coordinates into its outer
                // coordinates.
                if (splitVert)
                    pos.Pos = splitContext.CurSplit.Position + splitContext.CurSplit.Owner.InnerTop;
                else
                    pos.Pos = splitContext.CurSplit.Position + splitContext.CurSplit.Owner.InnerLeft;
                while (owner.RenderObject != RenderObject)
                {
                    // Each fragment on the path finds its own split; a failure anywhere fails the
                    // whole request.
                    SplitParams op = owner.InitializeSplitParams(splitVert, pos, splitContext);
                    op.TopParentHardBreak = pos.HardBreak;
                    if (!owner.FindSplitPos(op))
                        return false;
                    // tonewpage is the extra size this level's piece adds beyond the break, such
                    // as a closing border. With pos 40, NewFragmentSize 45, owner top 100 and
                    // parent inner top 3, pos becomes 45, then 145, then 148, and the remaining
                    // hard-break space shrinks by 5.
                    double tonewpage = op.NewFragmentSize - pos.Pos;
                    pos.Pos = pos.Pos + tonewpage;
                    if (splitVert)
                        pos.Pos = pos.Pos + owner._bounds.Top;
                    else
                        pos.Pos = pos.Pos + owner._bounds.Left;
                    pos.SpaceForHardBreak = pos.SpaceForHardBreak - tonewpage;
                    owner = owner.Parent;
                    if (splitVert)
                        pos.Pos = pos.Pos + owner.InnerTop;
                    else
                        pos.Pos = pos.Pos + owner.InnerLeft;
                }
            }
            // Finally this fragment's own parameters are built for the converted position and
            // searched.
            p = InitializeSplitParams(splitVert, pos, splitContext);
            p.TopParentHardBreak = pos.HardBreak;
            return FindSplitPos(p);
        }

		/// <summary>
		/// Registers, from startIndex on, every child that asks for a new page on split, keeps
		/// default cell behavior and straddles the current cut.
		/// </summary>
		private void AddAllChildrenWithSplitNewPage(int startIndex, SplitParams p)
		{
			for (int i = startIndex; i < Children.Count; i++)
			{
				RenderFragment ch = Children[i];
				if (p.SplitVert)
				{
					if (ch.RenderObject.SplitVertBehavior == SplitBehaviorEnum.SplitNewPage && (ch.RenderObject.TableCellInt == null || ch.RenderObject.TableCellInt.VertSplitBehavior == CellSplitBehaviorEnum.Default))
					{
                        // A child straddles when it neither starts at or after the cut nor ends at
                        // or before it.
                        if (!(Document.FC.GEQ(ch._bounds.Top, p.ContentRealSplitPos)) && !Document.FC.LEQ(ch._bounds.Bottom, p.ContentRealSplitPos))
							p.SplitContext.AddAsSplitNewPage(ch.RenderObject);
					}
				}
				else
				{
					if (ch.RenderObject.SplitHorzBehavior == SplitBehaviorEnum.SplitNewPage && (ch.RenderObject.TableCellInt == null || ch.RenderObject.TableCellInt.HorzSplitBehavior == CellSplitBehaviorEnum.Default))
					{
                        if (!(Document.FC.GEQ(ch._bounds.Left, p.ContentRealSplitPos)) && !Document.FC.LEQ(ch._bounds.Right, p.ContentRealSplitPos))
							p.SplitContext.AddAsSplitNewPage(ch.RenderObject);
					}
				}
			}
		}

        /// <summary>
        /// Finds a valid cut for this fragment, filling p, including per-child parameters for
        /// straddling children. Returns false when no cut is possible here.
        /// </summary>
        internal bool FindSplitPos(SplitParams p)
        {
            // Under a hard break from the top parent the object is marked processed, so its own
            // split behavior no longer blocks.
            if (p.TopParentHardBreak)
            {
                p.SplitContext.AddAsProcessed(RenderObject);
            }
            else
            {
                SplitBehaviorEnum bhv = p.SplitVert ? RenderObject.SplitVertBehavior : RenderObject.SplitHorzBehavior;
                // SplitIfLarge and SplitNewPage objects not yet processed are registered with the
                // context and this attempt fails; once processed they split normally.
                if (bhv == SplitBehaviorEnum.SplitIfLarge && !p.SplitContext.IsProcessed(RenderObject))
                {
                    p.SplitContext.AddAsSplitIfLarge(RenderObject);
                    return false;
                }
                if (bhv == SplitBehaviorEnum.SplitNewPage && !p.SplitContext.IsProcessed(RenderObject))
                {
                    p.SplitContext.AddAsSplitNewPage(RenderObject);
                    return false;
                }
            }
            // Starts from the requested position as the leading piece's size.
            p.NewFragmentSize = p.SplitPos.Pos;
            if (p.BordersSplitMode != BordersSplitMode.Keep)
            {
                // When borders are not kept open, the leading piece must have room beyond its
                // leading offsets for a closing padding and border; a hard break must also fit
                // them in the remaining space.
                if (Document.FC.LEQ(p.NewFragmentSize, p.InnerMin + p.PaddingMax + p.BorderMax))
                    return false;
                if (p.SplitPos.HardBreak)
                {
                    if (Document.FC.G(p.PaddingMax + p.BorderMax, p.SplitPos.SpaceForHardBreak))
                        return false;
                    // On a hard break the closing frame is added to the size at the end, so
                    // content starts right after the leading offsets; otherwise the closing frame
                    // is reserved before the content.
                    p.ContentSplitOffset = p.InnerMin;
                }
                else
                    p.ContentSplitOffset = p.InnerMin + p.PaddingMax + p.BorderMax;
            }
            else
            {
                // With borders kept open the piece must reach past its leading offsets.
                if (Document.FC.LEQ(p.NewFragmentSize, p.InnerMin))
                    return false;

                // A cut that would leave no room for the trailing offsets is pulled back by one
                // minimum resolved unit, except on a hard break, which fails.
                if (Document.FC.GEQ(p.NewFragmentSize, p.SplitDimensionSize - p.InnerMax))
                {
                    if (p.SplitPos.HardBreak)
                        return false;
                    p.NewFragmentSize = p.SplitDimensionSize - p.InnerMax - Document.MinResolvedUnit;
                }
                p.ContentSplitOffset = p.InnerMin;
            }

            // Converts to content coordinates: a size of 150 with a content offset of 10 cuts the
            // content at 140.
            p.ContentRealSplitPos = p.NewFragmentSize - p.ContentSplitOffset;
            if (Document.FC.LEQ(p.ContentRealSplitPos, 0))
                return false;
        // The search restarts here whenever a child or keep-together rule moves the cut earlier.
        _mark:
            {
                double pos = p.ContentRealSplitPos;
                bool innerRes;
                if (p.SplitVert)
                    innerRes = FindVertSplitPosContent(p);
                else
                    innerRes = FindHorzSplitPosContent(p);
                if (!innerRes)
                    return false;
                else
                {
                    // On a hard break the content may not move the cut.
                    if (p.SplitPos.HardBreak)
                        if (!(FC.EQ(pos, p.ContentRealSplitPos)))
                            return false;
                }
                if (HasChildren)
                {
                    // Children pass: straddling splittable children are cut, and the furthest
                    // child cut is tracked.
                    Dictionary<RenderFragment, SplitParams> chsp = new Dictionary<RenderFragment, SplitParams>();
                    // Double.MinValue marks "no value yet" for both trackers.
                    double modifiedPos = Double.MinValue;
					double modifiedPosNoChange = Double.MinValue;
                    p.AllChildrenSplitInSamePlace = true;
                    for (int childIndex = 0; childIndex < Children.Count; childIndex++)
                    {
                        double chbefore = 0, chafter = 0, chpos = 0;
						RenderFragment ch = Children[childIndex];
						CellSplitBehaviorEnum bhv = CellSplitBehaviorEnum.Split; 
						if (p.SplitVert)
						{
							chbefore = ch._bounds.Top;
							chafter = ch._bounds.Bottom;
							if (ch.RenderObject.TableCellInt != null)
								bhv = ch.RenderObject.TableCellInt.VertSplitBehavior;
						}
						else
						{
							chbefore = ch._bounds.Left;
							chafter = ch._bounds.Right;
							if (ch.RenderObject.TableCellInt != null)
								bhv = ch.RenderObject.TableCellInt.HorzSplitBehavior;
						}
						// Only children with Split behavior are examined; Cut and Copy children
						// are handled by SplitChildren.
						if (bhv == CellSplitBehaviorEnum.Split)
						{
							// Children wholly on one side of the cut matter only for keep-together
							// rules.
							if (FC.GEQ(chbefore, p.ContentRealSplitPos) || FC.LEQ(chafter, p.ContentRealSplitPos))
							{
								// Tracks the furthest end of children that lie wholly before the
								// cut.
								if (FC.LEQ(chafter, p.ContentRealSplitPos))
									modifiedPosNoChange = Math.Max(modifiedPosNoChange, chafter);

								// When the child must stay with a partner that does not overlap it
								// and the cut falls between them, the cut moves to the start of
								// the earlier one so both go to the next piece.
								if (ch.RenderObject.KeepTogether != null)
								{
									RenderFragment chForTogether = Children.FindByObject(ch.RenderObject.KeepTogether);
									if (chForTogether != null)
									{
										double testBefore, testAfter;
										if (p.SplitVert)
										{
											testBefore = chForTogether._bounds.Top;
											testAfter = chForTogether._bounds.Bottom;
										}
										else
										{
											testBefore = chForTogether._bounds.Left;
											testAfter = chForTogether._bounds.Right;
										}
										if (!FC.G(testAfter, chbefore) || !FC.L(testBefore, chafter))
										{
											double newPos;
											if (FC.L(chbefore, testBefore))
											{
												if (FC.GEQ(p.ContentRealSplitPos, chafter) && FC.LEQ(p.ContentRealSplitPos, testBefore))
													newPos = chbefore;
												else 
													continue;
											}
											else
											{
												if (FC.GEQ(p.ContentRealSplitPos, testAfter) && FC.LEQ(p.ContentRealSplitPos, chbefore))
													newPos = testBefore;
												else
													continue;
											}

											// A hard break cannot move, and a new cut at or before
											// the content offset would leave an empty leading
											// piece, so both fail.
											if (p.SplitPos.HardBreak)
												return false;
											if (Document.FC.LEQ(newPos, p.ContentSplitOffset))
												return false;
											p.ContentRealSplitPos = newPos + p.ReprintFooterSize;
											goto _mark;
										}
									}
								}
								continue;
							}

							// A straddling child can split when its behavior allows splitting in
							// this direction or the fragment lets all children split.
							bool canSplit;
							if (p.SplitVert)
								canSplit = ch.RenderObject.SplitVertBehavior == SplitBehaviorEnum.SplitIfLarge ||
											ch.RenderObject.SplitVertBehavior == SplitBehaviorEnum.SplitIfNeeded ||
											ch.RenderObject.SplitVertBehavior == SplitBehaviorEnum.SplitNewPage ||
											p.ChildrenAlwaysCanSplit;
							else
								canSplit = ch.RenderObject.SplitHorzBehavior == SplitBehaviorEnum.SplitIfLarge ||
											ch.RenderObject.SplitHorzBehavior == SplitBehaviorEnum.SplitIfNeeded ||
											ch.RenderObject.SplitHorzBehavior == SplitBehaviorEnum.SplitNewPage ||
											p.ChildrenAlwaysCanSplit;
							SplitParams cp;
							if (canSplit)
							{
								// The cut in the child's coordinates: content cut 140 with a child
								// starting at 100 gives 40.
								double chSplitPosition = p.ContentRealSplitPos - chbefore + p.ChildrenSplitPosOffset;
								cp = ch.InitializeSplitParams(p.SplitVert, new SplitPos(chSplitPosition, false, 0), p.SplitContext);
								cp.TopParentHardBreak = p.TopParentHardBreak;
								// If the child's failed attempt registered a new-page request,
								// later straddling siblings with the same request are registered
								// too.
								int SplitNewPageCount = p.SplitContext.CountOfSplitNewPage();
								if (!(canSplit = ch.FindSplitPos(cp)) && SplitNewPageCount != p.SplitContext.CountOfSplitNewPage())
									AddAllChildrenWithSplitNewPage(childIndex + 1, p);
							}
							else
								cp = null;

							if (canSplit)
							{
								// chpos is where the child's leading piece ends in this fragment's
								// content coordinates.
								chpos = chbefore + cp.NewFragmentSize + p.ChildrenSplitPosOffset;
								// AllChildrenSplitInSamePlace stays true only while every child
								// ends its leading piece at the same position.
								if (p.AllChildrenSplitInSamePlace && !FC.EQ(modifiedPos, Double.MinValue))
									p.AllChildrenSplitInSamePlace = FC.EQ(modifiedPos, chpos);
								modifiedPos = Math.Max(modifiedPos, chpos);
								chsp.Add(ch, cp);
							}
							else
							{
								// A child that cannot split moves the cut to its start, plus any
								// reprinted footer, and the search restarts; a hard break, or a
								// child starting at or before the content offset, fails instead.
								if (p.SplitPos.HardBreak)
									return false;
								else
								{
									if (FC.LEQ(chbefore, p.ContentSplitOffset))
										return false;
									p.ContentRealSplitPos = chbefore + p.ReprintFooterSize;
									goto _mark;
								}
							}
						}
                    }
                    // Unless the break is hard, the cut is moved to the furthest child cut, or to
                    // the end of a child before the cut if that lies further, which also marks the
                    // children as not cut in one place.
                    if (!p.SplitPos.HardBreak && !FC.EQ(modifiedPos, Double.MinValue))
                    {
                        if (!FC.EQ(modifiedPosNoChange, Double.MinValue) && FC.G(modifiedPosNoChange, modifiedPos))
						{
							modifiedPos = modifiedPosNoChange;
                            p.AllChildrenSplitInSamePlace = false;
						}
                        // The move is tried on a copy and accepted only when the content agrees
                        // with exactly that position.
                        SplitParams cp = p.Clone();
                        cp.ContentRealSplitPos = modifiedPos + p.ReprintFooterSize;
                        if (p.SplitVert)
                            innerRes = FindVertSplitPosContent(cp);
                        else
                            innerRes = FindHorzSplitPosContent(cp);
						if (innerRes && FC.EQ(modifiedPos, cp.ContentRealSplitPos))
							p.AssignFrom(cp);

                    }
                    // Recorded for SplitChildren and CalcNeedReresolving.
                    p.ChildrenSplitParams = chsp;
                }
                // The leading piece's size is rebuilt from the final cut: content position plus
                // content offset plus footer, and on a hard break with a closing frame also
                // trailing padding and border.
                p.NewFragmentSize = p.ContentRealSplitPos + p.ContentSplitOffset + p.ReprintFooterSize;
                if (p.SplitPos.HardBreak && p.BordersSplitMode != BordersSplitMode.Keep)
                    p.NewFragmentSize += p.PaddingMax + p.BorderMax;
                return true;
            }
        }

        /// <summary>
        /// Creates an empty fragment of the same runtime type and moves the leading part of this
        /// one into it. Every fragment type needs a non-public constructor taking a RenderObject;
        /// without one GetConstructor returns null and the call below throws.
        /// </summary>
        internal RenderFragment Split(SplitParams p)
        {
            ConstructorInfo ci = GetType().GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null,
                new Type[] { typeof(RenderObject) }, null);
            RenderFragment newFr = (RenderFragment)ci.Invoke(new object[] { RenderObject });
            Split(newFr, p);
            return newFr;
        }

        #endregion

        #region public properties
        /// <summary>
        /// Sets the parent link only; the caller is responsible for the children collections.
        /// </summary>
        internal RenderFragment ParentInt
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// The document part comes from the render object, which therefore must be set.
        /// </summary>
        internal IDocumentPart DocumentPart { get { return _renderObject.DocumentPart; } }

        internal OffsetsD DrawInner
        {
            get { return _drawInner; }
            set { _drawInner = value; }
        }

		internal OffsetsD Padding
		{
			get { return _padding; }
			set { _padding = value; }
		}

        internal OffsetsD Borders { get { return _borders; } }

        internal OffsetsD Spacing { get { return _spacing; } }

        /// <summary>
        /// Full offset per side: spacing 2, border 1 and padding 3 give 6.
        /// </summary>
        internal OffsetsD Inner
        {
            get
            {
                return new OffsetsD(_spacing.Left + _borders.Left + _padding.Left,
                    _spacing.Top + _borders.Top + _padding.Top,
                    _spacing.Right + _borders.Right + _padding.Right,
                    _spacing.Bottom + _borders.Bottom + _padding.Bottom);
            }
        }

        /// <summary>
        /// The Inner* properties sum the three layers per side and are recomputed on every read.
        /// </summary>
        internal double InnerLeft { get { return _spacing.Left + _borders.Left + _padding.Left; } }

        internal double InnerTop { get { return _spacing.Top + _borders.Top + _padding.Top; } }

        internal double InnerRight { get { return _spacing.Right + _borders.Right + _padding.Right; } }

        internal double InnerBottom { get { return _spacing.Bottom + _borders.Bottom + _padding.Bottom; } }

        /// <summary>
        /// Inner size excludes offsets on both sides: width 200 with 6 on each side gives 188.
        /// </summary>
        internal double InnerWidth { get { return _bounds.Width - InnerLeft - InnerRight; } }

        internal double InnerHeight { get { return _bounds.Height - InnerTop - InnerBottom; } }

        /// <summary>
        /// Drawn content size is the inner size minus the draw-inner offsets; GetRoundBorderParams
        /// caps radii at half of it.
        /// </summary>
        internal double DrawInnerWidth { get { return InnerWidth - _drawInner.Left - _drawInner.Right; } }

        internal double DrawInnerHeight { get { return InnerHeight - _drawInner.Top - _drawInner.Bottom; } }

        /// <summary>
        /// The four edge properties read and write the matching bit in _flags.
        /// </summary>
        internal bool LeftEdge
        {
            get { return GetFlag(c_flgLeftEdge); }
            set { SetFlag(c_flgLeftEdge, value); }
        }

        internal bool TopEdge
        {
            get { return GetFlag(c_flgTopEdge); }
            set { SetFlag(c_flgTopEdge, value); }
        }

        internal bool RightEdge
        {
            get { return GetFlag(c_flgRightEdge); }
            set { SetFlag(c_flgRightEdge, value); }
        }

        internal bool BottomEdge
        {
            get { return GetFlag(c_flgBottomEdge); }
            set { SetFlag(c_flgBottomEdge, value); }
        }

        /// <summary>
        /// Определяет, видна ли тень фрагмента контента.
        /// </summary>
        public bool IsShadowVisible()
        {
            // Asks the object's style, with this fragment as context, whether a shadow is drawn.
            return RenderObject.Style.IsShadowVisible(this);
        }
        #endregion

        #region public

        /// <summary>
        /// Creates a fragment of the same runtime type for the same render object and copies this
        /// one into it, children included.
        /// </summary>
        public RenderFragment Clone()
        {
            ConstructorInfo ci = GetType().GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null,
                new Type[] { typeof(RenderObject) }, null);
            RenderFragment newFr = (RenderFragment)ci.Invoke(new object[] { RenderObject });
            newFr.AssignFrom(this);
            return newFr;
        }

		public virtual void AssignFrom(RenderFragment source)
		{
			// Fields are taken from source, including the parent link and page area; the render
			// object stays the one given to the constructor.
			_parent = source._parent;
			_pageArea = source._pageArea;
			_bounds = source._bounds;
			_spacing = source._spacing;
			_borders = source._borders;
			_padding = source._padding;
			_drawInner = source._drawInner;
			_flags = source._flags;
			_borderRadiusY = source._borderRadiusY;
			_borderRadiusX = source._borderRadiusX;
			// Children are cloned one by one and parented to this fragment, replacing any existing
			// children.
			if (source.HasChildren)
			{
				Children.Clear();
				foreach (RenderFragment item in source.Children)
				{
					var newItem = item.Clone();
					newItem.ParentInt = this;
					Children.Add(newItem);
				}
			}
			else 
			{
				// A source without children leaves this fragment without a collection.
				_children = null;
			}
		}
      
        public virtual void ResolvingFinished()
        {
            if (!String.IsNullOrEmpty(RenderObject.FragmentResolvedScript))
            {
                // Runs the object's fragment script with this fragment as the script context, when
                // one is set.
                Document.ScriptEngine.Execute(RenderObject.FragmentResolvedScript, this);
            }
        }
        
        /// <summary>
        /// Рисует тень фрагмента контента.
        /// </summary>
        protected virtual void InternalDrawShadow(Graphics graphics, DrawingFlagsEnum flags, 
            Rectangle bordersPx, OffsetsI bordersOffsetsPx, GraphicsPath borderPath)
        {
            
            // Draws the shadow as a scaled, shifted copy of the border outline, filled with the
            // shadow color.
            RenderObject.ShadowParams shadow = RenderObject.GetShadowParams(graphics, this);
            Rectangle shadowPx = bordersPx;
            // The shadow is scaled around the center: borders 100 x 50 with a factor of 0.8 give
            // 80 x 40, moved by (10, 5) to stay centered.
            shadowPx.Width = Utils.Round(shadowPx.Width * shadow.SizeKoef);
            shadowPx.Height = Utils.Round(shadowPx.Height * shadow.SizeKoef);
            shadowPx.X += (bordersPx.Width - shadowPx.Width) / 2;
            shadowPx.Y += (bordersPx.Height - shadowPx.Height) / 2;
            GraphicsPath shadowPath = null;
            // With a rounded outline, the shadow follows it; otherwise a plain rectangle is
            // filled.
            if (borderPath != null)
            {
                if (shadow.SizeKoef == 1)
                {
                    // The outline is cloned because the caller disposes borderPath after drawing.
                    shadowPath = (GraphicsPath)borderPath.Clone();
                }
                else
                {
                    // For other sizes a new rounded path is built from the scaled rectangle and
                    // scaled border widths.
                    OffsetsI shadowOffsets = new OffsetsI(Utils.Round(bordersOffsetsPx.Left * shadow.SizeKoef), Utils.Round(bordersOffsetsPx.Top * shadow.SizeKoef),
                        Utils.Round(bordersOffsetsPx.Right * shadow.SizeKoef), Utils.Round(bordersOffsetsPx.Bottom * shadow.SizeKoef));
                    IntPtr tmp;
                    GetRoundBorderClipping(graphics, shadowPx, shadowOffsets, (flags & DrawingFlagsEnum.UseGdiDrawing) != 0,
                         out shadowPath, out tmp);
                    // Only the path is used, so a GDI region created along with it is deleted at
                    // once.
                    if (tmp != IntPtr.Zero)
                        global::C1.Util.Win.Win32.DeleteObject(tmp);
                }
            }

            if (shadowPath != null)
            {
                // Shifts the shadow by its offsets before filling; the path is disposed afterward.
                using (Matrix translate = new Matrix(1, 0, 0, 1, shadow.Dx, shadow.Dy))
                {
                    shadowPath.Transform(translate);
                    using (Brush brShadow = new SolidBrush(GraphicsUtils.ConvertColor(shadow.Color)))
                    {
                        graphics.FillPath(brShadow, shadowPath);
                    }
                    shadowPath.Dispose();
                }
            }
            else
            {
                shadowPx.Offset(shadow.Dx, shadow.Dy);
                using (Brush brShadow = new SolidBrush(GraphicsUtils.ConvertColor(shadow.Color)))
                {
                    graphics.FillRectangle(brShadow, shadowPx);
                }
            }
        }

        private void DrawShadow(Graphics graphics, DrawingFlagsEnum flags, Rectangle bordersPx, 
            OffsetsI bordersOffsetsPx, GraphicsPath borderPath)
        {
            InternalDrawShadow(graphics, flags, bordersPx, bordersOffsetsPx, borderPath);
        }

        /// <summary>
        /// Draws this fragment in pixels: hidden or collapsed objects draw nothing, otherwise
        /// anchors and hyperlink markers are written, then shadow, background, content and borders
        /// follow, each under the clips it needs.
        /// </summary>
        public virtual void Draw(Graphics graphics, Rectangle boundsPx, Rectangle parentContentBoundsPx,
            bool renderInputControls, bool renderChildren)
        {
            if (RenderObject.Visibility == VisibilityEnum.Hidden || RenderObject.Visibility == VisibilityEnum.Collapse)
                return;
            Rectangle spacingRect, bordersRect, paddingRect, innerRect, drawInnerRect, backgroundRect;
            OffsetsI borders;
            Rectangle backgroundClip;
			// Computes every nested rectangle once; backgroundRect receives the value the callee
			// returns through its drawBordersRect parameter.
			GetDrawRects(graphics, boundsPx, out spacingRect, out bordersRect, out paddingRect, out innerRect,
                out drawInnerRect, out backgroundRect, out borders, out backgroundClip);
            DrawingFlagsEnum flags = GetDrawingFlags(renderInputControls);
            WriteAnchors(graphics);
            if (RenderObject.Hyperlink != null && (flags & DrawingFlagsEnum.BeginHyperlink) != 0)
                HyperlinksHelper.BeginWriteHyperlinkToMetafile(graphics, RenderObject.Hyperlink, boundsPx);
            try
            {
                Rectangle pcbr = parentContentBoundsPx;
                pcbr.Inflate(1, 1);
                Rectangle cb = Rectangle.Empty;
                // A clip is needed when the background leaves the border rectangle, or leaves the
                // inflated parent content area while the parent clips.
                bool clip = !(bordersRect.Contains(backgroundRect) && (pcbr.Contains(backgroundRect) || !ClipParent));
                // An empty parent area means no parent limit, so the border rectangle alone is the
                // clip.
                if (clip)
                    cb = parentContentBoundsPx.IsEmpty ? bordersRect : Rectangle.Intersect(bordersRect, parentContentBoundsPx);
                Region savedClip = null;
                IntPtr borderClipRegion;
				GraphicsPath borderPath;
                // The rounded outline and GDI region are created once here and released in the
                // finally block below.
                GetRoundBorderClipping(graphics, bordersRect, borders, (flags & DrawingFlagsEnum.UseGdiDrawing) != 0,
                    out borderPath, out borderClipRegion);

                // The shadow is drawn first, under the fragment, and is not clipped to the rounded
                // outline.
                if (IsShadowVisible())
                {
                    Region savedClip1 = null;
                    if (clip)
                    {
                        savedClip1 = graphics.Clip;
                        graphics.SetClip(cb, CombineMode.Intersect);
                    }
                    try
                    {
                        DrawShadow(graphics, flags, bordersRect, borders, borderPath);
                    }
                    finally
                    {
                        if (clip)
                        {
                            graphics.Clip = savedClip1;
                            if (savedClip1 != null)
                                savedClip1.Dispose();
                        }
                    }
                }
                // The rounded outline clips background and content only; borders and shadow are
                // outside it.
                if (borderPath != null)
                {
                    savedClip = graphics.Clip;
                    graphics.SetClip(borderPath, CombineMode.Intersect);
                }
                try
                {
                    // Every narrowed clip is saved and put back in its own finally, so a failure
                    // in one step leaves the clip unchanged.
                    Region savedClip2 = null;
                    if (clip)
                    {
                        savedClip2 = graphics.Clip;
                        graphics.SetClip(cb, CombineMode.Intersect);
                    }
                    try
                    {
                        DrawBackground(graphics, backgroundRect);
                    }
                    finally
                    {
                        if (clip)
                        {
                            graphics.Clip = savedClip2;
                            if (savedClip2 != null)
                                savedClip2.Dispose();
                        }
                    }
                    // Content gets the GDI border region for clipping on the GDI path.
                    DrawContent(graphics, innerRect, parentContentBoundsPx, renderInputControls, renderChildren, borderClipRegion);
                }
                finally
                {
                    // The outline path and the GDI region are released even if drawing fails.
                    if (borderPath != null)
                    {
                        graphics.Clip = savedClip;
                        if (savedClip != null)
                            savedClip.Dispose();
                        borderPath.Dispose();
                    }
                    if (borderClipRegion != IntPtr.Zero)
                        global::C1.Util.Win.Win32.DeleteObject(borderClipRegion);
                }
                // Borders are drawn last, over the content, and only when some border width is
                // nonzero.
                if (!_borders.IsEmpty)
                {
                    Region savedClip3 = null;
                    if (clip)
                    {
                        savedClip3 = graphics.Clip;
                        graphics.SetClip(cb, CombineMode.Intersect);
                    }
                    try
                    {
                        DrawBorders(graphics, bordersRect, borders);
                    }
                    finally
                    {
                        if (clip)
                        {
                            graphics.Clip = savedClip3;
                            if (savedClip3 != null)
                                savedClip3.Dispose();
                        }
                    }
                }
            }
            finally
            {
                // The hyperlink marker is closed in finally, matching the begin call above.
                if (RenderObject.Hyperlink != null && (flags & DrawingFlagsEnum.BeginHyperlink) != 0)
                    HyperlinksHelper.EndWriteHyperlinkToMetafile(graphics);
            }
        }

        /// <summary>
        /// Both convenience overloads convert Bounds to pixels and draw with children; Bounds is
        /// relative to the parent's inner area.
        /// </summary>
        public void Draw(Graphics graphics, Rectangle parentContentBoundsPx, bool renderInputControls)
        {
            Draw(graphics, Document.FromRU(Bounds, graphics.DpiX, graphics.DpiY), parentContentBoundsPx, renderInputControls, true);
        }

        public void Draw(Graphics graphics, bool renderInputControls)
        {
            Draw(graphics, Document.FromRU(Bounds, graphics.DpiX, graphics.DpiY), Rectangle.Empty, renderInputControls, true);
        }

		/// <summary>
		/// The default anchor covers the whole fragment in local coordinates and is always visible.
		/// </summary>
		public virtual void GetAnchorRect(C1Anchor anchor, ref RectangleD anchorRect, ref bool anchorVisible)
        {
            anchorVisible = true;
            anchorRect = new RectangleD(0.0, 0.0, Bounds.Width, Bounds.Height);
        }

        /// <summary>
        /// Builds hyperlink info with one area per fragment of the object, each sized like its
        /// fragment at the origin of its page; every fragment must have a page area.
        /// </summary>
        public virtual C1HyperlinkInfo FindHyperlink(PointD pt)
        {
            if (RenderObject.Hyperlink == null)
                return null;

            C1HyperlinkInfo hli = new C1HyperlinkInfo(RenderObject.Hyperlink);
            foreach (RenderFragment f in RenderObject.Fragments)
                hli.Areas.Add(new C1HyperlinkInfo.Area(f.PageArea.Page.Index, new RectangleD(0, 0, f.Bounds.Width, f.Bounds.Height)));
            return hli;
        }

        /// <summary>
        /// Adds this object's hyperlink, with one area per fragment in page coordinates, and then
        /// recurses so the whole subtree is collected.
        /// </summary>
        public virtual void GetHyperlinks(C1HyperlinkInfoCollection hyperlinks)
        {
            if (RenderObject.Hyperlink != null)
            {
                C1HyperlinkInfo hli = new C1HyperlinkInfo(RenderObject.Hyperlink);
                foreach (RenderFragment f in RenderObject.Fragments)
                {
                    // Starts from the fragment's own bounds, which are relative to its parent's
                    // inner area.
                    C1HyperlinkInfo.Area area = new C1HyperlinkInfo.Area(f.PageArea.Page.Index, f.Bounds);
                    if (f.Parent != null)
                    {
                        RenderFragment tmp = f.Parent;
                        do
                        {
                            // The area starts as the fragment's bounds and is moved by each
                            // ancestor's inner origin into page coordinates. It is built from each
                            // fragment's own bounds and parent chain.
                            area.Region.Translate((float)(tmp.Bounds.Left + tmp.InnerLeft), (float)(tmp.Bounds.Top + tmp.InnerTop));
                            tmp = tmp.Parent;
                        } while (tmp != null);
                    }
                    hli.Areas.Add(area);
                }
                hyperlinks.Add(hli);
            }
            // Children are visited even when this object has no hyperlink.
            if (HasChildren)
            {
                foreach (RenderFragment ch in Children)
                    ch.GetHyperlinks(hyperlinks);
            }
        }

        /// <summary>
        /// Reports whether any child sticks out of this fragment's inner area, checked against (0,
        /// 0, InnerWidth, InnerHeight) since child bounds are relative to it.
        /// </summary>
        public bool HasClippedChildren(bool recursive)
        {
            if (HasChildren)
            {
                RectangleD r = new RectangleD(0, 0, InnerWidth, InnerHeight);
                foreach (RenderFragment ch in Children)
                {
                    if (!r.Contains(ch.Bounds))
                        return true;
                    // With recursive true, grandchildren are checked inside their own parents.
                    if (recursive && ch.HasClippedChildren(true))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Nearest table fragment among the ancestors, or null.
        /// </summary>
        public RenderTableFragment TableFragment
        {
            get
            {
                RenderFragment p = Parent;
                while (p != null)
                {
                    if (p is RenderTableFragment)
                        return (RenderTableFragment)p;
                    p = p.Parent;
                }
                return null;
            }
        }

        /// <summary>
        /// Position of the object's table row among the rows that the enclosing table fragment
        /// holds, or -1 when there is no table, no row or the row is not present.
        /// </summary>
        public int TableRowOnPage
        {
            get
            {
                RenderTableFragment tf = TableFragment;
                if (tf == null)
                    return -1;
                int r = RenderObject.TableRow;
                if (r == -1)
                    return -1;
                for (int i = 0; i < tf.RowsOrdinals.Length; i++)
                    if (tf.RowsOrdinals[i] == r)
                        return i;
                return -1;
            }
        }

        /// <summary>
        /// Column counterpart of TableRowOnPage.
        /// </summary>
        public int TableColOnPage
        {
            get
            {
                RenderTableFragment tf = TableFragment;
                if (tf == null)
                    return -1;
                int c = RenderObject.TableCol;
                if (c == -1)
                    return -1;
                for (int i = 0; i < tf.ColsOrdinals.Length; i++)
                    if (tf.ColsOrdinals[i] == c)
                        return i;
                return -1;
            }
        }

        /// <summary>
        /// Страница, на которой размещен фрагмент.
        /// </summary>
        public C1Page Page { get { return _pageArea == null ? null : _pageArea.Page; } }

        /// <summary>
        /// -1 when the fragment is not on a page.
        /// </summary>
        public int PageIndex { get { return Page == null ? -1 : Page.Index; } }

        /// <summary>
        /// Область страницы.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PageAreaBase PageArea { get { return _pageArea; } internal set { _pageArea = value; } }

        /// <summary>
        /// Only column page areas have an index; any other page area gives -1.
        /// </summary>
        public int ColumnIndex { get { return (PageArea is PageColumn) ? ((PageColumn)PageArea).Index : -1; } }

        /// <summary>
        /// True only when the page area is the resolved page's header area; IsInPageFooter does the
        /// same for the footer.
        /// </summary>
        public bool IsInPageHeader
        {
            get
            {
                ChildPageArea area = PageArea as ChildPageArea;
                return area != null && area == area.ResolvedPage.Header;
            }
        }

        public bool IsInPageFooter
        {
            get
            {
                ChildPageArea area = PageArea as ChildPageArea;
                return area != null && area == area.ResolvedPage.Footer;
            }
        }

        public RectangleD Bounds
        {
            get { return _bounds; }
            internal set { _bounds = value; }
        }

        /// <summary>
        /// Bounds shrunk by the offsets, still relative to the parent's inner area.
        /// </summary>
        public RectangleD InnerBounds
        {
            get
            {
                RectangleD r = Bounds;
                r.X += InnerLeft;
                r.Y += InnerTop;
                r.Width -= InnerLeft + InnerRight;
                r.Height -= InnerTop + InnerBottom;
                return r;
            }
        }

        /// <summary>
        /// Position on the page, found by adding each ancestor's origin and inner offsets: a child
        /// at (10, 20) inside a top-level parent at (100, 200) with inner offsets of 5 ends at
        /// (115, 225).
        /// </summary>
        public RectangleD BoundsOnPage
        {
            get
            {
                RectangleD r = _bounds;
                RenderFragment p = Parent;
                while (p != null)
                {
                    RectangleD rr = p.Bounds;
                    r.Offset(rr.Left + p.InnerLeft, p.Bounds.Top + p.InnerTop);
                    p = p.Parent;
                }
                return r;
            }
        }

        /// <summary>
        /// Page position shrunk by this fragment's own offsets.
        /// </summary>
        public RectangleD InnerBoundsOnPage
        {
            get
            {
                RectangleD r = BoundsOnPage;
                r.X += InnerLeft;
                r.Y += InnerTop;
                r.Width -= InnerLeft + InnerRight;
                r.Height -= InnerTop + InnerBottom;
                return r;
            }
        }

        public C1PrintDocument Document { get { return _renderObject.Document; } }

        public RenderObject RenderObject { get { return _renderObject; } }

        public RenderFragment Parent { get { return _parent; } }

        /// <summary>
        /// Follows parent links to the fragment that has no parent.
        /// </summary>
        public RenderFragment TopParent
        {
            get
            {
                RenderFragment r = this;
                while (r.Parent != null)
                    r = r.Parent;
                return r;
            }
        }

        /// <summary>
        /// Bit 1 of _flags, which the RenderObject constructor does not set.
        /// </summary>
        public bool Visible
        {
            get { return GetFlag(c_flgVisible); }
            internal set { SetFlag(c_flgVisible, value); }
        }

        public int IndexInRenderObject { get { return _renderObject.IndexOfFragment(this); } }

        /// <summary>
        /// -1 for a top-level fragment.
        /// </summary>
        public int IndexInParent { get { return _parent == null || !_parent.HasChildren ? -1 : _parent.Children.IndexOf(this); } }

        /// <summary>
        /// A top-level fragment is level 1 and each nesting adds one.
        /// </summary>
        public int Level
        {
            get
            {
                RenderFragment p = _parent;
                int res = 1;
                while (p != null)
                {
                    p = p.Parent;
                    res++;
                }
                return res;
            }
        }

        public bool HasChildren { get { return _children != null && _children.Count > 0; } }

        /// <summary>
        /// Creates the collection on first read, so reading Children on a leaf allocates an empty
        /// one; HasChildren does not.
        /// </summary>
        public RenderFragmentCollection Children
        {
            get
            {
                if (_children == null)
                    _children = new RenderFragmentCollection(this);
                return _children;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Utils.FC FC
        {
            get { return RenderObject.Document.FC; }
        }

        /// <summary>
        /// A top-level fragment follows the document's page clipping, a child follows its parent
        /// object's Clip setting.
        /// </summary>
        public bool ClipParent
        {
            get
            {
                if (Parent == null)
                    return Document.ClipPage;
                return Parent.RenderObject.Clip;
            }
        }
        #endregion

        #region IDocumentTreeNode members

        /// <summary>
        /// A top-level fragment reports its document part as parent, so reference paths can climb
        /// from fragments into the part, where GetReferencedObject turns it into the current
        /// column.
        /// </summary>
        IDocumentTreeNode IDocumentTreeNode.Parent
        {
            get
            {
                return _parent == null ? this.DocumentPart as IDocumentTreeNode : _parent;
            }
        }

        /// <summary>
        /// Neighbor in the owner's list of objects, or null at either end or when the object is not
        /// in a list.
        /// </summary>
        IDocumentTreeNode IDocumentTreeNode.Next
        {
            get
            {
                int idx = RenderObject.IndexInOwner;
                if (idx == -1 || idx == RenderObject.OwnerInt.RenderObjectCount - 1)
                    return null;
                RenderObject ro = RenderObject.OwnerInt[idx + 1];
                // A top-level neighbor has its data binding resolved first, so its copies exist
                // before they are read.
                if (ro.Parent == null)
                    ro.ResolveDataBinding(null, null);
                // A data-bound neighbor with copies gives its first copy's main fragment, and with
                // zero copies null; Prev uses the last copy instead.
                if (ro.Copies != null)
                {
                    if (ro.Copies.Count == 0)
                        return null;
                    return ro.Copies[0].MainFragment;
                }
                return ro.MainFragment;
            }
        }

        IDocumentTreeNode IDocumentTreeNode.Prev
        {
            get
            {
                int idx = RenderObject.IndexInOwner;
                if (idx == -1 || idx == 0)
                    return null;
                RenderObject ro = RenderObject.OwnerInt[idx - 1];
                if (ro.Parent == null)
                    ro.ResolveDataBinding(null, null);
                if (ro.Copies != null)
                {
                    if (ro.Copies.Count == 0)
                        return null;
                    return ro.Copies[ro.Copies.Count - 1].MainFragment;
                }
                return ro.MainFragment;
            }
        }

        /// <summary>
        /// Both lookups search only direct children and return null for a leaf.
        /// </summary>
        IDocumentTreeNode IDocumentTreeNode.GetChildByName(string childName)
        {
            if (!HasChildren)
                return null;
            return _children.FindByObjectName(childName);
        }

        IDocumentTreeNode IDocumentTreeNode.GetChildById(int childId)
        {
            if (!HasChildren)
                return null;
            return _children.FindByObjectId(childId);
        }

        #endregion

        #region LengthExp.IExecuteContext Members

        /// <summary>
        /// Converts one operand of a length expression for the dimension being computed.
        /// </summary>
        object LengthExp.IExecuteContext.TranslateLength(LengthBase length, object callbackData)
        {
            PageAreaBase refPage;
            double value;
            LengthExpCallback cb = (LengthExpCallback)callbackData;

            // An automatic operand stands for the recorded automatic width or height; for any
            // other dimension it is 0.
            if (length.IsAuto)
			{
				FragmentResolvedInfo ri = RenderObject.ResolvedInfo;
				switch (cb.Dimension)
				{
					case RefDim.Width:
						value = ri.GetDim(RefDim.AutoWidth);
						break;
					case RefDim.Height:
						value = ri.GetDim(RefDim.AutoHeight);
						break;
					default:
						value = 0;
						break;
				}
				refPage = null;
			}
			else
				CalcLength(cb.Dimension, length, cb.CustomObjectDimension, out refPage, out value);
			// Non-automatic operands are computed with CalcLength for the same dimension and
			// custom object flag.
			return new LengthExp.Coord(refPage, value);
        }

        object LengthExp.IExecuteContext.TranslateIdent(string ident, object callbackData)
        {
            // An identifier is parsed as a length and converted the same way.
            return ((LengthExp.IExecuteContext)this).TranslateLength(LengthBase.Parse(ident, false), callbackData);
        }


        /// <summary>
        /// A bare number uses the document's default unit: 10 becomes LengthAbs(10, DefaultUnit).
        /// </summary>
        LengthExp.Coord LengthExp.IExecuteContext.NumberToCoord(double number, object callbackData)
        {
            PageAreaBase refPage = null;
            double value;

            LengthExpCallback cb = (LengthExpCallback)callbackData;
            CalcLength(cb.Dimension, new LengthAbs(number, Document.DefaultUnit), cb.CustomObjectDimension, out refPage, out value);
            return new LengthExp.Coord(refPage, value);
        }

        LengthExp.Coord LengthExp.IExecuteContext.GetDefaultPercentCoord(object callbackData)
        {
            LengthExpCallback cb = (LengthExpCallback)callbackData;
            // The base for a percentage is this fragment when computing a custom object dimension,
            // and the parent otherwise.
            LengthRef lr = cb.CustomObjectDimension ? LengthRef.Predefined.Self : LengthRef.Predefined.Parent;
            PageAreaBase refPage;
            double value;
            CalcLength(cb.Dimension, lr, cb.CustomObjectDimension, out refPage, out value);
            return new LengthExp.Coord(refPage, value);
        }

        #endregion

        #region IDocumentLocation

        /// <summary>
        /// Requires a page area; the description below reads it as well.
        /// </summary>
        C1Page IDocumentLocation.Page
        {
            get { return PageArea.Page; }
        }

        RectangleD IDocumentLocation.Location
        {
            get { return _bounds; }
        }

        string IDocumentLocation.Description
        {
            get { return String.Format(Strings.DocumentLocation.Page, PageArea.Page.Index); }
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

        C1PrintDocument IScriptContext.Document
        {
            get { return Document; }
        }

        /// <summary>
        /// Values that depend on placement are substituted only while the fragment has no page
        /// area.
        /// </summary>
        bool IScriptContext.SubstituteDependedValues
        {
            get { return _pageArea == null; }
        }

        C1Page IScriptContext.Page
        {
            get { return _pageArea == null ? null : _pageArea.Page; }
        }

        /// <summary>
        /// A fragment offers no data binding to scripts.
        /// </summary>
        C1DataBinding IScriptContext.GetActiveDataBinding()
        {
            return null;
        }

        C1Hyperlink IScriptContext.Hyperlink { get { return _renderObject == null ? null : _renderObject.Hyperlink; } }

        #endregion
	}
}
