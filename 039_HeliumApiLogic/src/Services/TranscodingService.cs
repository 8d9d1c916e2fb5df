using System.IO;
using System.Threading.Tasks;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;

namespace Helium.Api.Logic.Services;

/// <summary>
/// The file to stream for a track: its own file (path redirects applied) when it is an MP3 or when
/// no transcoding is asked for; otherwise an MP3 copy made once in the transcoding cache under the
/// application root, as the older stream module did for every non-MP3 file.
/// </summary>
public class TranscodingService : ITranscodingService
{
    private const int TranscodeQuality = 160;

    private readonly ITrackDataAccess _trackDataAccess;
    private readonly IFileSystem _fileSystem;
    private readonly ITranscodingCachePathBuilder _cachePathBuilder;
    private readonly IAudioTranscoder _audioTranscoder;
    private readonly string _applicationRootPath;

    /// <summary>
    /// Both hosts have the streamer configuration: the Remote.Api host (StreamerHostBuilder) its own,
    /// ApiHost its ApiConfiguration; it names the application root.
    /// </summary>
    public TranscodingService(ITrackDataAccess trackDataAccess, IFileSystem fileSystem, ITranscodingCachePathBuilder cachePathBuilder,
        IAudioTranscoder audioTranscoder, IStreamerConfiguration configuration)
    {
        _trackDataAccess = trackDataAccess;
        _fileSystem = fileSystem;
        _cachePathBuilder = cachePathBuilder;
        _audioTranscoder = audioTranscoder;
        _applicationRootPath = configuration.ApplicationRootPath;
    }

    public async Task<string> GetStreamableFilename(int trackId, bool transcode = true)
    {
        var path = _fileSystem.ApplyPathRedirects(_trackDataAccess.GetFilePath(trackId));
        if (string.IsNullOrEmpty(path) || !_fileSystem.FileExists(path))
        {
            throw new FileNotFoundException($"The file of track {trackId} was not found.", path);
        }

        if (!transcode || _fileSystem.GetExtension(path).ToLowerInvariant() == ".mp3")
        {
            return path;
        }

        var transcoded = _cachePathBuilder.GetTranscodedFileName(trackId, _applicationRootPath);
        if (!_fileSystem.FileExists(transcoded))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(transcoded));
            await Task.Run(() => _audioTranscoder.TranscodeFile(path, transcoded, TranscodeQuality));
        }

        return transcoded;
    }
}
