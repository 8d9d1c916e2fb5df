/*
 * Drives the login chain in-process, without HTTP: each test opens its own LibraryDatabase, builds
 * an AuthService on it through CreateAuthService and calls Authenticate. A success is checked by
 * reading the returned token as a JWT, and every refusal is expected as an
 * UnauthorizedAccessException.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using Helium.Api.Common.Infrastructure;
using Helium.Api.Dal.Core.V4;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Logic.Services;
using Helium.Dal.Core.Helpers;

namespace Helium.Api.Tests
{
    /// <summary>
    /// Job: log in as the default user and as a wrong one (the service chain behind the login
    /// route: AuthService, UserService and the user data access on a SQLite library database).
    /// </summary>
    public class LoginTests
    {
        private static AuthService CreateAuthService(LibraryDatabase db)
        {
            // A single UserDataAccess instance is handed to both UserService and AuthService, so
            // both read users from the same test database.
            var userDataAccess = new UserDataAccess(new DataAccessBase(db.ConnectionData, db.Props), new PasswordProvider());
            return new AuthService(new UserService(userDataAccess), userDataAccess, TokenAuthentication.Instance);
        }

        [Fact]
        public void DefaultUserLogsInAndAWrongPasswordIsRefused()
        {
            using var db = new LibraryDatabase();
            var authService = CreateAuthService(db);

            var response = authService.Authenticate("Default", "admin");

            Assert.Equal("Default", response.User.Username);
            var token = new JwtSecurityTokenHandler().ReadJwtToken(response.Token);
            // The token's subject claim must hold the user's id as text, which ties the token to
            // the user it was issued for.
            Assert.Equal(response.User.Id.ToString(), token.Subject);
            Assert.Throws<UnauthorizedAccessException>(() => authService.Authenticate("Default", "wrong"));
        }

        [Theory]
        [InlineData("", "admin")]
        [InlineData("Default", "")]
        [InlineData("Nobody", "admin")]
        public void IncompleteOrUnknownCredentialsAreRefused(string username, string password)
        {
            using var db = new LibraryDatabase();

            // Covers an empty username, an empty password and an unknown name, each against a
            // fresh database.
            Assert.Throws<UnauthorizedAccessException>(() => CreateAuthService(db).Authenticate(username, password));
        }
    }
}
