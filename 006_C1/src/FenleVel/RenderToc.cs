using System;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;
using System.Collections.Generic;
using System.Collections;

namespace C1.FenleVel
{
	#region TabPosition

	/// <summary>
	/// Specifies a single tab position on a document page.
	/// </summary>
	/// <example>The following sample creates a paragraph that has four tab positions.
	/// <code>
	/// RenderParagraph rp = new RenderParagraph("First\\tSecond\\rThird");
	/// c1Document.Body.Children.Add(rp);
	/// 
	/// // Adding tab positions: 
	/// rp.Style.TabPositions.Add(1.5, TabAlignmentEnum.Decimal, '.');
	/// rp.Style.TabPositions.Add(2.0, TabAlignmentEnum.Left, ' ');
	/// rp.Style.TabPositions.Add(2.3, TabAlignmentEnum.Right, ' ');
	/// rp.Style.TabPositions.Add(2.5, TabAlignmentEnum.Center, ' ');
	/// </code>
	/// </example>
	[C1ClassSerialization(true)]
	public class TabPosition
	{					
		internal const TabAlignmentEnum c_DefTabAlignment = TabAlignmentEnum.Left;
		internal const char c_DefFillChar = ' ';

		/// <exclude/>
        [XmlAttribute("Position")]
        Unit _position;
		/// <exclude/>
		[XmlAttribute("Alignment"), DefaultValue(c_DefTabAlignment)]
		TabAlignmentEnum _alignment;
		/// <exclude/>
		[XmlAttribute("FillChar"), DefaultValue(c_DefFillChar)]
		char _fillChar;

		/// <summary>
		/// Parameterless constructor for deserialization; it sets the same defaults that the
		/// DefaultValue attributes on the fields declare.
		/// </summary>
		private TabPosition()
		{
			_alignment = c_DefTabAlignment;
			_fillChar = c_DefFillChar;
		}

		/// <summary>
		/// Initializes new instance of the TabPosition structure.
		/// </summary>
		/// <param name="position">The position of the tab as a <see cref="Unit"/>.</param>
		public TabPosition(Unit position) : this (position, c_DefTabAlignment)
		{
		}

		/// <summary>
		/// Initializes new instance of the TabPosition structure.
		/// </summary>
		/// <param name="position">The position of the tab.</param>
		/// <param name="alignment">The tab alignment.</param>
		public TabPosition(Unit position, TabAlignmentEnum alignment) : this(position, alignment, c_DefFillChar)
		{
		}

		/// <summary>
		/// Initializes new instance of the TabPosition structure.
		/// </summary>
		/// <param name="position">The position of the tab.</param>
		/// <param name="alignment">The tab alignment.</param>
		/// <param name="fillChar">The character used to fill the space between the tab and the following text.</param>
		public TabPosition(Unit position, TabAlignmentEnum alignment, char fillChar)
		{
			// An auto position has no fixed offset to place a tab at, so it is rejected here and
			// in the Position setter.
			if (position.IsAuto)
				throw new Exception(String.Format(Strings.TabPosition.Errors.AutoPosition));
			_position = position;
			_alignment = alignment;
			_fillChar = fillChar;
		}

		/// <summary>
		/// Initializes an object with the values from other instance of the <see cref="TabPosition"/> class.
		/// </summary>
		public void AssignFrom(TabPosition source)
		{
			// Copies the position directly, so the auto check in the Position setter is not
			// applied to it.
			_position = source._position;
			_alignment = source._alignment;
			_fillChar = source._fillChar;
		}

		/// <summary>
		/// Gets or sets a value that specifies the position of this <see cref="TabPosition"/>.
		/// </summary>
		public Unit Position
		{
			get
			{
				return _position;
			}
			set
			{
				if (value.IsAuto)
					throw new Exception(String.Format(Strings.TabPosition.Errors.AutoPosition));
				_position = value;
			}
		}

		/// <summary>
		/// Gets or sets the tab alignment as a <see cref="C1.FenleVel.TabAlignmentEnum"/> object.
		/// </summary>
		public TabAlignmentEnum Alignment
		{
			get
			{
				return _alignment;
			}
			set
			{
				_alignment = value;
			}
		}

		/// <summary>
		/// Gets or sets the character used to fill the space between the tab and the following text.
		/// </summary>
		public char FillChar
		{
			get
			{
				return _fillChar;
			}
			set
			{
				_fillChar = value;
			}
		}
	}

	#endregion

	#region TabPositionCollection

	/// <summary>
	/// Represents a collection of <see cref="C1.FenleVel.TabPosition"/> objects.
	/// </summary>
	/// <example>The following sample creates a paragraph that has four tab positions.
	/// <code>
	/// RenderParagraph rp = new RenderParagraph("First\\tSecond\\rThird");
	/// c1Document.Body.Children.Add(rp);
	/// 
	/// // Adding tab positions: 
	/// rp.Style.TabPositions.Add(1.5, TabAlignmentEnum.Decimal, '.');
	/// rp.Style.TabPositions.Add(2.0, TabAlignmentEnum.Left, ' ');
	/// rp.Style.TabPositions.Add(2.3, TabAlignmentEnum.Right, ' ');
	/// rp.Style.TabPositions.Add(2.5, TabAlignmentEnum.Center, ' ');
	/// </code>
	/// </example>
	public class TabPositionCollection : CollectionBase
	{
		/// <summary>
		/// Adds a new <see cref="C1.FenleVel.TabPosition"/> object to the collection.
		/// </summary>
		/// <param name="tabPosition">The position relative to the document's left margin where 
		/// a tab stop is to be inserted.</param>
		/// <returns>The new <see cref="C1.FenleVel.TabPosition"/> object.</returns>
		public int Add(Unit tabPosition)
		{			
			// Each overload ends in the three-argument form, so a default tab is left aligned with
			// a space fill.
			return Add(new TabPosition(tabPosition));
		}

		/// <summary>
		/// Adds a new <see cref="C1.FenleVel.TabPosition"/> object to the collection.
		/// </summary>
		/// <param name="tabPosition">The position relative to the document's left margin where 
		/// a tab stop is to be inserted.</param>
		/// <param name="tabAlignment">The tab alignment.</param>
		/// <returns>The new <see cref="C1.FenleVel.TabPosition"/> object.</returns>
		public int Add(Unit tabPosition, TabAlignmentEnum tabAlignment)
		{	
			return Add(new TabPosition(tabPosition, tabAlignment));
		}

		/// <summary>
		/// Adds a new <see cref="C1.FenleVel.TabPosition"/> object to the collection.
		/// </summary>
		/// <param name="tabPosition">The position relative to the document's left margin where 
		/// a tab stop is to be inserted.</param>
		/// <param name="tabAlignment">The tab alignment.</param>
		/// <param name="fillChar">The character used to fill the space between the tab and the following text.</param>
		/// <returns>The new <see cref="C1.FenleVel.TabPosition"/> object.</returns>
		public int Add(Unit tabPosition, TabAlignmentEnum tabAlignment, char fillChar)
		{	
			return InnerList.Add(new TabPosition(tabPosition, tabAlignment, fillChar));
		}
	
		/// <summary>
		/// Adds a new <see cref="C1.FenleVel.TabPosition"/> object to the collection.
		/// </summary>
		/// <param name="tabPosition">The position relative to the document's left margin where 
		/// a tab stop is to be inserted.</param>
		/// <returns>The new <see cref="C1.FenleVel.TabPosition"/> object.</returns>
		public int Add(TabPosition tabPosition)
		{	
			// No sorting or duplicate check is made; tabs keep the order in which they were added.
			return InnerList.Add(tabPosition);
		}

		/// <summary>
		/// Inserts a new <see cref="C1.FenleVel.TabPosition"/> object to the collection 
		/// at the given position.
		/// </summary>
		/// <param name="index">The position where the <see cref="C1.FenleVel.TabPosition"/> 
		/// is to be inserted.</param>
		/// <param name="tabPosition">The <see cref="C1.FenleVel.TabPosition"/> object 
		/// that has to be inserted.</param>
		public void Insert(int index, TabPosition tabPosition)
		{
			InnerList.Insert(index, tabPosition);
		}

		/// <summary>
		/// Removes a specific <see cref="C1.FenleVel.TabPosition"/> object from the collection.
		/// </summary>
		/// <param name="tabPosition">The <see cref="C1.FenleVel.TabPosition"/> object that has to be removed from the collection.</param>
		public void Remove(TabPosition tabPosition)
		{
			InnerList.Remove(tabPosition);
		}

		/// <summary>
		/// Returns the index of the specified <see cref="C1.FenleVel.TabPosition"/> object.
		/// </summary>
		/// <param name="tabPosition">The <see cref="C1.FenleVel.TabPosition"/> object whose index is to be requested.</param>
		/// <returns>The index of the specified <see cref="C1.FenleVel.TabPosition"/> object.</returns>
		public int IndexOf(TabPosition tabPosition)		
		{
			return InnerList.IndexOf(tabPosition);
		}

		/// <summary>
		/// Gets or sets a <see cref="C1.FenleVel.TabPosition"/> object.
		/// </summary>
		public TabPosition this[int index]
		{
			get
			{
				return (TabPosition)InnerList[index];
			}
			set
			{
				InnerList[index] = value;
			}
		}
	}

	#endregion
	
	/// <summary>
	/// RenderTocItem represents an item of the RenderToc collection.
	/// </summary>
	public class RenderTocItem : RenderParagraph
	{
		/// <summary>
		/// Tag name resolved at layout to the link target's page number.
		/// </summary>
		private const string c_LinkTargetPageNoTag = "LPN";

		/// <summary>
		/// Returns the "page number" tag string. This tag is used to specify page number in toc table.
		/// </summary>
		internal string PageNumberTag
		{
			get
			{
				// Without a document the default square brackets are used, so the tag text, and
				// with it TextLength, can change once the item is attached to a document.
				if (Document == null)
					return "[" + c_LinkTargetPageNoTag + "]"; 
			    return Document.TagOpenParen + c_LinkTargetPageNoTag + Document.TagCloseParen;
			}
		}

		/// <summary>
		/// Initializes a new instance of the RenderTocItem element.
		/// </summary>
		public RenderTocItem()
		{}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderTocItem(RenderToc renderToc) : base(renderToc.Document)
		{
			// Adding to the children is what makes the item's parent the given RenderToc; without
			// it the RenderToc property returns null.
			renderToc.Children.Add(this);
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override void OnParentAdd(RenderObject parent)
		{
			base.OnParentAdd (parent);
			// Only a RenderToc may own an item. The base handler has already run when this throws,
			// and a null parent, meaning detach, is allowed.
			if (parent != null && !(parent is RenderToc))
				throw new Exception(String.Format(Strings.RenderTocItem.Errors.InvalidParent, parent.GetType().Name)); 
		}

		/// <exclude/>
		public override bool HasText
		{
			get
			{
				// An item with no text of its own still has text when page numbers are shown,
				// because the page number tag is appended.
				return HasContent || (RenderToc != null && RenderToc.ShowPageNumbers);
			}
		}

		/// <exclude/>
		public override int TextLength
		{
			get
			{
				// Counts the page number tag whether or not page numbers are shown.
				return base.TextLength + PageNumberTag.Length;
			}
		}

		/// <summary>
		/// Level of the TOC item. The value of the property must be positive (level MUST be greater than or equal to 1).
		/// </summary>
		public int Level
		{
			get
			{
				// Level is not stored; it is derived from the style property at index 0, the left
				// indent written by the setter and by AddItem.
				LengthAbs cv = (LengthAbs)Style.GetPropValue(0, null);
				if (cv == null)
					return 1; 
			    LengthAbs len = (LengthAbs)RenderToc.LevelSpacing.AsUnit;
				double lvlSpc = Utils.ConvertUnits(len.Value, len.Units, UnitTypeEnum.Inch, Document.CreationDpi, Document.CreationDpi);
				double leftPad = Utils.ConvertUnits(cv.Value, cv.Units, UnitTypeEnum.Inch, Document.CreationDpi, Document.CreationDpi);
				// An indent smaller than one level spacing, compared with the document's
				// tolerance, counts as level 1.
				if (Document.FC.L(leftPad, lvlSpc))
					return 1; 
			    // Example: indent 20 mm with 10 mm spacing gives 20/10 = 2, so level 3. Rounding
			    // absorbs drift from unit conversion.
			    return (int)Math.Round(leftPad / lvlSpc) + 1;
			}
			set
			{
				// Level 1 clears the indent instead of storing zero, so the getter sees no value
				// and returns 1.
				if (value == 1)
				{
					Style.SetPropValue(0, null); 
				    return;
				}
				// Needs a parent RenderToc to read the spacing. Values below 1 give a negative
				// indent.
				LengthAbs len = (LengthAbs)RenderToc.LevelSpacing.AsUnit;
				// Example: level 3 with 10 mm spacing stores a 20 mm indent, in the spacing's own
				// units.
				Style.SetPropValue(0, 
					new LengthAbs(len.Value * (value - 1), len.Units));
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override RenderTextFragmentBase CreateFragment()
		{
			return new RenderTocItemFragment(this);			
		}
        
		/// <exclude/>
		public RenderToc RenderToc
		{
			get
			{
				return this.Parent as RenderToc;
			}
		}
	}

	/// <summary>
	/// RenderToc collection of RenderTocItem objects which define the table of contents.
	/// </summary>
	public class RenderToc : RenderArea
	{
		/// <summary>
		/// Flag bits specific to this class. The base flags take the lower bits, and
		/// c_flgRenderTocMax is the first bit left free for derived classes.
		/// </summary>
		internal const int c_flgShowPageNumbers = 0x10;
		internal const int c_flgPageNumbersAtRight = 0x20;
		internal const int c_flgLinksOnPageNumbersOnly = 0x40;
		internal const int c_flgRenderTocMax = 0x80;

		/// <exclude/>
		[XmlAttribute("LevelSpacing")]
		Unit _levelSpacing;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const char c_DefFillChar = '.';

		/// <exclude/>
		[XmlAttribute("FillChar")]
		[DefaultValue(c_DefFillChar)]
		char _fillChar = c_DefFillChar;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Unit c_DefLevelSpacing = new Unit(10.0, UnitTypeEnum.Mm);


		/// <summary>
		/// Initializes a new instance of the RenderToc element.
		/// </summary>
		public RenderToc() : this(null)
		{ }

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderToc(C1PrintDocument document) : base(document)
		{ }

		/// <exclude/>
		[System.Reflection.Obfuscation(Exclude = true)]
		protected bool ShouldSerializeLevelSpacing() { return !_levelSpacing.Equals(c_DefLevelSpacing); }

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InitRenderObject()
		{
			base.InitRenderObject();
			// Set here rather than in a field initializer, so the default spacing is also in place
			// for objects the base class initializes.
			_levelSpacing = c_DefLevelSpacing;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override int GetDefaultFlags()
		{
			// Page numbers are shown, and placed at the right, by default; links cover the whole
			// item unless LinksOnPageNumbersOnly is set. The bit 1 comes from the base flag set.
			return base.GetDefaultFlags() | c_flgShowPageNumbers | c_flgPageNumbersAtRight | 1;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override SplitBehaviorEnum GetDefaultSplitVertBehavior()
		{
			return SplitBehaviorEnum.SplitIfNeeded;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override void OnChildAdd(RenderObject child)
		{
			base.OnChildAdd (child);
		}

		/// <summary>
		/// Assigns current object with corresponding properties of <paramref name="source"/> object.
		/// </summary>
		public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren, bool assignAnchors, 
			bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderToc asb = source as RenderToc;
			if (asb != null)
			{
				this._fillChar = asb._fillChar;
				this._levelSpacing = asb._levelSpacing;
			}
		}

		/// <summary>
		/// Adds a new RenderTocItem and sets specified parameters.
		/// </summary>
		/// <example>
		/// <code lang="CS">
		/// RenderToc rt = new RenderToc();
		/// C1Hyperlink link1 = new C1Hyperlink(new C1LinkTargetPage(2));
		/// C1Hyperlink link2 = new C1Hyperlink(new C1LinkTargetPage(4));
		/// RenderTocItem item1 = rt.AddItem("Item 1", link1);
		/// RenderTocItem item2 = rt.AddItem("Item 2", link2);
		/// </code>
		/// </example>
		public RenderTocItem AddItem(string text, C1Hyperlink hyperlink)
		{
			return AddItem(text, hyperlink, 1); 
		}

		/// <summary>
		/// Adds a new RenderTocItem and sets specified parameters.
		/// </summary>
		/// <example>
		/// <code lang="CS">
		/// RenderToc rt = new RenderToc();
		/// C1Hyperlink link1 = new C1Hyperlink(new C1LinkTargetPage(2));
		/// C1Hyperlink link2 = new C1Hyperlink(new C1LinkTargetPage(4));
		/// RenderTocItem item1 = rt.AddItem("Level 1 item", link1, 1);
		/// RenderTocItem item2 = rt.AddItem("Level 2 item", link2, 2);
		/// </code>
		/// </example>
		public RenderTocItem AddItem(string text, C1Hyperlink hyperlink, int level)
		{
			// Creating the item attaches it to this RenderToc, so the item's own parent check
			// passes.
			RenderTocItem item = new RenderTocItem(this);
			item.Content.AddText(text);
			item.Hyperlink = hyperlink;
			// Level 1 and below leave the indent unset, so Level reads them back as 1.
			if (level > 1)
				item.Style.SetPropValue(0, new LengthAbs(_levelSpacing.Value * (level - 1), _levelSpacing.Units));
			return item;
		}

		/// <summary>
		/// Adds a new RenderTocItem and sets specified parameters.
		/// </summary>
		/// <example>
		/// <code lang="CS">
		/// RenderToc rt = new RenderToc();
		/// RenderTocItem item1 = rt.AddItem("Item 1", 2);
		/// RenderTocItem item2 = rt.AddItem("Item 2", 4);
		/// </code>
		/// </example>
		public RenderTocItem AddItem(string text, int pageNo)
		{
			return AddItem(text, new C1Hyperlink(new C1LinkTargetPage(pageNo))); 
		}

		/// <summary>
		/// Adds a new RenderTocItem and sets specified parameters.
		/// </summary>
		/// <example>
		/// <code lang="CS">
		/// RenderToc rt = new RenderToc();
		/// RenderTocItem item1 = rt.AddItem("Level 1 item", 2, 1);
		/// RenderTocItem item2 = rt.AddItem("Level 2 item", 4, 2);
		/// </code>
		/// </example>
		public RenderTocItem AddItem(string text, int pageNo, int level)
		{
			return AddItem(text, new C1Hyperlink(new C1LinkTargetPage(pageNo)), level); 
		}

		/// <summary>
		/// Adds a new RenderTocItem and sets specified parameters.
		/// </summary>
		/// <example>
		/// <code lang="CS">
		/// RenderToc rt = new RenderToc();
		/// RenderParagraph para1 = new RenderParagraph(Strings.Doc2.Para1Text);
		/// RenderParagraph para2 = new RenderParagraph(Strings.Doc2.Para2Text);
		/// c1Document.Body.Children.Add(para1);
		/// c1Document.Body.Children.Add(para2);
		/// RenderTocItem item1 = rt.AddItem("Item 1", para1);
		/// RenderTocItem item2 = rt.AddItem("Item 2", para2);
		/// </code>
		/// </example>
		public RenderTocItem AddItem(string text, RenderObject target)
		{
			return AddItem(text, target, 1);  
		}

		/// <summary>
		/// Adds a new RenderTocItem and sets specified parameters.
		/// </summary>
		/// <example>
		/// <code lang="CS">
		/// RenderToc rt = new RenderToc();
		/// RenderParagraph para1 = new RenderParagraph(Strings.Doc2.Para1Text);
		/// RenderParagraph para2 = new RenderParagraph(Strings.Doc2.Para2Text);
		/// c1Document.Body.Children.Add(para1);
		/// c1Document.Body.Children.Add(para2);
		/// RenderTocItem item1 = rt.AddItem("Level 1 item", para1, 1);
		/// RenderTocItem item2 = rt.AddItem("Level 2 item", para2, 2);
		/// </code>
		/// </example>
		public RenderTocItem AddItem(string text, RenderObject target, int level)
		{
			return AddItem(text, new C1Hyperlink(new C1LinkTargetDocumentLocation(target)), level); 
		}

		/// <summary>
		/// Adds a new RenderTocItem and sets specified parameters.
		/// </summary>
		/// <example>
		/// <code lang="CS">
		/// RenderToc rt = new RenderToc();
		/// ParagraphObject para1 = new ParagraphObject();
		/// para1.TextValue = Strings.Doc2.Para1Text;
		/// ParagraphObject para2 = new ParagraphObject();
		/// para2.TextValue = Strings.Doc2.Para2Text;
		/// c1Document.BodyObjects.Add(para1);
		/// c1Document.BodyObjects.Add(para2);
		/// RenderTocItem item1 = rt.AddItem("Item 1", para1);
		/// RenderTocItem item2 = rt.AddItem("Item 2", para2);
		/// </code>
		/// </example>
		public RenderTocItem AddItem(string text, ParagraphObject target)
		{
			return AddItem(text, target, 1);  
		}

		/// <summary>
		/// Adds a new RenderTocItem and sets specified parameters.
		/// </summary>
		/// <example>
		/// <code lang="CS">
		/// RenderToc rt = new RenderToc();
		/// ParagraphObject para1 = new ParagraphObject();
		/// para1.TextValue = Strings.Doc2.Para1Text;
		/// ParagraphObject para2 = new ParagraphObject();
		/// para2.TextValue = Strings.Doc2.Para2Text;
		/// c1Document.BodyObjects.Add(para1);
		/// c1Document.BodyObjects.Add(para2);
		/// RenderTocItem item1 = rt.AddItem("Level 1 item", para1, 1);
		/// RenderTocItem item2 = rt.AddItem("Level 2 item", para2, 2);
		/// </code>
		/// </example>
		public RenderTocItem AddItem(string text, ParagraphObject target, int level)
		{
			return AddItem(text, new C1Hyperlink(new C1LinkTargetDocumentLocation(target)), level); 
		}

		/// <summary>
		/// Gets or sets a value determining whether page numbers are shown next to RenderToc items.
		/// </summary>
		public bool ShowPageNumbers
		{
			get { return GetFlag(c_flgShowPageNumbers); }
			set { SetFlag(c_flgShowPageNumbers, value); }
		}

		/// <summary>
		/// Gets or sets a value determining whether page numbers are placed at the right side of the RenderToc.
		/// </summary>
		public bool PageNumbersAtRight
		{
			get { return GetFlag(c_flgPageNumbersAtRight); }
			set { SetFlag(c_flgPageNumbersAtRight, value); }
		}

		/// <summary>
		/// Gets or sets a value determining whether links are defined for page numbers only or the whole RenderToc.
		/// </summary>
		public bool LinksOnPageNumbersOnly
		{
			get { return GetFlag(c_flgLinksOnPageNumbersOnly); }
			set { SetFlag(c_flgLinksOnPageNumbersOnly, value); }
		}

		/// <summary>
		/// Gets or sets the character used to fill the space between the RenderToc item and page number.
		/// </summary>
		public char FillChar
		{
			get	{ return _fillChar; }
			set	{ _fillChar = value; }
		}

		/// <summary>
		/// Gets or sets the unit value defining the space between 2 RenderToc levels.
		/// </summary>
		public Unit LevelSpacing
		{
			get
			{
				return _levelSpacing;
			}
			set
			{
				// Only absolute units are accepted, because Level converts the spacing to inches
				// and casts it to LengthAbs.
				if (!value.IsAbs)
					throw new Exception(String.Format(Strings.RenderToc.Errors.InvalidLineSpacing, value.ToString()));
				_levelSpacing = value;
			}
		}
	}
}
