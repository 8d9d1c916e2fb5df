/*
 * Maps a conversion mode to its dotted file extension; SplitCueItem appends the result to a GUID
 * to name its temp file.
 */
using Helium.Abstractions.Types;

namespace Helium.Core.Utils.Win.Convert;

public static class ConvertHelpers
{
    public static string FileExt(ConversionModes cm)
    {
        switch (cm)
        {
            case ConversionModes.AAC:
                return ".aac";
            case ConversionModes.FLAC:
                return ".flac";
            case ConversionModes.M4A:
                return ".m4a";
            case ConversionModes.MP3:
                return ".mp3";
            case ConversionModes.MP4:
                return ".mp4";
            case ConversionModes.Ogg:
                return ".ogg";
            case ConversionModes.Opus:
                return ".opus";
            case ConversionModes.WMA:
                return ".wma";
            // WavPack maps to ".wv", not to its mode name.
            case ConversionModes.WavPack:
                return ".wv";
            case ConversionModes.Wave:
                return ".wav";
            // Any unlisted mode gives an empty string, so a name built from it has no extension.
            default:
                return string.Empty;
        }
    }
}
