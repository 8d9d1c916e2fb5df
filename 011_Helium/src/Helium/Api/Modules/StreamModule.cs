/*
 * Serves audio files over HTTP by track id through three GET routes under the root path. Each
 * route turns the id into a file on disk, either from the repository lookup or from a remote
 * action that transcodes or extracts a subtrack, then returns that file as the response body. The
 * plain and partial routes share the same lookup: a path whose extension is not ".mp3" is swapped
 * for the transcoded file's path. Any exception inside a route is logged and answered with 503
 * Service Unavailable.
 */
using System;
using Nancy;
using System.IO;
using Helium.Abstractions.Interfaces;
using Neon.Api.Pcl.Models.Interfaces;
using Helium.Api.Modules.Base;
using Helium.Api.Providers;

namespace Helium.Api.Modules
{
    /// <summary>
    /// Handles all requests for the <see cref="StreamModule"/> module.
    /// </summary>
    public class StreamModule : HeliumApiModuleBase
    {
        public StreamModule(IApiStreamRepository repository, ILog logger) : base("/")
        {
            Get["stream/{id}"] = c =>
            {
                try
                {
                    int id = c.id;
                    string path = repository.GetFilenameById(id);
                    // Lower-casing makes "Song.MP3" match ".mp3", so it is streamed as is, while
                    // "song.flac" goes to transcoding; a null path throws here and ends in the 503
                    // branch.
                    string extension = Path.GetExtension(path).ToLowerInvariant();
                    bool isMp3 = extension == ".mp3";

                    if (!isMp3)
                    {
                        path = RemoteProvider.RemoteActions.TranscodeFile(id);
                    }

                    logger.Debug("Will stream following file:");
                    logger.Debug(path);

                    // Content-Length comes from the size on disk of the same file that the stream
                    // below reads.
                    var fi = new FileInfo(path);

                    // ReadWrite sharing lets other handles read or write the file while this
                    // response streams it.
                    var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    var filename = Path.GetFileName(path);
                    return Response.FromStream(file, MimeTypes.GetMimeType(path))
                        .WithHeader("Content-Length", fi.Length.ToString())
                        .WithHeader("Content-Disposition", "filename=" + filename);
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to stream track.", ex);
                    return HttpStatusCode.ServiceUnavailable;
                }
            };

            Get["streampartial/{id}"] = c =>
            {
                try
                {
                    int id = c.id;
                    string path = repository.GetFilenameById(id);
                    string extension = Path.GetExtension(path).ToLowerInvariant();
                    bool isMp3 = extension == ".mp3";

                    if (!isMp3)
                    {
                        path = RemoteProvider.RemoteActions.TranscodeFile(id);
                    }

                    logger.Debug("Will stream following file with support for Partial delivery:");
                    logger.Debug(path);

                    // The header is used only for the debug log; if it is absent or not a string
                    // array, range is null and nothing is logged.
                    var range = Request.Headers["Range"] as string[];

                    if (range != null)
                    {
                        var rangeHeader = string.Join(", ", range);

                        logger.Debug($"Range header: {rangeHeader}.");
                    }

                    // Range handling is left to FromPartialFile, with the content type fixed to
                    // audio/mpeg whatever the path's extension.
                    return Response.FromPartialFile(Request, path, "audio/mpeg");
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to stream track (partial).", ex);
                    return HttpStatusCode.ServiceUnavailable;
                }
            };

            Get["subtrackstream/{id}"] = c =>
            {
                try
                {
                    int id = c.id;
                    string path = RemoteProvider.RemoteActions.ExtractSubtrack(id);

                    var fi = new FileInfo(path);

                    // Unlike the plain stream route, no sharing is allowed, so other opens of the
                    // extracted file fail while this stream holds it.
                    var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);
                    var filename = Path.GetFileName(path);
                    return Response.FromStream(file, MimeTypes.GetMimeType(path))
                        .WithHeader("Content-Length", fi.Length.ToString())
                        .WithHeader("Content-Disposition", "filename=" + filename);
                }
                catch (Exception ex)
                {
                    logger.Error("Unable to stream track (subtrack).", ex);
                    return HttpStatusCode.ServiceUnavailable;
                }
            };
        }
    }
}
