using System.Drawing;

namespace C1.C1Pdf
{
	/// <summary>
	/// Spell check is on unless DoNotSpellCheck is set, so the setter stores the inverse of the
	/// value.
	/// </summary>
	internal abstract class PdfTextFieldBase : PdfFieldBase
	{
		public bool IsSpellCheck
		{
			get { return (_options & PdfAcrofieldFlags.DoNotSpellCheck) == 0; }
			set
			{
				if (!value)
					_options |= PdfAcrofieldFlags.DoNotSpellCheck;
				else
					_options &= ~(PdfAcrofieldFlags.DoNotSpellCheck);
			}
		}
	}
	/// <summary>
	/// Represents a text box form field.
	/// </summary>
	internal class PdfTextBox : PdfTextFieldBase
	{
		internal StringAlignment _alignment;
		int _maxLength;
		/// <summary>
		/// Inialize a new instance of the <see cref="PdfTextBox"/> class.
		/// </summary>
		public PdfTextBox()
		{
			// Text starts at the near edge.
			_alignment = StringAlignment.Near;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the text box is a multi-line text box.
		/// </summary>
		public bool IsMultiline
		{
			get { return (_options & PdfAcrofieldFlags.Multiline) != 0; }
			set
			{
				if (value)
					_options |= PdfAcrofieldFlags.Multiline;
				else
					_options &= ~(PdfAcrofieldFlags.Multiline);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the text box is for storing passwords.
		/// </summary>
		public bool IsPassword
		{
			get { return (_options & PdfAcrofieldFlags.Password) != 0; }
			set
			{
				if (value)
					_options |= PdfAcrofieldFlags.Password;
				else
					_options &= ~(PdfAcrofieldFlags.Password);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the text box is for entering system file names.
		/// </summary>
		public bool IsFileSelect
		{
			get { return (_options & PdfAcrofieldFlags.FileSelect) != 0; }
			set
			{
				if (value)
					_options |= PdfAcrofieldFlags.FileSelect;
				else
					_options &= ~(PdfAcrofieldFlags.FileSelect);
			}
		}

		/// <summary>
		/// Specifies whether the text box scrolls text that does not fit.
		/// </summary>
		public bool IsScroll
		{
			// Scrolling is stored inverted as DoNotScroll, so a new text box scrolls.
			get { return (_options & PdfAcrofieldFlags.DoNotScroll) == 0; }
			set
			{
				if (!value)
					_options |= PdfAcrofieldFlags.DoNotScroll;
				else
					_options &= ~(PdfAcrofieldFlags.DoNotScroll);
			}
		}

		/// <summary>
		/// Specifies alignment type for the text inside the text box.
		/// </summary>
		public StringAlignment Alignment
		{
			get
			{
				return _alignment;
			}
			set
			{
				_alignment = value;
			}
		}

		/// <summary>
		/// Sets the maximum number of characters the text block can hold.
		/// </summary>
		public int MaxLength
		{
			get
			{
				return _maxLength;
			}
			set
			{
				_maxLength = value;
			}
		}


		#region Override Methods and helpers
		internal override PdfFieldType FieldType
		{
			get { return PdfFieldType.Text; }
		}


		#endregion
	}
}
