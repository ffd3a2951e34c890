/*
 * Category attribute whose display name is looked up in the localized strings of a given type,
 * falling back to the plain category name.
 */
using System;
using System.ComponentModel;
using System.Reflection;


namespace C1.FenleVel.Localization
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [AttributeUsageAttribute(AttributeTargets.All)]
    internal class C1CategoryAttribute : CategoryAttribute
    {
        Type _stringsType;
        string _value;

        public C1CategoryAttribute(Type stringsType, string categoryName) : base(categoryName)
        {
            if (stringsType == null)
            {
                throw new ArgumentException("stringsType");
            }
            _stringsType = stringsType;
        }

        /// <summary>
        /// Resolves once and caches: value "Data" asks for "Attributes.Category.Data" with a null
        /// default, takes value itself if nothing is found, and later calls return the cached
        /// string.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            if (_value != null)
            {
                return _value;
            }
            _value = StringsManager.GetCustomString(_stringsType, "Attributes.Category." + value, null);
            
            if (_value == null)
            {
                _value = value;
            }
            return _value;
        }

    }
}
