/*
 * Serves an audio file for an id, with no authentication required. The transcoding service
 * supplies the path of a streamable file, which is read fully into memory and returned as
 * audio/mpeg with its bare file name as the download name. Errors are logged and no result is
 * produced.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v4
{
    [Route("api/v4/stream")]
    public class StreamController : Controller
    {
        private readonly ITranscodingService _transcodingService;
        private readonly IImLog _log;

        public StreamController(ITranscodingService transcodingService, IImLog log)
        {
            _transcodingService = transcodingService;
            _log = log;
        }

        [AllowAnonymous]
        [Route("{id}")]
        public async Task<FileStreamResult> GetStream(int id)
        {
            try
            {
                var filename = await _transcodingService.GetStreamableFilename(id);
                var filenameOnly = Path.GetFileName(filename);

                // The whole file is buffered before responding, so the file handle is already
                // closed when the response is sent.
                var memory = new MemoryStream();
                using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    await stream.CopyToAsync(memory);
                }
                // Rewind after copying; otherwise the response would start reading at the end of
                // the buffer.
                memory.Position = 0;

                return File(memory, "audio/mpeg", filenameOnly, true);
            }
            catch (FileNotFoundException fnf)
            {
                _log.Error($"File: '{fnf.FileName}' was not found.", fnf);
                return null;
            }
            catch (Exception ex)
            {
                _log.Error($"Could not stream.", ex);
                return null;
            }
        }
    }
}
