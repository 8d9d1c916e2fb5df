/*
 * Hosts the genre insights control: SetViewModel keeps the view model and makes it the control's
 * DataContext, and each Loaded event asks that model to load its genre insights.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.UserControls.Insights;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Views;

/// <summary>
/// Code-behind for the Genre Insights spotlight page.
/// </summary>
public partial class GenreInsightsPage : UserControl, IContentUnloader
{
    private GenrePageVm? _vm;

    public GenreInsightsPage()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    /// <summary>Sets the backing ViewModel.</summary>
    public void SetViewModel(GenrePageVm vm)
    {
        _vm = vm;
        InsightsControl.DataContext = vm;
    }

    /// <summary>
    /// WPF can raise Loaded again whenever the page is re-attached, so the load is requested each
    /// time.
    /// </summary>
    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        // If Loaded fires before SetViewModel, no load is requested, and a later SetViewModel call
        // does not start one.
        if (_vm is not null)
            await _vm.LoadGenreInsightsAsync();
    }

    /// <inheritdoc />
    public void UnloadContent()
    {
    }
}
