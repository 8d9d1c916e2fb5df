/*
 * Starts one shared local server for all download tests and points every service client at it.
 * Start runs once, through the Lazy, on the first read of BaseUrl. It copies TestData into a fresh
 * temp folder so the server works on its own copy, starts the server on that folder, then sets the
 * static addresses of each client and the plugin temp path. Code that depends on those statics
 * must read BaseUrl first.
 */
using BrateRix.Abstractions.Helpers;
using DiscogsPlugin;
using Helium.Downloading.ListenBrainz;
using Helium.Downloading.LrcLib;
using MetaBrainz.MusicBrainz;
using MetaBrainz.MusicBrainz.CoverArt;
using MusicServices.StandIn;

namespace Helium.Downloading.Tests;

/// <summary>
/// Starts the stand-in server once, on loopback, with a copy of TestData in a temp folder, and
/// points every client's service address at it.
/// </summary>
public static class StandInServices
{
    /// <summary>
    /// Lazy runs Start at most once, and its default mode is thread-safe, so parallel test classes
    /// share one server.
    /// </summary>
    private static readonly Lazy<string> Started = new(Start);

    public static string BaseUrl => Started.Value;

    public static string DataDir { get; private set; }

    public static string TempDir { get; private set; }

    private static string Start()
    {
        // A new GUID per run keeps runs from sharing or overwriting each other's folders.
        string root = Path.Combine(Path.GetTempPath(), "helium-downloading-tests-" + Guid.NewGuid().ToString("N"));
        DataDir = Path.Combine(root, "data");
        TempDir = Path.Combine(root, "plugin-temp");
        Directory.CreateDirectory(TempDir);
        string source = Path.Combine(AppContext.BaseDirectory, "TestData");
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(DataDir, Path.GetRelativePath(source, file));
            // File.Copy does not create folders, so each nested folder is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }

        string baseUrl = StandInServer.Start(DataDir);
        Uri uri = new(baseUrl);
        DiscogsWebRequest.BaseUrl = baseUrl;
        // The MusicBrainz library's query and cover art clients take scheme, host and port as
        // separate settings, so the one URL is taken apart.
        Query.DefaultUrlScheme = CoverArt.DefaultUrlScheme = uri.Scheme;
        Query.DefaultServer = CoverArt.DefaultServer = uri.Host;
        Query.DefaultPort = CoverArt.DefaultPort = uri.Port;
        LrcLibService.BaseUrl = baseUrl;
        ListenBrainzClient.ServiceUrl = baseUrl;
        ListenBrainzSimilarArtistsClient.ServiceUrl = baseUrl;
        PluginPathHelper.TempPath = TempDir;
        return baseUrl;
    }

    public static byte[] Image(string name) => File.ReadAllBytes(Path.Combine(DataDir, "images", name));
}
