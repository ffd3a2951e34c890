/*
 * Builds the text and hyperlink information for fragments of text and paragraph render objects.
 * Each fragment covers a character range given by FirstCharIndex and Length, with -1 meaning up to
 * the end. InternalBuildC1Text formats that range through the document's script engine and adds it
 * to a C1TextBase, while GetHyperlinks and FindHyperlink turn hyperlinked character ranges into
 * hyperlink info or hit-test results. The vertical variants switch the C1TextBase to vertical text
 * and then reuse the horizontal logic unchanged.
 */
namespace C1.FenleVel
{
	/// <summary>
	/// Represents the text fragment rendered in to the parent <see cref="RenderText"/>.
	/// </summary>
	/// <seealso cref="RenderTextFragmentBase"/>
	/// <seealso cref="RenderVerticalTextFragment"/>
	public class RenderTextFragment : RenderTextFragmentBase
	{
		internal RenderTextFragment()
		{
		}

		internal RenderTextFragment(RenderObject ro) : base(ro)
		{
		}

		internal override void InternalBuildC1Text(C1.FenleVel.Util.C1TextBase c1Text, bool drawing)
		{
			// A Length of -1 takes everything from FirstCharIndex to the end of the rendered text;
			// otherwise exactly Length characters are taken.
			string text = RenderObject.GetRenderedText();
			if (Length == -1)
				text = text.Substring(this.FirstCharIndex);
			else
				text = text.Substring(this.FirstCharIndex, Length);

			C1.FenleVel.Scripting.DependenciesEnum d;
			bool unsafeScript;
			string script;

			// The sliced text is passed through the script engine with this fragment as context,
			// and only the resulting script string is added, using the owner's style and
			// hyperlink.
			Document.ScriptEngine.Format(text, this, out script, out d, out unsafeScript);
			c1Text.AddText(Document, script, RenderObject.Style, null, int.MinValue, RenderObject.Hyperlink, drawing);
		}

		/// <override/>
		public override void GetHyperlinks(C1HyperlinkInfoCollection hyperlinks)
		{
			if (this.RenderObject.Hyperlink != null)
			{
				// AddHyperlinkInfo may create one C1TextBase per fragment and store it here; the
				// finally block disposes all of them even when adding throws.
				System.Collections.Generic.Dictionary<RenderFragment, C1.FenleVel.Util.C1TextBase> c1Texts = new System.Collections.Generic.Dictionary<RenderFragment, C1.FenleVel.Util.C1TextBase>();

				try
				{
					// The hyperlink spans the whole rendered text, from 0 to its full length, not
					// just this fragment's slice.
					this.AddHyperlinkInfo(hyperlinks, c1Texts, this.RenderObject.Hyperlink, 0, this.RenderObject.GetRenderedText().Length);
				}
				finally
				{
					foreach (C1.FenleVel.Util.C1TextBase t in c1Texts.Values)
					{
						t.Dispose();
					}
				}
			}
			base.GetHyperlinks(hyperlinks);
		}

		/// <override/>
		public override C1HyperlinkInfo FindHyperlink(PointD pt)
		{
			if (this.RenderObject.Hyperlink != null)
			{
				C1.FenleVel.Util.C1TextBase c1Text = null;
				try
				{
					// CheckHyperlink may create c1Text through the ref argument; the finally block
					// disposes it, including on the early return below.
					C1.FenleVel.C1HyperlinkInfo hli = this.CheckHyperlink(pt, this.RenderObject.Hyperlink, 0, this.RenderObject.GetRenderedText().Length, ref c1Text);
					if (hli != null)
						return hli;
				}
				finally
				{
					if (c1Text != null)
						c1Text.Dispose();
				}
			}

			return base.FindHyperlink(pt);
		}

		/// <summary>
		/// The <see cref="RenderText"/> that this fragment is rendered from.
		/// </summary>
		public RenderText RenderObject
		{
			// Hides the base property with a typed view; the cast throws if the fragment was built
			// from a render object that is not a RenderText.
			get { return (RenderText)base.RenderObject; }
		}
	}

	/// <summary>
	/// Represents the text fragment rendered in to the parent <see cref="RenderVerticalText"/>.
	/// </summary>
	/// <seealso cref="RenderTextFragmentBase"/>
	/// <seealso cref="RenderTextFragment"/>
	public class RenderVerticalTextFragment : RenderTextFragment
	{
		internal RenderVerticalTextFragment()
		{
		}

		internal RenderVerticalTextFragment(RenderObject ro) : base(ro)
		{
		}

		internal override void InternalBuildC1Text(C1.FenleVel.Util.C1TextBase c1Text, bool drawing)
		{
			c1Text.VerticalText = true;
			base.InternalBuildC1Text(c1Text, drawing);
		}

		/// <summary>
		/// The <see cref="RenderVerticalText"/> that this fragment is rendered from.
		/// </summary>
		public RenderVerticalText RenderObject
		{
			get { return (RenderVerticalText)base.RenderObject; }
		}
	}

	/// <summary>
	/// Represents the paragraph fragment rendered in to the parent <see cref="RenderParagraph"/>.
	/// </summary>
	/// <seealso cref="RenderTextFragmentBase"/>
	/// <seealso cref="RenderVerticalParagraphFragment"/>
	public class RenderParagraphFragment : RenderTextFragmentBase
	{
		internal RenderParagraphFragment()
		{
		}

		internal RenderParagraphFragment(RenderObject ro) : base(ro)
		{
		}

		/// <summary>
		/// Maps a paragraph-wide character index to a content object and an offset inside it by
		/// summing TextLength values; with lengths 3, 0, 5 and charIndex 4 the walk skips objects 0
		/// and 1 (nStart 3) and stops at object 2 with offset 1. Zero-length objects are never
		/// chosen, and an index past the total length yields -1 for both outputs.
		/// </summary>
		private void GetParagraphObjectByCharIndex(int charIndex, out int objectIndex, out int charIndexInObject)
		{
			int nStart = 0;

			for (objectIndex = 0; objectIndex < this.RenderObject.Content.Count; objectIndex++)
			{
				int nLen = this.RenderObject.Content[objectIndex].TextLength;
				if (charIndex < nStart + nLen)
					break;
				nStart += nLen;
			}
			
			if (objectIndex >= this.RenderObject.Content.Count)
			{
				objectIndex = -1;
				charIndexInObject = -1;
			}
			else
			{
				charIndexInObject = charIndex - nStart;
			}
		}

		/// <summary>
		/// Text objects contribute the substring [from, from+length) after script formatting; image
		/// objects are added whole as inline objects, ignoring from and length; other object kinds
		/// add nothing.
		/// </summary>
		private void AddParagraphObject(C1.FenleVel.Util.C1TextBase c1Text, int objectIndex, int from, int length, bool drawing)
		{
			ParagraphObject pg = this.RenderObject.Content[objectIndex];

			ParagraphText pt = pg as ParagraphText;
			if (pt != null)
			{
				string text = pt.GetRenderedText().Substring(from, length);
				C1.FenleVel.Scripting.DependenciesEnum d;
				bool unsafeScript;
				string script;

				// The script context pairs the paragraph object with this fragment, so scripts can
				// reach both.
				Document.ScriptEngine.Format(text, new ParagraphObject.ScriptContext(pg, this), out script, out d, out unsafeScript);
				c1Text.AddText(Document, script, pg.Style, null, int.MinValue, pg.Hyperlink, drawing);
				return;
			}

			ParagraphImage pi = pg as ParagraphImage;
			if (pi != null)
			{
				c1Text.AddInlineObject(Document, pg.Style, pi, pg.Hyperlink);
			}
		}

		internal override void InternalBuildC1Text(C1.FenleVel.Util.C1TextBase c1Text, bool drawing)
		{
			// Nothing is built for an empty fragment or a paragraph without content.
			if (this.Length == 0 || !this.RenderObject.HasContent)
				return;

			int firstContentObjectIndex, firstCharIndexInObject;
			this.GetParagraphObjectByCharIndex(this.FirstCharIndex, out firstContentObjectIndex, out firstCharIndexInObject);
			if (firstContentObjectIndex == -1 || firstCharIndexInObject == -1)
				return;

			int lastContentObjectIndex, lastCharIndexInObject;
			// For an open-ended fragment the last object is the final one with positive TextLength
			// after the first object, falling back to the first object itself; its last character
			// is TextLength - 1.
			if (this.Length == -1)
			{
				int i = this.RenderObject.Content.Count - 1;
				while (i > firstContentObjectIndex && this.RenderObject.Content[i].TextLength <= 0)
					i--;

				lastContentObjectIndex = i;
				lastCharIndexInObject = this.RenderObject.Content[lastContentObjectIndex].TextLength - 1;
			}
			else
			{
				// LastCharIndex is treated as one past the fragment's end, so LastCharIndex - 1 is
				// mapped. Example: lengths 3 and 5, FirstCharIndex 1, LastCharIndex 6 give first
				// (0, 1) and last (1, 2), adding 2 characters from object 0 and 3 from object 1.
				GetParagraphObjectByCharIndex(this.LastCharIndex - 1, out lastContentObjectIndex, out lastCharIndexInObject);
			}

			if (lastContentObjectIndex == -1 || lastCharIndexInObject == -1)
				return;

			// An empty or inverted range adds nothing.
			if (firstContentObjectIndex > lastContentObjectIndex)
				return;

			if (firstContentObjectIndex == lastContentObjectIndex && firstCharIndexInObject > lastCharIndexInObject)
				return;

			if (firstContentObjectIndex == lastContentObjectIndex)
			{
				AddParagraphObject(c1Text, firstContentObjectIndex, firstCharIndexInObject, lastCharIndexInObject - firstCharIndexInObject + 1, drawing);
				return;
			}

			// Adds the tail of the first object, every middle object whole, and the head of the
			// last object, in that order.
			AddParagraphObject(c1Text, firstContentObjectIndex, firstCharIndexInObject, this.RenderObject.Content[firstContentObjectIndex].TextLength - firstCharIndexInObject, drawing);
			for (int i = firstContentObjectIndex + 1; i < lastContentObjectIndex; i++)
			{
				AddParagraphObject(c1Text, i, 0, this.RenderObject.Content[i].TextLength, drawing);
			}
			AddParagraphObject(c1Text, lastContentObjectIndex, 0, lastCharIndexInObject + 1, drawing);
		}

		/// <summary>
		/// Hook for derived fragments to add hyperlinks placed after all content; pos is the total
		/// length of the content, and this base version adds nothing.
		/// </summary>
		internal virtual void GetAdditionalHyperlinks(
			C1HyperlinkInfoCollection hyperlinks,
			System.Collections.Generic.Dictionary<RenderFragment, C1.FenleVel.Util.C1TextBase> c1Texts,
			int pos)
		{
		}

		/// <summary>
		/// Hit-test counterpart of GetAdditionalHyperlinks; the base version finds nothing.
		/// </summary>
		internal virtual C1HyperlinkInfo FindAdditionalHyperlink(PointD pt, ref C1.FenleVel.Util.C1TextBase c1Text, int pos)
		{
			return null;
		}

		/// <override/>
		public override void GetHyperlinks(C1HyperlinkInfoCollection hyperlinks)
		{
			if (this.RenderObject.HasContent)
			{
				int pos = 0;

				System.Collections.Generic.Dictionary<RenderFragment, C1.FenleVel.Util.C1TextBase> c1Texts = new System.Collections.Generic.Dictionary<RenderFragment, C1.FenleVel.Util.C1TextBase>();
				try
				{
					foreach (ParagraphObject pg in this.RenderObject.Content)
					{
						int len;

						ParagraphText pt = pg as ParagraphText;
						if (pt != null)
						{
							// Positions use rendered text length computed with this fragment as
							// script context, so ranges match the formatted text rather than the
							// raw text.
							len = pt.GetRenderedText((C1.FenleVel.Scripting.IScriptContext)this).Length;
						}
						else
						{
							len = pg.TextLength;
						}

						if (pg.Hyperlink != null)
						{
							this.AddHyperlinkInfo(hyperlinks, c1Texts, pg.Hyperlink, pos, len);
						}
						// pos advances for every object, linked or not, so each range starts at
						// the summed length of the objects before it.
						pos += len;
					}

					this.GetAdditionalHyperlinks(hyperlinks, c1Texts, pos);
				}
				finally
				{
					foreach (C1.FenleVel.Util.C1TextBase t in c1Texts.Values)
					{
						t.Dispose();
					}
				}
			}

			base.GetHyperlinks(hyperlinks);
		}

		/// <override/>
		public override C1.FenleVel.C1HyperlinkInfo FindHyperlink(PointD pt)
		{
			if (this.RenderObject.HasContent)
			{
				C1.FenleVel.Util.C1TextBase c1Text = null;
				try
				{
					int pos = 0;
					foreach (ParagraphObject pg in this.RenderObject.Content)
					{
						int len;

						ParagraphText paragraphText = pg as ParagraphText;
						if (paragraphText != null)
						{
							len = paragraphText.GetRenderedText((C1.FenleVel.Scripting.IScriptContext)this).Length;
						}
						else
						{
							len = pg.TextLength;
						}

						// The first object whose range contains the point wins; later objects are
						// not checked.
						C1.FenleVel.C1HyperlinkInfo hli = this.CheckHyperlink(pt, pg.Hyperlink, pos, len, ref c1Text);
						if (hli != null)
							return hli;
						pos += len;
					}

					{
						C1.FenleVel.C1HyperlinkInfo hli = this.FindAdditionalHyperlink(pt, ref c1Text, pos);
						if (hli != null)
							return hli;
					}
				}
				finally
				{
					if (c1Text != null)
						c1Text.Dispose();
				}
			}

			return base.FindHyperlink(pt);
		}

		/// <summary>
		/// The <see cref="RenderParagraph"/> that this fragment is rendered from.
		/// </summary>
		public RenderParagraph RenderObject
		{
			get { return (RenderParagraph)base.RenderObject; }
		}
	}

	/// <summary>
	/// Represents the paragraph fragment rendered in to the parent <see cref="RenderVerticalParagraph"/>.
	/// </summary>
	public class RenderVerticalParagraphFragment : RenderParagraphFragment
	{
		internal RenderVerticalParagraphFragment()
		{
		}

		internal RenderVerticalParagraphFragment(RenderObject ro)
			: base(ro)
		{
		}

		/// <summary>
		/// VerticalText is set before the base build so all added text is laid out vertically.
		/// </summary>
		internal override void InternalBuildC1Text(C1.FenleVel.Util.C1TextBase c1Text, bool drawing)
		{
			c1Text.VerticalText = true;
			base.InternalBuildC1Text(c1Text, drawing);
		}

		/// <summary>
		/// The <see cref="RenderVerticalParagraph"/> that this fragment is rendered from.
		/// </summary>
		public RenderVerticalParagraph RenderObject
		{
			get { return (RenderVerticalParagraph)base.RenderObject; }
		}

	}
}
