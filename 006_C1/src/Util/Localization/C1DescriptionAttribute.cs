/*
 * Gives designer properties a description that is translated lazily. The constructor stores a
 * lookup key, and the first read of Description asks C1Localizer for a translation and keeps it if
 * one is found.
 */
using System;

namespace C1.Util.Localization
{
    // C1DescriptionAttribute class is used instead System.ComponentModel.DescriptionAttribute in Designers.
    [AttributeUsage(AttributeTargets.All)]
    internal class C1DescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        private String _key = null;

        public C1DescriptionAttribute(string key)
        {
            this._key = key;
            this.DescriptionValue = key;
        }

        public C1DescriptionAttribute(string key, string description)
        {
            this._key = key;
            this.DescriptionValue = description;
        }

        /// <summary>
        /// Gets the description stored in this attribute.
        /// </summary>
        public override string Description
        {
            get
            {
                if (this._key != null)
                {
                    string fromLocalizationTable = C1.Util.Localization.C1Localizer.GetStringDescription(this._key);
                    if (fromLocalizationTable != null)
                    {
                        DescriptionValue = fromLocalizationTable;
                    }
                    // Clearing the key makes the lookup run at most once, and later reads return
                    // the stored text. When the table has no entry, the constructor's text stays;
                    // for the one-argument form that is the key itself.
                    this._key = null;
                }
                return base.Description;
            }
        }
    }

}
