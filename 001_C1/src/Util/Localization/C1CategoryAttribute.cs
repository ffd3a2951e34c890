/*
 * Supplies a property category name translated through C1Localizer's category table, keeping the
 * given name when no translation exists.
 */
using System;
using System.ComponentModel;

namespace C1.Util.Localization
{
	// localizable category attribute 
	[AttributeUsage(AttributeTargets.All)]
	class C1CategoryAttribute : CategoryAttribute
	{
		string _value;
		public C1CategoryAttribute(string name) : base(name) { }
		protected override string GetLocalizedString(string value)
		{
			// A category missing from the localized table falls back to the untranslated name
			// passed to the constructor.
			return _value ?? C1Localizer.GetStringCategory(value) ?? value;
		}
	}
}
