/*
 * Fixed strings that identify the application; FileSystemHelper uses Name as the last folder of
 * its app-data path.
 */
namespace Helium.Api.Utils.Helpers;

public class KeyMaster {
  public static class Application {
    #region Properties

    public static string Name => "Helium Streamer";
    public static string ServiceName => "HeliumStreamer";
    public static string ProductKey => "HELIUM_MUSIC_STREAMER_WIN";
    public static string VersionStateKey => "VERSION_OFFICIAL";

    #endregion
  }
}
