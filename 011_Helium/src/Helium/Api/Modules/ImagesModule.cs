/*
 * Serves album and artist pictures as JPEG streams over HTTP GET routes, each getting a stream
 * from the albums or artists repository by id. Routes without a size pass zero width and height to
 * the repository. Sized routes bind id, width and height into an ImageRequest. A null stream from
 * a repository becomes a 404, except on the sized album route, which falls back to a default album
 * picture opened from disk and resized. Every image response has the content type "image/jpg".
 */
using System.Drawing;
using Helium.Api.Models.Request;
using Helium.Api.Modules.Base;
using Helium.Api.Providers;
using Neon.Api.Pcl.Models.Interfaces;
using Nancy;
using Nancy.ModelBinding;
using Helium.Api.Dal;
using System.IO;

namespace Helium.Api.Modules
{
    public class ImagesModule : HeliumApiModuleBase
    {
        public ImagesModule(IApiAlbumsRepository albumsRepository, IApiArtistsRepository artistsRepository)
            : base("images")
        {
            // Route values arrive as a dynamic dictionary, and assigning albumid to an int
            // converts the captured segment.
            Get["album/{albumid}"] = c =>
            {
                int id = c.albumid;
                var header = "image/jpg";
                // Zero width and height are passed because this route takes no size, and a null
                // stream means no picture was returned.
                Stream response = albumsRepository.GetAlbumPictureByAlbumId(0, 0, id);

                if (response == null)
                    return new Response
                    {
                        StatusCode = HttpStatusCode.NotFound
                    };

                return Response.FromStream(response, header);
            };

            Get["album/{id}/{width}/{height}"] = _ =>
            {
                // Nancy model binding fills Id, Width and Height from the {id}, {width} and
                // {height} route segments by matching names.
                var request = this.Bind<ImageRequest>();

                var header = "image/jpg";
                var response = albumsRepository.GetAlbumPictureByAlbumId(request.Width, request.Height, request.Id);

                if (response == null)
                {
                    //Remote fallback
                    FileStream defaultFile = new FileStream(RemoteProvider.RemoteActions.DefaultAlbumPicture(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                    // The default picture is resized to the requested width and height, the same
                    // size the repository was asked for.
                    var size = new Size(request.Width, request.Height );
                    var stream = defaultFile.ResizeImage(size);
                    // If ResizeImage returns null there is no picture to send, so the route ends
                    // in a 404 like the unsized routes.
                    if (stream != null)
                    {
                        // Rewinds the resized stream so the response body is sent from its first
                        // byte.
                        stream.Position = 0;
                        defaultFile.Close();
                        return Response.FromStream(stream, header);
                    }
                    return new Response
                    { 
                        StatusCode = HttpStatusCode.NotFound
                    };
                }
                    
                return Response.FromStream(response, header);
            };

            // Looks up the album picture by a detail id instead of an album id, again with no
            // size.
            Get["albumbytrack/{detailid}"] = c =>
            {
                int id = c.detailid;
                var header = "image/jpg";
                Stream response = albumsRepository.GetAlbumPictureByDetailId(0, 0, id);

                if (response == null)
                    return new Response
                    {
                        StatusCode = HttpStatusCode.NotFound
                    };

                return Response.FromStream(response, header);
            };



            Get["artist/{artistid}"] = c =>
            {
                int id = c.artistid;
                var header = "image/jpg";
                Stream response = artistsRepository.GetArtistPictureById(0, 0, id);

                if (response == null)
                    return new Response
                    {
                        StatusCode = HttpStatusCode.NotFound
                    };

                return Response.FromStream(response, header);
            };
            
            Get["artist/{id}/{width}/{height}"] = _ =>
            {
                var request = this.Bind<ImageRequest>();

                var header = "image/jpg";
                // Unlike the sized album route, a missing artist picture has no default fallback
                // and returns a 404 at once.
                var response = artistsRepository.GetArtistPictureById(request.Width, request.Height, request.Id);

                if (response == null)
                {
                    return new Response
                    {
                        StatusCode = HttpStatusCode.NotFound
                    };
                }

                return Response.FromStream(response, header);
            };

        }

    }

}
