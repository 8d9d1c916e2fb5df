/*
 * String names for remote player messages. Each value is spelled exactly like its constant name,
 * and like the IRemoteHub method of the same name where one exists, so a rename must keep both
 * sides identical. Commands come first, then Get/Got request-reply pairs.
 */
namespace Helium.Dal.Core;

public static class RpcMessageConstants
{
	/// <summary>
	/// Commands from Play to PlayTrackAtQueueIndex have no Got counterpart among these constants.
	/// </summary>
	public const string Play = "Play";
	public const string Pause = "Pause";
	public const string Stop = "Stop";
	public const string Next = "Next";
	public const string Previous = "Previous";
	public const string PlayAlbum = "PlayAlbum";
	public const string QueueAlbumNext = "QueueAlbumNext";
	public const string QueueAlbumLast = "QueueAlbumLast";
	public const string PlayTrack = "PlayTrack";
	public const string QueueTrackNext = "QueueTrackNext";
	public const string QueueTrackLast = "QueueTrackLast";
	public const string PlayPlaylist = "PlayPlaylist";
	public const string QueuePlaylistNext = "QueuePlaylistNext";
	public const string QueuePlaylistLast = "QueuePlaylistLast";
	public const string ClearPlayQueue = "ClearPlayQueue";
	public const string PlayTrackAtQueueIndex = "PlayTrackAtQueueIndex";
	public const string GetVolume = "GetVolume";
	/// <summary>
	/// GotVolume and GotPosition pair with GetVolume and GetPosition here, although IRemoteHub
	/// declares no Got method for either.
	/// </summary>
	public const string GotVolume = "GotVolume";
	public const string GetPosition = "GetPosition";
	public const string GotPosition = "GotPosition";
	public const string GetPlayerState = "GetPlayerState";
	public const string GotPlayerState = "GotPlayerState";
	public const string SetPosition = "SetPosition";
	public const string SetVolume = "SetVolume";
	public const string GetNowPlayingInfo = "GetNowPlayingInfo";
	public const string GotNowPlayingInfo = "GotNowPlayingInfo";
	public const string GetActiveUserId = "GetActiveUserId";
	public const string GotActiveUserId = "GotActiveUserId";
	public const string GetPlayQueue = "GetPlayQueue";
	public const string GotPlayQueue = "GotPlayQueue";
	public const string GetPlayQueueHash = "GetPlayQueueHash";
	public const string GotPlayQueueHash = "GotPlayQueueHash";
	/// <summary>
	/// This differs from GotActiveUserId above. The two are separate strings, and only
	/// GotActiveUserId matches an IRemoteHub method.
	/// </summary>
	public const string GotActiveUser = "GotActiveUser";
}
