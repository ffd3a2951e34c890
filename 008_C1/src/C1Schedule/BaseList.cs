using System;
using System.Text;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents class for strong-typed collection of specified objects.
	/// </summary>
	/// <typeparam name="T">The type of items in a collection.</typeparam>
    public class BaseList<T> : C1ObservableCollection<T>
        where T : BasePersistableObject
    {
        private BaseCollection<T> _ownerCollection;

		/// <summary>
		/// The owner decides which items may be added. InsertItem and SetItem use it without a null
		/// check, while LoadByKeys skips loading when it is null.
		/// </summary>
		internal BaseList(BaseCollection<T> ownerCollection)
        {
            _ownerCollection = ownerCollection;
        }
        /// <summary>
        /// Items are re-added through InsertItem, so only those still in the shared owner are
        /// copied.
        /// </summary>
        internal BaseList(BaseList<T> baseList)
        {
            _ownerCollection = baseList._ownerCollection;
            foreach (T item in baseList)
                this.Add(item);
        }
        /// <summary>
        /// Resolves Guid keys first, then pseudo indexes, where -1 means no entry. Keys not found
        /// are skipped, and InsertItem drops duplicates.
        /// </summary>
        internal void LoadByKeys(Guid[] ids, int[] indexes)
        {
            if (_ownerCollection != null)
            {
                foreach (Guid id in ids)
                {
                    if (_ownerCollection.Contains(id))
                    {
                        this.Add(_ownerCollection[id]);
                    }
                }

                foreach (int index in indexes)
                {
                    if (index != -1)
                    {
                        T owner = _ownerCollection.GetFromCollectionByIndex(index);
                        if (owner != null)
                        {
                            this.Add(owner);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null and empty lists compare equal, and order is ignored. Count plus Contains gives set
        /// equality because InsertItem keeps items unique.
        /// </summary>
        internal static bool ContentEquals(BaseList<T> left, BaseList<T> right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if (left == null || left.Count == 0)
            {
                if (right == null || right.Count == 0)
                    return true;
                else
                    return false;
            }
            else
            {
                if (right == null || right.Count == 0)
                    return false;
                if (left.Count != right.Count)
                    return false;
                else
                {
                    foreach (T t in left)
                    {
                        if (!right.Contains(t))
                            return false;
                    }

                    return true;
                }
            }
        }
		#region Protected methods

		/// <summary>
		/// Inserts new item to the collection at <paramref name="index"/> position.
		/// </summary>
		/// <param name="index">The position index in collection.</param>
		/// <param name="item">Item of type <typeparamref name="T"/> to be inserted.</param>
		protected override void InsertItem(int index, T item)
		{
			// Items not in the owner, or already present, are ignored silently, so Add can leave
			// Count unchanged.
			if (this._ownerCollection.Contains(item) && 
				!base.Contains(item))
				base.InsertItem(index, item);
		}
		/// <summary>
		/// Replaces item in the collection at <paramref name="index"/> position with <paramref name="item"/>.
		/// </summary>
		/// <param name="index">The position index in collection.</param>
		/// <param name="item">Item of type <typeparamref name="T"/> to be placed instead of item at <paramref name="index"/> position.</param>
		protected override void SetItem(int index, T item)
		{
			// Only ownership is checked on replacement.
			if(this._ownerCollection.Contains(item))
				base.SetItem(index, item);
		}
        #endregion

		/// <summary>
		/// Returns a <see cref="string"/> that represents the current <see cref="BaseList{T}"/>, 
		/// like "2424da1a-d526-489e-81eb-f86e3da18123; 424242a-d526-489e-81eb-f86e3da1833".
		/// </summary>
		/// <returns>A <see cref="string"/> that represents the current <see cref="BaseList{T}"/>.</returns>
		public override string ToString()
		{
			// Every item is followed by "; ", including the last. An empty list gives an empty
			// string.
			StringBuilder sb = new StringBuilder();
			foreach (T t in this.Items)
				sb.Append(t.ToString() + "; ");
			return sb.ToString();
		}

        /// <summary>
        /// Gets the owner of the collection.
        /// </summary>
        protected BaseCollection<T> Owner 
        {
            get { return _ownerCollection; }
        }
    }
}
