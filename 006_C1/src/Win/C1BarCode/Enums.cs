namespace C1.Win.C1BarCode
{
	/// <summary>
	/// The direction of bars.
	/// </summary>
	internal enum BarDirectionEnum : int
	{
		/// <summary>
		/// Normal direction.
		/// </summary>
		Normal = 0,

		/// <summary>
		/// Upper direction.
		/// </summary>
		Up = 1,

		/// <summary>
		/// Down direction.
		/// </summary>
		Down = 2
	}

	//-------------------------------------------------------------------

	/// <summary>
	/// Supported barcode types.
	/// </summary>
	internal enum CodeTypeEnum : int
	{
		/// <summary>
		/// Code 39 barcode.
		/// </summary>
		Code39 = 0,

		/// <summary>
		/// Code 93 barcode.
		/// </summary>
		Code93 = 1,

		/// <summary>
		/// Code 128 barcode.
		/// </summary>
		Code128 = 2,

		/// <summary>
		/// Code Interleave 2 of 5 barcode.
		/// </summary>
		CodeI2of5 = 3,

		/// <summary>
		/// CodaBar barcode.
		/// </summary>
		Codabar = 4,

		/// <summary>
		/// PostNet barcode.
		/// </summary>
		PostNet = 5,
		
		/// <summary>
		/// EAN-13 barcode.
		/// </summary>
		Ean13 = 6,

		/// <summary>
		/// EAN-8 barcode.
		/// </summary>
		Ean8 = 7,

		/// <summary>
		/// UPC-A barcode.
		/// </summary>
		UpcA = 8,
		
	    /// <summary>
	    /// UPC-E barcode.
	    /// </summary>
	    UpcE = 9
	}
}
