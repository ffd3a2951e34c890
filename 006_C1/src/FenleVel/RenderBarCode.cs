using System;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a barcode in a <see cref="C1PrintDocument"/>. The barcode image is made by the
	/// barcode control from <see cref="Text"/> (which can contain script expressions), the
	/// <see cref="BarCodeType"/> and the <see cref="BarDirection"/>.
	/// </summary>
	[C1ClassSerialization(true)]
	public class RenderBarCode : RenderObject
	{
		/// <summary>
		/// Index of the calculated text in the calculated values; the fragment reads the same
		/// index.
		/// </summary>
		internal const int c_flgCVText = 0;

		internal const int c_flgShowText = 0x10;

		internal const C1.TalleRen.BarCodeEnum c_DefBarCodeType = C1.TalleRen.BarCodeEnum.Code39;

		[XmlAttribute("Text")]
		private string _text;

		[XmlAttribute("BarCodeType")]
		[DefaultValue(C1.TalleRen.BarCodeEnum.Code39)]
		private C1.TalleRen.BarCodeEnum _barCodeType = c_DefBarCodeType;

		[XmlAttribute("BarDirection")]
		[DefaultValue(C1.TalleRen.TextDirectionEnum.Normal)]
		private C1.TalleRen.TextDirectionEnum _barDirection;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderBarCode"/> class.
		/// </summary>
		public RenderBarCode()
			: this(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderBarCode"/> class.
		/// </summary>
		/// <param name="document">The document of the object.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderBarCode(C1PrintDocument document)
			: base(document)
		{
		}
		#endregion

		#region Serialization
		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeText()
		{
			return !string.IsNullOrEmpty(_text);
		}
		#endregion

		#region Overrides
		internal override RenderFragment InternalBuildFragment()
		{
			RenderBarCodeFragment fragment = new RenderBarCodeFragment(this);
			BuildMainFragmentProcessChildren(fragment);
			return fragment;
		}

		/// <summary>
		/// Runs the script expressions of <see cref="Text"/>; text with expressions is stored as a
		/// calculated value, which the fragment encodes instead of the literal text.
		/// </summary>
		protected override void InternalResolveCalculatedValues()
		{
			if (HasCalculatedValue(c_flgCVText) || string.IsNullOrEmpty(_text))
				return;
			string text;
			Scripting.DependenciesEnum dependencies;
			bool hasExpressions;
			Document.ScriptEngine.Format(_text, Original == null ? this : Original, out text, out dependencies, out hasExpressions);
			if (hasExpressions)
				SetCalculatedValue(c_flgCVText, text, (dependencies & Scripting.DependenciesEnum.DependsOnData) != 0);
		}

		/// <summary>
		/// Copies the properties of another render object to this one, with the barcode settings
		/// of a source barcode.
		/// </summary>
		public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren,
			bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderBarCode src = source as RenderBarCode;
			if (src != null)
			{
				_text = src._text;
				_barCodeType = src._barCodeType;
				_barDirection = src._barDirection;
			}
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets the text to encode; it can contain script expressions.
		/// </summary>
		public string Text
		{
			get { return _text == null ? string.Empty : _text; }
			set { _text = value; }
		}

		/// <summary>
		/// Gets or sets the type of the barcode. <see cref="C1.TalleRen.BarCodeEnum.None"/> can't be set.
		/// </summary>
		public C1.TalleRen.BarCodeEnum BarCodeType
		{
			get { return _barCodeType; }
			set
			{
				if (value == C1.TalleRen.BarCodeEnum.None)
					throw new ArgumentException(Strings.RenderObject.Errors.InvalidBarCodeNone);
				_barCodeType = value;
			}
		}

		/// <summary>
		/// Gets or sets the direction of the bars.
		/// </summary>
		public C1.TalleRen.TextDirectionEnum BarDirection
		{
			get { return _barDirection; }
			set { _barDirection = value; }
		}

		/// <summary>
		/// Gets or sets whether the encoded text is shown under the bars.
		/// </summary>
		public bool ShowText
		{
			get { return GetFlag(c_flgShowText); }
			set { SetFlag(c_flgShowText, value); }
		}
		#endregion
	}
}
