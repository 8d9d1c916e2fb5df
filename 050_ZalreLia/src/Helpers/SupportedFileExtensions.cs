using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.Helpers
{
    /// <summary>
    /// The audio file types the tag library reads, by extension (lower case, with the dot).
    /// </summary>
    public class SupportedFileExtensions : ISupportedFileExtensions
    {
        private static readonly string[] Extensions =
        [
            ".mp3", ".mp2", ".ogg", ".oga", ".opus", ".flac", ".mpc", ".wma", ".ape", ".m4a", ".m4b", ".wav",
            ".wv", ".aif", ".aiff", ".dsf"
        ];

        public List<string> AllAudioFilesFilterList => [.. Extensions];

        public bool IsValidAudioFile(string file)
        {
            return !string.IsNullOrEmpty(file) &&
                   Extensions.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Filter for an open-file dialog: "Audio files|*.mp3;*.mp2;...".
        /// </summary>
        public string AudioFileFilterOpenDialog => "Audio files|" + string.Join(";", Extensions.Select(e => "*" + e));
    }
}
