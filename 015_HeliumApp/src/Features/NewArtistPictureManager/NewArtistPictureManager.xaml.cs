/*
 * Dialog for choosing artists and downloading candidate pictures for each selected one. On load it
 * restores the saved window layout, fills the artist picker sorted by name, and only then binds
 * the view model. A download run collects the selected display artists into a shared list and
 * processes them in groups of 20, each group at once, updating the status line and each artist's
 * entry as its task finishes. Each artist may go through picture scripts, the download plugins, or
 * both, depending on the global picture mode. The token source for the run is kept in a field so
 * the cancel button can signal it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Features.TagDownloader;
using Helium.App.Helpers;
using Helium.Models;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.Downloading;
using BrateRix.Abstractions.Entities;
using Telerik.Windows;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;

namespace Helium.App.Features.NewArtistPictureManager;

public partial class NewArtistPictureManager : ImBaseWindow
{
    /// <summary>
    /// Set through the object initializer in ShowArtistPictureManager; Loaded sorts it, so it must
    /// be non-null before the window loads.
    /// </summary>
    private List<HeliumArtist> SourceArtists { get; init; }

    /// <summary>
    /// Rebuilt at the start of each run; DownloadChunk reads its Count as the total shown in the
    /// status text.
    /// </summary>
    private readonly List<PluginArtist> _totalDownloadList = [];
    
    /// <summary>
    /// With _downloadIterator this gives the position shown in the status text; for example, the
    /// third task of the second chunk shows 20 + 3 = 23.
    /// </summary>
    private int _chunkOffset = 0;
    private int _downloadIterator = 0;
    /// <summary>
    /// Only non-null while a run is in progress, so a cancel click outside a run does nothing.
    /// </summary>
    private CancellationTokenSource _cts;
    private readonly NewArtistPictureManagerViewModel _vm = new();

    public NewArtistPictureManager()
    {
        InitializeComponent();
        AutomationManager.AutomationMode = AutomationMode.Disabled;

        Owner = Application.Current.MainWindow;
        PictureFilterUserControl.FilterChanged += () => { _vm.PictureFilter = PictureFilterUserControl.PictureFilter; };
    }

    /// <summary>
    /// The third argument is true only when artists is non-null and has at least one item.
    /// </summary>
    public async Task SetModeAsync(MiniMeModes mode, IEnumerable<HeliumArtist> artists)
    {
        MiniMe.SetMode(mode, false, artists != null && artists.Any(), false);
        await _vm.AssignSelectedArtistsAsync(artists);
    }

    /// <summary>
    /// The list is copied before the window opens, and ShowDialog blocks until the user closes it.
    /// </summary>
    public static void ShowArtistPictureManager(IEnumerable<HeliumArtist> artists)
    {
        var window = new NewArtistPictureManager
        {
            SourceArtists = artists.ToList()
        };
        var _ = window.ShowDialog();
    }

    private void MiniMe_SelectionChanged(NodeType nodeType)
    {
        _vm.UpdateArtists(MiniMe.ViewModel.Artists.ToList(), nodeType);
    }

    /// <summary>
    /// The mode is set before DataContext is assigned, so the bindings attach to a view model that
    /// already holds the artists.
    /// </summary>
    private async void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        await SetModeAsync(MiniMeModes.Artists, SourceArtists.OrderBy(x => x.ArtistName));
        DataContext = _vm;
    }

    /// <summary>
    /// Saves under the type name, the same key that Loaded uses to restore.
    /// </summary>
    private void ImBaseWindow_Closed(object sender, WindowClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    /// <summary>
    /// Closes the drop-down button that holds the clicked menu item.
    /// </summary>
    private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        var dd = (e.Source as RadMenuItem).ParentOfType<RadDropDownButton>();
        if (dd != null)
        {
            dd.IsOpen = false;
        }
    }

    private void MenuBase_OnItemClick(object sender, RadRoutedEventArgs e)
    {
        var dd = (e.Source as RadMenuItem).ParentOfType<RadDropDownButton>();
        if (dd != null)
        {
            dd.IsOpen = false;
        }
    }

    private void RadListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Mode 0 runs the scripts and then the plugins, with the script URLs first. Mode 2 runs only
    /// the scripts. Any other mode runs only the plugins, starting from an empty list.
    /// </summary>
    private async Task<ImageDownloadResult> ProcessArtist(IHeliumDownloadPluginEngine pe, PluginArtist artist, CancellationToken ct)
    {
        var result = new ImageDownloadResult
        {
            Results = []
        };

        if (HeliumGlobal.Instance.PictureDownloadMode == 0 || HeliumGlobal.Instance.PictureDownloadMode == 2)
        {
            var results = DownloadUsingScripts(artist);
            result.Results = results;
            result.Id = artist.Id;
        }

        if (HeliumGlobal.Instance.PictureDownloadMode == 2)
        {
            return result;
        }

        //Get the display artist
        var tmpArtist = _vm.DisplayArtists.FirstOrDefault(x => x.Artist.ArtistId == artist.Id);
        if (tmpArtist != null)
        {
            // Set only on the plugin path; the script path sets its own state in
            // DownloadUsingScripts.
            tmpArtist.DownloadState = PictureDownloadStates.Downloading;
        }

        var apCount = pe.AllArtistPicturePlugins.Count;
        var tmpResults = await pe.DownloadArtistPictureWithAllPlugins(artist, ct, apCount);

        // Both return paths put a List<string> in Results, and DownloadChunk's cast depends on
        // that.
        var tmpResult = new List<string>(result.Results);
        tmpResult.AddRange(tmpResults);
        result.Results = tmpResult;
        result.Id = artist.Id;
        return result;
    }

    /// <summary>
    /// Runs every artist-picture script one after another for one artist. For each picture it takes
    /// Url, falls back to SmallUrl, and skips the picture if both are blank. It updates the display
    /// entry right away; in mode 0, DownloadChunk later replaces that entry's results with the
    /// combined list.
    /// </summary>
    private List<string> DownloadUsingScripts(PluginArtist artist)
    {
        var tde = ServiceLocator.Instance.Resolve<ITagDownloaderEngine>();
        var payload = new ArtistPictureDownloadPayload(artist.Name, artist.DiscogsArtistId);
        var scripts = tde
            .GetAllScripts(ScriptType.ScriptTypeArtistPicture, true);
        var totalPictures = new List<string>();
        
        foreach (var key in scripts.Keys)
        {
            var pictures = tde.GetArtistPictures(payload, key);
            if (pictures != null)
            {
                foreach (var picture in pictures)
                {
                    if (!string.IsNullOrWhiteSpace(picture.Url))
                    {
                        totalPictures.Add(picture.Url);
                    }
                    else if (!string.IsNullOrWhiteSpace(picture.SmallUrl))
                    {
                        totalPictures.Add(picture.SmallUrl);
                    }
                }
            }
        }

        var tmpArtist = _vm.DisplayArtists.FirstOrDefault(x => x.Artist.ArtistId == artist.Id);
        if (tmpArtist != null)
        {
            if (totalPictures.Count > 0)
            {
                tmpArtist.Results = totalPictures;
                tmpArtist.IsDownloaded = true;
                tmpArtist.HasResults = tmpArtist.Results.Count > 0;
                tmpArtist.HasNoResults = tmpArtist.Results.Count == 0;
                tmpArtist.IsChanged = true;
                tmpArtist.DownloadState = PictureDownloadStates.Downloaded;
            }
            else
            {
                tmpArtist.DownloadState = PictureDownloadStates.Nomatch;
                tmpArtist.HasResults = false;
                tmpArtist.HasNoResults = true;
            }
        }
        return totalPictures;
    }

    /// <summary>
    /// Only selected entries are queued; each is marked Pending and its old results are cleared, so
    /// earlier images don't stay visible during the new run.
    /// </summary>
    private async Task ProcessSelectedArtists(CancellationToken ct)
    {
        _totalDownloadList.Clear();

        foreach (var container in _vm.DisplayArtists)
        {
            if (container.IsSelected)
            {
                _totalDownloadList.Add(new PluginArtist
                {
                    Name = container.Artist.ArtistName, Id = container.Artist.ArtistId,
                    DiscogsArtistId = container.Artist.ArtistIdSearch
                });
                container.DownloadState = PictureDownloadStates.Pending;
                container.Results?.Clear();
            }
        }

        await DownloadInChunks(ct);
    }

    private async Task DownloadInChunks(CancellationToken ct)
    {
        _chunkOffset = 0;

        // Chunks run one after another. For 45 artists this gives items 0–19, 20–39 and 40–44,
        // with offsets 0, 20 and 40.
        for (var i = 0; i < _totalDownloadList.Count; i += 20)
        {
            var tmpTotalList = _totalDownloadList
                .Skip(i)
                .Take(20)
                .ToList();
            await DownloadChunk(tmpTotalList, ct);

            _chunkOffset += 20;
        }
    }

    private async Task DownloadChunk(List<PluginArtist> chunk, CancellationToken ct)
    {
        var pe = ServiceLocator.Instance.HeliumDownloadPluginEngine;

        // Select is lazy; the ToList below starts every artist task of the chunk at the same time.
        var downloadMethods = chunk.Select(async artist =>
        {
            var results = await ProcessArtist(pe, artist, ct);
            return results;
        });
        var downloadTasks = downloadMethods.ToList();

        // Resets at each chunk so the shown position is the chunk offset plus the count within the
        // chunk.
        _downloadIterator = 1;

        while (downloadTasks.Count > 0)
        {
            StatusTb.Text = $"{TranslationHelper.GetString("DownloadingImage", StringCasing.Normal)} {_downloadIterator + _chunkOffset}/{_totalDownloadList.Count}";
            // Cancellation is checked only between completions; tasks already running get the same
            // token through ProcessArtist.
            ct.ThrowIfCancellationRequested();
            var completedTask = await Task.WhenAny(downloadTasks);
            downloadTasks.Remove(completedTask);

            // The task has already finished; awaiting it yields its result or rethrows its
            // exception, which PerformDownload catches.
            var result = await completedTask;
            var tmpArtist = _vm.DisplayArtists.FirstOrDefault(x => x.Artist.ArtistId == result.Id);
            if (tmpArtist != null)
            {
                var list = (List<string>)result.Results;
                if (list.Count > 0)
                {
                    tmpArtist.Results = list;
                    tmpArtist.IsDownloaded = true;
                    tmpArtist.HasResults = tmpArtist.Results.Count > 0;
                    tmpArtist.HasNoResults = tmpArtist.Results.Count == 0;
                    tmpArtist.IsChanged = true;
                    tmpArtist.DownloadState = PictureDownloadStates.Downloaded;
                }
                else
                {
                    tmpArtist.DownloadState = PictureDownloadStates.Nomatch;
                    tmpArtist.HasResults = false;
                    tmpArtist.HasNoResults = true;
                }
            }

            _downloadIterator++;
        }
    }

    /// <summary>
    /// Any failure or cancellation ends the whole run, hides the cancel button and resets the
    /// per-artist download state. A normal finish keeps the results. The OperationCanceledException
    /// catch must come before the general one.
    /// </summary>
    private async Task PerformDownload()
    {
        _vm.IsDownloading = true;
        CancelButton.Visibility = Visibility.Visible;
        _cts = new CancellationTokenSource();

        try
        {
            await ProcessSelectedArtists(_cts.Token);
            StatusTb.Text = string.Empty;
            CancelButton.Visibility = Visibility.Collapsed;
            _vm.IsDownloading = false;
        }
        catch (OperationCanceledException)
        {
            StatusTb.Text = string.Empty;
            CancelButton.Visibility = Visibility.Collapsed;
            _vm.ResetDownloadState();
            _vm.IsDownloading = false;
        }
        catch (Exception)
        {
            StatusTb.Text = "Downloads failed";
            CancelButton.Visibility = Visibility.Collapsed;
            _vm.ResetDownloadState();
            _vm.IsDownloading = false;
        }

        _cts = null;
    }

    private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        _cts?.Cancel();
    }

    private void Lb_OnPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
        e.Handled = true;
        // Handles the wheel itself and moves the list's scroll viewer by one offset unit per event
        // in the wheel's direction, whatever the size of the delta.
        var sV = RadListBox.ChildrenOfType<ScrollViewer>().First();
        if (e.Delta > 0)
        {
            sV.ScrollToVerticalOffset(sV.VerticalOffset - 1);
        }
        else
        {
            sV.ScrollToVerticalOffset(sV.VerticalOffset + 1);
        }
    }

    /// <summary>
    /// Requires at least one selected artist; otherwise it shows a message and starts no run.
    /// </summary>
    private async void DownloadRadMenuItem_Click(object sender, RoutedEventArgs e)
    {
        if (_vm?.DisplayArtists == null)
        {
            return;
        }

        if (!_vm.DisplayArtists.Any(x => x.IsSelected == true))
        {
            MessageBox.Show("No artists selected");
            return;
        }

        await PerformDownload();
    }
}
