/*
 * Lists the kinds of item that can be queued or played.
 */
namespace Helium.Abstractions.Models.Api.Hub.Commands;

public enum QueueItemType {
    Track,
    Album,
    Playlist,
    SmartPlaylist,
}
