/*
 * Shows an album's details by passing the album to a view-model bound as the data context, then
 * painting a header background from the album image onto the summary grid. The background is
 * redrawn on load, on resize of the inner border and after each populate, so it fits the current
 * size; it is skipped when no album is set or the global top-image setting is off.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes;
using Helium.App.Models;
using Helium.App.Models.Types;
using Telerik.Windows.Controls.GridView;
using Helium.Models;

namespace Helium.App.UserControls;

/// <summary>
/// Interaction logic for ViewAlbumUserControl.xaml
/// </summary>
public partial class ViewAlbumUserControl
{
    private readonly ViewAlbumViewModel _viewModel = new();

    public ViewAlbumUserControl()
    {
        InitializeComponent();
        DataContext = _viewModel;
    }

    public void Populate(HeliumAlbum album)
    {
        // Filters are cleared before loading so filters set for the previous album cannot hide the
        // new album's tracks.
        GridView.FilterDescriptors.Clear();
        _viewModel.Populate(album);
        RenderBackground();
    }

    private void RenderBackground()
    {
        if (_viewModel?.Album == null)
        {
            return;
        }

        if (HeliumGlobal.Instance.ShowTopImageOnDetailPages)
        {

            var background = BackgroundVisualHelper.GenerateTopHeader(_viewModel.Album.AlbumImage, SummaryGrid);
            SummaryGrid.Background = background;
        }
    }

    private void InnerBorder_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        RenderBackground();
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        RenderBackground();
    }
}
