using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Helium.App.Models.Types;
using Telerik.Charting;

namespace Helium.App.Helpers;

/// <summary>
/// The name behind a click on a statistics pie chart, as the statistics page reads it: a click
/// on a label gives its text, a click on a slice the Name of the slice's TextItem; anything
/// else gives an empty string.
/// </summary>
public static class PieChartHelper
{
    public static string GetTopNameFromPieNameChart(object sender, MouseButtonEventArgs e)
    {
        return e.OriginalSource switch
        {
            TextBlock textBlock => textBlock.Text,
            System.Windows.Shapes.Path { DataContext: PieDataPoint { DataItem: TextItem item } } => item.Name,
            _ => string.Empty
        };
    }
}
