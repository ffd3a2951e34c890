/*
 * Presents the named collection base as a list of Tag items, passing add, remove and name lookup
 * to its internal helpers.
 */
using System.Xml.Serialization;

namespace C1.FenleVel
{
	#region TagCollection

	public class TagCollection : NamedCollection
	{
		public TagCollection(ICollectionOwner owner)
			: base(owner)
		{
		}

		public int Add(Tag tag)
		{
			return AddInt(tag);
		}

		public void Remove(Tag tag)
		{
			RemoveInt(tag);
		}

		public int IndexByName(string name)
		{
			return IndexOfName(name);
		}

		public Tag this[int index]
		{
			get { return (Tag)InnerList[index]; }
			set { InnerList[index] = value; }
		}

		public Tag this[string tagName]
		{
			get
			{
				int index = IndexOfName(tagName);
				// A missing name makes IndexOfName return -1, so this indexer returns null instead
				// of throwing.
				return index != -1 ? this[index] : null;
			}
		}
	}

	#endregion
}
