namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// The frame identifiers of ID3v2.3 and ID3v2.4 (plus the common iTunes ones), used to tell a
/// frame header from other data while reading.
/// </summary>
public static class ValidId3V2Frames
{
    private static readonly HashSet<string> OtherFrames =
    [
        "APIC", "COMM", "ETCO", "EQUA", "IPLS", "MLLT", "OWNE", "PCNT", "POPM", "POSS", "RBUF", "RVA2", "RVAD",
        "RVRB", "SYTC", "TXXX", "USLT", "WXXX", "TIME", "TORY", "TRDA", "TCAT", "TDES", "TGID", "WFED",
        "GRP1", "MVNM", "MVIN", "PCST"
    ];

    public static bool IsValid(string key)
    {
        return !string.IsNullOrEmpty(key) &&
               (Id3V2TextFrames.IsTextFrame(key) || Id3V2WebFrames.IsWebFrame(key) ||
                Id3V2UnhandledFrames.IsUnhandledFrame(key) || OtherFrames.Contains(key));
    }

    /// <summary>
    /// Also accepts experimental frames (X, Y or Z followed by three letters or digits).
    /// </summary>
    public static bool IsValidExtended(string key)
    {
        return IsValid(key) || (Id3V2Helpers.IsValidId3V2Key(key) && Id3V2Helpers.IsExperimentalFrame(key));
    }
}
