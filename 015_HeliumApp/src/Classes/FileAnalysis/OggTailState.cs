namespace Helium.App.Classes.FileAnalysis;

/// <summary>
/// Result of a cheap tail verification of an OGG Vorbis file: thanks to OGG
/// page framing, a clean file ends exactly on a page boundary with no trailing data.
/// </summary>
public enum OggTailState
{
    /// <summary>Tail verified — the file ends with a valid, complete last page.</summary>
    Ok,

    /// <summary>No <c>OggS</c> sync pattern found in the tail probe: not Ogg, or truncated
    /// inside the last page.</summary>
    NoPageFound,

    /// <summary>The final OGG page header exists but its packet data is cut off
    /// (file smaller than the header claims).</summary>
    IncompleteLastPage,

    /// <summary>OGG pages run to the end of the file, but trailing non-OGG bytes
    /// were appended after the last page boundary.</summary>
    TrailingData,

    /// <summary>EOS (End-Of-Stream) flag not set in the last page header.</summary>
    MissingEndOfStream,
}
