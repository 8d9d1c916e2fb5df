using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace Helium.App.Converters
{
    /// <summary>
    /// Shows a value only when it has text; null, empty and white-space values collapse the element
    /// (album details' "Hide empty" option).
    /// </summary>
    public class StringToVisibilityConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return string.IsNullOrWhiteSpace(value?.ToString()) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
