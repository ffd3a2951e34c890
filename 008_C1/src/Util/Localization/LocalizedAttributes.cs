using System;
using System.ComponentModel;

namespace C1.Util.Localization
{
	/// <summary>
	/// A description attribute whose text is looked up in the string tables by its key, with
	/// the English text as fallback.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		private readonly string _key;
		private bool _localized;

		public LocalizedDescriptionAttribute(string key, string description)
			: base(description)
		{
			_key = key;
		}

		public override string Description
		{
			get
			{
				if (!_localized)
				{
					_localized = true;
					string text = Localizer.GetDescription(_key);
					if (text != null)
						DescriptionValue = text;
				}
				return base.Description;
			}
		}
	}

	/// <summary>
	/// A category attribute whose name is looked up in the string tables.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class LocalizationCategoryAttribute : CategoryAttribute
	{
		public LocalizationCategoryAttribute(string category)
			: base(category)
		{
		}

		protected override string GetLocalizedString(string value)
		{
			return Localizer.GetCategory(value) ?? base.GetLocalizedString(value);
		}
	}
}
