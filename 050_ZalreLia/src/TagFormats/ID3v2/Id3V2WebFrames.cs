namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// This class contains all URL frames
/// </summary>
public static class Id3V2WebFrames
{
    /// <summary>
    /// Only these eight IDs count as web frames; matching is exact and case-sensitive.
    /// </summary>
    private static readonly List<string> Frames =
    [
        "WCOM",
        "WCOP",
        "WOAF",
        "WOAR",
        "WOAS",
        "WORS",
        "WPAY",
        "WPUB"
    ];

    public static bool IsWebFrame(string key)
    {
        return Frames.IndexOf(key) > -1;
    }
}
