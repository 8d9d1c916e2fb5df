/*
 * Code-behind that binds the insights control to the shared ArtistViewVm from application
 * resources. It has that view model load artist insights each time Loaded fires.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Views;

public partial class ArtistInsightsPage : UserControl, IContentUnloader
{
    private readonly ArtistViewVm _vm;

    public ArtistInsightsPage()
    {
        InitializeComponent();
        // A missing resource, or one that is not an ArtistViewVm, leaves _vm null, and then no
        // load happens.
        _vm = Application.Current.Resources["ArtistViewVm"] as ArtistViewVm;
        InsightsControl.DataContext = _vm;
        Loaded += OnLoaded;
    }

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (_vm != null) await _vm.LoadArtistInsightsAsync();
    }

    public void UnloadContent()
    {
    }
}
