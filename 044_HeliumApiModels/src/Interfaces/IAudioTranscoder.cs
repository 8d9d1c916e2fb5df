/*
 * Transcodes a whole file at an int quality, or extracts a subtrack between int start and end
 * values.
 */
namespace Helium.Api.Models.Interfaces;

public interface IAudioTranscoder
{
	void TranscodeFile(string sourceFileName, string destinationFileName, int quality);
	void ExtractSubtrack(string sourceFilename, string destinationFilename, int quality, int start, int end);
}
