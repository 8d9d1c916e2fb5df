using System;

namespace ZalreLia.Abstractions.Types
{
    /// <summary>
    /// Types of file which can be handled by TagAudioFile
    /// </summary>
    [Serializable]
    public enum AudioFileTypes
    {
        /// <summary>
        /// Specifies an unknown file type.
        /// </summary>
        Unknown,
        /// <summary>
        /// Specifies a file which uses the
        /// MPEG-1 or MPEG-2 Audio Layer III or the MPEG-2.5 file format.
        /// </summary>
        MPEG,
        /// <summary>
        /// Values here are implicit and in declaration order. Since the enum is Serializable,
        /// adding or reordering members renumbers those after it, so append only.
        /// </summary>
        OGG,
        FLAC,
        MPEGPlus,
        WMA,
        Monkey,
        AAC,
        Id3v2Cache,
        M4A,
        CDA,
        Lyrics3Cache,
        /// <summary>
        /// Specifies a file which uses a custom media file format.
        /// </summary>
        CustomMedia,
        WAVE,
        WavePack
    }
}
