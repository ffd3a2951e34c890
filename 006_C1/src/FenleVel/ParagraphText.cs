using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using C1.FenleVel.Scripting;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a run of text in the content of a <see cref="RenderParagraph"/>. The text can
	/// contain script expressions in tag brackets, which are replaced by their values.
	/// </summary>
	[C1ClassSerialization(true)]
	public class ParagraphText : ParagraphObject
	{
		/// <summary>
		/// Index of the calculated text in the calculated values.
		/// </summary>
		internal const int c_flgCVText = 0;

		[XmlAttribute("Text")]
		private string _text;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ParagraphText"/> class.
		/// </summary>
		public ParagraphText()
		{
		}

		/// <summary>
		/// Initializes a new run with the specified text.
		/// </summary>
		public ParagraphText(string text)
		{
			_text = text;
		}

		/// <summary>
		/// Initializes a new run with the specified text and style.
		/// </summary>
		public ParagraphText(string text, Style style)
			: base(style)
		{
			_text = text;
		}

		/// <summary>
		/// Initializes a new run with the specified text and font.
		/// </summary>
		public ParagraphText(string text, Font font)
			: this(text)
		{
			if (font != null)
				Style.Font = font;
		}

		/// <summary>
		/// Initializes a new run with the specified text and text color.
		/// </summary>
		public ParagraphText(string text, System.Windows.Media.Color textColor)
			: this(text)
		{
			Style.TextColor = textColor;
		}

		/// <summary>
		/// Initializes a new run with the specified text and text position (normal, superscript
		/// or subscript).
		/// </summary>
		public ParagraphText(string text, TextPositionEnum textPosition)
			: this(text)
		{
			Style.TextPosition = textPosition;
		}

		/// <summary>
		/// Initializes a new run with the specified text, font and text color.
		/// </summary>
		public ParagraphText(string text, Font font, System.Windows.Media.Color textColor)
			: this(text, font)
		{
			Style.TextColor = textColor;
		}

		/// <summary>
		/// Initializes a new run with the specified text, font and text position.
		/// </summary>
		public ParagraphText(string text, Font font, TextPositionEnum textPosition)
			: this(text, font)
		{
			Style.TextPosition = textPosition;
		}

		/// <summary>
		/// Initializes a new run with the specified text, text color and text position.
		/// </summary>
		public ParagraphText(string text, System.Windows.Media.Color textColor, TextPositionEnum textPosition)
			: this(text, textColor)
		{
			Style.TextPosition = textPosition;
		}

		/// <summary>
		/// Initializes a new run with the specified text, font, text color and text position.
		/// </summary>
		public ParagraphText(string text, Font font, System.Windows.Media.Color textColor, TextPositionEnum textPosition)
			: this(text, font, textColor)
		{
			Style.TextPosition = textPosition;
		}
		#endregion

		#region Serialization
		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeText()
		{
			return !string.IsNullOrEmpty(_text);
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets the text of the run.
		/// </summary>
		public string Text
		{
			get { return _text == null ? string.Empty : _text; }
			set { _text = value; }
		}

		/// <summary>
		/// Gets the number of characters of the run as it is rendered.
		/// </summary>
		public override int TextLength
		{
			get { return GetRenderedText().Length; }
		}
		#endregion

		#region Internal
		/// <summary>
		/// Gets the text with the data dependent expressions evaluated (when they have been), else
		/// the text itself. Expressions that depend on the page are left for the drawing.
		/// </summary>
		internal string GetRenderedText()
		{
			object value;
			if (GetCalculatedValue(c_flgCVText, out value))
				return (string)value;
			return Text;
		}

		/// <summary>
		/// Gets the text as it is drawn in the context (a fragment of the paragraph): the remaining
		/// expressions are evaluated in that context.
		/// </summary>
		internal string GetRenderedText(IScriptContext context)
		{
			string text = GetRenderedText();
			if (context == null || context.Document == null)
				return text;
			string result;
			DependenciesEnum dependencies;
			bool hasExpressions;
			context.Document.ScriptEngine.Format(text, new ScriptContext(this, context), out result, out dependencies, out hasExpressions);
			return hasExpressions ? result : text;
		}

		/// <summary>
		/// Evaluates the expressions of the text in the context of the paragraph, keeping the
		/// result when the text has any; a result already stored (for instance loaded) is kept.
		/// </summary>
		protected override void InternalResolveCalculatedValues()
		{
			if (HasCalculatedValue(c_flgCVText) || string.IsNullOrEmpty(_text))
				return;
			IScriptContext context = GetParagraphContext();
			if (context == null || context.Document == null)
				return;
			string text;
			DependenciesEnum dependencies;
			bool hasExpressions;
			context.Document.ScriptEngine.Format(_text, new ScriptContext(this, context), out text, out dependencies, out hasExpressions);
			if (hasExpressions)
				CalculatedValues.SetPropValue(c_flgCVText, text, (dependencies & DependenciesEnum.DependsOnData) != 0);
		}

		protected override void AssignFrom(ParagraphObject source)
		{
			base.AssignFrom(source);
			ParagraphText src = source as ParagraphText;
			if (src != null)
				_text = src._text;
		}
		#endregion
	}
}
