using System.Collections.Generic;

namespace ZalreLia.TagFormats
{
    /// <summary>
    /// Holds fifteen fixed frame identifiers and reports, by exact case-sensitive match through
    /// List.IndexOf, whether a key is one of them.
    /// </summary>
    public static class Id3V2UnhandledFrames
    {
        static readonly List<string> Frames = new List<string>
            {
                "AENC", "ASPI", "COMR", "ENCR", "EQU2", "GEOB",
                "GRID", "LINK", "MCDI", "PRIV", "SEEK",
                "SIGN", "SYLT", "UFID", "USER"
            };

        public static bool IsUnhandledFrame(string key)
        {
            return Frames.IndexOf(key) > -1;
        }
    }
}
