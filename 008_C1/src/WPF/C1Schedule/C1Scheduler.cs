using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using C1.Util.Licensing;

namespace C1.WPF.C1Schedule
{
	/// <summary>
	/// The schedule control. Only the members used by the calendar controls, the storage and the
	/// design-time code are here: the theme helpers, the About box and the data storage.
	/// </summary>
	[LicenseProvider(typeof(CalendarLicenseProvider))]
	public partial class C1Scheduler : Control
	{
		private static volatile LicenseInfo _licensing;

		// One merged-dictionary wrapper per theme, kept as long as the theme lives.
		private static readonly ConditionalWeakTable<ResourceDictionary, ResourceDictionary> _fwResources = new ConditionalWeakTable<ResourceDictionary, ResourceDictionary>();

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Scheduler"/> class.
		/// </summary>
		public C1Scheduler()
		{
			if (_licensing == null)
			{
				lock (typeof(C1Scheduler))
				{
					_licensing = LicenseValidator.Validate(typeof(C1Scheduler), this);
					C1CalendarBase.SharedLicense = C1CalendarBase.SharedLicense ?? _licensing;
				}
			}
		}

		/// <summary>
		/// Shows the About box of the control with its version and licence state.
		/// </summary>
		public void ShowAboutBox()
		{
			AboutBox.Show(GetType(), _licensing ?? C1CalendarBase.SharedLicense);
		}

		/// <summary>
		/// Gets the dictionary a framework element merges into its resources to take a theme: a
		/// dictionary that merges the theme, the same one for every call with that theme, so it
		/// can be found and removed again. A null theme gives null.
		/// </summary>
		internal static ResourceDictionary GetFwResources(ResourceDictionary theme)
		{
			if (theme == null)
			{
				return null;
			}
			return _fwResources.GetValue(theme, t =>
			{
				ResourceDictionary resources = new ResourceDictionary();
				resources.MergedDictionaries.Add(t);
				return resources;
			});
		}

		/// <summary>
		/// Removes every occurrence of a dictionary from a merged dictionary collection. A null
		/// dictionary removes nothing.
		/// </summary>
		internal static void RemoveFromMergedDictionaryCollection(ResourceDictionary dictionary, Collection<ResourceDictionary> dictionaries)
		{
			if (dictionary == null || dictionaries == null)
			{
				return;
			}
			for (int i = dictionaries.Count - 1; i >= 0; i--)
			{
				if (dictionaries[i] == dictionary)
				{
					dictionaries.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// The time span picker control. Only the About box is here.
	/// </summary>
	[LicenseProvider(typeof(CalendarLicenseProvider))]
	public class C1TimeSpanPicker : Control
	{
		private static volatile LicenseInfo _licensing;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1TimeSpanPicker"/> class.
		/// </summary>
		public C1TimeSpanPicker()
		{
			if (_licensing == null)
			{
				lock (typeof(C1TimeSpanPicker))
				{
					_licensing = LicenseValidator.Validate(typeof(C1TimeSpanPicker), this);
					C1CalendarBase.SharedLicense = C1CalendarBase.SharedLicense ?? _licensing;
				}
			}
		}

		/// <summary>
		/// Shows the About box of the control with its version and licence state.
		/// </summary>
		public void ShowAboutBox()
		{
			AboutBox.Show(GetType(), _licensing ?? C1CalendarBase.SharedLicense);
		}
	}

	/// <summary>
	/// The About box of the controls: name, version and licence state.
	/// </summary>
	internal static class AboutBox
	{
		internal static void Show(Type type, LicenseInfo license)
		{
			string state = license != null && license.IsLicensed ? "Licensed" : "Unlicensed (evaluation)";
			string text = string.Format("{0}\nVersion {1}\n{2}", type.Name, ProductInfo.Version, state);
			MessageBox.Show(text, "About " + type.Name, MessageBoxButton.OK, MessageBoxImage.Information);
		}
	}
}
