using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using C1.FenleVel.Serialization;
using C1.FenleVel.DataBinding;
using System.Xml.Serialization;
using C1.FenleVel.Scripting;

namespace C1.FenleVel
{
	/// <summary>
	/// Holds report table rows or columns general features.
	/// </summary>
	[C1ClassSerialization(true)]
	public abstract class TableVector : IComparable, IStyleOwner, IDocumentLocation, IScriptContext
	{
		#region Constants

		/// <summary>
		/// These are bit masks within _flags, so each must stay a distinct power of two. c_flgMax
		/// marks the first bit that is free for derived classes.
		/// </summary>
		internal const int c_flgCanSplit = 1;
		/// <summary>
		/// This bit is stored inverted: when it is set the vector is hidden. A zero _flags
		/// therefore means visible and not splittable.
		/// </summary>
		internal const int c_flgVisible = 2;
		internal const int c_flgMax = 4;

		internal const PageBreakBehaviorEnum c_DefPageBreakBehavior = PageBreakBehaviorEnum.Default;

		internal const TableSizingModeEnum c_DefSizingMode =
			TableSizingModeEnum.Default;
				
		#endregion

		#region Serialized members

		[C1ParentReference]
		private TableVectorCollection _owner;

		[XmlAttribute("Number")]
		private int _ordinal;

		[XmlAttribute("Flags")]
		private int _flags;

		[XmlElement("Style")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1ReferenceDest]
		private Style _style;

		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[XmlElement("CellStyle")]
		[C1ReferenceDest]
		private Style _cellStyle;

		/// <summary>
		/// Auto is the default, and ShouldSerializeSize leaves out Auto sizes so that they are not
		/// written.
		/// </summary>
		[XmlAttribute("Size")]
		private Unit _size = Unit.Auto;

		[XmlAttribute("PageBreakBehavior")]
		[DefaultValue(PageBreakBehaviorEnum.Default)]
		private PageBreakBehaviorEnum _pageBreakBehavior;

		[DefaultValue(TableSizingModeEnum.Default)]
		[XmlAttribute("SizingMode")]
		private TableSizingModeEnum _sizingMode;

		#endregion

		#region Non-public members

		/// <summary>
		/// Initializes a new instance of a class without owner and ordinal.
		/// </summary>
		internal TableVector()
		{
		}

		/// <summary>
		/// Initializes a new instance of a class with a specific owner and ordinal.
		/// </summary>
		/// <param name="owner">An owner of the new object.</param>
		/// <param name="ordinal">An ordinal number of the new object.</param>
		internal TableVector(TableVectorCollection owner, int ordinal)
		{
			_owner = owner;
			_ordinal = ordinal;
		}

		// Internal, reflection used from code
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeSize() 
		{ 
			// Looked up by name through reflection, so renaming it silently changes what gets
			// serialized.
			return !_size.IsAuto;
		}

		// Internal, reflection used from code
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeStyle() 
		{
			// An inline style is written only when it holds its own values or has children; a
			// style created merely by reading the Style getter is left out.
			return _style != null && (!_style.IsEmpty() || _style.ChildCount > 0);
		}

		// Internal, reflection used from code
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeCellStyle() 
		{
			return _cellStyle != null && (!_cellStyle.IsEmpty() || _cellStyle.ChildCount > 0);
		}

		internal abstract C1DataBinding GetActiveDataBinding();
		internal abstract StretchVectorEnum GetStretch();

		internal bool GetFlag(int flagMask)
		{
			return Utils.GetFlag(_flags, flagMask);
		}

		internal void SetFlag(int flagMask, bool value)
		{
			Utils.SetFlag(ref _flags, flagMask, value);
		}

		internal void GetFonts(C1PrintDocument.UniqueFonts fonts)
		{
			if (_style != null)
			{
				fonts.AddStyle(_style);
			}
			if (_cellStyle != null)
			{
				fonts.AddStyle(_cellStyle);
			}
		}

		internal abstract bool GetDocumentLocation(ref RenderTableFragment rf, ref RectangleD bounds);
		internal abstract string GetDocumentLocationDescription();

		#endregion

		#region Internal properties

		internal TableVectorCollection OwnerInt
		{
			get { return _owner; }
			set { _owner = value; }
		}

		internal int OrdinalInt
		{
			get { return _ordinal; }
			set { _ordinal = value; }
		}

		internal bool HasStyle
		{
			get { return _style != null; }
		}

		internal bool HasCellStyle
		{
			get { return _cellStyle != null; }
		}

		#endregion

		#region Public members

		public virtual void AssignFrom(TableVector source)
		{
			// Every flag bit is copied as a whole, including CanSplit and the inverted visibility
			// bit.
			_flags = source._flags;
			_pageBreakBehavior = source._pageBreakBehavior;
			_size = source._size;
			_sizingMode = source._sizingMode;

			// The lazy getter creates this vector's own inline style, which is owned by this
			// vector, before values are copied into it; the source's style object is never shared.
			if (source._style != null)
			{
				this.Style.AssignNonInheritedFrom(source.Style);
			}
			else
			{
				// When the source has no style, the local one is dropped so the copy matches the
				// source exactly.
				_style = null;
			}

			if (source._cellStyle != null)
			{
				this.CellStyle.AssignNonInheritedFrom(source.CellStyle);
			}
			else
			{
				_cellStyle = null;
			}
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets parent <see cref="TableVectorCollection"/> object.
		/// </summary>
		public TableVectorCollection Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets parent <see cref="RenderTable"/> object.
		/// </summary>
		public RenderTable Table
		{
			// Throws when the vector has no owner, as happens with the parameterless constructor,
			// until OwnerInt is set.
			get { return _owner.Owner; }
		}

		/// <summary>
		/// Gets the index of this instance.
		/// </summary>
		public int Ordinal
		{
			get { return _ordinal; }
		}

		/// <summary>
		/// Gets the zero-based index of the element. Use <see cref="Ordinal"/> instead.
		/// </summary>
		[Obsolete("Use Ordinal instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Number
		{
			get { return _ordinal; }
		}

		/// <summary>
		/// Gets or sets the width or height of a table's column or row.
		/// </summary>
		public Unit Size
		{
			get { return _size; }
			set { _size = value; }
		}

		public PageBreakBehaviorEnum PageBreakBehavior
		{
			get { return _pageBreakBehavior;}
			set { _pageBreakBehavior =  value;}
		}
		
		public bool CanSplit
		{
			get { return this.GetFlag(c_flgCanSplit); }
			set { this.SetFlag(c_flgCanSplit, value); }
		}

		public bool Visible
		{
			// The flag marks a hidden vector, so its value is inverted on both get and set.
			get { return !this.GetFlag(c_flgVisible);}
			set { this.SetFlag(c_flgVisible, !value); }
		}

		public Style Style
		{
			get
			{
				if(_style == null)
				{
					// Created lazily on first access, so reading Style makes HasStyle true. Use
					// HasStyle to test for a style without creating one.
					_style = Style.CreateInlineStyle(this);
				}
				return _style;
			}
		}

		public Style CellStyle
		{
			get
			{
				if(_cellStyle == null)
				{
					_cellStyle = Style.CreateInlineStyle(this);
				}
				return _cellStyle;
			}
		}

		public TableSizingModeEnum SizingMode
		{
			get
			{
				return _sizingMode;
			}
			set
			{
				_sizingMode = value;
			}
		}
		#endregion

		#region IComparable Members

		int IComparable.CompareTo(object obj)
		{
			TableVector tv = obj as TableVector;
			if(tv == null)
			{
				// When obj is not a TableVector it is unboxed as an int ordinal, so sorted lists
				// can be searched by ordinal; any other type throws InvalidCastException.
				return _ordinal - (int) obj;
			}
			else
			{
				return _ordinal - ((TableVector) obj)._ordinal;
			}
		}

		#endregion

		#region IStyleOwner interface implementation

		/// <summary>
		/// Gets the specified property overriden by the object.
		/// </summary>
		/// <param name="propKey">Property index in the <see cref="PropDescriptors"/> array.</param>
		/// <param name="context">The <see cref="IScriptContext"/> providing script context.</param>
		object IStyleOwner.GetProp(int propKey, IScriptContext context)
		{
			return null;
		}

		/// <summary>
		/// Gets a value of the specified ambient property of a style owner.
		/// </summary>
		/// <param name="propKey">Property index in the <see cref="PropDescriptors"/> array.</param>
		/// <param name="context">The <see cref="IScriptContext"/> providing script context.</param>
		/// <returns>Value of the specified property.</returns>
		object IStyleOwner.GetAmbientPropValue(int propKey, IScriptContext context)
		{
			// Ambient values come from the row or column groups that cover this ordinal, not from
			// the table defaults.
			return _owner.Groups.GetPropValueNoDefTable(_ordinal, propKey, context);
		}

		/// <summary>
		/// Gets the specified property overriden by the object.
		/// </summary>
		/// <param name="propKey">Property index in the <see cref="PropDescriptors"/> array.</param>
		/// <param name="context">The <see cref="IScriptContext"/> providing script context.</param>
		object IStyleOwner.GetNonAmbientPropValue(int propKey, IScriptContext context)
		{
			return null;
		}

		/// <summary>
		/// Gets an object's Style.
		/// </summary>
		Style IStyleOwner.Style
		{
			get { return this.Style; }
		}

		/// <summary>
		/// Gets a provider for the non-inherited property values.
		/// </summary>
		IStyleOwner IStyleOwner.AmbientParent
		{
			get { return this.Table; }
		}

		Dictionary IStyleOwner.Dictionary
		{
			get { return ((IStyleOwner)this.Table).Dictionary; }
		}

		EmbeddedFontCollection IStyleOwner.EmbeddedFonts
		{
			get { return ((IStyleOwner)this.Table).EmbeddedFonts; }
		}
		#endregion

		#region IDocumentLocation interface implementation

		C1Page IDocumentLocation.Page
		{
			get 
			{
				RenderTableFragment tableFragment = null;
				RectangleD b = RectangleD.Empty;

				// A vector that is not laid out on any page yields a null page.
				if(this.GetDocumentLocation(ref tableFragment, ref b) == false)
				{
					return null;
				}
				else
				{
					return tableFragment.Page;
				}
			}
		}

		RectangleD IDocumentLocation.Location 
		{
			get 
			{
				RenderTableFragment tableFragment = null;
				RectangleD location = RectangleD.Empty;

				if(this.GetDocumentLocation(ref tableFragment, ref location) == false)
				{
					return RectangleD.Empty;
				}

				// The bounds are relative to the inside of the fragment; they are shifted by the
				// fragment's inner offset and then by its position on the page to give page
				// coordinates.
				location.Offset(tableFragment.InnerLeft, tableFragment.InnerTop);
				location.Offset(tableFragment.BoundsOnPage.TopLeft);
				
				return location;
			}
		}

		string IDocumentLocation.Description
		{
			get { return this.GetDocumentLocationDescription(); }
		}

		UnitTypeEnum IDocumentLocation.LocationUnit
		{
			get { return this.Table.Document.ResolvedUnit; }
		}

		float IDocumentLocation.LocationDpi
		{
			get { return this.Table.Document.CreationDpi; }
		}

		#endregion

		#region IScriptContext interface implementation

		C1PrintDocument IScriptContext.Document
		{
			get { return this.Table.Document; }
		}

		bool IScriptContext.SubstituteDependedValues
		{
			get { return false; }
		}

		C1Page IScriptContext.Page
		{
			get { return null; }
		}

		C1.FenleVel.DataBinding.C1DataBinding IScriptContext.GetActiveDataBinding()
		{
			return GetActiveDataBinding();
		}

		C1Hyperlink IScriptContext.Hyperlink
		{
			get { return null; }
		}

		#endregion
	}
}
