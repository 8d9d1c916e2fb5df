/*
 * Carries out remote player commands against the shared player and play queue. Every step that
 * changes the player or the queue runs inside GeneralAppHelpers.InvokeOnUiThread. Queue changes
 * come before playback, so the player always starts the track the queue has just made active. Item
 * commands first turn a type and id into a track list through TracksForItem, awaiting any lookups
 * outside the UI lambda, then queue or play that list and publish RefreshPlayqueueEvent. Reads of
 * state, volume and queue contents go straight to the player and queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models.Api.Hub.Commands;
using Helium.Abstractions.Models.Api.Hub.Models;
using Helium.App.Classes.BassHelpers;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;

namespace Helium.App.Services;

/// <summary>
/// The player commands of the remote control (RemoteApi) and the MCP server, carried out on the main player and its
/// play queue as the main window's own buttons do: the queue moves, then the player plays its active track.
/// </summary>
public class RpcService : IRpcService
{
    private readonly IBassPlayer _player;
    private readonly IPlayQueueBusiness _playQueue;
    private readonly ITrackViewBusiness _trackView;
    private readonly IAlbumViewBusiness _albumView;
    private readonly IPlaylistBusiness _playlists;
    private readonly IQueryEngine _queryEngine;
    private readonly Helium.App.Classes.IEventAggregator _eventAggregator;

    public RpcService(IBassPlayer player, IPlayQueueBusiness playQueue, ITrackViewBusiness trackView,
        IAlbumViewBusiness albumView, IPlaylistBusiness playlists, IQueryEngine queryEngine, Helium.App.Classes.IEventAggregator eventAggregator)
    {
        _player = player;
        _playQueue = playQueue;
        _trackView = trackView;
        _albumView = albumView;
        _playlists = playlists;
        _queryEngine = queryEngine;
        _eventAggregator = eventAggregator;
    }

    /// <summary>
    /// Resumes a paused track, or starts the queue's active track when nothing plays.
    /// </summary>
    public void Play()
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            // When the player is paused, Pause is called again to resume. A track that is already
            // playing is left alone, and with no active track the call does nothing.
            if (_player.IsPaused)
            {
                _player.Pause();
            }
            else if (!_player.IsPlaying && _playQueue.ActiveTrack != null)
            {
                _player.PlayTrack(_playQueue.ActiveTrack, true);
            }
        });
    }

    public void Pause()
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            // Pause is called only while playing, because Play shows that the same call resumes a
            // paused player; without this guard, a second pause request would restart playback.
            if (_player.IsPlaying)
            {
                _player.Pause();
            }
        });
    }

    public void Stop() => GeneralAppHelpers.InvokeOnUiThread(() => _player.Stop());

    public void Next()
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            // When the queue cannot advance, nothing changes and the current track carries on;
            // Previous follows the same pattern.
            if (!_playQueue.CanGoNextTrack) return;
            _playQueue.NextTrack();
            // The queue moves first, so ActiveTrack is already the new track when PlayTrack reads
            // it.
            _player.PlayTrack(_playQueue.ActiveTrack, false, true);
        });
    }

    public void Previous()
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            if (!_playQueue.CanGoPreviousTrack) return;
            _playQueue.PreviousTrack();
            _player.PlayTrack(_playQueue.ActiveTrack, false, true);
        });
    }

    /// <summary>
    /// The position in seconds within the playing track.
    /// </summary>
    public void SetPlayerPosition(double position) => GeneralAppHelpers.InvokeOnUiThread(() => _player.SetPositionAsDouble(position));

    /// <summary>
    /// The volume (0 to 255, the player's scale).
    /// </summary>
    public Task SetPlayerVolume(byte volume)
    {
        // The byte type alone keeps the value within 0 to 255. The returned task is already
        // complete and does not wait for the UI work.
        GeneralAppHelpers.InvokeOnUiThread(() => _player.Volume = volume);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Puts the item's tracks after the active track or at the end of the queue.
    /// </summary>
    public async Task QueueItem(QueueItemCommand cmd)
    {
        // Tracks are resolved before entering the UI lambda, because the lambda is synchronous and
        // cannot await.
        var tracks = await TracksForItem(cmd.Type, cmd.Id);
        // An unknown id or an empty item leaves the queue untouched and publishes no refresh.
        if (tracks.Count == 0) return;

        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            if (cmd.Position == QueuePosition.Next)
                _playQueue.EnqueueNext(tracks);
            else
                _playQueue.EnqueueLast(tracks);
            // Published after the queue change, so views listening for this event redraw the new
            // queue.
            _eventAggregator.Publish(new RefreshPlayqueueEvent());
        });
    }

    /// <summary>
    /// Replaces the queue with the item's tracks and plays the first.
    /// </summary>
    public async Task PlayItem(PlayItemCommand cmd)
    {
        var tracks = await TracksForItem(cmd.Type, cmd.Id);
        if (tracks.Count == 0) return;

        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            // EnqueueAndPlay fills the queue first, and its active track goes to the player only
            // after the refresh is published.
            _playQueue.EnqueueAndPlay(tracks);
            _eventAggregator.Publish(new RefreshPlayqueueEvent());
            _player.PlayTrack(_playQueue.ActiveTrack, true);
        });
    }

    public void ClearPlayQueue()
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            _playQueue.ClearPlayQueue();
            _eventAggregator.Publish(new RefreshPlayqueueEvent());
        });
    }

    public void PlayTrackAtQueueIndex(int index)
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            // Checked on the UI thread against the queue as it is at that moment; with five
            // tracks, indexes 0 to 4 play, while 5 or -1 are ignored.
            if (index < 0 || index >= _playQueue.NumberOfTracks) return;
            _playQueue.SetActiveIndex(index);
            _player.PlayTrack(_playQueue.ActiveTrack, true);
        });
    }

    public async Task UpdateFavouriteTrack(int detailId, bool isFavourite)
    {
        await _trackView.SetFavouriteAsync(detailId, isFavourite);
    }

    public async Task UpdateTrackRating(int detailId, int rating)
    {
        // An id with no track is ignored without any error reaching the caller.
        var track = _trackView.GetTrackById(detailId);
        if (track != null)
        {
            await _trackView.UpdateRatingForTrack(track, rating);
        }
    }

    public PlayerInfo GetState() => _player.PlayerState;

    public Task<NowPlayingInfo> GetNowPlayingInfo() => _player.GetNowPlayingInfo();

    public PlayQueue GetPlayQueue()
    {
        var tracks = _playQueue.GetPlayQueue();
        return new PlayQueue
        {
            Tracks = tracks.Select((t, i) => new RemoteTrack
            {
                Id = t.DetailId,
                ParentId = t.ParentDetailId,
                AlbumId = t.AlbumId,
                SongLength = t.Songlength,
                Rating = t.Rating,
                Title = t.Title,
                SortIndex = i,
                Artist = t.Artist,
                AlbumName = t.Album,
                IsFavourite = t.IsFavourite,
                CurrentCd = t.CurrentCd,
                Genre = t.Genre
            }).ToList()
        };
    }

    public byte GetPlayerVolume() => (byte)_player.Volume;

    /// <summary>
    /// Always returns a list and never null: each source's null result becomes an empty list, as
    /// does an unknown type, so callers only need the Count check.
    /// </summary>
    private async Task<List<HeliumTrack>> TracksForItem(QueueItemType type, int id)
    {
        switch (type)
        {
            case QueueItemType.Track:
                var track = _trackView.GetTrackById(id);
                return track == null ? new List<HeliumTrack>() : new List<HeliumTrack> { track };
            case QueueItemType.Album:
                return _albumView.GetTracksForAlbum(id) ?? new List<HeliumTrack>();
            case QueueItemType.Playlist:
                return await _playlists.GetTracksForPlaylistAsync(id) ?? new List<HeliumTrack>();
            case QueueItemType.SmartPlaylist:
                // The smart playlist is looked up first, and its tracks are then fetched with the
                // query engine passed along; a missing playlist gives an empty list.
                var smartPlaylist = await _playlists.GetSmartPlaylistByIdAsync(id);
                return smartPlaylist == null
                    ? new List<HeliumTrack>()
                    : await _trackView.GetSmartPlaylistTracksBySmp(smartPlaylist, _queryEngine) ?? new List<HeliumTrack>();
            default:
                return new List<HeliumTrack>();
        }
    }
}
