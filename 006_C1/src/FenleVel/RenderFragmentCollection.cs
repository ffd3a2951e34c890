using System;
using System.ComponentModel;

namespace C1.FenleVel
{
	/// <summary>
	/// The fragments of a page, of a render object or the child fragments of a fragment.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RenderFragmentCollection : OwnedCollection
	{
		/// <summary>
		/// Initializes a new instance of the RenderFragmentCollection class; an owner that is an
		/// ICollectionOwner is told of the changes.
		/// </summary>
		internal RenderFragmentCollection(object owner)
			: base(owner)
		{
		}

		protected override Type GetItemType()
		{
			return typeof(RenderFragment);
		}

		/// <summary>
		/// Gets the fragment at index.
		/// </summary>
		public RenderFragment this[int index]
		{
			get { return (RenderFragment)InnerList[index]; }
		}

		internal int Add(RenderFragment fragment)
		{
			return AddInt(fragment);
		}

		internal void Insert(int index, RenderFragment fragment)
		{
			InsertInt(index, fragment);
		}

		internal void Remove(RenderFragment fragment)
		{
			RemoveInt(fragment);
		}

		/// <summary>
		/// Gets the first fragment of renderObject in the collection, or null.
		/// </summary>
		public RenderFragment FindByObject(RenderObject renderObject)
		{
			foreach (RenderFragment fragment in InnerList)
				if (fragment.RenderObject == renderObject)
					return fragment;
			return null;
		}

		/// <summary>
		/// Gets the first fragment whose render object has the name, or null.
		/// </summary>
		public RenderFragment FindByObjectName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			foreach (RenderFragment fragment in InnerList)
				if (fragment.RenderObject.Name == name)
					return fragment;
			return null;
		}

		/// <summary>
		/// Gets the first fragment whose render object has the id, or null.
		/// </summary>
		internal RenderFragment FindByObjectId(int id)
		{
			foreach (RenderFragment fragment in InnerList)
				if (fragment.RenderObject.Id == id)
					return fragment;
			return null;
		}

		/// <summary>
		/// Gets the fragment whose bounds contain pt, the last (topmost) one when they overlap, or null.
		/// </summary>
		public RenderFragment FindByPosition(PointD pt)
		{
			for (int i = InnerList.Count - 1; i >= 0; i--)
			{
				RenderFragment fragment = (RenderFragment)InnerList[i];
				if (fragment.Bounds.Contains(pt))
					return fragment;
			}
			return null;
		}
	}
}
