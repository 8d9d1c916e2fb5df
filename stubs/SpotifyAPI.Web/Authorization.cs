// Stand-in for SpotifyAPI.Web's sign-in (authorization code with PKCE): the login address, the
// code-for-token exchange and token renewal against the accounts service (SpotifyUrls.Accounts),
// and the authenticator that renews an expired token before a request. Tokens are read from and
// written as the service's JSON (access_token, token_type, expires_in, refresh_token, scope), plus
// created_at, the time the token was received.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace SpotifyAPI.Web
{
    public static class Scopes
    {
        public const string PlaylistReadPrivate = "playlist-read-private";
        public const string PlaylistReadCollaborative = "playlist-read-collaborative";
        public const string PlaylistModifyPublic = "playlist-modify-public";
        public const string PlaylistModifyPrivate = "playlist-modify-private";
    }

    public static class PKCEUtil
    {
        private const string Unreserved = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~";

        /// <summary>
        /// A random verifier of the given length (43 to 128 characters) and its challenge: the
        /// SHA-256 of the verifier in unpadded base64url.
        /// </summary>
        public static (string verifier, string challenge) GenerateCodes(int length = 100)
        {
            if (length < 43 || length > 128)
            {
                throw new ArgumentOutOfRangeException(nameof(length), "The verifier must be 43 to 128 characters long.");
            }

            string verifier = new string(Enumerable.Range(0, length).Select(_ => Unreserved[RandomNumberGenerator.GetInt32(Unreserved.Length)]).ToArray());
            string challenge = Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)))
                .TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return (verifier, challenge);
        }
    }

    public class LoginRequest
    {
        public enum ResponseType
        {
            Code
        }

        public LoginRequest(Uri redirectUri, string clientId, ResponseType responseType)
        {
            RedirectUri = redirectUri;
            ClientId = clientId;
            Type = responseType;
        }

        public Uri RedirectUri { get; }

        public string ClientId { get; }

        public ResponseType Type { get; }

        public string CodeChallenge { get; set; }

        public string CodeChallengeMethod { get; set; }

        public ICollection<string> Scope { get; set; }

        /// <summary>The address of the sign-in page, which sends the browser back to RedirectUri with a code.</summary>
        public Uri ToUri()
        {
            var query = new List<string>
            {
                "client_id=" + Uri.EscapeDataString(ClientId),
                "response_type=" + Type.ToString().ToLowerInvariant(),
                "redirect_uri=" + Uri.EscapeDataString(RedirectUri.ToString())
            };
            if (!string.IsNullOrEmpty(CodeChallenge))
            {
                query.Add("code_challenge=" + Uri.EscapeDataString(CodeChallenge));
                query.Add("code_challenge_method=" + Uri.EscapeDataString(CodeChallengeMethod ?? "S256"));
            }

            if (Scope is { Count: > 0 })
            {
                query.Add("scope=" + Uri.EscapeDataString(string.Join(" ", Scope)));
            }

            return new Uri(SpotifyUrls.Authorize + "?" + string.Join("&", query));
        }
    }

    public class PKCETokenRequest
    {
        public PKCETokenRequest(string clientId, string code, Uri redirectUri, string codeVerifier)
        {
            ClientId = clientId;
            Code = code;
            RedirectUri = redirectUri;
            CodeVerifier = codeVerifier;
        }

        public string ClientId { get; }

        public string Code { get; }

        public Uri RedirectUri { get; }

        public string CodeVerifier { get; }
    }

    public class PKCETokenResponse
    {
        [JsonPropertyName("access_token")]
        public string AccessToken { get; set; }

        [JsonPropertyName("token_type")]
        public string TokenType { get; set; }

        [JsonPropertyName("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonPropertyName("scope")]
        public string Scope { get; set; }

        [JsonPropertyName("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime CreatedAt { get; set; }

        /// <summary>Expired once its lifetime since CreatedAt has passed.</summary>
        [JsonIgnore]
        public bool IsExpired => CreatedAt.AddSeconds(ExpiresIn) <= DateTime.UtcNow;
    }

    /// <summary>Talks to the accounts service's token endpoint.</summary>
    public class OAuthClient
    {
        private static readonly HttpClient Http = new HttpClient();

        public Task<PKCETokenResponse> RequestToken(PKCETokenRequest request) => Post(new Dictionary<string, string>
        {
            ["grant_type"] = "authorization_code",
            ["client_id"] = request.ClientId,
            ["code"] = request.Code,
            ["redirect_uri"] = request.RedirectUri.ToString(),
            ["code_verifier"] = request.CodeVerifier
        });

        internal Task<PKCETokenResponse> RefreshToken(string clientId, string refreshToken) => Post(new Dictionary<string, string>
        {
            ["grant_type"] = "refresh_token",
            ["client_id"] = clientId,
            ["refresh_token"] = refreshToken
        });

        private static async Task<PKCETokenResponse> Post(Dictionary<string, string> form)
        {
            using HttpResponseMessage response = await Http.PostAsync(SpotifyUrls.OAuthToken, new FormUrlEncodedContent(form));
            string text = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                throw new APIException($"{(int)response.StatusCode} {response.ReasonPhrase}", new Response { StatusCode = response.StatusCode, Body = text });
            }

            PKCETokenResponse token = JsonSerializer.Deserialize<PKCETokenResponse>(text);
            token.CreatedAt = DateTime.UtcNow;
            return token;
        }
    }

    /// <summary>Sends the token with each request, renewing it first when it has expired (raising TokenRefreshed).</summary>
    public class PKCEAuthenticator : IAuthenticator
    {
        private readonly string _clientId;
        private PKCETokenResponse _token;

        public PKCEAuthenticator(string clientId, PKCETokenResponse token)
        {
            _clientId = clientId;
            _token = token;
        }

        public event EventHandler<PKCETokenResponse> TokenRefreshed;

        public async Task Apply(HttpRequestMessage request)
        {
            if (_token.IsExpired)
            {
                PKCETokenResponse renewed = await new OAuthClient().RefreshToken(_clientId, _token.RefreshToken);
                renewed.RefreshToken ??= _token.RefreshToken;
                // This stub swaps in the renewed token as a new object and leaves the caller's
                // token object as it was. The library's authenticator copies the renewed values
                // into the token it was given.
                _token = renewed;
                TokenRefreshed?.Invoke(this, renewed);
            }

            request.Headers.TryAddWithoutValidation("Authorization", $"{_token.TokenType ?? "Bearer"} {_token.AccessToken}");
        }
    }
}
