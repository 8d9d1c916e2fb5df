using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace Helium.Downloading.ListenBrainz;

/// <summary>
/// Fetches pre-computed similar artists from the ListenBrainz Labs API (public, no token needed).
/// Artists are matched by MusicBrainz artist MBID.
/// </summary>
/// <remarks>See <see href="https://labs.api.listenbrainz.org/similar-artists">labs similar-artists API docs</see>.</remarks>
public class ListenBrainzSimilarArtistsClient
{
    /// <summary>
    /// The labs service address; HELIUM_LISTENBRAINZ_LABS_URL sets it at start (e.g. a local stand-in server).
    /// </summary>
    public static string ServiceUrl { get; set; } = Environment.GetEnvironmentVariable("HELIUM_LISTENBRAINZ_LABS_URL") ?? "https://labs.api.listenbrainz.org";

    private static string BaseUrl => ServiceUrl.TrimEnd('/') + "/similar-artists/json";
    /// <summary>
    /// This is appended to the query string without escaping, so it must contain only URL-safe
    /// characters.
    /// </summary>
    private const string Algorithm = "session_based_days_1800_session_300_contribution_3_threshold_10_limit_100_filter_True_skip_30";

    private static readonly HttpClient SharedHttpClient = CreateHttpClient();

    private readonly HttpClient _httpClient;

    public ListenBrainzSimilarArtistsClient(HttpClient? httpClient = null)
    {
        _httpClient = httpClient ?? SharedHttpClient;
    }

    /// <summary>
    /// Returns up to <paramref name="limit"/> similar artist names in descending score order.
    /// Returns an empty list when no MBID is given or the service returns no data.
    /// </summary>
    public async Task<List<string>> GetSimilarArtistNamesAsync(string artistMbid, int limit = 20, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrEmpty(artistMbid))
        {
            return [];
        }

        var url = $"{BaseUrl}?artist_mbids={Uri.EscapeDataString(artistMbid)}&algorithm={Algorithm}";
        // GetFromJsonAsync throws on a non-success status, so only a JSON null body reaches the
        // null check below.
        var results = await _httpClient.GetFromJsonAsync<List<SimilarArtistResult>>(url, cancellationToken);

        if (results is null)
        {
            return [];
        }

        // Nameless entries are dropped before Take, so up to limit named artists come back. A
        // limit of zero or less yields an empty list.
        return results
            .Where(r => !string.IsNullOrEmpty(r.Name))
            .OrderByDescending(r => r.Score)
            .Take(limit)
            .Select(r => r.Name!)
            .ToList();
    }

    private static HttpClient CreateHttpClient()
    {
        var client = new HttpClient();
        client.DefaultRequestHeaders.UserAgent.ParseAdd("HeliumMusicManager/1.0 (+https://www.music-manager.example)");
        return client;
    }

    private class SimilarArtistResult
    {
        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("score")]
        public double Score { get; set; }
    }
}
