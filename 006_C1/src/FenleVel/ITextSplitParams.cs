namespace C1.FenleVel
{
	/// <summary>
	/// Split parameters of text: how much of the text fitted.
	/// </summary>
	internal interface ITextSplitParams
	{
		bool AllCharsFitted { get; set; }
		bool IsNewParagraph { get; set; }
		int FittedCharCount { get; set; }
	}

	/// <summary>
	/// Resolved information of text: which of the text's settings are resolved.
	/// </summary>
	internal interface ITextResolvedInfo
	{
		bool IsTabPositionsResolved { get; set; }
		bool IsTextIndentResolved { get; set; }
		bool IsLinesDirectionResolved { get; set; }
	}

	/// <summary>
	/// Resolved information of an area with children: the state of its auto size.
	/// </summary>
	internal interface IAreaResolvedInfo
	{
		bool IsChildrenProcessing { get; set; }
		bool AutoSizeRequested { get; set; }
		bool AutoWidthResolved { get; set; }
		bool AutoHeightResolved { get; set; }
	}

	/// <summary>
	/// A fragment of an area with children.
	/// </summary>
	internal interface IAreaFragment
	{
		void BaseCalcLength(RefDim dim);
		void BaseResolveChildrenLayout(LengthBase width, LengthBase height);
	}
}
