namespace C1.C1Pdf
{
	/// <summary>
	/// PdfRadioButton represents mutually exclusive radio buttons in a PDF document.
	/// </summary>
	internal class PdfRadioButton : PdfRadioCheckBase
	{
		internal PdfAcrofield _af;

		/// <summary>
		/// Its checkmark defaults to Circle, which makes IsRadio true.
		/// </summary>
		public PdfRadioButton()
		{ }

		#region Override methods and helpers
		internal override PdfFieldType FieldType
		{
			get { return PdfFieldType.RadioButton; }
		}
		#endregion
	}
}
