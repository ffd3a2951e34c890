using System;
using System.ComponentModel;

namespace C1.Util.Localization
{
	// localizable fault description attribute 
	[AttributeUsage(AttributeTargets.All)]
	class C1DescriptionAttribute : DescriptionAttribute
	{
		string _key;
		public C1DescriptionAttribute(string key)
		{
			_key = key;						// will be localized on "Get"
			DescriptionValue = key;			// just in case...
		}
		// this constructor determines the description string from the stringexpression rather then the key 
		public C1DescriptionAttribute(string key, string description) 
		{
			_key = key;						// will be localized on "Get"
			DescriptionValue = description;	
		}
		public override string Description
		{
			get
			{
				// if this is the first time, get the localized string
				if (_key != null)
				{
					// Looked up once; a missing key keeps whatever DescriptionValue the
					// constructor set, the key itself or the given description.
					string value = C1Localizer.GetStringDescription(_key);
					// did we find a localized string?  if so, use it, 
					// otherwise, leave alone and use default string
					if (value != null)
					{
						DescriptionValue = value;
					}
					// Cleared even when no translation exists, so later reads skip the table
					// lookup.
					_key = null;			// turn off for future tests
				}
				return base.Description;
			}
		}
	}
}
