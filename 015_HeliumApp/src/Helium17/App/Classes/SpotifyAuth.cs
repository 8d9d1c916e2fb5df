/*
 * Authorizes against the Spotify Web API with PKCE and keeps the token as JSON under the app root
 * folder. A stored, unexpired token is reused through Start, which builds a client and fetches the
 * user profile. Otherwise the browser login opens, and the callback server's handler exchanges the
 * code, saves the token, runs Start and then calls completeCallback.
 */
using System.IO;
using System.Text.Json;
using System.Windows;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using SpotifyAPI.Web;
using SpotifyAPI.Web.Auth;

namespace Helium17.App.Classes;

public static class SpotifyAuth
{
	public static string FetchedToken
	{
		get { return fetched_token; }
	}

	/// <summary>
	/// Every branch returns true. On the login path the token arrives later, so the returned token
	/// is whatever fetched_token held when the browser opened; completeCallback marks when a new
	/// one is stored.
	/// </summary>
	public static async Task<(bool result, string fetched_token)> VerifyAndGetCredentials(Action completeCallback)
	{
		bool result = false;

		// Read credentials if exists
		if (await IsTokenValid())
		{
			bool started;
			try
			{
				// A failed file read or profile call throws out of Start; catching it here falls
				// back to a fresh login.
				started = await Start();
			}
			catch
			{
				started = false;
			}

			if (!started)
			{
				await StartAuthentication(completeCallback);
				result = true;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			await StartAuthentication(completeCallback);
			result = true;
		}

		return (result, fetched_token);
	}


	#region Impl

	private const string CredentialsFile = "credentials.json";
	private static readonly String clientId = "YOUR_SPOTIFY_CLIENT_ID";
	private static readonly EmbedIOAuthServer _server = new EmbedIOAuthServer(new Uri("http://localhost:5543/callback"), 5543);
	private static string fetched_token = string.Empty;

	private static async Task<bool> IsTokenValid()
	{
		if (!File.Exists(CredentialsFilename()))
		{
			return false;
		}

		try
		{
			string json;
			json = await File.ReadAllTextAsync(CredentialsFilename());
			PKCETokenResponse? token = JsonSerializer.Deserialize<PKCETokenResponse>(json);
			// A missing, unreadable or unparseable file and a null result all count as invalid.
			return token.IsExpired ? false : true;
		}
		catch
		{
			return false;
		}
	}


	private static async Task<bool> Start()
	{
		string json;

		json = await File.ReadAllTextAsync(CredentialsFilename());
		PKCETokenResponse? token = JsonSerializer.Deserialize<PKCETokenResponse>(json);

		PKCEAuthenticator authenticator = new PKCEAuthenticator(clientId, token);
		// Refreshed tokens are written back, so the next launch reads the newest one.
		authenticator.TokenRefreshed += (sender, token) => File.WriteAllText(CredentialsFilename(), JsonSerializer.Serialize(token));

		fetched_token = token.AccessToken;

		SpotifyClientConfig config = SpotifyClientConfig.CreateDefault()
			.WithAuthenticator(authenticator);
		SpotifyClient spotify = new SpotifyClient(config);
		PrivateUser? user_profile = await spotify.UserProfile.Current();

		ServiceLocator.Instance.Log.Info("Authorized Spotify user: " + user_profile.DisplayName);

		_server.Dispose();

		return true;
	}

	private static async Task StartAuthentication(Action completeCallback)
	{
		(string? verifier, string? challenge) = PKCEUtil.GenerateCodes(100);
		await _server.Start();
		_server.AuthorizationCodeReceived += async (sender, response) =>
		{
			// If the exchange fails, the error is shown in a message box and completeCallback is
			// not invoked.
			await _server.Stop();
			// Save to File
			try
			{
				PKCETokenResponse? token = await new OAuthClient().RequestToken(new PKCETokenRequest(clientId, response.Code, _server.BaseUri, verifier));

				await File.WriteAllTextAsync(CredentialsFilename(), JsonSerializer.Serialize(token));
				await Start();

				completeCallback?.Invoke();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Unable to authorize: " + ex.Message);
			}
		};

		LoginRequest? request = new LoginRequest(_server.BaseUri, clientId, LoginRequest.ResponseType.Code)
		{
			CodeChallenge = challenge
			,
			CodeChallengeMethod = "S256"
			,
			Scope = new List<string> { Scopes.PlaylistReadPrivate
									   ,Scopes.PlaylistReadCollaborative
									   ,Scopes.PlaylistModifyPublic
									   ,Scopes.PlaylistModifyPrivate}

		};
		Uri? uri = request.ToUri();
		try
		{
			BrowserUtil.Open(uri);
		}
		catch (Exception e)
		{
			MessageBox.Show($"Unable to open URL, manually open {uri}");
		}
	}

	private static string CredentialsFilename()
	{
		string json_filename = Path.Combine(TalrofenHelpers.AppRootFolder, CredentialsFile);
		return json_filename;
	}
	#endregion
}
