/*
 * Code-behind for a country insights page whose view model is handed in through SetViewModel
 * rather than taken from resources. Loading starts on each Loaded event once a view model is set.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Views;

public partial class CountryInsightsPage : UserControl, IContentUnloader
{
    private CountryInsightsVm _vm;

    public CountryInsightsPage()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    /// <summary>
    /// Must be called before the page loads; otherwise _vm is still null when Loaded fires, and
    /// that load is skipped.
    /// </summary>
    public void SetViewModel(CountryInsightsVm vm)
    {
        _vm = vm;
        InsightsControl.DataContext = vm;
    }

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (_vm != null) await _vm.LoadCountryInsightsAsync();
    }
    public void UnloadContent()
    {
    }
}
