using Helium.Abstractions.Types;

namespace Helium.Core.Utils.Win.Convert;

public static class ConvertHelpers
{
    /// <summary>
    /// Returns the extension with its leading dot, ready to append to a bare name. Any mode not
    /// listed gives an empty string, so the name gets no extension.
    /// </summary>
    public static string FileExt(ConversionModes cm)
    {
        switch (cm)
        {
            case ConversionModes.Aac:
                return ".aac";
            case ConversionModes.Flac:
                return ".flac";
            // Lltag output uses the .m4a extension rather than one named after the mode.
            case ConversionModes.Lltag:
                return ".m4a";
            case ConversionModes.Mp3:
                return ".mp3";
            case ConversionModes.Mp4:
                return ".mp4";
            case ConversionModes.Ogg:
                return ".ogg";
            case ConversionModes.Opus:
                return ".opus";
            case ConversionModes.Wma:
                return ".wma";
            case ConversionModes.Wvpack:
                return ".wv";
            case ConversionModes.Wav:
                return ".wav";
            default:
                return string.Empty;
        }
    }
}
