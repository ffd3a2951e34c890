/*
 * Description attribute whose text comes from the localized resources of a given strings type,
 * keyed by a required non-empty key.
 */
using System;
using System.ComponentModel;
using System.Reflection;


namespace C1.FenleVel.Localization
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [AttributeUsageAttribute(AttributeTargets.All)]
    internal class C1DescriptionAttribute : DescriptionAttribute
    {
        Type _stringsType;
        string _key;

        public C1DescriptionAttribute(Type stringsType, string key, string description)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            if (stringsType == null)
            {
                throw new ArgumentException("stringsType");
            }
            _stringsType = stringsType;
            _key = key;
            DescriptionValue = description;
        }

        /// <summary>
        /// Looked up on every read: key "Grid" asks for "Attributes.Description.Grid" with the
        /// constructor's description as default; if that is null or empty too, the key itself is
        /// returned.
        /// </summary>
        public override string Description
        {
            get
            {
                string str = StringsManager.GetCustomString(_stringsType, "Attributes.Description." + _key, DescriptionValue);

                if (!string.IsNullOrEmpty(str))
                {
                    return str;
                }
                return _key;
            }
        }
    }
}
