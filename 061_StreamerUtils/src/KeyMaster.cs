/*
 * Fixed string identifiers for the application. FileSystemHelper uses Name for the data folder
 * path.
 */
namespace Streamer.Utils
{
    public class KeyMaster
    {
        public static class Application
        {
            public static string Name { get { return "Helium Streamer"; } }
            public static string ServiceName { get { return "HeliumStreamer"; } }
            public static string ProductKey { get { return "HELIUM_MUSIC_STREAMER_WIN"; } }
            public static string VersionStateKey { get { return "VERSION_OFFICIAL"; } }
        }
    }
}
