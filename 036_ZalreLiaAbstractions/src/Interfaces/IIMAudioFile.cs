using ZalreLia.Abstractions.Types;

namespace ZalreLia.Abstractions.Interfaces
{
    /// <summary>
    /// An audio file with all its tags: the fields are read from the tag type that rules for the
    /// file's format; audio properties come from the audio stream.
    /// </summary>
    public interface IIMAudioFile : ITagPropertyGetter
    {
        /// <summary>
        /// Loads tags and audio properties. With fastLoad only the tags are read.
        /// </summary>
        void LoadFile(string filename, bool fastLoad = false);

        string ActiveFileName { get; }
        AudioFileTypes ActiveFileType { get; }
        bool IsValid { get; }

        /// <summary>
        /// Length, bitrate, sample rate, channels and size of the loaded file.
        /// </summary>
        IAudioFile GetAudioProperties { get; }

        /// <summary>
        /// One bit per tag type found in the file (see ContainedTags).
        /// </summary>
        byte PresentTagsAsByte { get; }

        double TrackGain { get; }
        double AlbumGain { get; }
        int PlayCounter { get; }
        float Temperature { get; }
        string CdSubtitle { get; }
        string ITunesTSO2 { get; }
        bool HasMultipleComments { get; }
        IEnumerable<IId3V2CommFrame> CommFrames { get; }

        /// <summary>
        /// Saves the best front cover to a temp file and returns its path, or an empty string.
        /// </summary>
        string ExtractOptimalFrontPicture { get; }

        /// <summary>
        /// Saves the best artist picture to a temp file and returns its path, or an empty string.
        /// </summary>
        string ExtractOptimalArtistPicture { get; }
    }
}
