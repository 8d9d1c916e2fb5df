/*
 * Lists the frame IDs treated as unhandled; IsUnhandledFrame returns true only when a key matches
 * one of them exactly, with case counted.
 */
namespace ZalreLia.TagFormats.ID3v2;

public static class Id3V2UnhandledFrames
{
    private static readonly List<string> Frames =
    [
        "AENC",
        "ASPI",
        "COMR",
        "ENCR",
        "EQU2",
        "GEOB",
        "GRID",
        "LINK",
        "MCDI",
        "PRIV",
        "SEEK",
        "SIGN",
        "SYLT",
        "UFID",
        "USER"
    ];

    public static bool IsUnhandledFrame(string key)
    {
        return Frames.IndexOf(key) > -1;
    }
}
