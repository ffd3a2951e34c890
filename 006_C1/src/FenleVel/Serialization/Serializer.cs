/*
 * Turns object graphs into XML and back by reflection, in two formats: a single XML document (C1d)
 * or a zip package (C1dx) in which some members live in separate parts linked by numbered
 * relationships. TypeInfo, cached per type, sorts each type's members into XML attributes, child
 * elements and other-part members according to the attributes on them. SerializeObject and
 * DeserializeObject walk the graph recursively over those lists, using TypeConverters for values
 * that have a text form. Shared objects keep their identity through ref ids on save, and through
 * ReferenceLink entries resolved after the whole tree is read on load. Per-call state such as
 * _parts, the reference tables and the progress counters lives in fields that are reset or cleared
 * around each call.
 */
using System;

using System.Windows;
using XmlSerialization = System.Xml.Serialization;
using System.Windows.Documents;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Drawing.Drawing2D;
// this line resolves ambiguity between System.Windows.Forms.Clipboard and System.Windows.Input.Clipboard
using Clipboard = System.Windows.Forms.Clipboard;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Windows.Xps.Packaging;

using C1.C1Zip;
using C1.FenleVel;
using System.Security.Cryptography;

namespace C1.FenleVel.Serialization
{
    /// <summary>
    /// Provides simple formatable serialization of document objects.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Serializer
    {
#region Internal Classes

        /// <summary>
        /// Convert color structure.
        /// </summary>
        class ColorTypeConverter : TypeConverterBase
        {
            /// <summary>
            /// Convert from string to object.
            /// </summary>
            /// <param name="str">Source string.</param>
            /// <returns>You object.</returns>
            protected override object ObjFromString(string str)
            {
                // Parses the text through Utils.ColorFromString into a System.Drawing.Color.
                // GetTypeConverter returns this converter for that exact type before asking
                // TypeDescriptor, so colors use this text form in both directions.
                Color color;
                Utils.ColorFromString(str, out color);
                return color;
            }

            /// <summary>
            /// Convert from object to string.
            /// </summary>
            /// <param name="o">Source object.</param>
            /// <returns>You string.</returns>
            protected override string StringFromObj(object o)
            {
                // Inverse of ObjFromString; the cast throws InvalidCastException for anything
                // other than a System.Drawing.Color.
                return Utils.ColorToString((Color)o);
            }
        }

        /// <summary>
        /// Convert color structure.
        /// </summary>
        class WpfColorTypeConverter : TypeConverterBase
        {
            /// <summary>
            /// Convert from string to object.
            /// </summary>
            /// <param name="str">Source string.</param>
            /// <returns>You object.</returns>
            protected override object ObjFromString(string str)
            {
                // Same scheme for System.Windows.Media.Color. It needs a separate converter
                // because the two Color structs are distinct types and GetTypeConverter matches on
                // the exact type.
                System.Windows.Media.Color color;
                Utils.ColorFromString(str, out color);
                return color;
            }

            /// <summary>
            /// Convert from object to string.
            /// </summary>
            /// <param name="o">Source object.</param>
            /// <returns>You string.</returns>
            protected override string StringFromObj(object o)
            {
                return Utils.ColorToString((System.Windows.Media.Color)o);
            }
        }

        /// <summary>
        /// A reference read before its target is known to exist. Deserialization records the id and
        /// where the object must go, and DeserializeFixupReferences resolves every link once the
        /// whole tree is loaded. A link either sets a member on Obj (first constructor) or appends
        /// to List (second constructor); a null List is what tells the two kinds apart.
        /// </summary>
        class ReferenceLink
        {
            /// <summary>
            /// ctor.
            /// </summary>
            /// <param name="referenceId">referenceId.</param>
            /// <param name="obj">obj.</param>
            /// <param name="objProperty">objProperty.</param>
            public ReferenceLink(long referenceId, object obj, TypeInfoItem objProperty)
            {
                this.ReferenceId = referenceId;
                this.Obj = obj;
                this.ObjProperty = objProperty;
            }

            /// <summary>
            /// ctor.
            /// </summary>
            /// <param name="referenceId">referenceId.</param>
            /// <param name="list">list.</param>
            public ReferenceLink(long referenceId, IList list)
            {
                this.ReferenceId = referenceId;
                this.List = list;
            }

            /// <summary>
            /// Number parsed from a "ReF_n" value; it is the key into the id-to-object table that
            /// CreateObject fills from ref attributes.
            /// </summary>
            public long ReferenceId;
            public object Obj;
            public TypeInfoItem ObjProperty;
            public IList List;
        }

        /// <summary>
        /// Two-way map between types and short names, kept one-to-one: a type has at most one alias
        /// and an alias names at most one type. On save the alias is written in place of the type
        /// name, and on load aliases are looked up before any search for a type by name.
        /// </summary>
        class Aliases
        {
            public void RegisterTypeAlias(Type type, string alias)
            {
                // Both checks run under the same lock as the two Add calls. A concurrent
                // registration therefore cannot slip in between them and leave the two
                // dictionaries disagreeing.
                lock (this)
                {
                    if (_aliasToType.ContainsKey(alias))
                        throw new Exception(string.Format(
                            Strings.Serializer.Errors.AliasAlreadyUsed, alias, type));
                    if (_typeToAlias.ContainsKey(type))
                        throw new Exception(string.Format(
                            Strings.Serializer.Errors.TypeAlreadyAliased, alias, type));

                    _aliasToType.Add(alias, type);
                    _typeToAlias.Add(type, alias);
                }
            }

            /// <summary>
            /// Runs the same checks as RegisterTypeAlias but returns a result instead of throwing.
            /// The answer can be out of date if another registration happens after it returns.
            /// </summary>
            public bool IsTypeAliasValid(Type type, string alias)
            {
                lock (this)
                {
                    return !_aliasToType.ContainsKey(alias) && !_typeToAlias.ContainsKey(type);
                }
            }

            /// <summary>
            /// Returns null for a type without an alias, which makes SerializeGetTypeName fall back
            /// to the full type name.
            /// </summary>
            public string GetAliasByType(Type type)
            {
                lock (this)
                {
                    string alias;
                    if (_typeToAlias.TryGetValue(type, out alias))
                        return alias;
                    return null;
                }
            }

            public Type GetTypeByAlias(string alias)
            {
                lock (this)
                {
                    Type type;
                    if (_aliasToType.TryGetValue(alias, out type))
                        return type;
                    return null;
                }
            }

            Dictionary<string, Type> _aliasToType = new Dictionary<string, Type>();
            Dictionary<Type, string> _typeToAlias = new Dictionary<Type, string>();
        }

        /// <summary>
        /// Builds the reflection description of a type on first request and reuses it afterwards.
        /// Each Serializer owns its own cache, so the attribute scan in the TypeInfo constructor
        /// runs once per type per serializer. The dictionary is used without a lock.
        /// </summary>
        class TypeInfoCache
        {
            public TypeInfo GetTypeInfo(Type type)
            {
                TypeInfo result;
                if (!_items.TryGetValue(type, out result))
                {
                    result = new TypeInfo(type);
                    _items.Add(type, result);
                }
                return result;
            }

            /// <summary>
            /// Looks at the runtime type of o, not the declared member type. GetTypeInfo never
            /// returns null, so the answer depends only on whether a no-argument constructor of any
            /// accessibility was found.
            /// </summary>
            public bool HasParameterlessConstructor(object o)
            {
                TypeInfo typeInfo = GetTypeInfo(o.GetType());
                return typeInfo != null && typeInfo.ConstructorInfo != null;
            }

            Dictionary<Type, TypeInfo> _items = new Dictionary<Type, TypeInfo>();
        }

        /// <summary>
        /// Reflection summary of one type: which members go out as XML attributes, which as child
        /// elements and which into separate package parts, plus the constructor used to create
        /// instances and the member that receives the parent object. Members of every base class up
        /// to object are collected, with the derived class's members first.
        /// </summary>
        class TypeInfo
        {
            public TypeInfo(Type type)
            {
                // The empty parameter list combined with Public and NonPublic also finds a private
                // or protected no-argument constructor. A null result makes CreateInstance throw.
                _constructorInfo = type.GetConstructor(
                    BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                    null,
                    new Type[] { },
                    null);

                _defaultSerializationOff = false;
                object[] attrs = type.GetCustomAttributes(true);
                C1ClassSerializationAttribute cls;
                C1OpenXmlSerializationAttribute oxsa;
                // Class-level attributes. C1ClassSerialization can turn off the default rule that
                // public members are serialized, and can stop the use of a TypeConverter.
                // C1OpenXmlSerialization gives the part name used when an instance is the root of
                // a package.
                foreach (object attr in attrs)
                {
                    cls = attr as C1ClassSerializationAttribute;
                    if (cls != null)
                    {
                        _defaultSerializationOff = cls.DefaultSerializationOff;
                        _ignoreTypeConverter = cls.IgnoreTypeConverter;
                    }
                    else
                    {
                        oxsa = attr as C1OpenXmlSerializationAttribute;
                        if (oxsa != null)
                            _partName = oxsa.PartName;
                    }
                }

                List<TypeInfoItem> attributes = new List<TypeInfoItem>();
                List<TypeInfoItem> elements = new List<TypeInfoItem>();
                List<TypeInfoItem> differentParts = new List<TypeInfoItem>();
                FieldInfo[] fields;
                PropertyInfo[] properties;
                PropertyInfo[] publicProperties;
                PropertyInfo[] nonPublicProperties;
                Type currentType = type;
                // Walking the base chain with DeclaredOnly reaches private fields of base classes,
                // which GetFields on the derived type alone does not return. The type passed to
                // BuildFields is the outermost one, so error messages name the class being
                // described.
                while (currentType != null && currentType != typeof(object))
                {
                    fields = currentType.GetFields(
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);

                    BuildFields(type, _defaultSerializationOff, fields, attributes, elements, differentParts, ref _parentReference);

                    currentType = currentType.BaseType;
                }

                currentType = type;
                // Properties get the same walk. The list of all declared properties drives the
                // loop, and the public list decides which are visible by default.
                while (currentType != null && currentType != typeof(object))
                {
                    properties = currentType.GetProperties(
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);

                    publicProperties = currentType.GetProperties(
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);

                    nonPublicProperties = currentType.GetProperties(
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);

                    BuildProperties(type, _defaultSerializationOff, properties, publicProperties, nonPublicProperties, attributes, elements,
                        differentParts, ref _parentReference);

                    currentType = currentType.BaseType;
                }

                _attributes = BuildArray(attributes);
                _elements = BuildArray(elements);
                _differentParts = BuildArray(differentParts);

                currentType = type;
                MethodInfo[] methods;
                TypeInfoItem item;
                // Hooks up ShouldSerializeXxx methods: a parameterless method returning bool whose
                // name after the 15-character prefix matches a member's serialized name. For
                // example, ShouldSerializeWidth is attached to the item named Width, and
                // IsSerializationNeeded then calls it instead of comparing against defaults. The
                // match uses the serialized name, so a member renamed by XmlElement or
                // XmlAttribute needs a method that uses the new name.
                while (currentType != null && currentType != typeof(object))
                {
                    methods = currentType.GetMethods(
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                    foreach (MethodInfo mi in methods)
                    {
                        if ((mi.Name.StartsWith("ShouldSerialize")) &&
                            (mi.ReturnType == typeof(bool)) &&
                            (mi.GetParameters().Length == 0))
                        {
                            item = FindItemByName(mi.Name.Substring(15));
                            if (item != null)
                                item.ShouldSerializeMethod = mi;
                        }
                    }


                    currentType = currentType.BaseType;
                }
            }

            /// <summary>
            /// Returns an empty array instead of null, so the lookup and serialization loops can
            /// iterate without null checks.
            /// </summary>
            private TypeInfoItem[] BuildArray(List<TypeInfoItem> list)
            {
                if (list.Count == 0)
                    return new TypeInfoItem[] {};
                return list.ToArray();
            }

            /// <summary>
            /// Applies one member's attributes to item and to visible, then checks that the
            /// combination makes sense. visible arrives holding the default (public, and default
            /// serialization on), and attributes change it. Most serialization attributes force it
            /// true. XmlIgnore forces it false and stops the scan. C1ParentReference forces it
            /// false and records the member as the parent slot. hasSerializationAttrs reports
            /// whether any recognized attribute was present; BuildProperties uses it to accept
            /// read-only properties.
            /// </summary>
            private void BuildTypeInfoItem(
                Type type,
                MemberInfo member,
                TypeInfoItem item,
                object[] attrs,
                ref bool visible,
                ref MemberInfo parentReference,
                ref bool hasSerializationAttrs)
            {
                // The item may be carried over from a member that was rejected, so these fields
                // are reset before the attributes are read.
                item.IsAttribute = false;
                item.Namespace = null;
                item.TypeSerialization = C1TypeSerializationEnum.Default;
                item.DefaultValue = null;
                item.IsReference = false;
                item.IsReferenceDest = false;
                item.IsItemsAreReferences = false;
                item.IsItemsAreReferencesDest = false;
                item.DefaultValue = null;
                item.IsAttribute = false;
                item.Namespace = null;
                item.Formats = C1DocumentFormatsEnum.Both;
                item.AutoPartName = false;
                item.PartName = null;
                item.AutoPartNamePath = null;
                
                hasSerializationAttrs = false;

                foreach (object attr in attrs)
                {
                    if (attr is XmlSerialization.XmlAttributeAttribute)
                    {
                        XmlSerialization.XmlAttributeAttribute attrAttr = (XmlSerialization.XmlAttributeAttribute)attr;
                        // A collection or array has no single text value, so marking one with
                        // XmlAttribute is rejected while the type info is built.
                        if (item.IsCollection || item.IsArray)
                            throw new Exception(string.Format(Strings.Serializer.Errors.InadmissibleAttribute,
                                attr.GetType().Name, member.Name, type.Name));
                        visible = true;
                        item.IsAttribute = true;
                        item.Namespace = attrAttr.Namespace;
                        // An empty or missing AttributeName keeps the member's own name.
                        if (attrAttr.AttributeName != null && attrAttr.AttributeName.Length > 0)
                            item.Name = attrAttr.AttributeName;
                        hasSerializationAttrs = true;
                    }
                    else if (attr is XmlSerialization.XmlElementAttribute)
                    {
                        XmlSerialization.XmlElementAttribute elemAttr = (XmlSerialization.XmlElementAttribute)attr;
                        visible = true;
                        item.IsAttribute = false;
                        item.Namespace = elemAttr.Namespace;
                        if (elemAttr.ElementName != null && elemAttr.ElementName.Length > 0)
                            item.Name = elemAttr.ElementName;
                        hasSerializationAttrs = true;
                    }
                    else if (attr is XmlSerialization.XmlIgnoreAttribute)
                    {
                        // Attributes reached after XmlIgnore are not examined, so none of them can
                        // make the member visible again. Ones processed before it may already have
                        // changed item.
                        visible = false;
                        break;
                    }
                    else if (attr is DefaultValueAttribute)
                    {
                        DefaultValueAttribute dv = (DefaultValueAttribute)attr;
                        // IsSerializationNeeded compares this with the current value and leaves
                        // equal values out of the output. On load, the member then keeps whatever
                        // value a newly created object starts with.
                        item.DefaultValue = dv.Value;
                        hasSerializationAttrs = true;
                    }
                    else if (attr is C1TypeSerializationAttribute)
                    {
                        C1TypeSerializationAttribute tnameAttr = (C1TypeSerializationAttribute)attr;
                        visible = true;
                        item.TypeSerialization = tnameAttr.Type;
                        hasSerializationAttrs = true;
                    }
                    else if (attr is C1CollectionSerializationAttribute)
                    {
                        C1CollectionSerializationAttribute cAttr = (C1CollectionSerializationAttribute)attr;
                        // Only collections may say how their items are linked, and an item list
                        // cannot be both references and reference targets.
                        if (!item.IsCollection)
                            throw new Exception(string.Format(Strings.Serializer.Errors.InadmissibleAttribute,
                                attr.GetType().Name, member.Name, type.Name));
                        item.IsItemsAreReferences = cAttr.ItemsAreReferences;
                        item.IsItemsAreReferencesDest = cAttr.ItemsAreReferencesDest;
                        if (item.IsItemsAreReferences && item.IsItemsAreReferencesDest)
                            throw new Exception(string.Format(Strings.Serializer.Errors.InadmissibleAttribute,
                                attr.GetType().Name, member.Name, type.Name));
                        visible = true;
                        hasSerializationAttrs = true;
                    }
                    else if (attr is C1ParentReferenceAttribute)
                    {
                        // There is at most one parent slot per type, counting base classes,
                        // because the same ref variable is threaded through every BuildFields and
                        // BuildProperties call for the type.
                        if (parentReference != null)
                            throw new Exception(string.Format(Strings.Serializer.Errors.ParentReference, type.Name));
                        parentReference = member;
                        visible = false; // C1ParentReferenceAttribute overrides everything
                        hasSerializationAttrs = true;
                    }
                    else if (attr is C1ReferenceAttribute)
                    {
                        // The member is written as "ReF_n", pointing to an object that is written
                        // elsewhere with a ref attribute.
                        item.IsReference = true;
                        visible = true;
                        hasSerializationAttrs = true;
                    }
                    else if (attr is C1ReferenceDestAttribute)
                    {
                        // The member's object gets a ref="n" attribute when written, so members
                        // marked C1Reference can point at it.
                        item.IsReferenceDest = true;
                        visible = true;
                        hasSerializationAttrs = true;
                    }
                    else if (attr is C1CheckSerializableAttribute)
                    {
                        // Makes SerializeObject skip values that could not be read back. These are
                        // converter output that cannot be parsed from a string, or objects without
                        // a parameterless constructor.
                        item.CheckSerializable = true;
                        visible = true;
                        hasSerializationAttrs = true;
                    }
                    else if (attr is C1IgnoreDeserializeErrorAttribute)
                    {
                        // When reading this member fails, the error is swallowed and the reader
                        // moves on to the end of the member's element.
                        item.IgnoreDeserializeError = true;
                        visible = true;
                        hasSerializationAttrs = true;
                    }
                    else if (attr is C1OpenXmlSerializationAttribute)
                    {
                        // Sends the member into its own package part when saving as C1dx, using
                        // either a fixed PartName or generated names under AutoPartNamePath.
                        C1OpenXmlSerializationAttribute attrAttr = (C1OpenXmlSerializationAttribute)attr;
                        item.PartName = attrAttr.PartName;
                        item.AutoPartName = attrAttr.AutoPartName;
                        item.AutoPartNamePath = attrAttr.AutoPartNamePath;
                        visible = true;
                        hasSerializationAttrs = true;
                    }
                    else if (attr is C1C1dOnlySerializableAttribute)
                    {
                        // These two restrict the member to one save format without changing its
                        // visibility; TypeInfoItem.IsSerializable applies the restriction.
                        item.Formats = C1DocumentFormatsEnum.C1d;
                        hasSerializationAttrs = true;
                    }
                    else if (attr is C1OpenXmlOnlySerializableAttribute)
                    {
                        item.Formats = C1DocumentFormatsEnum.OpenXml;
                        hasSerializationAttrs = true;
                    }
                }

                // A type attribute can only be written on an element, so a member stored as an XML
                // attribute must use default type handling.
                if (item.IsAttribute && item.TypeSerialization != C1TypeSerializationEnum.Default)
                    throw new Exception(string.Format(Strings.Serializer.Errors.TypeNameForAttribute,
                        member.Name, type.Name));

                // The remaining checks reject contradictory settings. A member cannot both point
                // at a reference target and be one, a target needs an element to carry its ref
                // attribute, an array cannot hold a reference value, and a value type has no
                // identity to share.
                if (item.IsReference && item.IsReferenceDest)
                    throw new Exception(string.Format(Strings.Serializer.Errors.ReferenceAttributes,
                        member.Name, type.Name));

                if (item.IsReferenceDest && item.IsAttribute)
                    throw new Exception(string.Format(Strings.Serializer.Errors.ReferenceDest,
                        member.Name, type.Name));

                if (item.IsReference && item.IsArray)
                    throw new Exception(string.Format(Strings.Serializer.Errors.ReferenceInArray,
                        member.Name, type.Name));

                if (item.ItemType.IsValueType)
                {
                    if (item.IsReference || item.IsReferenceDest)
                        throw new Exception(string.Format(Strings.Serializer.Errors.ReferenceValueType,
                            member.Name, type.Name));
                }

                // backward compatibiity issue: attributes with PartName really not a attributes, they were a elements
                if (item.IsAttribute && !String.IsNullOrEmpty(item.PartName))
                {
                    throw new Exception(string.Format(Strings.Serializer.Errors.AttributeCantBeSerializedInDifferentPart,
                        member.Name, type.Name));
                }
            }

            /// <summary>
            /// Adds the visible fields of one class level to the three lists. A TypeInfoItem is
            /// replaced only after it has been stored, so the item of a rejected field is reused
            /// for the next field; that is why BuildTypeInfoItem resets it. Non-public fields are
            /// included only when an attribute makes them visible.
            /// </summary>
            private void BuildFields(Type type, bool defaultSerializationOff, FieldInfo[] fields,
                List<TypeInfoItem> attributes, List<TypeInfoItem> elements, List<TypeInfoItem> differentParts,
                ref MemberInfo parentReference)
            {
                TypeInfoItem item = null;
                foreach (FieldInfo fieldInfo in fields)
                {
                    if (item == null)
                        item = new TypeInfoItem();

                    bool addToList = false;
                    // Default rule: a public field is serialized unless the class turned default
                    // serialization off.
                    bool visible = fieldInfo.IsPublic && !defaultSerializationOff;

                    item.FieldInfo = fieldInfo;
                    item.IsCollection = fieldInfo.FieldType.GetInterface("ICollection") != null;
                    item.IsArray = fieldInfo.FieldType.IsArray;
                    item.Name = fieldInfo.Name;
                    BuildTypeInfoItem(type, fieldInfo, item, fieldInfo.GetCustomAttributes(true), ref visible,
                        ref parentReference, ref addToList);

                    if (visible)
                    {
                        // Each visible item goes to exactly one list: XML attributes; members with
                        // a part name or auto-part path, which are written into separate parts for
                        // C1dx; or ordinary child elements.
                        if (item.IsAttribute)
                            attributes.Add(item);
                        else
                            if (String.IsNullOrEmpty(item.PartName) && String.IsNullOrEmpty(item.AutoPartNamePath))
                                elements.Add(item);
                            else
                                differentParts.Add(item);

                        item = null;
                    }
                }
            }

            /// <summary>
            /// Works like BuildFields for properties, with extra rules. Write-only properties are
            /// never considered, and a visible read-only property is kept only when it carries a
            /// serialization attribute. That lets read-only collection or content properties be
            /// filled in place on load, through the CanWrite branch of ResolveObjectType.
            /// </summary>
            private void BuildProperties(Type type, bool defaultSerializationOff, PropertyInfo[] properties,
                PropertyInfo[] publicProperties, PropertyInfo[] nonPublicProperties,
                List<TypeInfoItem> attributes, List<TypeInfoItem> elements, List<TypeInfoItem> differentParts,
                ref MemberInfo parentReference)
            {
                TypeInfoItem item = null;
                bool result;
                bool hasSerializationAttrs;
                
                foreach (PropertyInfo propInfo in properties)
                {
                    if (propInfo.CanRead)
                    {
                        if (item == null)
                            item = new TypeInfoItem();

                        result = false;
                        hasSerializationAttrs = false;
                        // Default visibility means membership in the public list, found by
                        // comparing PropertyInfo objects. With default serialization off, every
                        // property starts hidden.
                        if (!defaultSerializationOff)
                        {
                            foreach (PropertyInfo pi in publicProperties)
                                if (propInfo == pi)
                                {
                                    result = true;
                                    break;
                                }
                        }

                        item.PropertyInfo = propInfo;
                        item.IsCollection = propInfo.PropertyType.GetInterface("ICollection") != null;
                        item.IsArray = propInfo.PropertyType.IsArray;
                        item.Name = propInfo.Name;

                        object[] attrs = propInfo.GetCustomAttributes(true);
                        BuildTypeInfoItem(type, propInfo, item, attrs, ref result, ref parentReference, ref hasSerializationAttrs);
                        
                        
                        if (result)
                        {
                            // A read-only property without attributes is dropped here even when
                            // public: there is no setter to restore it, and no attribute asked for
                            // filling it in place.
                            if (propInfo.CanWrite || hasSerializationAttrs)
                            {
                                if (item.IsAttribute)
                                    attributes.Add(item);
                                else
                                    if (String.IsNullOrEmpty(item.PartName) && String.IsNullOrEmpty(item.AutoPartNamePath))
                                        elements.Add(item);
                                    else
                                        differentParts.Add(item);
                                item = null;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Linear search by serialized name across the three lists, attributes first.
            /// Deserialization calls it for every XML attribute and child element, so a name that
            /// appears in two lists resolves to the first match.
            /// </summary>
            public TypeInfoItem FindItemByName(string name)
            {
                foreach (TypeInfoItem item in _attributes)
                {
                    if (item.Name == name)
                        return item;
                }

                foreach (TypeInfoItem item in _elements)
                {
                    if (item.Name == name)
                        return item;
                }

                foreach (TypeInfoItem item in _differentParts)
                {
                    if (item.Name == name)
                        return item;
                }

                return null;
            }

            /// <summary>
            /// Invokes the no-argument constructor found when the TypeInfo was built. It throws
            /// when the type has none, for example a class whose only constructors take parameters.
            /// </summary>
            public object CreateInstance()
            {
                if (_constructorInfo == null)
                    throw new Exception(Strings.Serializer.Errors.Constructor);

                return _constructorInfo.Invoke(null);
            }

            /// <summary>
            /// Stores parent in the member marked C1ParentReference, but only when parent fits that
            /// member's type. A null parent, or one of another type, leaves the member unchanged.
            /// </summary>
            public void SetParent(object obj, object parent)
            {
                if (_parentReference == null) return;
                FieldInfo fi = _parentReference as FieldInfo;
                if (fi != null)
                {
                    if (fi.FieldType.IsInstanceOfType(parent))
                        fi.SetValue(obj, parent);
                }
                else
                {
                    PropertyInfo pi = (PropertyInfo)_parentReference;
                    if (pi.PropertyType.IsInstanceOfType(parent))
                        pi.SetValue(obj, parent, null);
                }
            }

            public TypeInfoItem[] Attributes
            {
                get
                {
                    return _attributes;
                }
            }

            public TypeInfoItem[] Elements
            {
                get
                {
                    return _elements;
                }
            }

            public TypeInfoItem[] DifferentParts
            {
                get
                {
                    return _differentParts;
                }
            }

            public bool IgnoreTypeConverter
            {
                get
                {
                    return _ignoreTypeConverter;
                }
            }

            public ConstructorInfo ConstructorInfo
            {
                get
                {
                    return _constructorInfo;
                }
            }

            public string PartName
            {
                get
                {
                    return _partName;
                }
            }

            private TypeInfoItem[] _attributes;
            private TypeInfoItem[] _elements;
            private TypeInfoItem[] _differentParts;
            private ConstructorInfo _constructorInfo;
            private MemberInfo _parentReference;
            private bool _defaultSerializationOff;
            private bool _ignoreTypeConverter;
            private string _partName;
        }


        /// <summary>
        /// Which save formats a member is written in. It is Both unless C1C1dOnlySerializable or
        /// C1OpenXmlOnlySerializable is present.
        /// </summary>
        enum C1DocumentFormatsEnum
        {
            Both,
            C1d,
            OpenXml
        }


        /// <summary>
        /// One serializable member or, for collection items and the root object, a synthetic
        /// descriptor with neither FieldInfo nor PropertyInfo set. The flags come from
        /// BuildTypeInfoItem and steer SerializeObject and DeserializeObject.
        /// </summary>
        class TypeInfoItem
        {
            /// <summary>
            /// Determines, if serialization of item needed and retrieves value to serialize.
            /// </summary>
            /// <param name="obj">Owner object.</param>
            /// <param name="propValue">Value to serialize.</param>
            /// <returns>true, if serialization of item needed. false with propValue == null
            /// instead of true with propValue == null - cos reason to don't serialize is more important</returns>
            public bool IsSerializationNeeded(object obj, out object propValue)
            {
                propValue = null;

                // A ShouldSerialize method overrides every later rule, including the null,
                // default-value and empty-collection checks, so it can force a null or an empty
                // collection to be written.
                if (ShouldSerializeMethod != null)
                {
                    if (!(bool)ShouldSerializeMethod.Invoke(obj, null))
                        return false;

                    propValue = GetValue(obj);

                    return true;
                }

                // Indexed properties need arguments that GetValue cannot supply, so they are never
                // written.
                if (PropertyInfo != null && PropertyInfo.GetIndexParameters().Length > 0)
                    return false;

                // just to retrieve value of item
                propValue = GetValue(obj);

                // if no default value and value is null - don't serialize
                if (DefaultValue == null && propValue == null)
                    return false;

                // if has default value and value is equal to default - don't serialize
                if (propValue != null && DefaultValue != null && propValue.Equals(DefaultValue))
                    return false;

                // Empty collections are left out, for example a List with Count 0 produces no
                // element, so on load the member keeps whatever the object's constructor put
                // there.
                ICollection collection = propValue as ICollection;
                if (collection != null && collection.Count == 0)
                    return false;

                return true;
            }

            /// <summary>
            /// Uses the field when one is set, otherwise the property. A synthetic item with
            /// neither set has no value to read, so this is only called for items built from
            /// members.
            /// </summary>
            public object GetValue(object obj)
            {
                if (FieldInfo != null)
                    return FieldInfo.GetValue(obj);
                return PropertyInfo.GetValue(obj, null);
            }

            public void SetValue(object obj, object propValue)
            {
                if (FieldInfo != null)
                {
                    FieldInfo.SetValue(obj, propValue);
                    return;
                }
                PropertyInfo.SetValue(obj, propValue, null);
            }

            /// <summary>
            /// Matches a member's restriction against the format being written: C1d-only members go
            /// only to C1d output, and OpenXml-only members go only to C1dx output.
            /// </summary>
            public bool IsSerializable(C1DocumentFormatEnum format)
            {
                return (Formats == C1DocumentFormatsEnum.Both) ||
                    (Formats == C1DocumentFormatsEnum.C1d && format == C1DocumentFormatEnum.C1d) ||
                    (Formats == C1DocumentFormatsEnum.OpenXml && format == C1DocumentFormatEnum.C1dx);
            }

            /// <summary>
            /// A field counts as writable here, even a readonly one, because FieldInfo.SetValue can
            /// assign it; a property needs a setter.
            /// </summary>
            public bool CanWrite
            {
                get
                {
                    return FieldInfo != null || PropertyInfo.CanWrite;
                }
            }

            /// <summary>
            /// Declared type of the member, used for converter lookup and type checks. RealName
            /// below is the member's own name, unlike Name, which an XmlElement or XmlAttribute
            /// attribute may have changed.
            /// </summary>
            public Type ItemType
            {
                get
                {
                    if (FieldInfo != null)
                        return FieldInfo.FieldType;
                    return PropertyInfo.PropertyType;
                }
            }

            public string RealName
            {
                get
                {
                    if (FieldInfo != null)
                        return FieldInfo.Name;
                    return PropertyInfo.Name;
                }
            }

            public bool IsCollection;
            public bool IsArray;

            public bool IsAttribute;
            public bool IsReference;
            public bool IsReferenceDest;
            public bool IsItemsAreReferences;
            public bool IsItemsAreReferencesDest;
            public bool CheckSerializable;
            public bool IgnoreDeserializeError;

            public string Namespace;
            public string Name;
            public C1TypeSerializationEnum TypeSerialization;
            public object DefaultValue;
            public PropertyInfo PropertyInfo;
            public FieldInfo FieldInfo;
            public MethodInfo ShouldSerializeMethod;

            public C1DocumentFormatsEnum Formats;

            // C1OpenXmlSerializationAttribute
            public string PartName;
            public bool AutoPartName;           // autogenerate part file name
            /// <summary>
            /// Directory under which generated part names are created. It is relative to the parent
            /// part's directory unless it starts with a slash.
            /// </summary>
            public string AutoPartNamePath;
        }

        /// <summary>
        /// One entry of a C1dx package. When saving, a part is created with the type it holds and
        /// filled through Stream, an in-memory buffer created on first access. When loading, a part
        /// wraps the zip entry it came from. Names always use forward slashes, so lookups match
        /// whatever separators the Path methods produce.
        /// </summary>
        class Part : IDisposable
        {
            public Part(string name, Type type)
            {
                _name = name.Replace('\\', '/');
                _type = type;
            }

            public Part(string name, C1ZipEntry zipEntry)
            {
                _name = name.Replace('\\', '/');
                _zipEntry = zipEntry;
            }

            /// <summary>
            /// The finalizer releases the buffer if Dispose was never called.
            /// </summary>
            ~Part()
            {
                Dispose();
            }

            public void Dispose()
            {
                if (_stream != null)
                {
                    _stream.Dispose();
                    _stream = null;
                }
            }

            /// <summary>
            /// Each new id is one more than the highest existing id. The first id is 1, and after
            /// ids 1 and 3 the next is 4. Ids appear in the XML as rIdN.
            /// </summary>
            public Relationship AddRelationship(Part part)
            {
                if (_relationships == null)
                    _relationships = new List<Relationship>();

                int id = 0;
                foreach (Relationship r in _relationships)
                    id = Math.Max(id, r.Id);

                Relationship relationship = new Relationship(id + 1, part);
                _relationships.Add(relationship);
                return relationship;
            }

            public string Name
            {
                get
                {
                    return _name;
                }
            }

            /// <summary>
            /// Directory part of the name. GetDirectoryName can return platform separators, and for
            /// a top-level name such as "root.xml" it returns an empty string.
            /// </summary>
            public string Path
            {
                get
                {
                    return System.IO.Path.GetDirectoryName(_name);
                }
            }

            public Type Type
            {
                get
                {
                    return _type;
                }
            }

            /// <summary>
            /// Created on demand; any read of this property, including the comparisons in
            /// Parts.FindByStream, creates the buffer.
            /// </summary>
            public Stream Stream
            {
                get
                {
                    if (_stream == null)
                        _stream = new MemoryStream();
                    return _stream;
                }
            }

            public C1ZipEntry ZipEntry
            {
                get
                {
                    return _zipEntry;
                }
            }

            public List<Relationship> Relationships
            {
                get
                {
                    return _relationships;
                }
                set
                {
                    _relationships = value;
                }
            }

            public bool HasRelationships
            {
                get
                {
                    return _relationships != null && _relationships.Count > 0;
                }
            }

            void IDisposable.Dispose()
            {
                Dispose();
            }

            private string _name;
            private Type _type;
            private Stream _stream;
            private C1ZipEntry _zipEntry;
            private List<Relationship> _relationships;
        }

        /// <summary>
        /// All parts of the package being written or read. The part serializers add to it through
        /// the owning Serializer.
        /// </summary>
        class Parts : List<Part>
        {
            /// <summary>
            /// Finds which part an XmlTextWriter is writing into by comparing the writer's base
            /// stream with each part's buffer. SerializeElementInDifferentPart relies on this to
            /// find the parent of a new part.
            /// </summary>
            public Part FindByStream(Stream stream)
            {
                foreach (Part part in this)
                    if (part.Stream == stream)
                        return part;
                return null;
            }

            /// <summary>
            /// Case-insensitive match after converting backslashes; for example "Pages\Page1.XML"
            /// finds a part named "pages/page1.xml".
            /// </summary>
            public Part FindByName(string name)
            {
                name = name.Replace('\\', '/');

                foreach (Part part in this)
                    if (String.Compare(part.Name, name, true) == 0)
                        return part;
                return null;
            }
        }

        /// <summary>
        /// Numbered link from one part to another. It appears as an rIdN attribute value in the
        /// parent's XML and as an entry in the parent's .rels file.
        /// </summary>
        class Relationship
        {
            public Relationship(int id, Part part)
            {
                Id = id;
                Part = part;
            }

            public int Id;
            public Part Part;
        }
#endregion

        /// <summary>
        /// Raw metafile bytes, wrapped in a class so that PartSerializer.GetSerializer can route
        /// them to MetafilePartSerializer.
        /// </summary>
        internal class MetafileData
        {
            public MetafileData(byte[] data)
            {
                this.Data = data;
            }

            public byte[] Data;
        }

        /// <summary>
        /// Strategy for members stored in their own package part. Serialize writes the value into a
        /// new part registered in serializer._parts and returns that part so the caller can link to
        /// it. Deserialize reads the linked part and sets the member on parentObject. One shared
        /// instance per kind is chosen by value on save and by declared member type on load.
        /// </summary>
        abstract class PartSerializer
        {
            public abstract Part Serialize(Serializer serializer, Part parentPart, object o, TypeInfoItem typeInfoItem);
            public abstract void Deserialize(Serializer serializer, XmlTextReader reader,
                Part parentPart, Part childPart, object parentObject, TypeInfoItem childTypeInfoItem);

            /// <summary>
            /// Chooses by the runtime value. Anything that is not an image, icon, metafile or font
            /// goes to CommonPartSerializer, which writes XML.
            /// </summary>
            public static PartSerializer GetSerializer(object value)
            {
                if (value is Image)
                    return s_ImagePartSerializer;
                if (value is Icon)
                    return s_IconPartSerializer;
                if (value is MetafileData)
                    return s_MetafilePartSerializer;
                if (value is EmbeddedFontData)
                    return s_EmbeddedFontPartSerializer;
                return s_CommonPartSerializer;
            }

            /// <summary>
            /// Load-side counterpart. It decides from the member's declared type because no value
            /// exists yet.
            /// </summary>
            public static PartSerializer GetSerializer(TypeInfoItem typeInfoItem)
            {
                if (typeof(Image).IsAssignableFrom(typeInfoItem.ItemType))
                    return s_ImagePartSerializer;
                if (typeof(Icon).IsAssignableFrom(typeInfoItem.ItemType))
                    return s_IconPartSerializer;
                if (typeof(MetafileData).IsAssignableFrom(typeInfoItem.ItemType))
                    return s_MetafilePartSerializer;
                if (typeof(EmbeddedFontData).IsAssignableFrom(typeInfoItem.ItemType))
                    return s_EmbeddedFontPartSerializer;
                return s_CommonPartSerializer;
            }

            /// <summary>
            /// Builds the part name for a member. With AutoPartName it numbers files under
            /// AutoPartNamePath and takes the first index not already in serializer._parts; for
            /// prefix "image", extension "png" and path "images" it tries images/image1.png, then
            /// images/image2.png, and so on. Otherwise PartName is used. Paths starting with a
            /// slash count from the package root, and other paths from the parent part's directory.
            /// </summary>
            protected static string BuildPartName(Serializer serializer, Part parentPart, TypeInfoItem typeInfoItem,
                string autoPartNamePrefix, string autoPartNameExtension)
            {
                if (typeInfoItem.AutoPartName)
                {
                    string path;
                    if (typeInfoItem.AutoPartNamePath.StartsWith("/") ||
                        typeInfoItem.AutoPartNamePath.StartsWith("\\"))
                        path = Utils.RemoveLeadingSlash(typeInfoItem.AutoPartNamePath);
                    else
                        path = Utils.RemoveLeadingSlash(Path.GetDirectoryName(parentPart.Name) + "/" +
                            typeInfoItem.AutoPartNamePath);

                    string name;
                    int i = 1;
                    // The loop ends because each existing part holds only one name, so some index
                    // is always free.
                    while(true)
                    {
                        name = String.Format("{0}/{1}{2}.{3}", path, autoPartNamePrefix, i, autoPartNameExtension);
                        if (serializer._parts.FindByName(name) == null)
                            return name;
                        i++;
                    }
                }
                else
                {
                    // we permitted two styles of part name definition
                    if (typeInfoItem.PartName.StartsWith("/") || typeInfoItem.PartName.StartsWith("\\"))
                        return Utils.RemoveLeadingSlash(typeInfoItem.PartName);
                    
                    // Relative name: a parent "pages/page1.xml" with PartName "data.xml" gives
                    // "pages/data.xml".
                    return Utils.RemoveLeadingSlash(Path.GetDirectoryName(parentPart.Name) + "/" +
                        typeInfoItem.PartName);
                }
            }

            /// <summary>
            /// The serializers hold no state, so one instance of each serves all Serializer
            /// objects.
            /// </summary>
            static ImagePartSerializer s_ImagePartSerializer = new ImagePartSerializer();
            static CommonPartSerializer s_CommonPartSerializer = new CommonPartSerializer();
            static IconPartSerializer s_IconPartSerializer = new IconPartSerializer();
            static MetafilePartSerializer s_MetafilePartSerializer = new MetafilePartSerializer();
            static EmbeddedFontPartSerializer s_EmbeddedFontPartSerializer = new EmbeddedFontPartSerializer();
        }

        class MetafilePartSerializer : PartSerializer
        {
            public override Part Serialize(Serializer serializer, Part parentPart, object o, TypeInfoItem typeInfoItem)
            {
                // The metafile bytes are written unchanged into a numbered .emf part.
                MetafileData metafileData = (MetafileData)o;
                string name = BuildPartName(serializer, parentPart, typeInfoItem, "image", "emf");
                Part part = new Part(name, o.GetType());
                serializer._parts.Add(part);
                part.Stream.Write(metafileData.Data, 0, metafileData.Data.Length);
                return part;
            }

            public override void Deserialize(Serializer serializer, XmlTextReader reader, Part parentPart, Part childPart,
                object parentObject, TypeInfoItem childTypeInfoItem)
            {
                try
                {
                    // Utils.Decompress supplies the entry's contents as a stream, and ToArray
                    // copies them into the wrapper object.
                    MetafileData metafileData = new MetafileData(Utils.Decompress(childPart.ZipEntry).ToArray());
                    childTypeInfoItem.SetValue(parentObject, metafileData);
                }
                catch
                {
                    // With IgnoreDeserializeError the member keeps its current value; otherwise
                    // the original exception is rethrown unchanged. The other part serializers
                    // follow the same rule.
                    if (!childTypeInfoItem.IgnoreDeserializeError)
                        throw;
                }
            }
        }

        class ImagePartSerializer : PartSerializer
        {
            public override Part Serialize(Serializer serializer, Part parentPart, object o, TypeInfoItem typeInfoItem)
            {
                Image img = o as Image;
                string format = null;
                MemoryStream ms = null;

                // Picks the file extension from the image's original format. MemoryBmp is saved as
                // bmp and Wmf under the emf extension; unknown formats leave format null.
                if (img.RawFormat.Guid == ImageFormat.Bmp.Guid)
                    format = "bmp";
                else if (img.RawFormat.Guid == ImageFormat.Emf.Guid)
                    format = "emf";
                else if (img.RawFormat.Guid == ImageFormat.Exif.Guid)
                    format = "exif";
                else if (img.RawFormat.Guid == ImageFormat.Gif.Guid)
                    format = "gif";
                else if (img.RawFormat.Guid == ImageFormat.Icon.Guid)
                    format = "icon";
                else if (img.RawFormat.Guid == ImageFormat.Jpeg.Guid)
                    format = "jpeg";
                else if (img.RawFormat.Guid == ImageFormat.MemoryBmp.Guid)
                    format = "bmp";
                else if (img.RawFormat.Guid == ImageFormat.Png.Guid)
                    format = "png";
                else if (img.RawFormat.Guid == ImageFormat.Tiff.Guid)
                    format = "tiff";
                else if (img.RawFormat.Guid == ImageFormat.Wmf.Guid)
                    format = "emf";

                try
                {
                    // Unknown formats are re-encoded as PNG. A known format is saved in its own
                    // encoding, and if that returns null the image is saved as PNG instead, with
                    // the extension changed to match.
                    if (format == null)
                    {
                        ms = GraphicsUtils.SaveImageToStream(img, ImageFormat.Png);
                        format = "png";
                    }
                    else
                    {
                        ms = GraphicsUtils.SaveImageToStream(img, img.RawFormat);
                        if (ms == null)
                        {
                            ms = GraphicsUtils.SaveImageToStream(img, ImageFormat.Png, false);
                            format = "png";
                        }
                    }

                    string name = BuildPartName(serializer, parentPart, typeInfoItem, "image", format);
                    Part part = new Part(name, o.GetType());
                    serializer._parts.Add(part);
                    // The bytes are copied into the part's own buffer, so the temporary stream can
                    // be closed in finally.
                    byte[] bytes = ms.ToArray();
                    part.Stream.Write(bytes, 0, bytes.Length);
                    return part;
                }
                finally
                {
                    if (ms != null)
                        ms.Close();
                }
            }

            public override void Deserialize(Serializer serializer, XmlTextReader reader, Part parentPart, Part childPart,
                object parentObject, TypeInfoItem childTypeInfoItem)
            {
                try
                {
                    // The decompressed stream is not disposed; Image.FromStream needs its source
                    // stream to stay open for as long as the image is used.
                    Image image = Image.FromStream(Utils.Decompress(childPart.ZipEntry));
                    childTypeInfoItem.SetValue(parentObject, image);
                }
                catch
                {
                    if (!childTypeInfoItem.IgnoreDeserializeError)
                        throw;
                }
            }
        }

        class IconPartSerializer : PartSerializer
        {
            public override Part Serialize(Serializer serializer, Part parentPart, object o, TypeInfoItem typeInfoItem)
            {
                Icon icon = o as Icon;
                string name = BuildPartName(serializer, parentPart, typeInfoItem, "icon", "ico");
                Part part = new Part(name, o.GetType());
                serializer._parts.Add(part);
                // Icon.Save writes the icon file format into the part buffer, which gets a
                // numbered iconN.ico name.
                icon.Save(part.Stream);
                return part;
            }

            public override void Deserialize(Serializer serializer, XmlTextReader reader, Part parentPart, Part childPart,
                object parentObject, TypeInfoItem childTypeInfoItem)
            {
                try
                {
                    Icon icon = new Icon(Utils.Decompress(childPart.ZipEntry));
                    childTypeInfoItem.SetValue(parentObject, icon);
                }
                catch
                {
                    if (!childTypeInfoItem.IgnoreDeserializeError)
                        throw;
                }
            }
        }

        class CommonPartSerializer : PartSerializer
        {
            public override Part Serialize(Serializer serializer, Part parentPart, object o, TypeInfoItem typeInfoItem)
            {
                // The value's class name is the prefix for generated names. The value is written
                // as a complete element through SerializeObject, so its own different-part members
                // become relationships of this new part; FindByStream finds the new part through
                // the new writer's stream.
                string name = BuildPartName(serializer, parentPart, typeInfoItem, o.GetType().Name, "xml");
                Part part = new Part(name, o.GetType());
                serializer._parts.Add(part);

                XmlTextWriter writer = serializer.CreateXmlWriter(part.Stream);
                serializer.SerializeObject(writer, o, typeInfoItem.Name, typeInfoItem, false, null);
                writer.Flush();
 
                return part;
            }

            public override void Deserialize(Serializer serializer, XmlTextReader reader, Part parentPart, Part childPart,
                object parentObject, TypeInfoItem childTypeInfoItem)
            {
                // Reads the child part as a separate XML document, with object creation allowed
                // and a null starting result, so a new object is built. If the part's root holds
                // only "ReF_n" text, the id comes back instead and the member is set later by
                // DeserializeFixupReferences.
                object result = null;
                try
                {
                    long referenceId;
                    using (Stream stream = Utils.Decompress(childPart.ZipEntry))
                    {
                        using (XmlTextReader childReader = new XmlTextReader(stream))
                        {
                            // XmlResolver set to null keeps external DTDs and entities from being
                            // loaded. Whitespace is dropped because DeserializeObject rejects any
                            // node other than elements, text and end tags.
                            childReader.XmlResolver = null;
                            childReader.WhitespaceHandling = WhitespaceHandling.None;
                            childReader.MoveToContent();
                            serializer.DeserializeObject(childPart, childReader, parentObject, childTypeInfoItem, ref result, out referenceId, true);
                        }
                    }
                    if (referenceId == 0)
                    {
                        // Read-only members were already filled in place through
                        // ResolveObjectType, so only writable ones are assigned.
                        if (childTypeInfoItem.CanWrite)
                            childTypeInfoItem.SetValue(parentObject, result);
                    }
                    else
                        serializer.AddReferenceLink(referenceId, parentObject, childTypeInfoItem);
                }
                catch
                {
                    if (!childTypeInfoItem.IgnoreDeserializeError)
                        throw;
                }
            }
        }

        class EmbeddedFontPartSerializer : PartSerializer
        {
            public override Part Serialize(Serializer serializer, Part parentPart, object o, TypeInfoItem typeInfoItem)
            {
                EmbeddedFontData data = o as EmbeddedFontData;
                // The font bytes go unchanged into a numbered .ttf part.
                string name = BuildPartName(serializer, parentPart, typeInfoItem, "font", "ttf");
                Part part = new Part(name, o.GetType());
                serializer._parts.Add(part);
                part.Stream.Write(data.Data, 0, data.Data.Length);
                return part;
            }

            public override void Deserialize(Serializer serializer, XmlTextReader reader, Part parentPart, Part childPart,
                object parentObject, TypeInfoItem childTypeInfoItem)
            {
                try
                {
                    using (Stream s = Utils.Decompress(childPart.ZipEntry))
                    {
                        // The buffer is sized from the decompressed stream's Length, so that
                        // stream must report a length.
                        byte[] buf = new byte[s.Length];
                        s.Read(buf, 0, buf.Length);
                        childTypeInfoItem.SetValue(parentObject, new EmbeddedFontData(buf));
                    }
                }
                catch
                {
                    if (!childTypeInfoItem.IgnoreDeserializeError)
                        throw;
                }
            }
        }

        /// <summary>
        /// Marker text written for null values and recognized by IsNull on load. A string member
        /// whose real value equals this text also reads back as null.
        /// </summary>
        const string cNullConst = "{6A9BA82D-5458-41AD-B81C-15F7E6965F63}";

        const string cDefaultRootPartName = "root.xml";
        const string cDefaultRootPartType = "root"; // not used but reserved

        /// <summary>
        /// Fixed name of the package-level relationships entry. Deserialize compares lowercased
        /// entry names with it.
        /// </summary>
        const string cPackageRelationshipsPartName = "_rels/.rels";
        const string cProcessingInstruction = "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"";

        /// <summary>
        /// Alias table and reflection cache, both owned by this serializer instance.
        /// </summary>
        Aliases _aliases = new Aliases();
        TypeInfoCache _cache = new TypeInfoCache();


        /// <summary>
        /// CreateXmlWriter applies these to every writer; Indentation matters only with
        /// Formatting.Indented.
        /// </summary>
        Formatting _formatting;
        int _indentation = 4;

        /// <summary>
        /// Both are false unless set, so unknown attributes and elements make deserialization
        /// throw.
        /// </summary>
        bool _skipUnknownAttributes;
        bool _skipUnknownElements;

        // calls after every some steps
        LongOperationEventHandler _longOperation;

        // parts of document - available only if format is C1DocumentFormatEnum.C1dx
        Parts _parts;

        /// <summary>
        /// Counter for the ids handed out by SerializeGetReferenceId. SerializeObject resets it to
        /// 1, with the root registered under id 1.
        /// </summary>
        long _nextReferenceId;                              // for serialization
        /// <summary>
        /// Pending references collected during one deserialization and resolved at its end.
        /// </summary>
        List<ReferenceLink> _referencesLinks;
        /// <summary>
        /// Object-to-id map for the current serialization. Dictionary uses the objects' own Equals
        /// and GetHashCode, so two distinct objects that compare equal get the same id.
        /// </summary>
        Dictionary<object, long> _serializeReferences;      // for serialization
        /// <summary>
        /// Id-to-object map, filled by CreateObject from ref attributes.
        /// </summary>
        Dictionary<long, object> _deserializeReferences;    // for deserialization


        /// <summary>
        /// Format version taken from the first FormatVersion attribute read in the latest
        /// deserialization.
        /// </summary>
        C1FormatVersion _formatVersion;

        //----------------------------------------
        // temporary data after call Serialize or Deserialize
        C1DocumentFormatEnum _format;
        /// <summary>
        /// Expected root type for a deserialization. It is checked against the first resolved type
        /// and then cleared, so nested objects are not checked.
        /// </summary>
        Type _rootType;
        //----------------------------------------

        //----------------------------------------
        static int[] s_VirtualProgressSteps = new int[] { 100, 1000, 10000, 100000 };
        //----------------------------------------

        //----------------------------------------
        // temporary data for long operation support
        Type[] _progressTypes;
        /// <summary>
        /// Progress state. _progressCur counts the objects counted so far; _progressMax, when above
        /// zero, is the expected total; _progressPriorComplete is the last fraction reported while
        /// serializing.
        /// </summary>
        int _progressMax;
        int _progressCur;
        double _progressPriorComplete;
        //----------------------------------------

        //----------------------------------------
        static ColorTypeConverter s_ColorTypeConverter = new ColorTypeConverter();
        //----------------------------------------

        //----------------------------------------
        static Dictionary<string, bool> s_SystemAssemblies = new Dictionary<string, bool>();

        static WpfColorTypeConverter s_WpfColorTypeConverter = new WpfColorTypeConverter();
        //----------------------------------------

        static Serializer()
        {
            // Lowercased assembly names whose types are written without an assembly name; only
            // mscorlib is listed.
            s_SystemAssemblies.Add("mscorlib", true);
        }

        #region Xml Serialization utilities

        /// <summary>
        /// Text for error messages: the reader's current line, column and node name.
        /// </summary>
        static string GetXmlPosition(XmlTextReader reader)
        {
            return string.Format(Strings.Serializer.Errors.XmlPositionMask,
                reader.LineNumber, reader.LinePosition, reader.LocalName);
        }

        /// <summary>
        /// Writes one xmlns declaration per entry. The prefix is the qualified name with its first
        /// six characters removed, and String.Remove throws if a name is shorter than six
        /// characters.
        /// </summary>
        static void WriteNamespaces(XmlTextWriter writer, XmlSerialization.XmlSerializerNamespaces namespaces)
        {
            if (namespaces != null)
            {
                XmlQualifiedName[] items = namespaces.ToArray();

                for (int i = 0; i < items.Length; ++i)
                    writer.WriteAttributeString(@"xmlns", items[i].Name.Remove(0, 6), null, items[i].Namespace);
            }
        }

        /// <summary>
        /// Builds the type name written to XML. A generic type's argument list is rebuilt
        /// recursively from the name before "[", so each argument follows the same rule;
        /// List&lt;int&gt; becomes System.Collections.Generic.List`1[[System.Int32]] because
        /// mscorlib is never qualified. The flag, as adjusted for the outer type, is passed down to
        /// the arguments. A qualified type from assembly Foo becomes its full name plus ",Foo",
        /// without version or key.
        /// </summary>
        internal static string GetTypeName(Type type, bool assemblyQualified)
        {
            string assemblyName = null;
            if (assemblyQualified)
            {
                assemblyName = type.Assembly.GetName().Name;
                if (s_SystemAssemblies.ContainsKey(assemblyName.ToLower()))
                    assemblyQualified = false;
            }

            if (type.IsGenericType)
            {
                StringBuilder sbName = new StringBuilder();

                // Strip off the generic arguments part, starting at "["
                string generic = type.FullName;
                generic = generic.Substring(0, generic.IndexOf('['));

                sbName.Append(assemblyQualified ? generic + "," + assemblyName : generic);
                sbName.Append('[');
                Type[] types = type.GetGenericArguments();
                foreach (Type t in types)
                {
                    sbName.Append('[');
                    sbName.Append(GetTypeName(t, assemblyQualified));
                    sbName.Append(']');
                }
                sbName.Append(']');
                return sbName.ToString();
            }

            else if (!assemblyQualified)
                return type.FullName;
            return type.FullName + "," + assemblyName;
        }

        internal static string GetAssemblyQualifiedTypeName(Type type)
        {
            return GetTypeName(type, true);
        }

        /// <summary>
        /// Writes a value to output writer using special "safe" method.
        /// </summary>
        /// <param name="writer">Output writer.</param>
        /// <param name="o">Value to output.</param>
        private static void SerializeFormatVersionAttribute(XmlTextWriter writer, object o)
        {
            // Writes FormatVersion only for objects that implement IC1FormatVersionProvider and
            // return a version. DeserializeObject keeps the first such attribute it reads.
            IC1FormatVersionProvider provider = o as IC1FormatVersionProvider;
            if (provider == null) return;

            C1FormatVersion formatVersion = provider.GetFormatVersion();
            if (formatVersion == null) return;
            
            writer.WriteAttributeString(@"FormatVersion", formatVersion.ToString());
        }

        /// <summary>
        /// Reference text; for example, id 5 gives "ReF_5".
        /// </summary>
        static string GetReferenceIdXmlValue(long referenceId)
        {
            return string.Format(@"ReF_{0}", referenceId);
        }

        /// <summary>
        /// Inverse of GetReferenceIdXmlValue: "ReF_12" sets referenceId to 12. The prefix test is
        /// case-sensitive, and long.Parse throws if the rest is not a number.
        /// </summary>
        static bool IsReference(string s, ref long referenceId)
        {
            if (s.StartsWith(@"ReF_"))
            {
                referenceId = long.Parse(s.Substring(4));
                return true;
            }
            else
                return false;
        }

        static bool IsNull(string s)
        {
            return s == cNullConst;
        }

        /// <summary>
        /// Values of the form rIdN are looked up among the current part's relationships; for
        /// example, "rId2" returns the part linked with id 2. Without a part (C1d format), or
        /// without a numeric suffix, nothing matches and the value is treated as ordinary text.
        /// </summary>
        static bool IsRelationship(Part part, string s, out Part destPart)
        {
            long referenceId;
            if (part != null && s.StartsWith(@"rId") && long.TryParse(s.Substring(3), out referenceId))
            {
                foreach (Relationship r in part.Relationships)
                    if (r.Id == referenceId)
                    {
                        destPart = r.Part;
                        return true;
                    }
            }
            destPart = null;
            return false;
        }

        #endregion

        #region Type Converter support

        /// <summary>
        /// Finds the converter used to write a value as text. Colors always get the converters
        /// defined above, and classes marked IgnoreTypeConverter get none. Otherwise
        /// TypeDescriptor's converter is used, unless it is one of the general-purpose converters
        /// that would only produce ToString text; null then sends the value down the
        /// member-by-member path. Errors from TypeDescriptor also yield null.
        /// </summary>
        TypeConverter GetTypeConverter(Type type)
        {
            if (type == typeof(Color))
                return s_ColorTypeConverter;
            if (type == typeof(System.Windows.Media.Color))
                return s_WpfColorTypeConverter;

            TypeInfo typeInfo = _cache.GetTypeInfo(type);
            if (typeInfo != null && typeInfo.IgnoreTypeConverter)
                return null;

            TypeConverter tc;
            try
            {
                tc = TypeDescriptor.GetConverter(type);
                if (tc != null)
                    if (tc.GetType().Equals(typeof(TypeConverter)) ||
                        tc.GetType().Equals(typeof(ComponentConverter)) ||
                        tc.GetType().Equals(typeof(ExpandableObjectConverter)) ||
                        tc.GetType().Equals(typeof(CollectionConverter)) ||
                        tc.GetType().Equals(typeof(ArrayConverter)))
                        tc = null;
            }
            catch
            {
                tc = null;
            }
            return tc;
        }

        #endregion

        #region  XmlReferenced links support

        /// <summary>
        /// Records a member that must be set once the referenced object is known.
        /// </summary>
        void AddReferenceLink(long referenceId, object obj, TypeInfoItem objProperty)
        {
            if (_referencesLinks == null)
                _referencesLinks = new List<ReferenceLink>();
            _referencesLinks.Add(new ReferenceLink(referenceId, obj, objProperty));
        }

        /// <summary>
        /// Records a list slot. The target is appended while references are resolved, after all
        /// directly read items, so a list mixing both kinds comes back with the referenced items at
        /// the end.
        /// </summary>
        void AddReferenceLink(long referenceId, IList list)
        {
            if (_referencesLinks == null)
                _referencesLinks = new List<ReferenceLink>();
            _referencesLinks.Add(new ReferenceLink(referenceId, list));
        }

        #endregion

        #region TalleRenProgress

        /// <summary>
        /// True when o is an instance of any listed type, derived types included.
        /// </summary>
        bool IsExistsInProgressTypes(object o)
        {
            foreach (Type type in _progressTypes)
                if (type.IsInstanceOfType(o))
                    return true;
            return false;
        }

        /// <summary>
        /// Counts one object and reports progress, but only when a handler is attached and o
        /// matches ProgressTypes; when ProgressTypes is null, every object matches.
        /// </summary>
        void CheckSerializeProgress(object o)
        {
            if (_longOperation == null)
                return;

            if (_progressTypes != null && !IsExistsInProgressTypes(o))
                return;

            // now increase progress
            _progressCur += 1;

            // With ProgressMax set, the fraction is count divided by maximum. It is reported only
            // when it has moved more than 0.009 since the last report, or when it reaches exactly
            // 1. For a maximum of 1000 that means about every tenth object, since 10/1000 = 0.010.
            // Counts past the maximum are not reported.
            if (_progressMax > 0)
            {
                if (_progressCur > _progressMax)
                    return;

                double complete = (double)_progressCur / (double)_progressMax;
                // don't report progress during each incrementation - database report can contain more
                // than 200 000 objects, and .NET is too slow for call this event so many times
                if (Math.Abs(complete - _progressPriorComplete) > 0.009 || _progressCur == _progressMax)
                {
                    OnLongOperation(complete);
                    _progressPriorComplete = complete;
                }
            }
            else
            {
                // virtual progress max
                int i = 0;
                for (; i < s_VirtualProgressSteps.Length; ++i)
                    if (_progressCur <= s_VirtualProgressSteps[i])
                        break;
                int vpm = i >= s_VirtualProgressSteps.Length ? int.MaxValue : s_VirtualProgressSteps[i];
                double complete = (double)_progressCur / (double)vpm;
                OnLongOperation(complete);
            }
        }

        /// <summary>
        /// Deserialization has no known total, so it always uses the stepped denominators and
        /// reports on every counted object.
        /// </summary>
        void CheckDeserializeProgress(object o)
        {
            if (_longOperation == null)
                return;

            if (_progressTypes != null && !IsExistsInProgressTypes(o))
                return;

            // now increase progress
            _progressCur += 1;

            int i = 0;
            for (; i < s_VirtualProgressSteps.Length; ++i)
                if (_progressCur <= s_VirtualProgressSteps[i])
                    break;
            int vpm = i >= s_VirtualProgressSteps.Length ? int.MaxValue : s_VirtualProgressSteps[i];
            double complete = (double)_progressCur / (double)vpm;
            OnLongOperation(complete);
        }

        #endregion

        /// <summary>
        /// Answers assembly load requests by exact full-name match against assemblies already
        /// loaded in the domain, so type names recorded with assembly names can bind to copies that
        /// are already loaded. It is attached only for the length of one serialize or deserialize
        /// call.
        /// </summary>
        Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            AppDomain domain = (AppDomain)sender;
            foreach (Assembly assembly in domain.GetAssemblies())
            {
                if (assembly.FullName == args.Name)
                    return assembly;
            }
            return null;
        }

        /// <summary>
        /// An OwnedCollection receives items through AddWhenDeserialize instead of IList.Add.
        /// </summary>
        void AddToList(IList list, object obj)
        {
            OwnedCollection ownedCollection = list as OwnedCollection;
            if (ownedCollection == null)
                list.Add(obj);
            else
                ownedCollection.AddWhenDeserialize(obj);
        }

        /// <summary>
        /// Writes the members of o in a fixed order. XmlTextWriter accepts attributes only before
        /// an element's child content, so plain attributes come first, then the members stored in
        /// other parts, which C1dx also writes as rIdN attributes, and only then child elements. In
        /// C1d the other-part members are written inline as ordinary elements.
        /// </summary>
        void MapType(XmlTextWriter writer, object o)
        {
            TypeInfo typeInfo = _cache.GetTypeInfo(o.GetType());
            object propValue;
            // attributes
            foreach (TypeInfoItem item in typeInfo.Attributes)
            {
                // check serialization format
                if (!item.IsSerializable(_format))
                    continue;

                if (item.IsSerializationNeeded(o, out propValue))
                    SerializeAttribute(writer, item, propValue);
            }

            object propValueDp;
            if (_format == C1DocumentFormatEnum.C1dx)
            {
                // differentParts
                foreach (TypeInfoItem item in typeInfo.DifferentParts)
                {
                    if (!item.IsSerializable(_format))
                        continue;

                    if (item.IsSerializationNeeded(o, out propValueDp))
                        SerializeElementInDifferentPart(writer, item, propValueDp);
                }
            }
            else
            {
                // differentParts
                foreach (TypeInfoItem item in typeInfo.DifferentParts)
                {
                    if (!item.IsSerializable(_format))
                        continue;

                    if (item.IsSerializationNeeded(o, out propValue))
                        SerializeElement(writer, item, propValue);
                }
            }


            object propValueEl;
            // elements
            foreach (TypeInfoItem item in typeInfo.Elements)
            {
                if (!item.IsSerializable(_format))
                    continue;

                if (item.IsSerializationNeeded(o, out propValueEl))
                    SerializeElement(writer, item, propValueEl);
            }
        }

        /// <summary>
        /// Runs after the whole tree has been read, so forward references resolve. Each link sets a
        /// member or appends to a list, and an id that no element declared with ref throws.
        /// </summary>
        void DeserializeFixupReferences()
        {
            object objReferenced;
            if (_referencesLinks == null)
                return;

            foreach (ReferenceLink link in _referencesLinks)
            {
                if (!_deserializeReferences.TryGetValue(link.ReferenceId, out objReferenced))
                    throw new Exception(string.Format(Strings.Serializer.Errors.ResolveReference,
                        link.ReferenceId));
                if (link.List == null)
                    link.ObjProperty.SetValue(link.Obj, objReferenced);
                else
                    AddToList(link.List, objReferenced);
            }
        }

        /// <summary>
        /// Notifies objects that implement IC1SerializableObject once their content or converter
        /// text has been read.
        /// </summary>
        void DoAfterDeserialize(object obj)
        {
            IC1SerializableObject serializable = obj as IC1SerializableObject;
            if (serializable != null)
                serializable.AfterDeserialization();
        }

        /// <summary>
        /// Gives a new object its parent in two ways: through a member marked C1ParentReference,
        /// and through IC1SerializableObject.SetParent. For list items the parent is the list
        /// itself; for members it is the owning object.
        /// </summary>
        void DoSetParent(object obj, TypeInfo objTypeInfo, object parent)
        {
            if (objTypeInfo != null)
                objTypeInfo.SetParent(obj, parent);
            IC1SerializableObject serializable = obj as IC1SerializableObject;
            if (serializable != null)
                serializable.SetParent(parent);
        }

        /// <summary>
        /// Returns the id already given to obj, or assigns the next one. Ids are unique within one
        /// SerializeObject run, which starts counting with the root at 1.
        /// </summary>
        long SerializeGetReferenceId(object obj)
        {
            long referenceId;
            if (_serializeReferences == null)
            {
                _nextReferenceId++;
                referenceId = _nextReferenceId;
                _serializeReferences = new Dictionary<object, long>();
                _serializeReferences.Add(obj, referenceId);
            }
            else
                if (!_serializeReferences.TryGetValue(obj, out referenceId))
                {
                    _nextReferenceId++;
                    referenceId = _nextReferenceId;
                    _serializeReferences.Add(obj, referenceId);
                }
            return referenceId;
        }

        /// <summary>
        /// Name used for the type attribute and as the element name of collection items. A
        /// registered alias wins. Types from the assembly containing C1PrintDocument are written
        /// without an assembly name, and others with it (mscorlib excepted). Utils.EncodeTypeName
        /// then converts the name for use in XML. Any setting other than Default gives null.
        /// </summary>
        string SerializeGetTypeName(object o, C1TypeSerializationEnum typeSerialization)
        {
            Type type = o.GetType();
            string typeName = null;

            switch (typeSerialization)
            {
                case C1TypeSerializationEnum.Default:

                    // first of all try to retireve alias of type
                    typeName = _aliases.GetAliasByType(type);
                    if (typeName == null)
                    {
                        // some optimizations
                        if (type.Assembly == typeof(C1PrintDocument).Assembly)
                            typeName = Utils.EncodeTypeName(GetTypeName(type, false));
                        else
                            typeName = Utils.EncodeTypeName(GetTypeName(type, true));
                    }

                    break;

                default:
                    break;
            }

            return typeName;
        }

        /// <summary>
        /// None writes nothing. Other values besides Default also write nothing, because
        /// SerializeGetTypeName returns null for them.
        /// </summary>
        void SerializeTypeName(XmlTextWriter writer, object o, C1TypeSerializationEnum typeSerialization)
        {
            // type name should not be serialized?
            if (typeSerialization == C1TypeSerializationEnum.None)
                return;

            string typeName = SerializeGetTypeName(o, typeSerialization);
            if (typeName != null)
                writer.WriteAttributeString(@"type", typeName);
        }

        /// <summary>
        /// ref="n" is written only for reference targets. The id may already exist if a reference
        /// to this object was written earlier, and every pointer to the object writes "ReF_n" with
        /// the same n.
        /// </summary>
        void SerializeReferenceAttribute(XmlTextWriter writer, object o, TypeInfoItem typeInfoItem)
        {
            if (!typeInfoItem.IsReferenceDest)
                return;

            long referenceId = SerializeGetReferenceId(o);
            writer.WriteAttributeString(@"ref", referenceId.ToString());
        }

        /// <summary>
        /// Writes one value under serializeName, as an XML attribute or an element depending on
        /// typeInfoItem. The cases are tried in order: null marker, reference text, Type name,
        /// converter text, then a nested element holding either the collection's items or the
        /// object's mapped members. Type and ref attributes are written before members, so
        /// DeserializeObject sees them before the first member attribute.
        /// </summary>
        void SerializeObject(XmlTextWriter writer, object o, string serializeName, TypeInfoItem typeInfoItem, bool isArrayItem,
            XmlSerialization.XmlSerializerNamespaces namespaces)
        {
            // Null is written as the marker constant so it can be told apart from an empty string,
            // which would be an empty element.
            if (o == null)
            {
                if (typeInfoItem.IsAttribute)
                    writer.WriteAttributeString(serializeName, typeInfoItem.Namespace, cNullConst);
                else
                {
                    writer.WriteStartElement(serializeName, typeInfoItem.Namespace);
                    writer.WriteString(cNullConst);
                    writer.WriteEndElement();
                }
                return;
            }

            // A reference member writes only the id; the object itself is written by the member
            // marked as its reference target.
            if (typeInfoItem != null && typeInfoItem.IsReference)
            {
                string referenceIdXmlValue = GetReferenceIdXmlValue(SerializeGetReferenceId(o));
                if (typeInfoItem.IsAttribute)
                    writer.WriteAttributeString(serializeName, typeInfoItem.Namespace, referenceIdXmlValue);
                else
                {
                    writer.WriteStartElement(serializeName, typeInfoItem.Namespace);
                    writer.WriteString(referenceIdXmlValue);
                    writer.WriteEndElement();
                }
                return;
            }

            // Type values are stored by name without an assembly and are read back through
            // Utils.FindType.
            if (o is Type)
            {
                string typeName = Utils.EncodeTypeName(GetTypeName((Type)o, false));
                if (typeInfoItem.IsAttribute)
                    writer.WriteAttributeString(serializeName, typeInfoItem.Namespace, typeName);
                else
                {
                    writer.WriteStartElement(serializeName, typeInfoItem.Namespace);
                    writer.WriteString(typeName);
                    writer.WriteEndElement();
                }
                return;
            }

            TypeConverter tc = GetTypeConverter(o.GetType());
            if (tc != null && tc.CanConvertTo(typeof(string)))
            {
                // With CheckSerializable, a value whose converter cannot parse text back is
                // skipped entirely, but it is still counted for progress.
                if (!typeInfoItem.CheckSerializable || (tc.CanConvertFrom(typeof(string))))
                {
                    string res = tc.ConvertToString(null, CultureInfo.InvariantCulture, o);
                    if (res != null)
                    {
                        // The bool converter produces "True" or "False", which is lowercased to
                        // "true" or "false" here.
                        if (o.GetType().Equals(typeof(bool)))
                            res = res.ToLower();
                        if (typeInfoItem.IsAttribute)
                            writer.WriteAttributeString(serializeName, typeInfoItem.Namespace, res);
                        else
                        {
                            writer.WriteStartElement(serializeName, typeInfoItem.Namespace);
                            // Array items omit the type attribute because their element name
                            // already carries the type.
                            if (!isArrayItem)
                                SerializeTypeName(writer, o, typeInfoItem.TypeSerialization);
                            SerializeReferenceAttribute(writer, o, typeInfoItem);
                            writer.WriteString(res);
                            writer.WriteEndElement();
                        }
                    }
                }
                CheckSerializeProgress(o);
            }
            else
            {
                // check HasParameterlessConstructor
                if (!typeInfoItem.CheckSerializable || typeInfoItem.TypeSerialization == C1TypeSerializationEnum.None ||
                    _cache.HasParameterlessConstructor(o))
                {
                    writer.WriteStartElement(serializeName, typeInfoItem.Namespace);
                    if (namespaces != null)
                        WriteNamespaces(writer, namespaces);

                    // Collections are written as a container element whose children are the items.
                    // Each item is named after its own type, or "Type" for Type values, so the
                    // reader can create it. The synthetic descriptor carries the collection's item
                    // reference flags and suppresses type attributes.
                    if (typeInfoItem.IsCollection || typeInfoItem.IsArray || (o is ICollection))
                    {
                        if (!isArrayItem)
                            SerializeTypeName(writer, o, typeInfoItem.TypeSerialization);
                        SerializeReferenceAttribute(writer, o, typeInfoItem);
                        ICollection c = (ICollection)o;
                        TypeInfoItem item = new TypeInfoItem();
                        item.DefaultValue = null;
                        item.FieldInfo = null;
                        item.IsAttribute = false;
                        item.Name = null;
                        item.Namespace = null;
                        item.PropertyInfo = null;
                        item.TypeSerialization = C1TypeSerializationEnum.None;
                        item.IsReference = typeInfoItem.IsItemsAreReferences;
                        item.IsReferenceDest = typeInfoItem.IsItemsAreReferencesDest;
                        string elementName;
                        foreach (object idxo in c)
                        {
                            if (idxo is Type)
                                SerializeObject(writer, idxo, "Type", item, typeInfoItem.IsArray, null);
                            else
                            {
                                elementName = SerializeGetTypeName(idxo, C1TypeSerializationEnum.Default);
                                SerializeObject(writer, idxo, elementName, item, typeInfoItem.IsArray, null);
                            }
                        }
                    }
                    else
                    {
                        if (!isArrayItem)
                            SerializeTypeName(writer, o, typeInfoItem.TypeSerialization);
                        SerializeReferenceAttribute(writer, o, typeInfoItem);
                        MapType(writer, o);
                    }

                    writer.WriteEndElement();
                }
                CheckSerializeProgress(o);
            }
        }

        /// <summary>
        /// Alias lookup first, then Utils.FindType by name.
        /// </summary>
        Type GetType(string typeName)
        {
            // first of all try to resolve alias name
            Type type = _aliases.GetTypeByAlias(typeName);
            if (type != null)
                return type;

            return Utils.FindType(typeName);
        }

        /// <summary>
        /// Decides the type of the element being read, once; resultTypeResolved stops repeat calls
        /// from the attribute loop and after it. Without recreation, an existing result keeps its
        /// own type. Otherwise, an element with no member descriptor uses its type attribute or its
        /// element name. A member uses its type attribute, which must fit the member type, or the
        /// live value for read-only and Content members, or else the declared member type. An
        /// existing result of a different type is dropped, so CreateObject builds a new one.
        /// </summary>
        void ResolveObjectType(XmlTextReader reader, object parent, string attrTypeName, string elementName,
            TypeInfoItem parentTypeInfoItem,
            ref object result, ref Type resultType, ref TypeInfo resultTypeInfo, ref bool resultTypeResolved,
            bool allowRecreateObject)
        {
            if (resultTypeResolved)
                return;
            if (!allowRecreateObject && result != null)
            {
                resultType = result.GetType();
            }
            else 
            {
                Type type = result == null ? null : result.GetType();
                if (parentTypeInfoItem == null)
                {
                    if (attrTypeName != null)
                    {
                        resultType = GetType(Utils.DecodeTypeName(attrTypeName));
                        if (resultType == null)
                            throw new Exception(string.Format(Strings.Serializer.Errors.TypeAttributeResolving,
                                GetXmlPosition(reader), attrTypeName));
                        if (type != resultType)
                            result = null;
                    }
                    else
                    {
                        // Collection items that hold Type values use the element name "Type".
                        if (elementName == "Type")
                            resultType = typeof(Type);
                        else
                        {
                            resultType = GetType(Utils.DecodeTypeName(elementName));
                            if (resultType == null)
                            {
                                // change type if we have existing result
                                // do not throw exception if result type cannot be determined
                                if (result == null)
                                    throw new Exception(string.Format(Strings.Serializer.Errors.CantCreateElementItsTypeUnknown,
                                        elementName, GetXmlPosition(reader)));
                                // With an unknown element name but an existing result, the
                                // result's type is kept instead of failing.
                                resultType = type;
                            }
                            else if (type != resultType)
                                result = null;
                        }
                    }
                }
                else
                {
                    // Read-only members are filled in place: the current value is the target and
                    // must not be null.
                    if (!parentTypeInfoItem.CanWrite)
                    {
                        result = parentTypeInfoItem.GetValue(parent);
                        if (result == null)
                            throw new Exception(string.Format(Strings.Serializer.Errors.ContentProperty,
                                parentTypeInfoItem.Name, parent.GetType().Name, GetXmlPosition(reader)));
                        resultType = result.GetType();
                    }
                    else
                    {
                        if (attrTypeName != null)
                        {
                            resultType = GetType(Utils.DecodeTypeName(attrTypeName));
                            if (resultType == null)
                                throw new Exception(string.Format(Strings.Serializer.Errors.TypeAttributeResolving,
                                    GetXmlPosition(reader), attrTypeName));
                            if (!parentTypeInfoItem.ItemType.IsAssignableFrom(resultType))
                                throw new Exception(string.Format(Strings.Serializer.Errors.InvalidTypeAttribute,
                                    GetXmlPosition(reader), attrTypeName));
                        }
                        else
                        {
                            if (parentTypeInfoItem.TypeSerialization == C1TypeSerializationEnum.Content)
                            {
                                result = parentTypeInfoItem.GetValue(parent);
                                if (result == null)
                                    throw new Exception(string.Format(Strings.Serializer.Errors.ContentProperty,
                                        parentTypeInfoItem.Name, parent.GetType().Name, GetXmlPosition(reader)));
                                resultType = result.GetType();
                            }
                            else
                                resultType = parentTypeInfoItem.ItemType;
                        }
                    }
                }
            }

            // Only the first resolution in a deserialization is checked against the requested root
            // type; clearing the field stops the check for nested objects.
            if (_rootType != null)
            {
                if (!_rootType.IsAssignableFrom(resultType))
                    throw new Exception(string.Format(Strings.Serializer.Errors.InvalidTypeAttribute,
                        GetXmlPosition(reader), resultType.FullName));
                _rootType = null;
            }

            resultTypeInfo = _cache.GetTypeInfo(resultType);
            resultTypeResolved = true;
        }

        /// <summary>
        /// Creates the result at most once per element (resultInstanceCreated), as late as
        /// possible, so that attributes, text or children can decide how. A Type is found by name.
        /// Without text, the parameterless constructor is used. With text, the converter parses it,
        /// and a failure or a missing converter falls back to the constructor unless
        /// useTypeConverterOnly is set, as it is for text content. An existing result is reused,
        /// and only newly created objects get a parent.
        /// </summary>
        void CreateObject(XmlTextReader reader, object parent, string attrTypeName, string elementName,
            TypeInfoItem parentTypeInfoItem, string elementText,
            bool useTypeConverterOnly,
            long resultRefId, ref object result, Type resultType, TypeInfo resultTypeInfo, ref bool resultInstanceCreated)
        {
            if (resultInstanceCreated)
                return;

            if (result == null)
            {
                // knowing resultType class
                if (resultType == typeof(Type))
                    result = Utils.FindType(Utils.DecodeTypeName(elementText));
                else
                {
                    if (elementText == null)
                    {
                        result = resultTypeInfo.CreateInstance();
                    }
                    else
                    {
                        TypeConverter tc = GetTypeConverter(resultType);
                        if (tc == null)
                            if (useTypeConverterOnly)
                                throw new Exception(string.Format(Strings.Serializer.Errors.DeserializeElementTextGetTypeConverter,
                                    reader.LocalName, resultType.Name, GetXmlPosition(reader)));
                        if (tc != null)
                        {
                            try
                            {
                                result = tc.ConvertFromString(null, CultureInfo.InvariantCulture, elementText);
                            }
                            catch (System.Exception ex)
                            {
                                if (useTypeConverterOnly)
                                    throw new Exception(string.Format(Strings.Serializer.Errors.DeserializeElementTextInvokeTypeConverter,
                                        elementName, elementText, resultType.Name, GetXmlPosition(reader), ex.Message));
                            }
                        }
                        // if still result null then invoke parameterless constructor
                        if (result == null)
                            result = resultTypeInfo.CreateInstance();
                    }

                    DoSetParent(result, resultTypeInfo, parent);
                }
            }

            // A ref attribute registers the object so references to it can be resolved.
            // Dictionary.Add throws if the same id appears twice.
            if (resultRefId > 0)
            {
                if (_deserializeReferences == null)
                    _deserializeReferences = new Dictionary<long, object>();
                _deserializeReferences.Add(resultRefId, result);
            }

            // An existing list is emptied before items are read, so loading into a non-empty
            // collection replaces its contents instead of appending to them.
            IList list = result as IList;
            if (list != null)
                list.Clear();

            resultInstanceCreated = true;
        }

        /// <summary>
        /// Reads one element into result. Attributes come first: type, FormatVersion and ref are
        /// bookkeeping, and any other attribute is a member that needs the type resolved and the
        /// object created. That is why the writer emits type and ref before member attributes. The
        /// content then decides the rest: arrays collect child elements, lists add each child,
        /// other objects map children to members, and a text node builds the value from text.
        /// resultReferenceId is non-zero when the element held only "ReF_n".
        /// </summary>
        void DeserializeObject(Part part, XmlTextReader reader, object parent, TypeInfoItem parentTypeInfoItem,
            ref object result, out long resultReferenceId, bool allowRecreateObject)
        {
            if (reader.NodeType != XmlNodeType.Element)
                throw new Exception(string.Format(Strings.Serializer.Errors.InvalidContent,
                    GetXmlPosition(reader)));

            resultReferenceId = 0;

            long attrRefId = 0;
            TypeInfo resultTypeInfo = null;
            Type resultType = null;
            string attrTypeName = null;
            bool resultInstanceCreated = false;
            bool resultTypeResolved = false;
            // Captured before moving through the attributes, because IsEmptyElement and Name
            // describe the element node only while the reader is on it.
            bool isEmptyElement = reader.IsEmptyElement;
            string objName = reader.Name;

            while (reader.MoveToNextAttribute())
            {
                if (reader.LocalName == @"type")
                    attrTypeName = reader.Value;
                else if (reader.LocalName == @"FormatVersion" && _formatVersion == null)
                    _formatVersion = C1FormatVersion.Parse(reader.Value, false);
                else if (reader.LocalName == @"ref")
                    attrRefId = long.Parse(reader.Value);
                else
                {
                    ResolveObjectType(reader, parent, attrTypeName, objName, parentTypeInfoItem, ref result, ref resultType,
                        ref resultTypeInfo, ref resultTypeResolved, allowRecreateObject);

                    // Arrays are rebuilt from child elements only, so a member attribute on an
                    // array element is invalid.
                    if (resultType.IsArray)
                        throw new Exception(string.Format(Strings.Serializer.Errors.InvalidContent,
                            GetXmlPosition(reader)));
                    CreateObject(reader, parent, attrTypeName, objName, parentTypeInfoItem, null, false, attrRefId, ref result,
                        resultType, resultTypeInfo, ref resultInstanceCreated);

                    TypeInfoItem item = resultTypeInfo.FindItemByName(reader.LocalName);
                    if (item == null)
                    {
                        if (!_skipUnknownAttributes)
                            throw new Exception(string.Format(
                                Strings.Serializer.Errors.UnknownAttribute,
                                reader.LocalName, resultType.Name, GetXmlPosition(reader)));
                    }
                    else
                        DeserializeAttribute(part, reader, result, resultType, item);
                }
            }

            // determine result type
            ResolveObjectType(reader, parent, attrTypeName, objName, parentTypeInfoItem, ref result, ref resultType,
                ref resultTypeInfo, ref resultTypeResolved, allowRecreateObject);

            if (resultType.IsArray)
            {
                // Array items are read into an ArrayList and converted to the element type at the
                // end. No member descriptor is passed, so each item's type comes from its element
                // name or type attribute, and its parent is the array's owner.
                ArrayList al = new ArrayList();
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                        break;

                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            object arrayElement = null;
                            long arrayElementRefId;
                            DeserializeObject(part, reader, parent, null, ref arrayElement, out arrayElementRefId, true);
                            al.Add(arrayElement);
                            break;
                    }
                }
                result = al.ToArray(resultType.GetElementType());
                CheckDeserializeProgress(result);
            }
            else
            {
                // An empty element with no member attributes gets its value from empty text: a
                // string becomes "", and a type whose converter rejects "" falls back to the
                // parameterless constructor.
                if (isEmptyElement)
                {
                    if (!resultInstanceCreated)
                        CreateObject(reader, parent, attrTypeName, objName, parentTypeInfoItem, string.Empty, false, attrRefId,
                            ref result, resultType, resultTypeInfo, ref resultInstanceCreated);
                    DoAfterDeserialize(result);
                    CheckDeserializeProgress(result);
                }
                else
                {
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // The first child element forces creation of the object, since
                                // children need a target.
                                CreateObject(reader, parent, attrTypeName, objName, parentTypeInfoItem, null, false, attrRefId,
                                    ref result, resultType, resultTypeInfo, ref resultInstanceCreated);
                                
                                IList resultAsList = result as IList;
                                if (resultAsList != null)
                                {
                                    object o = null;
                                    long elementRefId;
                                    // For list items, each child is a complete object whose type
                                    // comes from its element name. An item holding only a
                                    // reference is linked and appended later.
                                    DeserializeObject(part, reader, result, null, ref o, out elementRefId, true);
                                    if (elementRefId == 0)
                                        AddToList(resultAsList, o);
                                    else
                                        AddReferenceLink(elementRefId, resultAsList);
                                }
                                else
                                {
                                    TypeInfoItem item = resultTypeInfo.FindItemByName(reader.LocalName);
                                    if (item == null)
                                    {
                                        // Skip moves past the unknown element and its whole
                                        // subtree.
                                        if (_skipUnknownElements)
                                            reader.Skip();
                                        else
                                            throw new Exception(string.Format(
                                                Strings.Serializer.Errors.UnknownElement,
                                                reader.LocalName, resultType.Name, GetXmlPosition(reader)));
                                    }
                                    else
                                    {
                                        // Depth and name are saved so that, when reading this
                                        // member fails and errors are ignored, the reader can
                                        // advance to the member's end tag and continue with the
                                        // next sibling.
                                        int depth = reader.Depth;
                                        string elementName = reader.LocalName;

                                        try
                                        {
                                            object o = null;
                                            long elementRefId;
                                            DeserializeObject(part, reader, result, item, ref o, out elementRefId, true);
                                            
                                            if (elementRefId == 0)
                                            {
                                                if (item.CanWrite)
                                                    item.SetValue(result, o);
                                            }
                                            else
                                                AddReferenceLink(elementRefId, result, item);
                                        }
                                        catch
                                        {
                                            if (item.IgnoreDeserializeError)
                                            {
                                                do
                                                {
                                                    if (reader.Depth == depth && reader.NodeType == XmlNodeType.EndElement &&
                                                        reader.LocalName == elementName)
                                                        break;
                                                }
                                                while (reader.Read());
                                            }
                                            else
                                                throw;
                                        }
                                    }
                                }
                                break;

                            case XmlNodeType.Text:
                                // Text content is the whole value: null marker, reference id or
                                // converter text. The method returns right after, so an element
                                // cannot have text followed by child elements.
                                if (IsNull(reader.Value))
                                    result = null;
                                else if (!IsReference(reader.Value, ref resultReferenceId))
                                {
                                    // Text after the object was already created, for example after
                                    // a member attribute, is invalid.
                                    if (resultInstanceCreated)
                                        throw new Exception(string.Format(
                                            Strings.Serializer.Errors.InvalidContent,
                                            GetXmlPosition(reader)));
                                    CreateObject(reader, parent, attrTypeName, objName, parentTypeInfoItem,
                                        reader.Value, true, attrRefId, ref result, resultType, resultTypeInfo, ref resultInstanceCreated);
                                    DoAfterDeserialize(result);
                                    CheckDeserializeProgress(result);
                                }
                                reader.Skip();
                                return;

                            case XmlNodeType.EndElement:
                                // End of a non-empty element that had no text: the object is
                                // created now if no child created it, for example when the element
                                // held only whitespace.
                                CreateObject(reader, parent, attrTypeName, objName, parentTypeInfoItem, null, false, attrRefId,
                                    ref result, resultType, resultTypeInfo, ref resultInstanceCreated);
                                DoAfterDeserialize(result);
                                CheckDeserializeProgress(result);
                                return;

                            default:
                                // Comments, processing instructions and any other node kind inside
                                // an object element are rejected.
                                throw new Exception(string.Format(Strings.Serializer.Errors.InvalidContent,
                                    GetXmlPosition(reader)));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Top-level read of one document. It resets per-run state, installs the assembly resolver,
        /// reads the root into obj (an existing obj is reused, since recreation is not allowed
        /// here), then resolves references. The finally block clears the reference tables and the
        /// root type even when reading fails.
        /// </summary>
        object DeserializeObject(Part part, XmlTextReader reader, Type type, object obj)
        {
            reader.XmlResolver = null;
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.MoveToContent();

            _progressCur = 0;
            _formatVersion = null;
            _rootType = type;

            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
            try
            {
                long referenceId;
                DeserializeObject(part, reader, null, null, ref obj, out referenceId, false);
                DeserializeFixupReferences();
            }
            finally
            {
                // A new delegate instance still removes the handler, because delegate removal
                // compares target and method, not instance identity.
                AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(OnAssemblyResolve);
                _deserializeReferences = null;
                _referencesLinks = null;
                _rootType = null;
            }

            return obj;
        }

        /// <summary>
        /// Writes a .rels document that lists each relationship with Id rIdN, the target part's
        /// type full name and the part's name. Targets are part names passed through
        /// RemoveLeadingSlash, not shortened by rootPath. LoadRelationships finds them through its
        /// lookup by full name when the relative lookup fails.
        /// </summary>
        void BuildRelationshipsPart(XmlTextWriter writer, string rootPath, IEnumerable<Relationship> relationships)
        {
            writer.WriteStartDocument(true);
            writer.WriteStartElement(@"Relationships");
            string relPath;
            foreach (Relationship r in relationships)
            {
                writer.WriteStartElement(@"Relationship");
                writer.WriteAttributeString(@"Id", string.Format(@"rId{0}", r.Id));
                writer.WriteAttributeString(@"Type", r.Part.Type.FullName);
                relPath = r.Part.Name;
                if (!string.IsNullOrEmpty(rootPath) && relPath.StartsWith(rootPath))
                    relPath = Utils.RemoveLeadingSlash(relPath);
                writer.WriteAttributeString(@"Target", relPath);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
        }

        /// <summary>
        /// Writes o in the chosen format. For C1d, one XML document goes straight to stream, and
        /// writer is returned for the caller. For C1dx, o's XML goes into a root part, and members
        /// marked for other parts add parts to _parts during that pass. Everything is then zipped
        /// in memory, with a package .rels entry pointing at the root and a .rels entry for each
        /// part that has links, and the zip is copied to stream. writer stays null for C1dx.
        /// </summary>
        void Serialize(System.IO.Stream stream, object o, C1DocumentFormatEnum format, System.Xml.Serialization.XmlSerializerNamespaces namespaces,
            out XmlTextWriter writer)
        {
            writer = null;
            _format = format;
            switch (_format)
            {
                case C1DocumentFormatEnum.C1d:
                    {
                        writer = CreateXmlWriter(stream);
                        writer.WriteStartDocument();
                        SerializeObject(writer, o, namespaces);
                        writer.WriteEndDocument();
                        writer.Flush();
                        return;
                    }
                case C1DocumentFormatEnum.C1dx:
                    {
                        TypeInfo objTypeInfo = _cache.GetTypeInfo(o.GetType());
                        // The root part is named by the class's C1OpenXmlSerialization attribute,
                        // or else root.xml.
                        string rootPartName = Utils.RemoveLeadingSlash(objTypeInfo.PartName);
                        if (rootPartName == null || rootPartName.Length <= 0)
                            rootPartName = cDefaultRootPartName;

                        _parts = new Parts();
                        try
                        {
                            Part rootPart = new Part(rootPartName, o.GetType());
                            _parts.Add(rootPart);
                            XmlTextWriter xtw = CreateXmlWriter(rootPart.Stream);
                            SerializeObject(xtw, o, null);
                            xtw.Flush();

                            using (MemoryStream ms = new MemoryStream())
                            {
                                using (C1ZipFile zf = new C1ZipFile(ms, true))
                                {
                                    using (MemoryStream tmpStream = new MemoryStream())
                                    {
                                        using (XmlTextWriter packageRelationshipsWriter = CreateXmlWriter(tmpStream))
                                        {
                                            // Exactly one package relationship, id 1, pointing to
                                            // the root; Deserialize rejects packages with any
                                            // other count.
                                            BuildRelationshipsPart(packageRelationshipsWriter, string.Empty, new Relationship[] { new Relationship(1, rootPart) });
                                            tmpStream.Seek(0, SeekOrigin.Begin);
                                            zf.Entries.Add(tmpStream, cPackageRelationshipsPartName);
                                        }
                                    }

                                    // By now _parts holds every part created while the root was
                                    // written, with the root first.
                                    foreach (Part part in _parts)
                                    {
                                        part.Stream.Seek(0, SeekOrigin.Begin);
                                        zf.Entries.Add(part.Stream, part.Name);
                                        if (part.HasRelationships)
                                        {
                                            using (MemoryStream tmpStream = new MemoryStream())
                                            {
                                                using (XmlTextWriter partRelationshipsWriter = CreateXmlWriter(tmpStream))
                                                {
                                                    BuildRelationshipsPart(partRelationshipsWriter, part.Path, part.Relationships);
                                                    tmpStream.Seek(0, SeekOrigin.Begin);
                                                    // The relationship file sits beside its part:
                                                    // pages/page1.xml gets pages/_rels/page1.xml.rels,
                                                    // which Deserialize maps back to the part by name.
                                                    zf.Entries.Add(tmpStream, String.Format(@"{0}/_rels/{1}.rels", Path.GetDirectoryName(part.Name), Path.GetFileName(part.Name)));
                                                }
                                            }
                                        }
                                    }

                                    ms.Flush();
                                    ms.Seek(0, SeekOrigin.Begin);
                                    Utils.CopyStream(ms, stream);
                                }
                            }

                            // Part buffers are released here after a successful save. When the
                            // save fails, the parts are dropped together with _parts and their
                            // finalizers release the buffers.
                            foreach (Part part in _parts)
                                part.Dispose();
                        }
                        finally
                        {
                            // _parts exists only during one C1dx save or load.
                            _parts = null;
                        }

                        return;
                    }
            }
        }

        void Serialize(System.IO.Stream stream, object o, C1DocumentFormatEnum format,
            System.Xml.Serialization.XmlSerializerNamespaces namespaces)
        {
            XmlTextWriter writer;
            Serialize(stream, o, format, namespaces, out writer);
        }

        void Serialize(string fileName, object o, C1DocumentFormatEnum format, System.Xml.Serialization.XmlSerializerNamespaces namespaces,
            out XmlTextWriter writer)
        {
            // FileMode.Create overwrites an existing file.
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                Serialize(fs, o, format, namespaces, out writer);
        }

        void Serialize(string fileName, object o, C1DocumentFormatEnum format, System.Xml.Serialization.XmlSerializerNamespaces namespaces)
        {
            XmlTextWriter writer;
            Serialize(fileName, o, format, namespaces, out writer);
        }

        /// <summary>
        /// With a null encoding, XmlTextWriter writes UTF-8 and leaves the encoding attribute out
        /// of the XML declaration.
        /// </summary>
        XmlTextWriter CreateXmlWriter(Stream stream)
        {
            XmlTextWriter writer = new XmlTextWriter(stream, null);
            writer.Formatting = Formatting;
            writer.Indentation = Indentation;
            return writer;
        }

        /// <summary>
        /// Entry point for serializing a root object. It resets ids and progress and registers the
        /// root as id 1, so members pointing back at it write "ReF_1". The root is written under
        /// its type name or alias, with no type attribute because the element name already
        /// identifies the type, and always with ref="1".
        /// </summary>
        void SerializeObject(XmlTextWriter writer, object o, XmlSerialization.XmlSerializerNamespaces namespaces)
        {
            _nextReferenceId = 1;
            _progressCur = 0;
            _serializeReferences = new Dictionary<object, long>();
            _serializeReferences.Add(o, _nextReferenceId);

            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
            try
            {
                TypeInfoItem item = new TypeInfoItem();
                item.DefaultValue = null;
                item.FieldInfo = null;
                item.IsAttribute = false;
                item.Name = null;
                item.Namespace = null;
                item.PropertyInfo = null;
                item.TypeSerialization = C1TypeSerializationEnum.None;
                item.IsReference = false;
                item.IsReferenceDest = true;
                string name = SerializeGetTypeName(o, C1TypeSerializationEnum.Default);
                SerializeObject(writer, o, name, item, false, null);
            }
            finally
            {
                _serializeReferences = null;
                AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(OnAssemblyResolve);
            }
        }

        /// <summary>
        /// Attribute and element writing both go through SerializeObject, which chooses the form
        /// from typeInfoItem.IsAttribute.
        /// </summary>
        void SerializeAttribute(XmlTextWriter writer, TypeInfoItem typeInfoItem, object value)
        {
            SerializeObject(writer, value, typeInfoItem.Name, typeInfoItem, false, null);
        }

        void SerializeElement(XmlTextWriter writer, TypeInfoItem typeInfoItem, object value)
        {
            SerializeObject(writer, value, typeInfoItem.Name, typeInfoItem, false, null);
        }

        /// <summary>
        /// Writes the value into its own part and leaves only an rIdN attribute in the current
        /// element. The current part is found from the writer's stream, so nested parts link from
        /// whichever part is being written.
        /// </summary>
        void SerializeElementInDifferentPart(XmlTextWriter writer, TypeInfoItem typeInfoItem, object value)
        {
            Part parentPart = _parts.FindByStream(writer.BaseStream);
            PartSerializer ps = PartSerializer.GetSerializer(value);
            Part childPart = ps.Serialize(this, parentPart, value, typeInfoItem);
            Relationship relationship = parentPart.AddRelationship(childPart);
            writer.WriteAttributeString(typeInfoItem.Name, string.Format(@"rId{0}", relationship.Id));
        }

        /// <summary>
        /// Sets one member from attribute text, trying in order: Type name, "ReF_n" reference
        /// (resolved later), null marker, rIdN link to another part (C1dx only), then the member
        /// type's converter. A converter error, or no converter at all, throws unless
        /// IgnoreDeserializeError is set.
        /// </summary>
        void DeserializeAttribute(Part part, XmlTextReader reader, object obj, Type type, TypeInfoItem item)
        {
            if (item.ItemType == typeof(Type))
            {
                Type t = Utils.FindType(Utils.DecodeTypeName(reader.Value));
                item.SetValue(obj, t);
                return;
            }

            long referenceId = 0;
            if (IsReference(reader.Value, ref referenceId))
            {
                AddReferenceLink(referenceId, obj, item);
                return;
            }

            if (IsNull(reader.Value))
            {
                item.SetValue(obj, null);
                return;
            }

            Part parentPart;
            if (IsRelationship(part, reader.Value, out parentPart))
            {
                PartSerializer ps = PartSerializer.GetSerializer(item);
                ps.Deserialize(this, reader, part, parentPart, obj, item);
                return;
            }

            TypeConverter tc = GetTypeConverter(item.ItemType);
            if (tc != null)
            {
                try
                {
                    object o = tc.ConvertFromString(null, CultureInfo.InvariantCulture, reader.Value);
                    // AfterDeserialization runs on the converted value before it is assigned.
                    DoAfterDeserialize(o);
                    item.SetValue(obj, o);
                }
                catch (System.Exception ex)
                {
                    if (!item.IgnoreDeserializeError)
                        throw new Exception(string.Format(Strings.Serializer.Errors.DeserializeAttributeInvokeTypeConverter,
                            reader.LocalName, obj, type.Name, GetXmlPosition(reader), ex.Message));
                }
            }
            else
                if (!item.IgnoreDeserializeError)
                    throw new Exception(string.Format(Strings.Serializer.Errors.DeserializeAttributeGetTypeConverter,
                        reader.LocalName, type.Name, GetXmlPosition(reader)));
        }

        /// <summary>
        /// Reads a .rels entry into relationships. Id "rId7" gives 7, since the first three
        /// characters are dropped. Each target is looked up relative to the current part's
        /// directory first, then as a full package name; from pages/page1.xml, target image1.png
        /// tries pages/image1.png first.
        /// </summary>
        List<Relationship> LoadRelationships(C1ZipEntry entry, Serializer.Part currentPart)
        {
            using (Stream s = Utils.Decompress(entry))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by the entry are not
                // loaded.
                doc.XmlResolver = null;
                doc.Load(s);

                List<Relationship> result = new List<Relationship>();

                foreach (XmlNode node in doc.SelectNodes(@"Relationships/Relationship"))
                {
                    XmlAttribute attr = node.Attributes[@"Id"];
                    if (attr == null)
                        throw new Exception(string.Format(Strings.Serializer.Errors.RelationshipWithoutId,
                            entry.FileName));

                    int id;
                    if (!int.TryParse(attr.Value.Substring(3), out id))
                        throw new Exception(string.Format(Strings.Serializer.Errors.RelationshipHasInvalidId,
                            entry.FileName));

                    attr = node.Attributes[@"Target"];
                    if (attr == null)
                        throw new Exception(string.Format(Strings.Serializer.Errors.RelationshipWithoutTarget,
                            entry.FileName));

                    Part part = null;
                    if (currentPart != null)
                        part = _parts.FindByName(Path.GetDirectoryName(currentPart.Name) + "/" + attr.Value);
                    if (part == null)
                        part = _parts.FindByName(attr.Value);
                    if (part == null)
                        throw new Exception(string.Format(Strings.Serializer.Errors.RelationshipCantBeResolved,
                            entry.FileName, attr.Value));

                    result.Add(new Relationship(id, part));
                }

                return result;
            }
        }

        /// <summary>
        /// For C1d, reads one XML document. For C1dx, opens the stream as a zip, builds a part for
        /// every file outside the _rels folders, attaches each part's .rels links, and reads the
        /// single part named by the package .rels as the root document. Parts are disposed however
        /// the read ends. Any other format value returns null.
        /// </summary>
        object Deserialize(System.IO.Stream stream, object o, Type type, C1DocumentFormatEnum format)
        {
            _format = format;

            switch (_format)
            {
                case C1DocumentFormatEnum.C1d:
                    using (XmlTextReader xmlReader = new XmlTextReader(stream))
                        return DeserializeObject(null, xmlReader, type, o);

                case C1DocumentFormatEnum.C1dx:
                    using (C1ZipFile zf = new C1ZipFile(stream, false))
                    {
                        _parts = new Parts();
                        try
                        {
                            // firstly - initialize part objects
                            foreach (C1ZipEntry e in zf.Entries)
                            {
                                if ((e.Attributes & FileAttributes.Directory) != 0)
                                    continue;
                                // Relationship files are not parts in their own right.
                                if (e.FileName.ToLower().Contains(@"_rels/"))
                                    continue;
                                _parts.Add(new Part(e.FileName, e));
                            }

                            // next - load relationships
                            List<Relationship> rootRelationships = null;
                            foreach (C1ZipEntry e in zf.Entries)
                            {
                                if ((e.Attributes & FileAttributes.Directory) != 0)
                                    continue;

                                string fileName = e.FileName.ToLower();
                                // Names are lowercased for matching, so _RELS/.RELS is accepted
                                // too.
                                if (fileName == cPackageRelationshipsPartName)
                                {
                                    rootRelationships = LoadRelationships(e, null);
                                }
                                else if (fileName.Contains(@"/_rels/"))
                                {
                                    // Maps pages/_rels/page1.xml.rels back to pages/page1.xml: two
                                    // directory steps up, plus the file name without its .rels
                                    // extension.
                                    string partName = Path.GetDirectoryName(Path.GetDirectoryName(e.FileName)) + @"/" +
                                        Path.GetFileNameWithoutExtension(Path.GetFileName(e.FileName));
                                    Part part = _parts.FindByName(partName);
                                    if (part == null)
                                        throw new Exception(string.Format(Strings.Serializer.Errors.PartForRelationshipsNotFound,
                                            partName, e.FileName));
                                    part.Relationships = LoadRelationships(e, part);
                                }
                            }

                            if (rootRelationships == null)
                                throw new Exception(string.Format(Strings.Serializer.Errors.PackageRelationshipsNotFound,
                                    cPackageRelationshipsPartName));

                            if (rootRelationships.Count != 1)
                                throw new Exception(Strings.Serializer.Errors.PackageCanContainsOnlyOneRelationship);

                            Part rootPart = rootRelationships[0].Part;
                            // The root reader is given the root part, so rIdN attributes in the
                            // root resolve through that part's relationships.
                            using (Stream partStream = Utils.Decompress(rootPart.ZipEntry))
                            using (XmlTextReader xmlReader = new XmlTextReader(partStream))
                                return DeserializeObject(rootPart, xmlReader, type, o);
                        }
                        finally
                        {
                            foreach (Part part in _parts)
                                part.Dispose();
                        }
                    }

                default:
                    return null;
            }
        }

        /// <summary>
        /// Raises LongOperation; the progress counters call it, and derived classes can override it
        /// to intercept progress.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnLongOperation(double complete)
        {
            if (_longOperation != null)
                _longOperation(this, new LongOperationEventArgs(complete));
        }

    #region ** 2007 features
        /// <summary>
        /// Occurs during long operations.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event LongOperationEventHandler LongOperation
        {
            // Handlers run synchronously on the thread doing the serialization or deserialization,
            // once for each reported step.
            add
            {
                _longOperation += value;
            }
            remove
            {
                _longOperation -= value;
            }
        }

        
        /// <summary>
        /// Determines if specified alias can be registered.
        /// </summary>
        /// <param name="type">Type to registering type.</param>
        /// <param name="alias">Registering alias.</param>
        /// <returns>True if specified alias can be registered.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsTypeAliasValid(Type type, string alias)
        {
            return _aliases.IsTypeAliasValid(type, alias);
        }

        /// <summary>
        /// Registers specified type alias.
        /// </summary>
        /// <param name="type">Type to registering type.</param>
        /// <param name="alias">Registering alias.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RegisterTypeAlias(Type type, string alias)
        {
            _aliases.RegisterTypeAlias(type, alias);
        }


        /// <summary>
        /// The extension match ignores case. ".c1dx" selects the zip package format; any other
        /// extension, or none, selects plain XML.
        /// </summary>
        internal static C1DocumentFormatEnum GetFormat(string fileName)
        {
            string ext = Path.GetExtension(fileName).ToLower();
            switch (ext)
            {
                case ".c1dx":
                    return C1DocumentFormatEnum.C1dx;
                default:
                    return C1DocumentFormatEnum.C1d;
            }
        }

        /// <summary>
        /// Serialize object to file (auto detects format).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Serialize(string fileName, object o)
        {
            // The format follows the extension; for example, report.C1DX is written as a package.
            Serialize(fileName, o, GetFormat(fileName));
        }

        /// <summary>
        /// Serializes object to C1d stream.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Serialize(Stream stream, object o)
        {
            Serialize(stream, o, C1DocumentFormatEnum.C1d);
        }

        /// <summary>
        /// Deserializes object from file (auto detects format).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Deserialize(string fileName, object o)
        {
            Deserialize(fileName, o, GetFormat(fileName));
        }

        /// <summary>
        /// Deserializes object from file (auto detects format).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object Deserialize(string fileName, Type type)
        {
            return Deserialize(fileName, type, GetFormat(fileName));
        }

        /// <summary>
        /// Deserializes object from c1d stream.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Deserialize(Stream stream, object o)
        {
            Deserialize(stream, o, C1DocumentFormatEnum.C1d);
        }

        /// <summary>
        /// Deserializes object from c1d stream.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object Deserialize(Stream stream, Type type)
        {
            return Deserialize(stream, type, C1DocumentFormatEnum.C1d);
        }

    #endregion

#region ** 2006v3 methods signatures

        /// <summary>
        /// Serialize object to file.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Serialize(string fileName, object o, C1DocumentFormatEnum format)
        {
            Serialize(fileName, o, format, null);
        }

        /// <summary>
        /// Serializes object to stream.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Serialize(Stream stream, object o, C1DocumentFormatEnum format)
        {
            Serialize(stream, o, format, null);
        }

        /// <summary>
        /// Deserializes object from file.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Deserialize(string fileName, object o, C1DocumentFormatEnum format)
        {
            using (FileStream fs = new FileStream(fileName,
                FileMode.Open, FileAccess.Read, FileShare.Read))
                Deserialize(fs, o, format);
        }

        /// <summary>
        /// Deserializes object from file.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object Deserialize(string fileName, Type type, C1DocumentFormatEnum format)
        {
            using (FileStream fs = new FileStream(fileName,
                FileMode.Open, FileAccess.Read, FileShare.Read))
                return Deserialize(fs, type, format);
        }

        /// <summary>
        /// Deserializes object from stream.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Deserialize(Stream stream, object o, C1DocumentFormatEnum format)
        {
            // The existing object is filled in place. Its runtime type becomes both the root's
            // type and the expected root type.
            Deserialize(stream, o, o.GetType(), format);
        }

        /// <summary>
        /// Deserializes object from stream.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object Deserialize(Stream stream, Type type, C1DocumentFormatEnum format)
        {
            // A new object is created; type is the required base type of whatever the root element
            // names.
            return Deserialize(stream, null, type, format);
        }

        /// <summary>
        /// Deserializes object from string.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object DeserializeFromString(string s, Type type)
        {
            // StreamWriter encodes the string as UTF-8, and the bytes are then parsed as a C1d
            // document.
            using (MemoryStream ms = new MemoryStream())
            {
                using (StreamWriter sw = new StreamWriter(ms))
                {
                    sw.Write(s);
                    sw.Flush();
                    ms.Seek(0, SeekOrigin.Begin);
                    return this.Deserialize(ms, type);
                }
            }
        }

        /// <summary>
        /// Serializes object to file using specified namespaces.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Serialize(string fileName, object o, System.Xml.Serialization.XmlSerializerNamespaces namespaces)
        {
            Serialize(fileName, o, GetFormat(fileName), namespaces);
        }

        /// <summary>
        /// Serializes object to stream using specified namespaces.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Serialize(Stream stream, object o, System.Xml.Serialization.XmlSerializerNamespaces namespaces,
            out XmlTextWriter writer)
        {
            Serialize(stream, o, C1DocumentFormatEnum.C1d, namespaces, out writer);
        }

        /// <summary>
        /// Serializes object to stream using specified namespaces.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Serialize(Stream stream, object o, System.Xml.Serialization.XmlSerializerNamespaces namespaces)
        {
            Serialize(stream, o, C1DocumentFormatEnum.C1d, namespaces);
        }

        /// <summary>
        /// Serializes object to specified XML writer with specified namespaces.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Serialize(XmlTextWriter writer, object o, System.Xml.Serialization.XmlSerializerNamespaces namespaces)
        {
            // Writes into the caller's writer without start-document or end-document calls, so the
            // caller controls the document frame.
            SerializeObject(writer, o, namespaces);
        }

        /// <summary>
        /// Serialize object to string using specified namespaces.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Serialize(object o, System.Xml.Serialization.XmlSerializerNamespaces namespaces)
        {
            // Serializes to memory as C1d and decodes the bytes with StreamReader; an empty stream
            // gives an empty string.
            string resultB = "";
            System.Xml.XmlTextWriter tw;
            using(MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, o, C1DocumentFormatEnum.C1d, namespaces, out tw);
                if(ms.Length>0)
                {
                    ms.Position = 0;
                    System.IO.StreamReader sr = new StreamReader(ms);
                    resultB = sr.ReadToEnd();
                    sr.Close();
                }
                tw.Close();
            }
            return resultB;
        }
#endregion

        [EditorBrowsable(EditorBrowsableState.Never)]
        static public Serializer CreateFormattedSerializer()
        {
            // Indented output with two spaces per level. A plain new Serializer writes unindented
            // output, with indentation 4.
            Serializer serializer = new Serializer();
            serializer.Indentation = 2;
            serializer.Formatting = System.Xml.Formatting.Indented;
            return serializer;
        }

        /// <summary>
        /// Gets or sets the formatting of the serialized output stream.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Formatting Formatting
        {
            get
            {
                return _formatting;
            }
            set
            {
                _formatting = value;
            }
        }

        /// <summary>
        /// Gets or sets the indentation of the serialized output stream if option <see cref="Formatting"/>
        /// is set to <see cref="System.Xml.Formatting.Indented"/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Indentation
        {
            get
            {
                return _indentation;
            }
            set
            {
                _indentation = value;
            }
        }

        /// <summary>
        /// Gets or sets appromimate max progress value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int ProgressMax
        {
            // Zero or less switches serialization progress to the stepped estimates;
            // deserialization does not use this value.
            get
            {
                return _progressMax;
            }
            set
            {
                _progressMax = value;
            }
        }

        /// <summary>
        /// Gets or sets array of types which progress should be reported.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Type[] ProgressTypes
        {
            // Null counts every object; otherwise only instances of these types are counted and
            // reported.
            get
            {
                return _progressTypes;
            }
            set
            {
                _progressTypes = value;
            }
        }

        /// <summary>
        /// Returns format version information.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public C1FormatVersion FormatVersion
        {
            // Null until a document with a FormatVersion attribute has been read, and reset at the
            // start of each deserialization.
            get { return _formatVersion; }
        }

    }
}
