using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;
using C1.Util;
using System.Globalization;

namespace C1.FenleVel
{
    #region ** PageColumnDef

    /// <summary>
    /// Definition of a page column width and spacing.
    /// </summary>
    [C1ClassSerialization(true, true)]
    [TypeConverter(typeof(TypeConverter2))]
    [Serializable]
    public class PageColumnDef : ICloneable
    {
        #region ** fields

        /// <summary>
        /// Defaults match the constants below: automatic width and 5 mm spacing.
        /// </summary>
        private Unit _width = (Unit)c_DefWidth;
        private Unit _spacing = (Unit)c_DefSpacing;

        #endregion

        #region ** ctor

        /// <summary>
        /// Initializes a new instance of the PageColumnDef class.
        /// </summary>
        public PageColumnDef()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PageColumnDef class
        /// with the specified values for the Width and Spacing properties.
        /// </summary>
        /// <param name="width">Width of the page column.</param>
        /// <param name="spacing">Spacing between content of page columns.</param>
        public PageColumnDef(string width, string spacing)
        {
            // Both strings are parsed by Unit; this is the constructor the design-time converter
            // emits, fed with Width.ToString() and Spacing.ToString().
            _width = new Unit(width);
            _spacing = new Unit(spacing);
        }

        /// <summary>
        /// Initializes a new instance of the PageColumnDef class
        /// with the specified values for the Width and Spacing properties.
        /// </summary>
        /// <param name="width">Filed width.</param>
        /// <param name="spacing">Filed spacing.</param>
        public PageColumnDef(Unit width, Unit spacing)
        {
            // Unlike the Width and Spacing setters, this constructor stores the values without
            // checking that they are absolute or auto.
            _width = width;
            _spacing = spacing;
        }
        #endregion
        #region ** object model

        #region *** internal stuff
        /// <summary>
        /// Shared by every instance as the default width and spacing and as the reference values
        /// for the ShouldSerialize checks.
        /// </summary>
        internal static LengthBase c_DefWidth = LengthBase.Auto;
        internal static LengthAbs c_DefSpacing = new LengthAbs(5, UnitTypeEnum.Mm);
        #endregion

        #region ** shouldserialize

        /// <summary>
        /// The designer finds ShouldSerializeXxx methods by name, so this attribute keeps the name
        /// unchanged.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        protected bool ShouldSerializeWidth()
        {
            // Width is written out only when it differs from the auto default.
            return !_width.IsAuto;
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        protected bool ShouldSerializeSpacing()
        {
            // Spacing is skipped when it equals the 5 mm default.
            return !_spacing.Equals(c_DefSpacing);
        }

        #endregion

        /// <summary>
        /// Creates new instance of PageColumnDef class with the same values as an existing instance of the PageColumnDef class.
        /// </summary>
        /// <returns>The PageColumnDef class containing a copy of all the values of an original.</returns>
        public PageColumnDef Clone()
        {
            // Starts from the defaults and overwrites both fields, so Clone and AssignFrom stay in
            // step.
            PageColumnDef copy = new PageColumnDef();
            copy.AssignFrom(this);
            return copy;
        }

        /// <summary>
        /// Assigns the values from another instance of the PageColumnDef class to the current instance of the PageColumnDef class.
        /// </summary>
        /// <param name="source">Source PageColumnDef object.</param>
        public void AssignFrom(PageColumnDef source)
        {
            // Copies both fields directly, bypassing the setter checks; a null source throws.
            _width = source._width;
            _spacing = source._spacing;
        }

        /// <summary>
        /// Compares the values of an another instance of the PageColumnDef class with a current instance of the PageColumnDef class.
        /// </summary>
        /// <param name="other">Another instance of the PageColumnDef class.</param>
        /// <returns>True if the values are equal, false if they are not.</returns>
        public bool Compare(PageColumnDef other)
        {
            // Values are compared with Unit's == operator, not by reference; a null other throws.
            return _width == other._width && _spacing == other._spacing;
        }

        /// <summary>
        /// Gets or sets the width of the page column.
        /// </summary>
        /// <value>Width of the page column.</value>
        [XmlAttribute("Width")]
        public Unit Width
        {
            get { return _width; }
            set
            {
                // Only an absolute length or auto is accepted as a width; anything else throws.
                if (!value.IsAbs && !value.IsAuto)
                {
                    throw new ArgumentException(Strings.PageColumnDef.Errors.InvalidWidth);
                }
                _width = value;
            }
        }

        /// <summary>
        /// Gets or sets the spacing between page columns.
        /// </summary>
        [XmlAttribute("Spacing")]
        public Unit Spacing
        {
            get { return _spacing; }
            set
            {
                // Spacing must be absolute; auto, unlike for Width, is rejected.
                if (!value.IsAbs)
                {
                    throw new ArgumentException(Strings.PageColumnDef.Errors.InvalidSpacing);
                }
                _spacing = value;
            }
        }

        #region ** ICloneable interface
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
        #endregion

        #region ** TypeConverter2 class
        /// <summary>
        /// A custom type converter is needed as default PropertyGridConverter doesn't support types without parameterless constructor.
        /// This converter is used to convert a PageColumnDef object into source representation.
        /// </summary>
        public class TypeConverter2 : TypeConverter
        {
            /// <summary>
            /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
            /// </summary>
            /// <param name="context">The format context.</param>
            /// <param name="type">The type to convert to.</param>
            /// <returns>true if this converter can convert the object to the specified type, otherwise false.</returns>
            public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
            {
                // Advertising InstanceDescriptor lets the designer generate code that constructs
                // the object.
                if (type == typeof(InstanceDescriptor))
                {
                    return true;
                }
                return base.CanConvertTo(context, type);
            }
            /// <summary>
            /// Convert an object of the given type to the type of this converter, using the specified context.
            /// </summary>
            /// <param name="context">The format context.</param>
            /// <param name="culture">The culture to use.</param>
            /// <param name="value">The value to convert.</param>
            /// <param name="type">The type to convert to.</param>
            /// <returns>The converted value.</returns>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type type)
            {
                // Each instance is described as a call to the (string, string) constructor, so
                // Width and Spacing must round-trip through ToString and the Unit string parser.
                if (type == typeof(InstanceDescriptor))
                {
                    // return instance descriptor
                    PageColumnDef c = (PageColumnDef)value;
                    System.Reflection.ConstructorInfo ci = typeof(PageColumnDef).GetConstructor(new Type[] { typeof(string), typeof(string) });
                    // When the constructor isn't found, falls through to the base conversion.
                    if (ci != null)
                    {
                        return new InstanceDescriptor(ci, new object[] { c.Width.ToString(), c.Spacing.ToString() });
                    }
                }
                return base.ConvertTo(context, culture, value, type);
            }
        }
        #endregion
    }
    #endregion

    #region ** PageColumnDefCollection

    /// <summary>
    /// Definition of a collection of a column width and spacing.
    /// </summary>
    [Serializable]
    public class PageColumnDefCollection : CollectionBase
    {
        #region ** object model
        /// <summary>
        /// Returns the new item's index, which is the last position after the append; items are not
        /// checked or copied.
        /// </summary>
        public int Add(PageColumnDef pageColumnDef)
        {
            InnerList.Add(pageColumnDef);
            return InnerList.Count - 1;
        }
        public int Add(Unit columnWidth, Unit columnSpacing)
        {
            return Add(new PageColumnDef(columnWidth, columnSpacing));
        }
        /// <summary>
        /// Appends a definition holding default width and spacing.
        /// </summary>
        public int Add()
        {
            return Add(new PageColumnDef());
        }

        /// <summary>
        /// Stored as given, with no null check or copy.
        /// </summary>
        public void Insert(int index, PageColumnDef pageColumnDef)
        {
            InnerList.Insert(index, pageColumnDef);
        }
        /// <summary>
        /// Removes the first occurrence of a specific PageColumnDef object from the collection.
        /// </summary>
        /// <param name="pageColumnDef">The PageColumnDef object to remove from the collection.</param>
        public void Remove(PageColumnDef pageColumnDef)
        {
            // ArrayList.Remove matches by Equals, which PageColumnDef does not override here, so
            // only the same instance is removed.
            InnerList.Remove(pageColumnDef);
        }
        /// <summary>
        /// Determines the index of a PageColumnDef object in the collection.
        /// </summary>
        /// <param name="pageColumnDef">The PageColumnDef object to locate.</param>
        /// <returns>The index of a PageColumnDef object in the collection.</returns>
        public int IndexOf(PageColumnDef pageColumnDef)
        {
            // Like Remove, finds only the same instance, not an equal-valued one; -1 when absent.
            return InnerList.IndexOf(pageColumnDef);
        }
        /// <summary>
        /// Compares the values of an collection of PageColumnDef objects with a current collection of the PageColumnDef objects.
        /// </summary>
        /// <param name="other">Another collection of PageColumnDef objects.</param>
        /// <returns>True if the values are equal, false if they are not.</returns>
        public bool Compare(PageColumnDefCollection other)
        {
            // A length mismatch decides early; two empty collections compare as equal.
            if (Count != other.Count)
            {
                return false;
            }
            for (int i = 0; i < Count; ++i)
            {
                // Order matters: the same definitions in a different order compare as unequal.
                if (!this[i].Compare(other[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets or sets the PageColumnDef object at the given index in the page column definitions collection.
        /// </summary>
        /// <value>
        /// A PageColumnDef object representing the column width and spacing.
        /// </value>
        public PageColumnDef this[int index]
        {
            get { return (PageColumnDef)InnerList[index]; }
            // The setter replaces the item without any check or copy.
            set { InnerList[index] = value; }
        }	
        #endregion
    }
    #endregion
}
