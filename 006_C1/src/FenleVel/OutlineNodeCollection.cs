using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.ComponentModel.Design.Serialization;

namespace C1.FenleVel
{
    #region ** OutlineNodeCollection

    /// <summary>
    /// The OutlineNodeCollection is collection of <see cref="OutlineNode"/> objects.
    /// </summary>
    public class OutlineNodeCollection : OwnedCollection
    {
        /// <summary>
        /// Creates an instance of OutlineNodeCollection class.
        /// </summary>
        internal OutlineNodeCollection()
        { }
        /// <summary>
        /// Creates an instance of OutlineNodeCollection class.
        /// </summary>
        /// <param name="owner">Owner (<see cref="OutlineNode"/>) object.</param>
        internal OutlineNodeCollection(ICollectionOwner owner)
            : base(owner)
        { }

        /// <summary>
        /// Gets or sets a OutlineNode object at the specified position.
        /// </summary>
        public OutlineNode this[int index]
        {
            // The base storage is untyped, so reads are cast; GetItemType below declares the type
            // stored items have.
            get { return (OutlineNode)GetByIndex(index); }
            // Writing goes through the owned-collection base rather than straight into a list.
            set { SetByIndex(index, value); }
        }

        /// <summary>
        /// Tells the base collection which item type this collection holds.
        /// </summary>
        protected override Type GetItemType()
        {
            return typeof(OutlineNode);
        }

        /// <summary>
        /// Adds a OutlineNode object to the end of the OutlineNodeCollection.
        /// </summary>
        public int Add(OutlineNode node)
        {
            // The returned value is passed on unchanged from the base AddInt.
            return AddInt(node);
        }
        /// <summary>
        /// Convenience overload that builds the node from a caption and a document location.
        /// </summary>
        public int Add(string caption, IDocumentLocation location)
        {
            return Add(new OutlineNode(caption, location));
        }
        public int Add(string caption, IDocumentLocation location, Icon icon)
        {
            return Add(new OutlineNode(caption, location, icon));
        }
        /// <summary>
        /// Removes the first occurrence of a OutlineNode object from OutlineNodeCollection.
        /// </summary>
        public void Remove(OutlineNode node)
        {
            // Removal is done by the base collection, not here.
            RemoveInt(node);
        }
    }
    #endregion
}
