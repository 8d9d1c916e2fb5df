/*
 * Issues login responses that carry a token and the user's permissions, either for a username and
 * password checked against the user data store or for one of a fixed set of shared keys. Both
 * paths end the same way: they get a user, ask the token service for a token and the user service
 * for permissions, and wrap all three in one response shape. The key path works only when the
 * running product is OrangeMusic, and it always maps to the single remote user described by
 * ApiGlobals.
 */
using System;
using Helium.Abstractions.Types;
using Helium.Api.Common.Models.Response;
using Helium.Api.Models;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.V4.Interfaces;
using Helium.Api.Models.V4.Interfaces.Data;
using Helium.Api.Models.V4.Interfaces.Services;
using Helium.Api.Utils;
using System.Collections.Generic;

namespace Helium.Api.Logic.V4.Services;

public class AuthService(IUserService userService, IUserDataAccess userRepository,
		ITokenAuthentication tokenAuthentication)
	: IAuthService
{
	#region Fields

	private readonly IUserService _userService = userService;
	private readonly IUserDataAccess _userRepository = userRepository;
	private readonly ITokenAuthentication _tokenAuthentication = tokenAuthentication;

	/// <summary>
	/// Keys accepted by LoginByAuthKey. The list is static, so every instance shares it, and it is
	/// matched with ordinal case-insensitive comparison.
	/// </summary>
	public static readonly List<string> AuthKeys =
	[
		"{00000000-0000-0000-0000-000000000001}", // Helium v5
		"{00000000-0000-0000-0000-000000000002}", // Helium v5 (Helium Orange for MacOS)
		"{00000000-0000-0000-0000-000000000003}", // Helium v4
		"{00000000-0000-0000-0000-000000000004}",
		"{00000000-0000-0000-0000-000000000005}",
		"{00000000-0000-0000-0000-000000000006}",
		"{00000000-0000-0000-0000-000000000007}",
		"{00000000-0000-0000-0000-000000000008}",
		"{00000000-0000-0000-0000-000000000009}",
		"{00000000-0000-0000-0000-00000000000a}",
		"{00000000-0000-0000-0000-00000000000b}",
		"{00000000-0000-0000-0000-00000000000c}",
		"{00000000-0000-0000-0000-00000000000d}",
		"{00000000-0000-0000-0000-00000000000e}",
		"{00000000-0000-0000-0000-00000000000f}",
		"{00000000-0000-0000-0000-000000000010}"
    ];

    #endregion

    public AuthResponse Authenticate(string username, string password)
	{
		// A null user is the only failure signal checked here, so wrong credentials end in an
		// UnauthorizedAccessException rather than a response with an empty user.
		var user = _userRepository.Validate(username, password);

		if (user == null)
			throw new UnauthorizedAccessException($"Could not authenticate user '{username}'");

		var permissions = _userService.GetUserPermissions(user.Id);
		var token = _tokenAuthentication.GenerateTokenForUser(user);

		return new AuthResponse
		{
			User = new AuthUserResponse
            {
                Id = user.Id,
                Username = user.Username,
                DisplayName = user.DisplayName,
                Permissions = permissions
            },
            Token = token
        };
    }

	public AuthResponse LoginByAuthKey(string authKey)
	{
		// Key login is refused for every other product before the key is even examined, so the
		// caller gets InvalidOperationException, not an authorization error.
		if (ApiGlobals.ApiProduct != ApiProduct.OrangeMusic)
		{
			throw new
                InvalidOperationException("Illegal operation.");
        }

		// Null or empty keys are rejected before the lookup, and matching ignores case, so upper-
		// and lower-case hex digits in a key are treated alike.
		if (string.IsNullOrEmpty(authKey) ||
		    !AuthKeys.Exists(k => string.Equals(k, authKey, StringComparison.OrdinalIgnoreCase)))
		{
			throw new UnauthorizedAccessException("Could not authenticate with the supplied auth key.");
		}

		// This user is built from global settings rather than loaded from the repository, so its
		// DisplayName keeps its default value and flows into the response unchanged.
		var user = new User
		{
			Id = ApiGlobals.RemoteUserId,
			Username = ApiGlobals.RemoteUserName
		};

		var token = _tokenAuthentication.GenerateTokenForUser(user);
		var permissions = _userService.GetUserPermissions(user.Id);

		return new AuthResponse
		{
			User = new AuthUserResponse
			{
				Id = ApiGlobals.RemoteUserId,
				Username = ApiGlobals.RemoteUserName,
                DisplayName = user.DisplayName,
                Permissions = permissions
            },
            Token = token
        };
    }
}
