namespace Helium.App.Classes.FileAnalysis;

/// <summary>
/// state of the last ogg page of an .ogg / .opus / .oga file.
/// </summary>
public enum OggTailState
{
    /// <summary>
    /// Last page is complete, sized exactly to the file end, and has the end-of-stream flag set.
    /// </summary>
    Ok,
    IncompleteLastPage,
    MissingEndOfStream,
    TrailingData,
    NoPageFound
}

/// <summary>
/// an interval of (almost) pure silence found in the decoded audio.
/// </summary>
public sealed record AudioGap(double StartSeconds, double LengthSeconds);
