using TagLib;
using ZalreLia.Abstractions.Types;

namespace ZalreLia.TagFormats.Wma;

/// <summary>
/// A picture handed to TagLib# for an ASF (WMA) tag, typed with the tag library's picture types.
/// </summary>
public class AsfPictureMapper : IPicture
{
    public string MimeType { get; set; }

    public ImPictureTypes Type { get; set; }

    // Both enums carry the ID3v2 APIC picture type numbers.
    PictureType IPicture.Type
    {
        get => (PictureType)(byte)Type;
        set => Type = (ImPictureTypes)(byte)value;
    }

    public string Filename { get; set; }

    public string Description { get; set; }

    public ByteVector Data { get; set; }
}
