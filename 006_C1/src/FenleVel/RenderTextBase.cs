/*
 * This is the abstract base for text render objects. Subclasses supply HasText, TextLength and
 * CreateFragment, and InternalBuildFragment uses the last two to start layout. The base sets the
 * text defaults: width follows the parent, vertical split happens if needed, and one flag bit is
 * added to the base flags. It also keeps a lazily created tab position collection that is copied
 * on AssignFrom. Its resolved info tracks whether tab positions, text indent and line direction
 * are resolved, and these flags are reset whenever layout dimensions are reset.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

using System.Reflection;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Base class for objects, representing a text in the report. 
	/// </summary>
	public abstract class RenderTextBase : 
		RenderObject, 
		IRenderTextObject
	{
		#region properties pane

		/// <summary>
		/// Gets a value indicating whether this instance has text to render.
		/// </summary>
		public abstract bool HasText
		{
			get;
		}

		/// <summary>
		/// Gets the number of characters of the text, which this instance will render.
		/// </summary>
		public abstract int TextLength { get; }

		#region TabPositions property

		/// <summary>
		/// Gets TabPositions collection for this object.
		/// </summary>
		[C1TypeSerialization(C1TypeSerializationEnum.Content)]
		[XmlElement("TabPositions")]
		public TabPositionCollection TabPositions
		{
			get
			{
				// The collection is created on first access. HasTabPositions and the interface
				// property avoid this getter, so they never create one.
				if (this._tabPositions == null)
				{
					this._tabPositions = new TabPositionCollection();
				}
				return this._tabPositions;
			}
		}

		/// <summary>
		/// By the ShouldSerialize naming convention, TabPositions is written only when it holds at
		/// least one entry.
		/// </summary>
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTabPositions()
		{
			return this.HasTabPositions;
		}
		TabPositionCollection _tabPositions;

		/// <summary>
		/// Returns value indicating whether this object has TabPositions or not.
		/// </summary>
		public bool HasTabPositions
		{
			get
			{
				return (this._tabPositions != null && this._tabPositions.Count > 0);
			}
		}

		#endregion TabPositions property ENDOF

		#endregion properties pane

		#region Initialization

		/// <summary>
		/// Base constructor for RenderTextBase.
		/// </summary>
		public RenderTextBase()
			: this(null)
		{
		}

		/// <summary>
		/// Base constructor for RenderTextBase.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderTextBase(C1PrintDocument document)
			: base(document)
		{
		}

		#endregion ENDOF Initialization

		#region Consructing & measuring

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override int GetDefaultFlags()
		{
			// All base flags are kept and bit 1 is set as well.
			return base.GetDefaultFlags() | 1;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override SplitBehaviorEnum GetDefaultSplitVertBehavior()
		{
			return SplitBehaviorEnum.SplitIfNeeded;
		}

		/// <summary>
		/// Gets the default width value for text objects
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override Unit GetDefaultWidth()
		{
			return new Unit(LengthRef.Predefined.ParentWidth);
		}

		internal override RenderFragment InternalBuildFragment()
		{
			RenderTextFragmentBase fragment = this.CreateFragment();
			// Length is 0 when TextLength is zero or negative, otherwise -1; e.g. TextLength 12
			// stores -1.
			fragment.Length = (this.TextLength <= 0) ? 0 : -1;
			this.BuildMainFragmentProcessChildren(fragment);

			return fragment;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected abstract RenderTextFragmentBase CreateFragment();

		internal virtual bool IsVerticalText()
		{
			return false;
		}

		internal override FragmentResolvedInfo CreateResolvedInfo()
		{
			return new TextResolvedInfo();
		}

		internal TextResolvedInfo ResolvedInfo
		{
			get
			{
				// The cast assumes the base ResolvedInfo came from CreateResolvedInfo, which here
				// returns a TextResolvedInfo.
				return (TextResolvedInfo)base.ResolvedInfo;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalResetLayoutDimensions(RefDim dimensions)
		{
			base.InternalResetLayoutDimensions(dimensions);
			// After new dimensions, tab positions, text indent and line direction must all be
			// resolved again.
			this.ResolvedInfo.IsTabPositionsResolved = false;
			this.ResolvedInfo.IsTextIndentResolved = false;
			this.ResolvedInfo.IsLinesDirectionResolved = false;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override int GetApproximateCountOfFragmentsToProcess()
		{
			// The estimate uses the total text length, the last fragment's LastCharIndex and the
			// fragment count. LastFragment is cast to RenderTextFragmentBase, which matches what
			// CreateFragment builds.
			return Utils.GetApproximateCountOfFragmentsToProcess(this.TextLength, ((RenderTextFragmentBase)this.LastFragment).LastCharIndex, this.Fragments.Count);
		}
		#endregion ENDOF Constructing & measuring

		#region Public overrides

		public override void AssignFrom(
			RenderObject source
			, bool assignDataBinding, bool assignChildren, bool assignAnchors
			, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderTextBase src = source as RenderTextBase;
			if (src != null)
			{
				// Each tab position is copied as a new TabPosition, so the two objects share no
				// entries. A source with no collection sets ours to null.
				if (src._tabPositions != null)
				{
					TabPositions.Clear();
					foreach (TabPosition tabPos in src._tabPositions)
					{
						TabPositions.Add(new TabPosition(tabPos.Position, tabPos.Alignment, tabPos.FillChar));
					}
				}
				else
				{
					this._tabPositions = null;
				}
			}
		}

		#endregion ENDOF Public overrides

		#region IRenderTextObject members (see also index)

		TabPositionCollection IRenderTextObject.TabPositions
		{
			get
			{
				// Callers through the interface get null instead of a new empty collection.
				return this.HasTabPositions ? this.TabPositions : null;
			}
		}

		#endregion

	}
}
