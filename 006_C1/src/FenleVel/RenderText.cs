using System;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a text element to be rendered on a document. 
	/// </summary>
	/// <remarks>
	/// <para><b>RenderText</b> is similar to <see cref="RenderParagraph"/>. It is a renderable text container, 
	/// but providing less features that <see cref="RenderParagraph"/>. One may use <see cref="RenderText"/> to save 
	/// memory when a simple object for single-paragraph text display is necessary.</para>
	/// <para>Also, therer are some differences in properties of these objects, that affects usage scenarios.
	/// <b>RenderText</b> support only simple horizontal alignment options such as left, center or right.
	/// It doesn't support attributes, such as "JustifyLastLine" and "FirstLineIndent" and others.</para> 
	/// <para>
	/// There are several main differences between <see cref="RenderText"/> and "legacy" FenleVel classes 
	/// <see cref="RenderParagraph"/> and <see cref="TableCell"/>:
	/// <list type="table">
	///   <item><description><see cref="RenderParagraph"/></description><description>A renderable text container, providing rich formatting for styles; contains fragments, 
	///                  that can be styled independantly. Clonable. Supports fragment hyperlinks</description></item>
	///   <item><description><see cref="RenderText"/></description><description>A very simple renderable text container, having psyle and content.</description></item>
	///   <item><description><see cref="TableCell"/></description><description>A table cell - may incapsulate a <see cref="RenderParagraph"/> object or some other 
	///                  single object as its content.</description></item>
	/// </list>
	/// </para>
	/// </remarks>
	public class RenderText : RenderTextBase
	{
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderText(C1PrintDocument document) : base(document) { }
		
		/// <exclude/>
		public RenderText() : this((C1PrintDocument)null) { }

		/// <exclude/>
		public RenderText(string text) : this(null, text) { }

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderText(C1PrintDocument document, string text, Style style) : this(document) 
		{
			// The text is stored as passed, so a null here stays null until the Text setter is
			// used; HasText and TextLength both guard against that.
			_text = text;
			// Only non-inherited properties are copied, so the given style does not become this
			// object's parent and later changes to it are not seen here.
			if (style != null)
				Style.AssignNonInheritedFrom(style);
		}

		/// <exclude/>
		public RenderText(string text, Style style) : this(null, text, style) { }

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderText(C1PrintDocument document, string text) : this(document)
		{
			_text = text;
		}

		/// <exclude/>
		public RenderText(string text, Font font) : this(null, text, font) { }

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderText(C1PrintDocument document, string text, Font font) : this(document, text)
		{
			if (font != null)
				Style.Font = font;
		}

		/// <exclude/>
		public RenderText(string text, Font font, System.Windows.Media.Color textColor) : this(null, text, font, textColor) { }

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderText(C1PrintDocument document, string text, Font font, System.Windows.Media.Color textColor) : this(document, text, font)
		{
			Style.TextColor = textColor;
		}

		/// <exclude/>
		public RenderText(string text, Font font, System.Windows.Media.Color textColor, AlignHorzEnum horzAlign) : this(null, text, font, textColor, horzAlign) { }

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderText(C1PrintDocument document, string text, Font font, System.Windows.Media.Color textColor, AlignHorzEnum horzAlign) : this(document, text, font, textColor)
		{
			Style.TextAlignHorz = horzAlign;
		}

		/// <exclude/>
		public RenderText(string text, Font font, AlignHorzEnum horzAlign) : this(null, text, font, horzAlign) { }

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderText(C1PrintDocument document, string text, Font font, AlignHorzEnum horzAlign) : this(document, text, font)
		{
			Style.TextAlignHorz = horzAlign;
		}

		/// <exclude/>
		public RenderText(string text, AlignHorzEnum horzAlign) : this(null, text, horzAlign) { }

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderText(C1PrintDocument document, string text, AlignHorzEnum horzAlign) : this(document, text)
		{
			Style.TextAlignHorz = horzAlign;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderText(C1PrintDocument document, string text, Style parentStyle, Style ambientParentStyle) : this(document, text)
		{
			// Unlike the other constructors, this links to the given styles instead of copying
			// from them, so later edits to either parent show through.
			Style.Parent = parentStyle;
			Style.AmbientParent = ambientParentStyle;
		}

		/// <exclude/>
		public RenderText(string text, Style parentStyle, Style ambientParentStyle) :
			this(null, text, parentStyle, ambientParentStyle) { }

		/// <summary>
		/// Index of the calculated text slot in the calculated-values store; CVText,
		/// InternalResolveCalculatedValues and GetRenderedText must all use the same index.
		/// </summary>
		internal const int c_flgCVText = 0;

		/// <summary>
		/// Empty text is left out of the saved XML; loading then keeps the field's empty-string
		/// initializer.
		/// </summary>
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeText() { return _text != null && _text.Length > 0; }		

		/// <exclude/>
		[XmlAttribute("Text")]
		string _text = String.Empty;

		/// <summary>
		/// Assigns current object with corresponding properties of <paramref name="source"/> object.
		/// </summary>
		/// <remarks>Besides members of base class <see cref="RenderObject.AssignFrom(RenderObject,bool,bool,bool,bool,bool,bool)"/>, 
		/// RenderText.AssignFrom also assigns the text contained.</remarks>
		/// <param name="source"></param>
		/// <param name="assignDataBinding"></param>
		/// <param name="assignChildren"></param>
		/// <param name="assignAnchors"></param>
		/// <param name="assignHyperlink"></param>
		/// <param name="assignName"></param>
		/// <param name="assignStyle"></param>
		public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren, bool assignAnchors,
			bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderText a = source as RenderText;
			if (a != null)
			{
				// Copied after the base call so the text is taken only when the source is itself a
				// RenderText; other sources leave the current text unchanged.
				_text = a._text;
			}
		}

		/// <summary>
		/// Gets or sets the text to be displayed by this object. May contain custom named fields or standard field 
		/// substitutions, which are resolved by the document's script engine when the document is laid out.
		/// </summary>
		/// <remarks>
		/// <para>Setting this property to null assigns an empty string.
		/// Note that due to performance, this object doesn't support a Content style like <see cref="RenderParagraph"/> has;
		/// instead, font, text color, and other styles apply to the entire text.</para>
		/// <para>Text containing updatable values (such as page number, internal page number, date, time, parametr value, document information etc.)
		/// are recalculated at document "pagination" (layout) stages.</para>
		/// </remarks>
		public string Text
		{
			get { return _text; }
			// Normalizing null to empty keeps the getter from ever returning null once set through
			// here.
			set { _text = value == null ? String.Empty : value; }
		}
		
		/// <exclude/>
		public override bool HasText
		{
			get { return _text != null && _text.Length > 0; }
		}

		/// <exclude/>
		public override int TextLength
		{
			get { return _text == null ? 0 : _text.Length; }
		}

		/// <summary>
		/// Persists the resolved field text so a loaded document can render it without running the
		/// script engine again.
		/// </summary>
		[XmlAttribute("CVText")]
		string CVText
		{
			get { return (string)GetCalculatedValue(c_flgCVText); }
			set { SetCalculatedValue(c_flgCVText, value); }
		}

		/// <summary>
		/// Written only when a calculated text exists, that is only when the raw text contained a
		/// field.
		/// </summary>
		[Obfuscation(Exclude = true)]
		bool ShouldSerializeCVText() { return HasCalculatedValue(c_flgCVText); }

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalResolvingFinished()
		{
			// Font handling works on the resolved text, so it runs after calculated values are in
			// place and is skipped entirely when unspecified.
			if (Document.FontHandling != FontHandling.None)
			{
				// The font reference is disposable and is released as soon as the name, charset
				// and style have been read.
				using (Style.FontRef rf = Style.GetFont(null))
				{
					Document.HandleFont(GetRenderedText(), rf.Font.Name, rf.Font.GdiCharSet, rf.Font.Style);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override RenderTextFragmentBase CreateFragment()
		{
			return new RenderTextFragment(this);			
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalResolveCalculatedValues()
		{
			// If a calculated text is already stored, for instance one loaded from CVText, it is
			// kept and the script engine is not run again.
			if (HasCalculatedValues && CalculatedValues.GetPropIndex(c_flgCVText) != -1)
				return;
			
			string text;
			Scripting.DependenciesEnum dependencies;
			bool fieldFound;
			// Fields are resolved against the original object when this is a copy, so copies share
			// the source's context; the return value is not used.
			bool ok = Document.ScriptEngine.Format(Text, Original == null ? this : Original, out text, out dependencies, out fieldFound);
			
			// Text without fields stores nothing, and GetRenderedText then falls back to the raw
			// Text.
			if (fieldFound)
				CalculatedValues.SetPropValue(c_flgCVText, text, (dependencies & Scripting.DependenciesEnum.DependsOnData) != 0);
		}
		
		internal string GetRenderedText()
		{
			object val;
			// Resolved field text wins over the raw text when present.
			return GetCalculatedValue(c_flgCVText, out val) ? (string)val : Text;
		}		
	}
}
