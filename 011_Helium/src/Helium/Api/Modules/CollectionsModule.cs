/*
 * Serves album collections over HTTP: one route lists every collection as JSON, and two GET routes
 * add or remove an album, taking the collection id and album id from the path. The add and remove
 * handlers pass both ids to the injected repository and always answer 200 OK, whatever the
 * repository call does.
 */
using Helium.Api.Models.Request;
using Helium.Api.Modules.Base;
using Neon.Api.Pcl.Models.Interfaces;
using Nancy;
using Nancy.ModelBinding;

namespace Helium.Api.Modules
{
    public class CollectionsModule : HeliumApiSecureModuleBase
    {
        public CollectionsModule(IApiCollectionsRepository repository)
        {
            Get["collections"] = _ =>
            {
                var results = repository.GetCollections();
                return Response.AsJson(results);
            };

            Get["collections/add/{collectionid}/{albumid}"] = c =>
            {
                // Assigning the dynamic route captures to int converts the path segments before
                // they reach the repository.
                int collectionId = c.collectionid;
                int albumId = c.albumid;
                repository.AddAlbumToCollection(collectionId, albumId);
                return HttpStatusCode.OK;
            };

            Get["collections/remove/{collectionid}/{albumid}"] = c =>
            {
                int collectionId = c.collectionid;
                int albumId = c.albumid;
                repository.RemoveAlbumFromCollection(collectionId, albumId);
                return HttpStatusCode.OK;
            };
        }
    }
}
