using C1.FenleVel.Util;

namespace C1.FenleVel
{
	/// <summary>
	/// A fragment that shows plain text.
	/// </summary>
	internal interface IRenderTextFragment
	{
		bool VerticalText { get; }
		int FirstCharIndex { get; set; }
		int Length { get; set; }
		bool IsLinesVertical { get; set; }
		bool IsNewParagraph { get; set; }
		double LeftIndent { get; set; }
		double[] TabPositions { get; set; }
		C1TextBase BuildC1Text(bool drawing);
		void BaseSplitHorzContent(RenderFragment newFragment, SplitParams p);
		void BaseSplitVertContent(RenderFragment newFragment, SplitParams p);
	}

	/// <summary>
	/// A fragment that shows rich (RTF) text.
	/// </summary>
	internal interface IRichRenderTextFragment
	{
		int FirstCharIndex { get; set; }
		int Length { get; set; }
		C1RichText CreateC1RichText();
		void BaseSplitHorzContent(RenderFragment newFragment, SplitParams p);
		void BaseSplitVertContent(RenderFragment newFragment, SplitParams p);
	}

	/// <summary>
	/// A render object with text.
	/// </summary>
	internal interface IRenderTextObject
	{
		bool HasText { get; }
		TabPositionCollection TabPositions { get; }
	}

	/// <summary>
	/// A render object with rich (RTF) text.
	/// </summary>
	internal interface IRichRenderTextObject
	{
		bool HasRtf { get; }
	}
}
