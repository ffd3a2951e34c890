/*
 * A description attribute that swaps in the localized text under its resource key on first read.
 */
using System;
using System.ComponentModel;

[AttributeUsage(AttributeTargets.All)]
internal class LocalizedDescriptionAttribute : DescriptionAttribute
{
    string resKey;
    public LocalizedDescriptionAttribute(string description)
        : base(description)
    {
        this.resKey = description;
        this.DescriptionValue = description;
    }

    public LocalizedDescriptionAttribute(string resKey, string description)
        : base(description)
    {
        this.resKey = resKey;
        this.DescriptionValue = description;
    }

    public override string Description
    {
        // On the first read the description is replaced when the table has text for resKey.
        // Clearing resKey makes every later read skip the lookup, even when nothing was found.
        get
        {
            if (resKey != null)
            {
                string s = ResourceLocalizer.GetDescription(resKey);
                if (s != null)
                    DescriptionValue = s;
                resKey = null;
            }

            return base.Description;
        }
    }
}
