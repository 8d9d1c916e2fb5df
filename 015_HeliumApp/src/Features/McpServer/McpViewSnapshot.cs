namespace Helium.App.Features.McpServer;

/// <summary>
/// What Helium's main window is currently displaying, as the agent needs it: the original ids
/// of the tracks on screen, so it never has to map rows back to files.
/// </summary>
public sealed record McpViewSnapshot(
    string View,
    string Title,
    bool HasTrackList,
    IReadOnlyList<int> TrackIds,
    IReadOnlyList<int> SelectedTrackIds);
