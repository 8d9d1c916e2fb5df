/*
 * Contract for naming a track's transcoded cache file under a data root.
 */
using Helium.Api.Models.V4.Types;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface ITranscodingCachePathBuilder
{
    /// <summary>
    /// Defaults ask for a constant-bitrate 160 MP3.
    /// </summary>
    string GetTranscodedFileName(int trackId, string dataRootPath, MusicFileType fileType = MusicFileType.Mp3, int bitrate = 160,
        BitrateMode bitrateMode = BitrateMode.Constant);
}
