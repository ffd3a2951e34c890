using System.Windows.Controls;
using System.Windows;

namespace C1.C1Excel
{
	/// <summary>
	/// The values are written to the file; value 1 is not defined.
	/// </summary>
	internal enum AnchorType : ushort
	{
		Default = 0,
		Picture = 2,
		Comment = 3
	}

	/// <summary>
	/// Defines reference modes for A1-style reference.
	/// </summary>
	public enum ReferenceMode : short
	{
		/// <summary>
		/// The R1C1 reference mode.
		/// </summary>
		R1C1,
		/// <summary>
		/// The A1 reference mode.
		/// </summary>
		A1
	}

	/// <summary>
	/// Defines a reference type.
	/// </summary>
	public enum ReferenceType : byte
	{
		/// <summary>
		/// Absolute reference.
		/// </summary>
		Absolute,
		/// <summary>
		/// Relative reference.
		/// </summary>
		Relative
	}
}
