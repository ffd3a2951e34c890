using System;
using System.Collections;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a collection of anchors.
	/// </summary>
	public class C1AnchorCollection : CollectionBase
	{
		/// <summary>
		/// Adds specified anchor to the collection.
		/// </summary>
		public int Add(C1Anchor anchor)
		{
			// Writing through InnerList bypasses the OnInsert, OnSet and OnRemove hooks of
			// CollectionBase.
			InnerList.Add(anchor);
			// The appended anchor is always last, so its index is Count - 1.
			return InnerList.Count - 1;
		}

		/// <summary>
		/// Inserts a specified anchor into the collection.
		/// </summary>
		/// <param name="index">The zero-based index location where anchor is inserted.</param>
		/// <param name="anchor">The anchor to insert.</param>
		public void Insert(int index, C1Anchor anchor)
		{
			InnerList.Insert(index, anchor);
		}

		/// <summary>
		/// Removes the first occurrence of a specified anchor from the collection.
		/// </summary>
		public void Remove(C1Anchor anchor)
		{
			InnerList.Remove(anchor);
		}

		/// <summary>
		/// Finds the index of the item in the collection with the given object.
		/// </summary>
		/// <param name="anchor">The anchor to locate in the collection.</param>
		/// <returns>The zero-based index of the anchor in the collection, if found; otherwise, -1.</returns>
		public int IndexOf(C1Anchor anchor)
		{
			return InnerList.IndexOf(anchor);
		}

		/// <summary>
		/// Returns an anchor, found by specified name.
		/// </summary>
		/// <param name="anchorName">Anchor name.</param>
		/// <returns>Anchor by given name, or null.</returns>
		public C1Anchor FindByName(string anchorName)
		{
			// find necessary anchor
			foreach (C1Anchor anchor in this)
			{
				// Returns the first match when names repeat; because Name turns null into an empty
				// string, a null argument never matches, while "" matches every unnamed anchor.
				if (anchor.Name == anchorName)
					return anchor;
			}
			return null;
		}

		/// <summary>
		/// Gets an anchor at the specified position in the collection.
		/// </summary>
		public C1Anchor this[int index]
		{
			get
			{
				return (C1Anchor)(InnerList[index]);
			}
			set
			{
				InnerList[index] = value;
			}
		}
	}
}
