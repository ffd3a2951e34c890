namespace C1.FenleVel
{
	/// <summary>
	/// Defines interface of an <see cref="OwnedCollection"/> owner object.
	/// </summary>
#if !EXPOSE_COLLECTIONS
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
#endif
	public interface ICollectionOwner
	{
		/// <summary>
		/// Notifies the owner that it was added to collection.
		/// </summary>
		/// <param name="owner">The <see cref="OwnedCollection"/>, which the owner was added to.</param>
		void InitFromOwner(OwnedCollection owner);

		/// <summary>
		/// Notifies the owner that it was removed from collection.
		/// </summary>
		/// <param name="owner">The <see cref="OwnedCollection"/>, which the owner was removed from.</param>
		void ResetFromOwner(OwnedCollection owner);
	}
}
