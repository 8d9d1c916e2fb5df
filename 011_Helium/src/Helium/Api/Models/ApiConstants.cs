namespace Helium.Api.Models
{
    /// <summary>
    /// Represents the helium api constants
    /// </summary>
    public class ApiConstants
    {
        /// <summary>
        /// The API v3 base URL
        /// </summary>
        public const string API_V3_BASE_URL = "/api/v3/";
    }
}
