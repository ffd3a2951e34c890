namespace C1.FenleVel
{
    using C1.FenleVel.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// Represents item of the <see cref="T:C1.FenleVel.TagListInputParamsItemCollection" />.
    /// </summary>
    [C1ClassSerialization(true)]
    public class TagListInputParamsItem : NamedCollectionItem
    {
        /// <summary>
        /// Deserialization errors on the value are ignored, so a value that cannot be read back
        /// does not stop the rest from loading.
        /// </summary>
        [C1IgnoreDeserializeError, C1CheckSerializable, XmlElement("Value"), C1TypeSerialization(C1TypeSerializationEnum.Default)]
        private object _value;

        /// <summary>
        /// The parameterless constructor exists for deserialization and stays internal.
        /// </summary>
        internal TagListInputParamsItem()
        {
        }
        /// <summary>
        /// Creates a new instance of the <see cref="TagListInputParamsItem"/> class with specific name and value.
        /// </summary>
        /// <param name="name">The name of the list item.</param>
        /// <param name="value">The value of the list item.</param>
        public TagListInputParamsItem(string name, object value)
        {
            base.Name = name;
            this._value = value;
        }
        /// <summary>
        /// Assigns one <see cref="T:C1.FenleVel.TagListInputParamsItem" /> object to another.
        /// </summary>
        /// <param name="source">A <see cref="T:C1.FenleVel.TagListInputParamsItem" /> object to be used as a source for the <see cref="M:C1.FenleVel.TagListInputParamsItem.AssignFrom(C1.FenleVel.NamedCollectionItem)" />
        /// operation.</param>
        public override void AssignFrom(NamedCollectionItem source)
        {
            // Only the value is copied; the name is left as it is.
            TagListInputParamsItem item = source as TagListInputParamsItem;
            if (item != null)
            {
                this._value = item._value;
            }
        }
        /// <summary>
        /// Return a <see langword="string" /> that represents the current <see cref="N:C1.FenleVel" />.
        /// </summary>
        /// <returns>A <see langword="string" /> that represents the current <see cref="N:C1.FenleVel" />.</returns>
        public override string ToString()
        {
            // The list shows the name; an unnamed item falls back to its value's text, and an item
            // with neither shows an empty row.
            if (string.IsNullOrEmpty(base.Name))
            {
                if (this._value != null)
                {
                    return this._value.ToString();
                }
                return string.Empty;
            }
            return base.Name;
        }

        /// <summary>
        /// Gets or sets a value that contains the value of the data item.
        /// </summary>
        public object Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
            }
        }
    }
}
