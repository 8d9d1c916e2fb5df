/*
 * Exposes a remote-control HTTP API for a player and its play queue as a Nancy module. Each route
 * is a GET handler that forwards to a method on the shared RemoteProvider.RemoteActions object and
 * does no work of its own. Read routes serialize the returned value to JSON with status 200.
 * Scalar results are wrapped in a RemoteResult so the body is an object with a Value property
 * rather than a bare number. Command routes convert their path segments to int, call the matching
 * action, and answer with a bare 200 status and no body.
 */
using Helium.Api.Modules.Base;
using Helium.Api.Providers;
using Nancy;
using Neon.Api.Pcl.Models.Entities;

namespace Helium.Api.Modules
{
    public class RemoteModule : HeliumApiSecureModuleBase
    {
        /// <summary>
        /// Registering the handlers in the constructor attaches them to the module instance;
        /// "remote" is handed to the secured base class along with them.
        /// </summary>
        public RemoteModule() : base("remote")
        {
            // The queue object from GetPlayQueue is serialized as returned; no copying or
            // filtering happens here.
            Get["/playqueue"] = _ => Response.AsJson(RemoteProvider.RemoteActions.GetPlayQueue(),
                HttpStatusCode.OK);
            // The index is wrapped as { Value = n } so clients read the same shape as the position
            // and volume routes.
            Get["/playqueue/activeindex"] = _ => Response.AsJson(new RemoteResult
            {
                Value = RemoteProvider.RemoteActions.GetActiveIndex()
            },
                HttpStatusCode.OK);

            Get["/player/state"] = _ => Response.AsJson(RemoteProvider.RemoteActions.PlayerState(),
                HttpStatusCode.OK);
            Get["/player/nowplayinginfo"] = _ => Response.AsJson(RemoteProvider.RemoteActions.GetNowPlayingInfo(),
                HttpStatusCode.OK);
            // A returned HttpStatusCode converts implicitly to a Nancy Response, so these command
            // routes reply with status only.
            Get["/player/play"] = _ =>
            {
                RemoteProvider.RemoteActions.Play();
                return HttpStatusCode.OK;
            };
            Get["/player/pause"] = _ =>
            {
                RemoteProvider.RemoteActions.Play();
                return HttpStatusCode.OK;
            };
            Get["/player/next"] = _ =>
            {
                RemoteProvider.RemoteActions.Next();
                return HttpStatusCode.OK;
            };
            Get["/player/previous"] = _ =>
            {
                RemoteProvider.RemoteActions.Previous();
                
                return HttpStatusCode.OK;
            };
            // The position is sent in whatever unit GetPosition uses, and /player/setposition
            // takes a value in that same unit.
            Get["/player/getposition"] = _ => Response.AsJson(new RemoteResult
            {
                Value = RemoteProvider.RemoteActions.GetPosition()
            },
                HttpStatusCode.OK);
            // The {position} segment arrives on the dynamic parameter object and is cast
            // explicitly to int. For example, /player/setposition/90 calls SetPosition(90).
            Get["/player/setposition/{position}"] = c =>
            {
                var position = (int)c.position;
                RemoteProvider.RemoteActions.SetPosition(position);
                return HttpStatusCode.OK;
            };

            Get["/player/getvolume"] = _ => Response.AsJson(new RemoteResult
            {
                Value = RemoteProvider.RemoteActions.GetVolume()
            }, HttpStatusCode.OK);
            // Works like setposition: /player/setvolume/40 calls SetVolume(40). The value is
            // forwarded without any range check.
            Get["/player/setvolume/{volume}"] = c =>{
                var volume = (int)c.volume;
                RemoteProvider.RemoteActions.SetVolume(volume);
                return HttpStatusCode.OK;
            };

            // The {index} segment is forwarded as a queue position. It is not checked against the
            // queue length here.
            Get["/playqueue/play/{index}"] = c =>
            {
                var index = (int)c.index;
                RemoteProvider.RemoteActions.PlayFileAtIndex(index);
                return HttpStatusCode.OK;
            };

            // The id here identifies a track record in the database, not a queue slot. This is the
            // difference from /playqueue/play/{index}.
            Get["/track/play/{id}"] = c =>
            {
                var id = (int)c.id;
                RemoteProvider.RemoteActions.PlayByDatabaseId(id);
                return HttpStatusCode.OK;
            };

            // This route changes state even though it uses GET, like every other command route in
            // the module.
            Get["/playqueue/clear"] = _ =>
            {
                RemoteProvider.RemoteActions.ClearPlayQueue();
                return HttpStatusCode.OK;
            };

            // The album, playlist and smart playlist groups each offer play, enqueue-next and
            // enqueue-last. Each one casts {id} and calls the matching action.
            Get["/album/play/{id}"] = c =>
            {
                var id = (int)c.id;
                RemoteProvider.RemoteActions.PlayAlbum(id);
                return HttpStatusCode.OK;
            };
            Get["/album/enqueuenext/{id}"] = c =>
            {
                var id = (int)c.id;
                RemoteProvider.RemoteActions.EnqueueAlbumNext(id);
                return HttpStatusCode.OK;
            };
            Get["/album/enqueuelast/{id}"] = c =>
            {
                var id = (int)c.id;
                RemoteProvider.RemoteActions.EnqueueAlbumLast(id);
                return HttpStatusCode.OK;
            };

            // The playlist id is forwarded unchanged. Whether it exists is left to the action.
            Get["/playlist/play/{id}"] = c =>
            {
                var id = (int)c.id;
                RemoteProvider.RemoteActions.PlayPlaylist(id);
                return HttpStatusCode.OK;
            };
            Get["/playlist/enqueuenext/{id}"] = c =>
            {
                var id = (int)c.id;
                RemoteProvider.RemoteActions.EnqueuePlaylistNext(id);
                return HttpStatusCode.OK;
            };
            Get["/playlist/enqueuelast/{id}"] = c =>
            {
                var id = (int)c.id;
                RemoteProvider.RemoteActions.EnqueuePlaylistLast(id);
                return HttpStatusCode.OK;
            };

            // Smart playlist ids go to their own actions, separate from the regular playlist ones.
            Get["/smartplaylist/play/{id}"] = c =>
            {
                var id = (int)c.id;
                RemoteProvider.RemoteActions.PlaySmartPlaylist(id);
                return HttpStatusCode.OK;
            };
            Get["/smartplaylist/enqueuenext/{id}"] = c =>
            {
                var id = (int)c.id;
                RemoteProvider.RemoteActions.EnqueueSmartPlaylistNext(id);
                return HttpStatusCode.OK;
            };
            Get["/smartplaylist/enqueuelast/{id}"] = c =>
            {
                var id = (int)c.id;
                RemoteProvider.RemoteActions.EnqueueSmartPlaylistLast(id);
                return HttpStatusCode.OK;
            };

            // Gives single tracks the same next and last enqueue options that albums and playlists
            // have.
            Get["/track/enqueuenext/{id}"] = c =>
            {
                var id = (int)c.id;
                RemoteProvider.RemoteActions.EnqueueTrackNext(id);
                return HttpStatusCode.OK;
            };
            Get["/track/enqueuelast/{id}"] = c =>
            {
                var id = (int)c.id;
                RemoteProvider.RemoteActions.EnqueueTrackLast(id);
                return HttpStatusCode.OK;
            };

            // The playlist id comes first in the path and in the call. For example,
            // /track/addtoplaylist/3/17 calls AddTrackToPlaylist(3, 17).
            Get["/track/addtoplaylist/{playlist}/{id}"] = c =>
            {
                var playlist = (int)c.playlist;
                var id = (int)c.id;
                RemoteProvider.RemoteActions.AddTrackToPlaylist(playlist, id);
                return HttpStatusCode.OK;
            };
            // Uses the same argument order as the track route: /album/addtoplaylist/3/17 calls
            // AddAlbumToPlaylist(3, 17).
            Get["/album/addtoplaylist/{playlist}/{id}"] = c =>
            {
                var playlist = (int)c.playlist;
                var id = (int)c.id;
                RemoteProvider.RemoteActions.AddAlbumToPlaylist(playlist, id);
                return HttpStatusCode.OK;
            };
        }
    }
}
