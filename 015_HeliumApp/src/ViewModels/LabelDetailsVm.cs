/*
 * Builds everything the label page shows for one label. RefreshAsync takes the label and fetches
 * its tracks from the track view business. From those tracks it derives the distinct albums and
 * artists through the caches, and it turns sub-label names into cached labels. Only then does it
 * raise change notifications and the picture event. SelectedFilesAsync turns the album selection,
 * or the whole track list, into a file list, reading Albums, SelectedAlbum and AllTracks, so it
 * only reflects a label once a refresh has filled them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Models;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels;

/// <summary>
/// The label details page: the label's tracks (track view business), the albums and artists of
/// those tracks (album and artist caches), its sub-labels (label view business) and its profile.
/// </summary>
public class LabelDetailsVm : ViewModelBase
{
    private readonly ISelectionPropagator _selectionPropagator;
    private readonly ISelectFile _selectFile;
    private HeliumLabel _label;
    private HeliumAlbum _selectedAlbum;
    private ObservableCollection<HeliumTrack> _allTracks = new();

    public LabelDetailsVm(ISelectFile selectFile)
    {
        _selectFile = selectFile;
    }

    /// <summary>
    /// Chains to the single-argument constructor, so _selectFile is set whichever constructor is
    /// used.
    /// </summary>
    public LabelDetailsVm(ISelectionPropagator selectionPropagator, ISelectFile selectFile) : this(selectFile)
    {
        _selectionPropagator = selectionPropagator;
    }

    /// <summary>Raised with the label's picture after each refresh.</summary>
    public event Action<string> UpdateImageAction;

    public HeliumLabel Label
    {
        get => _label;
        set { _label = value; OnPropertyChanged(() => Label); }
    }

    /// <summary>The sub-label chosen in the page's label list.</summary>
    public HeliumLabel SelectedLabel { get; set; }

    public HeliumAlbum SelectedAlbum
    {
        get => _selectedAlbum;
        set { _selectedAlbum = value; OnPropertyChanged(() => SelectedAlbum); }
    }

    public string Profile { get; set; } = string.Empty;

    public string FormattedBio => Profile ?? string.Empty;

    public ObservableCollection<HeliumTrack> AllTracks
    {
        get => _allTracks;
        set { _allTracks = value; OnPropertyChanged(() => AllTracks); }
    }

    public ObservableCollection<HeliumAlbum> Albums { get; private set; } = new();

    public ObservableCollection<HeliumArtist> Artists { get; private set; } = new();

    public ObservableCollection<HeliumLabel> SubLabelss { get; private set; } = new();

    /// <summary>Blocks until RefreshAsync is done (run off the calling thread).</summary>
    public void Refresh(HeliumLabel label)
    {
        Task.Run(() => RefreshAsync(label)).GetAwaiter().GetResult();
    }

    public async Task RefreshAsync(HeliumLabel label)
    {
        // A null label returns at once and leaves the previous label and its lists in place.
        if (label == null) return;
        Label = label;

        // The tracks are fetched once and reused below for the album and artist lists.
        var tracks = await ServiceLocator.Instance.TrackViewBusiness.AllTracksForLabelAsync(label.LabelId);
        AllTracks = new ObservableCollection<HeliumTrack>(tracks);

        var albumCache = ServiceLocator.Instance.AlbumCache;
        // Album ids are made distinct before the cache lookup, so ten tracks of one album give one
        // entry; ids the cache does not return are dropped instead of becoming null rows.
        Albums = new ObservableCollection<HeliumAlbum>(tracks.Select(t => t.AlbumId).Distinct()
            .Select(albumCache.GetById).Where(a => a != null));

        var artistBusiness = ServiceLocator.Instance.ArtistViewBusiness;
        // Tracks without an artist list are skipped, and each artist appears once however many
        // tracks it is on. Artists are ordered by ArtistSortOrder when it is set, otherwise by
        // ArtistName.
        Artists = new ObservableCollection<HeliumArtist>(tracks.Where(t => t.Artists != null).SelectMany(t => t.Artists)
            .Select(a => a.ArtistId).Distinct().Select(artistBusiness.GetArtistByIdFromCache).Where(a => a != null)
            .OrderBy(a => a.ArtistSortOrder ?? a.ArtistName));

        var labelBusiness = ServiceLocator.Instance.LabelViewBusiness;
        var subLabels = new List<HeliumLabel>();
        // Sub-labels come back as names, so each name is resolved to an id and then to the cached
        // label; names that do not resolve are left out, and the lookups run one after another.
        foreach (string name in await labelBusiness.GetSublabelsAsync(label.LabelId))
        {
            var subLabel = labelBusiness.LabelFromCache(await labelBusiness.GetLabelIdByNameAsync(name));
            if (subLabel != null) subLabels.Add(subLabel);
        }
        SubLabelss = new ObservableCollection<HeliumLabel>(subLabels);

        // Albums, Artists and SubLabelss have plain setters, so the view only picks up the new
        // collections when these notifications fire; FormattedBio is re-read from Profile, which
        // this method does not set.
        OnPropertyChanged(() => Albums);
        OnPropertyChanged(() => Artists);
        OnPropertyChanged(() => SubLabelss);
        OnPropertyChanged(() => FormattedBio);
        // The picture event is raised last, after every list has been replaced.
        UpdateImageAction?.Invoke(label.LabelImage);
    }

    /// <summary>The tracks of the selected albums (else of the album under the cursor, else of the whole label).</summary>
    public Task<IMFileList> SelectedFilesAsync()
    {
        var albumBusiness = ServiceLocator.Instance.AlbumViewBusiness;
        // Checked albums take priority; ToList fixes that set before the fallbacks are tried.
        IEnumerable<HeliumAlbum> albums = Albums.Where(a => a.IsSelected).ToList();
        // With nothing checked, the album under the cursor is used on its own.
        if (!albums.Any() && SelectedAlbum != null) albums = new[] { SelectedAlbum };

        // Per-album tracks come from the album view business instead of being filtered out of
        // AllTracks; with no album at all, the label's whole track list is used.
        IEnumerable<HeliumTrack> tracks = albums.Any()
            ? albums.SelectMany(a => albumBusiness.GetTracksForAlbum(a.AlbumId))
            : AllTracks;

        // Each track adds its full file name and DetailId, in track order.
        var fileList = new IMFileList();
        foreach (var track in tracks)
            fileList.AddItem(track.FullFilename, track.DetailId);
        // The list is built synchronously and handed back as an already completed task.
        return Task.FromResult(fileList);
    }

    public IMFileList SelectedFiles => SelectedFilesAsync().Result;
}
