namespace ZalreLia.Abstractions.Types;

/// <summary>
/// used to determine what kind of audio files are being manipulated
/// </summary>
public enum AudioFileTypes
{
    /// <summary>
    /// Zero is the default for an unset field and the fallback for any unmapped code, so it must
    /// stay 0.
    /// </summary>
    Unknown = 0,
    /// <summary>
    /// Sits outside the 1..20 run so that adding new single formats never collides with it.
    /// </summary>
    Mixed = 255,
    MPEG = 1,
    OGG = 2,
    FLAC = 3,
    MPEGPlus = 4,
    WMA = 5,
    Monkey = 6,
    AAC = 7,
    Id3v2Cache = 8,
    M4A = 9,
    CDA = 10,
    Lyrics3Cache = 11,
    CustomMedia = 12,
    WAVE = 13,
    WavePack = 14,
    AIFF = 15,
    DSF = 16,
    Oga = 17,
    Ac3 = 18,
    MkA = 19,
    Tak = 20,
    /// <summary>
    /// Formats the player shows as special (FileFormatHelper); no tag reader of the library maps
    /// a file to them.
    /// </summary>
    Dsdiff = 21,
    TrueAudio = 22,
    OggOpus = 23,
    OggFlac = 24,
    /// <summary>Device sync's name for .opus files (Ogg Opus).</summary>
    Opus = OggOpus
}

public static class AudioFileTypesExtensions
{
    /// <summary>
    /// C# extension block, so any int can be converted with the instance-style call
    /// someInt.ToAudioFileType().
    /// </summary>
    extension(int i)
    {
        /// <summary>
        /// converts an int representation of a file type to an AudioFileTypes value.
        /// </summary>
        public AudioFileTypes ToAudioFileType()
        {
            // Mapping is explicit rather than a cast so that codes with no member, such as 21 or
            // -1, come back as Unknown instead of an undefined enum value.
            switch (i)
            {
                case 1:
                    {
                        return AudioFileTypes.MPEG;
                    }
                case 2:
                    {
                        return AudioFileTypes.OGG;
                    }
                case 3:
                    {
                        return AudioFileTypes.FLAC;
                    }
                case 4:
                    {
                        return AudioFileTypes.MPEGPlus;
                    }
                case 5:
                    {
                        return AudioFileTypes.WMA;
                    }
                case 6:
                    {
                        return AudioFileTypes.Monkey;
                    }
                case 7:
                    {
                        return AudioFileTypes.AAC;
                    }
                case 8:
                    {
                        return AudioFileTypes.Id3v2Cache;
                    }
                case 9:
                    {
                        return AudioFileTypes.M4A;
                    }
                case 10:
                    {
                        return AudioFileTypes.CDA;
                    }
                case 11:
                    {
                        return AudioFileTypes.Lyrics3Cache;
                    }
                case 12:
                    {
                        return AudioFileTypes.CustomMedia;
                    }
                case 13:
                    {
                        return AudioFileTypes.WAVE;
                    }
                case 14:
                    {
                        return AudioFileTypes.WavePack;
                    }
                case 15:
                    {
                        return AudioFileTypes.AIFF;
                    }
                case 16:
                    {
                        return AudioFileTypes.DSF;
                    }
                case 17:
                    {
                        return AudioFileTypes.Oga;
                    }
                case 18:
                    {
                        return AudioFileTypes.Ac3;
                    }
                case 19:
                    {
                        return AudioFileTypes.MkA;
                    }
                case 20:
                    {
                        return AudioFileTypes.Tak;
                    }
                // 255 must match the Mixed member value; changing one without the other breaks
                // round trips.
                case 255:
                    {
                        return AudioFileTypes.Mixed;
                    }
                // Covers 0 and every unmapped code, so the result is always a named member.
                default:
                    {
                        return AudioFileTypes.Unknown;
                    }
            }
        }
    }
}
