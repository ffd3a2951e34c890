using System;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

using C1.FenleVel.Scripting;
using C1.FenleVel.DataBinding;
using System.Drawing;

namespace C1.FenleVel
{
	/// <summary>
	/// Encapsulates behavior of generating and formatting objects of the same type.
	/// </summary>
	/// <remarks>
	/// <para><see cref="RenderObject"/> is an abstract class. The actual generating objects, such as
	/// <see cref="C1.FenleVel.RenderText"/>, <see cref="C1.FenleVel.RenderTable"/> or <see cref="C1.FenleVel.RenderImage"/>
	/// are created by other methods of C1Document class.</para>
	/// </remarks>
	[C1ClassSerialization(true)]
	public abstract class RenderObject : IStyleOwner, ICollectionOwner, IOwnedCollectionItem,
		IDocumentLocation, IScriptContext, IDataBindingOwner
	{
		internal const int	c_DefZOrder			= 0;
		internal const StackingRulesEnum c_DefStacking = StackingRulesEnum.BlockTopToBottom;
		internal const BreakEnum c_DefBreakBefore = BreakEnum.None;
		internal const BreakEnum c_DefBreakAfter = BreakEnum.None;
		internal const VisibilityEnum c_DefVisibility = VisibilityEnum.Visible;
		internal const BordersSplitMode c_DefBordersSplitVertMode = BordersSplitMode.None;
		internal const BordersSplitMode c_DefBordersSplitHorzMode = BordersSplitMode.None;

		internal const int c_flgCanSplitVert				= 0x0001;
		internal const int c_flgCanSplitHorz				= 0x0002;
		internal const int c_flgBordersSplitHorz			= 0x0004;
		internal const int c_flgBordersSplitVert			= 0x0008;
		internal const int c_flgMaxRenderObject				= (int)0x0010;

		internal const int	c_flgCVMaxIndex						= 0;

		[C1Reference]
		[XmlAttribute("Document")]
		private C1PrintDocument		_document;
		[C1ParentReference]
		private IRenderObjectContainer _owner;

		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[XmlElement("Children")]
		[C1CollectionSerialization(false, true)]
		private RenderObjectCollection	_children;
		[XmlElement("UserData")]
		[C1IgnoreDeserializeError()]
		[C1TypeSerialization(C1TypeSerializationEnum.Default)]
		[C1CheckSerializable]
		private object					_userData;

		private int					_flags;

		[XmlAttribute("Stacking")]
		[DefaultValue(RenderObject.c_DefStacking)]
		private StackingRulesEnum _stacking;

		private string _name = string.Empty;

		[XmlAttribute("X")]
		private Unit _x = Unit.Auto;
		[XmlAttribute("Y")]
		private Unit _y = Unit.Auto;

		[XmlAttribute("Width")]
		private Unit _width;
		[XmlAttribute("Height")]
		private Unit _height;

		[XmlAttribute("TableCell")]
		[C1Reference]
		private TableCell  _tableCell;

		[DefaultValue(c_DefZOrder)]
		[XmlAttribute("ZOrder")]
		private int					_zOrder;

		[XmlElement("LayoutChangeBefore")]
		private LayoutChangeBase _layoutChangeBefore;
		[XmlElement("LayoutChangeAfter")]
		private LayoutChangeBase _layoutChangeAfter;

		[XmlAttribute("PageNumberingChange")]
		private PageNumberingChange _pageNumberingChange;

		[XmlElement("Hyperlink")]
		private C1Hyperlink _hyperlink;

		[C1CollectionSerialization(false, true)]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[XmlElement("Anchors")]
		private C1AnchorCollection _anchors;

		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[XmlElement("Style")]
		[C1ReferenceDest]
		private Style _style;

		[XmlAttribute("SplitVertBehavior")]
		private SplitBehaviorEnum _splitVertBehavior;
		[XmlAttribute("SplitHorzBehavior")]
		private SplitBehaviorEnum _splitHorzBehavior;

		[XmlAttribute("KeepTogether")]
		[C1Reference]
		private RenderObject _keepTogether;

		[DefaultValue(c_DefVisibility)]
		[XmlAttribute("Visibility")]
		private VisibilityEnum _visibility;

		[XmlAttribute("Clip")]
		private bool _clip;
		[DefaultValue(c_DefBordersSplitVertMode)]
		[XmlAttribute("BordersSplitVertMode")]
		private BordersSplitMode _bordersSplitVertMode;
		[XmlAttribute("BordersSplitHorzMode")]
		[DefaultValue(c_DefBordersSplitHorzMode)]
		private BordersSplitMode _bordersSplitHorzMode;
		
		private int	_id;

		private FragmentResolvedInfo _resolvedInfo;
		private RenderFragment _mainFragment;

		private CalculatedValuesHashtable _calculatedValues;

        [XmlElement("FormatDataBindingInstanceScript")]
        private string _formatDataBindingInstanceScript;
        [XmlElement("FragmentResolvedScript")]
        private string _fragmentResolvedScript;
        [XmlElement("ObjectResolvedScript")]
        private string _objectResolvedScript;

        [XmlElement("Fragments")]
		[C1CollectionSerialization(true, false)]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
        private RenderFragmentCollection _fragments;

        [XmlElement("DataBinding")]
        [C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1ReferenceDest]
        private C1DataBinding _dataBinding;
		[C1Reference]
		[XmlAttribute("Original")]
		private RenderObject _original;
		private RenderObjectList _copies;
		
		internal abstract RenderFragment	InternalBuildFragment();

		/// <summary>
		/// Initializes a new instance of the <see cref="C1.FenleVel.RenderObject"/> class.
		/// </summary>
		public RenderObject() : this(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1.FenleVel.RenderObject"/> class.
		/// </summary>
		/// <param name="document">Print document.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderObject(C1PrintDocument document)
		{
			_document = document;
			InitRenderObject();
		}

		#region Serialization

		[System.Reflection.Obfuscation(Exclude = true)]
		protected virtual bool ShouldSerializeClip()
		{
			return _clip != GetDefaultClip();
		}

		[XmlAttribute("Flags")]
		private int SerializeFlags
		{
			get
			{
				return _flags;
			}
			// Reading the old flag format: each split or border bit that differs from the type's
			// default sets the matching property; bits equal to the default leave the property
			// unchanged.
			set
			{
				// The comparison is against the default flags, not the current ones, because
				// defaults are what InitRenderObject set.
				int oldflags = GetDefaultFlags();
				if ((value & c_flgCanSplitHorz) != (oldflags & c_flgCanSplitHorz))
				{
					if ((value & c_flgCanSplitHorz) == 0)
						_splitHorzBehavior = SplitBehaviorEnum.Never;
					else
						_splitHorzBehavior = SplitBehaviorEnum.SplitIfNeeded;
				}
				if ((value & c_flgCanSplitVert) != (oldflags & c_flgCanSplitVert))
				{
					if ((value & c_flgCanSplitVert) == 0)
						_splitVertBehavior = SplitBehaviorEnum.Never;
					else
						_splitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;
				}
				if ((value & c_flgBordersSplitHorz) != (oldflags & c_flgBordersSplitHorz))
				{
					if ((value & c_flgBordersSplitHorz) == 0)
						_bordersSplitHorzMode = BordersSplitMode.None;
					else
						_bordersSplitHorzMode = BordersSplitMode.Square;
				}
				if ((value & c_flgBordersSplitVert) != (oldflags & c_flgBordersSplitVert))
				{
					if ((value & c_flgBordersSplitVert) == 0)
						_bordersSplitVertMode = BordersSplitMode.None;
					else
						_bordersSplitVertMode = BordersSplitMode.Square;
				}
				_flags = value;
			}
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		protected virtual bool ShouldSerializeFlags()
		{
			return _flags != GetDefaultFlags();
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		protected virtual bool ShouldSerializeName()
		{
			return (_name != null) && (_name.Length > 0);
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		protected virtual bool ShouldSerializeX()
		{
			return !_x.IsAuto;
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		protected virtual bool ShouldSerializeY()
		{
			return !_y.IsAuto;
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		protected virtual bool ShouldSerializeWidth()
		{
			return !_width.Equals(GetDefaultWidth());
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		protected virtual bool ShouldSerializeHeight()
		{
			return !_height.Equals(GetDefaultHeight());
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		protected virtual bool ShouldSerializeSplitVertBehavior()
		{
			return _splitVertBehavior != GetDefaultSplitVertBehavior();
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		protected virtual bool ShouldSerializeSplitHorzBehavior()
		{
			return _splitHorzBehavior != GetDefaultSplitHorzBehavior();
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		protected virtual bool ShouldSerializeStyle()
		{
			return _style != null && (!_style.IsEmpty() || _style.ChildCount > 0);
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		protected virtual bool ShouldSerializeChildren()
		{
			return this.HasChildren;
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Initializes <see cref="C1.FenleVel.RenderObject"/> object.
		/// </summary>
		protected virtual void InitRenderObject()
		{
			_width = GetDefaultWidth();
			_height = GetDefaultHeight();
			_flags = GetDefaultFlags();
			_splitVertBehavior = GetDefaultSplitVertBehavior();
			_splitHorzBehavior = GetDefaultSplitHorzBehavior();
			_clip = GetDefaultClip();
		}

		/// <summary>
		/// Provides the default value of <b>Clip</b> property.
		/// </summary>
		/// <returns></returns>
		protected virtual bool GetDefaultClip()
		{
			return true;
		}
		/// <summary>
		/// Gets the default value of Width property of the RenderObject object.
		/// </summary>
		/// <returns>The Unit object that encapsulates the default value.</returns>
		protected virtual Unit GetDefaultWidth()
		{
			return Unit.Auto;
		}

		/// <summary>
		/// Gets the default value of Height property of the RenderObject object.
		/// </summary>
		/// <returns>The Unit object that encapsulates the default value.</returns>
		protected virtual Unit GetDefaultHeight()
		{
			return Unit.Auto;
		}

		/// <summary>
		/// Gets default flags of the RenderObject object.
		/// </summary>
		/// <remarks>
		/// Flags is a bit mask that determines the common behavior of generation elements.
		/// 1st bit : determines whether a RenderObject can be splited between pages. If this bit is cleared,
		/// the RenderObject cannot be splited. When an oersized element is generated with this bit unset, 
		/// the AddWarning method of C1PrintDocument class is called.
		/// 2nd bit : determines whether a RenderObject can be splited between columns. If this bit is cleared,
		/// the RenderObject cannot be splited. When an oversized element is generated with this bit unset, 
		/// the AddWarning method of C1PrintDocument class is called.
		/// </remarks>
		/// <returns>The integer bit mask that encapsulates the default flags.</returns>
		protected virtual int GetDefaultFlags()
		{
			return 0;
		}

		/// <summary>
		/// Provides the default value of <see cref="C1.FenleVel.RenderObject.SplitVertBehavior"/> property.
		/// </summary>
		/// <returns></returns>
		protected virtual SplitBehaviorEnum GetDefaultSplitVertBehavior()
		{
			return SplitBehaviorEnum.Never;
		}

		/// <summary>
		/// Provides the default value of <see cref="C1.FenleVel.RenderObject.SplitHorzBehavior"/> property.
		/// </summary>
		/// <returns></returns>
		protected virtual SplitBehaviorEnum GetDefaultSplitHorzBehavior()
		{
			return SplitBehaviorEnum.Never;
		}

		#endregion

		#region Internal helpers

		/// <summary>
		/// Gets the value of a flag bit or a bit mask of the RenderObject object.
		/// </summary>
		/// <param name="flagMask">The integer bit mask.</param>
		/// <returns>True if all bits that are set in  <b>falgMask</b> parameter are also set in 
		/// Flags property of the current RenderObject, false otherwise.</returns>
		protected bool GetFlag(int flagMask)
		{
			return Utils.GetFlag(_flags, flagMask);
		}

		/// <summary>
		/// Sets the value of a flag bit or a bit mask of the RenderObject object.
		/// </summary>
		/// <param name="flagMask">The integer bit mask.</param>
		/// <param name="value">The value of the bit mask specified by <b>flagMask</b> parameter.</param>
		protected void SetFlag(int flagMask, bool value)
		{
			Utils.SetFlag(ref _flags, flagMask, value);
		}

		/// <summary>
		///  A callback function that is executed after a RenderObject has been added to children collection of the parent RenderObject.
		/// </summary>
		/// <param name="child"></param>
		protected internal virtual void OnChildAdd(RenderObject child)
		{
		}

		/// <summary>
		/// A callback function that is executed after a RenderObject has been removed from children collection of the parent RenderObject.
		/// </summary>
		/// <param name="child"></param>
		protected internal virtual void OnChildRemove(RenderObject child)
		{
		}

		/// <summary>
		/// A callback function that is executed after the established relationships with the parent RenderObject.
		/// </summary>
		/// <param name="parent"></param>
		protected internal virtual void OnParentAdd(RenderObject parent)
		{
		}

		/// <summary>
		/// A callback function that is executed after the resolution of relations with the parent RenderObject.
		/// </summary>
		/// <param name="parent"></param>
		protected internal virtual void OnParentRemove(RenderObject parent)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the value of Width property of the RenderObject object.
		/// </summary>
		/// <returns>The Unit object that stores width of generating element.</returns>
		protected virtual Unit GetWidth()
		{
			return _width;
		}

		/// <summary>
		/// Sets the value of Width property of the RenderObject object.
		/// </summary>
		/// <param name="value">The generating element width.</param>
		protected virtual void SetWidth(Unit value)
		{
			_width = value;
		}

		/// <summary>
		/// Gets the value of Height property of the RenderObject object.
		/// </summary>
		/// <returns>The Unit object that stores height of generating element.</returns>
		protected virtual Unit GetHeight()
		{
			return _height;
		}

		/// <summary>
		/// Sets the value of Height property of the RenderObject object.
		/// </summary>
		/// <param name="value">The generating element width.</param>
		protected virtual void SetHeight(Unit value)
		{
			_height = value;
		}

		/// <summary>
		/// Sets the value of SplitVertBehavior property of the RenderObject object.
		/// </summary>
		/// <param name="value"></param>
		protected virtual void SetSplitVertBehavior(SplitBehaviorEnum value)
		{
			_splitVertBehavior = value;
		}

		/// <summary>
		/// Sets the value of SplitHorzBehavior property of the RenderObject object.
		/// </summary>
		/// <param name="value"></param>
		protected virtual void SetSplitHorzBehavior(SplitBehaviorEnum value)
		{
			_splitHorzBehavior = value;
		}

		#endregion

		#region Style
		
		/// <summary>
		/// Calculates ambient property value for the child RenwerObject.
		/// </summary>
		/// <param name="roChild">Child render object.</param>
		/// <param name="propKey">Style property key.</param>
		/// <param name="context">Scripting context.</param>
		/// <returns>
		/// Ambient value for style.
		/// </returns>
		protected virtual object GetAmbientPropValueForChild(RenderObject roChild, int propKey, IScriptContext context)
		{
			return null;
		}
		protected virtual object GetNonAmbientPropValueForChild(RenderObject roChild, int propKey, IScriptContext context)
		{
			return null;
		}
		

		#endregion

		protected virtual bool GetAssignChildren()
		{
			return true;
		}

		#region Private etc
		protected int m_Flags
		{
			get { return _flags;}
			set { _flags = value;}
		}
		/// <summary>
		/// An object is hidden when it or any ancestor is collapsed.
		/// </summary>
		internal bool IsHidden()
		{
			RenderObject ro;
			for (ro = this; ro != null; ro = ro.Parent)
			{
				if (ro.Visibility == VisibilityEnum.Collapse)
					return true;
			}
			return false;
		}
		#endregion

		internal void InitAsWaterMark()
		{
			// A watermark sorts below everything unless a z-order was already set; zero counts as
			// not set.
			if (_zOrder == 0)
				_zOrder = int.MinValue;
			// Page size is used only when no position or size was set away from its default, so
			// sizes set by the user are kept.
			if (!ShouldSerializeX() && !ShouldSerializeY() && !ShouldSerializeWidth() && !ShouldSerializeHeight())
			{
				_x = Unit.Auto;
				_y = Unit.Auto;
				_width = LengthRef.Predefined.PageWidth;
				_height = LengthRef.Predefined.PageHeight;
			}
		}
		internal void InitAsOverlay()
		{
			// An overlay sorts above everything unless a z-order was already set; zero counts as
			// not set.
			if (_zOrder == 0)
				_zOrder = int.MaxValue;
			if (!ShouldSerializeX() && !ShouldSerializeY() && !ShouldSerializeWidth() && !ShouldSerializeHeight())
			{
				_x = Unit.Auto;
				_y = Unit.Auto;
				_width = LengthRef.Predefined.PageWidth;
				_height = LengthRef.Predefined.PageHeight;
			}
		}

		internal void SetDocument(C1PrintDocument doc)
		{
			_document = doc;
			if (HasChildren)
			{
				foreach (RenderObject ro in _children)
					ro.SetDocument(doc);
			}
		}

		internal virtual void GetFonts(C1PrintDocument.UniqueFonts fonts)
		{
			if (_style != null)
				fonts.AddStyle(_style);
			if (_layoutChangeBefore != null)
				_layoutChangeBefore.GetFonts(fonts);
			if (_layoutChangeAfter != null)
				_layoutChangeAfter.GetFonts(fonts);
			if (HasChildren)
			{
				foreach (RenderObject ro in this.Children)
					ro.GetFonts(fonts);
			}
		}

		/// <summary>
		/// In a table cell, a parent-relative width means auto only when every spanned column sizes
		/// automatically; one fixed column keeps the stated width.
		/// </summary>
		internal virtual Unit GetActualWidth()
		{
			if (IsHidden())
				return Unit.Empty;
			if (_tableCell == null)
				return Width;
			if (Width.IsParentWidth || Width.IsParent)
			{
				for (int i = 0; i < _tableCell.SpanCols; i++)
					if (!_tableCell.Table.Cols.IsVectorAutoSize(_tableCell.Col + i))
						return Width;
				return Unit.Auto;
			}
			return Width;

		}

		/// <summary>
		/// Same rule as the width, applied over the spanned rows.
		/// </summary>
		internal virtual Unit GetActualHeight()
		{
			if (IsHidden())
				return Unit.Empty;
			if (_tableCell == null)
				return Height;
			if (Height.IsParentHeight || Height.IsParent)
			{
				for (int i = 0; i < _tableCell.SpanRows; i++)
					if (!_tableCell.Table.Rows.IsVectorAutoSize(_tableCell.Row + i))
						return Height;
				return Unit.Auto;
			}
			return Height;
		}

		internal Unit ActualWidth { get { return GetActualWidth();} }
		internal Unit ActualHeight { get { return GetActualHeight();} }

		internal IRenderObjectContainer OwnerInt
		{
			get { return _owner; }
			set { _owner = value; }
		}

		internal TableCell TableCellInt
		{
			get { return _tableCell; }
			set { _tableCell = value; }
		}

		#region Clone

		/// <summary>
		/// Assigns all the properties of one RenderObject object to another.
		/// </summary>
		/// <param name="source">The source RenderObject.</param>
		/// <param name="assignDataBinding">true to assign DataBinding property, otherwise false.</param>
		/// <param name="assignChildren">true to assign child object, otherwise false.</param>
		public void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren)
		{
			AssignFrom(source, assignDataBinding, assignChildren, true, true);
		}

		/// <summary>
		/// Assigns all the properties of one RenderObject object to another.
		/// </summary>
		/// <param name="source">The source RenderObject.</param>
		/// <param name="assignDataBinding">true to assign DataBinding property, otherwise false.</param>
		/// <param name="assignChildren">true to assign child object, otherwise false.</param>
		/// <param name="assignAnchors">true to assign all <b>C1Anchor</b> objects that are defined in Anchors property of the source RenderObject.</param>
		/// <param name="assignHyperlink">true to assign Hyperlink property, otherwise false.</param>
		public void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren, bool assignAnchors, bool assignHyperlink)
		{
			AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, false, true);
		}
		/// <summary>
		/// Assigns all the properties of one RenderObject object to another.
		/// </summary>
		/// <param name="source">The source RenderObject.</param>
		/// <param name="assignDataBinding">true to assign DataBinding property, otherwise false.</param>
		/// <param name="assignChildren">true to assign child object, otherwise false.</param>
		/// <param name="assignAnchors">true to assign all <b>C1Anchor</b> objects that are defined in Anchors property of the source RenderObject.</param>
		/// <param name="assignHyperlink">true to assign Hyperlink property, otherwise false.</param>
		/// <param name="assignName">true to assign name of the RenderObject, otherwise false.</param>
		/// <param name="assignStyle">true to assign style of the RenderObject, otherwise false.</param>
		public virtual void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren, bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			// Copies fields by value; the layout changes and hyperlink are cloned, and anchors are
			// added to this collection, not replaced.
			_id = source._id;
			_userData = source._userData;
			_flags = source._flags;
			_stacking = source._stacking;

			_x = source._x;
			_y = source._y;
			_width = source._width;
			_height = source._height;
			_tableCell = source._tableCell;
			_zOrder = source._zOrder;

			_pageNumberingChange = source._pageNumberingChange;
			_splitHorzBehavior = source._splitHorzBehavior;
			_splitVertBehavior = source._splitVertBehavior;
			_visibility = source._visibility;
			if (assignName)
				Name = source.Name;

			if (source._layoutChangeBefore != null)
				_layoutChangeBefore= source._layoutChangeBefore.Clone();
			else
				_layoutChangeBefore = null;
			if (source._layoutChangeAfter != null)
				_layoutChangeAfter = source._layoutChangeAfter.Clone();
			else
				_layoutChangeAfter = null;

			if (assignStyle)
			{
				// Only non-inherited style values are copied, so the parent keeps supplying
				// inherited ones.
				if (source._style != null)
					this.Style.AssignNonInheritedFrom(source.Style);
				else
					_style = null;
			}

			if (assignAnchors)
			{
				if (source.HasAnchors)
				{
					foreach (C1Anchor anchor in source.Anchors)
						this.Anchors.Add(anchor);
				}
				else
					_anchors = null;
			}

			if (assignHyperlink)
			{
				if (source.Hyperlink != null)
					_hyperlink = (C1Hyperlink)source.Hyperlink.Clone();
				else
					_hyperlink = null;
			}

			if (assignDataBinding)
			{
				if (source._dataBinding != null)
					this.DataBinding.AssignFrom(source.DataBinding);
				else
					_dataBinding = null;
			}

			_formatDataBindingInstanceScript = source._formatDataBindingInstanceScript;

			if (assignChildren && GetAssignChildren())
			{
				if (source.HasChildren)
				{
					// Children are cloned with the same options and added, not replaced, so
					// assigning twice duplicates them.
					foreach (RenderObject ro in source.Children)
						this.Children.Add(ro.Clone(assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle));
				}
				else
					_children = null;
			}
		}

		/// <summary>
		/// Assigns all the properties of one RenderObject object to another.
		/// </summary>
		/// <param name="source">The source RenderObject.</param>
		public void AssignFrom(RenderObject source)
		{
			AssignFrom(source, true, true, true, true);
		}

		/// <summary>
		/// Creates a copy of a RenderObject object.
		/// </summary>
		/// <param name="assignDataBinding">true to assign DataBinding property, otherwise false.</param>
		/// <param name="assignChildren">true to assign child object, otherwise false.</param>
		/// <returns></returns>
		public RenderObject Clone(bool assignDataBinding, bool assignChildren)
		{
			return Clone(assignDataBinding, assignChildren, true, true);
		}

		/// <summary>
		/// Creates a copy of a RenderObject object.
		/// </summary>
		/// <param name="assignDataBinding">true to assign DataBinding property, otherwise false.</param>
		/// <param name="assignChildren">true to assign child object, otherwise false.</param>
		/// <param name="assignAnchors">true to assign all <b>C1Anchor</b> objects that are defined in Anchors property of the source RenderObject.</param>
		/// <param name="assignHyperlink">true to assign Hyperlink property, otherwise false.</param>
		/// <param name="assignName">true to assign name of the RenderObject, otherwise false.</param>
		/// <param name="assignStyle">true to assign style of the RenderObject, otherwise false.</param>
		/// <returns></returns>
		public RenderObject Clone(bool assignDataBinding, bool assignChildren, bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			// Needs a public constructor that takes a C1PrintDocument on every subclass; otherwise
			// ci is null and Invoke throws.
			System.Reflection.ConstructorInfo ci = GetType().GetConstructor(
				System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
				null, new Type[]{typeof(C1PrintDocument)}, null);
			RenderObject newro = (RenderObject)ci.Invoke(new object[]{_document});

			newro.AssignFrom(this, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			return newro;
		}

		/// <summary>
		/// Creates a copy of a RenderObject object.
		/// </summary>
		/// <param name="assignDataBinding">true to assign DataBinding property, otherwise false.</param>
		/// <param name="assignChildren">true to assign child object, otherwise false.</param>
		/// <param name="assignAnchors">true to assign all <b>C1Anchor</b> objects that are defined in Anchors property of the source RenderObject.</param>
		/// <param name="assignHyperlink">true to assign Hyperlink property, otherwise false.</param>
		/// <returns></returns>
		public RenderObject Clone(bool assignDataBinding, bool assignChildren, bool assignAnchors, bool assignHyperlink)
		{
			return Clone(assignDataBinding, assignChildren, assignAnchors, assignHyperlink, false, true);
		}

		/// <summary>
		/// Creates a copy of a RenderObject object.
		/// </summary>
		/// <returns>
		/// A copy of a RenderObject object.
		/// </returns>
		public RenderObject Clone()
		{
			return Clone(true, true, true, true);
		}
		#endregion

		#region Document info

		/// <summary>
		/// Returns a number of internally generated content.
		/// </summary>
		/// <returns>
		/// A number of internally generated content.
		/// </returns>
		public int GetOwnedObjectCount()
		{
			int nRes = 0;
			LayoutChangeNewPage lc = _layoutChangeBefore as LayoutChangeNewPage;
			if (lc != null && lc.PageLayout != null)
				nRes += lc.PageLayout.GetOwnedObjectCount();
			lc = _layoutChangeAfter as LayoutChangeNewPage;
			if (lc != null && lc.PageLayout != null)
				nRes += lc.PageLayout.GetOwnedObjectCount();
			// Each child counts as one plus its own owned objects.
			if (HasChildren)
			{
				foreach (RenderObject ro in Children)
					nRes += 1 + ro.GetOwnedObjectCount();
			}
			return nRes;
		}

		/// <summary>
		/// Returns a number of user generated content.
		/// </summary>
		/// <returns>
		/// A number of user generated content.
		/// </returns>
		public int GetNestedObjectCount()
		{
			int n = 0;
			if (HasChildren)
				n += Children.GetNestedObjectCount();
			return n;
		}
		#endregion

		#region Public properties

		public BordersSplitMode BordersSplitVertMode
		{
			get { return _bordersSplitVertMode; }
			set { _bordersSplitVertMode = value; }
		}
		public BordersSplitMode BordersSplitHorzMode
		{
			get { return _bordersSplitHorzMode; }
			set { _bordersSplitHorzMode = value; }
		}
		public RenderTable Table
		{
			get
			{
				for (RenderObject ro = Parent; ro != null; ro = ro.Parent)
				{
					if (ro is RenderTable)
						return ro as RenderTable;
				}
				return null;
			}
		}
		public int TableRow
		{
			get
			{
				// Finds the nearest ancestor chain link that sits directly in a table; -1 when
				// there is none.
				for (RenderObject ro = this; ro != null; ro = ro.Parent)
				{
					if (ro.Parent is RenderTable)
						return ro.TableCell.Row;
				}
				return -1;
			}
		}
		public int TableCol
		{
			get
			{
				for (RenderObject ro = this; ro != null; ro = ro.Parent)
				{
					if (ro.Parent is RenderTable)
						return ro.TableCell.Col;
				}
				return -1;
			}
		}
		public bool Clip
		{
			get { return _clip; }
			set { _clip = value; }
		}
		public C1PrintDocument Document
		{
			get { return _document; }
		}

		public RenderObjectCollection Collection
		{
			get { return _owner as RenderObjectCollection; }
		}
		public int IndexInOwner
		{
			get
			{
				if (_owner != null)
					return _owner.IndexOfRenderObject(this);
				return -1;
			}
		}

		/// <summary>
		/// Gets the parent RenderObject object.
		/// </summary>
		/// <remarks>
		/// RenderObject that was a part of a Document object before generation process returns null.
		/// </remarks>
		public RenderObject Parent
		{
			get
			{
				// A detached copy reports its original's parent.
				if (_owner == null)
				{
					if (_original != null)
						return _original.Parent;
					return null;
				}
				return _owner.RenderObject;
			}
		}

		/// <summary>
		/// Gets or sets the identifying name of the <b>RenderObject</b> object.
		/// </summary>
		[XmlAttribute("Name")]
		public string Name
		{
			get { return _name; }
			set
			{
				if (_name == value) return ;
				// An empty name, or an object without an owner, skips the uniqueness check; null
				// is stored as an empty string.
				if (value == null || value.Length == 0 || _owner == null)
				{
					if (_owner != null)
						_owner.CheckRenderObjectName(this, value);
					if (value == null)
						_name = string.Empty;
					else
						_name = value;
					return ;
				}
				_owner.CheckRenderObjectName(this, value);
				_name = value;
			}
		}

		/// <summary>
		/// Gets or sets an arbitrary object with user defined infomation.
		/// </summary>
		public object UserData
		{
			get { return _userData; }
			set { _userData = value; }
		}
		/// <summary>
		/// Determines whether a RenderObject has child elements.
		/// </summary>
		public bool HasChildren
		{
			get	{ return _children != null && _children.Count > 0;	}
		}

		/// <summary>
		/// Gets a collection of child RenderObject.
		/// </summary>
		/// <remarks>If some RenderObject has been added to a collection of child elements of parent RenderObject,
		/// Document property of the new element is set to the same value as for parent element.
		///</remarks>
		public RenderObjectCollection Children
		{
			get
			{
				if (_children == null)
					_children = new RenderObjectCollection(this);
				return _children;
			}
		}
		
		/// <summary>
		/// Gets or sets a value of <see cref="C1.FenleVel.StackingRulesEnum"/> enum that determines the behavior of children generating elements.
		/// </summary>
		/// <remarks>
		/// If <b>Stacking</b> property is set to StackingRulesEnum.BlockTopToBottom the element displays everything from the top down in one column.
		/// If <b>Stacking</b> property is set to StackingRulesEnum.BlockLeftToRight the element displays everything from left to right until the line is filled and
		/// then start new lines of content beow the previous one.
		/// If <b>Stacking</b> property is set to StackingRulesEnum.PositionAbsolute the element displays children elements at any place. Position is
		/// calculated by children X, Y coordinates.
		/// </remarks>
		public StackingRulesEnum Stacking
		{
			get { return _stacking; }
			set { _stacking = value; }
		}

		/// <summary>
		/// Gets or sets a value of <see cref="C1.FenleVel.SplitBehaviorEnum"/> enum that determines whether a RenderObject can be vertically 
		/// splited between pages.
		/// </summary>
		/// <remarks>
		/// If <b>SplitVertBehavior</b> property is set to <see cref="C1.FenleVel.SplitBehaviorEnum"/>.Never, the RenderObject cannot be splited. 
		/// When an oversized element is generated with this property is set to <b>SplitBehaviorEnum.Never</b>, the AddWarning method of C1PrintDocument class is called.
		/// </remarks>
		public SplitBehaviorEnum SplitVertBehavior
		{
			get	{ return _splitVertBehavior; }
			set { SetSplitVertBehavior(value); }
		}

		/// <summary>
		/// Gets or sets a value of <see cref="C1.FenleVel.SplitBehaviorEnum"/> enum that determines whether a RenderObject can be horizontally 
		/// splited between columns.
		/// </summary>
		/// <remarks>
		/// If <b>SplitHorzBehavior</b> property is set to <see cref="C1.FenleVel.SplitBehaviorEnum"/>.Never, the RenderObject cannot be splited. 
		/// When an oversized element is generated with this property is set to <b>SplitBehaviorEnum.Never</b>, the AddWarning method of C1PrintDocument class is called.
		/// </remarks>
		public SplitBehaviorEnum SplitHorzBehavior
		{
			get	{ return _splitHorzBehavior; }
			set	{ SetSplitHorzBehavior(value); }
		}

		/// <summary>
		/// Gets or sets a value that determines whether a RenderObject can be horizontally splited between columns.
		/// </summary>
		[Obsolete("Use SplitHorzBehavior instead")]
		public bool CanSplitHorz
		{
			get { return _splitHorzBehavior == SplitBehaviorEnum.SplitIfLarge || _splitHorzBehavior == SplitBehaviorEnum.SplitIfNeeded || _splitHorzBehavior == SplitBehaviorEnum.SplitNewPage;}
			set
			{
				_splitHorzBehavior = value ? SplitBehaviorEnum.SplitIfNeeded : SplitBehaviorEnum.Never;
			}
		}

		/// <summary>
		/// Gets or sets a value that determines whether a RenderObject can be vertically splited between pages.
		/// </summary>
		/// <remarks>
		/// If <b>SplitVertBehavior</b> property is set to true, a RenderObject can be vertically splited between pages dependently of location.
		/// The default behavior is to split a RenderObject at the bound of the current page then end a generating process and break lexically 
		/// following object before ending. When a RenderObject  can be vertically splited between pages and it has larger height than
		/// available at the bottom edge of the marginal box, the part of RenderObject that don't fit to the page is moved to a new page and repeated
		/// once more. When all element content don't fit to the page, the AddWarning method of C1PrintDocument class is called.
		/// </remarks>
		[Obsolete("Use SplitVertBehavior instead")]
		public bool CanSplitVert
		{
			get { return _splitVertBehavior == SplitBehaviorEnum.SplitIfLarge || _splitVertBehavior == SplitBehaviorEnum.SplitIfNeeded ||  _splitVertBehavior == SplitBehaviorEnum.SplitNewPage;}
			set
			{
				_splitVertBehavior = value ? SplitBehaviorEnum.SplitIfNeeded : SplitBehaviorEnum.Never;
			}
		}

		/// <summary>
		/// Gets or sets a value that determines the order of RenderObjects rendering in the document output.
		/// </summary>
		/// <remarks>RenderObjects generated after pagination process are renderered using value of ZOrder property in
		/// ascending order.</remarks>
		public int ZOrder
		{
			get { return _zOrder; }
			set { _zOrder = value; }
		}

		/// <summary>
		/// Gets or sets a horizontal offset of RenderObject from the left interior bound of a marginal box
		///  which contains the RenderObject.
		/// </summary>
		/// <remarks>If a RenderObject is children can be absolutely positioned(should be a child of RenderPage or child of a 
		/// RenderObject which <b>Stacking</b> property set to StackingRulesEnum.PositionAbsolute).</remarks>
		public Unit X
		{
			get { return _x; }
			set
			{
				// Relative coordinates that depend on auto sizes are rejected; auto itself is
				// allowed.
				if (!value.IsAuto && value.DependsOnAuto)
					throw new Exception(string.Format(Strings.RenderObject.Errors.InvalidCoordWithAuto, value));
				_x = value;
			}
		}

		/// <summary>
		/// Gets or sets a vertical offset of RenderObject from the top interior boundary of a marginal box
		/// which contains the RenderObject.
		/// </summary>
		/// <remarks>If a RenderObject is children can be absolutely positioned(should be a child of RenderPage or child of a 
		/// RenderObject which <b>Stacking</b> property set to StackingRulesEnum.PositionAbsolute).</remarks>
		public Unit Y
		{
			get { return _y; }
			set
			{
				if (!value.IsAuto && value.DependsOnAuto)
					throw new Exception(string.Format(Strings.RenderObject.Errors.InvalidCoordWithAuto, value));
				_y = value;
			}
		}

		/// <summary>
		/// Gets or sets the RenderObject width.
		/// </summary>
		public Unit Width
		{
			get { return GetWidth(); }
			set { SetWidth(value); }
		}

		/// <summary>
		/// Gets or sets the RenderObject height.
		/// </summary>
		public Unit Height
		{
			get { return GetHeight(); }
			set { SetHeight(value); }
		}
		/// <summary>
		/// Gets or sets a value of <see cref="C1.FenleVel.BreakEnum"/> enum that determines whether a break before RenderObject occurs.
		/// </summary>
		/// <remarks>
		/// If <b>BreakBefore</b> property is set to <b>BreakEnum.Page</b> a page break before RenderObject occurs. 
		/// If <b>BreakBefore</b> property is set to <b>BreakEnum.Column</b> a column break before RenderObject occurs. 
		/// If <b>BreakBefore</b> property is set to <b>BreakEnum.Line</b> a line break before RenderObject occurs. 
		/// </remarks>
		public BreakEnum BreakBefore
		{
			get
			{
				if (_layoutChangeBefore == null)
					return BreakEnum.None;
				if (_layoutChangeBefore is LayoutChangeNewLine)
					return BreakEnum.Line;
				if (_layoutChangeBefore is LayoutChangeNewColumn)
					return BreakEnum.Column;
				// Any other layout change, such as a new page with a layout, counts as a page
				// break.
				return BreakEnum.Page; 
			}
			set
			{
				switch (value)
				{
					case BreakEnum.Line:
						_layoutChangeBefore = new LayoutChangeNewLine();
						break;
					case BreakEnum.Column:
						_layoutChangeBefore = new LayoutChangeNewColumn();
						break;
					case BreakEnum.Page:
						_layoutChangeBefore = new LayoutChangeNewPage();
						break;
					default:
						_layoutChangeBefore = null;
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value of <see cref="C1.FenleVel.BreakEnum"/> enum that determines whether a break after RenderObject occurs.
		/// </summary>
		public BreakEnum BreakAfter
		{
			get
			{
				if (_layoutChangeAfter == null)
					return BreakEnum.None;
				if (_layoutChangeAfter is LayoutChangeNewLine)
					return BreakEnum.Line;
				if (_layoutChangeAfter is LayoutChangeNewColumn)
					return BreakEnum.Column;
				return BreakEnum.Page; 
			}
			set
			{
				switch (value)
				{
					case BreakEnum.Line:
						_layoutChangeAfter = new LayoutChangeNewLine();
						break;
					case BreakEnum.Column:
						_layoutChangeAfter = new LayoutChangeNewColumn();
						break;
					case BreakEnum.Page:
						_layoutChangeAfter = new LayoutChangeNewPage();
						break;
					default:
						_layoutChangeAfter = null;
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets a RenderObject which is executed before generating current RenderObject.
		/// RenderObject used for specifing the page sequence.
		/// </summary>
		/// <remarks>
		/// A RenderObject should be a LayoutChangeNewPage object.
		/// </remarks>
		public LayoutChangeBase LayoutChangeBefore
		{
			get { return _layoutChangeBefore; }
			set
			{
				_layoutChangeBefore = value;
				if (_layoutChangeBefore != null)
					_layoutChangeBefore.SetDocument(Document);

			}
		}
		/// <summary>
		/// Gets or sets a RenderObject which is executed after generating current RenderObject.
		/// Used for specifing the page sequence. This object should be a LayoutChangeNewPage object.
		/// </summary>
		public LayoutChangeBase LayoutChangeAfter
		{
			get { return _layoutChangeAfter; }
			set
			{
				_layoutChangeAfter = value;
				if (_layoutChangeAfter != null)
					_layoutChangeAfter.SetDocument(Document);
			}
		}

		/// <summary>
		/// Gets style of the generating element which determines specified style properties.
		/// </summary>
		/// <remarks>
		/// Style property of RenderObject determines appearance usuaully used with <see cref="C1.FenleVel.C1PrintDocument.AddStyleSheet"/>
		/// methods which define several Style objects with defined styles. Generated elements use Style object by name or tag.
		/// </remarks>
		public Style Style
		{
			get
			{
				if (_style == null)
					_style = C1.FenleVel.Style.CreateInlineStyle(this);
				return _style;
			}
		}

		/// <summary>
		/// This member is reserved. Use BordersSplitHorzMode property.
		/// </summary>
		[Obsolete("Use BordersSplitHorzMode instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool RepeatBordersHorz
		{
			get	{ return BordersSplitHorzMode != BordersSplitMode.None; }
			set { BordersSplitHorzMode = value ? BordersSplitMode.Square : BordersSplitMode.None; }
		}

		/// <summary>
		/// This member is reserved. Use BordersSplitVertMode property.
		/// </summary>
		[Obsolete("Use BordersSplitVertMode instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool RepeatBordersVert
		{
			get { return BordersSplitVertMode != BordersSplitMode.None; }
			set { BordersSplitVertMode = value ? BordersSplitMode.Square : BordersSplitMode.None; }
		}

		/// <summary>
		/// Gets or sets RenderObject used for changing number of pages.
		/// </summary>
		public PageNumberingChange PageNumberingChange
		{
			get { return _pageNumberingChange; }
			set { _pageNumberingChange = value; }
		}

		/// <summary>
		/// Gets or sets hyperlinks used to switch to the documen destination from the generated element.
		/// </summary>
		/// <remarks>This property also marks the RenderObject which has been set with the ''
		/// string as a source element which can switch to the document destination.
		/// </remarks>
		public C1Hyperlink Hyperlink
		{
			get { return _hyperlink; }
			set { _hyperlink = value; }
		}

		/// <summary>
		/// Gets the collection of C1.FenleVel.C1Anchor objects.
		/// </summary>
		///<remarks>The collection of C1.FenleVel.C1Anchor objects represents internal links which mark generating element for transition.
		///</remarks>
		public C1AnchorCollection Anchors
		{
			get
			{
				if (_anchors == null)
					_anchors = new C1AnchorCollection();
				return _anchors;
			}
		}
		/// <summary>
		/// Determines whether <see cref="C1.FenleVel.C1Anchor"/> objects are defined in Anchors property of the RenderObject.
		/// </summary>
		public bool HasAnchors
		{
			get { return _anchors != null && _anchors.Count > 0; }
		}

		/// <summary>
		/// Gets a value of TableCell property.
		/// </summary>
		///<remarks>The TableCell property is not null if this RenderObject is used as a cell of a <see cref="C1.FenleVel.RenderTable"/>.
		///</remarks>
		public TableCell TableCell
		{
			get { return _tableCell; }
		}
		/// <summary>
		/// Gets or sets another RenderObject which is always located on the same page as this RenderObject
		/// (or it is not displayed when the other RenderObject doesn't fit the page).
		/// </summary>
		///<remarks>Setting KeepTogether does not mean to always display both objects on the same page, but if both are displayed, 
		/// they will be on the same page.
		///</remarks>
		public RenderObject KeepTogether
		{
			get { return _keepTogether; }
			set
			{
				if (_keepTogether == value)
					return;
				// Only siblings can be kept together; clearing with null is always allowed.
				if (value != null)
				{
					if (value == this)
						throw new ArgumentException(C1.FenleVel.Strings.RenderObject.Errors.CantBeKeepTogetherWithSelf);
					if (value.Parent != Parent)
						throw new ArgumentException(C1.FenleVel.Strings.RenderObject.Errors.KeepTogetherObjectsShouldHaveSameParent);
				}
				_keepTogether = value;
			}
		}

		/// <summary>
		/// Gets or sets a value of <see cref="C1.FenleVel.VisibilityEnum"/> enum that determines the visibility of the generating element.
		/// </summary>
		///<remarks>If <b>Visibility</b> property is set to VisibilityEnum.Visible, generating element is displayed. 
		///If <b>Visibility</b> property is set to VisibilityEnum.Collapse, generating element and its content is not displayed and 
		///the area of generation element is not reserved.
		///</remarks>
		public VisibilityEnum Visibility
		{
			get { return _visibility; }
			set { _visibility = value; }
		}
		#endregion

		#region IStyleOwner
		/// <summary>
		/// Gets value of property for the specified RenderObject.
		/// </summary>
		/// <param name="propKey">Property key the value of which should be returned.</param>
		/// <param name="context">Scripting context.</param>
		/// <returns>
		/// Value of property.
		/// </returns>
		object IStyleOwner.GetProp(int propKey, IScriptContext context)
		{
			// Style values are read from the original, so copies share their original's style
			// expressions.
			if (Original == null || Original._style == null)
				return null;
			return Original.Style.InternalGetPropValue(propKey, context);
		}

		object IStyleOwner.GetAmbientPropValue(int propKey, IScriptContext context)
		{
			RenderObject roParent = Parent;
			if (roParent == null)
				return null;
			return roParent.GetAmbientPropValueForChild(this, propKey, context);
			
		}
		object IStyleOwner.GetNonAmbientPropValue(int propKey, IScriptContext context)
		{
			RenderObject roParent = Parent;
			if (roParent == null)
				return null;
			return roParent.GetNonAmbientPropValueForChild(this, propKey, context);
		}

		 Style IStyleOwner.Style
        {
            get { return this.Style; }
        }

       IStyleOwner IStyleOwner.AmbientParent
        {
            get
            {
                RenderObject roParent;
                // A root object takes ambient style from the document.
                if ((roParent = Parent) == null)
                    return this._document;
                else
                    return (IStyleOwner)roParent;
            }
        }

		Dictionary IStyleOwner.Dictionary
        {
			get 
			{
				if (Document != null)
					return Document.Dictionary;
				return null;				
			}
		}

		EmbeddedFontCollection IStyleOwner.EmbeddedFonts
        {
			get 
			{
				if (Document != null)
					return Document.EmbeddedFonts;
				return null;
			}
		}
		#endregion

		#region ICollectionOwner

		void ICollectionOwner.OnClear(object sender)
		{
		}
		void ICollectionOwner.OnClearComplete(object sender)
		{
		}
		void ICollectionOwner.OnInsert(object sender, int index, object item)
		{
		}
		void ICollectionOwner.OnInsertComplete(object sender, int index, object item)
		{
			if (sender == _children)
			{
				RenderObject roChild = (RenderObject)item;
				// The document is pushed to the child and its subtree before the callbacks run, so
				// overrides see it.
				roChild.SetDocument(_document);
				OnChildAdd(roChild);
				roChild.OnParentAdd(this);
			}
		}
		void ICollectionOwner.OnRemove(object sender, int index, object item)
		{
		}
		void ICollectionOwner.OnRemoveComplete(object sender, int index, object item)
		{
			if (sender == _children)
			{
				RenderObject roChild = (RenderObject)item;
				OnChildRemove(roChild);
				roChild.OnParentRemove(this);
			}
		}
		void ICollectionOwner.OnSet(object sender, int index, object oldValue, object newValue)
		{
		}
		void ICollectionOwner.OnSetComplete(object sender, int index, object oldValue, object newValue)
		{
			if (sender == _children)
			{
				RenderObject roChild = (RenderObject)newValue;
				// The document is pushed to the new child before the callbacks run; no callback is
				// sent for the replaced child.
				roChild.SetDocument(_document);
				OnChildAdd(roChild);
				roChild.OnParentAdd(this);
			}
		}
		#endregion

		#region IOwnedCollectionItem
		object IOwnedCollectionItem.Owner
		{
			get { return _owner; }
			set { _owner = (IRenderObjectContainer)value; }
		}
		#endregion

		#region DataBinding serialization

		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeDataBindingDependedFlags()
		{
			// Written only when calculated values exist; the getter returns zero otherwise.
			return HasCalculatedValues;
		}
		[XmlAttribute("DataBindingDependedFlags")]
		private decimal DataBindingDependedFlags
		{
			get
			{
				if (!HasCalculatedValues)
					return new decimal(0,0,0,false,0);
				return CalculatedValues.GetDataDependentFlags();
			}
			set
			{
				// Reading creates the values table on demand, so the flags survive even when it
				// was empty.
				CalculatedValues.SetDataDependentFlags(value);
			}
		}
		#endregion

		#region Copies and Original
		[XmlElement("CopiesAsReferences")]
		[C1CollectionSerialization(true, false)]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private RenderObjectList CopiesAsReferences
		{
			get
			{
				return _copies;
			}
			set
			{
				_copies = value;
			}
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeCopiesAsReferences()
		{
			// Nested copies are written as references because the parent's copies already hold
			// them as instances; a root or an object whose parent has no copies writes them in
			// full.
			return _copies != null && Parent != null && Parent.Copies != null;
		}
		[XmlElement("CopiesAsInstances")]
		[C1CollectionSerialization(false, true)]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private RenderObjectList CopiesAsInstances
		{
			get
			{
				return _copies;
			}
			set
			{
				_copies = value;
			}
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeCopiesAsInstances()
		{
			return _copies != null && (Parent == null || Parent.Copies == null);
		}


		#endregion
		#region IDocumentLocation
		/// <summary>
		/// Gets the description of the current RenderObject.
		/// </summary>
		/// <returns>
		/// A string that contains the description of the current RenderObject.
		/// </returns>
		protected virtual string GetDocumentLocationDescription()
		{
			if (HasFragments)
				return string.Format(Strings.DocumentLocation.RenderObject, FirstFragment.Page.Index);
			return string.Empty;
		}

		#endregion

		#region Internal methods helpers
		protected internal virtual int GetApproximateCountOfFragmentsToProcess()
		{
			return 1;
		}

		protected virtual void InternalClearTemporaryInfo()
		{
			if (HasFragments)
			{
				foreach (RenderFragment rf in Fragments)
					rf.ClearTemporaryInfo();
			}
			if (HasChildren)
			{
				foreach (RenderObject ro in _children)
					ro.ClearTemporaryInfo();
				}
			if (Copies != null)
			{
				foreach (RenderObject ro in Copies)
					ro.ClearTemporaryInfo();
			}
		}

		protected virtual void OnMainFragmentBuilt()
		{
		}

		protected virtual void InternalResetLayoutDimensions(RefDim dimensions)
		{
			FragmentResolvedInfo resolvedInfo = this.ResolvedInfo;
			resolvedInfo.ResetDim(dimensions);
			resolvedInfo.VertSplits = null;
			resolvedInfo.HorzSplits = null;
			resolvedInfo.PageActionsBefore = null;
			resolvedInfo.PageActionsAfter = null;
		}

		protected virtual void InternalResolvingFinished()
		{
		}

		protected virtual void InternalResolveCalculatedValues()
		{
		}

		/// <summary>
		/// A copy resolves the expressions of its original's style into its own style, because
		/// copies are created with style assignment off.
		/// </summary>
		protected virtual void InternalResolveStyles()
		{
			ResolveStyleProperties(this.Original == null ? this.Style : this.Original.Style, this.Style);
		}

		// Resets all the evaluated attributes depended or not depended on data.
		protected virtual void InternalClearCalculatedValues(bool clearDataBindingDependent)
		{
			if (clearDataBindingDependent)
				_calculatedValues = null;
			else if (HasCalculatedValues)
				CalculatedValues.ClearDataIndependentValues();
		}

		/// <summary>
		/// Returns false and a null value when no value is stored for the key, so a stored null can
		/// be told apart from a missing one.
		/// </summary>
		protected internal bool GetCalculatedValue(int propKey, out object value)
		{
			int index;
			if (!HasCalculatedValues || (index = CalculatedValues.GetPropIndex(propKey)) == -1)
			{
				value = null;
				return false;
			}
			value = CalculatedValues.Values[index];
			return true;
		}
		protected object GetCalculatedValue(int propKey)
		{
			int index;
			if (!HasCalculatedValues || (index = CalculatedValues.GetPropIndex(propKey)) == -1)
				return null;
			return CalculatedValues.Values[index];
		}
		protected internal void SetCalculatedValue(int propKey, object value)
		{
			CalculatedValues.SetPropValue(propKey, value);
		}
		protected internal void SetCalculatedValue(int propKey, object value, bool dataDependent)
		{
			CalculatedValues.SetPropValue(propKey, value, dataDependent);
		}

		protected internal bool HasCalculatedValue(int propKey)
		{
			return HasCalculatedValues && CalculatedValues.GetPropIndex(propKey) != -1;
		}

		/// <summary>
		/// The copy leaves out data binding, children, anchors, name and style; children are copied
		/// through their own bindings and style comes through the original.
		/// </summary>
		protected virtual RenderObject CreateDataBindingCopy(OutlineNode parentOutline)
		{
			return this.Clone(false, false, false, true, false, false);
		}

		/// <summary>
		/// Resolves the children's bindings and then maps KeepTogether links from the original
		/// children onto the matching copies, so two copies are kept together in the same way as
		/// their originals.
		/// </summary>
		protected virtual void ResolveChildrenDataBinding(RenderObject copiesParent, OutlineNode parentOutline)
		{
			if (HasChildren)
			{
				foreach (RenderObject child in Children)
					child.ResolveDataBinding(copiesParent, parentOutline);
				// only copies context, not an original
				if (copiesParent != null && copiesParent.HasChildren)
				{
					// This step runs only while copies are being built; original objects keep
					// their own links.
					foreach (RenderObject child in Children)
					{
						if (child.KeepTogether != null && child.Copies != null)
						{
							RenderObject renderobject = copiesParent.Children.FindByOriginal(child);
							if (renderobject != null)
								renderobject.KeepTogether = copiesParent.Children.FindByOriginal(child.KeepTogether);
						}
					}
				}
			}
		}

		protected virtual bool GetProcessChildrenWhenDataBindingResolved()
		{
			return true;
		}

		/// <summary>
		/// Walks up to the nearest ancestor with a defined binding; null when none exists.
		/// </summary>
		protected virtual C1DataBinding GetDataBindingForChild(RenderObject child)
		{
			if (_dataBinding == null || !_dataBinding.Defined)
			{
				if (Parent != null)
					return Parent.GetDataBindingForChild(this);
				return null;
			}
			return this.DataBinding;
		}

		
		#endregion
		#region Internal methods
		/// <summary>
		/// Gets the collection of calculated values for current render object.
		/// </summary>
		protected CalculatedValuesHashtable CalculatedValues
		{
			get
			{
				if (_calculatedValues == null)
					_calculatedValues = new CalculatedValuesHashtable();
				return _calculatedValues;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the collection has values for current RenderObject.
		/// </summary>
		protected bool HasCalculatedValues
		{
			get { return _calculatedValues != null && _calculatedValues.Count > 0; }
		}

		/// <summary>
		/// When the child has data-bound copies, the copies, not the child itself, become fragments
		/// of the parent.
		/// </summary>
		internal void BuildMainFragmentForChild (RenderFragment rfParent, RenderObject roChild)
		{
			if (roChild.Copies != null)
			{
				foreach (RenderObject roCopy in roChild.Copies)
				{
					roCopy.BuildMainFragment();
					roCopy.MainFragmentInt.ParentInt = rfParent;
					rfParent.Children.Add(roCopy.MainFragmentInt);
                }
			}
			else
			{
				roChild.BuildMainFragment();
				roChild.MainFragmentInt.ParentInt = rfParent;
				rfParent.Children.Add(roChild.MainFragmentInt);
			}
		}

		/// <summary>
		/// Copies stand in for their original in the fragment tree, so an original with copies adds
		/// none of its own fragments.
		/// </summary>
		internal void BuildMainFragmentProcessChildren (RenderFragment rfParent)
		{
			if (HasChildren)
			{
				foreach (RenderObject ro in _children)
				{
					if (ro.Copies == null)
						BuildMainFragmentForChild(rfParent, ro);
					else
					{
						// if child have copies, use copies as children
						foreach (RenderObject roCopy in ro.Copies)
							BuildMainFragmentForChild(rfParent, roCopy);
					}
				}
			}
		}

		/// <summary>
		/// The hook runs after the field is set, so overrides can read the new main fragment.
		/// </summary>
		internal void BuildMainFragment()
		{
			_mainFragment = InternalBuildFragment();
			OnMainFragmentBuilt();
		}
		#endregion
		#region IScriptContext

		internal virtual C1Page IScriptContext_Page()
		{
			return null;
		}
		#endregion

		#region Resolve methods

		protected internal void ResolveStyleProperties(Style styleWithExprs, Style destStyle)
		{
			C1.FenleVel.Style.ResolveStyleProperties(this.Original == null ? this : this.Original, styleWithExprs, destStyle);
		}

		internal void ResolveStyles()
		{
			InternalResolveStyles();
		}

		internal void ResolveCalculatedValues(bool processChildren)
		{
			InternalResolveCalculatedValues();
			ResolveStyles();
			if (processChildren && HasChildren)
			{
				foreach (RenderObject roChild in Children)
					roChild.ResolveCalculatedValues(true);
			}
		}

		internal void ClearCalculatedValues(bool clearDataBindingDependent)
		{
			this.Style.ClearCalculatedValues(clearDataBindingDependent);
			InternalClearCalculatedValues(clearDataBindingDependent);
			if (HasChildren)
			{
				foreach (RenderObject roChild in Children)
					roChild.ClearCalculatedValues(clearDataBindingDependent);
			}
		}

		internal void ClearGeneratedInfo(bool clearCopies, bool clearCalculatedValues)
		{
			if (clearCopies)
				_copies = null;
			ClearCalculatedValues(false);
			ClearFragments();
		}

		internal virtual C1DataBinding GetActiveDataBinding()
		{
			if (_dataBinding == null || !_dataBinding.Defined)
			{
				if (Parent != null)
					return Parent.GetDataBindingForChild(this);
				return null;
			}
			return this.DataBinding;
		}

		/// <summary>
		/// Makes one data-bound copy for the current record, links it to this original, places it
		/// in the given cell or parent, then resolves its values and its children's bindings. The
		/// order matters: the copy must know its original and owner before its values and styles
		/// are resolved.
		/// </summary>
		internal RenderObject AddDataBindingCopy(RenderObject copyParent, TableCell copyCell, OutlineNode parentOutline)
		{
			OutlineNode outline = this.DataBinding.GenerateOutline(parentOutline);
			// The copy gets the outline node of this record when one is generated, otherwise the
			// parent's node.
			RenderObject roCopy = CreateDataBindingCopy(outline == null ? parentOutline : outline);
			if (outline != null)
				outline.Location = roCopy;
			// Set before resolving, because styles and the Parent and DocumentPart lookups fall
			// back to the original.
			roCopy._original = this;
			if (_copies == null)
				_copies = new RenderObjectList();
			_copies.Add(roCopy);
			// A cell takes priority over the parent; when both are null the copy is only listed in
			// Copies.
			if (copyCell != null)
				copyCell.RenderObject = roCopy;
			else if (copyParent != null)
				copyParent.Children.Add(roCopy);
			roCopy.ResolveCalculatedValues(false);
			ResolveChildrenDataBinding(roCopy, outline);
			// The per-instance script runs last, once the copy and its children hold their final
			// values.
			if (_formatDataBindingInstanceScript != null && _formatDataBindingInstanceScript.Length > 0)
				Document.ScriptEngine.Execute(_formatDataBindingInstanceScript, roCopy);
			return roCopy;
		}

		private void InternalResolveCopies()
		{
			foreach (RenderObject ro in _copies)
			{
				ro.ResolveCalculatedValues(true);
				ro.MainFragment.Resolve();
				if (Document.GenerationStopped)
					break;
			}
		}


		internal virtual bool ChildrenContainsAggregate(Aggregate aggregate)
		{
			if (HasChildren)
			{
				foreach (RenderObject child in Children)
				{
					if (child.DataBindingDefined && child.DataBinding == aggregate.DataBinding)
						return true;
					if (child.ChildrenContainsAggregate(aggregate))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Resets aggregates before the next record: document-wide ones only when a child of this
		/// object uses them, group ones when they belong to this binding or to one of its
		/// subgroups.
		/// </summary>
		private void ResetLinkedAggregates()
		{
			foreach (Aggregate aggregate in Document.DataSchema.Aggregates)
			{
				switch (aggregate.Running)
				{
					case RunningEnum.Document:
						// reset value only for RenderObject of the aggregate
						if (ChildrenContainsAggregate(aggregate))
							aggregate.ResetValue();
						break;
					case RunningEnum.Group:
						// reset group values for the group and subgroups
						if (aggregate.DataBinding == this.DataBinding || this.DataBinding.IsParentFor(aggregate.DataBinding))
							aggregate.ResetValue();
						break;
				}
			}
		}


		/// <summary>
		/// Expands this object into the copies its data binding asks for and returns the single
		/// object that stands for it in the parent's context: itself, one copy, or null when the
		/// copies have already been attached to their parent or when no object was produced for the
		/// mode.
		/// </summary>
		internal virtual RenderObject ResolveDataBinding(RenderObject copiesParent, OutlineNode parentOutline)
		{
			// Objects owned directly by a document part never repeat per record; List mode is
			// turned off for them below with a warning.
			bool isDocumentPart = OwnerInt is DocumentPart;
			DataBindingModeEnum mode = this.DataBindingMode;
			// A subclass can demand a copy even without a binding, so such objects are handled as
			// a single internal copy.
			if (mode == DataBindingModeEnum.None && ForceCopyCreation)
				mode = DataBindingModeEnum.Internal;
			// A collapsed root is resolved as-is and not expanded; a collapsed child still gets a
			// single copy instead of one per record, so the copy tree keeps its shape without
			// enumerating data.
			if (IsHidden())
			{
				if (Parent == null)
				{
					if (!isDocumentPart)
						MainFragment.Resolve();
					return this;
				}
				else if (mode == DataBindingModeEnum.List)
					mode = DataBindingModeEnum.Internal;
			}
			if (mode == DataBindingModeEnum.List)
			{
				// List binding on a table cell is not supported, so the object falls back to being
				// resolved as itself.
				if (this.TableCell != null)
				{
					// Not Supported
					Document.AddWarning(GenerateErrorEnum.DataBinding, this, Strings.RenderObject.Errors.DataBindingInCell);
					mode = DataBindingModeEnum.None;
				}
				if (isDocumentPart)
				{
					Document.AddWarning(GenerateErrorEnum.DataBinding, this, Strings.DocumentPart.Errors.DataBindingNotAllowed);
					mode = DataBindingModeEnum.None;
				}
			}
			if (isDocumentPart)
			{
                // Even when the copies list is empty, AddDataBindingCopy creates and fills it, so
                // this instance gets its data binding context.
                if (mode == DataBindingModeEnum.Internal)
                {
                    // add data binding context
                    if (_copies == null)
                        _copies = new RenderObjectList();
                    return AddDataBindingCopy(copiesParent, null, null);
                }
                else
                {
                    ResolveCalculatedValues(false);
                    ResolveChildrenDataBinding(null, null);
                    return this;
                }
			}
			else
			{
				// A call without a copies parent while copies already exist means the copies were
				// made earlier in a parent's context; only their values and, for root objects,
				// their layout are resolved here.
				if (_copies != null && copiesParent == null)
				{
					// resolve other contexts of objects that have DataBinding and doesn't have copies
					foreach (RenderObject ro in _copies)
					{
						ro.ResolveCalculatedValues(true);
						if (Parent == null)
						{
							ro.MainFragment.Resolve();
							if (Document.GenerationStopped)
								break;
						}
					}
					// The copies already sit in their parents, so no new object replaces this one.
					return null;
				}
				else
				{
					// Inside a copied parent every child must be copied too, otherwise the copy
					// tree would point back to original children.
					if (copiesParent != null && mode == DataBindingModeEnum.None)
						mode = DataBindingModeEnum.Internal;
					// Progress is counted only for content of the document body, not for other
					// document parts.
					bool bOriginal = DocumentPart is DocumentBody;
					switch (mode)
					{
						default:
							return null;
						case DataBindingModeEnum.None:
							ResolveCalculatedValues(false);
							ResolveChildrenDataBinding(null, null);
							if (Parent == null)
								MainFragment.Resolve();
							return this;
						case DataBindingModeEnum.Internal:
							RenderObject rociIntDataCopy = AddDataBindingCopy(copiesParent, null, parentOutline);
							// The first copy is already counted by the object itself; each extra
							// copy adds one step to the progress range.
							if (_copies.Count > 1)
							{
								if (bOriginal)
									Document.ProgressMax++;
							}
							// Only root objects resolve their own layout here; children are laid
							// out through their parent's fragment.
							if (Parent == null)
								rociIntDataCopy.MainFragment.Resolve();
							return rociIntDataCopy;
						case DataBindingModeEnum.List:
                            IDataHandler dataHandler = DataBinding.DataHandler;
                            // EndDataEnumeration runs in the finally block so the data handler is
                            // closed even when a copy throws or generation stops.
                            dataHandler.BeginDataEnumeration();
							try
							{
								bool first = true;
								while (dataHandler.MoveNext())
								{
									// Aggregates linked to this group are reset between records
									// but not before the first, so a first record keeps values
									// gathered before the loop.
									if (!first)
										ResetLinkedAggregates();
									first = false;

									RenderObject rociDataCopyEnum = AddDataBindingCopy(copiesParent, null, parentOutline);
									if (_copies.Count > 1)
									{
										if (bOriginal)
											Document.ProgressMax++;
									}
									if (Parent == null)
									{
										rociDataCopyEnum.MainFragment.Resolve();
										// Stopping generation ends the loop and skips any records
										// that are left.
										if (Document.GenerationStopped)
											break;
									}
								}
							}
							finally
							{
								dataHandler.EndDataEnumeration();
							}
							// The per-record copies were added to copiesParent, so no single
							// replacement object exists.
							return null;
					}
				}
			}
		}
		internal void Resolve()
		{
			ResolveDataBinding(null, null);
		}
		#endregion
		internal virtual FragmentResolvedInfo CreateResolvedInfo()
		{
			return new FragmentResolvedInfo();
		}
		#region ResolveLayout
		internal void ResetLayoutDimensions(RefDim dimensions)
		{
			InternalResetLayoutDimensions(dimensions);
			if (HasChildren)
			{
				foreach (RenderObject ro in _children)
					ro.ResetLayoutDimensions(dimensions);
			}
		}

		internal void ResetLayoutDimensions()
		{
			ResetLayoutDimensions(RefDim.Left | RefDim.Top | RefDim.Right | RefDim.Bottom 
				| RefDim.RelLeft | RefDim.RelTop| RefDim.Width | RefDim.Height);
		}
		#endregion
		#region Clear info

		internal void ClearTemporaryInfo()
		{
			_resolvedInfo = null;
			_mainFragment = null;
			InternalClearTemporaryInfo();
			if (_dataBinding != null)
				DataBinding.ClearTemporaryInfo();
		}
		internal void ClearFragments()
		{
			_mainFragment = null;
			_fragments = null;
			if (HasChildren)
			{
				foreach (RenderObject ro in Children)
					ro.ClearFragments();
			}
			if (Copies != null)
			{
				foreach (RenderObject ro in Copies)
					ro.ClearFragments();
			}
			if (LayoutChangeAfter != null)
				LayoutChangeAfter.ClearFragments();
			if (LayoutChangeBefore != null)
				LayoutChangeBefore.ClearFragments();
		}

		/// <summary>
		/// Drops all layout state before a new layout pass: resets dimensions, lets the document
		/// know, takes this object's fragments off their pages and then clears them.
		/// </summary>
		internal void PrepareForReresolving()
		{
			ResolvedInfo.NeedFullReresolving = false;
			ResetLayoutDimensions();

			// remove fragment from page
			Document.OnReresolveRenderObject(this);
			if (HasFragments)
			{
				foreach (RenderFragment rf in Fragments)
					if (rf.Page != null && rf.Page.HasFragments)
						rf.Page.Fragments.Remove(rf);
			}
			ClearFragments();
		}
		#endregion
		#region ResolvingFinished
		internal virtual void ResolvingFinished()
		{
			InternalResolvingFinished();
			if (HasChildren)
			{
				foreach (RenderObject ro in Children)
					ro.ResolvingFinished();
			}
			// call the script after childrent's ResolvingFinished
			if (!string.IsNullOrEmpty(_objectResolvedScript))
				Document.ScriptEngine.Execute(_objectResolvedScript, this);
		}
		#endregion

		
		#region ShadowParams GetShadowParams(Graphics g)
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal ShadowParams GetShadowParams(Graphics graphics, IScriptContext context)
		{
			ShadowParams sp;
			// distance
			LengthAbs srrlength = this.Style.GetPropValue(Style.c_propShadowDistance, context) as LengthAbs;
			if (srrlength == null)
				sp.DistancePx = 0;
			else
			{
				double d = Document.GetLengthAbsValue(srrlength, this.Style, context);
				sp.DistancePx = Document.FromRU(d, graphics.DpiX, false);
			}
			// angle
			sp.Angle = (float)this.Style.GetPropValue(Style.c_propShadowAngle, context);
			// color
			byte alpha = (byte)Utils.Round((255 * (100 - (float)this.Style.GetPropValue(Style.c_propShadowTransparency, context))) / 100);
			System.Windows.Media.Color c = (System.Windows.Media.Color)this.Style.GetPropValue(Style.c_propShadowColor, context);
			sp.Color = System.Windows.Media.Color.FromArgb(alpha, c.R, c.G, c.B);
			// size
			sp.Size = (float)this.Style.GetPropValue(Style.c_propShadowSize, context);
			// Size is a percentage, so 100 gives a factor of 1.0.
			sp.SizeKoef = sp.Size / 100;
			// shadow distance
			sp.Dx = Utils.Round(sp.DistancePx * Math.Cos(sp.Angle * Math.PI / 180));
			sp.Dy = Utils.Round(sp.DistancePx * Math.Sin(sp.Angle * Math.PI / 180));
			return sp;
		}

		protected internal struct ShadowParams
		{	
			public int DistancePx;
			public float Angle;
			public System.Windows.Media.Color Color;
			public float Size;
			public double SizeKoef;
			public int Dx;
			public int Dy;
		}

		#endregion
		internal virtual bool ForceCopyCreation
		{
			get { return false;}
		}

		internal IDocumentPart DocumentPart
		{
			get
			{
				if (Parent != null)
					return Parent.DocumentPart;
				if (_owner != null)
					return _owner.DocumentPart;
				if (_original != null)
					return _original.DocumentPart;
				return null;
			}
		}

		internal FragmentResolvedInfo ResolvedInfo
		{
			get
			{
				if (_resolvedInfo == null)
					_resolvedInfo = CreateResolvedInfo();
				return _resolvedInfo;
			}
		}

		internal FragmentResolvedInfo ResolvedInfoInt
		{
			get { return _resolvedInfo; }
			set { _resolvedInfo = value; }
		}

		internal RenderFragment MainFragment
		{
			get
			{
				if (_mainFragment == null)
					BuildMainFragment();
				return _mainFragment;
			}
		}
		internal RenderFragment MainFragmentInt
		{
			get { return _mainFragment; }
			set { _mainFragment = value; }
		}

		internal int Id
		{
			get { return _id; }
			set { _id = value; }
		}
		public int IndexOfFragment(RenderFragment rf)
		{
			if (!HasFragments)
				return -1;
			return Fragments.IndexOf(rf);
		}

		/// <summary>
		/// Calculates size with specified width and height
		/// </summary>
		/// <param name="width">Unit which specifies width of the object.</param>
		/// <param name="height">Unit which specifies height of the object.</param>
		/// <returns>Calculated size of the object with the specified width and height.</returns>
		/// <remarks>
		/// CalcSize() function calculates the size of the RenderObject with specified width and height. 
		/// Don't call the CalcSize() function if the object has been already drawn, an exception will be thrown.
		/// You can always move the object but it cannot be resized after generation process started.
		/// You should call this function before the genaration process.
		/// </remarks>
		public SizeD CalcSize(Unit width, Unit height)
		{
			// check if document is exists
			if (Document == null)
				throw new Exception(Strings.RenderObject.Errors.AutoSizeWithNoDocument);

			// check if current object is not drawn already
			if (_mainFragment != null)
				throw new Exception(Strings.RenderObject.Errors.AutoSizeWithGenerated);

			// check if parameters are exists
			if (!width.IsAbs && !width.IsAuto)
				throw new ArgumentException(Strings.RenderObject.Errors.InvalidParameterForCalcSize, "width");
			if (!height.IsAbs && !height.IsAuto)
				throw new ArgumentException(Strings.RenderObject.Errors.InvalidParameterForCalcSize, "height");

			// save sizes
			Unit oldWidth = _width;
			Unit oldHeight = _height;

			// set new width and height
			_width = width;
			_height = height;
			try
			{
				RenderFragment rf = this.MainFragment;
				rf.ResolveChildrenLayout();
				return new SizeD(ResolvedInfo.Width, ResolvedInfo.Height);
			}
			finally
			{
				ClearTemporaryInfo();
				ClearFragments();
				_height = oldHeight;
				_width = oldWidth;
			}
		}

		#region ObjectResolvedScript, FragmentResolvedScript

		public string ObjectResolvedScript
		{
			get
			{
				if (_objectResolvedScript != null)
					return _objectResolvedScript;
				return string.Empty;
			}
			set { _objectResolvedScript = value; }
		}

		public string FragmentResolvedScript
		{
			get
			{
				if (_fragmentResolvedScript != null)
					return _fragmentResolvedScript;
				return string.Empty;
			}
			set { _fragmentResolvedScript = value; }
		}

		#endregion
		#region Fragments
		public bool HasFragments
		{
			get { return _fragments != null && _fragments.Count > 0; }
		}

		public RenderFragmentCollection Fragments
		{
			get
			{
				if (_fragments == null)
					_fragments = new RenderFragmentCollection(this);
				return _fragments;
			}
		}


		public RenderFragment FirstFragment
		{
			get
			{
				if (!HasFragments)
					return null;
				return _fragments[0];
			}
		}

		public RenderFragment LastFragment
		{
			get
			{
				if (!HasFragments)
					return null;
				return _fragments[_fragments.Count - 1];
			}
		}
		#endregion

		#region DataBinding

		public C1DataBinding DataBinding
		{
			get
			{
				if (_dataBinding == null)
					_dataBinding = new C1DataBinding(this);
				return _dataBinding;
			}
		}

		public virtual DataBindingModeEnum DataBindingMode
		{
			get
			{
				if (_dataBinding == null)
					return DataBindingModeEnum.None;
				return _dataBinding.Mode;
			}
		}

		public bool DataBindingDefined
		{
			get { return _dataBinding != null && _dataBinding.Mode != DataBindingModeEnum.None; }
		}

		public RenderObjectList Copies
		{
			get { return _copies; }
		}

		public RenderObject Original
		{
			get { return _original; }
		}

		public string FormatDataBindingInstanceScript
		{
			get
			{
				if (_formatDataBindingInstanceScript != null)
					return _formatDataBindingInstanceScript;
				return string.Empty;
			}
			set { _formatDataBindingInstanceScript = value; }
		}


		#endregion
		#region IDocumentLocation
		C1Page IDocumentLocation.Page
		{
			get
			{
				// Falls back to the first copy, so an original with copies points to the first
				// place it was rendered.
				if (HasFragments)
					return FirstFragment.PageArea.Page;
				if (Copies != null && Copies.Count > 0)
					return ((IDocumentLocation)Copies[0]).Page;
				return null;
			}
		}

		RectangleD IDocumentLocation.Location
		{
			get
			{
				if (HasFragments)
					return FirstFragment.BoundsOnPage;
				if (Copies != null && Copies.Count > 0)
					return ((IDocumentLocation)Copies[0]).Location;
				return RectangleD.Empty;
			}
		}

		string IDocumentLocation.Description
		{
			get { return GetDocumentLocationDescription(); }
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

		#region IDataBindingOwner

		C1PrintDocument IDataBindingOwner.GetDocument()
		{
			return Document;
		}

		C1DataBinding IDataBindingOwner.GetParentDataBinding(C1DataBinding child)
		{
			if (Parent != null)
				return Parent.GetDataBindingForChild(this);
			return null;
		}

		IDocumentLocation IDataBindingOwner.GetDocumentLocation()
		{
			return (IDocumentLocation)this;
		}
		#endregion

		#region IScriptContext
		C1PrintDocument IScriptContext.Document
		{
			get { return Document; }
		}

		bool IScriptContext.SubstituteDependedValues
		{
			get { return false; }
		}

		C1Page IScriptContext.Page
		{
			get { return IScriptContext_Page(); }
		}
		C1DataBinding IScriptContext.GetActiveDataBinding()
		{
			return GetActiveDataBinding();
		}
		#endregion

	}
}
