using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Describes a chart theme: its name and its resource dictionary.
    /// </summary>
    public class ThemeInfo
    {
        private string _displayName;
        private Uri _source;
        private ResourceDictionary _resources;

        internal ThemeInfo(string displayName, Uri source)
        {
            _displayName = displayName;
            _source = source;
        }

        /// <summary>
        /// Gets the theme's name.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
        }

        /// <summary>
        /// Gets the theme's resource dictionary, the value of <see cref="C1Chart.Theme"/>.
        /// </summary>
        public ResourceDictionary ResourceReference
        {
            get
            {
                if (_resources == null)
                    _resources = new ResourceDictionary { Source = _source };
                return _resources;
            }
        }

        public override string ToString()
        {
            return _displayName;
        }
    }

    /// <summary>
    /// Lists the chart themes.
    /// </summary>
    public static class Themes
    {
        /// <summary>
        /// Gets the themes compiled into the chart's assembly (the XAML resource dictionaries in its themes folder).
        /// </summary>
        public static ThemeInfo[] GetAvailableThemes()
        {
            List<ThemeInfo> themes = new List<ThemeInfo>();
            Assembly asm = typeof(Themes).Assembly;
            string name = asm.GetName().Name;
            using (Stream stream = asm.GetManifestResourceStream(name + ".g.resources"))
            {
                if (stream != null)
                {
                    using (ResourceReader reader = new ResourceReader(stream))
                    {
                        foreach (DictionaryEntry entry in reader)
                        {
                            string key = (string)entry.Key;
                            if (key.StartsWith("themes/", StringComparison.OrdinalIgnoreCase) && key.EndsWith(".baml", StringComparison.OrdinalIgnoreCase))
                            {
                                string xaml = key.Substring(0, key.Length - 5) + ".xaml";
                                themes.Add(new ThemeInfo(Path.GetFileNameWithoutExtension(key),
                                    new Uri("/" + name + ";component/" + xaml, UriKind.Relative)));
                            }
                        }
                    }
                }
            }
            return themes.ToArray();
        }
    }
}
