/*
 * Code-behind for a now-playing side panel that creates one NowPlayingViewModel, binds it to the
 * control and its two hyperlinks, and hands it callbacks, including one that reads the selected
 * suggested tracks from SuggestedLb. The picture row's height is restored from a global setting at
 * construction and written back by SavePictureHeight. Click and double-click handlers pass the ids
 * of the selected artist, album or current track to the main window's detail pages. Releasing the
 * left button on a button opens that button's Telerik context menu.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls.RightSidebar;

public partial class NowPlayingUserControl
{
    #region Fields

    /// <summary>
    /// The single view model shared by the DataContext bindings, the callbacks and every handler
    /// below.
    /// </summary>
    private readonly NowPlayingViewModel _vm = new();

    #endregion

    #region Constructor / Destructor
    
    public NowPlayingUserControl()
    {
        //Initialize
        InitializeComponent();
        
        //Add DataContext to HyperLinks
        HyperlinkTitle.DataContext = _vm;
        HyperlinkAlbum.DataContext = _vm;
        DataContext = _vm;

        //Init Methodcalls
        _vm.ClearPictureAction += () => { };
        _vm.BindAction += () => { };
        // Builds a new list on each call from the suggested list box's selected items, cast to
        // HeliumTrack.
        _vm.GetSelectedSuggestedTracksFunc += () =>
        {
            var tl = new List<HeliumTrack>();
            foreach (var o in SuggestedLb.SelectedItems)
            {
                tl.Add((HeliumTrack)o);
            }

            return tl;
        };

        var height = HeliumGlobal.Instance.NpPicHeight;
        // Heights of 5 or less, such as an unset 0, fall back to 240 pixels so the picture row
        // stays visible.
        if (height <= 5)
        {
            height = 240;
        }

        PicRowDefinition.Height = new GridLength(height);
        _vm.NoTrackText = TranslationHelper
            .GetString("NoTrackPlaying", StringCasing.Normal).ToUpperInvariant();
        _vm.SubscribeToEvents();

        //Set DataContext
        DataContext = _vm;
    }

    /// <summary>
    /// Stores the current row height so the next construction restores it, subject to the 5-pixel
    /// floor above.
    /// </summary>
    public void SavePictureHeight()
    {
        HeliumGlobal.Instance.NpPicHeight = PicRowDefinition.Height.Value;
        _vm.ClearTempPictures();
    }

    #endregion

    #region Eventhandler

    /// <summary>
    /// EventHandler when we doubleclick on a similar artist we will get to the ArtistDetails page
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        var selArtist = (HeliumArtist)SimilarArtistsLb.SelectedItem;
        if (selArtist == null) return;
        GeneralAppHelpers.GetMainWindow.ShowArtistDetails(selArtist.ArtistId, true);
    }

    /// <summary>
    /// EventHandler when we doubleclick on an AlbumCover we will get to the AlbumDetails page
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void AlbumControl_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        var album = (Helium.Models.HeliumAlbum)AlbumsLb.SelectedItem;
        if (album != null)
            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(album.AlbumId, true);
    }

    private void SuggestedLb_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // The pattern check skips a null or non-track selection before playing.
        if (SuggestedLb.SelectedItem is not HeliumTrack ht)
            return;
        _vm.PlayNowCommand.Execute(ht);
    }

    private void HyperlinkTitle_OnClick(object sender, RoutedEventArgs e)
    {
        // With no current track the null-conditional comparison is false, so only a positive id
        // navigates.
        if (_vm.CurrentTrack?.DetailId > 0) GeneralAppHelpers.GetMainWindow.ShowTrackDetails(_vm.CurrentTrack.DetailId, true);
    }

    private void HyperlinkAlbum_OnClick(object sender, RoutedEventArgs e)
    {
        if (_vm.CurrentTrack?.AlbumId > 0) GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(_vm.CurrentTrack.AlbumId, true);
    }

    private void UIElement_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (sender is not Button bt)
            return;
        // Shows the button's attached RadContextMenu on left release, placed to the button's left.
        var rmrc = RadContextMenu.GetContextMenu(bt);
        rmrc.PlacementTarget = bt;
        rmrc.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
        rmrc.IsOpen = true;
    }

    #endregion
}
