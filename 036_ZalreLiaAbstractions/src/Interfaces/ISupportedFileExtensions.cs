/*
 * Exposes the audio extension filter list, a per-file validity test, and an open-dialog filter
 * string.
 */
namespace ZalreLia.Abstractions.Interfaces;

public interface ISupportedFileExtensions
{
    List<string> AllAudioFilesFilterList { get;  }
    
    bool IsValidAudioFile(string file);
  
    string AudioFileFilterOpenDialog { get; }
}
