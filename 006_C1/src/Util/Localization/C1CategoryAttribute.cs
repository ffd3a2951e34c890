using System;

namespace C1.Util.Localization
{
    // C1CategoryAttribute class is used instead System.ComponentModel.CategoryAttribute in Designers.

    /// <summary>
    /// Specifies the name of the category in which to group the 
    /// property or event when displayed in a 
    /// System.Windows.Forms.PropertyGrid control set to Categorized mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal class C1CategoryAttribute : System.ComponentModel.CategoryAttribute
    {
        /// <include file='doc\CategoryAttribute.uex' path='docs/doc[@for="CategoryAttribute.CategoryAttribute"]/*' />
        public C1CategoryAttribute(string name)
            : base(name)
        {
        }

        /// <include file='doc\C1Localizer.uex' path='docs/doc[@for="C1CategoryAttribute.GetLocalizedString"]/*' />
        protected override string GetLocalizedString(string value)
        {
            // A null result means the table has no entry for this category, and the English name
            // passes through unchanged.
            string fromLocalizationTable = C1.Util.Localization.C1Localizer.GetStringCategory(value);

            if (fromLocalizationTable == null)
            {
                return value;
            }
            else
            {
                return fromLocalizationTable;
            }
        }
    }
}
