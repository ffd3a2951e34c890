namespace C1.FenleVel
{
	/// <summary>
	/// A node of the document tree that references in lengths ("parent", "prev", a name ...) are
	/// resolved against.
	/// </summary>
	internal interface IDocumentTreeNode
	{
		IDocumentTreeNode Parent { get; }
		IDocumentTreeNode Next { get; }
		IDocumentTreeNode Prev { get; }
		IDocumentTreeNode GetChildByName(string childName);
		IDocumentTreeNode GetChildById(int childId);
	}

	/// <summary>
	/// An item of an OwnedCollection that knows its owner.
	/// </summary>
	public interface IOwnedCollectionItem
	{
		object Owner { get; set; }
	}
}
