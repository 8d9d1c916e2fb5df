/*
 * Talks to the ListenBrainz HTTP API to check a user token and to submit either a playing-now
 * notice or a finished listen. Both submit methods go through SubmitAsync, which builds the
 * private request classes below to match the JSON shape, serializes them, and posts them. Every
 * request is built by CreateRequest, which joins the path to the base URL and adds the token
 * header. The static ServiceUrl is read again on each request, so changing it affects later calls
 * from every instance. Instances share one static HttpClient unless a caller passes its own.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Helium.Downloading.ListenBrainz;

/// <summary>
/// Minimal ListenBrainz API client.
/// </summary>
/// <remarks>
/// See <see href="https://listenbrainz.readthedocs.io/en/latest/users/api/core.html">API docs</see>.
/// </remarks>
public class ListenBrainzClient
{
    /// <summary>
    /// The service address; HELIUM_LISTENBRAINZ_URL sets it at start (e.g. a local stand-in server).
    /// </summary>
    public static string ServiceUrl { get; set; } = Environment.GetEnvironmentVariable("HELIUM_LISTENBRAINZ_URL") ?? "https://api.listenbrainz.org";

    private static string BaseUrl => ServiceUrl.TrimEnd('/') + "/1/";
    private const string ClientName = "Helium";

    private static readonly HttpClient SharedHttpClient = new();

    private readonly HttpClient _httpClient;

    /// <param name="httpClient">Optional client; when null a shared process-wide instance is used.</param>
    public ListenBrainzClient(HttpClient? httpClient = null)
    {
        // The shared client is created once per process, so instances made without a client do not
        // each open their own connections.
        _httpClient = httpClient ?? SharedHttpClient;
    }

    /// <summary>
    /// Tells ListenBrainz that a track has started playing. The submission carries no timestamp.
    /// </summary>
    /// <remarks>See <see href="https://listenbrainz.readthedocs.io/en/latest/users/json.html#playing-now">playing-now docs</see>.</remarks>
    public Task SubmitPlayingNowAsync(string token, ListenBrainzTrack track, CancellationToken cancellationToken = default) =>
        SubmitAsync(token, "playing_now", track, listenedAt: null, cancellationToken);

    /// <summary>
    /// Records a completed listen at the given time.
    /// </summary>
    /// <remarks>See <see href="https://listenbrainz.readthedocs.io/en/latest/users/json.html#single">single-listen docs</see>.</remarks>
    public Task SubmitListenAsync(string token, ListenBrainzTrack track, DateTimeOffset listenedAt, CancellationToken cancellationToken = default) =>
        SubmitAsync(token, "single", track, listenedAt.ToUnixTimeSeconds(), cancellationToken);

    /// <summary>
    /// Validates a user token and returns the ListenBrainz username it belongs to,
    /// or <c>null</c> when the token is unknown.
    /// </summary>
    public async Task<string?> ValidateTokenAsync(string token, CancellationToken cancellationToken = default)
    {
        using var request = CreateRequest(HttpMethod.Get, "validate-token", token);

        using var response = await _httpClient.SendAsync(request, cancellationToken);
        // A non-success status throws here, so null is returned only when a successful reply says
        // valid is false or its body is JSON null.
        response.EnsureSuccessStatusCode();

        var result = await response.Content.ReadFromJsonAsync<ValidateTokenResponse>(cancellationToken);
        // A null result or Valid false gives null; when Valid is true, the UserName value is
        // returned as given and can itself be null.
        return result is { Valid: true } ? result.UserName : null;
    }

    /// <summary>
    /// listenedAt is null for playing_now and Unix seconds for single, e.g. 1970-01-01T00:01:40Z
    /// gives 100.
    /// </summary>
    private async Task SubmitAsync(string token, string listenType, ListenBrainzTrack track, long? listenedAt, CancellationToken cancellationToken)
    {
        // Track number and duration are optional on the wire, so only include them
        // when the track reports them.
        var additionalInfo = new AdditionalInfo
        {
            MediaPlayer = ClientName,
            SubmissionClient = ClientName,
            TrackNumber = track.TrackNumber > 0 ? track.TrackNumber : null,
            DurationMs = track.DurationMs > 0 ? track.DurationMs : null
        };

        // The payload always holds exactly one listen, whichever listen type is sent.
        var request = new SubmitListensRequest
        {
            ListenType = listenType,
            Payload =
            [
                new ListenPayload
                {
                    // A null value drops listened_at from the JSON because of the WhenWritingNull
                    // rule on ListenPayload.
                    ListenedAt = listenedAt,
                    TrackMetadata = new TrackMetadata
                    {
                        ArtistName = track.Artist,
                        TrackName = track.Title,
                        ReleaseName = string.IsNullOrEmpty(track.Album) ? null : track.Album,
                        AdditionalInfo = additionalInfo
                    }
                }
            ]
        };

        using var httpRequest = CreateRequest(HttpMethod.Post, "submit-listens", token);
        // Default serializer options are used; the wire names come only from the JsonPropertyName
        // attributes.
        httpRequest.Content = new StringContent(
            JsonSerializer.Serialize(request),
            Encoding.UTF8,
            "application/json");

        using var response = await _httpClient.SendAsync(httpRequest, cancellationToken);
        // Unlike ValidateTokenAsync, the response body is read into the message, e.g.
        // "ListenBrainz returned 401: {...}", and the status code is attached for callers to
        // check.
        if (!response.IsSuccessStatusCode)
        {
            var body = await response.Content.ReadAsStringAsync(cancellationToken);
            throw new HttpRequestException(
                $"ListenBrainz returned {(int)response.StatusCode}: {body}",
                null,
                response.StatusCode);
        }
    }

    private static HttpRequestMessage CreateRequest(HttpMethod method, string path, string token)
    {
        // The path is relative to BaseUrl, e.g. "submit-listens" becomes ".../1/submit-listens".
        var request = new HttpRequestMessage(method, BaseUrl + path);
        // ListenBrainz expects the header in the form "Authorization: Token <token>".
        request.Headers.Authorization = new AuthenticationHeaderValue("Token", token);
        return request;
    }

    /// <summary>
    /// Only the two fields this client reads are mapped; any other fields in the reply are ignored.
    /// </summary>
    private class ValidateTokenResponse
    {
        [JsonPropertyName("valid")]
        public bool Valid { get; set; }

        [JsonPropertyName("user_name")]
        public string? UserName { get; set; }
    }

    private class SubmitListensRequest
    {
        [JsonPropertyName("listen_type")]
        public string ListenType { get; set; }

        [JsonPropertyName("payload")]
        public List<ListenPayload> Payload { get; set; }
    }

    private class ListenPayload
    {
        // Omitted for playing_now entries, where ListenBrainz rejects a timestamp.
        [JsonPropertyName("listened_at")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public long? ListenedAt { get; set; }

        [JsonPropertyName("track_metadata")]
        public TrackMetadata TrackMetadata { get; set; }
    }

    private class TrackMetadata
    {
        [JsonPropertyName("artist_name")]
        public string ArtistName { get; set; }

        [JsonPropertyName("track_name")]
        public string TrackName { get; set; }

        /// <summary>
        /// SubmitAsync turns an empty album into null, so the key is omitted instead of being sent
        /// empty.
        /// </summary>
        [JsonPropertyName("release_name")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? ReleaseName { get; set; }

        [JsonPropertyName("additional_info")]
        public AdditionalInfo AdditionalInfo { get; set; }
    }

    private class AdditionalInfo
    {
        [JsonPropertyName("media_player")]
        public string? MediaPlayer { get; set; }

        [JsonPropertyName("submission_client")]
        public string? SubmissionClient { get; set; }

        /// <summary>
        /// The key is "tracknumber" with no underscore; it and duration_ms are dropped when
        /// SubmitAsync sets them to null for values of 0 or less.
        /// </summary>
        [JsonPropertyName("tracknumber")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? TrackNumber { get; set; }

        [JsonPropertyName("duration_ms")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? DurationMs { get; set; }
    }
}
