using System;
using System.ComponentModel;
 
namespace C1.Util.Localization
{
	// Subclass of CategoryAttribute to support localization.
	[AttributeUsage(AttributeTargets.All)]
	class C1CategoryAttribute : CategoryAttribute
	{
		/// <summary>
		/// Never assigned, so this is always null and the lookup below always runs.
		/// </summary>
		string _value;
		
		// constructor for class C1CategoryAttribute. Sets the
		//  category to the unlocalized value.
		public C1CategoryAttribute(string name) : base(name) 
		{
		}

		// Overloaded method that returns the value of the hidden
		//  member variable if it has been initialized; otherwise, 
		//  it will attempt to retrieve the localized value from
		//  the string tables. If not found, the value itself
		//  is returned.
		protected override string GetLocalizedString(string value)
		{
			// Falls back to the raw category name when the tables hold no translation, so the base
			// class still gets a non-null string.
			return  _value  ??  
				C1Localizer.GetStringCategory(value)  ??  
				value;
		}
	}
}
