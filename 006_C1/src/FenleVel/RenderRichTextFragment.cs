/*
 * A fragment for a rich text render object that covers a range of its characters, given by a first
 * index and a length that are serialized as XML attributes. Height sizing, drawing, and horizontal
 * and vertical splitting go to RichTextUtils, which reaches this fragment's range and the base
 * split logic through IRichRenderTextFragment. Splits use TextSplitParams, and AssignFrom copies
 * the range so a copied fragment covers the same text.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;
using C1.FenleVel.Util;
using GraphicsUtils = C1.FenleVel.GraphicsUtils;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a fragment of <see cref="RenderRichText"/>.
	/// </summary>
	public class RenderRichTextFragment : RenderFragment, IRichRenderTextFragment
	{
		[XmlAttribute("FirstCharIndex")]
		private int _firstCharIndex;

		[XmlAttribute("Length")]
		private int _length;

		internal RenderRichTextFragment()
			: base()
		{
		}

		internal RenderRichTextFragment(RenderObject ro)
			: base(ro)
		{
		}

		/// <summary>
		/// Gets the corresponding <see cref="RenderObject"/>.
		/// </summary>
		public new RenderRichText RenderObject
		{
			get
			{
				return (RenderRichText)base.RenderObject;
			}
		}

		#region IRichRenderTextFragment implementation
		int IRichRenderTextFragment.FirstCharIndex
		{
			get
			{
				return _firstCharIndex;
			}
			set
			{
				_firstCharIndex = value;
			}
		}

		int IRichRenderTextFragment.Length
		{
			get
			{
				return _length;
			}
			set
			{
				_length = value;
			}
		}

		void IRichRenderTextFragment.BaseSplitHorzContent(RenderFragment rf, SplitParams p)
		{
			// These two members let helpers reach RenderFragment's own split implementation rather
			// than this class's overrides, which route back into RichTextUtils.
			base.SplitHorzContent(rf, p);
		}

		void IRichRenderTextFragment.BaseSplitVertContent(RenderFragment rf, SplitParams p)
		{
			base.SplitVertContent(rf, p);
		}

		C1RichText IRichRenderTextFragment.CreateC1RichText()
		{
			// Each call builds a new C1RichText loaded with the owner's current RTF.
			C1RichText richtext = RenderObject.CreateC1RichText();
			richtext.SetRtf(RenderObject.Rtf);
			return richtext;
		}
		#endregion

		internal int FirstCharIndex
		{
			get
			{
				return _firstCharIndex;
			}
			set
			{
				_firstCharIndex = value;
			}
		}

		internal int Length
		{
			get
			{
				return _length;
			}
			set
			{
				_length = value;
			}
		}

		internal int LastCharIndex
		{
			get
			{
				// A length of -1 means the range runs to the end of the text. The result is one
				// past the last character: first 10 with length 5 gives 15, and length -1 gives
				// TextLength.
				if (_length == -1)
					return RenderObject.TextLength;
				return _firstCharIndex + _length;
			}
		}

		protected internal override void GetContentAutoHeight(double width, ref double height)
		{
			height = RichTextUtils.GetContentAutoHeight(this, width);
		}

		protected override DrawingFlagsEnum GetDrawingFlags(bool renderInputControls)
		{
			// GDI drawing is requested, which matches the InternalDraw overload that receives a
			// GdiDc.
			DrawingFlagsEnum flags = DrawingFlagsEnum.UseGdiDrawing | DrawingFlagsEnum.BeginHyperlink;
			if (!RenderObject.HasRtf)
				flags |= DrawingFlagsEnum.ContentIsEmpty;

			return flags;
		}

		protected override void InternalDraw(GraphicsUtils.GdiDc dc, Rectangle boundsRect, Rectangle drawingBoundsRect, bool renderInputControls, bool renderChildren)
		{
			RichTextUtils.Draw(this, dc, boundsRect, drawingBoundsRect);
		}

		protected override SplitParams CreateSplitParams()
		{
			return new TextSplitParams();
		}

		protected override bool FindVertSplitPosContent(SplitParams p)
		{
			// A fragment with an empty range falls back to the base split search.
			if (Length == 0)
				return base.FindVertSplitPosContent(p);

			return RichTextUtils.FindVertSplitPosContent(this, p);
		}

		protected override void GetVertSplits(List<double> splits)
		{
			// The text's own split positions are added to the list before the base class adds its
			// own.
			RichTextUtils.GetVertSplits(this, splits);
			base.GetVertSplits(splits);
		}

		protected override void SplitHorzContent(RenderFragment newFragment, SplitParams p)
		{
			RichTextUtils.SplitHorzContent(this, newFragment, p);
		}

		protected override void SplitVertContent(RenderFragment newFragment, SplitParams p)
		{
			RichTextUtils.SplitVertContent(this, newFragment, p);
		}

		public override void AssignFrom(RenderFragment source)
		{
			base.AssignFrom(source);

			// The character range is copied only when the source is also a rich text fragment.
			RenderRichTextFragment rrtf = source as RenderRichTextFragment;
			if (rrtf != null)
			{
				_firstCharIndex = rrtf._firstCharIndex;
				_length = rrtf._length;
			}
		}
	}
}
