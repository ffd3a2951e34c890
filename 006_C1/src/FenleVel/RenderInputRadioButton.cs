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
	/// Represents a radio button in a document. Radio buttons with the same
	/// <see cref="GroupIndex"/> and the same parent make a group in which only one is checked.
	/// </summary>
	[C1ClassSerialization(true)]
	public class RenderInputRadioButton : RenderInputBase
	{
		internal const int c_flgChecked = c_flgMaxRenderInputBase;

		[XmlAttribute("Text")]
		private string _text;

		[XmlAttribute("GroupIndex")]
		[DefaultValue(0)]
		private int _groupIndex;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderInputRadioButton"/> class.
		/// </summary>
		public RenderInputRadioButton()
			: this((C1PrintDocument)null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderInputRadioButton"/> class.
		/// </summary>
		/// <param name="document">The document of the object.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderInputRadioButton(C1PrintDocument document)
			: base(document)
		{
		}

		/// <summary>
		/// Initializes a new radio button with the specified caption and group.
		/// </summary>
		public RenderInputRadioButton(string text, int groupIndex)
			: this((C1PrintDocument)null)
		{
			_text = text;
			_groupIndex = groupIndex;
		}
		#endregion

		#region Private
		/// <summary>
		/// Unchecks the other radio buttons of the group among the siblings of this one.
		/// </summary>
		private void UncheckGroup()
		{
			RenderObject parent = Parent;
			if (parent == null || !parent.HasChildren)
				return;
			foreach (RenderObject ro in parent.Children)
			{
				RenderInputRadioButton rb = ro as RenderInputRadioButton;
				if (rb != null && !ReferenceEquals(rb, this) && rb._groupIndex == _groupIndex)
					rb.Checked = false;
			}
		}
		#endregion

		#region Overrides
		internal override Control CreateControlInstance()
		{
			ScalableRadioButton radioButton = new ScalableRadioButton();
			radioButton.FormsStyle = Document == null ? C1PrintDocument.c_DefFormsStyle : Document.FormsStyle;
			return radioButton;
		}

		internal override void InitControl(Control control, IScriptContext context)
		{
			ScalableRadioButton radioButton = (ScalableRadioButton)control;
			radioButton.Text = Text;
			radioButton.TextAlign = GetContentAlignment(context);
			radioButton.GroupIndex = _groupIndex;
			radioButton.ReadOnly = ReadOnly;
		}

		internal override Size GetAutoSize(Font font, IScriptContext context)
		{
			return ScalableRadioButton.GetAutoSize(Text, font, GetContentAlignment(context), ContentAlignment.MiddleLeft);
		}

		/// <summary>
		/// The value of a radio button is its checked state.
		/// </summary>
		internal override object InputValue
		{
			get { return Checked; }
			set { Checked = (bool)value; }
		}

		internal override AcrofieldTypeEnum AcrofieldInfoGetFieldType(RenderInputFragment fragment)
		{
			return AcrofieldTypeEnum.RadioButton;
		}

		internal override string AcrofieldInfoGetValue(RenderInputFragment fragment)
		{
			return Checked ? bool.TrueString : bool.FalseString;
		}

		internal override string AcrofieldInfoGetOtherInfo(RenderInputFragment fragment)
		{
			return Text;
		}

		internal override int AcrofieldInfoGetGroupIndex(RenderInputFragment fragment)
		{
			return _groupIndex;
		}

		/// <summary>
		/// Copies the properties of another render object to this one, with the caption and
		/// group of a source radio button.
		/// </summary>
		public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren,
			bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderInputRadioButton src = source as RenderInputRadioButton;
			if (src != null)
			{
				_text = src._text;
				_groupIndex = src._groupIndex;
			}
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets the caption of the radio button.
		/// </summary>
		public string Text
		{
			get { return _text == null ? string.Empty : _text; }
			set { _text = value; }
		}

		/// <summary>
		/// Gets or sets the group of the radio button.
		/// </summary>
		public int GroupIndex
		{
			get { return _groupIndex; }
			set { _groupIndex = value; }
		}

		/// <summary>
		/// Gets or sets whether the radio button is checked; checking it unchecks the other radio
		/// buttons of its group.
		/// </summary>
		public bool Checked
		{
			get { return GetFlag(c_flgChecked); }
			set
			{
				if (Checked == value)
					return;
				SetFlag(c_flgChecked, value);
				if (value)
					UncheckGroup();
				OnValueChanged();
			}
		}
		#endregion
	}
}
