using System.ComponentModel;

namespace C1.FenleVel
{
	/// <summary>
	/// Split parameters of a table fragment: the vector the split falls in and the position
	/// within it, the header and footer reprinted at the split, and whether the grid lines of
	/// the split row or column are repeated.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TableSplitParams : SplitParams
	{
		public int SplitVectorIndex;
		public double SplitPosWithinVector;
		public TitleResolvedInfo Header;
		public TitleResolvedInfo Footer;
		public bool RowHasRepeatedGridLines;
		public bool ColHasRepeatedGridLines;

		public TableSplitParams()
		{
		}

		public override void AssignFrom(SplitParams source)
		{
			base.AssignFrom(source);
			TableSplitParams tsp = source as TableSplitParams;
			if (tsp == null)
				return;
			SplitVectorIndex = tsp.SplitVectorIndex;
			SplitPosWithinVector = tsp.SplitPosWithinVector;
			Header = tsp.Header;
			Footer = tsp.Footer;
			RowHasRepeatedGridLines = tsp.RowHasRepeatedGridLines;
			ColHasRepeatedGridLines = tsp.ColHasRepeatedGridLines;
		}

		/// <summary>
		/// Gets the size of the header reprinted at the split, or 0 if there is none.
		/// </summary>
		public double HeaderSize
		{
			get { return Header == null ? 0 : Header.Size; }
		}

		/// <summary>
		/// Gets the size of the footer reprinted at the split, or 0 if there is none.
		/// </summary>
		public double FooterSize
		{
			get { return Footer == null ? 0 : Footer.Size; }
		}
	}
}
