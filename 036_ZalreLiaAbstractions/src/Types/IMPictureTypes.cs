/*
 * Picture kinds stored as single bytes: the named codes run without gaps from 0x00 to 0x14, and
 * Undefined stands apart at 0xFF.
 */
using System;

namespace ZalreLia.Abstractions.Types
{
    /// <summary>
    /// Contains identifiers for pictures which are stored in an IPicture.
    /// </summary>
    [Serializable]
    public enum IMPictureTypes : byte
    {
        Other = 0x00,
        FileIcon32X32 = 0x01,
        FileIconOther = 0x02,
        CoverArtFront = 0x03,
        CoverArtBack = 0x04,
        LeafletPage = 0x05,
        Media = 0x06,
        LeadArtist = 0x07,
        Artist = 0x08,
        Conductor = 0x09,
        BandOrchestra = 0x0A,
        Composer = 0x0B,
        Lyricist = 0x0C,
        RecordingLocation = 0x0D,
        DuringRecording = 0x0E,
        DuringPerformance = 0x0F,
        MovieVideoScreen = 0x10,
        ABrightColoredFish = 0x11,
        Illustration = 0x12,
        BandArtistLogotype = 0x13,
        PublisherStudioLogotype = 0x14,
        /// <summary>
        /// Any byte from 0x15 to 0xFE cast to this enum matches no named member.
        /// </summary>
        Undefined = 0xFF
    }
}
