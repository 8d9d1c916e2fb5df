/*
 * Shows a dialog where the user picks albums and fetches candidate picture URLs for them, with
 * progress and results shown per album. On load, the window binds the view model, restores its
 * saved placement and loads the given albums into the MiniMe control and the displayed list. The
 * Download menu item calls PerformDownload, which runs ProcessSelectedAlbums, then
 * DownloadInChunks, then DownloadChunk, which calls ProcessAlbum for each album. Chunks of 20 run
 * one after another, and the albums within a chunk are fetched concurrently. The counters
 * `_chunkOffset` and `_downloadIterator` build the status-bar position, and the Cancel button
 * stops the run through the `_cts` field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Helium.App.Features.TagDownloader;
using Helium.App.Helpers;
using Helium.Models;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.Business.Interfaces;
using Helium.Downloading;
using BrateRix.Abstractions.Entities;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.Features.NewAlbumPictureManager;

public partial class NewAlbumPictureManager : ImBaseWindow
{
    /// <summary>
    /// Counts the albums in chunks that have already finished, stepping by 20, and is added to
    /// `_downloadIterator` to give the overall position.
    /// </summary>
    private int _chunkOffset;
    /// <summary>
    /// One-based position of the next completion within the current chunk, reset at the start of
    /// each chunk.
    /// </summary>
    private int _downloadIterator;

    /// <summary>
    /// Holds a value only while PerformDownload runs, so the Cancel button has something to cancel
    /// only during a download.
    /// </summary>
    private CancellationTokenSource? _cts;
    private readonly IEnumerable<HeliumAlbum> _albums;
    /// <summary>
    /// Rebuilt on each download run; its Count is the total shown in the status text.
    /// </summary>
    private readonly List<PluginAlbum> _totalDownloadList = new();
    private readonly NewAlbumPictureManagerViewModel _vm = new();

    public NewAlbumPictureManager(IEnumerable<HeliumAlbum> albums)
    {
        _albums = albums;

        InitializeComponent();
        Telerik.Windows.Automation.Peers.AutomationManager.AutomationMode = Telerik.Windows.Automation.Peers.AutomationMode.Advanced;
        Owner = Application.Current.MainWindow;

        // Keeps the view model's filter in step with the filter control each time it reports a
        // change.
        PictureFilterUserControl.FilterChanged += () =>
        {
            _vm.PictureFilter = PictureFilterUserControl.PictureFilter;
        };
    }

    private async Task SetModeAsync(MiniMeModes mode, IEnumerable<HeliumAlbum>? albums)
    {
        // The second argument is true only when albums is not null and has at least one item.
        MiniMe.SetMode(mode, albums != null && albums.Any(), false, false);
        await _vm.AssignSelectedAlbumsAsync(albums);
    }

    /// <summary>
    /// Runs synchronously despite its name: ShowDialog blocks until the window closes.
    /// </summary>
    public static void ShowAlbumPictureManagerAsync(IEnumerable<HeliumAlbum> albums)
    {
        var wnd = new NewAlbumPictureManager(albums);
        wnd.ShowDialog();
    }

    private void MiniMe_SelectionChanged(NodeType nodeType)
    {
        _vm.UpdateAlbums(MiniMe.ViewModel.Albums.ToList(), nodeType);
    }

    private void RadListBox_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
    }

    private async void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
        DataContext = _vm;
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        _vm.ProgressText = TranslationHelper.GetString("LoadingData");

        // Get all albums
        await SetModeAsync(MiniMeModes.Albums, _albums);
        // Refreshes the displayed albums from whatever MiniMe loaded, with no node type selected.
        _vm.UpdateAlbums(MiniMe.ViewModel.Albums.ToList(), NodeType.None);
        _vm.IsBusy = false;
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void ImBaseWindow_Closed(object? sender, WindowClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    private async Task<ImageDownloadResult> ProcessAlbum(IHeliumDownloadPluginEngine pe, PluginAlbum album, CancellationToken ct)
    {
        var returnObject = new ImageDownloadResult
        {
            Results = Array.Empty<string>()
        };

        // PictureDownloadMode 0 runs the scripts and then the plugins, 2 runs the scripts only,
        // and any other value skips the scripts and uses only the plugins.
        if (HeliumGlobal.Instance.PictureDownloadMode == 0 ||
            HeliumGlobal.Instance.PictureDownloadMode == 2)
        {
            var pics = DownloadUsingScripts(album);
            returnObject.Results = pics;
            returnObject.Id = album.Id;
        }

        if (HeliumGlobal.Instance.PictureDownloadMode == 2)
        {
            return returnObject;
        }


        // The matching row is marked Downloading only on the plugin path; the script-only path
        // leaves its Pending state for DownloadChunk to update.
        var albumContainer = _vm.DisplayAlbums.FirstOrDefault(x => x.Album.AlbumId == album.Id);

        if (albumContainer != null)
        {
            albumContainer.DownloadState = PictureDownloadStates.Downloading;
        }

        var totalPlugins = pe.AllAlbumPicturePlugins.Count;
        var results = await pe.DownloadAlbumPictureWithAllPlugins(album, ct, totalPlugins, string.Empty);

        // Script URLs come first and plugin URLs follow, so 3 script results plus 2 plugin results
        // give 5 entries in that order.
        var mergedResults = new List<string>(returnObject.Results);
        mergedResults.AddRange(results);

        returnObject.Results = mergedResults;
        returnObject.Id = album.Id;

        return returnObject;
    }

    /// <summary>
    /// Runs synchronously over every album-picture script, using empty label and writing-data
    /// values. For each result it takes Url, falls back to SmallUrl, and skips results where both
    /// are blank.
    /// </summary>
    private static List<string> DownloadUsingScripts(PluginAlbum album)
    {
        var tde = ServiceLocator.Instance.Resolve<ITagDownloaderEngine>();

        var writingData = string.Empty;
        var label = string.Empty;

        var payload = new AlbumPictureDownloadPayload(album.AlbumArtist, album.AlbumName, label,
            writingData, album.DiscogsReleaseId);
        var scripts = tde.GetAllScripts(ScriptType.ScriptTypeAlbumPicture, true);

        var picList = new List<string>();

        foreach (var script in scripts.Keys)
        {
            var res = tde.GetAlbumPictures(payload, script);

            // A script that returns null adds nothing and does not stop the remaining scripts.
            if (res == null)
            {
                continue;
            }

            foreach (var albumPictureResult in res)
            {
                if (!string.IsNullOrWhiteSpace(albumPictureResult.Url))
                {
                    picList.Add(albumPictureResult.Url);
                }
                else if (!string.IsNullOrWhiteSpace(albumPictureResult.SmallUrl))
                {
                    picList.Add(albumPictureResult.SmallUrl);
                }
            }
        }

        return picList;
    }

    /// <summary>
    /// Only selected rows are queued. The barcode, catalogue number and Discogs id are fetched one
    /// album at a time before any download starts, and each queued row is reset to Pending with its
    /// old results cleared.
    /// </summary>
    private async Task ProcessSelectedAlbums(CancellationToken ct)
    {
        _totalDownloadList.Clear();

        var alb = ServiceLocator.Instance.AlbumViewBusiness;
        foreach (var album in _vm.DisplayAlbums)
        {
            if (album.IsSelected)
            {
                var (barcode, catno) = alb.GetBarcodeAndCatNoForAlbum(album.Album);

                var discogsId =
                    await GeneralAppHelpers.GetDiscogsReleaseId(album.Album.AlbumId);
                _totalDownloadList.Add(new PluginAlbum
                {
                    AlbumArtist = album.Album.AlbumArtist,
                    AlbumName = album.Album.AlbumName,
                    Id = album.Album.AlbumId,
                    Barcode = barcode,
                    CatalogNumber = catno,
                    DiscogsReleaseId = discogsId
                });

                album.DownloadState = PictureDownloadStates.Pending;
                album.Results?.Clear();
            }
        }

        await DownloadInChunks(ct);
    }

    private async Task DownloadInChunks(CancellationToken ct)
    {
        // With 45 albums the loop takes chunks at i = 0, 20 and 40, of sizes 20, 20 and 5, and
        // `_chunkOffset` reads 0, 20 and 40 while each chunk runs.
        _chunkOffset = 0;
        for (var i = 0; i < _totalDownloadList.Count; i += 20)
        {
            var chunk = _totalDownloadList.Skip(i).Take(20).ToList();
            await DownloadChunk(chunk, ct);
            _chunkOffset += 20;
        }
    }

    private async Task DownloadChunk(List<PluginAlbum> chunk, CancellationToken ct)
    {
        var pluginEngine = ServiceLocator.Instance.HeliumDownloadPluginEngine;
        IEnumerable<Task<ImageDownloadResult>> taskQuery =
            from album in chunk
            select ProcessAlbum(pluginEngine, album, ct);

        // Materialising the query starts every ProcessAlbum call in the chunk at once.
        var downloadTasks = taskQuery.ToList();

        _downloadIterator = 1;
        while (downloadTasks.Count > 0)
        {
            // The status text is shown before each completion is awaited; with an offset of 20, an
            // iterator of 3 and 45 albums it reads 23/45.
            _vm.StatusbarText = $"{TranslationHelper.GetString("DownloadingImage")} {_downloadIterator + _chunkOffset}/{_totalDownloadList.Count}";

            // Cancellation is checked only between completions. The OperationCanceledException it
            // throws reaches PerformDownload, and the tasks still pending in the chunk are no
            // longer awaited here.
            ct.ThrowIfCancellationRequested();

            // Tasks are handled in the order they finish, not in list order; awaiting the finished
            // task rethrows its exception if it failed.
            var docProcessingTask = await Task.WhenAny(downloadTasks);
            downloadTasks.Remove(docProcessingTask);

            var result = await docProcessingTask;

            var pic = result.Results;

            var foundAlbum =
                _vm.DisplayAlbums.FirstOrDefault(x => x.Album.AlbumId == result.Id);

            if (foundAlbum != null)
            {
                // Both return paths of ProcessAlbum set Results to a List<string>, so the cast
                // holds.
                var newPics = (List<string>)pic;

                if (newPics.Count > 0)
                {
                    foundAlbum.Results = newPics;
                    foundAlbum.IsDownloaded = true;
                    foundAlbum.HasResults = foundAlbum.Results.Count > 0;
                    foundAlbum.HasNoResults = foundAlbum.Results.Count == 0;
                    foundAlbum.IsChanged = true;
                    foundAlbum.DownloadState = PictureDownloadStates.Downloaded;
                }
                else
                {
                    // An empty result marks the row Nomatch and leaves IsDownloaded as it was.
                    foundAlbum.DownloadState = PictureDownloadStates.Nomatch;
                    foundAlbum.HasResults = false;
                    foundAlbum.HasNoResults = true;
                }
            }

            _downloadIterator++;
        }
    }

    private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // Closes the drop-down button that hosts the clicked menu item.
        var sendingItem = (e.Source as RadMenuItem);
        var radDropDownButton = sendingItem.ParentOfType<RadDropDownButton>();
        if (radDropDownButton is not null)
        {
            radDropDownButton.IsOpen = false;
        }
    }

    private void MenuBase_OnItemClick(object sender, RadRoutedEventArgs e)
    {
        // Same closing behaviour for item clicks routed through the menu.
        var sendingItem = (e.Source as RadMenuItem);
        var radDropDownButton = sendingItem.ParentOfType<RadDropDownButton>();
        if (radDropDownButton is not null)
        {
            radDropDownButton.IsOpen = false;
        }
    }

    private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // Does nothing when no download is running, because `_cts` is then null.
        _cts?.Cancel();
    }

    private async Task PerformDownload()
    {
        _vm.IsDownloading = true;
        CancelButton.Visibility = Visibility.Visible;

        _cts = new CancellationTokenSource();

        // A cancellation and any other failure both hide the Cancel button and reset the download
        // state; the status bar is refreshed in every case.
        try
        {
            await ProcessSelectedAlbums(_cts.Token);
            CancelButton.Visibility = Visibility.Collapsed;
            _vm.IsDownloading = false;
        }
        catch (OperationCanceledException)
        {
            CancelButton.Visibility = Visibility.Collapsed;
            _vm.ResetDownloadState();
            _vm.IsDownloading = false;
        }
        catch (Exception)
        {
            CancelButton.Visibility = Visibility.Collapsed;
            _vm.ResetDownloadState();
            _vm.IsDownloading = false;
        }

        _vm.UpdateStatusbarText();

        // Cleared so that a later Cancel click cannot reach a finished run.
        _cts = null;
    }

    /// <summary>
    /// Replaces the list box's default wheel scrolling with a scroll of one unit per notch.
    /// </summary>
    private void Lb_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        e.Handled = true;
        var t = RadListBox.ChildrenOfType<System.Windows.Controls.ScrollViewer>().First();

        // A positive Delta means the wheel moved up, so the offset shrinks by one.
        if (e.Delta > 0)
        {
            t.ScrollToVerticalOffset(t.VerticalOffset - 1);
        }
        else
        {
            t.ScrollToVerticalOffset(t.VerticalOffset + 1);
        }
    }

    private async void DownloadRadMenuItem_Click(object sender, RoutedEventArgs e)
    {
        if (_vm == null)
        {
            return;
        }
        if (_vm.DisplayAlbums == null)
        {
            return;
        }
        // Warns the user and stops when no rows are selected, so an empty download never starts.
        if (!_vm.DisplayAlbums.Any(x => x.IsSelected))
        {
            MessageBox.Show("No albums selected");
            return;
        }
        try
        {
            // This handler is async void, so any failure is logged as a warning here instead of
            // being allowed to propagate.
            await PerformDownload();
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning("Error in DownloadRadMenuItem_Click: " + ex.Message);
        }
    }
}
