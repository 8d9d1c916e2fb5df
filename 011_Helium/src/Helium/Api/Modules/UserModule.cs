/*
 * Provides the users endpoints under the API base URL: listing users, exchanging a user name and
 * password for a token, and issuing a token for the active user when a remote key is accepted.
 * Both token routes build a HeliumUserIdentity from the repository's user record and its services.
 * They then hand that identity, together with the request context, to the Nancy ITokenizer. The
 * module derives from the non-secure base, so these routes run without an authenticated user,
 * which is what lets a client obtain its first token.
 */
using Helium.Api.Models;
using Helium.Api.Models.Request;
using Helium.Api.Models.Response;
using Helium.Api.Modules.Base;
using Helium.Api.Providers;
using Nancy;
using Nancy.Authentication.Token;
using Nancy.ModelBinding;
using Nancy.Security;
using Neon.Api.Pcl.Models.Entities;
using Neon.Api.Pcl.Models.Interfaces;

namespace Helium.Api.Modules
{
    /// <summary>
    /// Represents the user module
    /// </summary>
    public class UserModule : HeliumApiModuleBase
    {
        /// <summary>
        /// The user repository
        /// </summary>
        private readonly IApiUserRepository _userRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserModule"/> class.
        /// </summary>
        /// <param name="userRepository">The user repository.</param>
        /// <param name="tokenizer">The tokenizer.</param>
        public UserModule(IApiUserRepository userRepository, ITokenizer tokenizer) : base("users")
        {
            _userRepository = userRepository;

            Get["list"] = _ => Response.AsJson(userRepository.GetAll());

            Post["login"] = _ =>
            {
                var login = this.Bind<LoginRequest>();
                // A null bound request yields 400 Bad Request, and a failed credential check
                // yields 403 Forbidden rather than 401.
                if (login == null)
                {
                    return HttpStatusCode.BadRequest;
                }

                var user = GetUser(login.Username, login.Password);
                if (user == null)
                {
                    return HttpStatusCode.Forbidden;
                }

                // The token is made from the identity built by GetUser, and TokenResponse wraps it
                // so the client receives it inside a JSON object.
                var token = tokenizer.Tokenize(user, Context);

                var response = new TokenResponse { Token = token};

                return Response.AsJson(response);
            };

            Get["remotetoken/{authkey}"] = p =>
            {
                var authkey = (string)p.authkey;
                // The key check is delegated to GeneralModule.ValidKey. Only when it passes is the
                // active user id taken from RemoteProvider.RemoteActions and loaded, and every
                // failure path returns 403 Forbidden.
                if (GeneralModule.ValidKey(authkey))
                {
                    var user = GetUserById(RemoteProvider.RemoteActions.GetActiveUserId());

                    if (user == null)
                    {
                        return HttpStatusCode.Forbidden;
                    }

                    var token = tokenizer.Tokenize(user, Context);

                    var response = new TokenResponse { Token = token };

                    return Response.AsJson(response);                    
                }

                return HttpStatusCode.Forbidden;
            };
        }

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        private IUserIdentity GetUser(string userName, string password)
        {
            var validUser = _userRepository.Validate(userName, password);

            if (validUser == null)
            {
                return null;
            }

            var services = _userRepository.GetServices(validUser.Id);

            // The identity is built with an empty claims array and the validated user's services.
            // GetUserById repeats the same construction, so both token routes produce identities
            // of the same shape.
            return new HeliumUserIdentity(validUser.Id, validUser.Username, validUser.FullName, new string[] { }, services);
        }

        /// <summary>
        /// Gets the user by id.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        private IUserIdentity GetUserById(int userId)
        {
            var validUser = _userRepository.GetUserById(userId);

            if (validUser == null)
            {
                return null;
            }

            var services = _userRepository.GetServices(validUser.Id);

            return new HeliumUserIdentity(validUser.Id, validUser.Username, validUser.FullName, new string[] { }, services);
        }
    }
}
