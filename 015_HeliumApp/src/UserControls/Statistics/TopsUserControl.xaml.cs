/*
 * Turns clicks on four top-list pie charts into navigation in the main window. Each handler gets
 * the clicked slice's name from ExtractNameFromPieClick. It then opens the genre view directly,
 * looks up an artist or a label asynchronously before opening its details, or parses the name as a
 * year. Empty names, and years that do not parse or are not positive, are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Telerik.Windows.Controls;
#pragma warning disable VSTHRD100 // Avoid async void methods

namespace Helium.App.UserControls.Statistics;

public partial class TopsUserControl : UserControl
{
    public TopsUserControl()
    {
        InitializeComponent();
    }

    private void TopGenresChart_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        var name = ExtractNameFromPieClick(e);

        if (!string.IsNullOrEmpty(name))
        {
            var mainWindow = GeneralAppHelpers.GetMainWindow;
            mainWindow.ShowGenresView(name, true);
        }
    }

    private async void TopArtistsChart_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        var name = ExtractNameFromPieClick(e);

        if (!string.IsNullOrEmpty(name))
        {
            var artist = await ServiceLocator.Instance.ArtistViewBusiness.GetSpecificArtist(name);

            var mainWindow = GeneralAppHelpers.GetMainWindow;
            mainWindow.ShowArtistDetails(artist.ArtistId, true);
        }
    }

    /// <summary>
    /// The name of the clicked slice's top-list item (genre, artist, year or label), else what
    /// the statistics pie charts give for a label or TextItem slice.
    /// </summary>
    private static string ExtractNameFromPieClick(System.Windows.Input.MouseButtonEventArgs e)
    {
        // A data item is found only when the click's original source is a slice Path whose data
        // context is a PieDataPoint; otherwise dataItem is null and the switch falls through to
        // the helper.
        var dataItem = (e.OriginalSource as System.Windows.Shapes.Path)?.DataContext is Telerik.Charting.PieDataPoint point
            ? point.DataItem
            : null;
        return dataItem switch
        {
            Helium.App.Models.Types.TopGenreStatisticsItem genre => genre.Genre,
            Helium.App.Models.Types.TopArtistsStatisticsItem artist => artist.Artist,
            Helium.App.Models.Types.TopYearStatisticsItem year => year.Year.ToString(),
            Helium.App.Models.Types.TopLabelStatisticsItem label => label.Label,
            _ => PieChartHelper.GetTopNameFromPieNameChart(null, e)
        };
    }

    private void TopYearsChart_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        var name = ExtractNameFromPieClick(e);

        // A name such as 1998 opens that year; an empty name, other text or 0 fails the parse or
        // the positive check, and nothing opens.
        if (int.TryParse(name, out var year) && year > 0)
        {
            var mainWindow = GeneralAppHelpers.GetMainWindow;
            mainWindow.ShowYearsView(year, true);
        }
    }

    private async void TopLabelsChart_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        var name = ExtractNameFromPieClick(e);

        if (!string.IsNullOrEmpty(name))
        {
            // The label is resolved to an id by name first, because the main window takes only the
            // id.
            var id = await ServiceLocator.Instance.LabelViewBusiness.GetLabelIdByNameAsync(name);

            var mainWindow = GeneralAppHelpers.GetMainWindow;
            mainWindow.ShowLabelDetails(id, true);
        }
    }
}
