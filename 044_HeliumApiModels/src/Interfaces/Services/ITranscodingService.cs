/*
 * Declares resolving a track to a streamable file name, transcoding by default.
 */
namespace Helium.Api.Models.Interfaces.Services;

public interface ITranscodingService
{
    Task<string> GetStreamableFilename(int trackId, bool transcode = true);
}
