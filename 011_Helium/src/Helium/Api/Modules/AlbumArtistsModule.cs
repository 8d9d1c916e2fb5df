/*
 * Secure API module under the albumartists route. It returns, as JSON, either the repository's
 * list of letters or the album artists for a letter taken from the route.
 */
using Helium.Api.Models.Request;
using Helium.Api.Modules.Base;
using Nancy;
using Nancy.ModelBinding;
using Neon.Api.Pcl.Models.Interfaces;

namespace Helium.Api.Modules
{
    public class AlbumArtistsModule : HeliumApiSecureModuleBase
    {
        public AlbumArtistsModule(IApiAlbumArtistsRepository repository) : base("albumartists")
        {
            Get["letters"] = _ =>
            {
                var result = repository.GetAllLetters();
                return Response.AsJson(result);
            };

            Get["letter/{letter}"] = _ =>
            {
                // Binds the {letter} route segment into LetterRequest.Letter.
                var req = this.Bind<LetterRequest>();
                var result = repository.GetArtistsForLetter(req.Letter);

                return Response.AsJson(result);
            };
        }
    }
}
