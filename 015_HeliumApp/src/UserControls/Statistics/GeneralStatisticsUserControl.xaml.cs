/*
 * Builds an area chart of file-type trends with a clickable legend from a statistics view model.
 * ApplyDataBindings clears the chart and legend, then calls AddSeries once per trend collection.
 * Each call that has data adds a series plotting Count against AddedDate, plus a legend button.
 * The series and its button share an integer tag, which the button's click handler uses to find
 * the series and hide or show it.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Telerik.Windows.Controls.ChartView;

namespace Helium.App.UserControls.Statistics;

/// <summary>
/// Interaction logic for GeneralStatisticsUserControl.xaml
/// </summary>
public partial class GeneralStatisticsUserControl : UserControl
{
    public GeneralStatisticsUserControl()
    {
        InitializeComponent();
    }

    public void ApplyDataBindings(StatisticsVm vm)
    {
        // Clearing first lets the method run again without duplicating series or legend buttons.
        FileTypeChart.Series.Clear();
        FileTypeChart.LegendItems.Clear();
        DockPanelLegend.Children.Clear();

        // Tags must differ between series, because the click handler shows or hides the first
        // series whose tag matches.
        AddSeries(vm.AddedTrend, Color.FromRgb(232, 70, 232), vm.FilesTitle, -1);
        AddSeries(vm.Mp3Trend, Color.FromRgb(142, 196, 65), vm.Mp3Title, 1);
        AddSeries(vm.M4ATrend, Color.FromRgb(27, 157, 222), vm.M4ATitle, 9);
        AddSeries(vm.MpegPlusTrend, Color.FromRgb(245, 151, 0), vm.MpegPlusTitle, 4);
        AddSeries(vm.OggTrend, Color.FromRgb(212, 223, 50), vm.OggTitle, 2);
        AddSeries(vm.FlacTrend, Color.FromRgb(51, 153, 51), vm.FlacTitle, 3);
        AddSeries(vm.WmaTrend, Color.FromRgb(0, 171, 169), vm.WmaTitle, 5);
        AddSeries(vm.WaveTrend, Color.FromRgb(220, 91, 32), vm.WaveTitle, 13);
        AddSeries(vm.WavePackTrend, Color.FromRgb(232, 188, 52), vm.WavePackTitle, 14);
        AddSeries(vm.OpusTrend, Color.FromRgb(43, 122, 120), vm.OpusTitle, 17);
    }

    private void AddSeries(System.Collections.ObjectModel.ObservableCollection<FileTypeTrendItem> itemSource, Color color, string title, int chartType)
    {
        // An empty collection gets neither a series nor a legend button.
        if (itemSource.Count == 0)
        {
            return;
        }

        var series = FileTypeChart.Series;
        // The fill uses the stroke color at alpha 64 so overlapping areas stay visible, and
        // CombineMode None draws each series on its own rather than stacked.
        series.Add(new AreaSeries()
        {
            CategoryBinding = new PropertyNameDataPointBinding() {  PropertyName = "AddedDate" },
            ValueBinding = new PropertyNameDataPointBinding() { PropertyName = "Count" },
            Stroke = new SolidColorBrush(color),
            Fill = new SolidColorBrush(Color.FromArgb(64, color.R, color.G, color.B)),
            StrokeThickness = 1.5,
            ItemsSource = itemSource,
            CombineMode = Telerik.Charting.ChartSeriesCombineMode.None,
            Tag = chartType
        });

        // Add clickable legend button
        var button = new ImLegendButton
        {
            Text = title,
            Fill = new SolidColorBrush(color),
            Tag = chartType
        };
        button.OnClicked += (sender, _) =>
        {
            if (sender is not ImLegendButton btn)
            {
                return;
            }
            int chartTypeOfButton = (int)btn.Tag;
            // A button that reports Unselected collapses its series; otherwise the series is shown
            // again.
            bool isSelected = btn.Unselected;
            if (FileTypeChart.Series.FirstOrDefault(x => (int)x.Tag == chartTypeOfButton) is AreaSeries series)
            {
                series.Visibility = isSelected ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
        };
        DockPanelLegend.Children.Add(button);
    }
}
