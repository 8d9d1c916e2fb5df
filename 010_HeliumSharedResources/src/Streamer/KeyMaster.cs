/*
 * Fixed strings identifying the product; Name is also the last folder segment of the ProgramData
 * path that GetAppDataFolder builds.
 */
namespace Helium.SharedResources.Streamer
{
    public class KeyMaster
    {
		public static class Application
		{
			public static string Name { get { return "Helium Streamer"; } }
            /// <summary>
            /// Same words as Name, without the space.
            /// </summary>
            public static string ServiceName { get { return "HeliumStreamer"; } }

            public static string ProductKey { get { return "HELIUM_MUSIC_STREAMER_WIN"; } }
			public static string VersionStateKey { get { return "VERSION_OFFICIAL"; } }
		}



	}
}
