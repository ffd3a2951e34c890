namespace C1.FenleVel
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using C1.FenleVel.Serialization;

    /// <summary>
    /// Represents parameter of report tag that is list values.
    /// </summary>
    public class TagListInputParams : TagInputParams, ICollectionOwner
    {
        /// <summary>
        /// Used as the list type when none is given; CreateControl builds a ComboBox for it.
        /// </summary>
        internal const TagListInputParamsTypeEnum c_DefType = TagListInputParamsTypeEnum.ComboBox;
        /// <summary>
        /// Number of rows the editor shows before scrolling; the ListBox height and the ComboBox
        /// drop-down height are this count times the item height.
        /// </summary>
        internal const int c_DefVisibleItemCount = 8;

        /// <summary>
        /// Left null until Items is read or items are supplied, so an unused list carries no
        /// collection.
        /// </summary>
        [XmlElement("Items")]
        [C1TypeSerialization(C1TypeSerializationEnum.None)]
        private TagListInputParamsItemCollection _items;
        [DefaultValue(TagListInputParamsTypeEnum.ComboBox)]
        [XmlAttribute("Type")]
        private TagListInputParamsTypeEnum _type = TagListInputParamsTypeEnum.ComboBox;
        [DefaultValue(c_DefVisibleItemCount)]
        [XmlAttribute("VisibleItemCount")]
        private int _visibleItemCount = c_DefVisibleItemCount;

        /// <summary>
        /// Creates a new instance of the <see cref="TagListInputParams"/> class.
        /// </summary>
        public TagListInputParams() : 
                base()
        {
        }
        /// <summary>
        /// Creates a new instance of the <see cref="TagListInputParams"/> class with list type and items.
        /// </summary>
        /// <param name="type">List type. Type list type could be <see cref="F:C1.FenleVel.TagListInputParamsTypeEnum.ComboBox" /> or 
        /// <see cref="F:C1.FenleVel.TagListInputParamsTypeEnum.ListBox" />.</param>
        /// <param name="items">List of the <see cref="P:C1.FenleVel.TagListInputParams.Items" /> items.</param>
        public TagListInputParams(TagListInputParamsTypeEnum type, params TagListInputParamsItem[] items) : 
                this()
        {
            // The type is kept even when no items are given, so a list can be typed first and
            // filled later.
            this._type = type;
            // A null params array leaves the collection unset; an empty array still creates an
            // empty collection.
            if (items != null)
            {
                this._items = new TagListInputParamsItemCollection(this);
                foreach (TagListInputParamsItem item in items)
                {
                    this._items.Add(item);
                }
            }
        }
        /// <summary>
        /// Assigns one <see cref="T:C1.FenleVel.TagInputParams" /> object to another.
        /// </summary>
        /// <param name="source">A <see cref="T:C1.FenleVel.TagInputParams" /> object to be used as a source. </param>
        public override void AssignFrom(TagInputParams source)
        {
            // Base settings are copied first, so they are taken over even when the source is a
            // different params kind.
            base.AssignFrom(source);
            TagListInputParams param = source as TagListInputParams;
            if (param != null)
            {
                // Type and visible count are copied only when the source is also a list params
                // object.
                this._type = param._type;
                this._visibleItemCount = param._visibleItemCount;
                // A source without a collection resets this one to having none, instead of leaving
                // an empty collection.
                if (param._items == null)
                {
                    this._items = null;
                }
                else if (param != this)
                {
                    this.Items.Clear();
                    foreach (TagListInputParamsItem item in param._items)
                    {
                        // Each item is cloned so the two params objects never share item
                        // instances.
                        this.Items.Add((TagListInputParamsItem) item.Clone());
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets a value that determines the type of the list.
        /// </summary>
        public TagListInputParamsTypeEnum Type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }
        /// <summary>
        /// Gets a value that indicates whether specific list has items or not.
        /// </summary>
        public bool HasItems
        {
            get
            {
                // True only when a collection exists and holds at least one item; reading this
                // never creates the collection.
                return (this._items != null) && (this._items.Count > 0);
            }
        }
        /// <summary>
        /// Gets list items.
        /// </summary>
        public TagListInputParamsItemCollection Items
        {
            get
            {
                if (this._items == null)
                {
                    // Created on first read, so callers can always add to Items without a null
                    // check.
                    this._items = new TagListInputParamsItemCollection(this);
                }
                return this._items;
            }
        }
        /// <summary>
        /// The owner callbacks do nothing; changes to the collection need no extra work here.
        /// </summary>
        void ICollectionOwner.OnClear(object sender)
        {
        }

        void ICollectionOwner.OnClearComplete(object sender)
        {
        }

        void ICollectionOwner.OnInsert(object sender, int index, object item)
        {
        }

        void ICollectionOwner.OnInsertComplete(object sender, int index, object item)
        {
        }

        void ICollectionOwner.OnRemove(object sender, int index, object item)
        {
        }

        void ICollectionOwner.OnRemoveComplete(object sender, int index, object item)
        {
        }

        void ICollectionOwner.OnSet(object sender, int index, object oldValue, object newValue)
        {
        }

        void ICollectionOwner.OnSetComplete(object sender, int index, object oldValue, object newValue)
        {
        }
        /// <summary>
        /// When implemented in a derived class, creates and returns a control that is used as a parameter editor.
        /// Overrid e this method to create lists that choose one item from the drop-down list, choose one item
        /// from the list, or list give other controls to choose or enter a parameter value. For example, you
        /// could create a lists that use a spin box to enter a numeric value instead the value list. Or selection
        /// one item from the list can open special dialog window.
        /// </summary>
        /// <param name="tag">A <see cref="T:C1.FenleVel.Tag" /> object that contains the parameter.</param>
        /// <param name="maxWidth">Max width of the control.</param>
        /// <returns>Created control to enter the parameter value.</returns>
        public override Control CreateControl(Tag tag, int maxWidth)
        {
            // Any type other than ListBox or ComboBox falls through and yields no control.
            switch (this._type)
            {
                case TagListInputParamsTypeEnum.ListBox:
                    ListBox box = new ListBox();
                    // A ListBox shows exactly the visible item count; with a count of 8 and an
                    // item height of 13 pixels it is 104 pixels tall.
                    box.Height = box.ItemHeight * this._visibleItemCount;
                    box.Width = maxWidth;
                    if (this.HasItems)
                    {
                        foreach (TagListInputParamsItem item in this._items)
                        {
                            // The item objects themselves are added, so each row shows the item's
                            // ToString and the selection can be cast back to the item.
                            box.Items.Add(item);
                        }
                    }
                    return box;

                case TagListInputParamsTypeEnum.ComboBox:
                    ComboBox box2 = new ComboBox();
                    box2.DropDownHeight = box2.ItemHeight * this._visibleItemCount;
                    // DropDownList keeps the user from typing free text, so the selection is
                    // always one of the listed items or none.
                    box2.DropDownStyle = ComboBoxStyle.DropDownList;
                    box2.Width = maxWidth;
                    if (this.HasItems)
                    {
                        foreach (TagListInputParamsItem item in this._items)
                        {
                            box2.Items.Add(item);
                        }
                    }
                    return box2;
            }
            // Returning null tells the caller this params object has no editor for its type.
            return null;
        }
        /// <summary>
        /// This method is valid in case then the <see cref="M:C1.FenleVel.TagInputParams.CreateControl(C1.FenleVel.Tag,System.Int32)" /> method returns
        /// a non-<see langword="null" /> value.
        /// </summary>
        /// <param name="control"><see cref="T:System.Windows.Forms.Control" /> that is used as a parameter editor and was created by the
        /// <see cref="M:C1.FenleVel.TagInputParams.CreateControl(C1.FenleVel.Tag,System.Int32)" /> method.</param>
        /// <param name="tag">A <see cref="T:C1.FenleVel.Tag" /> object that contains the parameter.</param>
        /// <param name="errorMessage">When this method returns, contains an error message if the method returned
        /// <see langword="false" />.</param>
        /// <returns>
        /// <see langword="true" /> if the value specified in the <paramref name="control" /> is valid; otherwise,
        /// <see langword="false" />.
        /// </returns>
        public override bool CheckValue(Control control, Tag tag, ref string errorMessage)
        {
            TagListInputParamsItem selectedItem;
            // Any control other than a ListBox or ComboBox is treated as having no selection and
            // fails the check.
            if (control is ListBox)
            {
                selectedItem = ((ListBox) control).SelectedItem as TagListInputParamsItem;
            }
            else if (control is ComboBox)
            {
                selectedItem = ((ComboBox) control).SelectedItem as TagListInputParamsItem;
            }
            else
            {
                selectedItem = null;
            }
            if (selectedItem == null)
            {
                // The message is built from the tag's label so the user can see which parameter
                // still needs a choice.
                errorMessage = string.Format(Strings.TagListInputParams.ValueNotSelected, tag.LabelText);
                return false;
            }
            return true;
        }
        /// <summary>
        /// In a derived class, moves the parameter value from the parameter editor to the <see cref="T:C1.FenleVel.Tag" />
        /// object. This method is valid only for the control which is created by the <see cref="M:C1.FenleVel.TagInputParams.CreateControl(C1.FenleVel.Tag,System.Int32)" />
        /// method.
        /// </summary>
        /// <param name="control">Control that is used as parameter editor and was created by the
        /// <see cref="M:C1.FenleVel.TagInputParams.CreateControl(C1.FenleVel.Tag,System.Int32)" /> method.</param>
        /// <param name="tag">A <see cref="T:C1.FenleVel.Tag" /> object that contains the parameter.</param>
        public override void ControlValueToTag(Control control, Tag tag)
        {
            // Starts as null so an unknown control type clears the tag value.
            TagListInputParamsItem selectedItem = null;
            if (control is ComboBox)
            {
                selectedItem = ((ComboBox) control).SelectedItem as TagListInputParamsItem;
            }
            else if (control is ListBox)
            {
                selectedItem = ((ListBox) control).SelectedItem as TagListInputParamsItem;
            }
            if (selectedItem == null)
            {
                tag.Value = null;
            }
            else
            {
                // The item's value, not its name, is stored, so the tag keeps the value's own
                // type.
                tag.Value = selectedItem.Value;
            }
        }
        /// <summary>
        /// In a derived class, moves the parameter value from the <see cref="T:C1.FenleVel.Tag" />
        /// object to the parameter editor. This method is valid only for the control which is created by the <see cref="M:C1.FenleVel.TagInputParams.CreateControl(C1.FenleVel.Tag,System.Int32)" />
        /// method.
        /// </summary>
        /// <param name="control">Control that is used as parameter editor and was created by the
        /// <see cref="M:C1.FenleVel.TagInputParams.CreateControl(C1.FenleVel.Tag,System.Int32)" /> method.</param>
        /// <param name="tag">A <see cref="T:C1.FenleVel.Tag" /> object that contains the parameter.</param>
        public override void TagValueToControl(Control control, Tag tag)
        {
            // Stays -1 when nothing matches, which clears the selection in both control kinds.
            int index = -1;
            if (this.HasItems)
            {
                for (int i = 0; i < this.Items.Count; i++)
                {
                    // Two nulls count as a match; otherwise both sides must be non-null and Equals
                    // decides, so an int 1 does not match a long 1.
                    bool flag = ((tag.Value == null) && (this.Items[i].Value == null)) || (((tag.Value != null) && (this.Items[i].Value != null)) && tag.Value.Equals(this.Items[i].Value));
                    if (flag)
                    {
                        index = i;
                        // The first matching item wins when values repeat.
                        break;
                    }
                }
            }
            // Setting SelectedIndex to -1 leaves the editor with no selection, which CheckValue
            // later reports.
            if (control is ComboBox)
            {
                ((ComboBox) control).SelectedIndex = index;
            }
            else if (control is ListBox)
            {
                ((ListBox) control).SelectedIndex = index;
            }
        }
    }
}
