/*
 * One-way WPF converter that shows an element only when the bound value is empty.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace GarriVel.GalraLix.Editor
{
    [ValueConversion(typeof(object), typeof(Visibility))]
    public class ContentToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = value as string;
            
            // A non-string value becomes null through "as" and so gives Visible. Hidden keeps the
            // element's layout space, unlike Collapsed.
            return string.IsNullOrEmpty(stringValue) ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null, so two-way bindings get no value back from the target.
            return null;
        }
    }
}
