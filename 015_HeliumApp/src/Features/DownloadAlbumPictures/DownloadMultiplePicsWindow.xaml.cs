/*
 * Lets the user pick albums and fetch candidate pictures for each through the download plugin
 * engine, with all selected albums downloading at once and progress shown as each one finishes.
 * SetData wraps each album in an AlbumDownloadContainer and has the view model rebuild
 * DisplayAlbums, which every later step reads, so it must run before a download starts. The
 * download button starts one processAlbum task per selected album in AccessTheWebAsync and handles
 * the tasks in the order they complete, updating each container's state and results. A single
 * CancellationTokenSource field links the cancel button to the running download. Closing the
 * window deletes the containers' temp files and saves the window state and the picture limit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Helpers;
using Helium.Models;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.App.Types;
using Helium.App.UserControls;
using BrateRix.Abstractions.Entities;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DownloadAlbumPictures
{
    public partial class DownloadMultiplePicsWindow : ImBaseWindow
    {
        private readonly DownloadAlbumPicturesVm _vm = new DownloadAlbumPicturesVm();
        private int _downloadIterator;
        private CancellationTokenSource _cts;

        public DownloadMultiplePicsWindow()
        {
            InitializeComponent();
            // The animation-state handler does nothing here.
            _vm.SetAnimationState += b =>
            {
            };
            Owner = Application.Current.MainWindow;
            // Each filter change copies the control's current filter into the view model.
            PictureFilterUserControl.FilterChanged += () => _vm.PictureFilter = PictureFilterUserControl.PictureFilter;
            var maxPicsFromSettings = HeliumGlobal.Instance.MaximumPicturesToDownload;
            // A stored limit of zero or below is replaced with 10, and that value is also written
            // back to the settings.
            if (maxPicsFromSettings <= 0)
            {
                maxPicsFromSettings = 10;
                HeliumGlobal.Instance.MaximumPicturesToDownload = 10;
            }

            PicsUpDown.Value = maxPicsFromSettings;
            DataContext = _vm;
        }

        public void SetData(IEnumerable<HeliumAlbum> sourceData)
        {
            _vm.IsBusy = true;
            var albumsForUi = new ObservableCollection<AlbumDownloadContainer>();
            foreach (var album in sourceData)
            {
                // ShowMissingOriginal is true when no file exists at the album's picture path, and
                // that same path becomes the active picture.
                var albumForUi = new AlbumDownloadContainer
                {
                    Album = album,
                    ShowMissingOriginal = !File.Exists(album.AlbumPicturePath),
                    ActivePictureFile = album.AlbumPicturePath
                };

                albumsForUi.Add(albumForUi);
            }

            _vm.Albums = albumsForUi;
            // DisplayAlbums is rebuilt from Albums only here, so this call must follow the
            // assignment above.
            _vm.UpdateDisplayAlbums();
            if (!GeneralAppHelpers.IsPremiumVersion)
            {
                TbLimited.Visibility = Visibility.Visible;
            }

            _vm.IsBusy = false;
        }

        private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            _cts?.Cancel();
        }

        private async void DownloadButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            SelectionTb.Visibility = Visibility.Hidden;
            CancelButton.Visibility = Visibility.Visible;
            var sw = new Stopwatch();
            sw.Start();
            // A new token source is made for each run, and the cancel button cancels whichever one
            // is current.
            _cts = new CancellationTokenSource();
            try
            {
                await AccessTheWebAsync(_cts.Token);
                StatusTb.Text = string.Empty;
                CancelButton.Visibility = Visibility.Hidden;
                SelectionTb.Visibility = Visibility.Visible;
            }
            catch (OperationCanceledException)
            {
                StatusTb.Text = string.Empty;
                CancelButton.Visibility = Visibility.Hidden;
                // Both the cancel path and the failure path reset download state, but a successful
                // run leaves each album's final state in place.
                _vm.ResetDownloadState();
                SelectionTb.Visibility = Visibility.Visible;
            }
            catch (Exception)
            {
                StatusTb.Text = "Downloads failed";
                CancelButton.Visibility = Visibility.Hidden;
                _vm.ResetDownloadState();
                SelectionTb.Visibility = Visibility.Visible;
            }

            // Clearing the field turns a later cancel click into a no-op through the
            // null-conditional call.
            _cts = null;
        }

        /// <summary>
        /// Marks the album as Downloading and returns its results tagged with the album Id, so the
        /// completion loop can find the matching container.
        /// </summary>
        private async Task<ImageDownloadResult> processAlbum(IHeliumDownloadPluginEngine pe, PluginAlbum input, CancellationToken ct)
        {
            var toUpdate = _vm.DisplayAlbums.FirstOrDefault(x => x.Album.AlbumId == input.Id);
            if (toUpdate != null)
            {
                toUpdate.DownloadState = PictureDownloadStates.Downloading;
            }

            // The spin box's current value sets the per-album picture limit, and the token is
            // passed on so plugins can stop early.
            var pics = await pe.DownloadAlbumPictureWithAllPlugins(input, ct, (int)PicsUpDown.Value.Value, string.Empty);
            var res = new ImageDownloadResult
            {
                Results = pics,
                Id = input.Id
            };
            return res;
        }

        private async Task AccessTheWebAsync(CancellationToken ct)
        {
            var sw = new Stopwatch();
            sw.Start();
            var pe = ServiceLocator.Instance.HeliumDownloadPluginEngine;
            var toWorkList = new List<PluginAlbum>();
            foreach (var displayAlbum in _vm.DisplayAlbums)
            {
                if (displayAlbum.IsSelected)
                {
                    toWorkList.Add(new PluginAlbum {AlbumArtist = displayAlbum.Album.AlbumArtist, AlbumName = displayAlbum.Album.AlbumName, Id = displayAlbum.Album.AlbumId});
                    // Selected albums show as Pending and lose their old results until their task
                    // completes.
                    displayAlbum.DownloadState = PictureDownloadStates.Pending;
                    displayAlbum.Results?.Clear();
                }
            }

            // The query is deferred, so no download starts until ToList runs it below, and then
            // every task starts at once.
            var downloadTasksQuery = from album in toWorkList select processAlbum(pe, album, ct);

            List<Task<ImageDownloadResult>> downloadTasks = downloadTasksQuery.ToList();
            int totalDownloads = downloadTasks.Count;
            // The counter starts at 1 so the status shows the album being waited on. With 3 albums
            // it reads 1/3, then 2/3, then 3/3.
            _downloadIterator = 1;

            while (downloadTasks.Count > 0)
            {
                StatusTb.Text = $"{TranslationHelper.GetString("DownloadingImage")} {_downloadIterator}/{totalDownloads}";
                // Cancellation is checked before each wait, so a cancel surfaces here at the next
                // pass of the loop. With no albums selected the loop never runs and nothing
                // throws.
                ct.ThrowIfCancellationRequested();
                Task<ImageDownloadResult> firstFinishedTask = await Task.WhenAny(downloadTasks);
                // The finished task is removed so the next WhenAny waits only on the ones still
                // running.
                downloadTasks.Remove(firstFinishedTask);
                // Awaiting the finished task yields its result or rethrows its exception, which
                // then reaches the catch blocks of the click handler.
                var result = await firstFinishedTask;
                var toUpdate = _vm.DisplayAlbums.FirstOrDefault(x => x.Album.AlbumId == result.Id);
                if (toUpdate != null)
                {
                    var r = (List<string>)result.Results;
                    // An empty result list marks the album as Nomatch and keeps its IsDownloaded
                    // and IsChanged flags unchanged.
                    if (r.Count > 0)
                    {
                        toUpdate.Results = r;
                        toUpdate.IsDownloaded = true;
                        toUpdate.HasResults = toUpdate.Results.Count > 0;
                        toUpdate.HasNoResults = toUpdate.Results.Count == 0;
                        toUpdate.IsChanged = true;
                        toUpdate.DownloadState = PictureDownloadStates.Downloaded;
                    }
                    else
                    {
                        toUpdate.DownloadState = PictureDownloadStates.Nomatch;
                        toUpdate.HasResults = false;
                        toUpdate.HasNoResults = true;
                    }
                }

                toUpdate = _vm.DisplayAlbums.FirstOrDefault(x => x.Album.AlbumId == result.Id);
                _downloadIterator++;
            }
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Clicking a menu item closes the drop-down button that holds it, if one is found.
            var p = (e.Source as RadMenuItem).ParentOfType<RadDropDownButton>();
            if (p != null)
            {
                p.IsOpen = false;
            }
        }

        private void MenuBase_OnItemClick(object sender, RadRoutedEventArgs e)
        {
            var p = (e.Source as RadMenuItem).ParentOfType<RadDropDownButton>();
            if (p != null)
            {
                p.IsOpen = false;
            }
        }

        private void DownloadMultiplePicsWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The window state is restored under a key of the window's type name, the same key
            // SaveWindowState uses on close.
            GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        }

        private void DownloadMultiplePicsWindow_OnClosed(object sender, WindowClosedEventArgs e)
        {
            // Failures while deleting temp files are swallowed so that the window state and the
            // limit are still saved.
            try
            {
                foreach (var displayAlbum in _vm.DisplayAlbums)
                {
                    displayAlbum.DeleteTempFiles();
                }
            }
            catch
            {
                // ignored
            }

            GeneralAppHelpers.SaveWindowState(this, GetType().Name);
            // Persists the limit for the next window; an empty box keeps the stored one.
            if (PicsUpDown.Value.HasValue)
            {
                HeliumGlobal.Instance.MaximumPicturesToDownload = (int)PicsUpDown.Value.Value;
            }
        }

        private void RadListBox_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var selectedAlbum = (AlbumDownloadContainer)RadListBox.SelectedItem;
            if (selectedAlbum != null)
            {
                // Each selection change flips the album's IsSelected flag, and that flag decides
                // which albums AccessTheWebAsync downloads.
                selectedAlbum.IsSelected = !selectedAlbum.IsSelected;
            }
        }
    }
}
