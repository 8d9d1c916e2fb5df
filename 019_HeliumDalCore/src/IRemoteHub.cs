/*
 * Async remote-player contract of commands and Get requests, all returning a plain Task with no
 * value. Data reaches the caller only through the Got methods, which take a handshake,
 * PlayerState, NowPlayingInfo, user id or JSON string.
 */
using System.Threading.Tasks;

namespace Helium.Dal.Core;

public interface IRemoteHub
{
	Task GetVersion();
	Task GetHandshake();
	Task Play();
	Task Pause();
	Task Stop();
	Task Next();
	Task Previous();
	Task PlayAlbum(int albumId);
	Task QueueAlbumNext(int albumId);
	Task QueueAlbumLast(int albumId);
	Task PlayTrack(int id);
	Task QueueTrackNext(int id);
	Task QueueTrackLast(int id);
	Task ClearPlayQueue();
	Task PlayPlaylist(int playlistId);
	Task QueuePlaylistNext(int playlistId);
	Task QueuePlaylistLast(int playlistId);
	Task PlayTrackAtQueueIndex(int index);
	Task GetVolume();
	Task GetPosition();
	Task GetPlayerState();
	Task SetPosition(double position);
	Task SetVolume(double volume);
	Task GetNowPlayingInfo();
	Task GetActiveUserId();
	Task GetPlayQueue();
	Task GetPlayQueueHash();
	/// <summary>
	/// Got methods carry the data that Get calls cannot return. The play queue and its hash arrive
	/// as raw JSON strings rather than typed objects.
	/// </summary>
	Task GotHandshake(int handshake);
	Task GotPlayerState(PlayerState state);
	Task GotNowPlayingInfo(NowPlayingInfo info);
	Task GotActiveUserId(int userId);
	Task GotPlayQueue(string json);
	Task GotPlayQueueHash(string json);
}
