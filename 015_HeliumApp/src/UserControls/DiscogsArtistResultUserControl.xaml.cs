/*
 * Shows a list of Discogs search results for an artist, previews the selected result's resource
 * URL in an embedded WebView2, and reports which button the user pressed as an awaitable string. A
 * caller calls PopulateAsync, then awaits WaitForButtonClickAsync and reads GetSelectedId for the
 * chosen result. The web view is set up lazily on the first PopulateAsync and stays hidden until a
 * page loads successfully. A manual search by name refills the same list through PopulateAsync.
 */
using Helium.App.Classes;
using Helium.App.Features.TagDownloader;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Downloading;
using Helium.Downloading.Discogs;
using BrateRix.Abstractions.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Formats.Asn1;
using System.Net.Http;
using System.Net.Quic;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Helium.App.UserControls
{
    /// <summary>
    /// Interaction logic for DiscogsArtistResultUserControl.xaml
    /// </summary>
    public partial class DiscogsArtistResultUserControl : UserControl
    {
        /// <summary>
        /// Stays null until WaitForButtonClickAsync runs, so button clicks before that call are
        /// dropped.
        /// </summary>
        private TaskCompletionSource<string>? _buttonClickCompletionSource;

        /// <summary>
        /// Set while the list is refilled so the selection changes caused by resetting ItemsSource
        /// do not start a preview navigation.
        /// </summary>
        private bool BlockSelection { get; set; }
        private int ArtistId { get; set; }
        private bool WebViewInitialized { get; set; }

        public DiscogsArtistResultUserControl()
        {
            InitializeComponent();

            // Restores the saved width of the left column from the global settings.
            this.LeftCd.Width = new GridLength(HeliumGlobal.Instance.DiscogsArtistResultLsbWidth);

            // Wire the OK button to call OnButtonClicked
            OkButton.Click += (_, _) => OnButtonClicked("OkButton");
            CancelButton.Click += (_, _) => OnButtonClicked("CancelButton");
            CancelAllButton.Click += (_, _) => OnButtonClicked("CancelAllButton");
        }

        private async Task InitializeWebView()
        {
            // The flag makes repeated PopulateAsync calls skip setup; after a failure it stays
            // false, so the next call tries again.
            if (WebViewInitialized)
                return;

            try
            {
                var env = await WebViewEnvironment.GetSharedEnvironmentAsync();
                await webView.EnsureCoreWebView2Async(env);
                // Subscribed only after successful setup, and the flag prevents a second
                // subscription.
                webView.NavigationCompleted += WebView_NavigationCompleted;

                WebViewInitialized = true;
            }
            catch (UnauthorizedAccessException ex)
            {
                MessageBox.Show("WebView2 initialization failed: " + ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message);
            }
        }


        private void WebView_NavigationCompleted(object? sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
            if (e.IsSuccess)
            {
                // The preview is revealed only on success; PopulateAsync collapses it again for
                // each new result set.
                this.WebViewContainer.Visibility = Visibility.Visible;
            }
            else
            {
                Infrastructure.Bootstrapper.ServiceLocator.Instance.Log.Warning($"Failed to load page: {webView.Source}: {e.WebErrorStatus}");
            }
        }

        public async Task PopulateAsync(List<PluginTrackSearchResult> results, string artistName, int artistId)
        {
            // Hides the previous preview until a new page has loaded.
            this.WebViewContainer.Visibility = Visibility.Collapsed;

            await InitializeWebView();
            this.ArtistId = artistId;

            // BlockSelection is true only while the list is cleared and its source is replaced,
            // then selection handling resumes.
            this.BlockSelection = true;
            ResultsLb.SelectedItem = null;
            ResultsLb.ItemsSource = results;
            this.BlockSelection = false;

            var text = TranslationHelper.GetString("ResultsFor", StringCasing.Normal);

            HeaderTb.Text = $"{text}: {artistName}";
            ArtistNameTb.Text = artistName;
        }

        private void OnButtonClicked(string buttonName)
        {
            // Signal that the user clicked a button
            _buttonClickCompletionSource?.TrySetResult(buttonName);
        }

        private void ResultsLb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.BlockSelection)
                return;

            var sr = ResultsLb.SelectedItem as PluginTrackSearchResult;

            if (sr == null)
                return;

            var resource = sr.ResourceUrl;

            // If setup failed, each selection shows this message instead of navigating.
            if (!WebViewInitialized)
            {
                MessageBox.Show("Webview not initialized, cannot display preview");
                return;
            }

            // A blank or whitespace URL leaves the current page as it is.
            if (!string.IsNullOrWhiteSpace(resource))
            {
                webView.DefaultBackgroundColor = System.Drawing.Color.White;
                webView.Source = new Uri(resource);
            }
        }

        public Task<string> WaitForButtonClickAsync()
        {
            // Each call replaces the completion source, so a task handed out earlier is never
            // completed; TrySetResult ignores clicks after the first.
            _buttonClickCompletionSource = new TaskCompletionSource<string>();
            return _buttonClickCompletionSource.Task; // Wait until OnButtonClicked is called
        }

        /// <summary>
        /// Returns an empty string when nothing is selected or when the selected item is not a
        /// PluginTrackSearchResult.
        /// </summary>
        public string GetSelectedId()
        {
            if (ResultsLb.SelectedItem == null)
                return string.Empty;

            var selected = ResultsLb.SelectedItem as PluginTrackSearchResult;

            if (selected == null)
                return string.Empty; ;

            return selected.Id;
        }

        private void ResultsLb_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click on a selected row acts the same as pressing OK.
            if (ResultsLb.SelectedItem != null)
                OnButtonClicked("OkButton");
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            webView.Dispose();
        }

        private async void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            var log = Infrastructure.Bootstrapper.ServiceLocator.Instance.Log;
            var artistService = new DiscogsArtistService(null);
            try
            {
                log.Debug($"Manual artist search: *{ArtistNameTb.Text}*");
                var ret = await artistService.GetArtists(ArtistNameTb.Text, 0, HeliumGlobal.Instance.EditMartTakeFirstMatchByName);

                log.Debug(ret != null ? $"Got {ret.Count} results" : "Got no results");

                // When the results count as exact, the list is narrowed to the exact match before
                // it is shown.
                if (DiscogsArtistService.HasExactResults(ret))
                {
                    log.Debug("Get exact result");
                    ret = artistService.GetExactTrackResult(ret);
                    log.Debug("Got exact result");
                }

                log.Debug("Repopulate");
                // Keeps the original ArtistId, so only the list and the names change.
                await this.PopulateAsync(ret, ArtistNameTb.Text, this.ArtistId);
                log.Debug("Repopulated");

            }
            catch (Exception ex)
            {
                // On failure the existing list stays as it was; the error is logged and shown.
                log.Warning($"An exception happened whilst searching for artist: {ex.Message}\n{ex.StackTrace}");
                MessageBox.Show($"No artists could be fetched: {ex.Message}");
            }
        }
    }
}
