/*
 * WPF multi-value converter that shows an element only while the mouse is over it and a hover
 * fraction exists.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Helium.App.Classes.Converters;

/// <summary>
///     Visibility = mouseOver && fraction is a number
/// </summary>
public class HoverVisibilityConverter : IMultiValueConverter
{
    public object Convert(object[] v, Type t, object p, CultureInfo c)
    {
        // A missing or non-bool first value counts as false, and a missing or non-double second
        // value counts as no fraction.
        bool mouseOver = v.Length > 0 && v[0] is bool b && b;
        bool hasFraction = v.Length > 1 && v[1] is double d && !double.IsNaN(d);

        // Collapsed rather than Hidden, so the element takes no layout space while it is not
        // shown.
        return (mouseOver && hasFraction) ? Visibility.Visible : Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
