/*
 * Maps a conversion mode to the extension InitEncoder gives its temporary file name. M4V maps to
 * .mp4, and any mode without a case, AIFF among them, gets an empty string, which leaves such temp
 * names with no extension.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Types;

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
                case ConversionModes.M4V:
                    return ".mp4";
                case ConversionModes.Ogg:
                    return ".ogg";
                case ConversionModes.Wma:
                    return ".wma";
                case ConversionModes.WavPack:
                    return ".wv";
                case ConversionModes.WAV:
                    return ".wav";
            }
            return string.Empty;
        }
    }
}
