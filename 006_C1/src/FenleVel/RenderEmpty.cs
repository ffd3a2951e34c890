using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace C1.FenleVel
{
	/// <summary>
	/// Defines a render element of Empty type. Instances of Empty can be added
	/// to the <b>Children</b> collection on elements which derive from CompositeRenderObject
	/// and be displayed in a preview.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Empty elements represents a space without any content. It can be used to represent unneeded fragments on the page.
	/// </para>
	/// <para>
	/// Empty elements can be referenced from other parts of the document, such as table of contents or an index, by the <b>BookmarkTag</b> or <b>DestinationTag</b>
	/// properties.</para>
	/// </remarks>
	public class RenderEmpty : RenderObject
	{
		/// <summary>
		/// Initializes a new instance of Empty with empty size.
		/// </summary>
		public RenderEmpty() : this( (C1PrintDocument)null )
		{
		}
		/// <summary>
		/// Initializes a new instance of Empty element with specified size.
		/// </summary>
		/// <param name="width">The width of the new Empty.</param>
		/// <param name="height">The height of the new Empty</param>
		public RenderEmpty( Unit width, Unit height )  : this( (C1PrintDocument)null)
		{
			// Chains through the document constructor with null, then overrides the default empty
			// size.
			Width = width;
			Height = height;
		}

		/// <summary>
		/// Initializes a new instance of Empty element with specified height and empty width.
		/// </summary>
		/// <param name="height">The height of the new Empty</param>
		public RenderEmpty( Unit height ) : this( (C1PrintDocument)null)
		{
			// Only the height is set, so the width keeps its default of Unit.Empty.
			Height = height;
		}

		/// <summary>
		/// Initializes a new instance of Empty element belonged to the specified document
		/// </summary>
		/// <param name="document">Document to which new element belongs.</param>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public RenderEmpty( C1PrintDocument document ) : base( document )
		{
		}

		internal override RenderFragment InternalBuildFragment()
		{
			RenderFragment span = new RenderEmptyFragment( this );
			// Children are still laid out inside the fragment, even though the element draws
			// nothing itself.
			BuildMainFragmentProcessChildren( span );

			return span;
		}


		/// <summary>
		/// An empty default size means the element takes only the space given by explicit Width or
		/// Height.
		/// </summary>
		protected override Unit GetDefaultHeight()
		{
			return Unit.Empty;
		}
		/// <summary>
		/// Mirrors the height default, so a parameterless instance reserves no width unless it is
		/// set.
		/// </summary>
		protected override Unit GetDefaultWidth()
		{
			return Unit.Empty;
		}
	}

}
