/*
 * Hosts the charts view by owning one view model, setting it as the data context and forwarding
 * entity tab, range tab and date picker changes into it, where each change can start a chart
 * reload.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Models.Types;
using Helium.App.UserControls.Charts;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls.Views;

public partial class NewChartsUserControl : UserControl
{
    private readonly NewChartsViewModel _vm = new();

    public NewChartsUserControl()
    {
        InitializeComponent();
        DataContext = _vm;

        EntityTabControl.EntityChanged += entityType => _vm.SelectedEntityType = entityType;
        RangeTabControl.RangeChanged += rangeType =>
        {
            // The range is stored before the visibility update because that update reads
            // IsDatePickerVisible, which is computed from the new range.
            _vm.SelectedRange = rangeType;
            UpdateDatePickerVisibility();
        };
        ChartDatePicker.SelectionChanged += (_, _) =>
        {
            // A cleared picker (no value) is ignored, so the view model keeps the last chosen
            // date.
            if (ChartDatePicker.SelectedValue.HasValue)
            {
                _vm.SelectedDate = ChartDatePicker.SelectedValue.Value;
            }
        };
    }

    public async Task EnsureLoadedAsync()
    {
        await _vm.EnsureLoadedAsync();
    }

    /// <summary>
    /// Collapsing the picker does not reset the view model's date; it is kept for the next calendar
    /// range.
    /// </summary>
    private void UpdateDatePickerVisibility()
    {
        ChartDatePicker.Visibility = _vm.IsDatePickerVisible ? Visibility.Visible : Visibility.Collapsed;
    }
}
