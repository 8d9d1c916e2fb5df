using System.Globalization;
using System.Windows.Data;

namespace Helium.App.Classes.Converters;

/// <summary>
/// WPF multi-value converter that gives the left pixel edge of the span between the playhead and
/// the hover point.
/// </summary>
public class HoverStartConverter : IMultiValueConverter
{
    public object Convert(object[] v, Type t, object p, CultureInfo c)
    {
        // For example, playhead 0.6, hover 0.2 and width 500 give 100. A NaN hover, a non-positive
        // width or fewer than three doubles give 0.
        if (v.Length >= 3 &&
            v[0] is double playhead &&
            v[1] is double hover &&
            v[2] is double width &&
            width > 0 && !double.IsNaN(hover))
        {
            playhead = Math.Clamp(playhead, 0, 1);
            hover = Math.Clamp(hover, 0, 1);
            return Math.Min(playhead, hover) * width; // start from whichever is smaller
        }

        return 0d;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
