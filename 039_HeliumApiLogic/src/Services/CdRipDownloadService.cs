/*
 * Serves a CD-rip lookup flow against Discogs or MusicBrainz: searching for releases, fetching one
 * release with its track list, and serving its cover art and search thumbnails. Search results and
 * release details are mapped into API response items, and the image sources they point at are
 * stored in the shared memory cache for 30 minutes so the cover art and thumbnail endpoints can
 * find them later. Cover art is read from a local picture file whose path GetReleaseAsync caches,
 * and GetCoverArtAsync re-runs that lookup when the cached path is gone. Thumbnails are downloaded
 * over HTTPS only from a fixed host list, using a remote URL cached by SearchAsync or, for
 * MusicBrainz, a Cover Art Archive URL built from the release id, and the downloaded bytes are
 * cached in turn. Every source string passes through NormalizeSource, so anything other than
 * MusicBrainz is handled as Discogs.
 */
using Helium.Api.Models.Entities.Response;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Services;
using Helium.Downloading;
using Helium.Downloading.Discogs;
using Helium.Downloading.MusicBrainz;
using BrateRix.Abstractions.Entities.Enums;
using Microsoft.Extensions.Caching.Memory;
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Logic.Services
{
    public class CdRipDownloadService : ICdRipDownloadService
    {
        /// <summary>
        /// Lifetime applied to every cache entry this class writes: thumbnail URLs, cover-art file
        /// paths and thumbnail bytes.
        /// </summary>
        private static readonly TimeSpan CoverArtCacheDuration = TimeSpan.FromMinutes(30);

        public const string SOURCE_DISCOGS = "Discogs";
        public const string SOURCE_MUSICBRAINZ = "MusicBrainz";

        /// <summary>
        /// Hosts permitted for thumbnail downloads; IsAllowedThumbnailUrl accepts an exact match or
        /// any subdomain of these, e.g. img.discogs.com matches discogs.com.
        /// </summary>
        private static readonly string[] AllowedThumbnailHosts = new[] { "discogs.com", "coverartarchive.org", "archive.org", "musicbrainz.org" };
        /// <summary>
        /// Static, so every thumbnail fetch from every instance goes through the same client with
        /// the timeout and User-Agent header set in CreateThumbnailClient.
        /// </summary>
        private static readonly HttpClient ThumbnailClient = CreateThumbnailClient();
        // The downloading plugins only require IPluginHelpers for the track-scraping path, which we don't use in the CD rip flow.
        private static readonly BrateRix.Abstractions.Interfaces.IPluginHelpers PluginHelpers = new NoOpPluginHelpers();

        private IExtendedLogging _extendedLogging;
        /// <summary>
        /// Shared across the search, release, cover-art and thumbnail calls; entries written by one
        /// method are read by another, so the key builders below must produce identical keys for
        /// the same source and release id.
        /// </summary>
        private IMemoryCache _memoryCache;
        private IImLog _imLog;

        public CdRipDownloadService(IExtendedLogging extendedLogging, IMemoryCache memoryCache, IImLog log)
        {
            _extendedLogging = extendedLogging;
            _memoryCache = memoryCache;
            _imLog = log;
        }

        /// <summary>
        /// Requests exceeding the 15-second timeout surface as TaskCanceledException, which
        /// FetchThumbnailAsync logs as a timeout rather than rethrowing.
        /// </summary>
        private static HttpClient CreateThumbnailClient()
        {
            HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
            client.DefaultRequestHeaders.UserAgent.ParseAdd("Helium-Streamer/18 ( https://www.media-app.example )");

            return client;
        }

        /// <summary>
        /// Builds a search payload from the request, runs it against MusicBrainz or Discogs, and
        /// maps each match into a response item. For each match with an acceptable thumbnail, the
        /// plugin's remote thumbnail URL is cached under the source and release id so
        /// GetThumbnailAsync can fetch it later without repeating the search. A null request is
        /// tolerated: NormalizeSource and BuildPayload both use null-conditional access, giving a
        /// Discogs artist/album search with empty strings.
        /// </summary>
        public async Task<List<Models.Entities.Response.CdRipSearchResultItem>> SearchAsync(CdRipSearchRequest request, CancellationToken cancellationToken)
        {
            string source = NormalizeSource(request?.Source);
            TrackDownloadPayload payload = BuildPayload(request);

            List<BrateRix.Abstractions.Entities.PluginTrackSearchResult> matches;

            if (source == SOURCE_MUSICBRAINZ)
            {
                matches = await MusicBrainzAlbumService.GetTrackInformationSearch(payload);
            }
            else
            {
                matches = await SearchDiscogsAsync(payload);
            }

            // Cancellation is only checked after the plugin search returns, since neither search
            // call receives the token.
            cancellationToken.ThrowIfCancellationRequested();

            List<Models.Entities.Response.CdRipSearchResultItem> result = new();

            // A null plugin result is treated as no matches, giving an empty list instead of an
            // exception in the loop.
            if (matches == null)
            {
                matches = new();
            }

            foreach (BrateRix.Abstractions.Entities.PluginTrackSearchResult match in matches)
            {
                Models.Entities.Response.CdRipSearchResultItem item = MapSearchResult(source, match);

                // HasThumbnail is true only when the URL passed the host allow-list and a release
                // id exists, so only such URLs enter the cache.
                if (item.HasThumbnail)
                {
                    _memoryCache.Set(ThumbnailUrlCacheKey(source, item.ReleaseId), match.ThumbnailUrl, CoverArtCacheDuration);
                }

                result.Add(item);
            }

            _imLog.Info($"CdRipDownloadService.SearchAsync source={source} mode={payload.Mode} returned {result.Count} matches.");

            return result;
        }

        /// <summary>
        /// Fetches a release with its full track list and maps it to a detail response; returns
        /// null for a blank release id, or when the plugin yields nothing or an album without a
        /// title. When the plugin's picture file exists on disk, its path is cached so
        /// GetCoverArtAsync can read the image later.
        /// </summary>
        public async Task<Models.Entities.Response.CdRipReleaseDetail> GetReleaseAsync(string source, string releaseId, CancellationToken cancellationToken)
        {
            string normalizedSource = NormalizeSource(source);

            if (string.IsNullOrWhiteSpace(releaseId))
            {
                return null;
            }

            BrateRix.Abstractions.Entities.PluginAlbumInformation albumInformation;

            if (normalizedSource == SOURCE_MUSICBRAINZ)
            {
                albumInformation = await MusicBrainzTrackService.GetAlbumWithTrackInformation(releaseId, 0, PluginHelpers, cancellationToken);
            }
            else
            {
                DiscogsTrackService discogsTrackService = new DiscogsTrackService();

                // Discogs is queried through the release's API URL built from the id, whereas
                // MusicBrainz takes the bare id.
                albumInformation = await discogsTrackService.GetAlbumWithTrackInformation("https://api.discogs.com/releases/" + releaseId, cancellationToken, PluginHelpers, _extendedLogging, true, -1);
            }

            if (albumInformation == null || string.IsNullOrEmpty(albumInformation.Title))
            {
                return null;
            }

            string pictureFile = albumInformation.PictureFile;
            // Cover art counts only if the plugin returned a path and the file is on disk at this
            // moment.
            bool hasCoverArt = !string.IsNullOrEmpty(pictureFile) && File.Exists(pictureFile);

            if (hasCoverArt)
            {
                _memoryCache.Set(CoverArtCacheKey(normalizedSource, releaseId), pictureFile, CoverArtCacheDuration);
            }

            return MapReleaseDetail(normalizedSource, releaseId, albumInformation, hasCoverArt);
        }

        /// <summary>
        /// Returns the cover image bytes for a release from the file path cached by
        /// GetReleaseAsync. If the path is not cached, is empty, or the file no longer exists, it
        /// calls GetReleaseAsync again, which re-fetches the release and caches a fresh path, then
        /// reads the cache a second time. Returns null for a blank release id or when no cover art
        /// can be obtained.
        /// </summary>
        public async Task<CdRipCoverArtResult> GetCoverArtAsync(string source, string releaseId, CancellationToken cancellationToken)
        {
            string normalizedSource = NormalizeSource(source);

            if (string.IsNullOrWhiteSpace(releaseId))
            {
                return null;
            }

            string pictureFile;

            if (!_memoryCache.TryGetValue(CoverArtCacheKey(normalizedSource, releaseId), out pictureFile) || string.IsNullOrEmpty(pictureFile) || !File.Exists(pictureFile))
            {
                // Force a fresh fetch in case the cache expired and the temp file was cleaned up.
                Models.Entities.Response.CdRipReleaseDetail detail = await GetReleaseAsync(normalizedSource, releaseId, cancellationToken);

                // The second cache lookup does not repeat the File.Exists test; it relies on
                // GetReleaseAsync having just checked the file before caching the path.
                if (detail == null || !detail.HasCoverArt || !_memoryCache.TryGetValue(CoverArtCacheKey(normalizedSource, releaseId), out pictureFile) || string.IsNullOrEmpty(pictureFile))
                {
                    return null;
                }
            }

            byte[] bytes = await File.ReadAllBytesAsync(pictureFile, cancellationToken);

            // The content type comes from the file extension via GetContentType.
            return new CdRipCoverArtResult { Content = bytes, ContentType = GetContentType(pictureFile) };
        }

        /// <summary>
        /// Returns thumbnail bytes for a search result, trying the cached bytes first, then the
        /// remote URL cached by SearchAsync. For MusicBrainz with no cached URL it builds the Cover
        /// Art Archive 250-pixel front image URL from the release id; Discogs without a cached URL
        /// returns null. Only successful downloads are cached, so a failed fetch is attempted again
        /// on the next call.
        /// </summary>
        public async Task<CdRipCoverArtResult> GetThumbnailAsync(string source, string releaseId, CancellationToken cancellationToken)
        {
            string normalizedSource = NormalizeSource(source);

            if (string.IsNullOrWhiteSpace(releaseId))
            {
                return null;
            }

            string bytesKey = ThumbnailBytesCacheKey(normalizedSource, releaseId);

            if (_memoryCache.TryGetValue(bytesKey, out CdRipCoverArtResult cachedResult))
            {
                return cachedResult;
            }

            string remoteUrl;

            if (!_memoryCache.TryGetValue(ThumbnailUrlCacheKey(normalizedSource, releaseId), out remoteUrl) || string.IsNullOrWhiteSpace(remoteUrl))
            {
                // The search endpoint caches the plugin's own pre-resolved thumbnail URL per result.
                // When the user picks a release whose thumbnail isn't cached (e.g. via a direct URL),
                // fall back to the well-known Cover Art Archive URL shape ourselves.
                if (normalizedSource != SOURCE_MUSICBRAINZ)
                {
                    // Discogs thumbnails are an opaque Discogs image URL, only available via the search cache.
                    return null;
                }

                remoteUrl = "https://coverartarchive.org/release/" + releaseId + "/front-250";
            }

            // Both cached and constructed URLs must pass the HTTPS and host allow-list check
            // before any request is sent.
            if (!IsAllowedThumbnailUrl(remoteUrl))
            {
                return null;
            }

            CdRipCoverArtResult result = await FetchThumbnailAsync(remoteUrl, cancellationToken);

            if (result != null)
            {
                _memoryCache.Set(bytesKey, result, CoverArtCacheDuration);
            }

            return result;
        }

        /// <summary>
        /// Downloads one thumbnail, returning null on a non-success status, an empty body, a
        /// network error or the client timeout. A TaskCanceledException is caught only while the
        /// caller's token is not cancelled, which identifies the client timeout; a cancellation
        /// requested by the caller still propagates.
        /// </summary>
        private async Task<CdRipCoverArtResult> FetchThumbnailAsync(string remoteUrl, CancellationToken cancellationToken)
        {
            try
            {
                using (HttpResponseMessage response = await ThumbnailClient.GetAsync(remoteUrl, cancellationToken))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }

                    byte[] bytes = await response.Content.ReadAsByteArrayAsync(cancellationToken);

                    if (bytes.Length == 0)
                    {
                        return null;
                    }

                    return new CdRipCoverArtResult
                    {
                        Content = bytes,
                        ContentType = response.Content.Headers.ContentType?.MediaType ?? "image/jpeg",
                    };
                }
            }
            catch (HttpRequestException ex)
            {
                _imLog.Info($"CdRipDownloadService thumbnail fetch failed for {remoteUrl}: {ex.Message}");

                return null;
            }
            catch (TaskCanceledException) when (!cancellationToken.IsCancellationRequested)
            {
                _imLog.Info($"CdRipDownloadService thumbnail fetch timed out for {remoteUrl}.");

                return null;
            }
        }

        /// <summary>
        /// Maps one plugin search match to a response item. MusicBrainz matches use the plugin id
        /// as the release id, while for Discogs the last path segment of the plugin id is used,
        /// e.g. "/releases/12345" yields "12345". The thumbnail URL points at this API's own
        /// thumbnail endpoint with the source and id escaped, not at the remote host.
        /// </summary>
        private static Models.Entities.Response.CdRipSearchResultItem MapSearchResult(string source, BrateRix.Abstractions.Entities.PluginTrackSearchResult match)
        {
            (string artist, string album) = SplitTitle(match.Artist, match.Album, match.Title);

            string releaseId = source == SOURCE_MUSICBRAINZ
                ? match.Id
                : ExtractDiscogsReleaseId(match.Id);

            bool hasThumbnail = IsAllowedThumbnailUrl(match.ThumbnailUrl) && !string.IsNullOrWhiteSpace(releaseId);

            return new Models.Entities.Response.CdRipSearchResultItem
            {
                ReleaseId = releaseId,
                Title = match.Title,
                Artist = artist,
                Album = album,
                Format = match.Format,
                Label = match.Label,
                CatalogNumber = match.CatalogNumber,
                Year = match.Year,
                Country = match.Country,
                Genre = match.Genre,
                Barcode = match.Barcode,
                ResourceUrl = match.ResourceUrl,
                HasThumbnail = hasThumbnail,
                ThumbnailUrl = hasThumbnail ? "/api/v5/cdripdownload/thumbnail?source=" + Uri.EscapeDataString(source) + "&releaseId=" + Uri.EscapeDataString(releaseId) : null,
                Score = match.Score,
                Exact = match.Exact
            };
        }

        /// <summary>
        /// Builds the release detail and its track items; a null TrackList yields an empty track
        /// list. Each track's Discogs release id falls back to the album-level one when the track
        /// has none, while the MusicBrainz album id always comes from the album. CoverArtUrl points
        /// at this API's cover art endpoint only when hasCoverArt is true.
        /// </summary>
        private static Models.Entities.Response.CdRipReleaseDetail MapReleaseDetail(string source, string releaseId, BrateRix.Abstractions.Entities.PluginAlbumInformation albumInformation, bool hasCoverArt)
        {
            string discogsAlbumId = GetExternalId(albumInformation.ExternalIds, PluginExternalIds.DiscogsReleaseId);
            string musicBrainzAlbumId = GetExternalId(albumInformation.ExternalIds, PluginExternalIds.MusicBrainzAlbumId);

            List<Models.Entities.Response.CdRipTrackItem> tracks = new();

            foreach (BrateRix.Abstractions.Entities.PluginTrackInformation track in albumInformation.TrackList ?? new())
            {
                string trackDiscogsAlbumId = GetExternalId(track.ExternalIds, PluginExternalIds.DiscogsReleaseId);

                tracks.Add(new Models.Entities.Response.CdRipTrackItem
                {
                    TrackNumber = track.CurrentTrack,
                    TotalTracks = track.TotalTracks,
                    CdNumber = track.CurrentCd,
                    TotalCds = track.TotalCds,
                    Title = track.Title,
                    Artist = track.Artist,
                    Album = track.Album,
                    Genre = track.Genre,
                    Isrc = track.Isrc,
                    Duration = track.Duration,
                    DiscogsReleaseId = string.IsNullOrEmpty(trackDiscogsAlbumId) ? discogsAlbumId : trackDiscogsAlbumId,
                    DiscogsArtistId = GetExternalId(track.ExternalIds, PluginExternalIds.DiscogsArtistId),
                    MusicBrainzAlbumId = musicBrainzAlbumId,
                    MusicBrainzRecordingId = GetExternalId(track.ExternalIds, PluginExternalIds.MusicBrainzTrackId),
                });
            }

            return new Models.Entities.Response.CdRipReleaseDetail
            {
                Source = source,
                ReleaseId = releaseId,
                Title = albumInformation.Title,
                Artist = albumInformation.Artist,
                AlbumArtist = albumInformation.AlbumArtist,
                ReleaseYear = albumInformation.ReleaseYear,
                Genre = albumInformation.Genre,
                Style = albumInformation.Style,
                Publisher = albumInformation.Publisher,
                CatalogNumber = albumInformation.CatalogNumber,
                Barcode = albumInformation.Barcode,
                CurrentCd = albumInformation.CurrentCD,
                TotalCds = albumInformation.TotalCDs,
                ReleaseType = (int)albumInformation.ReleaseType,
                Series = albumInformation.Series,
                HasCoverArt = hasCoverArt,
                CoverArtUrl = hasCoverArt ? "/api/v5/cdripdownload/coverart?source=" + Uri.EscapeDataString(source) + "&releaseId=" + Uri.EscapeDataString(releaseId) : null,
                Tracks = tracks
            };
        }

        /// <summary>
        /// Returns null both when the dictionary is null and when it lacks the requested id type.
        /// </summary>
        private static string GetExternalId(IDictionary<PluginExternalIds, string> externalIds, PluginExternalIds idType)
        {
            if (externalIds == null || !externalIds.TryGetValue(idType, out string value))
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Barcode and catalog-number searches send a single prefixed query ("bc:" or "cat:") with
        /// an empty second argument; otherwise artist and album are passed separately.
        /// </summary>
        private static async Task<List<BrateRix.Abstractions.Entities.PluginTrackSearchResult>> SearchDiscogsAsync(TrackDownloadPayload payload)
        {
            DiscogsAlbumService albumService = new DiscogsAlbumService(null);

            switch (payload.Mode)
            {
                case TrackDownloadMode.Barcode:
                    return await albumService.Search("bc:" + payload.Barcode, string.Empty, 0);
                case TrackDownloadMode.CatalogNumber:
                    return await albumService.Search("cat:" + payload.CatalogNumber, string.Empty, 0);
                default:
                    return await albumService.Search(payload.Artist, payload.Album, 0);
            }
        }

        /// <summary>
        /// Picks the search mode by priority: a non-blank barcode wins, then a catalog number, else
        /// artist/album. For example, a request with both a barcode and a catalog number searches
        /// by barcode only. Null fields become empty strings so the payload never carries nulls.
        /// </summary>
        private static TrackDownloadPayload BuildPayload(CdRipSearchRequest request)
        {
            string artist = request?.Artist ?? string.Empty;
            string album = request?.Album ?? string.Empty;
            string barcode = request?.Barcode ?? string.Empty;
            string catalogNumber = request?.CatalogNumber ?? string.Empty;

            TrackDownloadMode mode = TrackDownloadMode.ArtistAlbum;

            if (!string.IsNullOrWhiteSpace(barcode))
            {
                mode = TrackDownloadMode.Barcode;
            }
            else if (!string.IsNullOrWhiteSpace(catalogNumber))
            {
                mode = TrackDownloadMode.CatalogNumber;
            }

            return new TrackDownloadPayload(mode, artist, album, barcode, catalogNumber);
        }

        /// <summary>
        /// Case-insensitive: "musicbrainz" maps to the MusicBrainz constant, and anything else,
        /// including null or an unknown name, maps to Discogs.
        /// </summary>
        private static string NormalizeSource(string source)
        {
            return string.Equals(source, SOURCE_MUSICBRAINZ, StringComparison.OrdinalIgnoreCase) ? SOURCE_MUSICBRAINZ : SOURCE_DISCOGS;
        }

        /// <summary>
        /// Each key kind has its own prefix and includes the normalized source, so the same release
        /// id from the two sources, or a path versus a URL versus bytes, never share an entry.
        /// </summary>
        private static string CoverArtCacheKey(string source, string releaseId)
        {
            return "cdrip-cover:" + source + ":" + releaseId;
        }

        private static string ThumbnailUrlCacheKey(string source, string releaseId)
        {
            return "cdrip-thumburl:" + source + ":" + releaseId;
        }

        private static string ThumbnailBytesCacheKey(string source, string releaseId)
        {
            return "cdrip-thumbbytes:" + source + ":" + releaseId;
        }

        private static bool IsAllowedThumbnailUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return false;
            }

            if (uri.Scheme != Uri.UriSchemeHttps)
            {
                return false;
            }

            string host = uri.Host;

            return AllowedThumbnailHosts.Any(allowed => host.Equals(allowed, StringComparison.OrdinalIgnoreCase) || host.EndsWith("." + allowed, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Blank input yields an empty string, which makes MapSearchResult report no thumbnail for
        /// that match.
        /// </summary>
        private static string ExtractDiscogsReleaseId(string resourceUrl)
        {
            if (string.IsNullOrWhiteSpace(resourceUrl))
            {
                return string.Empty;
            }

            string[] segments = resourceUrl.Split('/', StringSplitOptions.RemoveEmptyEntries);

            return segments.LastOrDefault(s => !string.IsNullOrWhiteSpace(s)) ?? string.Empty;
        }

        /// <summary>
        /// Uses the given artist unchanged when present. Otherwise splits the title at the first "
        /// - ": "Artist - Album" gives ("Artist", "Album"), with a non-blank given album still
        /// taking precedence. With no separator, or one at position 0, the artist stays as given
        /// and the whole title becomes the album when none was given.
        /// </summary>
        private static (string Artist, string Album) SplitTitle(string artist, string album, string title)
        {
            if (!string.IsNullOrWhiteSpace(artist))
            {
                return (artist, album);
            }

            if (string.IsNullOrWhiteSpace(title))
            {
                return (artist, album);
            }

            int separatorIndex = title.IndexOf(" - ", StringComparison.Ordinal);

            if (separatorIndex <= 0)
            {
                return (artist, string.IsNullOrWhiteSpace(album) ? title : album);
            }

            string parsedArtist = title.Substring(0, separatorIndex).Trim();
            string parsedAlbum = title.Substring(separatorIndex + 3).Trim();

            return (parsedArtist, string.IsNullOrWhiteSpace(album) ? parsedAlbum : album);
        }

        /// <summary>
        /// Any extension not listed, including ".jpg" and a missing one, defaults to JPEG.
        /// </summary>
        private static string GetContentType(string file)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();

            return extension switch
            {
                ".png" => "image/png",
                ".gif" => "image/gif",
                ".webp" => "image/webp",
                ".bmp" => "image/bmp",
                _ => "image/jpeg",
            };
        }

        /// <summary>
        /// A no-op <see cref="BrateRix.Abstractions.Interfaces.IPluginHelpers"/> implementation. The downloading plugins only invoke
        /// <c>ExtractRemix</c> on the track-scraping path, which the CD rip flow never triggers (scrape is disabled).
        /// </summary>
        private sealed class NoOpPluginHelpers : BrateRix.Abstractions.Interfaces.IPluginHelpers
        {
            public void ExtractRemix(BrateRix.Abstractions.Entities.PluginAlbumInformation albumInformation)
            {
            }
        }
    }
}
