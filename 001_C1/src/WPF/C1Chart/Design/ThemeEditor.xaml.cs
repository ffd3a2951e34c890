using System;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Windows.Design.PropertyEditing;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace C1.WPF.C1Chart.Design
{
	/// <summary>
	/// Interaction logic for ThemeEditor.xaml
	/// </summary>
	public partial class ThemeEditor : UserControl
	{
		// static version of Themes property
		public static ObservableCollection<ThemeInfo> Themes 
		{
			get
			{
				// Built lazily on first use and then shared by every editor and the converter;
				// themes that become available later are not added.
				if (_themes == null)
				{
					_themes = new ObservableCollection<ThemeInfo>();
					ThemeInfo[] info = C1.WPF.C1Chart.Themes.GetAvailableThemes();
					for (int i = 0; i < info.Length; i++)
						_themes.Add(info[i]);
				}
				return _themes;
			}
		}

		static ObservableCollection<ThemeInfo> _themes = null;

		public ThemeEditor()
		{
			try {
				// Failures in loading the XAML are swallowed so the property grid still opens; the
				// control may then be empty.
				this.InitializeComponent();
			} catch { }
		}

		void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var p = this.DataContext as PropertyValue;
		}
	}

	/// <summary>
	/// The editor for the Theme property.
	/// </summary>
	public class ThemePropertyValueEditor : ExtendedPropertyValueEditor
	{
		private DesignerResources res;

		/// <summary>
		/// Overriden to set the InlineTemplate.
		/// </summary>
		public ThemePropertyValueEditor()
			: base()
		{
			// Overridden to set the Inline template.
			if (res == null)
			{
				// A new resource dictionary is loaded for every editor instance; res is always
				// null at this point.
				res = new DesignerResources();
			}
			if (res != null)
			{
				// The key must match the x:Key in DesignerResources.xaml, or the template is null
				// and no inline editor appears.
				this.InlineEditorTemplate = res["ThemeEditorTemplate"] as DataTemplate;
			}
		}
	}

	/// <summary>
	/// ThemeConverter - converts the xaml themes dictionary location
	/// into a sensible name for the design time experience
	/// </summary>
	public class ThemeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			var rd = value as ResourceDictionary;
			if (rd != null)
			{
				// Matches by substring of the dictionary source, so the first theme whose
				// DisplayName occurs anywhere in the path wins.
				for (int i = ThemeEditor.Themes.Count, j = 0; j < i; j++)
				{
				  if (rd.Source != null && rd.Source.OriginalString.IndexOf(ThemeEditor.Themes[j].DisplayName) >= 0)
						return ThemeEditor.Themes[j];
				}
			}
			// Unmatched values pass through unchanged.
			return value;
		}

		public object ConvertBack(object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			var item = value as ThemeInfo;
			if (item != null)
			{
				// Turns the picked theme back into the value stored on the Theme property.
				return item.ResourceReference;
			}
			return value;
		}
		public static readonly ThemeConverter Default = new ThemeConverter();
  }
}
