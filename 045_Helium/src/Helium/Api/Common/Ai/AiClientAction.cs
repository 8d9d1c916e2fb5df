namespace Helium.Api.Common.Ai;

/// <summary>
/// Commands streamed from AI tool results to the chat client. They describe
/// builder intent only; the normal Helium queue endpoints still perform the
/// actual server mutation.
/// </summary>
public static class AiClientAction
{
    /// <summary>
    /// These strings travel on the wire to the chat client, so renaming a value breaks clients that
    /// match on it.
    /// </summary>
    public const string PlayNow = "play_now";
    public const string QueueNext = "queue_next";
    public const string QueueLast = "queue_last";
    public const string ShowTracks = "show_tracks";
    public const string Player = "player";
    /// <summary>
    /// Only tells the client to refresh; the change itself has already been made by a tool.
    /// </summary>
    public const string PlaylistsChanged = "playlists_changed";
    public const string SmartPlaylistsChanged = "smart_playlists_changed";
    public const string TagProposal = "tag_proposal";
}
