using System.Windows;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.Downloading;
using Helium.Downloading.Discogs;
using Helium.Downloading.MusicBrainz;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Interfaces;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagDownloader;

/// <summary>
/// The results step of the tag download wizards (tag downloader, CD ripper download, Discogs ids from tags):
/// searches the source (Discogs, MusicBrainz or a downloader script) with the input page's payload, lists the
/// releases found and hands on the chosen one (SelectedId), downloaded ahead (PredownloadSelectedAlbum) when
/// its CD count is needed.
/// </summary>
public partial class TagDownloaderSelectResultUserControl : ITagDownloaderPage
{
    private TagDownloaderSource _source;
    private string _downloaderFile;
    private int _compareAlbumId = -1;
    private List<PluginTrackSearchResult> _results = new();

    public TagDownloaderSelectResultUserControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The user chose a result (double click); the host moves on.
    /// </summary>
    public Action GoNextAction { get; set; }

    /// <summary>
    /// The selection changed; the host updates its buttons.
    /// </summary>
    public Action UpdateUiAction { get; set; }

    /// <summary>
    /// The tag editor rows the download is for (CD ripper download), or null.
    /// </summary>
    public TagEditorVm OriginalSource { get; private set; }

    public bool PreviewShown { get; set; }

    /// <summary>
    /// The chosen release as downloaded by PredownloadSelectedAlbum; empty until then.
    /// </summary>
    public PluginAlbumInformation SelectedAlbum { get; private set; } = new();

    public string SelectedId => (ResultsGrid.SelectedItem as PluginTrackSearchResult)?.Id;

    public bool HasExactMatch => _results.Any(x => x.Exact);

    /// <summary>
    /// One result needs no choosing.
    /// </summary>
    public bool ShouldSkipPage => _results.Count == 1;

    public void Init(TagDownloaderSource source, string downloaderFile, TagEditorVm originalSource = null)
    {
        UpdateSource(source, downloaderFile);
        OriginalSource = originalSource;
    }

    public void UpdateSource(TagDownloaderSource source, string downloaderFile)
    {
        _source = source;
        _downloaderFile = downloaderFile;
    }

    /// <summary>
    /// Results are compared with this library album: one of its title and album artist is marked exact.
    /// </summary>
    public void SetCompareMode(int albumId)
    {
        _compareAlbumId = albumId;
    }

    public bool CanGoNext() => !string.IsNullOrEmpty(SelectedId);

    /// <summary>
    /// The input step lies behind this one.
    /// </summary>
    public bool CanGoBack() => true;

    public bool HasMoreThanOneResult() => _results.Count > 1;

    /// <summary>
    /// Searches the source; an exact match (else the first result) is selected, and a sole result is downloaded
    /// ahead so its CD count is known. downloaderFile replaces the script file when not empty.
    /// </summary>
    public async Task PerformSearch(TrackDownloadPayload payload, bool simpleSearch = false, string downloaderFile = null)
    {
        if (!string.IsNullOrEmpty(downloaderFile)) _downloaderFile = downloaderFile;
        SelectedAlbum = new PluginAlbumInformation();
        List<PluginTrackSearchResult> results;
        try
        {
            results = _source switch
            {
                TagDownloaderSource.Discogs => await DownloadFromDiscogs(payload, HeliumGlobal.Instance.DiscogsFilter, simpleSearch),
                TagDownloaderSource.MusicBrainz => await MusicBrainzAlbumService.GetTrackInformationSearch(payload),
                _ => await Task.Run(() =>
                    ServiceLocator.Instance.Resolve<ITagDownloaderEngine>().GetAlbumResults(payload, _downloaderFile))
            };
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning($"Search failed, src:{_source}, m: {ex.Message}");
            results = null;
        }
        UpdateViewModel(results ?? new List<PluginTrackSearchResult>());
        if (ShouldSkipPage) await PredownloadSelectedAlbum();
    }

    public static async Task<List<PluginTrackSearchResult>> DownloadFromDiscogs(TrackDownloadPayload payload,
        IEnumerable<string> filter, bool simpleSearch)
    {
        var service = new DiscogsAlbumService(ServiceLocator.Instance.Log);
        return await service.SearchByTrackInformationAllPages(payload, filter, simpleSearch);
    }

    /// <summary>
    /// Shows these results (already searched elsewhere) and selects an exact match, else the first.
    /// </summary>
    public void UpdateViewModel(List<PluginTrackSearchResult> results)
    {
        _results = results ?? new List<PluginTrackSearchResult>();
        var album = _compareAlbumId > 0 ? ServiceLocator.Instance.AlbumCache.GetById(_compareAlbumId) : null;
        if (album != null)
        {
            foreach (var result in _results)
            {
                result.Exact |= string.Equals(result.Album ?? result.Title, album.AlbumName, StringComparison.CurrentCultureIgnoreCase) &&
                                string.Equals(result.Artist, album.AlbumArtist, StringComparison.CurrentCultureIgnoreCase);
            }
        }
        ResultsGrid.ItemsSource = _results;
        ResultsGrid.SelectedItem = _results.FirstOrDefault(x => x.Exact) ?? _results.FirstOrDefault();
    }

    public void ShowResultGrid()
    {
        ResultsGrid.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Discogs' own columns (format, label, catalogue number, country) are hidden where they say nothing.
    /// </summary>
    public void HideDiscogsColumns()
    {
        FormatColumn.IsVisible = false;
        LabelColumn.IsVisible = false;
        CatalogNumberColumn.IsVisible = false;
        CountryColumn.IsVisible = false;
    }

    /// <summary>
    /// Downloads the selected release (all CDs) into SelectedAlbum.
    /// </summary>
    public async Task PredownloadSelectedAlbum(bool skipArtistAndLabel = false)
    {
        var id = SelectedId;
        if (string.IsNullOrEmpty(id)) return;
        var pluginHelpers = ServiceLocator.Instance.Resolve<IPluginHelpers>();
        try
        {
            var album = _source switch
            {
                TagDownloaderSource.Discogs => await new DiscogsTrackService().GetAlbumWithTrackInformation(id,
                    CancellationToken.None, pluginHelpers, HeliumGlobal.Instance, skipArtistAndLabel, -1),
                TagDownloaderSource.MusicBrainz => await MusicBrainzTrackService.GetAlbumWithTrackInformation(id, -1,
                    pluginHelpers, CancellationToken.None),
                _ => await Task.Run(() =>
                    ServiceLocator.Instance.Resolve<ITagDownloaderEngine>().GetPluginAlbumInformation(id, -1, _downloaderFile))
            };
            if (album == null) return;
            album.ResourceUrl = id;
            album.UpdateTotalCDs();
            SelectedAlbum = album;
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning($"Unable to download data for {id}, src:{_source}, m: {ex.Message}");
        }
    }

    /// <summary>
    /// Whether the user must pick a CD: the downloaded release has more CDs and more tracks than the files.
    /// </summary>
    public (bool select, int totalCds) ShouldSelectCd(int trackCount)
    {
        var album = SelectedAlbum;
        var select = album?.TrackList != null && album.TotalCDs > 1 && trackCount < album.TrackList.Count;
        return (select, album?.TotalCDs ?? 0);
    }

    /// <summary>
    /// Opens the selected release's page online.
    /// </summary>
    public void PreviewSelected()
    {
        var result = ResultsGrid.SelectedItem as PluginTrackSearchResult;
        if (string.IsNullOrEmpty(result?.ResourceUrl)) return;
        GeneralAppHelpers.OpenUrl(result.ResourceUrl);
        PreviewShown = true;
    }

    private void ResultsGrid_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        UpdateUiAction?.Invoke();
    }

    private void ResultsGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (CanGoNext()) GoNextAction?.Invoke();
    }
}
