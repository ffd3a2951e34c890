/*
 * Extends split parameters with the results of fitting text: whether all characters fitted, how
 * many fitted, and whether a new paragraph starts. The explicit ITextSplitParams members read and
 * write the same public fields, so code that holds either the class or the interface sees the same
 * values. AssignFrom copies the base split values first and then the text values.
 */
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;

namespace C1.FenleVel
{
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FieldSplitParams : SplitParams, ITextSplitParams
	{
		/// <exclude/>
		public bool AllCharsFitted;

		/// <exclude/>
		public bool IsNewParagraph;

		/// <exclude/>
		public int FittedCharCount;

		/// <exclude/>
		public FieldSplitParams()
		{
		}

		/// <exclude/>
		public override void AssignFrom(SplitParams source)
		{
			// The base values are copied for any source, whether or not it carries text results.
			base.AssignFrom(source);
			// Only an ITextSplitParams source carries the text fields; any other source leaves them
			// at their current values.
			ITextSplitParams tsp = source as ITextSplitParams;
			if (tsp != null)
			{
				AllCharsFitted = tsp.AllCharsFitted;
				FittedCharCount = tsp.FittedCharCount;
				IsNewParagraph = tsp.IsNewParagraph;
			}
		}

		/// <summary>
		/// A copy made through the interface, as the AssignFrom above does, lands in the same
		/// public fields.
		/// </summary>
		bool ITextSplitParams.AllCharsFitted
		{
			get { return this.AllCharsFitted; }
			set { this.AllCharsFitted = value; }

		}

		bool ITextSplitParams.IsNewParagraph
		{
			get { return this.IsNewParagraph; }
			set { this.IsNewParagraph = value; }

		}

		int ITextSplitParams.FittedCharCount
		{
			get { return this.FittedCharCount; }
			set { this.FittedCharCount = value; }
		}
	}
}
