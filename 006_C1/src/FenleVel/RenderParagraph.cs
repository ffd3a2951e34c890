/*
 * A paragraph is a text render object whose content is a lazily created ParagraphObjectCollection
 * of paragraph objects. Text reads only the ParagraphText items, while TextLength sums every
 * object's length. The layout overrides (font gathering, style resolution, clearing and resolving
 * calculated values) each pass the call to every content object as well as to the base. The
 * document-less constructors pass a null document. Each overload first runs a shorter constructor
 * and then sets one more style value on top.
 */
using System.ComponentModel;
using System.Xml.Serialization;

using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Renders RenderTextBase objects that are Paragraphs.
	/// </summary>
	public class RenderParagraph : RenderTextBase
	{
		#region Initialization

		/// <summary>
		/// Constructor.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderParagraph(C1PrintDocument document)
			: base(document)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public RenderParagraph()
			: this((C1PrintDocument)null)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public RenderParagraph(Style style)
			: this(null, style)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderParagraph(C1PrintDocument document, Style style)
			: this(document)
		{
			// A null style is ignored. Otherwise only the non-inherited values of the given style
			// are copied into this object's own Style.
			if (style != null)
			{
				this.Style.AssignNonInheritedFrom(style);
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public RenderParagraph(System.Drawing.Font font)
			: this(null, font)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderParagraph(C1PrintDocument document, System.Drawing.Font font)
			: this(document)
		{
			// A null font leaves the default style font in place, so callers may pass null safely
			// through the chained overloads.
			if (font != null)
			{
				this.Style.Font = font;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public RenderParagraph(System.Drawing.Font font, System.Windows.Media.Color textColor)
			: this(null, font, textColor)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderParagraph(C1PrintDocument document, System.Drawing.Font font, System.Windows.Media.Color textColor)
			: this(document, font)
		{
			// The chained this(document, font) runs first, so the font is already applied when the
			// colour is set.
			this.Style.TextColor = textColor;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public RenderParagraph(System.Drawing.Font font, System.Windows.Media.Color textColor, AlignHorzEnum horzAlign)
			: this(null, font, textColor, horzAlign)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderParagraph(C1PrintDocument document, System.Drawing.Font font, System.Windows.Media.Color textColor, AlignHorzEnum horzAlign)
			: this(document, font, textColor)
		{
			this.Style.TextAlignHorz = horzAlign;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public RenderParagraph(System.Drawing.Font font, AlignHorzEnum horzAlign)
			: this(null, font, horzAlign)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderParagraph(C1PrintDocument document, System.Drawing.Font font, AlignHorzEnum horzAlign)
			: this(document, font)
		{
			this.Style.TextAlignHorz = horzAlign;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public RenderParagraph(AlignHorzEnum horzAlign)
			:this((C1PrintDocument)null, horzAlign)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderParagraph(C1PrintDocument document, AlignHorzEnum horzAlign)
			: this(document)
		{
			this.Style.TextAlignHorz = horzAlign;
		}

		#endregion ENDOF Initialization

		#region Public properties

		#region Content property

		/// <summary>
		/// Gets the paragraph content.
		/// </summary>
		public ParagraphObjectCollection Content
		{
			get
			{
				// Reading Content always creates the collection. For this reason HasContent and
				// the loops below test _content directly, so checking for content never allocates.
				if (this._content == null)
				{
					this._content = new ParagraphObjectCollection(this);
				}
				return _content;
			}
		}
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1CollectionSerialization(false, true)]
		[XmlElement("Content")]
		ParagraphObjectCollection _content;

		/// <summary>
		/// Gets a value indicating whether the object has content or not.
		/// </summary>
		public bool HasContent
		{
			get
			{
				return (this._content != null && this._content.Count > 0);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has text to render.
		/// </summary>
		public override bool HasText
		{
			get { return this.HasContent; }
		}


		/// <summary>
		/// Gets the number of characters of the text, which this instance will render.
		/// </summary>
		public override int TextLength
		{
			get
			{
				int sum = 0;
				if (this.HasContent)
				{
					foreach (ParagraphObject paragraphObject in this._content)
					{
						sum += paragraphObject.TextLength;
					}
				}
				return sum;
			}
		}

		#endregion ENDOF Content property

		#region Text property

		/// <summary>
		/// Gets or sets text of the paragraph. Setting the property appends the specified text to the paragraph content.
		/// </summary>
		public string Text
		{
			get
			{
				if (!this.HasContent)
				{
					return string.Empty;
				}
				// Only ParagraphText items add to the string; other paragraph objects are skipped
				// here, although TextLength still asks each of them.
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (ParagraphObject paragraphObject in this._content)
				{
					ParagraphText pt = paragraphObject as ParagraphText;
					if (pt != null)
					{
						sb.Append(pt.Text);
					}
				}
				return sb.ToString();
			}
			set
			{
				// Null or empty drops the whole collection, so HasContent turns false and the
				// getter returns string.Empty. Any other value clears the existing content first,
				// so the result holds just the new text.
				if (value == null || value.Length == 0)
				{
					this._content = null;
				}
				else
				{
					this.Content.Clear();
					Content.AddText(value);
				}
			}
		}

		#endregion ENDOF Text property

		#endregion ENDOF Public properties

		#region Public functions

		/// <summary>
		/// Fonts of the paragraph itself are gathered by the base first, then each content object
		/// adds its own.
		/// </summary>
		internal override void GetFonts(C1PrintDocument.UniqueFonts fonts)
		{
			base.GetFonts(fonts);
			if (this.HasContent)
			{
				foreach (ParagraphObject paragraphObject in this.Content)
				{
					paragraphObject.GetFonts(fonts);
				}
			}
		}

		public override void AssignFrom(
			RenderObject source
			, bool assignDataBinding, bool assignChildren, bool assignAnchors
			, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			// A source that is not a RenderParagraph leaves this content untouched. A paragraph
			// source without content clears this one to null.
			RenderParagraph src = source as RenderParagraph;
			if (src != null)
			{
				if (src.HasContent)
				{
					this.Content.AssignFrom(src.Content);
				}
				else
				{
					this._content = null;
				}
			}
		}

		#endregion ENDOF Public functions

		#region Consructing & measuring

		/// <summary>
		/// Resolves styles in the content of this fields.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalResolveStyles()
		{
			// For a copy, the original's content objects resolve styles into this copy's objects
			// at the same index; without an original, each object resolves into itself. The loop
			// runs over this object's count, e.g. 3 items here reads original indices 0 to 2.
			RenderParagraph originalRenParagraph = this.Original as RenderParagraph;
			ParagraphObjectCollection originalContent = (originalRenParagraph == null) ? this._content : originalRenParagraph._content;
			if (originalContent != null)
			{
				// process content.
				int myContentCount = (this._content == null) ? 0 : this._content.Count;
				for (int i = 0; i < myContentCount; i++)
				{
					originalContent[i].ResolveStyles(this._content[i]);
				}
			}

			// Content styles are resolved before the base resolves the paragraph's own.
			base.InternalResolveStyles();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalClearCalculatedValues(bool clearDataBindingDependent)
		{
			// Content values are cleared before the base clears those of the paragraph.
			if (this.HasContent)
			{
				foreach (ParagraphObject paragraphObject in this.Content)
				{
					paragraphObject.ClearCalculatedValues(clearDataBindingDependent);
				}
			}
			base.InternalClearCalculatedValues(clearDataBindingDependent);
		}

		#region Internal functions

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalResolveCalculatedValues()
		{
			if (this.HasContent)
			{
				foreach (ParagraphObject paragraphObject in this.Content)
				{
					paragraphObject.ResolveCalculatedValues();
				}
			}

			base.InternalResolveCalculatedValues();
		}

		/// <summary>
		/// Called when resolving is finished; passes the rendered text of the content and its fonts to the document's font handling.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalResolvingFinished()
		{
			// Nothing is reported when FontHandling is None. Otherwise each ParagraphText passes
			// its rendered text with its font's name, charset and style to the document.
			if (this.Document.FontHandling != FontHandling.None && this.HasContent)
			{
				foreach (ParagraphObject parObject in this.Content)
				{
					ParagraphText parText = parObject as ParagraphText;
					if (parText == null)
					{
						continue;
					}
					// The finally block disposes the font reference even if HandleFont throws.
					Style.FontRef fontRef = parText.Style.GetFont(null);
					try
					{
						this.Document.HandleFont(parText.GetRenderedText(), fontRef.Font.Name, fontRef.Font.GdiCharSet, fontRef.Font.Style);
					}
					finally
					{
						fontRef.Dispose();
					}
				}
			}
		}

		#endregion Consructing & measuring

		#endregion 

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override RenderTextFragmentBase CreateFragment()
		{
			// Fragment building in RenderTextBase calls this, so paragraphs are laid out by
			// RenderParagraphFragment.
			return new RenderParagraphFragment(this);
		}
	}
}
