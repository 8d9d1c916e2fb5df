/*
 * WPF multi-value converter that gives the pixel width of a bar's part after a fraction.
 */
using System.Globalization;
using System.Windows.Data;

namespace Helium.App.Classes.Converters;

public class FractionRemainingToPixelsConverter : IMultiValueConverter
{
    public object Convert(object[] v, Type t, object p, CultureInfo c)
    {
        // For example, fraction 0.25 and width 200 give 150. A fraction of 1.4 clamps to 1 and
        // gives 0.
        if (v.Length >= 2 && v[0] is double rawFraction && v[1] is double width && width > 0)
        {
            var fraction = Math.Clamp(rawFraction, 0, 1);
            return (1 - fraction) * width;
        }

        // Fewer than two values, non-double values or a non-positive width all give 0.
        return 0d;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
