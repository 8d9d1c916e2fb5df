/*
 * Lists all genre items from the injected repository as JSON under the "genres" route.
 */
using Helium.Api.Modules.Base;
using Neon.Api.Pcl.Models.Interfaces;
using Nancy;

namespace Helium.Api.Modules
{
    public class GenreModule : HeliumApiSecureModuleBase
    {
        public GenreModule(IApiGenreRepository repository)
        {
            Get["genres"] = _ =>
            {
                var results = repository.GetGenreItems();
                return Response.AsJson(results);
            };
        }
    }
}
