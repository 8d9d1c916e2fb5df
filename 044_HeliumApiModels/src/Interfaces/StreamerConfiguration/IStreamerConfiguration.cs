/*
 * Exposes streamer settings: logging and debug flags, host port and SSL, filesystem paths and a
 * string-to-string path redirect map; only port, SSL, bin path and redirects are settable through
 * it.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.StreamerConfiguration
{
    public interface IStreamerConfiguration
    {
        bool ExtendedLogging { get; }
        bool DebugMode { get; }
        int HostPort { get; set; }
        bool HostUseSsl { get; set; }
        string ApplicationRootPath { get; }
        string ApplicationBinPath { get; set; }
        string WwwPath { get; }
        string ImageCacheRootPath { get; }
        string BassBinariesRootPath { get; }
        string LameExePath { get; }

        Dictionary<string, string> PathRedirects { get; set; }
    }
}
