/*
 * Issues login responses that carry a token and the user's permissions. A caller is accepted
 * either by a username and password checked through the user data access layer, or, in the Pro
 * product only, by a fixed key that signs in as the configured remote user. Both paths build the
 * same AuthResponse from a User, a permissions lookup by user id and a generated token.
 */
namespace Helium.Api.Logic.Services;

public class AuthService : Helium.Api.Models.Interfaces.Services.IAuthService
{
	private Helium.Api.Models.Interfaces.Services.IUserService _userService;

	private Helium.Api.Models.Interfaces.Data.IUserDataAccess _userRepository;

	private Helium.Api.Models.Interfaces.ITokenAuthentication _tokenAuthentication;

	/// <summary>
	/// These are the keys LoginByAuthKey accepts. A key must equal an entry exactly, braces and
	/// letter case included, because List&lt;string&gt;.Contains uses default string equality.
	/// </summary>
	public static readonly System.Collections.Generic.List<string> AuthKeys = new System.Collections.Generic.List<string>(16)
	{
		"{00000000-0000-0000-0000-000000000001}", "{00000000-0000-0000-0000-000000000002}", "{00000000-0000-0000-0000-000000000003}", "{00000000-0000-0000-0000-000000000004}", "{00000000-0000-0000-0000-000000000005}", "{00000000-0000-0000-0000-000000000006}", "{00000000-0000-0000-0000-000000000007}", "{00000000-0000-0000-0000-000000000008}", "{00000000-0000-0000-0000-000000000009}", "{00000000-0000-0000-0000-000000000010}",
		"{00000000-0000-0000-0000-000000000011}", "{00000000-0000-0000-0000-000000000012}", "{00000000-0000-0000-0000-000000000013}", "{00000000-0000-0000-0000-000000000014}", "{00000000-0000-0000-0000-000000000015}", "{00000000-0000-0000-0000-000000000016}"
	};

	public AuthService(Helium.Api.Models.Interfaces.Services.IUserService userService, Helium.Api.Models.Interfaces.Data.IUserDataAccess userRepository, Helium.Api.Models.Interfaces.ITokenAuthentication tokenAuthentication)
	{
		_userService = userService;
		_userRepository = userRepository;
		_tokenAuthentication = tokenAuthentication;
	}

	public Helium.Api.Common.Models.Response.AuthResponse Authenticate(string username, string password)
	{
		// A null result from Validate means the credentials failed. It becomes an
		// UnauthorizedAccessException naming the username, so no permissions lookup or token is
		// produced.
		Helium.Api.Models.Entities.User user = _userRepository.Validate(username, password) ?? throw new System.UnauthorizedAccessException("Could not authenticate user '" + username + "'");
		Helium.Api.Models.ViewModels.UserPermissionsViewModel permissions = _userService.GetUserPermissions(user.Id);
		string token = _tokenAuthentication.GenerateTokenForUser(user);
		return new Helium.Api.Common.Models.Response.AuthResponse
		{
			User = new Helium.Api.Common.Models.Response.AuthUserResponse
			{
				Id = user.Id,
				Username = user.Username,
				DisplayName = user.DisplayName,
				Permissions = permissions
			},
			Token = token
		};
	}

	public Helium.Api.Common.Models.Response.AuthResponse LoginByAuthKey(string authKey)
	{
		// Key login is refused in any product other than Pro, before the key itself is checked.
		if (Helium.Api.Utils.ApiGlobals.ApiProduct != Helium.Api.Utils.ApiProduct.Pro)
		{
			throw new System.InvalidOperationException("Illegal operation.");
		}
		if (authKey == null || !AuthKeys.Contains(authKey))
		{
			throw new System.UnauthorizedAccessException("Could not authenticate with the supplied key");
		}
		// No repository lookup happens here. The user is built from the global remote id and name,
		// so DisplayName keeps its default value.
		Helium.Api.Models.Entities.User user = new Helium.Api.Models.Entities.User
		{
			Id = Helium.Api.Utils.ApiGlobals.RemoteUserId,
			Username = Helium.Api.Utils.ApiGlobals.RemoteUserName
		};
		string token = _tokenAuthentication.GenerateTokenForUser(user);
		Helium.Api.Models.ViewModels.UserPermissionsViewModel permissions = _userService.GetUserPermissions(user.Id);
		return new Helium.Api.Common.Models.Response.AuthResponse
		{
			User = new Helium.Api.Common.Models.Response.AuthUserResponse
			{
				Id = Helium.Api.Utils.ApiGlobals.RemoteUserId,
				Username = Helium.Api.Utils.ApiGlobals.RemoteUserName,
				DisplayName = user.DisplayName,
				Permissions = permissions
			},
			Token = token
		};
	}
}
