/*
 * Keeps the checked state as a bool in the inherited value and default fields and shows it as
 * "Yes" or "Off". A Default checkmark resolves to Circle for radio buttons and to Check for check
 * boxes.
 */
using System;

namespace C1.C1Pdf
{
	internal abstract class PdfRadioCheckBase : PdfFieldBase
	{
		CheckmarkType _type;
		/// <summary>
		/// Gets or sets the type of checkmark to be displayed when a check box field is checked.
		/// </summary>
		public CheckmarkType CheckmarkType
		{
			get
			{
				if (_type == CheckmarkType.Default)
				{
					if (this is PdfRadioButton)
						return CheckmarkType.Circle;
					if (this is PdfCheckBox)
						return CheckmarkType.Check;
				}
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		public bool Checked
		{
			get
			{
				return _value is bool && (bool)_value;
			}
			set
			{
				_value = value;
			}
		}

		public override string Text
		{
			get
			{
				return _value is bool && ((bool)_value) ? "Yes" : "Off";
			}
			set
			{
				// Only exact "Yes" or "True" checks the field; null and any other string uncheck
				// it.
				_value = (value != null && (value.Equals("Yes") || value.Equals(bool.TrueString)));
			}
		}

		public override string DefaultText
		{
			get
			{
				return _defaultValue is bool && ((bool)_defaultValue) ? "Yes" : "Off";
			}
			set
			{
				_defaultValue = (value != null && (value.Equals("Yes") || value.Equals(bool.TrueString)));
			}
		}
	}
}
