using System;
using System.Collections.Generic;
using System.IO;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.StreamerConfiguration;

namespace Helium.Api.Logic.Helpers
{
    /// <summary>
    /// The real file system, with the configured path redirects: a stored path that starts with a
    /// redirect key (a prefix, compared ignoring case) gets that prefix replaced by the key's value.
    /// </summary>
    public class FileSystem : IFileSystem, Helium.Api.Models.V4.Interfaces.IFileSystem
    {
        private readonly IStreamerConfiguration _streamerConfiguration;

        /// <summary>
        /// Both hosts have the streamer configuration: the Remote.Api host (StreamerHostBuilder) its
        /// own, ApiHost its ApiConfiguration.
        /// </summary>
        public FileSystem(IStreamerConfiguration streamerConfiguration)
        {
            _streamerConfiguration = streamerConfiguration;
        }

        private Dictionary<string, string> PathRedirects => _streamerConfiguration.PathRedirects;

        public bool FileExists(string fileName) => File.Exists(fileName);

        public string GetExtension(string fileName) => Path.GetExtension(fileName);

        public string PathCombine(string path1, string path2) => Path.Combine(path1, path2);

        public string PathCombine(string path1, string path2, string path3) => Path.Combine(path1, path2, path3);

        public string ApplyPathRedirects(string path)
        {
            if (string.IsNullOrEmpty(path) || PathRedirects == null)
            {
                return path;
            }

            foreach (var redirect in PathRedirects)
            {
                if (!string.IsNullOrEmpty(redirect.Key) && path.StartsWith(redirect.Key, StringComparison.OrdinalIgnoreCase))
                {
                    return redirect.Value + path.Substring(redirect.Key.Length);
                }
            }

            return path;
        }
    }
}
