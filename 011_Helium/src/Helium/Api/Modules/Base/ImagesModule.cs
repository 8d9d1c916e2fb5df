/*
 * Serves album and artist pictures as image/jpg streams under the images path of the API base URL,
 * fetching each picture from the albums or artists repository by id. Routes without size segments
 * pass 0 for width and height, while the sized routes bind id, width and height from the URL into
 * an ImageRequest. A null stream from the repository becomes 404 Not Found; otherwise the stream
 * is returned as the response body. The module derives from the plain base rather than the secure
 * one, so no authenticated user is required here.
 */
using Helium.Api.Models;
using Helium.Api.Models.Request;
using Helium.Api.Modules.Base;
using Nancy;
using Nancy.ModelBinding;
using Neon.Api.Pcl.Models.Interfaces;

namespace Helium.Api.Modules.Base
{
    /// <summary>
    /// Represents the image module for Helium
    /// </summary>
    /// <seealso cref="Helium.Api.Modules.Base.HeliumApiModuleBase" />
    public class ImagesModule : HeliumApiModuleBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImagesModule" /> class.
        /// </summary>
        /// <param name="albumsRepository">The albums repository.</param>
        /// <param name="artistsRepository">The artists repository.</param>
        public ImagesModule(IApiAlbumsRepository albumsRepository, IApiArtistsRepository artistsRepository) : base("images")
        {
            Get["album/{albumid}"] = p =>
            {
                // The dynamic route value is cast to int. For /images/album/42 the id is 42, and
                // the repository is asked for that picture with width 0 and height 0.
                var id = (int)p.albumid;

                const string contentType = "image/jpg";

                var stream = albumsRepository.GetAlbumPictureByAlbumId(0, 0, id);
                if (stream == null)
                    return new Response { StatusCode = HttpStatusCode.NotFound };

                return Response.FromStream(stream, contentType);
            };

            Get["album/{id}/{width}/{height}"] = _ =>
            {
                // Binding matches the id, width and height route segments to ImageRequest by name,
                // so /images/album/42/300/200 gives Id 42, Width 300 and Height 200.
                var imageRequest = this.Bind<ImageRequest>();
                const string contentType = "image/jpg";

                var stream = albumsRepository.GetAlbumPictureByAlbumId(imageRequest.Width, imageRequest.Height, imageRequest.Id);
                if (stream == null)
                    return new Response { StatusCode = HttpStatusCode.NotFound };

                return Response.FromStream(stream, contentType);
            };

            Get["albumbytrack/{detailid}"] = p =>
            {
                var id = (int)p.detailid;

                const string contentType = "image/jpg";

                // Looks up the album picture through a detail id taken from the URL rather than
                // through an album id.
                var stream = albumsRepository.GetAlbumPictureByDetailId(0, 0, id);
                if (stream == null)
                    return new Response { StatusCode = HttpStatusCode.NotFound };

                return Response.FromStream(stream, contentType);
            };

            Get["artist/{artistid}"] = p =>
            {
                var id = (int)p.artistid;

                const string contentType = "image/jpg";

                var stream = artistsRepository.GetArtistPictureById(0, 0, id);
                if(stream == null)
                    return new Response { StatusCode = HttpStatusCode.NotFound };

                return Response.FromStream(stream, contentType);
            };

            Get["artist/{id}/{width}/{height}"] = _ =>
            {
                var imageRequest = this.Bind<ImageRequest>();
                const string contentType = "image/jpg";

                var stream =artistsRepository.GetArtistPictureById(imageRequest.Width, imageRequest.Height, imageRequest.Id);
                if (stream == null)
                    return new Response { StatusCode = HttpStatusCode.NotFound };

                return Response.FromStream(stream, contentType);
            };
        }
    }
}
