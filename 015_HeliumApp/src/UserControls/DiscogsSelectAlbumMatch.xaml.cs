/*
 * Lets the user pick a Discogs album match for a cached album, using an embedded results grid and
 * a detail panel. A caller fills the control with SetData, awaits WaitForButtonClickAsync, and
 * reads SelectedItem for the chosen id. Any button press, or the grid's go-next action, disables
 * the controls, saves the splitter width and completes the task with the button name. Refresh
 * searches again with the artist and album text as currently edited.
 */
using Helium.App.Features.TagDownloader;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Downloading;
using BrateRix.Abstractions.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls
{
    /// <summary>
    /// Interaction logic for DiscogsSelectAlbumMatch.xaml
    /// </summary>
    public partial class DiscogsSelectAlbumMatch : UserControl
    {
        /// <summary>
        /// Null until WaitForButtonClickAsync runs; clicks before that only disable the controls
        /// and save the splitter.
        /// </summary>
        private TaskCompletionSource<string>? _buttonClickCompletionSource;

        private int AlbumId { get; set; }

        public DiscogsSelectAlbumMatch()
        {
            InitializeComponent();

            // Wire the OK button to call OnButtonClicked
            SelectButton.Click += (_, _) => OnButtonClicked("SelectButton");
            CancelButton.Click += (_, _) => OnButtonClicked("CancelButton");
            CancelAllButton.Click += (_, _) => OnButtonClicked("CancelAllButton");

            // Sets up the embedded grid for Discogs results.
            this.SelectResults.Init(TagDownloaderSource.Discogs, string.Empty, null);

            this.SelectResults.SelectResultsLabel.Visibility = Visibility.Collapsed;
            // The grid's go-next action counts as pressing Select.
            this.SelectResults.GoNextAction += () =>
            {
                this.OnButtonClicked("SelectButton");
            };

            this.SelectResults.UpdateUiAction += () =>
            {
            };
        }

        /// <summary>
        /// A static helper function to fetch the Discogs results 
        /// required to populate the select albumformatuserform
        /// </summary>
        public static async Task<List<PluginTrackSearchResult>?> GetInitialResults(TrackDownloadPayload payload)
        {
            // Uses the global Discogs filter to fetch the list the caller passes to SetData.
            return await TagDownloaderSelectResultUserControl.DownloadFromDiscogs(payload, HeliumGlobal.Instance.DiscogsFilter, false);
        }

        public string? SelectedItem => this.SelectResults.SelectedId;

        public void SetData(List<PluginTrackSearchResult> results, int albumId, TrackDownloadPayload payload)
        {
            // Controls are re-enabled here because OnButtonClicked disables them, which lets the
            // same control be reused for the next album.
            this.EnableControls(true);
            this.AlbumId = albumId;
            this.ArtistTb.Text = payload.Artist;
            this.AlbumTb.Text = payload.Album;

            // The grid compares results against the album with this id.
            this.SelectResults.SetCompareMode(albumId);
            this.SelectResults.UpdateViewModel(results);
            this.SelectResults.HideDiscogsColumns();
            this.SelectResults.ShowResultGrid();
            this.SelectResults.SelectResultsLabel.Visibility = Visibility.Collapsed;

            // The detail panel shows the album taken from the cache by id.
            var album = ServiceLocator.Instance.AlbumCache.GetById(albumId);
            this.AlbumDetails.Populate(album);
        }

        public void SaveSplitters()
        {
            HeliumGlobal.Instance.DiscogsSelectMatchTopCd = this.LeftCd.Width.Value;
        }

        private void EnableControls(bool state)
        {
            this.AlbumDetails.IsEnabled = state;
            this.TopToolbar.IsEnabled = state;
            this.MainGrid.IsEnabled = state;
            this.BottomToolbar.IsEnabled = state;
        }

        private void OnButtonClicked(string buttonName)
        {
            // Disabling blocks further input while the caller handles the result.
            this.EnableControls(false);
            this.SaveSplitters();
            // Signal that the user clicked a button
            _buttonClickCompletionSource?.TrySetResult(buttonName);
        }

        public Task<string> WaitForButtonClickAsync()
        {
            _buttonClickCompletionSource = new TaskCompletionSource<string>();
            return _buttonClickCompletionSource.Task; // Wait until OnButtonClicked is called
        }

        private async void RefreshClick(object sender, RoutedEventArgs e)
        {
            // Builds an artist-and-album query from the text boxes, with the other two fields left
            // empty.
            var payload = new TrackDownloadPayload(TrackDownloadMode.ArtistAlbum, this.ArtistTb.Text, this.AlbumTb.Text, string.Empty, string.Empty);    
            await this.SelectResults.PerformSearch(payload, true, string.Empty);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the saved column width on load, which is the value SaveSplitters writes
            // back.
            this.LeftCd.Width = new GridLength(HeliumGlobal.Instance.DiscogsSelectMatchTopCd);
        }
    }
}
