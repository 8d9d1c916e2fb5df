/*
 * Async calls to queue tracks at a chosen position, send a player action, and fetch now-playing
 * data with an up-next count.
 */
using Helium.App.Models.Types;

namespace Helium.App.Features.McpServer;

public interface IMcpPlaybackService
{
    Task QueueAsync(IReadOnlyList<HeliumTrack> tracks, McpQueuePosition position);

    Task ControlAsync(McpPlayerAction action);

    Task<McpNowPlaying> GetNowPlayingAsync(int upNextCount);
}
