/*
 * Issues and checks JWTs with one symmetric key. The constructor builds the validation parameters,
 * and GenerateTokenForUser signs with the same key, issuer and audience, so tokens it issues
 * satisfy those checks. A shared instance is created on the first read of Instance.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces;
using Microsoft.IdentityModel.Tokens;

namespace Helium.Api.Common.Infrastructure;

public class TokenAuthentication : ITokenAuthentication
{
	private static TokenAuthentication? _instance;

	public TokenAuthentication()
	{
		const string secretKey = "PLACEHOLDER_JWT_SIGNING_KEY_0000";
		InitOptions(secretKey);
	}

	public static TokenAuthentication Instance => _instance ?? (_instance = new TokenAuthentication());

	public TokenValidationParameters TokenValidationParameters { get; set; } = null!;

	private void InitOptions(string secretKey)
	{
		var signingKey = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(secretKey));
		// Issuer and audience must match exactly. A zero ClockSkew removes the default tolerance,
		// which only matters for tokens that carry time bounds.
		TokenValidationParameters = new TokenValidationParameters
		{
			ValidateIssuerSigningKey = true,
			IssuerSigningKey = signingKey,
			ValidateIssuer = true,
			ValidIssuer = "HeliumStreamer",
			ValidateAudience = true,
			ValidAudience = "Users",
			ValidateLifetime = true,
			ClockSkew = TimeSpan.Zero,
			RequireExpirationTime = false
		};
	}

	public string GenerateTokenForUser(User user)
	{
		// Sub holds the user id. Jti makes each token distinct, even when the same user is issued
		// several tokens.
		var claims = new Claim[]
		{
			new Claim(JwtRegisteredClaimNames.Sub, user.Id.ToString()),
			new Claim(JwtRegisteredClaimNames.Name, user.Username),
			new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
			new Claim(JwtRegisteredClaimNames.Iss, TokenValidationParameters.ValidIssuer)
		};

		string issuer = TokenValidationParameters.ValidIssuer;
		string audience = TokenValidationParameters.ValidAudience;
		// Both notBefore and expires are null, so the token carries no lifetime, and
		// RequireExpirationTime set to false lets validation accept it.
		var jwt = new JwtSecurityToken(issuer, audience, claims, null, null, new SigningCredentials(TokenValidationParameters.IssuerSigningKey, "HS256"));
		return new JwtSecurityTokenHandler().WriteToken(jwt);
	}
}
