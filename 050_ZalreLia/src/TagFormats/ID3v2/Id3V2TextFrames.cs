/*
 * Holds the four-character IDs of the frames that are read as text frames. IsTextFrame searches
 * the list linearly with IndexOf, which compares case-sensitively, so a lower-case or unlisted key
 * returns false.
 */
namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// This class contains all frames that are considered text frames. Everything else is a normal frame.
/// </summary>
public static class Id3V2TextFrames
{
    private static readonly List<string> Frames =
    [
        "TALB",
        "TBPM",
        "TCOM",
        "TCON",
        "TCOP",
        "TCMP",
        "TDAT",
        "TDEN",
        "TDLY",
        "TDOR",
        "TDRC",
        "TDRL",
        "TDTG",
        "TENC",
        "TEXT",
        "TFLT",
        "TIPL",
        "TIT1",
        "TIT2",
        "TIT3",
        "TKEY",
        "TLAN",
        "TLEN",
        "TMCL",
        "TMED",
        "TMOO",
        "TOAL",
        "TOFN",
        "TOLY",
        "TOPE",
        "TOWN",
        "TPE1",
        "TPE2",
        "TPE3",
        "TPE4",
        "TPOS",
        "TPRO",
        "TPUB",
        "TRCK",
        "TRSN",
        "TRSO",
        "TSIZ",
        "TSOA",
        "TSOP",
        "TSOT",
        "TSRC",
        "TSSE",
        "TSST",
        "TSO2",
        "TSTU",
        "TYER",
        "TSOC"
    ];

    /// <summary>
    /// A list search, so the cost grows with the number of IDs listed.
    /// </summary>
    public static bool IsTextFrame(string key)
    {
        return Frames.IndexOf(key) > -1;
    }
}
