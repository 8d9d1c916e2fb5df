using System;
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
        private readonly IApiConfiguration _configuration;

        public FileSystem(IApiConfiguration configuration)
        {
            _configuration = configuration;
        }

        public bool FileExists(string fileName) => File.Exists(fileName);

        public string GetExtension(string fileName) => Path.GetExtension(fileName);

        public string PathCombine(string path1, string path2) => Path.Combine(path1, path2);

        public string PathCombine(string path1, string path2, string path3) => Path.Combine(path1, path2, path3);

        public string ApplyPathRedirects(string path)
        {
            if (string.IsNullOrEmpty(path) || _configuration.PathRedirects == null)
            {
                return path;
            }

            foreach (var redirect in _configuration.PathRedirects)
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
