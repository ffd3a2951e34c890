/*
 * Serialization contracts hidden from the editor by EditorBrowsable(Never): a type serialization
 * mode, a format version provider, and the parent-link and after-load hooks of a serializable
 * object.
 */
using System.ComponentModel;

namespace C1.FenleVel.Serialization
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum C1TypeSerializationEnum
	{
		/// <summary>
		/// None is 0, so an unset field of this type reads as None.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		None,
		[EditorBrowsable(EditorBrowsableState.Never)]
		Default,
		[EditorBrowsable(EditorBrowsableState.Never)]
		Content,
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IC1FormatVersionProvider
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		C1FormatVersion GetFormatVersion();
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IC1SerializableObject
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		void SetParent(object parent);
		[EditorBrowsable(EditorBrowsableState.Never)]
		void AfterDeserialization();
	}
}
