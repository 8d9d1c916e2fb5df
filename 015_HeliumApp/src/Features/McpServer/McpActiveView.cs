namespace Helium.App.Features.McpServer;

/// <summary>
/// What Helium's main window has on screen, in the same shape the agent gets from the webview ("Tracks in view") so the
/// two surfaces do not drift apart.
/// </summary>
public sealed record McpActiveView
{
    /// <summary>The active view type (library, playlists, playlist, library manager, ...).</summary>
    public string View { get; init; } = string.Empty;

    /// <summary>The view's title.</summary>
    public string Title { get; init; } = string.Empty;

    /// <summary>True if the view shows a track list.</summary>
    public bool HasTracks { get; init; }

    /// <summary>The tracks in view, for the agent to select and work on.</summary>
    public McpTrackList Tracks { get; init; }

    /// <summary>
    /// Original ids (the ids in the tracks service and in the library) of the selected tracks, for
    /// "the tracks the user highlighted". Ids rather than selection indexes: they stay valid exactly
    /// where the track list key is (the original id).
    /// </summary>
    public IReadOnlyList<int> SelectedTrackIds { get; init; } = Array.Empty<int>();

    /// <summary>Safety net: tracks whose entry has no underlying file (usually none).</summary>
    public int TracksNotInLibrary { get; init; }
}
