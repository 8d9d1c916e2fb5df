/*
 * Fills the now-playing pane from the player's current track. SubscribeToEvents has to be called
 * first, and after that each UpdateNowPlayingEvent runs UpdateAsync. UpdateAsync clears every
 * list, sets CurrentTrack, then adds the picture, similar tracks, related artists and the artist's
 * albums, and finally calls BindAction. Pictures taken from tags go to temp files that are tracked
 * so ClearTempPictures can delete them. Both commands take the suggestions selected in the view
 * through GetSelectedSuggestedTracksFunc and hand them to the play queue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dal.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Models;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels;

/// <summary>
/// The now-playing pane (right sidebar and page): on each UpdateNowPlayingEvent it shows the
/// player's current track with its album picture, tracks like it, the artists related to its
/// artist and the artist's albums; the suggested tracks can be played or queued.
/// </summary>
public class NowPlayingViewModel : ViewModelBase
{
    /// <summary>
    /// The player and event aggregator are resolved once, when the view model is constructed.
    /// </summary>
    private readonly IBassPlayer _player = ServiceLocator.Instance.BassPlayer;
    private readonly IEventAggregator _eventAggregator = ServiceLocator.Instance.EventAggregator;
    /// <summary>
    /// Paths of the temp picture files written by PictureFromTags, kept until ClearTempPictures
    /// deletes them.
    /// </summary>
    private readonly List<string> _tempPictures = [];
    private HeliumTrack _currentTrack;
    private string _activePicture;
    private string _noTrackText;

    public NowPlayingViewModel()
    {
        PlayNowCommand = new RelayCommand(o =>
        {
            // If UnlockPartymode returns false, the command stops before anything is queued.
            if (!GeneralAppHelpers.UnlockPartymode()) return;
            // A track passed as the command parameter plays on its own; otherwise the view's
            // selected suggestions are used, and an unset function or an empty selection does
            // nothing.
            var tracks = o is HeliumTrack track ? [track] : GetSelectedSuggestedTracksFunc?.Invoke() ?? [];
            if (tracks.Count == 0) return;
            var playQueue = ServiceLocator.Instance.PlayQueueBusiness;
            playQueue.EnqueueAndPlay(tracks);
            // The queue view is told to refresh before playback of the queue's active track
            // starts.
            _eventAggregator.Publish(new RefreshPlayqueueEvent());
            _player.PlayTrack(playQueue.ActiveTrack, false, true);
        });
        QueueNextCommand = new RelayCommand(_ =>
        {
            if (!GeneralAppHelpers.UnlockPartymode()) return;
            var tracks = GetSelectedSuggestedTracksFunc?.Invoke() ?? [];
            if (tracks.Count == 0) return;
            ServiceLocator.Instance.PlayQueueBusiness.EnqueueNext(tracks, true);
            _eventAggregator.Publish(new RefreshPlayqueueEvent());
        });
    }

    public Action ClearPictureAction { get; set; }

    public Action BindAction { get; set; }

    public Func<List<HeliumTrack>> GetSelectedSuggestedTracksFunc { get; set; }

    public RelayCommand PlayNowCommand { get; }

    public RelayCommand QueueNextCommand { get; }

    public ObservableCollection<HeliumTrack> SuggestedTracks { get; } = [];

    public ObservableCollection<HeliumArtist> SimilarArtists { get; } = [];

    public ObservableCollection<HeliumAlbum> Albums { get; } = [];

    public HeliumTrack CurrentTrack
    {
        get => _currentTrack;
        private set
        {
            _currentTrack = value;
            OnPropertyChanged(() => CurrentTrack);
            // HasTrack and HasNoTrack are derived from CurrentTrack, so the setter raises change
            // notifications for both.
            OnPropertyChanged(() => HasTrack);
            OnPropertyChanged(() => HasNoTrack);
        }
    }

    public bool HasTrack => CurrentTrack != null;

    public bool HasNoTrack => CurrentTrack == null;

    public string ActivePicture
    {
        get => _activePicture;
        private set
        {
            _activePicture = value;
            OnPropertyChanged(() => ActivePicture);
        }
    }

    public string NoTrackText
    {
        get => _noTrackText;
        set
        {
            _noTrackText = value;
            OnPropertyChanged(() => NoTrackText);
        }
    }

    public void SubscribeToEvents()
    {
        _eventAggregator.SubscribeAsync<UpdateNowPlayingEvent>(_ => UpdateAsync());
    }

    /// <summary>
    /// Reads the playing track and fills the pane; with no track playing (stopped: the player keeps its last track to
    /// restart it) the pane is cleared.
    /// </summary>
    public async Task UpdateAsync()
    {
        // A stopped player counts as no track, even though it still holds its last one.
        var track = _player.IsStopped ? null : _player.CurrentTrack;
        // Everything is cleared before the new track is set, so the no-track path leaves an empty
        // pane.
        ClearPictureAction?.Invoke();
        SuggestedTracks.Clear();
        SimilarArtists.Clear();
        Albums.Clear();
        CurrentTrack = track;
        if (track == null)
        {
            ActivePicture = null;
            return;
        }

        // An AlbumId of 0 or less skips the album lookup. The album's picture is used only if its
        // file exists; otherwise the first picture from the tags is used, or null when there is
        // none.
        var album = track.AlbumId > 0 ? ServiceLocator.Instance.Resolve<IHeliumAlbumCache>().GetById(track.AlbumId) : null;
        ActivePicture = album != null && File.Exists(album.AlbumPicturePath) ? album.AlbumPicturePath : PictureFromTags(track.FullFilename);

        // Similar tracks are added to SuggestedTracks in the order the track view business returns
        // them.
        foreach (var similar in await ServiceLocator.Instance.TrackViewBusiness.GetSimilarTracksAsync(track, 20))
        {
            SuggestedTracks.Add(similar);
        }

        var artistBusiness = ServiceLocator.Instance.ArtistViewBusiness;
        // The artist is found by the track's artist name in the cache; if none is found, related
        // artists and albums stay empty but BindAction still runs.
        var artist = artistBusiness.GetArtistByNameFromCache(track.Artist);
        if (artist != null)
        {
            var artistCache = ServiceLocator.Instance.ArtistCache;
            foreach (var id in await artistBusiness.SimilarIdsAsync(artist.ArtistId, HeliumRelationTypes.Similar))
            {
                // Related artist ids the cache does not return are skipped.
                var similarArtist = artistCache.GetById(id);
                if (similarArtist != null) SimilarArtists.Add(similarArtist);
            }

            foreach (var artistAlbum in ServiceLocator.Instance.AlbumViewBusiness.GetAlbumsFromArtistSync(artist))
            {
                Albums.Add(artistAlbum);
            }
        }

        BindAction?.Invoke();
    }

    /// <summary>
    /// The first picture in the file's tags, written to a temporary file (removed by
    /// <see cref="ClearTempPictures"/>); null when the file has none.
    /// </summary>
    private string PictureFromTags(string filename)
    {
        try
        {
            var audioFile = AudioFileFactory.GetInstance(false);
            audioFile.LoadFile(filename, false);
            var picture = audioFile.Pictures?.FirstOrDefault();
            if (picture == null) return null;
            // The saved file's path is recorded so ClearTempPictures can remove it later.
            var pictureFile = picture.SaveToFile("");
            _tempPictures.Add(pictureFile);
            return pictureFile;
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning("NowPlaying picture: " + ex.Message);
            return null;
        }
    }

    public void ClearTempPictures()
    {
        // Only files that still exist are deleted.
        foreach (var file in _tempPictures.Where(File.Exists))
        {
            try
            {
                File.Delete(file);
            }
            catch (IOException)
            {
                // Still shown by an image: left for the next run's temp cleanup.
            }
        }

        // The list is emptied even when some deletes failed, so this instance never retries those
        // files.
        _tempPictures.Clear();
    }
}
