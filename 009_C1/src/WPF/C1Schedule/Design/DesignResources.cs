/*
 * Loads the designer's XAML resource dictionary from this assembly on the first request and
 * returns the same cached instance afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace C1.WPF.C1Schedule.Design
{
    internal class DesignResources
    {
        #region Fields

        private static ResourceDictionary _resources;
        #endregion

        #region Methods

        public static ResourceDictionary GetResources()
        {
            if (_resources == null)
            {
                // The relative URI has the form AssemblyName;component/DesignResources.xaml, which
                // Application.LoadComponent resolves inside that assembly.
                Uri uri = new Uri(typeof(DesignResources).Assembly.GetName().Name + ";component/DesignResources.xaml", UriKind.RelativeOrAbsolute);
                _resources = (ResourceDictionary)Application.LoadComponent(uri);
            }
            return _resources;
        }
        #endregion
    }
}
