/*
 * Picture type codes held in one byte: 0x00 to 0x14 follow the ID3v2 APIC picture-type list, and
 * 0xFF marks Undefined outside it.
 */
namespace ZalreLia.Abstractions.Types;

public enum ImPictureTypes : byte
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
    BandOrchestra = 0x0a,
    Composer = 0x0b,
    Lyricist = 0x0c,
    RecordingLocation = 0x0d,
    DuringRecording = 0x0e,
    DuringPerformance = 0x0f,
    MovieVideoScreen = 0x10,
    ABrightColoredFish = 0x11,
    Illustration = 0x12,
    BandArtistLogotype = 0x13,
    PublisherStudioLogotype = 0x14,
    Undefined = 0xFF
}
