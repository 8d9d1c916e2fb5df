using ZalreLia.Abstractions.Types;

namespace Helium.App.Helpers;

/// <summary>
/// Which fields of the advanced tag editor (named by the controls' Tag, TE_...) a file type can hold. The editor
/// edits an ID3v2 image of each file; saving writes that image as it is into MPEG, AAC, AC3 and WAVE files, and
/// copies its fields into the other formats' tags (APEv2, Vorbis, M4A, WMA), which have no list of comment (COMM) or
/// user text (TXXX) frames. Types the tag library cannot write hold no field.
/// </summary>
public static class TagControlHelper
{
    public static bool SupportsTagFormat(AudioFileTypes fileType, string tag)
    {
        switch (fileType)
        {
            case AudioFileTypes.MPEG:
            case AudioFileTypes.AAC:
            case AudioFileTypes.Ac3:
            case AudioFileTypes.WAVE:
                return true;
            case AudioFileTypes.MPEGPlus:
            case AudioFileTypes.Monkey:
            case AudioFileTypes.WavePack:
            case AudioFileTypes.FLAC:
            case AudioFileTypes.OGG:
            case AudioFileTypes.Oga:
            case AudioFileTypes.M4A:
            case AudioFileTypes.WMA:
                return tag != "TE_MULTIPLECOMMENTS" && tag != "TE_TXXX";
            default:
                return false;
        }
    }
}
