/*
 * Holds two path settings saved inside ConfigurationParams; both stay null until set.
 */
using Streamer.Models.Interfaces.StreamerConfiguration;

namespace Streamer.Configuration.Params
{
    public class ApplicationPaths : IApplicationPaths
    {
        public string AppRootPath { get; set; }
        public string BassBinRootPath { get; set; }

        public ApplicationPaths()
        {

        }
    }
}
