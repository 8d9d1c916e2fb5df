/*
 * Runs a two-stage album lookup across every registered track-info plugin and lists what they
 * find. InvokeDownload runs each plugin's search in turn and passes itself as the callback.
 * TrackUpdateCallback adds each hit to the view model and queues a process item; the completion
 * signal from the last plugin, or its failure, starts DownloadResults. That detail pass asks each
 * hit's own plugin for full album data, all items at once, sending the current tags as JSON, and
 * feeds each result into the view model as it finishes. The host supplies input, tags, limits and
 * UI updates through the Func and Action properties, and the search loop, the callback and the
 * detail pass share _pluginIndex, _isLastPlugin and _cts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.App.Types;
using Helium.Business.Interfaces;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using BrateRix.Abstractions.Interfaces;
using Telerik.Windows.Controls;


namespace Helium.App.UserControls;

public partial class TeDownloadUserControl : ITrackCallback {
    #region fields

    /// <summary>
    /// Hits waiting for the detail pass, each holding the list Id, the plugin's result id and the
    /// plugin index; emptied at the start of every InvokeDownload run.
    /// </summary>
    private readonly List<DownloadTrackInformationWindow.ProcessItem> _processItems = [];

    private readonly IHeliumDownloadPluginEngine _heliumDownloadPluginEngine;

    private readonly TeDownloadViewModel _vm = new();

    /// <summary>
    /// Token source for the running stage: InvokeDownload creates one for the searches, and
    /// DownloadResults replaces it for the detail pass and sets it to null when done.
    /// </summary>
    private CancellationTokenSource? _cts;

    private PluginAlbumInformation? _resp;

    /// <summary>
    /// Index of the plugin whose search is being awaited; TrackUpdateCallback reads it to record
    /// which plugin produced each hit.
    /// </summary>
    private int _pluginIndex;

    /// <summary>
    /// True only while the final plugin searches; with three plugins it is set when i is 2. Only
    /// then do completion or failure start the detail pass.
    /// </summary>
    private bool _isLastPlugin;

    private IHeliumDownloadPlugin? _downloadPlugin;

    #endregion

    #region properties

    /// <summary>
    /// Gives the current artist and album used to prefill the refine dialog; all Func properties
    /// start as null and are called directly, so the host sets them first.
    /// </summary>
    public Func<DownloadInputHelper> GetAlbumArtistFunc { get; set; } = null!;

    public Func<PluginExtraInfo> GetPluginExtraInfoFunc { get; set; } = null!;

    public Func<ObservableCollection<TagItem>> GetTagsFunc { get; set; } = null!;

    /// <summary>
    /// Limit passed to PopulateFromItem each time album data is applied.
    /// </summary>
    public Func<int> GetMaxItemsFunc { get; set; } = null!;

    public Action<PluginAlbumInformation>? UpdateUiAction { get; set; }

    public Action? RestoreDefaultDataAction { get; set; }

    public Action<PluginAlbumInformation, PluginMergeMode>? PopulateAlbumPaneAction { get; set; }

    public Action? ActivateDownloadPaneAction { get; set; }

    #endregion

    #region constructor

    public TeDownloadUserControl() {
        InitializeComponent();

        _heliumDownloadPluginEngine = ServiceLocator.Instance.HeliumDownloadPluginEngine;

        // Preselects the radio button for the global merge mode; any other value leaves all three
        // unchecked.
        switch (HeliumGlobal.Instance.PluginMergeMode) {
            case PluginMergeMode.KeepExisting: KeepRadioButton.IsChecked = true; break;
            case PluginMergeMode.Merge: MergeRadioButton.IsChecked = true; break;
            case PluginMergeMode.Overwrite: OverwriteRadioButton.IsChecked = true; break;
        }

        DataContext = _vm;
    }

    #endregion

    #region public methods

    public async Task InvokeDownloadFromUi(DownloadInputHelper input) {
        // A missing artist or album opens the input dialog instead, and a cancelled dialog
        // (GotResult false) runs no search.
        if (string.IsNullOrEmpty(input.Artist) || string.IsNullOrEmpty(input.Album)) {
            var inputHelper = DownloadInputWindow.GetDownloadInput(input);

            if (inputHelper.GotResult) {
                await InvokeDownload(inputHelper);
            }
        }
        else {
            await InvokeDownload(input);
        }
    }

    #endregion

    #region event

    /// <summary>
    /// Checks Keep, Merge, then Overwrite, and the first checked one sets the merge mode later
    /// passed to PopulateAlbumPaneAction.
    /// </summary>
    private void PluginStateRadioButton_OnChecked(object sender, RoutedEventArgs e) {
        if (KeepRadioButton.IsChecked == true) {
            _vm.PluginMergeMode = PluginMergeMode.KeepExisting;
        }
        else if (MergeRadioButton.IsChecked == true) {
            _vm.PluginMergeMode = PluginMergeMode.Merge;
        }
        else if (OverwriteRadioButton.IsChecked == true) {
            _vm.PluginMergeMode = PluginMergeMode.Overwrite;
        }
    }

    private async void RefineButtonBase_OnClick(object sender, RoutedEventArgs e) {
        // Always shows the dialog, prefilled from the host, so the user can change the search
        // terms before running it again.
        var inputHelper = DownloadInputWindow.GetDownloadInput(GetAlbumArtistFunc());

        if (inputHelper.GotResult) {
            await InvokeDownload(inputHelper);
        }
    }

    #endregion

    private async Task InvokeDownload(DownloadInputHelper input) {
        try {
            // With no plugins the method returns before anything is cleared, so earlier results
            // stay on screen.
            if (_heliumDownloadPluginEngine.AllTrackInfoPlugins.Count == 0)
                return;

            _vm.DownloadInputHelper = input;

            // Emptied so the detail pass only fetches hits from this run.
            _processItems.Clear();

            _vm.ClearDownloadData();

            _cts = new CancellationTokenSource();

            ActivateDownloadPaneAction?.Invoke();

            // Serialized once and given unchanged to every plugin.
            string extraDataJson = JsonSerializer.Serialize(GetPluginExtraInfoFunc());

            // Each search is awaited before the next starts, so the shared index and last-plugin
            // flag describe the plugin being awaited when its callbacks arrive.
            for (int i = 0; i < _heliumDownloadPluginEngine.AllTrackInfoPlugins.Count; i++) {
                _isLastPlugin = (i == _heliumDownloadPluginEngine.AllTrackInfoPlugins.Count - 1);
                _pluginIndex = i;
                _downloadPlugin = _heliumDownloadPluginEngine.AllTrackInfoPlugins[i];

                try {
                    // Errors from any plugin but the last are swallowed and the loop moves on.
                    await _downloadPlugin.DownloadTrackinfo(input.Artist, input.Album, extraDataJson, _cts.Token, this);
                }
                catch (Exception) {
                    // A failed last plugin sends no completion signal, so the detail pass starts here.
                    if (_isLastPlugin) {
                        await DownloadResults();
                    }
                }
            }
        }
        catch (Exception) {
        }
    }

    public async void TrackUpdateCallback(PluginTrackSearchResult data) {
        // A result with IsCompleted set is the end-of-search signal and carries no hit.
        if (!data.IsCompleted) {
            // Id is the list count before the add, so the first hit is 0, the next 1; this Id ties
            // the list row, the process item and the fetched album data together.
            var item = new PluginTrackSearchResultUi {
                DownloadItemState = DownloadItemStates.None,
                Result = data,
                Id = _vm.AlbumResults.Count,
                PluginIndex = _pluginIndex,
                PluginName = _heliumDownloadPluginEngine.AllTrackInfoPlugins[_pluginIndex].PluginName
            };

            // Invoke runs synchronously on the UI thread, so the row exists before its process
            // item is queued.
            GeneralAppHelpers.CurrentDispatcher.Invoke(() => {
                _vm.AlbumResults.Add(item);
                _vm.UpdateFilteredResults();
            });

            _processItems.Add(new DownloadTrackInformationWindow.ProcessItem {
                Id = item.Id,
                Url = item.Result.Id,
                PluginIndex = _pluginIndex
            });
        }
        else {
            // Completion from earlier plugins is ignored; only the last one starts the detail
            // pass.
            if (_isLastPlugin) {
                await DownloadResults();
            }
        }
    }

    private async Task DownloadResults() {
        // A new source replaces the search one; if it is cancelled, DownloadInformationAsync
        // throws OperationCanceledException and the download items are reset.
        _cts = new CancellationTokenSource();

        try {
            await DownloadInformationAsync(_cts.Token);
        }
        catch (OperationCanceledException) {
            _vm.ResetDownloadItems();
        }
        catch (Exception) {
        }

        _cts = null;
    }

    private async Task DownloadInformationAsync(CancellationToken ct) {
        // ToList starts every ProcessItem task at once, so all hits are fetched concurrently.
        var downloadTasks = _processItems
            .Select(item => ProcessItem(item, ct, item.PluginIndex))
            .ToList();

        int maxItems = GetMaxItemsFunc();

        // Results are handled in the order they finish, and cancellation is checked before each
        // wait.
        while (downloadTasks.Count > 0) {
            ct.ThrowIfCancellationRequested();

            var finished = await Task.WhenAny(downloadTasks);
            downloadTasks.Remove(finished);

            var item = await finished;

            if (item == null) {
                continue;
            }

            _vm.PopulateFromItem(item, maxItems);

            // If the finished item is the selected row, reselect it and push its new data to the
            // host.
            GeneralAppHelpers.CurrentDispatcher.Invoke(() => {
                if (ResultsLb.SelectedItem != null) {
                    var current = (PluginTrackSearchResultUi)ResultsLb.SelectedItem;
                    if (current.Id == item.Id) {
                        _vm.SelectResultItemById(current.Id);
                        UpdateUiAction?.Invoke(_vm.AlbumInfo);
                    }
                }
            });
        }
    }

    private async Task<PluginAlbumInformation> ProcessItem(DownloadTrackInformationWindow.ProcessItem item,
        CancellationToken ct, int pluginIndex) {
        // The list row is found by the Id given in TrackUpdateCallback.
        var result = _vm.AlbumResults.FirstOrDefault(x => x.Id == item.Id);

        var trackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
        var imFile = AudioFileFactory.GetInstance(false);
        var payload = new List<PluginTrackPayload>();
        var items = GetTagsFunc?.Invoke();

        foreach (var trackItem in items) {
            // Tags whose file no longer exists are left out of the payload.
            if (File.Exists(trackItem.Filename)) {
                imFile.LoadFile(trackItem.Filename, false);

                Dictionary<PluginExternalIds, string> dic = new();

                // Tracks with a database id take external ids from the database; others read them
                // from the tags just loaded into imFile.
                if (trackItem.DatabaseId > 0) {
                    dic = trackViewBusiness.ExternalIdsForTrack(trackItem.DatabaseId);
                }
                else {
                    dic = new Dictionary<PluginExternalIds, string> {
                        { PluginExternalIds.AcoustId, imFile.AcoustId },
                        { PluginExternalIds.MusicBrainzAlbumId, imFile.MusicBrainzAlbumId },
                        { PluginExternalIds.MusicBrainzTrackId, imFile.MusicBrainzRecordingId },
                        { PluginExternalIds.MusicBrainzArtistId, imFile.MusicBrainzArtistId }
                    };
                }

                payload.Add(new PluginTrackPayload {
                    Title = trackItem.Title,
                    Artist = trackItem.Artist,
                    Duration = (int)trackItem.TrackLength.TotalSeconds,
                    TrackNumber = trackItem.CurrentTrack,
                    CatalogNumber = trackItem.CatalogNumber,
                    ReleaseType = (int)trackItem.ReleaseType,
                    Subtitle = trackItem.Subtitle,
                    Remix = trackItem.Remix,
                    ExternalIds = dic,
                    DiscNumber = trackItem.CurrentCd
                });
            }
        }

        string payloadJson = JsonSerializer.Serialize(payload);

        // Marks the row busy so the selection handler will not fetch it a second time.
        result.DownloadItemState = DownloadItemStates.Downloading;

        try {
            // The plugin comes from the item's own index, since the search loop has already moved
            // on.
            _downloadPlugin = _heliumDownloadPluginEngine.AllTrackInfoPlugins[item.PluginIndex];
            var resp = await _downloadPlugin.DownloadTrackResult(item.Url, payloadJson, ct);

            if (resp != null) {
                resp.Id = item.Id;
            }

            return resp;
        }
        catch (Exception) {
            // An empty object, not null, so DownloadInformationAsync still applies it to the view
            // model.
            return new PluginAlbumInformation();
        }
    }

    private async void ResultsLb_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
        if (ResultsLb == null || ResultsLb.SelectedItem == null) {
            return;
        }

        var item = (PluginTrackSearchResultUi)ResultsLb.SelectedItem;

        if (item == null) {
            return;
        }

        // The default row brings back the host's original data instead of plugin data.
        if (item.IsDefault) {
            RestoreDefaultDataAction?.Invoke();
            return;
        }

        // A row still being fetched is ignored; the detail pass updates the UI if it is still
        // selected when the data arrives.
        if (item.DownloadItemState == DownloadItemStates.Downloading) {
            e.Handled = true;

            return;
        }

        // Without stored data the plugin is asked directly, with no payload and no cancellation;
        // an error or a null reply leaves the UI as it was.
        if (item.AlbumInformation == null) {
            _downloadPlugin = _heliumDownloadPluginEngine.AllTrackInfoPlugins[item.PluginIndex];

            if (_downloadPlugin == null) {
                return;
            }

            try {
                _resp = await _downloadPlugin.DownloadTrackResult(item.Result.Id, string.Empty, CancellationToken.None);
            }
            catch (Exception) {
                return;
            }

            if (_resp == null) {
                return;
            }

            _resp.Id = item.Id;

            int maxItems = GetMaxItemsFunc();

            _vm.PopulateFromItem(_resp, maxItems);

            _vm.AlbumInfo = _resp;
        }
        else {
            _vm.AlbumInfo = item.AlbumInformation;
        }

        // Ensures the host callbacks never receive null.
        if (_vm.AlbumInfo == null) {
            _vm.AlbumInfo = new PluginAlbumInformation();
        }
            
        // The album pane receives the data together with the chosen merge mode, then the rest of
        // the UI is updated.
        PopulateAlbumPaneAction?.Invoke(_vm.AlbumInfo, _vm.PluginMergeMode);

        UpdateUiAction?.Invoke(_vm.AlbumInfo);
    }

    private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
        _vm.ToggleDetailsExpanded();
    }
}
