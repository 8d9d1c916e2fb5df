using System;

namespace ZalreLia.AudioFormats.Opus
{
    /// <summary>
    /// Header type flags of an Ogg page (byte 5 of the page header).
    /// </summary>
    [Flags]
    public enum OggPageFlags : byte
    {
        None = 0x00,
        /// <summary>The page continues a packet from the previous page.</summary>
        Continued = 0x01,
        /// <summary>First page of a logical bitstream (beginning of stream).</summary>
        FirstPage = 0x02,
        /// <summary>Last page of a logical bitstream (end of stream).</summary>
        LastPage = 0x04
    }
}
