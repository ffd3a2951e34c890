using System;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a general-purpose container for other render objects: an area that holds any
	/// number of child objects, laid out by its <see cref="RenderObject.Stacking"/> rules. One
	/// child can be made the vertical header (<see cref="HeaderVert"/>) and one the horizontal
	/// header (<see cref="HeaderHorz"/>) of the area; headers are repeated at the top (left) of
	/// every part of the area when the area is split between pages (columns).
	/// </summary>
	[C1ClassSerialization(true)]
	public class RenderArea : RenderObject
	{
		[XmlAttribute("HeaderVert")]
		[C1Reference]
		private RenderObject _headerVert;

		[XmlAttribute("HeaderHorz")]
		[C1Reference]
		private RenderObject _headerHorz;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderArea"/> class.
		/// </summary>
		public RenderArea()
			: this((C1PrintDocument)null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderArea"/> class.
		/// </summary>
		/// <param name="document">The document of the area.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderArea(C1PrintDocument document)
			: base(document)
		{
		}
		#endregion

		#region Overrides
		/// <summary>
		/// An area is as wide as its parent by default; its height is sized to the content.
		/// </summary>
		protected override Unit GetDefaultWidth()
		{
			return new Unit(LengthRef.Predefined.ParentWidth);
		}

		/// <summary>
		/// A child removed from the area stops being its header.
		/// </summary>
		protected internal override void OnChildRemove(RenderObject child)
		{
			base.OnChildRemove(child);
			if (ReferenceEquals(child, _headerVert))
				_headerVert = null;
			if (ReferenceEquals(child, _headerHorz))
				_headerHorz = null;
		}

		/// <summary>
		/// The headers of a data bound copy are the copies of the original's header children.
		/// </summary>
		protected override void ResolveChildrenDataBinding(RenderObject copiesParent, OutlineNode parentOutline)
		{
			base.ResolveChildrenDataBinding(copiesParent, parentOutline);
			RenderArea areaCopy = copiesParent as RenderArea;
			if (areaCopy != null && areaCopy.HasChildren)
			{
				if (_headerVert != null)
					areaCopy._headerVert = areaCopy.Children.FindByOriginal(_headerVert);
				if (_headerHorz != null)
					areaCopy._headerHorz = areaCopy.Children.FindByOriginal(_headerHorz);
			}
		}

		/// <summary>
		/// An area keeps the state of its auto size while its children are laid out.
		/// </summary>
		internal override FragmentResolvedInfo CreateResolvedInfo()
		{
			return new AreaResolvedInfo();
		}

		internal override RenderFragment InternalBuildFragment()
		{
			RenderAreaFragment fragment = new RenderAreaFragment(this);
			BuildMainFragmentProcessChildren(fragment);
			return fragment;
		}

		/// <summary>
		/// Copies the properties of another render object to this area. When children are copied,
		/// the headers of a source area become the copies of its header children.
		/// </summary>
		public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren,
			bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			int childCountBefore = HasChildren ? Children.Count : 0;
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderArea src = source as RenderArea;
			if (src == null || !assignChildren || !src.HasChildren)
				return;
			// The source children were cloned in order and added after the children this area
			// already had, so the header's index in the source finds its clone here.
			_headerVert = FindClonedChild(src, src._headerVert, childCountBefore);
			_headerHorz = FindClonedChild(src, src._headerHorz, childCountBefore);
		}
		#endregion

		#region Private
		private RenderObject FindClonedChild(RenderArea source, RenderObject sourceChild, int offset)
		{
			if (sourceChild == null)
				return null;
			int index = source.Children.IndexOf(sourceChild);
			if (index < 0 || !HasChildren || offset + index >= Children.Count)
				return null;
			return Children[offset + index];
		}

		private void CheckHeader(RenderObject header)
		{
			if (header != null && !ReferenceEquals(header.Parent, this))
				throw new ArgumentException(Strings.RenderArea.Errors.OnlyChildCanBeHeader);
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets the child object that is the vertical header of the area: when the area
		/// is split between pages, the header is repeated at the top of each part. Only a child of
		/// the area can be its header.
		/// </summary>
		[DefaultValue(null)]
		public RenderObject HeaderVert
		{
			get { return _headerVert; }
			set
			{
				CheckHeader(value);
				_headerVert = value;
			}
		}

		/// <summary>
		/// Gets or sets the child object that is the horizontal header of the area: when the area
		/// is split between columns, the header is repeated at the left of each part. Only a child
		/// of the area can be its header.
		/// </summary>
		[DefaultValue(null)]
		public RenderObject HeaderHorz
		{
			get { return _headerHorz; }
			set
			{
				CheckHeader(value);
				_headerHorz = value;
			}
		}
		#endregion
	}
}
