/*
 * Checks whether an audio file type is one of six fixed formats: DSF, DSDIFF, TrueAudio and three
 * Ogg variants.
 */
using ZalreLia.Abstractions.Types;

namespace Helium.App.Converters
{
    public static class FileFormatHelper
    {
        public static bool IsSpecialFormat(AudioFileTypes format)
        {
            switch (format)
            {
                case AudioFileTypes.DSF:
                case AudioFileTypes.Dsdiff:
                case AudioFileTypes.TrueAudio:
                case AudioFileTypes.OggOpus:
                case AudioFileTypes.OGG:
                case AudioFileTypes.OggFlac:
                    {
                        return true;
                    }
                // Any value not listed, including an undefined numeric enum value, returns false.
                default:
                    return false;
            }
        }

    }
}
