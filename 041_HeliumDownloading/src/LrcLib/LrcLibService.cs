/*
 * Fetches lyrics for a track from an LRCLIB service at BaseUrl. FetchLyrics first asks the
 * exact-match endpoint and, unless exactOnly is set, falls back to the search endpoint, where
 * FindBestMatch picks one entry from the returned list. Network, status and JSON failures at
 * either step become a miss rather than an exception, so the caller gets null when nothing
 * suitable was found.
 */
using System.Text.Json;

namespace Helium.Downloading.LrcLib;

public record LrcLibRequest(string ArtistName, string AlbumName, string TrackName, int Duration)
{
}

public record LrcLibResponse(
    int Id,
    string Name,
    string TrackName,
    string ArtistName,
    string AlbumName,
    double? Duration,
    bool Instrumental,
    string PlainLyrics,
    string SyncedLyrics)
{
}

public class LrcLibService
{
    /// <summary>
    /// The service address; HELIUM_LRCLIB_URL sets it at start (e.g. a local stand-in server).
    /// </summary>
    public static string BaseUrl { get; set; } = Environment.GetEnvironmentVariable("HELIUM_LRCLIB_URL") ?? "https://lrclib.net";

    private static readonly JsonSerializerOptions _serializerOptions = new JsonSerializerOptions
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true
    };

    /// <summary>
    /// Returns null when the exact lookup misses and either exactOnly is set or the search finds no
    /// suitable entry.
    /// </summary>
    public static async Task<LrcLibResponse> FetchLyrics(LrcLibRequest request, bool exactOnly)
    {
        (bool exactResult, LrcLibResponse? exactSearchResult) = await FetchExactLyrics(request);
        if (exactResult)
        {
            return exactSearchResult;
        }
        
        if (!exactOnly)
        {
            (bool searchResult, LrcLibResponse? fuzzySearchResult) = await FetchSearchLyrics(request);
            if (searchResult)
            {
                return fuzzySearchResult;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns (true, response) only for a success status whose body deserializes to a non-null
    /// response. Any other outcome, thrown errors included, gives (false, null).
    /// </summary>
    private static async Task<(bool, LrcLibResponse)> FetchExactLyrics(LrcLibRequest request)
    {
        string? url = await LrcLibUrlHelper.ToApiGetUrlAsync(request);
        url = $"{BaseUrl}{url}";
        
        try
        {
            using HttpClient httpClient = new HttpClient();
            // A new client is created and disposed for each request, each carrying a fixed
            // User-Agent header.
            httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("HeliumMusicManager/1.0 (+https://www.musicapp.example)");
            using HttpResponseMessage response = await httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                string content = await response.Content.ReadAsStringAsync();
                LrcLibResponse? parseResponse = ParseResponse(content);
                if (parseResponse != null)
                {
                    return (true, parseResponse);
                }
            }
        }
        catch
        {
            return (false, null);
        }

        return (false, null);
    }
    
    /// <summary>
    /// A successful search reports true even when FindBestMatch finds nothing, in which case the
    /// response is null.
    /// </summary>
    private static async Task<(bool, LrcLibResponse)> FetchSearchLyrics(LrcLibRequest request)
    {
        string? url = await LrcLibUrlHelper.ToApiSearchUrlAsync(request);
        url = $"{BaseUrl}{url}";

        try
        {
            using HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("HeliumMusicManager/1.0 (+https://www.musicapp.example)");
            using HttpResponseMessage response = await httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                string content = await response.Content.ReadAsStringAsync();
                try
                {
                    List<LrcLibResponse> results = JsonSerializer.Deserialize<List<LrcLibResponse>>(content, _serializerOptions);
                    LrcLibResponse? match = FindBestMatch(results, request);
                    return (true, match);
                }
                catch (Exception)
                {
                    return (false, null);
                }
            }
        }
        catch
        {
            return (false, null);
        }

        return (false, null);
    }

    /// <summary>
    /// Prefers entries with synced lyrics, picking the one whose Duration is nearest the requested
    /// one, with a missing Duration counting as zero. For a request of 200 with synced entries of
    /// 195 and 210, the 195 entry wins. Without synced entries, the nearest entry is returned only
    /// if it has plain lyrics; an empty list gives null.
    /// </summary>
    private static LrcLibResponse FindBestMatch(List<LrcLibResponse> results, LrcLibRequest request)
    {
        List<LrcLibResponse> synced = results.Where(x => x.SyncedLyrics != null).ToList();
        if (synced.Count != 0)
        {
            return synced.MinBy(item => Math.Abs((item.Duration ?? default) - request.Duration));
        }

        LrcLibResponse? closest = results.MinBy(item => Math.Abs((item.Duration ?? default) - request.Duration));
        if (closest != null && !string.IsNullOrEmpty(closest.PlainLyrics))
        {
            return closest;
        }
        
        return null;
    }
    
    /// <summary>
    /// Deserialization errors give null instead of throwing.
    /// </summary>
    private static LrcLibResponse ParseResponse(string json)
    {
        try
        {
            return JsonSerializer.Deserialize<LrcLibResponse>(json, _serializerOptions);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
