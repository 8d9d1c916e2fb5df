/*
 * Refreshes the now-playing side panel (lyrics, artist biography, album review) for the current
 * track, and routes side-menu clicks to page navigation or window actions. The update records its
 * progress in the global CurrentOperationPhase before and after each stage, so that value shows
 * how far the last run got. Lyrics and biography/review are read in separate try blocks, so a
 * failure blanks only its own part and the update carries on. Menu clicks pass the clicked
 * element's Tag string to one handler, which maps it to a navigation request or action and reports
 * any failure.
 */
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.ViewModels;



using BrateRix.Abstractions;

using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Helium.App
{
    public partial class MainWindow : IMainWindow, IViewModelAware<MainVm>, IViewModelEventAware
    {
        public async Task InternalUpdateNowPlayingInformationAsync()
        {
            // Each phase value is the InternalUpdatePhases member cast to int; it is overwritten
            // as the stages finish, ending at UpdateComplete.
            HeliumGlobal.Instance.CurrentOperationPhase = (int)InternalUpdatePhases.EnterUpdateInternal;
            _log.Debug($"InternalUpdateNowPlayingInformation(1)");

            // With no positive track id nothing else runs, so the phase stays at
            // EnterUpdateInternal and the panel keeps its previous content.
            if (_player.CurrentTrackId > 0)
            {
                _log.Debug($"InternalUpdateNowPlayingInformation(2)");

                try
                {
                    // Lyrics are awaited before the control gets them; if loading throws, the
                    // control is given an empty string and only the exception message is logged.
                    await CurrentLyricsViewModel.UpdateLyricsForCurrentFile();
                    MainRsbControl.SetLyrics(CurrentLyricsViewModel.Lyrics);
                }
                catch (Exception e)
                {
                    MainRsbControl.SetLyrics(string.Empty);
                    _log.Warning($"InternalUpdateNowPlayingInformation(3) " + e.Message);
                }

                HeliumGlobal.Instance.CurrentOperationPhase = (int)InternalUpdatePhases.AfterLyrics;
                try
                {
                    // The playing track's artists (MapArtistsToTracks puts them on the track).
                    var ai = _player.CurrentTrack?.Artists;
                    // Only the first artist is used. The download is discarded rather than
                    // awaited, so this method does not wait for it and does not observe its
                    // exceptions.
                    if (ai != null && ai.Count > 0 && HeliumGlobal.Instance.AutoDownloadArtistInfo)
                    {
                        _ = AutoDownloadArtistInfoIfNeededAsync(ai.First().ArtistId);
                    }

                    string bio;
                    // Artists is null when there is no current track, and that case also gives an
                    // empty biography.
                    if (ai != null && ai.Count > 0)
                    {
                        bio = ArtistViewBusiness.GetBiography(ai.First().ArtistId, false);
                    }
                    else
                    {
                        bio = string.Empty;
                    }

                    HeliumGlobal.Instance.CurrentOperationPhase = (int)InternalUpdatePhases.AfterBiography;

                    // Both texts are read before either is set, so if either read throws, the
                    // catch clears both instead of leaving one of them stale.
                    var review = AlbumViewBusiness.GetAlbumReview(_player.CurrentAlbumId);

                    MainRsbControl.SetBio(bio);
                    MainRsbControl.SetAlbumReview(review);
                }
                catch (Exception e)
                {
                    MainRsbControl.SetBio(string.Empty);
                    MainRsbControl.SetAlbumReview(string.Empty);
                    _log.Warning($"InternalUpdateNowPlayingInformation(4) " + e.Message);
                }

                // The review pane and the review and lyrics tabs follow the data just read.
                MainRsbControl.UpdateControlsOnSongChanged();

                HeliumGlobal.Instance.CurrentOperationPhase = (int)InternalUpdatePhases.AfterReadData;

                // Only the expander and tab changes are marshalled to the UI thread here; the
                // MainRsbControl calls above are made directly.
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    RsbExpander.IsExpanded = true;
                    RsbExpander.IsEnabled = true;
                    InfoAndLyrexander.IsSelected = true;
                });

                HeliumGlobal.Instance.CurrentOperationPhase = (int)InternalUpdatePhases.AfterNowPlayingInformationLoad;

                // Runs after the panel has been expanded and enabled.
                await MainRsbControl.UpdateBiography();

                HeliumGlobal.Instance.CurrentOperationPhase = (int)InternalUpdatePhases.AfterBiographyUpdate;

                // Copying the field to a local means the null check and the assignment use the
                // same page, even if the field changes in between.
                var shaderPage = _shaderPage;
                if (shaderPage != null)
                {
                    // Each "<br/>" becomes a platform newline, so "a<br/>b" becomes two lines on
                    // the shader page.
                    shaderPage.Lyrics = MainRsbControl.Lyrics.Replace("<br/>", System.Environment.NewLine);
                }

                HeliumGlobal.Instance.CurrentOperationPhase = (int)InternalUpdatePhases.UpdateComplete;
            }
        }


        /// <summary>
        /// The side menu's items (MainWindow.xaml) carry their tag in Tag.
        /// </summary>
        private void SideMenuItem_OnClick(object sender, System.Windows.RoutedEventArgs e) => Menu_OnClick(sender, (sender as System.Windows.FrameworkElement)?.Tag as string);

        /// <summary>
        /// Being async void, this method catches everything itself, because its caller cannot
        /// observe failures. Tags run from "0" to "12"; a null or unknown tag reaches default and
        /// does nothing.
        /// </summary>
        private async void Menu_OnClick(object sender, string tag)
        {
            try
            {
                switch (tag)
                {
                    case "0":
                        // Home is the start page of the history (the albums).
                        await NavigationService.NavigateAsync(new Abstractions.Types.NavigationRequest { Page = NavigationService.NavigationStack.DefaultPage.NavigationPageType });
                        break;
                    case "1":
                        // Albums, Artists and MyComputer are sent with FilterTypes None; Genres,
                        // Playlists and PlayQueue are sent with no filter arguments at all.
                        await NavigationService.NavigateAsync(new Abstractions.Types.NavigationRequest
                        {
                            Page = Abstractions.Types.NavPageType.Albums,
                            FilterArguments = new Abstractions.Types.NavFilterArguments { FilterTypes = Abstractions.Types.NavFilterTypes.None }
                        });
                        break;
                    case "2":
                        await NavigationService.NavigateAsync(new Abstractions.Types.NavigationRequest
                        {
                            Page = Abstractions.Types.NavPageType.Artists,
                            FilterArguments = new Abstractions.Types.NavFilterArguments { FilterTypes = Abstractions.Types.NavFilterTypes.None }
                        });
                        break;
                    case "3":
                        await NavigationService.NavigateAsync(new Abstractions.Types.NavigationRequest { Page = Abstractions.Types.NavPageType.Genres });
                        break;
                    case "4":
                        await NavigationService.NavigateAsync(new Abstractions.Types.NavigationRequest { Page = Abstractions.Types.NavPageType.Playlists });
                        break;
                    case "5":
                        await NavigationService.NavigateAsync(new Abstractions.Types.NavigationRequest
                        {
                            Page = Abstractions.Types.NavPageType.MyComputer,
                            FilterArguments = new Abstractions.Types.NavFilterArguments { FilterTypes = Abstractions.Types.NavFilterTypes.None }
                        });
                        break;
                    case "6":
                        await NavigationService.NavigateAsync(new Abstractions.Types.NavigationRequest { Page = Abstractions.Types.NavPageType.PlayQueue });
                        break;
                    case "7":
                        // The mini player is a general plug-in, not a page.
                        ViewModel.StartMiniPlayerAction?.Invoke();
                        break;
                    case "8":
                        // The tools are in the main menu.
                        ViewModel.ShowMainMenuAction?.Invoke();
                        break;
                    case "9":
                        ViewModel.SettingsCommand.Execute(null);
                        break;
                    case "10":
                        // The request carries Data set to -1 along with the page type.
                        await NavigationService.NavigateAsync(new Abstractions.Types.NavigationRequest { Page = Abstractions.Types.NavPageType.Statistics, Data = -1 });
                        break;
                    case "11":
                        // The program's version and what it holds.
                        Dialogs.AboutWindow.ShowAbout();
                        break;
                    case "12":
                        // The theatre-mode click handler is reused directly, with null sender and
                        // event arguments.
                        TheatreModeClick(null, null);
                        break;
                    default:
                        break;
                }
            }
            catch (System.Exception exception)
            {
                // The user sees a fixed message, while the log gets the exception together with
                // the tag that failed.
                Dialogs.MessageBoxWindow.ShowMessage("Unable to change view", "");
                _log.Error("Unable to change view", exception, new System.Collections.Generic.Dictionary<string, string> { { "Tag", tag } });
            }
        }
    }
}
