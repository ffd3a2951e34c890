namespace C1.FenleVel
{
	/// <summary>
	/// Defines interface of an <see cref="OwnedCollection"/> owner object: the collection calls
	/// these before and after each change of its contents.
	/// </summary>
#if !EXPOSE_COLLECTIONS
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
#endif
	public interface ICollectionOwner
	{
		/// <summary>
		/// Called before the collection sender is cleared.
		/// </summary>
		void OnClear(object sender);

		/// <summary>
		/// Called after the collection sender is cleared.
		/// </summary>
		void OnClearComplete(object sender);

		/// <summary>
		/// Called before item is inserted into sender at index.
		/// </summary>
		void OnInsert(object sender, int index, object item);

		/// <summary>
		/// Called after item is inserted into sender at index.
		/// </summary>
		void OnInsertComplete(object sender, int index, object item);

		/// <summary>
		/// Called before item is removed from sender at index.
		/// </summary>
		void OnRemove(object sender, int index, object item);

		/// <summary>
		/// Called after item is removed from sender at index.
		/// </summary>
		void OnRemoveComplete(object sender, int index, object item);

		/// <summary>
		/// Called before the item of sender at index is replaced.
		/// </summary>
		void OnSet(object sender, int index, object oldValue, object newValue);

		/// <summary>
		/// Called after the item of sender at index is replaced.
		/// </summary>
		void OnSetComplete(object sender, int index, object oldValue, object newValue);
	}
}
