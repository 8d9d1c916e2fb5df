/*
 * Fills the track details page for one detail id. Populate gets the track and stops early if none
 * is found. It then reads the play count, last play, play dates, other versions, similar tracks
 * and the albums involved, and finally raises change notifications for all of them together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Models;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The track details page: the track from the track cache, how often and when it was played, its
    /// other versions (same title and artist), the albums those versions are on, and similar tracks,
    /// all read through the track view business.
    /// </summary>
    public class TrackDetailsVm : ViewModelBase
    {
        private HeliumTrack _track;
        private HeliumAlbum _selectedAlbum;

        public HeliumTrack Track
        {
            get => _track;
            set { _track = value; OnPropertyChanged(() => Track); }
        }

        public HeliumAlbum SelectedAlbum
        {
            get => _selectedAlbum;
            set { _selectedAlbum = value; OnPropertyChanged(() => SelectedAlbum); }
        }

        public int PlayCounter { get; private set; }

        /// <summary>Empty when the track was never played.</summary>
        public string LastPlayed { get; private set; } = string.Empty;

        public ObservableCollection<DateTime> PlayedHistory { get; private set; } = new();

        public ObservableCollection<HeliumTrack> OtherVersions { get; private set; } = new();

        public ObservableCollection<HeliumTrack> Similar { get; private set; } = new();

        /// <summary>The albums holding the track or one of its other versions.</summary>
        public ObservableCollection<HeliumAlbum> Appearances { get; private set; } = new();

        public async Task Populate(int detailId)
        {
            ITrackViewBusiness business = ServiceLocator.Instance.TrackViewBusiness;
            // The track cache is tried first, and the business lookup by id is used when the cache
            // has no entry.
            Track = business.FromCacheById(detailId) ?? business.GetTrackById(detailId);
            // With no track, every other property keeps its previous value.
            if (Track == null) return;

            PlayCounter = await business.PlayCounterAsync(detailId);
            DateTime? lastPlayed = await business.LastPlayedAsync(detailId);
            // The "g" format gives the current culture's short date with short time.
            LastPlayed = lastPlayed.HasValue ? lastPlayed.Value.ToString("g") : string.Empty;
            // Newest play first.
            PlayedHistory = new ObservableCollection<DateTime>((await business.PlayedDatesAsync(detailId)).OrderByDescending(d => d));

            List<HeliumTrack> versions = business.GetTrackVersions(Track.Title, Track.Artist, Track.Remix);
            // Versions match on title, artist and remix; the track itself is taken out of the list
            // by its detail id.
            OtherVersions = new ObservableCollection<HeliumTrack>(versions.Where(t => t.DetailId != detailId));
            Similar = new ObservableCollection<HeliumTrack>(await business.GetSimilarTracksAsync(Track));

            IAlbumViewBusiness albumBusiness = ServiceLocator.Instance.AlbumViewBusiness;
            var albums = new List<HeliumAlbum>();
            // Collects the album ids of all versions plus the track's own, without ids of zero or
            // less and without duplicates: versions on albums 4 and 7 with the track on album 4
            // read albums 4 and 7 once each.
            foreach (int albumId in versions.Select(t => t.AlbumId).Append(Track.AlbumId).Where(id => id > 0).Distinct())
            {
                albums.AddRange(await albumBusiness.GetSpecificAlbum(albumId));
            }
            Appearances = new ObservableCollection<HeliumAlbum>(albums);

            // These collections are replaced through private setters that raise no notification,
            // so these calls are what make bound views show the new values.
            OnPropertyChanged(() => PlayCounter);
            OnPropertyChanged(() => LastPlayed);
            OnPropertyChanged(() => PlayedHistory);
            OnPropertyChanged(() => OtherVersions);
            OnPropertyChanged(() => Similar);
            OnPropertyChanged(() => Appearances);
        }
    }
}
