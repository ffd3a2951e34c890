/*
 * Tags an assembly or class with three strings. It is marked obsolete as an error, so any use of
 * it fails to compile.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
[Obsolete("This is no longer used, just remove it.", true)]
internal class LegacyProductInfoAttribute : Attribute
{
    internal readonly string Publisher;
    internal readonly string ProductName;
    internal readonly string Edition;
    public LegacyProductInfoAttribute(string name, string key, string displayName)
    {
        // Each null or empty argument is stored as an empty string, so none of the three fields is
        // ever null.
        Publisher = string.IsNullOrEmpty(name) ? string.Empty : name;
        ProductName = string.IsNullOrEmpty(key) ? string.Empty : key;
        Edition = string.IsNullOrEmpty(displayName) ? string.Empty : displayName;
    }
}
