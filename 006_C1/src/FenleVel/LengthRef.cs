using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace C1.FenleVel
{
	/// <summary>
	/// Length that refers to a dimension of another element: a chain of references
	/// ("parent", "prev", "page2.column1", a name ...) and the referenced dimension.
	/// </summary>
	[Serializable()]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class LengthRef : LengthBase
	{
		private UnitRefElem[] _elements;
		private DimensionEnum _dimension;

		/// <summary>
		/// Initializes a new instance of the LengthRef class.
		/// </summary>
		public LengthRef(UnitRefElem[] elements, DimensionEnum dimension)
			: base()
		{
			_elements = elements;
			_dimension = dimension;
		}

		/// <summary>
		/// Initializes a new instance of the LengthRef class with a single reference.
		/// </summary>
		public LengthRef(UnitRefElem element, DimensionEnum dimension)
			: this(new UnitRefElem[] { element }, dimension)
		{
		}

		/// <summary>
		/// Initializes a new instance of the LengthRef class with a single reference.
		/// </summary>
		public LengthRef(ReferenceEnum source, DimensionEnum dimension)
			: this(new UnitRefElem(source), dimension)
		{
		}

		/// <summary>
		/// Gets the chain of references, from the first step to the last.
		/// </summary>
		public UnitRefElem[] Elements
		{
			get { return _elements; }
		}

		/// <summary>
		/// Gets the referenced dimension.
		/// </summary>
		public DimensionEnum Dimension
		{
			get { return _dimension; }
		}

		/// <summary>
		/// Whether this reference has the given chain and dimension.
		/// </summary>
		public bool Equals(UnitRefElem[] elements, DimensionEnum dimension)
		{
			if (dimension != _dimension || elements == null || elements.Length != _elements.Length)
				return false;
			for (int i = 0; i < elements.Length; i++)
				if (!elements[i].Equals(_elements[i]))
					return false;
			return true;
		}

		public override bool Equals(object obj)
		{
			LengthRef other = obj as LengthRef;
			return other != null && Equals(other._elements, other._dimension);
		}

		public override int GetHashCode()
		{
			int hash = (int)_dimension;
			foreach (UnitRefElem e in _elements)
				hash = hash * 31 + e.GetHashCode();
			return hash;
		}

		/// <summary>
		/// The dotted text that LengthBase.Parse reads back, e.g. "parent.width" or "page2.column1.left".
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < _elements.Length; i++)
			{
				if (i > 0)
					sb.Append('.');
				sb.Append(_elements[i].ToString());
			}
			if (_dimension != DimensionEnum.Default)
			{
				sb.Append('.');
				sb.Append(_dimension.ToString().ToLowerInvariant());
			}
			return sb.ToString();
		}

		/// <summary>
		/// One step of a reference chain.
		/// </summary>
		[Serializable()]
		public struct UnitRefElem
		{
			/// <summary>What the step refers to.</summary>
			public ReferenceEnum Source;
			/// <summary>Page, page index or column number, 0 when not given.</summary>
			public int SourceNo;
			/// <summary>Name of the referenced object when Source is Name.</summary>
			public string SourceName;

			public UnitRefElem(ReferenceEnum source)
			{
				Source = source;
				SourceNo = 0;
				SourceName = null;
			}

			public UnitRefElem(ReferenceEnum source, int sourceNo)
			{
				Source = source;
				SourceNo = sourceNo;
				SourceName = null;
			}

			public UnitRefElem(string sourceName)
			{
				Source = ReferenceEnum.Name;
				SourceNo = 0;
				SourceName = sourceName;
			}

			public override bool Equals(object obj)
			{
				if (!(obj is UnitRefElem))
					return false;
				UnitRefElem other = (UnitRefElem)obj;
				return other.Source == Source && other.SourceNo == SourceNo && other.SourceName == SourceName;
			}

			public override int GetHashCode()
			{
				return ((int)Source << 16) ^ SourceNo ^ (SourceName == null ? 0 : SourceName.GetHashCode());
			}

			public override string ToString()
			{
				switch (Source)
				{
					case ReferenceEnum.Parent:
						return "parent";
					case ReferenceEnum.Next:
						return "next";
					case ReferenceEnum.Prev:
						return "prev";
					case ReferenceEnum.Self:
						return "self";
					case ReferenceEnum.Page:
						return SourceNo != 0 ? "page" + SourceNo.ToString(CultureInfo.InvariantCulture) : "page";
					case ReferenceEnum.PageIndex:
						return SourceNo != 0 ? "pageindex" + SourceNo.ToString(CultureInfo.InvariantCulture) : "pageindex";
					case ReferenceEnum.Column:
						return SourceNo != 0 ? "column" + SourceNo.ToString(CultureInfo.InvariantCulture) : "column";
					default:
						return SourceName;
				}
			}
		}

		/// <summary>
		/// Shared instances of often used references.
		/// </summary>
		public static class Predefined
		{
			public static readonly LengthRef Parent = new LengthRef(ReferenceEnum.Parent, DimensionEnum.Default);
			public static readonly LengthRef Self = new LengthRef(ReferenceEnum.Self, DimensionEnum.Default);
			public static readonly LengthRef ParentWidth = new LengthRef(ReferenceEnum.Parent, DimensionEnum.Width);
			public static readonly LengthRef ParentHeight = new LengthRef(ReferenceEnum.Parent, DimensionEnum.Height);
			public static readonly LengthRef SelfWidth = new LengthRef(ReferenceEnum.Self, DimensionEnum.Width);
			public static readonly LengthRef SelfHeight = new LengthRef(ReferenceEnum.Self, DimensionEnum.Height);
			public static readonly LengthRef PageWidth = new LengthRef(ReferenceEnum.Page, DimensionEnum.Width);
			public static readonly LengthRef PageHeight = new LengthRef(ReferenceEnum.Page, DimensionEnum.Height);

			private static readonly LengthRef[] s_values = { Parent, Self, ParentWidth, ParentHeight, SelfWidth, SelfHeight, PageWidth, PageHeight };

			/// <summary>All predefined references; equal new references reuse these instances.</summary>
			public static IEnumerable<LengthRef> Values
			{
				get { return s_values; }
			}
		}
	}
}
