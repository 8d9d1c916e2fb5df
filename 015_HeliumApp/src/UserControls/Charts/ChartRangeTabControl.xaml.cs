/*
 * Keeps the chart time range in step between eight radio buttons and RangeType. SetRangeType
 * stores the range and checks the matching button without raising RangeChanged. A user click maps
 * the clicked button's name to a ChartRangeType, stores it and raises RangeChanged. The
 * _blockUpdates flag is the only state shared by the two paths.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls.Charts;

public partial class ChartRangeTabControl : UserControl
{
    /// <summary>
    /// True only while SetRangeType runs, so the Checked events its button changes fire return at
    /// once instead of raising RangeChanged.
    /// </summary>
    private bool _blockUpdates;

    public ChartRangeTabControl()
    {
        InitializeComponent();
    }

    public Action<ChartRangeType>? RangeChanged { get; set; }

    public ChartRangeType RangeType { get; private set; }

    public void SetRangeType(ChartRangeType rangeType)
    {
        _blockUpdates = true;
        try
        {
            RangeType = rangeType;

            // three months
            Rolling3mButton.IsChecked = rangeType == ChartRangeType.Rolling3Months;
            // six months
            Rolling6mButton.IsChecked = rangeType == ChartRangeType.Rolling6Months;
            // twelve months
            RollingYearlyButton.IsChecked = rangeType == ChartRangeType.RollingYearly;
            // all time
            OverallButton.IsChecked = rangeType == ChartRangeType.Overall;
            // Day
            DailyButton.IsChecked = rangeType == ChartRangeType.Daily;
            // Week
            WeeklyButton.IsChecked = rangeType == ChartRangeType.Weekly;
            // Month
            MonthlyButton.IsChecked = rangeType == ChartRangeType.Monthly;
            // Year
            YearlyButton.IsChecked = rangeType == ChartRangeType.Yearly;
        }
        finally
        {
            _blockUpdates = false;
        }
    }

    private void GenericButton_OnChecked(object sender, RoutedEventArgs e)
    {
        if (_blockUpdates)
        {
            return;
        }

        // Only a RadRadioButton carries the Name the mapping needs; any other sender is ignored
        // and RangeType keeps its value.
        if (sender is not RadRadioButton rb)
        {
            return;
        }

        // Determine which range this is
        RangeType = rb.Name switch
        {
            nameof(Rolling3mButton) => ChartRangeType.Rolling3Months,
            nameof(Rolling6mButton) => ChartRangeType.Rolling6Months,
            nameof(RollingYearlyButton) => ChartRangeType.RollingYearly,
            nameof(OverallButton) => ChartRangeType.Overall,
            nameof(DailyButton) => ChartRangeType.Daily,
            nameof(WeeklyButton) => ChartRangeType.Weekly,
            nameof(MonthlyButton) => ChartRangeType.Monthly,
            nameof(YearlyButton) => ChartRangeType.Yearly,
            _ => ChartRangeType.Rolling3Months
        };

        // RangeType is stored before the callback, so a handler that reads it sees the new value;
        // an unknown button name yields Rolling3Months.
        RangeChanged?.Invoke(RangeType);
    }
}
