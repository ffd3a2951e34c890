using System;
using System.ComponentModel;

namespace C1.Util.Localization
{
    /// <summary>
    /// Localizable Description attribute for use by .NET 2.0 binaries
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    class C1DescriptionAttribute : DescriptionAttribute
    {
        private string _key;

        /// <summary>
        /// Construct C1DescriptionAttribute
        /// </summary>
        /// <param name="key">The key to the description in the string table</param>
        public C1DescriptionAttribute(string key)
        {
            _key = key;
            // With no separate text, the key doubles as the fallback description.
            DescriptionValue = key;
        }

        public C1DescriptionAttribute(string key, string description)
        {
            _key = key;
            DescriptionValue = description;
        }

        public override string Description
        {
            get
            {
                // The lookup runs once; clearing _key caches the result, and on a miss the
                // fallback description is kept.
                if (_key != null)
                {
                    string localizedDesc = C1Localizer.GetStringDescription(_key);
                    if (localizedDesc != null)
                    {
                        DescriptionValue = localizedDesc;
                    }
                    _key = null;
                }
                return base.Description;
            }
        }
    }
}
