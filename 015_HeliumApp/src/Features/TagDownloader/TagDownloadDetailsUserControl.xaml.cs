using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.UserControls.EmbeddedArtistEdit;
using Helium.App.UserControls.EmbeddedTagEditor;
using Helium.Downloading.Discogs;
using Helium.Downloading.MusicBrainz;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Helpers;
using BrateRix.Abstractions.Interfaces;

// ReSharper disable InconsistentNaming  - we want to keep the same interface as the plugin engine
namespace Helium.App.Features.TagDownloader;

public partial class TagDownloadDetailsUserControl : ITagDownloaderPage
{
    public bool PreviewShown { get; set; }

    private ITagDownloaderEngine TagDownloaderEngine { get; init; }
    private TagDownloaderSource Source { get; set; }
    private string DownloaderFile { get; set; }
    /// <summary>
    /// Action to close the window this control is in
    /// </summary>
    public Action CloseWindowAction { get; set; }
    /// <summary>
    /// Action to set busy indicator
    /// </summary>
    public Action<bool> SetBusyAction { get; set; }
    /// <summary>
    /// Flag to determine if we are in cd rip mode
    /// </summary>
    private bool CdRipMode { get; set; }

    public TagDownloadDetailsUserControl()
    {
        InitializeComponent();
        TracksMenuItem.OnSelected = ArtistsMenuItem.OnSelected = LabelsMenuItem.OnSelected = TabControlTabChanged;
        TagDownloaderEngine = ServiceLocator.Instance.Resolve<ITagDownloaderEngine>();
    }

    /// <summary>
    /// Initializes the control with the given files and settings
    /// </summary>
    /// <param name="files">List of files </param>
    /// <param name="source">Source of data downloaded</param>
    /// <param name="downloaderFile">Path to the downloader engine file used</param>
    public void Init(IMFileList files,TagDownloaderSource source,string downloaderFile)
    {
        EmbeddedTrackEditorUserControl.Init(files);
        EmbeddedTrackEditorUserControl.SimpleMode();

        EmbeddedArtistEditUserControl.Init(files);

        EmbeddedEditLabeUserControl.Init();

        Source = source;
        DownloaderFile = downloaderFile;
    }

    /// <summary>
    /// Updates the source and downloader file without resetting the track list.
    /// Used when re-downloading with a different source.
    /// </summary>
    public void UpdateSource(TagDownloaderSource source, string downloaderFile)
    {
        Source = source;
        DownloaderFile = downloaderFile;
    }

    /// <summary>
    /// Initializes the control from tags in our ui (cd-rip flow)
    /// </summary>
    public void InitFromTags(ObservableCollection<TagItem> tags,TagDownloaderSource source,string downloaderFile, int selectedRows, int rowOffset)
    {
        CdRipMode = true;
        EmbeddedTrackEditorUserControl.InitFromTags();
        EmbeddedTrackEditorUserControl.SimpleMode();

        // Show diff button only in CD rip mode
        EmbeddedTrackEditorUserControl.ShowDiffButton.Visibility = System.Windows.Visibility.Visible;

        // Set the compare source and show diff action
        EmbeddedTrackEditorUserControl.ShowDiffAction = () => {
            // While the preview is shown the diff window is not opened.
            if (PreviewShown)
            {
                return;
            }
            TdDiffWindow.ShowDiffs(
                tags.ToList(),
                EmbeddedTrackEditorUserControl.TrackListControl.ViewModel.Tags.ToList(),
                selectedRows,
                rowOffset
            );
        };

        // Set up continuous comparison - columns will highlight as you type
        var trackList = EmbeddedTrackEditorUserControl.TrackListControl;
        trackList.SetCompareSource((item, propertyName) => {
            var currentTags = trackList.ViewModel.Tags;

            // Skip comparison if track counts don't match
            if (tags.Count != currentTags.Count && currentTags.Count != selectedRows)
            {
                return false;
            }

            var currentIndex = currentTags.IndexOf(item);
            // Edited rows map onto the original tags shifted by rowOffset, e.g. row 0 with offset
            // 4 is compared against tags[4].
            var compareIndex = currentIndex + rowOffset;

            // An item missing from the list or an offset running past either end counts as
            // unchanged rather than throwing.
            if (currentIndex < 0 || compareIndex >= tags.Count || compareIndex < 0)
            {
                return false;
            }

            var compareTag = tags[compareIndex];
            return TdDiffWindow.CellDiffers(item, compareTag, propertyName);
        });

        // For cd-rip, use the download view mode with all columns enabled.
        EmbeddedTrackEditorUserControl.TrackListControl.SetViewMode(TracklistViewMode.Download);
        EmbeddedTrackEditorUserControl.TrackListControl.EnableAllColumns();

        Source = source;
        DownloaderFile = downloaderFile;
    }

    /// <summary>
    /// Internal method for downloading data from the source
    /// </summary>
    private async Task<PluginAlbumInformation> InternalDownloadData(string id,int selectedCd,bool skipArtistAndLabel)
    {
        // Stays null for a source value the switch does not handle, so the caller treats it like a
        // failed download.
        PluginAlbumInformation res = null;
        try
        {
            switch (Source)
            {
                case TagDownloaderSource.Discogs:
                    res = await DownloadDetailsDiscogs(id,selectedCd,skipArtistAndLabel);
                    break;
                case TagDownloaderSource.MusicBrainz:
                    res = await DownloadDetailsMusicBrainz(id,selectedCd);
                    break;
                case TagDownloaderSource.External:
                    // Plugin results arrive synchronously and only carry image urls, so the images
                    // are fetched afterwards.
                    res = TagDownloaderEngine.GetPluginAlbumInformation(id,selectedCd,DownloaderFile);
                    await PostProcessExternalResult(res);
                    break;
            }

            return res;
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning($"Unable to download data for {id}, src:{Source}, m: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Populates the control with the given data
    /// </summary>
    /// <param name="id">Id / url to be resolved as the source</param>
    /// <param name="selectedCd">Cd to use, -1 for search mode</param>
    /// <param name="skipArtistAndLabel">Skip fetching artist and label info (faster)</param>
    /// <param name="predownloadedAlbum">Album information that was already downloaded (for search mode)</param>
    public async Task DownloadDetails(string id, int selectedCd, bool skipArtistAndLabel, PluginAlbumInformation predownloadedAlbum)
    {
        PluginAlbumInformation res;
        // A predownloaded album is reused only in search mode (-1) and only when its ResourceUrl
        // is the requested id; any other combination downloads again. predownloadedAlbum must not
        // be null here.
        if (id.Equals(predownloadedAlbum.ResourceUrl) && selectedCd == -1)
        {
            res = predownloadedAlbum;
        }
        else
        {
            res = await InternalDownloadData(id, selectedCd, skipArtistAndLabel);
        }

        if (res == null)
        {
            return;
        }

        // The download may finish after the control was unloaded; touching the embedded editors
        // then is skipped.
        if (!IsLoaded)
        {
            return;
        }

        // Cd-rip mode hides all tabs, so only the track editor is reachable and artist and label
        // are never populated below.
        if (CdRipMode)
        {
            TabsContainer.Visibility = System.Windows.Visibility.Collapsed;
            ArtistsMenuItem.Visibility = System.Windows.Visibility.Collapsed;
            LabelsMenuItem.Visibility = System.Windows.Visibility.Collapsed;
        }
        else
        {
            TabsContainer.Visibility = Visibility.Visible;
            // A tab is offered only when the source returned data for it.
            ArtistsMenuItem.Visibility = res.ArtistInformation != null ? Visibility.Visible : Visibility.Collapsed;
            LabelsMenuItem.Visibility = res.LabelInformation != null ? Visibility.Visible : Visibility.Collapsed;
        }

        // Set the downloaded data on the track editor
        await EmbeddedTrackEditorUserControl.SetDownloadedData(res, CdRipMode);

        // Setup artist information (only when not autorip)
        if (!CdRipMode && res.ArtistInformation != null)
        {
            // Get existing artist or create new one from plugin data
            var existingArtist = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByNameFromCache(res.ArtistInformation.Name ?? res.Artist);

            // Use the new SetFromDownloadData method to populate everything including images
            await EmbeddedArtistEditUserControl.SetFromDownloadDataAsync(existingArtist, res.ArtistInformation);
        }

        // Setup record label information (only when not autorip)
        if (!CdRipMode && res.LabelInformation != null)
        {
            // A label missing from the library is represented by id -1 so Populate starts an empty
            // record.
            var labelViewBusiness = ServiceLocator.Instance.LabelViewBusiness;
            var existingLabel = await labelViewBusiness.GetSpecificLabel(await labelViewBusiness.GetLabelIdByNameAsync(res.LabelInformation.Name)) ?? new HeliumLabel() { LabelId = -1 };
            await EmbeddedEditLabeUserControl.Populate(existingLabel.LabelId);

            // Set the downloaded data
            EmbeddedEditLabeUserControl.SetFromDownloadData(res.LabelInformation);
        }

        // Auto-compare after artist and label data is loaded (if diff button is visible)
        EmbeddedTrackEditorUserControl.AutoCompareResults();
    }

    /// <summary>
    /// Download a picture from a given url and save it to a temp file
    /// </summary>
    /// <param name="url">Url</param>
    /// <returns>Path on disk, or null if failed</returns>
    private static async Task<string> GetPicture(string url)
    {
        try
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(url))
            {
                return null;
            }

            // A fresh GUID name keeps concurrent downloads from overwriting each other's temp
            // files.
            var fileName = Guid.NewGuid().ToString();
            fileName += ".jpg";
            var pFile = Path.Combine(PluginPathHelper.TempPath, fileName);
            var client = new HttpClient();

            var bytes = await client.GetByteArrayAsync(url);

            await File.WriteAllBytesAsync(pFile, bytes);


            return pFile;
        }
        catch (Exception)
        {
        }

        return null;
    }

    /// <summary>
    /// Some external plugins does not consider the different use-cases,
    /// so we override with some stuff here for now
    /// </summary>
    private static async Task PostProcessExternalResult(PluginAlbumInformation data)
    {
        if (!string.IsNullOrEmpty(data.AlbumPictureURL))
        {
            // Fills PictureFile with a local path, or null when the download failed.
            data.PictureFile = await GetPicture(data.AlbumPictureURL);
        }
        if (data.ArtistInformation != null && !string.IsNullOrEmpty(data.ArtistInformation.ImageUrl))
        {
            data.ArtistInformation.ImageName = await GetPicture(data.ArtistInformation.ImageUrl);
        }
    }

    private static async Task<PluginAlbumInformation> DownloadDetailsDiscogs(string id,int selectedCd,bool skipArtistAndLabel)
    {
        var pluginHelpers = ServiceLocator.Instance.Resolve<IPluginHelpers>();
        var discogs = new DiscogsTrackService();
        // This token is never cancelled, so the download runs to completion.
        var token = new CancellationTokenSource();
        return await discogs.GetAlbumWithTrackInformation(id,token.Token,pluginHelpers,HeliumGlobal.Instance,skipArtistAndLabel,selectedCd);
    }

    private static async Task<PluginAlbumInformation> DownloadDetailsMusicBrainz(string id,int selectedCd)
    {
        var pluginHelpers = ServiceLocator.Instance.Resolve<IPluginHelpers>();
        var token = new CancellationTokenSource();
        return await MusicBrainzTrackService.GetAlbumWithTrackInformation(id, selectedCd, pluginHelpers,token.Token);
    }


    public void TabControlTabChanged(object sender, EventArgs args)
    {
        if (sender is NavLinkButtonUserControl nav)
        {
            foreach (var navControl in TabsContainer.Children)
            {
                if (navControl is NavLinkButtonUserControl navLinkButtonUserControl)
                {
                    // Exactly one button is selected: the one whose TabIndex matches the clicked
                    // button.
                    navLinkButtonUserControl.IsSelected = nav.TabIndex == navLinkButtonUserControl.TabIndex;
                }
            }

            // TabIndex 0, 1 and 2 map to tracks, artists and labels, matching the order in the
            // XAML.
            EmbeddedTrackEditorUserControl.Visibility = nav.TabIndex == 0 ? Visibility.Visible : Visibility.Collapsed;
            EmbeddedArtistEditUserControl.Visibility = nav.TabIndex == 1 ? Visibility.Visible : Visibility.Collapsed;
            EmbeddedEditLabeUserControl.Visibility = nav.TabIndex == 2 ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    public async Task SaveAllData()
    {
        SetBusyAction?.Invoke(true);
        // Stores run one after another in this order; if one throws, the later ones are skipped
        // and the busy indicator stays on.
        await EmbeddedTrackEditorUserControl.StoreChanges();
        await EmbeddedArtistEditUserControl.StoreChanges();
        await EmbeddedEditLabeUserControl.StoreChanges();

        // The window is closed before the busy flag is cleared.
        CloseWindowAction?.Invoke();
        SetBusyAction?.Invoke(false);
    }

    // ITagDownloaderPage implementation
    public Action UpdateUiAction { get; set; }

    /// <summary>
    /// Always null because this page does not select an album.
    /// </summary>
    public PluginAlbumInformation SelectedAlbum => null; // Not used in download page

    public bool CanGoBack()
    {
        return true;
    }

    public bool CanGoNext()
    {
        return true;
    }
}
