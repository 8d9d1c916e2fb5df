/*
 * Lets the user pick albums, fetch candidate pictures for each selected one through the plugin
 * engine, and see each album's outcome. SetData wraps the given albums in containers on the view
 * model, and the download loop works from the view model's display list. The download button
 * starts one run: every selected album's download begins at once, results are handled in the order
 * they finish, and the status counter advances each time. The run's CancellationTokenSource exists
 * only during that run, and the cancel button signals it. The picture limit is read from global
 * settings when the window is built and written back when it closes, along with the window state,
 * after temp files are deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Features.DownloadAlbumPictures;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Types;
using Helium.Models;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using BrateRix.Abstractions.Interfaces;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DownloadMultiplePics
{
    public partial class DownloadMultiplePicsWindow
    {

        /// <summary>
        /// One-based number of the download shown in the status text; each run resets it to 1.
        /// </summary>
        private int _downloadIterator = 0;
        /// <summary>
        /// Non-null only while a run is active, so a cancel click outside a run does nothing.
        /// </summary>
        private CancellationTokenSource _cts;

        private readonly DownloadAlbumPicturesVm _vm = new DownloadAlbumPicturesVm();
        public DownloadMultiplePicsWindow()
        {
            InitializeComponent();
            _vm.SetAnimationState += b => { };
            Owner = Application.Current.MainWindow;
            // Each filter change copies the control's current filter into the view model.
            PictureFilterUserControl.FilterChanged += () =>
                       {
                           _vm.PictureFilter = PictureFilterUserControl.PictureFilter;
                       };
            // A stored limit of zero or less is replaced by 10 in both the global setting and the
            // box; for example, a stored 0 shows 10 and keeps 10 afterwards.
            var v = HeliumGlobal.Instance.MaximumPicturesToDownload;
            if (v <= 0)
            {
                HeliumGlobal.Instance.MaximumPicturesToDownload = 10;
                v = 10;
            }
            PicsUpDown.Value = v;
            DataContext = _vm;
        }

        /// <summary>
        /// Replaces the view model's albums as a whole, with IsBusy set while the list is built.
        /// ShowMissingOriginal is true when the album's picture path has no file on disk.
        /// </summary>
        public void SetData(IEnumerable<HeliumAlbum> sourceData)
        {
            _vm.IsBusy = true;
            var albumCollection = new System.Collections.ObjectModel.ObservableCollection<AlbumDownloadContainer>();
            foreach (var heliumAlbum in sourceData)
            {
                var container = new AlbumDownloadContainer
                {
                    Album = heliumAlbum,
                    ShowMissingOriginal = !File.Exists(heliumAlbum.AlbumPicturePath),
                    ActivePictureFile = heliumAlbum.AlbumPicturePath
                };
                albumCollection.Add(container);
            }
            _vm.Albums = albumCollection;
            // The download loop and the close handler both use the display list derived here, not
            // Albums.
            _vm.UpdateDisplayAlbums();
            if (!GeneralAppHelpers.IsPremiumVersion)
            {
                TbLimited.Visibility = Visibility.Visible;
            }
            _vm.IsBusy = false;
        }

        /// <summary>
        /// The token is also passed to the plugin engine, so cancelling can stop downloads already
        /// under way.
        /// </summary>
        private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            _cts?.Cancel();
        }

        /// <summary>
        /// Swaps the selection text for the cancel button during a run, and every outcome swaps
        /// them back. Cancellation and failure also reset the download state, while success keeps
        /// each album's new state.
        /// </summary>
        private async void DownloadButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            this.SelectionTb.Visibility = Visibility.Collapsed;
            this.CancelButton.Visibility = Visibility.Visible;

            _cts = new CancellationTokenSource();
            try
            {
                await AccessTheWebAsync(_cts.Token);
                StatusTb.Text = string.Empty;
                this.CancelButton.Visibility = Visibility.Collapsed;
                this.SelectionTb.Visibility = Visibility.Visible;
            }
            catch (OperationCanceledException)
            {
                StatusTb.Text = string.Empty;
                this.CancelButton.Visibility = Visibility.Collapsed;
                _vm.ResetDownloadState();
                this.SelectionTb.Visibility = Visibility.Visible;
            }
            catch (Exception)
            {
                // Any exception other than cancellation ends the whole run with this status.
                StatusTb.Text = "Downloads failed";
                this.CancelButton.Visibility = Visibility.Collapsed;
                _vm.ResetDownloadState();
                this.SelectionTb.Visibility = Visibility.Visible;
            }


            // Cleared after the run so later cancel clicks are no-ops.
            _cts = null;
        }

        /// <summary>
        /// Marks the matching display album as Downloading before the engine call. The limit is
        /// read from the box at the moment each album starts. The album Id travels with the result
        /// so the caller can find its container.
        /// </summary>
        private async Task<ImageDownloadResult> processAlbum(IPluginEngine pe, PluginAlbum input, CancellationToken ct)
        {
            var itemToUpdate = _vm.DisplayAlbums.FirstOrDefault(x => x.Album.AlbumId == input.Id);
            if (itemToUpdate != null)
                itemToUpdate.DownloadState = PictureDownloadStates.Downloading;
            var results = await pe.DownloadAlbumPictureWithAllPlugins(input, ct, (int)PicsUpDown.Value);
            return new ImageDownloadResult() { Results = results, Id = input.Id };
        }

        private async Task AccessTheWebAsync(CancellationToken ct)
        {
            var pe = ServiceLocator.Instance.PluginEngine;
            var pluginAlbums = new List<PluginAlbum>();
            foreach (var displayAlbum in _vm.DisplayAlbums)
            {
                // Only selected albums are sent to the engine.
                if (!displayAlbum.IsSelected) continue;
                pluginAlbums.Add(new PluginAlbum
                {
                    AlbumArtist = displayAlbum.Album.AlbumArtist,
                    AlbumName = displayAlbum.Album.AlbumName,
                    Id = displayAlbum.Album.AlbumId
                });
                // All chosen albums show Pending with earlier results cleared before any download
                // starts.
                displayAlbum.DownloadState = PictureDownloadStates.Pending;
                displayAlbum.Results?.Clear();
            }

            var downloadTasksQuery = from album in pluginAlbums

                                     select processAlbum(pe, album, ct);

            // Use ToList to execute the query and start the download tasks.
            var downloadTasks = downloadTasksQuery.ToList();
            var totalDownloads = downloadTasks.Count;
            // With 3 selected albums, the status reads 1/3, then 2/3, then 3/3 as results arrive.
            _downloadIterator = 1;

            while (downloadTasks.Count > 0)
            {
                // Identify the first task that completes.
                StatusTb.Text = TranslationHelper.GetString("DownloadingImage", StringCasing.Normal) + " " + _downloadIterator + "/" + totalDownloads;
                // Checked once per pass before waiting. With nothing selected the loop never runs,
                // so no check happens.
                ct.ThrowIfCancellationRequested();

                // WhenAny also returns a task that faulted. Awaiting it below rethrows, which ends
                // the run, and the remaining tasks are no longer awaited.
                var firstFinishedTask = await Task.WhenAny(downloadTasks);

                // ***Remove the selected task from the list so that you don't
                // process it more than once.
                downloadTasks.Remove(firstFinishedTask);

                // Await the completed task.
                var result = await firstFinishedTask;

                var itemToUpdate = (from x in _vm.DisplayAlbums
                                    where x.Album.AlbumId == result.Id
                                    select x).FirstOrDefault();

                if (itemToUpdate != null)
                {
                   // The engine's results are taken as a list of picture entries; an empty list
                   // means no plugin found anything.
                   var results = (List<string>) result.Results;
                    if (results.Count > 0)
                    {
                        itemToUpdate.Results = results;
                        itemToUpdate.IsDownloaded = true;
                        // With a non-empty list these always come out as true and false.
                        itemToUpdate.HasResults = itemToUpdate.Results.Count > 0;
                        itemToUpdate.HasNoResults = itemToUpdate.Results.Count == 0;
                        itemToUpdate.IsChanged = true;
                        itemToUpdate.DownloadState = PictureDownloadStates.Downloaded;
                    }
                    else // No results found
                    {
                        // Nomatch distinguishes "searched, nothing found" from the Pending and
                        // Downloading states.
                        itemToUpdate.DownloadState = PictureDownloadStates.Nomatch;
                        itemToUpdate.HasResults = false;
                        itemToUpdate.HasNoResults = true;
                    }
                }

                // Counts finished albums, whatever their outcome.
                _downloadIterator++;

            }
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Issue that when you click menu item, it does not close the dropdown
        /// This fixes that
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var dd =
    (e.Source as RadMenuItem).ParentOfType<RadDropDownButton>();
            if (dd != null)
            {
                dd.IsOpen = false;
            }
        }

        private void MenuBase_OnItemClick(object sender, RadRoutedEventArgs e)
        {
            // Same closing behaviour as the click handler above, attached to the menu's item-click
            // event.
            var dd = (e.Source as RadMenuItem).ParentOfType<RadDropDownButton>();
            if (dd != null)
            {
                dd.IsOpen = false;
            }
        }
        private void DownloadMultiplePicsWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Position is stored under the type name, the same key the close handler saves under.
            GeneralAppHelpers.RestoreWindowState(this, GetType().Name); 
        }

        private void DownloadMultiplePicsWindow_OnClosed(object sender, WindowClosedEventArgs e)
        {
            foreach (var displayAlbum in _vm.DisplayAlbums)
            {
                // Each displayed album removes its temporary picture files when the window closes.
                displayAlbum.DeleteTempFiles();
            }
            GeneralAppHelpers.SaveWindowState(this, GetType().Name);
            // The chosen limit is saved so the next window opens with it; an empty box keeps the
            // stored one.
            if (PicsUpDown.Value.HasValue)
                HeliumGlobal.Instance.MaximumPicturesToDownload = (int)PicsUpDown.Value;
        }

        private void RadListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every change of list selection flips the newly selected item's flag, so the list
            // acts as a toggle for inclusion. Clicking an already selected row raises no change
            // and so does not flip it; a cleared selection gives null and is ignored.
            var item = (AlbumDownloadContainer)RadListBox.SelectedItem;
            if (item != null)
                item.IsSelected = !item.IsSelected;
        }
    }
}
