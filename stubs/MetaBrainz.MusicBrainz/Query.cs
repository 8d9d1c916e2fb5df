// Stand-in for the MetaBrainz.MusicBrainz package: Query (search and lookups on the MusicBrainz web
// service, JSON format), Include and PartialDate. The service address is DefaultUrlScheme://DefaultServer:DefaultPort,
// taken at start from the environment variable HELIUM_MUSICBRAINZ_URL when it is set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using MetaBrainz.MusicBrainz.Interfaces;
using MetaBrainz.MusicBrainz.Interfaces.Entities;
using MetaBrainz.MusicBrainz.Interfaces.Searches;

namespace MetaBrainz.MusicBrainz
{
    /// <summary>What a lookup also returns (the "inc" parameter).</summary>
    [Flags]
    public enum Include : long
    {
        None = 0,
        Aliases = 1L << 0,
        ArtistCredits = 1L << 1,
        Artists = 1L << 2,
        Genres = 1L << 3,
        Labels = 1L << 4,
        Recordings = 1L << 5,
        ReleaseGroups = 1L << 6,
        Relationships = 1L << 7,
        UrlRelationships = 1L << 8,
        WorkLevelRelationships = 1L << 9,
        DiscIds = 1L << 16,
    }

    /// <summary>A date of which only the year may be known ("1999", "1999-05", "1999-05-01").</summary>
    public sealed class PartialDate
    {
        public PartialDate(string text)
        {
            Year = int.TryParse((text ?? string.Empty).Split('-')[0], out int year) ? year : null;
        }

        /// <summary>
        /// Only the year is kept, and a text whose part before the first hyphen is not a number
        /// gives null; the package's PartialDate also holds the month and the day.
        /// </summary>
        public int? Year { get; }
    }

    public sealed class Query : IDisposable
    {
        public static string DefaultServer { get; set; } = "musicbrainz.org";
        public static int DefaultPort { get; set; } = 443;
        public static string DefaultUrlScheme { get; set; } = "https";

        private readonly HttpClient _client = new HttpClient();

        static Query()
        {
            string url = Environment.GetEnvironmentVariable("HELIUM_MUSICBRAINZ_URL");
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                DefaultServer = uri.Host;
                DefaultPort = uri.Port;
                DefaultUrlScheme = uri.Scheme;
            }
        }

        public Query(string appName, string appVersion)
            : this($"{appName}/{appVersion}")
        {
        }

        public Query(string userAgent)
        {
            _client.DefaultRequestHeaders.UserAgent.ParseAdd(string.IsNullOrWhiteSpace(userAgent) ? "MetaBrainz.MusicBrainz" : userAgent);
            _client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
        }

        /// <summary>The web service root, e.g. https://musicbrainz.org/ws/2/.</summary>
        private static string BaseUrl => $"{DefaultUrlScheme}://{DefaultServer}:{DefaultPort}/ws/2/";

        public async Task<ISearchResults<ISearchResult<IRelease>>> FindReleasesAsync(string query, int? limit = null, int? offset = null, bool simple = false, CancellationToken cancellationToken = default)
        {
            string url = $"release?query={Uri.EscapeDataString(query ?? string.Empty)}"
                         + (limit.HasValue ? $"&limit={limit}" : string.Empty)
                         + (offset.HasValue ? $"&offset={offset}" : string.Empty)
                         + (simple ? "&dismax=true" : string.Empty);
            JsonNode json = await GetAsync(url, cancellationToken);
            return new SearchResults<IRelease>(Json.List(json?["releases"], x => (ISearchResult<IRelease>)new SearchResult<IRelease>(new Release(x), Json.Int(x["score"]))));
        }

        public async Task<IRelease> LookupReleaseAsync(Guid mbid, Include inc = Include.None, CancellationToken cancellationToken = default)
        {
            return new Release(await GetAsync($"release/{mbid}" + IncText(inc, "?"), cancellationToken));
        }

        public async Task<IArtist> LookupArtistAsync(Guid mbid, Include inc = Include.None, CancellationToken cancellationToken = default)
        {
            return new Artist(await GetAsync($"artist/{mbid}" + IncText(inc, "?"), cancellationToken));
        }

        public async Task<ILabel> LookupLabelAsync(Guid mbid, Include inc = Include.None, CancellationToken cancellationToken = default)
        {
            return new Label(await GetAsync($"label/{mbid}" + IncText(inc, "?"), cancellationToken));
        }

        public async Task<IRecording> LookupRecordingAsync(Guid mbid, Include inc = Include.None, CancellationToken cancellationToken = default)
        {
            return new Recording(await GetAsync($"recording/{mbid}" + IncText(inc, "?"), cancellationToken));
        }

        /// <summary>
        /// toc (first track, last track, lead-out and track offsets) is sent when given; allMedia asks
        /// for every medium format, noStubs leaves CD stubs out.
        /// </summary>
        public async Task<IDiscIdLookupResult> LookupDiscIdAsync(string discid, int[] toc = null, Include inc = Include.None, bool allMedia = false, bool noStubs = false, CancellationToken cancellationToken = default)
        {
            string url = $"discid/{Uri.EscapeDataString(discid)}?" + IncText(inc, string.Empty)
                         + (toc != null && toc.Length > 0 ? "&toc=" + string.Join("+", toc) : string.Empty)
                         + (allMedia ? "&media-format=all" : string.Empty)
                         + (noStubs ? "&cdstubs=no" : string.Empty);
            JsonNode json = await GetAsync(url, cancellationToken);
            return json?["releases"] != null
                ? new DiscIdLookupResult(new Disc(json), null)
                : new DiscIdLookupResult(null, new CdStub(json));
        }

        private static string IncText(Include inc, string prefix)
        {
            List<string> names = new List<string>();
            void Add(Include flag, params string[] text)
            {
                if ((inc & flag) != 0)
                {
                    names.AddRange(text);
                }
            }

            Add(Include.Aliases, "aliases");
            Add(Include.ArtistCredits, "artist-credits");
            Add(Include.Artists, "artists");
            Add(Include.DiscIds, "discids");
            Add(Include.Genres, "genres");
            Add(Include.Labels, "labels");
            Add(Include.Recordings, "recordings");
            Add(Include.ReleaseGroups, "release-groups");
            Add(Include.Relationships, "artist-rels", "label-rels", "url-rels");
            Add(Include.UrlRelationships, "url-rels");
            Add(Include.WorkLevelRelationships, "work-level-rels");
            return names.Count == 0 ? string.Empty : prefix + "inc=" + string.Join("+", names.Distinct());
        }

        /// <summary>
        /// Every request is sent at once; the package's Query spaces its requests by its
        /// DelayBetweenRequests setting, which this stub does not have.
        /// </summary>
        private async Task<JsonNode> GetAsync(string relative, CancellationToken cancellationToken)
        {
            string url = BaseUrl + relative + (relative.Contains('?') ? "&" : "?") + "fmt=json";
            using HttpResponseMessage response = await _client.GetAsync(url, cancellationToken);
            string body = await response.Content.ReadAsStringAsync(cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"MusicBrainz returned {(int)response.StatusCode}: {body}", null, response.StatusCode);
            }

            return JsonNode.Parse(body);
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }

    /// <summary>JSON reading shared by the entity classes.</summary>
    internal static class Json
    {
        public static string Str(JsonNode node) => node == null ? null : node.GetValueKind() == System.Text.Json.JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();

        public static int Int(JsonNode node) => node != null && int.TryParse(Str(node), out int value) ? value : 0;

        public static Guid Id(JsonNode node) => Guid.TryParse(Str(node?["id"]), out Guid id) ? id : Guid.Empty;

        /// <summary>A missing array gives null, as the real entities do for data that was not included.</summary>
        public static IReadOnlyList<T> List<T>(JsonNode node, Func<JsonNode, T> make) =>
            node is JsonArray array ? array.Where(x => x != null).Select(make).ToList() : null;

        public static PartialDate Date(JsonNode node) => string.IsNullOrEmpty(Str(node)) ? null : new PartialDate(Str(node));
    }

    internal sealed class SearchResults<T> : ISearchResults<ISearchResult<T>>
    {
        public SearchResults(IReadOnlyList<ISearchResult<T>> results)
        {
            Results = results ?? new List<ISearchResult<T>>();
        }

        public IReadOnlyList<ISearchResult<T>> Results { get; }
    }

    internal sealed class SearchResult<T> : ISearchResult<T>
    {
        public SearchResult(T item, int score)
        {
            Item = item;
            Score = score;
        }

        public T Item { get; }
        public int Score { get; }
    }

    internal sealed class Release : IRelease
    {
        public Release(JsonNode json)
        {
            Id = Json.Id(json);
            Title = Json.Str(json?["title"]);
            Barcode = Json.Str(json?["barcode"]);
            Country = Json.Str(json?["country"]);
            Date = Json.Date(json?["date"]);
            ArtistCredit = Json.List(json?["artist-credit"], x => (INameCredit)new NameCredit(x));
            LabelInfo = Json.List(json?["label-info"], x => (ILabelInfo)new LabelInfo(x));
            Genres = Json.List(json?["genres"], x => (IGenre)new Named(x));
            Media = Json.List(json?["media"], x => (IMedium)new Medium(x));
            CoverArtArchive = json?["cover-art-archive"] == null ? null : new CoverArtArchive(json["cover-art-archive"]);
        }

        public Guid Id { get; }
        public string Title { get; }
        public string Barcode { get; }
        public string Country { get; }
        public PartialDate Date { get; }
        public IReadOnlyList<INameCredit> ArtistCredit { get; }
        public IReadOnlyList<ILabelInfo> LabelInfo { get; }
        public IReadOnlyList<IGenre> Genres { get; }
        public IReadOnlyList<IMedium> Media { get; }
        public ICoverArtArchive CoverArtArchive { get; }
    }

    internal sealed class Medium : IMedium
    {
        public Medium(JsonNode json)
        {
            Format = Json.Str(json["format"]);
            Position = Json.Int(json["position"]);
            Tracks = Json.List(json["tracks"], x => (ITrack)new Track(x));
            Discs = Json.List(json["discs"], x => (IDisc)new Disc(x));
        }

        public string Format { get; }
        public int Position { get; }
        public IReadOnlyList<ITrack> Tracks { get; }
        public IReadOnlyList<IDisc> Discs { get; }
    }

    internal sealed class Track : ITrack
    {
        public Track(JsonNode json)
        {
            Id = Json.Id(json);
            Title = Json.Str(json["title"]);
            ArtistCredit = Json.List(json["artist-credit"], x => (INameCredit)new NameCredit(x));
            Recording = json["recording"] == null ? null : new Recording(json["recording"]);
        }

        public Guid Id { get; }
        public string Title { get; }
        public IReadOnlyList<INameCredit> ArtistCredit { get; }
        public IRecording Recording { get; }
    }

    internal sealed class Recording : IRecording
    {
        public Recording(JsonNode json)
        {
            Id = Json.Id(json);
            Isrcs = Json.List(json?["isrcs"], Json.Str);
            Genres = Json.List(json?["genres"], x => (IGenre)new Named(x));
            ArtistCredit = Json.List(json?["artist-credit"], x => (INameCredit)new NameCredit(x));
        }

        public Guid Id { get; }
        public IReadOnlyList<string> Isrcs { get; }
        public IReadOnlyList<IGenre> Genres { get; }
        public IReadOnlyList<INameCredit> ArtistCredit { get; }
    }

    internal sealed class NameCredit : INameCredit
    {
        public NameCredit(JsonNode json)
        {
            Artist = json["artist"] == null ? null : new Artist(json["artist"]);
            Name = Json.Str(json["name"]) ?? Artist?.Name;
            JoinPhrase = Json.Str(json["joinphrase"]);
        }

        public string Name { get; }
        public string JoinPhrase { get; }
        public IArtist Artist { get; }
    }

    internal sealed class Artist : IArtist
    {
        public Artist(JsonNode json)
        {
            Id = Json.Id(json);
            Name = Json.Str(json?["name"]);
            Type = Json.Str(json?["type"]);
            Disambiguation = Json.Str(json?["disambiguation"]);
            Area = json?["area"] == null ? null : new Named(json["area"]);
            LifeSpan = json?["life-span"] == null ? null : new LifeSpan(json["life-span"]);
            Relationships = Json.List(json?["relations"], x => (IRelationship)new Relationship(x));
        }

        public Guid Id { get; }
        public string Name { get; }
        public string Type { get; }
        public string Disambiguation { get; }
        public IArea Area { get; }
        public ILifeSpan LifeSpan { get; }
        public IReadOnlyList<IRelationship> Relationships { get; }
    }

    internal sealed class Label : ILabel
    {
        public Label(JsonNode json)
        {
            Id = Json.Id(json);
            Name = Json.Str(json?["name"]);
            Disambiguation = Json.Str(json?["disambiguation"]);
            Area = json?["area"] == null ? null : new Named(json["area"]);
            LifeSpan = json?["life-span"] == null ? null : new LifeSpan(json["life-span"]);
            Relationships = Json.List(json?["relations"], x => (IRelationship)new Relationship(x));
        }

        public Guid Id { get; }
        public string Name { get; }
        public string Disambiguation { get; }
        public IArea Area { get; }
        public ILifeSpan LifeSpan { get; }
        public IReadOnlyList<IRelationship> Relationships { get; }
    }

    internal sealed class LabelInfo : ILabelInfo
    {
        public LabelInfo(JsonNode json)
        {
            CatalogNumber = Json.Str(json["catalog-number"]);
            Label = json["label"] == null ? null : new Label(json["label"]);
        }

        public string CatalogNumber { get; }
        public ILabel Label { get; }
    }

    internal sealed class Named : IGenre, IArea
    {
        public Named(JsonNode json)
        {
            Name = Json.Str(json["name"]);
        }

        public string Name { get; }
    }

    internal sealed class LifeSpan : ILifeSpan
    {
        public LifeSpan(JsonNode json)
        {
            Begin = Json.Date(json["begin"]);
            End = Json.Date(json["end"]);
        }

        public PartialDate Begin { get; }
        public PartialDate End { get; }
    }

    internal sealed class Relationship : IRelationship
    {
        public Relationship(JsonNode json)
        {
            Type = Json.Str(json["type"]);
            Url = Uri.TryCreate(Json.Str(json["url"]?["resource"]), UriKind.Absolute, out Uri uri) ? uri : null;
        }

        public string Type { get; }
        public Uri Url { get; }
    }

    internal sealed class CoverArtArchive : ICoverArtArchive
    {
        public CoverArtArchive(JsonNode json)
        {
            Count = Json.Int(json["count"]);
        }

        public int Count { get; }
    }

    internal sealed class Disc : IDisc
    {
        public Disc(JsonNode json)
        {
            Id = Json.Str(json["id"]);
            Releases = Json.List(json["releases"], x => (IRelease)new Release(x));
        }

        public string Id { get; }
        public IReadOnlyList<IRelease> Releases { get; }
    }

    internal sealed class CdStub : ICdStub
    {
        public CdStub(JsonNode json)
        {
            Artist = Json.Str(json?["artist"]);
            Title = Json.Str(json?["title"]);
            Tracks = Json.List(json?["tracks"], x => (ISimpleTrack)new SimpleTrack(x));
        }

        public string Artist { get; }
        public string Title { get; }
        public IReadOnlyList<ISimpleTrack> Tracks { get; }
    }

    internal sealed class SimpleTrack : ISimpleTrack
    {
        public SimpleTrack(JsonNode json)
        {
            Artist = Json.Str(json["artist"]);
            Title = Json.Str(json["title"]);
            Length = TimeSpan.FromMilliseconds(Json.Int(json["length"]));
        }

        public string Artist { get; }
        public string Title { get; }
        public TimeSpan Length { get; }
    }

    internal sealed class DiscIdLookupResult : IDiscIdLookupResult
    {
        public DiscIdLookupResult(IDisc disc, ICdStub stub)
        {
            Disc = disc;
            Stub = stub;
        }

        public IDisc Disc { get; }
        public ICdStub Stub { get; }
    }
}
