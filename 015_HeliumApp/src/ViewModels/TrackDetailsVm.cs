using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using Helium.Models;

namespace Helium.App.ViewModels;

/// <summary>
/// One track as the track details page shows it: the track from the track view business, its play count and play
/// dates, the albums the title appears on, the other versions of the title in the library and similar tracks.
/// </summary>
public class TrackDetailsVm : Telerik.Windows.Controls.ViewModelBase
{
    private HeliumTrack _track;

    public HeliumTrack Track
    {
        get => _track;
        private set
        {
            _track = value;
            OnPropertyChanged(nameof(Track));
        }
    }

    public int PlayCounter { get; private set; }

    /// <summary>The last play as text; empty when the track was never played.</summary>
    public string LastPlayed { get; private set; } = string.Empty;

    /// <summary>The albums the track's title (by the same artist and remix) appears on.</summary>
    public ObservableCollection<HeliumAlbum> Appearances { get; private set; } = new ObservableCollection<HeliumAlbum>();

    /// <summary>The times the track was played, newest first.</summary>
    public ObservableCollection<DateTime> PlayedHistory { get; private set; } = new ObservableCollection<DateTime>();

    /// <summary>The other files of the library with the same artist and title.</summary>
    public ObservableCollection<HeliumTrack> OtherVersions { get; private set; } = new ObservableCollection<HeliumTrack>();

    public ObservableCollection<HeliumTrack> Similar { get; private set; } = new ObservableCollection<HeliumTrack>();

    /// <summary>The appearance the user selected, for the album menu.</summary>
    public HeliumAlbum SelectedAlbum { get; set; }

    /// <summary>Loads everything the page shows for the track with this detail id.</summary>
    public async Task Populate(int detailId)
    {
        var trackBusiness = ServiceLocator.Instance.TrackViewBusiness;
        var track = trackBusiness.GetTrackById(detailId);
        if (track == null) return;
        Track = track;

        PlayCounter = await trackBusiness.PlayCounterAsync(detailId);
        var lastPlayed = await trackBusiness.LastPlayedAsync(detailId);
        LastPlayed = lastPlayed?.ToString("g") ?? string.Empty;
        PlayedHistory = new ObservableCollection<DateTime>((await trackBusiness.PlayedDatesAsync(detailId)).OrderByDescending(x => x));

        var albumBusiness = ServiceLocator.Instance.AlbumViewBusiness;
        var albumIds = await albumBusiness.GetAlbumsWhereTitleAppearsAsync(track.Title, track.Artist, track.Remix);
        Appearances = new ObservableCollection<HeliumAlbum>(await albumBusiness.GetAlbumsFromAlbumids(albumIds));

        OtherVersions = new ObservableCollection<HeliumTrack>(ServiceLocator.Instance.TracksCache.Data.Values
            .Where(x => x.DetailId != track.DetailId &&
                        string.Equals(x.Title, track.Title, StringComparison.CurrentCultureIgnoreCase) &&
                        string.Equals(x.Artist, track.Artist, StringComparison.CurrentCultureIgnoreCase)));
        Similar = new ObservableCollection<HeliumTrack>(await trackBusiness.GetSimilarTracksAsync(track) ?? new List<HeliumTrack>());

        OnPropertyChanged(nameof(PlayCounter));
        OnPropertyChanged(nameof(LastPlayed));
        OnPropertyChanged(nameof(Appearances));
        OnPropertyChanged(nameof(PlayedHistory));
        OnPropertyChanged(nameof(OtherVersions));
        OnPropertyChanged(nameof(Similar));
    }
}
