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
	/// Represents a push button in a document. What the button does is set by its
	/// <see cref="RenderInputBase.InputActions"/>.
	/// </summary>
	[C1ClassSerialization(true)]
	public class RenderInputButton : RenderInputBase
	{
		internal const int c_flgAcceptButton = c_flgMaxRenderInputBase;

		[XmlAttribute("Text")]
		private string _text;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderInputButton"/> class.
		/// </summary>
		public RenderInputButton()
			: this((C1PrintDocument)null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderInputButton"/> class.
		/// </summary>
		/// <param name="document">The document of the object.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderInputButton(C1PrintDocument document)
			: base(document)
		{
		}

		/// <summary>
		/// Initializes a new button with the specified text.
		/// </summary>
		public RenderInputButton(string text)
			: this((C1PrintDocument)null)
		{
			_text = text;
		}
		#endregion

		#region Overrides
		internal override Control CreateControlInstance()
		{
			ScalableButton button = new ScalableButton();
			button.FormsStyle = Document == null ? C1PrintDocument.c_DefFormsStyle : Document.FormsStyle;
			return button;
		}

		internal override void InitControl(Control control, IScriptContext context)
		{
			ScalableButton button = (ScalableButton)control;
			button.Text = Text;
			button.TextAlign = GetContentAlignment(context);
			button.Enabled = !ReadOnly;
		}

		internal override Size GetAutoSize(Font font, IScriptContext context)
		{
			return ScalableButton.GetAutoSize(Text, font);
		}

		/// <summary>
		/// The value of a button is its text.
		/// </summary>
		internal override object InputValue
		{
			get { return Text; }
			set { Text = value as string; }
		}

		internal override AcrofieldTypeEnum AcrofieldInfoGetFieldType(RenderInputFragment fragment)
		{
			return AcrofieldTypeEnum.Button;
		}

		internal override string AcrofieldInfoGetValue(RenderInputFragment fragment)
		{
			return Text;
		}

		/// <summary>
		/// Copies the properties of another render object to this one, with the text of a
		/// source button.
		/// </summary>
		public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren,
			bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderInputButton src = source as RenderInputButton;
			if (src != null)
				_text = src._text;
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets the text of the button.
		/// </summary>
		public string Text
		{
			get { return _text == null ? string.Empty : _text; }
			set
			{
				if (_text == value)
					return;
				_text = value;
				OnValueChanged();
			}
		}

		/// <summary>
		/// Gets or sets whether the button is the accept button of its page: the button that is
		/// clicked when the user presses Enter.
		/// </summary>
		public bool AcceptButton
		{
			get { return GetFlag(c_flgAcceptButton); }
			set { SetFlag(c_flgAcceptButton, value); }
		}
		#endregion
	}
}
