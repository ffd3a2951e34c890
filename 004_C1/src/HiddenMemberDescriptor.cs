/*
 * Provides one shared, hidden, read-only Boolean property descriptor named "GenerateMember" on
 * Object, whose value stays false. GetInstance builds it on first call and returns the same object
 * afterward. The descriptor holds its value in its own field rather than in any component, so
 * GetValue and SetValue ignore the component argument.
 */
using System;
using System.ComponentModel;
using System.Windows;

internal class HiddenMemberDescriptor : PropertyDescriptor
{
    /// <summary>
    /// Null until GetInstance first runs, then reused for every later call.
    /// </summary>
    private static PropertyDescriptor instance;
    private readonly string name;
    private readonly Type propertyType;
    private readonly Type componentType;
    private readonly bool isReadOnly;
    private readonly bool canSet;
    /// <summary>
    /// A single value shared by every component this descriptor is asked about.
    /// </summary>
    private object value;

    public HiddenMemberDescriptor(string name, Type propertyType, Type componentType, bool isReadOnly, bool canSet, object defaultValue, Attribute[] attributes)
        : base(name, attributes)
    {
        this.name = name;
        this.propertyType = propertyType;
        this.componentType = componentType;
        this.isReadOnly = isReadOnly;
        this.canSet = canSet;
        this.value = defaultValue;
    }

    public static PropertyDescriptor GetInstance()
    {
        if (HiddenMemberDescriptor.instance == null)
        {
            string propertyName = "GenerateMember";
            Type valueType = typeof(Boolean);
            Type ownerType = typeof(Object);
            bool readOnly = true;
            bool settable = false;
            object defaultValue = false;
            Attribute[] attributes = new Attribute[1];
            // Marking the property not browsable keeps it out of browsing tools such as property
            // grids.
            attributes[0] = BrowsableAttribute.No;
            HiddenMemberDescriptor.instance = new HiddenMemberDescriptor(propertyName, valueType, ownerType, readOnly, settable, defaultValue, attributes);
        }
        return HiddenMemberDescriptor.instance;
    }

    public override Type ComponentType
    {
        get
        {
            return this.componentType;
        }
    }

    public override bool IsReadOnly
    {
        get
        {
            return this.isReadOnly;
        }
    }

    public override Type PropertyType
    {
        get
        {
            return this.propertyType;
        }
    }

    public override bool CanResetValue(object component)
    {
        return false;
    }

    public override object GetValue(object component)
    {
        return this.value;
    }

    public override void SetValue(object component, object value)
    {
        // Both flags must allow the write, and the GetInstance descriptor passes readOnly true and
        // settable false, so its value never changes from false.
        if (!this.isReadOnly && this.canSet)
            this.value = value;
    }

    public override void ResetValue(object component)
    {
    }

    /// <summary>
    /// Returning false reports that the value never needs to be serialized.
    /// </summary>
    public override bool ShouldSerializeValue(object component)
    {
        return false;
    }
}
