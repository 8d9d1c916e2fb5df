/*
 * Contract that maps a track id to a streamable filename.
 */
namespace Helium.Api.Models.V4.Interfaces.Services;

public interface ITranscodingService
{
    string GetStreamableFilename(int trackId);
}
