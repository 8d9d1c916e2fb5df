/*
 * Registers a callback on the audio analysis model loader that picks the folder for user model
 * files from the current connection's data file.
 */
using System.IO;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.Audio.Analysis;

namespace Helium.App.Helpers
{
    internal static class AudioAnalysisModelLoaderBootstrap
    {
        internal static void Initialize()
        {
            AudioAnalysisModelLoader.UserModelPathResolver = () =>
            {
                // An empty filename, or any exception while reading it or taking its directory,
                // gives the system temp folder instead.
                try
                {
                    var path = ServiceLocator.Instance.ConnectionData.Filename;
                    return !string.IsNullOrEmpty(path)
                        ? Path.GetDirectoryName(path)!
                        : Path.GetTempPath();
                }
                catch
                {
                    return Path.GetTempPath();
                }
            };
        }
    }
}
