using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using C1.FenleVel.Forms;
using C1.FenleVel.Scripting;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// The look of the mark of a check box.
	/// </summary>
	public enum CheckMarkStyleEnum
	{
		/// <summary>A square box with a check mark.</summary>
		CheckBox,
		/// <summary>A round mark, like a radio button.</summary>
		RadioButton,
	}

	/// <summary>
	/// Represents a check box in a document.
	/// </summary>
	[C1ClassSerialization(true)]
	public class RenderInputCheckBox : RenderInputBase
	{
		internal const int c_flgChecked = c_flgMaxRenderInputBase;

		[XmlAttribute("Text")]
		private string _text;

		[XmlAttribute("CheckMarkStyle")]
		[DefaultValue(CheckMarkStyleEnum.CheckBox)]
		private CheckMarkStyleEnum _checkMarkStyle;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderInputCheckBox"/> class.
		/// </summary>
		public RenderInputCheckBox()
			: this((C1PrintDocument)null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderInputCheckBox"/> class.
		/// </summary>
		/// <param name="document">The document of the object.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderInputCheckBox(C1PrintDocument document)
			: base(document)
		{
		}

		/// <summary>
		/// Initializes a new check box with the specified caption.
		/// </summary>
		public RenderInputCheckBox(string text)
			: this((C1PrintDocument)null)
		{
			_text = text;
		}
		#endregion

		#region Overrides
		internal override Control CreateControlInstance()
		{
			ScalableCheckBox checkBox = new ScalableCheckBox();
			checkBox.FormsStyle = Document == null ? C1PrintDocument.c_DefFormsStyle : Document.FormsStyle;
			return checkBox;
		}

		internal override void InitControl(Control control, IScriptContext context)
		{
			ScalableCheckBox checkBox = (ScalableCheckBox)control;
			checkBox.Text = Text;
			checkBox.TextAlign = GetContentAlignment(context);
			checkBox.CheckMarkStyle = _checkMarkStyle;
			checkBox.ReadOnly = ReadOnly;
		}

		internal override Size GetAutoSize(Font font, IScriptContext context)
		{
			return ScalableCheckBox.GetAutoSize(Text, font, GetContentAlignment(context), ContentAlignment.MiddleLeft);
		}

		/// <summary>
		/// The value of a check box is its checked state.
		/// </summary>
		internal override object InputValue
		{
			get { return Checked; }
			set { Checked = (bool)value; }
		}

		internal override AcrofieldTypeEnum AcrofieldInfoGetFieldType(RenderInputFragment fragment)
		{
			return AcrofieldTypeEnum.CheckBox;
		}

		internal override string AcrofieldInfoGetValue(RenderInputFragment fragment)
		{
			return Checked ? bool.TrueString : bool.FalseString;
		}

		internal override string AcrofieldInfoGetOtherInfo(RenderInputFragment fragment)
		{
			return Text;
		}

		/// <summary>
		/// Copies the properties of another render object to this one, with the caption and mark
		/// style of a source check box.
		/// </summary>
		public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren,
			bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderInputCheckBox src = source as RenderInputCheckBox;
			if (src != null)
			{
				_text = src._text;
				_checkMarkStyle = src._checkMarkStyle;
			}
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets the caption of the check box.
		/// </summary>
		public string Text
		{
			get { return _text == null ? string.Empty : _text; }
			set { _text = value; }
		}

		/// <summary>
		/// Gets or sets whether the check box is checked.
		/// </summary>
		public bool Checked
		{
			get { return GetFlag(c_flgChecked); }
			set
			{
				if (Checked == value)
					return;
				SetFlag(c_flgChecked, value);
				OnValueChanged();
			}
		}

		/// <summary>
		/// Gets or sets the look of the check mark.
		/// </summary>
		public CheckMarkStyleEnum CheckMarkStyle
		{
			get { return _checkMarkStyle; }
			set { _checkMarkStyle = value; }
		}
		#endregion
	}
}
