// Stand-in for the music web services the program calls (Discogs, MusicBrainz, Cover Art Archive,
// ListenBrainz, LrcLib, ApiSeeds, LyricWiki, Spotify). One Kestrel server on loopback answers their
// routes from a data folder; every answer is computed from the request and the files in that folder.
//
// Data folder (all optional; "{base}" inside any JSON file is replaced by the server's base URL):
//   discogs/releases/{id}.json, discogs/artists/{id}.json, discogs/labels/{id}.json   Discogs documents
//   musicbrainz/releases/{mbid}.json, musicbrainz/artists/{mbid}.json, musicbrainz/labels/{mbid}.json,
//   musicbrainz/cdstubs/{discid}.json                                                MusicBrainz JSON
//   coverartarchive/{mbid}.json                                                      Cover Art Archive listing
//   lyrics/*.json       {artistName, trackName, albumName, duration, instrumental, plainLyrics, syncedLyrics}
//   listenbrainz/tokens.json {"token": "user"}, listenbrainz/similar-artists/{mbid}.json
//   spotify/artists/{id}.json, spotify/albums/{id}.json, spotify/tracks/{id}.json
//   spotify/users/{id}.json, spotify/tokens.json, spotify/playlists/{id}.json   (SpotifyAccountRoutes)
//   images/*            served at /images/{name}
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace MusicServices.StandIn;

public static class StandInServer
{
    private static readonly List<WebApplication> Running = new();

    /// <summary>Starts the server on 127.0.0.1 (port 0 picks a free one) and returns its base URL.</summary>
    public static string Start(string dataDir, int port = 0)
    {
        WebApplication app = Build(dataDir, new[] { $"http://127.0.0.1:{port}" });
        app.StartAsync().GetAwaiter().GetResult();
        lock (Running)
        {
            Running.Add(app);
        }

        string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return address.TrimEnd('/');
    }

    public static WebApplication Build(string dataDir, IEnumerable<string> urls)
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(urls.ToArray());
        WebApplication app = builder.Build();
        DataStore data = new DataStore(Path.GetFullPath(dataDir));

        DiscogsRoutes.Map(app, data);
        MusicBrainzRoutes.Map(app, data);
        OtherRoutes.Map(app, data);
        SpotifyAccountRoutes.Map(app, data);
        app.MapGet("/images/{**name}", (string name) =>
        {
            string file = data.FilePath("images", name);
            return file == null ? Results.NotFound() : Results.File(file, ContentType(file));
        });
        return app;
    }

    private static string ContentType(string file) => Path.GetExtension(file).ToLowerInvariant() switch
    {
        ".png" => "image/png",
        ".gif" => "image/gif",
        _ => "image/jpeg"
    };
}

/// <summary>Reads the data folder on every request, so a test may add files while the server runs.</summary>
public class DataStore
{
    private readonly string _root;

    public DataStore(string root)
    {
        _root = root;
    }

    public static string BaseUrl(HttpRequest request) => $"{request.Scheme}://{request.Host}";

    /// <summary>Full path of an existing file inside the data folder, or null.</summary>
    public string FilePath(params string[] parts)
    {
        string path = Path.GetFullPath(Path.Combine(_root, Path.Combine(parts)));
        return path.StartsWith(_root, StringComparison.Ordinal) && File.Exists(path) ? path : null;
    }

    public JsonNode Read(HttpRequest request, params string[] parts)
    {
        string path = FilePath(parts);
        return path == null ? null : Parse(request, path);
    }

    public IEnumerable<JsonNode> ReadAll(HttpRequest request, params string[] folder)
    {
        string dir = Path.Combine(_root, Path.Combine(folder));
        if (!Directory.Exists(dir))
        {
            yield break;
        }

        foreach (string file in Directory.GetFiles(dir, "*.json").OrderBy(x => x, StringComparer.Ordinal))
        {
            JsonNode node = Parse(request, file);
            if (node is JsonArray array)
            {
                foreach (JsonNode item in array)
                {
                    yield return item?.DeepClone();
                }
            }
            else if (node != null)
            {
                node["_file"] = Path.GetFileNameWithoutExtension(file);
                yield return node;
            }
        }
    }

    private static JsonNode Parse(HttpRequest request, string path)
    {
        return JsonNode.Parse(File.ReadAllText(path).Replace("{base}", BaseUrl(request)));
    }
}

/// <summary>Word matching used by every search route: a query matches when each of its words occurs in the field.</summary>
public static class Text
{
    public static string[] Words(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return Array.Empty<string>();
        }

        return new string(value.ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) ? c : ' ').ToArray())
            .Split(' ', StringSplitOptions.RemoveEmptyEntries);
    }

    public static bool ContainsAll(string query, params string[] fields)
    {
        HashSet<string> have = new HashSet<string>(fields.SelectMany(Words));
        return Words(query).All(have.Contains);
    }

    /// <summary>Letters and digits only, lower case: "ABC-123" and "abc 123" compare equal.</summary>
    public static string Compact(string value) => string.Concat(Words(value));

    public static string Str(JsonNode node) => node == null ? null : node.GetValueKind() == System.Text.Json.JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();

    public static IEnumerable<JsonNode> Items(JsonNode node) => node is JsonArray array ? array.Where(x => x != null) : Enumerable.Empty<JsonNode>();

    public static int Int(string value, int fallback) => int.TryParse(value, out int result) ? result : fallback;
}
