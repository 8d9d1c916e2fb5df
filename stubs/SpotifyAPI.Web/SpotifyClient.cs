// Stand-in for SpotifyAPI.Web: the Web API client as the desktop's Spotify import, export and
// search use it. Every call is a real HTTP request with a JSON answer against SpotifyUrls.APIV1
// (settable; HELIUM_SPOTIFY_URL sets the service root at start, e.g. the local stand-in server),
// with the access token as "Authorization: {type} {token}". A non-success answer throws
// APIException carrying the status and body.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace SpotifyAPI.Web
{
    /// <summary>The service addresses: the Web API (APIV1) and the accounts service (authorize, token).</summary>
    public static class SpotifyUrls
    {
        public static Uri APIV1 { get; set; } = new Uri((Environment.GetEnvironmentVariable("HELIUM_SPOTIFY_URL") ?? "https://api.spotify.com").TrimEnd('/') + "/v1/");

        public static Uri Accounts { get; set; } = new Uri((Environment.GetEnvironmentVariable("HELIUM_SPOTIFY_ACCOUNTS_URL") ?? Environment.GetEnvironmentVariable("HELIUM_SPOTIFY_URL") ?? "https://accounts.spotify.com").TrimEnd('/') + "/");

        public static Uri Authorize => new Uri(Accounts, "authorize");

        public static Uri OAuthToken => new Uri(Accounts, "api/token");
    }

    /// <summary>Sets the authorization of each request (and renews the token where it can).</summary>
    public interface IAuthenticator
    {
        Task Apply(HttpRequestMessage request);
    }

    internal class TokenAuthenticator : IAuthenticator
    {
        private readonly string _token;
        private readonly string _tokenType;

        public TokenAuthenticator(string token, string tokenType)
        {
            _token = token;
            _tokenType = tokenType;
        }

        public Task Apply(HttpRequestMessage request)
        {
            request.Headers.TryAddWithoutValidation("Authorization", $"{_tokenType} {_token}");
            return Task.CompletedTask;
        }
    }

    public class SpotifyClientConfig
    {
        internal IAuthenticator Authenticator { get; private set; }

        public static SpotifyClientConfig CreateDefault() => new SpotifyClientConfig();

        public SpotifyClientConfig WithAuthenticator(IAuthenticator authenticator) =>
            new SpotifyClientConfig { Authenticator = authenticator };
    }

    public interface IResponse
    {
        HttpStatusCode StatusCode { get; }

        string Body { get; }
    }

    internal class Response : IResponse
    {
        public HttpStatusCode StatusCode { get; set; }

        public string Body { get; set; }
    }

    /// <summary>The service answered with an error.</summary>
    public class APIException : Exception
    {
        public APIException(string message, IResponse response)
            : base(message)
        {
            Response = response;
        }

        public IResponse Response { get; }
    }

    public class SpotifyClient
    {
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            Converters = { new PlayableItemConverter() }
        };

        private static readonly HttpClient Http = new HttpClient();

        private readonly IAuthenticator _authenticator;

        public SpotifyClient(string token, string tokenType = "Bearer")
            : this(SpotifyClientConfig.CreateDefault().WithAuthenticator(new TokenAuthenticator(token, tokenType)))
        {
        }

        public SpotifyClient(SpotifyClientConfig config)
        {
            _authenticator = config.Authenticator;
            UserProfile = new UserProfileClient(this);
            Playlists = new PlaylistsClient(this);
            Search = new SearchClient(this);
        }

        public UserProfileClient UserProfile { get; }

        public PlaylistsClient Playlists { get; }

        public SearchClient Search { get; }

        /// <summary>Every item of the paging and of the pages its Next links lead to.</summary>
        public async Task<IList<T>> PaginateAll<T>(Paging<T> firstPage)
        {
            var all = new List<T>();
            Paging<T> page = firstPage;
            while (page != null)
            {
                if (page.Items != null)
                {
                    all.AddRange(page.Items);
                }

                page = string.IsNullOrEmpty(page.Next) ? null : await Send<Paging<T>>(HttpMethod.Get, page.Next, null);
            }

            return all;
        }

        /// <summary>Sends a request to a path under APIV1 (or an absolute URL) and reads the JSON answer.</summary>
        internal async Task<T> Send<T>(HttpMethod method, string pathOrUrl, object body)
        {
            using var request = new HttpRequestMessage(method, new Uri(SpotifyUrls.APIV1, pathOrUrl));
            if (body != null)
            {
                request.Content = new StringContent(JsonSerializer.Serialize(body, body.GetType(), Json), Encoding.UTF8, "application/json");
            }

            if (_authenticator != null)
            {
                await _authenticator.Apply(request);
            }

            using HttpResponseMessage response = await Http.SendAsync(request);
            string text = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                throw new APIException($"{(int)response.StatusCode} {response.ReasonPhrase}", new Response { StatusCode = response.StatusCode, Body = text });
            }

            return JsonSerializer.Deserialize<T>(text, Json);
        }
    }

    public class UserProfileClient
    {
        private readonly SpotifyClient _client;

        internal UserProfileClient(SpotifyClient client)
        {
            _client = client;
        }

        /// <summary>The signed-in user (GET me).</summary>
        public Task<PrivateUser> Current() => _client.Send<PrivateUser>(HttpMethod.Get, "me", null);
    }

    public class PlaylistsClient
    {
        private readonly SpotifyClient _client;

        internal PlaylistsClient(SpotifyClient client)
        {
            _client = client;
        }

        /// <summary>The first page of the signed-in user's playlists (GET me/playlists).</summary>
        public Task<Paging<FullPlaylist>> CurrentUsers() => _client.Send<Paging<FullPlaylist>>(HttpMethod.Get, "me/playlists", null);

        public Task<FullPlaylist> Get(string playlistId) => _client.Send<FullPlaylist>(HttpMethod.Get, $"playlists/{Uri.EscapeDataString(playlistId)}", null);

        /// <summary>Creates a playlist for the signed-in user (POST me/playlists).</summary>
        public Task<FullPlaylist> Create(PlaylistCreateRequest request) => _client.Send<FullPlaylist>(HttpMethod.Post, "me/playlists", request);

        /// <summary>Creates a playlist for the user (POST users/{id}/playlists).</summary>
        public Task<FullPlaylist> Create(string userId, PlaylistCreateRequest request) =>
            _client.Send<FullPlaylist>(HttpMethod.Post, $"users/{Uri.EscapeDataString(userId)}/playlists", request);

        /// <summary>Adds items by URI at the end of the playlist (POST playlists/{id}/tracks).</summary>
        public Task<SnapshotResponse> AddItems(string playlistId, PlaylistAddItemsRequest request) =>
            _client.Send<SnapshotResponse>(HttpMethod.Post, $"playlists/{Uri.EscapeDataString(playlistId)}/tracks", request);

        public Task<SnapshotResponse> AddPlaylistItems(string playlistId, PlaylistAddItemsRequest request) => AddItems(playlistId, request);
    }

    public class SearchClient
    {
        private readonly SpotifyClient _client;

        internal SearchClient(SpotifyClient client)
        {
            _client = client;
        }

        public Task<SearchResponse> Item(SearchRequest request) => _client.Send<SearchResponse>(HttpMethod.Get, request.ToPath(), null);
    }
}
