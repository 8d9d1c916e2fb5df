/*
 * Gets a Spotify access token through the PKCE login flow and keeps the token response as JSON in
 * a credentials file under the application root. VerifyAndGetCredentials first tries the saved
 * token. IsTokenValid checks that it parses and is unexpired, then Start builds a client and
 * confirms the token with a profile request. Otherwise StartAuthentication starts a local callback
 * server and opens the browser login, and its code handler exchanges the code, saves the file and
 * runs Start. Start is the only place that sets _fetchedToken.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using SpotifyAPI.Web;
using SpotifyAPI.Web.Auth;

namespace Helium.App.Classes;

public static class SpotifyAuth
{
	private const string CREDENTIALS_FILE = "credentials.json";

	private const string CLIENT_ID = "YOUR_SPOTIFY_CLIENT_ID";
	private static readonly EmbedIOAuthServer _server;
	private static string _fetchedToken = string.Empty;
	public static string FetchedToken => _fetchedToken;
	private static IImLog Log => ServiceLocator.Instance.Log;

	static SpotifyAuth()
	{
		_server = new EmbedIOAuthServer(new Uri("http://127.0.0.1:5543/callback"), 5543);
	}

	public static async Task<(bool success, string fetchedToken)> VerifyAndGetCredentials(Action completeCallback)
	{
		bool credentialsValid = await IsTokenValid();

		if (credentialsValid && await Start() == true)
			return (true, _fetchedToken);

		// StartAuthentication returns as soon as the browser is opened, so this tuple can carry an
		// empty or earlier token. The finished login is reported only through completeCallback.
		await StartAuthentication(completeCallback);
		return (true, _fetchedToken);
	}

	private static async Task<bool> IsTokenValid()
	{
		if (File.Exists(CredentialsFilename()) == false)
			return false;

		try
		{
			var content = await File.ReadAllTextAsync(CredentialsFilename());
			var token = JsonSerializer.Deserialize<PKCETokenResponse>(content);
			// Bad JSON or a null result throws into the catch below, so both count as an invalid
			// token.
			return !token.IsExpired;
		}
		catch { return false; }
	}

	private static async Task<bool> Start()
	{
		var content = await File.ReadAllTextAsync(CredentialsFilename());
		var token = JsonSerializer.Deserialize<PKCETokenResponse>(content);
		var authenticator = new PKCEAuthenticator(CLIENT_ID, token);
		// Rewrites the credentials file whenever the authenticator refreshes an expired token, so
		// the next run reads the new one.
		authenticator.TokenRefreshed += (sender, token) => File.WriteAllText(CredentialsFilename(), JsonSerializer.Serialize(token));

		// Set before the profile request, so it still holds the file's token when the server
		// rejects it.
		_fetchedToken = token.AccessToken;
		var spotifyClient = new SpotifyClient(SpotifyClientConfig
			.CreateDefault()
			.WithAuthenticator(authenticator));

		try
		{
			var user = await spotifyClient.UserProfile.Current();
			Log.Info($"Authorized Spotify user: {user.DisplayName}");
		}
		catch (APIException ex)
		{
			Log.Warning($"Spotify token rejected by server: {ex.Message}");
			return false;
		}

		_server.Dispose();
		return true;
	}

	private static async Task StartAuthentication(Action completeCallback)
	{
		var codes = PKCEUtil.GenerateCodes(100);
		var verifier = codes.verifier;
		var challenge = codes.challenge;

		await _server.Start();

		_server.AuthorizationCodeReceived += async (sender, response) =>
		{
			await _server.Stop();
			// The verifier captured by this handler pairs with the challenge sent in the login
			// URL, as PKCE requires for the code exchange.
			PKCETokenResponse token = await new OAuthClient().RequestToken(
				new PKCETokenRequest(CLIENT_ID, response.Code, _server.BaseUri, verifier)
			);

			try
			{
				await File.WriteAllTextAsync(CredentialsFilename(), JsonSerializer.Serialize(token));
				await Start();
				completeCallback?.Invoke();
			}
			catch (Exception ex)
			{
				MessageBox.Show($"Unable to authorize: {ex.Message}");
				Log.Warning($"Cannot authorize to Spotify: {ex.Message},\n{ex.StackTrace}");
			}
		};

		var request = new LoginRequest(_server.BaseUri, CLIENT_ID, LoginRequest.ResponseType.Code)
		{
			CodeChallenge = challenge,
			CodeChallengeMethod = "S256",
			Scope = new List<string>
			{
				Scopes.PlaylistReadPrivate,
				Scopes.PlaylistReadCollaborative,
				Scopes.PlaylistModifyPublic,
				Scopes.PlaylistModifyPrivate
			}
		};
		Uri uri = request.ToUri();

		try
		{
			BrowserUtil.Open(uri);
		}
		catch (Exception)
		{
			MessageBox.Show($"Unable to open URL, manually open {uri}");
		}
	}

	private static string CredentialsFilename()
	{
		return Path.Combine(TalrofenHelpers.AppRootFolder, CREDENTIALS_FILE);
	}
}
