/*
 * Six player actions numbered 0 to 5; Play is the default.
 */
namespace Helium.App.Features.McpServer;

public enum McpPlayerAction
{
    Play,
    Pause,
    TogglePlayPause,
    Next,
    Previous,
    Stop
}
