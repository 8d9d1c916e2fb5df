/*
 * Extends the API module base with a Before hook, registered in both constructors, that rejects
 * requests lacking an authenticated user before any route of a derived module runs.
 */
using Nancy;
using Nancy.Responses;

namespace Helium.Api.Modules.Base
{
    /// <summary>
    /// Represents a secure instance of a nancy module for the Helium API
    /// </summary>
    public class HeliumApiSecureModuleBase : HeliumApiModuleBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HeliumApiSecureModuleBase" /> class.
        /// </summary>
        public HeliumApiSecureModuleBase()
        {
            ApplyAuthorization();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HeliumApiSecureModuleBase" /> class.
        /// </summary>
        /// <param name="baseUrl">The base URL.</param>
        public HeliumApiSecureModuleBase(string baseUrl) : base(baseUrl)
        {
            ApplyAuthorization();
        }

        /// <summary>
        /// Applies the authorization.
        /// </summary>
        private void ApplyAuthorization()
        {
            // In a Nancy Before hook, returning a response ends the request with that response,
            // while returning null lets the matched route run. Unauthenticated requests therefore
            // get 401 Unauthorized and never reach the route.
            Before += ctx => 
                Context.CurrentUser == null ? 
                    new HtmlResponse(HttpStatusCode.Unauthorized) 
                    : null;
        }
    }
}
