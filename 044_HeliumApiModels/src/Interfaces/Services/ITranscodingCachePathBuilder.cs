/*
 * Declares how a transcoded cache file name is built; left unset, the options mean 160
 * constant-bitrate Mp3.
 */
using Helium.Api.Models.Types;

namespace Helium.Api.Models.Interfaces.Services;

public interface ITranscodingCachePathBuilder
{
    string GetTranscodedFileName(int trackId, string dataRootPath, MusicFileType fileType = MusicFileType.Mp3,
        int bitrate = 160, BitrateMode bitrateMode = BitrateMode.Constant);
}
