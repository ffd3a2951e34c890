/*
 * Base for choice fields, whose Value holds a 1-based index into Items or, failing that, a raw
 * value. Text and DefaultText convert between item strings and these indexes through
 * GetTextForValue and GetValueForText. PdfComboBox adds combo, edit and sort flags to the
 * inherited options. PdfListBox can toggle multiselect and works out a scroll offset from Text.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

namespace C1.C1Pdf
{
	internal abstract class PdfComboListBase : PdfTextFieldBase
	{
		internal Color _selectedColor;
		internal List<string> _list;
		protected PdfComboListBase()
		{
			_selectedColor = Color.FromArgb(50, 154, 255);
			_list = new List<string>();
		}

		/// <summary>
		/// Gets the collection of combo box list item objects.
		/// </summary>
		public List<String> Items
		{
			get { return _list; }
		}

		public Color SelectedColor
		{
			get { return _selectedColor; }
			internal set { _selectedColor = value; }
		}


		public override object DefaultValue
		{
			get
			{
				// With no default set, the first item (index 1) counts as the default when the
				// list has items; for an empty list the default is null.
				if (base.DefaultValue == null)
				{
					if (_list.Count > 0)
						return 1;
					else
						return null;
				}
				else
					return base.DefaultValue;
			}

			set
			{
				base.DefaultValue = value;
			}
		}

		public override string Text
		{
			get
			{
				return GetTextForValue(Value);
			}
			set
			{
				Value = GetValueForText(value);
			}
		}

		public override string DefaultText
		{
			get
			{
				return GetTextForValue(DefaultValue);
			}
			set
			{
				DefaultValue = GetValueForText(value);
			}
		}

		/// <summary>
		/// A value that parses as an int in 1..Count becomes that item; any other value is returned
		/// as its own string. For example, with {"A","B"}, 2 gives "B", while 3 or "X" come back
		/// unchanged. Null gives an empty string.
		/// </summary>
		internal string GetTextForValue(object value)
		{
			if (value == null)
				return string.Empty;
			String result = value.ToString();
			int iValue;
			if (int.TryParse(value.ToString(), out iValue) &&
				iValue > 0 && iValue <= _list.Count)
				return _list[iValue - 1];
			return result;
		}

		/// <summary>
		/// Numeric text in range is taken as an index before the items are searched. Otherwise the
		/// first matching item gives its position plus one, so "B" in {"A","B"} gives 2. Empty or
		/// unmatched text gives null.
		/// </summary>
		internal object GetValueForText(string text)
		{
			if (string.IsNullOrEmpty(text))
				return null;
			int result;
			if (int.TryParse(text, out result) &&
				result > 0 && result <= _list.Count)
				return result;
			int index = _list.IndexOf(text);
			if (index != -1)
				return index + 1;
			return null;
		}
	}

	/// <summary>
	/// Represents a combo box form field.
	/// </summary>
	internal class PdfComboBox : PdfComboListBase
	{
		/// <summary>
		/// Inialize a new instance of the <see cref="PdfComboBox"/> class.
		/// </summary>
		public PdfComboBox()
		{
			_options |= PdfAcrofieldFlags.Combo | PdfAcrofieldFlags.Edit | PdfAcrofieldFlags.Sort;
		}

		#region Override methods and helpers
		internal override PdfFieldType FieldType
		{
			get { return PdfFieldType.Combo; }
		}
		#endregion
	}

	/// <summary>
	/// Represents a list box form field.
	/// </summary>
	internal class PdfListBox : PdfComboListBase
	{
		/// <summary>
		/// Inialize a new instance of the <see cref="PdfListBox"/> class.
		/// </summary>
		public PdfListBox()
		{ }

		/// <summary>
		/// Gets or sets a value that indicates if list box is multi-selection.
		/// </summary>
		public bool IsMultiselect
		{
			get { return (_options & PdfAcrofieldFlags.Multiselect) != 0; }
			set
			{
				if (value)
					_options |= PdfAcrofieldFlags.Multiselect;
				else
					_options &= ~(PdfAcrofieldFlags.Multiselect);
			}
		}

		#region Override methods and helpers
		internal override PdfFieldType FieldType
		{
			get { return PdfFieldType.List; }
		}
		#endregion

		#region helpers
		internal int GetFirstIndex(float height)
		{
			int selectedIndex;
			float lineSpacing;
			return GetFirstIndex(height, out selectedIndex, out lineSpacing);
		}
		/// <summary>
		/// Finds how many rows to scroll so the item equal to Text fits in the given height. With
		/// lineSpacing 10 and 25 left after the border trim, a match at j=4 has topMargin 50 and
		/// gives round(2.5+0.5)=3. It gives 0 when no item matches or the match fits. selectedIndex
		/// stays -1 when nothing matches.
		/// </summary>
		internal int GetFirstIndex(float height, out int selectedIndex, out float lineSpacing)
		{
			selectedIndex = -1;
			float lineWidth = Math.Max(1, (int)BorderWidth) / 2.0f;
			lineSpacing = lineWidth + C1PdfDocument.GetLineSpacing(Font);
			lineWidth++;
			// The height loses twice the half border width plus one, on top and bottom.
			height -= 2 * lineWidth;

			for (int j = 0; j < _list.Count; j++)
			{
				string itemText = _list[j];
				if (itemText == null) itemText = string.Empty;
				bool isSelected = false;
				if (!string.IsNullOrEmpty(Text) && Text.Equals(itemText))
					isSelected = true;

				if(isSelected)
				{
					float topMargin = (j + 1) * lineSpacing;
					selectedIndex = j;

					if (height < topMargin)
						return (int)Math.Round((topMargin - height) / lineSpacing + 0.5f);
				}
			}
			return 0;
		}
		#endregion
	}
}
