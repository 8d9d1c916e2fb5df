/*
 * Returns every rating from the injected repository as JSON at the root of the "ratings" path.
 */
using Helium.Api.Modules.Base;
using Neon.Api.Pcl.Models.Interfaces;
using Nancy;

namespace Helium.Api.Modules
{
    public class RatingsModule : HeliumApiSecureModuleBase
    {
        public RatingsModule(IApiRatingsRepository repository) : base("ratings")
        {
            Get["/"] = _ =>
            {
                var items = repository.GetAllRatings();
                return Response.AsJson(items);
            };
        }
    }
}
