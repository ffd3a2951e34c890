using System;
using System.ComponentModel;

// Localizable attributes.

/// <summary>
/// Specifies a description that is looked up in the localized resources.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
internal class LocalizedDescriptionAttribute : DescriptionAttribute
{
	private string resourceKey;

	/// <summary>
	/// Initializes a new instance of the attribute by using the description text as resource key.
	/// </summary>
	public LocalizedDescriptionAttribute(string description)
	{
		// With one argument, the same text serves as both the resource key and the fallback
		// description.
		resourceKey = description;
		base.DescriptionValue = description;
	}

	/// <summary>
	/// Initializes a new instance of the attribute by using a resource key and a default description text.
	/// </summary>
	public LocalizedDescriptionAttribute(string key, string defaultDescription)
	{
		resourceKey = key;
		base.DescriptionValue = defaultDescription;
	}

	/// <summary>
	/// Gets the description stored in this attribute.
	/// </summary>
	public override string Description
	{
		get
		{
			if (resourceKey != null)
			{
				string localized = ResourceLookup.e(resourceKey);
				// A null result keeps the default description set in the constructor.
				if (localized != null)
					base.DescriptionValue = localized;
				// Clearing the key makes the lookup run only once; later reads return the cached
				// text.
				resourceKey = null;
			}
			return base.Description;
		}
	}
}
