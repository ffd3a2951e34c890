#region Using directives

using System;
using System.ComponentModel;
using System.Reflection;

#endregion

namespace C1.FenleVel.Localization
{
    /// <summary>
    /// Specifies localization options, such as which properties of the class should not be localized.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [AttributeUsageAttribute(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    internal class EndUserLocalizeOptionsAttribute : Attribute
    {
        /// <summary>
        /// Stays null unless the params constructor is used, so Properties can return null.
        /// </summary>
        string[] _properties = null;
        bool _exclude = false;
        string _description;

        /// <summary>
        /// Leaves Properties null and Exclude false; Description may still be set by name.
        /// </summary>
        public EndUserLocalizeOptionsAttribute()
        {
        }

        ///<summary>
        /// Initializes a new instance of the EndUserLocalizeOptionsAttribute class.
        /// </summary>
        /// <param name="properties">
        /// Property names, which values will be excluded when generating localization resource strings.
        /// </param>
        public EndUserLocalizeOptionsAttribute(params string[] properties)
        {
            // An empty or null list would exclude nothing, so it is rejected instead of treated as
            // a no-op.
            if (properties == null || properties.Length == 0)
                throw new ArgumentException();
            _properties = properties;
        }

        /// <summary>
        /// Initializes a new instance of the EndUserLocalizeOptionsAttribute class.
        /// </summary>
        /// <param name="exclude">
        /// Whether whole object shoud be excluded when generating localization resource strings.
        /// </param>
        public EndUserLocalizeOptionsAttribute(bool exclude)
        {
            _exclude = exclude;
        }

        /// <summary>
        /// Gets the arrays of property names, which values will be excluded when generating localization resource strings.
        /// </summary>
        public string[] Properties
        {
            get
            {
                return _properties;
            }
        }

        /// <summary>
        /// Gets boolean value indicating whether whole object shoud be excluded when generating localization resource strings.
        /// </summary>
        public bool Exclude
        {
            get
            {
                return _exclude;
            }
        }

        public string Description
        {
            get
            {
                // Never returns null, so callers can compare or concatenate without a check.
                if (_description != null)
                    return _description;
                else
                    return String.Empty;
            }
            set
            {
                _description = value;
            }
        }
    }

}
