/*
 * Serves artist lookups and favourite flags as JSON over GET, with each route registered in the
 * constructor calling one method on the injected artists repository. Route values arrive either
 * through a bound request model or through the dynamic parameter object converted to int or
 * string. Favourite changes return only a 200 status.
 */
using Helium.Api.Models.Request;
using Helium.Api.Modules.Base;
using Neon.Api.Pcl.Models.Interfaces;
using Neon.Api.Pcl.Models.Entities;
using Nancy;
using Nancy.ModelBinding;

namespace Helium.Api.Modules
{
    public class ArtistsModule : HeliumApiSecureModuleBase
    {
        public ArtistsModule(IApiArtistsRepository repository) : base("artists")
        {
            // Return all first Letters
            Get["letters"] = _ =>
            {
                var result = repository.GetAllLetters();
                return Response.AsJson(result);
            };

            // Get artists for Letter
            Get["letter/{letter}"] = _ =>
            {
                var vm = this.Bind<LetterRequest>();
                var result = repository.GetArtistsForLetter(vm.Letter);
                var response = Response.AsJson(result);
                return response;
            };

            // Get Favourite Artists
            Get["favourites"] = _ =>
            {
                var result = repository.GetFavouriteArtists();
                return Response.AsJson(result);
            };

            // Get artist info
            Get["details/{artistid}"] = _ =>
            {
                // Bind fills ArtistDetailsRequest from the {artistid} segment, and its ArtistId
                // selects the artist whose information is returned.
                var vm = this.Bind<ArtistDetailsRequest>();
                var result = repository.GetArtistInformation(vm.ArtistId);
                return Response.AsJson(result);
            };

            // Get Similar Artists
            Get["similar/{artistid}"] = c =>
            {
                int id = c.artistid;
                var result = repository.GetSimilarArtists(id);
                return Response.AsJson(result);
            };

            // Set Favourite
            Get["setfavourite/{artistid}"] = c =>
            {
                int id = c.artistid;
                // The boolean selects the state: true here and false in the unset route, with both
                // answering 200 without a body.
                repository.SetFavourite(id, true);
                return HttpStatusCode.OK;
            };

            // Unset Favourite
            Get["unsetfavourite/{artistid}"] = c =>
            {
                int id = c.artistid;
                repository.SetFavourite(id, false);
                return HttpStatusCode.OK;
            };

            // Search
            Get["search/{expr}"] = c =>
            {
                string expr = c.expr;
                // As in album search, "%" on both sides turns "cave" into "%cave%", which is then
                // passed to the letter lookup rather than to a dedicated search method.
                var args = "%" + expr + "%";
                var result = repository.GetArtistsForLetter(args);
                return Response.AsJson(result);
            };
        }
    }
}
