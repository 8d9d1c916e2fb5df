using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace Helium.Downloading.MusicBrainz;

/// <summary>
/// Searches MusicBrainz for an artist by name and returns the matching artist MBID, if any.
/// </summary>
/// <remarks>
/// MusicBrainz asks unauthenticated clients to stay under ~1 request/second and to identify
/// themselves with a meaningful User-Agent — see <see href="https://musicbrainz.org/doc/MusicBrainz_API/Rate_Limiting">rate limiting docs</see>.
/// Requests are serialized process-wide via <see cref="Gate"/> and a ~1.1 s gap so bursts
/// do not trip the server's rate limiter.
/// </remarks>
public class MusicBrainzArtistSearch
{
    /// <summary>
    /// 1100 ms leaves a 100 ms margin over one request per second. For example, if the last request
    /// finished 400 ms ago, the next one waits 700 ms.
    /// </summary>
    private static readonly TimeSpan MinRequestInterval = TimeSpan.FromMilliseconds(1100);

    /// <summary>Serializes outbound MusicBrainz QPS across all search instances in the process.</summary>
    private static readonly SemaphoreSlim Gate = new(1, 1);

    private static readonly HttpClient SharedHttpClient = CreateHttpClient();

    /// <summary>UTC time of the last completed MusicBrainz request (guarded by <see cref="Gate"/>).</summary>
    private static DateTime _lastRequestUtc = DateTime.MinValue;

    // https://musicbrainz.org/doc/Development/XML_Web_Service/Version_2#Searching
    private static string SearchUrl => $"{MetaBrainz.MusicBrainz.Query.DefaultUrlScheme}://{MetaBrainz.MusicBrainz.Query.DefaultServer}:{MetaBrainz.MusicBrainz.Query.DefaultPort}/ws/2/artist";
    /// <summary>
    /// This score is paired with an exact name check below, so a high score alone never accepts a
    /// result.
    /// </summary>
    private const int MIN_SCORE = 90; // MusicBrainz search score ranges 0-100; 100 is an exact match.

    private readonly HttpClient _httpClient;

    public MusicBrainzArtistSearch(HttpClient? httpClient = null)
    {
        // Fall back to a shared instance rather than a fresh `new HttpClient()` per construction.
        _httpClient = httpClient ?? SharedHttpClient;
    }

    /// <summary>
    /// Looks up the MusicBrainz artist MBID for an artist name.
    /// Returns null when no confident match is found.
    /// </summary>
    public async Task<string?> FindArtistIdByNameAsync(string artistName, CancellationToken cancellationToken = default)
    {
        // Blank names return null without a request, so they never use up a rate-limit slot.
        if (string.IsNullOrWhiteSpace(artistName))
        {
            return null;
        }

        // Quote the name so MusicBrainz matches the whole string instead of tokenizing it.
        var escaped = artistName.Replace("\\", "\\\\").Replace("\"", "\\\"");
        // Backslashes are doubled before quotes are escaped, so the backslash added in front of a
        // quote is not doubled again. The quoted term is then URL-encoded as a whole.
        var query = Uri.EscapeDataString($"artist:\"{escaped}\"");
        var url = $"{SearchUrl}?query={query}&limit=5&fmt=json";

        var response = await GetThrottledAsync(url, cancellationToken);

        // The first of up to five results that passes both checks wins. Names that differ only in
        // case still match. A null response or artist list yields null.
        var match = response?.Artists?.FirstOrDefault(a =>
            a.Score >= MIN_SCORE && string.Equals(a.Name, artistName, StringComparison.OrdinalIgnoreCase));

        return match?.Id;
    }

    private async Task<SearchResponse?> GetThrottledAsync(string url, CancellationToken cancellationToken)
    {
        // If cancellation happens while waiting here, it throws before the try, so Release is
        // never called for a slot that was not taken.
        await Gate.WaitAsync(cancellationToken);
        try
        {
            // On the first call _lastRequestUtc is MinValue, so elapsed is huge, the delay is
            // negative, and nothing waits.
            var elapsed = DateTime.UtcNow - _lastRequestUtc;
            var delay = MinRequestInterval - elapsed;
            if (delay > TimeSpan.Zero)
            {
                // The delay runs while the gate is held, so other callers queue behind it instead
                // of all sleeping and then firing together.
                await Task.Delay(delay, cancellationToken);
            }

            try
            {
                return await _httpClient.GetFromJsonAsync<SearchResponse>(url, cancellationToken);
            }
            finally
            {
                // The time is stamped in finally, so failed or cancelled requests still count. The
                // gap is measured from when a request completes, not when it starts.
                _lastRequestUtc = DateTime.UtcNow;
            }
        }
        finally
        {
            Gate.Release();
        }
    }

    // MusicBrainz requires a meaningful User-Agent and rate-limits to ~1 req/s.
    // https://musicbrainz.org/doc/MusicBrainz_API/Rate_Limiting
    private static HttpClient CreateHttpClient()
    {
        var client = new HttpClient();
        client.DefaultRequestHeaders.UserAgent.ParseAdd("HeliumMusicManager/1.0 (+https://www.music-manager.example)");
        return client;
    }

    private class SearchResponse
    {
        [JsonPropertyName("artists")]
        public List<ArtistResult>? Artists { get; set; }
    }

    private class ArtistResult
    {
        [JsonPropertyName("id")]
        public string? Id { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("score")]
        public int Score { get; set; }
    }
}
