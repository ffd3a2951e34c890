using C1.FenleVel.Scripting;

namespace C1.FenleVel
{
	/// <summary>
	/// An object that owns a Style and resolves style property values for it, taking ambient
	/// values from its ambient parent.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public interface IStyleOwner
	{
		/// <summary>Gets the style of the object.</summary>
		Style Style { get; }
		/// <summary>Gets the owner from which ambient properties are inherited, or null.</summary>
		IStyleOwner AmbientParent { get; }
		/// <summary>Gets the dictionary that holds the images and icons of the styles.</summary>
		Dictionary Dictionary { get; }
		/// <summary>Gets the fonts embedded into the document.</summary>
		EmbeddedFontCollection EmbeddedFonts { get; }
		/// <summary>Gets the value of a style property as it applies to the object.</summary>
		object GetProp(int propKey, IScriptContext context);
		/// <summary>Gets the value of an ambient style property.</summary>
		object GetAmbientPropValue(int propKey, IScriptContext context);
		/// <summary>Gets the value of a non-ambient style property.</summary>
		object GetNonAmbientPropValue(int propKey, IScriptContext context);
	}

	/// <summary>
	/// An owner of links to dictionary items.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public interface IDictionaryItemLinkOwner
	{
		/// <summary>Gets the dictionary the linked items are in.</summary>
		Dictionary Dictionary { get; }
	}
}
