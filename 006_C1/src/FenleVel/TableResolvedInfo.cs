using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.FenleVel
{
	/// <summary>
	/// Contains information about size and position of a <see cref="RenderTable"/> evaluated at
	/// time of document creation: which parts of the layout are resolved, the page and column
	/// headers and footers that are reprinted at splits, the vectors stretched to fill the page
	/// and the vectors whose grid lines are repeated at splits.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TableResolvedInfo : FragmentResolvedInfo
	{
		internal const long c_flgGridLinesResolved = 1L << 30;
		internal const long c_flgColsResolved = 1L << 31;
		internal const long c_flgRowsResolved = 1L << 32;
		internal const long c_flgHorzHeadersResolved = 1L << 33;
		internal const long c_flgVertHeadersResolved = 1L << 34;
		internal const long c_flgVectorsResolving = 1L << 35;

		private TitleResolvedInfo _horzPageHeader;
		private TitleResolvedInfo _horzPageFooter;
		private TitleResolvedInfo _horzColumnHeader;
		private TitleResolvedInfo _horzColumnFooter;
		private TitleResolvedInfo _vertPageHeader;
		private TitleResolvedInfo _vertPageFooter;
		private StretchedVectorCollection _stretchedCols;
		private StretchedVectorCollection _stretchedRows;
		private List<int> _repeatGridLinesCols;
		private List<int> _repeatGridLinesRows;

		#region nested types
		/// <summary>
		/// A column or row stretched to fill the free space of the page: its ordinal, its normal
		/// (content) size and the size it gets when stretched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public class StretchedVector
		{
			private int _ordinal;
			private double _normalSize;
			private double _stretchedSize;

			/// <summary>
			/// Initializes a new instance of the <see cref="StretchedVector"/> class; until it is
			/// stretched its stretched size is its normal size.
			/// </summary>
			public StretchedVector(int ordinal, double normalSize)
			{
				_ordinal = ordinal;
				_normalSize = normalSize;
				_stretchedSize = normalSize;
			}

			/// <summary>Gets the ordinal of the vector in the table.</summary>
			public int Ordinal
			{
				get { return _ordinal; }
			}

			/// <summary>Gets the size of the vector's content.</summary>
			public double NormalSize
			{
				get { return _normalSize; }
			}

			/// <summary>Gets or sets the size of the vector's content after stretching.</summary>
			public double StretchedSize
			{
				get { return _stretchedSize; }
				set { _stretchedSize = value; }
			}
		}

		/// <summary>
		/// The stretched vectors of one direction of a table.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public class StretchedVectorCollection : List<StretchedVector>
		{
			/// <summary>
			/// Returns the stretched vector with the given ordinal, or null if that vector is not
			/// stretched.
			/// </summary>
			public StretchedVector Find(int ordinal)
			{
				foreach (StretchedVector sv in this)
				{
					if (sv.Ordinal == ordinal)
						return sv;
				}
				return null;
			}
		}
		#endregion

		#region repeated grid lines
		/// <summary>
		/// Returns true if grid lines are repeated at a split in the given row. The list of rows
		/// holds the exceptions to the table setting: rows with a cell that does not repeat them
		/// when the table does, rows with a cell that does when the table does not.
		/// </summary>
		internal bool RowContainsCellsWithRepeatedGridLines(bool tableRepeatGridLines, int rowOrdinal)
		{
			return ContainsRepeatedGridLines(_repeatGridLinesRows, tableRepeatGridLines, rowOrdinal);
		}

		/// <summary>
		/// Returns true if grid lines are repeated at a split in the given column (see
		/// <see cref="RowContainsCellsWithRepeatedGridLines"/>).
		/// </summary>
		internal bool ColContainsCellsWithRepeatedGridLines(bool tableRepeatGridLines, int colOrdinal)
		{
			return ContainsRepeatedGridLines(_repeatGridLinesCols, tableRepeatGridLines, colOrdinal);
		}

		private static bool ContainsRepeatedGridLines(List<int> exceptions, bool tableRepeatGridLines, int ordinal)
		{
			bool isException = exceptions != null && exceptions.Contains(ordinal);
			return tableRepeatGridLines ? !isException : isException;
		}
		#endregion

		#region properties
		internal bool GridLinesResolved
		{
			get { return GetFlag(c_flgGridLinesResolved); }
			set { SetFlag(c_flgGridLinesResolved, value); }
		}

		internal bool ColsResolved
		{
			get { return GetFlag(c_flgColsResolved); }
			set { SetFlag(c_flgColsResolved, value); }
		}

		internal bool RowsResolved
		{
			get { return GetFlag(c_flgRowsResolved); }
			set { SetFlag(c_flgRowsResolved, value); }
		}

		internal bool HorzHeadersResolved
		{
			get { return GetFlag(c_flgHorzHeadersResolved); }
			set { SetFlag(c_flgHorzHeadersResolved, value); }
		}

		internal bool VertHeadersResolved
		{
			get { return GetFlag(c_flgVertHeadersResolved); }
			set { SetFlag(c_flgVertHeadersResolved, value); }
		}

		/// <summary>
		/// True while the sizes of columns and rows are being worked out.
		/// </summary>
		internal bool VectorsResolving
		{
			get { return GetFlag(c_flgVectorsResolving); }
			set { SetFlag(c_flgVectorsResolving, value); }
		}

		/// <summary>Rows reprinted at the top of each page.</summary>
		internal TitleResolvedInfo HorzPageHeader
		{
			get { return _horzPageHeader; }
			set { _horzPageHeader = value; }
		}

		/// <summary>Rows reprinted at the bottom of each page.</summary>
		internal TitleResolvedInfo HorzPageFooter
		{
			get { return _horzPageFooter; }
			set { _horzPageFooter = value; }
		}

		/// <summary>Rows reprinted at the top of each column.</summary>
		internal TitleResolvedInfo HorzColumnHeader
		{
			get { return _horzColumnHeader; }
			set { _horzColumnHeader = value; }
		}

		/// <summary>Rows reprinted at the bottom of each column.</summary>
		internal TitleResolvedInfo HorzColumnFooter
		{
			get { return _horzColumnFooter; }
			set { _horzColumnFooter = value; }
		}

		/// <summary>Columns reprinted on the left of each horizontal page.</summary>
		internal TitleResolvedInfo VertPageHeader
		{
			get { return _vertPageHeader; }
			set { _vertPageHeader = value; }
		}

		/// <summary>Columns reprinted on the right of each horizontal page.</summary>
		internal TitleResolvedInfo VertPageFooter
		{
			get { return _vertPageFooter; }
			set { _vertPageFooter = value; }
		}

		internal StretchedVectorCollection StretchedCols
		{
			get { return _stretchedCols; }
			set { _stretchedCols = value; }
		}

		internal StretchedVectorCollection StretchedRows
		{
			get { return _stretchedRows; }
			set { _stretchedRows = value; }
		}

		/// <summary>Columns that are exceptions to the table's repeated grid lines setting, or null.</summary>
		internal List<int> RepeatGridLinesCols
		{
			get { return _repeatGridLinesCols; }
			set { _repeatGridLinesCols = value; }
		}

		/// <summary>Rows that are exceptions to the table's repeated grid lines setting, or null.</summary>
		internal List<int> RepeatGridLinesRows
		{
			get { return _repeatGridLinesRows; }
			set { _repeatGridLinesRows = value; }
		}
		#endregion
	}
}
