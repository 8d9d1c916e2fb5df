/*
 * Code-behind for a window where the user picks artists, fetches candidate pictures for each one
 * through the download plugin engine, and follows progress per artist. SetData wraps the given
 * artists in containers and hands them to the view model, whose filtered DisplayArtists list every
 * later step reads. The download button starts one task for each selected displayed artist at
 * once, then handles the tasks in completion order, writing each outcome into the matching
 * container and a progress count into the status text. A shared CancellationTokenSource lets the
 * cancel button stop a run. Closing deletes temporary files and saves the picture count and window
 * layout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.App.Types;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Helium.App.Models.Types;
using Helium.App.Models.Helpers;
using BrateRix.Abstractions.Entities;
using System.Threading.Tasks;
using System.Threading;

namespace Helium.App.Features.DownloadArtistPictures
{
    /// <summary>
    /// Interaction logic for DownloadArtistPicturesWindow
    /// </summary>
    public partial class DownloadArtistPicturesWindow
    {
        #region Properties

        /// <summary>
        /// Created with the window and used as its DataContext for the window's whole life.
        /// </summary>
        private readonly DownloadArtistPicturesVm _vm = new DownloadArtistPicturesVm();
        private int _downloadIterator;
        /// <summary>
        /// Set only while a download run is active and null otherwise, so Cancel does nothing
        /// between runs.
        /// </summary>
        private CancellationTokenSource? _cts;

        #endregion

        public DownloadArtistPicturesWindow()
        {
            InitializeComponent();
            Owner = (ContentControl)Application.Current.MainWindow;

            // An empty handler gives the view model's IsBusy setter a delegate to invoke.
            _vm.SetAnimationState += b => { };
            PictureFilterUserControl.FilterChanged += (() =>
            {
                _vm.PictureFilter = PictureFilterUserControl.PictureFilter;
            });
            var picCount = HeliumGlobal.Instance.MaximumPicturesToDownload;

            // A stored count of zero or less is replaced by 10 and written back, so both the
            // up-down control and later sessions start from 10.
            if (picCount <= 0)
            {
                picCount = 10;
                HeliumGlobal.Instance.MaximumPicturesToDownload = 10;
            }
            
            PicsUpDown.Value = picCount;
            DataContext = _vm;
        }

        #region Methods

        public void SetData(IEnumerable<Models.Types.HeliumArtist> sourceData)
        {
            _vm.IsBusy = true;

            var artists = new System.Collections.ObjectModel.ObservableCollection<ArtistDownloadContainer>();

            foreach (var artist in sourceData)
            {
                // Flags artists whose current picture file is not on disk; File.Exists also
                // returns false for a null or empty path.
                var newArtist = new ArtistDownloadContainer
                {
                    Artist = artist,
                    ShowMissingOriginal = !File.Exists(artist.ArtistPicturePath),
                    ActivePictureFile = artist.ArtistPicturePath
                };
                artists.Add(newArtist);
            }

            _vm.Artists = artists;
            _vm.UpdateDisplayArtists();

            if (!GeneralAppHelpers.IsPremiumVersion)
            {
                TbLimited.Visibility = Visibility.Visible;    
            }
            _vm.IsBusy = false;
        }

        #endregion

        #region Events

        private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            _cts?.Cancel();
        }
        /// <summary>
        /// Swaps the selection controls for the cancel button while the run lasts. A completed run
        /// clears the status. A cancelled run clears it and returns Downloading containers to
        /// Pending. Any other failure shows a fixed message and also resets those containers. The
        /// token source is dropped in every case.
        /// </summary>
        private async void DownloadButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            SelectionTb.Visibility = Visibility.Collapsed;
            CancelButton.Visibility = Visibility.Visible;

            _cts = new CancellationTokenSource();

            try
            {
                await AccessTheWebAsync(_cts.Token);
                StatusTb.Text = string.Empty;
                CancelButton.Visibility = Visibility.Collapsed;
                SelectionTb.Visibility = Visibility.Visible;
            }
            catch (OperationCanceledException)
            {
                // Operation was cancelled
                StatusTb.Text = string.Empty;
                CancelButton.Visibility = Visibility.Collapsed;
                _vm.ResetDownloadState();
               SelectionTb.Visibility = Visibility.Visible;
            }
            catch
            {
                // Operation failed for another reason
                StatusTb.Text = "Downloads failed";
                CancelButton.Visibility = Visibility.Collapsed;
                _vm.ResetDownloadState();
                SelectionTb.Visibility = Visibility.Visible;
            }
            finally
            {
                _cts = null;
            }
        }
        /// <summary>
        /// Marks the matching displayed container as Downloading before the request, then calls the
        /// engine with the up-down value as the picture count. The result is tagged with the artist
        /// id so the caller can find its container whatever order the tasks finish in.
        /// </summary>
        private async Task<ImageDownloadResult> processArtist(IHeliumDownloadPluginEngine pe, PluginArtist input, CancellationToken ct)
        {
            var cont = _vm.DisplayArtists.FirstOrDefault(x => x.Artist.ArtistId == input.Id);
            if (cont != null)
            {
                cont.DownloadState = PictureDownloadStates.Downloading;
            }
            var results = await pe.DownloadArtistPictureWithAllPlugins(input, ct, (int)PicsUpDown.Value!);
            return new ImageDownloadResult { Results = results, Id = input.Id };
        }

        /// <summary>
        /// Collects selected artists from the displayed list only, and resets each one to Pending
        /// with cleared results before any task starts.
        /// </summary>
        private async Task AccessTheWebAsync(CancellationToken ct)
        {
            var pe = ServiceLocator.Instance.HeliumDownloadPluginEngine;
            List<PluginArtist> artists = new ();
            foreach (var source in _vm.DisplayArtists)
            {
                if (source.IsSelected)
                {
                    artists.Add(new PluginArtist { Name = source.Artist.ArtistName, Id = source.Artist.ArtistId });

                    source.DownloadState = PictureDownloadStates.Pending;
                    source.Results?.Clear();
                }
            }

            // Define a download task for each selected artist

            IEnumerable<Task<ImageDownloadResult>> downloadTasksQuery =
                from artist in artists
                select processArtist(pe, artist, ct);

            // Use ToList to execute the query and start the tasks.
            List<Task<ImageDownloadResult>> downloadTasks = downloadTasksQuery.ToList();
            // With 5 selected artists the status reads 1/5 while waiting for the first result and
            // 5/5 while waiting for the last, because the counter advances once per finished task.
            var totalDownloads = downloadTasks.Count;
            this._downloadIterator = 1;
            // Process each task as soon as it completes.
            while (downloadTasks.Count > 0)
            {
                StatusTb.Text = $"{TranslationHelper.GetString("DownloadingImage")} {_downloadIterator}/{totalDownloads}";
                // Cancellation is checked once per loop pass, so the loop stops before it waits
                // for the next task.
                ct.ThrowIfCancellationRequested();

                var firstFinishedTask = await Task.WhenAny(downloadTasks);
                downloadTasks.Remove(firstFinishedTask);
                // Awaiting the finished task rethrows any exception it holds, which ends the whole
                // run through the handlers in the download click.
                var result = await firstFinishedTask;
                var artist = _vm.DisplayArtists.FirstOrDefault(x => x.Artist.ArtistId == result.Id);
                if (artist != null)
                {
                    // The cast requires the engine to return a List<string>; any other type throws
                    // and ends the run the same way a failed download does.
                    var dlResult = (List<string>)result.Results!;
                    // A non-empty list marks the artist downloaded and changed. An empty list
                    // marks it Nomatch and leaves IsChanged as it was.
                    if (dlResult.Count > 0)
                    {
                        artist.Results = dlResult;
                        artist.IsDownloaded = true;
                        artist.HasResults = artist.Results.Count > 0;
                        artist.HasNoResults = artist.Results.Count == 0;
                        artist.IsChanged = true;
                        artist.DownloadState = PictureDownloadStates.Downloaded;
                    }
                    else
                    {
                        artist.DownloadState = PictureDownloadStates.Nomatch;
                        artist.HasResults = false;
                        artist.HasNoResults = true;
                    }
                    
                }

                _downloadIterator++;
            }
        }

        private void CloseButton_OnClick(Object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes the drop-down button that hosts the clicked menu item; clicks from other
            // sources are ignored.
            var mnu = (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();
            if (mnu != null) mnu.IsOpen = false;
        }

        private void MenuBase_OnItemClick(object sender, RadRoutedEventArgs e)
        {
            var mnu = (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();
            if (mnu != null) mnu.IsOpen = false;
        }
        private void DownloadMultiplePicsWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
          GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        }

        private void DownloadMultiplePicsWindow_OnClosed(object sender, WindowClosedEventArgs e)
        {
            // Temporary files are removed only for artists in the current displayed list.
            foreach (var container in _vm.DisplayArtists)
            {
                container.DeleteTempFiles();
            }

            // Save picture count
            if (PicsUpDown.Value.HasValue)
            {
                HeliumGlobal.Instance.MaximumPicturesToDownload = (int)PicsUpDown.Value.Value;
            }
            
          GeneralAppHelpers.SaveWindowState(this, GetType().Name);
        }

        private void RadListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clicking an item flips its check state, so a selected item is toggled on each click.
            var itm = (ArtistDownloadContainer)RadListBox.SelectedItem;
            if (itm != null)
            {
                itm.IsSelected = !itm.IsSelected;
            }
        }
        #endregion
    }
}
