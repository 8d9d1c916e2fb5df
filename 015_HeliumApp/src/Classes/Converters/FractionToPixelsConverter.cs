/*
 * WPF multi-value converter that turns a 0..1 fraction and a total width into pixels.
 */
using System.Globalization;
using System.Windows.Data;

namespace Helium.App.Classes.Converters;

public class FractionToPixelsConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        double fraction = double.NaN;
        double width = double.NaN;

        if (values.Length > 0 && values[0] is double f0) fraction = f0;
        if (values.Length > 1 && values[1] is double w) width = w;

        // A missing or NaN fraction counts as 0, and values outside 0..1 clamp: 0.3 with width 400
        // gives 120, and 1.5 with width 400 gives 400.
        double fracClamped = double.IsNaN(fraction) ? 0.0 : Math.Clamp(fraction, 0.0, 1.0);
        // NaN needs its own test because NaN <= 0 is false; a missing, NaN or non-positive width
        // gives 0.
        return double.IsNaN(width) || width <= 0 ? 0.0 : fracClamped * width;
    }

    public object?[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
