/*
 * Exposes playlists and smart playlists as JSON, plus GET routes that add a single song or a whole
 * album to a playlist. Ids come from path segments and go to the repository with the playlist id
 * first. Both add routes always answer OK.
 */
using System.Net;
using Helium.Api.Models.Request;
using Helium.Api.Modules.Base;
using Neon.Api.Pcl.Models.Interfaces;
using Nancy;
using Nancy.ModelBinding;

namespace Helium.Api.Modules
{
    public class PlaylistsModule : HeliumApiSecureModuleBase
    {
        /// <summary>
        /// An empty base path leaves the routes at the root, so each route spells out its full
        /// path.
        /// </summary>
        public PlaylistsModule(IApiPlaylistsRepository repository) : base("")
        {
            Get["/playlists/"] = _ =>
            {
                var results = repository.GetPlaylists();
                return Response.AsJson(results);
            };
            Get["/smartplaylists/"] = _ =>
            {
                var results = repository.GetSmartPlaylists();
                return Response.AsJson(results);
            };

            Get["/playlist/add/{playlistid}/{id}"] = c =>
            {
                // The {id} capture is the song id. It is the second path segment but becomes the
                // repository's second argument after playlistId.
                int songId = c.id;
                int playlistId = c.playlistid;
                repository.AddToPlaylist(playlistId, songId);
                // Both System.Net and Nancy define HttpStatusCode and both are imported, so the
                // unqualified name would be ambiguous.
                return System.Net.HttpStatusCode.OK;
            };

            Get["/playlist/addalbum/{playlistid}/{albumid}"] = c =>
            {
                int albumId = c.albumid;
                int playlistId = c.playlistid;
                repository.AddAlbumToPlaylist(playlistId, albumId);
                return System.Net.HttpStatusCode.OK;
            };
        }
    }
}
