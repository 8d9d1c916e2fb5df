/*
 * Declares the remote-control contract as Task-returning calls. The first groups send playback,
 * queue, favourite and rating commands. The Request methods ask for state. The On methods receive
 * that state, including track and album changes.
 */
using System.Threading.Tasks;
using Helium.Abstractions.Models.Api.Hub.Commands;
using Helium.Abstractions.Models.Api.Hub.Models;

namespace Helium.Abstractions.Interfaces;

public interface IRemoteHub {
    Task Play();
    Task Pause();
    Task Stop();
    Task Next();
    Task Previous();
    Task SetPlayerPosition(double position);
    Task SetPlayerVolume(int volume);

    /// <summary>
    /// Queue and play take command objects, so their options travel as one value.
    /// </summary>
    Task QueueItem(QueueItemCommand cmd);
    Task PlayItem(PlayItemCommand cmd);
    Task ClearPlayQueue();
    Task PlayTrackAtQueueIndex(int index);

    Task UpdateFavourite(UpdateFavouriteCommand cmd);
    Task UpdateTrackRating(UpdateTrackRatingCommand cmd);

    Task RequestPlayerInfo();
    Task RequestNowPlayingInfo();
    Task RequestPlayQueue();
    Task RequestPlayerVolume();

    /// <summary>
    /// These calls deliver incoming state. Volume arrives here as a byte, while SetPlayerVolume
    /// sends an int.
    /// </summary>
    Task OnPlayerInfoReceived(PlayerInfo state);
    Task OnPlayerPositionReceived(double position);
    Task OnPlayerVolumeReceived(byte volume);
    Task OnNowPlayingInfoReceived(NowPlayingInfo info);
    Task OnPlayQueueReceived(PlayQueue queue);
    Task OnTrackChanged(int trackId);
    Task OnAlbumChanged(int albumId);
}
