using System.ComponentModel;

namespace C1.FenleVel
{
	#region RenderVerticalText

	/// <summary>
	/// Represents a text element to be rendered vertically on a document.
	/// </summary>
	/// <remarks>
	/// <b>RenderVerticalText</b> extends 
	/// <see cref="RenderText"/>. It is a renderable text container with the same functionality as the 
	/// <see cref="RenderText"/> object. The basic difference between them is that the 
	/// <see cref="RenderText"/> object is designed to render horizontal text, while the 
	/// <see cref="RenderVerticalText"/> is optimized for vertical presentation.
	/// You may use <see cref="RenderVerticalText"/> to render large pieces of text vertically, line by line.
	/// </remarks>
	public class RenderVerticalText : RenderText 
	{
		/// <summary>
		/// Vertical text sizes itself to its content by default, may be split horizontally across pages
		/// and is never split vertically; RenderVerticalParagraph reuses these same defaults.
		/// </summary>
		internal static readonly LengthBase c_DefHeight = LengthBase.Auto;
		internal static readonly LengthBase c_DefWidth = LengthBase.Auto;
		internal const SplitBehaviorEnum c_DefSplitHorzBehavior = SplitBehaviorEnum.SplitIfNeeded;
		internal const SplitBehaviorEnum c_DefSplitVertBehavior = SplitBehaviorEnum.Never;


		/// <exclude/>
		protected override Unit GetDefaultHeight()
		{
			return c_DefHeight;
		}

		/// <exclude/>
		protected override Unit GetDefaultWidth()
		{
			return c_DefWidth; 
		}

		/// <exclude/>
		protected override SplitBehaviorEnum GetDefaultSplitHorzBehavior()
		{
			return c_DefSplitHorzBehavior;	
		}

		/// <exclude/>
		protected override SplitBehaviorEnum GetDefaultSplitVertBehavior()
		{
			return c_DefSplitVertBehavior;	
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override RenderTextFragmentBase CreateFragment()
		{
			return new RenderVerticalTextFragment(this);			
		}

		/// <exclude/>
		internal override bool IsVerticalText()
		{
			// Marks the object for the vertical layout path; the fragment created above does the
			// vertical measuring.
			return true;
		}
	}
	#endregion

	#region RenderVerticalParagraph

	/// <summary>
	/// Represents a paragraph element to be rendered vertically on a document.
	/// </summary>
	/// <remarks>
	/// <b>RenderVerticalParagraph</b> extends 
	/// <see cref="RenderParagraph"/>. It is a renderable paragraph container with the same functionality as the 
	/// <see cref="RenderParagraph"/> object. The basic difference between them is that the 
	/// <see cref="RenderParagraph"/> object is designed to render horizontal text, while the 
	/// <see cref="RenderVerticalParagraph"/> is optimized for vertical presentation.
	/// You may use <see cref="RenderVerticalParagraph"/> to render large pieces of text vertically with a specific paragraph style.
	/// </remarks>
	public class RenderVerticalParagraph : RenderParagraph 
	{
		/// <exclude/>
		protected override Unit GetDefaultHeight()
		{
			return RenderVerticalText.c_DefHeight;
		}

		/// <exclude/>
		protected override Unit GetDefaultWidth()
		{
			return RenderVerticalText.c_DefWidth; 
		}

		/// <exclude/>
		protected override SplitBehaviorEnum GetDefaultSplitHorzBehavior()
		{
			return RenderVerticalText.c_DefSplitHorzBehavior;	
		}

		/// <exclude/>
		protected override SplitBehaviorEnum GetDefaultSplitVertBehavior()
		{
			return RenderVerticalText.c_DefSplitVertBehavior;	
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override RenderTextFragmentBase CreateFragment()
		{
			// Shares the size and split defaults of RenderVerticalText, so vertical text and
			// vertical paragraphs lay out alike.
			return new RenderVerticalParagraphFragment(this);			
		}

		/// <exclude/>
		internal override bool IsVerticalText()
		{
			return true;
		}
	}
	#endregion
}
