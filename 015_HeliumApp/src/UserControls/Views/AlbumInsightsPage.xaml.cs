/*
 * Code-behind that binds its insights control to the shared album view model from application
 * resources. It asks that view model to load insights each time the page's Loaded event fires.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Views;

public partial class AlbumInsightsPage : UserControl, IContentUnloader
{
    private readonly AlbumViewModel _vm;

    public AlbumInsightsPage()
    {
        InitializeComponent();
        // If the resource is missing or is not an AlbumViewModel, _vm stays null and OnLoaded
        // skips loading.
        _vm = Application.Current.Resources["AlbumViewModel"] as AlbumViewModel;
        InsightsControl.DataContext = _vm;
        Loaded += OnLoaded;
    }

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (_vm != null) await _vm.LoadInsightsAsync();
    }

    public void UnloadContent()
    {
    }
}
