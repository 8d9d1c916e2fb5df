namespace Helium.Downloading.ListenBrainz;

/// <summary>
/// The metadata ListenBrainz needs to record a listen.
/// </summary>
/// <param name="Artist">Primary artist name (required by ListenBrainz).</param>
/// <param name="Title">Track title (required by ListenBrainz).</param>
/// <param name="Album">Release/album name. Empty when unknown.</param>
/// <param name="TrackNumber">1-based track number within the release, or 0 when unknown.</param>
/// <param name="DurationMs">Track length in milliseconds, or 0 when unknown.</param>
public record ListenBrainzTrack(string Artist, string Title, string Album, int TrackNumber, int DurationMs);
