/*
 * Fills the playing-statistics charts from a StatisticsVm and turns clicks on them into
 * navigation. ApplyDataBindings sets the axis maximum, zoom, date label format and item sources,
 * so the click handlers find data points only after it has run. A click on a bar in either
 * cartesian chart is hit-tested against the points' layout slots and publishes a
 * PlayedThisDayEvent for that item's day through the event aggregator. A click on the artists pie
 * chart opens that artist's details.
 */
using System;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Axis = Telerik.Windows.Controls.ChartView.Axis;

namespace Helium.App.UserControls.Statistics;
#pragma warning disable VSTHRD100 // Avoid async void methods
public partial class PlayingStatisticsUserControl
{
    /// <summary>
    /// Resolved from the service locator on each access rather than held in a field.
    /// </summary>
    private static IEventAggregator EventAggregator => ServiceLocator.Instance.EventAggregator;

    public PlayingStatisticsUserControl()
    {
        InitializeComponent();
    }

    public void ApplyDataBindings(StatisticsVm vm)
    {
        LinearAxis.Maximum = vm.MaxValueForMonth;

        // adjust zoom factor to reserved available space dependent on play trend amount of data
        if (vm.PlayTrend.Count > 50)
        {
            // The two steps net to Count/60: for 150 items, 150/15 = 10, then 10 - 5 - 2.5 = 2.5,
            // so the horizontal zoom is 2.5 and the vertical stays 1. At 50 items or fewer the
            // zoom is left as it was.
            var zoomFactor = vm.PlayTrend.Count / 15.0;
            zoomFactor = zoomFactor - zoomFactor / 2 - zoomFactor / 4;

            PlayingHistoryChart.Zoom = new System.Windows.Size(zoomFactor, 1);
        }

        CategoricalAxis.LabelFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

        BarSeries.ItemsSource = vm.PlayTrend;
        PlayedHistoryItemsControl.ItemsSource = vm.PlayedHistoryItems;
    }

    private void PlayedThisMonth_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (sender is not RadCartesianChart chart)
        {
            return;
        }

        // The first data point whose layout slot contains the click handles the event and ends the
        // search; a click on empty space leaves the event unhandled.
        var pointInChart = e.GetPosition(chart);

        foreach (var cs in chart.Series)
        {
            if (cs is CategoricalSeries s)
            {
                foreach (var dp in s.DataPoints)
                {
                    if (dp.LayoutSlot.Contains(pointInChart.X, pointInChart.Y))
                    {
                        e.Handled = true;
                        var dataItem = (TextItem)dp.DataItem;

                        // Rebuilding from year, month and day drops the time of day, so the event
                        // carries a midnight date.
                        var date = new DateTime(
                            dataItem.TimePoint.Year,
                            dataItem.TimePoint.Month,
                            dataItem.TimePoint.Day);

                        EventAggregator.Publish(new PlayedThisDayEvent
                        {
                            Timestamp = date
                        });
                        return;
                    }
                }
            }
        }
    }

    private void PlayingTrend_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        var chart = (RadCartesianChart)sender;
        var pointInChart = e.GetPosition(chart);
        // The pan offset is removed from the click position before it is compared with layout
        // slots, which matters once the zoom set in ApplyDataBindings lets the chart scroll.
        pointInChart.X -= chart.PanOffset.X;
        pointInChart.Y -= chart.PanOffset.Y;

        foreach (var cs in chart.Series)
        {
            if (cs is CategoricalSeries s)
            {
                foreach (var dp in s.DataPoints)
                {
                    if (dp.LayoutSlot.Contains(pointInChart.X, pointInChart.Y))
                    {
                        e.Handled = true;
                        var dataItem = (FileTypeTrendItem)dp.DataItem;

                        var date = new DateTime(
                            dataItem.AddedDate.Year,
                            dataItem.AddedDate.Month,
                            dataItem.AddedDate.Day);

                        EventAggregator.Publish(new PlayedThisDayEvent
                        {
                            Timestamp = date
                        });
                        return;
                    }
                }
            }
        }
    }

    private async void ArtistsChart_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Nothing happens when the helper finds no name under the click.
        var artistName = PieChartHelper.GetTopNameFromPieNameChart(sender, e);
        if (!string.IsNullOrEmpty(artistName))
        {
            var artist = await ServiceLocator.Instance.ArtistViewBusiness.GetSpecificArtist(artistName);
            GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artist.ArtistId, true);
        }
    }
}
