/*
 * Interface exposing an audio file filter list, a per-file validity check and an open-dialog
 * filter string.
 */
using System.Collections.Generic;

namespace ZalreLia.Helpers
{
    public interface ISupportedFileExtensions
    {
        List<string> AllAudioFilesFilterList { get; }
        bool IsValidAudioFile(string file);
        string AudioFileFilterOpenDialog { get; }
    }
}
