using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using C1.FenleVel.Scripting;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a combo box in a document: a text box with a drop down list of items.
	/// </summary>
	[C1ClassSerialization(true)]
	public class RenderInputComboBox : RenderInputBase
	{
		/// <summary>
		/// Separates the items in the form field information.
		/// </summary>
		private const char c_ItemDelimiter = '\x01';

		internal const int c_flgEditable = c_flgMaxRenderInputBase;

		[XmlAttribute("Text")]
		private string _text;

		[XmlElement("Items")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[C1CollectionSerialization(false, true)]
		private RenderInputComboBoxItemCollection _items;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderInputComboBox"/> class.
		/// </summary>
		public RenderInputComboBox()
			: this(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderInputComboBox"/> class.
		/// </summary>
		/// <param name="document">The document of the object.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderInputComboBox(C1PrintDocument document)
			: base(document)
		{
		}
		#endregion

		#region Serialization
		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeItems()
		{
			return HasItems;
		}
		#endregion

		#region Overrides
		/// <summary>
		/// A combo box can be typed into unless it is read-only, by default.
		/// </summary>
		protected override int GetDefaultFlags()
		{
			return base.GetDefaultFlags() | c_flgEditable;
		}

		internal override Control CreateControlInstance()
		{
			ScalableComboBox comboBox = new ScalableComboBox();
			comboBox.FormsStyle = Document == null ? C1PrintDocument.c_DefFormsStyle : Document.FormsStyle;
			return comboBox;
		}

		internal override void InitControl(Control control, IScriptContext context)
		{
			ScalableComboBox comboBox = (ScalableComboBox)control;
			comboBox.DropDownStyle = Editable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
			if (HasItems)
			{
				foreach (RenderInputComboBoxItem item in _items)
					comboBox.Items.Add(item.Text);
			}
			int index = IndexOfItemText(Text);
			if (index >= 0)
				comboBox.SelectedIndex = index;
			comboBox.Text = Text;
			comboBox.ReadOnly = ReadOnly;
		}

		internal override Size GetAutoSize(Font font, IScriptContext context)
		{
			// Wide enough for the longest of the text and the items.
			string longest = Text;
			if (HasItems)
			{
				foreach (RenderInputComboBoxItem item in _items)
				{
					if (item.Text.Length > longest.Length)
						longest = item.Text;
				}
			}
			return ScalableComboBox.GetAutoSize(longest, font);
		}

		/// <summary>
		/// The combo box is a frame with an edit window inside, which paints only in a parent.
		/// </summary>
		internal override bool IsControlNeededParentForWmPrint()
		{
			return true;
		}

		/// <summary>
		/// The value of a combo box is its text.
		/// </summary>
		internal override object InputValue
		{
			get { return Text; }
			set { Text = value as string; }
		}

		internal override AcrofieldTypeEnum AcrofieldInfoGetFieldType(RenderInputFragment fragment)
		{
			return AcrofieldTypeEnum.ComboBox;
		}

		internal override string AcrofieldInfoGetValue(RenderInputFragment fragment)
		{
			return Text;
		}

		/// <summary>
		/// The items, each followed by the item delimiter.
		/// </summary>
		internal override string AcrofieldInfoGetOtherInfo(RenderInputFragment fragment)
		{
			if (!HasItems)
				return string.Empty;
			StringBuilder sb = new StringBuilder();
			foreach (RenderInputComboBoxItem item in _items)
			{
				sb.Append(item.Text);
				sb.Append(c_ItemDelimiter);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Copies the properties of another render object to this one, with the text and items
		/// of a source combo box.
		/// </summary>
		public override void AssignFrom(RenderObject source, bool assignDataBinding, bool assignChildren,
			bool assignAnchors, bool assignHyperlink, bool assignName, bool assignStyle)
		{
			base.AssignFrom(source, assignDataBinding, assignChildren, assignAnchors, assignHyperlink, assignName, assignStyle);
			RenderInputComboBox src = source as RenderInputComboBox;
			if (src != null)
			{
				_text = src._text;
				if (src.HasItems)
					Items.AssignFrom(src._items);
				else
					_items = null;
			}
		}
		#endregion

		#region Private
		private int IndexOfItemText(string text)
		{
			if (!HasItems)
				return -1;
			for (int i = 0; i < _items.Count; i++)
			{
				if (_items[i].Text == text)
					return i;
			}
			return -1;
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets the text of the combo box.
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
		/// Gets the items of the drop down list.
		/// </summary>
		public RenderInputComboBoxItemCollection Items
		{
			get
			{
				if (_items == null)
					_items = new RenderInputComboBoxItemCollection((ICollectionOwner)this);
				return _items;
			}
		}

		/// <summary>
		/// Gets whether the combo box has items.
		/// </summary>
		public bool HasItems
		{
			get { return _items != null && _items.Count > 0; }
		}

		/// <summary>
		/// Gets or sets the index of the item whose text is the text of the combo box; -1 when
		/// the text is none of the items. Setting an index sets the text.
		/// </summary>
		public int SelectedIndex
		{
			get { return IndexOfItemText(Text); }
			set
			{
				if (value < -1 || value >= (HasItems ? _items.Count : 0))
					throw new ArgumentOutOfRangeException("value");
				Text = value == -1 ? string.Empty : _items[value].Text;
			}
		}

		/// <summary>
		/// Gets or sets whether any text can be typed in; otherwise only an item can be chosen.
		/// </summary>
		public bool Editable
		{
			get { return GetFlag(c_flgEditable); }
			set { SetFlag(c_flgEditable, value); }
		}
		#endregion
	}
}
