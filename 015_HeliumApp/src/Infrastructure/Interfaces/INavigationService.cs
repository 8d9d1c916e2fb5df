/*
 * Navigation contract for the main content area. Requests, back and forward moves, and jumps to a
 * history index all return tasks. It reports the active page type, whether back or forward is
 * possible, and the active view. The content host, the navigation-button callback, the shader page
 * and the track insights view model are handed in through Set methods.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.App.UserControls.Views;
using Helium.App.ViewModels;
using Type = System.Type;

namespace Helium.App.Infrastructure.Interfaces;

public interface INavigationService
{
    Task NavigateAsync(NavigationRequest request);
    Task GoBackAsync();
    Task GoForwardAsync();
    Task NavigateToIndexAsync(int index);
    /// <summary>
    /// artistView defaults to false.
    /// </summary>
    Task GoBackOrDefaultAsync(bool artistView = false);
    ViewTypes ActivePage { get; }
    bool CanGoBack { get; }
    bool CanGoForward { get; }
    void SetContentHost(ContentControl host);
    /// <summary>
    /// Receives the Action&lt;bool&gt; callback used to switch navigation buttons on or off.
    /// </summary>
    void SetEnableNavigationButtonsAction(Action<bool> action);
    void SetShaderPage(ShaderUserControl shaderPage);
    /// <summary>
    /// The play queue page, created on first use; the right sidebar docks the same instance.
    /// </summary>
    Helium.App.UserControls.Views.PlayQueueUserControl PlayQueuePage { get; }
    INavigationStack NavigationStack { get; }
    void SetTrackInsightsVm(TracksVm vm);
    IActiveView ActiveView { get; }
    void OnAppClosing();
    Task GenericViewRefreshAsync();
    void OnSongChanged();
    Task HandleFavouriteTrackChangedAsync();
    void StoreAlbumIdIfActive();
    bool AlbumViewSupportsQuickEditor { get; }
    bool ArtistViewSupportsQuickEditor { get; }
    object SelectedPlaylistItem { get; }
    void InvokeArtistEditor();
    void UpdateDefaultPlaylist();
    /// <summary>
    /// Unlike the main window's search call, tab and addToHistory have no defaults here.
    /// </summary>
    Task ShowSearchResultsFromSearchAsync(string searchArg, int tab, bool addToHistory);
    void EnsureAlbumViewCreated();
    void EnsureArtistViewCreated();
    void EnsureLabelViewCreated();
}
