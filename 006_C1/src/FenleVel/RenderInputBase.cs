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
	/// The base class of the input controls of a document (buttons, check boxes, radio buttons,
	/// text boxes and combo boxes). In a preview the object is shown as a live control drawn
	/// by the painter of the document's <see cref="C1PrintDocument.FormsStyle"/>; on export it
	/// becomes a form field. Input objects can't be split between pages or columns.
	/// </summary>
	[C1ClassSerialization(true)]
	public abstract class RenderInputBase : RenderObject
	{
		/// <summary>
		/// Kind of form field an input object becomes; the values are written into the page
		/// metafile and read back by the PDF exporter.
		/// </summary>
		internal enum AcrofieldTypeEnum
		{
			Button,
			CheckBox,
			RadioButton,
			TextBox,
			Image,
			ComboBox,
		}

		/// <summary>
		/// Form field flags, with the bit values of PDF field flags.
		/// </summary>
		[Flags]
		internal enum AcrofieldFlagsEnum
		{
			None = 0,
			ReadOnly = 0x0001,
			Multiline = 0x1000,
			Password = 0x2000,
		}

		internal const int c_flgReadOnly = 0x10;
		internal const int c_flgMaxRenderInputBase = 0x20;

		[XmlAttribute("ToolTip")]
		private string _toolTip;

		[XmlElement("InputActions")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1CollectionSerialization(false, true)]
		private InputActionCollection _inputActions;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the input object.
		/// </summary>
		protected RenderInputBase()
			: this(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the input object.
		/// </summary>
		/// <param name="document">The document of the object.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected RenderInputBase(C1PrintDocument document)
			: base(document)
		{
		}
		#endregion

		#region Serialization
		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeInputActions()
		{
			return HasInputActions;
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Input objects can't be split: only <see cref="SplitBehaviorEnum.Never"/> is accepted.
		/// </summary>
		protected override void SetSplitVertBehavior(SplitBehaviorEnum value)
		{
			if (value != SplitBehaviorEnum.Never)
				throw new ArgumentException(Strings.RenderInputBase.Errors.SplittingNotSupported);
			base.SetSplitVertBehavior(value);
		}

		/// <summary>
		/// Input objects can't be split: only <see cref="SplitBehaviorEnum.Never"/> is accepted.
		/// </summary>
		protected override void SetSplitHorzBehavior(SplitBehaviorEnum value)
		{
			if (value != SplitBehaviorEnum.Never)
				throw new ArgumentException(Strings.RenderInputBase.Errors.SplittingNotSupported);
			base.SetSplitHorzBehavior(value);
		}

		internal override RenderFragment InternalBuildFragment()
		{
			RenderInputFragment fragment = new RenderInputFragment(this);
			BuildMainFragmentProcessChildren(fragment);
			return fragment;
		}

		/// <summary>
		/// Copies the properties of another render object to this one, with the tool tip and
		/// the input actions of a source input object.
		/// </summary>
		public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren,
			bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderInputBase src = source as RenderInputBase;
			if (src != null)
			{
				_toolTip = src._toolTip;
				if (src.HasInputActions)
				{
					InputActions.Clear();
					foreach (InputAction action in src._inputActions)
						InputActions.Add(new InputAction(action.UserAction, action.ActionHandler));
				}
				else
					_inputActions = null;
			}
		}
		#endregion

		#region Abstract and virtual members of the input objects
		/// <summary>
		/// Creates the WinForms control that shows the object.
		/// </summary>
		internal abstract Control CreateControlInstance();

		/// <summary>
		/// Sets the control up to show this object (text, value, alignment...).
		/// </summary>
		internal abstract void InitControl(Control control, IScriptContext context);

		/// <summary>
		/// Gets the size in screen pixels the control needs for its content.
		/// </summary>
		internal abstract Size GetAutoSize(Font font, IScriptContext context);

		/// <summary>
		/// Gets or sets the value of the object as the control reports it.
		/// </summary>
		internal abstract object InputValue { get; set; }

		/// <summary>
		/// Gets the kind of form field the object becomes.
		/// </summary>
		internal abstract AcrofieldTypeEnum AcrofieldInfoGetFieldType(RenderInputFragment fragment);

		/// <summary>
		/// Gets the value of the form field as text.
		/// </summary>
		internal abstract string AcrofieldInfoGetValue(RenderInputFragment fragment);

		/// <summary>
		/// Gets the flags of the form field; by default only the read-only flag.
		/// </summary>
		internal virtual AcrofieldFlagsEnum AcrofieldInfoGetFlags(RenderInputFragment fragment)
		{
			return ReadOnly ? AcrofieldFlagsEnum.ReadOnly : AcrofieldFlagsEnum.None;
		}

		/// <summary>
		/// Gets the extra text of the form field: the caption of a check box or radio button,
		/// the items of a combo box; by default none.
		/// </summary>
		internal virtual string AcrofieldInfoGetOtherInfo(RenderInputFragment fragment)
		{
			return string.Empty;
		}

		/// <summary>
		/// Gets the radio button group of the form field; -1 for fields that are not radio buttons.
		/// </summary>
		internal virtual int AcrofieldInfoGetGroupIndex(RenderInputFragment fragment)
		{
			return -1;
		}

		/// <summary>
		/// Gets the alignment of the value in the form field: 0 left, 1 centered, 2 right.
		/// </summary>
		internal int AcrofieldInfoGetValueAlignment(RenderInputFragment fragment)
		{
			switch (Style.GetTextAlignHorz(fragment))
			{
				case AlignHorzEnum.Center:
					return 1;
				case AlignHorzEnum.Right:
					return 2;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Returns true for controls that paint themselves for WM_PRINT only inside a parent
		/// window: those made of several windows (a frame with an edit box).
		/// </summary>
		internal virtual bool IsControlNeededParentForWmPrint()
		{
			return false;
		}
		#endregion

		#region Internal
		/// <summary>
		/// Gets the content alignment matching the text alignment of the style.
		/// </summary>
		internal ContentAlignment GetContentAlignment(IScriptContext context)
		{
			AlignHorzEnum horz = Style.GetTextAlignHorz(context);
			AlignVertEnum vert = Style.GetTextAlignVert(context);
			int row = vert == AlignVertEnum.Bottom ? 2 : (vert == AlignVertEnum.Center ? 1 : 0);
			int col = horz == AlignHorzEnum.Right ? 2 : (horz == AlignHorzEnum.Center ? 1 : 0);
			ContentAlignment[] alignments =
			{
				ContentAlignment.TopLeft, ContentAlignment.TopCenter, ContentAlignment.TopRight,
				ContentAlignment.MiddleLeft, ContentAlignment.MiddleCenter, ContentAlignment.MiddleRight,
				ContentAlignment.BottomLeft, ContentAlignment.BottomCenter, ContentAlignment.BottomRight,
			};
			return alignments[row * 3 + col];
		}

		/// <summary>
		/// Creates the control showing the object for the fragment: colors from the style, the
		/// document's forms style, the object's settings and value. When the user changes the
		/// value in the control, the value of the object changes too.
		/// </summary>
		internal Control CreateControl(RenderInputFragment fragment)
		{
			Control control = CreateControlInstance();
			System.Windows.Media.Color backColor = Style.GetBackColor(fragment);
			if (!GraphicsUtils.IsColorEmpty(backColor) && backColor.A == 255)
				control.BackColor = Utils.FromWpfColor(backColor);
			System.Windows.Media.Color textColor = Style.GetTextColor(fragment);
			if (!GraphicsUtils.IsColorEmpty(textColor))
				control.ForeColor = Utils.FromWpfColor(textColor);
			InitControl(control, fragment);
			IValueProvider valueProvider = control as IValueProvider;
			if (valueProvider != null)
			{
				valueProvider.Value = InputValue;
				valueProvider.ValueChanged += delegate(object sender, EventArgs e) { InputValue = valueProvider.Value; };
			}
			return control;
		}

		/// <summary>
		/// Gets the size in screen pixels the control needs, with the font of the style.
		/// </summary>
		internal void GetAutoSize(RenderInputFragment fragment, ref int widthPx, ref int heightPx)
		{
			using (Style.FontRef font = Style.GetFont(fragment))
			{
				Size size = GetAutoSize(font.Font, fragment);
				widthPx = size.Width;
				heightPx = size.Height;
			}
		}

		/// <summary>
		/// Tells the document that the value of the object has changed.
		/// </summary>
		protected void OnValueChanged()
		{
			if (Document != null)
				Document.OnInputValueChanged(this);
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets the text of the tool tip of the control.
		/// </summary>
		public string ToolTip
		{
			get { return _toolTip == null ? string.Empty : _toolTip; }
			set { _toolTip = value; }
		}

		/// <summary>
		/// Gets or sets whether the user can't change the value of the control.
		/// </summary>
		public bool ReadOnly
		{
			get { return GetFlag(c_flgReadOnly); }
			set { SetFlag(c_flgReadOnly, value); }
		}

		/// <summary>
		/// Gets the actions run when the user acts on the control.
		/// </summary>
		public InputActionCollection InputActions
		{
			get
			{
				if (_inputActions == null)
					_inputActions = new InputActionCollection((ICollectionOwner)this);
				return _inputActions;
			}
		}

		/// <summary>
		/// Gets whether the object has input actions.
		/// </summary>
		public bool HasInputActions
		{
			get { return _inputActions != null && _inputActions.Count > 0; }
		}
		#endregion
	}
}
