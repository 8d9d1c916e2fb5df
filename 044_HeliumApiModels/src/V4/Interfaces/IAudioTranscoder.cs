/*
 * Declares whole-file transcoding and subtrack extraction between start and end, both taking a
 * quality value.
 */
namespace Helium.Api.Models.V4.Interfaces;

public interface IAudioTranscoder
{
    void TranscodeFile(string sourceFileName, string destinationFileName, int quality);
    void ExtractSubtrack(string sourceFilename, string destinationFilename, int quality, int start, int end);
}
