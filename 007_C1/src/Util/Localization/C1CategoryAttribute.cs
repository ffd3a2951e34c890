using System;
using System.ComponentModel;

namespace C1.Util.Localization
{
	/// <summary>
	/// Localizable Category attribute for use by .NET 2.0 binaries
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	class C1CategoryAttribute : CategoryAttribute
	{
        /// <summary>
        /// Construct C1CategoryAttribute
        /// </summary>
        /// <param name="name">The key to the category in the string table</param>
		public C1CategoryAttribute(string name) : base (name)
		{
		}

		/// <summary>
		/// The base attribute calls this to localize the category; an untranslated name is returned
		/// unchanged.
		/// </summary>
		protected override string GetLocalizedString(string value)
		{
			string localizedCat = C1Localizer.GetStringCategory(value);
			if(localizedCat == null) return value;
			return localizedCat;
		}
	}
}
