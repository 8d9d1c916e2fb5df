/*
 * Turns a year value into a Visibility for one-way bindings: null or an int of zero or below
 * collapses the element, and a positive int shows it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace Helium.App.Converters
{
    public class YearVisibilityConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value == null) return Visibility.Collapsed;

            // The cast unboxes to int, so a boxed long or string throws InvalidCastException; for
            // example, 0 gives Collapsed and 1999 gives Visible.
            if ((int)value <= 0) return Visibility.Collapsed;

            return Visibility.Visible;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
