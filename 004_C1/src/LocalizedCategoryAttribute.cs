/*
 * A category attribute whose displayed name comes from the localized category table, falling back
 * to the given text when that table has no entry.
 */
using System;
using System.ComponentModel;

[AttributeUsage(AttributeTargets.All)]
internal class LocalizedCategoryAttribute : CategoryAttribute
{
	public LocalizedCategoryAttribute(string category) : base(category) { }
	protected override string GetLocalizedString(string value)
	{
		string cat = ResourceLocalizer.GetCategory(value);
		if (cat == null)
		{
			return value;
		}
		return cat;
	}
}
