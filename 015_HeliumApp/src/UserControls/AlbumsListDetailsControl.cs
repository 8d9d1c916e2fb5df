/*
 * A WPF user control that lists albums in a Telerik grid and keeps an album view model in step
 * with the grid's selection. Init must run before any grid event, because every handler uses the
 * stored view model. Init stores the view model and two callbacks, gives the view model the grid,
 * subscribes to menu-change events and builds the context menu. A selection change passes the
 * chosen album to the view model and the callback, and a double-click opens that album's details
 * in the main window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.UserControls;

public partial class AlbumsListDetailsControl : UserControl
{
    private AlbumViewModel AlbumsViewModel { get; set; }
    private Action<HeliumAlbum> SetAlbumAction { get; set; }
    private Func<HeliumAlbum> GetActiveAlbumFunc { get; set; }

    public AlbumsListDetailsControl()
    {
        InitializeComponent();
    }

    public void Init(AlbumViewModel viewModel, Action<HeliumAlbum> setAlbumAction, Func<HeliumAlbum> getActiveAlbumFunc)
    {
        AlbumsViewModel = viewModel;
        SetAlbumAction = setAlbumAction;
        GetActiveAlbumFunc = getActiveAlbumFunc;
        AlbumsViewModel.DetailsGridView = DetailsGridView;
        // Each Init call adds another subscription, and every event rebuilds the menu from the
        // album menu file.
        ServiceLocator.Instance.EventAggregator.Subscribe<AlbumViewContextMenuChangedEvent>(OnAlbumViewContextMenuChanged);
        RebuildContextMenu();
    }

    void OnAlbumViewContextMenuChanged(AlbumViewContextMenuChangedEvent @event)
    {
        RebuildContextMenu();
    }

    private void RebuildContextMenu()
    {
        var menu = ContextMenuBuilder.Build(TalrofenHelpers.AlbumContextMenuFile,
            AlbumsViewModel.ContextMenuHandlerCommand,
            ContextMenuTypes.AlbumView,
            AlbumMenuOpeningAction);
        RadContextMenu.SetContextMenu(DetailsGridView, menu);
    }

    private void AlbumMenuOpeningAction(RadContextMenu menu)
    {
        // When no album is selected, -1 stands in as the album id for both the enabling and the
        // stamp.
        var albumId = AlbumsViewModel.SelectedAlbum?.AlbumId ?? -1;
        // The album view's own list: the Select entries stay enabled, and Browse selected is offered when albums
        // are checked in multi-select mode.
        ContextMenuBuilder.EnableAlbumItems(menu, AlbumsViewModel.ContextMenuHandlerCommand, albumId, false,
            AlbumsViewModel.EnableMultiSelect && AlbumsViewModel.SelectedAlbums.Any());
        menu.StampAlbumId(albumId);
    }

    private void DetailsGridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        HeliumAlbum selected;
        if (DetailsGridView.SelectedItems.Count > 0)
        {
            // The selection is copied now because the deferred action below runs after the grid
            // may have changed.
            var selectedNow = DetailsGridView.SelectedItems.OfType<HeliumAlbum>().ToList();
            selected = DetailsGridView.SelectedItem as HeliumAlbum;
            // At Loaded priority all albums are deselected, then each copied album is re-marked by
            // AlbumId; copies not found in Albums are skipped.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, () =>
            {
                AlbumsViewModel.SelectNoneCommand.Execute(null);
                foreach (var album in selectedNow)
                {
                    var albumFromgrid =
                        AlbumsViewModel.Albums.FirstOrDefault(x => x.AlbumId == album.AlbumId);
                    if (albumFromgrid != null)
                    {
                        albumFromgrid.IsSelected = true;
                    }
                }
            });
        }
        else
        {
            // With nothing selected, SelectedAlbum and the callback are left unchanged.
            if (DetailsGridView.SelectedItem == null)
            {
                return;
            }

            selected = (HeliumAlbum)DetailsGridView.SelectedItem;
        }

        // The "as" cast above yields null when SelectedItem is not a HeliumAlbum, and that null is
        // passed on here.
        AlbumsViewModel.SelectedAlbum = selected;
        SetAlbumAction?.Invoke(selected);
    }

    private void DetailsGridView_OnDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (DetailsGridView.SelectedItem == null)
        {
            return;
        }

        var albumFromCurrentRow = (HeliumAlbum)DetailsGridView.SelectedItem;
        GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(albumFromCurrentRow.AlbumId, true);
    }
}
