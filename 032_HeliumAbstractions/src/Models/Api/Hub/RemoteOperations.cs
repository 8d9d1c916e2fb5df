/*
 * Holds the string names used for hub calls. Each constant uses nameof, so its value equals its
 * own identifier, and renaming a constant changes the string sent. Client calls, requests and
 * published messages are grouped separately. The call and request names match IRemoteHub's method
 * names, while the published names have no counterpart there.
 */
namespace Helium.Abstractions.Models.Api.Hub;

public static class RemoteOperations {
    // hub methods clients can invoke
    public const string Play = nameof(Play);
    public const string Pause = nameof(Pause);
    public const string Stop = nameof(Stop);
    public const string Next = nameof(Next);
    public const string Previous = nameof(Previous);
    public const string SetPlayerPosition = nameof(SetPlayerPosition);
    public const string SetPlayerVolume = nameof(SetPlayerVolume);

    public const string QueueItem = nameof(QueueItem);
    public const string PlayItem = nameof(PlayItem);
    public const string ClearPlayQueue = nameof(ClearPlayQueue);
    public const string PlayTrackAtQueueIndex = nameof(PlayTrackAtQueueIndex);

    public const string UpdateFavourite = nameof(UpdateFavourite);
    public const string UpdateTrackRating = nameof(UpdateTrackRating);

    // requests from client
    public const string RequestPlayerInfo = nameof(RequestPlayerInfo);
    public const string RequestNowPlayingInfo = nameof(RequestNowPlayingInfo);
    public const string RequestPlayQueue = nameof(RequestPlayQueue);
    public const string RequestPlayerVolume = nameof(RequestPlayerVolume);

    // published
    public const string PublishActiveUser = nameof(PublishActiveUser);
    public const string PublishPlayerInfo = nameof(PublishPlayerInfo);
    public const string PublishPlayerPosition = nameof(PublishPlayerPosition);
    public const string PublishNowPlayingInfo = nameof(PublishNowPlayingInfo);
    public const string PublishPlayQueue = nameof(PublishPlayQueue);
    public const string PublishPlayerVolume = nameof(PublishPlayerVolume);
    public const string PublishTrackChanged = nameof(PublishTrackChanged);
    public const string PublishAlbumChanged = nameof(PublishAlbumChanged);
}
