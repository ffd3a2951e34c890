using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using C1.FenleVel.Scripting;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a text box in a document.
	/// </summary>
	[C1ClassSerialization(true)]
	public class RenderInputText : RenderInputBase
	{
		internal const int c_flgMultiline = c_flgMaxRenderInputBase;

		[XmlAttribute("Text")]
		private string _text;

		[XmlAttribute("PasswordChar")]
		[DefaultValue('\0')]
		private char _passwordChar;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderInputText"/> class.
		/// </summary>
		public RenderInputText()
			: this((C1PrintDocument)null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderInputText"/> class.
		/// </summary>
		/// <param name="document">The document of the object.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderInputText(C1PrintDocument document)
			: base(document)
		{
		}

		/// <summary>
		/// Initializes a new text box with the specified text.
		/// </summary>
		public RenderInputText(string text)
			: this((C1PrintDocument)null)
		{
			_text = text;
		}
		#endregion

		#region Overrides
		internal override Control CreateControlInstance()
		{
			ScalableTextBox textBox = new ScalableTextBox();
			textBox.FormsStyle = Document == null ? C1PrintDocument.c_DefFormsStyle : Document.FormsStyle;
			return textBox;
		}

		internal override void InitControl(Control control, IScriptContext context)
		{
			ScalableTextBox textBox = (ScalableTextBox)control;
			textBox.Text = Text;
			textBox.ReadOnly = ReadOnly;
			textBox.PasswordChar = _passwordChar;
			textBox.AcceptsReturn = Multiline;
		}

		internal override Size GetAutoSize(Font font, IScriptContext context)
		{
			return ScalableTextBox.GetAutoSize(Text, font);
		}

		/// <summary>
		/// The text box is a frame with an edit window inside, which paints only in a parent.
		/// </summary>
		internal override bool IsControlNeededParentForWmPrint()
		{
			return true;
		}

		/// <summary>
		/// The value of a text box is its text.
		/// </summary>
		internal override object InputValue
		{
			get { return Text; }
			set { Text = value as string; }
		}

		internal override AcrofieldTypeEnum AcrofieldInfoGetFieldType(RenderInputFragment fragment)
		{
			return AcrofieldTypeEnum.TextBox;
		}

		internal override string AcrofieldInfoGetValue(RenderInputFragment fragment)
		{
			return Text;
		}

		internal override AcrofieldFlagsEnum AcrofieldInfoGetFlags(RenderInputFragment fragment)
		{
			AcrofieldFlagsEnum flags = base.AcrofieldInfoGetFlags(fragment);
			if (Multiline)
				flags |= AcrofieldFlagsEnum.Multiline;
			if (_passwordChar != '\0')
				flags |= AcrofieldFlagsEnum.Password;
			return flags;
		}

		/// <summary>
		/// Copies the properties of another render object to this one, with the text and
		/// password character of a source text box.
		/// </summary>
		public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren,
			bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderInputText src = source as RenderInputText;
			if (src != null)
			{
				_text = src._text;
				_passwordChar = src._passwordChar;
			}
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets the text of the text box.
		/// </summary>
		public string Text
		{
			get { return _text == null ? string.Empty : _text; }
			set
			{
				if (Text == (value == null ? string.Empty : value))
					return;
				_text = value;
				OnValueChanged();
			}
		}

		/// <summary>
		/// Gets or sets the character shown instead of each character of the text; '\0' shows
		/// the text.
		/// </summary>
		public char PasswordChar
		{
			get { return _passwordChar; }
			set { _passwordChar = value; }
		}

		/// <summary>
		/// Gets or sets whether the text box accepts several lines of text.
		/// </summary>
		public bool Multiline
		{
			get { return GetFlag(c_flgMultiline); }
			set { SetFlag(c_flgMultiline, value); }
		}
		#endregion
	}
}
