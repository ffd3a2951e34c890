using System;
using System.ComponentModel;

namespace C1.Util.Localization
{
	// Subclass of DescriptionAttribute to support localization.
	[AttributeUsage(AttributeTargets.All)]
	class C1DescriptionAttribute : DescriptionAttribute
	{
		/// <summary>
		/// Holds the lookup key until the first read of Description; null afterwards, so the string
		/// tables are consulted at most once per attribute instance.
		/// </summary>
		string _key;

		// constructor for class DescriptionAttribute: takes a
		//  key as argument. The field containing the actual
		//  description text accessed through the Description 
		//  property is initialized to the key. If  a description 
		//  associated with the key is found, it will replace the
		//  key.
		public C1DescriptionAttribute(string key)
		{
			_key = key;
			// With no separate text, the key itself is the fallback description, so the English
			// key must read as a usable sentence.
			DescriptionValue = key;
		}

		// constructor for class DescriptionAttribute: takes two
		//  strings as arguments - an (unlocalized) description, 
		//  and a key. The unlocalized description hard coded into the 
		//  class replaces the key. An attempt will be made to
		//  localize the text. If a localized description associated 
		//  with the key is found, the description will be replaced by
		//  the new, localized, one.
		public C1DescriptionAttribute(string key, string description)
		{
			_key = key;
			DescriptionValue = description;
		}

		// Override corresponding DescriptionAttribute property.
		public override string Description
		{
			get
			{
				if (_key != null)
				{
					string localized = C1Localizer.GetStringDescription(_key);

					// look for localization using key; if not found, use unlocalized string
					if (localized != null)
					{
						// Overwrites the cached text so later reads return the localized string
						// without another lookup.
						DescriptionValue = localized;
					}
					// after trying to localize the first time, key is set to null; this
					// prevents subsequent attempts at localization.
					_key = null;
				}
				// Reads back DescriptionValue, which now holds either the localized text or the
				// constructor's fallback.
				return base.Description;
			}
		}

	}
}
