/*
 * Maps each conversion mode to its lowercase file extension with the leading dot; initEncoder in
 * ConvertFile uses it to name the Guid-based temp output file.
 */
using Helium.Abstractions.Types;

namespace Helium.App.Classes
{
    public static class ConvertHelpers
    {
        public static string FileExt(ConversionModes cm)
        {
            switch (cm)
            {
                case ConversionModes.Aac:
                    return ".aac";
                case ConversionModes.Flac:
                    return ".flac";
                case ConversionModes.M4A:
                    return ".m4a";
                case ConversionModes.Mp3:
                    return ".mp3";
                case ConversionModes.Mp4:
                    return ".mp4";
                case ConversionModes.Ogg:
                    return ".ogg";
                case ConversionModes.Wma:
                    return ".wma";
                case ConversionModes.Wv:
                    return ".wv";
                case ConversionModes.Wav:
                    return ".wav";
                default:
                    // Unlisted modes give an empty string, so a temp name built from it has no
                    // extension.
                    return string.Empty;
            }
        }
    }
}
