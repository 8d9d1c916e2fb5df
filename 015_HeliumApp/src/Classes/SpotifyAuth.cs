/*
 * Signs the app in to the Spotify Web API with the PKCE flow and keeps the resulting token in a
 * JSON file under the app root folder. VerifyAndGetCredentials first tries the saved token through
 * Start, which checks it against the current-user profile call. If the file is missing, expired or
 * rejected, StartAuthentication opens a browser login and waits on the local callback server. The
 * callback exchanges the returned code, saves the token, reruns Start and then calls the caller's
 * completion action. The server, the pending login URI and the completion callback are static and
 * shared across calls, so a repeated login request reuses the page already opened.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using SpotifyAPI.Web;
using SpotifyAPI.Web.Auth;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;

namespace Helium.App.Classes {
    public static class SpotifyAuth {
        private const string CREDENTIALS_FILE = "credentials.json";
        private const string CLIENT_ID = "YOUR_SPOTIFY_CLIENT_ID";

        private static readonly EmbedIOAuthServer _server = new(new Uri("http://127.0.0.1:5543/callback"), 5543);

        private static Uri? _pendingLoginUri = null;
        private static Action? _completeCallback = null;

        private static string _fetchedToken = string.Empty;
        public static string FetchedToken => _fetchedToken;

        private static IImLog Log { get { return ServiceLocator.Instance.Log; } }

        /// <summary>
        /// Returns as soon as the saved token is accepted or the login page is opened. When a
        /// browser login is still pending, the returned token is empty and completion is signalled
        /// only through completeCallback. The flag in the tuple is always true.
        /// </summary>
        public static async Task<(bool, string)> VerifyAndGetCredentials(Action completeCallback) {
            if(await IsTokenValid()) {
                if(!await Start()) {
                    await StartAuthentication(completeCallback);
                }
            } else {
                await StartAuthentication(completeCallback);
            }

            return (true, _fetchedToken);
        }

        /// <summary>
        /// Only the stored token's own expiry is checked here; a file that can't be read or parsed
        /// counts as invalid instead of throwing.
        /// </summary>
        private static async Task<bool> IsTokenValid() {
            if(!File.Exists(CredentialsFilename())) {
                return false;
            }

            try {
                var json = await File.ReadAllTextAsync(CredentialsFilename());
                var token = JsonSerializer.Deserialize<PKCETokenResponse>(json);

                return !token!.IsExpired;
            } catch(Exception) {
                return false;
            }
        }

        private static async Task<bool> Start() {
            var json = await File.ReadAllTextAsync(CredentialsFilename());
            var token = JsonSerializer.Deserialize<PKCETokenResponse>(json);

            var authenticator = new PKCEAuthenticator(CLIENT_ID, token!);
            // Keeps the file current whenever the authenticator refreshes the token during later
            // API calls made through this client.
            authenticator.TokenRefreshed += (sender, a) => File.WriteAllText(CredentialsFilename(), JsonSerializer.Serialize(a));

            var client = new SpotifyClient(SpotifyClientConfig
                .CreateDefault()
                .WithAuthenticator(authenticator));

            try {
                // A simple authorized call that proves the server accepts the token before it is
                // published through FetchedToken.
                var user = await client.UserProfile.Current();
                Log.Info("Authorized Spotify user: " + user.DisplayName);
            } catch(APIException ex) {
                Log.Warning($"Spotify token rejected by server: {ex.Response?.StatusCode} {ex.Message} {ex.Response?.Body}");
                _fetchedToken = string.Empty;
                return false;
            }

            _fetchedToken = token!.AccessToken;
            _server.Dispose();

            return true;
        }

        private static async Task StartAuthentication(Action completeCallback) {
            _completeCallback = completeCallback;
            // A login is already in flight with its own verifier and listening server, so only its
            // page is reopened. The new callback replaces the old one and is the one invoked on
            // completion.
            if(_pendingLoginUri != null) {
                OpenLoginPage(_pendingLoginUri);
                return;
            }

            var (verifier, challenge) = PKCEUtil.GenerateCodes();

            await _server.Start();

            // Declared before it is assigned so the lambda can unsubscribe itself, which makes it
            // run for one received code only.
            Func<object, AuthorizationCodeResponse, Task>? handler = null;
            handler = async (sender, response) => {
                _server.AuthorizationCodeReceived -= handler;
                _pendingLoginUri = null;

                await _server.Stop();

                try {
                    // The verifier captured here must pair with the challenge sent in the login
                    // URI built below, and the redirect URI must match the one in that request.
                    var token = await new OAuthClient().RequestToken(new PKCETokenRequest(CLIENT_ID, response.Code, _server.BaseUri, verifier));
                    await File.WriteAllTextAsync(CredentialsFilename(), JsonSerializer.Serialize(token));

                    // Reruns validation so FetchedToken is filled from the file just written
                    // before the caller is notified.
                    await Start();

                    _completeCallback?.Invoke();
                } catch(Exception ex) {
                    MessageBox.Show("Unable to authorize: " + ex.Message);
                    Log.Warning("Cannot authorize to Spotify: " + ex.Message + ",\n" + ex.StackTrace);
                }
            };
            _server.AuthorizationCodeReceived += handler;

            var uri = new LoginRequest(_server.BaseUri, CLIENT_ID, LoginRequest.ResponseType.Code) {
                CodeChallenge = challenge,
                CodeChallengeMethod = "S256",
                Scope = new List<string> {
                    Scopes.PlaylistReadPrivate,
                    Scopes.PlaylistReadCollaborative,
                    Scopes.PlaylistModifyPublic,
                    Scopes.PlaylistModifyPrivate
                }
            }.ToUri();

            _pendingLoginUri = uri;
            OpenLoginPage(_pendingLoginUri);
        }

        private static void OpenLoginPage(Uri uri) {
            try {
                BrowserUtil.Open(uri);
            } catch(Exception) {
                MessageBox.Show($"Unable to open URL, manually open {uri}");
            }
        }

        private static string CredentialsFilename() {
            return Path.Combine(TalrofenHelpers.AppRootFolder, CREDENTIALS_FILE);
        }
    }
}
