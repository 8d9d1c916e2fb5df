/*
 * Exposes album queries and favourite toggles as JSON GET endpoints, all registered in the
 * constructor and each passing straight through to the injected albums repository. Each route
 * either binds a request model from the URL or reads the captured segment from the dynamic
 * parameter, calls one repository method, and serializes the result with Response.AsJson. The
 * favourite routes change state yet use GET and return a bare 200 status with no body. Search
 * reuses the letter lookup with a wildcard pattern rather than a separate search method.
 */
using Helium.Api.Models.Request;
using Helium.Api.Modules.Base;
using Neon.Api.Pcl.Models.Interfaces;
using Neon.Api.Pcl.Models.Entities;
using Nancy;
using Nancy.ModelBinding;

namespace Helium.Api.Modules
{
    public class AlbumsModule : HeliumApiSecureModuleBase
    {
        /// <summary>
        /// The "albums" string goes to the secured base constructor, and every route lambda below
        /// captures the repository instance passed in here.
        /// </summary>
        public AlbumsModule(IApiAlbumsRepository repository) : base("albums")
        {
            // Return all first Letters
            Get["letters"] = _ =>
            {
                var result = repository.GetAllLetters();
                return Response.AsJson(result);
            };

            // Get albums for Letter
            Get["letter/{letter}"] = _ =>
            {
                // Bind fills LetterRequest from the request, which includes the captured {letter}
                // route segment, so the property name must match the segment name.
                var vm = this.Bind<LetterRequest>();
                var result = repository.GetAlbumsForLetter(vm.Letter);
                return Response.AsJson(result);
            };

            // Get Favourite Albums
            Get["favourites"] = _ =>
            {
                var result = repository.GetFavouriteAlbums();
                return Response.AsJson(result);
            };

            // Get Albums For Year
            Get["year/{year}"] = _ =>
            {
                var model = this.Bind<AlbumYearRequest>();
                var result = repository.GetAlbumsFromYear(model.Year);
                return Response.AsJson(result);
            };

            // Get Albums by date
            Get["addeddate/{addeddate}"] = _ =>
            {
                var vm = this.Bind<AlbumAddedDateRequest>();
                var result = repository.GetAlbumItemsFromAddedDate(vm.AddedDate);
                return Response.AsJson(result);
            };

            // Get Albums for Label
            Get["label/{label}"] = _ =>
            {
                var vm = this.Bind<AlbumLabelRequest>();
                var result = repository.GetAlbumItemsFromLabel(vm.Label);
                return Response.AsJson(result);
            };
            
            // Get Similar Albums
            Get["similar/{albumid}"] = c =>
            {
                // Assigning the dynamic route value to an int converts the captured text, so "42"
                // becomes 42.
                int id = c.albumid;
                var result = repository.GetSimilarAlbums(id);
                return Response.AsJson(result);
            };

            // Get Specific Album
            Get["/{albumid}"] = c =>
            {
                int id = c.albumid;
                var result = repository.GetSpecificAlbum(id);
                return Response.AsJson(result);
            };

            // Details
            Get["/bydetailid/{detailid}"] = c =>
            {
                int id = c.detailid;
                var result = repository.GetSpecificAlbumByDetailId(id);
                return Response.AsJson(result);
            };

            // Set Favourite
            Get["setfavourite/{albumid}"] = c =>
            {
                int id = c.albumid;
                // Passing true marks the album; the unsetfavourite route calls the same method
                // with false.
                repository.SetFavourite(id, true);
                return HttpStatusCode.OK;
            };

            // Unset Favourite
            Get["unsetfavourite/{albumid}"] = c =>
            {
                int id = c.albumid;
                repository.SetFavourite(id, false);
                return HttpStatusCode.OK;
            };

            // Search
            Get["search/{expr}"] = c =>
            {
                string expr = c.expr;
                // Wraps the term in percent signs, so "blue" becomes "%blue%", the form a LIKE
                // comparison uses to match the term anywhere.
                var args = "%" + expr + "%";
                var result = repository.GetAlbumsForLetter(args);
                return Response.AsJson(result);
            };

            // Albums In Collection
            Get["collection/{collectionid}"] = _ =>
            {
                var vm = this.Bind<AlbumCollectionRequest>();
                var result = repository.GetAlbumsFromCollection(vm.CollectionId);
                return Response.AsJson(result);
            };
        }
    }
}
