/*
 * Refreshes the now-playing side panel (lyrics, artist biography, album review) and turns
 * navigation button tags into page requests. The update method runs its steps in a fixed order and
 * writes CurrentOperationPhase from 12 to 18 as it goes, so the last value shows how far it got.
 * Lyrics and artist details each sit in their own try block, so a failure in one blanks only that
 * panel and the later steps still run. NavClick maps string tags to NavigationRequest values,
 * ignores unknown tags, and reports any failure to the user and the log.
 */
using System.Windows;
using Helium.Abstractions.Types;
using Helium.App.Dialogs;
using Helium.App.Extensions;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Messaging;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Sidebar.FoldersTreeControl;
using Helium.App.UserControls.Views;
using Helium.App.ViewModels;
using Helium.Business;
using Helium.ErrorReporting;
using Telerik.Windows.Controls;

namespace Helium.App;

public partial class MainWindow: RadWindow, IMainWindow, 
    IViewModelAware<MainVm>, IViewModelEventAware, IEventAwareControl // ReSharper disable RedundantExtendsListEntry
{
    /// <summary>
    /// Update the artist bio and lyrics
    /// </summary>
    private async Task InternalUpdateNowPlayingInformation()
    {
        HeliumGlobal.Instance.CurrentOperationPhase = 12;
        _log.Debug("InternalUpdateNowPlayingInformation(1)");

        // A non-positive track id returns early, leaving every panel as it was and the phase at
        // 12.
        if (_player.CurrentTrackId <= 0)
            return;

        _log.Debug("InternalUpdateNowPlayingInformation(2)");

        // Update lyrics on a background thread so the visualizer doesn't get clipped when loading lyrics
        try
        {
            await CurrentLyricsViewModel.UpdateLyricsForCurrentFile();
        }
        catch (Exception e)
        {
            // On failure the lyrics are cleared rather than left from the previous track.
            MainRsbControl.SetLyrics(string.Empty);
            _log.Warning($"InternalUpdateNowPlayingInformation(3) {e.Message}");
        }

        HeliumGlobal.Instance.CurrentOperationPhase = 13;

        // Artist Details
        try
        {
            // The current track id is wrapped in a one-element collection; the true argument is
            // passed through unchanged.
            var artistIds = await ArtistViewBusiness.GetArtistIdsFromDetailIds([ _player.CurrentTrackId ], true);
            if (artistIds is { Count: > 0 } && HeliumGlobal.Instance.AutoDownloadArtistInfo)
            {
                // Only the first matching artist is used here and for the biography below; the
                // download call is not awaited, so the method goes on at once.
                AutoDownloadArtistInfoIfNeededAsync(artistIds.First().ArtistId);
            }
            // With no artist found the biography is empty, while the album review below is still
            // looked up by the current album id.
            var artistBio = artistIds is { Count: > 0 } ? ArtistViewBusiness.GetBiography(artistIds.First().ArtistId, false) : string.Empty; 
            HeliumGlobal.Instance.CurrentOperationPhase = 14;
            var albumReview = AlbumViewBusiness.GetAlbumReview(_player.CurrentAlbumId);
            MainRsbControl.SetBio(artistBio);
            MainRsbControl.SetAlbumReview(albumReview);
        }
        catch (Exception e)
        {
            // Both panels are cleared together, because either lookup or either setter may have
            // thrown.
            MainRsbControl.SetBio(string.Empty);
            MainRsbControl.SetAlbumReview(string.Empty);
            _log.Warning($"InternalUpdateNowPlayingInformation(4) {e.Message}");
        }

        HeliumGlobal.Instance.CurrentOperationPhase = 15;
        // Hiding the lyrics panel is passed to the UI thread, since the method may be past an
        // await when it reaches this step.
        GeneralAppHelpers.InvokeOnUiThread(() => { MainRsbControl.HideLyricsRsb(); });

        HeliumGlobal.Instance.CurrentOperationPhase = 16;
        // The biography is refreshed only after SetBio and SetAlbumReview have supplied their
        // text.
        await MainRsbControl.UpdateBiography();

        HeliumGlobal.Instance.CurrentOperationPhase = 17;
        // The shader page gets plain-text lyrics, with each "<br/>" turned into a line break; with
        // no shader page this step is skipped.
        if (_shaderPage != null)
            _shaderPage.Lyrics = MainRsbControl.Lyrics.Replace("<br/>", Environment.NewLine);

        HeliumGlobal.Instance.CurrentOperationPhase = 18;
    }

    /// <summary>
    /// Navigate to the page of one of the navigation buttons
    /// </summary>
    /// <param name="tag"></param>
    public async void NavClick(string tag)
    {
        // The whole switch is wrapped because exceptions from an async void method can't be caught
        // by its caller.
        try
        {
            switch (tag)
            {
                case "0":
                    await NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.Home });
                    break;
                case "1":
                    // Artists, albums and genres open with no filter, so the full list is shown.
                    await NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.ViewArtists, FilterArguments = new NavFilterArguments { FilterTypes = NavFilterTypes.None } });
                    break;
                case "2":
                    await NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.ViewAlbums, FilterArguments = new NavFilterArguments { FilterTypes = NavFilterTypes.None } });
                    break;
                case "3":
                    await NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.ViewTracks });
                    break;
                case "4":
                    await NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.EditPlaylists });
                    break;
                case "5":
                    await NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.ViewGenres, FilterArguments = new NavFilterArguments { FilterTypes = NavFilterTypes.None } });
                    break;
                case "6":
                    await NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.TagSearchCloud });
                    break;
                case "7":
                    await NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.NewMusic });
                    break;
                case "8":
                    await NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.Settings });
                    break;
                case "9":
                    await NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.Messages, StringData = string.Empty });
                    break;
                case "10":
                    // Tags "10" and "11" open the shader visualizer with and without lyrics, each
                    // with its own extra data.
                    await NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.ShaderVisualizerLyrics, Data = -1 });
                    break;
                case "11":
                    await NavigationService.NavigateAsync(new NavigationRequest { Page = NavPageType.ShaderVisualizerNoLyrics, StringData = string.Empty });
                    break;
                case "12":
                    // Tag "12" calls the theatre-mode click handler directly with null sender and
                    // arguments instead of navigating.
                    TheatreModeClick(null, null);
                    break;
                // An unknown tag does nothing.
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            MessageBoxWindow.ShowMessage("Unable to change view");
            // The failing tag is logged so the log shows which button caused the error.
            _log.Error("Unable to change view", ex, new Dictionary<string, string> { { "Tag", tag } });
        }
    }
}
