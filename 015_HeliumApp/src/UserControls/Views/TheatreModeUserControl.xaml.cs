/*
 * Drives the theatre view around the current track. Loading the view applies a background image
 * from the stored path, refreshes the metadata and restores the stored right-column width. A
 * metadata refresh rebuilds the Pictures list, with the album picture first and then the artist
 * pictures. It then pushes the first image, the indicator dots, the header background, the lyrics
 * replay and the next-track text to the inner control and the view model. Clicks on the picture
 * cycle through Pictures, and a now-playing event resets the index to 0 and runs the refresh
 * again. StoreRsbWidth saves the column width so the next load can restore it.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Business.Interfaces;

namespace Helium.App.UserControls.Views
{
    public partial class TheatreModeUserControl : UserControl, IContentUnloader, IEventAwareControl
    {
        private readonly IBassPlayer _player;
        /// <summary>
        /// The same view model serves as DataContext for this control and for the inner control.
        /// </summary>
        private readonly TheaterModeViewModel _vm = new TheaterModeViewModel();

        /// <summary>
        /// Index into Pictures of the picture on screen; a click advances it and a now-playing
        /// event resets it to 0.
        /// </summary>
        private int ActivePictureIndex { get; set; }
        private string ActiveAlbumPicture { get; set; }
        /// <summary>
        /// Cleared at the start of each metadata refresh, then filled with the album picture (if
        /// any) followed by the artist pictures.
        /// </summary>
        private List<string> Pictures { get; set; } = new List<string>();
        private IEventAggregator EventAggregator { get; set; }
        private IImLog Log => ServiceLocator.Instance.Log;

        public TheatreModeUserControl()
        {
            InitializeComponent();

            _player = ServiceLocator.Instance.BassPlayer;
            EventAggregator = ServiceLocator.Instance.EventAggregator;

            NewTheatreModeControl.DataContext = _vm;
            _vm.AlbumArtistLinkControl = NewTheatreModeControl.NewAlbumArtistLinkControl;

            // The lyrics sit over the theatre background, so the lyrics background is made fully
            // transparent and the active line is drawn in white.
            NewTheatreModeControl.LyricsControl.SetFullyTransparentBackground();
            NewTheatreModeControl.LyricsControl.SetActiveLyricColor(new SolidColorBrush(Colors.White));

            NewTheatreModeControl.PlayerImageClicked += (_, _) => UpdateNewUiImageSource();
            DataContext = _vm;

            SubscribeToEvents();
        }

        public void SubscribeToEvents()
        {
            EventAggregator.Subscribe<PlayerStateChangedEvent>(OnPlayerStateChanged);
            EventAggregator.Subscribe<UpdateNowPlayingEvent>(OnUpdateNowPlaying);
        }

        public void UnloadContent()
        {
        }

        /// <summary>
        /// A failure to load the background or the metadata is only logged, so the column width
        /// below is still restored.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _vm.UpdatePlayerState();
            GlobalViewStates.ActiveViewType = Models.Types.ViewTypes.TheaterView;

            var bg = HeliumGlobal.Instance.TheatreModeBg;
            if (File.Exists(bg)) {
                try {
                var uri = new BitmapImage();
                uri.BeginInit();
                // IgnoreImageCache together with OnLoad reads the file fully at EndInit and
                // bypasses WPF's image cache, so a file replaced at the same path shows its new
                // content.
                uri.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                uri.CacheOption = BitmapCacheOption.OnLoad;
                uri.UriSource = new Uri(bg);
                uri.EndInit();
                BgImage.Source = uri;
                } catch (Exception x) {
                    Log.Warning("Unable to load theatre mode background: " + x.Message);
                }
            }

            try {
                await UpdateMetadata();
            } catch (Exception x) {
                Log.Warning("Unable to update metadata (1): ex: " + x.StackTrace);
            }

            // Rsb width must have a value, else use the default
            var rsbWidth = HeliumGlobal.Instance.TheatreModeRdbWidth;
            // A stored width of 1 or less, such as 0 when none has been saved, falls back to 300.
            if (rsbWidth <= 1) {
                rsbWidth = 300;
            }

            NewTheatreModeControl.SetRightColumnWidth(rsbWidth);
        }

        private async Task UpdateMetadata()
        {
            // The list is cleared first so UpdatePicture can put the album picture at index 0,
            // ahead of the artist pictures that UpdateArtistPicture appends.
            Pictures.Clear();

            var image = await UpdatePicture();
            var imageSrc = image;
            UpdateArtistPicture();
            await _vm.Update();

            HeliumTrack nextTrack = ServiceLocator.Instance.PlayQueueBusiness.GetNextTrack;
            _vm.NextTrack = FormatNextTrack(nextTrack);

            // The header background and the image updates run inside this UI-thread callback. A
            // failure building the header is logged, but the image, dots and lyrics replay still
            // run after it.
            GeneralAppHelpers.InvokeOnUiThread(() => {
                try {
                    var visRect = BackgroundVisualHelper.GenerateTopHeaderTheatreMode(
                        ActiveAlbumPicture, LayoutRoot);
                    LayoutRoot.Background = visRect;
                } catch (Exception ex) {
                    ServiceLocator.Instance.Log.Warning("Could not update metadata in theater mode: " + ex.Message);
                }

                NewTheatreModeControl.SetImage(imageSrc);
                // The default picture used when there is no track is never added to Pictures, so
                // in that case the count is 0 and no dots appear.
                NewTheatreModeControl.SetPictureIndicators(Pictures.Count, ActivePictureIndex);
                NewTheatreModeControl.LyricsControl.ReplayCurrent();
            });
        }

        /// <summary>
        /// For example, a title "Song" and an artist "Band" give "Song by Band"; a null track gives
        /// the fixed fallback text.
        /// </summary>
        private static string FormatNextTrack(HeliumTrack track)
        {
            if (track == null) {
                return "No track available";
            }
            var nextTrackString = new StringBuilder();
            nextTrackString.Append(track.AggregatedTitleString);
            nextTrackString.Append(" by ");
            nextTrackString.Append(track.Artist);
            return nextTrackString.ToString();
        }

        /// <summary>
        /// Picks from three cases: with no track it uses the default picture; if the album's
        /// picture file exists it uses that file; otherwise it uses the picture-cache filename
        /// without checking that the file exists. Images are frozen before they are returned. A
        /// load failure returns null, which SetImage then assigns as the source.
        /// </summary>
        private async Task<BitmapImage> UpdatePicture()
        {
            var track = _player.CurrentTrack;
            if (track == null) {
                // No current track, use default album picture
                try {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = new Uri(GeneralAppHelpers.DefaultAlbumPicture, UriKind.RelativeOrAbsolute);
                    image.EndInit();
                    image.Freeze();
                    ActiveAlbumPicture = GeneralAppHelpers.DefaultAlbumPicture;
                    return image;
                } catch {
                    return null;
                }
            }

            var albumId = track.AlbumId;
            var album = (await ServiceLocator.Instance.AlbumViewBusiness.GetSpecificAlbum(albumId)).FirstOrDefault();
            if (album != null && File.Exists(album.AlbumPicturePath)) {
                // We found a picture for the active album
                ActiveAlbumPicture = album.AlbumPicturePath;
                Pictures.Add(ActiveAlbumPicture);

                try {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = new Uri(album.AlbumPicturePath, UriKind.RelativeOrAbsolute);
                    image.EndInit();
                    image.Freeze();
                    return image;
                } catch {
                    return null;
                }
            }

            // In this case ActiveAlbumPicture and Pictures are set before the load is tried, so
            // they keep the cache path even when loading fails.
            var albumCachePath = ServiceLocator
                .Instance
                .Resolve<IPictureCache>()
                .GetAlbumPictureCacheFilename(track.AlbumId);

            try {
                ActiveAlbumPicture = albumCachePath;
                Pictures.Add(albumCachePath);

                var image = new BitmapImage();
                image.BeginInit();
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(albumCachePath, UriKind.RelativeOrAbsolute);
                image.EndInit();
                image.Freeze();
                return image;
            } catch {
                return null;
            }
        }

        private void UpdateArtistPicture()
        {
            // ReSharper disable once SuggestVarOrType_SimpleTypes
            // ReSharper disable once SuggestVarOrType_BuiltInTypes
            var track = _player.CurrentTrack;
            // No track, or a null artist list, adds no artist pictures.
            if (track?.Artists == null) {
                return;
            }
            var artistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;

            try {
                foreach (var artist in track.Artists) {
                    var id = artist.ArtistId;
                    var artistItem = artistViewBusiness.GetArtistByIdFromCache(id);
                    // The return ends the whole loop, so artists listed after one missing from the
                    // cache add no picture.
                    if (artistItem == null) {
                        return;
                    }

                    // Artists whose picture file is missing are skipped rather than added.
                    if (File.Exists(artistItem.ArtistPicturePath)) {
                        Pictures.Add(artistItem.ArtistPicturePath);
                    }
                }
            } catch (Exception x) {
                Log.Warning("Could not update artist picture (theatre mode): " + x.Message);
            }
        }

        /// <summary>
        /// Advances and wraps the index. With 3 pictures, index 2 becomes 3, which is not less than
        /// 3, so it wraps to 0. With an empty list the index also ends at 0 and the default picture
        /// is used.
        /// </summary>
        private void UpdateNewUiImageSource()
        {
            ActivePictureIndex++;
            if (ActivePictureIndex >= Pictures.Count) {
                ActivePictureIndex = 0;
            }

            var picturePath = Pictures.Count == 0
                ? GeneralAppHelpers.DefaultAlbumPicture
                : Pictures[ActivePictureIndex];

            try {
                var image = new BitmapImage();
                image.BeginInit();
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                image.CacheOption = BitmapCacheOption.OnLoad;
                // This Uri is built without a UriKind, unlike the other loads here. Any exception
                // is logged and the previous image stays on screen.
                image.UriSource = new Uri(picturePath);
                image.EndInit();
                image.Freeze();

                NewTheatreModeControl.SetImage(image);
                NewTheatreModeControl.SetPictureIndicators(Pictures.Count, ActivePictureIndex);
            } catch (Exception ex) {
                ServiceLocator.Instance.Log.Warning(
                    "Unable to update picture " + ex.Message + "\nst:" + ex.StackTrace);
            }
        }


        private void OnPlayerStateChanged(PlayerStateChangedEvent data)
        {
            // The event payload is not used; the view model reads the player state again itself.
            _vm.UpdatePlayerState();
        }

        private void OnUpdateNowPlaying(UpdateNowPlayingEvent data)
        {
            // The refresh is queued through the dispatcher. The index is reset to 0 before the
            // refresh, so the shown picture and its active dot start at the new track's first
            // picture.
            GeneralAppHelpers.CurrentDispatcher.InvokeAsync(async () => {
                ActivePictureIndex = 0;
                try {
                    await UpdateMetadata();
                } catch (Exception x) {
                    ServiceLocator.Instance.Log.Warning("Unable to update metadata (2): ex: " + x.StackTrace);
                }
            });
        }

        public void StoreRsbWidth()
        {
            // The saved width is read back in UserControl_Loaded, where a value of 1 or less is
            // replaced with 300.
            HeliumGlobal.Instance.TheatreModeRdbWidth = NewTheatreModeControl.GetRightColumnWidth();
        }
    }
}
