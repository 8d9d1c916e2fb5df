namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// This class <see cref="FastloadId3V2Frames"/> holds a list of frames that should load faster.
/// </summary>
public static class FastloadId3V2Frames
{
    /// <summary>
    /// Looked up by exact, case-sensitive frame ID.
    /// </summary>
    private static readonly HashSet<string> Frames =
    [
        "AENC", "ASPI", "COMR", "ENCR", "EQU2", "ETCO", "GEOB",
        "GRID", "LINK", "MCDI", "MLLT", "OWNE", "PRIV", "PCNT", "POSS",
        "RBUF", "RVA2", "RVRB", "SEEK", "SIGN", "SYLT", "SYTC", "UFID",
        "USLT", "USER"
    ];

    public static bool IsFastloadFrame(string key) => Frames.Contains(key);
}
