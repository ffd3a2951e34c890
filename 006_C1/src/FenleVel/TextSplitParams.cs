/*
 * Split parameters for text fragments, adding whether all characters fitted, how many fitted, and
 * whether a new paragraph starts. The ITextSplitParams members read and write the same public
 * fields.
 */
using System;
using System.ComponentModel;

namespace C1.FenleVel
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TextSplitParams : SplitParams, ITextSplitParams
	{
		public bool AllCharsFitted;
		public bool IsNewParagraph;
		public Int32 FittedCharCount;

		public TextSplitParams()
			: base()
		{
		}

		public override void AssignFrom(SplitParams source)
		{
			base.AssignFrom(source);

			// The text fields are copied only when the source is also TextSplitParams; otherwise
			// they keep their current values after the base copy.
			TextSplitParams tsp = source as TextSplitParams;
			if (tsp != null)
			{
				AllCharsFitted = tsp.AllCharsFitted;
				FittedCharCount = tsp.FittedCharCount;
				IsNewParagraph = tsp.IsNewParagraph;
			}
		}

		#region ITextSplitParams Members

		bool ITextSplitParams.AllCharsFitted
		{
			get
			{
				return AllCharsFitted;
			}
			set
			{
				AllCharsFitted = value;
			}
		}

		bool ITextSplitParams.IsNewParagraph
		{
			get
			{
				return IsNewParagraph;
			}
			set
			{
				IsNewParagraph = value;
			}
		}

		Int32 ITextSplitParams.FittedCharCount
		{
			get
			{
				return FittedCharCount;
			}
			set
			{
				FittedCharCount = value;
			}
		}

		#endregion ITextSplitParams Members
	}
}
