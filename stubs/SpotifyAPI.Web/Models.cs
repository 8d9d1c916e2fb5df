// Stand-in for SpotifyAPI.Web: the requests the desktop sends and the answers it reads, in the
// service's JSON (snake_case names, e.g. duration_ms).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SpotifyAPI.Web
{
    public class SearchRequest
    {
        [Flags]
        public enum Types
        {
            Track = 4
        }

        public SearchRequest(Types type, string query)
        {
            Type = type;
            Query = query;
        }

        public Types Type { get; }

        public string Query { get; }

        public int? Limit { get; set; }

        internal string ToPath()
        {
            string types = string.Join(",", Enum.GetValues<Types>().Where(t => Type.HasFlag(t)).Select(t => t.ToString().ToLowerInvariant()));
            return $"search?q={Uri.EscapeDataString(Query ?? string.Empty)}&type={types}" + (Limit.HasValue ? $"&limit={Limit}" : string.Empty);
        }
    }

    public class PlaylistCreateRequest
    {
        public PlaylistCreateRequest(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool? Public { get; set; }
    }

    public class PlaylistAddItemsRequest
    {
        public PlaylistAddItemsRequest(IList<string> uris)
        {
            Uris = uris;
        }

        public IList<string> Uris { get; }
    }

    public class SnapshotResponse
    {
        public string SnapshotId { get; set; }
    }

    /// <summary>One page of a list: its items, and the address of the next page (null on the last).</summary>
    public class Paging<T>
    {
        public string Href { get; set; }

        public List<T> Items { get; set; }

        public int? Limit { get; set; }

        public string Next { get; set; }

        public int? Offset { get; set; }

        public string Previous { get; set; }

        public int? Total { get; set; }
    }

    public class SearchResponse
    {
        public Paging<FullTrack> Tracks { get; set; }
    }

    public class PrivateUser
    {
        public string Id { get; set; }

        public string DisplayName { get; set; }
    }

    public class FullPlaylist
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>The playlist's entries, under the service's current name ("items").</summary>
        public Paging<PlaylistTrack<IPlayableItem>> Items { get; set; }

        /// <summary>The playlist's entries, under the service's older name ("tracks").</summary>
        public Paging<PlaylistTrack<IPlayableItem>> Tracks { get; set; }
    }

    public class PlaylistTrack<T>
    {
        public T Track { get; set; }
    }

    /// <summary>Something a playlist can hold: a track (or an episode, which the callers skip).</summary>
    public interface IPlayableItem
    {
    }

    public class FullTrack : IPlayableItem
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<SimpleArtist> Artists { get; set; }

        public SimpleAlbum Album { get; set; }

        public int DurationMs { get; set; }
    }

    public class SimpleArtist
    {
        public string Name { get; set; }
    }

    public class SimpleAlbum
    {
        public string Name { get; set; }
    }

    /// <summary>Reads a playable item by its "type": a track becomes a FullTrack; anything else is null.</summary>
    internal class PlayableItemConverter : JsonConverter<IPlayableItem>
    {
        public override IPlayableItem Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using JsonDocument doc = JsonDocument.ParseValue(ref reader);
            return doc.RootElement.ValueKind == JsonValueKind.Object
                   && doc.RootElement.TryGetProperty("type", out JsonElement type) && type.GetString() == "track"
                ? doc.RootElement.Deserialize<FullTrack>(options)
                : null;
        }

        public override void Write(Utf8JsonWriter writer, IPlayableItem value, JsonSerializerOptions options) =>
            JsonSerializer.Serialize(writer, (object)value, options);
    }
}
