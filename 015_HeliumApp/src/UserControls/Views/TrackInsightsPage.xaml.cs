using System.Windows;
using System.Windows.Controls;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.UserControls.Insights;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Views;

/// <summary>
/// Code-behind for the Track Insights spotlight page.
/// Binds the shared <see cref="TracksVm"/> to the reusable <see cref="TrackInsightsUserControl"/>.
/// </summary>
public partial class TrackInsightsPage : UserControl, IContentUnloader
{
    private TracksVm? _vm;

    public TrackInsightsPage()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    /// <summary>Sets the backing ViewModel.</summary>
    public void SetViewModel(TracksVm vm)
    {
        _vm = vm;
        // Only the insights panel is bound to the view model, so the page keeps its own inherited
        // DataContext.
        InsightsControl.DataContext = vm;
    }

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Skipped when SetViewModel has not run before the page is shown; otherwise every Loaded
        // event reloads the track statistics on the view model.
        if (_vm is not null)
            await _vm.LoadTrackInsightsAsync();
    }

    /// <inheritdoc />
    public void UnloadContent()
    {
    }
}
