using System.Collections;
using System.ComponentModel;

namespace C1.FenleVel
{
	/// <summary>
	/// A header or footer of a table (a group of rows or columns reprinted at splits) as it is
	/// in one table fragment: the group, the ordinals and sizes of its vectors, its total size,
	/// the fragments of its cells and whether it lies at the edge of the table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TitleResolvedInfo
	{
		private TableVectorGroup _group;
		private int[] _ordinals;
		private double[] _sizes;
		private double _size;
		private ArrayList _objects;
		private bool _isAtEdge;

		/// <summary>
		/// Initializes a new instance of the <see cref="TitleResolvedInfo"/> class.
		/// </summary>
		public TitleResolvedInfo()
		{
		}

		/// <summary>Gets or sets the group of vectors the title is made of.</summary>
		public TableVectorGroup Group
		{
			get { return _group; }
			set { _group = value; }
		}

		/// <summary>Gets or sets the ordinals of the vectors of the title in the fragment.</summary>
		public int[] Ordinals
		{
			get { return _ordinals; }
			set { _ordinals = value; }
		}

		/// <summary>Gets or sets the sizes of the vectors of the title, in the order of <see cref="Ordinals"/>.</summary>
		public double[] Sizes
		{
			get { return _sizes; }
			set { _sizes = value; }
		}

		/// <summary>Gets or sets the total size of the title.</summary>
		public double Size
		{
			get { return _size; }
			set { _size = value; }
		}

		/// <summary>Gets or sets the fragments of the cells that lie wholly in the title.</summary>
		public ArrayList Objects
		{
			get { return _objects; }
			set { _objects = value; }
		}

		/// <summary>Gets or sets whether the title is the first (header) or last (footer) part of the fragment.</summary>
		public bool IsAtEdge
		{
			get { return _isAtEdge; }
			set { _isAtEdge = value; }
		}
	}
}
