// Stand-in for the old SpotifyWebAPI wrapper (not served): the static Artist.Search and Album.Search the
// Spotify plug-in (031) calls, written from that caller. Each sends GET {BaseUrl}/v1/search with q, type,
// limit and offset and reads the "artists" or "albums" page of the JSON answer. BaseUrl is settable;
// HELIUM_SPOTIFY_URL sets it at start (e.g. a local stand-in server). No access token is sent, as the
// caller gives none. Failures throw (HttpRequestException, JSON errors).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace SpotifyWebAPI
{
    public static class Spotify
    {
        public static string BaseUrl { get; set; } = Environment.GetEnvironmentVariable("HELIUM_SPOTIFY_URL") ?? "https://api.spotify.com";

        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// The extra filters are field filters such as "year:1999"; empty ones are left out of q.
        /// </summary>
        internal static async Task<Page> Search(string type, IEnumerable<string> terms, int limit, int offset)
        {
            string q = string.Join(" ", terms.Where(x => !string.IsNullOrEmpty(x)));
            string url = $"{BaseUrl.TrimEnd('/')}/v1/search?q={Uri.EscapeDataString(q)}&type={type}&limit={limit}&offset={offset}";
            JsonNode answer = JsonNode.Parse(await Client.GetStringAsync(url));
            return new Page(answer?[type + "s"]);
        }
    }

    public static class Artist
    {
        public static Task<Page> Search(string name, string filter1, string filter2, string filter3, string filter4, int limit, int offset)
        {
            return Spotify.Search("artist", new[] { name, filter1, filter2, filter3, filter4 }, limit, offset);
        }
    }

    public static class Album
    {
        public static Task<Page> Search(string album, string artist, string filter1, string filter2, string filter3, string filter4, int limit, int offset)
        {
            return Spotify.Search("album", new[] { $"album:\"{album}\"", $"artist:\"{artist}\"", filter1, filter2, filter3, filter4 }, limit, offset);
        }
    }

    /// <summary>One page of search hits.</summary>
    public class Page
    {
        internal Page(JsonNode node)
        {
            Items = (node?["items"] as JsonArray ?? new JsonArray()).Where(x => x != null).Select(x => new Item(x)).ToList();
        }

        public List<Item> Items { get; }
    }

    /// <summary>An artist or album hit with its pictures.</summary>
    public class Item
    {
        internal Item(JsonNode node)
        {
            Images = (node["images"] as JsonArray ?? new JsonArray()).Where(x => x != null).Select(x => new Image(x)).ToList();
        }

        public List<Image> Images { get; }
    }

    /// <summary>A picture; width and height are 0 when the answer leaves them out.</summary>
    public class Image
    {
        internal Image(JsonNode node)
        {
            Url = (string)node["url"];
            Width = (int?)node["width"] ?? 0;
            Height = (int?)node["height"] ?? 0;
        }

        public string Url { get; }

        public int Width { get; }

        public int Height { get; }
    }
}
