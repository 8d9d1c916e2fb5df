/*
 * Hosts the year insights control: SetViewModel keeps the view model as the control's DataContext,
 * and on each Loaded event the kept model is asked to load its year insights.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.UserControls.Insights;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Views;

/// <summary>
/// Code-behind for the Year Insights spotlight page.
/// </summary>
public partial class YearInsightsPage : UserControl, IContentUnloader
{
    private YearPageVm? _vm;

    public YearInsightsPage()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    /// <summary>Sets the backing ViewModel.</summary>
    public void SetViewModel(YearPageVm vm)
    {
        _vm = vm;
        InsightsControl.DataContext = vm;
    }

    /// <summary>
    /// The await frees the UI thread while insights load; Loaded may fire again when the page
    /// re-enters the tree.
    /// </summary>
    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Without a model set before Loaded, nothing is loaded here.
        if (_vm is not null)
            await _vm.LoadYearInsightsAsync();
    }

    /// <inheritdoc />
    public void UnloadContent()
    {
    }
}
