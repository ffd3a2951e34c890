using System;

/// <summary>
/// Displays a message indicating the obsolete class is being referenced.
/// </summary>
/// <remarks>
/// This message is displayed by the Visual Studio design time environment
/// </remarks>
[Obsolete("Replace with a C1ProductInfoAttribute.", true)]
[AttributeUsage(
	AttributeTargets.Class | AttributeTargets.Assembly, Inherited = false, AllowMultiple = true )]
internal class ObsoleteProductInfoAttribute
	: C1.Util.Licensing.C1ProductInfoAttribute

{
	// Constructors
	public ObsoleteProductInfoAttribute(
		string productId,
		string productName
		)
		: base( productId, productName ) {}
}
