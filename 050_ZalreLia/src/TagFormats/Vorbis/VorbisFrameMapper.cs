/*
 * Provides one shared VorbisFrameConverter, initialized with its defaults on first access.
 */
namespace ZalreLia.TagFormats.Vorbis;

public static class VorbisFrameMapper
{
    public static VorbisFrameConverter FrameConverter;

    static VorbisFrameMapper()
    {
        FrameConverter = new VorbisFrameConverter();
        FrameConverter.InitDefaults();
    }
}
