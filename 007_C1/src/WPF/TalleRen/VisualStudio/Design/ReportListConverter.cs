/*
 * A one-way value converter that turns a bound value into the report list that
 * DesignerHelper.GetReportList returns for the value's string form.
 */
using System;
using System.Windows.Data;
using System.ComponentModel;
using C1.WPF.TalleRen.Design;

namespace C1.WPF.TalleRen.VisualStudio.Design
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ReportListConverter : IValueConverter
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must not be null, because ToString is called on it directly.
            return DesignerHelper.GetReportList(value.ToString());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public object ConvertBack(object value, Type targetType, object parameter,
                    System.Globalization.CultureInfo culture)
        {
            // Converting back gives an empty string whatever the value.
            return String.Empty;
        }
    }
}
