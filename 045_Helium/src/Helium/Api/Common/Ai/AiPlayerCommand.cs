namespace Helium.Api.Common.Ai;

/// <summary>
/// The playback transport commands the player control tool accepts, as the tool receives them.
/// </summary>
/// <remarks>
/// The tool validates the command against this list before a controller is ever resolved, so the
/// names are defined once here and the schema the model sees cannot drift from the ones accepted.
/// Resuming has two spellings because the player has both a pause button and a play button.
/// </remarks>
public static class AiPlayerCommand
{
    /// <summary>
    /// The command that pauses the current track.
    /// </summary>
    public const string Pause = "pause";

    /// <summary>
    /// The command that resumes a paused track.
    /// </summary>
    public const string Resume = "resume";

    /// <summary>
    /// The command that toggles play and pause.
    /// </summary>
    public const string Toggle = "toggle";

    /// <summary>
    /// The command that stops playback.
    /// </summary>
    public const string Stop = "stop";

    /// <summary>
    /// The command that skips to the next track.
    /// </summary>
    public const string Next = "next";

    /// <summary>
    /// The command that returns to the previous track.
    /// </summary>
    public const string Previous = "previous";

    /// <summary>
    /// The accepted commands, as the schema phrases them for the model.
    /// </summary>
    public const string NameList = "pause, resume, toggle, stop, next or previous";

    /// <summary>
    /// Resolves the model's spelling of a command to its canonical name, ignoring case and
    /// surrounding whitespace so the tool does not reject an equally valid word it was not offered.
    /// </summary>
    /// <param name="command">The command as the model spelled it.</param>
    /// <returns>The canonical command name, or null when it is not a command the player accepts.</returns>
    public static string Normalize(string command)
    {
        // Aliases map onto the same canonical names, so "play" yields "resume" and "skip" yields
        // "next". Anything unlisted, including an empty or whitespace-only string, comes back
        // null. A null argument throws here rather than returning null, so the caller must pass a
        // string.
        return command.Trim().ToLowerInvariant() switch
        {
            Pause => Pause,
            "play" or Resume => Resume,
            "playpause" or "play/pause" or Toggle => Toggle,
            Stop => Stop,
            "skip" or Next => Next,
            "prev" or "back" or Previous => Previous,
            _ => null
        };
    }
}
