/*
 * Remote control surface for the player. It covers transport commands, position and volume,
 * queueing and playing items, jumping to a queue index, favourite and rating updates, and state
 * queries. Some members return tasks while others are synchronous, and volume is a byte in both
 * the setter and the getter.
 */
using Helium.Abstractions.Models.Api.Hub.Commands;
using Helium.Abstractions.Models.Api.Hub.Models;
using System.Threading.Tasks;

namespace Helium.App.Services;

public interface IRpcService
{
    public void Play();
    public void Pause();
    public void Stop();
    public void Next();
    public void Previous();
    void SetPlayerPosition(double position);
    Task SetPlayerVolume(byte volume);
    Task QueueItem(QueueItemCommand cmd);
    Task PlayItem(PlayItemCommand cmd);
    void ClearPlayQueue();
    void PlayTrackAtQueueIndex(int index);
    Task UpdateFavouriteTrack(int detailId, bool isFavourite);
    Task UpdateTrackRating(int detailId, int rating);
    PlayerInfo GetState();
    Task<NowPlayingInfo> GetNowPlayingInfo();
    PlayQueue GetPlayQueue();
    public byte GetPlayerVolume();
}
