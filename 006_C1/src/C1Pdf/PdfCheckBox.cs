namespace C1.C1Pdf
{
	/// <summary>
	/// Represents a check box form field.
	/// </summary>
	internal class PdfCheckBox : PdfRadioCheckBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCheckBox"/> class.
		/// </summary>
		public PdfCheckBox()
		{
		}

		#region Override Methods and helpers
		/// <summary>
		/// Its checkmark defaults to Check. Its value is a bool, shown as Yes or Off.
		/// </summary>
		internal override PdfFieldType FieldType
		{
			get { return PdfFieldType.CheckBox; }
		}
		#endregion
	}
}
