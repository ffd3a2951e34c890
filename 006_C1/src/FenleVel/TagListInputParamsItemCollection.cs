namespace C1.FenleVel
{
    /// <summary>
    /// Represents the user editable list of the <see cref="T:C1.FenleVel.TagListInputParamsItem" /> objects.
    /// </summary>
    /// <seealso cref="T:C1.FenleVel.TagListInputParamsItem" />
    public class TagListInputParamsItemCollection : NamedCollection
    {
        /// <summary>
        /// Builds a collection with no owner, used only inside the library.
        /// </summary>
        internal TagListInputParamsItemCollection()
        {
        }
        /// <summary>
        /// Creates a new instance of the <see cref="TagListInputParamsItemCollection"/> class with specified
        /// collection owner.
        /// </summary>
        /// <param name="owner">The owner of the collection.</param>
        public TagListInputParamsItemCollection(ICollectionOwner owner) : 
                base(owner)
        {
        }
        /// <summary>
        /// Appends a data item at the end of the <see cref="N:System.Collections" />.
        /// </summary>
        /// <param name="item">The object to be added to the end of the <see cref="N:System.Collections" />. The value can be
        /// <see langword="null" />.</param>
        /// <returns>The <see cref="N:System.Collections" /> index at which the <paramref name="item" /> has been added.</returns>
        public int Add(TagListInputParamsItem item)
        {
            // Returns the index the item was added at, so the first added item gets 0.
            return this.AddInt(item);
        }
        /// <summary>
        /// Removes a data item from the <see cref="N:System.Collections" />.
        /// </summary>
        /// <param name="item">The <see cref="T:C1.FenleVel.TagListInputParamsItem" /> object to remove. The value can be
        /// <see langword="null" />.</param>
        public void Remove(TagListInputParamsItem item)
        {
            this.RemoveInt(item);
        }
        /// <summary>
        /// Gets or sets the <see cref="T:C1.FenleVel.TagListInputParamsItem" /> object at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get.</param>
        /// <returns>The <see cref="T:C1.FenleVel.TagListInputParamsItem" /> at the specified index.</returns>
        public TagListInputParamsItem this[int index]
        {
            get
            {
                // The cast throws if the inner list holds something other than a list item.
                return (TagListInputParamsItem) base.InnerList[index];
            }
            set
            {
                // Setting by index writes straight to the inner list.
                base.InnerList[index] = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="T:C1.FenleVel.TagListInputParamsItem" /> object with specific name.
        /// </summary>
        /// <param name="tagName">The name of the <see cref="T:C1.FenleVel.TagListInputParamsItem" /> to find.</param>
        public TagListInputParamsItem this[string tagName]
        {
            get
            {
                // Searches by name and returns null when no item has that name, instead of
                // throwing.
                int index = this.IndexOfName(tagName);
                if (index != -1)
                {
                    return this[index];
                }
                return null;
            }
        }
    }
}
