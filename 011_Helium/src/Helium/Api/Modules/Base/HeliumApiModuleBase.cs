using Helium.Api.Models;
using Nancy;

namespace Helium.Api.Modules.Base
{
    /// <summary>
    /// Represents the base class for all Helium API modules.
    /// </summary>
    public class HeliumApiModuleBase : NancyModule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HeliumApiModuleBase" /> class.
        /// </summary>
        public HeliumApiModuleBase() : base(ApiConstants.API_V3_BASE_URL)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HeliumApiModuleBase" /> class.
        /// </summary>
        /// <param name="baseUrl">The base URL.</param>
        public HeliumApiModuleBase(string baseUrl) : base(ApiConstants.API_V3_BASE_URL + baseUrl)
        {
        }
    }
}
